using System.Runtime.InteropServices;
using VO;

namespace Classmate
{
	/// <summary>
	/// The OLE interface IOleInPlaceActiveObject of an object active in place; reached through
	/// cIOleInPlaceActiveObject. The methods are in vtable order: IOleWindow's first.
	/// </summary>
	[ComImport, Guid("00000117-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public unsafe interface xIOleInPlaceActiveObject
	{
		// IOleWindow
		[PreserveSig]
		int GetWindow(out IntPtr phwnd);

		[PreserveSig]
		int ContextSensitiveHelp([MarshalAs(UnmanagedType.Bool)] bool fEnterMode);

		// IOleInPlaceActiveObject
		[PreserveSig]
		int TranslateAccelerator(_winMSG* lpmsg);

		[PreserveSig]
		int OnFrameWindowActivate([MarshalAs(UnmanagedType.Bool)] bool fActivate);

		[PreserveSig]
		int OnDocWindowActivate([MarshalAs(UnmanagedType.Bool)] bool fActivate);

		[PreserveSig]
		int ResizeBorder(_winRECT* prcBorder, IntPtr pUIWindow, [MarshalAs(UnmanagedType.Bool)] bool fFrameWindow);

		[PreserveSig]
		int EnableModeless([MarshalAs(UnmanagedType.Bool)] bool fEnable);
	}
}
