// Stand-in for the X# runtime's FLOAT type (XSharp.__Float): a double with the X# operators
// the library uses.
using System;

namespace XSharp
{
	/// <summary>
	/// X# FLOAT: wraps a double.
	/// </summary>
	public struct __Float
	{
		internal readonly double nValue;

		internal __Float(double nValue)
		{
			this.nValue = nValue;
		}

		public static implicit operator __Float(double v) => new __Float(v);
		public static implicit operator double(__Float f) => f.nValue;

		/// <summary>Truncates towards zero.</summary>
		public static explicit operator int(__Float f) => (int)f.nValue;

		public static __Float operator *(__Float a, __Float b) => new __Float(a.nValue * b.nValue);
		public static __Float operator /(__Float a, __Float b) => new __Float(a.nValue / b.nValue);
	}
}
