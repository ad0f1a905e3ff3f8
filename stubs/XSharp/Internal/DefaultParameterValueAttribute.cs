// Stand-in for the X# runtime's XSharp.Internal.DefaultParameterValueAttribute: marks the X#
// default value of a parameter (not kept; C# callers pass every argument).
using System;

namespace XSharp.Internal
{
	/// <summary>
	/// Marks the X# default value of a parameter and its kind flag.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class DefaultParameterValueAttribute : Attribute
	{
		public DefaultParameterValueAttribute(object oValue, int flag)
		{
		}
	}
}
