using XSharp;
using XSharp.Internal;

namespace Classmate
{
	/// <summary>
	/// A control of the library's own window class (CUSTOMCONTROLCLASS, registered once with the
	/// shared window procedure): it paints and handles its messages itself; _Default is
	/// DefWindowProc. Created or bound as cControl._CreateControl describes.
	/// </summary>
	public unsafe class cCustomControl : cControl
	{
		public const string CUSTOMCONTROLCLASS = "cCustomControl";

		[ClipperCallingConvention(new string[] { "oOwner", "xID", "oPoint", "oDimension", "cText", "nStyle", "nExStyle" })]
		public cCustomControl(params __Usual[] args)
		{
			if (args != null && args.Length > 0)
			{
				_RegisterWindowClass(CUSTOMCONTROLCLASS);
				_CreateControl(CUSTOMCONTROLCLASS, 0u, args);
			}
		}
	}
}
