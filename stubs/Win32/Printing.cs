// Stand-in for Windows printing (gdi32 printer DCs and print jobs: CreateIC, StartDoc,
// StartPage, EndPage, EndDoc, AbortDoc) and kernel32 global memory (GlobalAlloc and
// friends, over the X# arena), as the VO SDK wraps them. Any printer name gives one plain printer:
// 600 dpi, A4 (4960x7016 pixels) unless a DEVMODE asks for another paper or landscape, 0.25 inch
// unprintable margins. Nothing is printed; PrinterLog counts documents and pages.
using System;
using System.Runtime.InteropServices;
using VO;
using XSharp;
using XSharp.Internal;

namespace VO
{
	/// <summary>DOCINFO (StartDoc).</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct _winDOCINFO
	{
		public int cbSize;
		public __Psz lpszDocName;
		public __Psz lpszOutput;
		public __Psz lpszDatatype;
		public uint fwType;
	}
}

namespace VOWin32APILibrary
{
	/// <summary>What was printed through the printer DCs (documents, pages, aborts).</summary>
	public static class PrinterLog
	{
		/// <summary>Documents started (StartDoc).</summary>
		public static int Documents { get; internal set; }

		/// <summary>Documents ended by EndDoc.</summary>
		public static int Completed { get; internal set; }

		/// <summary>Pages ended in the last document started.</summary>
		public static int LastDocumentPages { get; internal set; }

		/// <summary>Documents aborted (AbortDoc).</summary>
		public static int Aborted { get; internal set; }

		public static void Clear()
		{
			Documents = 0;
			Completed = 0;
			LastDocumentPages = 0;
			Aborted = 0;
		}
	}

	public static unsafe partial class Functions
	{
		#region Printer DCs

		/// <summary>The printer every name stands for (PrintDlg's DEVNAMES give it).</summary>
		internal const string PrinterName = "Stand-in Printer";

		/// <summary>Paper sizes known to the DEVMODE: DMPAPER id, pixels at 600 dpi, 0.1 mm.</summary>
		private static readonly int[,] aPrinterPapers = {
			{ 9 /* DMPAPER_A4 */, 4960, 7016, 2100, 2970 },
			{ 1 /* DMPAPER_LETTER */, 5100, 6600, 2159, 2794 },
			{ 5 /* DMPAPER_LEGAL */, 5100, 8400, 2159, 3556 },
			{ 8 /* DMPAPER_A3 */, 7016, 9920, 2970, 4200 },
			{ 11 /* DMPAPER_A5 */, 3496, 4960, 1480, 2100 } };

		/// <summary>The row of aPrinterPapers of the DEVMODE's dmPaperSize, -1 for another paper.</summary>
		private static int PrinterPaper(byte* pDevMode)
		{
			for (int i = 0; i < aPrinterPapers.GetLength(0); i++) {
				if (aPrinterPapers[i, 0] == *(short*)(pDevMode + 46)) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// An information context (it answers GetDeviceCaps and is not drawn into): lpszDriver
		/// "DISPLAY" of the screen, any other driver or device name of the printer. lpInitData is an
		/// ANSI DEVMODE: dmOrientation (DMORIENT_LANDSCAPE 2) and dmPaperSize (A4, Letter, Legal, A3,
		/// A5) are honoured when dmFields says so.
		/// </summary>
		public static void* CreateIC(IntPtr lpszDriver, IntPtr lpszDevice, IntPtr lpszOutput, void* lpInitData)
		{
			return PrinterCreateDC(__ReadString(lpszDriver), __ReadString(lpszDevice), lpInitData, GdiDCKind.Info);
		}

		internal static void* PrinterCreateDC(string cDriver, string cDevice, void* lpInitData, GdiDCKind nDCKind)
		{
			if (string.Equals(cDriver, "DISPLAY", StringComparison.OrdinalIgnoreCase)) {
				return GdiAdd(GdiNewDC(nDCKind, false));
			}
			if (cDriver.Length == 0 && cDevice.Length == 0) {
				return null;
			}
			GdiDC oDC = GdiNewDC(nDCKind, true);
			if (lpInitData != null) {
				byte* pDevMode = (byte*)lpInitData;
				uint nFields = *(uint*)(pDevMode + 40);
				if ((nFields & 1 /* DM_ORIENTATION */) != 0) {
					oDC.lLandscape = *(short*)(pDevMode + 44) == 2 /* DMORIENT_LANDSCAPE */;
				}
				int nPaper = PrinterPaper(pDevMode);
				if ((nFields & 2 /* DM_PAPERSIZE */) != 0 && nPaper >= 0) {
					oDC.nPaperWidth = aPrinterPapers[nPaper, 1];
					oDC.nPaperHeight = aPrinterPapers[nPaper, 2];
				}
			}
			return GdiAdd(oDC);
		}

		/// <summary>
		/// 600 dpi; PHYSICALWIDTH/HEIGHT the paper (A4 4960x7016), HORZRES/VERTRES the printable
		/// area inside margins of 150 pixels (0.25 inch; A4: 4660x6716).
		/// </summary>
		internal static int PrinterDeviceCaps(GdiDC oDC, int nIndex)
		{
			int nPhysX = oDC.lLandscape ? oDC.nPaperHeight : oDC.nPaperWidth;
			int nPhysY = oDC.lLandscape ? oDC.nPaperWidth : oDC.nPaperHeight;
			switch (nIndex) {
				case 8 /* HORZRES */: return nPhysX - 300;
				case 10 /* VERTRES */: return nPhysY - 300;
				case 12 /* BITSPIXEL */: return 24;
				case 88 /* LOGPIXELSX */: return 600;
				case 90 /* LOGPIXELSY */: return 600;
				case 110 /* PHYSICALWIDTH */: return nPhysX;
				case 111 /* PHYSICALHEIGHT */: return nPhysY;
			}
			return 0;
		}

		#endregion

		#region Print jobs

		/// <summary>A printer DC (not an IC) that is not in a document starts one; returns a job id > 0, SP_ERROR (-1) otherwise.</summary>
		public static int StartDoc(void* hdc, _winDOCINFO* lpdi)
		{
			GdiDC oDC = GdiGetDC(hdc);
			if (oDC == null || oDC.nDCKind != GdiDCKind.Printer || oDC.lInDoc || lpdi == null) {
				return -1 /* SP_ERROR */;
			}
			oDC.lInDoc = true;
			oDC.lInPage = false;
			PrinterLog.Documents++;
			PrinterLog.LastDocumentPages = 0;
			return PrinterLog.Documents;
		}

		public static int StartPage(void* hDC)
		{
			GdiDC oDC = GdiGetDC(hDC);
			if (oDC == null || !oDC.lInDoc || oDC.lInPage) {
				return -1 /* SP_ERROR */;
			}
			oDC.lInPage = true;
			return 1;
		}

		/// <summary>Ends the page (counted).</summary>
		public static int EndPage(void* hdc)
		{
			GdiDC oDC = GdiGetDC(hdc);
			if (oDC == null || !oDC.lInPage) {
				return -1 /* SP_ERROR */;
			}
			oDC.lInPage = false;
			PrinterLog.LastDocumentPages++;
			return 1;
		}

		public static int EndDoc(void* hdc) => PrinterEndDoc(hdc, false);

		public static int AbortDoc(void* hdc) => PrinterEndDoc(hdc, true);

		private static int PrinterEndDoc(void* hdc, bool lAbort)
		{
			GdiDC oDC = GdiGetDC(hdc);
			if (oDC == null || !oDC.lInDoc) {
				return -1 /* SP_ERROR */;
			}
			oDC.lInDoc = false;
			oDC.lInPage = false;
			if (lAbort) {
				PrinterLog.Aborted++;
			}
			else {
				PrinterLog.Completed++;
			}
			return 1;
		}

		#endregion

		#region Device mode and names (PrintDlg, PageSetupDlg)

		/// <summary>A global handle of an ANSI DEVMODE (156 bytes) for the printer: A4, portrait, one copy, 600 dpi.</summary>
		internal static void* PrinterNewDevMode()
		{
			void* hDevMode = GlobalAlloc(0x42 /* GHND */, 156);
			byte* p = (byte*)GlobalLock(hDevMode);
			__WriteString((IntPtr)p, PrinterName, 32);
			*(ushort*)(p + 32) = 0x0401;                  // dmSpecVersion
			*(ushort*)(p + 36) = 156;                     // dmSize
			*(uint*)(p + 40) = 0x1 | 0x2 | 0x100 | 0x400 | 0x2000;   // orientation, paper, copies, quality, y resolution
			*(short*)(p + 44) = 1 /* DMORIENT_PORTRAIT */;
			*(short*)(p + 46) = 9 /* DMPAPER_A4 */;
			*(short*)(p + 48) = 2970;                     // dmPaperLength, 0.1 mm
			*(short*)(p + 50) = 2100;                     // dmPaperWidth
			*(short*)(p + 52) = 100;                      // dmScale
			*(short*)(p + 54) = 1;                        // dmCopies
			*(short*)(p + 58) = 600;                      // dmPrintQuality
			*(short*)(p + 60) = 2 /* DMCOLOR_COLOR */;
			*(short*)(p + 64) = 600;                      // dmYResolution
			GlobalUnlock(hDevMode);
			return hDevMode;
		}

		/// <summary>A global handle of DEVNAMES: driver "winspool", the printer's name, port "LPT1:", default.</summary>
		internal static void* PrinterNewDevNames()
		{
			string[] aStrings = { "winspool", PrinterName, "LPT1:" };
			void* hDevNames = GlobalAlloc(0x42 /* GHND */, 64);
			byte* p = (byte*)GlobalLock(hDevNames);
			ushort nOffset = 8;                           // in characters (ANSI: bytes), after the four words
			for (int i = 0; i < aStrings.Length; i++) {
				((ushort*)p)[i] = nOffset;
				nOffset += (ushort)(__WriteString((IntPtr)(p + nOffset), aStrings[i], 64 - nOffset) + 1);
			}
			((ushort*)p)[3] = 1 /* DN_DEFAULTPRN */;
			GlobalUnlock(hDevNames);
			return hDevNames;
		}

		#endregion

		#region Global memory

		// A global block is an arena block: a 16-byte header (mark, lock count at 12) and the data.
		// A moveable block's handle is the header, a fixed block's handle the data itself.
		private const ulong GlobalMarkMoveable = 0x474D454D4D4F5645;
		private const ulong GlobalMarkFixed = 0x474D454D46495844;

		private static byte* GlobalHeader(void* hMem)
		{
			byte* p = (byte*)hMem;
			if (p == null) {
				return null;
			}
			if (Arena.Contains((IntPtr)p) && *(ulong*)p == ((ulong)p ^ GlobalMarkMoveable)) {
				return p;
			}
			byte* q = p - 16;
			if (Arena.Contains((IntPtr)q) && *(ulong*)q == ((ulong)q ^ GlobalMarkFixed)) {
				return q;
			}
			return null;
		}

		/// <summary>GMEM_MOVEABLE (2) gives a handle to lock; otherwise the handle is the memory. Always zeroed.</summary>
		public static void* GlobalAlloc(uint uFlags, uint dwBytes)
		{
			byte* p = (byte*)Arena.Alloc(dwBytes + 16);
			if (p == null) {
				return null;
			}
			bool lMoveable = (uFlags & 2 /* GMEM_MOVEABLE */) != 0;
			*(ulong*)p = (ulong)p ^ (lMoveable ? GlobalMarkMoveable : GlobalMarkFixed);
			return lMoveable ? p : p + 16;
		}

		public static void* GlobalLock(void* hMem)
		{
			byte* p = GlobalHeader(hMem);
			if (p == null) {
				return null;
			}
			(*(int*)(p + 12))++;
			return p + 16;
		}

		/// <summary>TRUE while the block stays locked, FALSE when unlocked (or not a block).</summary>
		public static bool GlobalUnlock(void* hMem)
		{
			byte* p = GlobalHeader(hMem);
			if (p == null || *(int*)(p + 12) <= 0) {
				return false;
			}
			return --(*(int*)(p + 12)) > 0;
		}

		/// <summary>null when freed, the handle when it is not a global block.</summary>
		public static void* GlobalFree(void* hMem)
		{
			byte* p = GlobalHeader(hMem);
			if (p == null) {
				return hMem;
			}
			*(ulong*)p = 0;
			Arena.Free((IntPtr)p);
			return null;
		}

		#endregion
	}
}
