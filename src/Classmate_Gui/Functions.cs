using System.Collections.Generic;
using System.Runtime.InteropServices;
using Classmate;
using VO;
using XSharp;
using Win32 = VOWin32APILibrary.Functions;
using static VOWin32APILibrary.Functions;

namespace Classmate_Gui
{
	/// <summary>
	/// GUI helpers of the library: the window object link, the application object, the common
	/// dialog hook procedures, dialog templates, language strings and small Windows helpers.
	/// </summary>
	public static unsafe class Functions
	{
		private const int RT_DIALOG = 5;
		private const uint DS_SETFONT = 0x00000040;
		private const uint BFFM_INITIALIZED = 1;
		private const uint FR_DIALOGTERM = 0x0040;

		/// <summary>
		/// The window property (an atom value) that holds the GCHandle of a window's object.
		/// </summary>
		public static ushort nWindowObjectProp = 0xC0A5;

		/// <summary>
		/// The application object.
		/// </summary>
		public static cApplication oApplication = new cApplication();

		/// <summary>
		/// Module handles of the CAPaint image DLL and of the resource DLL icons are extracted from.
		/// </summary>
		public static void* hCAPaint;
		public static void* hCMGUIDLL = (void*)Marshal.GetHINSTANCE(typeof(Functions).Module);

		// The hook procedures of the common dialogs and dialogs; kept referenced by these fields.
		public static readonly _CommonColorDlgProcDelegate delCommonColorDlg = new _CommonColorDlgProcDelegate(_CommonColorDlgProc);
		public static readonly _CommonFileDlgProcDelegate delCommonFileDlg = new _CommonFileDlgProcDelegate(_CommonFileDlgProc);
		public static readonly _CommonFindTextDlgProcDelegate delCommonFindTextDlg = new _CommonFindTextDlgProcDelegate(_CommonFindTextDlgProc);
		public static readonly _CommonFontDlgProcDelegate delCommonFontDlg = new _CommonFontDlgProcDelegate(_CommonFontDlgProc);
		public static readonly _CommonPageSetupDlgProcDelegate delCommonPageSetupDlg = new _CommonPageSetupDlgProcDelegate(_CommonPageSetupDlgProc);
		public static readonly _CommonPrintDlgProcDelegate delCommonPrintDlg = new _CommonPrintDlgProcDelegate(_CommonPrintDlgProc);
		public static readonly _cDialogProcDelegate delDialog = new _cDialogProcDelegate(_DialogProc);
		public static readonly _RTFSetValueDelegate delRTFSetValue = new _RTFSetValueDelegate(_RTFSetValue);

		#region Hook procedures

		private static cWindow _CommonDlgObject(int nSelf)
		{
			return (cWindow)GCHandle.FromIntPtr(((SelfPtr*)Win32.__Ptr(nSelf))->pSelf).Target;
		}

		/// <summary>
		/// Every dialog and common dialog hook: WM_INITDIALOG links the object (nSelf: a SelfPtr,
		/// the structure's lCustData or the init parameter) to the window; each message goes to
		/// its Dispatch (0 before the link: not handled).
		/// </summary>
		private static int _CommonDlgProc(void* hWnd, uint uMsg, uint wParam, int lParam, int nSelf)
		{
			cWindow oDialog = WindowObjectFromHandle((IntPtr)hWnd);
			if (oDialog == null && uMsg == WM_INITDIALOG)
			{
				(oDialog = _CommonDlgObject(nSelf))._LinkWindow(hWnd);
			}
			return oDialog == null ? 0 : oDialog.Dispatch(new cEvent(hWnd, uMsg, wParam, lParam));
		}

		public static int _CommonColorDlgProc(void* hWnd, uint uMsg, uint wParam, int lParam)
		{
			return _CommonDlgProc(hWnd, uMsg, wParam, lParam, uMsg == WM_INITDIALOG ? ((_winCHOOSECOLOR*)Win32.__Ptr(lParam))->lCustData : 0);
		}

		public static int _CommonFileDlgProc(void* hWnd, uint uMsg, uint wParam, int lParam)
		{
			return _CommonDlgProc(hWnd, uMsg, wParam, lParam, uMsg == WM_INITDIALOG ? ((_WINOPENFILENAME*)Win32.__Ptr(lParam))->lCustData : 0);
		}

		/// <summary>
		/// Destroyed with FR_DIALOGTERM set, the dialog ends (EndDialog).
		/// </summary>
		public static int _CommonFindTextDlgProc(void* hWnd, uint uMsg, uint wParam, int lParam)
		{
			cFindDialog oFind = WindowObjectFromHandle((IntPtr)hWnd) as cFindDialog;
			int nResult = _CommonDlgProc(hWnd, uMsg, wParam, lParam, uMsg == WM_INITDIALOG ? ((_winFINDREPLACE*)Win32.__Ptr(lParam))->lCustData : 0);

			if (uMsg == WM_DESTROY && oFind != null && (oFind.Flags & FR_DIALOGTERM) != 0)
			{
				oFind.EndDialog(0);
			}
			return nResult;
		}

		public static int _CommonFontDlgProc(void* hWnd, uint uMsg, uint wParam, int lParam)
		{
			return _CommonDlgProc(hWnd, uMsg, wParam, lParam, uMsg == WM_INITDIALOG ? ((_winCHOOSEFONT*)Win32.__Ptr(lParam))->lCustData : 0);
		}

		public static int _CommonPageSetupDlgProc(void* hWnd, uint uMsg, uint wParam, int lParam)
		{
			return _CommonDlgProc(hWnd, uMsg, wParam, lParam, uMsg == WM_INITDIALOG ? ((_winPAGESETUPDLG*)Win32.__Ptr(lParam))->lCustData : 0);
		}

		public static int _CommonPrintDlgProc(void* hWnd, uint uMsg, uint wParam, int lParam)
		{
			return _CommonDlgProc(hWnd, uMsg, wParam, lParam, uMsg == WM_INITDIALOG ? ((_WINPRINTDLG*)Win32.__Ptr(lParam))->lCustData : 0);
		}

		/// <summary>
		/// The dialog procedure of cModalDialog (DialogBoxParam; the init parameter is its sSelf).
		/// </summary>
		public static int _DialogProc(void* hWnd, uint uMsg, uint wParam, int lParam)
		{
			return _CommonDlgProc(hWnd, uMsg, wParam, lParam, uMsg == WM_INITDIALOG ? lParam : 0);
		}

		/// <summary>
		/// Stream-in callback of cRichEdit.SetText: dwCookie is the control's window; hands over the
		/// next bytes of its pBuffer (nSize long, nCopied given so far); none left ends the stream.
		/// </summary>
		public static uint _RTFSetValue(uint dwCookie, byte* pbBuff, int cb, int* pcb)
		{
			cRichEdit oEdit = WindowObjectFromHandle((IntPtr)dwCookie) as cRichEdit;
			if (oEdit == null)
			{
				return 1;
			}
			uint n = Math.Min((uint)cb, oEdit.nSize - oEdit.nCopied);
			Buffer.MemoryCopy((byte*)oEdit.pBuffer + oEdit.nCopied, pbBuff, cb, n);
			oEdit.nCopied += n;
			*pcb = (int)n;
			return 0;
		}

		/// <summary>
		/// pData is sSelf; BFFM_INITIALIZED links the object to the window.
		/// </summary>
		public static int _CommonBrowseFolderDlgProc(void* hWnd, uint uMsg, int lParam, int pData)
		{
			cWindow oDialog = _CommonDlgObject(pData);

			if (uMsg == BFFM_INITIALIZED)
			{
				oDialog._LinkWindow(hWnd);
			}
			return oDialog.Dispatch(new cEvent(hWnd, uMsg, 0u, lParam));
		}

		#endregion

		#region Shell and OLE entry points

		public static void* SHBrowseForFolder(_winBROWSEINFO* lpbi)
		{
			return Win32.SHBrowseForFolder(lpbi);
		}

		public static int SHGetMalloc(void* ppMalloc)
		{
			return Win32.SHGetMalloc(ppMalloc);
		}

		public static bool SHGetPathFromIDList(void* pidl, __Psz pszPath)
		{
			return Win32.SHGetPathFromIDList(pidl, (IntPtr)pszPath);
		}

		/// <summary>
		/// OLE's own (ole32): installs (holemenu not null) or removes the dispatching of the shared
		/// menu's commands to the in-place object.
		/// </summary>
		[DllImport("ole32.dll")]
		public static extern int OleSetMenuDescriptor(void* holemenu, void* hwndFrame, void* hwndActiveObject, void* lpFrame, void* lpActiveObj);

		/// <summary>
		/// True for a success HRESULT (not negative).
		/// </summary>
		public static bool OLESuccess(int hResult)
		{
			return hResult >= 0;
		}

		/// <summary>
		/// The icon of a COM class (its registered DefaultIcon "file,index"), owned by the cIcon; null
		/// when it has none, as always without a Windows registry.
		/// </summary>
		public static cIcon GetIconOfClassID(cGUID* sGUID)
		{
			if (!OperatingSystem.IsWindows())
				return null;
			string cValue = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("CLSID\\" + (*(Guid*)sGUID).ToString("B") + "\\DefaultIcon")?.GetValue("") as string;
			if (cValue == null)
				return null;
			int nComma = cValue.LastIndexOf(',');
			cIcon oIcon = new cIcon();
			return oIcon.ExtractIcon((nComma < 0 ? cValue : cValue.Substring(0, nComma)).Trim('"'), nComma < 0 ? 0 : int.Parse(cValue.Substring(nComma + 1))) ? oIcon : null;
		}

		#endregion

		/// <summary>
		/// Calls oTarget's method cMethod with aArgs when it has one; true when it was called.
		/// </summary>
		public static bool _SendIfMethod(object oTarget, string cMethod, params __Usual[] aArgs)
		{
			if (!XSharp.RT.Functions.IsMethod(oTarget, cMethod))
			{
				return false;
			}
			XSharp.RT.Functions.Send(new __Usual(oTarget), (__Usual)cMethod, aArgs);
			return true;
		}

		/// <summary>
		/// The object linked to the window (property nWindowObjectProp), or null.
		/// </summary>
		public static cWindow WindowObjectFromHandle(IntPtr hWnd)
		{
			void* pHandle;
			if (hWnd == IntPtr.Zero)
			{
				return null;
			}
			pHandle = Win32.GetProp((void*)hWnd, (IntPtr)nWindowObjectProp);
			if (pHandle == null)
			{
				return null;
			}
			try
			{
				return GCHandle.FromIntPtr((IntPtr)pHandle).Target as cWindow;
			}
			catch (InvalidOperationException)
			{
				return null;
			}
		}

		/// <summary>
		/// Centres hWnd over hWndParent, or over its parent/owner when that is null, or over the
		/// screen when it has none.
		/// </summary>
		public static void CenterWindow(void* hWnd, void* hWndParent)
		{
			_winRECT sWindow;
			_winRECT sOver;
			_winPOINT sPoint;
			bool lChild;

			if (hWnd == null)
			{
				return;
			}
			lChild = ((uint)Win32.GetWindowLong(hWnd, GWL_STYLE) & WS_CHILD) == WS_CHILD;
			if (hWndParent == null)
			{
				hWndParent = Win32.GetParent(hWnd);
			}
			Win32.GetWindowRect(hWnd, &sWindow);
			if (hWndParent != null)
			{
				Win32.GetWindowRect(hWndParent, &sOver);
			}
			else
			{
				sOver.left = 0;
				sOver.top = 0;
				sOver.right = Win32.GetSystemMetrics(SM_CXSCREEN);
				sOver.bottom = Win32.GetSystemMetrics(SM_CYSCREEN);
			}
			sPoint.x = sOver.left + ((sOver.right - sOver.left) - (sWindow.right - sWindow.left)) / 2;
			sPoint.y = sOver.top + ((sOver.bottom - sOver.top) - (sWindow.bottom - sWindow.top)) / 2;
			if (lChild)
			{
				// A child window is placed in its parent's client coordinates.
				Win32.MapWindowPoints(null, Win32.GetParent(hWnd), &sPoint, 1u);
			}
			Win32.SetWindowPos(hWnd, null, sPoint.x, sPoint.y, 0, 0, SWP_NOSIZE | SWP_NOZORDER | SWP_NOACTIVATE);
		}

		/// <summary>
		/// Horizontal pixels per logical inch of the screen (GetDeviceCaps LOGPIXELSX).
		/// </summary>
		public static int CalcHPixelsPerInch()
		{
			return _ScreenCaps(LOGPIXELSX);
		}

		/// <summary>
		/// Vertical pixels per logical inch of the screen (GetDeviceCaps LOGPIXELSY).
		/// </summary>
		public static int CalcVPixelsPerInch()
		{
			return _ScreenCaps(LOGPIXELSY);
		}

		private static int _ScreenCaps(int nIndex)
		{
			void* hDC = Win32.GetDC(null);
			int n = Win32.GetDeviceCaps(hDC, nIndex);
			Win32.ReleaseDC(null, hDC);
			return n;
		}

		/// <summary>
		/// True while the key is down (high bit of GetKeyState).
		/// </summary>
		public static bool IsKeyPressed(uint nVKey)
		{
			return (Win32.GetKeyState((int)nVKey) & 0x8000) != 0;
		}

		/// <summary>
		/// True while the key is toggled on, e.g. Caps Lock or Insert (low bit of GetKeyState).
		/// </summary>
		public static bool IsKeyToggled(uint nVKey)
		{
			return (Win32.GetKeyState((int)nVKey) & 0x0001) != 0;
		}

		/// <summary>
		/// A COLORREF: red in the low byte, then green, then blue.
		/// </summary>
		public static uint RGB(uint r, uint g, uint b)
		{
			return (r & 0xFF) | ((g & 0xFF) << 8) | ((b & 0xFF) << 16);
		}

		/// <summary>
		/// The string nID of the language DLL (Globals.hLangDLL) when one is loaded and has it, else
		/// of the library's own string table; "" when neither has it.
		/// </summary>
		public static string LanguageString(uint nID)
		{
			string cText = null;
			if (Globals.hLangDLL != null)
			{
				cText = _LoadString(Globals.hLangDLL, nID);
			}
			if (string.IsNullOrEmpty(cText))
			{
				cText = _LoadString(hCMGUIDLL, nID);
			}
			return cText ?? "";
		}

		private static string _LoadString(void* hModule, uint nID)
		{
			const int nBufferSize = 1024;
			IntPtr pBuffer = XSharp.RT.Functions.MemAlloc(nBufferSize);
			int nLength = Win32.LoadString(hModule, nID, pBuffer, nBufferSize);
			string cText = nLength > 0 ? XSharp.RT.Functions.Mem2String(pBuffer, (uint)nLength) : null;
			XSharp.RT.Functions.MemFree(pBuffer);
			return cText;
		}

		/// <summary>
		/// Queues a move/size of hWnd in the DeferWindowPos batch hWinPosInfo (Win32 DeferWindowPos).
		/// </summary>
		public static void* DeferWindowPos(void* hWinPosInfo, void* hWnd, void* hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags)
		{
			return Win32.DeferWindowPos(hWinPosInfo, hWnd, hWndInsertAfter, x, y, cx, cy, uFlags);
		}

		/// <summary>
		/// Number of palette colours of a DIB: biClrUsed, else 2^biBitCount up to 8 bits, else 0.
		/// </summary>
		public static int DIBColors(_WINBITMAPINFOHEADER* pBMI)
		{
			if (pBMI->biClrUsed != 0)
			{
				return (int)pBMI->biClrUsed;
			}
			if (pBMI->biBitCount <= 8)
			{
				return 1 << pBMI->biBitCount;
			}
			return 0;
		}

		/// <summary>
		/// A logical palette of the DIB's colour table (right after its header), null when it has none.
		/// </summary>
		public static void* DIBPalette(_WINBITMAPINFO* pBMI)
		{
			int nColors = DIBColors(&pBMI->bmiHeader);
			if (nColors == 0)
				return null;
			byte* pQuad = (byte*)pBMI + pBMI->bmiHeader.biSize;
			_winLOGPALETTE* pPal = (_winLOGPALETTE*)XSharp.RT.Functions.MemAlloc((uint)(4 + nColors * 4));
			pPal->palVersion = 0x300;
			pPal->palNumEntries = (ushort)nColors;
			// RGBQUAD is blue, green, red; PALETTEENTRY red, green, blue, flags.
			for (byte* p = (byte*)&pPal->palPalEntry; nColors-- > 0; p += 4, pQuad += 4)
				*(uint*)p = (uint)(pQuad[2] | pQuad[1] << 8 | pQuad[0] << 16);
			void* hPalette = Win32.CreatePalette(pPal);
			XSharp.RT.Functions.MemFree((IntPtr)pPal);
			return hPalette;
		}

		#region Dialog templates

		/// <summary>
		/// Creates the controls of the dialog template oResourceID (RT_DIALOG, DIALOGEX or DIALOG)
		/// as children of oOwner's window, with their template ids, styles and texts. Dialog units
		/// become pixels by a plain model of the dialog font's base units at 96 dpi: for an 8 point
		/// font x * 1.5 and y * 1.625 (6 by 13 pixel characters), scaled by point size / 8 for other
		/// sizes (8 points without a font). *sRect receives the extent of the controls: 0, 0 to the
		/// largest right and bottom edge. Returns true when at least one control was created.
		/// </summary>
		public static bool CreateControlsFromResource(cWindow oOwner, cResourceID oResourceID, _winRECT* sRect)
		{
			byte* pTemplate;
			byte* pEnd;
			byte* p;
			bool lEx;
			uint nStyle;
			int nItems;
			double nPointSize = 8;
			double nScaleX;
			double nScaleY;
			int nCreated = 0;
			int nRight = 0;
			int nBottom = 0;

			if (sRect != null)
			{
				*sRect = default(_winRECT);
			}
			if (oOwner == null || oResourceID == null || oOwner.hWnd == IntPtr.Zero)
			{
				return false;
			}
			pTemplate = _DialogTemplate(oResourceID, out pEnd, out p, out _);
			if (pTemplate == null)
			{
				return false;
			}
			lEx = *(uint*)pTemplate == 0xFFFF0001;
			nStyle = lEx ? ((_winDLGTEMPLATEEXFIXED*)pTemplate)->style : ((_winDLGTEMPLATEFIXED*)pTemplate)->style;
			nItems = lEx ? ((_winDLGTEMPLATEEXFIXED*)pTemplate)->cDlgItems : ((_winDLGTEMPLATEFIXED*)pTemplate)->cDlgItems;
			if ((nStyle & DS_SETFONT) == DS_SETFONT)
			{
				nPointSize = *(ushort*)p;
				p += 2;
				if (lEx)
				{
					p += 4;                     // weight, italic, charset
				}
				_ReadSzOrOrd(ref p, out _);      // typeface
				if (nPointSize <= 0)
				{
					nPointSize = 8;
				}
			}
			nScaleX = 1.5 * nPointSize / 8;
			nScaleY = 1.625 * nPointSize / 8;

			for (int nItem = 0; nItem < nItems; nItem++)
			{
				uint nItemStyle;
				uint nItemExStyle;
				int nX, nY, nWidth, nHeight;
				uint nID;
				string cClass;
				string cText;
				ushort nClassAtom;
				ushort nTextOrdinal;
				int nExtra;

				// Each item starts on a DWORD boundary of the template.
				p = pTemplate + (((p - pTemplate) + 3) & ~3);
				if (p >= pEnd)
				{
					break;
				}
				if (lEx)
				{
					_winDLGITEMTEMPLATEEXFIXED* sItem = (_winDLGITEMTEMPLATEEXFIXED*)p;
					nItemStyle = sItem->style;
					nItemExStyle = sItem->exStyle;
					nX = sItem->x;
					nY = sItem->y;
					nWidth = sItem->cx;
					nHeight = sItem->cy;
					nID = sItem->id;
					p += sizeof(_winDLGITEMTEMPLATEEXFIXED);
				}
				else
				{
					nItemStyle = *(uint*)p;
					nItemExStyle = *(uint*)(p + 4);
					nX = *(short*)(p + 8);
					nY = *(short*)(p + 10);
					nWidth = *(short*)(p + 12);
					nHeight = *(short*)(p + 14);
					nID = *(ushort*)(p + 16);
					p += 18;
				}
				cClass = _ReadSzOrOrd(ref p, out nClassAtom);
				if (cClass == null)
				{
					cClass = _ClassOfAtom(nClassAtom);
				}
				cText = _ReadSzOrOrd(ref p, out nTextOrdinal);
				nExtra = *(ushort*)p;
				if (lEx)
				{
					p += 2 + nExtra;
				}
				else
				{
					// In a DIALOG template the count includes its own word.
					p += nExtra >= 2 ? nExtra : 2;
				}
				if (cClass == null)
				{
					continue;
				}

				nX = (int)Math.Round(nX * nScaleX);
				nY = (int)Math.Round(nY * nScaleY);
				nWidth = (int)Math.Round(nWidth * nScaleX);
				nHeight = (int)Math.Round(nHeight * nScaleY);
				if (_CreateWindowEx(nItemExStyle, cClass, cText, nItemStyle | WS_CHILD, nX, nY, nWidth, nHeight, (void*)oOwner.hWnd, (void*)(long)nID, null) != null)
				{
					nCreated++;
					nRight = Math.Max(nRight, nX + nWidth);
					nBottom = Math.Max(nBottom, nY + nHeight);
				}
			}
			if (sRect != null)
			{
				sRect->right = nRight;
				sRect->bottom = nBottom;
			}
			return nCreated > 0;
		}

		/// <summary>
		/// The caption of the dialog template oResourceID ("" when it has none or is missing).
		/// </summary>
		public static string DialogTemplateCaption(cResourceID oResourceID)
		{
			_DialogTemplate(oResourceID, out _, out _, out string cTitle);
			return cTitle;
		}

		/// <summary>
		/// The dialog template oResourceID (DIALOGEX or DIALOG; null when it is missing) with its end
		/// in pEnd, its title in cTitle and p past the header's menu, class and title fields.
		/// </summary>
		private static byte* _DialogTemplate(cResourceID oResourceID, out byte* pEnd, out byte* p, out string cTitle)
		{
			void* hResInfo = Win32.FindResource(oResourceID.HInstance, (IntPtr)oResourceID.Address, (IntPtr)RT_DIALOG);
			byte* pTemplate = hResInfo == null ? null : (byte*)Win32.LockResource(Win32.LoadResource(oResourceID.HInstance, hResInfo));
			pEnd = p = pTemplate;
			cTitle = "";
			if (pTemplate == null)
			{
				return null;
			}
			pEnd += Win32.SizeofResource(oResourceID.HInstance, hResInfo);
			p += *(uint*)p == 0xFFFF0001 ? sizeof(_winDLGTEMPLATEEXFIXED) : sizeof(_winDLGTEMPLATEFIXED);
			_ReadSzOrOrd(ref p, out _);          // menu
			_ReadSzOrOrd(ref p, out _);          // window class
			cTitle = _ReadSzOrOrd(ref p, out _) ?? "";
			return pTemplate;
		}

		/// <summary>
		/// Reads a template field that is 0 (none), 0xFFFF and an ordinal, or a UTF-16 string ending
		/// in 0; returns the string (null for none or an ordinal) and moves p past the field.
		/// </summary>
		private static string _ReadSzOrOrd(ref byte* p, out ushort nOrdinal)
		{
			ushort* pWord = (ushort*)p;
			nOrdinal = 0;
			if (pWord[0] == 0)
			{
				p += 2;
				return null;
			}
			if (pWord[0] == 0xFFFF)
			{
				nOrdinal = pWord[1];
				p += 4;
				return null;
			}
			string cText = new string((char*)pWord);
			p += (cText.Length + 1) * 2;
			return cText;
		}

		/// <summary>
		/// The class name of a predefined control class atom of a dialog template.
		/// </summary>
		private static string _ClassOfAtom(ushort nAtom)
		{
			switch (nAtom)
			{
				case 0x0080: return "Button";
				case 0x0081: return "Edit";
				case 0x0082: return "Static";
				case 0x0083: return "ListBox";
				case 0x0084: return "ScrollBar";
				case 0x0085: return "ComboBox";
			}
			return null;
		}

		/// <summary>
		/// CreateWindowEx in the library's module with the class name and text (null: none) as strings.
		/// </summary>
		public static void* _CreateWindowEx(uint nExStyle, string cClass, string cText, uint nStyle, int nX, int nY, int nWidth, int nHeight, void* hParent, void* hMenu, void* pParam)
		{
			List<IntPtr> aPsz = new List<IntPtr>();
			try
			{
				return Win32.CreateWindowEx(nExStyle,
					XSharp.Internal.CompilerServices.String2Psz(cClass, aPsz),
					cText == null ? IntPtr.Zero : XSharp.Internal.CompilerServices.String2Psz(cText, aPsz),
					nStyle, nX, nY, nWidth, nHeight, hParent, hMenu, hCMGUIDLL, pParam);
			}
			finally
			{
				XSharp.Internal.CompilerServices.String2PszRelease(aPsz);
			}
		}

		#endregion
	}
}
