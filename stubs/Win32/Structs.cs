// Stand-in for the Windows structures of the VO SDK (namespace VO): the full Windows field order,
// 64-bit layout (pointers and handles are void*, 8 bytes), WPARAM fields uint and LPARAM fields int
// as the VO SDK declares them.
using System.Runtime.InteropServices;
using XSharp;

namespace VO
{
	[StructLayout(LayoutKind.Sequential)]
	public struct _winRECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct _winPOINT
	{
		public int x;
		public int y;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _winMSG
	{
		public void* hwnd;
		public uint message;
		public uint wParam;
		/// <summary>
		/// The 64-bit Windows MSG has 8-byte wParam and lParam, so time and pt lie at other offsets
		/// there than in this struct.
		/// </summary>
		public int lParam;
		public uint time;
		public _winPOINT pt;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _winPAINTSTRUCT
	{
		public void* hdc;
		public int fErase;
		public _winRECT rcPaint;
		public int fRestore;
		public int fIncUpdate;
		public fixed byte rgbReserved[32];
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct _winSCROLLINFO
	{
		public uint cbSize;
		public uint fMask;
		public int nMin;
		public int nMax;
		public uint nPage;
		public int nPos;
		public int nTrackPos;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _winNMHDR
	{
		public void* hwndFrom;
		/// <summary>
		/// In the 64-bit Windows NMHDR idFrom is UINT_PTR, 8 bytes, so this 4-byte field makes the
		/// header, and _winOFNOTIFY built on it, smaller than there.
		/// </summary>
		public uint idFrom;
		public uint _code;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _WINOPENFILENAME
	{
		public uint lStructSize;
		public void* hwndOwner;
		public void* hInstance;
		public __Psz lpstrFilter;
		public __Psz lpstrCustomFilter;
		public uint nMaxCustFilter;
		public uint nFilterIndex;
		public __Psz lpstrFile;
		public uint nMaxFile;
		public __Psz lpstrFileTitle;
		public uint nMaxFileTitle;
		public __Psz lpstrInitialDir;
		public __Psz lpstrTitle;
		public uint Flags;
		public ushort nFileOffset;
		public ushort nFileExtension;
		public __Psz lpstrDefExt;
		/// <summary>
		/// lCustData is an 8-byte LPARAM in the 64-bit Windows OPENFILENAME, so every field after
		/// it sits at another offset there.
		/// </summary>
		public int lCustData;
		public void* lpfnHook;
		public __Psz lpTemplateName;
		public void* pvReserved;
		public uint dwReserved;
		public uint FlagsEx;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _winOFNOTIFY
	{
		public _winNMHDR hdr;
		public _WINOPENFILENAME* lpOFN;
		public __Psz pszFile;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _winCHOOSECOLOR
	{
		public uint lStructSize;
		public void* hwndOwner;
		public void* hInstance;
		public uint rgbResult;
		public void* lpCustColors;
		public uint Flags;
		public int lCustData;
		public void* lpfnHook;
		public __Psz lpTemplateName;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _winLOGFONT
	{
		public int lfHeight;
		public int lfWidth;
		public int lfEscapement;
		public int lfOrientation;
		public int lfWeight;
		public byte lfItalic;
		public byte lfUnderline;
		public byte lfStrikeOut;
		public byte lfCharSet;
		public byte lfOutPrecision;
		public byte lfClipPrecision;
		public byte lfQuality;
		public byte lfPitchAndFamily;
		public fixed byte lfFaceName[32];
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _winCHOOSEFONT
	{
		public uint lStructSize;
		public void* hwndOwner;
		public void* hDC;
		public _winLOGFONT* lpLogFont;
		public int iPointSize;
		public uint Flags;
		public uint rgbColors;
		public int lCustData;
		public void* lpfnHook;
		public __Psz lpTemplateName;
		public void* hInstance;
		public __Psz lpszStyle;
		public ushort nFontType;
		public ushort ___MISSING_ALIGNMENT__;
		public int nSizeMin;
		public int nSizeMax;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _winFINDREPLACE
	{
		public uint lStructSize;
		public void* hwndOwner;
		public void* hInstance;
		public uint Flags;
		public __Psz lpstrFindWhat;
		public __Psz lpstrReplaceWith;
		public ushort wFindWhatLen;
		public ushort wReplaceWithLen;
		public int lCustData;
		public void* lpfnHook;
		public __Psz lpTemplateName;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _WINPRINTDLG
	{
		public uint lStructSize;
		public void* hwndOwner;
		public void* hDevMode;
		public void* hDevNames;
		public void* hDC;
		public uint Flags;
		public ushort nFromPage;
		public ushort nToPage;
		public ushort nMinPage;
		public ushort nMaxPage;
		public ushort nCopies;
		public void* hInstance;
		public int lCustData;
		public void* lpfnPrintHook;
		public void* lpfnSetupHook;
		public __Psz lpPrintTemplateName;
		public __Psz lpSetupTemplateName;
		public void* hPrintTemplate;
		public void* hSetupTemplate;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _winPAGESETUPDLG
	{
		public uint lStructSize;
		public void* hwndOwner;
		public void* hDevMode;
		public void* hDevNames;
		public uint Flags;
		public _winPOINT ptPaperSize;
		public _winRECT rtMinMargin;
		public _winRECT rtMargin;
		public void* hInstance;
		public int lCustData;
		public void* lpfnPageSetupHook;
		public void* lpfnPagePaintHook;
		public __Psz lpPageSetupTemplateName;
		public void* hPageSetupTemplate;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _WINBITMAP
	{
		public int bmType;
		public int bmWidth;
		public int bmHeight;
		public int bmWidthBytes;
		public ushort bmPlanes;
		public ushort bmBitsPixel;
		public void* bmBits;
	}

	/// <summary>14 bytes as in the file.</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct _WINBITMAPFILEHEADER
	{
		public ushort bfType;
		public uint bfSize;
		public ushort bfReserved1;
		public ushort bfReserved2;
		public uint bfOffBits;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct _WINBITMAPINFOHEADER
	{
		public uint biSize;
		public int biWidth;
		public int biHeight;
		public ushort biPlanes;
		public ushort biBitCount;
		public uint biCompression;
		public uint biSizeImage;
		public int biXPelsPerMeter;
		public int biYPelsPerMeter;
		public uint biClrUsed;
		public uint biClrImportant;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct _WINRGBQUAD
	{
		public byte rgbBlue;
		public byte rgbGreen;
		public byte rgbRed;
		public byte rgbReserved;
	}

	/// <summary>The header and the first colour; the colour table goes on past the end.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct _WINBITMAPINFO
	{
		public _WINBITMAPINFOHEADER bmiHeader;
		public _WINRGBQUAD bmiColors;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _WINCHARFORMAT
	{
		public uint cbSize;
		public uint dwMask;
		public uint dwEffects;
		public uint yHeight;
		public int yOffset;
		public uint crTextColor;
		public byte bCharSet;
		public byte bPitchAndFamily;
		public fixed byte szFaceName[32];
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct _WINcharrange
	{
		public int cpMin;
		public int cpMax;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _wineditstream
	{
		/// <summary>
		/// In the 64-bit Windows EDITSTREAM dwCookie is DWORD_PTR, 8 bytes, so dwError and
		/// pfnCallback lie at other offsets there than in this 4-byte version.
		/// </summary>
		public uint dwCookie;
		public uint dwError;
		public void* pfnCallback;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct _WINfindtext
	{
		public _WINcharrange chrg;
		public __Psz lpstrText;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _winformatrange
	{
		public void* hdc;
		public void* hdcTarget;
		public _winRECT rc;
		public _winRECT rcPage;
		public _WINcharrange chrg;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _WINparaformat
	{
		public uint cbSize;
		public uint dwMask;
		public ushort wNumbering;
		public ushort wReserved;
		public int dxStartIndent;
		public int dxRightIndent;
		public int dxOffset;
		public ushort wAlignment;
		public short cTabCount;
		public fixed int rgxTabs[32];
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct _WINrepastespecial
	{
		public uint dwAspect;
		public uint dwParam;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _winHDITEM
	{
		public uint mask;
		public int cxy;
		public __Psz pszText;
		public void* hbm;
		public int cchTextMax;
		public int fmt;
		public int lParam;
		public int iImage;
		public int iOrder;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _winIMAGEINFO
	{
		public void* hbmImage;
		public void* hbmMask;
		public int Unused1;
		public int Unused2;
		public _winRECT rcImage;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct _WINSYSTEMTIME
	{
		public ushort wYear;
		public ushort wMonth;
		public ushort wDayOfWeek;
		public ushort wDay;
		public ushort wHour;
		public ushort wMinute;
		public ushort wSecond;
		public ushort wMilliseconds;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct _WINTEXTMETRIC
	{
		public int tmHeight;
		public int tmAscent;
		public int tmDescent;
		public int tmInternalLeading;
		public int tmExternalLeading;
		public int tmAveCharWidth;
		public int tmMaxCharWidth;
		public int tmWeight;
		public int tmOverhang;
		public int tmDigitizedAspectX;
		public int tmDigitizedAspectY;
		public byte tmFirstChar;
		public byte tmLastChar;
		public byte tmDefaultChar;
		public byte tmBreakChar;
		public byte tmItalic;
		public byte tmUnderlined;
		public byte tmStruckOut;
		public byte tmPitchAndFamily;
		public byte tmCharSet;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _winCLIENTCREATESTRUCT
	{
		public void* hWindowMenu;
		public uint idFirstChild;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _winWNDCLASSEX
	{
		public uint cbSize;
		public uint style;
		public void* lpfnWndProc;
		public int cbClsExtra;
		public int cbWndExtra;
		public void* hInstance;
		public void* hIcon;
		public void* hCursor;
		public void* hbrBackground;
		public __Psz lpszMenuName;
		public __Psz lpszClassName;
		public void* hIconSm;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _winCREATESTRUCT
	{
		public void* lpCreateParams;
		public void* hInstance;
		public void* hMenu;
		public void* hwndParent;
		public int cy;
		public int cx;
		public int y;
		public int x;
		public int style;
		public __Psz lpszName;
		public __Psz lpszClass;
		public uint dwExStyle;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _winMDICREATESTRUCT
	{
		public __Psz szClass;
		public __Psz szTitle;
		public void* hOwner;
		public int x;
		public int y;
		public int cx;
		public int cy;
		public uint style;
		public int lParam;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _winWINDOWPOS
	{
		public void* hwnd;
		public void* hwndInsertAfter;
		public int x;
		public int y;
		public int cx;
		public int cy;
		public uint flags;
	}
}
