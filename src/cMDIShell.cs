/*
 * Implements the frame window of an MDI application. Its WM_CREATE handler creates an MDI client
 * whose handle, hWndClient, is the route for child enumeration, activation queries, tiling,
 * cascading and menu swapping. Menu initialisation, selection and command messages are routed to a
 * context menu, the active child's menu or the shell's own menu. Keystrokes pass through MDI
 * system accelerators, the active child's filter and the shell's accelerators. AlignControls
 * places toolbar, status bar and other children, then fits the client into the remaining canvas,
 * and OLE in-place border changes shift that layout. Destroying the frame posts a quit message.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Win32 = VOWin32APILibrary.Functions;
using GuiFunctions = Classmate_Gui.Functions;

namespace Classmate
{
	public class cMDIShell : cWindow
	{
		private const uint GW_HWNDNEXT = 2u;
		private const uint GW_CHILD = 5u;
		private const uint WM_CLOSE = 0x0010;
		private const uint WM_INITMENU = 0x0116;
		private const uint WM_MENUSELECT = 0x011F;
		private const uint WM_MDIACTIVATE = 0x0222;
		private const uint WM_MDITILE = 0x0226;
		private const uint WM_MDICASCADE = 0x0227;
		private const uint WM_MDIICONARRANGE = 0x0228;
		private const uint WM_MDIGETACTIVE = 0x0229;
		private const uint WM_MDISETMENU = 0x0230;
		private const uint WM_MDIREFRESHMENU = 0x0234;
		private const int MF_SYSMENU = 0x2000;
		private const int E_INVALIDARG = unchecked((int)0x80070057);
		private const int SW_SHOWNORMAL = 1;
		private const uint MDICLIENT = 4u;

		/// <summary>
		/// Null until OnCreate has run. Handle(MDICLIENT) returns it.
		/// </summary>
		protected unsafe void* hWndClient;

		/// <summary>
		/// Creates the frame window, hidden until Show, with its MDI client (OnCreate).
		/// </summary>
		public unsafe cMDIShell()
		{
			// Creating the window triggers OnCreate, which builds the MDI client.
			_CreateWindow("cMDIShell", 0u, null, Win32.WS_OVERLAPPEDWINDOW | Win32.WS_CLIPCHILDREN, Win32.CW_USEDEFAULT, Win32.CW_USEDEFAULT, Win32.CW_USEDEFAULT, Win32.CW_USEDEFAULT, null, null);
		}

		public override cToolbar ActiveToolbar
		{
			// The active child's shell-parented toolbar takes precedence over the shell's own
			// toolbar. This is the toolbar AlignControls and OffsetControls treat specially.
			get
			{
				cMDIChild oMDIChild;
				cToolbar curToolbar;

				if ((oMDIChild = GetActiveMDIChild()) == null || (curToolbar = oMDIChild.ToolBar) == null)
				{
					return base.ActiveToolbar;
				}
				return curToolbar;
			}
		}

		public virtual unsafe XSharp.__Array MDIChildren
		{
			get
			{
				// Retrieves a list of MDI Child windows
				void* hTemp;
				cWindow oTemp;
				XSharp.__Array AChildren;

				// Starts as an empty array. Child windows are visited in z-order, and only handles
				// with a linked window object are added.
				AChildren = XSharp.__Array.__ArrayNew(new int[1]);
				hTemp = Win32.GetWindow(hWndClient, GW_CHILD);
				while (hTemp != null)
				{
					if ((oTemp = GuiFunctions.WindowObjectFromHandle((IntPtr)hTemp)) != null)
					{
						XSharp.RT.Functions.AAdd(AChildren, new XSharp.__Usual(oTemp));
					}
					hTemp = Win32.GetWindow(hTemp, GW_HWNDNEXT);
				}
				return AChildren;
			}
		}

		public override unsafe int _Default(cEvent oEvent)
		{
			// A frame must pass unhandled messages to DefFrameProc together with its client
			// handle, so the client can handle MDI menu and sizing work.
			return Win32.DefFrameProc(oEvent.hWnd, hWndClient, oEvent.uMsg, oEvent.wParam, oEvent.lParam);
		}

		public override unsafe bool _PreProcessMessage(VO._winMSG* sMsg)
		{
			cMDIChild oMDIChild;

			// System keys for MDI children such as Ctrl+F4 and Ctrl+F6 come first; then an active
			// child; what it leaves goes through the shell's own accelerators, and the shell's
			// dialog keys apply only when no child is active.
			if (Win32.TranslateMDISysAccel(hWndClient, sMsg))
			{
				return true;
			}

			if ((oMDIChild = GetActiveMDIChild()) != null && oMDIChild._PreProcessMessage(sMsg))
			{
				return true;
			}
			if (Accelerator != null && Win32.TranslateAccelerator((void*)hWnd, Accelerator.Handle(), sMsg) != 0)
			{
				return true;
			}
			return oMDIChild == null && Win32.IsDialogMessage((void*)hWnd, sMsg);
		}

		public override unsafe void AlignControls()
		{
			cToolbar oToolbar = ActiveToolbar;
			// The toolbar is also aligned while the shell itself is hidden, so the layout is ready
			// before the first Show.
			if (oToolbar != null && (oToolbar.IsVisible() || !IsVisible()))
			{
				oToolbar._AutoAlign(null);
			}
			if (oStatusBar != null)
			{
				oStatusBar._AutoAlign(null);
			}

			void* pWindow = Win32.GetWindow((void*)hWnd, GW_CHILD);
			cBoundingBox oBox = CanvasArea;
			while (pWindow != null)
			{
				cWindow oWindow;
				if ((oWindow = GuiFunctions.WindowObjectFromHandle((IntPtr)pWindow)) != null)
				{
					if (oWindow != oToolbar && oWindow != oStatusBar)
					{
						oWindow._AutoAlign(oBox);
					}
				}
				pWindow = Win32.GetWindow(pWindow, GW_HWNDNEXT);				// retrieve next window
			}

			VO._winRECT rect;
			Win32.GetWindowRect(hWndClient, &rect);
			// Two points convert both corners of the client's screen rectangle into frame client
			// coordinates.
			Win32.MapWindowPoints(null, (void*)hWnd, (VO._winPOINT*)(&rect), 2u);

			// The MDI client is moved only when its rectangle differs from the remaining canvas,
			// which avoids needless moves and repaints.
			if (oBox.Left != rect.left || oBox.Top != rect.top || rect.right != oBox.Right || rect.bottom != oBox.Bottom)
			{
				Win32.SetWindowPos(hWndClient, null, oBox.Left, oBox.Top, oBox.Width, oBox.Height, 1556u);
			}
		}

		public virtual unsafe bool ArrangeIcons()
		{
			// A non-zero SendMessage result is reported as true.
			return Win32.SendMessage(hWndClient, WM_MDIICONARRANGE, 0u, 0) != 0;
		}

		public virtual unsafe bool CascadeChildWindows(int nFlags)
		{
			return Win32.SendMessage(hWndClient, WM_MDICASCADE, (uint)nFlags, 0) != 0;
		}

		public virtual unsafe void CloseAllChildren()
		{
			void* hWndChild;
			void* hWndNext;

			hWndChild = Win32.GetWindow(Handle(MDICLIENT), GW_CHILD);
			while (hWndChild != null)
			{
				// The next sibling is read before WM_CLOSE is sent, because closing may destroy
				// the current child. Each child may still refuse to close.
				hWndNext = Win32.GetWindow(hWndChild, GW_HWNDNEXT);
				Win32.SendMessage(hWndChild, WM_CLOSE, 0u, 0);
				hWndChild = hWndNext;
			}
		}

		public override unsafe int Dispatch(cEvent oEvent)
		{
			cMenu oChildMenu;
			cMDIChild oWindowMDIChild;
			// For WM_INITMENU, wParam is the handle of the menu being opened. It is compared with
			// the context menu, the active child's menu and the shell's menu in that order, and an
			// unmatched menu reaches OnMenuInit as null.
			IntPtr hMenu = (IntPtr)(int)oEvent.wParam;

			switch (oEvent.uMsg)
			{
				case WM_INITMENU:
					if (ActiveContextMenu != null && (IntPtr)ActiveContextMenu.Handle() == hMenu)
					{
						return OnMenuInit(new cMenuInitEvent(new XSharp.__Usual[] { new XSharp.__Usual(oEvent), new XSharp.__Usual(ActiveContextMenu) }));
					}
					else if ((oWindowMDIChild = GetActiveMDIChild()) != null && (oChildMenu = oWindowMDIChild.Menu) != null && (IntPtr)oChildMenu.Handle() == hMenu)
					{
						return oWindowMDIChild.OnMenuInit(new cMenuInitEvent(new XSharp.__Usual[] { new XSharp.__Usual(oEvent), new XSharp.__Usual(oChildMenu) }));
					}
					else if (oMenu != null && (IntPtr)oMenu.Handle() == hMenu)
					{
						return OnMenuInit(new cMenuInitEvent(new XSharp.__Usual[] { new XSharp.__Usual(oEvent), new XSharp.__Usual(oMenu) }));
					}
					return OnMenuInit(new cMenuInitEvent(new XSharp.__Usual[] { new XSharp.__Usual(oEvent), new XSharp.__Usual(null) }));
				case WM_MENUSELECT:
					// WM_MENUSELECT carries its flags in the high word of wParam. System-menu
					// selections are reported with no menu object.
					if ((XSharp.Core.Functions.HiWord(oEvent.wParam) & MF_SYSMENU) == MF_SYSMENU)
					{
						return OnMenuSelect(new cMenuSelectEvent(new XSharp.__Usual[] { new XSharp.__Usual(oEvent), new XSharp.__Usual(null) }));
					}
					else if (ActiveContextMenu != null)
					{
						return OnMenuSelect(new cMenuSelectEvent(new XSharp.__Usual[] { new XSharp.__Usual(oEvent), new XSharp.__Usual(ActiveContextMenu) }));
					}
					else if ((oWindowMDIChild = GetActiveMDIChild()) != null && oWindowMDIChild.Menu != null)
					{
						return oWindowMDIChild.OnMenuSelect(new cMenuSelectEvent(new XSharp.__Usual[] { new XSharp.__Usual(oEvent), new XSharp.__Usual(oWindowMDIChild.Menu) }));
					}
					else
					{
						return OnMenuSelect(new cMenuSelectEvent(new XSharp.__Usual[] { new XSharp.__Usual(oEvent), new XSharp.__Usual(oMenu) }));
					}
				default:
					return base.Dispatch(oEvent);
			}
		}

		public override void EnableEmbedding()
		{
			if (oIOleInPlaceFrame == null)
			{
				oIOleInPlaceFrame = new cIOleInPlaceFrame(this);
			}
		}

		public virtual unsafe cMDIChild GetActiveMDIChild()
		{
			// The MDI client answers WM_MDIGETACTIVE with the active child's handle, which is
			// mapped back to its window object.
			void* hWindow = (void*)Win32.SendMessage(hWndClient, WM_MDIGETACTIVE, 0u, 0);
			return (cMDIChild)GuiFunctions.WindowObjectFromHandle((IntPtr)hWindow);
		}

		public override unsafe void* Handle(uint nHandle)
		{
			// Any selector other than MDICLIENT returns the frame handle.
			if (nHandle == MDICLIENT)
			{
				return hWndClient;
			}
			return (void*)hWnd;
		}

		public override unsafe void OffsetControls(int nDeltaX, int nDeltaY)
		{
			// A zero offset returns without repainting or realigning.
			if (nDeltaX == 0 && nDeltaY == 0)
			{
				return;
			}

			UpdateWindow();
			void* hWindow = Win32.GetWindow((void*)hWnd, GW_CHILD);
			void* hDWP = null;
			while (hWindow != null)
			{
				cControl oWindow = null;
				if (hWindow != hWndClient)
				{
					oWindow = (cControl)GuiFunctions.WindowObjectFromHandle((IntPtr)hWindow);
				}
				// The MDI client and every linked child control except the active toolbar and the
				// status bar are moved. Example: with offset (0, 4), a control whose top is 30
				// moves to 34.
				if (hWindow == hWndClient || (oWindow != null && oWindow != ActiveToolbar && oWindow != oStatusBar))
				{
					VO._winRECT rect;
					Win32.GetWindowRect(hWindow, &rect);
					// Only the top-left point is converted, because only the new position is
					// passed on.
					Win32.MapWindowPoints(null, (void*)hWnd, (VO._winPOINT*)(&rect), 1u);
					if (hDWP == null)
					{
						hDWP = Win32.BeginDeferWindowPos(1);
					}
					// The batch handle is reassigned after every deferral, and the batch starts
					// only when something needs to move.
					hDWP = GuiFunctions.DeferWindowPos(hDWP, hWindow, null, rect.left + nDeltaX, rect.top + nDeltaY, 0, 0, 789u);
				}
				hWindow = Win32.GetWindow(hWindow, GW_HWNDNEXT);
			}

			if (hDWP != null)
			{
				Win32.EndDeferWindowPos(hDWP);
			}

			AlignControls();
			UpdateWindow();
		}

		public override int OnClose(cEvent oEvent)
		{
			uint nTotalChildren;
			XSharp.__Array aChildren;
			cWindow oChildWindow;
			aChildren = MDIChildren;
			// Each child gets WM_CLOSE in order. Result 1 cancels the shell's close. Result 2 ends
			// the event loop and re-posts WM_CLOSE to the shell. Any other result moves on, and
			// once every child has passed, the base close runs. The 1-based count is mapped onto
			// the 0-based indexer.
			if ((nTotalChildren = XSharp.RT.Functions.ALen(aChildren)) > 0u)
			{
				for (uint nIndexChild = 1u; nIndexChild <= nTotalChildren; nIndexChild++)
				{
					oChildWindow = (cWindow)XSharp.__Usual.ToObject(aChildren[(int)nIndexChild - 1]);
					switch (oChildWindow.SendMessage(WM_CLOSE, 0, 0))
					{
						case 1:
							// user scrapped it
							return 0;
						case 2:
							// user scrapped the entire app
							GuiFunctions.oApplication.TerminateExecWhileEvents();
							PostMessage(WM_CLOSE, 0, 0);
							return 0;
					}
				}
			}

			return base.OnClose(oEvent);
		}

		public override int OnCommand(cEvent oEvent)
		{
			cControl oControl;
			// For control notifications, lParam holds the control's handle, and the control
			// handles the command itself.
			if ((oControl = (cControl)GuiFunctions.WindowObjectFromHandle((IntPtr)oEvent.lParam)) != null)
			{
				return oControl._ProcessCommandMsg(oEvent);
			}

			if (ActiveContextMenu != null && ActiveContextMenu._ProcessCommandMsg(oEvent) != 0)
			{
				return 0;
			}

			cMDIChild oWindowMDIChild = GetActiveMDIChild();
			// The shell's own menu handles the command only when no active child has a menu of its
			// own.
			if (oWindowMDIChild == null || oWindowMDIChild.Menu == null)
			{
				if (oMenu != null && oMenu._ProcessCommandMsg(oEvent) != 0)
				{
					return 0;
				}
			}
			else
			{
				// send the message to the MDIChild, but do not process it again in the MDIShell!
				oWindowMDIChild.SendMessage(oEvent.uMsg, (int)oEvent.wParam, oEvent.lParam);
			}

			// Default frame processing runs after forwarding as well, so the client still sees MDI
			// window-menu commands.
			return _Default(oEvent);
		}

		public override unsafe int OnCreate(cEvent oEvent)
		{
			List<IntPtr> pszList = new List<IntPtr>();
			try
			{
				VO._winCLIENTCREATESTRUCT CCS;
				// The MDI client gives this ID to the first child's entry in the window menu and
				// consecutive IDs to later children.
				CCS.idFirstChild = 32769u;
				hWndClient = Win32.CreateWindowEx(0u,
					new XSharp.__Psz(XSharp.Internal.CompilerServices.String2Psz("mdiclient", pszList)),
					IntPtr.Zero,
					1454374913u,
					0, 0, 0, 0,
					(void*)hWnd,
					3244,
					(void*)Marshal.GetHINSTANCE(typeof(GuiFunctions).Module),
					(void*)(&CCS));
				return _Default(oEvent);
			}
			finally
			{
				// The native class-name string is freed even if window creation throws.
				XSharp.Internal.CompilerServices.String2PszRelease(pszList);
			}
		}

		public override int OnDestroy(cEvent oEvent)
		{
			// Destroying the frame ends the application's message loop.
			Win32.PostQuitMessage(0);
			return base.OnDestroy(oEvent);
		}

		public override unsafe int OnIOleInPlaceFrame_SetMenu(void* hMenuShared, void* hOleMenu, void* hwndActiveObject)
		{
			cMenu oActiveMenu;
			cMDIChild oChildWindow;
			// The active child's menu is used if it has one, otherwise the shell's. If the OLE
			// object supplies no shared menu, that menu's own handle is installed.
			oChildWindow = GetActiveMDIChild();
			if (oChildWindow == null || oChildWindow.Menu == null)
			{
				oActiveMenu = oMenu;
			}
			else
			{
				oActiveMenu = oChildWindow.Menu;
			}
			void* hMDIWindowMenu;
			if (oActiveMenu == null)
			{
				hMDIWindowMenu = null;
			}
			else
			{
				hMDIWindowMenu = oActiveMenu.hWindowMenu;
				if (hMenuShared == null)
				{
					hMenuShared = oActiveMenu.Handle();
				}
			}
			Win32.SendMessage(hWndClient, WM_MDISETMENU, hMenuShared, hMDIWindowMenu);
			Win32.SendMessage(hWndClient, WM_MDIREFRESHMENU, 0u, 0);
			Win32.DrawMenuBar((void*)hWnd);
			int nResult;
			// GetIUnknownForObject adds a reference, which is released once the menu descriptor is
			// set.
			void* pFrame = (void*)Marshal.GetIUnknownForObject(oIOleInPlaceFrame);
			nResult = GuiFunctions.OleSetMenuDescriptor(hOleMenu, (void*)hWnd, hwndActiveObject, pFrame, pIOleInPlaceActiveObject);
			Marshal.Release((IntPtr)pFrame);
			return nResult;
		}

		public override unsafe int OnIOleInPlaceFrame_TranslateAccelerator(VO._winMSG* sMsg, ushort wID)
		{
			if (sMsg == null)
			{
				return E_INVALIDARG;
			}

			// MDI system keys are handled here and reported as consumed with 0. Anything else goes
			// to the base translation.
			if (Win32.TranslateMDISysAccel(hWndClient, sMsg))
			{
				return 0;
			}
			return base.OnIOleInPlaceFrame_TranslateAccelerator(sMsg, wID);
		}

		public override unsafe int OnIOleInPlaceUIWindow_SetBorderSpace(VO._winRECT* sBorderWidths)
		{
			if (oBorderWidths == null)
			{
				oBorderWidths = new cBoundingBox(new XSharp.__Usual[0]);
			}

			int nOffsetToolbar = 0;
			int nDeltaX;
			int nDeltaY;
			cToolbar oToolbar;
			// Null means the in-place object gives border space back. A hidden toolbar is shown
			// again and its height is added back. Example: stored top 30 and toolbar 28 give
			// nDeltaY = -30 + 28 = -2.
			if (sBorderWidths == null)
			{
				if ((oToolbar = ActiveToolbar) != null && !oToolbar.IsVisible())
				{
					// A toolbar docked at the bottom adds no vertical offset.
					if ((oToolbar.WindowStyle & CCS_BOTTOM) != CCS_BOTTOM)
					{
						nOffsetToolbar = oToolbar.Size.Height;
					}
					oToolbar.Show(SW_SHOWNORMAL);
				}
				nDeltaX = -oBorderWidths.Left;
				nDeltaY = -oBorderWidths.Top + nOffsetToolbar;
				oBorderWidths.Set(0, 0, 0, 0);
			}
			else
			{
				// New border space hides a visible toolbar and subtracts its height. Example:
				// stored top 0, new top 30 and toolbar 28 give nDeltaY = 30 - 0 - 28 = 2.
				if ((oToolbar = ActiveToolbar) != null && oToolbar.IsVisible())
				{
					if ((oToolbar.WindowStyle & CCS_BOTTOM) != CCS_BOTTOM)
					{
						nOffsetToolbar = -oToolbar.Size.Height;
					}
					oToolbar.Hide();
				}
				nDeltaX = sBorderWidths->left - oBorderWidths.Left;
				nDeltaY = sBorderWidths->top - oBorderWidths.Top + nOffsetToolbar;
				oBorderWidths.Set(sBorderWidths->left, sBorderWidths->top, sBorderWidths->right, sBorderWidths->bottom);
			}

			if (nDeltaX != 0 || nDeltaY != 0)
			{
				// Redrawing of the frame is suspended until the client and all children have
				// moved.
				Win32.LockWindowUpdate((void*)hWnd);

				AlignControls();

				void* hWindow = (void*)Win32.SendMessage(hWndClient, WM_MDIGETACTIVE, 0u, 0);
				// The client is realigned and therefore moves by the delta. Children are shifted
				// back by the same amount so they keep their place on screen. A maximized active
				// child is left alone.
				if (hWindow != null && !Win32.IsZoomed(hWindow))
				{
					hWindow = Win32.GetWindow(hWndClient, GW_CHILD);
					while (hWindow != null)
					{
						VO._winRECT rect;
						Win32.GetWindowRect(hWindow, &rect);
						// Only the top-left point is converted, into client coordinates.
						Win32.MapWindowPoints(null, hWndClient, (VO._winPOINT*)(&rect), 1u);
						Win32.SetWindowPos(hWindow, null,
							rect.left - nDeltaX,
							rect.top - nDeltaY,
							0, 0,
							533u);
						hWindow = Win32.GetWindow(hWindow, GW_HWNDNEXT);
					}
				}

				Win32.LockWindowUpdate(null);
			}

			return 0;
		}

		public override int OnMenuSelect(cMenuSelectEvent oEvent)
		{
			cMenu oEventMenu;
			cMenuItem oInfo;

			if ((oEventMenu = oEvent.Menu) != null && (oStatusBar = StatusBar) != null)
			{
				cMDIChild oMDIChild = GetActiveMDIChild();
				// When the active child is maximized, ID 0 is skipped as in
				// cMDIChild.OnMenuSelect.
				if (oMDIChild == null || !oMDIChild.IsZoomed() || oEvent.MenuID != 0u)
				{
					if ((oInfo = oEventMenu.GetItemAttributes(oEvent.MenuID, oEvent.IsPosition)) != null)
					{
						oStatusBar.TemporaryText = oInfo.Description;
					}
				}
			}
			return _Default(oEvent);
		}

		public override unsafe int OnSize(cSizeEvent oEvent)
		{
			AlignControls();
			// After realigning, an active in-place object is told the current border so it can
			// resize its tools.
			if (IOleInPlaceActiveObject != null)
			{
				VO._winRECT sBorderWidths;
				OnIOleInPlaceUIWindow_GetBorder(&sBorderWidths);
				void* pFrame = (void*)Marshal.GetIUnknownForObject(oIOleInPlaceFrame);
				objIOleInPlaceActiveObject.ResizeBorder((void*)(&sBorderWidths), pFrame, true);
				Marshal.Release((IntPtr)pFrame);
			}
			return 0;
		}

		public virtual unsafe void SetActiveMDIChild(cMDIChild oChild)
		{
			// Activation goes through the MDI client, which sends WM_MDIACTIVATE to both the old
			// and the new child.
			Win32.SendMessage(Handle(MDICLIENT), WM_MDIACTIVATE, oChild.Handle(0u), 0);
		}

		public override unsafe bool Show(int nShowState)
		{
			AlignControls();
			base.Show(nShowState);
			// Only SW_SHOWNORMAL also brings the frame to the foreground and focuses it.
			if (nShowState == SW_SHOWNORMAL)
			{
				Win32.SetForegroundWindow((void*)hWnd);
				Win32.SetFocus((void*)hWnd);
			}
			return true;
		}

		public virtual unsafe bool TileChildWindows(int nFlags)
		{
			// nFlags is passed unchanged as the client's tiling flags.
			return Win32.SendMessage(hWndClient, WM_MDITILE, (uint)nFlags, 0) != 0;
		}
	}
}
