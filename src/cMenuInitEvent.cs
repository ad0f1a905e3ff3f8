using XSharp;
using XSharp.Internal;

namespace Classmate
{
	/// <summary>
	/// WM_INITMENU: the menu bar or menu (wParam) is about to open; Menu is its cMenu, if known.
	/// </summary>
	public class cMenuInitEvent : cEvent
	{
		protected cMenu oMenu;

		/// <summary>
		/// Clipper form: (oEvent, oMenu).
		/// </summary>
		[ClipperCallingConvention(new string[] { "oEvent", "oMenu" })]
		public cMenuInitEvent(params __Usual[] args) : base(_EventArg(args))
		{
			if (args != null && args.Length >= 2)
			{
				oMenu = __Usual.ToObject(args[1]) as cMenu;
			}
		}

		public virtual cMenu Menu
		{
			get { return oMenu; }
		}
	}
}
