// Stand-in for the X# runtime's XSharp.Core.Functions (the core, dialect-independent functions):
// character codes, words of a DWORD, string length, the time separator and opening/closing files
// (handles shared with XSharp.RT.Functions.FRead3/FWrite3/FSeek).
using System;
using System.IO;
using System.Text;
using XSharp.Internal;

namespace XSharp.Core
{
	/// <summary>
	/// X# core functions (the members the library calls).
	/// </summary>
	public static class Functions
	{
		/// <summary>The failure value of the file functions.</summary>
		public static readonly IntPtr F_ERROR = new IntPtr(-1);

		/// <summary>The ANSI code of the first character of c; 0 for an empty string.</summary>
		public static uint Asc(string c)
		{
			if (string.IsNullOrEmpty(c))
				return 0;
			return Encoding.Latin1.GetBytes(c.Substring(0, 1))[0];
		}

		/// <summary>The character of an ANSI code as a string.</summary>
		public static string Chr(uint dwCode)
		{
			return ((char)(dwCode & 0xFF)).ToString();
		}

		/// <summary>The time separator character (':').</summary>
		public static uint GetTimeSep()
		{
			return ':';
		}

		public static ushort HiWord(uint dw) => (ushort)(dw >> 16);
		public static ushort LoWord(uint dw) => (ushort)(dw & 0xFFFF);

		/// <summary>The length of c; 0 for null.</summary>
		public static uint SLen(string c) => c == null ? 0u : (uint)c.Length;

		/// <summary>
		/// Opens an existing file; the low bits of kMode are 0 read, 1 write, 2 read/write
		/// (FO_READ, FO_WRITE, FO_READWRITE). Returns a handle or F_ERROR.
		/// </summary>
		public static IntPtr FOpen2(string cFile, uint kMode)
		{
			FileAccess nAccess;
			switch (kMode & 3u)
			{
				case 0u: nAccess = FileAccess.Read; break;
				case 1u: nAccess = FileAccess.Write; break;
				case 2u: nAccess = FileAccess.ReadWrite; break;
				default: return F_ERROR;
			}
			try
			{
				return FileTable.Add(new FileStream(cFile, FileMode.Open, nAccess, FileShare.ReadWrite));
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
			{
				return F_ERROR;
			}
		}

		/// <summary>Closes a file handle; false for an unknown handle.</summary>
		public static bool FClose(IntPtr h)
		{
			FileStream oStream = FileTable.Remove(h);
			if (oStream == null)
				return false;
			oStream.Dispose();
			return true;
		}

		/// <summary>True when the file pointer is at (or past) the end of the file, or the handle is unknown.</summary>
		public static bool FEof(IntPtr h)
		{
			FileStream oStream = FileTable.Get(h);
			return oStream == null || oStream.Position >= oStream.Length;
		}
	}
}
