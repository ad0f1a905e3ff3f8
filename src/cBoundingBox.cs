using XSharp;
using XSharp.Internal;
using static XSharp.RT.Functions;

namespace Classmate
{
	/// <summary>
	/// A rectangle in pixels, Left/Top inclusive and Right/Bottom exclusive as a Windows RECT.
	/// Setting Width or Height moves Right or Bottom; Left and Top stay.
	/// </summary>
	public class cBoundingBox
	{
		protected int nLeft;
		protected int nTop;
		protected int nRight;
		protected int nBottom;

		/// <summary>
		/// No argument: an empty box at 0,0. (oPoint, oDimension): origin and size.
		/// (nLeft, nTop, nRight, nBottom): the four edges.
		/// </summary>
		[ClipperCallingConvention(new string[] { "uLeftOrPoint", "uTopOrDimension", "nRight", "nBottom" })]
		public cBoundingBox(params __Usual[] args)
		{
			int nArgs = args != null ? args.Length : 0;
			if (nArgs >= 2 && IsObject(args[0]))
			{
				cPoint oPoint = __Usual.ToObject(args[0]) as cPoint;
				cDimension oDimension = __Usual.ToObject(args[1]) as cDimension;
				if (oPoint != null)
				{
					nLeft = oPoint.X;
					nTop = oPoint.Y;
				}
				nRight = nLeft;
				nBottom = nTop;
				if (oDimension != null)
				{
					nRight = nLeft + oDimension.Width;
					nBottom = nTop + oDimension.Height;
				}
			}
			else if (nArgs >= 4)
			{
				nLeft = (int)args[0];
				nTop = (int)args[1];
				nRight = (int)args[2];
				nBottom = (int)args[3];
			}
		}

		public virtual int Left
		{
			get { return nLeft; }
			set { nLeft = value; }
		}

		public virtual int Top
		{
			get { return nTop; }
			set { nTop = value; }
		}

		public virtual int Right
		{
			get { return nRight; }
			set { nRight = value; }
		}

		public virtual int Bottom
		{
			get { return nBottom; }
			set { nBottom = value; }
		}

		public virtual int Width
		{
			get { return nRight - nLeft; }
			set { nRight = nLeft + value; }
		}

		public virtual int Height
		{
			get { return nBottom - nTop; }
			set { nBottom = nTop + value; }
		}

		public virtual cPoint Origin
		{
			get { return new cPoint(nLeft, nTop); }
		}

		public virtual cDimension Size
		{
			get { return new cDimension(nRight - nLeft, nBottom - nTop); }
		}

		/// <summary>
		/// Takes the edges from *sRect into this box.
		/// </summary>
		public virtual unsafe void GetRect(VO._winRECT* sRect)
		{
			nLeft = sRect->left;
			nTop = sRect->top;
			nRight = sRect->right;
			nBottom = sRect->bottom;
		}

		/// <summary>
		/// Writes the edges of this box into *sRect.
		/// </summary>
		public virtual unsafe void SetRect(VO._winRECT* sRect)
		{
			sRect->left = nLeft;
			sRect->top = nTop;
			sRect->right = nRight;
			sRect->bottom = nBottom;
		}

		/// <summary>
		/// True when the point lies inside: Left &lt;= X &lt; Right and Top &lt;= Y &lt; Bottom.
		/// </summary>
		public virtual bool PointInside(cPoint oPoint)
		{
			return oPoint != null && oPoint.X >= nLeft && oPoint.X < nRight && oPoint.Y >= nTop && oPoint.Y < nBottom;
		}

		public virtual void Set(int nLeft, int nTop, int nRight, int nBottom)
		{
			this.nLeft = nLeft;
			this.nTop = nTop;
			this.nRight = nRight;
			this.nBottom = nBottom;
		}
	}
}
