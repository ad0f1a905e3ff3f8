using XSharp;
using XSharp.Internal;
using static VOWin32APILibrary.Functions;

namespace Classmate
{
	/// <summary>
	/// A status bar (common control msctls_statusbar32) of an owner window: build it with
	/// cStatusBar(oOwner [, xID, oPoint, oDimension, cText, nStyle, nExStyle]) and hand it to the
	/// owner (oOwner.StatusBar = oStatusBar). It lays itself out across the bottom of the owner's
	/// client area, 22 pixels high. TemporaryText shows a message such as a menu item's
	/// description (the text of part 0, also the window text).
	/// </summary>
	public unsafe class cStatusBar : cControl
	{
		private const string STATUSCLASSNAME = "msctls_statusbar32";
		private const uint SB_SETTEXT = WM_USER + 1;
		private const int STATUSBAR_HEIGHT = 22;

		[ClipperCallingConvention(new string[] { "oOwner", "xID", "oPoint", "oDimension", "cText", "nStyle", "nExStyle" })]
		public cStatusBar(params __Usual[] args)
		{
			if (args != null && args.Length > 0)
			{
				_CreateBar(STATUSCLASSNAME, CCS_BOTTOM, STATUSBAR_HEIGHT, args);
			}
		}

		/// <summary>
		/// Shows cText in the bar (SB_SETTEXT, part 0).
		/// </summary>
		public virtual string TemporaryText
		{
			set
			{
				__Psz pszText;
				if (hWnd == IntPtr.Zero)
				{
					return;
				}
				pszText = XSharp.RT.Functions.StringAlloc(value ?? "");
				SendMessage(SB_SETTEXT, 0, (void*)pszText);
				XSharp.RT.Functions.MemFree((IntPtr)pszText);
			}
		}

		/// <summary>
		/// Places the bar across the bottom of oCanvasArea (see _AlignBar).
		/// </summary>
		public override bool _AutoAlign(cBoundingBox oCanvasArea)
		{
			return _AlignBar(oCanvasArea, STATUSBAR_HEIGHT);
		}
	}
}
