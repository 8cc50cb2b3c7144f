/*
 * Static entry point that the view models pass the exceptions they catch to.
 */
using System;

namespace BELRAVIO.PCL
{
    public static class AsyncErrorHandler
    {
        public static void HandleException(Exception exception)
        {
        }
    }
}
