/*
 * Sends button and mouse messages to push buttons, check boxes, radio buttons and speed buttons,
 * then checks what reaches the owning window: the method named by InvokeMethod, OnControlClick
 * with the control's handle, or a focus change. A shared cOwner records each of these in order, so
 * the assertions can compare exact sequences.
 */
using System;
using System.Collections.Generic;
using Classmate;
using VOWin32APILibrary;
using XSharp;
using static VOWin32APILibrary.Functions;

namespace Classmate.Tests
{
	public unsafe class ButtonTests
	{
		/// <summary>
		/// xUnit builds a new instance for each [Fact], so User.Reset() runs before every test.
		/// </summary>
		public ButtonTests() => User.Reset();

		/// <summary>The program's window: counts saves, clicks and control focus changes.</summary>
		public class cOwner : cSDI
		{
			public int nSaved;
			public List<IntPtr> aClicked = new List<IntPtr>();
			public List<bool> aFocus = new List<bool>();
			public cOwner() : base(__Usual._NIL) { }
			public void Save() => nSaved++;
			public override int OnControlClick(cControlClickEvent oEvent) { aClicked.Add((IntPtr)oEvent.Control.Handle()); return 0; }
			public override int OnControlFocusChange(cControlFocusChangeEvent oEvent) { aFocus.Add(oEvent.GotFocus); return 0; }
		}

		[Fact]
		public void PushButtonClickCallsTheInvokeMethodOrOnControlClick()
		{
			cOwner oWin = new cOwner();
			cPushButton oSave = new cPushButton(oWin, 10, new cPoint(10, 10), new cDimension(80, 24), "Save");
			cPushButton oOther = new cPushButton(oWin, 11, new cPoint(10, 40), new cDimension(80, 24), "Other");
			// With InvokeMethod set, the click calls oWin.Save() instead of OnControlClick, which
			// is why aClicked stays empty below.
			oSave.InvokeMethod = "Save";
			oSave.SendMessage(BM_CLICK, 0, 0);
			Assert.Equal(1, oWin.nSaved);
			Assert.Empty(oWin.aClicked);
			Assert.True(oSave.Modified);
			Assert.Equal(new[] { true }, oWin.aFocus);
			oOther.SendMessage(BM_CLICK, 0, 0);
			Assert.Equal(new[] { oOther.hWnd }, oWin.aClicked);
			// Clicking oOther moves the focus, so after oSave's first true comes oSave losing it
			// (false) and oOther gaining it (true).
			Assert.Equal(new[] { true, false, true }, oWin.aFocus);
			Assert.True(oOther.Modified);

			// A 16 x 16, 24-bit bitmap with no initial bits; assigning it must set BS_BITMAP
			// without BS_ICON and give the control the handle that BM_GETIMAGE reads back.
			oSave.Bitmap = new cBitmap((IntPtr)CreateBitmap(16, 16, 1, 24, null));
			Assert.Equal((uint)BS_BITMAP, oSave.WindowStyle & (uint)(BS_BITMAP | BS_ICON));
			Assert.Equal((IntPtr)((cBitmap)oSave.Image).Handle(), (IntPtr)oSave.SendMessage(BM_GETIMAGE, IMAGE_BITMAP, 0));
			cIcon oIcon = new cIcon(__Usual._NIL, (IntPtr)LoadIcon(null, (IntPtr)32512));
			oSave.Icon = oIcon;
			Assert.Equal((uint)BS_ICON, oSave.WindowStyle & (uint)(BS_BITMAP | BS_ICON));
			Assert.Equal((IntPtr)oIcon.Handle(), (IntPtr)oSave.SendMessage(BM_GETIMAGE, IMAGE_ICON, 0));
		}

		[Fact]
		public void CheckBoxAndRadioButtonReadBackTheirState()
		{
			cOwner oWin = new cOwner();
			cCheckBox oCheck = new cCheckBox(oWin, 20, new cPoint(10, 10), new cDimension(80, 20), "Check");
			cRadioButton oRadio = new cRadioButton(oWin, 21, new cPoint(10, 40), new cDimension(80, 20), "Radio");
			oCheck.Checked = true;
			oRadio.Pressed = true;
			Assert.True(oCheck.Checked && oRadio.Pressed && oRadio.Checked);
			// On a radio button Pressed is the same state as Checked, so clearing it reads back as
			// false.
			oRadio.Pressed = false;
			Assert.False(oRadio.Pressed);
			// No InvokeMethod is set, so clicking the checked box unchecks it and reaches
			// OnControlClick with its handle.
			oCheck.SendMessage(BM_CLICK, 0, 0);
			Assert.False(oCheck.Checked);
			Assert.Equal(new[] { oCheck.hWnd }, oWin.aClicked);
		}

		[Fact]
		public void SpeedButtonIsPressedAndReleasedByTheMouse()
		{
			cOwner oWin = new cOwner();
			cSpeedButton oSpeed = new cSpeedButton(oWin, 30, new cPoint(10, 10), new cDimension(24, 24), "S");
			// Button down at (5, 5), inside the 24 x 24 button, pushes it and captures the mouse.
			oSpeed.SendMessage(WM_LBUTTONDOWN, MK_LBUTTON, MAKELPARAM(5, 5));
			Assert.Equal(BST_PUSHED, oSpeed.SendMessage(BM_GETSTATE, 0, 0) & BST_PUSHED);
			Assert.Equal(oSpeed.hWnd, (IntPtr)GetCapture());
			oSpeed.SendMessage(WM_MOUSEMOVE, MK_LBUTTON, MAKELPARAM(50, 5));
			Assert.Equal(0, oSpeed.SendMessage(BM_GETSTATE, 0, 0) & BST_PUSHED);
			// Releasing at x = 50, outside the button, gives up the capture without a click.
			oSpeed.SendMessage(WM_LBUTTONUP, 0, MAKELPARAM(50, 5));
			Assert.Equal(IntPtr.Zero, (IntPtr)GetCapture());
			Assert.Empty(oWin.aClicked);
			// Down and up both inside count as one click, and the button ends unpushed.
			oSpeed.SendMessage(WM_LBUTTONDOWN, MK_LBUTTON, MAKELPARAM(5, 5));
			oSpeed.SendMessage(WM_LBUTTONUP, 0, MAKELPARAM(5, 5));
			Assert.Equal(0, oSpeed.SendMessage(BM_GETSTATE, 0, 0) & BST_PUSHED);
			Assert.Equal(new[] { oSpeed.hWnd }, oWin.aClicked);
		}
	}
}
