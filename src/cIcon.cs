/*
 * Wraps a Win32 icon handle and records whether this object owns it. The constructor either adopts
 * a handle passed as a pointer, which it does not own, or loads an icon resource through
 * cResourceID and LoadImage, which it does own. ExtractIcon replaces the current handle with one
 * taken from a file. Destroy releases only owned handles; the finalizer and ExtractIcon both call
 * it first. Draw and DrawEx return false while no handle is held.
 */
using System;

using XSharp;

using static XSharp.RT.Functions;
using Win32 = VOWin32APILibrary.Functions;

namespace Classmate
{
    /// <summary>
    /// The cIcon class.
    /// </summary>
    public unsafe class	cIcon
    {

        protected void* hIcon;
        /// <summary>
        /// True only when the handle came from LoadImage or ExtractIcon, so Destroy never calls
        /// DestroyIcon on a handle that was adopted from the caller.
        /// </summary>
        protected bool lDestroy;


        /// <summary>
        /// The Construction method.
        /// </summary>
        [XSharp.Internal.ClipperCallingConvention(new string[] { "xResourceID", "hHandle" })]
        public cIcon(params __Usual[] args) {
            int nArgs = args != null ? args.Length : 0;
            __Usual xResourceID = nArgs >= 1 ? args[0] : __Usual._NIL;
            __Usual hHandle = nArgs >= 2 ? args[1] : __Usual._NIL;
            cResourceID oResourceID;
            lDestroy = false;
            // With no resource ID, hHandle is adopted only when it is a pointer; any other value
            // leaves hIcon null and the object empty.
            if (IsNil(xResourceID)) {
                if (IsPtr(hHandle)) {
                    hIcon = (void*)hHandle;
                }
            }
            else if (IsObject(xResourceID)) {
                oResourceID = (cResourceID)__Usual.ToObject(xResourceID);
                // Width and height of 0 with no size flag make LoadImage use the size stored in
                // the resource.
                hIcon = Win32.LoadImage(oResourceID.HInstance,
                    new __Psz((IntPtr)oResourceID.Address),
                        Win32.IMAGE_ICON,
                            0, 0, 0u /* LR_DEFAULTCOLOR */);
                lDestroy = true;
            }
            else if (!IsNil(xResourceID)) {
                // A resource ID that is not an object, such as a number or a name, is wrapped in a
                // new cResourceID first.
                oResourceID = new cResourceID(new __Usual[] { xResourceID });
                hIcon = Win32.LoadImage(oResourceID.HInstance,
                    new __Psz((IntPtr)oResourceID.Address),
                        Win32.IMAGE_ICON,
                            0, 0, 0u /* LR_DEFAULTCOLOR */);
                lDestroy = true;
            }
        }


        /// <summary>
        /// The Destruction method.
        /// </summary>
        ~cIcon() {
            Destroy();
        }


        /// <summary>
        /// The Destruction method.
        /// </summary>
        public virtual void Destroy() {
            if (lDestroy) {
                Win32.DestroyIcon(hIcon);
            }
            hIcon = null;
            lDestroy = false;
        }


        /// <summary>
        /// The Draw method.
        /// </summary>
        public virtual bool Draw(void* hDC, int nX = 0, int nY = 0) {
            if (hIcon == null) {
                return false;
            }
            return Win32.DrawIcon(hDC, nX, nY, hIcon);
        }


        /// <summary>
        /// The DrawEx method.
        /// </summary>
        public virtual bool DrawEx(void* hDC, int nX = 0, int nY = 0, int nWidth = 0, int nHeight = 0) {
            if (hIcon == null) {
                return false;
            }
            // Width and height of 0 make DrawIconEx use the icon's own size; DI_NORMAL draws both
            // the image and the mask.
            return Win32.DrawIconEx(hDC, nX, nY, hIcon, nWidth, nHeight,
            0u, null, 3u /* DI_NORMAL */);
        }

        /// <summary>
        /// The ExtractIcon method.
        /// </summary>
        public virtual bool ExtractIcon(string cFilename, int nIconIndex) {
            // The previous icon is released before anything else, so a failed extraction leaves
            // the object empty rather than keeping the old icon.
            Destroy();
            if (cFilename == "") {
                return false;
            }
            void* cBuffer = (void*)StringAlloc(cFilename);
            if (cBuffer == null) {
                Classmate_Function.Functions.ThrowOutOfMemoryError("GUI");
            }
            // Shell ExtractIcon returns null when there is no icon at that index, and 1 when the
            // file is not an executable, DLL or icon file. This is why the test below requires a
            // value above 1.
            hIcon = Win32.ExtractIcon(Classmate_Gui.Functions.hCMGUIDLL, new __Psz((IntPtr)cBuffer), (uint)nIconIndex);
            MemFree((IntPtr)cBuffer);
            if ((ulong)hIcon > 1) {
                lDestroy = true;
                return true;
            } else {
                hIcon = null;
                return false;
            }
        }

        /// <summary>
        /// The Handle method.
        /// </summary>
        public virtual void* Handle() {
            return hIcon;
        }

    }

}
