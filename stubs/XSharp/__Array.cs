// Stand-in for the X# runtime's ARRAY type (XSharp.__Array): a growable list of usuals. X# code
// numbers elements from 1; the C# indexer is zero-based (index 0 is X# element 1).
using System;
using System.Collections.Generic;

namespace XSharp
{
	/// <summary>
	/// X# ARRAY; multi-dimensional arrays are arrays of arrays.
	/// </summary>
	public class __Array
	{
		internal readonly List<__Usual> aItems;

		internal __Array(int nLength)
		{
			aItems = new List<__Usual>(nLength);
			for (int i = 0; i < nLength; i++)
				aItems.Add(__Usual._NIL);
		}

		/// <summary>Element i (zero-based; X# element i + 1).</summary>
		public __Usual this[int i]
		{
			get { return aItems[i]; }
			set { aItems[i] = value; }
		}

		/// <summary>Element j of the sub-array at element i (both zero-based).</summary>
		public __Usual this[int i, int j]
		{
			get
			{
				if (!(aItems[i].RefValue is __Array aRow))
					throw new InvalidOperationException("Element " + (i + 1) + " is not an array.");
				return aRow[j];
			}
		}

		/// <summary>
		/// A new array of NIL with the given dimensions: ArrayNew(3, 2) holds 3 arrays of 2 NILs.
		/// No dimensions or a first dimension of 0 give an empty array.
		/// </summary>
		public static __Array __ArrayNew(params int[] dims)
		{
			int nLength = (dims == null || dims.Length == 0) ? 0 : Math.Max(0, dims[0]);
			var aNew = new __Array(nLength);
			if (dims != null && dims.Length > 1)
			{
				int[] aRest = new int[dims.Length - 1];
				Array.Copy(dims, 1, aRest, 0, aRest.Length);
				for (int i = 0; i < nLength; i++)
					aNew.aItems[i] = new __Usual(__ArrayNew(aRest));
			}
			return aNew;
		}
	}
}
