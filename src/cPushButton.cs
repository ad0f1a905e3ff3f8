/*
 * Wraps a standard Windows push button that can show a bitmap or an icon, and routes its
 * notification codes to the owner. A click or double-click sets Modified. It then calls the
 * owner's method named by InvokeMethod if the owner has one, and otherwise raises OnControlClick.
 * Set-focus and kill-focus go to OnControlFocusChange, and any other code goes to the owner's
 * default handling.
 */
using XSharp;

namespace Classmate
{
	#pragma warning disable 1591

	public class cPushButton : cTextControl
	{
		private const uint BS_ICON = 0x40;
		private const uint BS_BITMAP = 0x80;
		private const uint BM_SETIMAGE = 0xF7;
		private const int IMAGE_BITMAP = 0;
		private const int IMAGE_ICON = 1;
		private const uint BN_CLICKED = 0;
		private const uint BN_DOUBLECLICKED = 5;
		private const uint BN_SETFOCUS = 6;
		private const uint BN_KILLFOCUS = 7;

		protected object oImage;

		public cPushButton(params __Usual[] args) : base("Button", VOWin32APILibrary.Functions.WS_TABSTOP | VOWin32APILibrary.Functions.BS_PUSHBUTTON, args) { }
		public bool Modified = false;
		public __Symbol InvokeMethod;

		public virtual unsafe cBitmap Bitmap
		{
			set
			{
				cBitmap oTemp = value;
				// Clears both image styles before setting BS_BITMAP, so a button switched from an
				// icon never carries both styles at once.
				this.WindowStyle = (this.WindowStyle & ~(BS_BITMAP | BS_ICON)) | BS_BITMAP;
				oImage = oTemp;

				SendMessage(BM_SETIMAGE, IMAGE_BITMAP, oTemp.Handle());
			}
		}

		public virtual unsafe cIcon Icon
		{
			set
			{
				cIcon oTemp = value;
				this.WindowStyle = (this.WindowStyle & ~(BS_BITMAP | BS_ICON)) | BS_ICON;
				oImage = oTemp;

				SendMessage(BM_SETIMAGE, IMAGE_ICON, oTemp.Handle());
			}
		}

		public virtual object Image
		{
			get { return oImage; }
		}

		public override int _ProcessCommandMsg(cEvent oEvent)
		{
			// The button notification code arrives in the high word of wParam.
			uint nCode = XSharp.Core.Functions.HiWord(oEvent.wParam);
			if (nCode == BN_CLICKED || nCode == BN_DOUBLECLICKED)
			{
				Modified = true;
				if (XSharp.RT.Functions.IsMethod(oParent, (string)InvokeMethod))
				{
					XSharp.RT.Functions.Send(new __Usual(oParent), (__Usual)InvokeMethod, new __Usual[0]);
					return 0;
				}
				return oParent.OnControlClick(new cControlClickEvent(new __Usual[] { new __Usual(oEvent) }));
			}
			else if (nCode == BN_SETFOCUS || nCode == BN_KILLFOCUS)
			{
				return oParent.OnControlFocusChange(new cControlFocusChangeEvent(new __Usual[] { new __Usual(oEvent), (__Usual)(nCode == BN_SETFOCUS) }));
			}
			return oParent._Default(oEvent);
		}
	}

	#pragma warning restore 1591
}
