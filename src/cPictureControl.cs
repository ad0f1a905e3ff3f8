using System;
using XSharp;

namespace Classmate
{
	#pragma warning disable 1591

	public class cPictureControl : cCustomControl
	{
		protected cImage oImage;
		/// <summary>
		/// sRect sets the drawing size. The image is drawn inset by 2 pixels on every side.
		/// </summary>
		protected VO._winRECT sRect;

		public bool Stretch = false;
		public bool RetainAspect = false;

		/// <summary>
		/// Creates the control as cCustomControl does; it paints its image into its client area.
		/// </summary>
		[XSharp.Internal.ClipperCallingConvention(new string[] { "oOwner", "xID", "oPoint", "oDimension" })]
		public unsafe cPictureControl(params __Usual[] args) : base(args)
		{
			VO._winRECT r;
			VOWin32APILibrary.Functions.GetClientRect((void*)hWnd, &r);
			sRect = r;
		}

		public virtual cImage Image
		{
			get { return oImage; }
			set { oImage = value; }
		}

		public override bool Destroy()
		{
			if (oImage != null)
			{
				oImage.Destroy();
				oImage = null;
			}
			return base.Destroy();
		}

		public override unsafe int OnPaint(cEvent oEvent)
		{
			VO._winPAINTSTRUCT ps;

			VOWin32APILibrary.Functions.BeginPaint((void*)hWnd, &ps);
			// Without an image nothing is drawn, and the paint cycle still ends.
			oImage?.Draw(ps.hdc, 2, 2, sRect.right - 4, sRect.bottom - 4, 0, 0, Stretch, RetainAspect);
			VOWin32APILibrary.Functions.EndPaint((void*)hWnd, &ps);
			return 0;
		}
	}

	#pragma warning restore 1591
}
