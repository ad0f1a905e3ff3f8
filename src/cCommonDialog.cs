/*
 * Base class for the common-dialog wrappers. The constructor allocates the SelfPtr block that
 * subclasses pass to their hooks as custom data and fill with a GCHandle during Show, and nError
 * keeps the last CommDlgExtendedError result for Error. Destroy frees that block and clears hWnd
 * and sSelf; subclasses free their own structures first and then call it, and the finalizer calls
 * it as well.
 */
using System;

namespace Classmate
{
    /// <summary>
    /// cCommonDialog class is base class for common dialogs.
    /// </summary>
    /// <seealso cref="cFontDialog">cFontDialog class</seealso>
    /// <seealso cref="cColorDialog">cColorDialog class</seealso>
    /// <seealso cref="cFindDialog">cFindDialog class</seealso>
    public class cCommonDialog : cBaseDialog
    {
        /// <summary>
        /// 0 means no error; each subclass Show resets it before opening the dialog.
        /// </summary>
        protected uint nError = 0;

        public unsafe cCommonDialog(cWindow oOwner = null)
        {
            oParent = oOwner;
            sSelf = (SelfPtr*)XSharp.RT.Functions.MemAlloc((uint)sizeof(SelfPtr));
        }

        public virtual uint Error
        {
            get
            {
                return nError;
            }
        }

        ~cCommonDialog()
        {
            Destroy();
        }

        /// <summary>
        /// Returns 0 for every message, which for a common-dialog hook lets the dialog's own
        /// handling run.
        /// </summary>
        public override int _Default(cEvent oEvent)
        {
            return 0;
        }

        public override unsafe bool Destroy()
        {
            if (sSelf != null)
            {
                XSharp.RT.Functions.MemFree((IntPtr)sSelf);
            }

            hWnd = IntPtr.Zero;
            sSelf = null;

            return true;
        }

        public override int OnClose(cEvent oEvent)
        {
            return _Default(oEvent);
        }

        public override int OnDestroy(cEvent oEvent)
        {
            return _Default(oEvent);
        }

        public override int OnEraseBackground(cEvent oEvent)
        {
            return _Default(oEvent);
        }

        /// <summary>
        /// Centers the dialog and returns 1 from the initialization message.
        /// </summary>
        public override unsafe int OnInitDialog(cEvent oEvent)
        {
            Classmate_Gui.Functions.CenterWindow(oEvent.hWnd, null);

            return 1;
        }

        public override int OnPaint(cEvent oEvent)
        {
            return _Default(oEvent);
        }
    }
}
