/*
 * Wraps the Win32 date-time picker common control as a text control and turns each call into a
 * DTM_ message sent through SendMessage. Notifications that reach _ProcessNotifyMsg can set
 * Modified and are passed on to the parent window. DateValue and TimeValue both read, change and
 * write: each reads the current SYSTEMTIME through GetDateTime, changes only its own date or time
 * fields, and writes it back with SetDateTime. Unmanaged buffers for the format string and the
 * range are allocated, sent and freed within the same call.
 */
using System;
using XSharp;
using VO;
using static XSharp.RT.Functions;

namespace Classmate
{
    public class cDateTimePicker : cTextControl
    {
        private const uint DTM_GETSYSTEMTIME = 4097;
        private const uint DTM_SETSYSTEMTIME = 4098;
        private const uint DTM_SETRANGE = 4100;
        private const uint DTM_SETFORMAT = 4101;
        private const uint DTM_SETMCCOLOR = 4102;
        private const uint DTM_GETMCCOLOR = 4103;
        private const uint DTM_SETMCFONT = 4105;
        private const int GDT_VALID = 0;
        private const int GDT_NONE = 1;

        public cDateTimePicker() : base() { }
        /// <summary>
        /// Creates the control with the window class "SysDateTimePick32" and the WS_TABSTOP style.
        /// </summary>
        public cDateTimePicker(params __Usual[] args) : base("SysDateTimePick32", VOWin32APILibrary.Functions.WS_TABSTOP, args) { }
        /// <summary>
        /// Set to true when the change notification arrives; nothing in this class sets it back to
        /// false.
        /// </summary>
        public bool Modified;
        /// <summary>
        /// Keeps the font last passed to SetMonthControlFont, whose handle was given to the
        /// control; Destroy drops it.
        /// </summary>
        protected cFont oMCFont;

        public override int _ProcessNotifyMsg(cControlNotifyEvent oEvent)
        {
            // Only this one notify code marks the control Modified and returns the parent's
            // OnDateTimePickerChange result; every other code goes to the base handler.
            if (oEvent.NotifyCode == 4294966537u)
            {
                this.Modified = true;
                return oParent.OnDateTimePickerChange(oEvent);
            }
            else
                return base._ProcessNotifyMsg(oEvent);
        }

        public override bool Destroy()
        {
            oMCFont = null;
            return base.Destroy();
        }
        public virtual unsafe bool GetDateTime(_WINSYSTEMTIME* sSysTime)
        {
            // Returns true only when the control answers GDT_VALID; any other reply, such as
            // GDT_NONE when the picker holds no date, gives false.
            return SendMessage(DTM_GETSYSTEMTIME, 0, (int)sSysTime) == GDT_VALID;
        }
        public virtual cColor GetMonthControlColor(int nArea)
        {
            return new cColor(SendMessage(DTM_GETMCCOLOR, nArea, 0));
        }
        public virtual unsafe bool SetDateTime(_WINSYSTEMTIME* sSysTime)
        {
            int wParam;

            // A null pointer sends GDT_NONE so the picker clears its date; otherwise GDT_VALID is
            // sent together with the structure.
            if ((sSysTime == null))
            {
                wParam = GDT_NONE;
            }
            else
            {
                wParam = GDT_VALID;
            }
            return (SendMessage(DTM_SETSYSTEMTIME, wParam, (int)sSysTime) != 0);
        }
        public virtual unsafe bool SetFormat(string cFormat)
        {
            void* pFormat;
            int lReturn;

            // An empty string sends a null format pointer, which makes the control go back to its
            // default display format.
            if ((cFormat == ""))
            {
                pFormat = null;
            }
            else
            {
                // The unmanaged copy of the format only has to live until SendMessage returns, so
                // it is freed right after the send.
                pFormat = (void*)StringAlloc(cFormat);

                if ((pFormat == null))
                {
                    Classmate_Function.Functions.ThrowOutOfMemoryError("GUI");
                }
            }

            lReturn = SendMessage(DTM_SETFORMAT, 0, (int)pFormat);
            if ((pFormat != null))
            {
                MemFree(new IntPtr(pFormat));
            }
            return (lReturn != 0);
        }
        public virtual bool SetMonthControlColor(int nArea, cColor oColor)
        {
            if ((oColor == null))
            {
                return false;
            }
            else
            {
                // The control returns -1 on failure, so the result is false for a null color or a
                // failed send.
                return (SendMessage(DTM_SETMCCOLOR, nArea, (int)oColor.ColorRef) != -1);
            }
        }
        public virtual unsafe void SetMonthControlFont(cFont oMCFont)
        {
            this.oMCFont = oMCFont;
            void* hFont = null;

            if ((this.oMCFont == null))
            {
                hFont = null;
            }
            else
            {
                hFont = this.oMCFont.Handle();
            }
            // The last argument of 1 asks the control to redraw with the new font; a null font
            // sends a null handle.
            SendMessage(DTM_SETMCFONT, (int)hFont, 1);
        }
        /// <summary>
        /// Packs both bounds into one buffer of two SYSTEMTIME structures, minimum first, and sets
        /// bit 1 of wParam for a minimum and bit 2 for a maximum; with only sMaxTime given, wParam
        /// is 2 and the first slot stays zeroed.
        /// </summary>
        public virtual unsafe bool SetRange(_WINSYSTEMTIME* sMinTime, _WINSYSTEMTIME* sMaxTime)
        {
            byte* pTmp;
            int lStructSize;
            int lReturn;
            int wParam;
            lReturn = 0;

            lStructSize = sizeof(_WINSYSTEMTIME);
            pTmp = (byte*)(void*)MemAlloc((uint)(lStructSize * 2));

            if ((pTmp == null))
            {
                Classmate_Function.Functions.ThrowOutOfMemoryError("GUI");
            }


            // Zeroing the buffer fills any bound that is not supplied with zeros instead of
            // leftover memory.
            MemClear(new IntPtr(pTmp), (uint)(lStructSize * 2));
            wParam = 0;

            if ((sMinTime != null))
            {
                wParam = 1;
                MemCopy(new IntPtr(pTmp), new IntPtr(sMinTime), (uint)lStructSize);
            }

            if ((sMaxTime != null))
            {
                wParam |= 2;
                MemCopy(new IntPtr(pTmp + lStructSize), new IntPtr(sMaxTime), (uint)lStructSize);
            }
            lReturn = SendMessage(
             DTM_SETRANGE,
             wParam,
             (int)pTmp);
            MemFree(new IntPtr(pTmp));
            return (lReturn != 0);
        }
        public virtual unsafe __Date DateValue
        {
            get
            {
                _WINSYSTEMTIME sTime;
                // Only the date parts are used; if the read fails, NullDate is returned.
                if (GetDateTime(&sTime))
                {
                    return ConDate(sTime.wYear, sTime.wMonth, sTime.wDay);
                }
                return __Date.NullDate();
            }
            set
            {
                __Date dDateValue = value;
                _WINSYSTEMTIME sTime;
                // The current value is read first so the time-of-day fields survive; if the read
                // fails, the setter does nothing.
                if (GetDateTime(&sTime))
                {
                    // A NullDate value writes zeros into year, month and day.
                    if ((dDateValue == __Date.NullDate()))
                    {
                        sTime.wYear = (ushort)(0);
                        sTime.wMonth = (ushort)(0);
                        sTime.wDay = (ushort)(0);
                    }
                    else
                    {
                        sTime.wYear = (ushort)(Year(dDateValue));
                        sTime.wMonth = (ushort)(Month(dDateValue));
                        sTime.wDay = (ushort)(Day(dDateValue));
                    }
                    SetDateTime(&sTime);
                }
            }
        }
        public virtual unsafe string TimeValue
        {
            get
            {
                string cTime;
                string cSep;
                cTime = "";
                _WINSYSTEMTIME sTime;
                if (GetDateTime(&sTime))
                {
                    // The separator comes from the runtime's time-separator setting, so 9:05:03
                    // with ':' becomes "09:05:03".
                    cSep = XSharp.Core.Functions.Chr(XSharp.Core.Functions.GetTimeSep());
                    cTime = PadL(sTime.wHour, 2, "0") + cSep + PadL(sTime.wMinute, 2, "0") + cSep + PadL(sTime.wSecond, 2, "0");
                }
                return cTime;
            }
            set
            {
                // Reads fixed positions and ignores the separator characters: 1-2 hour, 4-5
                // minute, 7-8 second, so "14.30.05" gives 14, 30 and 5. Milliseconds are set to
                // zero, and the date fields read from the control are kept.
                string cTime = value;
                _WINSYSTEMTIME sTime;
                if (GetDateTime(&sTime))
                {
                    sTime.wHour = (ushort)(Val(SubStr(cTime, 1, 2)));
                    sTime.wMinute = (ushort)(Val(SubStr(cTime, 4, 2)));
                    sTime.wSecond = (ushort)(Val(SubStr(cTime, 7, 2)));
                    sTime.wMilliseconds = (ushort)(0);
                    SetDateTime(&sTime);
                }
            }
        }
    }
}
