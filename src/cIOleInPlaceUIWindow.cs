using System.Runtime.InteropServices;
using VO;

namespace Classmate
{
	/// <summary>
	/// The IOleInPlaceUIWindow a document window (an MDI child) gives to an object active in place;
	/// each call is forwarded to the window's OnIOleInPlaceUIWindow_... handlers, and the active
	/// object is kept in the window's pIOleInPlaceActiveObject/objIOleInPlaceActiveObject.
	/// </summary>
	[ComVisible(true), ClassInterface(ClassInterfaceType.None)]
	public unsafe class cIOleInPlaceUIWindow : xIOleInPlaceUIWindow
	{
		protected cWindow oOwner;

		public cIOleInPlaceUIWindow(cWindow oOwner)
		{
			this.oOwner = oOwner;
		}

		public virtual int GetWindow(out IntPtr phwnd)
		{
			phwnd = oOwner.hWnd;
			return 0;
		}

		public virtual int ContextSensitiveHelp(bool fEnterMode)
		{
			return 0;
		}

		public virtual int GetBorder(_winRECT* lprectBorder)
		{
			return oOwner.OnIOleInPlaceUIWindow_GetBorder(lprectBorder);
		}

		public virtual int RequestBorderSpace(_winRECT* pborderwidths)
		{
			// Any border space the object asks for is granted.
			return 0;
		}

		public virtual int SetBorderSpace(_winRECT* pborderwidths)
		{
			return oOwner.OnIOleInPlaceUIWindow_SetBorderSpace(pborderwidths);
		}

		public virtual int SetActiveObject(IntPtr pActiveObject, string pszObjName)
		{
			if ((IntPtr)oOwner.pIOleInPlaceActiveObject == pActiveObject)
			{
				return 0;
			}
			if (oOwner.objIOleInPlaceActiveObject != null)
			{
				oOwner.objIOleInPlaceActiveObject.Release();
				oOwner.objIOleInPlaceActiveObject = null;
			}
			if (oOwner.pIOleInPlaceActiveObject != null)
			{
				Marshal.Release((IntPtr)oOwner.pIOleInPlaceActiveObject);
				oOwner.pIOleInPlaceActiveObject = null;
			}
			if (pActiveObject != IntPtr.Zero)
			{
				Marshal.AddRef(pActiveObject);
				oOwner.pIOleInPlaceActiveObject = (void*)pActiveObject;
				oOwner.objIOleInPlaceActiveObject = new cIOleInPlaceActiveObject((void*)pActiveObject);
			}
			return 0;
		}
	}
}
