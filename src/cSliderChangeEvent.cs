namespace Classmate
{
	/// <summary>
	/// WM_HSCROLL / WM_VSCROLL from a slider (trackbar) control: Control is the slider, and the
	/// low word of wParam holds the TB_ code.
	/// </summary>
	public class cSliderChangeEvent : cControlEvent
	{
		public cSliderChangeEvent(cEvent oEvent) : base(oEvent)
		{
		}
	}
}
