// Stand-in for the X# runtime's XSharp.Internal.DefaultParameterValueAttribute: records the
// X# default value of a parameter (informational only here; C# callers pass every argument).
using System;

namespace XSharp.Internal
{
	/// <summary>
	/// The X# default value of a parameter and its kind flag.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class DefaultParameterValueAttribute : Attribute
	{
		private readonly object oValue;
		private readonly int nFlag;

		public DefaultParameterValueAttribute(object oValue, int flag)
		{
			this.oValue = oValue;
			this.nFlag = flag;
		}
	}
}
