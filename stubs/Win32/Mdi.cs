// Stand-in for Windows user32 MDI frames and dialog boxes as the VO SDK wraps them.
using System;
using VO;

namespace VOWin32APILibrary
{
	public static unsafe partial class Functions
	{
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
