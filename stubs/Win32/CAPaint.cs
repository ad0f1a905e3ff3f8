// Stand-in for the CAPaint image DLL that cImage loads with LoadLibrary("CAPaint.dll") and reaches
// only through GetProcAddress: it reads and writes BMP files (real header parsing). Exports:
// DIBCreateFromFile, DIBCreateFromPtr, DIBGetInfo, DIBSaveAs, DIBDelete, CAPaintLastError,
// CAPaintLastErrorMsg (native entry points: [UnmanagedCallersOnly] methods). A DIB is one arena
// block: BITMAPINFOHEADER, colour table, bits; the DIB pointer is its BITMAPINFO, so a 32-bit
// narrowing of it (cImage.Draw) holds. Errors: 0 none, 1 file not found, 2 unknown file format,
// 3 cannot write the file, 4 not a DIB of this library.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using XSharp.Internal;

namespace VOWin32APILibrary
{
	internal static unsafe class CAPaint
	{
		private static readonly object oLock = new object();
		private static readonly string[] aMessages = { "No error", "File not found", "Unknown file format", "Cannot write file", "Invalid image" };
		private static readonly IntPtr[] aMessagePsz = new IntPtr[5];

		/// <summary>Live DIBs: header size, colour table size, bits size.</summary>
		private static readonly Dictionary<nint, (uint nHeader, uint nColors, uint nBits)> aDIBs = new Dictionary<nint, (uint, uint, uint)>();
		private static int nLastError;

		/// <summary>The address of an export, null for an unknown name (names compare case-insensitively).</summary>
		internal static void* Export(string cName)
		{
			switch (cName.ToUpperInvariant()) {
				case "DIBCREATEFROMFILE": return (delegate* unmanaged<void*, void*>)&DIBCreateFromFile;
				case "DIBCREATEFROMPTR": return (delegate* unmanaged<void*, uint, void*>)&DIBCreateFromPtr;
				case "DIBGETINFO": return (delegate* unmanaged<void*, void*>)&DIBGetInfo;
				case "DIBSAVEAS": return (delegate* unmanaged<void*, void*, void>)&DIBSaveAs;
				case "DIBDELETE": return (delegate* unmanaged<void*, void>)&DIBDelete;
				case "CAPAINTLASTERROR": return (delegate* unmanaged<int>)&CAPaintLastError;
				case "CAPAINTLASTERRORMSG": return (delegate* unmanaged<IntPtr>)&CAPaintLastErrorMsg;
			}
			return null;
		}

		/// <summary>Reads a BMP file (ANSI file name).</summary>
		[UnmanagedCallersOnly]
		private static void* DIBCreateFromFile(void* pszFileName)
		{
			try {
				string cFile = Functions.__ReadString((IntPtr)pszFileName);
				if (cFile.Length == 0 || !File.Exists(cFile)) {
					nLastError = 1;
					return null;
				}
				byte[] a = File.ReadAllBytes(cFile);
				fixed (byte* p = a) {
					return Create(p, (uint)a.Length);
				}
			}
			catch (Exception) {
				nLastError = 1;
				return null;
			}
		}

		/// <summary>Reads a BMP file image held in memory (file header included).</summary>
		[UnmanagedCallersOnly]
		private static void* DIBCreateFromPtr(void* pData, uint nSize)
		{
			try {
				if (pData == null) {
					nLastError = 2;
					return null;
				}
				return Create((byte*)pData, nSize);
			}
			catch (Exception) {
				nLastError = 2;
				return null;
			}
		}

		/// <summary>The DIB's BITMAPINFO (its header, then the colour table and the bits).</summary>
		[UnmanagedCallersOnly]
		private static void* DIBGetInfo(void* pDIB)
		{
			lock (oLock) {
				if (!aDIBs.ContainsKey((nint)pDIB)) {
					nLastError = 4;
					return null;
				}
			}
			return pDIB;
		}

		/// <summary>Writes the DIB as a BMP file: file header, info header, colour table, bits.</summary>
		[UnmanagedCallersOnly]
		private static void DIBSaveAs(void* pDIB, void* pszFileName)
		{
			try {
				(uint nHeader, uint nColors, uint nBits) sSizes;
				lock (oLock) {
					if (!aDIBs.TryGetValue((nint)pDIB, out sSizes)) {
						nLastError = 4;
						return;
					}
				}
				uint nOffBits = 14 + sSizes.nHeader + sSizes.nColors;
				byte[] a = new byte[nOffBits + sSizes.nBits];
				a[0] = (byte)'B';
				a[1] = (byte)'M';
				BitConverter.TryWriteBytes(new Span<byte>(a, 2, 4), (uint)a.Length);
				BitConverter.TryWriteBytes(new Span<byte>(a, 10, 4), nOffBits);
				Marshal.Copy((IntPtr)pDIB, a, 14, (int)(sSizes.nHeader + sSizes.nColors + sSizes.nBits));
				File.WriteAllBytes(Functions.__ReadString((IntPtr)pszFileName), a);
				nLastError = 0;
			}
			catch (Exception) {
				nLastError = 3;
			}
		}

		[UnmanagedCallersOnly]
		private static void DIBDelete(void* pDIB)
		{
			lock (oLock) {
				if (!aDIBs.Remove((nint)pDIB)) {
					nLastError = 4;
					return;
				}
			}
			Arena.Free((IntPtr)pDIB);
			nLastError = 0;
		}

		[UnmanagedCallersOnly]
		private static int CAPaintLastError()
		{
			return nLastError;
		}

		/// <summary>The text of the last error: an ANSI string in the arena, owned by the library.</summary>
		[UnmanagedCallersOnly]
		private static IntPtr CAPaintLastErrorMsg()
		{
			lock (oLock) {
				int n = nLastError;
				if (aMessagePsz[n] == IntPtr.Zero) {
					aMessagePsz[n] = Functions.__ArenaString(aMessages[n]);
				}
				return aMessagePsz[n];
			}
		}

		/// <summary>
		/// Parses a BMP file image: 'BM', bfOffBits at 10; the info header (biSize >= 40) with width,
		/// height, bit count, compression, biSizeImage, biClrUsed; a colour table of biClrUsed (or
		/// 2^bits for 8 bits and less) 4-byte entries (plus the three masks of BI_BITFIELDS with a
		/// 40-byte header); bits of stride ((width*bits+31)/32)*4 times |height| (biSizeImage when
		/// compressed), at bfOffBits (right after the colour table when bfOffBits points inside the
		/// headers). Copies them into one arena block.
		/// </summary>
		private static void* Create(byte* p, uint nSize)
		{
			if (nSize < 14 + 40 || p[0] != (byte)'B' || p[1] != (byte)'M') {
				nLastError = 2;
				return null;
			}
			uint nOffBits = *(uint*)(p + 10);
			uint nHeader = *(uint*)(p + 14);
			int nWidth = *(int*)(p + 18);
			int nHeight = *(int*)(p + 22);
			ushort nBitCount = *(ushort*)(p + 28);
			uint nCompression = *(uint*)(p + 30);
			uint nSizeImage = *(uint*)(p + 34);
			uint nClrUsed = *(uint*)(p + 46);
			if (nHeader < 40 || 14 + nHeader > nSize || nWidth <= 0 || nHeight == 0
				|| (nBitCount != 1 && nBitCount != 4 && nBitCount != 8 && nBitCount != 16 && nBitCount != 24 && nBitCount != 32)) {
				nLastError = 2;
				return null;
			}
			uint nColors = nClrUsed != 0 ? nClrUsed : nBitCount <= 8 ? 1u << nBitCount : 0u;
			uint nColorBytes = nColors * 4 + (nCompression == 3 /* BI_BITFIELDS */ && nHeader == 40 ? 12u : 0u);
			uint nStride = (uint)(((long)nWidth * nBitCount + 31) / 32 * 4);
			uint nBits = nCompression == 0 /* BI_RGB */ || nCompression == 3 ? nStride * (uint)Math.Abs(nHeight) : nSizeImage;
			if (nOffBits < 14 + nHeader + nColorBytes) {
				// A bfOffBits inside the headers (cImage.LoadFromResource writes 14): the bits
				// follow the colour table, as in a packed DIB.
				nOffBits = 14 + nHeader + nColorBytes;
			}
			if (14 + nHeader + nColorBytes > nSize || (ulong)nOffBits + nBits > nSize || nBits == 0) {
				nLastError = 2;
				return null;
			}
			byte* pDIB = (byte*)Arena.Alloc(nHeader + nColorBytes + nBits);
			Buffer.MemoryCopy(p + 14, pDIB, nHeader + nColorBytes, nHeader + nColorBytes);
			Buffer.MemoryCopy(p + nOffBits, pDIB + nHeader + nColorBytes, nBits, nBits);
			lock (oLock) {
				aDIBs[(nint)pDIB] = (nHeader, nColorBytes, nBits);
			}
			nLastError = 0;
			return pDIB;
		}
	}
}
