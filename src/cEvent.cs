using XSharp;

namespace Classmate
{
	/// <summary>
	/// One window message as the window procedure received it: window, message and the 32-bit
	/// wParam and lParam. Every event kind derives from it and reads its data from these fields.
	/// </summary>
	public unsafe class cEvent
	{
		public void* hWnd;
		public uint uMsg;
		public uint wParam;
		public int lParam;

		public cEvent()
		{
		}

		public cEvent(void* hWnd, uint uMsg, uint wParam, int lParam)
		{
			this.hWnd = hWnd;
			this.uMsg = uMsg;
			this.wParam = wParam;
			this.lParam = lParam;
		}

		/// <summary>
		/// Copies the message of oEvent (null leaves an empty event).
		/// </summary>
		public cEvent(cEvent oEvent)
		{
			if (oEvent != null)
			{
				hWnd = oEvent.hWnd;
				uMsg = oEvent.uMsg;
				wParam = oEvent.wParam;
				lParam = oEvent.lParam;
			}
		}

		/// <summary>
		/// The cEvent given as the first argument of a Clipper-form event constructor (null if none).
		/// </summary>
		protected static cEvent _EventArg(__Usual[] args)
		{
			return (args != null && args.Length >= 1) ? __Usual.ToObject(args[0]) as cEvent : null;
		}
	}
}
