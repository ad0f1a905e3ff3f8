/*
 * Managed signatures for native callbacks and entry points, so methods can be handed to or called
 * through unmanaged code. Most are window or hook procedures taking a handle, message, wParam and
 * lParam. The rest cover sorting, window enumeration, print abort checks, rich edit streaming,
 * printer forms, and image and error routines. A delegate passed to native code as a function
 * pointer must stay referenced while native code may call it, or the garbage collector can reclaim
 * it.
 */
using System;
using XSharp;

namespace Classmate
{
    public unsafe delegate bool _AbortProc32Delegate(void* hDC, int nCode);
    public unsafe delegate int _CommonBrowseFolderDlgProcDelegate(void* hWnd, uint uMsg, int lParam, int pData);
    public unsafe delegate int _CommonColorDlgProcDelegate(void* hWnd, uint uMsg, uint wParam, int lParam);
    public unsafe delegate int _CommonFileDlgProcDelegate(void* hWnd, uint uMsg, uint wParam, int lParam);
    public unsafe delegate int _CommonFindTextDlgProcDelegate(void* hWnd, uint uMsg, uint wParam, int lParam);
    public unsafe delegate int _CommonFontDlgProcDelegate(void* hWnd, uint uMsg, uint wParam, int lParam);

    public unsafe delegate int _CommonOLEUIInsertObjectDlgProc(void* hWnd, uint uMsg, uint wParam, int lParam);
    public unsafe delegate int _CommonPageSetupDlgProcDelegate(void* hWnd, uint uMsg, uint wParam, int lParam);
    public unsafe delegate int _CommonPrintDlgProcDelegate(void* hWnd, uint uMsg, uint wParam, int lParam);
    /// <summary>
    /// A result below, at or above zero orders the lParam1 item before, with or after the lParam2
    /// item.
    /// </summary>
    public unsafe delegate int ListView_Compare_Delegate(int lParam1, int lParam2, void* hWnd);
    /// <summary>
    /// Returning false stops the enumeration.
    /// </summary>
    public unsafe delegate bool EnumThreadWndProcDelegate(void* hWnd, int lParam);

    // Delegate dialogproc declarations

    public unsafe delegate int TreeView_CompareDelegate(int lParam1, int lParam2, void* hWnd);
    public unsafe delegate int _TempDialogProc(void* hWnd, uint uMsg, uint wParam, int lParam);
    public unsafe delegate int _TempDialogProcDelegate(void* hWnd, uint uMsg, uint wParam, int lParam);

    /// <summary>
    /// Moves at most cb bytes through pbBuff and reports the count actually moved in *pcb; a
    /// nonzero return ends the stream.
    /// </summary>
    public unsafe delegate uint _RTFLoadCallbackDelegate(uint dwCookie, byte* pbBuff, int cb, int* pcb);
    public unsafe delegate uint _RTFSaveCallBackDelegate(uint dwCookie, byte* pbBuff, int cb, int* pcb);
    public unsafe delegate uint _RTFSetValueDelegate(uint dwCookie, byte* pbBuff, int cb, int* pcb);

    public unsafe delegate bool _GetForm(void* hPrinter, __Psz pFormName, uint Level, void* pForm, uint cbBuf, uint* pcbNeeded);
    public delegate int _CAPaintLastError();
    public delegate __Psz _CAPaintLastErrorMsg();
    public delegate void _CAPaintShowErrors(bool l);
    public unsafe delegate void* _DIBCreateFromFile(__Psz pszFName);
    public unsafe delegate void* _DIBCreateFromPTR(byte* pbImage, int nSize);
    public unsafe delegate void _DIBDelete(void* pWinBmp);
    public unsafe delegate VO._WINBITMAPINFO _DIBGetInfo(void* pWinBmp);
    public unsafe delegate void _DIBSaveAs(void* pWinBmp, __Psz pszFName);
    public unsafe delegate void _DIBShow(void* pWinBmp, void* hWnd);
    public unsafe delegate void _DIBStretch(void* pWinBmp, void* hWnd, uint nCx, uint nCy, double r8Factor);
}
