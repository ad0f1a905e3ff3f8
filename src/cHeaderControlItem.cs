namespace Classmate
{
	/// <summary>
	/// One item (column heading) of a header control; base of cDataBrowserColumn.
	/// </summary>
	public class cHeaderControlItem
	{
		/// <summary>
		/// Shallow copy: reference fields are shared with the original.
		/// </summary>
		public virtual cHeaderControlItem Clone()
		{
			return (cHeaderControlItem)MemberwiseClone();
		}
	}
}
