/*
 * Describes a brush either as a stock object ID or as a colour with an optional hatch style.
 * Handle creates the GDI brush on its first call and caches it. StockID is negative only for
 * brushes built here, and Destroy, also run by the finalizer, deletes only those.
 */
using XSharp;
using static Classmate_Gui.Functions;
using static XSharp.RT.Functions;
using static VOWin32APILibrary.Functions;
using System.Runtime.CompilerServices;

namespace Classmate {
	public class cBrush {
		protected unsafe void* hBrush;
		public int StockID;
		public uint RGBColor;
		public int Style;
	
		#region Constructor & Destructor
		[XSharp.Internal.ClipperCallingConventionAttribute(new string[] { "xColor", "nHatchStyle" })]
		public cBrush(params __Usual[] b)
		{
			int numArgs = b != null ?  b.Length : 0;
			var xColor = numArgs >= 1 ? b[0] : __Usual._NIL;
			var nHatchStyle = numArgs >= 2 ? b[1] : __Usual._NIL;
			// A non-negative number is a stock ID. A cColor gives a custom brush with StockID -1.
			// Anything else falls back to stock ID 0.
			if ( IsNumeric(xColor) && xColor >= 0 )
				this.StockID = (int) xColor;
			else if ( IsObject(xColor) ) { 
				this.StockID = -1;
				cColor oColor = (cColor) __Usual.ToObject(xColor);
				this.RGBColor = oColor.ColorRef;
				// A Style of -1 marks a solid brush, and a numeric hatch style gives a hatched
				// one.
				if ( IsNumeric(nHatchStyle) )
					this.Style = (int) nHatchStyle;
				else
					this.Style = -1;
			} else
				this.StockID = 0;
		}


		~cBrush() { 
			this.Destroy();
		}
		#endregion
		
		public unsafe virtual bool Destroy() { 
			if ( this.StockID < 0 && this.hBrush != null ) {
				VOWin32APILibrary.Functions.DeleteObject( this.hBrush);
				this.hBrush = null;
			}
			return true;
		}

		public unsafe virtual void* Handle() {
			// The handle is made once and then returned from the cache; a custom brush is rebuilt
			// only after Destroy has cleared it.
			if ( this.hBrush == null ) {
				if ( this.StockID < 0 ) {
					if ( this.Style == -1 )
						this.hBrush = VOWin32APILibrary.Functions.CreateSolidBrush(RGBColor);
					else
						this.hBrush = VOWin32APILibrary.Functions.CreateHatchBrush( this.Style, RGBColor);
				} else
					this.hBrush = VOWin32APILibrary.Functions.GetStockObject( this.StockID);
			}
			return this.hBrush;
		}
	}//cBrush
}
