namespace Classmate
{
	/// <summary>
	/// WM_HSCROLL / WM_VSCROLL from a slider (trackbar) control: Control is the slider, Type the
	/// TB_ code in the low word of wParam.
	/// </summary>
	public class cSliderChangeEvent : cControlEvent
	{
		public cSliderChangeEvent(cEvent oEvent) : base(oEvent)
		{
		}
	}
}
