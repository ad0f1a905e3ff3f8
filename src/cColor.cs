/*
 * Holds a colour as three channels, each kept in the range 0 to 255. ColorRef converts the
 * channels to and from a packed COLORREF. The constructor takes either three channel values or one
 * packed value.
 */
using XSharp;
using static XSharp.RT.Functions;
using static VOWin32APILibrary.Functions;
using static Classmate_Gui.Functions;

namespace Classmate {
	public class cColor {
		protected uint dwBlue;
		protected uint dwGreen;
		protected uint dwRed;

		public virtual uint Blue { 
			get {
				return this.dwBlue;
			}
			set {
				// Masking keeps only the low byte, so setting 300 stores 44.
				this.dwBlue = value & 255;
			}
		}

		public virtual uint ColorRef {
			get { 
				// RGB packs the three channels into one COLORREF value.
				return Classmate_Gui.Functions.RGB(this.dwRed,this.dwGreen,this.dwBlue);
			}
			set {
				// The setter splits a packed value back into its red, green and blue bytes.
				this.dwRed = VOWin32APILibrary.Functions.GetRValue(value);
				this.dwGreen = VOWin32APILibrary.Functions.GetGValue(value);
				this.dwBlue = VOWin32APILibrary.Functions.GetBValue(value);
			}
		}

		public virtual uint Green { 
			get {
				return this.dwGreen;
			}
			set {
				this.dwGreen = value & 255;
			}
		}

		public virtual uint Red { 
			get {
				return this.dwRed;
			}
			set {
				this.dwRed = value & 255;
			}
		}

		#region Constructor
		[XSharp.Internal.ClipperCallingConvention(new string[] { "nRed", "nGreen", "nBlue" })]
		public cColor(params __Usual[] b)
		{
			int nArgCount;
			if ( b == null)
				nArgCount = 0;
			else
				nArgCount = b.Length;
			var nRed = nArgCount >= 1 ? b[0] : __Usual._NIL;
			var nGreen = nArgCount >= 2 ? b[1] : __Usual._NIL;
			var nBlue = nArgCount >= 3 ? b[2] : __Usual._NIL;
			// With three arguments, each channel is set on its own. Without a third, a numeric
			// first argument is treated as a whole COLORREF. With neither, all channels stay 0.
			if ( IsNumeric(nBlue) ) { 
				this.Red = (uint) nRed;
				this.Green = (uint) nGreen;
				this.Blue = (uint) nBlue;
			} else {
				if ( IsNumeric(nRed) ) 
					this.ColorRef = (uint) nRed;
			}
		}
		#endregion
	} //cColor
}
