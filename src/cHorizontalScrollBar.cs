using XSharp;
using XSharp.Internal;
using static VOWin32APILibrary.Functions;

namespace Classmate
{
	/// <summary>
	/// A horizontal scroll bar: a "ScrollBar" control (SB_CTL) when created with the control
	/// arguments, or the window's own bar (SB_HORZ on the owner's window) as cWindow creates it
	/// for oWinHorScrollBar.
	/// </summary>
	public class cHorizontalScrollBar : cScrollBar
	{
		[ClipperCallingConvention(new string[] { "oOwner", "xID", "oPoint", "oDimension", "cText", "nStyle", "nExStyle" })]
		public cHorizontalScrollBar(params __Usual[] args) : base(args)
		{
		}

		/// <summary>
		/// The horizontal bar of oOwner's window itself.
		/// </summary>
		internal cHorizontalScrollBar(cWindow oOwner)
		{
			oParent = oOwner;
			hWnd = oOwner.hWnd;
			nType = SB_HORZ;
		}

		/// <summary>
		/// A window's own bar is only dropped (the window is not destroyed).
		/// </summary>
		public override bool Destroy()
		{
			if (nType != SB_CTL)
			{
				hWnd = System.IntPtr.Zero;
				return true;
			}
			return base.Destroy();
		}
	}
}
