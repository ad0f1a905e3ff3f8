/*
 * Exercises the frame, progress bar, scroll bar and slider controls on a window whose cOwner
 * subclass records scroll bar and slider change events. Each test sets control properties and then
 * checks the values twice: once through the properties and once through the raw window messages or
 * the owner's event list. The frame test instead reads the GDI calls logged in GdiLog, which it
 * clears right before forcing a repaint.
 */
using System;
using System.Collections.Generic;
using Classmate;
using VOWin32APILibrary;
using XSharp;
using static VOWin32APILibrary.Functions;

namespace Classmate.Tests
{
	public unsafe class ControlTests
	{
		/// <summary>
		/// xUnit creates a new instance for every test, so the simulated user state is reset before
		/// each one.
		/// </summary>
		public ControlTests() => User.Reset();

		/// <summary>The program's window: keeps the scroll bar and slider events it gets.</summary>
		public class cOwner : cSDI
		{
			public List<cEvent> aEvents = new List<cEvent>();
			public cOwner() : base(__Usual._NIL) { }
			/// <summary>
			/// Scroll bar changes are recorded and then passed on to the base handler. Slider
			/// changes are only recorded and answer 0.
			/// </summary>
			public override int OnScrollBarChange(cScrollBarChangeEvent oEvent) { aEvents.Add(oEvent); return base.OnScrollBarChange(oEvent); }
			public override int OnSliderChange(cSliderChangeEvent oEvent) { aEvents.Add(oEvent); return 0; }
		}

		[Fact]
		public void FrameControlPaintsItsBordersWithSystemColourPens()
		{
			cOwner oWin = new cOwner();
			oWin.Show(SW_SHOWNORMAL);
			cFrameControl oFrame = new cFrameControl(oWin, 40, new cPoint(10, 10), new cDimension(100, 60));
			oFrame.OuterBorderWidth = 2;
			oFrame.OuterBorderStyle = 1;
			oFrame.GapWidth = 3;
			oFrame.InnerBorderWidth = 1;
			// Emptying the log here makes PenColors and the LineTo count reflect this repaint
			// alone.
			GdiLog.Clear();
			oFrame.Repaint();
			// Forces any pending paint to run now, so the log is filled before the asserts read
			// it.
			oFrame.UpdateWindow();
			Assert.Equal(new[] { GetSysColor(20 /* COLOR_BTNHIGHLIGHT */), GetSysColor(16 /* COLOR_BTNSHADOW */) }, GdiLog.PenColors);
			// Raised outer border: the black line (2 lines) and one ring (4); sunken inner ring (4).
			Assert.Equal(10, GdiLog.Count("LineTo"));
		}

		[Fact]
		public void ProgressBarKeepsItsPositionInItsRange()
		{
			cOwner oWin = new cOwner();
			cProgressBar oBar = new cProgressBar(oWin, 41, new cPoint(10, 10), new cDimension(200, 20));
			oBar.Range = new cRange(10, 50);
			// A position outside the range is clamped: 60 in the range 10..50 becomes 50, both in
			// the property and in the control itself.
			oBar.Position = 60;
			Assert.Equal(50, oBar.Position);
			Assert.Equal(50, oBar.SendMessage(PBM_GETPOS, 0, 0));
			// Narrowing the range to 0..20 pulls the stored 50 down to 20. PBM_GETRANGE with
			// wParam 0 answers the high limit, also 20.
			oBar.Range = new cRange(0, 20);
			Assert.Equal(20, oBar.SendMessage(PBM_GETPOS, 0, 0));
			Assert.Equal(20, oBar.SendMessage(PBM_GETRANGE, 0, 0));
			oBar.Position = 0;
			// The compound assignment reads Position and writes back 0 + 5, so the getter must
			// report the live value.
			oBar.Position += 5;
			Assert.Equal(5, oBar.SendMessage(PBM_GETPOS, 0, 0));
		}

		[Fact]
		public void ScrollBarKeepsRangePagePositionAndReportsChanges()
		{
			cOwner oWin = new cOwner();
			cHorizontalScrollBar oBar = new cHorizontalScrollBar(oWin, 50, new cPoint(10, 10), new cDimension(200, 16));
			oBar.Range = new cRange(0, 100);
			oBar.PageSize = 10;
			oBar.Position = 40;
			Assert.Equal((0, 100, 10, 40), (oBar.Range.Min, oBar.Range.Max, oBar.PageSize, oBar.Position));
			// Right arrow steps one line from 40 to 41, and the owner's event carries the same
			// ToPosition.
			oBar.SendMessage(WM_KEYDOWN, VK_RIGHT, 0);
			Assert.Equal(41, ((cScrollBarChangeEvent)oWin.aEvents[0]).ToPosition);
			Assert.Equal(41, oBar.Position);
			// End goes to the last position a full page can start at: max 100 minus page 10 plus 1
			// gives 91.
			oBar.SendMessage(WM_KEYDOWN, VK_END, 0);
			Assert.Equal(91, oBar.Position);
			oBar.Enabled = false;
			Assert.False(oBar.Enabled);
			oBar.Enabled = true;
			Assert.True(oBar.Enabled);
		}

		[Fact]
		public void HorizontalSliderKeepsItsValuesAndReportsChanges()
		{
			cOwner oWin = new cOwner();
			cHorizontalSlider oSlider = new cHorizontalSlider(oWin, 60, new cPoint(10, 10), new cDimension(200, 30));
			oSlider.Range = new cRange(0, 10);
			oSlider.Position = 0;
			oSlider.Selection = new cSelection(2, 7);
			Assert.Equal((0, 10, 0), (oSlider.Range.Min, oSlider.Range.Max, oSlider.Position));
			Assert.Equal((2, 7), (oSlider.Selection.Start, oSlider.Selection.Finish));
			cBoundingBox oChannel = oSlider.ChannelBoundingBox, oThumb = oSlider.ThumbBoundingBox;
			// The channel spans most of the 200-pixel control, and at position 0 the thumb sits
			// near its left end.
			Assert.True(oChannel.Width > 150 && oThumb.Left < oChannel.Left + 5, "channel across the control, thumb at its start");
			oSlider.Position = 10;
			Assert.True(oSlider.ThumbBoundingBox.Right > oChannel.Right - 5, "thumb at the end");
			oSlider.Position = 4;
			// Right arrow moves the slider one step from 4 to 5. The event names the slider itself
			// as its Control.
			oSlider.SendMessage(WM_KEYDOWN, VK_RIGHT, 0);
			Assert.Equal(5, oSlider.Position);
			Assert.Same(oSlider, ((cSliderChangeEvent)oWin.aEvents[0]).Control);
		}
	}
}
