using System;
using System.Linq;
using System.Runtime.InteropServices;

using XSharp;
using XSharp.RT;
using XSharp.Core;
using XSharp.VO;
using VO;
using VOWin32APILibrary;
using Classmate_Base;
using static XSharp.RT.Functions;
using static VOWin32APILibrary.Functions;
using static Classmate_Function.Functions;
using static Classmate_Base.Functions;
using static Classmate_Gui.Functions;



namespace Classmate
{
	/// <summary>
	/// Common base for dialogs. It holds the resource the controls come from, the result, and the
	/// scroll state.
	/// </summary>
	public class cBaseDialog : cWindow
	{
		protected cResourceID oResourceID;
		protected Int32 nResult;


		// maximum extent of controls. On Size only window's client area which does not overlap this range must be used for scrolling.
		protected Int32 nMaxX;
		/// <summary>
		/// Client extent of the controls, taken from the resource when the window is created.
		/// </summary>
		protected Int32 nMaxY;

		// offsets of already scrolled part
		protected Int32 nScrolledX;
		/// <summary>
		/// Pixels already scrolled; controls are offset by these amounts.
		/// </summary>
		protected Int32 nScrolledY;

		// if .t., enables automatic scroll bars in full screen windows
		public Boolean AutoScrollBars;

		// if .t., windows is scrolled autoomagically when control got focus
		public Boolean ScrollOnControlFocus;


		/// <summary>
		/// Returns the dialog result.
		/// </summary>
		public virtual Int32 Result
		{
			get
			{
				return nResult;
			}
		}


		public override Int32 _Default(cEvent oEvent)
		{
			// Placeholder
			return 0;
		}

		/// <summary>
		/// Dispatches
		/// </summary>
		public override Int32 Dispatch(cEvent oEvent)
		{
			switch (oEvent.uMsg)
			{
				// WM_INITDIALOG and WM_CTLCOLORDLG get their own handlers; everything else falls
				// through to the window base.
				case WM_INITDIALOG:
					return OnInitDialog(oEvent);

				case WM_CTLCOLORDLG:
					return OnCtlColorDlg(oEvent);

				default:
					// Default to Superclass
					return base.Dispatch(oEvent);
			}
		}

		/// <summary>
		/// End the dialog.
		/// </summary>
		public virtual Boolean EndDialog(Int32 nResult)
		{
			// The result is stored before EndWindow, so an override such as the modal EndDialog
			// hands it on.
			this.nResult = nResult;

			return EndWindow();
		}

		public virtual Int32 OnCtlColorDlg(cEvent oEvent)
		{
			// Placeholder
			return _Default(oEvent);
		}

		/// <summary>
		/// A nonzero return lets the system set the initial focus.
		/// </summary>
		public virtual Int32 OnInitDialog(cEvent oEvent)
		{
			// Placeholder
			return 1;
		}

	}

	/// <summary>
	/// Dialog that runs modeless, or modal through its own message loop when nModal is set before
	/// Show.
	/// </summary>
	public class cDialog : cBaseDialog
	{
		/// <summary>
		/// 0 means modeless. 1 means modal with nothing disabled, 2 that the top-level parent was
		/// disabled, and 3 that the scroll parent was disabled as well. Re-enabling undoes only
		/// what was disabled.
		/// </summary>
		protected Int32 nModal;

		// if .t. in _ModalExec
		protected Boolean lModalExec;

		private static readonly unsafe _cDialogProcDelegate delDialogWindowProc = new _cDialogProcDelegate(_DialogWindowProc);

		/// <summary>
		/// (oOwner, xResourceID, lModal): creates the dialog of the template xResourceID (cResourceID,
		/// number or name) hidden, owned by oOwner, with the template's caption and controls, and
		/// sends it WM_INITDIALOG; lModal makes Show run it modally. Without arguments nothing is
		/// created: a subclass sets its fields first, then calls _CreateDialog.
		/// </summary>
		[XSharp.Internal.ClipperCallingConvention(new string[] { "oOwner", "xResourceID", "lModal" })]
		public cDialog(params __Usual[] args)
		{
			if (args.Length > 0)
			{
				_CreateDialog(__Usual.ToObject(args[0]) as cWindow, args.Length > 1 ? args[1] : __Usual._NIL, args.Length > 2 && (Boolean)args[2]);
			}
		}

		protected unsafe Boolean _CreateDialog(cWindow oOwner, __Usual xResourceID, Boolean lModal)
		{
			oParent = oOwner;
			oResourceID = __Usual.ToObject(xResourceID) as cResourceID ?? new cResourceID(xResourceID);
			nModal = lModal ? 1 : 0;
			// WS_POPUP | WS_CAPTION | WS_SYSMENU | DS_MODALFRAME
			if (!_CreateWindow("cDialog", CS_DBLCLKS, (void*)Marshal.GetFunctionPointerForDelegate(delDialogWindowProc), 0, DialogTemplateCaption(oResourceID), 0x80C80080u, CW_USEDEFAULT, CW_USEDEFAULT, CW_USEDEFAULT, CW_USEDEFAULT, ParenthWnd, null))
			{
				return false;
			}
			SendMessage(WM_INITDIALOG, 0, 0);
			return true;
		}

		/// <summary>
		/// The procedure of cDialog windows: the shared one; a message the dialog leaves unhandled
		/// (0, as cBaseDialog._Default answers) gets the default processing, as from the dialog
		/// manager.
		/// </summary>
		private static unsafe Int32 _DialogWindowProc(void* hWnd, UInt32 uMsg, UInt32 wParam, Int32 lParam)
		{
			Int32 nResult = _WindowProc(hWnd, uMsg, wParam, lParam);
			return nResult != 0 ? nResult : DefWindowProc(hWnd, uMsg, wParam, lParam);
		}


		//** Properties **//
		public virtual Boolean IsModal
		{
			get
			{
				return (nModal > 0);
			}
		}


		//** Methods **//
		public virtual unsafe Boolean _EnableParents(Boolean lEnable)
		{
			void* hWndChild;
			void* hWndParent;
			void* hWndScrollParent;
			_winRECT sRECT;

			// This flag keeps _ModalExec looping; enabling the parents clears it and ends the
			// loop.
			lModalExec = !lEnable;

			hWndParent = ParenthWnd;
			if (hWndParent == null)
			{

				return true;

			}

			// Climb to the first window without WS_CHILD, that is, the top-level owner.
			while (hWndParent != null && (VOWin32APILibrary.Functions.GetWindowLong(hWndParent, GWL_STYLE) & WS_CHILD) == WS_CHILD)
			{
				hWndParent = VOWin32APILibrary.Functions.GetParent(hWndParent);
			}

			hWndChild = hWndParent;
			hWndScrollParent = hWndParent;
			// Walk further up until a parent has an empty client rect; the last window before it
			// becomes the scroll parent.
			while (hWndChild != null)
			{
				hWndScrollParent = hWndChild;
				hWndChild = VOWin32APILibrary.Functions.GetParent(hWndScrollParent);

				VOWin32APILibrary.Functions.GetClientRect(hWndChild, &sRECT);
				if (VOWin32APILibrary.Functions.IsRectEmpty(&sRECT))
				{
					break;
				}
			}

			if (lEnable)
			{
				if (nModal > 1 && hWndParent != null)
				{
					VOWin32APILibrary.Functions.EnableWindow(hWndParent, true);

					if (nModal > 2 && hWndScrollParent != null && hWndScrollParent != hWndParent)
					{
						VOWin32APILibrary.Functions.EnableWindow(hWndScrollParent, true);
					}
				}

				Hide();

				nModal = 1;
			}
			else
			{
				nModal = 1;

				// A parent that was already disabled stays untouched, and nModal stays lower, so
				// closing does not enable it.
				if (hWndParent != null && VOWin32APILibrary.Functions.IsWindowEnabled(hWndParent))
				{
					VOWin32APILibrary.Functions.EnableWindow(hWndParent, false);

					nModal = 2;


					if (hWndScrollParent != null && hWndScrollParent != hWndParent && VOWin32APILibrary.Functions.IsWindowEnabled(hWndScrollParent))
					{
						VOWin32APILibrary.Functions.EnableWindow(hWndScrollParent, false);


						nModal = 3;
					}
				}
			}

			return true;
		}

		public virtual unsafe Int32 _ModalExec()
		{
			_winMSG sMSG;
			_winMSG* psMSG = &sMSG;

			// Runs until lModalExec is cleared, normally by OnClose through _EnableParents(true).
			while (lModalExec)
			{
				if (!VOWin32APILibrary.Functions.GetMessage(psMSG, null, 0, 0))
				{
					// WM_QUIT is posted again so the outer message loop ends too.
					VOWin32APILibrary.Functions.PostQuitMessage((Int32)sMSG.wParam);

					return (Int32)sMSG.wParam;
				}

				cWindow oActiveWindow = oApplication.ActiveWindow;
				// The active window first gets a chance to handle keyboard navigation before
				// normal translation.
				if (oActiveWindow == null || !oActiveWindow._PreProcessMessage(psMSG))
				{
					VOWin32APILibrary.Functions.TranslateMessage(psMSG);
					VOWin32APILibrary.Functions.DispatchMessage(psMSG);
				}

			}
			return 0;
		}

		public override Int32 OnClose(cEvent oEvent)
		{
			// If modal, then enable parents
			if (lModalExec)
			{
				_EnableParents(true);
			}

			return base.OnClose(oEvent);
		}

		public override unsafe Int32 OnCreate(cEvent oEvent)
		{

			// Scroll state is reset, and auto scrolling is on by default.
			nMaxX = 0;
			nMaxY = 0;
			nScrolledX = 0;
			nScrolledY = 0;
			AutoScrollBars = true;
			ScrollOnControlFocus = true;

			if (oResourceID != null)
			{

				_winRECT sRECT;

				// When no controls were created, the current client rect is used as the extent.
				if (!CreateControlsFromResource(this, oResourceID, &sRECT))
				{
					VOWin32APILibrary.Functions.GetClientRect((void*)hWnd, &sRECT);
				}

				nMaxX = sRECT.right - sRECT.left;
				nMaxY = sRECT.bottom - sRECT.top;

				cBoundingBox oWindowArea = WindowArea;
				cBoundingBox oCanvasArea = CanvasArea;

				// Frame size plus wanted client size. For example, window 316, canvas 300 and
				// nMaxX 400 give a width of 416.
				oWindowArea.Width = nMaxX + oWindowArea.Width - oCanvasArea.Width;
				oWindowArea.Height = nMaxY + oWindowArea.Height - oCanvasArea.Height;

				Size = oWindowArea.Size;

				Repaint();
				UpdateWindow();
			}


			return base.OnCreate(oEvent);
		}

		public override unsafe Boolean Show(Int32 nShowState)
		{
			// Without a created window there is nothing to show or run modally.
			if (hWnd == IntPtr.Zero)
			{
				return false;
			}

			if (IsModal)
			{
				_EnableParents(false);
			}

			AlignControls();

			// Grab focus from windows below the dialog
			void* hWndFocus = VOWin32APILibrary.Functions.GetFocus();
			// The dialog takes focus before showing; a control of its own that had the focus gets
			// it back.
			VOWin32APILibrary.Functions.SetFocus((void*)hWnd);

			base.Show(nShowState);

			if (hWndFocus != null && VOWin32APILibrary.Functions.IsChild((void*)hWnd, hWndFocus))
			{
				VOWin32APILibrary.Functions.SetFocus(hWndFocus);
			}

			if (lModalExec)
			{
				// For modal dialogs this blocks until the dialog closes.
				_ModalExec();
			}

			return true;
		}

	}

	/// <summary>
	/// Resource-based modal dialog run by DialogBoxParam. Ending it goes through the system
	/// EndDialog.
	/// </summary>
	public class cModalDialog : cBaseDialog
	{
		/// <summary>
		/// (oOwner, xResourceID): the dialog of the template xResourceID (cResourceID, number or
		/// name) owned by oOwner; Show runs it. The dialog procedure finds this object through sSelf.
		/// </summary>
		[XSharp.Internal.ClipperCallingConvention(new string[] { "oOwner", "xResourceID" })]
		public unsafe cModalDialog(params __Usual[] args)
		{
			oParent = args.Length > 0 ? __Usual.ToObject(args[0]) as cWindow : null;
			oResourceID = args.Length > 1 ? __Usual.ToObject(args[1]) as cResourceID ?? new cResourceID(args[1]) : null;
			gch = GCHandle.Alloc(this);
			sSelf = (SelfPtr*)MemAlloc((UInt32)sizeof(SelfPtr));
			sSelf->pSelf = GCHandle.ToIntPtr(gch);
		}

		//** Methods **//
		public override unsafe Boolean EndWindow()
		{
			return VOWin32APILibrary.Functions.EndDialog((void*)hWnd, nResult);
		}

		public override Int32 OnSysCommand(cEvent oEvent)
		{
			// The low four bits of wParam are used by the system, so they are masked before
			// comparing.
			switch (oEvent.wParam & 0xFFF0)
			{
				case SC_CLOSE:

					// Allow the close to occur.
					EndDialog(0);

					// Not handled
					return 1;

				default:
					// Default to Superclass
					return base.OnSysCommand(oEvent);
			}
		}

		public override unsafe Boolean Show(Int32 nShowState)
		{
			// sSelf is passed as the init parameter so the dialog procedure can find this object.
			// DialogBoxParam returns -1 on failure.

			// Create the dialog
			nResult = VOWin32APILibrary.Functions.DialogBoxParam(oResourceID.HInstance, new __Psz((IntPtr)oResourceID.Address), ParenthWnd, (void*)Marshal.GetFunctionPointerForDelegate(delDialog), (Int32)sSelf);

			return (nResult > -1);
		}
	}

	/// <summary>
	/// MDI child laid out from a dialog resource. It scrolls its controls when they do not fit the
	/// client area.
	/// </summary>
	public class cDesignedMDIChild : cMDIChild
	{
		protected cResourceID oResourceID;

		// maximum extent of controls. On Size only window's client area which does not overlap this range must be used for scrolling.
		protected Int32 nMaxX;
		protected Int32 nMaxY;

		// offsets of already scrolled part
		protected Int32 nScrolledX;
		protected Int32 nScrolledY;

		// if .t., enables automatic scroll bars in full screen windows
		public Boolean AutoScrollBars;

		// if .t., window is scrolled automatically when control got focus
		public Boolean ScrollOnControlFocus;

		/// <summary>
		/// (oShell, xResourceID): the MDI child of oShell laid out from the dialog template
		/// xResourceID (cResourceID, number or name), captioned as the template.
		/// </summary>
		[XSharp.Internal.ClipperCallingConvention(new string[] { "oOwner", "xResourceID" })]
		public cDesignedMDIChild(params __Usual[] args)
		{
			oResourceID = __Usual.ToObject(args[1]) as cResourceID ?? new cResourceID(args[1]);
			_CreateMDIChild(__Usual.ToObject(args[0]) as cMDIShell, DialogTemplateCaption(oResourceID));
		}

		//** Methods **//
		public virtual unsafe void _ScrollWindow(Int32 nX, Int32 nY)
		{

			// this method implements very specific scroll behavior only required
			// for window which is larger than the parent's client area
			Int32 nCX;
			Int32 nCY;
			Int32 nPos;
			Int32 nCorrectX;
			Int32 nCorrectY;
			cRange oRange;
			cBoundingBox oClAr;

			// do nothing when this is not a full-screen window
			if (!AutoScrollBars)
			{
				return;
			}


			// if AutoScrollBars are enabled, oWinHorScrollBar and oWinVerScrollBar cannot be NULL_OBJECT
			if (oWinHorScrollBar == null || oWinVerScrollBar == null)
			{
				return;
			}


			// CanvasArea excludes visible scroll bars. Their space is added back, then subtracted
			// again where the content still overflows.
			oClAr = CanvasArea;

			// calculated required space including space for scroll bars which will be visible
			nCX = VOWin32APILibrary.Functions.GetSystemMetrics(SM_CXVSCROLL);
			nCY = VOWin32APILibrary.Functions.GetSystemMetrics(SM_CYHSCROLL);


			// ClientArea need be adapted when horizontal scroll bar is visible
			oRange = oWinHorScrollBar.Range;
			if (oRange.Min != oRange.Max)
			{
				// Horizontal scroll bar will be visible
				oClAr.Height += nCY;
			}

			// ClientArea need be adapted when vertical scroll bar is visible
			oRange = oWinVerScrollBar.Range;
			if (oRange.Min != oRange.Max)
			{
				// Vertical scroll bar will be visible
				oClAr.Width += nCX;
			}


			// ClientArea need be adapted when vertical scroll bar is visible, but hortizontal scroll bar
			// is not. This may lead to adaption of vertical scolling
			if (oClAr.Width < nMaxX)
			{
				oClAr.Height -= nCY;
			}

			// ClientArea need be adapted when hortizontal scroll bar is visible, but vertical scroll bar
			// is not. This may lead to adaption of hortizontal scolling
			if (oClAr.Height < nMaxY)
			{
				oClAr.Width -= nCX;
			}

			// The scroll step is a quarter inch; at 96 pixels per inch that is 24 px.
			nCorrectX = CalcHPixelsPerInch() / 4;
			nCorrectY = CalcVPixelsPerInch() / 4;

			// calculate the new scoll position
			nCX = nScrolledX + nX;

			if (nMaxX < oClAr.Width)
			{
				nCX = 0;
			}
			else
			{
				// Within half a step of either end, the scroll position snaps to that end.
				if (nCX + oClAr.Width > nMaxX - nCorrectX / 2)
				{
					nCX = nMaxX - oClAr.Width;
				}
				if (nCX < nCorrectX / 2)
				{
					nCX = 0;
				}
			}


			nCY = nScrolledY + nY;

			if (nMaxY < oClAr.Height)
			{
				nCY = 0;
			}
			else
			{
				if (nCY + oClAr.Height > nMaxY - nCorrectY / 2)
				{
					nCY = nMaxY - oClAr.Height;
				}
				if (nCY < nCorrectY / 2)
				{
					nCY = 0;
				}
			}


			if (nCX != nScrolledX || nCY != nScrolledY)
			{
				// Controls move by the difference between the old and new offsets.
				OffsetControls(nScrolledX - nCX, nScrolledY - nCY);

			}

			nScrolledX = nCX;
			nScrolledY = nCY;


			// The bar position is counted in steps. A partly scrolled state never shows as exactly
			// 0 or max; for example, 10 px with a 24 px step rounds to 0 and becomes 1.
			nPos = (Int32)Round(nScrolledX/(float)nCorrectX, 0);
			oRange = new cRange(0, Round(Max(0, (float)(nMaxX - oClAr.Width)) / (float)nCorrectX, 0));

			if (nPos == 0 && nScrolledX > 0)
			{
				nPos = 1;
			}
			else if (nPos == oRange.Max && nScrolledX + oClAr.Width < nMaxX)
			{
				nPos = oRange.Max - 1;
			}

			oWinHorScrollBar.Range = oRange;
			oWinHorScrollBar.Position = nPos;


			nPos = (Int32)Round(nScrolledY / (float)nCorrectY, 0);
			oRange = new cRange(0, Round(Max(0, (float)(nMaxY - oClAr.Height)) / (float)nCorrectY, 0));

			if (nPos == 0 && nScrolledY > 0)
			{
				nPos = 1;
			}
			else if (nPos == oRange.Max && nScrolledY + oClAr.Height < nMaxY)
			{
				nPos = oRange.Max - 1;
			}


			oWinVerScrollBar.Range = oRange;
			oWinVerScrollBar.Position = nPos;

		}
		
		public override unsafe Int32 Dispatch(cEvent oEvent)
		{
			Int32 nRetCode = 0;
			IntPtr pMemAlloc;
			void* hChild;

			switch (oEvent.uMsg)
			{
				case WM_CHILDACTIVATE:

					// Is this window presently NOT the active MDI child?
					if (ShellWindow.GetActiveMDIChild() != this)
					{
						ShellWindow.SetActiveMDIChild(this);

						// Don't do the default handling!
						return 1;

					}
					break;

				case WM_SYSCOMMAND:

					switch (oEvent.wParam & 0xFFF0)
					{
						case SC_KEYMENU:

							// Get a memory buffer
							pMemAlloc = MemAlloc(128);

							// get first (topmost) window in Z-order
							hChild = VOWin32APILibrary.Functions.GetWindow((void*)this.hWnd, GW_CHILD);
							while (hChild != null)
							{
								// Class names are read into the 128-byte buffer.
								Int32 nLength = VOWin32APILibrary.Functions.GetClassName(hChild, new __Psz(pMemAlloc), 128);
								String cClass = Mem2String(pMemAlloc, (UInt32)nLength);

								// The return value combines a fixed base with the ID of the first
								// visible button in Z-order, or is 0 when there is none.
								if (UpperTrim(cClass) == "BUTTON")
								{
									var nWindowStyle = VOWin32APILibrary.Functions.GetWindowLong(hChild, GWL_STYLE);
									if ((nWindowStyle & WS_VISIBLE) == WS_VISIBLE)
									{
										nRetCode = 0x00005300 + VOWin32APILibrary.Functions.GetWindowLong(hChild, GWL_ID);
										break;
									}
								}

								hChild = VOWin32APILibrary.Functions.GetWindow(hChild, GW_HWNDNEXT);
							}

							// Free the memory buffer
							MemFree(pMemAlloc);

							return nRetCode;
					}
					break;

			}

			//Default to Superclass
			return base.Dispatch(oEvent);
		}

		public override unsafe Int32 OnControlFocusChange(cControlFocusChangeEvent oEvent)
		{
			_winRECT oRect;

			if (AutoScrollBars && ScrollOnControlFocus)
			{
				if (oEvent.GotFocus)
				{
					cControl oControl = oEvent.Control;
					if (oControl != null)
					{
						cBoundingBox oClientRect = CanvasArea;

						VOWin32APILibrary.Functions.GetWindowRect(oControl.Handle(0), &oRect);
						VOWin32APILibrary.Functions.MapWindowPoints(null, (void*)hWnd, (_winPOINT*)&oRect, 2);
						// enlarge the rect a bit
						oRect.left -= 10;
						oRect.top -= 10;
						oRect.right += 10;
						oRect.bottom += 10;

						Int32 nPushX = 0;
						Int32 nPushY = 0;

						if (oRect.right > oClientRect.Right)
						{
							nPushX = oRect.right - oClientRect.Right;
						}
						// When the control does not fit either way, aligning its left or top edge
						// takes precedence.
						if (oRect.left - nPushX < oClientRect.Left)
						{
							nPushX = oRect.left - oClientRect.Left;
						}
						if (oRect.bottom > oClientRect.Bottom)
						{
							nPushY = oRect.bottom - oClientRect.Bottom;
						}
						if (oRect.top - nPushY < oClientRect.Top)
						{
							nPushY = oRect.top - oClientRect.Top;
						}


						if (nPushX != 0 || nPushY != 0)
						{
							_ScrollWindow(nPushX, nPushY);
						}

					}
				}
			}

			return base.OnControlFocusChange(oEvent);
		}
		
		public override unsafe Int32 OnCreate(cEvent oEvent)
		{

			_winRECT oRect;


			nMaxX = 0;
			nMaxY = 0;
			nScrolledX = 0;
			nScrolledY = 0;
			AutoScrollBars = true;
			ScrollOnControlFocus = true;

			if (oResourceID != null)
			{

				// create controls specified in resource.
				if (!CreateControlsFromResource(this, oResourceID, &oRect))
				{
					// if resource is empty, clientrect might be 0, therefore initiate
					VOWin32APILibrary.Functions.GetClientRect((void*)hWnd, &oRect);
				}

				nMaxX = oRect.right - oRect.left;
				nMaxY = oRect.bottom - oRect.top;

				cBoundingBox oWindowArea = WindowArea;
				cBoundingBox oCanvasArea = CanvasArea;

				oWindowArea.Width = nMaxX + oWindowArea.Width - oCanvasArea.Width;
				oWindowArea.Height = nMaxY + oWindowArea.Height - oCanvasArea.Height;

				// Test for showing the vertical scroll bar
				if (nMaxY > oCanvasArea.Height)
				{
					oWindowArea.Width = oWindowArea.Width + VOWin32APILibrary.Functions.GetSystemMetrics(SM_CXVSCROLL);
				}

				// Test for showing the horizontal scroll bar
				if (nMaxX > oCanvasArea.Width)
				{
					oWindowArea.Height = oWindowArea.Height + VOWin32APILibrary.Functions.GetSystemMetrics(SM_CYHSCROLL);
				}

				oCanvasArea = Parent.CanvasArea;

				// Test for need to reduce the width
				if (oWindowArea.Width > oCanvasArea.Width - 5)
				{
					oWindowArea.Width = oCanvasArea.Width - 5;
				}

				// Test for need to reduce the height
				if (oWindowArea.Height > oCanvasArea.Height - 5)
				{
					oWindowArea.Height = oCanvasArea.Height - 5;
				}

				EnableHorizontalScrollBar(true);
				EnableVerticalScrollBar(true);

				Size = oWindowArea.Size;

				Repaint();
				UpdateWindow();
			}

			return base.OnCreate(oEvent);
		}
		
		public override Int32 OnScrollBarChange(cScrollBarChangeEvent oEvent)
		{
			Int32 nPixel;

			if (AutoScrollBars && oEvent.IsWindowScroll)
			{
				if (oEvent.IsVerticalScroll)
				{
					switch (oEvent.Type)
					{
						case SB_LINEUP:

							_ScrollWindow(0, -(CalcVPixelsPerInch() / 4));

							break;

						case SB_PAGEUP:

							_ScrollWindow(0, -CalcVPixelsPerInch());

							break;

						case SB_LINEDOWN:

							_ScrollWindow(0, (CalcVPixelsPerInch() / 4));

							break;

						case SB_PAGEDOWN:

							_ScrollWindow(0, CalcVPixelsPerInch());

							break;

						case SB_THUMBTRACK:

							// The thumb position in quarter-inch steps becomes a pixel delta from
							// the current offset.
							nPixel = oEvent.ToPosition * (CalcVPixelsPerInch() / 4) - nScrolledY;
							_ScrollWindow(0, nPixel);

							break;
					}
				}
				else
				{
					switch (oEvent.Type)
					{
						case SB_LINEUP:

							_ScrollWindow(-(CalcHPixelsPerInch() / 4), 0);

							break;

						case SB_PAGEUP:

							_ScrollWindow(-CalcHPixelsPerInch(), 0);

							break;

						case SB_LINEDOWN:

							_ScrollWindow((CalcHPixelsPerInch() / 4), 0);

							break;

						case SB_PAGEDOWN:

							_ScrollWindow(CalcHPixelsPerInch(), 0);

							break;

						case SB_THUMBTRACK:

							nPixel = oEvent.ToPosition * (CalcHPixelsPerInch() / 4) - nScrolledX;
							_ScrollWindow(nPixel, 0);

							break;

					}
				}
			}

			return 0;
		}
		
		public override Int32 OnSize(cSizeEvent oEvent)
		{
			Int32 nRetCode = base.OnSize(oEvent);

			// The scroll state is recalculated for the new size; _ScrollWindow itself returns
			// early when AutoScrollBars is off.
			if ((AutoScrollBars && oEvent.wParam == SIZE_MAXIMIZED) || oEvent.wParam == SIZE_RESTORED)
			{
				_ScrollWindow(0, 0);
			}

			return nRetCode;
		}
	}
}
