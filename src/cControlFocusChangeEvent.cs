using XSharp;
using XSharp.Internal;
using static VOWin32APILibrary.Functions;

namespace Classmate
{
	/// <summary>
	/// A control got or lost the focus (BN_SETFOCUS/BN_KILLFOCUS, EN_SETFOCUS/EN_KILLFOCUS ...).
	/// GotFocus is given by the creator, or else read from the notification code (BN_SETFOCUS,
	/// EN_SETFOCUS) or from WM_SETFOCUS.
	/// </summary>
	public class cControlFocusChangeEvent : cControlEvent
	{
		protected bool lGotFocus;

		public cControlFocusChangeEvent(cEvent oEvent, bool lGotFocus) : base(oEvent)
		{
			this.lGotFocus = lGotFocus;
		}

		/// <summary>
		/// Clipper form: (oEvent, lGotFocus); lGotFocus may be left out.
		/// </summary>
		[ClipperCallingConvention(new string[] { "oEvent", "lGotFocus" })]
		public cControlFocusChangeEvent(params __Usual[] args) : base(_EventArg(args))
		{
			if (args != null && args.Length >= 2 && XSharp.RT.Functions.IsLogic(args[1]))
			{
				lGotFocus = (bool)args[1];
			}
			else if (uMsg == WM_COMMAND)
			{
				uint nCode = (wParam >> 16) & 0xFFFF;
				lGotFocus = nCode == BN_SETFOCUS || nCode == EN_SETFOCUS;
			}
			else
			{
				lGotFocus = uMsg == WM_SETFOCUS;
			}
		}

		public virtual bool GotFocus
		{
			get { return lGotFocus; }
		}
	}
}
