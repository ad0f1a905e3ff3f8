using XSharp;
using XSharp.Internal;
using VO;
using Win32 = VOWin32APILibrary.Functions;
using static VOWin32APILibrary.Functions;

namespace Classmate
{
	/// <summary>
	/// A browser over the records of a cDataServer (Use), one record a row of ROW_HEIGHT pixels,
	/// the current record on row nCurrentRow (zero-based) of the rows that fit the client area.
	/// Keys, clicks on a row and the vertical scroll bar move the record; each move calls the
	/// owner's OnCellSelectionChange, if it has one (_FireEvent).
	/// </summary>
	public unsafe class cDataBrowser : cControl
	{
		private const int ROW_HEIGHT = 20;
		/// <summary>
		/// The event number of a cell selection change (the owner's OnCellSelectionChange).
		/// </summary>
		private const int CELL_SELECTION_CHANGE = 0;
		private const string CELL_SELECTION_CHANGE_METHOD = "OnCellSelectionChange";

		public cDataServer oServer;
		/// <summary>
		/// The row (zero-based) that shows the current record.
		/// </summary>
		public int nCurrentRow;
		protected bool lRowSelect;

		[ClipperCallingConvention(new string[] { "oOwner", "xID", "oPoint", "oDimension" })]
		public cDataBrowser(params __Usual[] args)
		{
			if (args != null && args.Length > 0)
			{
				Create(args);
			}
		}

		/// <summary>
		/// Creates the browser window (a custom control with a vertical scroll bar) in oOwner, or
		/// binds the child of oOwner with id xID when no place and size are given. Returns true
		/// when the browser has a window.
		/// </summary>
		[ClipperCallingConvention(new string[] { "oOwner", "xID", "oPoint", "oDimension" })]
		public virtual bool Create(params __Usual[] args)
		{
			__Usual[] aArgs;
			if (hWnd != IntPtr.Zero)
			{
				return true;
			}
			// Text, style and extended style are the browser's own.
			aArgs = new __Usual[Math.Min(args != null ? args.Length : 0, 4)];
			if (aArgs.Length > 0)
			{
				Array.Copy(args, aArgs, aArgs.Length);
			}
			_RegisterWindowClass(cCustomControl.CUSTOMCONTROLCLASS);
			return _CreateControl(cCustomControl.CUSTOMCONTROLCLASS, WS_VSCROLL | WS_TABSTOP, aArgs);
		}

		/// <summary>
		/// Browses oServer from its current record, shown on the first row.
		/// </summary>
		public virtual bool Use(cDataServer oServer)
		{
			this.oServer = oServer;
			nCurrentRow = 0;
			return Refresh();
		}

		/// <summary>
		/// The row of the current record, in client coordinates.
		/// </summary>
		public virtual cBoundingBox CurrentCellBoundingBox
		{
			get
			{
				_winRECT sRect = new _winRECT();
				cBoundingBox oBox = new cBoundingBox();
				if (hWnd != IntPtr.Zero)
				{
					Win32.GetClientRect((void*)hWnd, &sRect);
				}
				oBox.Set(0, nCurrentRow * ROW_HEIGHT, sRect.right, (nCurrentRow + 1) * ROW_HEIGHT);
				return oBox;
			}
		}

		/// <summary>
		/// True: the whole row is the selected cell.
		/// </summary>
		public virtual bool RowSelect
		{
			get { return lRowSelect; }
			set
			{
				lRowSelect = value;
				Repaint();
			}
		}

		/// <summary>
		/// Hands an event to the owner: nEvent 0, the cell selection change, calls the owner's
		/// OnCellSelectionChange(oEvent) if it has that method. Returns 1 when a method was called,
		/// else 0.
		/// </summary>
		public virtual int _FireEvent(int nEvent, object oEvent)
		{
			return nEvent == CELL_SELECTION_CHANGE && Classmate_Gui.Functions._SendIfMethod(oParent, CELL_SELECTION_CHANGE_METHOD, new __Usual(oEvent)) ? 1 : 0;
		}

		/// <summary>
		/// Deletes the current record through the server.
		/// </summary>
		public virtual bool Delete()
		{
			if (oServer == null || !oServer.Delete())
			{
				return false;
			}
			_Moved();
			return true;
		}

		public virtual bool GoBottom()
		{
			if (oServer == null || !oServer.GoBottom())
			{
				return false;
			}
			nCurrentRow = _CountBefore(_RowCount() - 1);
			_Moved();
			return true;
		}

		public virtual bool GoTop()
		{
			if (oServer == null || !oServer.GoTop())
			{
				return false;
			}
			nCurrentRow = 0;
			_Moved();
			return true;
		}

		/// <summary>
		/// Moves a page (the rows that fit) down; the current record stays on its row.
		/// </summary>
		public virtual bool PageDown()
		{
			if (oServer == null || _SkipServer(_RowCount()) == 0)
			{
				return false;
			}
			_Moved();
			return true;
		}

		/// <summary>
		/// Moves a page up; the current record stays on its row unless fewer records lie above it.
		/// </summary>
		public virtual bool PageUp()
		{
			if (oServer == null || _SkipServer(-_RowCount()) == 0)
			{
				return false;
			}
			nCurrentRow = _CountBefore(nCurrentRow);
			_Moved();
			return true;
		}

		/// <summary>
		/// Shows the server's records again (after the program changed them).
		/// </summary>
		public virtual bool Refresh()
		{
			if (oServer != null)
			{
				nCurrentRow = _CountBefore(Math.Min(nCurrentRow, _RowCount() - 1));
			}
			Repaint();
			return true;
		}

		/// <summary>
		/// Moves nSkip records (negative: back), stopping at the first and last record. True when
		/// the record changed.
		/// </summary>
		public virtual bool Skip(int nSkip)
		{
			int nMoved;
			if (oServer == null || (nMoved = _SkipServer(nSkip)) == 0)
			{
				return false;
			}
			nCurrentRow = Math.Max(0, Math.Min(nCurrentRow + nMoved, _RowCount() - 1));
			_Moved();
			return true;
		}

		public override int OnFocusChange(cFocusChangeEvent oEvent)
		{
			RepaintBoundingBox(CurrentCellBoundingBox);
			return base.OnFocusChange(oEvent);
		}

		/// <summary>
		/// The browser takes the arrow keys, also inside a dialog.
		/// </summary>
		public override int OnGetDlgCode(cEvent oEvent)
		{
			return DLGC_WANTARROWS;
		}

		public override int OnKeyDown(cKeyEvent oEvent)
		{
			// Up, Down, PgUp, PgDn, Home, End move as the scroll codes 0 to 7.
			int nCode = Array.IndexOf(new uint[] { VK_UP, VK_DOWN, VK_PRIOR, VK_NEXT, 0, 0, VK_HOME, VK_END }, (uint)oEvent.KeyCode);
			return oServer != null && _Scroll(nCode) ? 0 : base.OnKeyDown(oEvent);
		}

		/// <summary>
		/// A click takes the focus and moves to the record on the clicked row.
		/// </summary>
		public override int OnMouseButtonDown(cMouseEvent oEvent)
		{
			int nRow;
			if (oServer == null)
			{
				return base.OnMouseButtonDown(oEvent);
			}
			if (hWnd != IntPtr.Zero && (IntPtr)Win32.GetFocus() != hWnd)
			{
				Win32.SetFocus((void*)hWnd);
			}
			nRow = Math.Max(0, Math.Min(oEvent.Position.Y / ROW_HEIGHT, _RowCount() - 1));
			if (nRow != nCurrentRow)
			{
				Skip(nRow - nCurrentRow);
			}
			return 0;
		}

		/// <summary>
		/// The browser's vertical scroll bar moves the record: line, page, top and bottom.
		/// </summary>
		public override int OnScrollBarChange(cScrollBarChangeEvent oEvent)
		{
			return oServer != null && oEvent.IsVerticalScroll && _Scroll(oEvent.Type) ? 0 : base.OnScrollBarChange(oEvent);
		}

		// Moves the record as the scroll code nCode says; false for the codes that do not move it.
		protected virtual bool _Scroll(int nCode)
		{
			switch (nCode)
			{
				case SB_LINEUP:
					Skip(-1);
					break;
				case SB_LINEDOWN:
					Skip(1);
					break;
				case SB_PAGEUP:
					PageUp();
					break;
				case SB_PAGEDOWN:
					PageDown();
					break;
				case SB_TOP:
					GoTop();
					break;
				case SB_BOTTOM:
					GoBottom();
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// The number of rows that fit the client area (at least 1).
		/// </summary>
		protected virtual int _RowCount()
		{
			_winRECT sRect;
			if (hWnd == IntPtr.Zero)
			{
				return 1;
			}
			Win32.GetClientRect((void*)hWnd, &sRect);
			return Math.Max(1, (sRect.bottom - sRect.top) / ROW_HEIGHT);
		}

		/// <summary>
		/// Moves the server nSkip records one by one, stopping at the first record (Bof) and at
		/// the last (stepping back from Eof); returns the records moved (negative: back).
		/// </summary>
		protected virtual int _SkipServer(int nSkip)
		{
			int nStep = nSkip < 0 ? -1 : 1;
			int nMoved = 0;
			while (nMoved != nSkip)
			{
				oServer.Skip(nStep);
				if (nStep > 0 && oServer.Eof)
				{
					oServer.Skip(-1);
					break;
				}
				if (nStep < 0 && oServer.Bof)
				{
					break;
				}
				nMoved += nStep;
			}
			return nMoved;
		}

		/// <summary>
		/// The number of records before the current one, counted up to nMax; the server ends on
		/// the record it started on.
		/// </summary>
		protected virtual int _CountBefore(int nMax)
		{
			int nCount = -_SkipServer(-Math.Max(nMax, 0));
			if (nCount > 0)
			{
				_SkipServer(nCount);
			}
			return nCount;
		}

		/// <summary>
		/// After a record move: repaint and raise the cell selection change.
		/// </summary>
		protected virtual void _Moved()
		{
			Repaint();
			_FireEvent(CELL_SELECTION_CHANGE, new cDataBrowserCellSelectionChangeEvent(new __Usual[] { new __Usual(this) }));
		}
	}
}
