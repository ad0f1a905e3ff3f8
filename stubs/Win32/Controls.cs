// Stand-in for the Windows built-in window classes the library creates (user32 BUTTON, STATIC,
// EDIT, SCROLLBAR; comctl32 trackbar, progress bar and animation): each keeps the state set by
// the messages the code sends, answers the messages that read it back, and sends its parent the
// notifications Windows sends. Nothing is drawn. Registered at first use of any class.
using System;
using System.Collections.Generic;
using VO;

namespace VOWin32APILibrary
{
	/// <summary>State and message handling of one built-in control; Message falls back to DefWindowProc.</summary>
	internal abstract unsafe class __Control
	{
		public __Wnd oWnd;
		public void* Handle => oWnd.Handle;
		public abstract int Message(uint uMsg, uint wParam, int lParam);

		protected int Default(uint uMsg, uint wParam, int lParam) => Functions.DefWindowProc(Handle, uMsg, wParam, lParam);

		/// <summary>Sends the parent (not the desktop) nMsg with wParam and the control's handle.</summary>
		protected void ToParent(int nMsg, uint wParam)
		{
			__Wnd p = oWnd.oParent;
			if (p != null && p != Functions.__oDesktop)
				Functions.SendMessage(p.Handle, (uint)nMsg, wParam, oWnd.nHandle);
		}

		/// <summary>WM_COMMAND MAKEWPARAM(id, nCode) to the parent.</summary>
		protected void Notify(int nCode) => ToParent(Functions.WM_COMMAND, Functions.__MakeLong((int)oWnd.nId, nCode));

		protected bool Enabled => (oWnd.nStyle & Functions.WS_DISABLED) == 0;
		protected bool KeyDown(int nVKey) => (Functions.__aKeyState[nVKey] & 0x80) != 0;
	}

	/// <summary>BUTTON: push buttons, check boxes, radio buttons, group boxes, owner-drawn buttons.</summary>
	internal sealed unsafe class __ButtonControl : __Control
	{
		public int nCheck;
		public bool lPushed;
		public bool lFocus;
		public bool lTracking;
		public void* hBitmap;
		public void* hIcon;

		private int Type => (int)(oWnd.nStyle & Functions.BS_TYPEMASK);

		public override int Message(uint uMsg, uint wParam, int lParam)
		{
			switch ((int)uMsg)
			{
				case Functions.BM_GETCHECK:
					return nCheck;
				case Functions.BM_SETCHECK:
					nCheck = (int)wParam == Functions.BST_INDETERMINATE && Type != Functions.BS_3STATE && Type != Functions.BS_AUTO3STATE ? Functions.BST_CHECKED : (int)wParam;
					return 0;
				case Functions.BM_GETSTATE:
					return nCheck | (lPushed ? Functions.BST_PUSHED : 0) | (lFocus ? Functions.BST_FOCUS : 0);
				case Functions.BM_SETSTATE:
					lPushed = wParam != 0;
					return 0;
				case Functions.BM_SETSTYLE:
					oWnd.nStyle = (oWnd.nStyle & 0xFFFF0000u) | (wParam & 0xFFFF);
					return 0;
				case Functions.BM_CLICK:
					if (!Enabled)
						return 0;
					Functions.SendMessage(Handle, Functions.WM_LBUTTONDOWN, Functions.MK_LBUTTON, 0);
					Functions.SendMessage(Handle, Functions.WM_LBUTTONUP, 0, 0);
					return 0;
				case Functions.BM_SETIMAGE:
					{
						void* hOld;
						if ((int)wParam == Functions.IMAGE_ICON) { hOld = hIcon; hIcon = (void*)(long)lParam; }
						else { hOld = hBitmap; hBitmap = (void*)(long)lParam; }
						return (int)(long)hOld;
					}
				case Functions.BM_GETIMAGE:
					return (int)(long)((int)wParam == Functions.IMAGE_ICON ? hIcon : hBitmap);
				case Functions.WM_LBUTTONDOWN:
				case Functions.WM_LBUTTONDBLCLK:
					if (!Enabled)
						return 0;
					lPushed = true;
					lTracking = true;
					Functions.SetCapture(Handle);
					if (Type != Functions.BS_GROUPBOX)
						Functions.SetFocus(Handle);
					return 0;
				case Functions.WM_LBUTTONUP:
					if (!lTracking)
						return 0;
					{
						bool lWasPushed = lPushed;
						EndTracking();
						int x = Functions.__SLoWord(lParam), y = Functions.__SHiWord(lParam);
						int cx, cy;
						Functions.__ClientSize(oWnd, out cx, out cy);
						if (lWasPushed && x >= 0 && y >= 0 && x <= cx && y <= cy)
							Clicked();
					}
					return 0;
				case Functions.WM_KEYDOWN:
					if ((int)wParam == Functions.VK_SPACE && Enabled)
						lPushed = true;
					return 0;
				case Functions.WM_KEYUP:
					if ((int)wParam == Functions.VK_SPACE && lPushed)
					{
						lPushed = false;
						Clicked();
					}
					return 0;
				case Functions.WM_CAPTURECHANGED:
					if (lTracking && lParam != oWnd.nHandle)
						EndTracking();
					return 0;
				case Functions.WM_SETFOCUS:
					lFocus = true;
					// This notification goes to the parent on every focus change, and BN_KILLFOCUS
					// likewise on losing it. Windows sends BN_SETFOCUS and BN_KILLFOCUS only to
					// buttons with the BS_NOTIFY style.
					Notify(Functions.BN_SETFOCUS);
					return 0;
				case Functions.WM_KILLFOCUS:
					lFocus = false;
					if (lTracking)
						EndTracking();
					Notify(Functions.BN_KILLFOCUS);
					return 0;
				case Functions.WM_GETDLGCODE:
					switch (Type)
					{
						case Functions.BS_PUSHBUTTON: return Functions.DLGC_BUTTON | Functions.DLGC_UNDEFPUSHBUTTON;
						case Functions.BS_DEFPUSHBUTTON: return Functions.DLGC_BUTTON | Functions.DLGC_DEFPUSHBUTTON;
						case Functions.BS_RADIOBUTTON:
						case Functions.BS_AUTORADIOBUTTON: return Functions.DLGC_BUTTON | Functions.DLGC_RADIOBUTTON;
						case Functions.BS_GROUPBOX: return Functions.DLGC_STATIC;
					}
					return Functions.DLGC_BUTTON;
			}
			return Default(uMsg, wParam, lParam);
		}

		/// <summary>Ends a click in progress: not pushed, the capture released.</summary>
		private void EndTracking()
		{
			lTracking = lPushed = false;
			if (Functions.GetCapture() == Handle)
				Functions.ReleaseCapture();
		}

		/// <summary>Auto check boxes and radio buttons change state, then the parent gets BN_CLICKED.</summary>
		private void Clicked()
		{
			switch (Type)
			{
				case Functions.BS_AUTOCHECKBOX:
					nCheck = nCheck == Functions.BST_CHECKED ? Functions.BST_UNCHECKED : Functions.BST_CHECKED;
					break;
				case Functions.BS_AUTO3STATE:
					nCheck = (nCheck + 1) % 3;
					break;
				case Functions.BS_AUTORADIOBUTTON:
					UncheckGroup();
					nCheck = Functions.BST_CHECKED;
					break;
			}
			Notify(Functions.BN_CLICKED);
		}

		/// <summary>Clears the other auto radio buttons of the group (siblings between WS_GROUP marks).</summary>
		private void UncheckGroup()
		{
			List<__Wnd> a = oWnd.oParent?.aChildren;
			if (a == null)
				return;
			int i = a.IndexOf(oWnd);
			int nFirst = i;
			while (nFirst > 0 && (a[nFirst].nStyle & Functions.WS_GROUP) == 0)
				nFirst--;
			for (int k = nFirst; k < a.Count; k++)
			{
				if (k > nFirst && (a[k].nStyle & Functions.WS_GROUP) != 0)
					break;
				__ButtonControl b = a[k].oControl as __ButtonControl;
				if (b != null && b != this && (a[k].nStyle & Functions.BS_TYPEMASK) == Functions.BS_AUTORADIOBUTTON)
					b.nCheck = Functions.BST_UNCHECKED;
			}
		}
	}

	/// <summary>STATIC: its text.</summary>
	internal sealed unsafe class __StaticControl : __Control
	{
		/// <summary>
		/// In this stub, only the dialog code is answered. STM_SETIMAGE, STM_GETIMAGE and the STN_
		/// click notifications of SS_NOTIFY are not handled, whereas Windows' static control keeps
		/// images and notifies its parent.
		/// </summary>
		public override int Message(uint uMsg, uint wParam, int lParam) => uMsg == Functions.WM_GETDLGCODE ? Functions.DLGC_STATIC : Default(uMsg, wParam, lParam);
	}

	/// <summary>
	/// EDIT (single line): text, selection, limit, read-only, modify flag, one undo step, margins,
	/// password style, typing and the clipboard commands; EN_CHANGE/EN_SETFOCUS/EN_KILLFOCUS
	/// to the parent. Virtual so that richer edit classes can extend it.
	/// </summary>
	internal class __EditControl : __Control
	{
		public int nSelStart;
		public int nSelEnd;
		public int nLimit = 30000;
		public bool lModified;
		public string cUndo;
		public int nUndoSel;
		public int nLeftMargin;
		public int nRightMargin;
		/// <summary>
		/// Copy, cut and paste read and write this string shared by all edit controls, not the
		/// Windows clipboard that the real edit control uses.
		/// </summary>
		internal static string __cClipboard = "";

		protected string Text
		{
			get { return oWnd.cText ?? ""; }
			set { oWnd.cText = value ?? ""; }
		}

		protected bool ReadOnly => (oWnd.nStyle & Functions.ES_READONLY) != 0;
		private bool Password => (oWnd.nStyle & Functions.ES_PASSWORD) != 0;
		private void SetStyle(int nBit, bool lOn) => oWnd.nStyle = lOn ? oWnd.nStyle | (uint)nBit : oWnd.nStyle & ~(uint)nBit;

		public override unsafe int Message(uint uMsg, uint wParam, int lParam)
		{
			switch ((int)uMsg)
			{
				case Functions.WM_SETTEXT:
					Default(uMsg, wParam, lParam);
					nSelStart = nSelEnd = 0;
					lModified = false;
					cUndo = null;
					Notify(Functions.EN_CHANGE);
					return 1;
				case Functions.EM_GETSEL:
					{
						if (wParam != 0) *(int*)Functions.__Ptr(wParam) = Math.Min(nSelStart, nSelEnd);
						if (lParam != 0) *(int*)Functions.__Ptr(lParam) = Math.Max(nSelStart, nSelEnd);
						return (int)Functions.__MakeLong(Math.Min(nSelStart, nSelEnd), Math.Max(nSelStart, nSelEnd));
					}
				case Functions.EM_SETSEL:
					SetSel((int)wParam, lParam);
					return 0;
				case Functions.EM_REPLACESEL:
					ReplaceSel(Functions.__ReadString((IntPtr)Functions.__Ptr(lParam)), wParam != 0);
					return 0;
				case Functions.EM_LIMITTEXT:
					nLimit = wParam == 0 ? 0x7FFFFFFE : (int)Math.Min(wParam, 0x7FFFFFFEu);
					return 0;
				case Functions.EM_GETLIMITTEXT:
					return nLimit;
				case Functions.EM_SETREADONLY:
					SetStyle(Functions.ES_READONLY, wParam != 0);
					return 1;
				case Functions.EM_GETMODIFY:
					return lModified ? 1 : 0;
				case Functions.EM_SETMODIFY:
					lModified = wParam != 0;
					return 0;
				case Functions.EM_CANUNDO:
					return cUndo != null ? 1 : 0;
				case Functions.EM_UNDO:
					// With nothing to undo this answers 0. Windows documents a single-line edit
					// control as always answering TRUE to EM_UNDO.
					if (cUndo == null)
						return 0;
					{
						string cOld = Text;
						Text = cUndo;
						cUndo = cOld;
						nSelStart = nSelEnd = Math.Min(nUndoSel, Text.Length);
						lModified = true;
						Notify(Functions.EN_CHANGE);
					}
					return 1;
				case Functions.EM_EMPTYUNDOBUFFER:
					cUndo = null;
					return 0;
				case Functions.EM_SETPASSWORDCHAR:
					// In this stub, only the ES_PASSWORD style is switched and the character in
					// wParam is dropped. Windows keeps that character, shows it in place of the
					// text and returns it for EM_GETPASSWORDCHAR.
					SetStyle(Functions.ES_PASSWORD, wParam != 0);
					return 0;
				case Functions.EM_SETMARGINS:
					if ((wParam & Functions.EC_LEFTMARGIN) != 0)
						nLeftMargin = Functions.__LoWord(lParam);
					if ((wParam & Functions.EC_RIGHTMARGIN) != 0)
						nRightMargin = Functions.__HiWord(lParam);
					return 0;
				case Functions.EM_GETMARGINS:
					return (int)Functions.__MakeLong(nLeftMargin, nRightMargin);
				case Functions.EM_GETFIRSTVISIBLELINE:
					// This is fixed at 0. For a single-line control, Windows answers the index of
					// the first visible character, which grows once the text scrolls.
					return 0;
				case 0x00C9:    // EM_LINEFROMCHAR (-1: the line of the selection)
					return LineOf((int)wParam < 0 ? SelMin : (int)wParam);
				case Functions.WM_COPY:
					if (!Password && SelLength > 0)
						__cClipboard = Text.Substring(SelMin, SelLength);
					return 0;
				case Functions.WM_CUT:
					if (!Password && SelLength > 0 && !ReadOnly)
					{
						__cClipboard = Text.Substring(SelMin, SelLength);
						ReplaceSel("", true);
					}
					return 0;
				case Functions.WM_CLEAR:
					if (SelLength > 0 && !ReadOnly)
						ReplaceSel("", true);
					return 0;
				case Functions.WM_PASTE:
					if (!ReadOnly)
						ReplaceSel(__cClipboard, true);
					return 0;
				case Functions.WM_CHAR:
					OnChar((int)wParam);
					return 0;
				case Functions.WM_KEYDOWN:
					OnKeyDown((int)wParam);
					return 0;
				case Functions.WM_LBUTTONDOWN:
					// A click only takes the focus; the caret and selection stay where they were.
					// Windows moves the caret to the character clicked and starts a drag
					// selection.
					Functions.SetFocus(Handle);
					return 0;
				case Functions.WM_SETFOCUS:
					Notify(Functions.EN_SETFOCUS);
					return 0;
				case Functions.WM_KILLFOCUS:
					Notify(Functions.EN_KILLFOCUS);
					return 0;
				case Functions.WM_GETDLGCODE:
					return Functions.DLGC_WANTCHARS | Functions.DLGC_HASSETSEL | Functions.DLGC_WANTARROWS
						| ((oWnd.nStyle & Functions.ES_MULTILINE) != 0 ? Functions.DLGC_WANTALLKEYS : 0);
				case Functions.WM_CONTEXTMENU:
					// No menu opens. Windows shows the edit control's own Undo/Cut/Copy/Paste menu
					// for this message.
					return 0;
			}
			return Default(uMsg, wParam, lParam);
		}

		protected int SelMin => Math.Min(nSelStart, nSelEnd);
		/// <summary>The zero-based line of character n: the line breaks (\n) before it.</summary>
		protected int LineOf(int n)
		{
			int nLine = 0;
			for (int i = 0; i < Math.Min(n, Text.Length); i++)
				if (Text[i] == '\n') nLine++;
			return nLine;
		}
		protected int SelLength => Math.Abs(nSelEnd - nSelStart);

		/// <summary>EM_SETSEL: -1 as start removes the selection; -1 as end means the end of the text.</summary>
		protected void SetSel(int nStart, int nEnd)
		{
			int nLen = Text.Length;
			if (nStart == -1)
			{
				nSelStart = nSelEnd;
				return;
			}
			if (nEnd < 0 || nEnd > nLen) nEnd = nLen;
			if (nStart < 0 || nStart > nLen) nStart = nLen;
			nSelStart = nStart;
			nSelEnd = nEnd;
		}

		/// <summary>Replaces the selection (the limit cuts what does not fit), caret after it, EN_CHANGE.</summary>
		protected void ReplaceSel(string cNew, bool lCanUndo)
		{
			cNew = cNew ?? "";
			string cText = Text;
			int nStart = Math.Min(SelMin, cText.Length);
			int nCount = Math.Min(SelLength, cText.Length - nStart);
			int nRoom = Math.Max(0, nLimit - (cText.Length - nCount));
			if (cNew.Length > nRoom)
			{
				cNew = cNew.Substring(0, nRoom);
				Notify(Functions.EN_MAXTEXT);
			}
			if (cNew.Length == 0 && nCount == 0)
				return;
			if (lCanUndo)
			{
				cUndo = cText;
				nUndoSel = nStart;
			}
			Text = cText.Substring(0, nStart) + cNew + cText.Substring(nStart + nCount);
			nSelStart = nSelEnd = nStart + cNew.Length;
			lModified = true;
			Notify(Functions.EN_CHANGE);
		}

		protected virtual void OnChar(int nChar)
		{
			switch (nChar)
			{
				case 3: Message(Functions.WM_COPY, 0, 0); return;
				case 22: Message(Functions.WM_PASTE, 0, 0); return;
				case 24: Message(Functions.WM_CUT, 0, 0); return;
				case 26: Message(Functions.EM_UNDO, 0, 0); return;
				case 1: SetSel(0, -1); return;
			}
			if (ReadOnly)
				return;
			if (nChar == 8)
			{
				if (SelLength == 0 && nSelStart > 0)
					nSelStart = nSelEnd - 1;
				ReplaceSel("", true);
				return;
			}
			if (nChar < 32)
				return;
			if ((oWnd.nStyle & Functions.ES_NUMBER) != 0 && (nChar < '0' || nChar > '9'))
			{
				Functions.MessageBeep(0);
				return;
			}
			string c = ((char)nChar).ToString();
			if ((oWnd.nStyle & Functions.ES_UPPERCASE) != 0) c = c.ToUpperInvariant();
			if ((oWnd.nStyle & Functions.ES_LOWERCASE) != 0) c = c.ToLowerInvariant();
			ReplaceSel(c, true);
		}

		protected virtual void OnKeyDown(int nKey)
		{
			int nLen = Text.Length;
			bool lShift = KeyDown(Functions.VK_SHIFT);
			int nCaret = nSelEnd;
			switch (nKey)
			{
				case Functions.VK_DELETE:
					if (ReadOnly)
						return;
					if (SelLength == 0 && nSelEnd < nLen)
						nSelEnd = nSelStart + 1;
					ReplaceSel("", true);
					return;
				case Functions.VK_LEFT: nCaret = lShift || SelLength == 0 ? Math.Max(0, nCaret - 1) : SelMin; break;
				case Functions.VK_RIGHT: nCaret = lShift || SelLength == 0 ? Math.Min(nLen, nCaret + 1) : Math.Max(nSelStart, nSelEnd); break;
				case Functions.VK_HOME: nCaret = 0; break;
				case Functions.VK_END: nCaret = nLen; break;
				default:
					return;
			}
			if (!lShift)
				nSelStart = nCaret;
			nSelEnd = nCaret;
		}
	}

	/// <summary>SCROLLBAR control (SBS_HORZ/SBS_VERT): the scroll data of SB_CTL; keys send WM_HSCROLL/WM_VSCROLL to the parent.</summary>
	internal sealed unsafe class __ScrollBarControl : __Control
	{
		public __ScrollData oData = new __ScrollData { nMax = 0 };

		public override int Message(uint uMsg, uint wParam, int lParam)
		{
			switch ((int)uMsg)
			{
				case Functions.WM_KEYDOWN:
					{
						int nCode = -1;
						switch ((int)wParam)
						{
							case Functions.VK_LEFT: case Functions.VK_UP: nCode = Functions.SB_LINEUP; break;
							case Functions.VK_RIGHT: case Functions.VK_DOWN: nCode = Functions.SB_LINEDOWN; break;
							case Functions.VK_PRIOR: nCode = Functions.SB_PAGEUP; break;
							case Functions.VK_NEXT: nCode = Functions.SB_PAGEDOWN; break;
							case Functions.VK_HOME: nCode = Functions.SB_TOP; break;
							case Functions.VK_END: nCode = Functions.SB_BOTTOM; break;
						}
						if (nCode >= 0)
						{
							Scroll((uint)nCode);
							Scroll(Functions.SB_ENDSCROLL);
						}
					}
					return 0;
				case Functions.WM_LBUTTONDOWN:
					// A click only takes the focus. There is no arrow, page or thumb tracking and
					// no WM_HSCROLL or WM_VSCROLL to the parent, unlike the Windows scroll bar,
					// which reports these clicks.
					Functions.SetFocus(Handle);
					return 0;
			}
			return Default(uMsg, wParam, lParam);
		}

		private void Scroll(uint nCode) => ToParent((oWnd.nStyle & Functions.SBS_VERT) != 0 ? Functions.WM_VSCROLL : Functions.WM_HSCROLL, nCode);
	}

	/// <summary>A control with a range (0 to 100 at first) and a position kept in it: trackbar, progress bar.</summary>
	internal abstract class __RangeControl : __Control
	{
		public int nMin;
		public int nMax = 100;
		public int nPos;

		protected void Clamp()
		{
			if (nPos > nMax) nPos = nMax;
			if (nPos < nMin) nPos = nMin;
		}
	}

	/// <summary>msctls_trackbar32: range, position, page/line size, selection, tic count, thumb and channel rectangles.</summary>
	internal sealed unsafe class __TrackbarControl : __RangeControl
	{
		public int nPageSize = 20;
		public int nLineSize = 1;
		public int nSelStart;
		public int nSelEnd;
		public int nTicFreq = 1;
		public int nTics;
		public bool lDragging;

		private bool Vertical => (oWnd.nStyle & Functions.TBS_VERT) != 0;

		public override int Message(uint uMsg, uint wParam, int lParam)
		{
			switch ((int)uMsg)
			{
				case Functions.TBM_GETPOS: return nPos;
				case Functions.TBM_GETRANGEMIN: return nMin;
				case Functions.TBM_GETRANGEMAX: return nMax;
				case Functions.TBM_SETPOS:
					nPos = lParam;
					Clamp();
					return 0;
				case Functions.TBM_SETRANGEMIN:
					nMin = lParam;
					RangeChanged();
					return 0;
				case Functions.TBM_SETRANGEMAX:
					nMax = lParam;
					RangeChanged();
					return 0;
				case Functions.TBM_CLEARTICS:
					nTics = 0;
					return 0;
				case Functions.TBM_SETSELSTART:
					nSelStart = lParam;
					return 0;
				case Functions.TBM_SETSELEND:
					nSelEnd = lParam;
					return 0;
				case Functions.TBM_GETSELSTART: return nSelStart;
				case Functions.TBM_GETSELEND: return nSelEnd;
				case Functions.TBM_CLEARSEL:
					nSelStart = nSelEnd = 0;
					return 0;
				case Functions.TBM_GETNUMTICS:
					return (oWnd.nStyle & Functions.TBS_NOTICKS) != 0 ? 0 : nTics + 2;
				case Functions.TBM_SETTICFREQ:
					nTicFreq = Math.Max(1, (int)wParam);
					AutoTics();
					return 0;
				case Functions.TBM_SETPAGESIZE:
					{
						int nOld = nPageSize;
						nPageSize = lParam;
						return nOld;
					}
				case Functions.TBM_GETPAGESIZE: return nPageSize;
				case Functions.TBM_SETLINESIZE:
					{
						int nOld = nLineSize;
						nLineSize = lParam;
						return nOld;
					}
				case Functions.TBM_GETLINESIZE: return nLineSize;
				case Functions.TBM_GETTHUMBRECT:
					if (lParam != 0) *(_winRECT*)Functions.__Ptr(lParam) = Thumb();
					return 0;
				case Functions.TBM_GETCHANNELRECT:
					if (lParam != 0) *(_winRECT*)Functions.__Ptr(lParam) = Channel();
					return 0;
				case Functions.WM_KEYDOWN:
					{
						int nCode = -1, nNew = nPos;
						switch ((int)wParam)
						{
							case Functions.VK_LEFT: case Functions.VK_UP: nCode = Functions.TB_LINEUP; nNew = nPos - nLineSize; break;
							case Functions.VK_RIGHT: case Functions.VK_DOWN: nCode = Functions.TB_LINEDOWN; nNew = nPos + nLineSize; break;
							case Functions.VK_PRIOR: nCode = Functions.TB_PAGEUP; nNew = nPos - nPageSize; break;
							case Functions.VK_NEXT: nCode = Functions.TB_PAGEDOWN; nNew = nPos + nPageSize; break;
							case Functions.VK_HOME: nCode = Functions.TB_TOP; nNew = nMin; break;
							case Functions.VK_END: nCode = Functions.TB_BOTTOM; nNew = nMax; break;
						}
						if (nCode >= 0)
						{
							nPos = nNew;
							Clamp();
							Scroll(nCode, 0);
						}
					}
					return 0;
				case Functions.WM_KEYUP:
					switch ((int)wParam)
					{
						case Functions.VK_LEFT: case Functions.VK_UP: case Functions.VK_RIGHT: case Functions.VK_DOWN:
						case Functions.VK_PRIOR: case Functions.VK_NEXT: case Functions.VK_HOME: case Functions.VK_END:
							Scroll(Functions.TB_ENDTRACK, 0);
							break;
					}
					return 0;
				case Functions.WM_LBUTTONDOWN:
					{
						Functions.SetFocus(Handle);
						int x = Functions.__SLoWord(lParam), y = Functions.__SHiWord(lParam);
						_winRECT rcThumb = Thumb();
						int nAt = Vertical ? y : x;
						int nThumbFrom = Vertical ? rcThumb.top : rcThumb.left;
						int nThumbTo = Vertical ? rcThumb.bottom : rcThumb.right;
						Functions.SetCapture(Handle);
						if (nAt >= nThumbFrom && nAt < nThumbTo)
							lDragging = true;
						else
						{
							bool lBefore = nAt < nThumbFrom;
							nPos += lBefore ? -nPageSize : nPageSize;
							Clamp();
							Scroll(lBefore ? Functions.TB_PAGEUP : Functions.TB_PAGEDOWN, 0);
						}
					}
					return 0;
				case Functions.WM_MOUSEMOVE:
					if (lDragging)
					{
						nPos = PixelToPos(Vertical ? Functions.__SHiWord(lParam) : Functions.__SLoWord(lParam));
						Clamp();
						Scroll(Functions.TB_THUMBTRACK, nPos);
					}
					return 0;
				case Functions.WM_LBUTTONUP:
					if (Functions.GetCapture() == Handle)
						Functions.ReleaseCapture();
					if (lDragging)
					{
						lDragging = false;
						Scroll(Functions.TB_THUMBPOSITION, nPos);
					}
					Scroll(Functions.TB_ENDTRACK, 0);
					return 0;
				case Functions.WM_GETDLGCODE:
					return Functions.DLGC_WANTARROWS;
			}
			// TBM_SETRANGE, TBM_SETSEL, TBM_SETTIC and TBM_SETTHUMBLENGTH are not handled in this
			// switch but go to DefWindowProc. Windows' trackbar sets its range, selection, tics or
			// thumb size from them.
			return Default(uMsg, wParam, lParam);
		}

		private void RangeChanged()
		{
			Clamp();
			AutoTics();
		}

		/// <summary>With TBS_AUTOTICKS the tics are every nTicFreq between the range ends.</summary>
		private void AutoTics()
		{
			if ((oWnd.nStyle & Functions.TBS_AUTOTICKS) != 0)
				nTics = (int)Math.Max(0, ((long)nMax - nMin - 1) / nTicFreq);
		}

		private int ThumbLength
		{
			get
			{
				int cx, cy;
				Functions.__ClientSize(oWnd, out cx, out cy);
				int nAcross = Vertical ? cx : cy;
				return nAcross > 4 ? Math.Min(21, nAcross - 4) : 21;
			}
		}

		/// <summary>The channel: inset by half a thumb plus 2 at both ends, 4 pixels thick, centred on the thumb.</summary>
		private _winRECT Channel()
		{
			int cx, cy;
			Functions.__ClientSize(oWnd, out cx, out cy);
			int nAlong = Vertical ? cy : cx;
			int nCentre = 2 + ThumbLength / 2;
			_winRECT rc = new _winRECT();
			int nFrom = 8, nTo = Math.Max(8, nAlong - 8);
			if (Vertical)
			{
				rc.left = nCentre - 2; rc.right = nCentre + 2; rc.top = nFrom; rc.bottom = nTo;
			}
			else
			{
				rc.left = nFrom; rc.right = nTo; rc.top = nCentre - 2; rc.bottom = nCentre + 2;
			}
			return rc;
		}

		private int PosToPixel(int n, _winRECT rc)
		{
			int nFrom = Vertical ? rc.top : rc.left;
			int nTo = Vertical ? rc.bottom : rc.right;
			if (nMax <= nMin)
				return nFrom;
			return nFrom + (int)((long)(n - nMin) * (nTo - nFrom) / (nMax - nMin));
		}

		private int PixelToPos(int nPixel)
		{
			_winRECT rc = Channel();
			int nFrom = Vertical ? rc.top : rc.left;
			int nTo = Vertical ? rc.bottom : rc.right;
			if (nTo <= nFrom)
				return nMin;
			return nMin + (int)Math.Round((double)(nPixel - nFrom) * (nMax - nMin) / (nTo - nFrom));
		}

		/// <summary>The thumb: 11 pixels along the channel, centred on the position, ThumbLength across.</summary>
		private _winRECT Thumb()
		{
			_winRECT rcChannel = Channel();
			int nAt = PosToPixel(nPos, rcChannel);
			_winRECT rc = new _winRECT();
			if (Vertical)
			{
				rc.top = nAt - 5; rc.bottom = nAt + 6; rc.left = 2; rc.right = 2 + ThumbLength;
			}
			else
			{
				rc.left = nAt - 5; rc.right = nAt + 6; rc.top = 2; rc.bottom = 2 + ThumbLength;
			}
			return rc;
		}

		private void Scroll(int nCode, int nPosition) => ToParent(Vertical ? Functions.WM_VSCROLL : Functions.WM_HSCROLL, Functions.__MakeLong(nCode, nPosition));
	}

	/// <summary>msctls_progress32: range and position.</summary>
	internal sealed unsafe class __ProgressControl : __RangeControl
	{

		public override int Message(uint uMsg, uint wParam, int lParam)
		{
			switch ((int)uMsg)
			{
				case Functions.PBM_SETRANGE:
					{
						int nOld = (int)Functions.__MakeLong(nMin, nMax);
						nMin = Functions.__LoWord(lParam);
						nMax = Functions.__HiWord(lParam);
						Clamp();
						return nOld;
					}
				case Functions.PBM_SETRANGE32:
					{
						int nOld = (int)Functions.__MakeLong(nMin, nMax);
						nMin = (int)wParam;
						nMax = lParam;
						Clamp();
						return nOld;
					}
				case Functions.PBM_GETRANGE:
					if (lParam != 0)
					{
						int* p = (int*)Functions.__Ptr(lParam);
						p[0] = nMin;
						p[1] = nMax;
					}
					return wParam != 0 ? nMin : nMax;
				case Functions.PBM_SETPOS:
					{
						int nOld = nPos;
						nPos = (int)wParam;
						Clamp();
						return nOld;
					}
				case Functions.PBM_GETPOS:
					return nPos;
			}
			// PBM_STEPIT, PBM_SETSTEP, PBM_DELTAPOS and PBM_SETBARCOLOR are not handled here but
			// go to DefWindowProc. Windows' progress bar moves its position or changes its colour
			// on them.
			return Default(uMsg, wParam, lParam);
		}
	}

	public static unsafe partial class Functions
	{
		public const string TRACKBAR_CLASS = "msctls_trackbar32";
		public const string PROGRESS_CLASS = "msctls_progress32";

		private static bool __lSystemClasses;

		/// <summary>Registers the built-in classes once.</summary>
		internal static void __EnsureSystemClasses()
		{
			if (__lSystemClasses)
				return;
			__lSystemClasses = true;
			__RegisterControlClass("Button", () => new __ButtonControl());
			__RegisterControlClass("Static", () => new __StaticControl());
			// The animation control plays nothing: a static that keeps its text.
			__RegisterControlClass("SysAnimate32", () => new __StaticControl());
			__RegisterControlClass("Edit", () => new __EditControl());
			__RegisterControlClass("ScrollBar", () => new __ScrollBarControl());
			__RegisterControlClass(TRACKBAR_CLASS, () => new __TrackbarControl());
			__RegisterControlClass(PROGRESS_CLASS, () => new __ProgressControl());
			__RegisterControlClass("RichEdit20A", () => new __RichEditControl());
			__RegisterControlClass("SysDateTimePick32", () => new __DateTimePickerControl());
			__RegisterControlClass("ToolbarWindow32", () => new __ToolbarControl());
			__RegisterControlClass("msctls_statusbar32", () => new __StatusBarControl());
			__RegisterControlClass("MDIClient", () => new __MdiClient());
			__RegisterClass(new __WndClass { cName = "#32770", pWndProc = __ProcPointer(DefDlgProc) });
		}

		/// <summary>A built-in control class: the state object fNew makes is attached at the first message (WM_NCCREATE).</summary>
		private static void __RegisterControlClass(string cName, Func<__Control> fNew)
		{
			__RegisterClass(new __WndClass { cName = cName, pWndProc = __ProcPointer((hWnd, uMsg, wParam, lParam) =>
			{
				__Wnd w = __W(hWnd);
				if (w == null)
					return 0;
				if (w.oControl == null)
				{
					w.oControl = fNew();
					w.oControl.oWnd = w;
				}
				return w.oControl.Message(uMsg, wParam, lParam);
			}) });
		}
	}
}
