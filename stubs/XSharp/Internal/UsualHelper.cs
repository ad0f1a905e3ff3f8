// Stand-in for the X# runtime's late-bound helpers (code block evaluation, Send by reflection,
// argument conversion and the array sort), used by XSharp.RT.Functions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace XSharp.Internal
{
	/// <summary>
	/// Conversions of usuals to .NET parameter types, delegate calls and the ASort merge sort.
	/// </summary>
	internal static unsafe class UsualHelper
	{
		/// <summary>The value of u converted for a parameter of type t.</summary>
		internal static object ToType(__Usual u, Type t)
		{
			if (t.IsByRef)
				t = t.GetElementType();
			if (t == typeof(__Usual))
				return u;
			if (t == typeof(object))
				return __Usual.ToObject(u);
			if (t.IsPointer)
				return Pointer.Box((void*)(IntPtr)u, t);
			if (t.IsEnum)
				return Enum.ToObject(t, u.AsLong());
			if (t == typeof(int)) return (int)u;
			if (t == typeof(uint)) return (uint)u;
			if (t == typeof(ushort)) return (ushort)u;
			if (t == typeof(short)) return unchecked((short)u.AsLong());
			if (t == typeof(byte)) return unchecked((byte)u.AsLong());
			if (t == typeof(sbyte)) return unchecked((sbyte)u.AsLong());
			if (t == typeof(long)) return u.AsLong();
			if (t == typeof(ulong)) return unchecked((ulong)u.AsLong());
			if (t == typeof(double)) return u.AsDouble();
			if (t == typeof(float)) return (float)u.AsDouble();
			if (t == typeof(bool)) return (bool)u;
			if (t == typeof(string)) return (string)u;
			if (t == typeof(IntPtr)) return (IntPtr)u;
			if (t == typeof(__Float)) return (__Float)u;
			if (t == typeof(__Symbol)) return (__Symbol)u;
			object o = __Usual.ToObject(u);
			if (o == null || t.IsInstanceOfType(o))
				return o ?? (t.IsValueType ? Activator.CreateInstance(t) : null);
			return Convert.ChangeType(o, t);
		}

		/// <summary>
		/// Calls a code block. Typed shapes are called directly: Func&lt;__Usual[], __Usual&gt; gets the
		/// argument array, Func&lt;__Usual&gt;, Func&lt;__Usual, __Usual&gt; and Func&lt;__Usual, __Usual, __Usual&gt;
		/// get the first arguments (NIL when missing); any other delegate gets the arguments converted
		/// to its parameter types. A void result is NIL.
		/// </summary>
		internal static __Usual Eval(Delegate oBlock, __Usual[] args)
		{
			args = args ?? new __Usual[0];
			switch (oBlock)
			{
				case Func<__Usual[], __Usual> f: return f(args);
				case Func<__Usual> f: return f();
				case Func<__Usual, __Usual> f: return f(Arg(args, 0));
				case Func<__Usual, __Usual, __Usual> f: return f(Arg(args, 0), Arg(args, 1));
			}
			ParameterInfo[] aParams = oBlock.Method.GetParameters();
			// A closed static delegate's Method may list the bound first parameter; skip it.
			int nSkip = (oBlock.Target != null && oBlock.Method.IsStatic && aParams.Length > 0) ? 1 : 0;
			object[] aArgs = new object[aParams.Length - nSkip];
			for (int i = 0; i < aArgs.Length; i++)
				aArgs[i] = ToType(Arg(args, i), aParams[i + nSkip].ParameterType);
			return Call(oBlock.Method, () => oBlock.DynamicInvoke(aArgs));
		}

		/// <summary>Calls the public instance method cMethod (case-insensitive) of o with args converted to its parameters.</summary>
		internal static __Usual Send(object o, string cMethod, __Usual[] args)
		{
			if (o == null)
				throw new ArgumentNullException(nameof(o), "Send to a NULL_OBJECT.");
			args = args ?? new __Usual[0];
			MethodInfo oMethod = null;
			foreach (MethodInfo m in Methods(o, cMethod))
			{
				int nCount = m.GetParameters().Length;
				// An exact parameter count wins; otherwise the first method that takes them all.
				if (nCount == args.Length)
				{
					oMethod = m;
					break;
				}
				if (oMethod == null && (nCount > args.Length || IsParamArray(m)))
					oMethod = m;
			}
			if (oMethod == null)
				throw new MissingMethodException(o.GetType().Name, cMethod);
			ParameterInfo[] aParams = oMethod.GetParameters();
			object[] aArgs = new object[aParams.Length];
			for (int i = 0; i < aParams.Length; i++)
			{
				Type t = aParams[i].ParameterType;
				if (i == aParams.Length - 1 && IsParamArray(oMethod))
				{
					// The rest of the arguments form the params array.
					Type tElement = t.GetElementType();
					int nRest = Math.Max(0, args.Length - i);
					Array aRest = Array.CreateInstance(tElement, nRest);
					for (int j = 0; j < nRest; j++)
						aRest.SetValue(ToType(args[i + j], tElement), j);
					aArgs[i] = aRest;
				}
				else if (i < args.Length)
					aArgs[i] = ToType(args[i], t);
				else
					aArgs[i] = ToType(__Usual._NIL, t);
			}
			return Call(oMethod, () => oMethod.Invoke(o, aArgs));
		}

		/// <summary>The public instance methods of o named cMethod (case-insensitive).</summary>
		internal static IEnumerable<MethodInfo> Methods(object o, string cMethod) =>
			o.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => !m.IsSpecialName && string.Equals(m.Name, cMethod, StringComparison.OrdinalIgnoreCase));

		/// <summary>The result of a reflection call of m as a usual (void: NIL); the called code's exception is rethrown as it is.</summary>
		private static __Usual Call(MethodInfo m, Func<object> fCall)
		{
			object oResult;
			try
			{
				oResult = fCall();
			}
			catch (TargetInvocationException e) when (e.InnerException != null)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			return m.ReturnType == typeof(void) ? __Usual._NIL : new __Usual(oResult);
		}

		/// <summary>Stable merge sort of aItems[nStart .. nStart + nCount - 1]; fBefore(a, b) is true when a may come before b.</summary>
		internal static void Sort(List<__Usual> aItems, int nStart, int nCount, Func<__Usual, __Usual, bool> fBefore)
		{
			if (nCount < 2)
				return;
			__Usual[] aPart = aItems.GetRange(nStart, nCount).ToArray();
			__Usual[] aTemp = new __Usual[nCount];
			MergeSort(aPart, aTemp, 0, nCount, fBefore);
			for (int i = 0; i < nCount; i++)
				aItems[nStart + i] = aPart[i];
		}

		private static void MergeSort(__Usual[] a, __Usual[] aTemp, int nLow, int nHigh, Func<__Usual, __Usual, bool> fBefore)
		{
			if (nHigh - nLow < 2)
				return;
			int nMid = (nLow + nHigh) / 2;
			MergeSort(a, aTemp, nLow, nMid, fBefore);
			MergeSort(a, aTemp, nMid, nHigh, fBefore);
			int i = nLow, j = nMid, k = nLow;
			while (i < nMid && j < nHigh)
				aTemp[k++] = fBefore(a[i], a[j]) || !fBefore(a[j], a[i]) ? a[i++] : a[j++];
			while (i < nMid)
				aTemp[k++] = a[i++];
			while (j < nHigh)
				aTemp[k++] = a[j++];
			Array.Copy(aTemp, nLow, a, nLow, nHigh - nLow);
		}

		private static bool IsParamArray(MethodInfo m)
		{
			ParameterInfo[] aParams = m.GetParameters();
			return aParams.Length > 0 && aParams[aParams.Length - 1].IsDefined(typeof(ParamArrayAttribute), false);
		}

		private static __Usual Arg(__Usual[] args, int i) => i < args.Length ? args[i] : __Usual._NIL;
	}
}
