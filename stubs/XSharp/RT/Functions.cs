// Stand-in for the X# runtime's XSharp.RT.Functions (the VO-compatible runtime functions): arrays,
// usual type tests, late-bound calls, dates, strings, rounding, native memory in the low arena and
// the file functions on the handles of XSharp.Core.Functions.FOpen2.
// A code block is a __Usual holding a Delegate, made with new __Usual((object)d) (see UsualHelper.Eval).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using XSharp.Internal;

namespace XSharp.RT
{
	/// <summary>
	/// X# runtime functions (the members the library calls).
	/// </summary>
	public static unsafe class Functions
	{
		#region Arrays

		/// <summary>Appends u to a and returns u.</summary>
		public static __Usual AAdd(__Array a, __Usual u)
		{
			a.aItems.Add(u);
			return u;
		}

		/// <summary>A deep copy of a (nested arrays are copied too).</summary>
		public static __Array AClone(__Array a)
		{
			if (a == null)
				return null;
			var aCopy = __Array.__ArrayNew(a.aItems.Count);
			for (int i = 0; i < a.aItems.Count; i++)
			{
				__Usual u = a.aItems[i];
				aCopy.aItems[i] = u.RefValue is __Array aSub && u.Type == __Usual.eType.Array ? new __Usual(AClone(aSub)) : u;
			}
			return aCopy;
		}

		/// <summary>Deletes element n (1-based), shifts the rest left and sets the last element to NIL; the length stays.</summary>
		public static __Array ADel(__Array a, uint n)
		{
			int nCount = a.aItems.Count;
			if (n >= 1 && n <= nCount)
			{
				a.aItems.RemoveAt((int)n - 1);
				a.aItems.Add(__Usual._NIL);
			}
			return a;
		}

		/// <summary>Inserts NIL at element n (1-based), shifting the rest right and dropping the last; the length stays.</summary>
		public static __Array AIns(__Array a, uint n)
		{
			int nCount = a.aItems.Count;
			if (n >= 1 && n <= nCount)
			{
				a.aItems.Insert((int)n - 1, __Usual._NIL);
				a.aItems.RemoveAt(nCount);
			}
			return a;
		}

		/// <summary>The number of elements.</summary>
		public static uint ALen(__Array a)
		{
			return a == null ? 0u : (uint)a.aItems.Count;
		}

		/// <summary>The 1-based position of the first element equal to u, or 0.</summary>
		public static uint AScan(__Array a, __Usual u)
		{
			for (int i = 0; i < a.aItems.Count; i++)
			{
				if (__Usual.Equal(a.aItems[i], u))
					return (uint)i + 1;
			}
			return 0;
		}

		/// <summary>Grows a with NIL elements or cuts it to n elements.</summary>
		public static __Array ASize(__Array a, uint n)
		{
			int nCount = a.aItems.Count;
			if (n < nCount)
				a.aItems.RemoveRange((int)n, nCount - (int)n);
			else
			{
				for (long i = nCount; i < n; i++)
					a.aItems.Add(__Usual._NIL);
			}
			return a;
		}

		/// <summary>
		/// Sorts a in place from nStart (NIL: 1) for nCount elements (NIL: to the end); cbOrder(x, y)
		/// returns true when x may come before y (NIL: ascending).
		/// </summary>
		public static __Array ASort(__Array a, __Usual nStart, __Usual nCount, __Usual cbOrder)
		{
			int nLength = a.aItems.Count;
			int nFirst = nStart.Type == __Usual.eType.Nil ? 1 : (int)nStart;
			if (nFirst < 1)
				nFirst = 1;
			if (nFirst > nLength)
				return a;
			int nNumber = nCount.Type == __Usual.eType.Nil ? nLength - nFirst + 1 : (int)nCount;
			nNumber = Math.Min(nNumber, nLength - nFirst + 1);
			Func<__Usual, __Usual, bool> fBefore;
			if (cbOrder.Type == __Usual.eType.CodeBlock)
				fBefore = (x, y) => (bool)Eval(cbOrder, x, y);
			else
				fBefore = (x, y) => (__Usual.Order(x, y) ?? ((int)x.Type).CompareTo((int)y.Type)) <= 0;  // other kinds by kind
			UsualHelper.Sort(a.aItems, nFirst - 1, nNumber, fBefore);
			return a;
		}

		#endregion

		#region Usual tests and late binding

		public static bool IsLogic(__Usual u) => u.Type == __Usual.eType.Logic;
		public static bool IsLong(__Usual u) => u.Type == __Usual.eType.Long;
		public static bool IsNumeric(__Usual u) => u.IsNumeric;
		public static bool IsObject(__Usual u) => u.Type == __Usual.eType.Object;
		public static bool IsPtr(__Usual u) => u.Type == __Usual.eType.Ptr;
		public static bool IsString(__Usual u) => u.Type == __Usual.eType.String;
		public static bool IsSymbol(__Usual u) => u.Type == __Usual.eType.Symbol;

		/// <summary>True for NIL and for a usual holding a null reference.</summary>
		public static bool IsNil(__Usual u)
		{
			return u.Type == __Usual.eType.Nil
				|| (u.RefValue == null && (u.Type == __Usual.eType.Object || u.Type == __Usual.eType.String || u.Type == __Usual.eType.Array || u.Type == __Usual.eType.CodeBlock));
		}

		/// <summary>Sets u to uDefault when u is NIL.</summary>
		public static void Default(ref __Usual u, __Usual uDefault)
		{
			if (u.Type == __Usual.eType.Nil)
				u = uDefault;
		}

		/// <summary>True when o's class or one of its base classes is named cClass (case-insensitive).</summary>
		public static bool IsInstanceOf(object o, string cClass)
		{
			for (Type t = o?.GetType(); t != null; t = t.BaseType)
			{
				if (string.Equals(t.Name, cClass, StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}

		/// <summary>True when o has a public instance method named cMethod (case-insensitive).</summary>
		public static bool IsMethod(object o, string cMethod)
		{
			return o != null && !string.IsNullOrEmpty(cMethod) && UsualHelper.Methods(o, cMethod).Any();
		}

		/// <summary>Calls the method named sym (a symbol or string) of the object in o with args.</summary>
		public static __Usual Send(__Usual o, __Usual sym, params __Usual[] args)
		{
			return UsualHelper.Send(__Usual.ToObject(o), (string)sym, args);
		}

		/// <summary>Evaluates the code block cb (a __Usual holding a Delegate) with args.</summary>
		public static __Usual Eval(__Usual cb, params __Usual[] args)
		{
			if (cb.Type != __Usual.eType.CodeBlock || cb.RefValue == null)
				throw new ArgumentException("Eval: the argument is not a code block.", nameof(cb));
			return UsualHelper.Eval((Delegate)cb.RefValue, args);
		}

		#endregion

		#region Numbers

		/// <summary>The absolute value, of the same numeric kind.</summary>
		public static __Usual Abs(__Usual n)
		{
			if (n.Type == __Usual.eType.Long)
				return __Usual.FromLong(Math.Abs(n.AsLong()));
			return __Usual.FromFloat(Math.Abs(n.AsDouble()));
		}

		/// <summary>The larger value, returned as it was passed.</summary>
		public static __Usual Max(__Usual a, __Usual b)
		{
			return a >= b ? a : b;
		}

		/// <summary>The smaller value, returned as it was passed.</summary>
		public static __Usual Min(__Usual a, __Usual b)
		{
			return a <= b ? a : b;
		}

		/// <summary>n rounded to nDec decimals (negative: to tens, hundreds, ...), halves away from zero; a float.</summary>
		public static __Usual Round(__Usual n, int nDec)
		{
			double v = n.AsDouble();
			double r;
			if (nDec >= 0)
				r = Math.Round(v, Math.Min(nDec, 15), MidpointRounding.AwayFromZero);
			else
			{
				double f = Math.Pow(10, -nDec);
				r = Math.Round(v / f, MidpointRounding.AwayFromZero) * f;
			}
			return __Usual.FromFloat(r);
		}

		/// <summary>The number at the start of c: "12abc" is 12, "3.5" the float 3.5, "" is 0.</summary>
		public static __Usual Val(string c)
		{
			if (c == null)
				return __Usual.FromLong(0);
			int i = 0;
			while (i < c.Length && (c[i] == ' ' || c[i] == '\t'))
				i++;
			int nFrom = i;
			if (i < c.Length && (c[i] == '+' || c[i] == '-'))
				i++;
			bool lDigits = false, lPoint = false;
			for (; i < c.Length; i++)
			{
				if (c[i] >= '0' && c[i] <= '9')
					lDigits = true;
				else if (c[i] == '.' && !lPoint)
					lPoint = true;
				else
					break;
			}
			if (!lDigits)
				return lPoint ? __Usual.FromFloat(0) : __Usual.FromLong(0);
			string cNumber = c.Substring(nFrom, i - nFrom);
			if (!lPoint && long.TryParse(cNumber, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long nValue))
				return __Usual.FromLong(nValue);
			return __Usual.FromFloat(double.Parse(cNumber, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture));
		}

		#endregion

		#region Dates

		/// <summary>The date of year, month and day; an invalid date gives the null date.</summary>
		public static __Date ConDate(uint y, uint m, uint d)
		{
			if (y < 1 || y > 9999 || m < 1 || m > 12 || d < 1 || d > DateTime.DaysInMonth((int)y, (int)m))
				return __Date.NullDate();
			return __Date.FromDateTime(new DateTime((int)y, (int)m, (int)d));
		}

		public static uint Day(__Date d) => d.IsNull ? 0u : (uint)d.ToDateTime().Day;
		public static uint Month(__Date d) => d.IsNull ? 0u : (uint)d.ToDateTime().Month;
		public static uint Year(__Date d) => d.IsNull ? 0u : (uint)d.ToDateTime().Year;

		#endregion

		#region Strings

		/// <summary>True for a null string and for one of only blanks, tabs, CR and LF.</summary>
		public static bool Empty(string c)
		{
			return c == null || c.Trim(' ', '\t', '\r', '\n').Length == 0;
		}

		/// <summary>
		/// u as a string (numbers converted) padded on the left with cFill to n characters, or its
		/// first n characters when it is longer.
		/// </summary>
		public static string PadL(__Usual u, int n, string cFill)
		{
			string c;
			switch (u.Type)
			{
				case __Usual.eType.Nil: c = "NIL"; break;
				case __Usual.eType.String:
				case __Usual.eType.Symbol: c = (string)u; break;
				case __Usual.eType.Long: c = u.AsLong().ToString(CultureInfo.InvariantCulture); break;
				case __Usual.eType.Float: c = u.AsDouble().ToString(CultureInfo.InvariantCulture); break;
				case __Usual.eType.Logic: c = (bool)u ? "T" : "F"; break;
				default: c = Convert.ToString(__Usual.ToObject(u), CultureInfo.InvariantCulture) ?? ""; break;
			}
			if (n <= 0)
				return "";
			if (c.Length >= n)
				return c.Substring(0, n);
			char cPad = string.IsNullOrEmpty(cFill) ? ' ' : cFill[0];
			return c.PadLeft(n, cPad);
		}

		/// <summary>
		/// nCount characters of c from nStart (1-based; 0 is 1, negative counts from the end); a start
		/// beyond the end gives "".
		/// </summary>
		public static string SubStr(string c, int nStart, int nCount)
		{
			if (c == null)
				return "";
			int nLength = c.Length;
			if (nStart < 0)
				nStart = Math.Max(1, nLength + nStart + 1);
			else if (nStart == 0)
				nStart = 1;
			if (nStart > nLength || nCount <= 0)
				return "";
			return c.Substring(nStart - 1, Math.Min(nCount, nLength - nStart + 1));
		}

		public static string Symbol2String(__Symbol s) => (string)s;

		#endregion

		#region Native memory (the low arena)

		/// <summary>A zeroed block of n bytes from the arena (below 2 GB), or IntPtr.Zero.</summary>
		public static IntPtr MemAlloc(uint n) => Arena.Alloc(n);

		/// <summary>Frees a block of MemAlloc/StringAlloc; 0 on success, 65535 for a pointer not from the arena.</summary>
		public static ushort MemFree(IntPtr p)
		{
			if (!Arena.Contains(p))
				return ushort.MaxValue;
			Arena.Free(p);
			return 0;
		}

		public static IntPtr MemClear(IntPtr p, uint n)
		{
			if (p != IntPtr.Zero)
				NativeMemory.Clear((void*)p, n);
			return p;
		}

		public static IntPtr MemSet(IntPtr p, byte b, uint n)
		{
			if (p != IntPtr.Zero)
				NativeMemory.Fill((void*)p, n, b);
			return p;
		}

		/// <summary>Copies n bytes from s to d (overlapping blocks allowed).</summary>
		public static IntPtr MemCopy(IntPtr d, IntPtr s, uint n)
		{
			if (d != IntPtr.Zero && s != IntPtr.Zero)
				Buffer.MemoryCopy((void*)s, (void*)d, n, n);
			return d;
		}

		/// <summary>Copies at most n ANSI bytes of s to d; no terminator is added.</summary>
		public static void MemCopyString(IntPtr d, string s, uint n)
		{
			if (d == IntPtr.Zero || string.IsNullOrEmpty(s))
				return;
			byte[] aBytes = Encoding.Latin1.GetBytes(s);
			int nCount = (int)Math.Min((uint)aBytes.Length, n);
			Marshal.Copy(aBytes, 0, d, nCount);
		}

		/// <summary>n ANSI bytes at p as a string.</summary>
		public static string Mem2String(IntPtr p, uint n)
		{
			if (p == IntPtr.Zero || n == 0)
				return "";
			return Encoding.Latin1.GetString((byte*)p, (int)n);
		}

		/// <summary>The zero-terminated ANSI string at p; a null PSZ gives "".</summary>
		public static string Psz2String(__Psz p)
		{
			byte* pChars = p;
			if (pChars == null)
				return "";
			int nLength = 0;
			while (pChars[nLength] != 0)
				nLength++;
			return Encoding.Latin1.GetString(pChars, nLength);
		}

		/// <summary>A zero-terminated ANSI (Latin-1) copy of c in the arena; free it with MemFree.</summary>
		public static __Psz StringAlloc(string c)
		{
			byte[] aBytes = Encoding.Latin1.GetBytes(c ?? "");
			IntPtr p = Arena.Alloc((uint)aBytes.Length + 1u);
			if (p != IntPtr.Zero)
				Marshal.Copy(aBytes, 0, p, aBytes.Length);
			return new __Psz(p);
		}

		#endregion

		#region Files (handles of XSharp.Core.Functions.FOpen2)

		/// <summary>Reads up to n bytes into buf; returns the number read (0 on error).</summary>
		public static uint FRead3(IntPtr h, IntPtr buf, uint n)
		{
			FileStream oStream = FileTable.Get(h);
			if (oStream == null || buf == IntPtr.Zero)
				return 0;
			try
			{
				var aBuffer = new Span<byte>((void*)buf, (int)n);
				int nTotal = 0;
				while (nTotal < aBuffer.Length)
				{
					int nRead = oStream.Read(aBuffer.Slice(nTotal));
					if (nRead <= 0)
						break;
					nTotal += nRead;
				}
				return (uint)nTotal;
			}
			catch (Exception e) when (e is IOException || e is NotSupportedException)
			{
				return 0;
			}
		}

		/// <summary>Writes n bytes from buf; returns the number written (0 on error).</summary>
		public static uint FWrite3(IntPtr h, IntPtr buf, uint n)
		{
			FileStream oStream = FileTable.Get(h);
			if (oStream == null || (buf == IntPtr.Zero && n != 0))
				return 0;
			try
			{
				oStream.Write(new ReadOnlySpan<byte>((void*)buf, (int)n));
				oStream.Flush();
				return n;
			}
			catch (Exception e) when (e is IOException || e is NotSupportedException)
			{
				return 0;
			}
		}

		/// <summary>Moves the file pointer (nOrigin 0 start, 1 current, 2 end); returns the new position or -1.</summary>
		public static int FSeek(IntPtr h, int nOffset, int nOrigin)
		{
			FileStream oStream = FileTable.Get(h);
			if (oStream == null || nOrigin < 0 || nOrigin > 2)
				return -1;
			try
			{
				return (int)oStream.Seek(nOffset, (SeekOrigin)nOrigin);
			}
			catch (IOException)
			{
				return -1;
			}
		}

		#endregion
	}
}
