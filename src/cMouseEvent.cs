using static VOWin32APILibrary.Functions;

namespace Classmate
{
	/// <summary>
	/// Mouse messages: Position is the pointer in client coordinates (signed words of lParam; screen
	/// coordinates for WM_MOUSEWHEEL, as Windows sends them). For a button message the button is the
	/// message's own button; otherwise the MK_ flags of wParam tell which buttons are held.
	/// </summary>
	public class cMouseEvent : cEvent
	{
		private const uint WM_RBUTTONDBLCLK = 0x0206;
		private const uint WM_MBUTTONDBLCLK = 0x0209;
		private const uint MK_RBUTTON = 0x0002;

		public cMouseEvent(cEvent oEvent) : base(oEvent)
		{
		}

		private bool IsButtonMessage
		{
			get { return uMsg >= WM_LBUTTONDOWN && uMsg <= WM_MBUTTONDBLCLK; }
		}

		public virtual bool IsLeftButton
		{
			get
			{
				if (IsButtonMessage)
				{
					return uMsg == WM_LBUTTONDOWN || uMsg == WM_LBUTTONUP || uMsg == WM_LBUTTONDBLCLK;
				}
				return (wParam & MK_LBUTTON) != 0;
			}
		}

		public virtual bool IsRightButton
		{
			get
			{
				if (IsButtonMessage)
				{
					return uMsg == WM_RBUTTONDOWN || uMsg == WM_RBUTTONUP || uMsg == WM_RBUTTONDBLCLK;
				}
				return (wParam & MK_RBUTTON) != 0;
			}
		}

		public virtual cPoint Position
		{
			get { return new cPoint((short)(lParam & 0xFFFF), (short)((lParam >> 16) & 0xFFFF)); }
		}
	}
}
