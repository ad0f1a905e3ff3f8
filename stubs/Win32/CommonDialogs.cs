// Stand-in for the Windows common dialogs of comdlg32 (GetOpenFileName, GetSaveFileName,
// ChooseColor, ChooseFont, FindText, ReplaceText, PrintDlg, PageSetupDlg, CommDlgExtendedError)
// and the folder browser of shell32 as the VO SDK wraps them. Each dialog checks lStructSize
// (CDERR_STRUCTSIZE otherwise), opens a "#32770" window, calls the hook as Windows does, then
// answers as a user who confirms what the structure holds, filling in what Windows fills in on OK
// (file offsets, point size, device handles, paper size), unless User holds a queued answer.
using System;
using System.Collections.Generic;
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

		/// <summary>Clears the error; a missing structure, or one whose lStructSize (its first field) is not nSize, fails with CDERR_STRUCTSIZE.</summary>
		private static bool CommDlgStart(void* p, int nSize)
		{
			nCommDlgError = p == null || *(uint*)p != (uint)nSize ? 1u /* CDERR_STRUCTSIZE */ : 0u;
			return nCommDlgError == 0;
		}

		/// <summary>Sets the error (CDERR_INITIALIZATION 2, PDERR_RETDEFFAILURE 0x1009, ...) and answers FALSE.</summary>
		private static bool CommDlgFail(uint nError)
		{
			nCommDlgError = nError;
			return false;
		}

		/// <summary>
		/// A "#32770" popup owned by hOwner; pHook (if any) is its dialog procedure, or that of a
		/// child dialog (lChild: explorer-style file dialog), and gets WM_INITDIALOG with pStruct.
		/// </summary>
		private static void* CommDlgOpen(string cCaption, void* hOwner, void* pHook, void* pStruct, bool lChild, out void* hHook)
		{
			void* hDlg = __CreateDialogWindow(cCaption, (uint)(WS_POPUP | WS_CAPTION | WS_SYSMENU | WS_VISIBLE), 100, 100, 420, 320, hOwner, lChild ? null : pHook);
			hHook = pHook == null ? null : lChild ? __CreateDialogWindow("", (uint)(WS_CHILD | WS_VISIBLE), 0, 0, 420, 320, hDlg, pHook) : hDlg;
			if (hHook != null) {
				SendMessage(hHook, WM_INITDIALOG, 0, (int)(long)pStruct);
			}
			return hDlg;
		}

		private static object CommDlgAnswer()
		{
			return User.__aAnswers.Count > 0 ? User.__aAnswers.Dequeue() : null;
		}

		/// <summary>__WriteString, but a null string leaves the buffer as it is.</summary>
		private static void CommDlgCopy(void* p, int nMax, string c)
		{
			if (c != null) {
				__WriteString((IntPtr)p, c, nMax);
			}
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
		/// The user confirms the name in lpstrFile (an empty one: cancel) or picks the queued files;
		/// the hook gets CDN_INITDONE, then CDN_FILEOK for each pick: a nonzero DWL_MSGRESULT
		/// rejects it and the next answer is taken (none: cancel).
		/// </summary>
		private static bool CommDlgFile(_WINOPENFILENAME* lpofn, bool lSave)
		{
			if (!CommDlgStart(lpofn, sizeof(_WINOPENFILENAME))) {
				return false;
			}
			if ((IntPtr)lpofn->lpstrFile == IntPtr.Zero || lpofn->nMaxFile == 0) {
				return CommDlgFail(2 /* CDERR_INITIALIZATION */);
			}
			User.LastOpenFileName = *lpofn;
			void* hDlg = CommDlgOpen(lSave ? "Save As" : "Open", lpofn->hwndOwner, (lpofn->Flags & OFN_ENABLEHOOK) != 0 ? lpofn->lpfnHook : null, lpofn, true, out void* hHook);
			_winOFNOTIFY* pNotify = (_winOFNOTIFY*)Arena.Alloc((uint)sizeof(_winOFNOTIFY));
			pNotify->hdr.hwndFrom = hDlg;
			pNotify->lpOFN = lpofn;
			CommDlgNotify(hHook, pNotify, unchecked((uint)-601) /* CDN_INITDONE */);
			bool lOk = false;
			for (bool lFirst = true; ; lFirst = false) {
				object o = CommDlgAnswer();
				string[] aFiles = o as string[] ?? (o == null && lFirst ? new[] { __ReadString(lpofn->lpstrFile) } : null);
				if (aFiles == null || aFiles[0].Length == 0 || !CommDlgSetFiles(lpofn, aFiles)) {
					break;
				}
				pNotify->pszFile = lpofn->lpstrFile;
				if (!CommDlgNotify(hHook, pNotify, unchecked((uint)-606) /* CDN_FILEOK */)) {
					lOk = true;
					break;
				}
			}
			Arena.Free((IntPtr)pNotify);
			DestroyWindow(hDlg);
			return lOk;
		}

		/// <summary>
		/// One full name (plus the default extension if it has none) with its offsets and title;
		/// with OFN_ALLOWMULTISELECT several of one directory as "dir\0name\0name\0\0" (spaces
		/// without OFN_EXPLORER).
		/// </summary>
		private static bool CommDlgSetFiles(_WINOPENFILENAME* lpofn, string[] aFiles)
		{
			string cFile = aFiles[0];
			int nName = Math.Max(cFile.LastIndexOf('\\'), cFile.LastIndexOf('/')) + 1;
			int nDot = cFile.LastIndexOf('.');
			if (aFiles.Length > 1 && (lpofn->Flags & 0x200 /* OFN_ALLOWMULTISELECT */) != 0) {
				string cDelimiter = (lpofn->Flags & 0x80000 /* OFN_EXPLORER */) != 0 ? "\0" : " ";
				cFile = cFile.Substring(0, nName - 1) + cDelimiter + string.Join(cDelimiter, Array.ConvertAll(aFiles, c => c.Substring(nName)));
				nDot = 0;
			}
			else {
				if (nDot < nName && __ReadString(lpofn->lpstrDefExt).Length > 0) {
					cFile += "." + __ReadString(lpofn->lpstrDefExt);
					nDot = cFile.LastIndexOf('.');
				}
				nDot = nDot < nName ? cFile.Length : nDot == cFile.Length - 1 ? 0 : nDot + 1;
				CommDlgCopy((void*)(IntPtr)lpofn->lpstrFileTitle, (int)lpofn->nMaxFileTitle, cFile.Substring(nName));
			}
			byte[] aFile = __Bytes(cFile + "\0\0");
			if (aFile.Length > lpofn->nMaxFile) {
				return CommDlgFail(0x3003 /* FNERR_BUFFERTOOSMALL */);
			}
			Marshal.Copy(aFile, 0, (IntPtr)lpofn->lpstrFile, aFile.Length);
			lpofn->nFileOffset = (ushort)nName;
			lpofn->nFileExtension = (ushort)nDot;
			return true;
		}

		/// <summary>True when the hook set DWL_MSGRESULT nonzero.</summary>
		private static bool CommDlgNotify(void* hHook, _winOFNOTIFY* pNotify, uint nCode)
		{
			if (hHook == null) {
				return false;
			}
			pNotify->hdr._code = nCode;
			SetWindowLong(hHook, DWL_MSGRESULT, 0);
			SendMessage(hHook, WM_NOTIFY, 0, (int)(long)pNotify);
			return GetWindowLong(hHook, 0) != 0;
		}

		#endregion

		#region Colour and font

		/// <summary>The user confirms the colour shown: rgbResult with CC_RGBINIT, else black.</summary>
		public static bool ChooseColor(_winCHOOSECOLOR* lpcc)
		{
			if (!CommDlgStart(lpcc, sizeof(_winCHOOSECOLOR))) {
				return false;
			}
			User.LastChooseColor = *lpcc;
			DestroyWindow(CommDlgOpen("Color", lpcc->hwndOwner, (lpcc->Flags & 0x10 /* CC_ENABLEHOOK */) != 0 ? lpcc->lpfnHook : null, lpcc, false, out _));
			object o = CommDlgAnswer();
			if (o is uint nColor) {
				lpcc->rgbResult = nColor;
			}
			else if (o != null) {
				return false;
			}
			else if ((lpcc->Flags & 1 /* CC_RGBINIT */) == 0) {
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
			if (!CommDlgStart(lpcf, sizeof(_winCHOOSEFONT))) {
				return false;
			}
			if (lpcf->lpLogFont == null) {
				return CommDlgFail(2 /* CDERR_INITIALIZATION */);
			}
			_winLOGFONT* pFont = lpcf->lpLogFont;
			User.LastChooseFont = *lpcf;
			User.LastLogFont = *pFont;
			DestroyWindow(CommDlgOpen("Font", lpcf->hwndOwner, (lpcf->Flags & 8 /* CF_ENABLEHOOK */) != 0 ? lpcf->lpfnHook : null, lpcf, false, out _));
			object o = CommDlgAnswer();
			int nDpi = 96;
			GdiDC oDC = GdiGetDC(lpcf->hDC);
			if (oDC != null && (lpcf->Flags & 2 /* CF_PRINTERFONTS */) != 0) {
				nDpi = GdiDeviceCaps(oDC, LOGPIXELSY);
			}
			if (o is (string cFace, double nPoints, uint nColor)) {
				CommDlgCopy(pFont->lfFaceName, 32, cFace);
				lpcf->iPointSize = (int)Math.Round(nPoints * 10);
				pFont->lfHeight = -(lpcf->iPointSize * nDpi + 360) / 720;
				lpcf->rgbColors = nColor;
			}
			else if (o != null) {
				return false;
			}
			else {
				int nCharHeight = pFont->lfHeight < 0 ? -pFont->lfHeight : pFont->lfHeight - (pFont->lfHeight * 3 + 8) / 16;
				if (pFont->lfHeight == 0) {
					nCharHeight = 13;
				}
				lpcf->iPointSize = (nCharHeight * 720 + nDpi / 2) / nDpi;
			}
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
		/// The modeless dialog. The user acts in the program's message loop: while answers are
		/// queued, each posted turn takes one (not a find action: close), sets the texts and FR_
		/// flags in lpfr and sends "commdlg_FindReplace" to the owner; FR_DIALOGTERM destroys it.
		/// </summary>
		private static void* CommDlgFindReplace(_winFINDREPLACE* lpfr, bool lReplace)
		{
			if (!CommDlgStart(lpfr, sizeof(_winFINDREPLACE))) {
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
			void* hDlg = CommDlgSubclass(CommDlgOpen(lReplace ? "Replace" : "Find", lpfr->hwndOwner, (lpfr->Flags & FR_ENABLEHOOK) != 0 ? lpfr->lpfnHook : null, lpfr, false, out _));
			if (User.__aAnswers.Count > 0) {
				PostMessage(hDlg, CommDlgUserTurn, 0, (int)(long)lpfr);
			}
			return hDlg;
		}

		private const uint CommDlgUserTurn = 0xBFF0;
		private static IntPtr pCommDlgProc;

		private static void* CommDlgSubclass(void* hDlg)
		{
			if (pCommDlgProc == IntPtr.Zero) {
				pCommDlgProc = (IntPtr)__ProcPointer(CommDlgProc);
			}
			__W(hDlg).pWndProc = (void*)pCommDlgProc;
			return hDlg;
		}

		/// <summary>The find/replace and browse dialogs: the user's turn, BFFM_SETSELECTION.</summary>
		private static int CommDlgProc(void* hDlg, uint uMsg, uint wParam, int lParam)
		{
			switch (uMsg) {
				case CommDlgUserTurn:
					_winFINDREPLACE* lpfr = (_winFINDREPLACE*)__Ptr(lParam);
					(uint nFlags, string cFind, string cReplace) = CommDlgAnswer() is ValueTuple<uint, string, string> a ? a : (0x40u /* FR_DIALOGTERM */, null, null);
					CommDlgCopy((void*)(IntPtr)lpfr->lpstrFindWhat, lpfr->wFindWhatLen, cFind);
					CommDlgCopy((void*)(IntPtr)lpfr->lpstrReplaceWith, lpfr->wReplaceWithLen, cReplace);
					lpfr->Flags = (lpfr->Flags & ~0x7Fu) | nFlags;
					SendMessage(lpfr->hwndOwner, __AddAtom("commdlg_FindReplace"), 0, lParam);
					if ((nFlags & 0x40) != 0) {
						DestroyWindow(hDlg);
					}
					else if (User.__aAnswers.Count > 0) {
						PostMessage(hDlg, CommDlgUserTurn, 0, lParam);
					}
					return 0;
				case 1126: // BFFM_SETSELECTIONA: lParam a path (wParam TRUE) or an item list
					void* pidl = CommDlgItemList(cBrowseFolder = __ReadString((IntPtr)((byte*)__Ptr(lParam) + (wParam != 0 ? 0 : 2))));
					__CallProc(pBrowseInfo->lpfn, hDlg, 2 /* BFFM_SELCHANGED */, (uint)(long)pidl, pBrowseInfo->lParam);
					Arena.Free((IntPtr)pidl);
					return 0;
			}
			return DefDlgProc(hDlg, uMsg, wParam, lParam);
		}

		#endregion

		#region Printing

		/// <summary>
		/// The user confirms the printer (or the queued pages): PD_RETURNDEFAULT needs hDevMode and hDevNames null
		/// (else PDERR_RETDEFFAILURE); missing hDevMode/hDevNames are made for the stand-in's
		/// printer (A4, portrait, one copy); PD_RETURNDC / PD_RETURNIC make hDC.
		/// </summary>
		public static bool PrintDlg(_WINPRINTDLG* lppd)
		{
			if (!CommDlgStart(lppd, sizeof(_WINPRINTDLG))) {
				return false;
			}
			if ((lppd->Flags & 0x400 /* PD_RETURNDEFAULT */) != 0 && (lppd->hDevMode != null || lppd->hDevNames != null)) {
				return CommDlgFail(0x1009 /* PDERR_RETDEFFAILURE */);
			}
			User.LastPrintDlg = *lppd;
			if ((lppd->Flags & 0x400) == 0) {
				bool lSetup = (lppd->Flags & PD_PRINTSETUP) != 0;
				void* pHook = (lppd->Flags & (lSetup ? PD_ENABLESETUPHOOK : PD_ENABLEPRINTHOOK)) == 0 ? null : lSetup ? lppd->lpfnSetupHook : lppd->lpfnPrintHook;
				DestroyWindow(CommDlgOpen(lSetup ? "Print Setup" : "Print", lppd->hwndOwner, pHook, lppd, false, out _));
				object o = CommDlgAnswer();
				if (o is (ushort nFrom, ushort nTo, ushort nCopies, uint nFlags)) {
					lppd->nFromPage = nFrom;
					lppd->nToPage = nTo;
					lppd->nCopies = nCopies;
					lppd->Flags = (lppd->Flags & ~3u) | nFlags;
				}
				else if (o != null) {
					return false;
				}
			}
			CommDlgDevice(ref lppd->hDevMode, ref lppd->hDevNames);
			if ((lppd->Flags & 0x300 /* PD_RETURNDC | PD_RETURNIC */) != 0) {
				void* pDevMode = GlobalLock(lppd->hDevMode);
				lppd->hDC = PrinterCreateDC("winspool", PrinterName, pDevMode, (lppd->Flags & 0x100) != 0 ? GdiDCKind.Printer : GdiDCKind.Info);
				GlobalUnlock(lppd->hDevMode);
			}
			return true;
		}

		/// <summary>
		/// The user confirms the page (any queued answer cancels): device handles as PrintDlg; ptPaperSize from the DEVMODE's
		/// paper and orientation; without PSD_MINMARGINS the printer's minimum margins (0.25 inch),
		/// without PSD_MARGINS margins of 25 mm / 1 inch; units PSD_INHUNDREDTHSOFMILLIMETERS unless
		/// PSD_INTHOUSANDTHSOFINCHES is set (then added to Flags).
		/// </summary>
		public static bool PageSetupDlg(_winPAGESETUPDLG* lppd)
		{
			if (!CommDlgStart(lppd, sizeof(_winPAGESETUPDLG))) {
				return false;
			}
			bool lDefault = (lppd->Flags & 0x400 /* PSD_RETURNDEFAULT */) != 0;
			if (lDefault && (lppd->hDevMode != null || lppd->hDevNames != null)) {
				return CommDlgFail(0x1009 /* PDERR_RETDEFFAILURE */);
			}
			User.LastPageSetupDlg = *lppd;
			if (!lDefault) {
				DestroyWindow(CommDlgOpen("Page Setup", lppd->hwndOwner, (lppd->Flags & PSD_ENABLEPAGESETUPHOOK) != 0 ? lppd->lpfnPageSetupHook : null, lppd, false, out _));
				if (CommDlgAnswer() != null) {
					return false;
				}
			}
			CommDlgDevice(ref lppd->hDevMode, ref lppd->hDevNames);
			bool lInches = (lppd->Flags & 4 /* PSD_INTHOUSANDTHSOFINCHES */) != 0;
			if (!lInches) {
				lppd->Flags |= 8 /* PSD_INHUNDREDTHSOFMILLIMETERS */;
			}
			// Paper in 0.1 mm from the DEVMODE (A4 when it names another paper).
			int nWidth = 2100, nHeight = 2970;
			byte* pDevMode = (byte*)GlobalLock(lppd->hDevMode);
			if (pDevMode != null) {
				int nPaper = PrinterPaper(pDevMode);
				if (nPaper >= 0) {
					nWidth = aPrinterPapers[nPaper, 3];
					nHeight = aPrinterPapers[nPaper, 4];
				}
				if (*(short*)(pDevMode + 44) == 2 /* DMORIENT_LANDSCAPE */) {
					(nWidth, nHeight) = (nHeight, nWidth);
				}
				GlobalUnlock(lppd->hDevMode);
			}
			int Units(int nTenthMM) => lInches ? (int)Math.Round(nTenthMM * 100 / 25.4) : nTenthMM * 10;
			lppd->ptPaperSize = new _winPOINT { x = Units(nWidth), y = Units(nHeight) };
			if (!lDefault) {
				if ((lppd->Flags & PSD_MINMARGINS) == 0) {
					int n = lInches ? 250 : 635;
					lppd->rtMinMargin = new _winRECT { left = n, top = n, right = n, bottom = n };
				}
				if ((lppd->Flags & PSD_MARGINS) == 0) {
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

		#region Folder browser

		private struct __BrowseInfo
		{
			public void* hwndOwner, pidlRoot, pszDisplayName, lpszTitle;
			public uint ulFlags;
			public void* lpfn;
			public int lParam, iImage;
		}

		private static __BrowseInfo* pBrowseInfo;
		private static string cBrowseFolder;

		/// <summary>
		/// lpfn gets BFFM_INITIALIZED, then BFFM_SELCHANGED when the selection moves; the user
		/// confirms it: its item list (null when an answer of another dialog is queued).
		/// </summary>
		public static void* SHBrowseForFolder(void* lpbi)
		{
			__BrowseInfo* bi = pBrowseInfo = (__BrowseInfo*)lpbi;
			cBrowseFolder = "";
			void* hDlg = CommDlgSubclass(CommDlgOpen("Browse For Folder", bi->hwndOwner, null, null, false, out _));
			__CallProc(bi->lpfn, hDlg, 1 /* BFFM_INITIALIZED */, 0, bi->lParam);
			object o = CommDlgAnswer();
			DestroyWindow(hDlg);
			return o != null ? null : CommDlgItemList(cBrowseFolder);
		}

		/// <summary>An item list in the arena (freed by IMalloc): one item (size, path, 0), then size 0.</summary>
		private static void* CommDlgItemList(string cPath)
		{
			byte[] a = __Bytes(cPath);
			byte* p = (byte*)Arena.Alloc((uint)a.Length + 5);
			*(ushort*)p = (ushort)(a.Length + 3);
			Marshal.Copy(a, 0, (IntPtr)(p + 2), a.Length);
			return p;
		}

		public static bool SHGetPathFromIDList(void* pidl, IntPtr pszPath)
		{
			if (pidl == null) {
				return false;
			}
			CommDlgCopy((void*)pszPath, 260, __ReadString((IntPtr)((byte*)pidl + 2)));
			return true;
		}

		private static void** pShellMalloc;

		/// <summary>The IMalloc of the item lists: Free frees; the other calls answer 0.</summary>
		public static int SHGetMalloc(void* ppMalloc)
		{
			if (pShellMalloc == null) {
				void** p = (void**)Arena.Alloc(80);
				p[0] = p + 1;
				p[1] = (delegate* unmanaged<void*, Guid*, void**, int>)&CommDlgMallocQuery;
				p[2] = p[3] = (delegate* unmanaged<void*, uint>)&CommDlgMallocRef;
				p[4] = p[5] = p[7] = p[8] = p[9] = (delegate* unmanaged<void*, nint>)&CommDlgMallocNone;
				p[6] = (delegate* unmanaged<void*, void*, void>)&CommDlgMallocFree;
				pShellMalloc = p;
			}
			*(void**)ppMalloc = pShellMalloc;
			return 0;
		}

		[UnmanagedCallersOnly] private static int CommDlgMallocQuery(void* p, Guid* riid, void** ppv) { *ppv = p; return 0; }
		[UnmanagedCallersOnly] private static uint CommDlgMallocRef(void* p) => 1;
		[UnmanagedCallersOnly] private static nint CommDlgMallocNone(void* p) => 0;
		[UnmanagedCallersOnly] private static void CommDlgMallocFree(void* p, void* pv) => Arena.Free((IntPtr)pv);

		#endregion
	}

	/// <summary>The answers to the common dialogs, and what each kind was last handed.</summary>
	public static unsafe partial class User
	{
		internal static readonly Queue<object> __aAnswers = new Queue<object>();
		public static _WINOPENFILENAME LastOpenFileName;
		public static _winCHOOSECOLOR LastChooseColor;
		public static _winCHOOSEFONT LastChooseFont;
		public static _winLOGFONT LastLogFont;
		public static _WINPRINTDLG LastPrintDlg;
		public static _winPAGESETUPDLG LastPageSetupDlg;

		public static void QueueFileAnswer(params string[] aFiles) => __aAnswers.Enqueue(aFiles);

		public static void QueueColorAnswer(uint nColor) => __aAnswers.Enqueue(nColor);

		public static void QueueFontAnswer(string cFace, double nPointSize, uint nColor) => __aAnswers.Enqueue((cFace, nPointSize, nColor));

		/// <summary>nFlags: the button (FR_FINDNEXT, FR_REPLACE, FR_REPLACEALL, FR_DIALOGTERM) and the options ticked.</summary>
		public static void QueueFindAnswer(uint nFlags, string cFind = null, string cReplace = null) => __aAnswers.Enqueue((nFlags, cFind, cReplace));

		/// <summary>nFlags: PD_PAGENUMS, PD_SELECTION or 0 (all).</summary>
		public static void QueuePrintAnswer(ushort nFromPage, ushort nToPage, ushort nCopies, uint nFlags) => __aAnswers.Enqueue((nFromPage, nToPage, nCopies, nFlags));
	}
}
