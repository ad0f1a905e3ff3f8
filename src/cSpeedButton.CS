using System;
using VO;
using XSharp.RT;
using XSharp;
using XSharp.Core;
using VOWin32APILibrary;
using static VOWin32APILibrary.Functions;

namespace Classmate
{
    public unsafe class cSpeedButton : cRadioButton
    {
        public cSpeedButton(params __Usual[] args) : base(args) { }
        public virtual void _ClickedButton()
        {
            uint nWinStyle = WindowStyle;
            if ((nWinStyle & BS_CHECKBOX) == BS_CHECKBOX || (nWinStyle & BS_AUTOCHECKBOX) == BS_AUTOCHECKBOX)
            {
                if ((nWinStyle & BS_AUTOCHECKBOX) == BS_AUTOCHECKBOX)
                {
                    if (SendMessage(BM_GETCHECK, 0, 0) == BST_CHECKED)
                    {
                        SendMessage(BM_SETCHECK, BST_UNCHECKED, 0);
                    }
                    else
                    {
                        SendMessage(BM_SETCHECK, BST_CHECKED, 0);
                    }
                }
                oParent.SendMessage(WM_COMMAND, nID, (int)hWnd);
            }
            else
            {
                SendMessage(BM_SETSTATE, 1, 0);
                MouseTrap = true;
            }
        }

        public override int Dispatch(cEvent oEvent)
        {
            if (oEvent.uMsg == WM_MOUSEACTIVATE)
            {
                return MA_NOACTIVATE;
            }
            if (oEvent.uMsg == BM_SETSTYLE)
            {
                oEvent.wParam = oEvent.wParam & 0xFFFFFFFE;
            }
            return base.Dispatch(oEvent);
        }

        public override int OnMouseButtonDoubleClick(cMouseEvent oEvent)
        {
            if (oEvent.IsLeftButton == true)
            {
                _ClickedButton();
                return 0;
            }
            else {
                return base.OnMouseButtonDoubleClick(oEvent);
            }
        }

        public override int OnMouseButtonDown(cMouseEvent oEvent)
        {
            if (oEvent.IsLeftButton == true)
            {
                _ClickedButton();
                return 0;
            }
            else {
                return base.OnMouseButtonDown(oEvent);
            }
        }

        public override int OnMouseButtonUp(cMouseEvent oEvent)
        {
            if (oEvent.IsLeftButton == true)
            {
                if (((WindowStyle & BS_CHECKBOX) != BS_CHECKBOX) && ((WindowStyle & BS_AUTOCHECKBOX) != BS_AUTOCHECKBOX))
                {
                    uint nState = (uint)SendMessage(BM_GETSTATE, 0, 0);
                    SendMessage(BM_SETSTATE, 0, 0);
                    MouseTrap = false;
                    if (nState != 0)
                    {
                        oParent.SendMessage(WM_COMMAND, nID, (int)hWnd);
                    }
                }
                return 0;
            }
            else {
                return base.OnMouseButtonUp(oEvent);
            }
        }

        public override int OnMouseMove(cMouseEvent oEvent)
        {
            if ((IntPtr)(GetCapture()) == hWnd)
            {
                cDimension oSize = Size;
                cPoint oPoint = oEvent.Position;
                if (oPoint.X >= 0 && oPoint.X <= oSize.Width && oPoint.Y >= 0 && oPoint.Y <= oSize.Height)
                {
                    SendMessage(BM_SETSTATE, 1, 0);
                }
                else {
                    SendMessage(BM_SETSTATE, 0, 0);
                }
                return 0;
            }
            else {
                return base.OnMouseMove(oEvent);
            }
        }

    }
}
