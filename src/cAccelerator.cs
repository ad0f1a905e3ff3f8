using Win32 = VOWin32APILibrary.Functions;

namespace Classmate
{
	/// <summary>
	/// An accelerator table loaded from the resources; windows translate keys through Handle().
	/// </summary>
	public unsafe class cAccelerator
	{
		protected void* hAccel;

		/// <summary>
		/// Loads the table named or numbered by oResourceID from the module the id refers to.
		/// </summary>
		public cAccelerator(cResourceID oResourceID)
		{
			if (oResourceID != null)
			{
				hAccel = Win32.LoadAccelerators(oResourceID.HInstance, (IntPtr)oResourceID.Address);
			}
		}

		/// <summary>
		/// The table handle; null when the resource was not found.
		/// </summary>
		public void* Handle()
		{
			return hAccel;
		}
	}
}
