/*
 * Modal progress dialog for a cPrinter passed in uExtra. PostInit takes the printer and puts its
 * caption and message texts on the dialog. Show arms a timer, and the first OnTimer kills it and
 * calls the printer's _PrintStart, so printing starts once the dialog is showing; if _PrintStart
 * returns false the printer is terminated. The Cancel button and the system close command both
 * call Terminate, and SetPageNo shows a page number and repaints it at once.
 */
using XSharp;
using XSharp.Internal;

namespace Classmate
{
    /// <summary>
    /// cPrintMsgDialog class is dialog that is opened while printing.
    /// You can cancel the printing by pushing cancel button.
    /// </summary>
    /// <seealso cref="cPrinter">cPrinter class</seealso>
    /// <seealso cref="cPreviewControl">cPreviewControl class</seealso>
    public class cPrintMsgDialog : cDialog
    {
        protected cAnimationControl oDCPrinterAnimation;
        protected cTextControl oDCMessage1;
        protected cTextControl oDCPageNo;
        protected cTextControl oDCMessage2;
        protected cPushButton oCCCancelBtn;
        /// <summary>
        /// Set in PostInit; every handler below uses it, so it must not be null.
        /// </summary>
        protected cPrinter oPrinter;

        /// <summary>
        /// The modal dialog of template PRINTMSGDIALOG owned by oParent; uExtra (the cPrinter) goes
        /// to PostInit.
        /// </summary>
        public cPrintMsgDialog(cWindow oParent, __Usual uExtra) : base(oParent, "PRINTMSGDIALOG", true)
        {
            oDCPrinterAnimation = new cAnimationControl(this, 101);
            oDCMessage1 = new cTextControl(this, 102);
            oDCPageNo = new cTextControl(this, 103);
            oDCMessage2 = new cTextControl(this, 104);
            oCCCancelBtn = new cPushButton(this, 2);
            oCCCancelBtn.InvokeMethod = "CancelBtn";
            PostInit(oParent, uExtra);
        }

        public virtual void CancelBtn()
        {
            oPrinter.Terminate();
        }

        public override int OnSysCommand(cEvent oEvent)
        {
            // The low four bits of wParam are reserved by the system and masked off. Returning 1
            // stops the close from going ahead directly; Terminate is asked to end printing
            // instead.
            if ((oEvent.wParam & 0xFFF0u) == VOWin32APILibrary.Functions.SC_CLOSE)
            {
                oPrinter.Terminate();
                return 1;
            }
            else
            {
                return base.OnSysCommand(oEvent);
            }
        }

        public override int OnTimer(cEvent oEvent)
        {
            // Killed first so the handler runs once and printing starts only one time.
            KillTimer();
            if (!oPrinter._PrintStart())
            {
                oPrinter.Terminate();
            }
            return 0;
        }

        public override cWindow PostInit(cWindow oParent, __Usual uExtra)
        {
            // uExtra must hold a cPrinter, or the cast fails.
            oPrinter = (cPrinter)__Usual.ToObject(uExtra);

            // change caption
            Caption = oPrinter.PrintCaption;
            oDCMessage1.Caption = oPrinter.PrintMessage1;

            oDCMessage2.Caption = oPrinter.PrintMessage2;

            oCCCancelBtn.Caption = Classmate_Gui.Functions.LanguageString(1000u);  // Cancel

            return this;
        }

        [ClipperCallingConvention(new string[] { "nPage" })]
        public virtual void SetPageNo(params __Usual[] args)
        {
            int nArgs = args != null ? args.Length : 0;
            // nPage is the first argument, and it must be convertible to int.
            __Usual nPage = nArgs >= 1 ? args[0] : __Usual._NIL;

            oDCPageNo.Caption = Classmate_Function.Functions.Int2Str((int)nPage);
            // Asks for the new text to be painted now rather than when the message loop next runs.
            oDCPageNo.UpdateWindow();
        }

        public override bool Show(int nShowState)
        {
            SetTimer(100);

            return base.Show(nShowState);
        }
    }
}
