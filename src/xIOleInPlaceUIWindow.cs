using System.Runtime.InteropServices;
using VO;

namespace Classmate
{
	/// <summary>
	/// The OLE interface IOleInPlaceUIWindow (a document window that gives border space to an
	/// in-place object), as implemented by cIOleInPlaceUIWindow and cIOleInPlaceFrame. The methods
	/// are in vtable order: IOleWindow's first, then IOleInPlaceUIWindow's.
	/// </summary>
	[ComVisible(true), Guid("00000115-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public unsafe interface xIOleInPlaceUIWindow
	{
		// IOleWindow
		[PreserveSig]
		int GetWindow(out IntPtr phwnd);

		[PreserveSig]
		int ContextSensitiveHelp([MarshalAs(UnmanagedType.Bool)] bool fEnterMode);

		// IOleInPlaceUIWindow
		[PreserveSig]
		int GetBorder(_winRECT* lprectBorder);

		[PreserveSig]
		int RequestBorderSpace(_winRECT* pborderwidths);

		[PreserveSig]
		int SetBorderSpace(_winRECT* pborderwidths);

		[PreserveSig]
		int SetActiveObject(IntPtr pActiveObject, [MarshalAs(UnmanagedType.LPWStr)] string pszObjName);
	}
}
