using XSharp;
using XSharp.Internal;

namespace Classmate
{
	/// <summary>
	/// An animation control (common control SysAnimate32) that plays a silent AVI clip, such as the
	/// printer animation of cPrintMsgDialog. Created or bound (from a dialog template) as
	/// cControl._CreateControl describes.
	/// </summary>
	public class cAnimationControl : cControl
	{
		private const string ANIMATE_CLASS = "SysAnimate32";

		[ClipperCallingConvention(new string[] { "oOwner", "xID", "oPoint", "oDimension", "cText", "nStyle", "nExStyle" })]
		public cAnimationControl(params __Usual[] args) : base(ANIMATE_CLASS, 0u, args)
		{
		}
	}
}
