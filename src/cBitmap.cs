/*
 * Wraps a GDI bitmap handle held in hBitmap. The constructor gets the handle in one of three ways:
 * from a pointer, from a file path, or from a resource. Size reads the bitmap's dimensions back
 * through GetObject. Draw copies the bitmap onto a device context through a temporary memory DC.
 * Destroy, which the finalizer also runs, deletes the handle; after that, Size returns null and
 * Draw returns false.
 */
using System;
using System.Runtime.CompilerServices;
using XSharp;
using static XSharp.RT.Functions;
using static VOWin32APILibrary.Functions;
using static Classmate_Function.Functions;
using static Classmate_Gui.Functions;

namespace Classmate {
	public class cBitmap {
		protected unsafe void* hBitmap;
		public virtual unsafe cDimension Size {
			get { 
				if (this.hBitmap == null)
					return null;
				VO._WINBITMAP bm;
				// GetObject fills bm with the bitmap header, and its width and height become the
				// cDimension.
				VOWin32APILibrary.Functions.GetObject(this.hBitmap, sizeof( VO._WINBITMAP), &bm);
				return new cDimension( bm.bmWidth, bm.bmHeight);
			}
		}

		#region Constructor & Destructor
		[XSharp.Internal.ClipperCallingConvention(new string[] { "xResourceID", "nLoadOption" })]
		public unsafe cBitmap(params __Usual[] b)
		{
			int nArgCount;
			if ( b == null)
				nArgCount = 0;
			else
				nArgCount = b.Length;
			var xResourceID = nArgCount >= 1 ? b[0] : __Usual._NIL;
			var nLoadOption = nArgCount >= 2 ? b[1] : __Usual._NIL;
			try {
				// Default turns a NIL load option into 0, so the uint cast below always has a
				// number.
				Default (ref nLoadOption, 0);
				uint uiLoadOption = (uint)nLoadOption;
				if ( IsPtr(xResourceID) ) { 
					// A pointer is taken as an existing bitmap handle, and from here on Destroy
					// deletes it.
					this.hBitmap = (void*)xResourceID;
				} else {
					if ( IsString(xResourceID) ) { 
						// A string is a file path. A NUL is appended before it is copied to
						// unmanaged memory for LoadImage, and the buffer is freed right after the
						// call.
						__Psz pszBitmapName = StringAlloc( (string)(xResourceID + "\x00"));
						// LR_LOADFROMFILE is always added, so the string is read as a file name
						// whatever load option was passed.
						this.hBitmap = VOWin32APILibrary.Functions.LoadImage( 0, pszBitmapName, IMAGE_BITMAP, 0, 0, uiLoadOption | LR_LOADFROMFILE);
						MemFree( (IntPtr)pszBitmapName);
					} else {
						cResourceID oResourceID;
						if ( IsObject(xResourceID) ) { 
							oResourceID = (cResourceID) __Usual.ToObject(xResourceID);
						} else {
							// Any other value, such as a numeric ID, is wrapped in a cResourceID,
							// which supplies the instance and name pointer for LoadImage.
							oResourceID = new cResourceID (xResourceID);
						}
						this.hBitmap = VOWin32APILibrary.Functions.LoadImage(oResourceID.HInstance, new __Psz((IntPtr)oResourceID.Address), IMAGE_BITMAP, 0, 0, uiLoadOption);
					}
				}
			}
			finally {
				// The defaulted option is written back only when the caller passed a second
				// argument; otherwise b has no slot for it.
				if ( 2 <= nArgCount )
					b[1] = nLoadOption;
			}
		}

		~cBitmap() { 
			this.Destroy();
		}
		#endregion
		public unsafe virtual bool Destroy() { 
			if ( this.hBitmap != null )
			VOWin32APILibrary.Functions.DeleteObject( this.hBitmap);
			// Clearing the handle lets the finalizer run Destroy again after an explicit call
			// without deleting anything twice.
			this.hBitmap = null;
			return true;
		}

		//--------------
		// Display a bitmap on the windows device context specified in hDC

		public unsafe virtual bool Draw( void* hDC, [XSharp.Internal.DefaultParameterValue( 0, 0)] int nX, [XSharp.Internal.DefaultParameterValue( 0, 0)] int nY, [XSharp.Internal.DefaultParameterValue( 0, 0)] int nWidth, [XSharp.Internal.DefaultParameterValue( 0, 0)] int nHeight, [XSharp.Internal.DefaultParameterValue( 0, 0)] int nStartCol, [XSharp.Internal.DefaultParameterValue( 0, 0)] int nStartRow) { 
			if ( this.hBitmap == null )
				return false;
			var oBitmapDim = this.Size;
			// A width of 0, or one wider than the bitmap, means the full width; for example, 500
			// on a 320-pixel bitmap copies 320.
			if ( nWidth == 0 || nWidth > oBitmapDim.Width )
				nWidth = oBitmapDim.Width;
			if ( nHeight == 0 || nHeight > oBitmapDim.Height )
				nHeight = oBitmapDim.Height;
			void* hSubDC = VOWin32APILibrary.Functions.CreateCompatibleDC(hDC);
			// The previous object is selected back before DeleteDC, so the memory DC is not
			// deleted with the bitmap still selected.
			var hOldBitmap = VOWin32APILibrary.Functions.SelectObject(hSubDC, hBitmap);
			VOWin32APILibrary.Functions.BitBlt(hDC, nX, nY, nWidth, nHeight, hSubDC, nStartCol, nStartRow, SRCCOPY);
			VOWin32APILibrary.Functions.SelectObject(hSubDC, hOldBitmap);
			VOWin32APILibrary.Functions.DeleteDC(hSubDC);
			return true;
		}

		public unsafe virtual void* Handle() { 
			return this.hBitmap;
		}
	}
}
