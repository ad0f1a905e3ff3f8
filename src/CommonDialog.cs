/*
 * Wraps Win32 common dialogs (page setup, print, print setup, find-and-replace, save file) around
 * a native parameter block kept in unmanaged memory. Properties read and write that block's fields
 * directly, so values set before Show are what the dialog starts with, and values read after Show
 * are what the user chose. Each Show turns on the dialog's hook, stores sSelf as the hook's custom
 * data, and points sSelf at a fresh GCHandle to this object. It then calls the API and records
 * CommDlgExtendedError in nError on failure. Destroy frees the block and any device handles left
 * in it.
 */
using System;
using System.Runtime.InteropServices;

using XSharp;
using XSharp.Core;
using XSharp.RT;
using XSharp.VO;
using VO;
using VOWin32APILibrary;
using Classmate_Base;
using Classmate_Interface;
using static XSharp.RT.Functions;
using static VOWin32APILibrary.Functions;
using static Classmate_Base.Functions;
using static Classmate_Function.Functions;
using static Classmate_Gui.Functions;


namespace Classmate
{
    public class cPageSetupDialog : cCommonDialog
    {
        /// <summary>
        /// Native PAGESETUPDLG block, allocated by the constructor and set to null by Destroy;
        /// every property and Show dereferences it, so they may only be used between those two
        /// calls.
        /// </summary>
        protected unsafe _winPAGESETUPDLG* sPS;

        /// <summary>
        /// lStructSize must hold the block's size for PageSetupDlg to accept it; the owner handle
        /// comes from ParenthWnd after the base constructor has taken oOwner.
        /// </summary>
        public unsafe cPageSetupDialog(cWindow oOwner = null) : base(oOwner)
        {
            sPS = (_winPAGESETUPDLG*)MemAlloc((uint)sizeof(_winPAGESETUPDLG));
            (*sPS).lStructSize = (UInt32)sizeof(_winPAGESETUPDLG);
            (*sPS).hwndOwner = ParenthWnd;
        }

        //** Properties **//
        public virtual unsafe UInt32 Flags
        {
            get
            {
                return (*sPS).Flags;
            }
            set
            {
                (*sPS).Flags = value;
            }
        }

        public virtual unsafe void* hDevMode
        {
            get
            {
                return (*sPS).hDevMode;
            }
            set
            {
                (*sPS).hDevMode = value;
            }
        }

        public virtual unsafe void* hDevNames
        {
            get
            {
                return (*sPS).hDevNames;
            }
            set
            {
                (*sPS).hDevNames = value;
            }
        }

        public virtual unsafe cBoundingBox Margins
        {
            get
            {
                // Builds a new box on each read, so changing the returned object does not change
                // the dialog's margins; assign the property to store them.
                cBoundingBox oBB = new cBoundingBox();

                oBB.Left = (*sPS).rtMargin.left;
                oBB.Top = (*sPS).rtMargin.top;
                oBB.Right = (*sPS).rtMargin.right;
                oBB.Bottom = (*sPS).rtMargin.bottom;

                return oBB;
            }
            set
            {
                cBoundingBox oBB = value;

                (*sPS).rtMargin.left = oBB.Left;
                (*sPS).rtMargin.top = oBB.Top;
                (*sPS).rtMargin.right = oBB.Right;
                (*sPS).rtMargin.bottom = oBB.Bottom;

                // PSD_MARGINS makes the dialog start from rtMargin, so assigning Margins is enough
                // to preset them without touching Flags.
                Flags = Flags | PSD_MARGINS;
            }
        }

        public virtual unsafe cBoundingBox MinMargins
        {
            get
            {
                cBoundingBox oBB = new cBoundingBox();

                oBB.Left = (*sPS).rtMinMargin.left;
                oBB.Top = (*sPS).rtMinMargin.top;
                oBB.Right = (*sPS).rtMinMargin.right;
                oBB.Bottom = (*sPS).rtMinMargin.bottom;

                return oBB;
            }
            set
            {
                cBoundingBox oBB = value;

                (*sPS).rtMinMargin.left = oBB.Left;
                (*sPS).rtMinMargin.top = oBB.Top;
                (*sPS).rtMinMargin.right = oBB.Right;
                (*sPS).rtMinMargin.bottom = oBB.Bottom;

                // PSD_MINMARGINS makes the dialog enforce rtMinMargin as the smallest margins the
                // user may enter.
                Flags = Flags | PSD_MINMARGINS;
            }
        }

        public virtual unsafe cDimension PaperSize
        {
            get
            {
                // Width and height map to ptPaperSize.x and .y unchanged; their unit is whatever
                // the dialog's flags select.
                return new cDimension((*sPS).ptPaperSize.x, (*sPS).ptPaperSize.y);
            }
            set
            {
                cDimension oDimension = value;

                (*sPS).ptPaperSize.x = oDimension.Width;
                (*sPS).ptPaperSize.y = oDimension.Height;
            }
        }

        //** Methods **//
        public override unsafe bool Destroy()
        {
            // hDevMode and hDevNames are global memory handles that the dialog can allocate or
            // replace and that then belong to the caller, so they are released here along with the
            // block itself.
            if (sPS != null)
            {
                if ((*sPS).hDevMode != null)
                {
                    VOWin32APILibrary.Functions.GlobalFree((*sPS).hDevMode);
                }
                if ((*sPS).hDevNames != null)
                {
                    VOWin32APILibrary.Functions.GlobalFree((*sPS).hDevNames);
                }

                MemFree((IntPtr)sPS);
            }

            // Clearing the pointer makes a second Destroy skip all freeing.
            sPS = null;

            return base.Destroy();
        }

        public override unsafe bool Show(Int32 nShowState)
        {
            (*sPS).Flags = (*sPS).Flags | PSD_ENABLEPAGESETUPHOOK;
            (*sPS).lCustData = (Int32)sSelf;
            (*sPS).lpfnPageSetupHook = (void*)Marshal.GetFunctionPointerForDelegate(delCommonPageSetupDlg);

            // nError is reset first so a successful call never reports the error code of an
            // earlier one.
            nError = 0;
            // The handle keeps this object reachable and locatable from sSelf while the hook runs;
            // it only has to live until PageSetupDlg returns, because the call is modal.
            gch = GCHandle.Alloc(this);
            (*sSelf).pSelf = GCHandle.ToIntPtr(gch);

            bool bRV;

            if (!(bRV = VOWin32APILibrary.Functions.PageSetupDlg(sPS)))
            {
                nError = VOWin32APILibrary.Functions.CommDlgExtendedError();
            }

            // Cleanup runs after both success and failure: the nWindowObjectProp property is
            // removed from hWnd and the GCHandle is freed.
            VOWin32APILibrary.Functions.RemoveProp((void*)hWnd, new __Psz((IntPtr)nWindowObjectProp));
            gch.Free();

            return bRV;
        }
    }


    public class cPrintDialog : cCommonDialog
    {
        protected unsafe _WINPRINTDLG* sPD;
        /// <summary>
        /// Destroy frees sPD and its device handles only while this is true; the constructor always
        /// sets it after allocating the block.
        /// </summary>
        protected bool lAllocPD;

        public unsafe cPrintDialog(cWindow oOwner = null) : base(oOwner)
        {
            // Defaults: one copy and a page range of 1 to 0xFFFF, the largest value a UInt16 page
            // field holds. The user can pick any page without the caller setting MinPage and
            // MaxPage.
            sPD = (_WINPRINTDLG*)MemAlloc((uint)sizeof(_WINPRINTDLG));
            (*sPD).lStructSize = (UInt32)sizeof(_WINPRINTDLG);
            (*sPD).hwndOwner = ParenthWnd;
            (*sPD).nCopies = 1;
            (*sPD).nMinPage = 1;
            (*sPD).nMaxPage = 0xFFFF;
            lAllocPD = true;
        }

        //** Properties **//
        public virtual unsafe UInt16 Copies
        {
            get
            {
                return (*sPD).nCopies;
            }
            set
            {
                (*sPD).nCopies = value;
            }
        }

        public virtual unsafe UInt32 Flags
        {
            get
            {
                return (*sPD).Flags;
            }
            set
            {
                (*sPD).Flags = value;
            }
        }

        public virtual unsafe UInt16 FromPage
        {
            get
            {
                return (*sPD).nFromPage;
            }
            set
            {
                (*sPD).nFromPage = value;
            }
        }

        public virtual unsafe void* hDevMode
        {
            get
            {
                return (*sPD).hDevMode;
            }
            set
            {
                (*sPD).hDevMode = value;
            }
        }

        public virtual unsafe void* hDevNames
        {
            get
            {
                return (*sPD).hDevNames;
            }
            set
            {
                (*sPD).hDevNames = value;
            }
        }

        public virtual unsafe UInt16 MaxPage
        {
            get
            {
                return (*sPD).nMaxPage;
            }
            set
            {
                (*sPD).nMaxPage = value;
            }
        }

        public virtual unsafe UInt16 MinPage
        {
            get
            {
                return (*sPD).nMinPage;
            }
            set
            {
                (*sPD).nMinPage = value;
            }
        }

        public virtual unsafe UInt16 ToPage
        {
            get
            {
                return (*sPD).nToPage;
            }
            set
            {
                (*sPD).nToPage = value;
            }
        }

        //** Methods **//
        public override unsafe bool Destroy()
        {
            // Same ownership rule as the page setup dialog: device handles returned by PrintDlg
            // are freed with the block.
            if (lAllocPD && sPD != null)
            {

                if ((*sPD).hDevMode != null)
                {
                    VOWin32APILibrary.Functions.GlobalFree((*sPD).hDevMode);
                }
                if ((*sPD).hDevNames != null)
                {
                    VOWin32APILibrary.Functions.GlobalFree((*sPD).hDevNames);
                }

                MemFree((IntPtr)sPD);

            }


            sPD = null;

            return base.Destroy();
        }

        /// <summary>
        /// PD_PRINTSETUP is cleared because cPrintSetupDialog shares this block layout and sets
        /// that flag. Left on, PrintDlg would show the setup dialog instead of the print dialog.
        /// </summary>
        public override unsafe bool Show(Int32 nShowState)
        {
            (*sPD).Flags = (*sPD).Flags | PD_ENABLEPRINTHOOK;
            (*sPD).Flags = (*sPD).Flags & ~(PD_PRINTSETUP);

            (*sPD).lCustData = (Int32)sSelf;
            (*sPD).lpfnPrintHook = (void*)Marshal.GetFunctionPointerForDelegate(delCommonPrintDlg);

            nError = 0;
            gch = GCHandle.Alloc(this);
            (*sSelf).pSelf = GCHandle.ToIntPtr(gch);

            bool bRV;

            if (!(bRV = VOWin32APILibrary.Functions.PrintDlg(sPD)))
            {
                nError = VOWin32APILibrary.Functions.CommDlgExtendedError();
            }

            VOWin32APILibrary.Functions.RemoveProp((void*)hWnd, new __Psz((IntPtr)nWindowObjectProp));
            // After the call the hook pointer, its flag and lCustData are reset. The block can
            // then be shown again, with a different hook, without a stale pointer to sSelf.
            gch.Free();

            (*sPD).lCustData = 0;

            (*sPD).lpfnPrintHook = null;
            (*sPD).Flags = (*sPD).Flags & ~(PD_ENABLEPRINTHOOK);


            return bRV;
        }
    }
    /// <summary>
    /// Shows the same PRINTDLG block in setup mode: PD_PRINTSETUP with the setup hook instead of
    /// the print hook, both routed to delCommonPrintDlg.
    /// </summary>
    public class cPrintSetupDialog : cPrintDialog
    {
        public cPrintSetupDialog(cWindow oOwner = null) : base(oOwner)
        {
        }

        //** Methods **//
        public override unsafe bool Show(Int32 nShowState)
        {
            (*sPD).Flags = (*sPD).Flags | PD_ENABLESETUPHOOK | PD_PRINTSETUP;

            (*sPD).lCustData = (Int32)sSelf;
            (*sPD).lpfnSetupHook = (void*)Marshal.GetFunctionPointerForDelegate(delCommonPrintDlg);

            nError = 0;
            gch = GCHandle.Alloc(this);
            (*sSelf).pSelf = GCHandle.ToIntPtr(gch);

            bool bRV;

            if (!(bRV = VOWin32APILibrary.Functions.PrintDlg(sPD)))
            {
                nError = VOWin32APILibrary.Functions.CommDlgExtendedError();
            }

            VOWin32APILibrary.Functions.RemoveProp((void*)hWnd, new __Psz((IntPtr)nWindowObjectProp));
            gch.Free();

            (*sPD).lCustData = 0;

            (*sPD).lpfnSetupHook = null;
            (*sPD).Flags = (*sPD).Flags & ~(PD_ENABLESETUPHOOK | PD_PRINTSETUP);

            // The setup flags are removed again after the call, so a later Show on the same block
            // starts from the caller's own Flags.
            return bRV;
        }
    }
    public class cReplaceDialog : cFindDialog
    {
        /// <summary>
        /// The find text goes through the base constructor; the replacement text is then copied
        /// into the buffer that lpstrReplaceWith already points to.
        /// </summary>
        public cReplaceDialog(cWindow oOwner = null, String cFindText = "", String cReplaceText = "") : base(oOwner, cFindText)
        {
            ReplaceText = cReplaceText;
        }

        //** Properties **//
        public virtual unsafe String ReplaceText
        {
            get
            {
                // Reads the NUL-terminated text from the replacement buffer, which holds whatever
                // the user last entered.
                return Psz2String((*sFR).lpstrReplaceWith);
            }
            set
            {
                // The copy length is the smaller of the buffer size and the text length plus
                // terminator. For example, "abc" into an 80-char buffer copies 4 chars; the last
                // byte of the buffer stays a terminator.
                MemCopyString((IntPtr)(*sFR).lpstrReplaceWith, value + '\0', (UInt32)Min((*sFR).wReplaceWithLen, XSharp.Core.Functions.SLen(value) + 1));
                ((byte*)(IntPtr)(*sFR).lpstrReplaceWith)[(*sFR).wReplaceWithLen - 1] = 0;
            }
        }

        //** Methods **//
        public override unsafe bool Show(Int32 nShowState)
        {
            (*sFR).Flags = (*sFR).Flags | FR_ENABLEHOOK;
            (*sFR).lCustData = (Int32)sSelf;
            (*sFR).lpfnHook = (void*)Marshal.GetFunctionPointerForDelegate(delCommonFindTextDlg);

            // nError is cleared and a GCHandle is allocated as in the modal dialogs, but here it
            // is freed only when creation fails.
            nError = 0;
            gch = GCHandle.Alloc(this);
            (*sSelf).pSelf = GCHandle.ToIntPtr(gch);

            // ReplaceText creates a modeless window and returns at once, so its handle becomes
            // hWnd. Zero means failure. On success the GCHandle stays allocated, because the hook
            // keeps receiving messages after Show has returned.
            if ((hWnd = (IntPtr)VOWin32APILibrary.Functions.ReplaceText(sFR)) == IntPtr.Zero)
            {
                nError = VOWin32APILibrary.Functions.CommDlgExtendedError();
                gch.Free();

                return false;
            }
            else
            {
                return true;
            }
        }
    }
    /// <summary>
    /// Uses the OPENFILENAME block set up by cOpenFileDialog; only the API call differs,
    /// GetSaveFileName instead of the open call.
    /// </summary>
    public class cSaveFileDialog : cOpenFileDialog
    {
        public cSaveFileDialog(cWindow oOwner = null, String cFileName = "") : base(oOwner, cFileName)
        {
        }

        //** Methods **//
        public override unsafe bool Show(Int32 nShowState)
        {
            (*sOFN).Flags = (*sOFN).Flags | (OFN_ENABLEHOOK);
            (*sOFN).lCustData = (Int32)sSelf;
            (*sOFN).lpfnHook = (void*)Marshal.GetFunctionPointerForDelegate(delCommonFileDlg);

            nError = 0;
            gch = GCHandle.Alloc(this);
            (*sSelf).pSelf = GCHandle.ToIntPtr(gch);

            bool bRV;

            // A false result also covers the user cancelling; nError then holds
            // CommDlgExtendedError, which tells a cancel apart from a real error.
            if (!(bRV = VOWin32APILibrary.Functions.GetSaveFileName(sOFN)))
            {
                nError = VOWin32APILibrary.Functions.CommDlgExtendedError();
            }

            VOWin32APILibrary.Functions.RemoveProp((void*)hWnd, new __Psz((IntPtr)nWindowObjectProp));
            // The call is modal, so the object handle is released right after it returns, as in
            // the print and page setup dialogs.
            gch.Free();

            return bRV;
        }
    }
}
