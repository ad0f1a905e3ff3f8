using XSharp;
using XSharp.Internal;
using static VOWin32APILibrary.Functions;

namespace Classmate
{
	/// <summary>
	/// A check box (BUTTON class, BS_AUTOCHECKBOX); Checked is its state. Clicks reach the owner's
	/// OnControlClick.
	/// </summary>
	public class cCheckBox : cTextControl
	{
		[ClipperCallingConvention(new string[] { "oOwner", "xID", "oPoint", "oDimension", "cText", "nStyle", "nExStyle" })]
		public cCheckBox(params __Usual[] args) : base("Button", BS_AUTOCHECKBOX | WS_TABSTOP, args)
		{
		}

		protected cCheckBox(string cClassName, uint nClassStyle, __Usual[] args) : base(cClassName, nClassStyle, args)
		{
		}

		public bool Checked
		{
			get { return SendMessage(BM_GETCHECK, 0, 0) == BST_CHECKED; }
			set { SendMessage(BM_SETCHECK, value ? BST_CHECKED : BST_UNCHECKED, 0); }
		}

		/// <summary>
		/// A click (BN_CLICKED, BN_DOUBLECLICKED) goes to the owner's OnControlClick, a focus change
		/// to its OnControlFocusChange.
		/// </summary>
		public override int _ProcessCommandMsg(cEvent oEvent)
		{
			uint nCode = (oEvent.wParam >> 16) & 0xFFFF;
			if (oParent == null)
			{
				return 0;
			}
			if (nCode == BN_CLICKED || nCode == BN_DOUBLECLICKED)
			{
				return oParent.OnControlClick(new cControlClickEvent(new __Usual[] { new __Usual(oEvent) }));
			}
			if (nCode == BN_SETFOCUS || nCode == BN_KILLFOCUS)
			{
				return oParent.OnControlFocusChange(new cControlFocusChangeEvent(oEvent, nCode == BN_SETFOCUS));
			}
			return base._ProcessCommandMsg(oEvent);
		}
	}
}
