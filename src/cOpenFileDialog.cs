/*
 * Wraps GetOpenFileName around an unmanaged _WINOPENFILENAME block in Explorer style, with an
 * 8192-byte name buffer. Caption, DefaultExtension, InitialDirectory and Filters each free their
 * previous unmanaged string and store a new one. File writes the name buffer, and Files parses it
 * back into one full path per selected file when multi-select is on. Show installs the shared file
 * hook with sSelf as custom data and pins this object with a GCHandle for the modal call. OnNotify
 * centres the dialog once it is ready and lets the CBValid code block refuse a file before the
 * dialog closes.
 */
using System;
using System.Runtime.InteropServices;
using VO;
using XSharp;
using RT = XSharp.RT.Functions;
using Win32 = VOWin32APILibrary.Functions;

namespace Classmate
{
    /// <summary>
    /// cOpenFileDialog class is dialog for opening file.
    /// </summary>
    /// <seealso cref="cBrowseFolderDialog">cBrowseFolderDialog class</seealso>
    /// <seealso cref="cCommonDialog">cCommonDialog class</seealso>
    public class cOpenFileDialog : cCommonDialog
    {
        private const uint OFN_ENABLEHOOK = 0x00000020u;
        private const uint OFN_ALLOWMULTISELECT = 0x00000200u;
        private const uint OFN_EXPLORER = 0x00080000u;
        private const uint CDN_INITDONE = 4294966695u;
        private const uint CDN_FILEOK = 4294966690u;
        private const int DWL_MSGRESULT = 0;

        protected unsafe _WINOPENFILENAME* sOFN;

        // validation callback for the selected file
        protected __Usual bValid;

        /// <summary>
        /// The name buffer has room for a multi-select answer.
        /// </summary>
        public unsafe cOpenFileDialog(cWindow oOwner = null, string cFileName = "") : base(oOwner)
        {
            sOFN = (_WINOPENFILENAME*)RT.MemAlloc((uint)sizeof(_WINOPENFILENAME));
            sOFN->lStructSize = (uint)sizeof(_WINOPENFILENAME);
            sOFN->hwndOwner = ParenthWnd;
            // nMaxFile must match this allocation; the dialog writes the whole multi-select answer
            // into these 8192 bytes.
            sOFN->lpstrFile = new __Psz(RT.MemAlloc(8192u));
            sOFN->nMaxFile = 8192u;
            sOFN->Flags = OFN_EXPLORER;
            File = cFileName;
        }

        public override unsafe string Caption
        {
            set
            {
                if ((void*)sOFN->lpstrTitle != null)
                {
                    RT.MemFree((IntPtr)sOFN->lpstrTitle);
                }

                sOFN->lpstrTitle = RT.StringAlloc(value);
            }
        }

        public virtual __Usual CBValid
        {
            set
            {
                bValid = value;
            }
        }

        public virtual unsafe string DefaultExtension
        {
            set
            {
                if ((void*)sOFN->lpstrDefExt != null)
                {
                    RT.MemFree((IntPtr)sOFN->lpstrDefExt);
                }

                sOFN->lpstrDefExt = RT.StringAlloc(value);
            }
        }

        /// <summary>
        /// Returns the first entry of Files, so in a multi-select answer it is the first file with
        /// its directory prefixed, and "" only when Files is empty.
        /// </summary>
        public virtual unsafe string File
        {
            get
            {
                __Array aFiles;

                if (RT.ALen(aFiles = Files) != 0u)
                {
                    return (string)aFiles[0];
                }

                return "";
            }
            set
            {
                // Writes the name and two terminators, SLen + 2 bytes, so the buffer also reads as
                // a finished list; "a.txt" takes 7 bytes.
                RT.MemCopyString((IntPtr)sOFN->lpstrFile, value + "\0\0", XSharp.Core.Functions.SLen(value) + 2u);
            }
        }

        /// <summary>
        /// Offset within lpstrFile set by the dialog; for C:\Data\a.txt it is 10, the start of
        /// "txt".
        /// </summary>
        public virtual unsafe int FileExtensionOffset
        {
            get
            {
                return sOFN->nFileExtension;
            }
        }

        /// <summary>
        /// For C:\Data\a.txt this is 8, the start of "a.txt"; in a multi-select answer with several
        /// files it points one past the directory's terminator.
        /// </summary>
        public virtual unsafe int FileNameOffset
        {
            get
            {
                return sOFN->nFileOffset;
            }
        }

        public virtual unsafe __Array Files
        {
            get
            {
                __Array aRT = __Array.__ArrayNew(new int[] { 0 });
                string cDir = "";
                byte* pFileName;
                uint nLen;
                byte bDelimiter;

                // In a multi-select result the buffer holds the directory, then the names, each
                // ending at the delimiter, with a double terminator at the end; before a pick
                // (offset 0) the buffer is read as in single selection.
                if ((Flags & OFN_ALLOWMULTISELECT) == OFN_ALLOWMULTISELECT && sOFN->nFileOffset != 0)
                {
                    if ((Flags & OFN_EXPLORER) == OFN_EXPLORER)
                    {
                        bDelimiter = 0; // separated with NULL
                    }
                    else
                    {
                        // Win16 type - just space
                        bDelimiter = 32;
                    }

                    // Trace: "C:\Dir\0a.txt\0b.txt\0\0" with offset 7 gives cDir "C:\Dir\" from
                    // the first 6 bytes. With one file picked the buffer is "C:\Dir\a.txt\0\0"
                    // with offset 7, and the same 6 bytes drop the backslash, so both forms yield
                    // C:\Dir\a.txt.
                    pFileName = (byte*)sOFN->lpstrFile;
                    cDir = RT.Mem2String((IntPtr)pFileName, sOFN->nFileOffset - 1u) + "\\";

                    pFileName += sOFN->nFileOffset;

                    nLen = 1u;

                    while (true)
                    {
                        // nLen ends one past the name, at its delimiter or terminator; for
                        // "a.txt\0" it stops at 6.
                        while (pFileName[nLen - 1u] != bDelimiter && pFileName[nLen - 1u] != 0)
                        {
                            nLen++;
                        }

                        // nLen - 1 leaves the delimiter out of the name.
                        RT.AAdd(aRT, cDir + RT.Mem2String((IntPtr)pFileName, nLen - 1u));
                        // The byte after the delimiter is 0 only at the double terminator that
                        // closes the list.
                        if (pFileName[nLen] == 0)
                        {
                            break;
                        }

                        pFileName += nLen;
                        nLen = 1u;
                    }
                }
                else
                {
                    // single selection
                    RT.AAdd(aRT, RT.Psz2String(sOFN->lpstrFile));
                }

                return aRT;
            }
        }

        /// <summary>
        /// 1-based index into the filter pairs that the dialog selects first.
        /// </summary>
        public virtual unsafe uint FilterIndex
        {
            set
            {
                sOFN->nFilterIndex = value;
            }
        }

        /// <summary>
        /// Takes a two-column array of {description, pattern} rows. The first pass sums each length
        /// plus one, plus 2 for the closing terminators; {{"Text","*.txt"}} gives 5 + 6 + 2 = 13
        /// bytes. The buffer is zero-filled, so copying without terminators leaves every separator
        /// in place.
        /// </summary>
        public virtual unsafe __Array Filters
        {
            set
            {
                __Array aFilters = value;
                uint nElements;
                uint nI;
                uint nEntry;
                byte* pDest;

                if ((void*)sOFN->lpstrFilter != null)
                {
                    RT.MemFree((IntPtr)sOFN->lpstrFilter);
                }

                nEntry = 0u;
                nElements = RT.ALen(aFilters);

                nI = 1u;
                while (nI <= nElements)
                {
                    nEntry += XSharp.Core.Functions.SLen((string)aFilters[(int)nI - 1, 0]) + 1u;
                    nEntry += XSharp.Core.Functions.SLen((string)aFilters[(int)nI - 1, 1]) + 1u;

                    ++nI;
                }
                nEntry += 2u;

                sOFN->lpstrFilter = new __Psz(RT.MemAlloc(nEntry));
                RT.MemSet((IntPtr)sOFN->lpstrFilter, (byte)0, nEntry);

                pDest = (byte*)sOFN->lpstrFilter;
                nI = 1u;

                while (nI <= nElements)
                {
                    nEntry = XSharp.Core.Functions.SLen((string)aFilters[(int)nI - 1, 0]);
                    RT.MemCopyString((IntPtr)pDest, (string)aFilters[(int)nI - 1, 0], nEntry);
                    pDest += (nEntry + 1u);

                    nEntry = XSharp.Core.Functions.SLen((string)aFilters[(int)nI - 1, 1]);
                    RT.MemCopyString((IntPtr)pDest, (string)aFilters[(int)nI - 1, 1], nEntry);
                    pDest += (nEntry + 1u);

                    ++nI;
                }
            }
        }

        public virtual unsafe uint Flags
        {
            get
            {
                return sOFN->Flags;
            }
            set
            {
                sOFN->Flags = value;
            }
        }

        public virtual unsafe string InitialDirectory
        {
            set
            {
                if ((void*)sOFN->lpstrInitialDir != null)
                {
                    RT.MemFree((IntPtr)sOFN->lpstrInitialDir);
                }

                sOFN->lpstrInitialDir = RT.StringAlloc(value);
            }
        }

        /// <summary>
        /// Frees every string the setters allocated and the name buffer before the block that
        /// points to them.
        /// </summary>
        public override unsafe bool Destroy()
        {
            if (sOFN != null)
            {
                if ((void*)sOFN->lpstrTitle != null)
                {
                    RT.MemFree((IntPtr)sOFN->lpstrTitle);
                }

                if ((void*)sOFN->lpstrInitialDir != null)
                {
                    RT.MemFree((IntPtr)sOFN->lpstrInitialDir);
                }

                if ((void*)sOFN->lpstrDefExt != null)
                {
                    RT.MemFree((IntPtr)sOFN->lpstrDefExt);
                }

                if ((void*)sOFN->lpstrFilter != null)
                {
                    RT.MemFree((IntPtr)sOFN->lpstrFilter);
                }

                if ((void*)sOFN->lpstrFile != null)
                {
                    RT.MemFree((IntPtr)sOFN->lpstrFile);
                }

                RT.MemFree((IntPtr)sOFN);
            }

            sOFN = null;

            return base.Destroy();
        }

        /// <summary>
        /// Returns 0 and leaves out the base centering; centering happens on CDN_INITDONE.
        /// </summary>
        public override int OnInitDialog(cEvent oEvent)
        {
            return 0;
        }

        public override unsafe int OnNotify(cControlNotifyEvent oEvent)
        {
            _winOFNOTIFY* pNotifyStruct;
            string cFile = "";

            pNotifyStruct = (_winOFNOTIFY*)(void*)oEvent.lParam;

            if (pNotifyStruct->hdr._code == CDN_INITDONE)
            {
                // Center the file dialog
                Classmate_Gui.Functions.CenterWindow(Win32.GetParent(oEvent.hWnd), null);
                return 0;
            }

            if (pNotifyStruct->hdr._code == CDN_FILEOK && !RT.IsNil(bValid))
            {
                // The buffer is read up to its first terminator, so with several files selected
                // the code block receives only the directory.
                cFile = RT.Psz2String(pNotifyStruct->lpOFN->lpstrFile);
                if (!(bool)RT.Eval(bValid, new __Usual[] { cFile }))
                {
                    // A nonzero result stored in the window data plus returning 1 refuses the file
                    // and keeps the dialog open.
                    Win32.SetWindowLong((void*)hWnd, DWL_MSGRESULT, 1);
                    return 1;
                }
            }

            return base.OnNotify(oEvent);
        }

        public override unsafe bool Show(int nShowState)
        {
            sOFN->Flags |= OFN_ENABLEHOOK;

            sOFN->lCustData = (int)sSelf;
            sOFN->lpfnHook = (void*)Marshal.GetFunctionPointerForDelegate(Classmate_Gui.Functions.delCommonFileDlg);

            bool bRV;

            nError = 0u;
            gch = GCHandle.Alloc(this);
            sSelf->pSelf = GCHandle.ToIntPtr(gch);

            // False also on cancel, when Error then reads 0.
            if (!(bRV = Win32.GetOpenFileName(sOFN)))
            {
                nError = Win32.CommDlgExtendedError();
            }

            Win32.RemoveProp((void*)hWnd, new __Psz((IntPtr)Classmate_Gui.Functions.nWindowObjectProp));

            gch.Free();

            return bRV;
        }
    }
}
