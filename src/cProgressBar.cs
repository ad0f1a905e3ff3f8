/*
 * Wraps the Windows progress bar common control and keeps its range and a clamped position on the
 * managed side. Each change is also sent to the window. Setting Range clamps the position again
 * and sends it again, so the stored position and the control both stay inside the new bounds.
 */
using System;
using System.Linq;
using XSharp;

namespace Classmate
{
	#pragma warning disable 1591

	public class cProgressBar : cControl
	{
		private const uint PBM_SETRANGE = 0x0401;
		private const uint PBM_SETPOS = 0x0402;
		private const uint PBM_SETRANGE32 = 0x0406;

		public cProgressBar(params __Usual[] args) : base("msctls_progress32", 0u, args) { oRange = new cRange(0, 100); }
		protected uint nPosition;
		protected cRange oRange;

		public virtual int Position
		{
			get { return (int)nPosition; }
			set
			{
				nPosition = (uint)value;
				// Clamps into the range before the control is told. For example, with 0..100 a
				// value of 150 becomes Min(150,100)=100, then Max(100,0)=100.
				nPosition = (uint)XSharp.RT.Functions.Min((__Usual)nPosition, (__Usual)oRange.Max);
				nPosition = (uint)XSharp.RT.Functions.Max((__Usual)nPosition, (__Usual)oRange.Min);
				SendMessage(PBM_SETPOS, (int)nPosition, 0);
			}
		}

		public virtual cRange Range
		{
			get { return oRange; }
			set
			{
				cRange oTemp = value;

				oRange = oTemp; // So all other methods can use the new values
				// PBM_SETRANGE32 needs common controls 4.70 or later; older versions only take
				// both bounds packed into one 16-bit-per-half LPARAM.
				if ((Classmate_Function.Functions.CommonControlMajorVersion() > 4) || ((Classmate_Function.Functions.CommonControlMajorVersion() == 4) && (Classmate_Function.Functions.CommonControlMinorVersion() >= 70)))
				{
					SendMessage(PBM_SETRANGE32, oTemp.Min, oTemp.Max);  // These are integers, not unsigned
				}
				else
				{
					SendMessage(PBM_SETRANGE, 0, VOWin32APILibrary.Functions.MAKELPARAM((ushort)oTemp.Min, (ushort)oTemp.Max));
				}
				nPosition = (uint)XSharp.RT.Functions.Min((__Usual)nPosition, (__Usual)oRange.Max);
				nPosition = (uint)XSharp.RT.Functions.Max((__Usual)nPosition, (__Usual)oRange.Min);
				// "Redo" Position Accessor Method
				Position = (int)nPosition;
			}
		}
	}

	#pragma warning restore 1591
}
