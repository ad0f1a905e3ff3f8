namespace Classmate
{
	/// <summary>
	/// A single-line edit for entries of a fixed form (the page number of cPrintGoPageDialog);
	/// the text is read through TextValue.
	/// </summary>
	public class cMaskedEdit : cSingleLineEdit
	{
		[XSharp.Internal.ClipperCallingConvention(new string[] { "oOwner", "xID", "oPoint", "oDimension", "cText", "nStyle", "nExStyle" })]
		public cMaskedEdit(params XSharp.__Usual[] args) : base(args)
		{
		}
	}
}
