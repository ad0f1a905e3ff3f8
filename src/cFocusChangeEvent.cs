namespace Classmate
{
	/// <summary>
	/// WM_SETFOCUS (GotFocus true) or WM_KILLFOCUS (false) for the window itself.
	/// </summary>
	public class cFocusChangeEvent : cEvent
	{
		private const uint WM_SETFOCUS = 0x0007;

		public cFocusChangeEvent(cEvent oEvent) : base(oEvent)
		{
		}

		public virtual bool GotFocus
		{
			get { return uMsg == WM_SETFOCUS; }
		}
	}
}
