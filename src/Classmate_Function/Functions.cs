using System.Globalization;
using System.IO;
using System.Text;

namespace Classmate_Function
{
	/// <summary>
	/// General helpers: files, numbers and strings.
	/// </summary>
	public static class Functions
	{
		/// <summary>
		/// Deletes the file; false when it did not exist or could not be deleted.
		/// </summary>
		public static bool cmDeleteFile(string cFile)
		{
			try
			{
				if (string.IsNullOrEmpty(cFile) || !File.Exists(cFile))
				{
					return false;
				}
				File.Delete(cFile);
				return true;
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				return false;
			}
		}

		/// <summary>
		/// The whole file as a string, one character a byte (ANSI, Latin-1); "" when it cannot be read.
		/// </summary>
		public static string cmFileReadString(string cFile)
		{
			try
			{
				return Encoding.Latin1.GetString(File.ReadAllBytes(cFile));
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				return "";
			}
		}

		/// <summary>
		/// A name for a new file in the temporary folder: cPrefix, a number, then the extension
		/// cExt (with or without its dot); no file of that name exists yet.
		/// </summary>
		public static string cmGetTempFileName(string cPrefix, string cExt)
		{
			string cDir = Path.GetTempPath();
			string cDotExt = string.IsNullOrEmpty(cExt) ? "" : (cExt.StartsWith(".") ? cExt : "." + cExt);
			Random oRandom = new Random();
			string cFile;
			do
			{
				cFile = Path.Combine(cDir, (cPrefix ?? "") + oRandom.Next(0, 0x7FFFFFFF).ToString("X8", CultureInfo.InvariantCulture) + cDotExt);
			}
			while (File.Exists(cFile));
			return cFile;
		}

		/// <summary>
		/// Major version of the common controls: 6 (the stand-in's).
		/// </summary>
		public static int CommonControlMajorVersion()
		{
			return 6;
		}

		/// <summary>
		/// Minor version of the common controls: 0.
		/// </summary>
		public static int CommonControlMinorVersion()
		{
			return 0;
		}

		/// <summary>
		/// The number as text without padding, e.g. 12 -> "12", -3 -> "-3".
		/// </summary>
		public static string Int2Str(int n)
		{
			return n.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Throws an OutOfMemoryException that names cModule.
		/// </summary>
		public static void ThrowOutOfMemoryError(string cModule)
		{
			throw new OutOfMemoryException("Out of memory in " + cModule);
		}

		/// <summary>
		/// The string without leading and trailing blanks, in upper case ("" for null).
		/// </summary>
		public static string UpperTrim(string c)
		{
			return c == null ? "" : c.Trim().ToUpperInvariant();
		}
	}
}
