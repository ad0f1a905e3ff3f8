/*
 * Holds a device-independent bitmap that is created and owned by the external CAPaint library. The
 * library is reached through function pointers in CAPaintFunctions, which are turned into
 * delegates on every call. The constructor loads the library. Each Load method calls Destroy
 * first, then builds the bitmap from a file name, an unmanaged copy of a string, an open file
 * handle, a bitmap resource, or a string returned by a code block, and reports success through
 * IsValid. Width, Height, Colors and Draw read the bitmap info header returned by the library.
 * Clone and Write2OpenFile both go through a temporary file written by Write2File.
 */
using System;
using System.Runtime.InteropServices;

using XSharp;

using static XSharp.RT.Functions;
using Core = XSharp.Core.Functions;
using Win32 = VOWin32APILibrary.Functions;

namespace Classmate
{
    /// <summary>
    /// The cImage class.
    /// </summary>
    public unsafe class	cImage
    {

        /// <summary>
        /// Opaque pointer to the library's bitmap; null means no image. It is released only through
        /// the library's delete function in Destroy.
        /// </summary>
        protected void* pBMP;


        /// <summary>
        /// These signatures must match the native exports behind the pointers in CAPaintFunctions,
        /// because GetFunction converts a pointer to whichever delegate type it is asked for
        /// without checking.
        /// </summary>
        internal delegate void DIBDeleteFunction(void* pDIB);
        internal delegate int CAPaintLastErrorFunction();
        internal delegate __Psz CAPaintLastErrorMsgFunction();
        internal delegate void* DIBCreateFromPtrFunction(void* pData, uint nSize);
        internal delegate void* DIBCreateFromFileFunction(void* pFileName);
        internal delegate void DIBSaveAsFunction(void* pDIB, void* pFileName);
        internal delegate void* DIBGetInfoFunction(void* pDIB);


        /// <summary>
        /// Builds a delegate of type T over the native pointer; the cast goes through object so
        /// that the conversion is allowed for a generic T.
        /// </summary>
        private static T GetFunction<T>(IntPtr pFunction) where T : class {
            return (T)(object)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(T));
        }


        /// <summary>
        /// Retrieve the Image BitMap InfoHeader.
        /// </summary>
        public virtual void* _BitmapInfoHeader {
            get {
                if (pBMP == null) {
                    return null;
                }
                // Returns a pointer into memory owned by the library, so it stays valid only until
                // Destroy deletes the bitmap.
                return GetFunction<DIBGetInfoFunction>((IntPtr)CAPaintFunctions.pDIBGetInfo)(pBMP);
            }
        }


        /// <summary>
        /// Retrieve the number of the Image BitMap Colors.
        /// </summary>
        public virtual int Colors {
            get {
                if (pBMP == null) {
                    return 0;
                }
                // The same DIBColors count is used by Draw to step over the colour table when
                // locating the pixel data.
                return Classmate_Gui.Functions.DIBColors((VO._WINBITMAPINFOHEADER*)_BitmapInfoHeader);
            }
        }


        /// <summary>
        /// Retrieve the Image BitMap Height.
        /// </summary>
        public virtual int Height {
            get {
                if (pBMP == null) {
                    return 0;
                }
                VO._WINBITMAPINFOHEADER* pBMPInfo = (VO._WINBITMAPINFOHEADER*)_BitmapInfoHeader;
                // The value is returned as stored in the header, so a top-down bitmap reports a
                // negative height.
                return pBMPInfo->biHeight;
            }
        }


        /// <summary>
        /// Check if the Image is Valid.
        /// </summary>
        public virtual bool IsValid {
            get {
                return pBMP != null;
            }
        }


        /// <summary>
        /// Retrieve the Image Bitmap Last Error Number.
        /// </summary>
        public virtual int LastError {
            get {
                // The library function takes no argument, so this reports the library's last error
                // rather than one tied to this image, and it works even when no image is loaded.
                return GetFunction<CAPaintLastErrorFunction>((IntPtr)CAPaintFunctions.pCAPaintLastError)();
            }
        }


        /// <summary>
        /// Retrieve the Image Bitmap Last Error Message.
        /// </summary>
        public virtual string LastErrorMessage {
            get {
                return Psz2String(GetFunction<CAPaintLastErrorMsgFunction>((IntPtr)CAPaintFunctions.pCAPaintLastErrorMsg)());
            }
        }


        /// <summary>
        /// Retrieve the Image Bitmap Width.
        /// </summary>
        public virtual int Width {
            get {
                if (pBMP == null) {
                    return 0;
                }
                VO._WINBITMAPINFOHEADER* pBMPInfo = (VO._WINBITMAPINFOHEADER*)_BitmapInfoHeader;
                return pBMPInfo->biWidth;
            }
        }

        /// <summary>
        /// The Construction method.
        /// </summary>
        public cImage() {

            // The library must be loaded before any delegate is built from the pointers in
            // CAPaintFunctions.
            CAPaintFunctions.LoadCAPaint();
            pBMP = null;

        }


        /// <summary>
        /// The Destruction method.
        /// </summary>
        ~cImage() {
            Destroy();

        }


        /// <summary>
        /// Create a copy of the current Image.
        /// </summary>
        public virtual cImage Clone() {
            // The copy is made by writing this image to a temporary file, loading that file into a
            // new instance, and then deleting the file. An empty image yields an empty clone.
            cImage oNew = new cImage();
            if (pBMP == null) {
                return oNew;
            }
            string cFile = Classmate_Function.Functions.cmGetTempFileName("", "");
            Write2File(cFile);
            oNew.LoadFromFile(cFile);
            Classmate_Function.Functions.cmDeleteFile(cFile);
            return oNew;

        }


        /// <summary>
        /// The Destroy method.
        /// </summary>
        public virtual bool Destroy() {
            // The library delete function is called only while the library handle is loaded.
            // Otherwise the pointer is simply dropped, and in both cases the object ends up empty.
            if (Classmate_Gui.Functions.hCAPaint != null) {
                if (pBMP != null) {
                    GetFunction<DIBDeleteFunction>((IntPtr)CAPaintFunctions.pDIBDelete)(pBMP);
                }
            }
            pBMP = null;
            return true;

        }


        /// <summary>
        /// The Draw method.
        /// </summary>
        public virtual bool Draw(void* hDC, int nX = 0, int nY = 0, int nWidth = 0, int nHeight = 0, int nStartCol = 0, int nStartRow = 0, bool lStretch = false, bool lRetain = false) {
            if (pBMP == null) {
                return false;
            }
            VO._WINBITMAPINFOHEADER* pBMPInfo = (VO._WINBITMAPINFOHEADER*)_BitmapInfoHeader;
            int nColors = Classmate_Gui.Functions.DIBColors(pBMPInfo);
            // COLORONCOLOR is set for the stretch and the previous mode is restored after drawing.
            int nOldMode = Win32.SetStretchBltMode(hDC, 3 /* COLORONCOLOR */);
            void* hPalette;
            void* hOldPalette = null;
            // A palette built from the bitmap's own colour table is preferred. If there is none
            // and the bitmap has no colour table, a halftone palette is used, but only on displays
            // with fewer than 24 bits per pixel.
            if ((hPalette = Classmate_Gui.Functions.DIBPalette((VO._WINBITMAPINFO*)pBMPInfo)) != null) {
                hOldPalette = Win32.SelectPalette(hDC, hPalette, false);
                Win32.RealizePalette(hDC);
            }
            else if (nColors == 0) {
                if (Win32.GetDeviceCaps(hDC, 12 /* BITSPIXEL */) < 24) {
                    hPalette = Win32.CreateHalftonePalette(hDC);
                    hOldPalette = Win32.SelectPalette(hDC, hPalette, false);
                    Win32.RealizePalette(hDC);
                }
            }
            // A zero or negative target size falls back to the bitmap's full size.
            if (nHeight < 1) {
                nHeight = pBMPInfo->biHeight;
            }
            if (nWidth < 1) {
                nWidth = pBMPInfo->biWidth;
            }
            if (lStretch) {
                nStartRow = (int)Min(nStartRow, pBMPInfo->biHeight);
                nStartCol = (int)Min(nStartCol, pBMPInfo->biWidth);
                // Fits the bitmap inside nWidth by nHeight while keeping its aspect ratio. For a
                // 200x100 bitmap in a 50x50 target, the width first becomes round(50*200/100)=100,
                // which exceeds 50, so the width is set to 50 and the height becomes
                // round(50*100/200)=25. For a 40x20 bitmap in a 100x100 target, the height becomes
                // round(100*20/40)=50 and the result is 100x50.
                if (lRetain) {
                    int nNewHeight = nHeight;
                    int nNewWidth = nWidth;
                    if (pBMPInfo->biHeight > nHeight) {
                        nNewWidth = (int)Round((double)nHeight * pBMPInfo->biWidth / pBMPInfo->biHeight, 0);
                        if (nWidth < nNewWidth) {
                            nNewWidth = nWidth;
                            nNewHeight = (int)Round((double)nNewWidth * pBMPInfo->biHeight / pBMPInfo->biWidth, 0);
                        }
                    }
                    else {
                        nNewHeight = (int)Round((double)nWidth * pBMPInfo->biHeight / pBMPInfo->biWidth, 0);
                        if (pBMPInfo->biWidth < nWidth && nNewHeight > nHeight) {
                            nNewHeight = nHeight;
                            nNewWidth = (int)Round((double)nHeight * pBMPInfo->biWidth / pBMPInfo->biHeight, 0);
                        }
                    }
                    nHeight = nNewHeight;
                    nWidth = nNewWidth;
                }
            }
            else {
                // Without stretching, the window is clamped to the bitmap and the start is pulled
                // back so the window stays inside it. For example, with a bitmap 100 wide, nWidth
                // 60 and nStartCol 70, the start becomes min(70, 40)=40.
                nHeight = (int)Min(nHeight, pBMPInfo->biHeight);
                nWidth = (int)Min(nWidth, pBMPInfo->biWidth);
                nStartRow = (int)Min(nStartRow, pBMPInfo->biHeight - nHeight);
                nStartCol = (int)Min(nStartCol, pBMPInfo->biWidth - nWidth);
            }
            if (lStretch) {
                // The pixel data is located at the header address plus biSize plus 4 bytes for
                // each colour-table entry. The source rectangle uses the full bitmap size, so the
                // image is scaled to the destination size.
                Win32.StretchDIBits(hDC, nX, nY, nWidth, nHeight, nStartCol, nStartRow, pBMPInfo->biWidth, pBMPInfo->biHeight, (uint)((long)(uint)pBMPInfo + nColors * 4) + pBMPInfo->biSize, (VO._WINBITMAPINFO*)pBMPInfo, 0u /* DIB_RGB_COLORS */, Win32.SRCCOPY);
            }
            else {
                // Source and destination have the same size here, so the clamped window is copied
                // at 1:1.
                Win32.StretchDIBits(hDC, nX, nY, nWidth, nHeight, nStartCol, nStartRow, nWidth, nHeight, (uint)((long)(uint)pBMPInfo + nColors * 4) + pBMPInfo->biSize, (VO._WINBITMAPINFO*)pBMPInfo, 0u /* DIB_RGB_COLORS */, Win32.SRCCOPY);
            }
            Win32.SetStretchBltMode(hDC, nOldMode);
            // hPalette is non-null only when a palette was selected above. The previous palette
            // is reselected before hPalette is deleted, because a selected palette would still be
            // in use by the DC.
            if ((ulong)hPalette > 0) {
                Win32.SelectPalette(hDC, hOldPalette, true);
                Win32.RealizePalette(hDC);
                Win32.DeleteObject(hPalette);
            }
            return true;
        }


        /// <summary>
        /// The Handle method.
        /// </summary>
        public virtual void* Handle() {
            return pBMP;
        }


        /// <summary>
        /// The LoadFromCodeBlock method.
        /// </summary>
        public virtual bool LoadFromCodeBlock(__Usual bBlk) {
            // Any exception raised while evaluating the block is swallowed and leaves the result
            // NIL. Only a string result is passed on to LoadFromDynaString.
            Destroy();
            if (IsNil(bBlk)) {
                return false;
            }
            __Usual cImage = __Usual._NIL;
            try {
                cImage = Eval(bBlk);
            }
            catch (Exception) {
            }
            if (IsString(cImage)) {
                return LoadFromDynaString((string)cImage);
            }
            return false;

        }

        /// <summary>
        /// The LoadFromDynaString method.
        /// </summary>
        public virtual bool LoadFromDynaString(string cString) {
            Destroy();
            // The string's bytes are copied into an unmanaged buffer for the library call, and the
            // buffer is freed as soon as the call returns.
            uint nLen = Core.SLen(cString);
            void* cPtr = (void*)MemAlloc(nLen);
            if (cPtr == null) {
                Classmate_Function.Functions.ThrowOutOfMemoryError("GUI");
            }
            MemCopyString((IntPtr)cPtr, cString, nLen);
            pBMP = GetFunction<DIBCreateFromPtrFunction>((IntPtr)CAPaintFunctions.pDIBCreateFromPtr)(cPtr, nLen);
            MemFree((IntPtr)cPtr);
            return IsValid;
        }


        /// <summary>
        /// The LoadFromFile method.
        /// </summary>
        public virtual bool LoadFromFile(string cFile) {
            Destroy();
            if (Empty(cFile)) {
                return false;
            }
            void* cBuffer = (void*)StringAlloc(cFile);
            if (cBuffer == null) {
                Classmate_Function.Functions.ThrowOutOfMemoryError("GUI");
            }
            // StringAlloc gives the library a zero-terminated copy of the name, which is freed
            // right after the call.
            pBMP = GetFunction<DIBCreateFromFileFunction>((IntPtr)CAPaintFunctions.pDIBCreateFromFile)(cBuffer);
            MemFree((IntPtr)cBuffer);
            return IsValid;
        }


        /// <summary>
        /// The LoadFromOpenFile method.
        /// </summary>
        public virtual bool LoadFromOpenFile(void* hFile) {
            Destroy();
            int nHeaderSize = sizeof(VO._WINBITMAPFILEHEADER);
            //Read FileHeader
            VO._WINBITMAPFILEHEADER sFileHeader;
            // The file header is read and then the position is moved back by its size, so the
            // later read starts at the same offset and includes the header. A short first read
            // returns without moving the position back.
            if (FRead3((IntPtr)hFile, (IntPtr)(&sFileHeader), (uint)nHeaderSize) != nHeaderSize) {
                return false;
            }
            //Reset Readpos
            FSeek((IntPtr)hFile, -nHeaderSize, 1);
            //Is it a Bitmap File
            if (sFileHeader.bfType != 0x4D42) {
                return false;
            }
            //Alloc size for Image
            nHeaderSize = (int)sFileHeader.bfSize;
            byte* cPtr = (byte*)(void*)MemAlloc((uint)nHeaderSize);
            if (cPtr == null) {
                Classmate_Function.Functions.ThrowOutOfMemoryError("GUI");
            }
            //Read Image
            if (FRead3((IntPtr)hFile, (IntPtr)cPtr, (uint)nHeaderSize) != nHeaderSize) {
                MemFree((IntPtr)cPtr);
                return false;
            }
            pBMP = GetFunction<DIBCreateFromPtrFunction>((IntPtr)CAPaintFunctions.pDIBCreateFromPtr)(cPtr, (uint)nHeaderSize);
            MemFree((IntPtr)cPtr);
            return IsValid;

        }


        /// <summary>
        /// The LoadFromResource method.
        /// </summary>
        public virtual bool LoadFromResource(cResourceID oResourceID) {
            Destroy();
            // Each failed lookup, load or lock returns false and leaves the image empty.
            void* hResource = Win32.FindResource(oResourceID.HInstance, new __Psz((IntPtr)oResourceID.Address), new __Psz((IntPtr)Win32.RT_BITMAP));
            if (hResource == null) {
                return false;
            }
            void* hObject = Win32.LoadResource(oResourceID.HInstance, hResource);
            if (hObject == null) {
                return false;
            }
            void* hImage = Win32.LockResource(hObject);
            if (hImage == null) {
                return false;
            }
            uint nHeaderSize = Win32.SizeofResource(oResourceID.HInstance, hResource);
            // Bitmap resources hold the info header and pixel data but no file header, so a file
            // header is placed in front of the resource bytes. This lets the library read the
            // buffer as a bitmap file image.
            uint nFileHeaderSize = (uint)sizeof(VO._WINBITMAPFILEHEADER);
            //Alloc size for Image
            byte* cPtr = (byte*)(void*)MemAlloc(nHeaderSize + nFileHeaderSize);
            if (cPtr == null) {
                Classmate_Function.Functions.ThrowOutOfMemoryError("GUI");
            }
            VO._WINBITMAPFILEHEADER* sBitmapHeader = (VO._WINBITMAPFILEHEADER*)cPtr;
            //Fill in the Header
            sBitmapHeader->bfType = 0x4D42;
            sBitmapHeader->bfSize = nHeaderSize + nFileHeaderSize;
            sBitmapHeader->bfReserved1 = 0;
            sBitmapHeader->bfReserved2 = 0;
            sBitmapHeader->bfOffBits = nFileHeaderSize;
            //Copy Image
            MemCopy((IntPtr)(cPtr + nFileHeaderSize), (IntPtr)hImage, nHeaderSize);
            //Create bitmap
            pBMP = GetFunction<DIBCreateFromPtrFunction>((IntPtr)CAPaintFunctions.pDIBCreateFromPtr)(cPtr, sBitmapHeader->bfSize);
            //Free memory
            MemFree((IntPtr)cPtr);
            return IsValid;
        }


        /// <summary>
        /// The Write2File method.
        /// </summary>
        public virtual bool Write2File(string cFile) {
            // Success is judged by the library's last error being zero after the save.
            if (pBMP == null) {
                return false;
            }
            void* cBuffer = (void*)StringAlloc(cFile);
            if (cBuffer == null) {
                Classmate_Function.Functions.ThrowOutOfMemoryError("GUI");
            }
            GetFunction<DIBSaveAsFunction>((IntPtr)CAPaintFunctions.pDIBSaveas)(pBMP, cBuffer);
            MemFree((IntPtr)cBuffer);
            return (GetFunction<CAPaintLastErrorFunction>((IntPtr)CAPaintFunctions.pCAPaintLastError)() == 0);
        }


        /// <summary>
        /// The Write2OpenFile method.
        /// </summary>
        public virtual bool Write2OpenFile(void* hFile) {
            // The image is written to a temporary file, which is then copied into hFile in
            // 32000-byte chunks starting at hFile's current position. The result is true only if
            // the temporary file opened and no chunk failed. A zero-length read before end of
            // file, or a short write, stops the copy with false. The buffer is freed and the
            // temporary file is deleted on every path after the buffer allocation.
            if (hFile == null || pBMP == null) {
                return false;
            }
            void* cBuffer = (void*)MemAlloc(32000u);
            if (cBuffer == null) {
                Classmate_Function.Functions.ThrowOutOfMemoryError("cImage:Write2OpenFile");
            }
            bool lOk = false;
            string cFile = Classmate_Function.Functions.cmGetTempFileName("", "");
            if (Write2File(cFile)) {
                IntPtr hTempFile;
                if ((hTempFile = Core.FOpen2(cFile, 0u /* FO_READ */)) != Core.F_ERROR) {
                    lOk = true;
                    while (!Core.FEof(hTempFile)) {
                        uint nOut = FRead3(hTempFile, (IntPtr)cBuffer, 32000u);
                        if (nOut == 0 && !Core.FEof(hTempFile)) {
                            lOk = false;
                            break;
                        }
                        if (FWrite3((IntPtr)hFile, (IntPtr)cBuffer, nOut) != nOut) {
                            lOk = false;
                            break;
                        }

                    }
                    Core.FClose(hTempFile);
                }
            }
            MemFree((IntPtr)cBuffer);
            Classmate_Function.Functions.cmDeleteFile(cFile);
            return lOk;

        }



    }


}
