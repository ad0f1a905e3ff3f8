using XSharp;
using XSharp.Internal;
using static VOWin32APILibrary.Functions;

namespace Classmate
{
	/// <summary>
	/// WM_MENUSELECT: MenuID is the item id, or its position when IsPosition (MF_POPUP set in the
	/// flags, the high word of wParam); Menu is the cMenu the item belongs to (null for the system
	/// menu or an unknown menu).
	/// </summary>
	public class cMenuSelectEvent : cEvent
	{
		protected cMenu oMenu;

		/// <summary>
		/// Clipper form: (oEvent, oMenu).
		/// </summary>
		[ClipperCallingConvention(new string[] { "oEvent", "oMenu" })]
		public cMenuSelectEvent(params __Usual[] args) : base(_EventArg(args))
		{
			if (args != null && args.Length >= 2)
			{
				oMenu = __Usual.ToObject(args[1]) as cMenu;
			}
		}

		public virtual bool IsPosition
		{
			get { return (((wParam >> 16) & 0xFFFF) & MF_POPUP) != 0; }
		}

		public virtual cMenu Menu
		{
			get { return oMenu; }
		}

		public virtual uint MenuID
		{
			get { return wParam & 0xFFFF; }
		}
	}
}
