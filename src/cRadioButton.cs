/*
 * Creates an auto radio button on top of the check box class; Pressed only reads and writes the
 * inherited Checked state.
 */
using XSharp;

namespace Classmate
{
	#pragma warning disable 1591

	public class cRadioButton : cCheckBox
	{
		public cRadioButton(params __Usual[] args) : base("Button", VOWin32APILibrary.Functions.WS_TABSTOP | VOWin32APILibrary.Functions.BS_AUTORADIOBUTTON, args) { }
		public virtual bool Pressed
		{
			get { return this.Checked; }
			set
			{
				this.Checked = value;
			}
		}
	}

	#pragma warning restore 1591
}
