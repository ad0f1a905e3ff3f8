/*
 * Drives a printer wrapper and its preview windows through a scripted print server that records
 * each callback and the page number the message dialog shows. A print runs Dialog and Start, then
 * Set, Header, Body and Footer for each page, and finally End. Preview tests send toolbar commands
 * and mouse, wheel and key messages, then read the toolbar's page label and the page's zoom and
 * scroll state. Unmanaged timer and window-procedure callbacks type into the go-to-page dialog and
 * observe the commands the control receives. Static fields carry data into those callbacks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Classmate;
using VOWin32APILibrary;
using XSharp;
using static VOWin32APILibrary.Functions;

namespace Classmate.Tests
{
	public unsafe class PrintTests
	{
		/// <summary>
		/// PrinterLog is cleared here so each test's document, page and abort counts start at zero.
		/// </summary>
		public PrintTests()
		{
			User.Reset();
			PrinterLog.Clear();
		}

		// Three pages (the count is left open: the body ends page 3); notes its calls and the page
		// number the message dialog shows; fOnPage is the user acting at PrintSetPage.
		private class cThreePages : cPrintServer
		{
			/// <summary>
			/// Set after construction, by NewServer or the test, because the printer needs the
			/// server first; the body draws on its device context.
			/// </summary>
			public cPrinter oPrinter;
			public List<string> aCalls = new List<string>();
			public List<string> aShown = new List<string>();
			public Action<int> fOnPage;
			/// <summary>
			/// The last page number passed to PrintSetPage, which the body prints and tests for the
			/// end.
			/// </summary>
			private int nPage;

			public override void OnPrintDlgShow() { aCalls.Add("Dialog"); }
			public override int PrintStart() { aCalls.Add("Start"); return -1; }
			/// <summary>
			/// fOnPage runs while a page is being set up, so a test can post messages to the dialog
			/// at a chosen page.
			/// </summary>
			public override int PrintSetPage(int nPageNo) { aCalls.Add("Set" + (nPage = nPageNo)); fOnPage?.Invoke(nPage); return -1; }
			public override int PrintPageHeader() { aCalls.Add("Header"); return -1; }
			public override int PrintPageFooter() { aCalls.Add("Footer"); return -1; }
			public override int PrintEnd() { aCalls.Add("End"); return -1; }
			public override int PrintPageBody()
			{
				aCalls.Add("Body");
				// "Page n" is six characters for pages 1 to 9, the length passed to TextOut.
				TextOut(oPrinter.DeviceContext, 0, 0, (IntPtr)XSharp.RT.Functions.StringAlloc("Page " + nPage), 6);
				// Reads control 103 of the message dialog, which the first test expects to hold
				// the current page number.
				aShown.Add(Text(GetDlgItem(GetActiveWindow(), 103)));
				// Returning -2 on page 3 ends the run; -1 goes on to the next page.
				return nPage == 3 ? -2 : -1;
			}
		}

		/// <summary>
		/// A printer whose Terminate can refuse, used to check that refusal keeps the preview open.
		/// </summary>
		private class cRefusingPrinter : cPrinter
		{
			public bool lRefuse;
			public cRefusingPrinter(cPrintServer oServer) : base(oServer) { }
			public override bool Terminate() => !lRefuse && base.Terminate();
		}

		/// <summary>
		/// Static because the unmanaged timer callback cannot capture a local.
		/// </summary>
		private static string cTyped;

		// The user types cTyped into the go-to-page dialog's edit and presses Go.
		[UnmanagedCallersOnly]
		private static void _TypePageNo(void* hWnd, uint nMsg, uint nId, uint nTime)
		{
			void* hDialog = GetActiveWindow();
			// The timer is killed first so it types only once.
			KillTimer(null, nId);
			SetWindowText(GetDlgItem(hDialog, 102), (IntPtr)XSharp.RT.Functions.StringAlloc(cTyped));
			// Sends the command a click on button 1 would send: id 1 with notification 0, and the
			// button's handle.
			SendMessage(hDialog, WM_COMMAND, 1u, (int)(long)GetDlgItem(hDialog, 1));
		}

		private static uint nCommand;
		/// <summary>
		/// The control's previous window procedure, saved so _NoteCommand can pass every message
		/// on.
		/// </summary>
		private static void* pControlProc;

		// Notes the command that reaches the preview control, then lets it work as before.
		[UnmanagedCallersOnly]
		private static int _NoteCommand(void* hWnd, uint nMsg, uint wParam, int lParam)
		{
			if (nMsg == WM_COMMAND)
				nCommand = wParam;
			return CallWindowProc(pControlProc, hWnd, nMsg, wParam, lParam);
		}

		private static string Text(void* hWnd)
		{
			// GetWindowText copies at most 255 characters plus the terminator into the 256-byte
			// buffer.
			IntPtr pBuffer = XSharp.RT.Functions.MemAlloc(256);
			GetWindowText(hWnd, pBuffer, 256);
			return Marshal.PtrToStringAnsi(pBuffer);
		}

		private static cThreePages NewServer(out cPrinter oPrinter, cWindow oOwner = null)
		{
			cThreePages oServer = new cThreePages();
			// The optional owner becomes the print dialog's owner window, as checked by hwndOwner
			// below.
			oPrinter = oServer.oPrinter = new cPrinter(oServer, oOwner);
			return oServer;
		}

		[Fact]
		public void PrintRunsTheServerPageByPageWhileTheMessageDialogShowsThePageNumber()
		{
			cSDI oOwner = new cSDI();
			cThreePages oServer = NewServer(out cPrinter oPrinter, oOwner);
			// Saved to show that Print replaces the default context with one from the print
			// dialog.
			void* hDefaultDC = oPrinter.PrinterDeviceContext;

			Assert.True(oPrinter.Print());
			Assert.Equal("Dialog Start Set1 Header Body Footer Set2 Header Body Footer Set3 Header Body Footer End", string.Join(" ", oServer.aCalls));
			Assert.Equal(0x40108u, User.LastPrintDlg.Flags);
			Assert.True(User.LastPrintDlg.hwndOwner == oOwner.Handle());
			Assert.True(oPrinter.PrinterDeviceContext != hDefaultDC);
			Assert.Equal(new[] { "1", "2", "3" }, oServer.aShown);
			Assert.Equal(1, PrinterLog.Documents);
			Assert.Equal(1, PrinterLog.Completed);
			Assert.Equal(3, PrinterLog.LastDocumentPages);
			Assert.Equal(3, GdiLog.Count(oPrinter.PrinterDeviceContext, "TextOut"));
			Assert.Equal(2100, oPrinter._PaperWidth10thMM);
			Assert.Equal(2970, oPrinter._PaperLength10thMM);

			oServer.aCalls.Clear();
			// The queued 0 makes the print dialog fail: Print returns false after the Dialog
			// callback only and starts no second document.
			User.QueueColorAnswer(0);
			Assert.False(oPrinter.Print());
			Assert.Equal(new[] { "Dialog" }, oServer.aCalls);
			Assert.Equal(1, PrinterLog.Documents);
		}

		[Fact]
		public void CancelOrClosingTheMessageDialogStopsTheRunBeforeTheLastPage()
		{
			// The first pass presses Cancel (control 2) and the second closes the dialog with
			// SC_CLOSE.
			foreach (bool lClose in new[] { false, true })
			{
				cThreePages oServer = NewServer(out cPrinter oPrinter);
				// Cleared on each pass because the constructor clears only once.
				PrinterLog.Clear();
				oServer.fOnPage = nPage =>
				{
					if (nPage == 2)
						PostMessage(GetActiveWindow(), (uint)(lClose ? WM_SYSCOMMAND : WM_COMMAND), lClose ? (uint)SC_CLOSE : 2u, lClose ? 0 : (int)(long)GetDlgItem(GetActiveWindow(), 2));
				};

				Assert.False(oPrinter.Print());
				Assert.DoesNotContain("Set3", oServer.aCalls);
				Assert.Equal("End", oServer.aCalls[^1]);
				Assert.Equal(2, PrinterLog.LastDocumentPages);
				Assert.Equal(1, PrinterLog.Aborted);
				Assert.Equal(0, PrinterLog.Completed);
			}
		}

		[Fact]
		public void PreviewDialogMovesThroughThePagesWithItsToolbar()
		{
			NewServer(out cPrinter oPrinter);
			cWindow oPreview = oPrinter.Preview();
			Assert.IsType<cPrintPreviewDialog>(oPreview);
			// Control 1000 of the preview is the preview control; its child 1 is the page.
			void* hControl = GetDlgItem(oPreview.Handle(), 1000);
			cPreviewControl oControl = (cPreviewControl)Classmate_Gui.Functions.WindowObjectFromHandle((IntPtr)hControl);
			void* hBar = oControl.ToolBar.Handle();
			cPreviewPage oPage = (cPreviewPage)Classmate_Gui.Functions.WindowObjectFromHandle((IntPtr)GetDlgItem(hControl, 1));
			// Sends a command as if from the toolbar and returns the text of toolbar item 100, the
			// page label.
			string Click(uint nCommand)
			{
				SendMessage(hControl, WM_COMMAND, nCommand, (int)(long)hBar);
				return Text(GetDlgItem(hBar, 100));
			}

			Assert.Equal("Page 1", Text(GetDlgItem(hBar, 100)));
			Assert.Equal(oControl.CanvasArea.Top, oPage.WindowArea.Top); // below the toolbar from the start
			// From page 1, 10004 gives page 2 and 10005 page 3; 10004 at page 3 and 10003 at page
			// 1 leave the page as it is.
			Assert.Equal("Page 2", Click(10004));
			Assert.Equal(2, oPage.PageNo);
			oPage.UpdateWindow();
			// Repainting runs the server's body for page 2, so its TextOut is the last text drawn.
			Assert.Equal("Page 2", GdiLog.LastText);
			Assert.Equal("Page 3", Click(10005));
			Assert.Equal("Page 3", Click(10004));
			Assert.Equal("Page 2", Click(10003));
			Assert.Equal("Page 1", Click(10002));
			Assert.Equal("Page 1", Click(10003));
			Assert.Equal("Page 1 - 2", Click(10008));
			Assert.Equal("Page 2 - 3", Click(10004));
			Assert.Equal("Page 2", Click(10007));

			cTyped = "3";
			// The timer fires while the dialog opened by 10006 runs, typing 3; an empty entry
			// later leaves the page at 3.
			SetTimer(null, 0, 10, (void*)(delegate* unmanaged<void*, uint, uint, uint, void>)&_TypePageNo);
			Assert.Equal("Page 3", Click(10006));
			cTyped = "";
			SetTimer(null, 0, 10, (void*)(delegate* unmanaged<void*, uint, uint, uint, void>)&_TypePageNo);
			Assert.Equal("Page 3", Click(10006));
			Assert.Equal(3, oPage.PageNo);

			// The split lock button (the thirteenth) is enabled: a click sends its command.
			pControlProc = SetWindowLongPtr(hControl, GWL_WNDPROC, (void*)(delegate* unmanaged<void*, uint, uint, int, int>)&_NoteCommand);
			// lParam is the x coordinate, one pixel inside item 12, the thirteenth, with y 0.
			SendMessage(hBar, WM_LBUTTONUP, 0, oControl.ToolBar.GetItemBoundingBox(12).Left + 1);
			Assert.Equal(10009u, nCommand);
		}

		[Fact]
		public void PreviewMDIChildOpensInTheShellWithThePreviewControl()
		{
			cMDIShell oShell = new cMDIShell();
			oShell.Show(SW_SHOWNORMAL);
			NewServer(out cPrinter oPrinter, oShell);
			cWindow oPreview = oPrinter.Preview();
			Assert.IsType<cPrintPreviewMDIChild>(oPreview);
			// The preview is created as the shell's active MDI child.
			Assert.Same(oPreview, oShell.GetActiveMDIChild());
			Assert.Equal("Print Preview", oPreview.Caption);
			void* hControl = GetDlgItem(oPreview.Handle(), 1000);
			cPreviewControl oControl = (cPreviewControl)Classmate_Gui.Functions.WindowObjectFromHandle((IntPtr)hControl);
			void* hBar = oControl.ToolBar.Handle();
			Assert.Equal(oControl.CanvasArea.Top, Classmate_Gui.Functions.WindowObjectFromHandle((IntPtr)GetDlgItem(hControl, 1)).WindowArea.Top);
			SendMessage(hControl, WM_COMMAND, 10005u, (int)(long)hBar);
			Assert.Equal("Page 3", Text(GetDlgItem(hBar, 100)));
			oPreview.EndWindow();
			// Ending the child removes it from the shell and drops the printer's page count to 0.
			Assert.Null(oShell.GetActiveMDIChild());
			Assert.Equal(0, oPrinter.PageCount);
		}

		[Fact]
		public void PreviewPageZoomsByClickAndScrollsByWheelUnlessItFitsTheWindow()
		{
			NewServer(out cPrinter oPrinter);
			cWindow oPreview = oPrinter.Preview();
			oPreview.Size = new cDimension(600, 450);
			void* hPage = GetDlgItem(GetDlgItem(oPreview.Handle(), 1000), 1);
			cPreviewPage oPage = (cPreviewPage)Classmate_Gui.Functions.WindowObjectFromHandle((IntPtr)hPage);
			VO._winRECT sRect;
			GetClientRect(hPage, &sRect);
			// Packs x in the low word and y in the high: a 400 by 300 client area gives 200 | 150
			// << 16.
			int nCentre = (sRect.right / 2) | (sRect.bottom / 2 << 16);

			Assert.False(oPage.NoZoom);
			// A left click zooms in to mode 1 and shows the vertical bar, child 1 of the page.
			SendMessage(hPage, WM_LBUTTONDOWN, 1u, nCentre);
			Assert.Equal(1u, oPage.ZoomMode);
			void* hVBar = GetDlgItem(hPage, 1);
			Assert.True(IsWindowVisible(hVBar));
			// The bar's position and the vertical offset (one step is a quarter inch, 24 pixels).
			(int, int) State() => (GetScrollPos(hVBar, SB_CTL), (int)typeof(cPreviewPage).GetField("nPixels2Top", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(oPage));
			void Key(int nKey) => SendMessage(hVBar, WM_KEYDOWN, (uint)nKey, 0);
			Key(VK_HOME);
			Assert.Equal((1, 0), State());
			// A wheel delta of -120 in the high word scrolls down one step: position 1 to 2,
			// offset 0 to 24.
			SendMessage(hPage, WM_MOUSEWHEEL, unchecked((uint)(-120 << 16)), nCentre);
			Assert.Equal((2, 24), State());
			Key(VK_DOWN); Key(VK_DOWN); Key(VK_DOWN);
			// Three more steps: position 2 + 3 = 5, offset 24 × 4 = 96.
			Assert.Equal((5, 96), State());
			Key(VK_HOME); Key(VK_DOWN);
			Assert.Equal((2, 24), State());
			SendMessage(hPage, WM_RBUTTONDOWN, 2u, nCentre);
			Assert.Equal(0u, oPage.ZoomMode);

			// At this size the page fits, so NoZoom is set, a click keeps mode 0 and the bar stays
			// hidden.
			oPreview.Size = new cDimension(1000, 1300);
			Assert.True(oPage.NoZoom);
			GetClientRect(hPage, &sRect);
			SendMessage(hPage, WM_LBUTTONDOWN, 1u, (sRect.right / 2) | (sRect.bottom / 2 << 16));
			Assert.Equal(0u, oPage.ZoomMode);
			Assert.False(IsWindowVisible(GetDlgItem(hPage, 1)));

			// Full size in a canvas narrower than the page and longer: the vertical range stays valid.
			oPreview.Size = new cDimension(600, 1300);
			GetClientRect(hPage, &sRect);
			nCentre = (sRect.right / 2) | (sRect.bottom / 2 << 16);
			SendMessage(hPage, WM_LBUTTONDOWN, 1u, nCentre);
			// Two clicks reach mode 2; the vertical range stays valid with maximum 1 and offset 0.
			SendMessage(hPage, WM_LBUTTONDOWN, 1u, nCentre);
			Assert.Equal(2u, oPage.ZoomMode);
			Assert.Equal(1, ((cScrollBar)Classmate_Gui.Functions.WindowObjectFromHandle((IntPtr)hVBar)).Range.Max);
			Assert.Equal((1, 0), State());
		}

		[Fact]
		public void ClosingThePreviewAsksThePreviewControlToTerminateFirst()
		{
			cThreePages oServer = new cThreePages();
			cRefusingPrinter oPrinter = new cRefusingPrinter(oServer);
			oServer.oPrinter = oPrinter;
			void* hPreview = oPrinter.Preview().Handle();

			oPrinter.lRefuse = true;
			// While Terminate refuses, WM_CLOSE leaves the preview window alive.
			SendMessage(hPreview, WM_CLOSE, 0u, 0);
			Assert.True(IsWindow(hPreview));
			oPrinter.lRefuse = false;
			SendMessage(hPreview, WM_CLOSE, 0u, 0);
			Assert.False(IsWindow(hPreview));
			Assert.Equal(0, oPrinter.PageCount);
		}
	}
}
