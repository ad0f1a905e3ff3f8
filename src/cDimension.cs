using XSharp;

namespace Classmate
{
	/// <summary>
	/// A width and a height in pixels.
	/// </summary>
	public class cDimension
	{
		protected int nWidth;
		protected int nHeight;

		public cDimension(int nWidth, int nHeight)
		{
			this.nWidth = nWidth;
			this.nHeight = nHeight;
		}

		public virtual int Width
		{
			get { return nWidth; }
		}

		public virtual int Height
		{
			get { return nHeight; }
		}

		/// <summary>
		/// Wraps the object in a usual, as X# does for any object (C# cannot declare that for object).
		/// </summary>
		public static implicit operator __Usual(cDimension o)
		{
			return new __Usual(o);
		}
	}
}
