// Stand-in for the small Windows helpers of the VO SDK that belong to no other area (MAKELPARAM),
// and the ANSI string helpers of the GDI, resource and dialog parts of the stand-in.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace VOWin32APILibrary
{
	public static unsafe partial class Functions
	{
		public static int MAKELPARAM(ushort l, ushort h)
		{
			return (int)((uint)l | ((uint)h << 16));
		}

		/// <summary>The code page of ANSI strings: Latin-1, as the X# runtime's StringAlloc and Psz2String.</summary>
		private static Encoding oMiscAnsi => Encoding.Latin1;

		/// <summary>An ANSI string: zero-terminated (nLen &lt; 0) or nLen bytes; "" for null.</summary>
		internal static string MiscPszToString(IntPtr p, int nLen = -1)
		{
			if (p == IntPtr.Zero) {
				return "";
			}
			byte* pBytes = (byte*)p;
			if (nLen < 0) {
				nLen = 0;
				while (pBytes[nLen] != 0) {
					nLen++;
				}
			}
			return oMiscAnsi.GetString(pBytes, nLen);
		}

		internal static byte[] MiscAnsiBytes(string c)
		{
			return oMiscAnsi.GetBytes(c ?? "");
		}
	}
}
