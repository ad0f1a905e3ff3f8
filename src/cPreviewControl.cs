using System;
using XSharp;
using XSharp.Internal;

namespace Classmate
{
	/// <summary>
	/// The print preview control of cPrintPreviewDialog and cPrintPreviewMDIChild: a custom control
	/// showing the pages of a cPrinter. Arguments as cCustomControl's, with the printer seventh:
	/// (oOwner, xID, oPoint, oDimension, cText, nStyle, oPrinter).
	/// </summary>
	public class cPreviewControl : cCustomControl
	{
		protected cPrinter oPrinter;

		[ClipperCallingConvention(new string[] { "oOwner", "xID", "oPoint", "oDimension", "cText", "nStyle", "oPrinter" })]
		public cPreviewControl(params __Usual[] args) : base(_ControlArgs(args))
		{
			if (args != null && args.Length >= 7)
			{
				oPrinter = __Usual.ToObject(args[6]) as cPrinter;
			}
		}

		private static __Usual[] _ControlArgs(__Usual[] args)
		{
			if (args == null || args.Length <= 6)
			{
				return args;
			}
			__Usual[] aArgs = new __Usual[6];
			Array.Copy(args, aArgs, 6);
			return aArgs;
		}

		/// <summary>
		/// Ends the preview; true when the control may close.
		/// </summary>
		public virtual bool Terminate()
		{
			return true;
		}
	}
}
