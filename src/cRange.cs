namespace Classmate
{
	/// <summary>
	/// An inclusive range of integers, Min to Max (Min may exceed Max; nothing is swapped).
	/// </summary>
	public class cRange
	{
		protected int nMin;
		protected int nMax;

		public cRange(int nMin, int nMax)
		{
			this.nMin = nMin;
			this.nMax = nMax;
		}

		/// <summary>
		/// Takes Max as a usual, as Round(...) returns one; the usual is converted to an integer.
		/// </summary>
		public cRange(int nMin, XSharp.__Usual uMax)
		{
			this.nMin = nMin;
			this.nMax = (int)uMax;
		}

		public virtual int Min
		{
			get { return nMin; }
		}

		public virtual int Max
		{
			get { return nMax; }
		}
	}
}
