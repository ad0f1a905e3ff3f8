// Stand-in for the X# runtime's PSZ type (XSharp.__Psz): a pointer to a zero-terminated ANSI
// string; unmanaged (one IntPtr), as it is a field of Windows structures.
using System;

namespace XSharp
{
	/// <summary>
	/// X# PSZ: the address of a zero-terminated ANSI string.
	/// </summary>
	public unsafe struct __Psz
	{
		internal readonly IntPtr pAddress;

		public __Psz(IntPtr p)
		{
			this.pAddress = p;
		}

		public static implicit operator __Psz(byte* p) => new __Psz((IntPtr)p);
		public static implicit operator byte*(__Psz p) => (byte*)p.pAddress;
		public static implicit operator IntPtr(__Psz p) => p.pAddress;
		public static implicit operator void*(__Psz p) => (void*)p.pAddress;

		/// <summary>The address narrowed to 32 bits (arena strings lie below 2 GB).</summary>
		public static explicit operator uint(__Psz p) => unchecked((uint)(long)p.pAddress);
	}
}
