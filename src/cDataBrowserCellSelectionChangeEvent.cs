using XSharp;
using XSharp.Internal;

namespace Classmate
{
	/// <summary>
	/// Raised by a data browser when the current cell or the selection changes; the owner window
	/// receives it in its OnCellSelectionChange method (see cDataBrowser._FireEvent).
	/// </summary>
	public class cDataBrowserCellSelectionChangeEvent
	{
		/// <summary>
		/// The browser that raised the event.
		/// </summary>
		public cDataBrowser DataBrowser;

		[ClipperCallingConvention(new string[] { "oDataBrowser" })]
		public cDataBrowserCellSelectionChangeEvent(params __Usual[] args)
		{
			int nArgs = args != null ? args.Length : 0;
			DataBrowser = nArgs >= 1 ? __Usual.ToObject(args[0]) as cDataBrowser : null;
		}
	}
}
