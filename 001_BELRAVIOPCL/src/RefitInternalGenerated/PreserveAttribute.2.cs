using System;
using System.Reflection;

namespace BELRAVIO.PCL.RefitInternalGenerated
{
    [global::System.AttributeUsage (global::System.AttributeTargets.Class | global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Property | global::System.AttributeTargets.Field | global::System.AttributeTargets.Event | global::System.AttributeTargets.Interface, AllowMultiple = false)]
    [global::System.CodeDom.Compiler.GeneratedCode ("Xamarinipher", "4.0.0.0")]
    public sealed class PreserveAttribute:global::System.Attribute
    {
        [Obfuscation (Exclude = true)]
        public bool AllMembers;
        [Obfuscation (Exclude = true)]
        public bool Conditional;
    }
}
