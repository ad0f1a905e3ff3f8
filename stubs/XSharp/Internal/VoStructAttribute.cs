// Stand-in for the X# runtime's XSharp.Internal.VoStructAttribute: marks a VO STRUCTURE with its
// VO size and largest member size (not kept).
using System;

namespace XSharp.Internal
{
	/// <summary>
	/// Marks a struct that was declared as a VO STRUCTURE.
	/// </summary>
	[AttributeUsage(AttributeTargets.Struct)]
	public sealed class VoStructAttribute : Attribute
	{
		public VoStructAttribute(int size, int largestMemberSize)
		{
		}
	}
}
