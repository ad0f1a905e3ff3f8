namespace Classmate
{
	/// <summary>
	/// The data a program hands to a cDataBrowser (cDataBrowser.Use): a list of records numbered
	/// from 1 with a current record. Skip follows the xBase rules the browsers rely on: skipping
	/// past the last record sets Eof and leaves the server on a phantom record after the last;
	/// skipping before the first sets Bof and leaves it on the first record. Any other move clears
	/// both flags.
	/// </summary>
	public abstract class cDataServer
	{
		/// <summary>
		/// The number of the current record (1-based).
		/// </summary>
		public abstract int RecNo { get; }

		/// <summary>
		/// True after a skip tried to move before the first record.
		/// </summary>
		public abstract bool Bof { get; }

		/// <summary>
		/// True after a skip moved past the last record (or when there are no records).
		/// </summary>
		public abstract bool Eof { get; }

		/// <summary>
		/// Moves nRecords forward (negative: backward) and returns true when the server moved.
		/// </summary>
		public abstract bool Skip(int nRecords);

		public abstract bool GoTop();

		public abstract bool GoBottom();

		/// <summary>
		/// Deletes the current record; a server that cannot delete keeps this default and returns
		/// false.
		/// </summary>
		public virtual bool Delete()
		{
			return false;
		}
	}
}
