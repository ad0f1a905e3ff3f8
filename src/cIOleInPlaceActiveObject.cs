using System.Runtime.InteropServices;

namespace Classmate
{
	/// <summary>
	/// Wraps the IOleInPlaceActiveObject pointer of the object active in place in a window
	/// (cWindow.objIOleInPlaceActiveObject; the raw pointer is cWindow.pIOleInPlaceActiveObject).
	/// The methods return the object's HRESULT.
	/// </summary>
	public unsafe class cIOleInPlaceActiveObject
	{
		protected xIOleInPlaceActiveObject oObject;

		public cIOleInPlaceActiveObject(void* pActiveObject)
		{
			oObject = (xIOleInPlaceActiveObject)Marshal.GetTypedObjectForIUnknown((IntPtr)pActiveObject, typeof(xIOleInPlaceActiveObject));
		}

		public virtual int GetWindow(void** phwnd)
		{
			IntPtr hWindow;
			int nResult = oObject.GetWindow(out hWindow);
			*phwnd = (void*)hWindow;
			return nResult;
		}

		public virtual int OnDocWindowActivate(bool fActivate)
		{
			return oObject.OnDocWindowActivate(fActivate);
		}

		public virtual int ResizeBorder(void* prcBorder, void* pUIWindow, bool fFrameWindow)
		{
			return oObject.ResizeBorder((VO._winRECT*)prcBorder, (IntPtr)pUIWindow, fFrameWindow);
		}

		/// <summary>
		/// Lets go of the object (the window's reference is released separately).
		/// </summary>
		public virtual void Release()
		{
			if (oObject != null)
			{
				Marshal.ReleaseComObject(oObject);
				oObject = null;
			}
		}
	}
}
