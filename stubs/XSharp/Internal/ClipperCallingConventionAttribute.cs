// Stand-in for the X# runtime's XSharp.Internal.ClipperCallingConventionAttribute: marks a
// constructor or method that takes its arguments as `params __Usual[]` and names them.
using System;

namespace XSharp.Internal
{
	/// <summary>
	/// Marks a Clipper calling convention member and keeps its declared parameter names.
	/// </summary>
	[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
	public sealed class ClipperCallingConventionAttribute : Attribute
	{
		private readonly string[] aParameterNames;

		public ClipperCallingConventionAttribute(string[] parameterNames)
		{
			this.aParameterNames = parameterNames;
		}
	}
}
