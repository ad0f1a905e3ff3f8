/*
 * Fixed-layout records shared with native code, mostly Win32 and common-control structures plus a
 * few carrying extra data alongside them. Each VoStruct first argument equals the summed field
 * sizes when pointers, handles, __Psz and __Symbol take four bytes each, so field order and types
 * must not change. Pack = 1 on some records stops the runtime from adding alignment padding.
 */
using System;
using System.Runtime.InteropServices;
using XSharp;
using XSharp.Internal;

namespace Classmate
{
    /// <summary>
    /// Same order as the common-control tab item, with sExtra in the lParam slot so each tab can
    /// point at a TC_ITEMEXTRA; 28 is seven four-byte fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1), VoStruct(28, 4)]
    public unsafe struct TC_ITEM
    {
        public uint mask;
        public uint lpReserved1;
        public uint lpReserved2;
        public __Psz pszText;
        public int cchTextMax;
        public int iImage;
        public TC_ITEMEXTRA* sExtra;
    }

    [VoStruct(8, 4)]
    public unsafe struct TC_ITEMEXTRA
    {
        public void* hWnd;
        public __Psz pToolTipText;
    }

    /// <summary>
    /// 48 = three ints (12) + handle (4) + four ints (16) + four margins (16).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1), VoStruct(48, 4)]
    public unsafe struct PrintMetaPage
    {
        public int nPageNo;
        public int nWidth;
        public int nLength;
        public void* hMetaFile;
        public int nDevPixelsPerInchX;
        public int nDevPixelsPerInchY;
        public int nLogPixelsPerInchX;
        public int nLogPixelsPerInchY;
        public fixed int aMargins[4];
    }

    /// <summary>
    /// 540 = handle and five ints (24) + the inline 512-byte text buffer + Cargo (4), so the text
    /// travels inside the struct itself.
    /// </summary>
    [VoStruct(540, 4)]
    public unsafe struct STDDragStructure
    {
        public void* hInstance;
        public int nWindowID;
        public int nControlID;
        public int XOffset;
        public int YOffset;
        public int TextLength;
        public fixed byte pszText[512];
        public int Cargo;
    }

    [VoStruct(4, 4)]
    public struct SelfPtr
    {
        public IntPtr pSelf;
    }

    [VoStruct(32, 4)]
    public unsafe struct _winBROWSEINFO
    {
        public void* hwndOwner;
        public void* pidlRoot;
        public void* pszDisplayName;
        public void* lpszTitle;
        public uint ulFlags;
        public void* lpfn;
        public int lParam;
        public int iImage;
    }

    [VoStruct(36, 4)]
    public struct _winCOMBOBOXEXITEM
    {
        public uint mask;
        public int iItem;
        public __Psz pszText;
        public int cchTextMax;
        public int iImage;
        public int iSelectedImage;
        public int iOverlay;
        public int iIndent;
        public int lParam;
    }

    /// <summary>
    /// Sixteen colour values laid out as one contiguous 64-byte block.
    /// </summary>
    [VoStruct(64, 4)]
    public struct _winCUSTOMCOLORS
    {
        public uint Color00;
        public uint Color01;
        public uint Color02;
        public uint Color03;
        public uint Color04;
        public uint Color05;
        public uint Color06;
        public uint Color07;
        public uint Color08;
        public uint Color09;
        public uint Color10;
        public uint Color11;
        public uint Color12;
        public uint Color13;
        public uint Color14;
        public uint Color15;
    }

    /// <summary>
    /// Header of an extended dialog template; variable-length menu, class and title data follow it.
    /// Its fields total 26 bytes, and without Pack = 1 the runtime would pad it to 28.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1), VoStruct(26, 4)]
    public struct _winDLGTEMPLATEEXFIXED
    {
        public ushort dlgVer;
        public ushort signature;
        public uint helpID;
        public uint exStyle;
        public uint style;
        public ushort cDlgItems;
        public short x;
        public short y;
        public short cx;
        public short cy;
    }

    /// <summary>
    /// Fields total 18 bytes; Pack = 1 stops padding to 20, so the variable data that follows
    /// starts at the right offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1), VoStruct(18, 4)]
    public struct _winDLGTEMPLATEFIXED
    {
        public uint style;
        public uint exStyle;
        public ushort cDlgItems;
        public short x;
        public short y;
        public short cx;
        public short cy;
    }

    [VoStruct(16, 4)]
    public struct _winHDHITTESTINFO
    {
        public VO._winPOINT pt;
        public uint flags;
        public int iItem;
    }

    /// <summary>
    /// Value = HighPart * 2^32 + LowPart; HighPart 1 and LowPart 5 give 4294967301, and a negative
    /// HighPart makes the whole value negative.
    /// </summary>
    [VoStruct(8, 4)]
    public struct _winLARGE_INTEGER
    {
        public uint LowPart;
        public int HighPart;
    }

    [VoStruct(40, 4)]
    public unsafe struct _winMENUITEMEXTRA
    {
        public void* Menu;
        public void* pszCaption;
        public void* pszDescription;
        public void* Bitmap;
        public void* CheckedBmp;
        public void* UncheckedBmp;
        public void* InvokeOn;
        public __Symbol symCommand;
        public void* ChildMenu;
        public uint Cargo;
    }

    /// <summary>
    /// 24 = notification header (12) + two ints (8) + item pointer (4).
    /// </summary>
    [VoStruct(24, 4)]
    public unsafe struct _winNMHEADER
    {
        public VO._winNMHDR hdr;
        public int iItem;
        public int iButton;
        public VO._winHDITEM* pItem;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1), VoStruct(24, 4)]
    public struct _winNM_DDLISTBOX
    {
        public VO._winNMHDR hdr;
        public int item;
        public VO._winPOINT ptDrag;
    }

    [VoStruct(24, 4)]
    public unsafe struct _winOLEMENUGROUPWIDTHS
    {
        public fixed int width[6];
    }

    [VoStruct(16, 4)]
    public struct _winRBHITTESTINFO
    {
        public VO._winPOINT pt;
        public uint flags;
        public int iBand;
    }

    [VoStruct(16, 4)]
    public unsafe struct _winTBBTNEXTRA
    {
        public __Psz pszCaption;
        public __Psz pszToolTip;
        public void* InvokeOn;
        public __Symbol symCommand;
    }

    /// <summary>
    /// Same 4 + 2 + 2 + 8 byte layout as a Win32 GUID, 16 bytes in all.
    /// </summary>
    [VoStruct(16, 4)]
    public unsafe struct cGUID
    {
        public uint Data1;
        public ushort Data2;
        public ushort Data3;
        public fixed byte Data4[8];
    }
}
