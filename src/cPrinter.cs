using System.Collections.Generic;
using XSharp;
using VO;
using Win32 = VOWin32APILibrary.Functions;

namespace Classmate
{
	/// <summary>
	/// A printer: its device contexts, paper and printable area (in 0.1 mm), the captions and
	/// messages of the print and preview windows, and the print run itself (_PrintStart,
	/// Terminate) with the recorded pages of the preview (GetPrintMetaPage). A program creates it
	/// with its cPrintServer subclass and owner window, then calls Print or Preview.
	/// </summary>
	public unsafe class cPrinter
	{
		public int _PaperWidth10thMM;
		public int _PaperLength10thMM;
		public int _PrintAreaWidth10thMM;
		public int _PrintAreaLength10thMM;

		protected void* hDC;
		protected void* hPrinterDC;
		protected cPrintServer oServer;
		protected cWindow oOwner;
		protected cPrintMsgDialog oMsgDialog;
		protected bool lPreview;
		protected bool lTerminated;
		// The pages the last preview recorded (enhanced metafiles).
		protected List<IntPtr> aMetaPages = new List<IntPtr>();
		protected _winRECT sFrame;

		public cPrinter(cPrintServer oServer, cWindow oOwner = null)
		{
			this.oServer = oServer;
			this.oOwner = oOwner;
			SetPrinterDC(CreatePrinterDC());
		}

		/// <summary>
		/// Prints on hNewDC from now on: the DC and the paper figures of that printer.
		/// </summary>
		protected virtual void SetPrinterDC(void* hNewDC)
		{
			hDC = hPrinterDC = hNewDC;
			int nDpiX = Win32.GetDeviceCaps(hPrinterDC, Win32.LOGPIXELSX);
			int nDpiY = Win32.GetDeviceCaps(hPrinterDC, Win32.LOGPIXELSY);
			// Device pixels to 0.1 mm, rounded: 4960 pixels at 600 dpi give 2100.
			_PaperWidth10thMM = (Win32.GetDeviceCaps(hPrinterDC, 110 /* PHYSICALWIDTH */) * 254 + nDpiX / 2) / nDpiX;
			_PaperLength10thMM = (Win32.GetDeviceCaps(hPrinterDC, 111 /* PHYSICALHEIGHT */) * 254 + nDpiY / 2) / nDpiY;
			_PrintAreaWidth10thMM = (Win32.GetDeviceCaps(hPrinterDC, Win32.HORZRES) * 254 + nDpiX / 2) / nDpiX;
			_PrintAreaLength10thMM = (Win32.GetDeviceCaps(hPrinterDC, Win32.VERTRES) * 254 + nDpiY / 2) / nDpiY;
			// The metafile frame is in 0.01 mm.
			sFrame.right = _PaperWidth10thMM * 10;
			sFrame.bottom = _PaperLength10thMM * 10;
		}

		/// <summary>
		/// The DC the server draws into: the printer's while printing, a page's metafile while a
		/// preview records.
		/// </summary>
		public virtual void* DeviceContext => hDC;

		public virtual void* PrinterDeviceContext => hPrinterDC;

		public int PageCount => aMetaPages.Count;

		public virtual string PreviewCaption => "Print Preview";

		public virtual string PrintCaption => "Printing";

		public virtual string PrintMessage1 => "Printing page";

		public virtual string PrintMessage2 => "Press Cancel to stop printing.";

		/// <summary>
		/// A new DC of the default printer (PrintDlg with nFlags PD_RETURNDEFAULT | PD_RETURNDC), or
		/// with other nFlags of the printer the user picks in the print dialog (null on Cancel).
		/// </summary>
		public virtual void* CreatePrinterDC(uint nFlags = 0x500)
		{
			_WINPRINTDLG sPD = default;
			sPD.lStructSize = (uint)sizeof(_WINPRINTDLG);
			sPD.hwndOwner = oOwner == null ? null : oOwner.Handle();
			sPD.Flags = nFlags;
			Win32.PrintDlg(&sPD);
			Win32.GlobalFree(sPD.hDevMode);
			Win32.GlobalFree(sPD.hDevNames);
			return sPD.hDC;
		}

		/// <summary>
		/// Prints: shows the print dialog (after the server's OnPrintDlgShow), then on the printer
		/// chosen there cPrintMsgDialog modally, whose timer runs _PrintStart. False on Cancel;
		/// true when every page was printed.
		/// </summary>
		public virtual bool Print()
		{
			oServer.OnPrintDlgShow();
			// PD_RETURNDC | PD_NOPAGENUMS | PD_USEDEVMODECOPIESANDCOLLATE
			void* hNewDC = CreatePrinterDC(0x40108);
			if (hNewDC == null)
				return false;
			Win32.DeleteDC(hPrinterDC);
			SetPrinterDC(hNewDC);
			lTerminated = false;
			oMsgDialog = new cPrintMsgDialog(oOwner, new __Usual((object)this));
			oMsgDialog.Show(1);
			oMsgDialog = null;
			return !lTerminated;
		}

		/// <summary>
		/// Records the pages, then shows them in a cPrintPreviewMDIChild when the owner is an MDI
		/// shell, else in a modeless cPrintPreviewDialog; returns that window (null when nothing
		/// was recorded).
		/// </summary>
		public virtual cWindow Preview()
		{
			cWindow oWindow;
			Terminate();
			lTerminated = false;
			lPreview = true;
			_PrintStart();
			lPreview = false;
			if (aMetaPages.Count == 0)
				return null;
			oWindow = oOwner is cMDIShell oShell ? new cPrintPreviewMDIChild(oShell, this) : new cPrintPreviewDialog(oOwner, this);
			oWindow.Show(1);
			return oWindow;
		}

		/// <summary>
		/// Hands a copy of page sMetaPage->nPageNo of the last preview run (the receiver deletes it)
		/// with the paper size and the printer's resolution; false when there is no such page.
		/// </summary>
		public virtual bool GetPrintMetaPage(PrintMetaPage* sMetaPage)
		{
			int nPage = sMetaPage->nPageNo;
			_winRECT sRect = sFrame;
			void* hCopyDC;
			if (nPage < 1 || nPage > aMetaPages.Count)
				return false;
			hCopyDC = Win32.CreateEnhMetaFile(hPrinterDC, IntPtr.Zero, &sRect, IntPtr.Zero);
			sRect.right = Win32.GetDeviceCaps(hPrinterDC, 110 /* PHYSICALWIDTH */);
			sRect.bottom = Win32.GetDeviceCaps(hPrinterDC, 111 /* PHYSICALHEIGHT */);
			Win32.PlayEnhMetaFile(hCopyDC, (void*)aMetaPages[nPage - 1], &sRect);
			sMetaPage->hMetaFile = Win32.CloseEnhMetaFile(hCopyDC);
			sMetaPage->nWidth = _PaperWidth10thMM;
			sMetaPage->nLength = _PaperLength10thMM;
			sMetaPage->nDevPixelsPerInchX = sMetaPage->nLogPixelsPerInchX = Win32.GetDeviceCaps(hPrinterDC, Win32.LOGPIXELSX);
			sMetaPage->nDevPixelsPerInchY = sMetaPage->nLogPixelsPerInchY = Win32.GetDeviceCaps(hPrinterDC, Win32.LOGPIXELSY);
			return true;
		}

		/// <summary>
		/// The print run (or, for Preview, the recording of the pages into metafiles). Every server
		/// method returns -1 to go on and -2 to end the run: from PrintStart no page at all, from
		/// PrintSetPage before that page, from PrintPageHeader, PrintPageBody or PrintPageFooter
		/// after this page (the default body prints nothing, so the run ends after page 1). A
		/// positive PrintStart value is the number of pages (with -1 the pages go on until -2).
		/// Messages are dispatched between pages, so Terminate (the Cancel button) stops the run;
		/// the message dialog is closed at the end. True when the run was not terminated.
		/// </summary>
		public virtual bool _PrintStart()
		{
			_winDOCINFO sDocInfo = default;
			_winMSG sMsg;
			_winRECT sRect = sFrame;
			bool lDoc = false;
			int nPages = oServer.PrintStart();
			bool lLast = nPages == 0 || nPages < -1;
			if (!lPreview && !lLast)
			{
				sDocInfo.cbSize = sizeof(_winDOCINFO);
				sDocInfo.lpszDocName = XSharp.RT.Functions.StringAlloc(PrintCaption);
				lLast = !(lDoc = Win32.StartDoc(hPrinterDC, &sDocInfo) > 0);
				XSharp.RT.Functions.MemFree((IntPtr)sDocInfo.lpszDocName);
			}
			for (int nPage = 1; !lLast && !lTerminated && (nPages < 0 || nPage <= nPages); nPage++)
			{
				if (oServer.PrintSetPage(nPage) == -2)
					break;
				if (lPreview)
					hDC = Win32.CreateEnhMetaFile(hPrinterDC, IntPtr.Zero, &sRect, IntPtr.Zero);
				else
					Win32.StartPage(hDC);
				oMsgDialog?.SetPageNo(nPage);
				// All three run; any of them may say that this page is the last.
				lLast = (oServer.PrintPageHeader() == -2) | (oServer.PrintPageBody() == -2) | (oServer.PrintPageFooter() == -2);
				if (lPreview)
				{
					aMetaPages.Add((IntPtr)Win32.CloseEnhMetaFile(hDC));
					hDC = hPrinterDC;
				}
				else
					Win32.EndPage(hDC);
				while (Win32.PeekMessage(&sMsg, null, 0, 0, Win32.PM_REMOVE))
				{
					// A WM_QUIT taken here is posted again for the program's own loop.
					if (sMsg.message == Win32.WM_QUIT)
					{
						Win32.PostQuitMessage((int)sMsg.wParam);
						break;
					}
					Win32.TranslateMessage(&sMsg);
					Win32.DispatchMessage(&sMsg);
				}
			}
			oServer.PrintEnd();
			if (lDoc && lTerminated)
				Win32.AbortDoc(hPrinterDC);
			else if (lDoc)
				Win32.EndDoc(hPrinterDC);
			oMsgDialog?.EndDialog(1);
			return !lTerminated;
		}

		/// <summary>
		/// Stops a print run after its current page; outside a print run it also frees the pages of
		/// the preview (the preview control calls it when it closes).
		/// </summary>
		public virtual bool Terminate()
		{
			lTerminated = true;
			if (oMsgDialog == null)
			{
				foreach (IntPtr hMeta in aMetaPages)
					Win32.DeleteEnhMetaFile((void*)hMeta);
				aMetaPages.Clear();
			}
			return true;
		}
	}
}
