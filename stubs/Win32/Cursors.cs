// Stand-in for the Windows user32 icon and cursor objects and the mouse pointer (LoadCursor,
// SetCursor, ShowCursor, GetCursorPos/SetCursorPos, ClipCursor, DestroyIcon), as
// the VO SDK wraps them. Icons and cursors are handles 0x40000+ that keep their size, colour
// depth and hot spot; the stock IDC_*/IDI_* ones are shared handles (0x40000 + id - 32512 for
// cursors, 0x40100 + id - 32512 for icons). The pointer is a position on the 1024x768 screen.
using System;
using System.Collections.Generic;
using VO;

namespace VOWin32APILibrary
{
	public static unsafe partial class Functions
	{
		#region Icon and cursor objects

		internal sealed class IconObject
		{
			public bool lCursor;
			public int nWidth;
			public int nHeight;
			public int nBitsPixel;
			public int nHotX;
			public int nHotY;
			/// <summary>Stock or LR_SHARED: DestroyIcon/DestroyCursor leave it.</summary>
			public bool lShared;
		}

		private const int IconStockCursorBase = 0x40000;
		private const int IconStockIconBase = 0x40100;

		/// <summary>The icon table, in a class of its own so that it is ready whichever part of Functions runs first.</summary>
		private static class IconState
		{
			public static readonly object oLock = new object();
			public static readonly Dictionary<nint, IconObject> aIcons = new Dictionary<nint, IconObject>();
			public static nint nNext = 0x41000;
			public static nint hCurrent = IconStockCursorBase;   // IDC_ARROW
		}

		internal static void* IconAdd(IconObject o)
		{
			lock (IconState.oLock) {
				nint h = IconState.nNext++;
				IconState.aIcons[h] = o;
				return (void*)h;
			}
		}

		internal static IconObject IconGet(void* h)
		{
			lock (IconState.oLock) {
				return IconState.aIcons.TryGetValue((nint)h, out IconObject o) ? o : null;
			}
		}

		/// <summary>
		/// The shared stock cursor IDC_ARROW 32512 .. IDC_HELP 32651 (32x32, hot spot at the arrow's
		/// tip for the arrow kinds, in the centre otherwise), null for other ids.
		/// </summary>
		internal static void* IconStockCursor(int nId)
		{
			switch (nId) {
				case 32512: /* IDC_ARROW */ case 32513: /* IDC_IBEAM */ case 32514: /* IDC_WAIT */
				case 32515: /* IDC_CROSS */ case 32516: /* IDC_UPARROW */ case 32640: /* IDC_SIZE */
				case 32641: /* IDC_ICON */ case 32642: /* IDC_SIZENWSE */ case 32643: /* IDC_SIZENESW */
				case 32644: /* IDC_SIZEWE */ case 32645: /* IDC_SIZENS */ case 32646: /* IDC_SIZEALL */
				case 32648: /* IDC_NO */ case 32649: /* IDC_HAND */ case 32650: /* IDC_APPSTARTING */
				case 32651: /* IDC_HELP */
					break;
				default:
					return null;
			}
			nint h = IconStockCursorBase + (nId - 32512);
			lock (IconState.oLock) {
				if (!IconState.aIcons.ContainsKey(h)) {
					bool lTip = nId == 32512 || nId == 32649 || nId == 32650 || nId == 32651;
					IconState.aIcons[h] = new IconObject { lCursor = true, nWidth = 32, nHeight = 32, nBitsPixel = 32, nHotX = lTip ? 0 : 16, nHotY = lTip ? 0 : 16, lShared = true };
				}
			}
			return (void*)h;
		}

		/// <summary>The shared stock icon IDI_APPLICATION 32512 .. IDI_SHIELD 32518 (32x32), null for other ids.</summary>
		internal static void* IconStockIcon(int nId)
		{
			if (nId < 32512 || nId > 32518) {
				return null;
			}
			nint h = IconStockIconBase + (nId - 32512);
			lock (IconState.oLock) {
				if (!IconState.aIcons.ContainsKey(h)) {
					IconState.aIcons[h] = new IconObject { nWidth = 32, nHeight = 32, nBitsPixel = 32, nHotX = 16, nHotY = 16, lShared = true };
				}
			}
			return (void*)h;
		}

		public static bool DestroyIcon(void* hIcon)
		{
			lock (IconState.oLock) {
				if (!IconState.aIcons.TryGetValue((nint)hIcon, out IconObject o)) {
					return false;
				}
				if (!o.lShared) {
					IconState.aIcons.Remove((nint)hIcon);
				}
				return true;
			}
		}

		#endregion

		#region The pointer

		private static int nCursorShowCount;
		private static int nCursorX;
		private static int nCursorY;
		private static bool lCursorClipped;
		private static _winRECT sCursorClip;

		/// <summary>
		/// hInstance null: the stock cursors (IDC_ARROW, IDC_IBEAM, IDC_WAIT, IDC_CROSS, IDC_SIZEALL,
		/// IDC_SIZENS, IDC_SIZEWE, IDC_HAND, ...), else the cursor resources (RT_GROUP_CURSOR) of the
		/// loaded modules; null when not found.
		/// </summary>
		public static void* LoadCursor(void* hInstance, IntPtr lpCursorName)
		{
			return LoadImage(hInstance, lpCursorName, 2 /* IMAGE_CURSOR */, 0, 0, 0x40 /* LR_DEFAULTSIZE */ | 0x8000 /* LR_SHARED */);
		}

		/// <summary>Makes a cursor (or null) current; returns the previous one.</summary>
		public static void* SetCursor(void* hCursor)
		{
			if (hCursor != null && IconGet(hCursor) == null) {
				return null;
			}
			lock (IconState.oLock) {
				return (void*)GdiSwap(ref IconState.hCurrent, (nint)hCursor);
			}
		}

		/// <summary>The display counter (starts at 0; the pointer shows while it is >= 0).</summary>
		public static int ShowCursor(bool bShow)
		{
			lock (IconState.oLock) {
				return bShow ? ++nCursorShowCount : --nCursorShowCount;
			}
		}

		public static bool GetCursorPos(_winPOINT* lpPoint)
		{
			if (lpPoint == null) {
				return false;
			}
			lpPoint->x = nCursorX;
			lpPoint->y = nCursorY;
			return true;
		}

		/// <summary>Moves the pointer, kept on the screen and inside the ClipCursor rectangle.</summary>
		public static bool SetCursorPos(int x, int y)
		{
			_winRECT s = CursorLimits();
			nCursorX = Math.Max(s.left, Math.Min(x, s.right - 1));
			nCursorY = Math.Max(s.top, Math.Min(y, s.bottom - 1));
			return true;
		}

		/// <summary>Confines the pointer to the rectangle (null: the whole screen again) and moves it inside.</summary>
		public static bool ClipCursor(_winRECT* lpRect)
		{
			if (lpRect == null) {
				lCursorClipped = false;
				return true;
			}
			sCursorClip = *lpRect;
			lCursorClipped = true;
			return SetCursorPos(nCursorX, nCursorY);
		}

		private static _winRECT CursorLimits()
		{
			var sScreen = new _winRECT { left = 0, top = 0, right = 1024, bottom = 768 };
			if (!lCursorClipped) {
				return sScreen;
			}
			return new _winRECT {
				left = Math.Max(sCursorClip.left, 0),
				top = Math.Max(sCursorClip.top, 0),
				right = Math.Min(Math.Max(sCursorClip.right, sCursorClip.left + 1), 1024),
				bottom = Math.Min(Math.Max(sCursorClip.bottom, sCursorClip.top + 1), 768) };
		}

		#endregion
	}
}
