using XSharp;
using RT = XSharp.RT.Functions;

namespace Classmate
{
    /// <summary>
    /// cPrintGoPageDialog class is to specify which page number is to go.
    /// </summary>
    /// <seealso cref="cPrintMsgDialog">cPrintMsgDialog class</seealso>
    public class cPrintGoPageDialog : cDialog
    {
        /// <summary>
        /// The page number is clamped to 1..64000 in OkBtn, so PageNo stays in that range after a
        /// result of 1.
        /// </summary>
        protected cTextControl oDCFixedText;
        protected cMaskedEdit oDCPageNoEdit;
        protected cPushButton oCCOkBtn;
        protected cPushButton oCCCancelBtn;

        public int PageNo;

        /// <summary>
        /// The modal dialog of template PRINTGOPAGEDIALOG owned by oParent; uExtra goes to PostInit.
        /// </summary>
        public cPrintGoPageDialog(cWindow oParent, __Usual uExtra) : base(oParent, "PRINTGOPAGEDIALOG", true)
        {
            oDCFixedText = new cTextControl(this, 101);
            oDCPageNoEdit = new cMaskedEdit(this, 102);
            oCCOkBtn = new cPushButton(this, 1);
            oCCOkBtn.InvokeMethod = "OkBtn";
            oCCCancelBtn = new cPushButton(this, 2);
            oCCCancelBtn.InvokeMethod = "CancelBtn";
            PostInit(oParent, uExtra);
        }

        /// <summary>
        /// Ends with result 0, which the caller reads as "no page chosen"; PageNo is left
        /// untouched.
        /// </summary>
        public virtual __Usual CancelBtn()
        {
            EndDialog(0);

            return __Usual._NIL;
        }

        /// <summary>
        /// An empty entry also ends with 0, so result 1 always means PageNo holds a clamped value.
        /// </summary>
        public virtual __Usual OkBtn()
        {
            if (!RT.Empty(oDCPageNoEdit.TextValue))
            {
                // Non-numeric text gives Val of 0, which the clamp below turns into page 1.
                PageNo = (int)RT.Val(oDCPageNoEdit.TextValue);

                if (PageNo < 1)
                {
                    PageNo = 1;
                }
                else if (PageNo > 64000)
                {
                    PageNo = 64000;
                }

                EndDialog(1);
            }
            else
            {
                EndDialog(0);
            }

            return __Usual._NIL;
        }

        /// <summary>
        /// PostInit method decorates user's setting to this object.
        /// For example, this method is useful when message caption changes to other language.
        /// But notice that this method is called after realizing of this object.
        /// </summary>
        /// <param name="oParent">Refer oParent argument.</param>
        /// <param name="uExtra">Extra information data to be input for processing.
        /// Maybe property or other object.</param>
        /// <returns>Self object after invoke.</returns>
        public override cWindow PostInit(cWindow oParent, __Usual uExtra)
        {
            // Captions are set here, after the controls exist, so they can come from the language
            // table.
            Caption = Classmate_Gui.Functions.LanguageString(1038u);  // Print page#

            oDCFixedText.Caption = Classmate_Gui.Functions.LanguageString(1039u); // Go to page no.

            oCCOkBtn.Caption = Classmate_Gui.Functions.LanguageString(1037u);  // &Go
            oCCCancelBtn.Caption = Classmate_Gui.Functions.LanguageString(1000u);  // Cancel

            return this;
        }
    }
}
