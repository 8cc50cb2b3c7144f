/*
 * Writes each message to the Android log under one fixed tag, at info, warning or error level.
 */
using Android.Util;
using BELRAVIO.PCL.Services;

namespace BELRAVIO.Droid.Services
{
    public class LoggerService : ILoggerService
    {
        private const string Tag = "BELRAVIO";

        public void Info(string message) => Log.Info(Tag, message);

        public void Warn(string message) => Log.Warn(Tag, message);

        public void Error(string message) => Log.Error(Tag, message);
    }
}
