/*
 * Wraps the modeless FindText common dialog. The constructor allocates a _winFINDREPLACE block
 * with two 256-byte text buffers, sets downward search, copies the initial text, and registers the
 * commdlg_FindReplace message that the owner uses to recognise the dialog's notifications. Show
 * installs the shared find hook, pins this object with a GCHandle and returns as soon as the
 * window exists. The handle then stays allocated until EndDialog frees it, and Destroy releases
 * both buffers and the block.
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
    /// cFindDialog class is dialog to find character strings.
    /// </summary>
    /// <seealso cref="cCommonDialog">cCommonDialog class</seealso>
    public class cFindDialog : cCommonDialog
    {
        private const uint FR_ENABLEHOOK = 0x0100u;

        protected unsafe _winFINDREPLACE* sFR;
        protected uint nMsgID;

        /// <summary>
        /// The owner receives MessageID; the text buffers hold 256 bytes.
        /// </summary>
        public unsafe cFindDialog(cWindow oOwner = null, string cFindText = "") : base(oOwner)
        {
            __Psz pName = RT.StringAlloc("commdlg_FindReplace");

            sFR = (_winFINDREPLACE*)RT.MemAlloc((uint)sizeof(_winFINDREPLACE));
            sFR->lStructSize = (uint)sizeof(_winFINDREPLACE);
            sFR->hwndOwner = ParenthWnd;
            sFR->Flags = 1u; // FR_DOWN
            sFR->lpstrFindWhat = new __Psz(RT.MemAlloc(256u));
            sFR->wFindWhatLen = 256;
            sFR->lpstrReplaceWith = new __Psz(RT.MemAlloc(256u));
            sFR->wReplaceWithLen = 256;
            FindText = cFindText;
            // RegisterWindowMessage returns the same ID for the same name on every call, so the
            // owner can compare incoming messages against MessageID; pName is needed only for this
            // call.
            nMsgID = Win32.RegisterWindowMessage((IntPtr)pName);
            RT.MemFree((IntPtr)pName);
        }

        public virtual unsafe string FindText
        {
            get
            {
                return RT.Psz2String(sFR->lpstrFindWhat);
            }
            // For example a 300-character value copies Min(256, 301) = 256 bytes and byte 256
            // becomes 0, leaving 255 characters; a 10-character value copies 11 bytes.
            set
            {
                // The copy is capped at the buffer length wFindWhatLen, including the terminator;
                // longer text is cut off, and the last byte of the buffer stays a terminator.
                RT.MemCopyString((IntPtr)sFR->lpstrFindWhat, value + "\0", (uint)RT.Min((__Usual)sFR->wFindWhatLen, (__Usual)(XSharp.Core.Functions.SLen(value) + 1u)));
                ((byte*)(IntPtr)sFR->lpstrFindWhat)[sFR->wFindWhatLen - 1] = 0;
            }
        }

        public virtual unsafe uint Flags
        {
            get
            {
                return sFR->Flags;
            }
            set
            {
                sFR->Flags = value;
            }
        }

        public virtual uint MessageID
        {
            get
            {
                return nMsgID;
            }
        }

        public override unsafe bool Destroy()
        {
            // A second Destroy, for example from the finalizer, finds sFR already freed.
            if (sFR != null)
            {
                if ((void*)sFR->lpstrFindWhat != null)
                {
                    RT.MemFree((IntPtr)sFR->lpstrFindWhat);
                }

                if ((void*)sFR->lpstrReplaceWith != null)
                {
                    RT.MemFree((IntPtr)sFR->lpstrReplaceWith);
                }

                RT.MemFree((IntPtr)sFR);
                sFR = null;
            }

            return base.Destroy();
        }

        /// <summary>
        /// Frees the GCHandle taken in Show and removes the window property, then stores nResult;
        /// it does not destroy the window itself.
        /// </summary>
        public override unsafe bool EndDialog(int nResult)
        {
            gch.Free();
            Win32.RemoveProp((void*)hWnd, new __Psz((IntPtr)Classmate_Gui.Functions.nWindowObjectProp));

            this.nResult = nResult;

            return true;
        }

        public override unsafe bool Show(int nShowState)
        {
            sFR->Flags |= FR_ENABLEHOOK;

            sFR->lCustData = (int)sSelf;
            sFR->lpfnHook = (void*)Marshal.GetFunctionPointerForDelegate(Classmate_Gui.Functions.delCommonFindTextDlg);

            nError = 0u;
            gch = GCHandle.Alloc(this);
            sSelf->pSelf = GCHandle.ToIntPtr(gch);

            // FindText returns at once with the modeless window's handle. On failure the GCHandle
            // is freed here, because EndDialog will not run for a window that never opened.
            hWnd = (IntPtr)Win32.FindText(sFR);
            if (hWnd == IntPtr.Zero)
            {
                nError = Win32.CommDlgExtendedError();
                gch.Free();

                return false;
            }

            return true;
        }
    }
}
