// Stand-in for Windows user32 MDI frames (the MDICLIENT class, DefFrameProc, DefMDIChildProc) and
// dialog boxes as the VO SDK wraps them.
using System;
using System.Collections.Generic;
using VO;

namespace VOWin32APILibrary
{
	/// <summary>State of an MDICLIENT window: the active child and the first child id.</summary>
	internal sealed unsafe class __MdiClient : __Control
	{
		public __Wnd oActive;
		public uint nFirstId;
		public override int Message(uint uMsg, uint wParam, int lParam) => Functions.__MdiClientMessage(this, uMsg, wParam, lParam);
	}

	public static unsafe partial class Functions
	{
		internal static readonly Dictionary<long, IntPtr> __aDlgProcs = new Dictionary<long, IntPtr>();
		internal static readonly Dictionary<long, int> __aDlgEnded = new Dictionary<long, int>();

		/// <summary>
		/// Creates a window of the dialog class "#32770" whose messages go to pDlgProc first (a
		/// dialog procedure: nonzero when it handled the message); it does not send WM_INITDIALOG.
		/// </summary>
		internal static void* __CreateDialogWindow(string cCaption, uint nStyle, int nX, int nY, int nWidth, int nHeight, void* hParent, void* pDlgProc)
		{
			IntPtr pClass = __ArenaString("#32770");
			IntPtr pCaption = __ArenaString(cCaption);
			void* hDlg = CreateWindowEx(0, pClass, pCaption, nStyle, nX, nY, nWidth, nHeight, hParent, null, null, null);
			XSharp.Internal.Arena.Free(pClass);
			XSharp.Internal.Arena.Free(pCaption);
			if (hDlg != null)
				__aDlgProcs[(long)hDlg] = (IntPtr)pDlgProc;
			return hDlg;
		}

		/// <summary>The dialog class procedure: the dialog procedure first, then WM_CLOSE as IDCANCEL, then DefWindowProc.</summary>
		public static int DefDlgProc(void* hDlg, uint uMsg, uint wParam, int lParam)
		{
			if (__aDlgProcs.TryGetValue((long)hDlg, out IntPtr pProc) && __CallProc((void*)pProc, hDlg, uMsg, wParam, lParam) != 0)
				return uMsg == WM_INITDIALOG ? 1 : 0;
			if (uMsg == WM_CLOSE)
			{
				PostMessage(hDlg, WM_COMMAND, IDCANCEL, 0);
				return 0;
			}
			return DefWindowProc(hDlg, uMsg, wParam, lParam);
		}

		public const int WM_MDICREATE = 0x0220, WM_MDIDESTROY = 0x0221, WM_MDIACTIVATE = 0x0222, WM_MDINEXT = 0x0224, WM_MDITILE = 0x0226, WM_MDICASCADE = 0x0227, WM_MDIICONARRANGE = 0x0228, WM_MDIGETACTIVE = 0x0229, WM_MDISETMENU = 0x0230, WM_MDIREFRESHMENU = 0x0234;

		/// <summary>
		/// MDICLIENT: WM_MDICREATE creates a child (CW_USEDEFAULT: cascaded, 3/4 of the client) and
		/// activates it; WM_MDIACTIVATE/WM_MDINEXT/WM_MDIDESTROY move the activation (WM_NCACTIVATE
		/// and WM_MDIACTIVATE to the child losing it and the one gaining it, the latter on top);
		/// cascade, tile and icon arrangement place the visible children; WM_MDISETMENU sets the
		/// frame's menu (not for a null menu).
		/// </summary>
		internal static int __MdiClientMessage(__MdiClient c, uint uMsg, uint wParam, int lParam)
		{
			__Wnd w = c.oWnd, o;
			List<__Wnd> a = w.aChildren;
			int cx, cy, n = a.Count;
			__ClientSize(w, out cx, out cy);
			switch ((int)uMsg)
			{
				case WM_CREATE:
					w.nStyle &= ~(uint)(WS_HSCROLL | WS_VSCROLL);
					c.nFirstId = ((_winCLIENTCREATESTRUCT*)((_winCREATESTRUCT*)__Ptr(lParam))->lpCreateParams)->idFirstChild;
					return 0;
				case WM_MDICREATE:
					{
						_winMDICREATESTRUCT* m = (_winMDICREATESTRUCT*)__Ptr(lParam);
						// WS_CHILD | WS_CLIPSIBLINGS
						void* h = CreateWindowEx(WS_EX_MDICHILD, m->szClass, m->szTitle, m->style | 0x44000000u, m->x == CW_USEDEFAULT ? 26 * (n % 8) : m->x, m->y == CW_USEDEFAULT ? 26 * (n % 8) : m->y,
							m->cx == CW_USEDEFAULT ? cx * 3 / 4 : m->cx, m->cy == CW_USEDEFAULT ? cy * 3 / 4 : m->cy, w.Handle, (void*)(c.nFirstId + n), m->hOwner, m);
						__MdiActivate(c, __W(h));
						return (int)(long)h;
					}
				case WM_MDIDESTROY:
					if ((o = __W((void*)(long)wParam)) == null)
						return 0;
					if (o == c.oActive)
						__MdiActivate(c, a.Find(x => x != o && x.IsVisible));
					DestroyWindow(o.Handle);
					return 0;
				case WM_MDIACTIVATE:
					__MdiActivate(c, __W((void*)(long)wParam));
					return 0;
				case WM_MDIGETACTIVE:
					return c.oActive == null || c.oActive.lDestroying ? 0 : c.oActive.nHandle;
				case WM_MDINEXT:
					if (n > 1)
					{
						o = a[0];
						__MdiActivate(c, a[lParam == 0 ? 1 : n - 1]);
						if (lParam == 0)
							SetWindowPos(o.Handle, HWND_BOTTOM, 0, 0, 0, 0, 0x13);
					}
					return 0;
				case WM_MDICASCADE:
				case WM_MDITILE:
				case WM_MDIICONARRANGE:
					{
						// Cascade and icons bottom first; tile top first: MDITILE_HORIZONTAL (1) stacks them, else side by side.
						List<__Wnd> b = a.FindAll(x => x.IsVisible && x.IsIconic == (uMsg == WM_MDIICONARRANGE));
						n = b.Count;
						for (int i = 0; i < n; i++)
						{
							o = b[uMsg == WM_MDITILE ? i : n - 1 - i];
							if (uMsg == WM_MDICASCADE)
								SetWindowPos(o.Handle, null, 26 * i, 26 * i, cx * 3 / 4, cy * 3 / 4, 0x14);
							else if (uMsg == WM_MDITILE)
								SetWindowPos(o.Handle, null, wParam == 1 ? 0 : i * cx / n, wParam == 1 ? i * cy / n : 0, wParam == 1 ? cx : cx / n, wParam == 1 ? cy / n : cy, 0x14);
							else
								SetWindowPos(o.Handle, null, 160 * i, cy - o.nCy, 0, 0, 0x15);
						}
						return n;
					}
				case WM_MDISETMENU:
					{
						void* hOld = w.oParent.hMenu;
						if (wParam != 0)
							SetMenu(w.oParent.Handle, (void*)(long)wParam);
						return (int)(long)hOld;
					}
				case WM_MDIREFRESHMENU:
					return (int)(long)w.oParent.hMenu;
			}
			return DefWindowProc(w.Handle, uMsg, wParam, lParam);
		}

		private static void __MdiActivate(__MdiClient c, __Wnd n)
		{
			__Wnd o = c.oActive;
			if (o == n)
				return;
			c.oActive = n;
			uint hOld = (uint)(o == null ? 0 : o.nHandle);
			int hNew = n == null ? 0 : n.nHandle;
			if (o != null)
			{
				SendMessage(o.Handle, WM_NCACTIVATE, 0, 0);
				SendMessage(o.Handle, WM_MDIACTIVATE, hOld, hNew);
			}
			if (n != null)
			{
				SetWindowPos(n.Handle, HWND_TOP, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE);
				SendMessage(n.Handle, WM_NCACTIVATE, 1, 0);
				SendMessage(n.Handle, WM_MDIACTIVATE, hOld, hNew);
			}
		}

		/// <summary>A command with a child's id (its Window menu entry) activates that child; the rest as DefWindowProc.</summary>
		public static int DefFrameProc(void* hwnd, void* hWndMDIClient, uint uMsg, uint wParam, int lParam)
		{
			__Wnd c = __W(hWndMDIClient);
			if (uMsg == WM_COMMAND && c != null)
				foreach (__Wnd w in c.aChildren)
					if (w.nId == (wParam & 0xFFFF))
						return SendMessage(hWndMDIClient, WM_MDIACTIVATE, (uint)w.nHandle, 0);
			return DefWindowProc(hwnd, uMsg, wParam, lParam);
		}

		/// <summary>WM_CHILDACTIVATE activates the child, WM_CLOSE destroys it (WM_MDIDESTROY), SC_NEXTWINDOW activates the next; the rest (maximizing within the client ...) as DefWindowProc.</summary>
		public static int DefMDIChildProc(void* hwnd, uint uMsg, uint wParam, int lParam)
		{
			void* hClient = GetParent(hwnd);
			switch ((int)uMsg)
			{
				case WM_CHILDACTIVATE:
					return SendMessage(hClient, WM_MDIACTIVATE, (uint)(long)hwnd, 0);
				case WM_CLOSE:
					return SendMessage(hClient, WM_MDIDESTROY, (uint)(long)hwnd, 0);
				case WM_SYSCOMMAND when (wParam & 0xFFF0) == 0xF040:
					return SendMessage(hClient, WM_MDINEXT, 0, 0);
			}
			return DefWindowProc(hwnd, uMsg, wParam, lParam);
		}

		/// <summary>Ctrl+F4 closes the active MDI child (SC_CLOSE), Ctrl+F6 activates the next (SC_NEXTWINDOW).</summary>
		public static bool TranslateMDISysAccel(void* hWndClient, _winMSG* lpMsg)
		{
			void* hActive = (void*)(long)SendMessage(hWndClient, WM_MDIGETACTIVE, 0, 0);
			if (hActive == null || lpMsg->message != WM_KEYDOWN && lpMsg->message != WM_SYSKEYDOWN || (__aKeyState[VK_CONTROL] & 0x80) == 0 || lpMsg->wParam != 0x73 && lpMsg->wParam != 0x75)
				return false;
			SendMessage(hActive, WM_SYSCOMMAND, lpMsg->wParam == 0x73 ? 0xF060u : 0xF040u, 0);
			return true;
		}

		/// <summary>
		/// Runs the dialog of the DIALOGEX or DIALOG template lpTemplateName (RT_DIALOG of the loaded modules)
		/// modally: creates it with its caption, size and controls (dialog units as pixels of an
		/// 8 point font's base units, x 1.5 and y 1.625, scaled by the template's point size), sends
		/// WM_INITDIALOG with dwInitParam (TRUE: focus to the first tab stop), disables the owner,
		/// shows the dialog and takes messages (IsDialogMessage first) until EndDialog; then enables
		/// the owner again, destroys the dialog and returns EndDialog's value. -1 without a
		/// template. When GetMessage returns FALSE (WM_QUIT, or nothing left: the user closed the
		/// program) the dialog ends as cancelled, IDCANCEL, and WM_QUIT is posted again for the
		/// loops outside.
		/// </summary>
		public static int DialogBoxParam(void* hInstance, IntPtr lpTemplateName, void* hwndParent, void* lpDialogFunc, int dwInitParam)
		{
			void* hRes = FindResource(hInstance, lpTemplateName, (IntPtr)5);
			byte* t = hRes == null ? null : (byte*)LockResource(LoadResource(hInstance, hRes));
			if (t == null)
				return -1;
			bool lEx = *(uint*)t == 0xFFFF0001;     // DIALOGEX: dlgVer, signature, help id, ex style, style; DIALOG: style, ex style
			uint nStyle = *(uint*)(t + (lEx ? 12 : 0));
			short* s = (short*)(t + (lEx ? 18 : 10));
			byte* p = t + (lEx ? 26 : 18);
			__SzOrOrd(ref p);
			__SzOrOrd(ref p);
			string cCaption = __SzOrOrd(ref p);
			double f = (nStyle & 0x40) != 0 ? *(ushort*)p / 8.0 : 1;     // DS_SETFONT: point size, (DIALOGEX: weight, italic, charset,) face
			__FrameWidths(nStyle, 0, false, out int l, out int u, out int r, out int b);
			void* hDlg = __CreateDialogWindow(cCaption, nStyle & ~(uint)(WS_VISIBLE | WS_CHILD), (int)(s[0] * 1.5 * f), (int)(s[1] * 1.625 * f), (int)(s[2] * 1.5 * f) + l + r, (int)(s[3] * 1.625 * f) + u + b, hwndParent, lpDialogFunc);
			if (hDlg == null)
				return -1;
			if ((nStyle & 0x40) != 0)
			{
				p += lEx ? 6 : 2;
				__SzOrOrd(ref p);
			}
			for (int i = *(ushort*)(t + (lEx ? 16 : 8)); i > 0; i--)
			{
				// DLGITEMTEMPLATEEX on a DWORD boundary: help id, ex style, style, x, y, cx, cy, DWORD id; class, text, extra data.
				// DLGITEMTEMPLATE: style, ex style, x, y, cx, cy, WORD id; the same after.
				p = t + ((p - t + 3) & ~3);
				s = (short*)(p + (lEx ? 12 : 8));
				byte* q = p;
				p += lEx ? 24 : 18;
				IntPtr pClass = __ArenaString(__SzOrOrd(ref p)), pText = __ArenaString(__SzOrOrd(ref p));
				p += 2 + *(ushort*)p;
				CreateWindowEx(*(uint*)(q + 4), pClass, pText, *(uint*)(q + (lEx ? 8 : 0)) | WS_CHILD, (int)(s[0] * 1.5 * f), (int)(s[1] * 1.625 * f), (int)(s[2] * 1.5 * f), (int)(s[3] * 1.625 * f), hDlg, (void*)(lEx ? *(uint*)(q + 20) : *(ushort*)(q + 16)), hInstance, null);
				XSharp.Internal.Arena.Free(pClass);
				XSharp.Internal.Arena.Free(pText);
			}
			void* hFirst = GetNextDlgTabItem(hDlg, null, false);
			int nResult = SendMessage(hDlg, WM_INITDIALOG, (uint)(long)hFirst, dwInitParam);
			bool lWasDisabled = EnableWindow(hwndParent, false);
			ShowWindow(hDlg, SW_SHOWNORMAL);
			if (nResult != 0 && hFirst != null)
				SetFocus(hFirst);
			_winMSG m;
			while (IsWindow(hDlg) && !__aDlgEnded.ContainsKey((long)hDlg))
			{
				if (!GetMessage(&m, null, 0, 0))
				{
					PostQuitMessage((int)m.wParam);
					break;
				}
				if (!IsDialogMessage(hDlg, &m))
				{
					TranslateMessage(&m);
					DispatchMessage(&m);
				}
			}
			if (!__aDlgEnded.Remove((long)hDlg, out nResult))
				nResult = IDCANCEL;
			if (!lWasDisabled)
				EnableWindow(hwndParent, true);
			DestroyWindow(hDlg);
			return nResult;
		}

		/// <summary>A template field: 0 (none: ""), 0xFFFF and an ordinal (a predefined class's name, else ""), or a string.</summary>
		private static string __SzOrOrd(ref byte* p)
		{
			ushort* w = (ushort*)p;
			if (*w == 0xFFFF)
			{
				p += 4;
				return w[1] >= 0x80 && w[1] <= 0x85 ? new[] { "Button", "Edit", "Static", "ListBox", "ScrollBar", "ComboBox" }[w[1] - 0x80] : "";
			}
			string c = new string((char*)w);
			p += 2 * c.Length + 2;
			return c;
		}

		/// <summary>Ends the modal loop of DialogBoxParam with nResult once the message being handled returns.</summary>
		public static bool EndDialog(void* hDlg, int nResult)
		{
			if (__W(hDlg) == null)
				return false;
			__aDlgEnded[(long)hDlg] = nResult;
			return true;
		}
	}
}
