/*
 * Wraps a Win32 RichEdit 2.0 control ("RichEdit20A") so the rest of the program can work with rich
 * text through properties and methods that each send one EM_ message to the window. Paragraph
 * properties fill a _WINparaformat with a single dwMask bit, so only that one field is read or
 * changed. Character properties fill a _WINCHARFORMAT in the same way. Plain and RTF text are read
 * by saving the control to a temporary file and reading the file back. Text is written by
 * streaming it in through a callback, which reads from the pBuffer, nCopied and nSize fields while
 * StreamIn runs. Printing maps printer sizes to twips and drives EM_FORMATRANGE, and PrintEnd
 * releases the control's cached formatting data afterwards.
 */
using System;
using System.Runtime.InteropServices;
using VO;
using XSharp.RT;
using XSharp;
using XSharp.Core;
using VOWin32APILibrary;
using static XSharp.RT.Functions;
using static XSharp.Core.Functions;
using static VOWin32APILibrary.Functions;
using static Classmate_Function.Functions;
using static Classmate_Gui.Functions;

namespace Classmate
{
    /// <summary>
    /// Several members override those of cMultiLineEdit because the rich edit control uses the EX
    /// messages for selection, line lookup and text limit.
    /// </summary>
    public unsafe class cRichEdit : cMultiLineEdit
    {
        /// <summary>
        /// pBuffer, nCopied and nSize are filled in only for the length of a SetText call: pBuffer
        /// holds the text being streamed, nSize is its length and nCopied starts at zero. All three
        /// are reset to null or zero before SetText returns.
        /// </summary>
        public void* pBuffer;
        public uint nCopied;
        public uint nSize;
        /// <summary>
        /// The style value sets tab stop, border, vertical scrollbar, multiline, auto vertical
        /// scroll and want-return, as its inline comment lists.
        /// </summary>
        public cRichEdit(params __Usual[] args) { _CreateControl("RichEdit20A", 0x00A11044u /* WS_TABSTOP|WS_BORDER|WS_VSCROLL|ES_MULTILINE|ES_AUTOVSCROLL|ES_WANTRETURN */, args); }

        public override cColor BackgroundColor
        {
            set
            {
                cColor oColor = value;
                base.BackgroundColor = oColor;
                // With a null colour, wParam 1 tells the control to go back to the system window
                // colour and lParam is ignored. With a colour, wParam 0 means lParam carries the
                // COLORREF.
                if (oColor == null)
                {
                    SendMessage(EM_SETBKGNDCOLOR, 1, 0);
                }
                else
                {
                    SendMessage(EM_SETBKGNDCOLOR, 0, (int)oColor.ColorRef);
                }
            }
        }

        public virtual int EventMask
        {
            get
            {
                // The event mask decides which notifications (such as EN_CHANGE or EN_SELCHANGE)
                // the control sends to its parent.
                return SendMessage(EM_GETEVENTMASK, 0, 0);
            }
            set
            {
                int nEventMask = value;
                SendMessage(EM_SETEVENTMASK, 0, nEventMask);
            }
        }

        public virtual uint Numbering
        {
            get
            {
                _WINparaformat sParaFormat = new _WINparaformat();
                // cbSize must be set so the control knows which structure version it was given.
                // dwMask then limits both the read and the write to the numbering field alone, and
                // the later paragraph properties repeat this pattern.
                sParaFormat.cbSize = (uint)Marshal.SizeOf(sParaFormat);
                sParaFormat.dwMask = PFM_NUMBERING;
                GetParaFormat(&sParaFormat);
                return (sParaFormat.wNumbering);
            }
            set
            {
                uint wNumbering = value;
                _WINparaformat sParaFormat = new _WINparaformat();
                sParaFormat.cbSize = (uint)Marshal.SizeOf(sParaFormat);
                sParaFormat.dwMask = PFM_NUMBERING;
                sParaFormat.wNumbering = (ushort)wNumbering;
                SetParaFormat(&sParaFormat);
            }
        }

        public virtual void* OleCallBackInterface
        {
            set
            {
                void* ptrOleCallBackInterface = value;
                SendMessage(EM_SETOLECALLBACK, 0, ptrOleCallBackInterface);
            }
        }

        public virtual void* OleInterface
        {
            get
            {
                void* ptrOleInterface;
                SendMessage(EM_GETOLEINTERFACE, 0, (int)(&ptrOleInterface));
                return ptrOleInterface;
            }
        }

        public virtual int Options
        {
            get
            {
                return SendMessage(EM_GETOPTIONS, 0, 0);
            }
            set
            {
                int nOptions = value;
                // ECOOP_SET replaces the whole option set with nOptions rather than OR-ing the
                // bits into it.
                SendMessage(EM_SETOPTIONS, ECOOP_SET, nOptions);
            }
        }

        public virtual uint ParaAlignment
        {
            get
            {
                _WINparaformat sParaFormat = new _WINparaformat();
                sParaFormat.cbSize = (uint)Marshal.SizeOf(sParaFormat);
                sParaFormat.dwMask = PFM_ALIGNMENT;
                GetParaFormat(&sParaFormat);
                return (sParaFormat.wAlignment);
            }
            set
            {
                uint wAlignment = value;
                _WINparaformat sParaFormat = new _WINparaformat();
                sParaFormat.cbSize = (uint)Marshal.SizeOf(sParaFormat);
                sParaFormat.dwMask = PFM_ALIGNMENT;
                sParaFormat.wAlignment = (ushort)wAlignment;
                SetParaFormat(&sParaFormat);
            }
        }

        public virtual int PrimaryIndent
        {
            get
            {
                _WINparaformat sParaFormat = new _WINparaformat();
                sParaFormat.cbSize = (uint)Marshal.SizeOf(sParaFormat);
                sParaFormat.dwMask = PFM_STARTINDENT;
                GetParaFormat(&sParaFormat);
                return (sParaFormat.dxStartIndent);
            }
            set
            {
                int dxStartIndent = value;
                _WINparaformat sParaFormat = new _WINparaformat();
                sParaFormat.cbSize = (uint)Marshal.SizeOf(sParaFormat);
                sParaFormat.dwMask = PFM_STARTINDENT;
                sParaFormat.dxStartIndent = dxStartIndent;
                SetParaFormat(&sParaFormat);
            }
        }

        public virtual int RightMargin
        {
            get
            {
                _WINparaformat sParaFormat = new _WINparaformat();
                sParaFormat.cbSize = (uint)Marshal.SizeOf(sParaFormat);
                sParaFormat.dwMask = PFM_RIGHTINDENT;
                GetParaFormat(&sParaFormat);
                return (sParaFormat.dxRightIndent);
            }
            set
            {
                int dxRightIndent = value;
                _WINparaformat sParaFormat = new _WINparaformat();
                sParaFormat.cbSize = (uint)Marshal.SizeOf(sParaFormat);
                sParaFormat.dwMask = PFM_RIGHTINDENT;
                sParaFormat.dxRightIndent = dxRightIndent;
                SetParaFormat(&sParaFormat);
            }
        }

        public virtual string RTFValue
        {
            // The RTF form of the text goes through GetText and SetText with SF_RTF, so it shares
            // their temporary file and the stream-in path.
            get
            {
                return GetText(SF_RTF);
            }
            set
            {
                String cText = value;
                SetText(SF_RTF, cText);
            }
        }

        public virtual int SecondaryIndent
        {
            get
            {
                _WINparaformat sParaFormat = new _WINparaformat();
                sParaFormat.cbSize = (uint)Marshal.SizeOf(sParaFormat);
                sParaFormat.dwMask = PFM_OFFSET;
                GetParaFormat(&sParaFormat);
                return (sParaFormat.dxOffset);
            }
            set
            {
                int dxOffset = value;
                _WINparaformat sParaFormat = new _WINparaformat();
                sParaFormat.cbSize = (uint)Marshal.SizeOf(sParaFormat);
                sParaFormat.dwMask = PFM_OFFSET;
                sParaFormat.dxOffset = dxOffset;
                SetParaFormat(&sParaFormat);
            }
        }

        public override string SelectedText
        {
            get
            {
                cSelection oSel;
                void* pSelecText;
                int nBytesCopied;
                string cReturn = "";
                oSel = Selection;

                // The buffer is sized from the selection span plus one byte for the terminator.
                // For example, a selection from 5 to 9 allocates 5 bytes: 4 characters and the
                // null.
                pSelecText = (void*)MemAlloc((uint)(oSel.Finish - oSel.Start + 1));

                if (pSelecText == null)
                {
                    return "";
                }
                else
                {
                    // EM_GETSELTEXT returns the number of characters copied, not counting the
                    // terminator, so Mem2String reads exactly the selected text before the buffer
                    // is freed.
                    nBytesCopied = SendMessage(EM_GETSELTEXT, 0, pSelecText);
                    cReturn = Mem2String((IntPtr)pSelecText, (uint)nBytesCopied);
                    MemFree((IntPtr)pSelecText);
                    return (cReturn);
                }
            }
        }

        public override cSelection Selection
        {
            get
            {
                _WINcharrange sCharRange;
                // EM_EXGETSEL fills a CHARRANGE on the stack. cpMin becomes Start and cpMax
                // becomes Finish.
                SendMessage(EM_EXGETSEL, 0, (int)(&sCharRange));
                return (new cSelection(sCharRange.cpMin, sCharRange.cpMax));
            }
            set
            {
                cSelection oSelection = value;
                _WINcharrange sCharRange;
                sCharRange.cpMin = oSelection.Start;
                sCharRange.cpMax = oSelection.Finish;
                SendMessage(EM_EXSETSEL, 0, (int)(&sCharRange));
            }
        }

        public virtual int SelectionType
        {
            get
            {
                return SendMessage(EM_SELECTIONTYPE, 0, 0);
            }
        }

        public override int TextLimit
        {
            set
            {
                int nChars = value;
                SendMessage(EM_EXLIMITTEXT, 0, nChars);
            }
        }
        public override string TextValue
        {
            get
            {
                return GetText(SF_TEXT);
            }
            set
            {
                string cText = value;
                SetText(SF_TEXT, cText);
            }
        }

        public virtual bool CanPaste(uint nFormat)
        {
            return (SendMessage(EM_CANPASTE, (int)nFormat, 0) != 0);
        }

        public virtual int FindText(string cText, uint nFlags, cRange oRange)
        {
            int nReturn;
            _WINfindtext sFindText = new _WINfindtext();

            // An empty search string returns -1, the same value the control gives for "not found",
            // without sending any message.
            if (cText == "")
            {
                return -1;
            }

            if (oRange == null)
            {
                // A range of 0 to -1 asks the control to search the whole text.
                sFindText.chrg.cpMin = 0;
                sFindText.chrg.cpMax = -1;
            }
            else
            {
                sFindText.chrg.cpMin = oRange.Min;
                sFindText.chrg.cpMax = oRange.Max;
            }
            // The search text is copied into unmanaged memory for the message and freed right
            // after it. The result is the 0-based position of the match, or -1 if there is none.
            sFindText.lpstrText = StringAlloc(cText);
            nReturn = SendMessage(EM_FINDTEXT, (int)nFlags, (int)(&sFindText));
            MemFree((IntPtr)sFindText.lpstrText);
            return (nReturn);
        }

        public virtual int FindWordBreak(uint nWordBreakType, uint nStartPos)
        {
            return SendMessage(EM_FINDWORDBREAK, (int)nWordBreakType, (int)nStartPos);
        }

        public virtual int GetCharFormat(bool lSelected, _WINCHARFORMAT* sCharFormat)
        {
            // wParam 1 reads the format of the selection and 0 reads the control's default format.
            return SendMessage(EM_GETCHARFORMAT, (lSelected == true ? 1 : 0), (int)sCharFormat);
        }

        public virtual cFont GetFont(bool lSelected)
        {
            _WINCHARFORMAT sCharFormat = new _WINCHARFORMAT();
            cFont oFont;
            _winLOGFONT* pLogFont;
            string cFontName = "";

            sCharFormat.cbSize = (uint)Marshal.SizeOf(sCharFormat);
            // Only the face name, size and the four effect bits are requested. Any effect whose
            // bit is clear in dwEffects is left at the cFont default.
            sCharFormat.dwMask = CFM_FACE | CFM_SIZE | CFM_BOLD | CFM_ITALIC | CFM_STRIKEOUT | CFM_UNDERLINE;
            GetCharFormat(lSelected, &sCharFormat);
            oFont = new cFont();
            if ((sCharFormat.dwEffects & CFE_BOLD) == CFE_BOLD)
            {
                oFont.Bold = true;
            }
            if ((sCharFormat.dwEffects & CFE_ITALIC) == CFE_ITALIC)
            {
                oFont.Italic = true;
            }
            if ((sCharFormat.dwEffects & CFE_STRIKEOUT) == CFE_STRIKEOUT)
            {
                oFont.Strikethru = true;
            }
            if ((sCharFormat.dwEffects & CFE_UNDERLINE) == CFE_UNDERLINE)
            {
                oFont.Underline = true;
            }
            // yHeight is in twips, and 20 twips make a point, so 240 becomes 12 points.
            oFont.SetPointSize(((double)(sCharFormat.yHeight)) / 20, null);
            oFont.CharSet = sCharFormat.bCharSet;
            // There is no cFont property for pitch and family, so that value is written straight
            // into the font's LOGFONT.
            pLogFont = (_winLOGFONT*)oFont.LogFont;
            pLogFont->lfPitchAndFamily = sCharFormat.bPitchAndFamily;
            cFontName = Psz2String(sCharFormat.szFaceName);
            oFont.FaceName = cFontName;
            return (oFont);
        }

        public override int GetLineFromCharPos(int nCharPos)
        {
            return SendMessage(EM_EXLINEFROMCHAR, 0, nCharPos);
        }

        public virtual int GetParaFormat(_WINparaformat* sParaFormat)
        {
            return SendMessage(EM_GETPARAFORMAT, 0, (int)sParaFormat);
        }

        public virtual bool GetProtected(bool lSelected)
        {
            _WINCHARFORMAT sCharFormat = new _WINCHARFORMAT();

            sCharFormat.cbSize = (uint)Marshal.SizeOf(sCharFormat);
            sCharFormat.dwMask = CFM_PROTECTED;
            this.GetCharFormat(lSelected, &sCharFormat);
            return ((sCharFormat.dwEffects & CFE_PROTECTED) == CFE_PROTECTED);
        }

        public virtual string GetText(uint nFormat)
        {
            string cReturn = "";
            string cFile = "";
            // If no temporary file name can be got, an empty string is returned without saving
            // anything.
            if ((cFile = cmGetTempFileName("", "")) == "")
            {
                return (cReturn);
            }
            // Save2File writes the control's contents in nFormat (SF_TEXT or SF_RTF) and the file
            // is read back as one string. The file is deleted whether or not the save worked.
            if (Save2File(cFile, nFormat))
            {
                cReturn = cmFileReadString(cFile);
            }
            cmDeleteFile(cFile);
            if (SLen(cReturn) == 0)
            {
                return ("");
            }
            else
            {
                return (cReturn);
            }
        }

        public virtual cColor GetTextColor(bool lSelected)
        {
            _WINCHARFORMAT sCharFormat = new _WINCHARFORMAT();

            sCharFormat.cbSize = (uint)Marshal.SizeOf(sCharFormat);
            sCharFormat.dwMask = CFM_COLOR;
            this.GetCharFormat(lSelected, &sCharFormat);
            return new cColor(sCharFormat.crTextColor);
        }

        public virtual void HideSelection(bool lHide, bool lChangeStyle)
        {
            SendMessage(EM_HIDESELECTION, (lHide == true ? 1 : 0), (lChangeStyle == true ? 1 : 0));
        }

        public override int OnKeyChar(cKeyEvent oEvent)
        {
            // Character input goes straight to default processing and skips the overtype handling
            // that cSingleLineEdit does in its own OnKeyChar.
            return _Default(oEvent);
        }

        public virtual void PasteSpecial(uint nClipboardFormat, _WINrepastespecial* sPasteSpecial)
        {
            SendMessage(EM_PASTESPECIAL, (int)nClipboardFormat, (int)sPasteSpecial);
        }

        public virtual int Print(cPrinter oPrinter, cBoundingBox oBB, cRange oRange, bool lRender)
        {
            // EM_FORMATRANGE works in twips: rc is the area to fill on hdc, rcPage is the full
            // page, and hdcTarget is the device the text is formatted for.
            _winformatrange sFormatRange = new _winformatrange();

            sFormatRange.hdc = oPrinter.DeviceContext;
            sFormatRange.hdcTarget = oPrinter.PrinterDeviceContext;
            if (oBB == null)
            {
                sFormatRange.rc.left = 0;
                sFormatRange.rc.top = 0;
                // Printer sizes come in tenths of a millimetre, and there are 254 tenths of a
                // millimetre and 1440 twips in an inch. For example, a width of 2100 becomes 2100
                // * 1440 / 254 = 11905 twips after integer division.
                sFormatRange.rc.right = (oPrinter._PrintAreaWidth10thMM * 1440) / 254;
                sFormatRange.rc.bottom = (oPrinter._PrintAreaLength10thMM * 1440) / 254;
            }
            else
            {
                sFormatRange.rc.left = oBB.Left;
                sFormatRange.rc.top = oBB.Top;
                sFormatRange.rc.right = oBB.Right;
                sFormatRange.rc.bottom = oBB.Bottom;
            }
            sFormatRange.rcPage.left = 0;
            sFormatRange.rcPage.top = 0;
            sFormatRange.rcPage.right = (oPrinter._PaperWidth10thMM * 1440) / 254;
            sFormatRange.rcPage.bottom = (oPrinter._PaperLength10thMM * 1440) / 254;
            if (oRange == null)
            {
                // A range of 0 to -1 prints from the start to the end of the text.
                sFormatRange.chrg.cpMin = 0;
                sFormatRange.chrg.cpMax = -1;
            }
            else
            {
                sFormatRange.chrg.cpMin = oRange.Min;
                sFormatRange.chrg.cpMax = oRange.Max;
            }
            // lRender true draws the range, while false only measures it. Either way the result is
            // the index of the first character that did not fit, so a caller can loop page by page
            // by moving oRange.Min to it.
            return (SendMessage(EM_FORMATRANGE, (lRender == true ? 1 : 0), (int)(&sFormatRange)));
        }

        public virtual void PrintEnd()
        {
            // An EM_FORMATRANGE with a null lParam frees the formatting data the control cached
            // during Print calls, so call it once printing is finished.
            SendMessage(EM_FORMATRANGE, 0, 0);
        }

        public virtual bool SetCharFormat(uint nFlags, _WINCHARFORMAT* sCharFormat)
        {
            return (SendMessage(EM_SETCHARFORMAT, (int)nFlags, (int)sCharFormat) != 0);
        }

        public virtual cFont SetFont(cFont oFont, uint nFlags)
        {
            _WINCHARFORMAT sCharFormat = new _WINCHARFORMAT();

            sCharFormat.cbSize = (uint)Marshal.SizeOf(sCharFormat);
            sCharFormat.dwMask = CFM_FACE | CFM_SIZE | CFM_BOLD | CFM_ITALIC | CFM_STRIKEOUT | CFM_UNDERLINE;
            // The current format is read first, for the selection if SCF_SELECTION is in nFlags
            // and for the default format otherwise. This keeps the existing face name in
            // szFaceName when oFont has none.
            GetCharFormat((nFlags & SCF_SELECTION) == SCF_SELECTION, &sCharFormat);

            // cbSize and dwMask are set again so the write covers exactly the same fields that
            // were read.
            sCharFormat.cbSize = (uint)Marshal.SizeOf(sCharFormat);
            sCharFormat.dwMask = CFM_FACE | CFM_SIZE | CFM_BOLD | CFM_ITALIC | CFM_STRIKEOUT | CFM_UNDERLINE;
            // The effects are cleared and rebuilt only from oFont, so bold, italic, strikeout or
            // underline that are off in oFont are switched off in the control.
            sCharFormat.dwEffects = 0;
            if (oFont.Bold)
            {
                sCharFormat.dwEffects |= CFE_BOLD;
            }
            if (oFont.Italic)
            {
                sCharFormat.dwEffects |= CFE_ITALIC;
            }
            if (oFont.Strikethru)
            {
                sCharFormat.dwEffects |= CFE_STRIKEOUT;
            }
            if (oFont.Underline)
            {
                sCharFormat.dwEffects |= CFE_UNDERLINE;
            }
            // Points go back to twips with rounding, so 10.5 points becomes 210.
            sCharFormat.yHeight = (uint)Round(oFont.GetPointSize(null) * 20, 0);
            sCharFormat.bCharSet = oFont.CharSet;
            _winLOGFONT* pLogFont = (_winLOGFONT*)oFont.LogFont;
            sCharFormat.bPitchAndFamily = pLogFont->lfPitchAndFamily;
            // The face name is copied with its null terminator into the fixed szFaceName field. An
            // empty name leaves the face that was read earlier.
            if (oFont.FaceName != "")
            {
                MemCopyString((IntPtr)sCharFormat.szFaceName, oFont.FaceName + "\0", SLen(oFont.FaceName) + 1);
            }
            SetCharFormat(nFlags, &sCharFormat);
            return (oFont);
        }

        public virtual bool SetParaFormat(_WINparaformat* sParaFormat)
        {
            return (SendMessage(EM_SETPARAFORMAT, 0, (int)sParaFormat) != 0);
        }

        public virtual bool SetProtected(bool lProtect, uint nFlags)
        {
            _WINCHARFORMAT sCharFormat = new _WINCHARFORMAT();

            sCharFormat.cbSize = (uint)Marshal.SizeOf(sCharFormat);
            sCharFormat.dwMask = CFM_PROTECTED;
            if (lProtect)
            {
                sCharFormat.dwEffects = CFE_PROTECTED;
            }
            else
            {
                sCharFormat.dwEffects = 0;
            }
            SetCharFormat(nFlags, &sCharFormat);
            // The return value echoes the request and does not report whether SetCharFormat
            // succeeded.
            return (lProtect);
        }

        public virtual bool SetTargetDevice(cPrinter oPrinter)
        {
            bool lReturn;
            _winformatrange sFormatRange = new _winformatrange();

            if (oPrinter == null)
            {
                // An hdc of 0 with a line width of 0 makes the control wrap lines to its window
                // again. The following null EM_FORMATRANGE frees any cached formatting.
                lReturn = SendMessage(EM_SETTARGETDEVICE, 0, 0) != 0;
                SendMessage(EM_FORMATRANGE, 0, 0);
            }
            else
            {
                sFormatRange.hdc = oPrinter.CreatePrinterDC();
                sFormatRange.hdcTarget = sFormatRange.hdc;
                sFormatRange.rc.left = 0;
                sFormatRange.rc.top = 0;
                sFormatRange.rcPage.left = 0;
                sFormatRange.rcPage.top = 0;
                // The wrap width is the printer's print-area width in twips, and the page
                // rectangle is made the same size as the print area.
                sFormatRange.rc.right = (oPrinter._PrintAreaWidth10thMM * 1440) / 254;
                sFormatRange.rc.bottom = (oPrinter._PrintAreaLength10thMM * 1440) / 254;
                sFormatRange.rcPage.right = sFormatRange.rc.right;
                sFormatRange.rcPage.bottom = sFormatRange.rc.bottom;
                sFormatRange.chrg.cpMin = 0;
                sFormatRange.chrg.cpMax = TextLength;
                // EM_SETTARGETDEVICE makes the control lay out lines as they will wrap on the
                // printer. The measuring EM_FORMATRANGE (wParam 0) then formats the whole text,
                // from 0 to TextLength, against that device.
                lReturn = (SendMessage(EM_SETTARGETDEVICE, sFormatRange.hdcTarget, sFormatRange.rc.right) != 0);
                SendMessage(EM_FORMATRANGE, 0, (int)(&sFormatRange));
            }
            return (lReturn);
        }

        public virtual string SetText(uint nFormat, string cText)
        {
            _wineditstream sEditStream;
            IntPtr ptrfStreamCallBack;
            GCHandle ptrThis;

            // The text is copied into unmanaged memory for the stream callback. If that allocation
            // fails, an empty string is returned and nothing is streamed.
            if ((pBuffer = (void*)StringAlloc(cText)) == null)
            {
                return ("");
            }
            // nCopied starts at zero and nSize holds the text length, giving the callback its read
            // position and end point for the chunks it hands to the control.
            nCopied = 0;
            nSize = SLen(cText);

            // The window handle in dwCookie lets the static callback find this instance (a GCHandle
            // does not fit the 32-bit cookie); the GCHandle is freed after StreamIn has returned.
            ptrfStreamCallBack = Marshal.GetFunctionPointerForDelegate(delRTFSetValue);
            ptrThis = GCHandle.Alloc(this);
            sEditStream.dwCookie = (uint)(int)hWnd;
            sEditStream.pfnCallback = (void*)ptrfStreamCallBack;
            sEditStream.dwError = 0;
            StreamIn(nFormat, &sEditStream);
            ptrThis.Free();
            // After StreamIn has returned, the buffer is freed and the shared fields are reset so
            // no later callback can see stale data.
            MemFree((IntPtr)pBuffer);
            pBuffer = null;
            nCopied = 0;
            nSize = 0;
            return (cText);
        }

        public virtual cColor SetTextColor(cColor oColor, uint nFlags)
        {
            _WINCHARFORMAT sCharFormat = new _WINCHARFORMAT();

            sCharFormat.cbSize = (uint)Marshal.SizeOf(sCharFormat);
            sCharFormat.dwMask = CFM_COLOR;
            // Only the colour field is sent because dwMask holds CFM_COLOR alone. nFlags picks the
            // range, such as the selection or the whole text.
            sCharFormat.crTextColor = oColor.ColorRef;
            SetCharFormat(nFlags, &sCharFormat);
            return (oColor);
        }

        public virtual int StreamIn(uint nFormat, _wineditstream* sEditStream)
        {
            return SendMessage(EM_STREAMIN, (int)nFormat, (int)sEditStream);
        }

        public virtual int StreamOut(uint nFormat, _wineditstream* sEditStream)
        {
            return SendMessage(EM_STREAMOUT, (int)nFormat, (int)sEditStream);
        }
    }
}
