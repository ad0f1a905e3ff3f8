using XSharp;

namespace Classmate
{
    /// <summary>
    /// cPrintPreviewMDIChild class is window for print preview.
    /// </summary>
    /// <seealso cref="cPrintPreviewDialog">cPrintPreviewDialog class</seealso>
    /// <seealso cref="cPrinter">cPrinter class</seealso>
    /// <seealso cref="cPreviewControl">cPreviewControl class</seealso>
    public class cPrintPreviewMDIChild : cMDIChild
    {
        private const int ICON_SMALL = 0;
        private const int ICON_BIG = 1;
        private const int IDC_PREVIEWCONTROL = 1000;
        private const int EdgeAll = 6;

        protected cPrinter oPrinter;
        protected cPreviewControl oPreviewControl;

        /// <summary>
        /// The preview window of oPrinter's pages in the MDI shell oOwner.
        /// </summary>
        public cPrintPreviewMDIChild(cMDIShell oOwner, cPrinter oPrinter)
        {
            this.oPrinter = oPrinter;
            _CreateMDIChild(oOwner, "");
        }

        /// <summary>
        /// Returning 2 keeps the window open while the preview control refuses to terminate.
        /// </summary>
        public override int OnClose(cEvent oEvent)
        {
            if (oPreviewControl != null)
            {
                if (!oPreviewControl.Terminate())
                {
                    return 2;
                }
            }

            // References are dropped only after a successful terminate, so a refused close keeps a
            // working preview.
            oPrinter = null;
            oPreviewControl = null;

            return base.OnClose(oEvent);
        }

        public override int OnCreate(cEvent oEvent)
        {
            SetIcon(ICON_SMALL, new cPreviewIcon(new __Usual[0]));
            SetIcon(ICON_BIG, new cPreviewIcon(new __Usual[0]));

            // oPrinter must already be set before the window is created; it is read here without a
            // check.
            Caption = oPrinter.PreviewCaption;

            // The printer is passed as the seventh constructor argument; the four NIL entries keep
            // it in that position.
            oPreviewControl = new cPreviewControl(new __Usual[] { new __Usual((object)this), IDC_PREVIEWCONTROL, __Usual._NIL, __Usual._NIL, __Usual._NIL, __Usual._NIL, new __Usual((object)oPrinter) });
            // The default alignment mode for Preview is EdgeAll
            oPreviewControl.AlignMode = EdgeAll;

            return base.OnCreate(oEvent);
        }
    }
}
