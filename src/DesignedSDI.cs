/*
 * Two window classes for single-document frames. cSDI creates an overlapped top-level window,
 * remembers which child had focus when the window is deactivated and gives focus back to it later,
 * and posts a quit message when destroyed. cDesignedSDI builds its controls from a dialog template
 * in OnCreate, records their extent in nMaxX and nMaxY, and sizes the window to fit that extent
 * within the screen. Scroll-bar, size and focus events all end up in _ScrollWindow. It clamps the
 * offsets nScrolledX and nScrolledY, moves the controls by the change and maps the offsets to
 * scroll-bar positions in quarter-inch steps.
 */
using System;
using System.Runtime.CompilerServices;
using VOWin32APILibrary;
using XSharp;
using static XSharp.RT.Functions;
using static XSharp.Core.Functions;
using static VOWin32APILibrary.Functions;
using static Classmate_Gui.Functions;
using static Classmate_Function.Functions;

namespace Classmate
{
public class cDesignedSDI : cSDI
{

    protected cResourceID oResourceID;
    /// <summary>
    /// Width and height in pixels of the area the template's controls cover, set in OnCreate; if
    /// the controls cannot be created from the template, the client rectangle is used instead.
    /// </summary>
    protected int nMaxX;
    protected int nMaxY;
    /// <summary>
    /// Pixel offsets by which the controls are currently shifted left and up. _ScrollWindow keeps
    /// each offset between 0 and the extent minus the visible size, and at 0 when the extent fits.
    /// </summary>
    protected int nScrolledX;
    protected int nScrolledY;
    /// <summary>
    /// When false, _ScrollWindow returns at once, so scroll-bar, focus and size events leave the
    /// controls where they are. OnCreate sets both flags to true.
    /// </summary>
    public bool AutoScrollBars;
    public bool ScrollOnControlFocus;

    /// <summary>
    /// (oOwner, xResourceID): a cSDI whose controls are laid out from the dialog template xResourceID
    /// (a cResourceID, number or name) and sized to them.
    /// </summary>
    [XSharp.Internal.ClipperCallingConvention(new string[] { "oOwner", "xResourceID" })]
    public cDesignedSDI(params __Usual[] args)
    {
        // OnCreate reads oResourceID, so it is stored before the window is created; a value that
        // is not already a cResourceID is wrapped in one.
        oResourceID = __Usual.ToObject(args[1]) as cResourceID ?? new cResourceID(args[1]);
        _CreateSDI(__Usual.ToObject(args[0]) as cWindow);
    }

    /// <summary>
    /// Shifts the view by nX, nY pixels from the current offsets, where positive values scroll
    /// right or down. It clamps the result to the controls' extent, moves the controls by the
    /// change and resets both bars. Passing 0, 0 only re-clamps the offsets and refreshes the bars,
    /// which is how OnSize uses it.
    /// </summary>
    public virtual void _ScrollWindow(int nX, int nY)
    {
        int nNewScrolledX;
        int nNewScrolledY;
        cBoundingBox oMinimumRgn;
        int nSysScrollBarHeight;
        int nSysScrollBarWidth;
        __Float nHorizontalInch;
        __Float nVerticalInch;

        if (!(this.AutoScrollBars))
        {
            return ;
        }
        if ((this.oWinHorScrollBar == null) || (this.oWinVerScrollBar == null))
        {
            return ;
        }
        // Works out the visible area as it will be once the bars are shown or hidden. First the
        // thickness of each bar in use is added back; a bar counts as in use when its range is not
        // empty. Then the thickness is subtracted for each direction whose extent does not fit.
        oMinimumRgn = this.CanvasArea;
        nSysScrollBarHeight = GetSystemMetrics(SM_CYHSCROLL);
        nSysScrollBarWidth = GetSystemMetrics(SM_CXVSCROLL);
        if (this.oWinHorScrollBar.Range.Min != this.oWinHorScrollBar.Range.Max)
        {
            oMinimumRgn.Height += nSysScrollBarHeight;
        }
        if (this.oWinVerScrollBar.Range.Min != this.oWinVerScrollBar.Range.Max)
        {
            oMinimumRgn.Width += nSysScrollBarWidth;
        }
        if (oMinimumRgn.Width < this.nMaxX)
        {
            oMinimumRgn.Height -= nSysScrollBarHeight;
        }
        if (oMinimumRgn.Height < this.nMaxY)
        {
            oMinimumRgn.Width -= nSysScrollBarWidth;
        }

        nHorizontalInch = CalcHPixelsPerInch() / 4; // convert 1/4 inch into pixels
        nVerticalInch = CalcVPixelsPerInch() / 4; // convert 1/4 inch into pixels
        // Offsets within half a step of either end snap to that end. At 96 pixels per inch a step
        // is 24 pixels. With nMaxX 1000 and width 600, a new offset of 390 gives 990 > 988 and
        // snaps to 400, and an offset of 10 snaps to 0.
        nNewScrolledX = this.nScrolledX + nX;
        if (this.nMaxX < oMinimumRgn.Width)
        {
            nNewScrolledX = 0;
        }
        else
        {
            if (nNewScrolledX + oMinimumRgn.Width > this.nMaxX - (int)(nHorizontalInch / 2))
            {
                nNewScrolledX = this.nMaxX - oMinimumRgn.Width;
            }
            if (nNewScrolledX < (int)(nHorizontalInch / 2))
            {
                nNewScrolledX = 0;
            }
        }
        nNewScrolledY = this.nScrolledY + nY;
        if (this.nMaxY < oMinimumRgn.Height)
        {
            nNewScrolledY = 0;
        }
        else
        {
            if (nNewScrolledY + oMinimumRgn.Height > this.nMaxY - (int)(nVerticalInch / 2))
            {
                nNewScrolledY = this.nMaxY - oMinimumRgn.Height;
            }
            if (nNewScrolledY < (int)(nVerticalInch / 2))
            {
                nNewScrolledY = 0;
            }
        }
        if ((nNewScrolledX != this.nScrolledX) || (nNewScrolledY != this.nScrolledY))
        {
            // Controls move by the negative of the change in offset: scrolling right by 24 moves
            // every control 24 pixels left.
            OffsetControls(this.nScrolledX - nNewScrolledX, this.nScrolledY - nNewScrolledY);
        }
        this.nScrolledX = nNewScrolledX;
        this.nScrolledY = nNewScrolledY;
        // Bar units are quarter-inch steps: the position is the rounded offset and the range
        // maximum is the rounded scrollable span. A view that is neither at the start nor at the
        // end is kept off the bar's end positions, so the thumb never suggests an end that has not
        // been reached.
        int nPosition = (int)(Round((__Float)this.nScrolledX / nHorizontalInch, 0));
        var oRange = new cRange(0, Round((__Float)(Max(0, (__Float)(this.nMaxX - oMinimumRgn.Width))) / nHorizontalInch, 0));
        if (nPosition == 0 && this.nScrolledX > 0)
        {
            nPosition = 1;
        }
        else if (nPosition == oRange.Max && this.nScrolledX + oMinimumRgn.Width < this.nMaxX)
        {
            nPosition = oRange.Max - 1;
        }
        this.oWinHorScrollBar.Range = oRange;
        this.oWinHorScrollBar.Position = nPosition;
        nPosition = (int)(Round((__Float)this.nScrolledY / nVerticalInch, 0));
        oRange = new cRange(0, Round((__Float)(Max(0, (__Float)(this.nMaxY - oMinimumRgn.Height))) / nVerticalInch, 0));
        if (nPosition == 0 && this.nScrolledY > 0)
        {
            nPosition = 1;
        }
        else if (nPosition == oRange.Max && this.nScrolledY + oMinimumRgn.Height < this.nMaxY)
        {
            nPosition = oRange.Max - 1;
        }
        this.oWinVerScrollBar.Range = oRange;
        this.oWinVerScrollBar.Position = nPosition;
        return ;
    }

    /// <inheritdoc />
    public override unsafe int Dispatch(cEvent oEvent)
    {
        int nResult;
        int nLength;
        void* hChild;
        string cClass;
        void* pClass;

        // Answers the dialog manager's default-button query by scanning the direct children for
        // the first BUTTON whose style type is BS_DEFPUSHBUTTON. The result holds DC_HASDEFID in
        // the high word and that control's ID in the low word, or 0 when no such button exists.
        // All other messages go to the base class.
        if (oEvent.uMsg == DM_GETDEFID)
        {
            nResult = 0;
            // The 128-byte buffer receives each class name; GetClassName's returned length bounds
            // the conversion. The buffer is freed after the loop whether or not a button was
            // found.
            pClass = (void*)MemAlloc(128);
            hChild = GetWindow((void*)this.hWnd, GW_CHILD);
            while (hChild != null)
            {
                nLength = GetClassName(hChild, new __Psz((IntPtr)pClass), 128);
                cClass = Mem2String((IntPtr)pClass, (uint) nLength);
                // Class names are compared case-insensitively and without surrounding blanks.
                if (UpperTrim(cClass) == "BUTTON")
                {
                    var dwStyle = GetWindowLong(hChild, GWL_STYLE);
                    if ((dwStyle & BS_TYPEMASK) == BS_DEFPUSHBUTTON)
                    {
                        nResult = ((DC_HASDEFID << 16) + GetWindowLong(hChild, GWL_ID));
                        break;
                    }
                }
                hChild = GetWindow(hChild, GW_HWNDNEXT);
            }
            MemFree((IntPtr)pClass);
            return (nResult);
        }
        return base.Dispatch(oEvent);
    }

    /// <inheritdoc />
    public override unsafe int OnControlFocusChange(cControlFocusChangeEvent oEvent)
    {
        cControl oControl;
        cBoundingBox canvas;
        VO._winRECT rect;
        int nHorScroll;
        int nVerScroll;
        // When a control gains focus, the window scrolls just enough to bring the control, plus a
        // 10-pixel margin, inside the canvas.
        if (this.AutoScrollBars && this.ScrollOnControlFocus)
        {
            if (oEvent.GotFocus)
            {
                if ((oControl = oEvent.Control) != null)
                {
                    canvas = this.CanvasArea;
                    GetWindowRect(oControl.Handle(), &rect);
                    // GetWindowRect gives screen coordinates. Mapping the rectangle's two corner
                    // points from the desktop into this window gives client coordinates that can
                    // be compared with the canvas.
                    MapWindowPoints(null, (void*)this.hWnd, (VO._winPOINT *) &rect, 2);
                    rect.left -= 10; // To view some of the lables
                    rect.top -= 10;
                    rect.right += 10;
                    rect.bottom += 10;
                    nHorScroll = 0;
                    nVerScroll = 0;
                    // The right or bottom edge is brought in first, and the left or top check then
                    // overrides it, so a control larger than the canvas shows its left or top
                    // edge. With a canvas of 0–600 and an inflated rect of 550–700, nHorScroll is
                    // 100, and 550 - 100 = 450 stays inside. A negative result scrolls back.
                    if (rect.right > canvas.Right)
                    {
                        nHorScroll = rect.right - canvas.Right;
                    }
                    if (rect.left - nHorScroll < canvas.Left)
                    {
                        nHorScroll = rect.left - canvas.Left;
                    }
                    if (rect.bottom > canvas.Bottom)
                    {
                        nVerScroll = rect.bottom - canvas.Bottom;
                    }
                    if (rect.top - nVerScroll < canvas.Top)
                    {
                        nVerScroll = rect.top - canvas.Top;
                    }
                    if ((nHorScroll != 0) || (nVerScroll != 0))
                    {
                        _ScrollWindow(nHorScroll, nVerScroll); // May cause LOTS of repainting
                    }
                }
            }
        }
        return base.OnControlFocusChange(oEvent);
    }

    /// <inheritdoc />
    public override unsafe int OnCreate(cEvent oEvent)
    {

        // Scroll state starts at zero, with both automatic scrolling behaviours switched on.
        this.nMaxX = 0;
        this.nMaxY = 0;
        this.nScrolledX = 0;
        this.nScrolledY = 0;
        this.AutoScrollBars = true;
        this.ScrollOnControlFocus = true;
        if (this.oResourceID != null)
        {
            VO._winRECT rect;
            // When control creation fails, rect is filled from the current client rectangle
            // instead, so the extent is set either way.
            if (!(CreateControlsFromResource(this, this.oResourceID, &rect)))
            {
                GetClientRect((void*)this.hWnd, &rect);
            }
            this.nMaxX = rect.right - rect.left;
            this.nMaxY = rect.bottom - rect.top;
            cBoundingBox size;
            cBoundingBox canvas = this.CanvasArea;
            size = this.WindowArea;
            // The new window size is the content extent plus the frame, that is, window size minus
            // canvas size. A 420x340 window with a 400x300 canvas and 800x250 of controls gives
            // 820x290. The width exceeds the canvas, so the horizontal bar's height is added as
            // well.
            size.Width = nMaxX + size.Width - canvas.Width;
            size.Height = nMaxY + size.Height - canvas.Height;
            if (this.nMaxY > canvas.Height)
            {
                size.Width += GetSystemMetrics(SM_CXVSCROLL);
            }
            if (this.nMaxX > canvas.Width)
            {
                size.Height += GetSystemMetrics(SM_CYHSCROLL);
            }
            // The size is capped at the screen resolution less 5 pixels; the scroll bars then
            // reach whatever is cut off.
            var hDC = GetDC(null);
            var nWidth= GetDeviceCaps(hDC, HORZRES);
            var nHeight = GetDeviceCaps(hDC, VERTRES);
            ReleaseDC(null, hDC);
            if (size.Width > nWidth -5)
            {
                size.Width = nWidth - 5;
            }
            if (size.Height > nHeight - 5)
            {
                size.Height = nHeight - 5;
            }
            this.EnableHorizontalScrollBar(true);
            this.EnableVerticalScrollBar(true);
            this.Size = size.Size;
            this.Repaint();
            this.UpdateWindow();
        }
        return base.OnCreate(oEvent);
    }

    /// <inheritdoc />
    public override int OnScrollBarChange(cScrollBarChangeEvent oEvent)
    {
        int nPosition;

        // Line steps are a quarter inch and page steps a full inch, signed by direction. Thumb
        // tracking turns the absolute thumb position, in quarter inches, into a pixel delta from
        // the current offset: position 5 at 24 pixels per step with 48 already scrolled gives 120
        // - 48 = 72. The handler returns 0 in every case.
        if (this.AutoScrollBars && oEvent.IsWindowScroll)
        {
            if (oEvent.IsVerticalScroll)
            {
                if (oEvent.Type == SB_LINEUP)
                {
                    this._ScrollWindow(0, -(CalcVPixelsPerInch() / 4));
                }
                else if (oEvent.Type == SB_PAGEUP)
                {
                    this._ScrollWindow(0, -CalcVPixelsPerInch());
                }
                else if (oEvent.Type == SB_LINEDOWN)
                {
                    this._ScrollWindow(0, CalcVPixelsPerInch() / 4);
                }
                else if (oEvent.Type == SB_PAGEDOWN)
                {
                    this._ScrollWindow(0, CalcVPixelsPerInch());
                }
                else if (oEvent.Type == SB_THUMBTRACK)
                {
                    nPosition = oEvent.ToPosition * (CalcVPixelsPerInch() / 4) - this.nScrolledY;
                    this._ScrollWindow(0, nPosition);
                }
            }
            else
            {
                // SB_LINEUP and SB_PAGEUP share their values with SB_LINELEFT and SB_PAGELEFT, so
                // the same codes serve the horizontal bar.
                if (oEvent.Type == SB_LINEUP)
                {
                    this._ScrollWindow(-(CalcHPixelsPerInch() / 4), 0);
                }
                else if (oEvent.Type == SB_PAGEUP)
                {
                    this._ScrollWindow(-CalcHPixelsPerInch(), 0);
                }
                else if (oEvent.Type == SB_LINEDOWN)
                {
                    this._ScrollWindow(CalcHPixelsPerInch() / 4, 0);
                }
                else if (oEvent.Type == SB_PAGEDOWN)
                {
                    this._ScrollWindow(CalcHPixelsPerInch(), 0);
                }
                else if (oEvent.Type == SB_THUMBTRACK)
                {
                    nPosition = oEvent.ToPosition * (CalcHPixelsPerInch() / 4) - this.nScrolledX;
                    this._ScrollWindow(nPosition, 0);
                }
            }
        }
        return 0;
    }

    /// <inheritdoc />
    public override int OnSize(cSizeEvent oEvent)
    {
        int nResult;
        // The base handler runs first; afterwards a zero scroll re-clamps the offsets and rebuilds
        // the bar ranges.
        nResult = base.OnSize(oEvent);
        if ((this.AutoScrollBars && (oEvent.wParam == SIZE_MAXIMIZED)) || (oEvent.wParam == SIZE_RESTORED))
        {
            this._ScrollWindow(0, 0);
        }
        return nResult;
    }
} // cDesignedSDI
} // Classmate





namespace Classmate
{
using XSharp;


public class cSDI : cWindow
{

    /// <summary>
    /// The child that had focus when the window was last deactivated; OnFocusChange gives focus
    /// back to it.
    /// </summary>
    protected unsafe void *hLastFocusedControl;

    /// <summary>
    /// (oOwner): an overlapping top-level window, owned by oOwner's window when given.
    /// </summary>
    [XSharp.Internal.ClipperCallingConvention(new string[] { "oOwner" })]
    public cSDI(params __Usual[] args)
    {
        _CreateSDI(args.Length > 0 ? __Usual.ToObject(args[0]) as cWindow : null);
    }

    /// <summary>
    /// For subclasses that create the window later with _CreateSDI.
    /// </summary>
    protected cSDI()
    {
    }

    /// <summary>
    /// Creates the window (class cSDI, the shared window procedure) owned by oOwner's window.
    /// </summary>
    protected unsafe bool _CreateSDI(cWindow oOwner)
    {
        oParent = oOwner;
        // Position and size are left to the system. WS_CLIPCHILDREN keeps the frame's painting out
        // of the areas covered by the controls.
        return _CreateWindow("cSDI", 0, null, WS_OVERLAPPEDWINDOW | WS_CLIPCHILDREN, CW_USEDEFAULT, CW_USEDEFAULT, CW_USEDEFAULT, CW_USEDEFAULT, oOwner == null ? null : (void*)oOwner.hWnd, null);
    }

    /// <inheritdoc />
    public override unsafe int OnActivate(cEvent oEvent)
    {
        void *hFocus;
        // A low word of 0 in wParam means the window is being deactivated, so the focused child is
        // saved before focus leaves.
        if (LoWord(oEvent.wParam) == 0)
        {
            hFocus = GetFocus();
            if ((hFocus != null) && (IsChild((void*)this.hWnd, hFocus)))
            {
                this.hLastFocusedControl = hFocus;
            }
        }
        return base.OnActivate(oEvent);
    }

    /// <inheritdoc />
    public override int OnDestroy(cEvent oEvent)
    {
        // This message is sent after the window has been removed from the screen, but before the object has
        // been destroyed
        PostQuitMessage(0);
        return base.OnDestroy(oEvent);
    }
    /// <inheritdoc />
    public override unsafe int OnFocusChange(cFocusChangeEvent oEvent)
    {
        void *hChild;
        // On gaining focus, this handler passes focus on in this order: the window of an active
        // in-place OLE object; else the first tab item when no child was saved; else the saved
        // child, if it still exists and is still a child. Returning 0 marks the event as handled,
        // and otherwise default processing runs.
        if (oEvent.GotFocus)
        {
            if (this.pIOleInPlaceActiveObject != null)
            {
                this.objIOleInPlaceActiveObject.GetWindow(&hChild);
                if (hChild != null)
                {
                    SetFocus(hChild);
                    return 0;
                }
            }
            else if (this.hLastFocusedControl == null)
            {
                hChild = GetNextDlgTabItem((void*)this.hWnd, null, false);
                // When GetNextDlgTabItem yields the window itself, the event falls through to
                // default handling.
                if ((hChild != null) && ((IntPtr)hChild != this.hWnd))
                {
                    if ((GetWindowLong(hChild, GWL_STYLE) & WS_TABSTOP) == WS_TABSTOP)
                    {
                        SetFocus(hChild);
                    }
                    return 0;
                }
            }
            else if (IsWindow(this.hLastFocusedControl))
            {
                if (IsChild((void*)this.hWnd, this.hLastFocusedControl))
                {
                    SetFocus(this.hLastFocusedControl);
                    return 0;
                }
            }
         }
        return this._Default(oEvent);
    }

    /// <inheritdoc />
    public override unsafe bool Show(int nShowState)
    {
        // Controls are aligned before the window is shown. For a normal show state the window is
        // also brought to the foreground and given focus, which lets OnFocusChange pass focus on
        // to a child.
        this.AlignControls();
        base.Show(nShowState);
        if ((nShowState == SW_SHOWNORMAL) || (nShowState == SW_NORMAL))
        {
            SetForegroundWindow((void*)this.hWnd);
            SetFocus((void*)this.hWnd);
        }
        return true;
    }
} // cSDI
} // Classmate
