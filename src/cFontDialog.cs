/*
 * Wraps ChooseFont around an unmanaged _winCHOOSEFONT block that starts with screen fonts. Color,
 * PointSize, PrinterDC and SizeRange write straight into the block, and setting Color or SizeRange
 * also turns on the flag that makes ChooseFont use that field. Show copies the current font's
 * LOGFONT into a stack copy, points the block at it, and borrows a screen DC when no printer DC
 * was given. On success it replaces Font with a new cFont built from the edited copy.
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
    /// cFontDialog class is dialog for font character.
    /// </summary>
    /// <seealso cref="cCommonDialog">cCommonDialog class</seealso>
    public class cFontDialog : cCommonDialog
    {
        private const uint CF_ENABLEHOOK = 0x0008u;
        private const uint CF_INITTOLOGFONT = 0x0040u;
        private const uint CF_EFFECTS = 0x0100u;
        private const uint CF_LIMITSIZE = 0x2000u;

        protected unsafe _winCHOOSEFONT* sCF;
        protected cFont oFont;

        public unsafe cFontDialog(cWindow oOwner = null, cFont oFont = null) : base(oOwner)
        {
            sCF = (_winCHOOSEFONT*)RT.MemAlloc((uint)sizeof(_winCHOOSEFONT));
            sCF->lStructSize = (uint)sizeof(_winCHOOSEFONT);
            sCF->hwndOwner = ParenthWnd;
            sCF->Flags = 1u; // CF_SCREENFONTS
            this.oFont = oFont;
        }

        public virtual unsafe cColor Color
        {
            get
            {
                return new cColor(new __Usual[] { sCF->rgbColors });
            }
            set
            {
                sCF->rgbColors = value.ColorRef;
                // CF_EFFECTS lets the dialog show and return the text colour.
                Flags |= CF_EFFECTS;
            }
        }

        public virtual unsafe uint Flags
        {
            get
            {
                return sCF->Flags;
            }
            set
            {
                sCF->Flags = value;
            }
        }

        public virtual cFont Font
        {
            get
            {
                return oFont;
            }
            set
            {
                oFont = value;
            }
        }

        /// <summary>
        /// iPointSize is in tenths of a point: 105 reads as 10.5, and setting 12.34 stores
        /// Round(123.4, 0) = 123.
        /// </summary>
        public virtual unsafe __Float PointSize
        {
            get
            {
                return (__Float)sCF->iPointSize / (__Float)10.0;
            }
            set
            {
                sCF->iPointSize = (int)RT.Round((__Usual)(value * (__Float)10.0), 0);
            }
        }

        public virtual unsafe void* PrinterDC
        {
            set
            {
                sCF->hDC = value;
            }
        }

        /// <summary>
        /// Min and Max go to nSizeMin and nSizeMax, and CF_LIMITSIZE makes ChooseFont keep sizes
        /// inside that range.
        /// </summary>
        public virtual unsafe cRange SizeRange
        {
            set
            {
                sCF->nSizeMin = value.Min;
                sCF->nSizeMax = value.Max;
                Flags |= CF_LIMITSIZE;
            }
        }

        public override unsafe bool Destroy()
        {
            if (sCF != null)
            {
                RT.MemFree((IntPtr)sCF);
            }

            sCF = null;

            return base.Destroy();
        }

        public override unsafe bool Show(int nShowState)
        {
            bool bRT;
            _winLOGFONT stFont;
            bool lOwnDC;

            // With no font given, a cFont built from the argument 13 supplies the initial LOGFONT.
            if (oFont == null)
            {
                oFont = new cFont(new __Usual[] { 13 });
            }

            // The dialog edits a copy, so oFont's own LOGFONT is unchanged if the user cancels.
            RT.MemCopy((IntPtr)(&stFont), (IntPtr)oFont.LogFont, (uint)sizeof(_winLOGFONT));

            sCF->Flags |= CF_ENABLEHOOK | CF_INITTOLOGFONT;

            sCF->lCustData = (int)sSelf;
            sCF->lpfnHook = (void*)Marshal.GetFunctionPointerForDelegate(Classmate_Gui.Functions.delCommonFontDlg);

            // lpLogFont points at a local of this method and is valid only until Show returns.
            sCF->lpLogFont = &stFont;

            // lOwnDC records whether the DC was borrowed here, so only that one is released; a DC
            // set through PrinterDC stays in sCF->hDC.
            if (lOwnDC = (sCF->hDC == null))
            {
                sCF->hDC = Win32.GetDC(null);
            }

            nError = 0u;
            gch = GCHandle.Alloc(this);
            sSelf->pSelf = GCHandle.ToIntPtr(gch);

            if (bRT = Win32.ChooseFont(sCF))
            {
                // The new font is built from the LOGFONT that ChooseFont filled in.
                oFont = new cFont(new __Usual[] { (IntPtr)(&stFont) });
            }
            else
            {
                // This also runs on cancel, when CommDlgExtendedError gives 0.
                nError = Win32.CommDlgExtendedError();
            }

            Win32.RemoveProp((void*)hWnd, new __Psz((IntPtr)Classmate_Gui.Functions.nWindowObjectProp));
            gch.Free();

            if (lOwnDC)
            {
                Win32.ReleaseDC(null, sCF->hDC);
                sCF->hDC = null;
            }

            return bRT;
        }
    }
}
