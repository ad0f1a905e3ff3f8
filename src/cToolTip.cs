using VO;
using Win32 = VOWin32APILibrary.Functions;
using static VOWin32APILibrary.Functions;

namespace Classmate
{
	/// <summary>
	/// A tool tip window (common control tooltips_class32) owned by a window; the owner relays its
	/// mouse messages to it (RelayMsg) so that it can show the tips of its tools.
	/// </summary>
	public unsafe class cToolTip
	{
		private const string TOOLTIPS_CLASS = "tooltips_class32";
		private const uint TTM_RELAYEVENT = WM_USER + 7;
		private const uint TTS_ALWAYSTIP = 0x01;
		private const uint WS_EX_TOPMOST = 0x00000008;

		protected void* hWnd;

		public cToolTip(cWindow oOwner)
		{
			hWnd = Classmate_Gui.Functions._CreateWindowEx(WS_EX_TOPMOST, TOOLTIPS_CLASS, null, WS_POPUP | TTS_ALWAYSTIP, 0, 0, 0, 0,
				oOwner == null ? null : (void*)oOwner.hWnd, null, null);
		}

		/// <summary>
		/// Passes a mouse message of the owner to the tool tip (TTM_RELAYEVENT).
		/// </summary>
		public virtual bool RelayMsg(_winMSG* sMsg)
		{
			if (hWnd != null && sMsg != null)
			{
				Win32.SendMessage(hWnd, TTM_RELAYEVENT, 0u, (int)(long)sMsg);
			}
			return true;
		}
	}
}
