using System.Runtime.InteropServices;
using VO;

namespace Classmate
{
	/// <summary>
	/// The OLE interface IOleInPlaceFrame (the frame window of an in-place object), as implemented
	/// by cIOleInPlaceFrame. The methods are in vtable order: IOleWindow's, IOleInPlaceUIWindow's,
	/// then IOleInPlaceFrame's.
	/// </summary>
	[ComVisible(true), Guid("00000116-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public unsafe interface xIOleInPlaceFrame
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

		// IOleInPlaceFrame
		[PreserveSig]
		int InsertMenus(IntPtr hmenuShared, _winOLEMENUGROUPWIDTHS* lpMenuWidths);

		[PreserveSig]
		int SetMenu(IntPtr hmenuShared, IntPtr holemenu, IntPtr hwndActiveObject);

		[PreserveSig]
		int RemoveMenus(IntPtr hmenuShared);

		[PreserveSig]
		int SetStatusText([MarshalAs(UnmanagedType.LPWStr)] string pszStatusText);

		[PreserveSig]
		int EnableModeless([MarshalAs(UnmanagedType.Bool)] bool fEnable);

		[PreserveSig]
		int TranslateAccelerator(_winMSG* lpmsg, ushort wID);
	}
}
