using Win32 = VOWin32APILibrary.Functions;
using GuiFunctions = Classmate_Gui.Functions;

namespace Classmate
{
	/// <summary>
	/// The running application (one instance: Classmate_Gui.Functions.oApplication).
	/// </summary>
	public unsafe class cApplication
	{
		/// <summary>
		/// The window object of the active window (GetActiveWindow), or null.
		/// </summary>
		public cWindow ActiveWindow
		{
			get { return GuiFunctions.WindowObjectFromHandle((System.IntPtr)Win32.GetActiveWindow()); }
		}

		/// <summary>
		/// Ends the application's message loop: posts WM_QUIT (PostQuitMessage(0)), so the loop's
		/// GetMessage returns FALSE once the messages before it are handled.
		/// </summary>
		public void TerminateExecWhileEvents()
		{
			Win32.PostQuitMessage(0);
		}
	}
}
