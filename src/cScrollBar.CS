using System;
using System.Runtime.InteropServices;
using VO;
using XSharp.RT;
using XSharp;
using XSharp.Core;
using VOWin32APILibrary;
using static VOWin32APILibrary.Functions;

namespace Classmate
{
    public unsafe class cScrollBar : cControl
    {
        public cScrollBar(params __Usual[] args) : base("ScrollBar", SBS_HORZ, args) { nType = SB_CTL; }
        protected int nType;

        public override bool Enabled
        {
            set
            {
                bool lEnable = value;
                if (lEnable)
                {
                    EnableScrollBar((void*)hWnd, (uint)nType, ESB_ENABLE_BOTH);
                }
                else
                {
                    EnableScrollBar((void*)hWnd, (uint)nType, ESB_DISABLE_BOTH);
                }
            }
        }

        public virtual int PageSize
        {
            get
            {
                _winSCROLLINFO si = new _winSCROLLINFO();
                si.cbSize = (uint)Marshal.SizeOf(si);
                si.fMask = SIF_PAGE;
                GetScrollInfo((void*)hWnd, nType, &si);
                return ((int)si.nPage);
            }
            set
            {
                int nSize = value;
                _winSCROLLINFO si = new _winSCROLLINFO();
                si.cbSize = (uint)Marshal.SizeOf(si);
                si.fMask = SIF_PAGE;
                si.nPage = (uint)nSize;
                SetScrollInfo((void*)hWnd, nType, &si, true);
            }
        }

        public virtual int Position
        {
            get
            {
                _winSCROLLINFO si = new _winSCROLLINFO();
                si.cbSize = (uint)Marshal.SizeOf(si);
                si.fMask = SIF_POS;
                GetScrollInfo((void*)hWnd, nType, &si);
                return (si.nPos);
            }
            set
            {
                int nPos = value;
                _winSCROLLINFO si = new _winSCROLLINFO();
                si.cbSize = (uint)Marshal.SizeOf(si);
                si.fMask = SIF_POS;
                si.nPos = nPos;
                SetScrollInfo((void*)hWnd, nType, &si, true);
            }
        }

        public virtual cRange Range
        {
            get
            {
                _winSCROLLINFO si = new _winSCROLLINFO();
                si.cbSize = (uint)Marshal.SizeOf(si);
                si.fMask = SIF_RANGE;
                GetScrollInfo((void*)hWnd, nType, &si);
                return (new cRange(si.nMin, si.nMax));
            }
            set
            {
                cRange oRange = value;
                _winSCROLLINFO si = new _winSCROLLINFO();
                si.cbSize = (uint)Marshal.SizeOf(si);
                si.fMask = SIF_RANGE;
                si.nMin = oRange.Min;
                si.nMax = oRange.Max;
                SetScrollInfo((void*)hWnd, nType, &si, true);
            }
        }

        public override int _ProcessScrollMsg(cEvent oEvent)
        {
            return oParent.OnScrollBarChange(new cScrollBarChangeEvent(oEvent));
        }

        public override bool Hide()
        {
            return ShowScrollBar((void*)hWnd, nType, false);
        }

        public override bool Show(int nNotUsed)
        {
            return ShowScrollBar((void*)hWnd, nType, true);
        }
    }
}
