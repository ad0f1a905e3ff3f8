// Stand-in for the X# runtime's DATE type (XSharp.__Date): a day number (days since 0001-01-01
// plus one), 0 being the null date; unmanaged.
using System;

namespace XSharp
{
	/// <summary>
	/// X# DATE: a day number; 0 is NULL_DATE.
	/// </summary>
	public struct __Date
	{
		internal readonly int nDay;

		internal __Date(int nDay)
		{
			this.nDay = nDay;
		}

		internal static __Date FromDateTime(DateTime dt) => new __Date((int)(dt.Date.Ticks / TimeSpan.TicksPerDay) + 1);

		/// <summary>The DateTime of a date that is not null.</summary>
		internal DateTime ToDateTime() => new DateTime((long)(nDay - 1) * TimeSpan.TicksPerDay);

		internal bool IsNull => nDay <= 0;

		/// <summary>The empty date.</summary>
		public static __Date NullDate() => new __Date(0);

		public static bool operator ==(__Date a, __Date b) => a.nDay == b.nDay;
		public static bool operator !=(__Date a, __Date b) => a.nDay != b.nDay;
	}
}
