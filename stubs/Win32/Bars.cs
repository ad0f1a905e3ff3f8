// Stand-in for the comctl32 toolbar (ToolbarWindow32) and status bar (msctls_statusbar32) as the
// library uses them: the toolbar keeps its buttons, lays them out left to right (24 pixels wide,
// separators 8, 22 high) and sends WM_COMMAND to its parent when an enabled button is clicked;
// the status bar keeps the text of part 0 as its window text. Nothing is drawn.
using System.Collections.Generic;
using VO;

namespace VOWin32APILibrary
{
	internal sealed unsafe class __ToolbarControl : __Control
	{
		private int nSize = 20;
		private readonly List<(int nId, byte nState, byte nStyle)> aButtons = new List<(int, byte, byte)>();

		private int Left(int n)
		{
			int x = 0;
			for (int i = 0; i < n; i++)
				x += (aButtons[i].nStyle & 1) != 0 ? 8 : 24;
			return x;
		}

		public override int Message(uint uMsg, uint wParam, int lParam)
		{
			switch ((int)uMsg)
			{
				case Functions.WM_USER + 30:    // TB_BUTTONSTRUCTSIZE
					nSize = (int)wParam;
					return 0;
				case Functions.WM_USER + 20:    // TB_ADDBUTTONS: idCommand at 4, fsState at 8, fsStyle at 9
					for (byte* p = (byte*)Functions.__Ptr(lParam), e = p + wParam * nSize; p < e; p += nSize)
						aButtons.Add((*(int*)(p + 4), p[8], p[9]));
					return 1;
				case Functions.WM_USER + 24:    // TB_BUTTONCOUNT
					return aButtons.Count;
				case Functions.WM_USER + 29:    // TB_GETITEMRECT
					if (wParam >= aButtons.Count)
						return 0;
					*(_winRECT*)Functions.__Ptr(lParam) = new _winRECT { left = Left((int)wParam), right = Left((int)wParam + 1), bottom = 22 };
					return 1;
				case Functions.WM_LBUTTONUP:
					for (int i = 0; i < aButtons.Count; i++)
						if (Functions.__SLoWord(lParam) >= Left(i) && Functions.__SLoWord(lParam) < Left(i + 1) && (aButtons[i].nStyle & 1) == 0 && (aButtons[i].nState & 4) != 0)
							ToParent(Functions.WM_COMMAND, (uint)aButtons[i].nId & 0xFFFF);
					return 0;
			}
			return Default(uMsg, wParam, lParam);
		}
	}

	internal sealed unsafe class __StatusBarControl : __Control
	{
		public override int Message(uint uMsg, uint wParam, int lParam)
		{
			switch ((int)uMsg)
			{
				case Functions.WM_USER + 1:     // SB_SETTEXT
					if ((wParam & 0xFF) == 0)
						oWnd.cText = Functions.__ReadString((System.IntPtr)Functions.__Ptr(lParam));
					return 1;
				case Functions.WM_USER + 2:     // SB_GETTEXT
					return (wParam & 0xFF) == 0 ? Functions.__WriteString((System.IntPtr)Functions.__Ptr(lParam), oWnd.cText, oWnd.cText.Length + 1) : 0;
			}
			return Default(uMsg, wParam, lParam);
		}
	}
}
