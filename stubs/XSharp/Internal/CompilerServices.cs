// Stand-in for the X# runtime's XSharp.Internal.CompilerServices: the helpers the X# compiler
// calls to turn a string literal into a temporary PSZ and to release those PSZs afterwards.
using System;
using System.Collections.Generic;

namespace XSharp.Internal
{
	/// <summary>
	/// Temporary PSZ helpers.
	/// </summary>
	public static class CompilerServices
	{
		/// <summary>Copies s as a zero-terminated ANSI string into the arena and remembers it in pszList.</summary>
		public static IntPtr String2Psz(string s, List<IntPtr> pszList)
		{
			IntPtr p = XSharp.RT.Functions.StringAlloc(s);
			pszList?.Add(p);
			return p;
		}

		/// <summary>Frees every PSZ of pszList and empties it.</summary>
		public static void String2PszRelease(List<IntPtr> pszList)
		{
			if (pszList == null)
				return;
			foreach (IntPtr p in pszList)
				Arena.Free(p);
			pszList.Clear();
		}
	}
}
