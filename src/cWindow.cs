using System.Collections.Generic;
using System.Runtime.InteropServices;
using XSharp;
using VO;
using Win32 = VOWin32APILibrary.Functions;
using GuiFunctions = Classmate_Gui.Functions;
using static VOWin32APILibrary.Functions;

namespace Classmate
{
	/// <summary>
	/// The window core: a window object linked to its Windows window (property
	/// Classmate_Gui.Functions.nWindowObjectProp holds a GCHandle of the object). The shared window
	/// procedure turns every message into a cEvent and calls Dispatch, which calls the On...
	/// handler of the message; every handler's default is _Default (DefWindowProc here).
	/// A subclass constructor creates its window with _CreateWindow (the class is registered once
	/// per name with the shared procedure). Coordinates are pixels, origin top-left, relative to
	/// the client area of the parent window (the screen for a top-level window).
	/// </summary>
	public unsafe class cWindow : cBaseWindow
	{
		private const uint WM_SETCURSOR = 0x0020;
		private const uint WM_INITMENU = 0x0116;
		private const uint WM_MENUSELECT = 0x011F;
		private const uint WM_CTLCOLOREDIT = 0x0133;
		private const uint WM_CTLCOLORLISTBOX = 0x0134;
		private const uint WM_CTLCOLORBTN = 0x0135;
		private const uint WM_CTLCOLORSCROLLBAR = 0x0137;
		private const uint WM_CTLCOLORSTATIC = 0x0138;
		private const uint WM_RBUTTONDBLCLK = 0x0206;
		private const uint WM_MBUTTONDBLCLK = 0x0209;
		private const uint TPM_RIGHTBUTTON = 0x0002;
		private const int MF_SYSMENU = 0x2000;
		private const uint HTCLIENT = 1;
		private const int COLOR_WINDOW = 5;
		private const int E_NOTIMPL = unchecked((int)0x80004001);
		private const int S_OK = 0;
		private const int S_FALSE = 1;
		private const uint TIMER_ID = 1;
		private const int EdgeAll = 6;
		protected const uint CCS_BOTTOM = 0x0003;

		public IntPtr hWnd;
		public cWindow oParent;
		public GCHandle gch;
		public SelfPtr* sSelf;
		/// <summary>
		/// Return, Up and Down move between controls as Tab and Shift+Tab do (cMDIChild).
		/// </summary>
		public bool ClipperKeys;
		public cMenu oMenu;
		public cToolbar oToolBar;
		public cStatusBar oStatusBar;
		public cToolTip oToolTip;
		public cBrush oBkGndBrush;
		public cBoundingBox oBorderWidths;
		public cHorizontalScrollBar oWinHorScrollBar;
		public cVerticalScrollBar oWinVerScrollBar;
		public cIOleInPlaceFrame oIOleInPlaceFrame;
		public cIOleInPlaceActiveObject objIOleInPlaceActiveObject;
		public void* pIOleInPlaceActiveObject;

		protected cAccelerator oAccelerator;
		protected cMenu oContextMenu;
		/// <summary>
		/// The context menu while it is shown (commands and menu selections then belong to it).
		/// </summary>
		protected cMenu oActiveContextMenu;
		protected cPointer oPointer;
		/// <summary>
		/// Set while this object is linked to hWnd by _LinkWindow; lOwnGCHandle when the link
		/// allocated gch (and so frees it on unlink).
		/// </summary>
		protected bool lLinked;
		protected bool lOwnGCHandle;

		// The shared procedure: the delegate stays referenced here for the life of the process.
		private static readonly _cSDIProcDelegate delWindowProc = new _cSDIProcDelegate(_WindowProc);
		protected static readonly void* pWindowProc = (void*)Marshal.GetFunctionPointerForDelegate(delWindowProc);
		private static readonly HashSet<string> aRegisteredClasses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		private static readonly HashSet<IntPtr> aCreating = new HashSet<IntPtr>();

		#region Creation and the object link

		/// <summary>
		/// Registers the window class cClassName with the window procedure pfnWndProc unless it is
		/// registered already (once per class name for the process). Returns false if Windows
		/// refused it.
		/// </summary>
		protected static bool _RegisterWindowClass(string cClassName, uint nClassStyle, void* pfnWndProc)
		{
			List<IntPtr> aPsz = new List<IntPtr>();
			_winWNDCLASSEX sClass;
			bool lOk;

			lock (aRegisteredClasses)
			{
				if (aRegisteredClasses.Contains(cClassName))
				{
					return true;
				}
				try
				{
					sClass = new _winWNDCLASSEX();
					sClass.cbSize = (uint)sizeof(_winWNDCLASSEX);
					sClass.style = nClassStyle;
					sClass.lpfnWndProc = pfnWndProc;
					sClass.hInstance = GuiFunctions.hCMGUIDLL;
					sClass.hbrBackground = (void*)(COLOR_WINDOW + 1);
					sClass.lpszClassName = new __Psz(XSharp.Internal.CompilerServices.String2Psz(cClassName, aPsz));
					lOk = Win32.RegisterClassEx(&sClass) != 0;
				}
				finally
				{
					XSharp.Internal.CompilerServices.String2PszRelease(aPsz);
				}
				if (lOk)
				{
					aRegisteredClasses.Add(cClassName);
				}
				return lOk;
			}
		}

		/// <summary>
		/// Registers cClassName with the shared window procedure (CS_DBLCLKS|CS_HREDRAW|CS_VREDRAW).
		/// </summary>
		protected static bool _RegisterWindowClass(string cClassName)
		{
			return _RegisterWindowClass(cClassName, CS_DBLCLKS | CS_HREDRAW | CS_VREDRAW, pWindowProc);
		}

		/// <summary>
		/// True when cClassName was registered by _RegisterWindowClass (its windows use a procedure
		/// of this library and link their object at creation).
		/// </summary>
		protected static bool _IsOwnWindowClass(string cClassName)
		{
			lock (aRegisteredClasses)
			{
				return aRegisteredClasses.Contains(cClassName);
			}
		}

		/// <summary>
		/// Creates this object's window of class cClassName (registered once with the shared window
		/// procedure) with a GCHandle of this object as lpParam, so that WM_NCCREATE links the
		/// object before any other message. Returns true when the window exists.
		/// </summary>
		protected bool _CreateWindow(string cClassName, uint dwExStyle, string cCaption, uint dwStyle, int nX, int nY, int nWidth, int nHeight, void* hWndParent, void* hMenu)
		{
			return _CreateWindow(cClassName, CS_DBLCLKS | CS_HREDRAW | CS_VREDRAW, pWindowProc, dwExStyle, cCaption, dwStyle, nX, nY, nWidth, nHeight, hWndParent, hMenu);
		}

		/// <summary>
		/// As _CreateWindow above with the class style and window procedure given (a procedure of a
		/// subclass must call Dispatch of the object as _WindowProc does).
		/// </summary>
		protected bool _CreateWindow(string cClassName, uint nClassStyle, void* pfnWndProc, uint dwExStyle, string cCaption, uint dwStyle, int nX, int nY, int nWidth, int nHeight, void* hWndParent, void* hMenu)
		{
			IntPtr pSelf;
			void* hNew;

			if (!_RegisterWindowClass(cClassName, nClassStyle, pfnWndProc))
			{
				return false;
			}
			pSelf = _SelfHandle();
			lock (aCreating)
			{
				aCreating.Add(pSelf);
			}
			try
			{
				hNew = GuiFunctions._CreateWindowEx(dwExStyle, cClassName, cCaption, dwStyle, nX, nY, nWidth, nHeight, hWndParent, hMenu, (void*)pSelf);
			}
			finally
			{
				lock (aCreating)
				{
					aCreating.Remove(pSelf);
				}
			}
			if (hNew == null)
			{
				if (!lLinked && lOwnGCHandle)
				{
					gch.Free();
					lOwnGCHandle = false;
				}
				return false;
			}
			if (!lLinked)
			{
				// A window that got no creation message is linked now.
				_LinkWindow(hNew);
			}
			return true;
		}

		/// <summary>
		/// Links this object to the window hWnd: sets the hWnd field and the window property
		/// nWindowObjectProp to a GCHandle of the object (allocated here if gch is not).
		/// </summary>
		public virtual void _LinkWindow(void* hWnd)
		{
			this.hWnd = (IntPtr)hWnd;
			Win32.SetProp(hWnd, (IntPtr)GuiFunctions.nWindowObjectProp, (void*)_SelfHandle());
			lLinked = true;
		}

		/// <summary>
		/// gch as a pointer; allocated here (and then freed by _UnlinkWindow) when it is not yet.
		/// </summary>
		protected IntPtr _SelfHandle()
		{
			if (!gch.IsAllocated)
			{
				gch = GCHandle.Alloc(this);
				lOwnGCHandle = true;
			}
			return GCHandle.ToIntPtr(gch);
		}

		/// <summary>
		/// Undoes _LinkWindow (after WM_DESTROY): removes the property, frees a GCHandle the link
		/// allocated and clears hWnd.
		/// </summary>
		public virtual void _UnlinkWindow()
		{
			if (!lLinked)
			{
				return;
			}
			lLinked = false;
			Win32.RemoveProp((void*)hWnd, (IntPtr)GuiFunctions.nWindowObjectProp);
			if (lOwnGCHandle)
			{
				gch.Free();
				lOwnGCHandle = false;
			}
			hWnd = IntPtr.Zero;
		}

		/// <summary>
		/// The shared window procedure: links the object on WM_NCCREATE (lpCreateParams holds the
		/// GCHandle given by _CreateWindow), then hands each message to the object's Dispatch as a
		/// cEvent. Messages of windows without an object go to DefWindowProc.
		/// </summary>
		protected static int _WindowProc(void* hWnd, uint uMsg, uint wParam, int lParam)
		{
			cWindow oWindow = GuiFunctions.WindowObjectFromHandle((IntPtr)hWnd);
			int nResult;

			if (oWindow == null && (uMsg == WM_NCCREATE || uMsg == WM_CREATE) && lParam != 0)
			{
				IntPtr pSelf = (IntPtr)((_winCREATESTRUCT*)Win32.__Ptr(lParam))->lpCreateParams;
				bool lOurs;
				lock (aCreating)
				{
					lOurs = aCreating.Contains(pSelf);
				}
				if (lOurs && (oWindow = GCHandle.FromIntPtr(pSelf).Target as cWindow) != null)
				{
					oWindow._LinkWindow(hWnd);
				}
			}
			if (oWindow == null || uMsg == WM_NCCREATE)
			{
				return Win32.DefWindowProc(hWnd, uMsg, wParam, lParam);
			}
			nResult = oWindow.Dispatch(new cEvent(hWnd, uMsg, wParam, lParam));
			if (uMsg == WM_NCDESTROY)
			{
				oWindow._UnlinkWindow();
			}
			return nResult;
		}

		#endregion

		#region Dispatch and the event handlers

		/// <summary>
		/// Calls the On... handler of the message; a control's notifications, scroll and
		/// WM_CTLCOLOR* messages go to the control; WM_DESTROY also unlinks; anything else _Default.
		/// </summary>
		public virtual int Dispatch(cEvent oEvent)
		{
			cControl oControl;
			int nResult;

			switch (oEvent.uMsg)
			{
				case WM_CREATE:
					return OnCreate(oEvent);

				case WM_DESTROY:
					nResult = OnDestroy(oEvent);
					_UnlinkWindow();
					return nResult;

				case WM_SIZE:
					return OnSize(new cSizeEvent(oEvent));

				case WM_ACTIVATE:
					return OnActivate(oEvent);

				case WM_SETFOCUS:
				case WM_KILLFOCUS:
					return OnFocusChange(new cFocusChangeEvent(oEvent));

				case WM_PAINT:
					return OnPaint(oEvent);

				case WM_CLOSE:
					return OnClose(oEvent);

				case WM_ERASEBKGND:
					return OnEraseBackground(oEvent);

				case WM_SETCURSOR:
					if (oPointer != null && (IntPtr)oEvent.wParam == hWnd && (oEvent.lParam & 0xFFFF) == HTCLIENT)
					{
						Win32.SetCursor(oPointer.Handle());
						return 1;
					}
					return _Default(oEvent);

				case WM_NOTIFY:
					{
						cControlNotifyEvent oNotify = new cControlNotifyEvent(oEvent);
						if ((oControl = oNotify.Control) != null && oControl != this)
						{
							return oControl._ProcessNotifyMsg(oNotify);
						}
						return OnNotify(oNotify);
					}

				case WM_CONTEXTMENU:
					return OnContextMenu(oEvent);

				case WM_GETDLGCODE:
					return OnGetDlgCode(oEvent);

				case WM_KEYDOWN:
					return OnKeyDown(new cKeyEvent(oEvent));

				case WM_CHAR:
					return OnKeyChar(new cKeyEvent(oEvent));

				case WM_COMMAND:
					return OnCommand(oEvent);

				case WM_SYSCOMMAND:
					return OnSysCommand(oEvent);

				case WM_TIMER:
					return OnTimer(oEvent);

				case WM_HSCROLL:
				case WM_VSCROLL:
					if ((oControl = GuiFunctions.WindowObjectFromHandle((IntPtr)oEvent.lParam) as cControl) != null)
					{
						return oControl._ProcessScrollMsg(oEvent);
					}
					return OnScrollBarChange(new cScrollBarChangeEvent(oEvent));

				case WM_INITMENU:
					return OnMenuInit(new cMenuInitEvent(new __Usual[] { new __Usual(oEvent), new __Usual(_MenuOfHandle((void*)(long)oEvent.wParam)) }));

				case WM_MENUSELECT:
					{
						cMenu oSelMenu = null;
						if ((((oEvent.wParam >> 16) & 0xFFFF) & MF_SYSMENU) == 0)
						{
							oSelMenu = oActiveContextMenu ?? oMenu;
						}
						return OnMenuSelect(new cMenuSelectEvent(new __Usual[] { new __Usual(oEvent), new __Usual(oSelMenu) }));
					}

				case WM_CTLCOLOREDIT:
				case WM_CTLCOLORLISTBOX:
				case WM_CTLCOLORBTN:
				case WM_CTLCOLORSCROLLBAR:
				case WM_CTLCOLORSTATIC:
					if ((oControl = GuiFunctions.WindowObjectFromHandle((IntPtr)oEvent.lParam) as cControl) != null)
					{
						void* hBrush = oControl._BackgroundBrush((void*)(long)oEvent.wParam);
						if (hBrush != null)
						{
							return (int)(long)hBrush;
						}
					}
					return _Default(oEvent);

				case WM_MOUSEMOVE:
					return OnMouseMove(new cMouseEvent(oEvent));

				case WM_LBUTTONDOWN:
				case WM_RBUTTONDOWN:
				case WM_MBUTTONDOWN:
					return OnMouseButtonDown(new cMouseEvent(oEvent));

				case WM_LBUTTONUP:
				case WM_RBUTTONUP:
				case WM_MBUTTONUP:
					return OnMouseButtonUp(new cMouseEvent(oEvent));

				case WM_LBUTTONDBLCLK:
				case WM_RBUTTONDBLCLK:
				case WM_MBUTTONDBLCLK:
					return OnMouseButtonDoubleClick(new cMouseEvent(oEvent));

				case WM_MOUSEWHEEL:
					return OnMouseWheel(new cMouseEvent(oEvent));
			}
			return _Default(oEvent);
		}

		/// <summary>
		/// The cMenu among the menus of this window whose handle is hMenu (null if none).
		/// </summary>
		protected virtual cMenu _MenuOfHandle(void* hMenu)
		{
			if (oActiveContextMenu != null && oActiveContextMenu.Handle() == hMenu)
			{
				return oActiveContextMenu;
			}
			if (oMenu != null && oMenu.Handle() == hMenu)
			{
				return oMenu;
			}
			return null;
		}

		/// <summary>
		/// Default processing of a message: DefWindowProc.
		/// </summary>
		public virtual int _Default(cEvent oEvent)
		{
			return Win32.DefWindowProc(oEvent.hWnd, oEvent.uMsg, oEvent.wParam, oEvent.lParam);
		}

		public virtual int OnActivate(cEvent oEvent)
		{
			return _Default(oEvent);
		}

		public virtual int OnClose(cEvent oEvent)
		{
			return _Default(oEvent);
		}

		/// <summary>
		/// Routes a command: a control's notification (lParam is a control with an object) to the
		/// control's _ProcessCommandMsg; a menu command to the shown context menu, then the menu.
		/// </summary>
		public virtual int OnCommand(cEvent oEvent)
		{
			cControl oControl;
			if ((oControl = GuiFunctions.WindowObjectFromHandle((IntPtr)oEvent.lParam) as cControl) != null)
			{
				return oControl._ProcessCommandMsg(oEvent);
			}
			if (oEvent.lParam == 0)
			{
				if (oActiveContextMenu != null && oActiveContextMenu._ProcessCommandMsg(oEvent) != 0)
				{
					return 0;
				}
				if (oMenu != null && oMenu._ProcessCommandMsg(oEvent) != 0)
				{
					return 0;
				}
			}
			return _Default(oEvent);
		}

		/// <summary>
		/// Shows the context menu of the window that was clicked (wParam; this window or a
		/// control of it) at the pointer, and sends the chosen command to this window while the
		/// menu is ActiveContextMenu. Without a context menu: _Default.
		/// </summary>
		public virtual int OnContextMenu(cEvent oEvent)
		{
			cWindow oClicked = GuiFunctions.WindowObjectFromHandle((IntPtr)(long)oEvent.wParam);
			cMenu oShow;
			int nCommand;

			if (oClicked == null)
			{
				oClicked = this;
			}
			if ((oShow = oClicked.ContextMenu) == null)
			{
				return _Default(oEvent);
			}
			oActiveContextMenu = oShow;
			try
			{
				nCommand = Win32.TrackPopupMenu(oShow.Handle(), TPM_RETURNCMD | TPM_RIGHTBUTTON,
					(short)(oEvent.lParam & 0xFFFF), (short)((oEvent.lParam >> 16) & 0xFFFF), 0, (void*)hWnd, null);
				if (nCommand != 0)
				{
					Win32.SendMessage((void*)hWnd, WM_COMMAND, (uint)(nCommand & 0xFFFF), 0);
				}
			}
			finally
			{
				oActiveContextMenu = null;
			}
			return 0;
		}

		public virtual int OnControlClick(cControlClickEvent oEvent)
		{
			return _Default(oEvent);
		}

		public virtual int OnControlFocusChange(cControlFocusChangeEvent oEvent)
		{
			return _Default(oEvent);
		}

		public virtual int OnCreate(cEvent oEvent)
		{
			return _Default(oEvent);
		}

		public virtual int OnDateTimePickerChange(cControlNotifyEvent oEvent)
		{
			return _Default(oEvent);
		}

		public virtual int OnDestroy(cEvent oEvent)
		{
			return _Default(oEvent);
		}

		public virtual int OnEditChange(cControlEvent oEvent)
		{
			return _Default(oEvent);
		}

		public virtual int OnEraseBackground(cEvent oEvent)
		{
			return _Default(oEvent);
		}

		public virtual int OnFocusChange(cFocusChangeEvent oEvent)
		{
			return _Default(oEvent);
		}

		public virtual int OnGetDlgCode(cEvent oEvent)
		{
			return _Default(oEvent);
		}

		public virtual int OnKeyChar(cKeyEvent oEvent)
		{
			return _Default(oEvent);
		}

		public virtual int OnKeyDown(cKeyEvent oEvent)
		{
			return _Default(oEvent);
		}

		public virtual int OnMenuInit(cMenuInitEvent oEvent)
		{
			return _Default(oEvent);
		}

		public virtual int OnMenuSelect(cMenuSelectEvent oEvent)
		{
			return _Default(oEvent);
		}

		public virtual int OnMouseButtonDoubleClick(cMouseEvent oEvent)
		{
			return _Default(oEvent);
		}

		public virtual int OnMouseButtonDown(cMouseEvent oEvent)
		{
			return _Default(oEvent);
		}

		public virtual int OnMouseButtonUp(cMouseEvent oEvent)
		{
			return _Default(oEvent);
		}

		public virtual int OnMouseMove(cMouseEvent oEvent)
		{
			return _Default(oEvent);
		}

		public virtual int OnMouseWheel(cMouseEvent oEvent)
		{
			return _Default(oEvent);
		}

		public virtual int OnNotify(cControlNotifyEvent oEvent)
		{
			return _Default(oEvent);
		}

		public virtual int OnPaint(cEvent oEvent)
		{
			return _Default(oEvent);
		}

		/// <summary>
		/// Moves the scroll bar to oEvent.ToPosition (the window's own bar or the control), then
		/// _Default.
		/// </summary>
		public virtual int OnScrollBarChange(cScrollBarChangeEvent oEvent)
		{
			_winSCROLLINFO si = new _winSCROLLINFO();
			if (oEvent.hScrollWnd != null)
			{
				si.cbSize = (uint)Marshal.SizeOf(si);
				si.fMask = SIF_POS;
				si.nPos = oEvent.ToPosition;
				Win32.SetScrollInfo(oEvent.hScrollWnd, oEvent.nBar, &si, true);
			}
			return _Default(oEvent);
		}

		/// <summary>
		/// Lays out the controls again (AlignControls), then _Default.
		/// </summary>
		public virtual int OnSize(cSizeEvent oEvent)
		{
			AlignControls();
			return _Default(oEvent);
		}

		public virtual int OnSliderChange(cSliderChangeEvent oEvent)
		{
			return _Default(oEvent);
		}

		public virtual int OnSysCommand(cEvent oEvent)
		{
			return _Default(oEvent);
		}

		public virtual int OnTimer(cEvent oEvent)
		{
			return _Default(oEvent);
		}

		/// <summary>
		/// Keys for the window before they are translated: windows with controls get the dialog
		/// keys (Tab, Enter, Esc, arrows) through IsDialogMessage; true means the message was
		/// handled. Without controls: false.
		/// </summary>
		public virtual bool _PreProcessMessage(_winMSG* sMsg)
		{
			return hWnd != IntPtr.Zero && Win32.GetWindow((void*)hWnd, GW_CHILD) != null
				&& sMsg->message >= WM_KEYDOWN && sMsg->message <= WM_SYSCHAR
				&& ((IntPtr)sMsg->hwnd == hWnd || Win32.IsChild((void*)hWnd, sMsg->hwnd))
				&& Win32.IsDialogMessage((void*)hWnd, sMsg);
		}

		#endregion

		#region OLE in-place defaults

		public virtual void EnableEmbedding()
		{
		}

		public virtual int OnIOleInPlaceFrame_SetMenu(void* hMenuShared, void* hOleMenu, void* hwndActiveObject)
		{
			return E_NOTIMPL;
		}

		/// <summary>
		/// S_OK when the window's accelerators translate the key, else S_FALSE.
		/// </summary>
		public virtual int OnIOleInPlaceFrame_TranslateAccelerator(_winMSG* sMsg, ushort wID)
		{
			if (sMsg != null && oAccelerator != null && Win32.TranslateAccelerator((void*)hWnd, oAccelerator.Handle(), sMsg) != 0)
			{
				return S_OK;
			}
			return S_FALSE;
		}

		/// <summary>
		/// The border space offered to an in-place object: the client rectangle.
		/// </summary>
		public virtual int OnIOleInPlaceUIWindow_GetBorder(_winRECT* sBorder)
		{
			if (sBorder == null)
			{
				return E_NOTIMPL;
			}
			Win32.GetClientRect((void*)hWnd, sBorder);
			return S_OK;
		}

		public virtual int OnIOleInPlaceUIWindow_SetBorderSpace(_winRECT* sBorderWidths)
		{
			return S_OK;
		}

		#endregion

		#region Properties

		public virtual cAccelerator Accelerator
		{
			get { return oAccelerator; }
			set { oAccelerator = value; }
		}

		public virtual cMenu ActiveContextMenu
		{
			get { return oActiveContextMenu; }
		}

		public virtual cToolbar ActiveToolbar
		{
			get { return oToolBar; }
		}

		/// <summary>
		/// The client area without a toolbar (top, or bottom with CCS_BOTTOM) and status bar (bottom)
		/// of this window that have the WS_VISIBLE style (also while this window is hidden), and
		/// without the border space an in-place object asked for (oBorderWidths).
		/// </summary>
		public virtual cBoundingBox CanvasArea
		{
			get
			{
				_winRECT sRect;
				cBoundingBox oBox = new cBoundingBox();
				cToolbar oBar;
				if (hWnd == IntPtr.Zero)
				{
					return oBox;
				}
				Win32.GetClientRect((void*)hWnd, &sRect);
				oBox.GetRect(&sRect);
				if ((oBar = ActiveToolbar) != null && oBar != this && oBar.hWnd != IntPtr.Zero && (oBar.WindowStyle & WS_VISIBLE) != 0)
				{
					if ((oBar.WindowStyle & CCS_BOTTOM) == CCS_BOTTOM)
					{
						oBox.Bottom -= oBar.Size.Height;
					}
					else
					{
						oBox.Top += oBar.Size.Height;
					}
				}
				if (oStatusBar != null && oStatusBar != this && oStatusBar.hWnd != IntPtr.Zero && (oStatusBar.WindowStyle & WS_VISIBLE) != 0)
				{
					oBox.Bottom -= oStatusBar.Size.Height;
				}
				if (oBorderWidths != null)
				{
					oBox.Set(oBox.Left + oBorderWidths.Left, oBox.Top + oBorderWidths.Top, oBox.Right - oBorderWidths.Right, oBox.Bottom - oBorderWidths.Bottom);
				}
				if (oBox.Bottom < oBox.Top)
				{
					oBox.Bottom = oBox.Top;
				}
				return oBox;
			}
		}

		/// <summary>
		/// The window text (SetWindowText / GetWindowText through WM_SETTEXT / WM_GETTEXT).
		/// </summary>
		public virtual string Caption
		{
			get { return _GetText(); }
			set { _SetText(value); }
		}

		public virtual cMenu ContextMenu
		{
			get { return oContextMenu; }
			set { oContextMenu = value; }
		}

		public void* IOleInPlaceActiveObject
		{
			get { return pIOleInPlaceActiveObject; }
		}

		public virtual cIOleInPlaceFrame IOleInPlaceFrame
		{
			get { return oIOleInPlaceFrame; }
		}

		public virtual cIOleInPlaceUIWindow IOleInPlaceUIWindow
		{
			get { return null; }
		}

		/// <summary>
		/// The menu bar; setting it attaches the menu to the window (SetMenu) and redraws the bar.
		/// </summary>
		public virtual cMenu Menu
		{
			get { return oMenu; }
			set
			{
				oMenu = value;
				if (hWnd != IntPtr.Zero)
				{
					Win32.SetMenu((void*)hWnd, value == null ? null : value.Handle());
					Win32.DrawMenuBar((void*)hWnd);
				}
			}
		}

		public cAccelerator OLEInplaceAccelerator
		{
			get { return null; }
		}

		public cWindow Parent
		{
			get { return oParent; }
		}

		public void* ParenthWnd
		{
			get { return oParent == null ? null : (void*)oParent.hWnd; }
		}

		/// <summary>
		/// The mouse pointer shown over the client area (set at once and on WM_SETCURSOR).
		/// </summary>
		public cPointer Pointer
		{
			set
			{
				oPointer = value;
				if (value != null)
				{
					Win32.SetCursor(value.Handle());
				}
			}
		}

		public virtual cStatusBar StatusBar
		{
			get { return oStatusBar; }
			set { oStatusBar = value; }
		}

		public virtual cToolbar ToolBar
		{
			get { return oToolBar; }
			set { oToolBar = value; }
		}

		/// <summary>
		/// The window rectangle in the client coordinates of the parent (screen coordinates for a
		/// top-level window without owner).
		/// </summary>
		public cBoundingBox WindowArea
		{
			get
			{
				_winRECT sRect;
				cBoundingBox oBox = new cBoundingBox();
				if (hWnd != IntPtr.Zero)
				{
					Win32.GetWindowRect((void*)hWnd, &sRect);
					Win32.MapWindowPoints(null, _RelativeTo(), (_winPOINT*)&sRect, 2u);
					oBox.GetRect(&sRect);
				}
				return oBox;
			}
			set
			{
				if (value != null)
				{
					_SetPos(value.Left, value.Top, value.Width, value.Height, 0);
				}
			}
		}

		public uint WindowStyle
		{
			get { return hWnd == IntPtr.Zero ? 0u : (uint)Win32.GetWindowLong((void*)hWnd, GWL_STYLE); }
			set
			{
				if (hWnd != IntPtr.Zero)
				{
					Win32.SetWindowLong((void*)hWnd, GWL_STYLE, (int)value);
				}
			}
		}

		/// <summary>
		/// The top-left corner in the client coordinates of the parent (see WindowArea).
		/// </summary>
		public override cPoint Origin
		{
			get
			{
				cBoundingBox oBox = WindowArea;
				return new cPoint(oBox.Left, oBox.Top);
			}
			set
			{
				if (value != null)
				{
					_SetPos(value.X, value.Y, 0, 0, SWP_NOSIZE);
				}
			}
		}

		/// <summary>
		/// The outer size of the window.
		/// </summary>
		public override cDimension Size
		{
			get
			{
				_winRECT sRect;
				if (hWnd == IntPtr.Zero)
				{
					return new cDimension(0, 0);
				}
				Win32.GetWindowRect((void*)hWnd, &sRect);
				return new cDimension(sRect.right - sRect.left, sRect.bottom - sRect.top);
			}
			set
			{
				if (value != null)
				{
					_SetPos(0, 0, value.Width, value.Height, SWP_NOMOVE);
				}
			}
		}

		/// <summary>
		/// The window whose client coordinates Origin and WindowArea use: the parent of a child
		/// window, the owner object's window of a top-level one, or null (the screen).
		/// </summary>
		protected virtual void* _RelativeTo()
		{
			if ((WindowStyle & WS_CHILD) == WS_CHILD)
			{
				return Win32.GetParent((void*)hWnd);
			}
			if (oParent != null && oParent.hWnd != IntPtr.Zero)
			{
				return (void*)oParent.hWnd;
			}
			return null;
		}

		/// <summary>
		/// SetWindowPos with nX, nY in _RelativeTo client coordinates (made the parent's client
		/// coordinates for a child window, the screen's otherwise).
		/// </summary>
		protected void _SetPos(int nX, int nY, int nWidth, int nHeight, uint nFlags)
		{
			_winPOINT sPoint;
			void* hRelative;
			if (hWnd == IntPtr.Zero)
			{
				return;
			}
			sPoint.x = nX;
			sPoint.y = nY;
			hRelative = _RelativeTo();
			if ((WindowStyle & WS_CHILD) != WS_CHILD && hRelative != null)
			{
				Win32.MapWindowPoints(hRelative, null, &sPoint, 1u);
			}
			Win32.SetWindowPos((void*)hWnd, null, sPoint.x, sPoint.y, nWidth, nHeight, nFlags | SWP_NOZORDER | SWP_NOACTIVATE);
		}

		protected virtual string _GetText()
		{
			int nLength;
			IntPtr pBuffer;
			string cText;
			if (hWnd == IntPtr.Zero)
			{
				return "";
			}
			nLength = Win32.SendMessage((void*)hWnd, WM_GETTEXTLENGTH, 0u, 0);
			if (nLength <= 0)
			{
				return "";
			}
			pBuffer = XSharp.RT.Functions.MemAlloc((uint)(nLength + 1));
			nLength = Win32.SendMessage((void*)hWnd, WM_GETTEXT, (uint)(nLength + 1), (int)(long)pBuffer);
			cText = XSharp.RT.Functions.Mem2String(pBuffer, (uint)Math.Max(nLength, 0));
			XSharp.RT.Functions.MemFree(pBuffer);
			return cText;
		}

		protected virtual void _SetText(string cText)
		{
			__Psz pText;
			if (hWnd == IntPtr.Zero)
			{
				return;
			}
			pText = XSharp.RT.Functions.StringAlloc(cText ?? "");
			Win32.SendMessage((void*)hWnd, WM_SETTEXT, 0u, (int)(long)(IntPtr)pText);
			XSharp.RT.Functions.MemFree((IntPtr)pText);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Lays out the window's parts: the toolbar and status bar align themselves
		/// (_AutoAlign(null)), then every other control with an object gets _AutoAlign(CanvasArea).
		/// </summary>
		public virtual void AlignControls()
		{
			cToolbar oBar = ActiveToolbar;
			cBoundingBox oCanvas;
			void* hChild;
			cWindow oChild;

			if (hWnd == IntPtr.Zero)
			{
				return;
			}
			if (oBar != null && oBar != this && oBar.hWnd != IntPtr.Zero)
			{
				oBar._AutoAlign(null);
			}
			if (oStatusBar != null && oStatusBar != this && oStatusBar.hWnd != IntPtr.Zero)
			{
				oStatusBar._AutoAlign(null);
			}
			oCanvas = CanvasArea;
			hChild = Win32.GetWindow((void*)hWnd, GW_CHILD);
			while (hChild != null)
			{
				if ((oChild = GuiFunctions.WindowObjectFromHandle((IntPtr)hChild)) != null && oChild != oBar && oChild != oStatusBar)
				{
					oChild._AutoAlign(oCanvas);
				}
				hChild = Win32.GetWindow(hChild, GW_HWNDNEXT);
			}
		}

		/// <summary>
		/// Aligns this window in its owner by AlignMode. Mode 0: no alignment (false). Mode 6
		/// (EdgeAll): fill oCanvasArea, or the owner's CanvasArea when it is null.
		/// Returns true when the window was placed.
		/// </summary>
		public virtual bool _AutoAlign(cBoundingBox oCanvasArea)
		{
			if (AlignMode != EdgeAll || hWnd == IntPtr.Zero)
			{
				return false;
			}
			if (oCanvasArea == null)
			{
				if (oParent == null)
				{
					return false;
				}
				oCanvasArea = oParent.CanvasArea;
			}
			WindowArea = oCanvasArea;
			return true;
		}

		/// <summary>
		/// Moves every child window except the toolbar and status bar by nDeltaX, nDeltaY pixels.
		/// </summary>
		public virtual void OffsetControls(int nDeltaX, int nDeltaY)
		{
			void* hChild;
			void* hBar = null;
			void* hStatus = null;
			_winRECT sRect;

			if (hWnd == IntPtr.Zero || (nDeltaX == 0 && nDeltaY == 0))
			{
				return;
			}
			if (ActiveToolbar != null)
			{
				hBar = (void*)ActiveToolbar.hWnd;
			}
			if (oStatusBar != null)
			{
				hStatus = (void*)oStatusBar.hWnd;
			}
			hChild = Win32.GetWindow((void*)hWnd, GW_CHILD);
			while (hChild != null)
			{
				if (hChild != hBar && hChild != hStatus)
				{
					Win32.GetWindowRect(hChild, &sRect);
					Win32.MapWindowPoints(null, (void*)hWnd, (_winPOINT*)&sRect, 1u);
					Win32.SetWindowPos(hChild, null, sRect.left + nDeltaX, sRect.top + nDeltaY, 0, 0, SWP_NOSIZE | SWP_NOZORDER | SWP_NOACTIVATE);
				}
				hChild = Win32.GetWindow(hChild, GW_HWNDNEXT);
			}
			Win32.UpdateWindow((void*)hWnd);
		}

		/// <summary>
		/// Destroys the window (DestroyWindow; WM_DESTROY unlinks the object) and drops the window
		/// scroll bars.
		/// </summary>
		public virtual bool Destroy()
		{
			if (hWnd != IntPtr.Zero && Win32.IsWindow((void*)hWnd))
			{
				Win32.DestroyWindow((void*)hWnd);
			}
			oWinHorScrollBar = null;
			oWinVerScrollBar = null;
			return true;
		}

		public virtual bool DrawMenuBar()
		{
			return hWnd != IntPtr.Zero && Win32.DrawMenuBar((void*)hWnd);
		}

		/// <summary>
		/// Shows (true) or removes (false) the window's horizontal scroll bar; oWinHorScrollBar is
		/// the bar while it is enabled.
		/// </summary>
		public void EnableHorizontalScrollBar(bool lEnable)
		{
			if (hWnd != IntPtr.Zero)
			{
				oWinHorScrollBar = lEnable ? oWinHorScrollBar ?? new cHorizontalScrollBar(this) : null;
				Win32.ShowScrollBar((void*)hWnd, SB_HORZ, lEnable);
			}
		}

		/// <summary>
		/// As EnableHorizontalScrollBar for the vertical bar (oWinVerScrollBar).
		/// </summary>
		public void EnableVerticalScrollBar(bool lEnable)
		{
			if (hWnd != IntPtr.Zero)
			{
				oWinVerScrollBar = lEnable ? oWinVerScrollBar ?? new cVerticalScrollBar(this) : null;
				Win32.ShowScrollBar((void*)hWnd, SB_VERT, lEnable);
			}
		}

		/// <summary>
		/// Closes the window as the user would: sends WM_CLOSE, so OnClose decides (its default,
		/// DefWindowProc, destroys the window; a subclass may keep it). Returns true.
		/// </summary>
		public virtual bool EndWindow()
		{
			if (hWnd != IntPtr.Zero)
			{
				Win32.SendMessage((void*)hWnd, WM_CLOSE, 0u, 0);
			}
			return true;
		}

		public void* Handle()
		{
			return (void*)hWnd;
		}

		public override void* Handle(uint nHandle)
		{
			return (void*)hWnd;
		}

		public virtual bool Hide()
		{
			if (hWnd == IntPtr.Zero)
			{
				return false;
			}
			Win32.ShowWindow((void*)hWnd, SW_HIDE);
			return true;
		}

		public bool IsVisible()
		{
			return hWnd != IntPtr.Zero && Win32.IsWindowVisible((void*)hWnd);
		}

		public bool IsZoomed()
		{
			return hWnd != IntPtr.Zero && Win32.IsZoomed((void*)hWnd);
		}

		/// <summary>
		/// Stops the timer of SetTimer.
		/// </summary>
		public void KillTimer()
		{
			if (hWnd != IntPtr.Zero)
			{
				Win32.KillTimer((void*)hWnd, TIMER_ID);
			}
		}

		/// <summary>
		/// Called after the window and its controls exist; a subclass completes itself here.
		/// </summary>
		public virtual cWindow PostInit(cWindow oParent, __Usual uExtra)
		{
			return this;
		}

		public bool PostMessage(uint nMsg, int wParam, int lParam)
		{
			return hWnd != IntPtr.Zero && Win32.PostMessage((void*)hWnd, nMsg, (uint)wParam, lParam);
		}

		public override bool Repaint()
		{
			return hWnd != IntPtr.Zero && Win32.InvalidateRect((void*)hWnd, null, true);
		}

		/// <summary>
		/// Invalidates the box (client coordinates) so that it is painted again.
		/// </summary>
		public void RepaintBoundingBox(cBoundingBox oBB)
		{
			_winRECT sRect;
			if (hWnd == IntPtr.Zero)
			{
				return;
			}
			if (oBB == null)
			{
				Win32.InvalidateRect((void*)hWnd, null, true);
				return;
			}
			oBB.SetRect(&sRect);
			Win32.InvalidateRect((void*)hWnd, &sRect, true);
		}

		public override int SendMessage(uint nMsg, int wParam, int lParam)
		{
			return Win32.SendMessage((void*)hWnd, nMsg, (uint)wParam, lParam);
		}

		/// <summary>
		/// lParam is a pointer: it is narrowed to the message's 32-bit lParam; the Windows stand-in
		/// widens it again.
		/// </summary>
		public int SendMessage(uint nMsg, int wParam, void* lParam)
		{
			return Win32.SendMessage((void*)hWnd, nMsg, (uint)wParam, (int)(long)lParam);
		}

		/// <summary>
		/// wParam is a pointer or handle, narrowed to 32 bits (see above).
		/// </summary>
		public int SendMessage(uint nMsg, void* wParam, int lParam)
		{
			return Win32.SendMessage((void*)hWnd, nMsg, (uint)(long)wParam, lParam);
		}

		public bool SetFocus()
		{
			return hWnd != IntPtr.Zero && Win32.SetFocus((void*)hWnd) != null;
		}

		/// <summary>
		/// The Win32 SetFocus (a subclass calling SetFocus(hChild) means it).
		/// </summary>
		public void* SetFocus(void* hWnd)
		{
			return Win32.SetFocus(hWnd);
		}

		/// <summary>
		/// Sets the small (nType 0) or big (1) icon of the window (WM_SETICON).
		/// </summary>
		public void SetIcon(int nType, cIcon oIcon)
		{
			if (hWnd != IntPtr.Zero)
			{
				Win32.SendMessage((void*)hWnd, WM_SETICON, (uint)nType, oIcon == null ? 0 : (int)(long)oIcon.Handle());
			}
		}

		/// <summary>
		/// Starts (or restarts) the window's timer: OnTimer every nMilliseconds until KillTimer.
		/// </summary>
		public void SetTimer(int nMilliseconds)
		{
			if (hWnd != IntPtr.Zero)
			{
				Win32.SetTimer((void*)hWnd, TIMER_ID, (uint)nMilliseconds, null);
			}
		}

		/// <summary>
		/// Shows the window (ShowWindow with nShowState, SW_SHOWNORMAL ...).
		/// </summary>
		public virtual bool Show(int nShowState)
		{
			if (hWnd == IntPtr.Zero)
			{
				return false;
			}
			Win32.ShowWindow((void*)hWnd, nShowState);
			return true;
		}

		public override bool UpdateWindow()
		{
			return hWnd != IntPtr.Zero && Win32.UpdateWindow((void*)hWnd);
		}

		/// <summary>
		/// Wraps the window in a usual, as X# does for any object (C# cannot declare that for object).
		/// </summary>
		public static implicit operator __Usual(cWindow o)
		{
			return new __Usual(o);
		}

		#endregion
	}
}
