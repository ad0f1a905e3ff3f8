using XSharp;
using XSharp.Internal;

namespace Classmate
{
	/// <summary>
	/// The print preview control of cPrintPreviewDialog and cPrintPreviewMDIChild: a custom control
	/// showing the pages of a cPrinter. Arguments as cCustomControl's, with the printer seventh:
	/// (oOwner, xID, oPoint, oDimension, cText, nStyle, oPrinter). A cPreviewToolBar on top calls
	/// the OnToolBar... methods; below it one page (two side by side in double page mode).
	/// </summary>
	public unsafe class cPreviewControl : cCustomControl
	{
		protected cPrinter oPrinter;
		// The page shown (the left one in double page mode).
		protected int nPageNo = 1;
		protected cPreviewPage[] aPages = new cPreviewPage[2];

		[ClipperCallingConvention(new string[] { "oOwner", "xID", "oPoint", "oDimension", "cText", "nStyle", "oPrinter" })]
		public cPreviewControl(params __Usual[] args) : base(_ControlArgs(args))
		{
			cPreviewToolBar oBar = new cPreviewToolBar();
			IntPtr* aAddBitmap = stackalloc IntPtr[2];
			if (args != null && args.Length >= 7)
				oPrinter = __Usual.ToObject(args[6]) as cPrinter;
			oBar.Create(this);
			oBar.AddToolbarItems();
			// TB_ADDBITMAP: the 75 images of the library's strip (bitmap 1000).
			aAddBitmap[0] = (IntPtr)Classmate_Gui.Functions.hCMGUIDLL;
			aAddBitmap[1] = (IntPtr)1000;
			oBar.SendMessage(0x0413, 75, aAddBitmap);
			ToolBar = oBar;
			aPages[0] = new cPreviewPage(this, 1, oPrinter);
			_ShowPages(1);
		}

		private static __Usual[] _ControlArgs(__Usual[] args)
		{
			if (args == null || args.Length <= 6)
			{
				return args;
			}
			__Usual[] aArgs = new __Usual[6];
			Array.Copy(args, aArgs, 6);
			return aArgs;
		}

		/// <summary>
		/// Shows page nPage (clamped to the recorded pages) and the next one in double page mode,
		/// fitted to the control, and puts the page numbers on the toolbar.
		/// </summary>
		protected void _ShowPages(int nPage)
		{
			cBoundingBox oCanvas = CanvasArea;
			int nCount = aPages[1] == null ? 1 : 2;
			int nWidth = oCanvas.Width / nCount;
			nPageNo = Math.Max(1, Math.Min(nPage, oPrinter.PageCount - nCount + 1));
			for (int i = 0; i < nCount; i++)
			{
				aPages[i].WindowArea = new cBoundingBox(oCanvas.Left + i * nWidth, oCanvas.Top, oCanvas.Left + (i + 1) * nWidth, oCanvas.Bottom);
				aPages[i].GetMetaPage(nPageNo + i);
				aPages[i].CalcPageSize();
				aPages[i].Repaint();
			}
			((cPreviewToolBar)oToolBar).SetPageNo(nPageNo, nPageNo + nCount - 1);
		}

		/// <summary>
		/// The toolbar takes the top, the pages share the rest.
		/// </summary>
		public override int OnSize(cSizeEvent oEvent)
		{
			int nResult = base.OnSize(oEvent);
			if (aPages[0] != null)
				_ShowPages(nPageNo);
			return nResult;
		}

		public virtual void OnToolBarPrint()
		{
			oPrinter.Print();
		}

		public virtual void OnToolBarFirstPage()
		{
			_ShowPages(1);
		}

		public virtual void OnToolBarPrevPage()
		{
			_ShowPages(nPageNo - (aPages[1] == null ? 1 : 2));
		}

		public virtual void OnToolBarNextPage()
		{
			_ShowPages(nPageNo + (aPages[1] == null ? 1 : 2));
		}

		public virtual void OnToolBarLastPage()
		{
			_ShowPages(oPrinter.PageCount);
		}

		/// <summary>
		/// Asks for a page number with cPrintGoPageDialog (modal) and shows that page when the
		/// dialog ends with 1.
		/// </summary>
		public virtual void OnToolBarGotoPage()
		{
			cPrintGoPageDialog oDialog = new cPrintGoPageDialog(this, __Usual._NIL);
			oDialog.Show(1);
			if (oDialog.Result == 1)
				_ShowPages(oDialog.PageNo);
		}

		public virtual void OnToolBarSinglePage()
		{
			if (aPages[1] != null)
			{
				aPages[1].Destroy();
				aPages[1] = null;
				_ShowPages(nPageNo);
			}
		}

		public virtual void OnToolBarDoublePage()
		{
			if (aPages[1] == null)
			{
				aPages[1] = new cPreviewPage(this, 2, oPrinter);
				_ShowPages(nPageNo);
			}
		}

		// The pages have no split bar to lock: the button does nothing.
		public virtual void OnToolBarSplitBarLock()
		{
		}

		/// <summary>
		/// Ends the preview: the printer drops its recorded pages. True when the control may close.
		/// </summary>
		public virtual bool Terminate()
		{
			return oPrinter.Terminate();
		}
	}
}
