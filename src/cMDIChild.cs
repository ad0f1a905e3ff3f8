/*
 * Implements a document window that lives inside a frame's MDI client. It is created by sending
 * WM_MDICREATE to the shell's client, and a static window procedure links the managed object to
 * the new handle during WM_NCCREATE before handing every message to the shared _WindowProc. On
 * activation it installs its own menu, or the shell's, into the client and shows its toolbar in
 * place of the previous window's toolbar. On deactivation with no successor it restores the
 * shell's menu and toolbar. Keystrokes are filtered through accelerators, tooltips and dialog
 * navigation, and the focused control is remembered so focus can be restored later.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Win32 = VOWin32APILibrary.Functions;
using GuiFunctions = Classmate_Gui.Functions;

namespace Classmate
{
	public class cMDIChild : cWindow
	{
		private const uint WM_SIZE = 0x0005;
		private const uint WM_NCACTIVATE = 0x0086;
		private const uint WM_KEYDOWN = 0x0100;
		private const uint WM_SYSCHAR = 0x0106;
		private const uint WM_MOUSEMOVE = 0x0200;
		private const uint WM_LBUTTONDOWN = 0x0201;
		private const uint WM_LBUTTONUP = 0x0202;
		private const uint WM_RBUTTONDOWN = 0x0204;
		private const uint WM_RBUTTONUP = 0x0205;
		private const uint WM_MBUTTONDOWN = 0x0207;
		private const uint WM_MBUTTONUP = 0x0208;
		private const uint WM_MDIACTIVATE = 0x0222;
		private const uint WM_MDISETMENU = 0x0230;
		private const uint WM_MDIREFRESHMENU = 0x0234;
		private const uint VK_TAB = 0x09;
		private const uint VK_RETURN = 0x0D;
		private const uint VK_UP = 0x26;
		private const uint VK_DOWN = 0x28;
		private const int GWL_STYLE = -16;
		private const int WS_TABSTOP = 0x00010000;
		private const int SW_SHOWNORMAL = 1;
		/// <summary>
		/// Selector passed to cMDIShell.Handle, which then returns the MDI client's handle instead
		/// of the frame's.
		/// </summary>
		private const uint MDICLIENT = 4u;

		/// <summary>
		/// Toolbar that sits inside this child and is reported by ActiveToolbar. It is separate
		/// from oToolBar, which is reparented to the shell frame.
		/// </summary>
		protected cToolbar oLocalToolbar;
		/// <summary>
		/// Recorded in Dispatch when the non-client area deactivates while focus is inside this
		/// child, and read back by OnFocusChange to restore focus.
		/// </summary>
		protected unsafe void* hLastFocusedControl;
		protected cIOleInPlaceUIWindow oIOleInPlaceUIWindow;

		/// <summary>
		/// Held in a static readonly field so the delegate behind the native function pointer
		/// registered with the window class is never garbage collected while windows of the class
		/// exist.
		/// </summary>
		private static readonly unsafe _cMDIChildProcDelegate delMDIChildProc = new _cMDIChildProcDelegate(_MDIChildProc);

		/// <summary>
		/// (oShell): creates the child, visible and active, in the MDI client of oShell (its owner).
		/// Without arguments nothing is created: a subclass sets its fields first, then calls
		/// _CreateMDIChild.
		/// </summary>
		[XSharp.Internal.ClipperCallingConvention(new string[] { "oOwner" })]
		public cMDIChild(params XSharp.__Usual[] args)
		{
			// Only the first argument is used, and the caption starts empty.
			if (args.Length > 0)
			{
				_CreateMDIChild(XSharp.__Usual.ToObject(args[0]) as cMDIShell, "");
			}
		}

		/// <summary>
		/// The SelfPtr and MDICREATESTRUCT live on the stack, which works only because SendMessage
		/// returns after creation, including WM_NCCREATE, has finished.
		/// </summary>
		protected unsafe bool _CreateMDIChild(cMDIShell oShell, string cCaption)
		{
			List<IntPtr> aPsz = new List<IntPtr>();
			VO._winMDICREATESTRUCT sMCS;
			SelfPtr sSelfPtr;

			// The parent must be set before creation, because messages handled during
			// WM_MDICREATE, such as WM_MDIACTIVATE, cast oParent to cMDIShell.
			oParent = oShell;
			_RegisterWindowClass("cMDIChild", 11u, (void*)Marshal.GetFunctionPointerForDelegate(delMDIChildProc));
			// _MDIChildProc turns pSelf back into an object with GCHandle.FromIntPtr, so it must
			// be a GCHandle value.
			sSelfPtr.pSelf = _SelfHandle();
			sMCS.szClass = new XSharp.__Psz(XSharp.Internal.CompilerServices.String2Psz("cMDIChild", aPsz));
			sMCS.szTitle = new XSharp.__Psz(XSharp.Internal.CompilerServices.String2Psz(cCaption, aPsz));
			sMCS.hOwner = GuiFunctions.hCMGUIDLL;
			// CW_USEDEFAULT for all four values lets the MDI client choose the child's position
			// and size.
			sMCS.x = sMCS.y = sMCS.cx = sMCS.cy = Win32.CW_USEDEFAULT;
			sMCS.style = Win32.WS_VISIBLE | Win32.WS_OVERLAPPEDWINDOW;
			sMCS.lParam = (int)&sSelfPtr;
			Win32.SendMessage(oShell.Handle(MDICLIENT), Win32.WM_MDICREATE, 0u, (int)&sMCS);
			// The native strings are freed only after SendMessage has returned and creation is
			// complete.
			XSharp.Internal.CompilerServices.String2PszRelease(aPsz);
			// hWnd is filled in by _LinkWindow during WM_NCCREATE, so a non-zero handle means
			// creation got that far.
			return hWnd != IntPtr.Zero;
		}

		/// <summary>
		/// The procedure of MDI children: WM_NCCREATE links the object whose GCHandle the
		/// MDICREATESTRUCT's lParam (a SelfPtr) holds; then as the shared procedure.
		/// </summary>
		private static unsafe int _MDIChildProc(void* hWnd, uint uMsg, uint wParam, int lParam)
		{
			// Links only once, on the first WM_NCCREATE for a handle that has no object yet. For
			// MDI children, lpCreateParams points to the MDICREATESTRUCT passed by
			// _CreateMDIChild.
			if (uMsg == Win32.WM_NCCREATE && GuiFunctions.WindowObjectFromHandle((IntPtr)hWnd) == null)
			{
				VO._winMDICREATESTRUCT* sMCS = (VO._winMDICREATESTRUCT*)((VO._winCREATESTRUCT*)Win32.__Ptr(lParam))->lpCreateParams;
				((cWindow)GCHandle.FromIntPtr(((SelfPtr*)Win32.__Ptr(sMCS->lParam))->pSelf).Target)._LinkWindow(hWnd);
			}
			// Every message, including the WM_NCCREATE just handled, continues into the shared
			// window procedure.
			return _WindowProc(hWnd, uMsg, wParam, lParam);
		}

		public override cToolbar ActiveToolbar
		{
			get
			{
				return oLocalToolbar;
			}
		}

		/// <summary>
		/// A child has no in-place frame of its own, so the shell's frame object is used.
		/// </summary>
		public override cIOleInPlaceFrame IOleInPlaceFrame
		{
			get
			{
				return oParent.IOleInPlaceFrame;
			}
		}

		public override cIOleInPlaceUIWindow IOleInPlaceUIWindow
		{
			get
			{
				return oIOleInPlaceUIWindow;
			}
		}

		public virtual unsafe cToolbar LocalToolBar
		{
			get
			{
				return oLocalToolbar;
			}
			set
			{
				// Computes the net height change: a visible old toolbar subtracts its height and
				// the new one adds its height. Example: old 28 and new 32 give 4, so controls move
				// down 4. Setting null after a visible 28 gives -28. Equal heights give 0, and
				// nothing moves.
				int nDeltaY = 0;
				if (oLocalToolbar != null && oLocalToolbar.IsVisible())
				{
					nDeltaY -= oLocalToolbar.Size.Height;
					oLocalToolbar.Hide();
				}
				oLocalToolbar = value;
				if (oLocalToolbar != null)
				{
					Win32.SetWindowPos(oLocalToolbar.Handle(0u), null, 0, 0, 0, 0, 1051u);
					oLocalToolbar.Show(SW_SHOWNORMAL);
					nDeltaY += oLocalToolbar.Size.Height;
				}
				if (nDeltaY != 0)
				{
					OffsetControls(0, nDeltaY);
				}
			}
		}

		public override cMenu Menu
		{
			set
			{
				// If this child is active, it sends WM_MDIACTIVATE to itself with lParam set to
				// its own handle, which runs OnMDIActivate's activation branch and installs the
				// new menu in the MDI client.
				oMenu = value;

				cMDIShell oMDIShell = (cMDIShell)oParent;
				if (this == oMDIShell.GetActiveMDIChild())
				{
					SendMessage(WM_MDIACTIVATE, 0, (int)hWnd);
				}
			}
		}

		/// <summary>
		/// Throws InvalidCastException if the parent is not a cMDIShell.
		/// </summary>
		public virtual cMDIShell ShellWindow
		{
			get
			{
				return (cMDIShell)oParent;
			}
		}

		public override cStatusBar StatusBar
		{
			get
			{
				// Without a status bar of its own, the child reports the shell's.
				if (oStatusBar == null)
				{
					return oParent.StatusBar;
				}
				return oStatusBar;
			}
		}

		public override unsafe cToolbar ToolBar
		{
			set
			{
				// The old toolbar is hidden. The new one is parented to the shell frame so the
				// shell's AlignControls lays it out. It is visible only while this child is active
				// and no in-place OLE object is active; otherwise OnMDIActivate shows it later.
				// The shell is realigned even when the value is null.
				if (oToolBar != null)
				{
					oToolBar.Hide();
				}

				cMDIShell oMDIShell = (cMDIShell)oParent;

				if ((oToolBar = value) != null)
				{
					Win32.SetParent(oToolBar.Handle(0u), oMDIShell.Handle(0u));
					if (this == oMDIShell.GetActiveMDIChild() && pIOleInPlaceActiveObject == null)
					{
						oToolBar.Show(SW_SHOWNORMAL);
						// It takes the shell's place while this child is active.
						oMDIShell.ToolBar?.Hide();
					}
					else
					{
						oToolBar.Hide();
					}
				}

				oMDIShell.AlignControls();
			}
		}

		public override unsafe int _Default(cEvent oEvent)
		{
			// MDI children must pass unhandled messages to DefMDIChildProc, which implements MDI
			// maximize, activation and system-menu behaviour.
			return Win32.DefMDIChildProc(oEvent.hWnd, oEvent.uMsg, oEvent.wParam, oEvent.lParam);
		}

		public override unsafe bool _PreProcessMessage(VO._winMSG* sMsg)
		{
			// Accelerator choice: an active in-place OLE object's table comes first. Next is this
			// child's table when it has an accelerator or a menu. Otherwise the shell's table is
			// used, translated against the parent handle so the resulting WM_COMMAND goes to the
			// shell.
			void* pWindow = (void*)hWnd;
			cAccelerator oAccelerator;

			if (pIOleInPlaceActiveObject == null)
			{
				if (Accelerator == null && oMenu == null)
				{
					oAccelerator = oParent.Accelerator;
					pWindow = ParenthWnd;
				}
				else
				{
					oAccelerator = Accelerator;
				}
			}
			else
			{
				oAccelerator = OLEInplaceAccelerator;
			}
			if (oAccelerator != null && Win32.TranslateAccelerator(pWindow, oAccelerator.Handle(), sMsg) != 0)
			{
				return true;
			}

			uint nMessage = sMsg->message;
			// Mouse messages are relayed to the tooltip but not consumed.
			if (oToolTip != null)
			{
				switch (nMessage)
				{
					case WM_MOUSEMOVE:
					case WM_LBUTTONDOWN:
					case WM_LBUTTONUP:
					case WM_MBUTTONDOWN:
					case WM_MBUTTONUP:
					case WM_RBUTTONDOWN:
					case WM_RBUTTONUP:
						oToolTip.RelayMsg(sMsg);
						break;
				}
			}

			// With ClipperKeys, Enter and Down are rewritten to Tab and Up to Shift+Tab, then
			// given to IsDialogMessage. Example: Up becomes VK_TAB with the Shift state bit set,
			// so focus moves back one tab stop.
			if (ClipperKeys && nMessage == WM_KEYDOWN && (sMsg->wParam == VK_RETURN ||
					sMsg->wParam == VK_UP || sMsg->wParam == VK_DOWN))
			{
				// 256 bytes is the size of the array that GetKeyboardState and SetKeyboardState
				// work on.
				byte* lpKeyState = (byte*)XSharp.RT.Functions.MemAlloc(256u);
				bool fShiftSet = false;
				bool fDlgMsg = false;

				if (sMsg->wParam == VK_UP)
				{
					Win32.GetKeyboardState(lpKeyState);
					// Faking Shift pressed makes the dialog manager move focus backwards.
					lpKeyState[Win32.VK_SHIFT] = (byte)(lpKeyState[Win32.VK_SHIFT] | 128);		// Set shift-key on
					Win32.SetKeyboardState(lpKeyState);
					fShiftSet = true;
				}

				// wParam is rewritten in place, so the caller's message carries VK_TAB from here
				// on.
				sMsg->wParam = VK_TAB;
				fDlgMsg = Win32.IsDialogMessage((void*)hWnd, sMsg);

				if (fShiftSet)
				{
					lpKeyState[Win32.VK_SHIFT] = (byte)(lpKeyState[Win32.VK_SHIFT] & 127);	// set shift-key off
					Win32.SetKeyboardState(lpKeyState);
				}

				XSharp.RT.Functions.MemFree((IntPtr)lpKeyState);
				return fDlgMsg;
			}
			else if (sMsg->message == WM_SYSCHAR && oMenu != null)
			{
				Win32.IsDialogMessage((void*)hWnd, sMsg);
				return false;
			}

			// All other messages get dialog-style keyboard navigation among this child's controls.
			return Win32.IsDialogMessage((void*)hWnd, sMsg);
		}

		public override unsafe bool Destroy()
		{
			if (oIOleInPlaceUIWindow != null)
			{
				oIOleInPlaceUIWindow = null;
			}
			// oToolBar is a child of the shell, not of this window, so it is ended explicitly;
			// destroying this window would not remove it.
			if (oToolBar != null)
			{
				oToolBar.EndWindow();
			}
			oToolBar = null;
			oLocalToolbar = null;

			hLastFocusedControl = null;
			oIOleInPlaceUIWindow = null;
			base.Destroy();
			return true;
		}

		public override unsafe int Dispatch(cEvent oEvent)
		{
			void* pFocus = null;

			// Activation changes go to OnMDIActivate instead of the base dispatcher.
			if (oEvent.uMsg == WM_MDIACTIVATE)
			{
				return OnMDIActivate(oEvent);
			}

			if (oEvent.uMsg == WM_NCACTIVATE)
			{
				// wParam 0 means the non-client area is becoming inactive. The focused control is
				// recorded only if it belongs to this child.
				if (oEvent.wParam == 0u && (IntPtr)(pFocus = Win32.GetFocus()) != IntPtr.Zero && Win32.IsChild((void*)hWnd, pFocus))
				{
					hLastFocusedControl = pFocus;
				}
			}
			return base.Dispatch(oEvent);
		}

		public override bool DrawMenuBar()
		{
			return oParent.DrawMenuBar();
		}

		public override void EnableEmbedding()
		{
			if (oParent != null)
			{
				oParent.EnableEmbedding();
			}
			if (oIOleInPlaceUIWindow == null)
			{
				oIOleInPlaceUIWindow = new cIOleInPlaceUIWindow(this);
			}
		}

		public override unsafe int OnFocusChange(cFocusChangeEvent oEvent)
		{
			// Default processing runs first, and its result is returned unchanged after focus is
			// redirected.
			int nRetVal = _Default(oEvent);

			if (oEvent.GotFocus)
			{
				void* pWindow;
				// When focus arrives, it goes to the in-place object's window if one is active.
				// Otherwise it goes to the first tab item when nothing was remembered, or else to
				// the remembered control.
				if (pIOleInPlaceActiveObject != null)
				{
					objIOleInPlaceActiveObject.GetWindow(&pWindow);
					if (pWindow != null)
					{
						Win32.SetFocus(pWindow);
					}
				}
				else if (hLastFocusedControl == null)
				{
					pWindow = Win32.GetNextDlgTabItem((void*)hWnd, null, false);
					if (pWindow != null && (IntPtr)pWindow != hWnd)
					{
						// The first dialog item is focused only if it actually has WS_TABSTOP.
						if ((Win32.GetWindowLong(pWindow, GWL_STYLE) & WS_TABSTOP) == WS_TABSTOP)
						{
							Win32.SetFocus(pWindow);
						}
					}
				}
				else if (Win32.IsWindow(hLastFocusedControl) && Win32.IsChild((void*)hWnd, hLastFocusedControl))
				{
					Win32.SetFocus(hLastFocusedControl);
				}
			}

			return nRetVal;
		}

		public virtual unsafe int OnMDIActivate(cEvent oEvent)
		{
			cMDIShell oMDIShell = (cMDIShell)oParent;
			void* hMDIClient = oMDIShell.Handle(MDICLIENT);
			cMenu oActiveMenu;
			cWindow oWindow;
			cToolbar oShellToolbar;

			// WM_MDIACTIVATE reaches both windows: lParam names the child being activated and
			// wParam the one being deactivated. Each branch checks which role this child has.
			if ((IntPtr)oEvent.lParam == hWnd)
			{
				//This MDIChild is the target of the activation
				if ((oActiveMenu = oMenu) == null)
				{
					//No menu has been assigned, use the MDIShell menu (if any)
					oActiveMenu = oMDIShell.Menu;
				}

				if (oActiveMenu == null)
				{
					//There really is no menu around, clear it
					Win32.SendMessage(hMDIClient, WM_MDISETMENU, 0u, 0);
					Win32.SendMessage(hMDIClient, WM_MDIREFRESHMENU, 0u, 0);
				}
				else
				{
					// Activate Menu
					Win32.SendMessage(hMDIClient, WM_MDISETMENU, oActiveMenu.hMenu, oActiveMenu.hWindowMenu);
					Win32.SendMessage(hMDIClient, WM_MDIREFRESHMENU, 0u, 0);
				}

				// wParam names the previously active child; with none, or one without a toolbar, the
				// shell stands in, so its toolbar is the one compared and hidden.
				if ((oWindow = GuiFunctions.WindowObjectFromHandle((IntPtr)(int)oEvent.wParam)) == null || oWindow.ToolBar == null)
				{
					oWindow = oMDIShell;		// Which has the effect of using :ToolBar for the MDIShell
				}

				if (oToolBar == null)
				{
					// If the last window has no toolbar then the MDIShell toolbar is overridden
					if ((oShellToolbar = oMDIShell.ToolBar) != null)
					{
						oShellToolbar.Show(SW_SHOWNORMAL);
					}
					// Turn off the last windows shell toolbar
					if (oWindow != oMDIShell && (oShellToolbar = oWindow.ToolBar) != null)
					{
						oShellToolbar.Hide();
					}
				}
				else
				{
					// This window has a toolbar assigned, this indicates this window is active
					oToolBar.Show(SW_SHOWNORMAL);
					oShellToolbar = oWindow.ToolBar;
					if (oShellToolbar != null && oShellToolbar.IsVisible())
					{
						oShellToolbar.Hide();
					}
				}

				// Without an in-place object, the shell redraws the menu bar and realigns because
				// toolbar visibility changed. With one, the object is told its document window
				// became active.
				if (pIOleInPlaceActiveObject == null)
				{
					oMDIShell.DrawMenuBar();
					oMDIShell.AlignControls();
				}
				else
				{
					objIOleInPlaceActiveObject.OnDocWindowActivate(true);
				}
			}
			else if ((IntPtr)(int)oEvent.wParam == hWnd)
			{
				// This MDIChild is losing the active window
				if (pIOleInPlaceActiveObject != null)
				{
					objIOleInPlaceActiveObject.OnDocWindowActivate(false);
					oMDIShell.OnIOleInPlaceUIWindow_SetBorderSpace(null);
				}

				// lParam 0 means no other child takes over, so the shell's menu and toolbar are
				// restored.
				if (oEvent.lParam == 0)
				{
					//Request to do a proper job and clear the menu state
					oActiveMenu = oMDIShell.Menu;
					if (oActiveMenu == null)
					{
						Win32.SendMessage(hMDIClient, WM_MDISETMENU, 0u, 0);
						Win32.SendMessage(hMDIClient, WM_MDIREFRESHMENU, 0u, 0);
					}
					else
					{
						Win32.SendMessage(hMDIClient, WM_MDISETMENU, oActiveMenu.hMenu, oActiveMenu.hWindowMenu);
						Win32.SendMessage(hMDIClient, WM_MDIREFRESHMENU, 0u, 0);
					}

					if ((oShellToolbar = oMDIShell.ToolBar) != null)
					{
						oShellToolbar.Show(SW_SHOWNORMAL);
					}
					if (oToolBar != null)
					{
						oToolBar.Hide();
					}
					oMDIShell.DrawMenuBar();

					// Posted rather than sent, so the shell relays itself out after the
					// deactivation has finished.
					oMDIShell.PostMessage(WM_SIZE, 0, 0);
				}
			}
			return _Default(oEvent);
		}

		public override int OnMenuSelect(cMenuSelectEvent oEvent)
		{
			cMenu oEventMenu;
			if ((oEventMenu = oEvent.Menu) != null)
			{
				cStatusBar oInfo;
				if ((oInfo = StatusBar) != null)
				{
					// A maximized MDI child puts its system menu at the start of the frame's menu
					// bar, so ID 0 shows no description then.
					if (!IsZoomed() || oEvent.MenuID != 0u)
					{
						cMenuItem oMenuItem;
						if ((oMenuItem = oEventMenu.GetItemAttributes(oEvent.MenuID, oEvent.IsPosition)) != null)
						{
							oInfo.TemporaryText = oMenuItem.Description;
						}
					}
				}
				// Events from this child's own menu fall back to the shell's default processing,
				// which is DefFrameProc. Others go to DefMDIChildProc.
				if (oEventMenu == oMenu)
				{
					return oParent._Default(oEvent);
				}
			}
			return _Default(oEvent);
		}

		public override unsafe bool Show(int nShowState)
		{
			// Controls are aligned before the window first appears, and the child takes focus
			// afterwards.
			AlignControls();
			base.Show(nShowState);
			SetFocus();
			return true;
		}
	}
}
