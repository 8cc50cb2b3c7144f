/*
 * Declares an attribute with no logic that may be placed on classes, members, delegates, enums and
 * structs; it only carries the AllMembers and Conditional flags as metadata.
 */
using System;

namespace BELRAVIO.Droid.RefitInternalGenerated
{
	[AttributeUsage(
	AttributeTargets.Class |
	AttributeTargets.Constructor |
	AttributeTargets.Delegate |
	AttributeTargets.Enum |
	AttributeTargets.Event |
	AttributeTargets.Field |
	AttributeTargets.Interface |
	AttributeTargets.Method |
	AttributeTargets.Property |
	AttributeTargets.Struct)]
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	sealed class PreserveAttribute : Attribute
	{

		public Boolean AllMembers;
		public Boolean Conditional;
	}
}
