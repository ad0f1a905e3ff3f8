using XSharp;
using XSharp.Internal;

namespace Classmate
{
	/// <summary>
	/// A control was clicked (BN_CLICKED / BN_DOUBLECLICKED in WM_COMMAND); Control is the button.
	/// </summary>
	public class cControlClickEvent : cControlEvent
	{
		[ClipperCallingConvention(new string[] { "oEvent" })]
		public cControlClickEvent(params __Usual[] args) : base(_EventArg(args))
		{
		}
	}
}
