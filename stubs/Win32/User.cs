// Stand-in for the person at the keyboard: tests and the example drive the Windows stand-in
// through this class (answers for message boxes, keys held down) and read what it was asked.
using System;
using System.Collections.Generic;

namespace VOWin32APILibrary
{
	/// <summary>
	/// The user of the Windows stand-in: queued answers, key state, and counters of what the
	/// program asked (message boxes, beeps). Reset() starts a test afresh.
	/// </summary>
	public static unsafe partial class User
	{
		private static readonly Queue<int> aMessageBoxAnswers = new Queue<int>();

		/// <summary>Number of MessageBox calls.</summary>
		public static int MessageBoxCount;
		public static string LastMessageBoxText;
		public static string LastMessageBoxCaption;
		public static uint LastMessageBoxStyle;
		public static IntPtr LastMessageBoxOwner;
		/// <summary>Number of MessageBeep calls.</summary>
		public static int BeepCount;

		/// <summary>The button (IDOK, IDCANCEL, IDYES, ...) the next message box answers with.</summary>
		public static void QueueMessageBoxAnswer(int nButton)
		{
			aMessageBoxAnswers.Enqueue(nButton);
		}

		/// <summary>Holds a key down (or lets it go) and sets its toggle state (Caps Lock, Insert, ...).</summary>
		public static void SetKeyState(int nVKey, bool lDown, bool lToggled = false)
		{
			if (nVKey < 0 || nVKey > 255)
				return;
			Functions.__aKeyState[nVKey] = (byte)((lDown ? 0x80 : 0) | (lToggled ? 1 : 0));
		}

		/// <summary>Destroys all windows and clears the queue, timers, focus, keyboard state, answers and counters.</summary>
		public static void Reset()
		{
			foreach (__Wnd w in new List<__Wnd>(Functions.__oDesktop.aChildren))
				if (!w.lDestroyed)
				{
					// A window procedure that fails while closing does not stop the reset.
					try { Functions.DestroyWindow(w.Handle); }
					catch (Exception) { }
				}
			Functions.__oDesktop.aChildren.Clear();
			foreach (__Wnd w in new List<__Wnd>(Functions.__aWindows.Values))
				if (w != Functions.__oDesktop)
					Functions.__aWindows.Remove(w.nHandle);
			Functions.__aQueue.Clear();
			Functions.__aTimers.Clear();
			Functions.__lQuit = false;
			Functions.__nQuitCode = 0;
			Functions.__oFocus = null;
			Functions.__oActive = null;
			Functions.__oCapture = null;
			Functions.__oLockUpdate = null;
			Array.Clear(Functions.__aKeyState, 0, Functions.__aKeyState.Length);
			aMessageBoxAnswers.Clear();
			aMenuCommands.Clear();
			__aAnswers.Clear();
			MessageBoxCount = 0;
			LastMessageBoxText = null;
			LastMessageBoxCaption = null;
			LastMessageBoxStyle = 0;
			LastMessageBoxOwner = IntPtr.Zero;
			BeepCount = 0;
		}

		/// <summary>MessageBox: records the call, answers with the queued button or the style's default button.</summary>
		internal static int __MessageBox(void* hWnd, string cText, string cCaption, uint uType)
		{
			MessageBoxCount++;
			LastMessageBoxText = cText;
			LastMessageBoxCaption = cCaption;
			LastMessageBoxStyle = uType;
			LastMessageBoxOwner = (IntPtr)hWnd;
			if (aMessageBoxAnswers.Count > 0)
				return aMessageBoxAnswers.Dequeue();
			int[] aButtons;
			switch ((int)(uType & Functions.MB_TYPEMASK))
			{
				case Functions.MB_OKCANCEL: aButtons = new[] { Functions.IDOK, Functions.IDCANCEL }; break;
				case Functions.MB_ABORTRETRYIGNORE: aButtons = new[] { Functions.IDABORT, Functions.IDRETRY, Functions.IDIGNORE }; break;
				case Functions.MB_YESNOCANCEL: aButtons = new[] { Functions.IDYES, Functions.IDNO, Functions.IDCANCEL }; break;
				case Functions.MB_YESNO: aButtons = new[] { Functions.IDYES, Functions.IDNO }; break;
				case Functions.MB_RETRYCANCEL: aButtons = new[] { Functions.IDRETRY, Functions.IDCANCEL }; break;
				default: aButtons = new[] { Functions.IDOK }; break;
			}
			int nDefault = (int)((uType & Functions.MB_DEFMASK) >> 8);
			return aButtons[Math.Min(nDefault, aButtons.Length - 1)];
		}
	}
}
