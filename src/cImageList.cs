/*
 * Wraps a common-controls image list handle that is either adopted from a pointer or created by
 * the constructor. The wrapper adds bitmaps and icons, draws images and drives the image-list drag
 * API. Destroy and the finalizer destroy the list whether it was adopted or created. The drag
 * methods share state set by DragEnter: the locked window in hWnd and the offsets that turn client
 * coordinates into window coordinates, which DragMove reuses. The expected order is BeginDrag,
 * DragEnter, DragMove or DragShow, DragLeave, then EndDrag.
 */
using XSharp;

using static XSharp.RT.Functions;
using Win32 = VOWin32APILibrary.Functions;

namespace Classmate
{
    /// <summary>
    /// The cImageList class.
    /// </summary>
    public unsafe class	cImageList
    {

        protected void* hImageList;
        /// <summary>
        /// Window passed to ImageList_DragEnter, kept so that DragLeave unlocks the same window.
        /// </summary>
        protected void* hWnd;
        /// <summary>
        /// Hot spot handed to BeginDrag; it is created as 0,0 on first use if the caller has not
        /// set it.
        /// </summary>
        public cPoint DragHotSpot;
        /// <summary>
        /// Offset from the client origin to the window origin, subtracted from client points in
        /// DragEnter and DragMove.
        /// </summary>
        protected int nXOffset;
        protected int nYOffset;


        /// <summary>
        /// Retrieves/Define the Background color of the image.
        /// </summary>
        public virtual cColor BackgroundColor {
            get {
                // A new cColor is returned on each read, so changing it does not change the list;
                // assign the property instead.
                cColor oColor = new cColor();
                oColor.ColorRef = Win32.ImageList_GetBkColor(hImageList);
                return oColor;
            }
            set {
                Win32.ImageList_SetBkColor(hImageList, value.ColorRef);
            }
        }


        /// <summary>
        /// The number of existing Images.
        /// </summary>
        public virtual int ImageCount {
            get {
                return Win32.ImageList_GetImageCount(hImageList);
            }
        }


        /// <summary>
        /// Retrieves the size of the Images.
        /// </summary>
        public virtual cDimension ImageSize {
            get {
                int nWidth, nHeight;
                // If the size cannot be read, 0x0 is returned instead of failing.
                if (!Win32.ImageList_GetIconSize(hImageList, &nWidth, &nHeight)) {
                    return new cDimension(0, 0);
                }
                return new cDimension(nWidth, nHeight);
            }
        }


        /// <summary>
        /// The Construction method.
        /// </summary>
        [XSharp.Internal.ClipperCallingConvention(new string[] { "nImages", "oSize", "nFlags", "nGrowBy" })]
        public cImageList(params __Usual[] args) {
            int nArgs = args != null ? args.Length : 0;
            __Usual nImages = nArgs >= 1 ? args[0] : __Usual._NIL;
            __Usual oSize = nArgs >= 2 ? args[1] : __Usual._NIL;
            __Usual nFlags = nArgs >= 3 ? args[2] : __Usual._NIL;
            __Usual nGrowBy = nArgs >= 4 ? args[3] : __Usual._NIL;
            // A pointer argument is taken as an existing image list handle, and the other
            // arguments are ignored.
            if (IsPtr(nImages)) {
                hImageList = (void*)nImages;
            } else {
                // The defaults are room for 1 image, 16x16 images, flags value 1 and growth by 1
                // image.
                Default(ref nImages, 1);
                Default(ref oSize, new cDimension(16, 16));
                Default(ref nFlags, 1);
                Default(ref nGrowBy, 1);
                hImageList = Win32.ImageList_Create(((cDimension)__Usual.ToObject(oSize)).Width, ((cDimension)__Usual.ToObject(oSize)).Height, (uint)nFlags, (int)nImages, (int)nGrowBy);
            }
        }


        /// <summary>
        /// The Destruction method.
        /// </summary>
        ~cImageList() {
            Destroy();

        }


        /// <summary>
        /// The AddBitmap method.
        /// </summary>
        public virtual int AddBitmap(cBitmap oBitmap, cBitmap oMask) {
            if (oMask == null) {
                // A null mask is passed through as a null handle. ImageList_Add returns the index
                // of the first new image, or -1 on failure.
                return Win32.ImageList_Add(hImageList, oBitmap.Handle(), null);
            }
            return Win32.ImageList_Add(hImageList, oBitmap.Handle(), oMask.Handle());
        }


        /// <summary>
        /// The AddIcon method.
        /// </summary>
        public virtual int AddIcon(cIcon oIcon) {
            // The image list copies the icon, so the caller keeps ownership of oIcon.
            return Win32.ImageList_AddIcon(hImageList, oIcon.Handle());
        }


        /// <summary>
        /// The AddIconOfClassID method.
        /// </summary>
        public virtual bool AddIconOfClassID(cGUID* sGUID) {
            cIcon oIcon;
            if ((oIcon = Classmate_Gui.Functions.GetIconOfClassID(sGUID)) == null) {
                return false;
            }
            // Because the list holds its own copy, the temporary icon can be destroyed at once.
            // The add result is ignored, so true only means that an icon was found for the class
            // ID.
            Win32.ImageList_AddIcon(hImageList, oIcon.Handle());
            oIcon.Destroy();
            return true;

        }


        /// <summary>
        /// The AddMasked method.
        /// </summary>
        public virtual int AddMasked(cBitmap oBitmap, cColor oColor) {
            // Pixels matching oColor are masked out, so they are drawn as transparent.
            return Win32.ImageList_AddMasked(hImageList, oBitmap.Handle(), oColor.ColorRef);

        }


        /// <summary>
        /// The BeginDrag method.
        /// </summary>
        public virtual bool BeginDrag(int nIndex) {
            if (DragHotSpot == null) {
                DragHotSpot = new cPoint(0, 0);
            }
            return Win32.ImageList_BeginDrag(hImageList, nIndex, DragHotSpot.X, DragHotSpot.Y);

        }


        /// <summary>
        /// The CreateOverlayImage method.
        /// </summary>
        public virtual bool CreateOverlayImage(int nImageIndex, int nListIndex) {
            return Win32.ImageList_SetOverlayImage(hImageList, nImageIndex, nListIndex);

        }


        /// <summary>
        /// The Destruction method.
        /// </summary>
        public virtual bool Destroy() {
            if (hImageList != null) {
                Win32.ImageList_Destroy(hImageList);
            }
            hImageList = null;
            return true;

        }


        /// <summary>
        /// The DragEnter method.
        /// </summary>
        public virtual bool DragEnter(cWindow oWindow, cPoint oPoint) {
            if (oWindow == null) {
                hWnd = null;
                nXOffset = 0;
                nYOffset = 0;
            } else {
                // Because ImageList_DragEnter expects coordinates relative to the window's
                // upper-left corner, the offset is the window origin minus the client origin on
                // screen. For example, a window left edge at 100 and client left at 108 give
                // nXOffset -8, so client X 20 becomes 28.
                hWnd = oWindow.Handle(0u);
                VO._winRECT rcWindow;
                Win32.GetWindowRect(hWnd, &rcWindow);
                VO._winPOINT ptClient = default(VO._winPOINT);
                Win32.ClientToScreen(hWnd, &ptClient);
                nXOffset = rcWindow.left - ptClient.x;
                nYOffset = rcWindow.top - ptClient.y;
            }
            // With no window, hWnd is null and the offsets are 0, so the point is passed through
            // unchanged.
            return Win32.ImageList_DragEnter(hWnd, oPoint.X - nXOffset, oPoint.Y - nYOffset);

        }

        /// <summary>
        /// The DragLeave method.
        /// </summary>
        public virtual bool DragLeave() {
            return Win32.ImageList_DragLeave(hWnd);

        }


        /// <summary>
        /// The DragMove method.
        /// </summary>
        public virtual bool DragMove(cPoint oPoint) {
            // Uses the offsets set by the last DragEnter, so it must be called after it.
            return Win32.ImageList_DragMove(oPoint.X - nXOffset, oPoint.Y - nYOffset);

        }


        /// <summary>
        /// The DragShow method.
        /// </summary>
        public virtual bool DragShow(bool lShow) {
            // Shows or hides the drag image without locking the window.
            return Win32.ImageList_DragShowNolock(lShow);

        }


        /// <summary>
        /// The Draw method.
        /// </summary>
        public virtual bool Draw(uint nImage, void* hDC, cPoint oPoint, uint nStyle) {
            // The image index is cast to int for the API.
            return Win32.ImageList_Draw(hImageList, (int)nImage, hDC, oPoint.X, oPoint.Y, nStyle);

        }


        /// <summary>
        /// The EndDrag method.
        /// </summary>
        public virtual void EndDrag() {
            Win32.ImageList_EndDrag();
        }


        /// <summary>
        /// The GetImageInfo method.
        /// </summary>
        public virtual bool GetImageInfo(int nIndex, VO._winIMAGEINFO* sInfo) {
            return Win32.ImageList_GetImageInfo(hImageList, nIndex, sInfo);
        }


        /// <summary>
        /// The Handle method.
        /// </summary>
        public virtual void* Handle() {
            return hImageList;
        }



    }


}
