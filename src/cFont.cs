/*
 * Keeps a LOGFONT in unmanaged memory and makes a GDI font from it on demand. Property setters
 * edit fields of that structure and set lChanged when a value changes. Handle then builds the font
 * with _CreateFont, or fetches a stock font when StockID is non-negative, and caches it in hFont.
 * A non-negative StockID marks a handle that must not be deleted, so _FreeResource and Destroy
 * delete only fonts created here. Point sizes convert to and from the logical height using the
 * device's vertical pixels per inch.
 */
using XSharp;
using System;
using System.Runtime.CompilerServices;
using static VOWin32APILibrary.Functions;
using static Classmate_Gui.Functions;
using static XSharp.RT.Functions;
using static Classmate_Function.Functions;


namespace Classmate {
	public partial class cFont {
		//--------------
		// Defines a font object

		protected unsafe void* hFont;
		/// <summary>
		/// sLogFont is allocated in the constructor and freed by Destroy, and every property
		/// dereferences it.
		/// </summary>
		protected unsafe VO._winLOGFONT* sLogFont;
		/// <summary>
		/// When set, the LOGFONT no longer matches hFont, and the next Handle call builds a new
		/// font.
		/// </summary>
		protected bool lChanged;
		/// <summary>
		/// A non-negative value is a stock font ID, and -1 means a font built from sLogFont.
		/// </summary>
		public int StockID;

		//--------------
		// Set/Get bold font attribute

		public virtual unsafe bool Bold{ 
			get {
				return  (( (*(sLogFont)).lfWeight ) == FW_BOLD );
			}
			set {
				// Bold and Light share lfWeight, so setting one replaces the other; clearing
				// either gives normal weight.
				uint nWeight = (uint)(value ? FW_BOLD : FW_NORMAL);
				if ( (*(this.sLogFont)).lfWeight != (int)nWeight ) {
					(*(sLogFont)).lfWeight = (int)nWeight;
					this.lChanged = true;
				}
			}
		}

		//--------------
		// Set/ Get charset attribute

		public virtual unsafe byte CharSet{ 
			get {
				return (*(sLogFont)).lfCharSet;
			}
			set {
				if (value != (*(sLogFont)).lfCharSet)
					this.lChanged = true;
				(*(sLogFont)).lfCharSet = value;
			}
		}

		//--------------
		// Set/ Get Escapement attribute

		public virtual unsafe int Escapement {
			get {
				return (*(sLogFont)).lfEscapement;
			}
			set {
				if (value != (*(sLogFont)).lfEscapement) 
					this.lChanged = true;
				(*(sLogFont)).lfEscapement = value;
			}
		}

		//--------------
		// Set/ Get Font family ( bits in fonts' pitchandfamily)

		public virtual unsafe byte Family {
			get {
				// The family sits in the upper six bits of lfPitchAndFamily and the pitch in the
				// lower two; 0xfc masks out the pitch.
				return (byte)((*(sLogFont)).lfPitchAndFamily & 0xfc);
			}
			set {
				uint nFamily = value;
				uint nPitchAndFamily = (*(sLogFont)).lfPitchAndFamily;
				// The current pitch bits are kept and the new value is ORed in unmasked, so any
				// low bits in it also change the pitch.
				nPitchAndFamily &= 0x03;
				nPitchAndFamily |= nFamily;
				if ( (*(sLogFont)).lfPitchAndFamily != (byte) nPitchAndFamily) {
					(*(sLogFont)).lfPitchAndFamily = (byte)nPitchAndFamily;
					this.lChanged = true;
				}
			}
		}

		//--------------
		// Set/ Get Font height

		public virtual unsafe int Height {
			get {
				return (*(sLogFont)).lfHeight;
			}
			set {
				if ( value != (*(sLogFont)).lfHeight )
					this.lChanged = true;
				(*(sLogFont)).lfHeight = value;
			}
		}

		//--------------
		// Read only access to stock font status

		public virtual bool IsStock{ 
			get {
				// A stock font counts as stock only until an attribute changes; after that, Handle
				// builds a new font from the edited LOGFONT.
				return (this.StockID >= 0 && !this.lChanged);
			}
		}

		//--------------
		// Set/Get Italic Attribute

		public virtual unsafe bool Italic {
			get {
				return ((*(sLogFont)).lfItalic) != 0;
			}
			set {
				// Italic, Strikethru and Underline store 0xFF for true and 0 for false, and the
				// getters treat any nonzero byte as true.
				uint nFlag = (uint)(value ? 0xFF : 0);
				if ( ((*(sLogFont)).lfItalic) != nFlag ) {
					this.sLogFont->lfItalic = (Byte)nFlag;
					this.lChanged = true;
				}
			}
		}

		//--------------
		// Set/Get light font attribute

		public virtual unsafe bool Light {
			get {
				return (((*(sLogFont)).lfWeight) == 300);
			}
			set {
				uint nWeight= (uint)(value ? 300 : FW_NORMAL);
				if ( ((*(sLogFont)).lfWeight ) !=  (int)nWeight ) {
					this.sLogFont->lfWeight = (int)nWeight;
					this.lChanged = true;
				}
			}
		}

		//--------------
		// Read only access to internal logfont structure

		public virtual unsafe void* LogFont{ 
			// _CopyAttributes reads another font's structure through this pointer.
			get {
				return (void*)this.sLogFont;
			}
		}

		//--------------
		// Set/Get Orientation attribute

		public virtual unsafe int Orientation {
			get {
				return (*(sLogFont)).lfOrientation;
			}
			set {
				if (value != (*(sLogFont)).lfOrientation)
					this.lChanged = true;
				(*(sLogFont)).lfOrientation = value;
			}
		}

		//--------------
		// Set/Get Pitch attribute

		public virtual unsafe byte Pitch {
			get {
				return (byte)( (*(sLogFont)).lfPitchAndFamily & 0x03);
			}
			set {
				// The family bits are kept and the new pitch is ORed into the low two bits.
				var temp = (byte)((*(sLogFont)).lfPitchAndFamily & 0xFc);
				temp |= value;
				if ( (*(sLogFont)).lfPitchAndFamily != temp ) {
					this.sLogFont->lfPitchAndFamily = temp;
					this.lChanged = true;
				}
			}
		}

		//--------------
		// Set/Get Strike thru attribute

		public virtual unsafe bool Strikethru {
			get {
				return (*(sLogFont)).lfStrikeOut != 0;
			}
			set {
				var nFlag = value ? 0xFF : 0;
				if ( (*(sLogFont)).lfStrikeOut != (byte) nFlag ) {
					this.sLogFont->lfStrikeOut = (Byte)nFlag;
					this.lChanged = true;
				}
			}
		}

		//--------------
		// Set/Get Underline attribute

		public virtual unsafe bool Underline {
			get {
				return (*(sLogFont)).lfUnderline != 0;
			}
			set {
				var nFlag = value ? 0xFF : 0;
				if ( (*(sLogFont)).lfUnderline != (byte)nFlag ) {
					this.sLogFont->lfUnderline =(Byte) nFlag;
					this.lChanged = true;
				}
			}
		}

		//--------------
		// Set/Get Font Width

		public virtual unsafe int Width {
			get {
				return (*(sLogFont)).lfWidth;
			}
			set {
				if ((*(sLogFont)).lfWidth != value)
					this.lChanged = true;
				(*(sLogFont)).lfWidth = value;
			}
		}


		#region Constructor & Destructor
		[XSharp.Internal.ClipperCallingConvention(new string[] { "nFont", "oSize", "cFace" })]
		public unsafe cFont(params __Usual[] b)
		{
			int nArgCount;
			if ( b == null)
				nArgCount = 0;
			else
				nArgCount = b.Length;
			var nStockFont = nArgCount >= 1 ? b[0] : __Usual._NIL;
			var oSize = nArgCount >= 2 ? b[1] : __Usual._NIL;
			var oName = nArgCount >= 3 ? b[2] : __Usual._NIL;
			// The LOGFONT is zeroed and then given defaults: a character height of 12 logical
			// units (negative lfHeight), normal weight and the ANSI charset.
			this.sLogFont =(VO._winLOGFONT*)(void*) MemAlloc( (uint)sizeof( VO._winLOGFONT));
			if ( this.sLogFont == null )
				ThrowOutOfMemoryError("GUI");
			MemClear( (IntPtr)this.sLogFont, (uint)sizeof( VO._winLOGFONT));
			(*(sLogFont)).lfHeight = -12;
			(*(sLogFont)).lfWeight = FW_NORMAL;
			(*(sLogFont)).lfCharSet = ANSI_CHARSET;
			(*(sLogFont)).lfOutPrecision = OUT_TT_PRECIS;
			(*(sLogFont)).lfClipPrecision = CLIP_DEFAULT_PRECIS;
			(*(sLogFont)).lfQuality = DEFAULT_QUALITY;
			// By default the font is custom and marked changed, so the first Handle call builds
			// it.
			this.StockID = -1;
			this.lChanged = true;
			// Only a positive number selects a stock font, and size and face are then ignored. A
			// zero falls through to the custom path.
			if ( IsNumeric(nStockFont) && nStockFont > 0 ) { 
				this.StockID = (int)nStockFont;
				this.lChanged = false;
			} else {
				if ( IsPtr(nStockFont) ) { 
					// A pointer is copied as a complete LOGFONT, and size and face are ignored.
					MemCopy( (IntPtr)this.sLogFont, (IntPtr)nStockFont, (uint)sizeof( VO._winLOGFONT));
				} else {
					// A numeric size is taken as points and converted with the screen's DPI. A
					// cDimension sets lfHeight and lfWidth directly in logical units.
					if ( IsNumeric(oSize) ) { 
						this.SetPointSize( (__Float)oSize, null);
					} else  { 
						if ( IsObject(oSize) ) { 
							(*sLogFont).lfHeight = ((cDimension) __Usual.ToObject(oSize)).Height;
							(*sLogFont).lfWidth = ((cDimension) __Usual.ToObject(oSize)).Width;
						}
					}// size
					if ( IsString(oName) ) { 
						this.FaceName = (string)oName;
					}
				}//logfont
			}//font
		}

		~cFont() { 
			this.Destroy();
		}
		#endregion

		public virtual unsafe bool _CopyAttributes( cFont oFromFont)
		{
		// The current handle is released before the structure is overwritten, so Handle must fetch
		// or build a new one.
		this._FreeResource();
		MemCopy( (IntPtr)this.sLogFont, (IntPtr)oFromFont.LogFont, (uint)sizeof( VO._winLOGFONT));
		// The source's StockID is copied. A stock source sets lChanged, so IsStock reports false
		// until Handle fetches the stock object.
		if ( (this.StockID = oFromFont.StockID) < 0 )
			this.lChanged = false;
		else
			this.lChanged = true;
		return true;
		}

		//------------------
		// Create the actual font
		public virtual unsafe bool _CreateFont() { 
			this._FreeResource();
			// StockID becomes -1 so the new handle counts as owned and is deleted later.
			this.hFont = VOWin32APILibrary.Functions.CreateFontIndirect(this.sLogFont);
			this.StockID = -1;
			this.lChanged = false;
			return (this.hFont != null);
		}

		//------------------
		// Free resources

		public virtual unsafe void _FreeResource() { 
			// Stock handles are never deleted; only the reference is dropped.
			if ( this.hFont != null && this.StockID < 0 )
				VOWin32APILibrary.Functions.DeleteObject( this.hFont);
			this.hFont = null;
		}

		//------------------
		// Get a stock font
		public virtual unsafe bool _GetStockFont( int nFont) { 
			this._FreeResource();
			this.hFont = VOWin32APILibrary.Functions.GetStockObject( nFont);
			this.StockID = nFont;
			this.lChanged = false;
			// The stock font's LOGFONT is read back into sLogFont, so the properties describe the
			// stock font.
			VOWin32APILibrary.Functions.GetObject( this.hFont, sizeof( VO._winLOGFONT),this.sLogFont);
			return (this.hFont != null);
		}

		public virtual unsafe bool Destroy() { 
			if ( this.hFont != null && this.StockID < 0 )
				VOWin32APILibrary.Functions.DeleteObject( this.hFont);
			if ( this.sLogFont != null )
				MemFree( (IntPtr)this.sLogFont);
			this.hFont = null;
			this.sLogFont = null;
			// These resets let a second Destroy, such as the finalizer after an explicit call,
			// delete and free nothing again.
			this.lChanged = true;
			this.StockID = -1;
			return true;
		}

		//--------------
		// Get the size of the font; returned as float

		public virtual unsafe __Float GetPointSize( void* hDC) { 
			void* hDCScreen;
			// With no DC, the screen DC is borrowed and then released before returning.
			if ( (IntPtr)(hDCScreen = hDC) == IntPtr.Zero )
				hDCScreen = VOWin32APILibrary.Functions.GetDC(null);
			void* hFontOld;
			var nYPixels = VOWin32APILibrary.Functions.GetDeviceCaps( hDCScreen, LOGPIXELSY);
			int nHeight;
			// A positive lfHeight is a cell height, so the font is selected via Handle, which may
			// build it, and the internal leading is subtracted. A negative lfHeight is already a
			// character height and is simply negated.
			if ( (nHeight = (*(sLogFont)).lfHeight) > 0 ) {
				hFontOld = VOWin32APILibrary.Functions.SelectObject( hDCScreen, this.Handle());
				VO._WINTEXTMETRIC tm;
				VOWin32APILibrary.Functions.GetTextMetrics( hDCScreen,&tm);
				VOWin32APILibrary.Functions.SelectObject( hDCScreen,hFontOld);
				nHeight = (*(sLogFont)).lfHeight - tm.tmInternalLeading;
			} else
				nHeight *= -1;
			// Points are pixels times 72 divided by pixels per inch; for example, lfHeight -16 at
			// 96 DPI gives 16*72/96 = 12.
			__Float nPointSize = (__Float)nHeight * (__Float)72.0 / (__Float)nYPixels;
			if ( hDC == null )
				VOWin32APILibrary.Functions.ReleaseDC( null, hDCScreen);
			return nPointSize;
		}

		public virtual unsafe void* Handle() { 
			// Without a handle, one is built or fetched according to StockID. With one, a pending
			// change rebuilds it, which also turns a stock font into a custom one.
			if ( this.hFont == null ) {
				if ( this.StockID < 0 )
					this._CreateFont();
				else
					this._GetStockFont( this.StockID);
			} else {
				if ( this.lChanged )
					_CreateFont();
			}
			return this.hFont;
		}

		//--------------
		// Set the size of the font; returns same

		public virtual unsafe __Float SetPointSize( __Float nSize, void* hDC) { 
			// The sign is dropped, so -10 and 10 give the same height.
			nSize = (__Float)Abs((__Usual)nSize);
			void* hDCScreen;
			int nYPixels;
			if ( hDC == null ) {
				hDCScreen = VOWin32APILibrary.Functions.GetDC( null);
				nYPixels = VOWin32APILibrary.Functions.GetDeviceCaps( hDCScreen, LOGPIXELSY);
				VOWin32APILibrary.Functions.ReleaseDC( null, hDCScreen);
			} else
				nYPixels = VOWin32APILibrary.Functions.GetDeviceCaps( hDC, LOGPIXELSY);
			// This is the inverse of GetPointSize: 12 points at 96 DPI gives -round(12*96/72) =
			// -16, a negative character height.
			int nHeight = (int)(- Round( (__Usual)(nSize * (__Float)nYPixels / (__Float)72.0), 0));
			if ( (*(sLogFont)).lfHeight != nHeight ) {
				(*(sLogFont)).lfHeight = nHeight;
				this.lChanged = true;
			}
			return nSize;
		}//SetSize

	}//cFont
}
