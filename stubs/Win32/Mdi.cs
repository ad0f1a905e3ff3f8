// Stand-in for Windows user32 MDI frames and dialog boxes as the VO SDK wraps them.
using System;
using System.Collections.Generic;
using VO;

namespace VOWin32APILibrary
{
	public static unsafe partial class Functions
	{
		internal static readonly Dictionary<long, IntPtr> __aDlgProcs = new Dictionary<long, IntPtr>();
		private static __WndProcDelegate __dDialogProc;
		private static readonly Dictionary<long, int> __aDlgEnded = new Dictionary<long, int>();

		/// <summary>
		/// Creates a window of the dialog class "#32770" whose messages go to pDlgProc first (a
		/// dialog procedure: nonzero when it handled the message); it does not send WM_INITDIALOG.
		/// </summary>
		internal static void* __CreateDialogWindow(string cCaption, uint nStyle, int nX, int nY, int nWidth, int nHeight, void* hParent, void* pDlgProc)
		{
			if (__dDialogProc == null)
			{
				__dDialogProc = DefDlgProc;
				__RegisterSystemClass("#32770", __dDialogProc, CS_DBLCLKS);
			}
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
			if (__aDlgProcs.TryGetValue((long)hDlg, out IntPtr pProc) && pProc != IntPtr.Zero && __CallProc((void*)pProc, hDlg, uMsg, wParam, lParam) != 0)
				return uMsg == WM_INITDIALOG ? 1 : 0;
			if (uMsg == WM_NCDESTROY)
				__aDlgProcs.Remove((long)hDlg);
			if (uMsg == WM_CLOSE)
			{
				PostMessage(hDlg, WM_COMMAND, IDCANCEL, 0);
				return 0;
			}
			return DefWindowProc(hDlg, uMsg, wParam, lParam);
		}

		public static int DefFrameProc(void* hwnd, void* hWndMDIClient, uint uMsg, uint wParam, int lParam)
		{
			return DefWindowProc(hwnd, uMsg, wParam, lParam);
		}

		public static int DefMDIChildProc(void* hwnd, uint uMsg, uint wParam, int lParam)
		{
			return DefWindowProc(hwnd, uMsg, wParam, lParam);
		}

		public static bool TranslateMDISysAccel(void* hWndClient, _winMSG* lpMsg)
		{
			return false;
		}

		/// <summary>
		/// Runs the dialog of the DIALOGEX template lpTemplateName (RT_DIALOG of the loaded modules)
		/// modally: creates it with its caption, size and controls (dialog units as pixels of an
		/// 8 point font's base units, x 1.5 and y 1.625, scaled by the template's point size), sends
		/// WM_INITDIALOG with dwInitParam (TRUE: focus to the first tab stop), disables the owner,
		/// shows the dialog and takes messages (IsDialogMessage first) until EndDialog; then enables
		/// the owner again, destroys the dialog and returns EndDialog's value. -1 without a DIALOGEX
		/// template. When GetMessage returns FALSE (WM_QUIT, or nothing left: the user closed the
		/// program) the dialog ends as cancelled, IDCANCEL, and WM_QUIT is posted again for the
		/// loops outside.
		/// </summary>
		public static int DialogBoxParam(void* hInstance, IntPtr lpTemplateName, void* hwndParent, void* lpDialogFunc, int dwInitParam)
		{
			void* hRes = FindResource(hInstance, lpTemplateName, (IntPtr)5);
			byte* t = hRes == null ? null : (byte*)LockResource(LoadResource(hInstance, hRes));
			if (t == null || *(uint*)t != 0xFFFF0001)
				return -1;
			uint nStyle = *(uint*)(t + 12);
			short* s = (short*)(t + 18);
			byte* p = t + 26;
			__SzOrOrd(ref p);
			__SzOrOrd(ref p);
			string cCaption = __SzOrOrd(ref p);
			double f = (nStyle & 0x40) != 0 ? *(ushort*)p / 8.0 : 1;     // DS_SETFONT: point size, weight, italic, charset, face
			_winRECT r = new _winRECT { right = (int)(s[2] * 1.5 * f), bottom = (int)(s[3] * 1.625 * f) };
			AdjustWindowRect(&r, nStyle, false);
			void* hDlg = __CreateDialogWindow(cCaption, nStyle & ~(uint)(WS_VISIBLE | WS_CHILD), (int)(s[0] * 1.5 * f), (int)(s[1] * 1.625 * f), r.right - r.left, r.bottom - r.top, hwndParent, lpDialogFunc);
			if (hDlg == null)
				return -1;
			if ((nStyle & 0x40) != 0)
			{
				p += 6;
				__SzOrOrd(ref p);
			}
			for (int i = *(ushort*)(t + 16); i > 0; i--)
			{
				// DLGITEMTEMPLATEEX on a DWORD boundary: help id, ex style, style, x, y, cx, cy, id; class, text, extra data.
				p = t + ((p - t + 3) & ~3);
				s = (short*)(p + 12);
				byte* q = p;
				p += 24;
				IntPtr pClass = __ArenaString(__SzOrOrd(ref p)), pText = __ArenaString(__SzOrOrd(ref p));
				p += 2 + *(ushort*)p;
				CreateWindowEx(*(uint*)(q + 4), pClass, pText, *(uint*)(q + 8) | WS_CHILD, (int)(s[0] * 1.5 * f), (int)(s[1] * 1.625 * f), (int)(s[2] * 1.5 * f), (int)(s[3] * 1.625 * f), hDlg, (void*)*(uint*)(q + 20), hInstance, null);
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
			nResult = IDCANCEL;
			while (IsWindow(hDlg) && !__aDlgEnded.Remove((long)hDlg, out nResult))
			{
				if (!GetMessage(&m, null, 0, 0))
				{
					PostQuitMessage((int)m.wParam);
					nResult = IDCANCEL;
					break;
				}
				if (!IsDialogMessage(hDlg, &m))
				{
					TranslateMessage(&m);
					DispatchMessage(&m);
				}
			}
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
