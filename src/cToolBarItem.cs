using XSharp;

namespace Classmate
{
	/// <summary>
	/// Describes one toolbar button for cToolbar.AddItem: the command id sent with WM_COMMAND
	/// (MenuID), the image in the toolbar's image strip, the TBSTATE_* state and TBSTYLE_* style
	/// (style 1 is a separator), caption, tool tip and the owner method a click calls.
	/// </summary>
	public class cToolBarItem
	{
		public int MenuID;
		public int ImageIndex;
		public int ButtonState;
		public int ButtonStyle;
		public string Caption;
		public string ToolTip;
		public __Symbol symCommand;

		public cToolBarItem()
		{
			Caption = "";
			ToolTip = "";
		}

		internal cToolBarItem _Copy()
		{
			return (cToolBarItem)MemberwiseClone();
		}
	}
}
