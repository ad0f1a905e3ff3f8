// Stand-in for the state Windows keeps behind user32 (window manager): the class, window, timer
// and message tables of the stand-in, and the pointer widening of conventions.md.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using VO;
using XSharp.Internal;

namespace VOWin32APILibrary
{
	/// <summary>The shape of a window procedure written in managed code inside the stand-in.</summary>
	internal unsafe delegate int __WndProcDelegate(void* hWnd, uint uMsg, uint wParam, int lParam);

	/// <summary>A registered window class.</summary>
	internal sealed unsafe class __WndClass
	{
		public string cName;
		public ushort nAtom;
		public void* pWndProc;
		public int nWndExtra;
	}

	/// <summary>Scroll bar state of a window bar (SB_HORZ/SB_VERT) or a SCROLLBAR control.</summary>
	internal sealed class __ScrollData
	{
		public int nMin;
		public int nMax = 100;
		public uint nPage;
		public int nPos;
		public uint nArrows;    // ESB_* disabled arrows
	}

	/// <summary>A window: everything the stand-in was told about it.</summary>
	internal sealed unsafe class __Wnd
	{
		public int nHandle;
		public __WndClass oClass;
		public string cText = "";
		public uint nStyle;
		public uint nExStyle;
		public uint nId;
		public void* hMenu;
		public __Wnd oParent;       // null for the desktop; the desktop for top-level windows
		public __Wnd oOwner;
		public readonly List<__Wnd> aChildren = new List<__Wnd>();   // z-order, top first
		// Window rectangle: relative to the parent's client area (screen for top-level windows).
		public int nX, nY, nCx, nCy;
		public int nRestX, nRestY, nRestCx, nRestCy;
		public bool lRestoreToZoomed;
		public void* pWndProc;
		public byte[] aExtra;
		public bool lDestroying;
		public readonly Dictionary<int, IntPtr> aProps = new Dictionary<int, IntPtr>();
		public __ScrollData oHScroll;
		public __ScrollData oVScroll;
		public bool lInvalid;
		public bool lPaintDue;
		public bool lErase;
		public bool lNcPaint;
		public _winRECT rcUpdate;
		public __Control oControl;  // state of a built-in control
		public bool lDestroyed;
		public bool lCreated;
		public int nSentCx = -1, nSentCy = -1, nSentX = int.MinValue, nSentY = int.MinValue;

		public void* Handle => (void*)(long)nHandle;
		public bool IsChild => (nStyle & Functions.WS_CHILD) != 0;
		public bool IsVisible => (nStyle & Functions.WS_VISIBLE) != 0;
		public bool IsZoomed => (nStyle & Functions.WS_MAXIMIZE) != 0;
		public bool IsIconic => (nStyle & Functions.WS_MINIMIZE) != 0;
	}

	/// <summary>A timer of SetTimer.</summary>
	internal sealed unsafe class __Timer
	{
		public void* hWnd;
		public uint nId;
		public uint nElapse;
		public void* pTimerProc;
		public long nDue;
	}

	/// <summary>A posted message waiting in the queue.</summary>
	internal unsafe struct __QueuedMsg
	{
		public void* hWnd;
		public uint nMsg;
		public uint wParam;
		public int lParam;
		public uint nTime;
	}

	public static unsafe partial class Functions
	{
		/// <summary>
		/// Widens a pointer that reached the stand-in as a 32-bit value: 0 is null, arena
		/// addresses and full 64-bit values stay, anything else is an address on this stack.
		/// </summary>
		public static void* __Ptr(long v)
		{
			if (v == 0)
				return null;
			ulong u = (v < 0 && v >= int.MinValue) ? (uint)(int)v : (ulong)v;
			if (u >= 0x100000000UL)
				return (void*)u;
			if (Arena.Contains((IntPtr)(long)u))
				return (void*)u;
			long nLocal = 0;
			return (void*)(((long)&nLocal & ~0xFFFFFFFFL) | (long)u);
		}

		// ---- tables ----
		internal static readonly Dictionary<long, __Wnd> __aWindows = new Dictionary<long, __Wnd>();
		internal static readonly List<__WndClass> __aClasses = new List<__WndClass>();
		internal static readonly Dictionary<string, ushort> __aAtoms = new Dictionary<string, ushort>(StringComparer.OrdinalIgnoreCase);
		internal static readonly Dictionary<IntPtr, __WndProcDelegate> __aManagedProcs = new Dictionary<IntPtr, __WndProcDelegate>();
		internal static int __nNextHandle = 0x101;
		internal static ushort __nNextAtom = 0xC000;
		internal static __Wnd __oDesktop = __NewDesktop();

		private static __Wnd __NewDesktop()
		{
			__Wnd w = new __Wnd();
			w.nHandle = 0x100;
			w.nStyle = (uint)(WS_VISIBLE | WS_CLIPCHILDREN) | WS_POPUP;
			w.nCx = 1024;
			w.nCy = 768;
			w.oClass = new __WndClass { cName = "#32769" };
			w.cText = "";
			w.lCreated = true;
			__aWindows[w.nHandle] = w;
			return w;
		}

		/// <summary>The window of a handle, or null when the handle is not a live window.</summary>
		internal static __Wnd __W(void* hWnd)
		{
			if (hWnd == null)
				return null;
			__Wnd w;
			if (__aWindows.TryGetValue((long)hWnd, out w) && !w.lDestroyed)
				return w;
			return null;
		}

		/// <summary>The handle of a window, or null.</summary>
		internal static void* __H(__Wnd w) => w == null ? null : w.Handle;

		/// <summary>Calls a window procedure through its pointer (managed procedures of the stand-in directly).</summary>
		internal static int __CallProc(void* pProc, void* hWnd, uint uMsg, uint wParam, int lParam)
		{
			if (pProc == null)
				return 0;
			__WndProcDelegate d;
			if (__aManagedProcs.TryGetValue((IntPtr)pProc, out d))
				return d(hWnd, uMsg, wParam, lParam);
			return ((delegate* unmanaged<void*, uint, uint, int, int>)pProc)(hWnd, uMsg, wParam, lParam);
		}

		/// <summary>Keeps a managed procedure alive and gives its function pointer.</summary>
		internal static void* __ProcPointer(__WndProcDelegate d)
		{
			IntPtr p = Marshal.GetFunctionPointerForDelegate(d);
			__aManagedProcs[p] = d;
			return (void*)p;
		}

		// ---- atoms (strings of classes, messages, properties) ----
		internal static ushort __AddAtom(string cName)
		{
			ushort n;
			if (__aAtoms.TryGetValue(cName, out n))
				return n;
			n = __nNextAtom++;
			__aAtoms[cName] = n;
			return n;
		}

		internal static ushort __FindAtom(string cName)
		{
			ushort n;
			return __aAtoms.TryGetValue(cName, out n) ? n : (ushort)0;
		}

		/// <summary>A string/atom parameter: values below 0x10000 are atoms (MAKEINTATOM), else an ANSI string.</summary>
		internal static bool __IsAtom(IntPtr p) => (ulong)(long)p < 0x10000UL;

		// ---- ANSI strings (Latin-1, one byte a character, read and allocated by the X# stand-in) ----
		internal static string __ReadString(IntPtr p) => XSharp.RT.Functions.Psz2String(new XSharp.__Psz(p));

		/// <summary>ANSI bytes: one byte a character (Latin-1), as the X# stand-in's StringAlloc writes them.</summary>
		internal static byte[] __Bytes(string c) => Encoding.Latin1.GetBytes(c ?? "");

		/// <summary>Copies c into the buffer p of nMax bytes (terminator included); returns the bytes copied.</summary>
		internal static int __WriteString(IntPtr p, string c, int nMax)
		{
			if (p == IntPtr.Zero || nMax <= 0)
				return 0;
			byte[] a = __Bytes(c);
			int n = Math.Min(a.Length, nMax - 1);
			Marshal.Copy(a, 0, p, n);
			((byte*)p)[n] = 0;
			return n;
		}

		/// <summary>A zero-terminated copy of c in the arena (free with Arena.Free).</summary>
		internal static IntPtr __ArenaString(string c) => XSharp.RT.Functions.StringAlloc(c);

		internal static int __LoWord(long n) => (int)(n & 0xFFFF);
		internal static int __HiWord(long n) => (int)((n >> 16) & 0xFFFF);
		internal static short __SLoWord(long n) => (short)(n & 0xFFFF);
		internal static short __SHiWord(long n) => (short)((n >> 16) & 0xFFFF);
		internal static uint __MakeLong(int nLow, int nHigh) => (uint)((nLow & 0xFFFF) | ((nHigh & 0xFFFF) << 16));
	}
}
