using System;
using System.Linq;
using XSharp;
using static XSharp.RT.Functions;

namespace Classmate
{
	#pragma warning disable 1591

	/// <summary>
	/// Keeps aSelected as an ascending list of selected record numbers, with no duplicates.
	/// IsSelected runs a binary search over it and _SelectRecord inserts in order, so every writer
	/// must keep it sorted.
	/// </summary>
	public class cMultiSelectDataBrowser : cDataBrowser
	{
		private const int SelectionChangedEvent = 0;
		private const int SB_ENDSCROLL = 8;
		private const uint VK_SHIFT = 0x10;
		private const uint VK_CONTROL = 0x11;
		private const uint VK_PRIOR = 0x21;
		private const uint VK_NEXT = 0x22;
		private const uint VK_END = 0x23;
		private const uint VK_HOME = 0x24;
		private const uint VK_UP = 0x26;
		private const uint VK_DOWN = 0x28;

		protected __Array aSelected;
		protected bool lSuspendSelect;

		public cMultiSelectDataBrowser()
		{
			aSelected = __Array.__ArrayNew();
			lRowSelect = true;
		}

		public override bool RowSelect
		{
			set
			{
				//Do Nothing: Only MultiSelect rows allowed
			}
		}

		public virtual __Array Selected
		{
			get { return AClone(aSelected); }
			set
			{
				if (oServer != null)
				{
					// The incoming array is cloned and sorted so that callers can pass record
					// numbers in any order without breaking the binary search in IsSelected.
					// Duplicates in the input are dropped.
					aSelected = ASort(AClone(value), __Usual._NIL, __Usual._NIL, __Usual._NIL);
					for (uint nPos = ALen(aSelected); nPos > 1; nPos--)
					{
						if ((int)aSelected[(int)nPos - 1] == (int)aSelected[(int)nPos - 2])
						{
							ADel(aSelected, nPos);
							ASize(aSelected, ALen(aSelected) - 1);
						}
					}
					Repaint();
					base._FireEvent(SelectionChangedEvent, new cDataBrowserCellSelectionChangeEvent(new __Usual[] { new __Usual(this) }));
				}
			}
		}

		public virtual uint SelectedItems
		{
			get { return ALen(aSelected); }
		}

		public override int _FireEvent(int nEvent, object oEvent)
		{
			// Selection change events raised through this override are swallowed and return 0. The
			// class raises its own through base._FireEvent, so only those reach the handlers.
			if (nEvent == SelectionChangedEvent)
			{
				return 0;
			}
			return base._FireEvent(nEvent, oEvent);
		}

		public virtual bool _SelectRecord(int nRecNo)
		{
			uint dwRow = 0;
			if (nRecNo < 1)
			{
				// Record does not exist
				return false;
			}
			// Finds the first slot holding a record number greater than or equal to nRecNo. For
			// example, with {3,7,9} and nRecNo 5, dwRow becomes 2, and 5 is inserted to give
			// {3,5,7,9}.
			for (uint nPos = 1; nPos <= ALen(aSelected); nPos++)
			{
				if ((int)aSelected[(int)nPos - 1] >= nRecNo)
				{
					dwRow = nPos;
					break;
				}
			}
			// When the number is already present, nothing changes, so selecting the same record
			// twice never creates a duplicate.
			if (dwRow > 0)
			{
				// Found a record in selected that is greater than the record number given
				if ((int)aSelected[(int)dwRow - 1] != nRecNo)
				{
					// Records are not the same, update selected array
					ASize(aSelected, ALen(aSelected) + 1);
					AIns(aSelected, dwRow);
					aSelected[(int)dwRow - 1] = (__Usual)nRecNo;
				}
			}
			else
			{
				// Reached the end of selected array, add record
				AAdd(aSelected, (__Usual)nRecNo);
			}
			return true;
		}

		public virtual bool _SelectUntil(int nStopRec, int nDirection)
		{
			int nRecNo = 0, nRecCount = 0;

			if (oServer == null)
			{
				return false;
			}
			nRecNo = oServer.RecNo;
			_SelectRecord(nRecNo);
			// Walks from the current record toward nStopRec and counts the steps taken. It also
			// stops at Bof or Eof, so a stop record that is never reached cannot loop forever.
			while (nRecNo != nStopRec)
			{
				oServer.Skip(nDirection);
				if (oServer.Bof || oServer.Eof)
				{
					break;
				}
				nRecCount += nDirection;
				nRecNo = oServer.RecNo;
				_SelectRecord(nRecNo);
			}
			// Returns the server to the record it started on. The browser has already moved there,
			// so the walk must leave the position unchanged.
			oServer.Skip(-nRecCount);

			return true;
		}

		public virtual void ClearSelection()
		{
			ASize(aSelected, 0);
			Repaint();
			base._FireEvent(SelectionChangedEvent, new cDataBrowserCellSelectionChangeEvent(new __Usual[] { new __Usual(this) }));
		}

		public override bool Delete()
		{
			bool lRet;
			lRet = base.Delete();
			if (lRet)
			{
				_SelectRecord(oServer.RecNo);
				base._FireEvent(SelectionChangedEvent, new cDataBrowserCellSelectionChangeEvent(new __Usual[] { new __Usual(this) }));
			}
			return lRet;
		}

		public override bool GoBottom()
		{
			bool lRet = base.GoBottom();

			if (lRet)
			{
				if (!lSuspendSelect)
				{
					_SelectRecord(oServer.RecNo);
					base._FireEvent(SelectionChangedEvent, new cDataBrowserCellSelectionChangeEvent(new __Usual[] { new __Usual(this) }));
				}
			}
			return lRet;
		}

		public override bool GoTop()
		{
			bool lRet = base.GoTop();

			if (lRet)
			{
				if (!lSuspendSelect)
				{
					_SelectRecord(oServer.RecNo);
					base._FireEvent(SelectionChangedEvent, new cDataBrowserCellSelectionChangeEvent(new __Usual[] { new __Usual(this) }));
				}
			}
			return lRet;
		}

		/// <summary>
		/// Binary search over the sorted aSelected, using 1-based bounds. An empty selection
		/// returns false at once.
		/// </summary>
		public virtual bool IsSelected(int nTarget)
		{
			int nLow = 1, nHigh = (int)ALen(aSelected);
			int nMiddle;
			int nVal;
			while (nLow <= nHigh)
			{
				nMiddle = nLow + (nHigh - nLow + 1) / 2;
				nVal = (int)aSelected[nMiddle - 1];
				if (nVal == nTarget)
				{
					return true;
				}
				if (nVal > nTarget)
				{
					nHigh = nMiddle - 1;
				}
				else
				{
					nLow = nMiddle + 1;
				}
			}
			// nTarget does not exist in the selection
			return false;
		}

		public override int OnFocusChange(cFocusChangeEvent oEvent)
		{
			if (oServer != null)
			{
				// Repaints only when the highlight covers more than the current row, because those
				// rows need redrawing to show the focus change.
				if (ALen(aSelected) > 1 || (ALen(aSelected) == 1 && aSelected[0] != (__Usual)oServer.RecNo))
				{
					Repaint();
				}
			}
			return base.OnFocusChange(oEvent);
		}

		public override int OnKeyDown(cKeyEvent oEvent)
		{
			int nRecNo = 0;
			bool lShift;
			bool lPgUpRow = false, lPgDnRow = false;

			switch ((uint)oEvent.KeyCode)
			{
				case VK_UP:
				case VK_PRIOR:
				case VK_HOME:
					lPgUpRow = true;
					break;
			}
			switch ((uint)oEvent.KeyCode)
			{
				case VK_DOWN:
				case VK_NEXT:
				case VK_END:
					lPgDnRow = true;
					break;
			}

			if (oServer == null || !(lPgUpRow || lPgDnRow))
			{
				// NO SELECT CONTROL
				return base.OnKeyDown(oEvent);
			}

			// Suppresses the per-move selection in Skip, PageUp, PageDown, GoTop and GoBottom
			// while base.OnKeyDown moves the record. This handler does the selecting itself once
			// the move is done.
			lSuspendSelect = true;

			nRecNo = oServer.RecNo;
			lShift = Classmate_Gui.Functions.IsKeyPressed(VK_SHIFT);

			if (!lShift)
			{
				// If more than one record is currently selected or if the record being
				// unselected is not the same as the record being moved to, RePaint
				// Otherwise, DON'T REPAINT BECAUSE "THE CURRENT" RECORD STILL NEEDS TO BE SELECTED
				// REPAINT WILL BE HANDLED BELOW
				if (ALen(aSelected) != 1 || aSelected[0] != (__Usual)nRecNo)
				{
					Repaint();
				}

				// Unselect BEFORE change
				ASize(aSelected, 0);
			}

			base.OnKeyDown(oEvent);	// !!! Record change !!!

			if (lShift && lPgUpRow)
			{
				// alle selektieren vom Startpunkt bis zum eigentlichen Punkt
				// so we don't need any logic determine the previous records from the keypress (i.e. HOME, PGDn, UP, etc...) abd merely say:
				_SelectUntil(nRecNo, 1);
				Repaint();
			}
			else if (lShift && lPgDnRow)
			{
				_SelectUntil(nRecNo, -1);
				Repaint();
			}
			else
			{
				if (_SelectRecord(oServer.RecNo))
				{
					RepaintBoundingBox(CurrentCellBoundingBox);
				}
			}
			UpdateWindow();

			lSuspendSelect = false;

			base._FireEvent(SelectionChangedEvent, new cDataBrowserCellSelectionChangeEvent(new __Usual[] { new __Usual(this) }));
			return 0;
		}

		public override int OnMouseButtonDown(cMouseEvent oEvent)
		{
			bool lCtrlKey = false, lShiftKey = false;

			int nSuperResult, nRecNo, nOriginalRow;

			if (oServer == null)
			{
				// NO SELECT CONTROL
				return base.OnMouseButtonDown(oEvent);
			}

			// Suppresses the per-move selection for the same reason as in OnKeyDown, while the
			// base handler moves to the clicked row.
			lSuspendSelect = true;

			nOriginalRow = nCurrentRow;
			nRecNo = oServer.RecNo;

			lCtrlKey = Classmate_Gui.Functions.IsKeyPressed(VK_CONTROL);
			lShiftKey = Classmate_Gui.Functions.IsKeyPressed(VK_SHIFT);

			if (!lCtrlKey && !lShiftKey)
			{
				// If more than one record is currently selected or if the record being
				// unselected is not the same as the record being moved to, RePaint
				// DON'T REPAINT BECAUSE "THE CURRENT" RECORD STILL NEEDS TO BE SELECTED
				// REPAINT WILL BE HANDLED BELOW
				if (ALen(aSelected) != 1 || aSelected[0] != (__Usual)nRecNo)
				{
					Repaint();
				}
				// Unselect BEFORE record Change
				ASize(aSelected, 0);
			}

			nSuperResult = base.OnMouseButtonDown(oEvent);
			// Record Change!!!

			if (lCtrlKey)
			{
				if (ToggleSelection(oServer.RecNo))
				{
					RepaintBoundingBox(CurrentCellBoundingBox);
				}
			}
			else if (lShiftKey)
			{
				// A click below the original row means the cursor moved down, so the walk goes
				// backward (-1) to the original record. A Shift-click on the same row selects
				// nothing new.
				if (nCurrentRow > nOriginalRow)
				{
					// alle selektieren vom Startpunkt bis zum eigentlichen Punkt
					// so we don't need any logic determine the previous records from the keypress (i.e. HOME, PGDn) and merely say:
					if (_SelectUntil(nRecNo, -1))
					{
						Repaint();
					}
				}
				else if (nCurrentRow < nOriginalRow)
				{
					if (_SelectUntil(nRecNo, 1))
					{
						Repaint();
					}
				}
			}
			else
			{
				if (_SelectRecord(oServer.RecNo))
				{
					RepaintBoundingBox(CurrentCellBoundingBox);
				}
			}
			UpdateWindow();

			lSuspendSelect = false;

			base._FireEvent(SelectionChangedEvent, new cDataBrowserCellSelectionChangeEvent(new __Usual[] { new __Usual(this) }));

			return nSuperResult;
		}

		public override int OnScrollBarChange(cScrollBarChangeEvent oEvent)
		{
			int nRecNo, nResult;
			bool lShift;
			// Only vertical scrolling changes records. The end-of-scroll notification is passed on
			// without touching the selection.
			if (oServer == null || !oEvent.IsVerticalScroll || oEvent.Type == SB_ENDSCROLL)
			{
				return base.OnScrollBarChange(oEvent);
			}

			lSuspendSelect = true;

			nRecNo = oServer.RecNo;
			lShift = Classmate_Gui.Functions.IsKeyPressed(VK_SHIFT);

			// A lone selection that is just the current row follows the cursor. A larger selection
			// survives scrolling without Shift.
			if (!lShift && ALen(aSelected) == 1 && aSelected[0] == (__Usual)nRecNo)
			{
				ASize(aSelected, 0);
			}

			nResult = base.OnScrollBarChange(oEvent); // !!! POSSIBLE RECORD CHANGE !!!

			if (lShift || ALen(aSelected) == 0)
			{
				if (_SelectRecord(oServer.RecNo))
				{
					RepaintBoundingBox(CurrentCellBoundingBox);
				}
				UpdateWindow();

				base._FireEvent(SelectionChangedEvent, new cDataBrowserCellSelectionChangeEvent(new __Usual[] { new __Usual(this) }));
			}

			lSuspendSelect = false;

			return nResult;
		}

		public override bool PageDown()
		{
			bool lRet = base.PageDown();

			if (lRet)
			{
				if (!lSuspendSelect)
				{
					_SelectRecord(oServer.RecNo);
					base._FireEvent(SelectionChangedEvent, new cDataBrowserCellSelectionChangeEvent(new __Usual[] { new __Usual(this) }));
				}
			}
			return lRet;
		}

		public override bool PageUp()
		{
			bool lRet = base.PageUp();

			if (lRet)
			{
				if (!lSuspendSelect)
				{
					_SelectRecord(oServer.RecNo);
					base._FireEvent(SelectionChangedEvent, new cDataBrowserCellSelectionChangeEvent(new __Usual[] { new __Usual(this) }));
				}
			}
			return lRet;
		}

		public override bool Refresh()
		{
			// Records may have changed, so the selection is cleared before reloading and then
			// reset to the current record only.
			ASize(aSelected, 0);
			bool lRet = base.Refresh();
			if (lRet)
			{
				if ((oServer != null) && _SelectRecord(oServer.RecNo))
				{
					RepaintBoundingBox(CurrentCellBoundingBox);
					base._FireEvent(SelectionChangedEvent, new cDataBrowserCellSelectionChangeEvent(new __Usual[] { new __Usual(this) }));
				}
			}
			return lRet;
		}

		public virtual void SelectAll()
		{
			// Starts at -1 because the first pass also counts the starting record. The skip back
			// of nRecCount then lands on the starting record again.
			int nRecCount = -1;

			if (oServer == null)
			{
				return;
			}

			while (!oServer.Bof)
			{
				nRecCount++;
				_SelectRecord(oServer.RecNo);
				oServer.Skip(-1);
			}
			if (nRecCount > 0)
			{
				oServer.Skip(nRecCount);
			}
			nRecCount = 0;

			// The starting record is visited again here, and _SelectRecord ignores the duplicate.
			// Skipping back by the count restores the original position.
			while (!oServer.Eof)
			{
				nRecCount++;
				_SelectRecord(oServer.RecNo);
				oServer.Skip(+1);
			}
			if (nRecCount > 0)
			{
				oServer.Skip(-nRecCount);
			}

			Repaint();
			base._FireEvent(SelectionChangedEvent, new cDataBrowserCellSelectionChangeEvent(new __Usual[] { new __Usual(this) }));
		}

		public override bool Skip(int nSkip)
		{
			bool lRet = base.Skip(nSkip);
			if (lRet)
			{
				if (!lSuspendSelect)
				{
					_SelectRecord(oServer.RecNo);
					base._FireEvent(SelectionChangedEvent, new cDataBrowserCellSelectionChangeEvent(new __Usual[] { new __Usual(this) }));
				}
			}
			return lRet;
		}

		public virtual bool ToggleSelection(int nRecNo)
		{
			uint nPos = 0;
			if (nRecNo < 1)
			{
				// Not a valid record number
				return false;
			}

			// AScan is linear and does not need the sorted order. Removing an entry keeps the
			// remaining entries sorted.
			nPos = AScan(aSelected, (__Usual)nRecNo);

			if (nPos > 0)
			{
				ADel(aSelected, nPos);
				ASize(aSelected, ALen(aSelected) - 1);
			}
			else
			{
				_SelectRecord(nRecNo);
			}

			if (!lSuspendSelect) base._FireEvent(SelectionChangedEvent, new cDataBrowserCellSelectionChangeEvent(new __Usual[] { new __Usual(this) }));
			return true;
		}
	}

	#pragma warning restore 1591
}
