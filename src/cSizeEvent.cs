namespace Classmate
{
	/// <summary>
	/// WM_SIZE: wParam is the kind of sizing (SIZE_RESTORED, SIZE_MAXIMIZED ...), lParam the new
	/// client width (low word) and height (high word).
	/// </summary>
	public class cSizeEvent : cEvent
	{
		public cSizeEvent(cEvent oEvent) : base(oEvent)
		{
		}
	}
}
