namespace Classmate
{
	/// <summary>
	/// A single-line edit for entries of a fixed form (the page number of cPrintGoPageDialog);
	/// the text is read through TextValue.
	/// </summary>
	public class cMaskedEdit : cSingleLineEdit
	{
		public cMaskedEdit()
		{
		}
	}
}
