// Stand-in for the X# runtime's USUAL type (XSharp.__Usual): a variant that holds NIL, a long,
// a float, a logic, a string, a symbol, a date, a pointer, an object, an array or a code block.
// A code block is any .NET Delegate held by the usual (see XSharp.RT.Functions.Eval).
using System;

namespace XSharp
{
	/// <summary>
	/// X# USUAL: one value of any X# type; default(__Usual) is NIL.
	/// </summary>
	public struct __Usual
	{
		/// <summary>The kinds of value a usual holds.</summary>
		internal enum eType : byte { Nil, Long, Float, Logic, String, Symbol, Date, Ptr, Object, Array, CodeBlock }

		// nLong holds Long, Logic (0/1), Symbol id, Date day number and Ptr address; oRef holds
		// String, Object, Array and CodeBlock (a Delegate).
		private readonly eType nType;
		private readonly long nLong;
		private readonly double nFloat;
		private readonly object oRef;

		/// <summary>The NIL value.</summary>
		public static readonly __Usual _NIL = default(__Usual);

		private __Usual(eType nType, long nLong, double nFloat, object oRef)
		{
			this.nType = nType;
			this.nLong = nLong;
			this.nFloat = nFloat;
			this.oRef = oRef;
		}

		/// <summary>
		/// Wraps an object by its runtime type: boxed numbers become numerics, a bool a logic,
		/// a string a string, an IntPtr or pointer a pointer, an __Array an array, a Delegate a
		/// code block, null and everything else an object.
		/// </summary>
		public unsafe __Usual(object o)
		{
			switch (o)
			{
				case null: this = new __Usual(eType.Object, 0, 0, null); break;
				case __Usual u: this = u; break;
				case int n: this = FromLong(n); break;
				case uint n: this = FromLong(n); break;
				case short n: this = FromLong(n); break;
				case ushort n: this = FromLong(n); break;
				case sbyte n: this = FromLong(n); break;
				case byte n: this = FromLong(n); break;
				case long n: this = FromLong(n); break;
				case ulong n: this = n <= long.MaxValue ? FromLong((long)n) : FromFloat(n); break;
				case char c: this = FromLong(c); break;
				case double d: this = FromFloat(d); break;
				case float f: this = FromFloat(f); break;
				case decimal m: this = FromFloat((double)m); break;
				case __Float f: this = f; break;
				case bool l: this = l; break;
				case string c: this = c; break;
				case __Symbol s: this = s; break;
				case __Date d: this = FromDate(d); break;
				case DateTime dt: this = FromDate(__Date.FromDateTime(dt)); break;
				case IntPtr p: this = FromPtr((long)p); break;
				case UIntPtr p: this = FromPtr((long)(ulong)p); break;
				case __Psz p: this = FromPtr((long)p.pAddress); break;
				case System.Reflection.Pointer p: this = FromPtr((long)System.Reflection.Pointer.Unbox(p)); break;
				case __Array a: this = new __Usual(eType.Array, 0, 0, a); break;
				case Delegate cb: this = new __Usual(eType.CodeBlock, 0, 0, cb); break;
				default: this = new __Usual(eType.Object, 0, 0, o); break;
			}
		}

		internal static __Usual FromLong(long n) => new __Usual(eType.Long, n, 0, null);
		internal static __Usual FromFloat(double d) => new __Usual(eType.Float, 0, d, null);
		internal static __Usual FromPtr(long p) => new __Usual(eType.Ptr, p, 0, null);
		internal static __Usual FromDate(__Date d) => new __Usual(eType.Date, d.nDay, 0, null);

		internal eType Type => nType;
		internal object RefValue => oRef;
		internal bool IsNumeric => nType == eType.Long || nType == eType.Float;

		/// <summary>The numeric value as a double (Long or Float); NIL is 0.</summary>
		internal double AsDouble()
		{
			switch (nType)
			{
				case eType.Nil: return 0;
				case eType.Long: return nLong;
				case eType.Float: return nFloat;
				case eType.Ptr: return nLong;
				default: throw ConversionError("numeric");
			}
		}

		/// <summary>An integer value (numeric truncated, pointer address); NIL is 0.</summary>
		internal long AsLong()
		{
			switch (nType)
			{
				case eType.Nil: return 0;
				case eType.Long: return nLong;
				case eType.Float: return (long)Math.Truncate(nFloat);
				case eType.Ptr: return nLong;
				default: throw ConversionError("integer");
			}
		}

		private InvalidCastException ConversionError(string cTarget)
		{
			return new InvalidCastException("Conversion error: a USUAL holding " + nType + " cannot be converted to " + cTarget + ".");
		}

		/// <summary>The held value as a .NET object (NIL gives null).</summary>
		public static object ToObject(__Usual u)
		{
			switch (u.nType)
			{
				case eType.Nil: return null;
				case eType.Long: return (u.nLong >= int.MinValue && u.nLong <= int.MaxValue) ? (object)(int)u.nLong : (object)u.nLong;
				case eType.Float: return u.nFloat;
				case eType.Logic: return u.nLong != 0;
				case eType.Symbol: return new __Symbol((int)u.nLong);
				case eType.Date: return new __Date((int)u.nLong);
				case eType.Ptr: return new IntPtr(u.nLong);
				default: return u.oRef;
			}
		}

		#region Conversions to __Usual
		public static implicit operator __Usual(int v) => FromLong(v);
		public static implicit operator __Usual(uint v) => FromLong(v);
		public static implicit operator __Usual(ushort v) => FromLong(v);
		public static implicit operator __Usual(double v) => FromFloat(v);
		public static implicit operator __Usual(bool v) => new __Usual(eType.Logic, v ? 1 : 0, 0, null);
		public static implicit operator __Usual(string v) => new __Usual(eType.String, 0, 0, v);
		public static implicit operator __Usual(IntPtr v) => FromPtr((long)v);
		public static implicit operator __Usual(__Float v) => FromFloat(v.nValue);
		public static implicit operator __Usual(__Symbol v) => new __Usual(eType.Symbol, v.nId, 0, null);
		#endregion

		#region Conversions from __Usual
		public static implicit operator int(__Usual u) => unchecked((int)u.AsLong());
		public static implicit operator uint(__Usual u) => unchecked((uint)u.AsLong());
		public static implicit operator ushort(__Usual u) => unchecked((ushort)u.AsLong());

		public static implicit operator IntPtr(__Usual u)
		{
			if (u.nType == eType.Float)
				throw u.ConversionError("PTR");
			return new IntPtr(u.AsLong());
		}

		public static unsafe implicit operator void*(__Usual u) => (void*)(IntPtr)u;

		public static implicit operator string(__Usual u)
		{
			switch (u.nType)
			{
				case eType.Nil: return "";
				case eType.String: return (string)u.oRef;
				case eType.Symbol: return new __Symbol((int)u.nLong);
				default: throw u.ConversionError("STRING");
			}
		}

		public static implicit operator bool(__Usual u)
		{
			switch (u.nType)
			{
				case eType.Nil: return false;
				case eType.Logic: return u.nLong != 0;
				default: throw u.ConversionError("LOGIC");
			}
		}

		public static implicit operator __Float(__Usual u)
		{
			if (u.nType == eType.Nil || u.IsNumeric)
				return u.AsDouble();
			throw u.ConversionError("FLOAT");
		}

		public static implicit operator __Symbol(__Usual u)
		{
			switch (u.nType)
			{
				case eType.Nil: return default(__Symbol);
				case eType.Symbol: return new __Symbol((int)u.nLong);
				case eType.String: return (__Symbol)(string)u.oRef;
				default: throw u.ConversionError("SYMBOL");
			}
		}
		#endregion

		#region Operators
		public static bool operator ==(__Usual a, __Usual b) => Equal(a, b);
		public static bool operator !=(__Usual a, __Usual b) => !Equal(a, b);
		public static bool operator >(__Usual a, __Usual b) => Compare(a, b) > 0;
		public static bool operator <(__Usual a, __Usual b) => Compare(a, b) < 0;
		public static bool operator >=(__Usual a, __Usual b) => Compare(a, b) >= 0;
		public static bool operator <=(__Usual a, __Usual b) => Compare(a, b) <= 0;

		/// <summary>Adds numbers (long + long stays long), joins strings, adds days to a date.</summary>
		public static __Usual operator +(__Usual a, __Usual b)
		{
			if (a.nType == eType.Long && b.nType == eType.Long)
				return FromLong(a.nLong + b.nLong);
			if (a.IsNumeric && b.IsNumeric)
				return FromFloat(a.AsDouble() + b.AsDouble());
			if (a.nType == eType.String && b.nType == eType.String)
				return (string)a.oRef + (string)b.oRef;
			if (a.nType == eType.Date && b.IsNumeric)
				return FromDate(new __Date((int)(a.nLong + (long)b.AsDouble())));
			if (a.IsNumeric && b.nType == eType.Date)
				return FromDate(new __Date((int)(b.nLong + (long)a.AsDouble())));
			throw new InvalidOperationException("Argument error: cannot add " + a.nType + " and " + b.nType + ".");
		}

		public static __Usual operator -(__Usual a)
		{
			if (a.nType == eType.Long)
				return FromLong(-a.nLong);
			if (a.nType == eType.Float)
				return FromFloat(-a.nFloat);
			throw new InvalidOperationException("Argument error: cannot negate " + a.nType + ".");
		}

		/// <summary>Numeric division: long / long stays long when exact, otherwise a float.</summary>
		public static __Usual operator /(__Usual a, __Usual b)
		{
			if (!a.IsNumeric || !b.IsNumeric)
				throw new InvalidOperationException("Argument error: cannot divide " + a.nType + " by " + b.nType + ".");
			if (b.AsDouble() == 0)
				throw new DivideByZeroException();
			if (a.nType == eType.Long && b.nType == eType.Long && a.nLong % b.nLong == 0)
				return FromLong(a.nLong / b.nLong);
			return FromFloat(a.AsDouble() / b.AsDouble());
		}
		#endregion

		/// <summary>X# equality: numbers by value, strings exactly, objects by reference.</summary>
		internal static bool Equal(__Usual a, __Usual b)
		{
			if (a.IsNumeric && b.IsNumeric)
				return (a.nType == eType.Long && b.nType == eType.Long) ? a.nLong == b.nLong : a.AsDouble() == b.AsDouble();
			if ((a.nType == eType.Ptr && (b.nType == eType.Ptr || b.nType == eType.Long)) || (a.nType == eType.Long && b.nType == eType.Ptr))
				return a.nLong == b.nLong;
			bool lNilA = a.nType == eType.Nil || (a.nType == eType.Object && a.oRef == null);
			bool lNilB = b.nType == eType.Nil || (b.nType == eType.Object && b.oRef == null);
			if (lNilA || lNilB)
				return lNilA && lNilB;
			if ((a.nType == eType.String || a.nType == eType.Symbol) && (b.nType == eType.String || b.nType == eType.Symbol))
				return string.Equals((string)a, (string)b, StringComparison.Ordinal);
			if (a.nType != b.nType)
				return false;
			switch (a.nType)
			{
				case eType.Logic:
				case eType.Date:
					return a.nLong == b.nLong;
				default:
					return ReferenceEquals(a.oRef, b.oRef) || (a.oRef != null && a.oRef.GetType().IsValueType && a.oRef.Equals(b.oRef));
			}
		}

		/// <summary>X# ordering of two values of comparable kinds (numbers, strings, dates, logics, pointers); null for other kinds.</summary>
		internal static int? Order(__Usual a, __Usual b)
		{
			if (a.nType == eType.Long && b.nType == eType.Long)
				return a.nLong.CompareTo(b.nLong);
			if (a.IsNumeric && b.IsNumeric)
				return a.AsDouble().CompareTo(b.AsDouble());
			if ((a.nType == eType.String || a.nType == eType.Symbol) && (b.nType == eType.String || b.nType == eType.Symbol))
				return string.CompareOrdinal((string)a, (string)b);
			if (a.nType == b.nType && (a.nType == eType.Date || a.nType == eType.Logic || a.nType == eType.Ptr || a.nType == eType.Nil))
				return a.nLong.CompareTo(b.nLong);
			return null;
		}

		private static int Compare(__Usual a, __Usual b)
		{
			return Order(a, b) ?? throw new InvalidOperationException("Argument error: cannot compare " + a.nType + " with " + b.nType + ".");
		}
	}
}
