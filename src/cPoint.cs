using XSharp;

namespace Classmate
{
	/// <summary>
	/// A point in pixels: X to the right, Y downwards (origin top-left, as Windows counts).
	/// </summary>
	public class cPoint
	{
		protected int nX;
		protected int nY;

		public cPoint(int nX, int nY)
		{
			this.nX = nX;
			this.nY = nY;
		}

		public virtual int X
		{
			get { return nX; }
		}

		public virtual int Y
		{
			get { return nY; }
		}

		/// <summary>
		/// Wraps the point in a usual (for the point argument of the control constructors), as X#
		/// does for any object.
		/// </summary>
		public static implicit operator __Usual(cPoint o)
		{
			return new __Usual(o);
		}
	}
}
