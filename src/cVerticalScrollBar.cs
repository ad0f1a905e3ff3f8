using XSharp;
using XSharp.Internal;
using static VOWin32APILibrary.Functions;

namespace Classmate
{
	/// <summary>
	/// A vertical scroll bar: a "ScrollBar" control with SBS_VERT (SB_CTL) when created with the
	/// control arguments, or the window's own bar (SB_VERT on the owner's window) as cWindow creates
	/// it for oWinVerScrollBar.
	/// </summary>
	public class cVerticalScrollBar : cScrollBar
	{
		[ClipperCallingConvention(new string[] { "oOwner", "xID", "oPoint", "oDimension", "cText", "nStyle", "nExStyle" })]
		public cVerticalScrollBar(params __Usual[] args) : base(_WithVertStyle(args))
		{
		}

		/// <summary>
		/// The vertical bar of oOwner's window itself.
		/// </summary>
		internal cVerticalScrollBar(cWindow oOwner)
		{
			oParent = oOwner;
			hWnd = oOwner.hWnd;
			nType = SB_VERT;
		}

		/// <summary>
		/// The arguments with SBS_VERT added to nStyle (argument 6).
		/// </summary>
		private static __Usual[] _WithVertStyle(__Usual[] args)
		{
			__Usual[] aNew;
			uint nStyle = 0;
			if (args == null || args.Length == 0)
			{
				return args;
			}
			aNew = new __Usual[System.Math.Max(args.Length, 6)];
			args.CopyTo(aNew, 0);
			if (XSharp.RT.Functions.IsNumeric(aNew[5]))
			{
				nStyle = (uint)aNew[5];
			}
			aNew[5] = nStyle | SBS_VERT;
			return aNew;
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
