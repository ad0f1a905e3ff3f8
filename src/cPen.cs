using System;

using XSharp;

using static XSharp.RT.Functions;
using Win32 = VOWin32APILibrary.Functions;

namespace Classmate
{
    /// <summary>
    /// The cPen class.
    /// </summary>
    public unsafe class	cPen
    {
        protected void* hPen;
        /// <summary>
        /// The StockID instance variable.
        /// </summary>
        public int StockID;
        /// <summary>
        /// The Style instance variable.
        /// </summary>
        public int Style;
        /// <summary>
        /// The Thickness instance variable.
        /// </summary>
        public int Thickness;
        /// <summary>
        /// The RGBColor instance variable.
        /// </summary>
        public uint RGBColor;


        /// <summary>
        /// The Construction method.
        /// </summary>
        [XSharp.Internal.ClipperCallingConvention(new string[] { "xColor", "nStyle", "nThickness" })]
        public cPen(params __Usual[] args) {
            int nArgs = args != null ? args.Length : 0;
            __Usual xColor = nArgs >= 1 ? args[0] : __Usual._NIL;
            __Usual nStyle = nArgs >= 2 ? args[1] : __Usual._NIL;
            __Usual nThickness = nArgs >= 3 ? args[2] : __Usual._NIL;
            Default(ref nStyle, 0);
            Default(ref nThickness, 0);

            // A positive number is a stock object ID, and style and thickness are then ignored. A
            // cColor makes a custom pen marked by StockID -1. NIL, zero, negatives or anything
            // else give the black stock pen.
            if (IsNumeric(xColor) && xColor > 0) {
                StockID = (int)xColor;
            } else if (IsObject(xColor)) {
                cColor oColor = (cColor)__Usual.ToObject(xColor);
                StockID = -1;
                Style = (int)nStyle;
                Thickness = (int)nThickness;
                RGBColor = oColor.ColorRef;
            } else {
                StockID = 7 /* BLACK_PEN */;
            }

        }


        /// <summary>
        /// The Destruction method.
        /// </summary>
        ~cPen() {
            Destroy();

        }


        /// <summary>
        /// Delete the Internal Pen Handle.
        /// </summary>
        public virtual bool Destroy() {
            // Stock pens are never deleted. Only a pen created by Handle is freed, and then it is
            // cleared so Handle can create it again.
            if (StockID < 0 && hPen != null) {
                Win32.DeleteObject(hPen);
                hPen = null;
            }
            return true;
        }


        /// <summary>
        /// Retrieve the internal Handle of the Pen Object.
        /// </summary>
        public virtual void* Handle() {
            // The pen is created on the first call and cached. Later changes to Style, Thickness
            // or RGBColor have no effect until Destroy.
            if (hPen == null) {
                if (StockID < 0) {
                    hPen = Win32.CreatePen(Style, Thickness, RGBColor);
                } else {
                    hPen = Win32.GetStockObject(StockID);
                }
            }
            return hPen;

        }
    }
}
