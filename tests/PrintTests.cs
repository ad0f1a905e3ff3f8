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
		public PrintTests()
		{
			User.Reset();
			PrinterLog.Clear();
		}

		/// <summary>
		/// Prints three pages (the page count is left open: the body ends page 3), writes its
		/// calls down and what the message dialog shows; fOnPage is the user acting at PrintSetPage.
		/// </summary>
		private class cThreePages : cPrintServer
		{
			public cPrinter oPrinter;
			public List<string> aCalls = new List<string>();
			public List<string> aShown = new List<string>();
			public Action<int> fOnPage;
			private int nPage;

			public override int PrintStart() { aCalls.Add("Start"); return -1; }
			public override int PrintSetPage(int nPageNo) { aCalls.Add("Set" + (nPage = nPageNo)); fOnPage?.Invoke(nPage); return -1; }
			public override int PrintPageHeader() { aCalls.Add("Header"); return -1; }
			public override int PrintPageFooter() { aCalls.Add("Footer"); return -1; }
			public override int PrintEnd() { aCalls.Add("End"); return -1; }
			public override int PrintPageBody()
			{
				aCalls.Add("Body");
				TextOut(oPrinter.DeviceContext, 0, 0, (IntPtr)XSharp.RT.Functions.StringAlloc("Page " + nPage), 6);
				aShown.Add(Text(GetDlgItem(GetActiveWindow(), 103)));
				return nPage == 3 ? -2 : -1;
			}
		}

		/// <summary>
		/// A printer whose Terminate can refuse; it notes whether its window still existed then.
		/// </summary>
		private class cRefusingPrinter : cPrinter
		{
			public bool lRefuse = true;
			public List<bool> aWindowAlive = new List<bool>();
			public void* hWindow;
			public cRefusingPrinter(cPrintServer oServer, cWindow oOwner) : base(oServer, oOwner) { }
			public override bool Terminate()
			{
				aWindowAlive.Add(IsWindow(hWindow));
				return !lRefuse && base.Terminate();
			}
		}

		private static string cTyped;

		/// <summary>The user types cTyped into the go-to-page dialog's edit and presses Go.</summary>
		[UnmanagedCallersOnly]
		private static void _TypePageNo(void* hWnd, uint nMsg, uint nId, uint nTime)
		{
			void* hDialog = GetActiveWindow();
			KillTimer(null, nId);
			SetWindowText(GetDlgItem(hDialog, 102), (IntPtr)XSharp.RT.Functions.StringAlloc(cTyped));
			SendMessage(hDialog, WM_COMMAND, 1u, (int)(long)GetDlgItem(hDialog, 1));
		}

		private static string Text(void* hWnd)
		{
			IntPtr pBuffer = XSharp.RT.Functions.MemAlloc(256);
			GetWindowText(hWnd, pBuffer, 256);
			return Marshal.PtrToStringAnsi(pBuffer);
		}

		private static cThreePages NewServer(out cPrinter oPrinter, cWindow oOwner = null)
		{
			cThreePages oServer = new cThreePages();
			oPrinter = oServer.oPrinter = new cPrinter(oServer, oOwner);
			return oServer;
		}

		[Fact]
		public void PrintRunsTheServerPageByPageWhileTheMessageDialogShowsThePageNumber()
		{
			cThreePages oServer = NewServer(out cPrinter oPrinter);

			Assert.True(oPrinter.Print());
			Assert.Equal("Start Set1 Header Body Footer Set2 Header Body Footer Set3 Header Body Footer End", string.Join(" ", oServer.aCalls));
			Assert.Equal(new[] { "1", "2", "3" }, oServer.aShown);
			Assert.Equal(1, PrinterLog.Documents);
			Assert.Equal(1, PrinterLog.Completed);
			Assert.Equal(3, PrinterLog.LastDocumentPages);
			Assert.Equal(3, GdiLog.Count(oPrinter.PrinterDeviceContext, "TextOut"));
			Assert.Equal(2100, oPrinter._PaperWidth10thMM);
			Assert.Equal(2970, oPrinter._PaperLength10thMM);
		}

		[Fact]
		public void CancelOrClosingTheMessageDialogStopsTheRunBeforeTheLastPage()
		{
			foreach (bool lClose in new[] { false, true })
			{
				cThreePages oServer = NewServer(out cPrinter oPrinter);
				PrinterLog.Clear();
				oServer.fOnPage = nPage =>
				{
					void* hDialog = GetActiveWindow();
					if (nPage == 2 && lClose)
						PostMessage(hDialog, WM_SYSCOMMAND, SC_CLOSE, 0);
					else if (nPage == 2)
						PostMessage(hDialog, WM_COMMAND, 2u, (int)(long)GetDlgItem(hDialog, 2));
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
		public void PreviewPageZoomsByClickAndScrollsByWheelUnlessItFitsTheWindow()
		{
			NewServer(out cPrinter oPrinter);
			cWindow oPreview = oPrinter.Preview();
			oPreview.Size = new cDimension(600, 450);
			void* hPage = GetDlgItem(GetDlgItem(oPreview.Handle(), 1000), 1);
			cPreviewPage oPage = (cPreviewPage)Classmate_Gui.Functions.WindowObjectFromHandle((IntPtr)hPage);
			VO._winRECT sRect;
			GetClientRect(hPage, &sRect);
			int nCentre = (sRect.right / 2) | (sRect.bottom / 2 << 16);

			Assert.False(oPage.NoZoom);
			SendMessage(hPage, WM_LBUTTONDOWN, 1u, nCentre);
			Assert.Equal(1u, oPage.ZoomMode);
			void* hVBar = GetDlgItem(hPage, 1);
			Assert.True(IsWindowVisible(hVBar));
			int nPos = GetScrollPos(hVBar, SB_CTL);
			SendMessage(hPage, WM_MOUSEWHEEL, unchecked((uint)(-120 << 16)), nCentre);
			Assert.Equal(nPos + 1, GetScrollPos(hVBar, SB_CTL));
			SendMessage(hPage, WM_RBUTTONDOWN, 2u, nCentre);
			Assert.Equal(0u, oPage.ZoomMode);

			oPreview.Size = new cDimension(1000, 1300);
			Assert.True(oPage.NoZoom);
			GetClientRect(hPage, &sRect);
			SendMessage(hPage, WM_LBUTTONDOWN, 1u, (sRect.right / 2) | (sRect.bottom / 2 << 16));
			Assert.Equal(0u, oPage.ZoomMode);
			Assert.False(IsWindowVisible(GetDlgItem(hPage, 1)));
		}

		[Fact]
		public void ClosingThePreviewAsksThePreviewControlToTerminateFirst()
		{
			cThreePages oServer = new cThreePages();
			cRefusingPrinter oPrinter = new cRefusingPrinter(oServer, null);
			oServer.oPrinter = oPrinter;
			cWindow oPreview = oPrinter.Preview();
			oPrinter.hWindow = oPreview.Handle();

			SendMessage(oPrinter.hWindow, WM_CLOSE, 0u, 0);
			Assert.True(IsWindow(oPrinter.hWindow));
			oPrinter.lRefuse = false;
			SendMessage(oPrinter.hWindow, WM_CLOSE, 0u, 0);
			Assert.False(IsWindow(oPrinter.hWindow));
			Assert.Equal(new[] { true, true }, oPrinter.aWindowAlive);
		}
	}
}
