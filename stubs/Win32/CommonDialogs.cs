// Stand-in for the Windows common dialogs of comdlg32 (GetOpenFileName, GetSaveFileName,
// ChooseColor, ChooseFont, FindText, ReplaceText, PrintDlg, PageSetupDlg, CommDlgExtendedError)
// as the VO SDK wraps them. Each dialog checks lStructSize (CDERR_STRUCTSIZE otherwise), then
// answers as a user who confirms what the structure holds, filling in what Windows fills in on OK
// (file offsets, point size, device handles, paper size). The hook calls and the answers queued by
// the test or example (User) belong in the marked place of each dialog's method.
using System;
using System.Runtime.InteropServices;
using VO;
using XSharp.Internal;

namespace VOWin32APILibrary
{
	public static unsafe partial class Functions
	{
		/// <summary>The error of the last common dialog call (0: none, or the user cancelled).</summary>
		private static uint nCommDlgError;

		public static uint CommDlgExtendedError()
		{
			return nCommDlgError;
		}

		/// <summary>Sets the error (CDERR_STRUCTSIZE 1, CDERR_INITIALIZATION 2, PDERR_RETDEFFAILURE 0x1009, ...) and answers FALSE.</summary>
		private static bool CommDlgFail(uint nError)
		{
			nCommDlgError = nError;
			return false;
		}

		#region File dialogs

		public static bool GetOpenFileName(_WINOPENFILENAME* lpofn)
		{
			return CommDlgFile(lpofn, false);
		}

		public static bool GetSaveFileName(_WINOPENFILENAME* lpofn)
		{
			return CommDlgFile(lpofn, true);
		}

		/// <summary>
		/// The user confirms the name in lpstrFile (an empty name cannot be confirmed: cancel): the
		/// default extension is added to a name without one, nFileOffset/nFileExtension and
		/// lpstrFileTitle are filled in.
		/// </summary>
		private static bool CommDlgFile(_WINOPENFILENAME* lpofn, bool lSave)
		{
			nCommDlgError = 0;
			if (lpofn == null || lpofn->lStructSize != (uint)sizeof(_WINOPENFILENAME)) {
				return CommDlgFail(1 /* CDERR_STRUCTSIZE */);
			}
			if ((IntPtr)lpofn->lpstrFile == IntPtr.Zero || lpofn->nMaxFile == 0) {
				return CommDlgFail(2 /* CDERR_INITIALIZATION */);
			}
			// Later: WM_INITDIALOG and the notifications to lpfnHook (OFN_ENABLEHOOK), and the
			// files queued by User, go here.
			string cFile = MiscPszToString(lpofn->lpstrFile);
			if (cFile.Length == 0) {
				return false;
			}
			int nName = Math.Max(cFile.LastIndexOf('\\'), cFile.LastIndexOf('/')) + 1;
			if (cFile.IndexOf('.', nName) < 0 && (IntPtr)lpofn->lpstrDefExt != IntPtr.Zero && MiscPszToString(lpofn->lpstrDefExt).Length > 0) {
				cFile += "." + MiscPszToString(lpofn->lpstrDefExt);
			}
			byte[] aFile = MiscAnsiBytes(cFile);
			if (aFile.Length + 1 > lpofn->nMaxFile) {
				return CommDlgFail(0x3003 /* FNERR_BUFFERTOOSMALL */);
			}
			Marshal.Copy(aFile, 0, (IntPtr)lpofn->lpstrFile, aFile.Length);
			((byte*)(IntPtr)lpofn->lpstrFile)[aFile.Length] = 0;
			int nOffset = MiscAnsiBytes(cFile.Substring(0, nName)).Length;
			int nDot = cFile.LastIndexOf('.');
			lpofn->nFileOffset = (ushort)nOffset;
			lpofn->nFileExtension = (ushort)(nDot < nName ? aFile.Length : nDot == cFile.Length - 1 ? 0 : MiscAnsiBytes(cFile.Substring(0, nDot + 1)).Length);
			if ((IntPtr)lpofn->lpstrFileTitle != IntPtr.Zero && lpofn->nMaxFileTitle > 0) {
				byte[] aTitle = MiscAnsiBytes(cFile.Substring(nName));
				int n = Math.Min(aTitle.Length, (int)lpofn->nMaxFileTitle - 1);
				Marshal.Copy(aTitle, 0, (IntPtr)lpofn->lpstrFileTitle, n);
				((byte*)(IntPtr)lpofn->lpstrFileTitle)[n] = 0;
			}
			return true;
		}

		#endregion

		#region Colour and font

		/// <summary>The user confirms the colour shown: rgbResult with CC_RGBINIT, else black.</summary>
		public static bool ChooseColor(_winCHOOSECOLOR* lpcc)
		{
			nCommDlgError = 0;
			if (lpcc == null || lpcc->lStructSize != (uint)sizeof(_winCHOOSECOLOR)) {
				return CommDlgFail(1 /* CDERR_STRUCTSIZE */);
			}
			// Later: the hook (CC_ENABLEHOOK) and the colour queued by User go here.
			if ((lpcc->Flags & 1 /* CC_RGBINIT */) == 0) {
				lpcc->rgbResult = 0;
			}
			return true;
		}

		/// <summary>
		/// The user confirms the font in lpLogFont: iPointSize (tenths of a point, from the
		/// character height at the screen's 96 dpi, or the hDC's with CF_PRINTERFONTS) and
		/// nFontType are filled in.
		/// </summary>
		public static bool ChooseFont(_winCHOOSEFONT* lpcf)
		{
			nCommDlgError = 0;
			if (lpcf == null || lpcf->lStructSize != (uint)sizeof(_winCHOOSEFONT)) {
				return CommDlgFail(1 /* CDERR_STRUCTSIZE */);
			}
			if (lpcf->lpLogFont == null) {
				return CommDlgFail(2 /* CDERR_INITIALIZATION */);
			}
			// Later: the hook (CF_ENABLEHOOK) and the font queued by User go here.
			_winLOGFONT* pFont = lpcf->lpLogFont;
			int nDpi = 96;
			GdiDC oDC = GdiGetDC(lpcf->hDC);
			if (oDC != null && (lpcf->Flags & 2 /* CF_PRINTERFONTS */) != 0) {
				nDpi = GdiDeviceCaps(oDC, 90 /* LOGPIXELSY */);
			}
			int nCharHeight = pFont->lfHeight < 0 ? -pFont->lfHeight : pFont->lfHeight - (pFont->lfHeight * 3 + 8) / 16;
			if (pFont->lfHeight == 0) {
				nCharHeight = 13;
			}
			lpcf->iPointSize = (nCharHeight * 720 + nDpi / 2) / nDpi;
			lpcf->nFontType = (ushort)(((lpcf->Flags & 2) != 0 ? 0x4000 /* PRINTER_FONTTYPE */ : 0x2000 /* SCREEN_FONTTYPE */)
				| (pFont->lfWeight >= 700 ? 0x100 /* BOLD_FONTTYPE */ : 0x400 /* REGULAR_FONTTYPE */)
				| (pFont->lfItalic != 0 ? 0x200 /* ITALIC_FONTTYPE */ : 0));
			return true;
		}

		#endregion

		#region Find and replace

		public static void* FindText(_winFINDREPLACE* lpfr)
		{
			return CommDlgFindReplace(lpfr, false);
		}

		public static void* ReplaceText(_winFINDREPLACE* lpfr)
		{
			return CommDlgFindReplace(lpfr, true);
		}

		/// <summary>
		/// The modeless dialog: a visible popup window of the dialog class "#32770" owned by
		/// hwndOwner (null and CDERR_DIALOGFAILURE when it cannot be made). The owner hears of the
		/// user's actions through the registered FINDMSGSTRING message (later task).
		/// </summary>
		private static void* CommDlgFindReplace(_winFINDREPLACE* lpfr, bool lReplace)
		{
			nCommDlgError = 0;
			if (lpfr == null || lpfr->lStructSize != (uint)sizeof(_winFINDREPLACE)) {
				CommDlgFail(1 /* CDERR_STRUCTSIZE */);
				return null;
			}
			if ((IntPtr)lpfr->lpstrFindWhat == IntPtr.Zero || lpfr->wFindWhatLen == 0
				|| (lReplace && ((IntPtr)lpfr->lpstrReplaceWith == IntPtr.Zero || lpfr->wReplaceWithLen == 0))) {
				CommDlgFail(0x4001 /* FRERR_BUFFERLENGTHZERO */);
				return null;
			}
			if (!IsWindow(lpfr->hwndOwner)) {
				CommDlgFail(0xFFFF /* CDERR_DIALOGFAILURE */);
				return null;
			}
			void* hDlg = __CreateDialogWindow(lReplace ? "Replace" : "Find", (uint)(WS_POPUP | WS_CAPTION | WS_SYSMENU | WS_VISIBLE), 100, 100, 350, lReplace ? 180 : 130, lpfr->hwndOwner, null);
			if (hDlg == null) {
				CommDlgFail(0xFFFF /* CDERR_DIALOGFAILURE */);
				return null;
			}
			// Later: WM_INITDIALOG to lpfnHook (FR_ENABLEHOOK) with lpfr, and the user's queued
			// find/replace actions, go here.
			return hDlg;
		}

		#endregion

		#region Printing

		/// <summary>
		/// The user confirms the printer: PD_RETURNDEFAULT needs hDevMode and hDevNames null
		/// (else PDERR_RETDEFFAILURE); missing hDevMode/hDevNames are made for the stand-in's
		/// printer (A4, portrait, one copy); PD_RETURNDC / PD_RETURNIC make hDC.
		/// </summary>
		public static bool PrintDlg(_WINPRINTDLG* lppd)
		{
			nCommDlgError = 0;
			if (lppd == null || lppd->lStructSize != (uint)sizeof(_WINPRINTDLG)) {
				return CommDlgFail(1 /* CDERR_STRUCTSIZE */);
			}
			if ((lppd->Flags & 0x400 /* PD_RETURNDEFAULT */) != 0 && (lppd->hDevMode != null || lppd->hDevNames != null)) {
				return CommDlgFail(0x1009 /* PDERR_RETDEFFAILURE */);
			}
			// Later: the print or setup hook (PD_ENABLEPRINTHOOK / PD_ENABLESETUPHOOK) and the
			// answers queued by User go here (not for PD_RETURNDEFAULT, which shows nothing).
			CommDlgDevice(ref lppd->hDevMode, ref lppd->hDevNames);
			if ((lppd->Flags & 0x300 /* PD_RETURNDC | PD_RETURNIC */) != 0) {
				void* pDevMode = GlobalLock(lppd->hDevMode);
				lppd->hDC = PrinterCreateDC("winspool", PrinterName, null, pDevMode, (lppd->Flags & 0x100) != 0 ? GdiDCKind.Printer : GdiDCKind.Info);
				GlobalUnlock(lppd->hDevMode);
			}
			return true;
		}

		/// <summary>
		/// The user confirms the page: device handles as PrintDlg; ptPaperSize from the DEVMODE's
		/// paper and orientation; without PSD_MINMARGINS the printer's minimum margins (0.25 inch),
		/// without PSD_MARGINS margins of 25 mm / 1 inch; units PSD_INHUNDREDTHSOFMILLIMETERS unless
		/// PSD_INTHOUSANDTHSOFINCHES is set (then added to Flags).
		/// </summary>
		public static bool PageSetupDlg(_winPAGESETUPDLG* lppd)
		{
			nCommDlgError = 0;
			if (lppd == null || lppd->lStructSize != (uint)sizeof(_winPAGESETUPDLG)) {
				return CommDlgFail(1 /* CDERR_STRUCTSIZE */);
			}
			bool lDefault = (lppd->Flags & 0x400 /* PSD_RETURNDEFAULT */) != 0;
			if (lDefault && (lppd->hDevMode != null || lppd->hDevNames != null)) {
				return CommDlgFail(0x1009 /* PDERR_RETDEFFAILURE */);
			}
			// Later: the page setup hook (PSD_ENABLEPAGESETUPHOOK) and the answers queued by User
			// go here (not for PSD_RETURNDEFAULT).
			CommDlgDevice(ref lppd->hDevMode, ref lppd->hDevNames);
			bool lInches = (lppd->Flags & 4 /* PSD_INTHOUSANDTHSOFINCHES */) != 0;
			if (!lInches) {
				lppd->Flags |= 8 /* PSD_INHUNDREDTHSOFMILLIMETERS */;
			}
			// Paper in 0.1 mm from the DEVMODE (A4 when it names another paper).
			int nWidth = 2100, nHeight = 2970;
			byte* pDevMode = (byte*)GlobalLock(lppd->hDevMode);
			if (pDevMode != null) {
				short nPaper = *(short*)(pDevMode + 46);
				int[,] aPapers = aPrinterPapers;
				for (int i = 0; i < aPapers.GetLength(0); i++) {
					if (aPapers[i, 0] == nPaper) {
						nWidth = aPapers[i, 3];
						nHeight = aPapers[i, 4];
					}
				}
				if (*(short*)(pDevMode + 44) == 2 /* DMORIENT_LANDSCAPE */) {
					(nWidth, nHeight) = (nHeight, nWidth);
				}
				GlobalUnlock(lppd->hDevMode);
			}
			int Units(int nTenthMM) => lInches ? (int)Math.Round(nTenthMM * 100 / 25.4) : nTenthMM * 10;
			lppd->ptPaperSize = new _winPOINT { x = Units(nWidth), y = Units(nHeight) };
			if (!lDefault) {
				if ((lppd->Flags & 1 /* PSD_MINMARGINS */) == 0) {
					int n = lInches ? 250 : 635;
					lppd->rtMinMargin = new _winRECT { left = n, top = n, right = n, bottom = n };
				}
				if ((lppd->Flags & 2 /* PSD_MARGINS */) == 0) {
					int n = lInches ? 1000 : 2500;
					lppd->rtMargin = new _winRECT { left = n, top = n, right = n, bottom = n };
				}
			}
			return true;
		}

		private static void CommDlgDevice(ref void* hDevMode, ref void* hDevNames)
		{
			if (hDevMode == null) {
				hDevMode = PrinterNewDevMode();
			}
			if (hDevNames == null) {
				hDevNames = PrinterNewDevNames();
			}
		}

		#endregion
	}
}
