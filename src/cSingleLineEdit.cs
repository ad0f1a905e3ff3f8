/*
 * Wraps the standard Win32 "Edit" control as a single-line text field. Most properties and methods
 * send one EM_ or WM_ message to the window. Change and focus notifications arriving as WM_COMMAND
 * are routed to the parent window's handlers. Character input is intercepted to provide an
 * overtype mode, controlled by InsertModeOverride together with the Insert key state. Escape and
 * plain Tab key presses are left to the dialog rather than the edit.
 */
using System;
using VO;
using XSharp.RT;
using XSharp;
using XSharp.Core;
using VOWin32APILibrary;
using static XSharp.RT.Functions;
using static XSharp.Core.Functions;
using static VOWin32APILibrary.Functions;
using static Classmate_Gui.Functions;

namespace Classmate
{
    public unsafe class cSingleLineEdit : cTextControl
    {
        /// <summary>
        /// A value of 1 always inserts, 2 always overtypes, and any other value follows the toggle
        /// state of the Insert key (see OnKeyChar).
        /// </summary>
        public int InsertModeOverride;
        public cSingleLineEdit(params __Usual[] args) : base("Edit", 0x00810080u /* WS_TABSTOP|WS_BORDER|ES_AUTOHSCROLL */, args) { }

        public virtual bool CanUndo
        {
            get
            {
                return (SendMessage(EM_CANUNDO, 0, 0) != 0);
            }
        }

        public virtual int CursorPosition
        {
            get
            {
                // The cursor is taken to be the selection's start, and setting it collapses the
                // selection to a single point.
                cSelection oSel = Selection;
                return oSel.Start;
            }
            set
            {
                int nNew = value;
                Selection = new cSelection(nNew, nNew);
            }
        }

        public virtual int FirstVisibleChar
        {
            get
            {
                // For a single-line edit, this message returns the index of the first visible
                // character rather than a line number.
                return SendMessage(EM_GETFIRSTVISIBLELINE, 0, 0);
            }
        }

        public virtual cDimension Margins
        {
            get
            {
                uint nDw = (uint)SendMessage(EM_GETMARGINS, 0, 0);
                // The low word is the left margin and the high word is the right margin, stored as
                // Width and Height. For example, 0x00080004 gives a left margin of 4 and a right
                // margin of 8.
                return new cDimension(LoWord(nDw), HiWord(nDw));
            }
            set
            {
                cDimension oSize = value;
                SendMessage(EM_SETMARGINS, EC_LEFTMARGIN | EC_RIGHTMARGIN, MAKELPARAM((ushort)oSize.Width, (ushort)oSize.Height));
            }
        }

        public virtual bool Modified
        {
            get
            {
                return (SendMessage(EM_GETMODIFY, 0, 0) != 0);
            }
            set
            {
                bool lNew = value;
                SendMessage(EM_SETMODIFY, (lNew ? 1 : 0), 0);
            }
        }

        public virtual string PasswordChar
        {
            set
            {
                string cNew = value;
                // Only the first character of the string is used as the mask character.
                SendMessage(EM_SETPASSWORDCHAR, (int)Asc(cNew), 0);
            }
        }

        public virtual bool ReadOnly
        {
            get
            {
                // The getter reads the ES_READONLY style bit, which EM_SETREADONLY updates when
                // the setter runs.
                return ((WindowStyle & ES_READONLY) == ES_READONLY);
            }
            set
            {
                bool lNew = value;
                SendMessage(EM_SETREADONLY, (lNew ? 1 : 0), 0);
            }
        }

        public virtual string SelectedText
        {
            get
            {
                cSelection oSel = Selection;
                int nLength;
                // If the selection is empty or reversed, the result is an empty string.
                if ((nLength = oSel.Finish - oSel.Start) < 1)
                {
                    return ("");
                }
                else
                {
                    // Selection positions are 0-based but SubStr is 1-based, hence the +1. For
                    // example, a selection from 2 to 5 gives SubStr(text, 3, 3).
                    return SubStr(TextValue, oSel.Start + 1, nLength);
                }
            }
            set
            {
                string cNew = value;
                __Psz pText = StringAlloc(cNew + "\0");
                // wParam 1 lets the replacement be undone.
                SendMessage(EM_REPLACESEL, 1, (int)(uint)pText);
                MemFree((IntPtr)pText);
            }
        }

        public virtual cSelection Selection
        {
            get
            {
                int nStart, nFinish;
                SendMessage(EM_GETSEL, (int)(&nStart), (int)(&nFinish));
                return new cSelection(nStart, nFinish);
            }
            set
            {
                cSelection oNew = value;
                SendMessage(EM_SETSEL, oNew.Start, oNew.Finish);
            }
        }

        public virtual int TextLimit
        {
            get
            {
                return SendMessage(EM_GETLIMITTEXT, 0, 0);
            }
            set
            {
                int nNew = value;
                SendMessage(EM_LIMITTEXT, nNew, 0);
            }
        }

        public override int _ProcessCommandMsg(cEvent oEvent)
        {
            // The high word of wParam carries the edit notification code.
            uint nNotifCode = HiWord(oEvent.wParam);
            int i;
            if (nNotifCode == EN_CHANGE)
            {
                i = oParent.OnEditChange(new cControlEvent(oEvent));
            }
            else if (nNotifCode == EN_SETFOCUS || nNotifCode == EN_KILLFOCUS)
            {
                i = oParent.OnControlFocusChange(new cControlFocusChangeEvent(oEvent, nNotifCode == EN_SETFOCUS));
            }
            else
            {
                i = base._ProcessCommandMsg(oEvent);
            }
            return i;
        }

        public virtual void Clear()
        {
            SendMessage(WM_CLEAR, 0, 0);
        }

        public virtual void ClearUndoBuffer()
        {
            SendMessage(EM_EMPTYUNDOBUFFER, 0, 0);
        }

        public virtual void Copy()
        {
            SendMessage(WM_COPY, 0, 0);
        }

        public virtual void Cut()
        {
            SendMessage(WM_CUT, 0, 0);
        }

        public override int OnContextMenu(cEvent oEvent)
        {
            if (ContextMenu == null)
            {
                // When no context menu is set, the control's default handling runs. When one is
                // set, DefWindowProc is used instead, which for a child window passes
                // WM_CONTEXTMENU on to the parent.
                return _Default(oEvent);
            }
            else
            {
                return DefWindowProc(oEvent.hWnd, oEvent.uMsg, oEvent.wParam, oEvent.lParam);
            }
        }

        public override int OnGetDlgCode(cEvent oEvent)
        {
            if (oEvent.lParam != 0)
            {
                _winMSG* pMsg = (_winMSG*)oEvent.lParam;
                // Returning 0 for Escape, and for Tab pressed without Ctrl, leaves those keys to
                // the dialog for closing and focus moves. Ctrl+Tab and every other key get the
                // base class's code.
                if (pMsg->message == WM_KEYDOWN && (pMsg->wParam == VK_ESCAPE || (pMsg->wParam == VK_TAB && !IsKeyPressed(VK_CONTROL))))
                {
                    return 0;
                }
            }
            return base.OnGetDlgCode(oEvent);
        }

        public override int OnKeyChar(cKeyEvent oEvent)
        {
            int nChar = oEvent.ASCIIChar;
            // Control characters (below 32) and read-only fields skip the overtype logic.
            if (nChar < 32 || ReadOnly)
            {
                return base.OnKeyChar(oEvent);
            }
            else
            {
                cSelection oSel = Selection;
                // Only an empty selection is changed; a non-empty selection is replaced by the
                // typed character either way. In overtype mode the next character is selected
                // (Finish = Start + 1) so the typed character replaces it.
                if (oSel.Start == oSel.Finish)
                {
                    if (InsertModeOverride == 1 || (InsertModeOverride != 2 && IsKeyToggled(VK_INSERT)))
                    {
                        oSel.Finish = oSel.Start;
                    }
                    else
                    {
                        oSel.Finish = oSel.Start + 1;
                    }
                    Selection = oSel;
                }
                return base.OnKeyChar(oEvent);
            }
        }

        public virtual void Paste()
        {
            SendMessage(WM_PASTE, 0, 0);
        }

        public virtual bool Undo()
        {
            return (SendMessage(EM_UNDO, 0, 0) != 0);
        }
    }
}
