/*
 * Shows the shell folder picker through SHBrowseForFolder and turns the chosen item into a
 * file-system path. The constructor allocates an unmanaged _winBROWSEINFO block, and Instructions
 * and Flags write into it. Show points the block's callback at a shared dialog procedure, passes
 * sSelf as its lParam, and fills sSelf with a GCHandle to this object before running the dialog
 * modally. While the dialog runs, Dispatch selects the stored Directory on initialization and
 * shows the current path as status text on each selection change. Show ends by calling Destroy, so
 * the unmanaged block does not outlive one Show.
 */
using System;
using System.Runtime.InteropServices;
using XSharp;
using RT = XSharp.RT.Functions;

namespace Classmate
{
    /// <summary>
    /// cBrowseFolderDialog class is folder selection dialog.
    /// </summary>
    /// <seealso cref="cOpenFileDialog">cOpenFileDialog class</seealso>
    /// <seealso cref="cCommonDialog">cCommonDialog class</seealso>
    public class cBrowseFolderDialog : cCommonDialog
    {
        /// <summary>
        /// Size of the path buffer handed to SHGetPathFromIDList; _GetPathFromIDList allocates one
        /// byte more, 261 bytes.
        /// </summary>
        private const uint MAX_PATH = 260u;
        /// <summary>
        /// INITIALIZED and SELCHANGED arrive in Dispatch as oEvent.uMsg; SETSTATUSTEXT and
        /// SETSELECTION are sent back to the dialog through SendMessage.
        /// </summary>
        private const uint BFFM_INITIALIZED = 1u;
        private const uint BFFM_SELCHANGED = 2u;
        private const uint BFFM_SETSTATUSTEXT = 1124u;
        private const uint BFFM_SETSELECTION = 1126u;

        /// <summary>
        /// Owned by this object from the constructor until Destroy, which frees it and sets it to
        /// null; the Flags getter and the Instructions setter check for that null.
        /// </summary>
        protected unsafe _winBROWSEINFO* sBI;
        /// <summary>
        /// Holds the folder to select when the dialog opens, and the chosen path after Show returns
        /// true.
        /// </summary>
        protected string cDirectory;

        /// <summary>
        /// cTitle: the Instructions.
        /// </summary>
        public unsafe cBrowseFolderDialog(cWindow oOwner = null, string cTitle = "") : base(oOwner)
        {
            sBI = (_winBROWSEINFO*)RT.MemAlloc((uint)sizeof(_winBROWSEINFO));
            sBI->hwndOwner = ParenthWnd;
            sBI->ulFlags = 5u; // BIF_RETURNONLYFSDIRS | BIF_STATUSTEXT
            cDirectory = "";
            Instructions = cTitle;
        }

        /// <summary>
        /// While the dialog window exists (hWnd nonzero), setting this moves the selection at once;
        /// otherwise the value is only stored and is applied on BFFM_INITIALIZED.
        /// </summary>
        public virtual string Directory
        {
            get
            {
                return cDirectory;
            }
            set
            {
                cDirectory = value;
                if (hWnd != IntPtr.Zero)
                {
                    _SetSelectedDirectory(value);
                }
            }
        }

        public virtual unsafe uint Flags
        {
            get
            {
                if (sBI == null)
                {
                    return 0u;
                }
                return sBI->ulFlags;
            }
            set
            {
                sBI->ulFlags = value;
            }
        }

        /// <summary>
        /// Write-only: frees the previous unmanaged title and stores a fresh copy in lpszTitle, the
        /// text the browse dialog shows above its folder tree.
        /// </summary>
        public virtual unsafe string Instructions
        {
            set
            {
                if (sBI != null)
                {
                    if (sBI->lpszTitle != null)
                    {
                        RT.MemFree((IntPtr)sBI->lpszTitle);
                    }

                    sBI->lpszTitle = (void*)RT.StringAlloc(value);
                }
            }
        }

        /// <summary>
        /// Returns "" for a null ID list, when the buffer cannot be allocated, or when
        /// SHGetPathFromIDList fails, as it does for items outside the file system.
        /// </summary>
        public virtual unsafe string _GetPathFromIDList(void* pIDL)
        {
            string cDir = "";
            void* pTmp;

            if (pIDL == null)
            {
                return cDir;
            }

            pTmp = (void*)RT.MemAlloc(MAX_PATH + 1u);

            if (pTmp != null)
            {
                // Clearing the buffer keeps it terminated, so Psz2String never reads past the 261
                // bytes.
                RT.MemClear((IntPtr)pTmp, MAX_PATH + 1u);

                if (Classmate_Gui.Functions.SHGetPathFromIDList(pIDL, new __Psz((IntPtr)pTmp)))
                {
                    cDir = RT.Psz2String(new __Psz((IntPtr)pTmp));
                }

                RT.MemFree((IntPtr)pTmp);
            }

            return cDir;
        }

        /// <summary>
        /// wParam 1 tells the dialog that lParam is a path string, not an ID list. SendMessage
        /// returns only after the message is handled, so the copy can be freed right after. The
        /// result is false only when the copy cannot be allocated.
        /// </summary>
        public virtual unsafe bool _SetSelectedDirectory(string cDir)
        {
            bool bRT = false;
            void* pDir;

            pDir = (void*)RT.StringAlloc(cDir);

            bRT = (pDir != null);
            if (bRT)
            {
                SendMessage(BFFM_SETSELECTION, 1, pDir);

                RT.MemFree((IntPtr)pDir);
            }

            return bRT;
        }

        /// <summary>
        /// Same pattern as _SetSelectedDirectory, with wParam 0 for the status text message.
        /// </summary>
        public virtual unsafe bool _SetStatusText(string cText)
        {
            bool bRT = false;
            void* pText;

            pText = (void*)RT.StringAlloc(cText);

            bRT = (pText != null);
            if (bRT)
            {
                SendMessage(BFFM_SETSTATUSTEXT, 0, pText);

                RT.MemFree((IntPtr)pText);
            }

            return bRT;
        }

        /// <summary>
        /// Frees the title before the block that points to it; base.Destroy then frees sSelf and
        /// clears hWnd.
        /// </summary>
        public override unsafe bool Destroy()
        {
            if (sBI != null)
            {
                if (sBI->lpszTitle != null)
                {
                    RT.MemFree((IntPtr)sBI->lpszTitle);
                }

                RT.MemFree((IntPtr)sBI);
            }

            sBI = null;

            return base.Destroy();
        }

        /// <summary>
        /// Returns 0 for every message. For BFFM_SELCHANGED, lParam is the ID list of the newly
        /// selected item.
        /// </summary>
        public override unsafe int Dispatch(cEvent oEvent)
        {
            if (oEvent.uMsg == BFFM_INITIALIZED)
            {
                _SetSelectedDirectory(cDirectory);
            }
            else if (oEvent.uMsg == BFFM_SELCHANGED)
            {
                _SetStatusText(_GetPathFromIDList((void*)oEvent.lParam));
            }

            return 0;
        }

        public override unsafe bool Show(int nShowState)
        {
            bool lResult = false;
            void* pIMalloc;
            xIMalloc oIMalloc;
            void* pIDL;

            _CommonBrowseFolderDlgProcDelegate oHookProc = new _CommonBrowseFolderDlgProcDelegate(Classmate_Gui.Functions._CommonBrowseFolderDlgProc);
            // oHookProc is a local: GC.KeepAlive below keeps the delegate alive until
            // SHBrowseForFolder has returned.
            sBI->lpfn = (void*)Marshal.GetFunctionPointerForDelegate(oHookProc);
            // The callback gets sSelf through lParam; sSelf->pSelf, set below, leads it back to
            // this object.
            sBI->lParam = (int)sSelf;

            nError = 0u;
            // The GCHandle keeps this object reachable and lets the callback turn sSelf->pSelf
            // back into it; it is freed once the dialog has returned.
            gch = GCHandle.Alloc(this);
            sSelf->pSelf = GCHandle.ToIntPtr(gch);

            // The ID list that SHBrowseForFolder returns is freed through the shell allocator. If
            // SHGetMalloc fails, no dialog is shown and Show returns false.
            if (Classmate_Gui.Functions.OLESuccess(Classmate_Gui.Functions.SHGetMalloc((void*)(&pIMalloc))))
            {
                oIMalloc = (xIMalloc)Marshal.GetTypedObjectForIUnknown((IntPtr)pIMalloc, typeof(xIMalloc));

                // Null when the user cancels; cDirectory then keeps its earlier value.
                pIDL = Classmate_Gui.Functions.SHBrowseForFolder(sBI);
                if (pIDL != null)
                {
                    cDirectory = _GetPathFromIDList(pIDL);
                    lResult = true;

                    oIMalloc.Free(pIDL);
                }
                // Releases only the managed wrapper taken for the allocator.
                Marshal.ReleaseComObject(oIMalloc);
            }

            gch.Free();
            GC.KeepAlive(oHookProc);
            // Frees the unmanaged blocks; cDirectory stays readable through Directory.
            Destroy();

            return lResult;
        }
    }
}
