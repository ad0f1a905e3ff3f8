namespace Classmate
{
	/// <summary>
	/// WM_KEYDOWN, WM_KEYUP (KeyCode is the virtual key in wParam) and WM_CHAR (ASCIIChar is the
	/// character code in wParam).
	/// </summary>
	public class cKeyEvent : cEvent
	{
		public cKeyEvent()
		{
		}

		public cKeyEvent(cEvent oEvent) : base(oEvent)
		{
		}

		public virtual int KeyCode
		{
			get { return (int)wParam; }
		}

		public virtual int ASCIIChar
		{
			get { return (int)wParam; }
		}
	}
}
