using static VOWin32APILibrary.Functions;

namespace Classmate
{
	/// <summary>
	/// WM_SETFOCUS (GotFocus true) or WM_KILLFOCUS (false) for the window itself.
	/// </summary>
	public class cFocusChangeEvent : cEvent
	{
		public cFocusChangeEvent(cEvent oEvent) : base(oEvent)
		{
		}

		public virtual bool GotFocus
		{
			get { return uMsg == WM_SETFOCUS; }
		}
	}
}
