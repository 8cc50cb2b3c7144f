using Refit;
using System;
using System.Net.Http;
using System.Diagnostics.CodeAnalysis;

namespace BELRAVIO.PCL.RefitInternalGenerated
{
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Delegate | AttributeTargets.Enum | 
                    AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Method | 
                    AttributeTargets.Property | AttributeTargets.Struct)]
    sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}
