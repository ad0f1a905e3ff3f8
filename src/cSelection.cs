namespace Classmate
{
	/// <summary>
	/// A selection from Start up to Finish (character or position indexes, zero-based).
	/// </summary>
	public class cSelection
	{
		protected int nStart;
		protected int nFinish;

		public cSelection(int nStart, int nFinish)
		{
			this.nStart = nStart;
			this.nFinish = nFinish;
		}

		public virtual int Start
		{
			get { return nStart; }
		}

		public virtual int Finish
		{
			get { return nFinish; }
			set { nFinish = value; }
		}
	}
}
