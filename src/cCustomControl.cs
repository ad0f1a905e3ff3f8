using System.Runtime.InteropServices;
using XSharp;
using XSharp.Internal;

namespace Classmate
{
	/// <summary>
	/// A control of the library's own window class (CUSTOMCONTROLCLASS, registered once with the
	/// custom control procedure): it paints and handles its messages itself; _Default is
	/// DefWindowProc. Created or bound as cControl._CreateControl describes.
	/// </summary>
	public unsafe class cCustomControl : cControl
	{
		private const uint CS_VREDRAW = 0x0001;
		private const uint CS_HREDRAW = 0x0002;
		private const uint CS_DBLCLKS = 0x0008;

		public const string CUSTOMCONTROLCLASS = "cCustomControl";

		private static readonly _cCustomControlProcDelegate delCustomControlProc = new _cCustomControlProcDelegate(_WindowProc);
		internal static readonly void* pCustomControlProc = (void*)Marshal.GetFunctionPointerForDelegate(delCustomControlProc);

		[ClipperCallingConvention(new string[] { "oOwner", "xID", "oPoint", "oDimension", "cText", "nStyle", "nExStyle" })]
		public cCustomControl(params __Usual[] args)
		{
			if (args != null && args.Length > 0)
			{
				_RegisterWindowClass(CUSTOMCONTROLCLASS, CS_DBLCLKS | CS_HREDRAW | CS_VREDRAW, pCustomControlProc);
				_CreateControl(CUSTOMCONTROLCLASS, 0u, args);
			}
		}
	}
}
