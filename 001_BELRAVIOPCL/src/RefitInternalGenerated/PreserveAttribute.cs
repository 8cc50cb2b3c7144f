/*
 * Declares a marker attribute with two public boolean flags. It can be applied at most once to a
 * class, struct, enum, interface, delegate or member, holds no logic and is excluded from code
 * coverage.
 */
using Refit;
using System;
using System.Net.Http;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace BELRAVIO.PCL.RefitInternalGenerated
{
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Delegate | AttributeTargets.Enum | 
                    AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Method | 
                    AttributeTargets.Property | AttributeTargets.Struct, AllowMultiple = false)]
    [global::System.CodeDom.Compiler.GeneratedCode ("Xamarinipher", "4.0.0.0")]
    sealed class PreserveAttribute : Attribute
    {
        [Obfuscation (Exclude = true)]
        public bool AllMembers;
        [Obfuscation (Exclude = true)]
        public bool Conditional;
    }
}
