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

		public static int DialogBoxParam(void* hInstance, IntPtr lpTemplateName, void* hwndParent, void* lpDialogFunc, int dwInitParam)
		{
			return -1;
		}

		public static bool EndDialog(void* hDlg, int nResult)
		{
			return false;
		}
	}
}
