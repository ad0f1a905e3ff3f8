using System;
using VO;
using XSharp.RT;
using XSharp;
using XSharp.Core;
using VOWin32APILibrary;
using static VOWin32APILibrary.Functions;

namespace Classmate
{
    public unsafe class cHorizontalSlider : cControl
    {
        public cHorizontalSlider(params __Usual[] args) : base("msctls_trackbar32", 0x00010000u /* WS_TABSTOP|TBS_HORZ */, args) { }
        public virtual cBoundingBox ChannelBoundingBox
        {
            get
            {
                _winRECT sRect;
                SendMessage(TBM_GETCHANNELRECT, 0, (int)(&sRect));

                cBoundingBox oRect = new cBoundingBox();
                oRect.GetRect(&sRect);
                return oRect;

            }
        }

        public virtual int LineSize
        {
            get
            {
                return SendMessage(TBM_GETLINESIZE, 0, 0);
            }
            set
            {
                SendMessage(TBM_SETLINESIZE, 0, value);
            }
        }

        public virtual int PageSize
        {
            get
            {
                return SendMessage(TBM_GETPAGESIZE, 0, 0);
            }
            set
            {
                SendMessage(TBM_SETPAGESIZE, 0, value);
            }
        }

        public virtual int Position
        {
            get
            {
                return SendMessage(TBM_GETPOS, 0, 0);
            }
            set
            {
                SendMessage(TBM_SETPOS, 1, value);
            }
        }

        public virtual cRange Range
        {
            get
            {
                int nMin = SendMessage(TBM_GETRANGEMIN, 0, 0);
                int nMax = SendMessage(TBM_GETRANGEMAX, 0, 0);

                return new cRange(nMin, nMax);
            }

            set {
                cRange oRange = value;
                SendMessage(TBM_SETRANGEMIN, 0, oRange.Min);
                SendMessage(TBM_SETRANGEMAX, 1, oRange.Max);
            }
        }

        public virtual cSelection Selection
        {
            get
            {
                int nSelStart = SendMessage(TBM_GETSELSTART, 0, 0);
                int nSelEnd = SendMessage(TBM_GETSELEND, 0, 0);
                return new cSelection(nSelStart, nSelEnd);
            }
            set
            {
                cSelection oSelection= value;
                SendMessage(TBM_SETSELSTART, 0, oSelection.Start);
                SendMessage(TBM_SETSELEND, 1, oSelection.Finish);
            }
        }


        public virtual cBoundingBox ThumbBoundingBox
        {
            get
            {
                _winRECT sRect;
                SendMessage(TBM_GETTHUMBRECT, 0, (int)(&sRect));

                cBoundingBox oRect = new cBoundingBox();
                oRect.GetRect(&sRect);
                return oRect;

            }
        }

        public virtual int TickCount
        {
            get {
                return SendMessage(TBM_GETNUMTICS, 0, 0);
            }
        }

        public virtual int TickFrequency
        {
            set {
                SendMessage(TBM_SETTICFREQ, value, 0);
            }
        }

        public override int _ProcessScrollMsg(cEvent oEvent)
        {
            return oParent.OnSliderChange(new cSliderChangeEvent(oEvent));
        }

        public virtual void ClearSelection()
        {
            SendMessage(TBM_CLEARSEL, 1, 0);
        }

        public virtual void ClearTicks()
        {
            SendMessage(TBM_CLEARTICS, 1, 0);
        }
    }

}
