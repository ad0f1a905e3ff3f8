using XSharp;
using XSharp.Internal;

namespace Classmate
{
	/// <summary>
	/// The print preview icon of the library's resources (icon "PREVIEWICON"); arguments, when
	/// given, are those of cIcon.
	/// </summary>
	public class cPreviewIcon : cIcon
	{
		[ClipperCallingConvention(new string[] { "xResourceID", "hHandle" })]
		public cPreviewIcon(params __Usual[] args) : base(_Args(args))
		{
		}

		private static __Usual[] _Args(__Usual[] args)
		{
			if (args != null && args.Length > 0)
			{
				return args;
			}
			return new __Usual[] { new __Usual((object)new cResourceID(new __Usual[] { (__Usual)"PREVIEWICON" })) };
		}
	}
}
