using XSharp;
using XSharp.Internal;
using static VOWin32APILibrary.Functions;

namespace Classmate
{
	/// <summary>
	/// A control with a text: by default a static text ("Static" class). TextValue and Caption are
	/// the window text.
	/// </summary>
	public class cTextControl : cControl
	{
		/// <summary>
		/// (oOwner, xID, oPoint, oDimension, cText, nStyle, nExStyle) as cControl._CreateControl
		/// takes them; no arguments: an object without a window.
		/// </summary>
		[ClipperCallingConvention(new string[] { "oOwner", "xID", "oPoint", "oDimension", "cText", "nStyle", "nExStyle" })]
		public cTextControl(params __Usual[] args) : base("Static", 0u, args)
		{
		}

		/// <summary>
		/// For subclasses: the control of Windows class cClassName with the class style nClassStyle.
		/// </summary>
		protected cTextControl(string cClassName, uint nClassStyle, __Usual[] args) : base(cClassName, nClassStyle, args)
		{
		}

		public virtual string TextValue
		{
			get { return _GetText(); }
			set { _SetText(value); }
		}

		public int TextLength
		{
			get { return SendMessage(WM_GETTEXTLENGTH, 0, 0); }
		}
	}
}
