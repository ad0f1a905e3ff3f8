/*
 * Wraps the ChooseColor common dialog around an unmanaged _winCHOOSECOLOR block and a custom
 * colour table of 16 entries. Both are allocated in the constructor and freed by Destroy. Color
 * reads and writes rgbResult, and setting it turns on CC_RGBINIT so the dialog opens on that
 * colour. Show installs the shared colour hook with sSelf as custom data, pins this object with a
 * GCHandle for the modal call, and records CommDlgExtendedError on failure.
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
    /// cColorDialog class is dialog for color selection.
    /// </summary>
    /// <seealso cref="cCommonDialog">cCommonDialog class</seealso>
    public class cColorDialog : cCommonDialog
    {
        private const uint CC_RGBINIT = 0x0001u;
        private const uint CC_ENABLEHOOK = 0x0010u;

        protected unsafe _winCHOOSECOLOR* sCC;
        protected unsafe _winCUSTOMCOLORS* sCustColors;

        /// <summary>
        /// The custom colours start white.
        /// </summary>
        public unsafe cColorDialog(cWindow oOwner = null, cColor oColor = null) : base(oOwner)
        {
            sCC = (_winCHOOSECOLOR*)RT.MemAlloc((uint)sizeof(_winCHOOSECOLOR));
            sCC->lStructSize = (uint)sizeof(_winCHOOSECOLOR);
            sCC->hwndOwner = ParenthWnd;
            // Show only points lpCustColors at this table, so custom colours the user defines in
            // one Show remain for the next Show on the same instance.
            sCustColors = (_winCUSTOMCOLORS*)RT.MemAlloc((uint)sizeof(_winCUSTOMCOLORS));
            for (int i = 0; i < 16; i++)
            {
                ((uint*)sCustColors)[i] = 0xFFFFFFu;
            }
            if (oColor != null)
            {
                Color = oColor;
            }
        }

        public virtual unsafe cColor Color
        {
            get
            {
                // Builds a new cColor from rgbResult on each read; after a successful Show it is
                // the chosen colour.
                return new cColor(new __Usual[] { sCC->rgbResult });
            }
            set
            {
                // value is dereferenced, so null cannot be assigned.
                sCC->rgbResult = value.ColorRef;
                sCC->Flags |= CC_RGBINIT;
            }
        }

        public virtual unsafe uint Flags
        {
            get
            {
                return sCC->Flags;
            }
            set
            {
                sCC->Flags = value;
            }
        }

        public override unsafe bool Destroy()
        {
            if (sCC != null)
            {
                RT.MemFree((IntPtr)sCC);
            }

            if (sCustColors != null)
            {
                RT.MemFree((IntPtr)sCustColors);
            }

            sCC = null;
            sCustColors = null;

            return base.Destroy();
        }

        public override unsafe bool Show(int nShowState)
        {
            sCC->lpCustColors = (void*)sCustColors;
            sCC->Flags |= CC_ENABLEHOOK;

            sCC->lCustData = (int)sSelf;
            sCC->lpfnHook = (void*)Marshal.GetFunctionPointerForDelegate(Classmate_Gui.Functions.delCommonColorDlg);

            bool bRT;

            nError = 0u;
            gch = GCHandle.Alloc(this);
            sSelf->pSelf = GCHandle.ToIntPtr(gch);

            // ChooseColor also returns false when the user cancels; CommDlgExtendedError then
            // gives 0, so Error separates a cancel from a failure.
            if (!(bRT = Win32.ChooseColor(sCC)))
            {
                nError = Win32.CommDlgExtendedError();
            }

            // Removes the window property named by nWindowObjectProp from hWnd after the modal
            // call, before the GCHandle is freed.
            Win32.RemoveProp((void*)hWnd, new __Psz((IntPtr)Classmate_Gui.Functions.nWindowObjectProp));
            gch.Free();

            return bRT;
        }
    }
}
