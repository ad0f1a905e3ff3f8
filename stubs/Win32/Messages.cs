// Stand-in for Windows user32 messaging as the VO SDK wraps it: SendMessage calls the window
// procedure at once; PostMessage and PostQuitMessage queue; GetMessage takes the queue, then
// windows that need painting, then timers (the stand-in does not sleep: a virtual clock jumps to
// the next timer), and when nothing is left returns FALSE as for WM_QUIT, as if the user had
// closed the program. Also the dialog keyboard navigation (IsDialogMessage, GetNextDlgTabItem).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using VO;
using XSharp.Internal;

namespace VOWin32APILibrary
{
	public static unsafe partial class Functions
	{
		internal static readonly List<__QueuedMsg> __aQueue = new List<__QueuedMsg>();
		internal static readonly List<__Timer> __aTimers = new List<__Timer>();
		internal static bool __lQuit;
		internal static int __nQuitCode;
		internal static long __nClock;
		private static uint __nNextTimerId = 0x7F00;
		private static _winMSG* __pDlgCodeMsg;

		// ================= sending =================

		public static int SendMessage(void* hWnd, uint Msg, uint wParam, int lParam)
		{
			__Wnd w = __W(hWnd);
			if (w == null)
				return 0;
			return __CallProc(w.pWndProc, hWnd, Msg, wParam, lParam);
		}

		/// <summary>Pointer arguments are narrowed as the 32-bit SDK did (menu handles are small integers).</summary>
		public static int SendMessage(void* hWnd, uint Msg, void* wParam, void* lParam)
		{
			return SendMessage(hWnd, Msg, (uint)(long)wParam, (int)(long)lParam);
		}

		public static int SendMessage(void* hWnd, uint Msg, void* wParam, int lParam)
		{
			return SendMessage(hWnd, Msg, (uint)(long)wParam, lParam);
		}

		// ================= posting =================

		public static bool PostMessage(void* hWnd, uint Msg, uint wParam, int lParam)
		{
			if (hWnd != null && __W(hWnd) == null)
				return false;
			__aQueue.Add(new __QueuedMsg { hWnd = hWnd, nMsg = Msg, wParam = wParam, lParam = lParam, nTime = (uint)__nClock });
			return true;
		}

		/// <summary>WM_QUIT comes once the posted messages before it are taken.</summary>
		public static void PostQuitMessage(int nExitCode)
		{
			__lQuit = true;
			__nQuitCode = nExitCode;
		}

		// ================= taking =================

		public static bool GetMessage(_winMSG* lpMsg, void* hWnd, uint wMsgFilterMin, uint wMsgFilterMax)
		{
			if (!__TakeMessage(lpMsg, hWnd, wMsgFilterMin, wMsgFilterMax, true, true))
				__FillMsg(lpMsg, null, WM_QUIT, 0, 0);
			return lpMsg->message != WM_QUIT;
		}

		public static bool PeekMessage(_winMSG* lpMsg, void* hWnd, uint wMsgFilterMin, uint wMsgFilterMax, uint wRemoveMsg)
		{
			return __TakeMessage(lpMsg, hWnd, wMsgFilterMin, wMsgFilterMax, (wRemoveMsg & PM_REMOVE) != 0, false);
		}

		private static bool __InFilter(uint nMsg, uint nMin, uint nMax)
		{
			return (nMin == 0 && nMax == 0) || (nMsg >= nMin && nMsg <= nMax);
		}

		private static bool __ForWindow(void* hTarget, void* hFilter)
		{
			if (hFilter == null)
				return true;
			if ((long)hFilter == -1)
				return hTarget == null;
			return hTarget == hFilter || IsChild(hFilter, hTarget);
		}

		private static void __FillMsg(_winMSG* lpMsg, void* hWnd, uint nMsg, uint wParam, int lParam)
		{
			lpMsg->hwnd = hWnd;
			lpMsg->message = nMsg;
			lpMsg->wParam = wParam;
			lpMsg->lParam = lParam;
			lpMsg->time = (uint)__nClock;
			lpMsg->pt.x = 0;
			lpMsg->pt.y = 0;
		}

		/// <summary>Posted messages, then WM_QUIT, then WM_PAINT, then timers (lWait: the clock jumps to the next one).</summary>
		private static bool __TakeMessage(_winMSG* lpMsg, void* hWnd, uint nMin, uint nMax, bool lRemove, bool lWait)
		{
			for (int i = 0; i < __aQueue.Count; i++)
			{
				__QueuedMsg q = __aQueue[i];
				if (!__InFilter(q.nMsg, nMin, nMax) || !__ForWindow(q.hWnd, hWnd))
					continue;
				if (lRemove)
					__aQueue.RemoveAt(i);
				__FillMsg(lpMsg, q.hWnd, q.nMsg, q.wParam, q.lParam);
				lpMsg->time = q.nTime;
				if (lRemove)
					__TrackKey(q.nMsg, q.wParam);
				return true;
			}
			if (__lQuit)
			{
				if (lRemove)
					__lQuit = false;
				__FillMsg(lpMsg, null, WM_QUIT, (uint)__nQuitCode, 0);
				return true;
			}
			__Wnd p = __FindPaint(hWnd, nMin, nMax);
			if (p != null)
			{
				if (lRemove)
					p.lPaintDue = false;
				__FillMsg(lpMsg, p.Handle, WM_PAINT, 0, 0);
				return true;
			}
			__Timer t = __NextTimer(hWnd, nMin, nMax, lWait);
			if (t != null)
			{
				if (t.nDue > __nClock)
					__nClock = t.nDue;
				if (lRemove)
					t.nDue = __nClock + t.nElapse;
				__FillMsg(lpMsg, t.hWnd, WM_TIMER, t.nId, (int)(long)t.pTimerProc);
				return true;
			}
			return false;
		}

		/// <summary>Windows keep the key state of the messages taken from the queue.</summary>
		private static void __TrackKey(uint nMsg, uint wParam)
		{
			if (wParam > 255)
				return;
			if (nMsg == WM_KEYDOWN || nMsg == WM_SYSKEYDOWN)
			{
				if ((__aKeyState[wParam] & 0x80) == 0)
					__aKeyState[wParam] ^= 1;
				__aKeyState[wParam] |= 0x80;
			}
			else if (nMsg == WM_KEYUP || nMsg == WM_SYSKEYUP)
				__aKeyState[wParam] &= 0x7F;
		}

		private static __Wnd __FindPaint(void* hWnd, uint nMin, uint nMax)
		{
			if (!__InFilter(WM_PAINT, nMin, nMax))
				return null;
			foreach (__Wnd w in __aWindows.Values)
				if (w.lPaintDue && !w.lDestroyed && w != __oDesktop && IsWindowVisible(w.Handle) && __ForWindow(w.Handle, hWnd))
					return w;
			return null;
		}

		/// <summary>The earliest due timer (lWait: the earliest of all).</summary>
		private static __Timer __NextTimer(void* hWnd, uint nMin, uint nMax, bool lWait)
		{
			if (!__InFilter(WM_TIMER, nMin, nMax))
				return null;
			__Timer oBest = null;
			foreach (__Timer t in __aTimers)
				if (__ForWindow(t.hWnd, hWnd) && (oBest == null || t.nDue < oBest.nDue))
					oBest = t;
			if (oBest != null && !lWait && oBest.nDue > __nClock)
				return null;
			return oBest;
		}

		// ================= translating and dispatching =================

		/// <summary>WM_KEYDOWN of a character key posts WM_CHAR (WM_SYSKEYDOWN: WM_SYSCHAR) as the next message.</summary>
		public static bool TranslateMessage(_winMSG* lpMsg)
		{
			if (lpMsg == null)
				return false;
			uint nMsg = lpMsg->message;
			if (nMsg != WM_KEYDOWN && nMsg != WM_SYSKEYDOWN)
				return nMsg == WM_KEYUP || nMsg == WM_SYSKEYUP;
			int nChar = __KeyToChar((int)lpMsg->wParam);
			if (nChar != 0)
				__aQueue.Insert(0, new __QueuedMsg { hWnd = lpMsg->hwnd, nMsg = nMsg == WM_KEYDOWN ? (uint)WM_CHAR : (uint)WM_SYSCHAR, wParam = (uint)nChar, lParam = lpMsg->lParam, nTime = (uint)__nClock });
			return true;
		}

		/// <summary>The character of a virtual key on a US keyboard with the current Shift, Ctrl and Caps Lock state (0: none).</summary>
		internal static int __KeyToChar(int nVKey)
		{
			bool lShift = (__aKeyState[VK_SHIFT] & 0x80) != 0;
			bool lCtrl = (__aKeyState[VK_CONTROL] & 0x80) != 0;
			bool lCaps = (__aKeyState[VK_CAPITAL] & 1) != 0;
			if (nVKey >= 'A' && nVKey <= 'Z')
			{
				if (lCtrl)
					return nVKey - 'A' + 1;
				return (lShift ^ lCaps) ? nVKey : nVKey + 32;
			}
			if (lCtrl)
				return 0;
			if (nVKey >= '0' && nVKey <= '9')
				return lShift ? ")!@#$%^&*("[nVKey - '0'] : nVKey;
			if (nVKey >= 0x60 && nVKey <= 0x69)
				return '0' + nVKey - 0x60;
			switch (nVKey)
			{
				case VK_SPACE: return ' ';
				case VK_RETURN: return 13;
				case VK_BACK: return 8;
				case VK_TAB: return 9;
				case VK_ESCAPE: return 27;
				case 0x6A: return '*';
				case 0x6B: return '+';
				case 0x6D: return '-';
				case 0x6E: return '.';
				case 0x6F: return '/';
				case 0xBA: return lShift ? ':' : ';';
				case 0xBB: return lShift ? '+' : '=';
				case 0xBC: return lShift ? '<' : ',';
				case 0xBD: return lShift ? '_' : '-';
				case 0xBE: return lShift ? '>' : '.';
				case 0xBF: return lShift ? '?' : '/';
				case 0xC0: return lShift ? '~' : '`';
				case 0xDB: return lShift ? '{' : '[';
				case 0xDC: return lShift ? '|' : '\\';
				case 0xDD: return lShift ? '}' : ']';
				case 0xDE: return lShift ? '"' : '\'';
			}
			return 0;
		}

		public static int DispatchMessage(_winMSG* lpMsg)
		{
			if (lpMsg == null)
				return 0;
			if (lpMsg->message == WM_TIMER)
			{
				foreach (__Timer t in __aTimers)
					if (t.hWnd == lpMsg->hwnd && t.nId == lpMsg->wParam && t.pTimerProc != null)
					{
						((delegate* unmanaged<void*, uint, uint, uint, void>)t.pTimerProc)(lpMsg->hwnd, WM_TIMER, t.nId, (uint)__nClock);
						return 0;
					}
			}
			__Wnd w = __W(lpMsg->hwnd);
			if (w == null)
				return 0;
			return __CallProc(w.pWndProc, lpMsg->hwnd, lpMsg->message, lpMsg->wParam, lpMsg->lParam);
		}

		// ================= timers =================

		public static uint SetTimer(void* hWnd, uint nIDEvent, uint uElapse, void* lpTimerFunc)
		{
			if (hWnd != null && __W(hWnd) == null)
				return 0;
			uElapse = Math.Max(uElapse, 10u);
			if (hWnd == null)
			{
				__Timer oOld = nIDEvent == 0 ? null : __aTimers.Find(t => t.hWnd == null && t.nId == nIDEvent);
				if (oOld == null)
					nIDEvent = __nNextTimerId++;
			}
			__aTimers.RemoveAll(t => t.hWnd == hWnd && t.nId == nIDEvent);
			__aTimers.Add(new __Timer { hWnd = hWnd, nId = nIDEvent, nElapse = uElapse, pTimerProc = lpTimerFunc, nDue = __nClock + uElapse });
			return hWnd == null ? nIDEvent : Math.Max(nIDEvent, 1u);
		}

		public static bool KillTimer(void* hWnd, uint uIDEvent)
		{
			int n = __aTimers.RemoveAll(t => t.hWnd == hWnd && t.nId == uIDEvent);
			__aQueue.RemoveAll(q => q.hWnd == hWnd && q.nMsg == WM_TIMER && q.wParam == uIDEvent);
			return n > 0;
		}

		/// <summary>Drops the timers, queued messages and dialog procedure and result of a destroyed window.</summary>
		internal static void __ForgetWindow(__Wnd w)
		{
			void* h = w.Handle;
			__aTimers.RemoveAll(t => t.hWnd == h);
			__aQueue.RemoveAll(q => q.hWnd == h);
			__aDlgProcs.Remove(w.nHandle);
			__aDlgEnded.Remove(w.nHandle);
		}

		public static uint RegisterWindowMessage(IntPtr lpString)
		{
			if (lpString == IntPtr.Zero)
				return 0;
			return __AddAtom(__ReadString(lpString));
		}

		// ================= dialog navigation =================

		/// <summary>
		/// Handles the dialog keys of a message for hDlg or its children (Tab, Shift+Tab, Return,
		/// Escape) and dispatches the others itself; FALSE for messages of other windows.
		/// </summary>
		public static bool IsDialogMessage(void* hDlg, _winMSG* lpMsg)
		{
			__Wnd oDlg = __W(hDlg);
			if (oDlg == null || lpMsg == null)
				return false;
			void* hTarget = lpMsg->hwnd;
			if (hTarget != hDlg && !IsChild(hDlg, hTarget))
				return false;

			if (lpMsg->message == WM_KEYDOWN)
			{
				int nKey = (int)lpMsg->wParam;
				// The control sees the message (in the arena: it may read it through a 32-bit lParam).
				if (__pDlgCodeMsg == null)
					__pDlgCodeMsg = (_winMSG*)Arena.Alloc((uint)sizeof(_winMSG));
				*__pDlgCodeMsg = *lpMsg;
				int nCode = SendMessage(hTarget, WM_GETDLGCODE, (uint)nKey, (int)(long)__pDlgCodeMsg);
				if ((nCode & DLGC_WANTALLKEYS) == 0)
				{
					switch (nKey)
					{
						case VK_TAB:
							if ((nCode & DLGC_WANTTAB) != 0)
								break;
							{
								bool lPrevious = (__aKeyState[VK_SHIFT] & 0x80) != 0;
								void* hNext = GetNextDlgTabItem(hDlg, GetFocus(), lPrevious);
								if (hNext != null)
								{
									SetFocus(hNext);
									if ((SendMessage(hNext, WM_GETDLGCODE, 0, 0) & DLGC_HASSETSEL) != 0)
										SendMessage(hNext, EM_SETSEL, 0, -1);
								}
							}
							return true;
						case VK_RETURN:
							{
								int nId = IDOK;
								void* hButton = null;
								__Wnd f = __oFocus;
								if (f != null && IsChild(hDlg, f.Handle) && (SendMessage(f.Handle, WM_GETDLGCODE, 0, 0) & (DLGC_DEFPUSHBUTTON | DLGC_UNDEFPUSHBUTTON)) != 0)
								{
									nId = (int)f.nId;
									hButton = f.Handle;
								}
								else
								{
									int nDef = SendMessage(hDlg, DM_GETDEFID, 0, 0);
									if (__HiWord(nDef) == DC_HASDEFID)
										nId = __LoWord(nDef);
									hButton = GetDlgItem(hDlg, nId);
								}
								if (hButton == null || IsWindowEnabled(hButton))
									SendMessage(hDlg, WM_COMMAND, __MakeLong(nId, BN_CLICKED), (int)(long)hButton);
							}
							return true;
						case VK_ESCAPE:
							{
								void* hCancel = GetDlgItem(hDlg, IDCANCEL);
								SendMessage(hDlg, WM_COMMAND, __MakeLong(IDCANCEL, BN_CLICKED), (int)(long)hCancel);
							}
							return true;
					}
				}
			}
			TranslateMessage(lpMsg);
			DispatchMessage(lpMsg);
			return true;
		}

		/// <summary>The next (previous) visible, enabled WS_TABSTOP child of hDlg in z-order, wrapping around.</summary>
		public static void* GetNextDlgTabItem(void* hDlg, void* hCtl, bool bPrevious)
		{
			__Wnd oDlg = __W(hDlg);
			if (oDlg == null)
				return null;
			List<__Wnd> a = oDlg.aChildren;
			if (a.Count == 0)
				return null;
			// A control inside a child window counts as that child.
			__Wnd c = __W(hCtl);
			while (c != null && c.oParent != oDlg)
				c = c.oParent;
			int nStart = c == null ? (bPrevious ? 0 : a.Count - 1) : a.IndexOf(c);
			for (int k = 1; k <= a.Count; k++)
			{
				int i = ((bPrevious ? nStart - k : nStart + k) % a.Count + a.Count) % a.Count;
				__Wnd t = a[i];
				if ((t.nStyle & WS_TABSTOP) != 0 && (t.nStyle & WS_DISABLED) == 0 && t.IsVisible && !t.lDestroyed)
					return t.Handle;
			}
			return hCtl;
		}
	}
}
