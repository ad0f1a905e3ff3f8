/*
 * Draws a frame control whose look comes entirely from its non-client area. Dispatch sends
 * WM_NCPAINT to OnNCPaint and answers WM_NCHITTEST with -1 itself, while OnEraseBackground and
 * OnPaint only report the work as done. OnNCPaint builds a rectangle from Size, draws an outer
 * border, moves the rectangle GapWidth inward on every side, and then draws an inner border. For
 * each border, style 0 chooses PaintSunkenBorder and any other value chooses PaintRaisedBorder; a
 * width above 1 spends one line on the stock pen hBKPen and draws the rest as light and shadow
 * rings.
 */
using System;
using VO;
using Win32 = VOWin32APILibrary;

namespace Classmate
{
    public class cFrameControl : cTextControl
    {
        private const uint WM_NCHITTEST = 132;
        private const uint WM_NCPAINT = 133;
        private const int COLOR_BTNSHADOW = 16;
        private const int COLOR_BTNHIGHLIGHT = 20;

        public cFrameControl() : base() { }
        public cFrameControl(params XSharp.__Usual[] args) : base(args) { }
        /// <summary>
        /// Style 0 means sunken and any other value means raised; the same holds for
        /// InnerBorderStyle.
        /// </summary>
        public int OuterBorderStyle;
        public int OuterBorderWidth;
        public int GapWidth;
        public int InnerBorderStyle;
        public int InnerBorderWidth;
        public override int Dispatch(cEvent oEvent)
        {
            if (oEvent.uMsg == WM_NCPAINT)
            {
                return OnNCPaint(oEvent);
            }
            else
                if (oEvent.uMsg == WM_NCHITTEST)
            {
                return -1;
            }
            else

                return base.Dispatch(oEvent);
        }
        /// <summary>
        /// Returning 1 without erasing leaves the background as it is.
        /// </summary>
        public override int OnEraseBackground(cEvent oEvent)
        {
            return 1;
        }
        public virtual unsafe int OnNCPaint(cEvent oEvent)
        {
            void* hDC;
            void* hLightPen;
            void* hShadowPen;
            void* hBKPen;
            void* hOldPen;
            cBoundingBox oBB;
            cDimension oDimension;


            // GetWindowDC covers the whole window, including the non-client area the borders are
            // drawn in; it is released before returning.
            hDC = Win32.Functions.GetWindowDC((void*)this.hWnd);
            // Two one-pixel pens are made from the system highlight and shadow colors and are
            // deleted at the end; the stock pen is not deleted.
            hLightPen = Win32.Functions.CreatePen(0, 1, Win32.Functions.GetSysColor(COLOR_BTNHIGHLIGHT));
            hShadowPen = Win32.Functions.CreatePen(0, 1, Win32.Functions.GetSysColor(COLOR_BTNSHADOW));
            hBKPen = Win32.Functions.GetStockObject(7);
            oDimension = Size;
            oBB = new cBoundingBox();
            // Right and Bottom are the coordinates of the last pixel, so a 100 x 40 window gives
            // 99 and 39.
            oBB.Right = oDimension.Width - 1;
            oBB.Bottom = oDimension.Height - 1;

            if (this.OuterBorderWidth > 0)
            {
                if ((this.OuterBorderStyle == 0))
                {
                    // Any width above 1 turns on the hBKPen line, so width 1 draws one light and
                    // shadow ring and width 3 draws the hBKPen line plus two rings.
                    PaintSunkenBorder(hDC, this.OuterBorderWidth, oBB, hLightPen, hShadowPen, hBKPen, (this.OuterBorderWidth > 1));
                }
                else
                {
                    PaintRaisedBorder(hDC, this.OuterBorderWidth, oBB, hLightPen, hShadowPen, hBKPen, (this.OuterBorderWidth > 1));
                }
            }
            // The gap moves the rectangle inward on all four sides; with GapWidth 2, corners at
            // (0,0) and (99,39) become (2,2) and (97,37).
            oBB.Left += this.GapWidth;
            oBB.Top += this.GapWidth;
            oBB.Bottom -= this.GapWidth;
            oBB.Right -= this.GapWidth;

            if (this.InnerBorderWidth > 0)
            {
                if ((this.InnerBorderStyle == 0))
                {
                    PaintSunkenBorder(hDC, this.InnerBorderWidth, oBB, hLightPen, hShadowPen, hBKPen, (this.InnerBorderWidth > 1));
                }
                else
                {
                    PaintRaisedBorder(hDC, this.InnerBorderWidth, oBB, hLightPen, hShadowPen, hBKPen, (this.InnerBorderWidth > 1));
                }
            }
            // Selecting the stock pen first means neither created pen is still selected in the DC
            // when it is deleted.
            hOldPen = Win32.Functions.SelectObject(hDC, hBKPen);
            Win32.Functions.DeleteObject(hLightPen);
            Win32.Functions.DeleteObject(hShadowPen);
            Win32.Functions.ReleaseDC((void*)this.hWnd, hDC);
            return (0);
        }
        public override unsafe int OnPaint(cEvent oEvent)
        {
            _winPAINTSTRUCT pPaint;
            // BeginPaint and EndPaint with nothing in between mark the client area as painted, so
            // no further WM_PAINT arrives for it.
            Win32.Functions.BeginPaint((void*)hWnd, &pPaint);
            Win32.Functions.EndPaint((void*)hWnd, &pPaint);
            return (0);
        }


        /// <summary>
        /// The optional hBKPen line is drawn first, along the bottom and right edges, and uses up
        /// one unit of nWidth. Each pass of the loop then draws left and top with the light pen and
        /// bottom and right with the shadow pen, moving one pixel inward on every side.
        /// </summary>
        public virtual unsafe void PaintRaisedBorder(void* hDC, int nWidth, cBoundingBox oBB, void* hLightPen, void* hShadowPen, void* hBKPen,bool lDrawBlackBDR)
        {
            void* hLightBorderPen;
            void* hShadowBorderPen;
             
            hLightBorderPen = hLightPen;
            hShadowBorderPen = hShadowPen;

            if ((lDrawBlackBDR))
            {
                Win32.Functions.SelectObject(hDC, hBKPen);
                Win32.Functions.MoveToEx(hDC, oBB.Left + 1, oBB.Bottom, null);
                Win32.Functions.LineTo(hDC, oBB.Right, oBB.Bottom);
                Win32.Functions.LineTo(hDC, oBB.Right, oBB.Top);
                oBB.Right -= 1;
                oBB.Bottom -= 1;
                nWidth -= 1;
            }

            while ((nWidth > 0))
            {
                Win32.Functions.SelectObject(hDC, hLightBorderPen);
                Win32.Functions.MoveToEx(hDC, oBB.Left, oBB.Bottom, null);
                Win32.Functions.LineTo(hDC, oBB.Left, oBB.Top);
                // LineTo leaves out its end point, so Right + 1 makes the top edge reach the
                // right-hand pixel.
                Win32.Functions.LineTo(hDC, oBB.Right + 1, oBB.Top);
                Win32.Functions.SelectObject(hDC, hShadowBorderPen);
                Win32.Functions.MoveToEx(hDC, oBB.Left + 1, oBB.Bottom, null);
                Win32.Functions.LineTo(hDC, oBB.Right, oBB.Bottom);
                Win32.Functions.LineTo(hDC, oBB.Right, oBB.Top);
                oBB.Left += 1;
                oBB.Top += 1;
                oBB.Right -= 1;
                oBB.Bottom -= 1;
                nWidth -= 1;
            }
        }
        public virtual unsafe void PaintSunkenBorder(void* hDC, int nWidth, cBoundingBox oBB, void* hLightPen, void* hShadowPen, void* hBKPen,  bool lDrawBlackBDR)
        {
            void* hLightBorderPen;
            void* hShadowBorderPen;
 
            // The pens are swapped compared with the raised case, so left and top get the shadow
            // color and bottom and right get the highlight, which makes the frame look pressed in.
            hLightBorderPen = hShadowPen;
            hShadowBorderPen = hLightPen;

            if ((lDrawBlackBDR))
            {
                nWidth -= 1;
            }

            while ((nWidth > 0))
            {
                Win32.Functions.SelectObject(hDC, hLightBorderPen);
                Win32.Functions.MoveToEx(hDC, oBB.Left, oBB.Bottom, null);
                Win32.Functions.LineTo(hDC, oBB.Left, oBB.Top);
                Win32.Functions.LineTo(hDC, oBB.Right + 1, oBB.Top);
                Win32.Functions.SelectObject(hDC, hShadowBorderPen);
                Win32.Functions.MoveToEx(hDC, oBB.Left, oBB.Bottom, null);
                Win32.Functions.LineTo(hDC, oBB.Right, oBB.Bottom);
                // Ending at Top - 1 lets the right edge include the top row, because LineTo leaves
                // out its last pixel.
                Win32.Functions.LineTo(hDC, oBB.Right, oBB.Top - 1);
                oBB.Left += 1;
                oBB.Top += 1;
                oBB.Right -= 1;
                oBB.Bottom -= 1;
                nWidth -= 1;
            }

            // Here the hBKPen line is drawn after the rings, inside them, and only along the left
            // and top edges.
            if ((lDrawBlackBDR))
            {
                Win32.Functions.SelectObject(hDC, hBKPen);
                Win32.Functions.MoveToEx(hDC, oBB.Left, oBB.Bottom - 1, null);
                Win32.Functions.LineTo(hDC, oBB.Left, oBB.Top);
                Win32.Functions.LineTo(hDC, oBB.Right, oBB.Top);
                oBB.Left += 1;
                oBB.Top += 1;
                oBB.Right -= 1;
                oBB.Bottom -= 1;
            }
        }

    }
}
