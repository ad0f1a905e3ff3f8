// Stand-in for the X# runtime's XSharp.Internal.ClipperCallingConventionAttribute: marks a
// constructor or method that takes its arguments as `params __Usual[]` and names them.
using System;

namespace XSharp.Internal
{
	/// <summary>
	/// Marks a Clipper calling convention member (the names are not kept: nothing reads them).
	/// </summary>
	[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
	public sealed class ClipperCallingConventionAttribute : Attribute
	{
		public ClipperCallingConventionAttribute(string[] parameterNames)
		{
		}
	}
}
