using Win32 = VOWin32APILibrary.Functions;

namespace Classmate
{
	/// <summary>
	/// WM_NOTIFY from a control: lParam points to the NMHDR (widened from the 32-bit lParam);
	/// NotifyCode is its code field.
	/// </summary>
	public unsafe class cControlNotifyEvent : cControlEvent
	{
		public cControlNotifyEvent(cEvent oEvent) : base(oEvent)
		{
		}

		public virtual uint NotifyCode
		{
			get
			{
				if (lParam == 0)
				{
					return 0;
				}
				return ((VO._winNMHDR*)Win32.__Ptr(lParam))->_code;
			}
		}
	}
}
