/*
 * Shows one printer page as an enhanced metafile inside a custom control, with three zoom modes,
 * scroll bars and mouse zooming. GetMetaPage loads a page and converts its size to screen pixels.
 * CalcPageSize fits that size into the canvas for the current zoom mode and sets the page border
 * rectangle, the pixel offsets and the scroll bars. OnPaint and OnEraseBackground then draw from
 * that state. Zoom changes, resizes, wheel and scroll-bar events either rerun CalcPageSize or move
 * nPixels2Left and nPixels2Top, so the layout must be recomputed after any page or size change
 * before the next paint.
 */
using System;
using System.Linq;
using XSharp;

namespace Classmate
{
/// <summary>
/// The cPreviewPage class.
/// </summary>
public class cPreviewPage : cCustomControl
{
   /// <summary>
   /// Raster operation passed to PatBlt when painting the drop shadow in auto-scale mode.
   /// </summary>
   private const uint BLACKNESS = 0x00000042;

   protected cPrinter oPrinter;
   /// <summary>
   /// Client-area rectangle the page is drawn in; OnPaint clips to it, OnEraseBackground paints
   /// around it, and mouse zooming reacts only to points inside it.
   /// </summary>
   protected cBoundingBox oPgBdr;
   protected int nVPixelsPerInch, nHPixelsPerInch;
   /// <summary>
   /// Page size in screen pixels, derived by GetMetaPage from the metafile size; zero until a page
   /// is loaded.
   /// </summary>
   protected int nPageWidth;
   protected int nPageLength;
   /// <summary>
   /// Scroll offsets in page pixels, that is, how much of the page lies left of and above the
   /// visible part; scrolling moves them in steps of a quarter of the screen's pixels per inch.
   /// </summary>
   protected int nPixels2Left, nPixels2Top;
   /// <summary>
   /// 0 scales the whole page into the canvas, 1 fits the page width with vertical scrolling, 2
   /// shows the page 1:1 with both scroll bars; ZoomIn and ZoomOut keep it within 0 to 2.
   /// </summary>
   protected uint nZoomMode;
   /// <summary>
   /// Set by CalcPageSize when the page fits unscaled; ZoomIn, ZoomOut and MouseZoom do nothing
   /// while it is true.
   /// </summary>
   protected bool lNoZoom;
   protected cVerticalScrollBar oVScrollBar;
   protected cHorizontalScrollBar oHScrollBar;
   protected cPointer oNormalPointer;
   protected cPointer oZoomPointer;
   /// <summary>
   /// Unmanaged block filled by oPrinter.GetPrintMetaPage; this object owns it and the metafile
   /// handle in it, and Destroy frees both.
   /// </summary>
   protected unsafe PrintMetaPage* sMetaPage;

   /// <summary>
   /// A page of oPrinter shown in oOwner (window id nID) with its own scroll bars; GetMetaPage
   /// loads a page into it, CalcPageSize fits it.
   /// </summary>
   public unsafe cPreviewPage(cWindow oOwner, int nID, cPrinter oPrinter)
   {
      this.oPrinter = oPrinter;
      oPgBdr = new cBoundingBox();
      oBkGndBrush = new cBrush(2);   // GRAY_BRUSH
      sMetaPage = (PrintMetaPage*)XSharp.RT.Functions.MemAlloc((uint)sizeof(PrintMetaPage));
      // The window is created before the scroll bars exist, so messages sent during creation reach
      // Dispatch while oHScrollBar is still null.
      _CreateControl(CUSTOMCONTROLCLASS, 0u, new __Usual[] { oOwner, nID });
      // Both scroll bars start with a length of 1; CalcPageSize gives them their real origin and
      // size.
      oVScrollBar = new cVerticalScrollBar(this, 1, new cPoint(0, 0), new cDimension(VOWin32APILibrary.Functions.GetSystemMetrics(VOWin32APILibrary.Functions.SM_CXVSCROLL), 1));
      oHScrollBar = new cHorizontalScrollBar(this, 2, new cPoint(0, 0), new cDimension(1, VOWin32APILibrary.Functions.GetSystemMetrics(VOWin32APILibrary.Functions.SM_CYHSCROLL)));
      oNormalPointer = new cPointer((IntPtr)32512);   // IDC_ARROW
      oZoomPointer = new cPointer((IntPtr)32515);   // IDC_CROSS
      nHPixelsPerInch = Classmate_Gui.Functions.CalcHPixelsPerInch();
      nVPixelsPerInch = Classmate_Gui.Functions.CalcVPixelsPerInch();
      // No page is loaded yet, so nPageWidth and nPageLength are 0. On a canvas of at least 10
      // pixels each way, the page-fits branch runs and hides both scroll bars.
      CalcPageSize();
   }

   /// <summary>
   /// Until the constructor has made the scroll bars, messages (the WM_SIZE of the creation) get
   /// the default processing only.
   /// </summary>
   public override int Dispatch(cEvent oEvent)
   {
      return oHScrollBar == null ? _Default(oEvent) : base.Dispatch(oEvent);
   }

   /// <summary>
   /// Plays the page's metafile into the page border, scaled to it in fit and fit-width modes
   /// (1:1 in full zoom) and moved by the scrolled part.
   /// </summary>
   public override int OnPaint(cEvent oEvent)
   {
      unsafe
      {
         VO._winPAINTSTRUCT sPS;
         VO._winRECT sRect;
         // Page pixels are scaled by border width over page width; for example, an 850-pixel page
         // in an 800-pixel border gives 0.94. Math.Max avoids dividing by a zero page width.
         double dScale = nZoomMode == 2U ? 1 : (double)oPgBdr.Width / Math.Max(1, nPageWidth);
         void* hDC = VOWin32APILibrary.Functions.BeginPaint((void*)hWnd, &sPS);
         // The whole-page rectangle is shifted up and left by the offsets in drawn pixels; for
         // example, nPixels2Top 240 at 0.94 moves it up 225 pixels, and the clip below keeps the
         // overflow out of the canvas.
         sRect.left = oPgBdr.Left - (int)(nPixels2Left * dScale);
         sRect.top = oPgBdr.Top - (int)(nPixels2Top * dScale);
         sRect.right = sRect.left + (int)(nPageWidth * dScale);
         sRect.bottom = sRect.top + (int)(nPageLength * dScale);
         VOWin32APILibrary.Functions.IntersectClipRect(hDC, oPgBdr.Left, oPgBdr.Top, oPgBdr.Right, oPgBdr.Bottom);
         VOWin32APILibrary.Functions.PlayEnhMetaFile(hDC, sMetaPage->hMetaFile, &sRect);
         VOWin32APILibrary.Functions.EndPaint((void*)hWnd, &sPS);
      }
      return 0;
   }

   public virtual bool NoZoom
   {
      get
      {
         return this.lNoZoom;
      }

   }

   /// <summary>
   /// Page number held in the metafile block, set by GetMetaPage before the printer fills the
   /// block.
   /// </summary>
   public virtual int PageNo
   {
      get
      {
         unsafe
         {
            return sMetaPage->nPageNo;
         }

      }

   }

   public virtual uint ZoomMode
   {
      get
      {
         return this.nZoomMode;
      }

   }

   /// <summary>
   /// Lays out the page for the current zoom mode and canvas size by setting oPgBdr, the offsets
   /// and the scroll bars; it repaints nothing itself.
   /// </summary>
   public virtual void CalcPageSize()
   {
      int nDrawingWidth = 0;
      int nDrawingHeight = 0;

      cBoundingBox oMyCanvasArea = this.CanvasArea;
      int nMaxWidth = oMyCanvasArea.Width;
      int nMaxHeight = oMyCanvasArea.Height;
      // The fitted layouts keep a 5-pixel margin on each side, hence 10 pixels less.
      int nMaxWidth5 = nMaxWidth - 10;
      int nMaxHeight5 = nMaxHeight - 10;
      // See if the page can be displayed fully without any scrollbars
      if (this.nPageWidth <= nMaxWidth5 && this.nPageLength <= nMaxHeight5)
      {
         // Centres the unscaled page. For example, a 400 by 500 page in an 820 by 620 canvas gives
         // Left = (810 - 400) / 2 + 5 = 210 and Top = (610 - 500) / 2 + 5 = 60. The mode is forced
         // to 0 and zooming is switched off.
         this.oPgBdr.Left = (nMaxWidth5 - this.nPageWidth) / 2 + 5;
         this.oPgBdr.Top = (nMaxHeight5 - this.nPageLength) / 2 + 5;
         this.oPgBdr.Right = this.oPgBdr.Left + this.nPageWidth;
         this.oPgBdr.Bottom = this.oPgBdr.Top + this.nPageLength;
         this.nPixels2Left = 0;
         this.nPixels2Top = 0;
         this.lNoZoom = true;
         this.nZoomMode = 0U;
         oHScrollBar.Hide();
         oVScrollBar.Hide();
      }
      else
      {
         // Is Auto Scale Mode?
         if (this.nZoomMode == 0U)
         {
            // Scales to the margin width first and, if that is too tall, to the margin height
            // instead. For example, an 850 by 1100 page in an 820 by 620 canvas: width 810 gives
            // height 1048, which is over 610, so the height becomes 610 and the width 850 * 610 /
            // 1100 = 471, centred at Left 174, Top 5.
            nDrawingWidth = System.Math.Min(this.nPageWidth, nMaxWidth5);
            nDrawingHeight = (int)(this.nPageLength * ((double)nDrawingWidth / this.nPageWidth));
            if (nDrawingHeight > nMaxHeight5)
            {
               nDrawingHeight = nMaxHeight5;
               nDrawingWidth = (int)(this.nPageWidth * ((double)nDrawingHeight / this.nPageLength));
            }
            this.oPgBdr.Left = (nMaxWidth5 - nDrawingWidth) / 2 + 5;
            this.oPgBdr.Top = (nMaxHeight5 - nDrawingHeight) / 2 + 5;
            this.oPgBdr.Right = this.oPgBdr.Left + nDrawingWidth;
            this.oPgBdr.Bottom = this.oPgBdr.Top + nDrawingHeight;
            this.nPixels2Left = 0;
            this.nPixels2Top = 0;
            lNoZoom = false;
            oHScrollBar.Hide();
            oVScrollBar.Hide();
         }
         else if (this.nZoomMode == 1U || this.nPageWidth <= nMaxWidth5)
         {
            // Fit-width layout, taken in mode 1 and also in mode 2 when the page width fits within
            // the margin width; the page spans the full canvas width and never scrolls sideways.
            oHScrollBar.Hide();
            
            nDrawingWidth=nMaxWidth;
            double dRatio = ((double)nDrawingWidth / this.nPageWidth);
            nDrawingHeight=(int)(this.nPageLength * dRatio);
            if (nDrawingHeight > nMaxHeight) // Need vertical scroll bar?
            {
               cDimension oVSize = oVScrollBar.Size;
               // When the scaled page is taller than the canvas, the vertical bar's width comes
               // off the drawing width and the border height is cut to the canvas height;
               // OnPaint's clip hides the rest.
               nDrawingWidth = nMaxWidth - oVSize.Width;
               nDrawingHeight = nMaxHeight;
               // dRatio now converts drawn pixels to page pixels, so nFullPageLength is the number
               // of page pixels visible at once.
               dRatio = ((double)this.nPageWidth / nDrawingWidth);
               int nFullPageLength = (int)Math.Round(nDrawingHeight * dRatio, 0);
               oVScrollBar.Origin =new cPoint( nMaxWidth - oVSize.Width, 0);
               oVScrollBar.Size = new cDimension( oVSize.Width, nMaxHeight);
               // One scroll position per quarter inch of hidden page, at least 1. For example, 96
               // pixels per inch gives 24-pixel steps, and 1100 page pixels with 700 visible give
               // a range of 1 to 16.
               oVScrollBar.Range = new cRange( 1,Math.Max( 1 , (this.nPageLength - nFullPageLength) / (nVPixelsPerInch / 4)));
               // The position is derived from the kept offset. At either end the offset snaps to
               // the exact top or bottom, since quarter-inch steps need not divide the overflow
               // evenly.
               oVScrollBar.Position = nPixels2Top / (nVPixelsPerInch / 4) + 1;
               cRange oRange = oVScrollBar.Range;
               if (oVScrollBar.Position == 1)
                  nPixels2Top = 0;
               else if (oVScrollBar.Position == oRange.Max)
                  nPixels2Top = this.nPageLength - nFullPageLength;
               oVScrollBar.Show(1);
            }
            else 
               oVScrollBar.Hide();

            this.oPgBdr.Left = 0;
            // Centres vertically when the page is shorter than the canvas; otherwise Top is 0.
            this.oPgBdr.Top = Math.Max(0, (nMaxHeight - nDrawingHeight) / 2);
            this.oPgBdr.Right = this.oPgBdr.Left + nDrawingWidth;
            this.oPgBdr.Bottom = this.oPgBdr.Top + nDrawingHeight;
            this.nPixels2Left = 0;
         }
         else
         {
            // 1:1 layout, in which the border fills the canvas minus both scroll bars. Each bar's
            // length is then shortened by its own thickness.
            cDimension oVSize = oVScrollBar.Size;
            nDrawingWidth = nMaxWidth - oVSize.Width - 1;
            cDimension oHSize = oHScrollBar.Size;
            nDrawingHeight = nMaxHeight - oHSize.Height;
            this.oPgBdr.Left = 0;
            this.oPgBdr.Top = 0;
            this.oPgBdr.Right = this.oPgBdr.Left + nDrawingWidth;
            this.oPgBdr.Bottom = this.oPgBdr.Top + nDrawingHeight;
            oVSize = oVScrollBar.Size;
            oVScrollBar.Origin =new cPoint( nMaxWidth - oVSize.Width, 0);
            oVScrollBar.Size = new cDimension( oVSize.Width, nMaxHeight - oVSize.Width);
            oHSize = oHScrollBar.Size;
            oHScrollBar.Origin = new cPoint( 0, nMaxHeight - oHSize.Height);
            oHScrollBar.Size =new cDimension( nMaxWidth - oHSize.Height, oHSize.Height);
            // Ranges are kept at least 1 as in mode 1, so a page that fits or is only slightly
            // larger than the canvas still gives a valid range.
            oHScrollBar.Range =new cRange( 1, Math.Max( 1, (this.nPageWidth - nMaxWidth5) / (nHPixelsPerInch / 4)));
            oVScrollBar.Range =new cRange( 1, Math.Max( 1, (this.nPageLength - nMaxHeight5) /( nVPixelsPerInch / 4)));
            // Positions come from the kept offsets, then snap at the ends as in mode 1; the right
            // and bottom ends use the border size, since page and screen pixels match in this
            // mode.
            oHScrollBar.Position = this.nPixels2Left / (nHPixelsPerInch / 4) + 1;
            oVScrollBar.Position = this.nPixels2Top / (nVPixelsPerInch / 4) + 1;
            cRange oRange = oHScrollBar.Range;
            if (oHScrollBar.Position == 1)
               this.nPixels2Left = 0;
            else if (oHScrollBar.Position == oRange.Max)
               this.nPixels2Left = this.nPageWidth - nDrawingWidth;
            oRange = oVScrollBar.Range;
            if (oVScrollBar.Position == 1)
               this.nPixels2Top = 0;
            else if (oVScrollBar.Position == oRange.Max)
               this.nPixels2Top = this.nPageLength - nDrawingHeight;
            oHScrollBar.Show(1);
            oVScrollBar.Show(1);
         }
      }
      return ;
   }

   /// <summary>
   /// Deletes the metafile, frees the block and nulls the pointer, so a second call skips the
   /// freeing; GetMetaPage and OnPaint dereference sMetaPage and must not run afterwards.
   /// </summary>
   public override bool Destroy()
   {
      unsafe
      {
         if ((IntPtr)sMetaPage != System.IntPtr.Zero)
         {
            if ((IntPtr)sMetaPage->hMetaFile != System.IntPtr.Zero)
               VOWin32APILibrary.Functions.DeleteEnhMetaFile(sMetaPage->hMetaFile);
            XSharp.RT.Functions.MemFree((IntPtr)sMetaPage);
            sMetaPage = null;
         }
         return base.Destroy();
      }
   }

   /// <summary>
   /// Loads page nPage. The previous metafile is deleted first so its handle is not lost, then
   /// oPrinter fills the shared block. oPgBdr and the scroll bars are not updated here;
   /// CalcPageSize must run before the next paint to fit the new size.
   /// </summary>
   public virtual void GetMetaPage(int nPage)
   {
      unsafe
      {
         if ((IntPtr)sMetaPage->hMetaFile != System.IntPtr.Zero)
         {
            VOWin32APILibrary.Functions.DeleteEnhMetaFile(sMetaPage->hMetaFile);
            sMetaPage->hMetaFile = null;
         }
         sMetaPage->nPageNo = nPage;
         if (!this.oPrinter.GetPrintMetaPage(sMetaPage))
         {
            // If the printer supplies no page, the paper size and a resolution of 300 are used so
            // the sizes below stay defined.
            sMetaPage->nWidth = this.oPrinter._PaperWidth10thMM;
            sMetaPage->nLength = this.oPrinter._PaperLength10thMM;
            sMetaPage->nDevPixelsPerInchX = 300;
            sMetaPage->nDevPixelsPerInchY = 300;
            sMetaPage->nLogPixelsPerInchX = 300;
            sMetaPage->nLogPixelsPerInchY = 300;
         }
         // Sizes are treated as tenths of a millimetre, 254 per inch. For example, 2100 at 96
         // pixels per inch gives 2100 * 96 / 254 = 793 pixels; multiplying first keeps precision
         // in integer arithmetic.
         this.nPageWidth = sMetaPage->nWidth * this.nHPixelsPerInch / 254;
         this.nPageLength = sMetaPage->nLength * this.nVPixelsPerInch / 254;
      }
      return ;
   }

   /// <summary>
   /// Zooms one step around the clicked point: the left button zooms in and the right button zooms
   /// out, only inside the page border and only while zooming is allowed. The page row under the
   /// mouse is computed before the zoom and kept under it by setting the offsets afterwards. ZoomIn
   /// and ZoomOut run without repaint, so only one repaint happens, with the new offsets.
   /// </summary>
   public virtual void MouseZoom(cMouseEvent oEvent)
   {
      int nPos2Top;
      int nPageOffset;
      int nMouse2Top;
      double dRatio;
      cPoint oMP = oEvent.Position;
      if ((!this.lNoZoom) && ((this.oPgBdr.PointInside(oMP))))
      {
         if (oEvent.IsLeftButton)
         {
            if (this.nZoomMode == 0U)
            {
               // Page pixels per drawn pixel, never below 1. For example, a page 850 pixels wide
               // drawn 471 wide gives 1.8, so a click 100 pixels below the border top is page row
               // 180.
               dRatio = Math.Max( 1, (((double)this.nPageWidth ) /( this.oPgBdr.Width)));
               nMouse2Top = oMP.Y - this.oPgBdr.Top;
               nPos2Top = (int)Math.Round(nMouse2Top*dRatio,0);
               this.ZoomIn(false);
               dRatio = Math.Max( 1,(( (double)this.nPageWidth ) / this.oPgBdr.Width));
               nMouse2Top = oMP.Y - this.oPgBdr.Top;
               // After zooming to fit width the ratio is recomputed, and the offset is chosen so
               // row nPos2Top lands under the mouse again. It is then clamped between 0 and the
               // start of the last full screen.
               this.nPixels2Top = nPos2Top - (int)Math.Round(nMouse2Top*dRatio,0);
               this.nPixels2Top = Math.Min( this.nPixels2Top , (this.nPageLength - (int)((this.oPgBdr.Height * dRatio))));
               this.nPixels2Top = Math.Max(0,this.nPixels2Top);
               this.oVScrollBar.Position =( this.nPixels2Top / (this.nVPixelsPerInch / 4)) + 1;
               Repaint();
               UpdateWindow();
            }
            else if (this.nZoomMode == 1U)
            {
               dRatio = Math.Max(1, ((double)this.nPageWidth / this.oPgBdr.Width));
               // In mode 1 the page position under the mouse includes the current vertical offset.
               // In mode 2 the border starts at the canvas origin and is unscaled, so subtracting
               // the mouse coordinates puts the same page point under the cursor.
               nPageOffset = (int)Math.Round( (( oMP.X - this.oPgBdr.Left) * dRatio), 0);
               nMouse2Top = oMP.Y - this.oPgBdr.Top;
               dRatio = Math.Max(1,((double)this.nPageWidth / this.oPgBdr.Width));
               nPos2Top = ((Int32)System.Math.Round(nMouse2Top * dRatio, 0)) + this.nPixels2Top;
               this.ZoomIn(false);
               this.nPixels2Left = Math.Max(0,(nPageOffset - oMP.X));
               this.nPixels2Top = Math.Max(0,(nPos2Top - oMP.Y));
               this.oHScrollBar.Position =(this.nPixels2Left / (this.nHPixelsPerInch / 4)) + 1;
               this.oVScrollBar.Position =(this.nPixels2Top / (this.nVPixelsPerInch / 4)) + 1;
               Repaint();
               UpdateWindow();
            }
         }
         else if (oEvent.IsRightButton)
         {
            if (this.nZoomMode == 2U)
            {
               // Zooming out from 1:1: the page row under the mouse is its distance from the
               // border top plus the offset. After ZoomOut the offset is reset so that this row,
               // scaled by the fit-width ratio, is under the mouse again.
               nMouse2Top = oMP.Y - this.oPgBdr.Top;
               nPos2Top = nMouse2Top + this.nPixels2Top;
               this.ZoomOut(false);
               dRatio = Math.Max(1, ((double)this.nPageWidth / this.oPgBdr.Width));
               nPageOffset = (int)Math.Round(((nMouse2Top) * dRatio), 0);
               this.nPixels2Top = nPos2Top - nPageOffset;
               this.nPixels2Top = (int)Math.Min(this.nPixels2Top,this.nPageLength - Math.Round((((double)this.oPgBdr.Height) * dRatio), 0));
               this.nPixels2Top = Math.Max(0,this.nPixels2Top);
               this.oVScrollBar.Position = (this.nPixels2Top / (this.nVPixelsPerInch / 4)) + 1;
               this.Repaint();
               this.UpdateWindow();
            }
            else if (this.nZoomMode == 1U)
               this.ZoomOut(true);
         }
      }
      return ;
   }

   /// <summary>
   /// Paints the background around the page and a frame around it, and returns 1 to report the
   /// background as erased; hDC is the device context passed in wParam.
   /// </summary>
   public override int OnEraseBackground(cEvent oEvent)
   {
      unsafe
      {
         void* hDC = (void*)oEvent.wParam;
         void* hPageRgn, hPgBdrRgn, hExcludePageRgn;
         cBoundingBox oMyCanvasArea = this.CanvasArea;
         // A border narrower or shorter than 2 pixels is treated as no page, so the whole canvas
         // is filled.
         if (this.oPgBdr.Width < 2 || this.oPgBdr.Height < 2)
         {
            hPageRgn = VOWin32APILibrary.Functions.CreateRectRgn(oMyCanvasArea.Left, oMyCanvasArea.Top, oMyCanvasArea.Right, oMyCanvasArea.Bottom);
            VOWin32APILibrary.Functions.FillRgn(hDC, hPageRgn, this.oBkGndBrush.Handle());
            VOWin32APILibrary.Functions.DeleteObject(hPageRgn);
      }
         else
         {
            hPageRgn = VOWin32APILibrary.Functions.CreateRectRgn(oMyCanvasArea.Left, oMyCanvasArea.Top, oMyCanvasArea.Right, oMyCanvasArea.Bottom);
            hPgBdrRgn = VOWin32APILibrary.Functions.CreateRectRgn(oPgBdr.Left, oPgBdr.Top, oPgBdr.Right, oPgBdr.Bottom);
            hExcludePageRgn = VOWin32APILibrary.Functions.CreateRectRgn(0, 0, 0, 0);
            // The canvas and border regions are combined into hExcludePageRgn, which is filled
            // with the background brush; all three regions are deleted after the fill.
            VOWin32APILibrary.Functions.CombineRgn(hExcludePageRgn, hPageRgn, hPgBdrRgn, 4);
            VOWin32APILibrary.Functions.FillRgn(hDC, hExcludePageRgn, this.oBkGndBrush.Handle());
            VOWin32APILibrary.Functions.DeleteObject(hPageRgn);
            VOWin32APILibrary.Functions.DeleteObject(hPgBdrRgn);
            VOWin32APILibrary.Functions.DeleteObject(hExcludePageRgn);
            VOWin32APILibrary.Functions.SelectObject(hDC, VOWin32APILibrary.Functions.GetStockObject(0));
            VOWin32APILibrary.Functions.SelectObject(hDC, VOWin32APILibrary.Functions.GetStockObject(7));
            VOWin32APILibrary.Functions.Rectangle(hDC, oPgBdr.Left - 1, oPgBdr.Top - 1, oPgBdr.Right + 1, oPgBdr.Bottom + 1); // 1+1 because Rectangle() not inclusive
            if (this.nZoomMode == 0U)
            {
               // In auto-scale mode a 2-pixel shadow is painted along the bottom and right edges,
               // just outside the frame.
               VOWin32APILibrary.Functions.PatBlt(hDC, oPgBdr.Left + 2, oPgBdr.Bottom + 1, oPgBdr.Right - oPgBdr.Left + 1, 2, BLACKNESS);
               VOWin32APILibrary.Functions.PatBlt(hDC, oPgBdr.Right + 1, oPgBdr.Top + 1, 2, oPgBdr.Bottom - oPgBdr.Top + 1, BLACKNESS);
            }
         }
      }
      return 1;
   }

   /// <summary>
   /// Double clicks go through MouseZoom like presses, each call zooming at most one step.
   /// </summary>
   public override int OnMouseButtonDoubleClick(cMouseEvent oEvent)
   {
      this.MouseZoom(oEvent);
      return base.OnMouseButtonDoubleClick(oEvent);
   }

   public override int OnMouseButtonDown(cMouseEvent oEvent)
   {
      this.MouseZoom(oEvent);
      return base.OnMouseButtonDown(oEvent);
   }

   /// <summary>
   /// Shows the zoom pointer over the page border and the normal pointer elsewhere.
   /// </summary>
   public override int OnMouseMove(cMouseEvent oEvent)
   {
      if (this.oPgBdr.PointInside(oEvent.Position))
         this.Pointer = this.oZoomPointer;
      else
         this.Pointer = this.oNormalPointer;
      return base.OnMouseMove(oEvent);
   }

   public override int OnMouseWheel(cMouseEvent oEvent)
   {
      // The high word of wParam is the wheel delta as an unsigned 16-bit value; values above 32767
      // are made negative, so 65416 becomes -120.
      int nScrolled = XSharp.Core.Functions.HiWord(oEvent.wParam);
      if (nScrolled > 32767)
         nScrolled = (65536 - nScrolled) * (-1);
      // One step per 120 of delta, and smaller deltas give 0. A step of -1 raises the bar position
      // by 1 and scrolls the page down a quarter inch.
      nScrolled /= 120;
      this.oVScrollBar.Position -= nScrolled;
      this.ScrollVertical(-nScrolled);
      return base.OnMouseWheel(oEvent);
   }

   /// <summary>
   /// Moves the view by nScrolled quarter-inch steps and repaints only if the offset changed. In
   /// mode 1 the visible height is converted to page pixels by the zoom ratio before clamping to
   /// the page end. Callers move the scroll bar first.
   /// </summary>
   public virtual void ScrollVertical(int nScrolled)
   {
      double dZoomRatio;
      var nChk = this.nPixels2Top;
      if (this.nZoomMode == 1U)
         dZoomRatio =(double) (this.nPageWidth) / (this.oPgBdr.Width);
      else
         dZoomRatio = 1;
      // For example, 96 pixels per inch and nScrolled 2 move the offset by 48 page pixels. The
      // offset is then held between 0 and the page length minus the visible height.
      this.nPixels2Top = Math.Max(0, (this.nPixels2Top + ((((this.nVPixelsPerInch ) / 4))* nScrolled)));
      this.nPixels2Top = (int)Math.Min( this.nPageLength - Math.Round((this.oPgBdr.Height ) * dZoomRatio, 0) , this.nPixels2Top);
      cRange oRange = this.oVScrollBar.Range;
      // The bar's first and last positions override the arithmetic so they show the exact top and
      // bottom of the page.
      if (this.oVScrollBar.Position == 1)
         this.nPixels2Top = 0;
      else if (this.oVScrollBar.Position == oRange.Max)
         this.nPixels2Top = (int)(this.nPageLength - Math.Round((this.oPgBdr.Height ) * dZoomRatio, 0));
      // Only the page border is repainted, and only when the offset changed.
      if (this.nPixels2Top != nChk)
         this.RepaintBoundingBox(this.oPgBdr);
      return ;
   }

   public override int OnScrollBarChange(cScrollBarChangeEvent oEvent)
   {
      int nScrolled;
      int nChk;
      if (oEvent.IsVerticalScroll)
      {
         // The step count is taken from the bar's old position, so this must run before the base
         // handler moves the bar; ScrollVertical snaps by the new one, so it runs after.
         nScrolled = oEvent.ToPosition - this.oVScrollBar.Position;
         base.OnScrollBarChange(oEvent);
         this.ScrollVertical(nScrolled);
      }
      else
      {
         // Works like ScrollVertical without a zoom ratio, since this bar is shown only in the 1:1
         // layout. Steps come from the old position, the offset is clamped, the base handler moves
         // the bar, and then the ends snap.
         nScrolled = oEvent.ToPosition - this.oHScrollBar.Position;
         nChk = this.nPixels2Left;
         this.nPixels2Left = Math.Max(0, ((this.nPixels2Left + ((this.nHPixelsPerInch / 4) * nScrolled))));
         this.nPixels2Left = Math.Min ((this.nPageWidth - this.oPgBdr.Width) , this.nPixels2Left);
         base.OnScrollBarChange(oEvent);
         cRange oRange = this.oHScrollBar.Range;
         if (this.oHScrollBar.Position == 1)
            this.nPixels2Left = 0;
         else if (this.oHScrollBar.Position == oRange.Max)
            this.nPixels2Left = this.nPageWidth - this.oPgBdr.Width;
         if (this.nPixels2Left != nChk)
            this.RepaintBoundingBox(this.oPgBdr);
      }
      return 0;
   }

   /// <summary>
   /// Recomputes the layout on every resize before the base handler runs.
   /// </summary>
   public override int OnSize(cSizeEvent oEvent)
   {
      this.CalcPageSize();
      return base.OnSize(oEvent);
   }

   /// <summary>
   /// Moves one mode toward 1:1 and recomputes the layout; returns false without change at mode 2
   /// or when the page fits unscaled. With lRepaint false the caller can set offsets before
   /// repainting.
   /// </summary>
   public virtual bool ZoomIn(bool lRepaint)
   {
      if ((!this.lNoZoom) && this.nZoomMode < 2U)
      {
         this.nZoomMode++;
         this.CalcPageSize();
         if (lRepaint)
         {
            this.Repaint();
            this.UpdateWindow();
         }
         return true;
      }
      else
         return false;
   }

   
   /// <summary>
   /// Moves one mode toward auto-scale and recomputes the layout; returns false without change at
   /// mode 0 or when the page fits unscaled.
   /// </summary>
   public virtual bool ZoomOut(bool lRepaint)
   {
      if ((!this.lNoZoom) && this.nZoomMode != 0U)
      {
         this.nZoomMode--;
         this.CalcPageSize();
         if (lRepaint)
         {
            this.Repaint();
            this.UpdateWindow();
         }
         return true;
      }
      else
         return false;
   }
}
}
