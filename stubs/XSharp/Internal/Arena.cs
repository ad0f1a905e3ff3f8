// Stand-in for the X# runtime's native heap (MemAlloc/StringAlloc) on a 64-bit host: one 256 MB
// block mapped by libc mmap below 2 GB, so a pointer from it survives the library's narrowing
// of pointers to int/uint. The Win32 stand-in allocates the structures it hands over here too.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace XSharp.Internal
{
	/// <summary>
	/// Low memory arena: zeroed, 16-byte aligned blocks, first fit with coalescing, thread-safe.
	/// </summary>
	public static unsafe class Arena
	{
		private const long ARENA_SIZE = 256L * 1024 * 1024;
		private const long ADDRESS_LIMIT = 0x80000000L;
		private const int PROT_READ = 1;
		private const int PROT_WRITE = 2;
		private const int MAP_PRIVATE = 0x02;
		private const int MAP_ANONYMOUS = 0x20;
		private const int MAP_FIXED_NOREPLACE = 0x100000;

		private static readonly object oLock = new object();
		private static readonly long nBase;
		// Free blocks by start address (start -> size) and used blocks (start -> size).
		private static readonly SortedList<long, long> aFree = new SortedList<long, long>();
		private static readonly Dictionary<long, long> aUsed = new Dictionary<long, long>();

		[DllImport("libc", SetLastError = true)]
		private static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);

		[DllImport("libc", SetLastError = true)]
		private static extern int munmap(IntPtr addr, UIntPtr length);

		static Arena()
		{
			long[] aHints = { 0x10000000L, 0x20000000L, 0x30000000L, 0x40000000L, 0x50000000L, 0x60000000L, 0x70000000L, 0x08000000L, 0x04000000L, 0x02000000L };
			foreach (long nHint in aHints)
			{
				IntPtr p = mmap(new IntPtr(nHint), new UIntPtr((ulong)ARENA_SIZE), PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE, -1, IntPtr.Zero);
				if (p == new IntPtr(-1) || p == IntPtr.Zero)
					continue;
				// Older kernels take MAP_FIXED_NOREPLACE as a plain hint and may map elsewhere.
				if ((long)p + ARENA_SIZE > ADDRESS_LIMIT)
				{
					munmap(p, new UIntPtr((ulong)ARENA_SIZE));
					continue;
				}
				nBase = (long)p;
				aFree.Add(nBase, ARENA_SIZE);
				return;
			}
			throw new OutOfMemoryException("The X# stand-in could not map its memory arena below 2 GB.");
		}

		/// <summary>A zeroed block of at least nBytes (16-byte aligned), or IntPtr.Zero when the arena is full.</summary>
		public static IntPtr Alloc(uint nBytes)
		{
			long nSize = Math.Max(16L, ((long)nBytes + 15L) & ~15L);
			lock (oLock)
			{
				for (int i = 0; i < aFree.Count; i++)
				{
					long nFreeSize = aFree.Values[i];
					if (nFreeSize < nSize)
						continue;
					long nStart = aFree.Keys[i];
					aFree.RemoveAt(i);
					if (nFreeSize > nSize)
						aFree.Add(nStart + nSize, nFreeSize - nSize);
					aUsed.Add(nStart, nSize);
					NativeMemory.Clear((void*)nStart, (nuint)nSize);
					return new IntPtr(nStart);
				}
			}
			return IntPtr.Zero;
		}

		/// <summary>Returns a block to the arena; IntPtr.Zero, foreign and already freed pointers are ignored.</summary>
		public static void Free(IntPtr p)
		{
			long nStart = (long)p;
			if (!Contains(p))
				return;
			lock (oLock)
			{
				if (!aUsed.Remove(nStart, out long nSize))
					return;
				// Merge with the free block that ends here and the one that starts right after.
				int nNext = FirstFreeAbove(nStart);
				if (nNext > 0)
				{
					long nPrevStart = aFree.Keys[nNext - 1];
					long nPrevSize = aFree.Values[nNext - 1];
					if (nPrevStart + nPrevSize == nStart)
					{
						aFree.RemoveAt(nNext - 1);
						nNext--;
						nStart = nPrevStart;
						nSize += nPrevSize;
					}
				}
				if (nNext < aFree.Count && aFree.Keys[nNext] == nStart + nSize)
				{
					nSize += aFree.Values[nNext];
					aFree.RemoveAt(nNext);
				}
				aFree.Add(nStart, nSize);
			}
		}

		/// <summary>True when p lies inside the arena.</summary>
		public static bool Contains(IntPtr p)
		{
			long n = (long)p;
			return nBase != 0 && n >= nBase && n < nBase + ARENA_SIZE;
		}

		/// <summary>Index of the first free block starting above nAddress (binary search).</summary>
		private static int FirstFreeAbove(long nAddress)
		{
			IList<long> aKeys = aFree.Keys;
			int nLow = 0, nHigh = aKeys.Count;
			while (nLow < nHigh)
			{
				int nMid = (nLow + nHigh) / 2;
				if (aKeys[nMid] <= nAddress)
					nLow = nMid + 1;
				else
					nHigh = nMid;
			}
			return nLow;
		}
	}
}
