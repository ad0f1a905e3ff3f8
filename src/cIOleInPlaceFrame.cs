using System.Runtime.InteropServices;
using VO;

namespace Classmate
{
	/// <summary>
	/// The IOleInPlaceFrame a frame window (the MDI shell) gives to an object active in place; each
	/// call is forwarded to the window's OnIOleInPlaceFrame_.../OnIOleInPlaceUIWindow_... handlers,
	/// status texts go to its status bar, and the active object is kept in the window's
	/// pIOleInPlaceActiveObject/objIOleInPlaceActiveObject.
	/// </summary>
	[ComVisible(true), ClassInterface(ClassInterfaceType.None)]
	public unsafe class cIOleInPlaceFrame : cIOleInPlaceUIWindow, xIOleInPlaceFrame
	{
		public cIOleInPlaceFrame(cWindow oOwner) : base(oOwner)
		{
		}

		public virtual int InsertMenus(IntPtr hmenuShared, _winOLEMENUGROUPWIDTHS* lpMenuWidths)
		{
			// The frame adds no menus of its own: all its group widths stay 0.
			if (lpMenuWidths != null)
			{
				lpMenuWidths->width[0] = 0;
				lpMenuWidths->width[2] = 0;
				lpMenuWidths->width[4] = 0;
			}
			return 0;
		}

		public virtual int SetMenu(IntPtr hmenuShared, IntPtr holemenu, IntPtr hwndActiveObject)
		{
			return oOwner.OnIOleInPlaceFrame_SetMenu((void*)hmenuShared, (void*)holemenu, (void*)hwndActiveObject);
		}

		public virtual int RemoveMenus(IntPtr hmenuShared)
		{
			return 0;
		}

		public virtual int SetStatusText(string pszStatusText)
		{
			cStatusBar oStatusBar = oOwner.StatusBar;
			if (oStatusBar != null)
			{
				oStatusBar.TemporaryText = pszStatusText ?? "";
			}
			return 0;
		}

		public virtual int EnableModeless(bool fEnable)
		{
			return 0;
		}

		public virtual int TranslateAccelerator(_winMSG* lpmsg, ushort wID)
		{
			return oOwner.OnIOleInPlaceFrame_TranslateAccelerator(lpmsg, wID);
		}
	}
}
