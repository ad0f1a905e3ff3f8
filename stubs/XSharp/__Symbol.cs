// Stand-in for the X# runtime's SYMBOL type (XSharp.__Symbol): an id into a process-wide table
// of upper-cased names, so the struct stays unmanaged (it is a field of structs used by pointer).
using System;
using System.Collections.Generic;

namespace XSharp
{
	/// <summary>
	/// X# SYMBOL: an upper-cased name kept as an int id; default(__Symbol) is the empty symbol.
	/// </summary>
	public struct __Symbol
	{
		private static readonly object oLock = new object();
		private static readonly List<string> aNames = new List<string> { "" };
		private static readonly Dictionary<string, int> aIds = new Dictionary<string, int>(StringComparer.Ordinal) { { "", 0 } };

		internal readonly int nId;

		internal __Symbol(int nId)
		{
			this.nId = nId;
		}

		/// <summary>The symbol of a name (upper-cased, as X# symbols are).</summary>
		public static implicit operator __Symbol(string s)
		{
			string cName = (s ?? "").ToUpperInvariant();
			lock (oLock)
			{
				if (!aIds.TryGetValue(cName, out int nId))
				{
					nId = aNames.Count;
					aNames.Add(cName);
					aIds.Add(cName, nId);
				}
				return new __Symbol(nId);
			}
		}

		public static implicit operator string(__Symbol s)
		{
			lock (oLock)
			{
				return (s.nId > 0 && s.nId < aNames.Count) ? aNames[s.nId] : "";
			}
		}
	}
}
