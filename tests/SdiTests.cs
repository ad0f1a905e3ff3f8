/*
 * Tests SDI windows: one restores the focused control after another window takes and gives back
 * activation, and a designed window built from a template sizes its canvas to its controls. It
 * adds scroll bars only when the window is smaller than that canvas and scrolls to keep the
 * focused control in view.
 */
using System;
using Classmate;
using VOWin32APILibrary;
using XSharp;
using static VOWin32APILibrary.Functions;

namespace Classmate.Tests
{
	public unsafe class SdiTests
	{
		public SdiTests() => User.Reset();

		[Fact]
		public void SdiFocusesAgainTheControlFocusedWhenItWasDeactivated()
		{
			cSDI oWin = new cSDI();
			cPushButton oFirst = new cPushButton(oWin, 101, new cPoint(10, 10), new cDimension(80, 24), "First");
			cPushButton oSecond = new cPushButton(oWin, 102, new cPoint(10, 40), new cDimension(80, 24), "Second");
			oWin.Show(SW_SHOWNORMAL);
			Assert.Equal(oFirst.hWnd, (IntPtr)GetFocus());
			oSecond.SetFocus();
			// The owned SDI takes activation, so oWin is deactivated while oSecond has the focus.
			new cSDI(oWin).Show(SW_SHOWNORMAL);
			Assert.NotEqual(oWin.hWnd, (IntPtr)GetActiveWindow());
			// Reactivating oWin focuses oSecond again rather than its first control.
			SetActiveWindow(oWin.Handle());
			Assert.Equal(oSecond.hWnd, (IntPtr)GetFocus());
		}

		[Fact]
		public void DesignedSdiLaysOutSizesAndScrollsItsControls()
		{
			cDesignedSDI oWin = new cDesignedSDI(__Usual._NIL, 100);
			cPushButton oTop = new cPushButton(oWin, 101);
			cPushButton oFar = new cPushButton(oWin, 102);
			// 8 point template units: x * 1.5, y * 1.625; the far button ends at 540, 429.
			Assert.Equal(540, oWin.CanvasArea.Width);
			Assert.Equal(429, oWin.CanvasArea.Height);
			Assert.Equal(0u, oWin.WindowStyle & (uint)(WS_HSCROLL | WS_VSCROLL));
			Assert.Equal(16, oTop.Origin.Y);

			oWin.Size = new cDimension(300, 250);
			Assert.Equal((uint)(WS_HSCROLL | WS_VSCROLL), oWin.WindowStyle & (uint)(WS_HSCROLL | WS_VSCROLL));
			// One line down moves every control up 24 pixels and sets the bar to 1.
			oWin.SendMessage(WM_VSCROLL, SB_LINEDOWN, 0);
			Assert.Equal(16 - 24, oTop.Origin.Y);
			Assert.Equal(1, oWin.oWinVerScrollBar.Position);

			// Focusing the far button scrolls the canvas until the button is fully in view.
			oFar.SetFocus();
			cBoundingBox oCanvas = oWin.CanvasArea, oBox = oFar.WindowArea;
			Assert.True(oBox.Right <= oCanvas.Right && oBox.Bottom <= oCanvas.Bottom, "the focused control is in view");
			Assert.True(oTop.Origin.Y < -8);

			// A window larger than the canvas drops both bars and puts the controls back at their
			// template positions.
			oWin.Size = new cDimension(700, 600);
			Assert.Equal(16, oTop.Origin.Y);
			Assert.Equal(0u, oWin.WindowStyle & (uint)(WS_HSCROLL | WS_VSCROLL));

			// The default button is the push button, not the check box placed before it.
			Assert.Equal((DC_HASDEFID << 16) + 112, new cDesignedSDI(__Usual._NIL, 110).SendMessage(DM_GETDEFID, 0, 0));
		}
	}
}
