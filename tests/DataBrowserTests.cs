/*
 * Drives a multi-select data browser over a ten-record in-memory server with simulated clicks and
 * keys, checking which record numbers end up selected. Open builds the owner window and the
 * browser, then attaches the table. Once runs a single action with modifier keys held, asserts
 * that the owner counted exactly one cell selection change, and returns the browser's Selected
 * array as ints. Click and Key turn a row index or a virtual key into a message sent straight to
 * the browser's window.
 */
using System;
using System.Linq;
using Classmate;
using VOWin32APILibrary;
using XSharp;
using static VOWin32APILibrary.Functions;

namespace Classmate.Tests
{
	public unsafe class DataBrowserTests
	{
		public DataBrowserTests() => User.Reset();

		/// <summary>The program's server: ten records, xBase Bof/Eof rules.</summary>
		private class cTable : cDataServer
		{
			/// <summary>
			/// Ranges over 1..11, where 11 is the position past the last record.
			/// </summary>
			public int nRec = 1;
			private bool lBof, lEof;
			public override int RecNo => nRec;
			public override bool Bof => lBof;
			public override bool Eof => lEof;
			/// <summary>
			/// Moves first, then sets Bof or Eof from where the move landed, then clamps. For
			/// example, Skip(3) from 10 gives 13, so Eof is set and nRec becomes 11; Skip(-5) from
			/// 3 gives -2, so Bof is set and nRec becomes 1.
			/// </summary>
			public override bool Skip(int n)
			{
				nRec += n;
				lBof = nRec < 1;
				lEof = nRec > 10;
				nRec = Math.Clamp(nRec, 1, 11);
				return true;
			}
			/// <summary>
			/// Both go through Skip, so the Bof and Eof flags are recomputed (and cleared) on every
			/// jump.
			/// </summary>
			public override bool GoTop() => Skip(1 - nRec);
			public override bool GoBottom() => Skip(10 - nRec);
		}

		public class cOwner : cWindow
		{
			public int nEvents;
			public cOwner() => _CreateWindow("BrowserOwner", 0, "Owner", WS_OVERLAPPEDWINDOW | WS_VISIBLE, 0, 0, 400, 300, null, null);
			/// <summary>
			/// Each call counts one event; Once compares the count before and after an action.
			/// </summary>
			public void OnCellSelectionChange(cDataBrowserCellSelectionChangeEvent oEvent) => nEvents++;
		}

		private cOwner oOwner;
		private cMultiSelectDataBrowser oBrowser;
		private cTable oTable = new cTable();

		/// <summary>A browser of five rows over the table, on record nRec.</summary>
		private int[] Open(int nRec)
		{
			oOwner = new cOwner();
			oBrowser = new cMultiSelectDataBrowser();
			oBrowser.Create(oOwner, 100, new cPoint(0, 0), new cDimension(200, 100));
			oTable.nRec = nRec;
			// Attaching the table must itself raise one selection event and select the current
			// record.
			return Once(() => oBrowser.Use(oTable));
		}

		/// <summary>Does what the user does with the keys held, checks that it raised one event and returns the selection.</summary>
		private int[] Once(Action a, params int[] aKeys)
		{
			int n = oOwner.nEvents;
			// Keys are held only around the action, so Shift or Ctrl affects that action alone.
			foreach (int k in aKeys)
				User.SetKeyState(k, true);
			a();
			foreach (int k in aKeys)
				User.SetKeyState(k, false);
			Assert.Equal(n + 1, oOwner.nEvents);
			__Array aSel = oBrowser.Selected;
			return Enumerable.Range(0, (int)oBrowser.SelectedItems).Select(i => (int)aSel[i]).ToArray();
		}

		/// <summary>
		/// Builds an __Array holding the ints in the given order, for assigning to Selected.
		/// </summary>
		private static __Array Array(params int[] a)
		{
			__Array aNew = __Array.__ArrayNew(a.Length);
			for (int i = 0; i < a.Length; i++)
				aNew[i] = a[i];
			return aNew;
		}

		/// <summary>
		/// lParam packs y in the high word and x in the low word: row 2 clicks at x 5, y 45, which
		/// is 5 pixels into the third 20-pixel band.
		/// </summary>
		private Action Click(int nRow) => () => SendMessage((void*)oBrowser.hWnd, WM_LBUTTONDOWN, 0, (nRow * 20 + 5) << 16 | 5);
		private Action Key(int nKey) => () => SendMessage((void*)oBrowser.hWnd, WM_KEYDOWN, (uint)nKey, 0);

		[Fact]
		public void ClicksAndKeysSelectRecords()
		{
			// With the browser opened on record 1, row 2 then shows record 3.
			Assert.Equal(new[] { 1 }, Open(1));
			Assert.Equal(new[] { 3 }, Once(Click(2)));
			// Ctrl toggles a single row: clicking row 4 adds record 5, and Ctrl-clicking row 2
			// again removes record 3.
			Assert.Equal(new[] { 3, 5 }, Once(Click(4), VK_CONTROL));
			Assert.Equal(new[] { 5 }, Once(Click(2), VK_CONTROL));
			// Shift extends the selection from the anchor, record 3, to the clicked record 5.
			Assert.Equal(new[] { 3, 4, 5 }, Once(Click(4), VK_SHIFT));
			Assert.Equal(new[] { 3, 4, 5, 6 }, Once(Key(VK_DOWN), VK_SHIFT));
			Assert.Equal(new[] { 10 }, Once(Key(VK_END)));
			// Page Up from record 10 moves five rows to record 5, and with Shift held everything
			// in between is selected.
			Assert.Equal(new[] { 5, 6, 7, 8, 9, 10 }, Once(Key(VK_PRIOR), VK_SHIFT));
			Assert.Equal(6u, oBrowser.SelectedItems);
			Assert.True(oBrowser.IsSelected(5) && oBrowser.IsSelected(10) && !oBrowser.IsSelected(4));
			// Records assigned in any order are read back sorted.
			Assert.Equal(new[] { 2, 5, 8 }, Once(() => oBrowser.Selected = Array(8, 2, 5)));
			Assert.True(oBrowser.IsSelected(8) && !oBrowser.IsSelected(3));
			Assert.Equal(Enumerable.Range(1, 10), Once(oBrowser.SelectAll));
			Assert.Equal(5, oTable.RecNo);
			Assert.Empty(Once(oBrowser.ClearSelection));
			// The multi-select browser keeps row selection on even when told to turn it off.
			oBrowser.RowSelect = false;
			Assert.True(oBrowser.RowSelect);
		}

		[Fact]
		public void RangesAndRowsHoldAtTheEndsOfTheTable()
		{
			Assert.Equal(new[] { 3 }, Open(3));
			Assert.Equal(new[] { 1, 2, 3 }, Once(Key(VK_HOME), VK_SHIFT));
			Assert.Equal(new[] { 5 }, Once(Click(4)));
			Assert.Equal(new[] { 2, 3, 4, 5 }, Once(Click(1), VK_SHIFT));
			// At the top of the table, Shift+Up cannot extend any further, yet each press still
			// raises one event.
			Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Once(Key(VK_UP), VK_SHIFT));
			Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Once(Key(VK_UP), VK_SHIFT));
			Assert.Equal(new[] { 1 }, Once(Click(0)));
			Assert.Equal(10, Once(oBrowser.SelectAll).Length);
			Assert.Equal(1, oTable.RecNo);
			Assert.Equal(new[] { 10 }, Once(Key(VK_END)));
			// At the bottom, Shift+Down selects nothing past record 10.
			Assert.Equal(new[] { 10 }, Once(Key(VK_DOWN), VK_SHIFT));
			Once(oBrowser.SelectAll);
			Assert.Equal(10, oTable.RecNo);
			// After SelectAll from the end, row 2 shows record 8, so the five visible rows hold
			// records 6 to 10.
			Assert.Equal(new[] { 8 }, Once(Click(2)));
			Assert.False(oBrowser.IsSelected(7) || oBrowser.IsSelected(9));
		}
	}
}
