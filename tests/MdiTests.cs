/*
 * Exercises MDI shell and child windows. It checks that an active child's menu, toolbar and
 * accelerators take over from the shell's, and that commands reach the DoIt method named by menu
 * and toolbar items. It also checks that the client area is laid out between the toolbar, the
 * status bar and any in-place border space. Further tests cover arrangements, closing with a child
 * that refuses, and a designed child that scrolls to a focused control. Key fakes Ctrl plus a key
 * through the shell's message preprocessing.
 */
using System;
using Classmate;
using VOWin32APILibrary;
using VO;
using XSharp;
using static VOWin32APILibrary.Functions;

namespace Classmate.Tests
{
	public unsafe class MdiTests
	{
		public MdiTests() => User.Reset();

		/// <summary>Counts DoIt calls; OnClose answers nClose unless it is 0.</summary>
		private class cDoc : cMDIChild
		{
			public int nDone, nClose;
			public cDoc(cMDIShell o) : base(o) { }
			public void DoIt() => nDone++;
			/// <summary>
			/// Any nonzero nClose is answered instead of the base reply; the close test uses 1 to
			/// keep the child open.
			/// </summary>
			public override int OnClose(cEvent e) => nClose != 0 ? nClose : base.OnClose(e);
		}

		private static cMenu NewMenu(uint nID, string cDescription)
		{
			cMenu oMenu = new cMenu(), oPopup = new cMenu();
			// The menu ID is what WM_COMMAND carries, and symCommand names the method the command
			// runs.
			oPopup.AppendItem(new cMenuItem { Caption = "Do", Description = cDescription, MenuID = nID, symCommand = "DoIt" });
			oMenu.AppendItem(new cMenuItem { Caption = "File", ChildMenu = oPopup });
			return oMenu;
		}

		private static cToolbar NewBar(cWindow oOwner)
		{
			cToolbar oBar = new cToolbar(oOwner);
			oBar.AddItem(new cToolBarItem { MenuID = 232, ButtonState = 4, symCommand = "DoIt" });
			return oBar;
		}

		private static bool Key(cMDIShell oShell, int nKey)
		{
			// Ctrl is left down here; the User.Reset in the constructor clears it for the next
			// test.
			User.SetKeyState(VK_CONTROL, true);
			_winMSG m = new _winMSG { hwnd = oShell.Handle(), message = WM_KEYDOWN, wParam = (uint)nKey };
			// Returns whether the shell's preprocessing took the message.
			return oShell._PreProcessMessage(&m);
		}

		[Fact]
		public void ActiveChildTakesOverMenuToolbarAndCommands()
		{
			cMDIShell oShell = new cMDIShell();
			cMenu oShellMenu = NewMenu(230, "Shell"), oDocMenu = NewMenu(231, "Doc item");
			oShell.Menu = oShellMenu;
			oShell.ToolBar = NewBar(oShell);
			oShell.StatusBar = new cStatusBar(oShell);
			oShell.Show(SW_SHOWNORMAL);
			string Client()
			{
				_winRECT r;
				// The rectangle of the window from Handle(4) is mapped into shell coordinates so
				// it can be compared with CanvasArea.
				GetWindowRect(oShell.Handle(4), &r);
				MapWindowPoints(null, oShell.Handle(), (_winPOINT*)&r, 2);
				return $"{r.left},{r.top},{r.right},{r.bottom}";
			}
			cBoundingBox oCanvas = oShell.CanvasArea;
			string cClient = $"{oCanvas.Left},{oCanvas.Top},{oCanvas.Right},{oCanvas.Bottom}";
			Assert.Equal(cClient, Client()); // below the toolbar, above the status bar
			_winRECT sBorder = new _winRECT { top = 30 };
			oShell.OnIOleInPlaceUIWindow_SetBorderSpace(&sBorder); // the object's tools replace the shell's toolbar
			// Border space with top 30 moves the client's top to 30.
			Assert.Equal($"{oCanvas.Left},30,{oCanvas.Right},{oCanvas.Bottom}", Client());
			// A null border returns the layout to the toolbar and status bar.
			oShell.OnIOleInPlaceUIWindow_SetBorderSpace(null);
			Assert.Equal(cClient, Client());
			cDoc o1 = new cDoc(oShell);
			o1.ToolBar = NewBar(o1);
			Assert.True(o1.ToolBar.IsVisible() && !oShell.ToolBar.IsVisible()); // the active child's bar alone
			Assert.StartsWith($"{oCanvas.Left},{o1.ToolBar.WindowArea.Bottom},", Client());
			cDoc o2 = new cDoc(oShell);
			Assert.Same(o2, oShell.GetActiveMDIChild());
			Assert.True(oShell.ToolBar.IsVisible() && !o1.ToolBar.IsVisible());
			oShell.SetActiveMDIChild(o1);
			Assert.Same(o1, oShell.GetActiveMDIChild());
			Assert.Same(o1, __Usual.ToObject(oShell.MDIChildren[0]));
			Assert.Equal(2u, XSharp.RT.Functions.ALen(oShell.MDIChildren));
			Assert.True(o1.ToolBar.IsVisible() && !oShell.ToolBar.IsVisible());
			Assert.StartsWith($"{oCanvas.Left},{o1.ToolBar.WindowArea.Bottom},", Client());
			Assert.True(GetMenu(oShell.Handle()) == oShellMenu.Handle());
			o1.Menu = oDocMenu;
			Assert.True(GetMenu(oShell.Handle()) == oDocMenu.Handle());

			// 0x011F is WM_MENUSELECT: selecting item 231 shows its description in the status bar.
			oShell.SendMessage(0x011F, 231, (int)(long)oDocMenu.Handle());
			Assert.Equal("Doc item", oShell.StatusBar.Caption);
			oShell.SendMessage(WM_COMMAND, 231, 0);
			SendMessage(o1.ToolBar.Handle(), WM_LBUTTONUP, 0, 5);
			oShell.Accelerator = new cAccelerator(new cResourceID(240));
			Assert.True(Key(oShell, 0x44));     // Ctrl+D: the shell's table, the child (with a menu) has none
			o1.Accelerator = new cAccelerator(new cResourceID(240));
			Assert.True(Key(oShell, 0x44));
			// The four calls to DoIt come from the menu command, the toolbar click and the two
			// Ctrl+D accelerators.
			Assert.Equal(4, o1.nDone);

			Assert.True(Key(oShell, 0x75));     // Ctrl+F6
			Assert.Same(o2, oShell.GetActiveMDIChild());
			// o2 has no menu, so activating it brings back the shell's menu.
			Assert.True(GetMenu(oShell.Handle()) == oShellMenu.Handle());
			Assert.True(Key(oShell, 0x73));     // Ctrl+F4
			// After Ctrl+F4 acts on o2, o1 becomes active again.
			Assert.Same(o1, oShell.GetActiveMDIChild());
			oShell.CloseAllChildren();
			Assert.Equal(0u, XSharp.RT.Functions.ALen(oShell.MDIChildren));
			Assert.True(GetMenu(oShell.Handle()) == oShellMenu.Handle());
		}

		[Fact]
		public void ArrangementsReachTheClient()
		{
			cMDIShell oShell = new cMDIShell();
			cDoc o1 = new cDoc(oShell), o2 = new cDoc(oShell);
			_winRECT r;
			GetClientRect(oShell.Handle(4), &r);
			Assert.True(oShell.CascadeChildWindows(0));
			// Cascading offsets the second child 26 pixels from the first.
			Assert.Equal(26, o2.WindowArea.Left);
			Assert.Equal(0, o1.WindowArea.Top);
			Assert.True(oShell.TileChildWindows(1));
			// Tiling with 1 stacks the two children, each spanning the full width, and puts o1 in
			// the lower half.
			Assert.Equal(r.bottom / 2, o1.WindowArea.Top);
			Assert.Equal(r.right, o1.WindowArea.Width);
			ShowWindow(o1.Handle(), SW_MINIMIZE);
			Assert.True(oShell.ArrangeIcons());
			// Arranged icons sit along the bottom of the client.
			Assert.Equal(r.bottom, o1.WindowArea.Bottom);
		}

		[Fact]
		public void ClosingTheShellAsksEachChild()
		{
			cMDIShell oShell = new cMDIShell();
			cDoc o1 = new cDoc(oShell) { nClose = 1 }, o2 = new cDoc(oShell);
			// o1 refuses with 1, so the shell and o1 stay open while o2 closes.
			oShell.SendMessage(WM_CLOSE, 0, 0);
			Assert.True(IsWindow(oShell.Handle()) && IsWindow(o1.Handle()));
			Assert.False(IsWindow(o2.Handle()));
			o1.nClose = 0;
			oShell.SendMessage(WM_CLOSE, 0, 0);
			Assert.False(IsWindow(oShell.Handle()));
			_winMSG m;
			// Flag 1 removes the message, and the WM_QUIT found shows that closing the shell ends
			// the message loop.
			Assert.True(PeekMessage(&m, null, 0, 0, 1) && m.message == WM_QUIT);
		}

		[Fact]
		public void DesignedChildScrollsItsControls()
		{
			cMDIShell oShell = new cMDIShell();
			cDesignedMDIChild oChild = new cDesignedMDIChild(oShell, 220);
			Assert.Equal("Designed 220", oChild.Caption);
			Assert.Equal(0x5300 + 222, oChild.SendMessage(WM_SYSCOMMAND, SC_KEYMENU, 0));
			oChild.Size = new cDimension(300, 200);
			// A size smaller than the designed form gives both scroll bars a positive range.
			Assert.True(oChild.oWinVerScrollBar.Range.Max > 0 && oChild.oWinHorScrollBar.Range.Max > 0);
			cCheckBox oFar = new cCheckBox(oChild, 224);
			cBoundingBox oCanvas = oChild.CanvasArea;
			Assert.True(oFar.WindowArea.Bottom > oCanvas.Bottom);
			// Giving focus to the control scrolls the form until it lies wholly inside the canvas.
			oFar.SetFocus();
			Assert.True(oFar.WindowArea.Bottom <= oCanvas.Bottom && oFar.WindowArea.Right <= oCanvas.Right);
		}
	}
}
