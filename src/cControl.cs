using XSharp;
using VO;
using Win32 = VOWin32APILibrary.Functions;
using GuiFunctions = Classmate_Gui.Functions;
using static VOWin32APILibrary.Functions;

namespace Classmate
{
	/// <summary>
	/// A control: a child window of its owner (oParent) with the id nID. A control of a Windows
	/// class (Button, Edit ...) is subclassed: its procedure is replaced by the shared window
	/// procedure, which dispatches to the object, and _Default calls the original procedure.
	/// Notifications the owner receives (WM_COMMAND, WM_NOTIFY, scroll messages) come back to the
	/// control's _Process...Msg methods.
	/// </summary>
	public unsafe class cControl : cWindow
	{
		private const uint WM_SETFONT = 0x0030;
		private const uint CCS_NORESIZE = 0x0004;
		private const uint CCS_NOPARENTALIGN = 0x0008;

		public int nID;
		/// <summary>
		/// The procedure the control had before it was subclassed (null for a class of this library).
		/// </summary>
		protected void* pOriginalProc;
		protected cFont oFont;
		protected cColor oBackgroundColor;
		protected void* hBackgroundBrush;

		public cControl()
		{
		}

		/// <summary>
		/// Creates or binds the control at once (see _CreateControl); with no arguments nothing is
		/// created.
		/// </summary>
		protected cControl(string cClassName, uint nClassStyle, __Usual[] args)
		{
			_CreateControl(cClassName, nClassStyle, args);
		}

		/// <summary>
		/// VO-style control creation. args (NIL or left out where not given):
		/// [0] oOwner (cWindow), [1] xID (number or cResourceID), [2] oPoint (cPoint, top-left in the
		/// owner's client area), [3] oDimension (cDimension), [4] cText (string), [5] nStyle,
		/// [6] nExStyle. Without oPoint and oDimension, a child of the owner with that id (made from a
		/// dialog template) is bound; otherwise (or without such a child) the window is created with
		/// CreateWindowEx(nExStyle, cClassName, cText, WS_CHILD|WS_VISIBLE|nClassStyle|nStyle, ...,
		/// owner, id). Sets oParent and nID. Returns true when the control has a window.
		/// </summary>
		protected bool _CreateControl(string cClassName, uint nClassStyle, __Usual[] args)
		{
			int nArgs = args != null ? args.Length : 0;
			cWindow oOwner;
			cPoint oPoint = null;
			cDimension oDimension = null;
			string cText = null;
			uint nStyle = 0;
			uint nExStyle = 0;
			void* hChild = null;
			bool lBound;

			oOwner = nArgs >= 1 ? __Usual.ToObject(args[0]) as cWindow : null;
			if (oOwner == null)
			{
				return false;
			}
			oParent = oOwner;
			if (nArgs >= 2)
			{
				if (XSharp.RT.Functions.IsNumeric(args[1]))
				{
					nID = (int)args[1];
				}
				else if (__Usual.ToObject(args[1]) is cResourceID oResourceID)
				{
					nID = oResourceID.ID;
				}
			}
			if (nArgs >= 3)
			{
				oPoint = __Usual.ToObject(args[2]) as cPoint;
			}
			if (nArgs >= 4)
			{
				oDimension = __Usual.ToObject(args[3]) as cDimension;
			}
			if (nArgs >= 5 && XSharp.RT.Functions.IsString(args[4]))
			{
				cText = (string)args[4];
			}
			if (nArgs >= 6 && XSharp.RT.Functions.IsNumeric(args[5]))
			{
				nStyle = (uint)args[5];
			}
			if (nArgs >= 7 && XSharp.RT.Functions.IsNumeric(args[6]))
			{
				nExStyle = (uint)args[6];
			}
			if (oOwner.hWnd == IntPtr.Zero)
			{
				return false;
			}

			if (oPoint == null && oDimension == null)
			{
				hChild = _FindChild((void*)oOwner.hWnd, nID);
			}
			lBound = hChild != null;
			if (!lBound)
			{
				int nX = oPoint != null ? oPoint.X : 0;
				int nY = oPoint != null ? oPoint.Y : 0;
				int nWidth = oDimension != null ? oDimension.Width : 0;
				int nHeight = oDimension != null ? oDimension.Height : 0;
				uint dwStyle = WS_CHILD | WS_VISIBLE | nClassStyle | nStyle;

				if (_IsOwnWindowClass(cClassName))
				{
					// A class of this library: its procedure links the object at WM_NCCREATE.
					return _CreateWindow(cClassName, nExStyle, cText, dwStyle, nX, nY, nWidth, nHeight, (void*)oOwner.hWnd, (void*)(long)nID);
				}
				hChild = GuiFunctions._CreateWindowEx(nExStyle, cClassName, cText, dwStyle, nX, nY, nWidth, nHeight, (void*)oOwner.hWnd, (void*)(long)nID, null);
				if (hChild == null)
				{
					return false;
				}
			}
			_BindWindow(hChild);
			if (lBound && cText != null)
			{
				Caption = cText;
			}
			return true;
		}

		/// <summary>
		/// Creates a bar (toolbar, status bar; laid out by _AlignBar, not by Windows) as
		/// _CreateControl does, at 0, 0 when args give no place, and nHeight pixels high and aligned
		/// when they give no size; so a bar is never bound to a child of the owner with its id.
		/// </summary>
		protected bool _CreateBar(string cClassName, uint nClassStyle, int nHeight, __Usual[] args)
		{
			__Usual[] aArgs = new __Usual[Math.Max(args != null ? args.Length : 0, 4)];
			bool lAlign;
			args?.CopyTo(aArgs, 0);
			if (XSharp.RT.Functions.IsNil(aArgs[2]))
			{
				aArgs[2] = new __Usual((object)new cPoint(0, 0));
			}
			lAlign = XSharp.RT.Functions.IsNil(aArgs[3]);
			if (lAlign)
			{
				aArgs[3] = new __Usual((object)new cDimension(0, nHeight));
			}
			if (!_CreateControl(cClassName, CCS_NORESIZE | CCS_NOPARENTALIGN | nClassStyle, aArgs))
			{
				return false;
			}
			if (lAlign)
			{
				_AutoAlign(null);
			}
			return true;
		}

		/// <summary>
		/// Places a bar across the top (CCS_BOTTOM: the bottom) of oCanvasArea, or of the parent's
		/// client area when it is null, nHeight pixels high; a visible bar takes its height off
		/// oCanvasArea.
		/// </summary>
		protected bool _AlignBar(cBoundingBox oCanvasArea, int nHeight)
		{
			_winRECT sRect;
			bool lBottom;

			if (hWnd == IntPtr.Zero)
			{
				return false;
			}
			if (oCanvasArea == null)
			{
				Win32.GetClientRect(Win32.GetParent((void*)hWnd), &sRect);
				oCanvasArea = new cBoundingBox();
				oCanvasArea.GetRect(&sRect);
			}
			lBottom = (WindowStyle & CCS_BOTTOM) == CCS_BOTTOM;
			Win32.SetWindowPos((void*)hWnd, null, oCanvasArea.Left, lBottom ? oCanvasArea.Bottom - nHeight : oCanvasArea.Top, oCanvasArea.Width, nHeight, SWP_NOZORDER | SWP_NOACTIVATE);
			if ((WindowStyle & WS_VISIBLE) != 0)
			{
				if (lBottom)
				{
					oCanvasArea.Bottom -= nHeight;
				}
				else
				{
					oCanvasArea.Top += nHeight;
				}
			}
			return true;
		}

		/// <summary>
		/// The child window of hOwner with the control id nID, or null.
		/// </summary>
		protected static void* _FindChild(void* hOwner, int nID)
		{
			void* hChild = Win32.GetWindow(hOwner, GW_CHILD);
			while (hChild != null)
			{
				if (Win32.GetWindowLong(hChild, GWL_ID) == nID)
				{
					return hChild;
				}
				hChild = Win32.GetWindow(hChild, GW_HWNDNEXT);
			}
			return null;
		}

		/// <summary>
		/// Binds this object to the existing control window hChild: links it and subclasses it with
		/// the shared window procedure (a window that already runs it is only linked).
		/// </summary>
		protected virtual void _BindWindow(void* hChild)
		{
			void* pProc;

			_LinkWindow(hChild);
			if (nID == 0)
			{
				nID = Win32.GetWindowLong(hChild, GWL_ID);
			}
			pProc = Win32.GetWindowLongPtr(hChild, GWL_WNDPROC);
			if (pProc != pWindowProc)
			{
				pOriginalProc = pProc;
				Win32.SetWindowLongPtr(hChild, GWL_WNDPROC, pWindowProc);
			}
		}

		/// <summary>
		/// Gives the control its original procedure back and deletes its background brush, then
		/// unlinks.
		/// </summary>
		public override void _UnlinkWindow()
		{
			if (hBackgroundBrush != null)
			{
				Win32.DeleteObject(hBackgroundBrush);
				hBackgroundBrush = null;
			}
			if (lLinked && pOriginalProc != null && hWnd != IntPtr.Zero)
			{
				Win32.SetWindowLongPtr((void*)hWnd, GWL_WNDPROC, pOriginalProc);
				pOriginalProc = null;
			}
			base._UnlinkWindow();
		}

		/// <summary>
		/// The original procedure of the control (CallWindowProc), or DefWindowProc.
		/// </summary>
		public override int _Default(cEvent oEvent)
		{
			if (pOriginalProc != null)
			{
				return Win32.CallWindowProc(pOriginalProc, oEvent.hWnd, oEvent.uMsg, oEvent.wParam, oEvent.lParam);
			}
			return Win32.DefWindowProc(oEvent.hWnd, oEvent.uMsg, oEvent.wParam, oEvent.lParam);
		}

		/// <summary>
		/// A WM_COMMAND notification of this control that the owner received; default: the owner's
		/// _Default.
		/// </summary>
		public virtual int _ProcessCommandMsg(cEvent oEvent)
		{
			return oParent != null ? oParent._Default(oEvent) : 0;
		}

		/// <summary>
		/// A WM_NOTIFY of this control that the owner received; default: the owner's OnNotify.
		/// </summary>
		public virtual int _ProcessNotifyMsg(cControlNotifyEvent oEvent)
		{
			return oParent != null ? oParent.OnNotify(oEvent) : 0;
		}

		/// <summary>
		/// A WM_HSCROLL/WM_VSCROLL of this control that the owner received; default: the owner's
		/// OnScrollBarChange.
		/// </summary>
		public virtual int _ProcessScrollMsg(cEvent oEvent)
		{
			return oParent != null ? oParent.OnScrollBarChange(new cScrollBarChangeEvent(oEvent)) : 0;
		}

		/// <summary>
		/// The background colour the owner paints the control with (WM_CTLCOLOR...); null for the
		/// system colour.
		/// </summary>
		public virtual cColor BackgroundColor
		{
			get { return oBackgroundColor; }
			set
			{
				oBackgroundColor = value;
				if (hBackgroundBrush != null)
				{
					Win32.DeleteObject(hBackgroundBrush);
					hBackgroundBrush = null;
				}
				if (value != null)
				{
					hBackgroundBrush = Win32.CreateSolidBrush(value.ColorRef);
				}
				Repaint();
			}
		}

		/// <summary>
		/// For WM_CTLCOLOR...: sets the text background of hDC and returns the brush of
		/// BackgroundColor, or null when the control has none.
		/// </summary>
		protected internal virtual void* _BackgroundBrush(void* hDC)
		{
			if (hBackgroundBrush == null || oBackgroundColor == null)
			{
				return null;
			}
			Win32.SetBkColor(hDC, oBackgroundColor.ColorRef);
			return hBackgroundBrush;
		}

		public virtual bool Enabled
		{
			get { return hWnd != IntPtr.Zero && Win32.IsWindowEnabled((void*)hWnd); }
			set
			{
				if (hWnd != IntPtr.Zero)
				{
					Win32.EnableWindow((void*)hWnd, value);
				}
			}
		}

		/// <summary>
		/// The font of the control (WM_SETFONT, redrawn).
		/// </summary>
		public cFont Font
		{
			get { return oFont; }
			set
			{
				oFont = value;
				if (hWnd != IntPtr.Zero)
				{
					Win32.SendMessage((void*)hWnd, WM_SETFONT, value == null ? 0u : (uint)(long)value.Handle(), 1);
				}
			}
		}

		/// <summary>
		/// True captures the mouse for the control (SetCapture); false releases it.
		/// </summary>
		public bool MouseTrap
		{
			set
			{
				if (hWnd == IntPtr.Zero)
				{
					return;
				}
				if (value)
				{
					Win32.SetCapture((void*)hWnd);
				}
				else if ((IntPtr)Win32.GetCapture() == hWnd)
				{
					Win32.ReleaseCapture();
				}
			}
		}
	}
}
