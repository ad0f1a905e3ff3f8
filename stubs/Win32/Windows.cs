// Stand-in for Windows user32 (window manager) as the VO SDK wraps it: window classes, windows and
// their table (class, text, styles, id, parent, owner, rectangles, visibility, enabled state,
// window longs, properties), focus, activation, capture, painting state, scroll bars, system
// metrics and the keyboard state. Nothing is drawn; the stand-in keeps what it is told.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using VO;
using XSharp.Internal;

namespace VOWin32APILibrary
{
	public static unsafe partial class Functions
	{
		internal static __Wnd __oFocus;
		internal static __Wnd __oActive;
		internal static __Wnd __oCapture;
		internal static __Wnd __oLockUpdate;
		internal static readonly byte[] __aKeyState = new byte[256];
		private static readonly Dictionary<long, List<_winWINDOWPOS>> __aDeferred = new Dictionary<long, List<_winWINDOWPOS>>();
		private static int __nNextDefer = 0x70000;
		private static int __nDefaultPos;

		// ================= classes =================

		/// <summary>Finds a class by name or atom (built-in classes are registered at first use).</summary>
		internal static __WndClass __FindClass(IntPtr lpClassName)
		{
			__EnsureSystemClasses();
			if (__IsAtom(lpClassName))
			{
				ushort nAtom = (ushort)(long)lpClassName;
				foreach (__WndClass c in __aClasses)
					if (c.nAtom == nAtom)
						return c;
				return null;
			}
			return __FindClass(__ReadString(lpClassName));
		}

		internal static __WndClass __FindClass(string cName)
		{
			__EnsureSystemClasses();
			foreach (__WndClass c in __aClasses)
				if (string.Equals(c.cName, cName, StringComparison.OrdinalIgnoreCase))
					return c;
			return null;
		}

		internal static ushort __RegisterClass(__WndClass c)
		{
			if (string.IsNullOrEmpty(c.cName) || __FindClass(c.cName) != null)
				return 0;
			c.nAtom = __AddAtom(c.cName);
			__aClasses.Add(c);
			return c.nAtom;
		}

		public static ushort RegisterClassEx(_winWNDCLASSEX* lpWndClass)
		{
			if (lpWndClass == null)
				return 0;
			__WndClass c = new __WndClass();
			c.cName = __ReadString((IntPtr)lpWndClass->lpszClassName);
			// Only the name, the window procedure and cbWndExtra are copied into the class here;
			// the class style, cbClsExtra, icons, cursor, background brush and menu name are not
			// kept, while Windows keeps all of them for the class.
			c.pWndProc = lpWndClass->lpfnWndProc;
			c.nWndExtra = lpWndClass->cbWndExtra;
			return __RegisterClass(c);
		}

		public static int GetClassName(void* hWnd, IntPtr lpClassName, int nMaxCount)
		{
			__Wnd w = __W(hWnd);
			if (w == null)
				return 0;
			return __WriteString(lpClassName, w.oClass.cName, nMaxCount);
		}

		// ================= creation and destruction =================

		public static void* CreateWindowEx(uint dwExStyle, IntPtr lpClassName, IntPtr lpWindowName, uint dwStyle, int x, int y, int nWidth, int nHeight, void* hwndParent, void* hMenu, void* hInstance, void* lpParam)
		{
			__WndClass c = __FindClass(lpClassName);
			if (c == null)
				return null;
			__Wnd oParent = __W(hwndParent);
			bool lChild = (dwStyle & WS_CHILD) != 0;
			if (lChild && oParent == null)
				return null;

			__Wnd w = new __Wnd();
			w.nHandle = __nNextHandle++;
			w.oClass = c;
			w.cText = lpWindowName == IntPtr.Zero ? "" : __ReadString(lpWindowName);
			w.nExStyle = dwExStyle;
			w.nStyle = dwStyle & ~(uint)(WS_VISIBLE | WS_MAXIMIZE | WS_MINIMIZE);
			if (!lChild && (dwStyle & WS_POPUP) == 0)
				w.nStyle |= (uint)(WS_CAPTION | WS_CLIPSIBLINGS);
			w.pWndProc = c.pWndProc;
			w.aExtra = new byte[Math.Max(0, c.nWndExtra)];
			if (lChild)
			{
				w.oParent = oParent;
				w.nId = (uint)(long)hMenu;
				oParent.aChildren.Add(w);
			}
			else
			{
				w.oParent = __oDesktop;
				w.hMenu = hMenu;
				w.oOwner = oParent == null ? null : __TopLevel(oParent);
				if (w.oOwner == __oDesktop)
					w.oOwner = null;
				__oDesktop.aChildren.Insert(0, w);
			}

			// CW_USEDEFAULT: a cascading position and 3/4 of the screen for top-level windows, 0 for children.
			if (x == CW_USEDEFAULT)
				x = y = lChild ? 0 : 26 * (__nDefaultPos++ % 8);
			if (nWidth == CW_USEDEFAULT)
			{
				nWidth = lChild ? 0 : 768;
				nHeight = lChild ? 0 : 576;
			}
			w.nX = x;
			w.nY = y;
			w.nCx = Math.Max(0, nWidth);
			w.nCy = Math.Max(0, nHeight);
			__aWindows[w.nHandle] = w;

			void* hWnd = w.Handle;
			_winCREATESTRUCT* pcs = (_winCREATESTRUCT*)Arena.Alloc((uint)sizeof(_winCREATESTRUCT));
			try
			{
				pcs->lpCreateParams = lpParam;
				pcs->hInstance = hInstance;
				pcs->hMenu = hMenu;
				pcs->hwndParent = hwndParent;
				pcs->cy = w.nCy;
				pcs->cx = w.nCx;
				pcs->y = w.nY;
				pcs->x = w.nX;
				pcs->style = (int)dwStyle;
				pcs->lpszName = new XSharp.__Psz(lpWindowName);
				pcs->lpszClass = new XSharp.__Psz(lpClassName);
				pcs->dwExStyle = dwExStyle;

				// Windows also sends WM_NCCALCSIZE between WM_NCCREATE and WM_CREATE; here only
				// these two reach the procedure before the WM_SIZE and WM_MOVE of
				// __NotifyPosChange.
				if (SendMessage(hWnd, WM_NCCREATE, 0, (int)(long)pcs) == 0)
				{
					// A refused WM_NCCREATE gets WM_NCDESTROY only.
					__MarkDestroying(w);
					__SendNcDestroy(w);
					return null;
				}
				if (__W(hWnd) == null)
					return null;
				if (SendMessage(hWnd, WM_CREATE, 0, (int)(long)pcs) == -1)
				{
					DestroyWindow(hWnd);
					return null;
				}
				if (__W(hWnd) == null)
					return null;
			}
			finally
			{
				Arena.Free((IntPtr)pcs);
			}
			w.lCreated = true;
			__NotifyPosChange(w, false);

			if ((dwStyle & WS_MAXIMIZE) != 0)
				__SetSizeState(w, SW_MAXIMIZE);
			else if ((dwStyle & WS_MINIMIZE) != 0)
				__SetSizeState(w, SW_MINIMIZE);
			if ((dwStyle & WS_VISIBLE) != 0)
				ShowWindow(hWnd, (dwStyle & WS_MAXIMIZE) != 0 ? SW_SHOWMAXIMIZED : ((dwStyle & WS_MINIMIZE) != 0 ? SW_SHOWMINIMIZED : SW_SHOW));
			return __W(hWnd) == null ? null : hWnd;
		}

		/// <summary>CreateWindowEx with the menu or child id given as an int (cMDIShell passes 3244).</summary>
		public static void* CreateWindowEx(uint dwExStyle, IntPtr lpClassName, IntPtr lpWindowName, uint dwStyle, int x, int y, int nWidth, int nHeight, void* hwndParent, int hMenu, void* hInstance, void* lpParam)
		{
			return CreateWindowEx(dwExStyle, lpClassName, lpWindowName, dwStyle, x, y, nWidth, nHeight, hwndParent, (void*)(long)hMenu, hInstance, lpParam);
		}

		public static bool DestroyWindow(void* hWnd)
		{
			__Wnd w = __W(hWnd);
			if (w == null || w == __oDesktop)
				return false;
			if (w.lDestroying)
				return true;

			// Owned windows go first.
			foreach (__Wnd o in new List<__Wnd>(__oDesktop.aChildren))
				if (o.oOwner == w && !o.lDestroyed)
					DestroyWindow(o.Handle);

			if (__IsInTree(w, __oCapture))
				ReleaseCapture();
			__Hide(w, false);
			if (__IsInTree(w, __oFocus))
				SetFocus(null);
			// WM_DESTROY parent first, WM_NCDESTROY children first, then the table entries go.
			__MarkDestroying(w);
			__SendDestroy(w);
			__SendNcDestroy(w);
			return true;
		}

		private static void __MarkDestroying(__Wnd w)
		{
			w.lDestroying = true;
			foreach (__Wnd c in w.aChildren)
				__MarkDestroying(c);
		}

		private static void __SendDestroy(__Wnd w)
		{
			if (w.lDestroyed)
				return;
			SendMessage(w.Handle, WM_DESTROY, 0, 0);
			foreach (__Wnd c in new List<__Wnd>(w.aChildren))
				__SendDestroy(c);
		}

		private static void __SendNcDestroy(__Wnd w)
		{
			if (w.lDestroyed)
				return;
			foreach (__Wnd c in new List<__Wnd>(w.aChildren))
				__SendNcDestroy(c);
			SendMessage(w.Handle, WM_NCDESTROY, 0, 0);
			w.lDestroyed = true;
			w.oParent?.aChildren.Remove(w);
			__aWindows.Remove(w.nHandle);
			__ForgetWindow(w);
			if (__oFocus == w) __oFocus = null;
			if (__oActive == w) __oActive = null;
			if (__oCapture == w) __oCapture = null;
			if (__oLockUpdate == w) __oLockUpdate = null;
		}

		private static bool __IsInTree(__Wnd oRoot, __Wnd w)
		{
			for (; w != null; w = w.oParent)
				if (w == oRoot)
					return true;
			return false;
		}

		internal static __Wnd __TopLevel(__Wnd w)
		{
			while (w != null && w.oParent != null && w.oParent != __oDesktop)
				w = w.oParent;
			return w;
		}

		/// <summary>Hides w (its parent is to be repainted) and passes the activation on when w had it.</summary>
		private static void __Hide(__Wnd w, bool lErase)
		{
			if (w.IsVisible)
			{
				w.nStyle &= ~(uint)WS_VISIBLE;
				__Invalidate(w.oParent, lErase);
			}
			if (__oActive == w)
				__Activate(__NextToActivate(w));
		}

		/// <summary>After a top-level window closes or hides: its owner when it can take it, else none.</summary>
		private static __Wnd __NextToActivate(__Wnd w)
		{
			__Wnd o = w.oOwner;
			if (o != null && !o.lDestroyed && !o.lDestroying && o.IsVisible && (o.nStyle & WS_DISABLED) == 0)
				return o;
			foreach (__Wnd t in __oDesktop.aChildren)
				if (t != w && !t.lDestroying && t.IsVisible && (t.nStyle & WS_DISABLED) == 0)
					return t;
			return null;
		}

		// ================= relations =================

		public static void* GetWindow(void* hWnd, uint uCmd)
		{
			__Wnd w = __W(hWnd);
			if (w == null)
				return null;
			// Only GW_CHILD and GW_HWNDNEXT are answered; GW_HWNDFIRST, GW_HWNDLAST, GW_HWNDPREV,
			// GW_OWNER and the other commands give null here, where Windows returns the window
			// they name.
			if (uCmd == GW_CHILD)
				return w.aChildren.Count > 0 ? w.aChildren[0].Handle : null;
			List<__Wnd> a = w.oParent?.aChildren;
			int i = a == null ? -1 : a.IndexOf(w);
			return uCmd == GW_HWNDNEXT && i >= 0 && i + 1 < a.Count ? a[i + 1].Handle : null;
		}

		public static void* GetParent(void* hWnd)
		{
			__Wnd w = __W(hWnd);
			if (w == null)
				return null;
			if (w.IsChild)
				return w.oParent == __oDesktop ? null : __H(w.oParent);
			if ((w.nStyle & WS_POPUP) != 0)
				return __H(w.oOwner);
			return null;
		}

		public static void* SetParent(void* hWndChild, void* hWndNewParent)
		{
			__Wnd w = __W(hWndChild);
			if (w == null)
				return null;
			__Wnd oNew = hWndNewParent == null ? __oDesktop : __W(hWndNewParent);
			if (oNew == null || __IsInTree(w, oNew))
				return null;
			__Wnd oOld = w.oParent;
			oOld?.aChildren.Remove(w);
			w.oParent = oNew;
			oNew.aChildren.Insert(0, w);
			return __H(oOld);
		}

		public static bool IsChild(void* hWndParent, void* hWnd)
		{
			__Wnd p = __W(hWndParent);
			__Wnd w = __W(hWnd);
			if (p == null || w == null)
				return false;
			while (w.IsChild && w.oParent != null)
			{
				w = w.oParent;
				if (w == p)
					return true;
			}
			return false;
		}

		public static bool IsWindow(void* hWnd)
		{
			return __W(hWnd) != null;
		}

		public static bool IsWindowVisible(void* hWnd)
		{
			__Wnd w = __W(hWnd);
			if (w == null)
				return false;
			for (; w != null && w != __oDesktop; w = w.oParent)
				if (!w.IsVisible)
					return false;
			return true;
		}

		public static bool IsWindowEnabled(void* hWnd)
		{
			__Wnd w = __W(hWnd);
			return w != null && (w.nStyle & WS_DISABLED) == 0;
		}

		public static bool IsZoomed(void* hWnd)
		{
			__Wnd w = __W(hWnd);
			return w != null && w.IsZoomed;
		}

		public static bool IsIconic(void* hWnd)
		{
			__Wnd w = __W(hWnd);
			return w != null && w.IsIconic;
		}

		/// <summary>Returns TRUE when the window was disabled before.</summary>
		public static bool EnableWindow(void* hWnd, bool bEnable)
		{
			__Wnd w = __W(hWnd);
			if (w == null)
				return false;
			bool lWasDisabled = (w.nStyle & WS_DISABLED) != 0;
			if (lWasDisabled == !bEnable)
				return lWasDisabled;
			if (bEnable)
				w.nStyle &= ~(uint)WS_DISABLED;
			else
			{
				w.nStyle |= (uint)WS_DISABLED;
				if (__IsInTree(w, __oFocus))
					SetFocus(null);
				if (__IsInTree(w, __oCapture))
					ReleaseCapture();
			}
			SendMessage(hWnd, WM_ENABLE, bEnable ? 1u : 0u, 0);
			return lWasDisabled;
		}

		// ================= geometry =================

		/// <summary>Widths of the non-client parts (frame, caption, menu bar, scroll bars).</summary>
		internal static void __NonClient(__Wnd w, out int nLeft, out int nTop, out int nRight, out int nBottom)
		{
			if (w == __oDesktop)
			{
				nLeft = nTop = nRight = nBottom = 0;
				return;
			}
			__FrameWidths(w.nStyle, w.nExStyle, !w.IsChild && w.hMenu != null, out nLeft, out nTop, out nRight, out nBottom);
			if ((w.nStyle & WS_VSCROLL) != 0)
				nRight += GetSystemMetrics(SM_CXVSCROLL);
			if ((w.nStyle & WS_HSCROLL) != 0)
				nBottom += GetSystemMetrics(SM_CYHSCROLL);
		}

		private static void __FrameWidths(uint nStyle, uint nExStyle, bool lMenu, out int nLeft, out int nTop, out int nRight, out int nBottom)
		{
			int nFrame = 0;
			if ((nStyle & WS_THICKFRAME) != 0)
				nFrame = GetSystemMetrics(SM_CXFRAME);
			else if ((nStyle & (WS_BORDER | WS_DLGFRAME)) != 0 || (nExStyle & WS_EX_DLGMODALFRAME) != 0)
				nFrame = GetSystemMetrics(SM_CXBORDER);
			if ((nExStyle & WS_EX_CLIENTEDGE) != 0)
				nFrame += GetSystemMetrics(SM_CXEDGE);
			nLeft = nRight = nBottom = nFrame;
			nTop = nFrame;
			if ((nStyle & WS_CAPTION) == WS_CAPTION)
				nTop += GetSystemMetrics(SM_CYCAPTION);
			if (lMenu)
				nTop += GetSystemMetrics(SM_CYMENU);
		}

		internal static void __ClientSize(__Wnd w, out int nCx, out int nCy)
		{
			if (w.IsIconic)
			{
				nCx = nCy = 0;
				return;
			}
			int l, t, r, b;
			__NonClient(w, out l, out t, out r, out b);
			nCx = Math.Max(0, w.nCx - l - r);
			nCy = Math.Max(0, w.nCy - t - b);
		}

		/// <summary>Screen position of the window's client area origin.</summary>
		internal static void __ClientOrigin(__Wnd w, out int x, out int y)
		{
			if (w == null || w == __oDesktop)
			{
				x = y = 0;
				return;
			}
			int l, t, r, b;
			__NonClient(w, out l, out t, out r, out b);
			__WindowOrigin(w, out x, out y);
			x += l;
			y += t;
		}

		/// <summary>Screen position of the window rectangle's origin.</summary>
		internal static void __WindowOrigin(__Wnd w, out int x, out int y)
		{
			int px, py;
			__ClientOrigin(w.oParent, out px, out py);
			x = px + w.nX;
			y = py + w.nY;
		}

		/// <summary>Sends WM_SIZE and WM_MOVE when the client size or position differs from the last ones sent.</summary>
		internal static void __NotifyPosChange(__Wnd w, bool lForceSize)
		{
			if (!w.lCreated || w.lDestroying)
				return;
			int cx, cy, l, t, r, b;
			__ClientSize(w, out cx, out cy);
			__NonClient(w, out l, out t, out r, out b);
			int x = w.nX + l, y = w.nY + t;
			if (lForceSize || cx != w.nSentCx || cy != w.nSentCy)
			{
				w.nSentCx = cx;
				w.nSentCy = cy;
				int nType = w.IsIconic ? SIZE_MINIMIZED : (w.IsZoomed ? SIZE_MAXIMIZED : SIZE_RESTORED);
				SendMessage(w.Handle, WM_SIZE, (uint)nType, (int)__MakeLong(cx, cy));
			}
			if (x != w.nSentX || y != w.nSentY)
			{
				w.nSentX = x;
				w.nSentY = y;
				SendMessage(w.Handle, WM_MOVE, 0, (int)__MakeLong(x, y));
			}
		}

		public static bool GetWindowRect(void* hWnd, _winRECT* lpRect)
		{
			__Wnd w = __W(hWnd);
			if (w == null || lpRect == null)
				return false;
			int x, y;
			__WindowOrigin(w, out x, out y);
			lpRect->left = x;
			lpRect->top = y;
			lpRect->right = x + w.nCx;
			lpRect->bottom = y + w.nCy;
			return true;
		}

		public static bool GetClientRect(void* hWnd, _winRECT* lpRect)
		{
			__Wnd w = __W(hWnd);
			if (w == null || lpRect == null)
				return false;
			int cx, cy;
			__ClientSize(w, out cx, out cy);
			lpRect->left = 0;
			lpRect->top = 0;
			lpRect->right = cx;
			lpRect->bottom = cy;
			return true;
		}

		public static bool ClientToScreen(void* hWnd, _winPOINT* lpPoint)
		{
			__Wnd w = __W(hWnd);
			if (w == null || lpPoint == null)
				return false;
			int x, y;
			__ClientOrigin(w, out x, out y);
			lpPoint->x += x;
			lpPoint->y += y;
			return true;
		}

		/// <summary>Maps points from one window's client area to another's (null: the screen); returns MAKELONG(dx, dy).</summary>
		public static int MapWindowPoints(void* hWndFrom, void* hWndTo, _winPOINT* lpPoints, uint cPoints)
		{
			__Wnd oFrom = hWndFrom == null ? __oDesktop : __W(hWndFrom);
			__Wnd oTo = hWndTo == null ? __oDesktop : __W(hWndTo);
			if (oFrom == null || oTo == null)
				return 0;
			int fx, fy, tx, ty;
			__ClientOrigin(oFrom, out fx, out fy);
			__ClientOrigin(oTo, out tx, out ty);
			int dx = fx - tx, dy = fy - ty;
			for (uint i = 0; lpPoints != null && i < cPoints; i++)
			{
				lpPoints[i].x += dx;
				lpPoints[i].y += dy;
			}
			return (int)__MakeLong(dx, dy);
		}

		public static bool SetWindowPos(void* hWnd, void* hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags)
		{
			__Wnd w = __W(hWnd);
			if (w == null || w == __oDesktop)
				return false;
			bool lSized = false;
			if ((uFlags & SWP_NOMOVE) == 0)
			{
				w.nX = x;
				w.nY = y;
			}
			if ((uFlags & SWP_NOSIZE) == 0)
			{
				lSized = w.nCx != Math.Max(0, cx) || w.nCy != Math.Max(0, cy);
				w.nCx = Math.Max(0, cx);
				w.nCy = Math.Max(0, cy);
			}
			// HWND_TOPMOST (-1) and HWND_NOTOPMOST (-2) only move the window to the head of its
			// siblings here; Windows also sets or clears WS_EX_TOPMOST, which nExStyle never gets
			// here.
			if ((uFlags & SWP_NOZORDER) == 0)
				__SetZOrder(w, hWndInsertAfter);
			if ((uFlags & SWP_SHOWWINDOW) != 0 && !w.IsVisible)
			{
				w.nStyle |= (uint)WS_VISIBLE;
				__Invalidate(w, true);
			}
			else if ((uFlags & SWP_HIDEWINDOW) != 0 && w.IsVisible)
				__Hide(w, true);
			if (lSized && (uFlags & SWP_NOREDRAW) == 0)
				__Invalidate(w, true);
			// No WM_WINDOWPOSCHANGING or WM_WINDOWPOSCHANGED is sent here, only WM_SIZE and
			// WM_MOVE when they changed, where Windows sends both of these messages around every
			// change.
			__NotifyPosChange(w, false);
			if ((uFlags & SWP_NOACTIVATE) == 0 && !w.IsChild && w.IsVisible && __W(hWnd) != null)
				__Activate(w);
			return true;
		}

		private static void __SetZOrder(__Wnd w, void* hAfter)
		{
			List<__Wnd> a = w.oParent?.aChildren;
			if (a == null)
				return;
			long n = (long)hAfter;
			__Wnd oAfter = (n == 0 || n == 1 || n == -1 || n == -2) ? null : __W(hAfter);
			if (oAfter == w)
				return;
			a.Remove(w);
			if (n == 1)
				a.Add(w);
			else if (oAfter != null && a.Contains(oAfter))
				a.Insert(a.IndexOf(oAfter) + 1, w);
			else
				a.Insert(0, w);
		}

		public static void* BeginDeferWindowPos(int nNumWindows)
		{
			long h = __nNextDefer++;
			__aDeferred[h] = new List<_winWINDOWPOS>();
			return (void*)h;
		}

		public static void* DeferWindowPos(void* hWinPosInfo, void* hWnd, void* hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags)
		{
			List<_winWINDOWPOS> a;
			if (!__aDeferred.TryGetValue((long)hWinPosInfo, out a) || __W(hWnd) == null)
				return null;
			_winWINDOWPOS p = new _winWINDOWPOS();
			p.hwnd = hWnd;
			p.hwndInsertAfter = hWndInsertAfter;
			p.x = x;
			p.y = y;
			p.cx = cx;
			p.cy = cy;
			p.flags = uFlags;
			a.Add(p);
			return hWinPosInfo;
		}

		/// <summary>Applies the recorded positions; the result is a pointer: non-null on success.</summary>
		public static void* EndDeferWindowPos(void* hWinPosInfo)
		{
			List<_winWINDOWPOS> a;
			if (!__aDeferred.TryGetValue((long)hWinPosInfo, out a))
				return null;
			__aDeferred.Remove((long)hWinPosInfo);
			foreach (_winWINDOWPOS p in a)
				SetWindowPos(p.hwnd, p.hwndInsertAfter, p.x, p.y, p.cx, p.cy, p.flags);
			return (void*)1;
		}

		public static bool LockWindowUpdate(void* hWndLock)
		{
			if (hWndLock == null)
			{
				__oLockUpdate = null;
				return true;
			}
			__Wnd w = __W(hWndLock);
			if (w == null || (__oLockUpdate != null && __oLockUpdate != w))
				return false;
			__oLockUpdate = w;
			return true;
		}

		// ================= showing and size states =================

		public static bool ShowWindow(void* hWnd, int nCmdShow)
		{
			__Wnd w = __W(hWnd);
			if (w == null || w == __oDesktop)
				return false;
			bool lWasVisible = w.IsVisible;
			if (nCmdShow == SW_HIDE)
			{
				if (!lWasVisible)
					return false;
				SendMessage(hWnd, WM_SHOWWINDOW, 0, 0);
				if (__W(hWnd) != null)
					__Hide(w, true);
				return true;
			}

			bool lActivate = false;
			int nState = -1;
			switch (nCmdShow)
			{
				case SW_SHOWNORMAL:
				case SW_SHOWDEFAULT:
					nState = SW_SHOWNORMAL; lActivate = true; break;
				case SW_RESTORE:
					nState = SW_RESTORE; lActivate = true; break;
				case SW_SHOWNOACTIVATE:
					nState = SW_SHOWNORMAL; break;
				case SW_SHOWMAXIMIZED:
					nState = SW_MAXIMIZE; lActivate = true; break;
				case SW_SHOWMINIMIZED:
					nState = SW_MINIMIZE; lActivate = true; break;
				case SW_MINIMIZE:
				case SW_SHOWMINNOACTIVE:
				case 11:    // SW_FORCEMINIMIZE
					nState = SW_MINIMIZE; break;
				case SW_SHOW:
					lActivate = true; break;
				case SW_SHOWNA:
				default:
					break;
			}
			if (!lWasVisible)
			{
				SendMessage(hWnd, WM_SHOWWINDOW, 1, 0);
				if (__W(hWnd) == null)
					return false;
				w.nStyle |= (uint)WS_VISIBLE;
				__Invalidate(w, true);
			}
			if (nState >= 0)
				__SetSizeState(w, nState);
			if (__W(hWnd) == null)
				return lWasVisible;
			if (!w.IsChild)
			{
				if (lActivate)
					__Activate(w);
				else if (nState == SW_MINIMIZE && __oActive == w)
					__Activate(__NextToActivate(w));
			}
			return lWasVisible;
		}

		/// <summary>Maximizes (SW_MAXIMIZE), minimizes (SW_MINIMIZE) or restores (SW_SHOWNORMAL, SW_RESTORE) a window.</summary>
		internal static void __SetSizeState(__Wnd w, int nState)
		{
			bool lChanged = false;
			if (nState == SW_MAXIMIZE && !w.IsZoomed)
			{
				if (!w.IsIconic)
					__SaveRestore(w);
				w.nStyle &= ~(uint)WS_MINIMIZE;
				w.nStyle |= (uint)WS_MAXIMIZE;
				int cx, cy;
				if (w.IsChild && w.oParent != null)
					__ClientSize(w.oParent, out cx, out cy);
				else
				{
					cx = GetSystemMetrics(SM_CXSCREEN);
					cy = GetSystemMetrics(SM_CYSCREEN);
				}
				w.nX = 0;
				w.nY = 0;
				w.nCx = cx;
				w.nCy = cy;
				lChanged = true;
			}
			else if (nState == SW_MINIMIZE && !w.IsIconic)
			{
				if (!w.IsZoomed)
					__SaveRestore(w);
				w.lRestoreToZoomed = w.IsZoomed;
				w.nStyle &= ~(uint)WS_MAXIMIZE;
				w.nStyle |= (uint)WS_MINIMIZE;
				int l, t, r, b;
				__FrameWidths(w.nStyle, w.nExStyle, false, out l, out t, out r, out b);
				w.nCx = 160;
				w.nCy = Math.Max(t + b, GetSystemMetrics(SM_CYCAPTION) + 2 * GetSystemMetrics(SM_CYFRAME));
				if (w.IsChild && w.oParent != null)
				{
					int cx, cy;
					__ClientSize(w.oParent, out cx, out cy);
					w.nX = 0;
					w.nY = Math.Max(0, cy - w.nCy);
				}
				else
				{
					w.nX = -32000;
					w.nY = -32000;
				}
				lChanged = true;
			}
			else if ((nState == SW_SHOWNORMAL || nState == SW_RESTORE) && (w.IsZoomed || w.IsIconic))
			{
				if (w.IsIconic && w.lRestoreToZoomed && nState == SW_RESTORE)
				{
					w.nStyle &= ~(uint)WS_MINIMIZE;
					w.lRestoreToZoomed = false;
					__SetSizeState(w, SW_MAXIMIZE);
					return;
				}
				w.nStyle &= ~(uint)(WS_MINIMIZE | WS_MAXIMIZE);
				w.lRestoreToZoomed = false;
				w.nX = w.nRestX;
				w.nY = w.nRestY;
				w.nCx = w.nRestCx;
				w.nCy = w.nRestCy;
				lChanged = true;
			}
			if (lChanged)
			{
				__Invalidate(w, true);
				__NotifyPosChange(w, true);
			}
		}

		private static void __SaveRestore(__Wnd w)
		{
			w.nRestX = w.nX;
			w.nRestY = w.nY;
			w.nRestCx = w.nCx;
			w.nRestCy = w.nCy;
		}

		// ================= text, longs, properties =================

		public static bool SetWindowText(void* hWnd, IntPtr lpString)
		{
			if (__W(hWnd) == null)
				return false;
			IntPtr p = __ArenaString(__ReadString(lpString));
			try
			{
				return SendMessage(hWnd, WM_SETTEXT, 0, (int)(long)p) != 0;
			}
			finally
			{
				Arena.Free(p);
			}
		}

		public static int GetWindowText(void* hWnd, IntPtr lpString, int nMaxCount)
		{
			if (__W(hWnd) == null || lpString == IntPtr.Zero || nMaxCount <= 0)
				return 0;
			IntPtr p = Arena.Alloc((uint)nMaxCount + 1);
			try
			{
				int n = SendMessage(hWnd, WM_GETTEXT, (uint)nMaxCount, (int)(long)p);
				n = Math.Max(0, Math.Min(n, nMaxCount - 1));
				Buffer.MemoryCopy((void*)p, (void*)lpString, nMaxCount, n);
				((byte*)lpString)[n] = 0;
				return n;
			}
			finally
			{
				Arena.Free(p);
			}
		}

		public static int GetWindowLong(void* hWnd, int nIndex)
		{
			__Wnd w = __W(hWnd);
			if (w == null)
				return 0;
			// GWL_EXSTYLE and the other negative indexes besides GWL_STYLE and GWL_ID give 0 here,
			// while Windows returns the value they name.
			switch (nIndex)
			{
				case GWL_STYLE: return (int)w.nStyle;
				case GWL_ID: return (int)w.nId;
			}
			return nIndex < 0 ? 0 : __Extra(w, nIndex);
		}

		public static int SetWindowLong(void* hWnd, int nIndex, int dwNewLong)
		{
			__Wnd w = __W(hWnd);
			if (w == null)
				return 0;
			int nOld = GetWindowLong(hWnd, nIndex);
			// Setting GWL_EXSTYLE or another negative index besides these two stores nothing here
			// and returns 0, unlike Windows, which stores the value.
			if (nIndex == GWL_STYLE)
				w.nStyle = (uint)dwNewLong;     // visibility set this way changes the flag only, as in Windows
			else if (nIndex == GWL_ID)
				w.nId = (uint)dwNewLong;
			else if (nIndex >= 0)
				__Extra(w, nIndex) = dwNewLong;
			return nOld;
		}

		/// <summary>The window's extra bytes at nIndex as a long (the bytes grow to hold it).</summary>
		private static ref int __Extra(__Wnd w, int nIndex)
		{
			// An index past the extra bytes grows them here and stores the value; Windows fails
			// with 0 for an index beyond cbWndExtra minus 4 and stores nothing.
			if (w.aExtra == null || w.aExtra.Length < nIndex + 4)
				Array.Resize(ref w.aExtra, nIndex + 4);
			return ref System.Runtime.CompilerServices.Unsafe.As<byte, int>(ref w.aExtra[nIndex]);
		}

		/// <summary>The window procedure (GWL_WNDPROC, subclassing) at full width.</summary>
		public static void* GetWindowLongPtr(void* hWnd, int nIndex)
		{
			__Wnd w = __W(hWnd);
			// Only GWL_WNDPROC is kept at full width; GWLP_USERDATA and the other indexes give
			// null here and SetWindowLongPtr ignores them, while Windows stores and returns them.
			return w == null || nIndex != GWL_WNDPROC ? null : w.pWndProc;
		}

		public static void* SetWindowLongPtr(void* hWnd, int nIndex, void* dwNewLong)
		{
			__Wnd w = __W(hWnd);
			if (w == null || nIndex != GWL_WNDPROC)
				return null;
			void* pOld = w.pWndProc;
			w.pWndProc = dwNewLong;
			return pOld;
		}

		public static int CallWindowProc(void* lpPrevWndFunc, void* hWnd, uint Msg, uint wParam, int lParam)
		{
			return __CallProc(lpPrevWndFunc, hWnd, Msg, wParam, lParam);
		}

		/// <summary>The property key of an atom or a string (strings share the atom table).</summary>
		private static int __PropKey(IntPtr lpString, bool lAdd)
		{
			if (__IsAtom(lpString))
				return (int)(long)lpString;
			string c = __ReadString(lpString);
			return lAdd ? __AddAtom(c) : __FindAtom(c);
		}

		public static bool SetProp(void* hWnd, IntPtr lpString, void* hData)
		{
			__Wnd w = __W(hWnd);
			if (w == null)
				return false;
			int nKey = __PropKey(lpString, true);
			if (nKey == 0)
				return false;
			w.aProps[nKey] = (IntPtr)hData;
			return true;
		}

		public static void* GetProp(void* hWnd, IntPtr lpString)
		{
			__Wnd w = __W(hWnd);
			if (w == null)
				return null;
			IntPtr p;
			int nKey = __PropKey(lpString, false);
			return nKey != 0 && w.aProps.TryGetValue(nKey, out p) ? (void*)p : null;
		}

		public static void* RemoveProp(void* hWnd, IntPtr lpString)
		{
			__Wnd w = __W(hWnd);
			if (w == null)
				return null;
			IntPtr p;
			int nKey = __PropKey(lpString, false);
			if (nKey == 0 || !w.aProps.TryGetValue(nKey, out p))
				return null;
			w.aProps.Remove(nKey);
			return (void*)p;
		}

		public static void* GetDlgItem(void* hDlg, int nIDDlgItem)
		{
			__Wnd w = __W(hDlg);
			if (w == null)
				return null;
			foreach (__Wnd c in w.aChildren)
				if ((int)c.nId == nIDDlgItem && !c.lDestroyed)
					return c.Handle;
			return null;
		}

		// ================= focus, activation, capture =================

		public static void* GetFocus()
		{
			return __H(__oFocus);
		}

		public static void* SetFocus(void* hWnd)
		{
			void* hBefore = __H(__oFocus);
			__Wnd w = __W(hWnd);
			if (hWnd != null)
			{
				if (w == null || w == __oDesktop)
					return null;
				__Activate(__TopLevel(w));
				if (__W(hWnd) == null)
					return hBefore;
			}
			__Wnd oOld = __oFocus;
			if (oOld == w)
				return hBefore;
			__oFocus = w;
			if (oOld != null)
				SendMessage(oOld.Handle, WM_KILLFOCUS, (uint)(w?.nHandle ?? 0), 0);
			if (w != null && __oFocus == w)
				SendMessage(hWnd, WM_SETFOCUS, (uint)(oOld?.nHandle ?? 0), 0);
			return hBefore;
		}

		public static void* GetActiveWindow()
		{
			return __H(__oActive);
		}

		public static void* SetActiveWindow(void* hWnd)
		{
			void* hOld = __H(__oActive);
			__Wnd w = __W(hWnd);
			if (w == null)
				return null;
			__Activate(__TopLevel(w));
			return hOld;
		}

		public static bool SetForegroundWindow(void* hWnd)
		{
			__Wnd w = __W(hWnd);
			if (w == null)
				return false;
			__Activate(__TopLevel(w));
			return true;
		}

		/// <summary>Moves activation between top-level windows: WM_NCACTIVATE and WM_ACTIVATE to both.</summary>
		internal static void __Activate(__Wnd wNew)
		{
			if (wNew == __oDesktop)
				wNew = null;
			__Wnd wOld = __oActive;
			if (wOld == wNew)
				return;
			__oActive = wNew;
			if (wNew != null)
			{
				__oDesktop.aChildren.Remove(wNew);
				__oDesktop.aChildren.Insert(0, wNew);
			}
			if (wOld != null)
			{
				SendMessage(wOld.Handle, WM_NCACTIVATE, 0, 0);
				SendMessage(wOld.Handle, WM_ACTIVATE, __MakeLong(WA_INACTIVE, wOld.IsIconic ? 1 : 0), wNew == null ? 0 : wNew.nHandle);
			}
			if (wNew != null && __oActive == wNew)
			{
				SendMessage(wNew.Handle, WM_NCACTIVATE, 1, 0);
				SendMessage(wNew.Handle, WM_ACTIVATE, __MakeLong(WA_ACTIVE, wNew.IsIconic ? 1 : 0), wOld == null ? 0 : wOld.nHandle);
			}
			// The focus does not stay in a window that is no longer active.
			if (__oFocus != null && (__oActive == null || !__IsInTree(__oActive, __oFocus)))
				SetFocus(null);
		}

		public static void* GetCapture()
		{
			return __H(__oCapture);
		}

		public static void* SetCapture(void* hWnd)
		{
			__Wnd oOld = __oCapture;
			__Wnd w = __W(hWnd);
			if (w == null)
				return __H(oOld);
			__oCapture = w;
			if (oOld != null && oOld != w)
				SendMessage(oOld.Handle, WM_CAPTURECHANGED, 0, w.nHandle);
			return __H(oOld);
		}

		public static bool ReleaseCapture()
		{
			__Wnd oOld = __oCapture;
			__oCapture = null;
			if (oOld != null)
				SendMessage(oOld.Handle, WM_CAPTURECHANGED, 0, 0);
			return true;
		}

		// ================= painting =================

		/// <summary>Marks a window (and its children) as needing paint.</summary>
		internal static void __Invalidate(__Wnd w, bool lErase)
		{
			if (w == null || w == __oDesktop || w.lDestroyed)
				return;
			int cx, cy;
			__ClientSize(w, out cx, out cy);
			w.rcUpdate.left = 0;
			w.rcUpdate.top = 0;
			w.rcUpdate.right = cx;
			w.rcUpdate.bottom = cy;
			w.lInvalid = true;
			w.lPaintDue = true;
			w.lErase |= lErase;
			w.lNcPaint = true;
			foreach (__Wnd c in w.aChildren)
				__Invalidate(c, lErase);
		}

		public static bool InvalidateRect(void* hWnd, _winRECT* lpRect, bool bErase)
		{
			if (hWnd == null)
			{
				foreach (__Wnd t in new List<__Wnd>(__oDesktop.aChildren))
					__Invalidate(t, bErase);
				return true;
			}
			__Wnd w = __W(hWnd);
			if (w == null)
				return false;
			if (lpRect == null)
			{
				__Invalidate(w, bErase);
				return true;
			}
			if (w.lInvalid)
			{
				w.rcUpdate.left = Math.Min(w.rcUpdate.left, lpRect->left);
				w.rcUpdate.top = Math.Min(w.rcUpdate.top, lpRect->top);
				w.rcUpdate.right = Math.Max(w.rcUpdate.right, lpRect->right);
				w.rcUpdate.bottom = Math.Max(w.rcUpdate.bottom, lpRect->bottom);
			}
			else
				w.rcUpdate = *lpRect;
			w.lInvalid = true;
			w.lPaintDue = true;
			w.lErase |= bErase;
			return true;
		}

		public static bool UpdateWindow(void* hWnd)
		{
			__Wnd w = __W(hWnd);
			if (w == null)
				return false;
			if (w.lInvalid && IsWindowVisible(hWnd))
			{
				w.lPaintDue = false;
				SendMessage(hWnd, WM_PAINT, 0, 0);
			}
			return true;
		}

		public static void* BeginPaint(void* hWnd, _winPAINTSTRUCT* lpPaint)
		{
			__Wnd w = __W(hWnd);
			if (w == null || lpPaint == null)
				return null;
			void* hDC = __CreateWindowDC(hWnd);
			bool lErase = w.lErase;
			_winRECT rc = w.rcUpdate;
			if (!w.lInvalid)
			{
				rc.left = rc.top = rc.right = rc.bottom = 0;
			}
			w.lInvalid = false;
			w.lPaintDue = false;
			w.lErase = false;
			// The frame of a window shown, sized or invalidated whole is painted first.
			if (w.lNcPaint)
			{
				w.lNcPaint = false;
				SendMessage(hWnd, WM_NCPAINT, 1, 0);
			}
			int nErased = lErase ? SendMessage(hWnd, WM_ERASEBKGND, (uint)(long)hDC, 0) : 1;
			lpPaint->hdc = hDC;
			lpPaint->fErase = nErased == 0 ? 1 : 0;
			lpPaint->rcPaint = rc;
			lpPaint->fRestore = 0;
			lpPaint->fIncUpdate = 0;
			return hDC;
		}

		public static bool EndPaint(void* hWnd, _winPAINTSTRUCT* lpPaint)
		{
			if (lpPaint != null && lpPaint->hdc != null)
				ReleaseDC(hWnd, lpPaint->hdc);
			return true;
		}

		// ================= system metrics =================

		public static int GetSystemMetrics(int nIndex)
		{
			// Fixed values for a 1024 by 768 screen stand for the live ones; any index not listed
			// gives 0 here, while Windows answers many more indexes with a real value.
			switch (nIndex)
			{
				case SM_CXSCREEN: return 1024;
				case SM_CYSCREEN: return 768;
				case SM_CXVSCROLL: return 17;
				case SM_CYHSCROLL: return 17;
				case SM_CYCAPTION: return 23;
				case SM_CXBORDER: return 1;
				case SM_CYMENU: return 20;
				case SM_CXFRAME: return 4;
				case SM_CYFRAME: return 4;
				case SM_CXEDGE: return 2;
			}
			return 0;
		}

		// ================= scroll bars =================

		/// <summary>The scroll data of a window bar or a SCROLLBAR control (null when there is none).</summary>
		internal static __ScrollData __Scroll(__Wnd w, int nBar)
		{
			if (w == null)
				return null;
			switch (nBar)
			{
				case SB_HORZ: return w.oHScroll ??= new __ScrollData();
				case SB_VERT: return w.oVScroll ??= new __ScrollData();
				case SB_CTL: return (w.oControl as __ScrollBarControl)?.oData;
			}
			return null;
		}

		private static void __ShowBar(__Wnd w, int nBar, bool lShow)
		{
			uint nBits = nBar == SB_HORZ ? (uint)WS_HSCROLL : (nBar == SB_VERT ? (uint)WS_VSCROLL : (uint)(WS_HSCROLL | WS_VSCROLL));
			uint nOld = w.nStyle;
			if (lShow)
				w.nStyle |= nBits;
			else
				w.nStyle &= ~nBits;
			if (nOld != w.nStyle)
			{
				__Invalidate(w, true);
				__NotifyPosChange(w, false);
			}
		}

		/// <summary>
		/// Sets the fields the mask names, then clamps the page into the range and the position into
		/// [min, max - max(page - 1, 0)]. A window's own bar shows when its range needs one and hides
		/// when not (SIF_DISABLENOSCROLL: it stays, arrows disabled).
		/// </summary>
		public static int SetScrollInfo(void* hWnd, int fnBar, _winSCROLLINFO* lpsi, bool fRedraw)
		{
			__Wnd w = __W(hWnd);
			__ScrollData s = __Scroll(w, fnBar);
			if (s == null || lpsi == null)
				return 0;
			uint m = lpsi->fMask;
			if ((m & SIF_RANGE) != 0)
			{
				s.nMin = lpsi->nMin;
				s.nMax = lpsi->nMax;
			}
			if ((m & SIF_PAGE) != 0)
				s.nPage = lpsi->nPage;
			if ((m & SIF_POS) != 0)
				s.nPos = lpsi->nPos;
			long nRange = Math.Max(0, (long)s.nMax - s.nMin + 1);
			if (s.nPage > nRange)
				s.nPage = (uint)nRange;
			s.nPos = (int)Math.Max(s.nMin, Math.Min(s.nPos, (long)s.nMax - Math.Max((long)s.nPage - 1, 0)));
			if (fnBar != SB_CTL && (m & (SIF_RANGE | SIF_PAGE)) != 0)
			{
				bool lNeeded = s.nMax > s.nMin && (s.nPage == 0 || (long)s.nPage <= (long)s.nMax - s.nMin);
				bool lShow = lNeeded || (m & SIF_DISABLENOSCROLL) != 0;
				if (lShow)
					s.nArrows = lNeeded ? ESB_ENABLE_BOTH : (uint)ESB_DISABLE_BOTH;
				__ShowBar(w, fnBar, lShow);
			}
			return s.nPos;
		}

		public static bool GetScrollInfo(void* hWnd, int fnBar, _winSCROLLINFO* lpsi)
		{
			__ScrollData s = __Scroll(__W(hWnd), fnBar);
			if (s == null || lpsi == null)
				return false;
			// SIF_TRACKPOS is not answered: nTrackPos keeps what the caller put there, where
			// Windows fills it with the thumb's tracking position.
			if ((lpsi->fMask & SIF_RANGE) != 0)
			{
				lpsi->nMin = s.nMin;
				lpsi->nMax = s.nMax;
			}
			if ((lpsi->fMask & SIF_PAGE) != 0)
				lpsi->nPage = s.nPage;
			if ((lpsi->fMask & SIF_POS) != 0)
				lpsi->nPos = s.nPos;
			return true;
		}

		public static int GetScrollPos(void* hWnd, int nBar)
		{
			__ScrollData s = __Scroll(__W(hWnd), nBar);
			return s == null ? 0 : s.nPos;
		}

		public static bool ShowScrollBar(void* hWnd, int wBar, bool bShow)
		{
			__Wnd w = __W(hWnd);
			if (w == null)
				return false;
			if (wBar == SB_CTL)
			{
				ShowWindow(hWnd, bShow ? SW_SHOW : SW_HIDE);
				return true;
			}
			__ShowBar(w, wBar, bShow);
			return true;
		}

		/// <summary>Returns FALSE when the arrows were already in that state.</summary>
		public static bool EnableScrollBar(void* hWnd, uint wSBflags, uint wArrows)
		{
			__Wnd w = __W(hWnd);
			if (w == null)
				return false;
			bool lChanged = false;
			foreach (int nBar in wSBflags == SB_BOTH ? new[] { SB_HORZ, SB_VERT } : new[] { (int)wSBflags })
			{
				__ScrollData s = __Scroll(w, nBar);
				if (s == null)
					continue;
				lChanged |= s.nArrows != wArrows;
				s.nArrows = wArrows;
			}
			// A scroll bar control with both arrows enabled or disabled is enabled or disabled itself.
			if (wSBflags == SB_CTL && (wArrows == ESB_ENABLE_BOTH || wArrows == ESB_DISABLE_BOTH))
				EnableWindow(hWnd, wArrows == ESB_ENABLE_BOTH);
			return lChanged;
		}

		// ================= default procedure =================

		public static int DefWindowProc(void* hWnd, uint Msg, uint wParam, int lParam)
		{
			__Wnd w = __W(hWnd);
			if (w == null)
				return 0;
			switch ((int)Msg)
			{
				case WM_NCCREATE:
					return 1;
				case WM_SETTEXT:
					w.cText = __ReadString((IntPtr)__Ptr(lParam));
					return 1;
				case WM_GETTEXT:
					if (wParam == 0 || lParam == 0)
						return 0;
					return __WriteString((IntPtr)__Ptr(lParam), w.cText, (int)wParam);
				case WM_GETTEXTLENGTH:
					return __Bytes(w.cText).Length;
				case WM_CLOSE:
					DestroyWindow(hWnd);
					return 0;
				case WM_SYSCOMMAND:
					// Only SC_CLOSE is acted on; SC_MINIMIZE, SC_MAXIMIZE, SC_RESTORE and the
					// other system commands do nothing here, while Windows carries them out.
					if ((wParam & 0xFFF0) == SC_CLOSE)
						SendMessage(hWnd, WM_CLOSE, 0, 0);
					return 0;
				case WM_ERASEBKGND:
					return 1;
				case WM_PAINT:
					w.lInvalid = false;
					w.lPaintDue = false;
					w.lErase = false;
					return 0;
				case WM_NCACTIVATE:
					return 1;
				case WM_ACTIVATE:
					if (__LoWord(wParam) != WA_INACTIVE && !w.IsIconic && !__IsInTree(w, __oFocus))
						SetFocus(hWnd);
					return 0;
				case WM_MOUSEACTIVATE:
					if (w.IsChild && w.oParent != null && w.oParent != __oDesktop)
					{
						int n = SendMessage(w.oParent.Handle, Msg, wParam, lParam);
						if (n != 0)
							return n;
					}
					return MA_ACTIVATE;
				case WM_CONTEXTMENU:
				case WM_MOUSEWHEEL:
					if (w.IsChild && w.oParent != null && w.oParent != __oDesktop)
						return SendMessage(w.oParent.Handle, Msg, wParam, lParam);
					return 0;
			}
			// Every message not listed returns 0 with no further action, where the Windows
			// DefWindowProc has default handling for many of them, such as WM_NCHITTEST and
			// WM_SETCURSOR.
			return 0;
		}

		// ================= keyboard =================

		public static short GetKeyState(int nVirtKey)
		{
			if (nVirtKey < 0 || nVirtKey > 255)
				return 0;
			byte b = __aKeyState[nVirtKey];
			return (short)(((b & 0x80) != 0 ? 0xFF80 : 0) | (b & 1));
		}

		public static bool GetKeyboardState(byte* lpKeyState)
		{
			if (lpKeyState == null)
				return false;
			for (int i = 0; i < 256; i++)
				lpKeyState[i] = __aKeyState[i];
			return true;
		}

		public static bool SetKeyboardState(byte* lpKeyState)
		{
			if (lpKeyState == null)
				return false;
			for (int i = 0; i < 256; i++)
				__aKeyState[i] = lpKeyState[i];
			return true;
		}

		// ================= message box, beep =================

		/// <summary>Records the call and answers as the user (User.QueueMessageBoxAnswer) or with the default button.</summary>
		public static int MessageBox(void* hWnd, IntPtr lpText, IntPtr lpCaption, uint uType)
		{
			return User.__MessageBox(hWnd, __ReadString(lpText), lpCaption == IntPtr.Zero ? "Error" : __ReadString(lpCaption), uType);
		}

		public static bool MessageBeep(uint uType)
		{
			// No sound is played and the type is ignored; the call is only counted in
			// User.BeepCount.
			User.BeepCount++;
			return true;
		}
	}
}
