using System;
using XSharp;
using XSharp.Internal;
using VO;
using Win32 = VOWin32APILibrary.Functions;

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
		private const uint WM_USER = 0x0400;
		private const uint SB_SETTEXT = WM_USER + 1;
		private const uint CCS_BOTTOM = 0x0003;
		private const uint CCS_NORESIZE = 0x0004;
		private const uint CCS_NOPARENTALIGN = 0x0008;
		private const uint WS_VISIBLE = 0x10000000;
		private const uint SWP_NOZORDER = 0x0004;
		private const uint SWP_NOACTIVATE = 0x0010;
		private const int STATUSBAR_HEIGHT = 22;

		[ClipperCallingConvention(new string[] { "oOwner", "xID", "oPoint", "oDimension", "cText", "nStyle", "nExStyle" })]
		public cStatusBar(params __Usual[] args)
		{
			__Usual[] aArgs;
			bool lAlign;
			if (args == null || args.Length == 0)
			{
				return;
			}
			// A place and size are always given, so the bar is created and never bound to a child
			// of the owner that happens to have the same id.
			aArgs = new __Usual[Math.Max(args.Length, 4)];
			for (int i = 0; i < aArgs.Length; i++)
			{
				aArgs[i] = i < args.Length ? args[i] : __Usual._NIL;
			}
			if (XSharp.RT.Functions.IsNil(aArgs[2]))
			{
				aArgs[2] = new __Usual((object)new cPoint(0, 0));
			}
			lAlign = XSharp.RT.Functions.IsNil(aArgs[3]);
			if (lAlign)
			{
				aArgs[3] = new __Usual((object)new cDimension(0, STATUSBAR_HEIGHT));
			}
			if (_CreateControl(STATUSCLASSNAME, CCS_BOTTOM | CCS_NORESIZE | CCS_NOPARENTALIGN, aArgs) && lAlign)
			{
				_AutoAlign(null);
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
				SendMessage(SB_SETTEXT, 0, (void*)(IntPtr)pszText);
				XSharp.RT.Functions.MemFree((IntPtr)pszText);
			}
		}

		/// <summary>
		/// Places the bar across the bottom of oCanvasArea, or of the parent's client area when it
		/// is null; a visible bar takes its height off oCanvasArea.
		/// </summary>
		public override bool _AutoAlign(cBoundingBox oCanvasArea)
		{
			_winRECT sRect;
			int nLeft;
			int nTop;
			int nWidth;

			if (hWnd == IntPtr.Zero)
			{
				return false;
			}
			if (oCanvasArea != null)
			{
				nLeft = oCanvasArea.Left;
				nWidth = oCanvasArea.Width;
				nTop = oCanvasArea.Bottom - STATUSBAR_HEIGHT;
				if ((WindowStyle & WS_VISIBLE) != 0)
				{
					oCanvasArea.Bottom -= STATUSBAR_HEIGHT;
				}
			}
			else
			{
				Win32.GetClientRect(Win32.GetParent((void*)hWnd), &sRect);
				nLeft = 0;
				nWidth = sRect.right;
				nTop = sRect.bottom - STATUSBAR_HEIGHT;
			}
			Win32.SetWindowPos((void*)hWnd, null, nLeft, nTop, nWidth, STATUSBAR_HEIGHT, SWP_NOZORDER | SWP_NOACTIVATE);
			return true;
		}
	}
}
