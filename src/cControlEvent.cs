using Win32 = VOWin32APILibrary.Functions;
using GuiFunctions = Classmate_Gui.Functions;
using static VOWin32APILibrary.Functions;

namespace Classmate
{
	/// <summary>
	/// A message about a control, received by its owner: Control is the object of the control
	/// window that lParam names (WM_COMMAND notifications, scroll messages), of the NMHDR sender
	/// for WM_NOTIFY, or of the event's own window when that is a control.
	/// </summary>
	public unsafe class cControlEvent : cEvent
	{
		public cControlEvent(cEvent oEvent) : base(oEvent)
		{
		}

		/// <summary>
		/// The window of the control this event is about (null if none).
		/// </summary>
		protected virtual void* ControlHandle
		{
			get
			{
				if (uMsg == WM_NOTIFY && lParam != 0)
				{
					return ((VO._winNMHDR*)Win32.__Ptr(lParam))->hwndFrom;
				}
				if (lParam != 0)
				{
					return (void*)(long)lParam;
				}
				return hWnd;
			}
		}

		public virtual cControl Control
		{
			get
			{
				return GuiFunctions.WindowObjectFromHandle((System.IntPtr)ControlHandle) as cControl;
			}
		}
	}
}
