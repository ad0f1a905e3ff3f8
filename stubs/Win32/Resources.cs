// Stand-in for the Windows resource and module functions of kernel32, user32 and shell32
// (FindResource, LoadResource, LockResource, SizeofResource, LoadString, LoadImage, LoadIcon,
// ExtractIcon, LoadLibrary, GetProcAddress) as
// the VO SDK wraps them. The resources are the Win32 resources (.rsrc section) compiled into the
// loaded assemblies, read from their files with System.Reflection.PortableExecutable. Each loaded
// assembly with resources is a module (handle 0x30000+n); an instance handle of null, -1 (what
// Marshal.GetHINSTANCE gives on Linux) or any other unknown value means "all loaded modules".
// The only library is the CAPaint stand-in (CAPaint.cs, module 0x3FFFF): LoadLibrary("CAPaint.dll").
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.PortableExecutable;
using System.Runtime.InteropServices;
using System.Text;
using XSharp.Internal;

namespace VOWin32APILibrary
{
	public static unsafe partial class Functions
	{
		#region Modules and their resource tables

		/// <summary>A module: a loaded assembly with Win32 resources, or an icon source file.</summary>
		internal sealed class ResModule
		{
			public nint hModule;
			/// <summary>Resources in directory order (type, then name; the first language of each).</summary>
			public List<ResEntry> aEntries = new List<ResEntry>();
			public Dictionary<string, ResEntry> aIndex = new Dictionary<string, ResEntry>();
		}

		/// <summary>One resource; keys are "#id" or the upper-case name.</summary>
		internal sealed class ResEntry
		{
			public ResModule oModule;
			public string cType;
			public byte[] aData;
			public nint hInfo;
			public IntPtr pLocked;
		}

		/// <summary>The module handle of the CAPaint stand-in (LoadLibrary).</summary>
		private const int ResCAPaintModule = 0x3FFFF;

		/// <summary>The module and resource tables, in a class of their own so that they are ready whichever part of Functions runs first.</summary>
		private static class ResState
		{
			public static readonly object oLock = new object();
			public static readonly List<ResModule> aModules = new List<ResModule>();
			public static readonly HashSet<Assembly> aSeen = new HashSet<Assembly>();
			public static readonly Dictionary<nint, ResEntry> aByInfo = new Dictionary<nint, ResEntry>();
			public static readonly Dictionary<string, nint> aShared = new Dictionary<string, nint>();
			public static nint nNextModule = 0x30000;
			public static nint nNextInfo = 0x70000;
		}

		/// <summary>
		/// Reads the resource directory of a PE file: type, name/id, language, data entry (its RVA
		/// mapped to a file offset through the section headers). null when the file is no PE image
		/// or has no resources.
		/// </summary>
		private static ResModule ResReadFile(string cPath)
		{
			try {
				using (var oStream = new FileStream(cPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
				using (var oPE = new PEReader(oStream, PEStreamOptions.LeaveOpen)) {
					PEHeader oHeader = oPE.PEHeaders.PEHeader;
					if (oHeader == null || oHeader.ResourceTableDirectory.RelativeVirtualAddress == 0 || oHeader.ResourceTableDirectory.Size == 0) {
						return null;
					}
					var aSections = oPE.PEHeaders.SectionHeaders;
					byte[] Read(uint nRva, uint nSize)
					{
						foreach (SectionHeader sSection in aSections) {
							uint nStart = (uint)sSection.VirtualAddress;
							uint nLength = (uint)Math.Max(sSection.VirtualSize, sSection.SizeOfRawData);
							if (nRva >= nStart && nRva < nStart + nLength) {
								long nOffset = sSection.PointerToRawData + (nRva - nStart);
								if (nOffset + nSize > oStream.Length) {
									return null;
								}
								var a = new byte[nSize];
								oStream.Position = nOffset;
								oStream.ReadExactly(a, 0, (int)nSize);
								return a;
							}
						}
						return null;
					}
					byte[] aDir = Read((uint)oHeader.ResourceTableDirectory.RelativeVirtualAddress, (uint)oHeader.ResourceTableDirectory.Size);
					if (aDir == null) {
						return null;
					}
					string Key(uint nName)
					{
						if ((nName & 0x80000000) == 0) {
							return "#" + (nName & 0xFFFF);
						}
						int nOffset = (int)(nName & 0x7FFFFFFF);
						return Encoding.Unicode.GetString(aDir, nOffset + 2, BitConverter.ToUInt16(aDir, nOffset) * 2).ToUpperInvariant();
					}
					// IMAGE_RESOURCE_DIRECTORY: 16 bytes, the named and id entry counts at 12 and 14,
					// then 8-byte entries (name, offset; the high bit of the offset marks a subdirectory).
					List<(uint nName, uint nOffset)> Entries(uint nDirOffset)
					{
						int o = (int)(nDirOffset & 0x7FFFFFFF);
						int n = BitConverter.ToUInt16(aDir, o + 12) + BitConverter.ToUInt16(aDir, o + 14);
						var a = new List<(uint, uint)>();
						for (int i = 0; i < n; i++) {
							a.Add((BitConverter.ToUInt32(aDir, o + 16 + i * 8), BitConverter.ToUInt32(aDir, o + 20 + i * 8)));
						}
						return a;
					}
					var oModule = new ResModule();
					foreach (var sType in Entries(0)) {
						if ((sType.nOffset & 0x80000000) == 0) {
							continue;
						}
						foreach (var sName in Entries(sType.nOffset)) {
							if ((sName.nOffset & 0x80000000) == 0) {
								continue;
							}
							List<(uint nName, uint nOffset)> aLanguages = Entries(sName.nOffset);
							if (aLanguages.Count == 0 || (aLanguages[0].nOffset & 0x80000000) != 0) {
								continue;
							}
							// IMAGE_RESOURCE_DATA_ENTRY: RVA, size, code page, reserved.
							int nData = (int)aLanguages[0].nOffset;
							byte[] aData = Read(BitConverter.ToUInt32(aDir, nData), BitConverter.ToUInt32(aDir, nData + 4));
							if (aData == null) {
								continue;
							}
							var oEntry = new ResEntry { oModule = oModule, cType = Key(sType.nName), aData = aData };
							oModule.aEntries.Add(oEntry);
							oModule.aIndex[oEntry.cType + "\n" + Key(sName.nName)] = oEntry;
						}
					}
					return oModule;
				}
			}
			catch (Exception) {
				// Not a PE image, or a damaged one: no resources.
				return null;
			}
		}

		/// <summary>Registers the loaded assemblies not seen yet (the runtime's own are skipped).</summary>
		private static void ResRefresh()
		{
			Assembly[] aAssemblies = AppDomain.CurrentDomain.GetAssemblies();
			string cRuntimeDir = Path.GetDirectoryName(typeof(object).Assembly.Location) ?? "";
			lock (ResState.oLock) {
				foreach (Assembly oAssembly in aAssemblies) {
					if (!ResState.aSeen.Add(oAssembly) || oAssembly.IsDynamic) {
						continue;
					}
					string cPath = oAssembly.Location;
					if (string.IsNullOrEmpty(cPath) || (cRuntimeDir.Length > 0 && cPath.StartsWith(cRuntimeDir, StringComparison.Ordinal)) || !File.Exists(cPath)) {
						continue;
					}
					ResModule oModule = ResReadFile(cPath);
					if (oModule == null) {
						continue;
					}
					oModule.hModule = ResState.nNextModule++;
					ResState.aModules.Add(oModule);
				}
			}
		}

		/// <summary>The module of a known handle, else all modules.</summary>
		private static List<ResModule> ResModulesFor(void* hModule)
		{
			ResRefresh();
			lock (ResState.oLock) {
				foreach (ResModule oModule in ResState.aModules) {
					if (oModule.hModule == (nint)hModule) {
						return new List<ResModule> { oModule };
					}
				}
				return new List<ResModule>(ResState.aModules);
			}
		}

		/// <summary>A resource name or type: an id below 0x10000, "#123" for id 123, or a name (upper case).</summary>
		private static string ResKey(IntPtr p)
		{
			if (__IsAtom(p)) {
				return "#" + ((long)p & 0xFFFF);
			}
			string c = __ReadString(p);
			if (c.StartsWith("#") && uint.TryParse(c.Substring(1), out uint nId)) {
				return "#" + (nId & 0xFFFF);
			}
			return c.ToUpperInvariant();
		}

		private static ResEntry ResFind(void* hModule, string cType, string cName)
		{
			foreach (ResModule oModule in ResModulesFor(hModule)) {
				if (oModule.aIndex.TryGetValue(cType + "\n" + cName, out ResEntry oEntry)) {
					return oEntry;
				}
			}
			return null;
		}

		#endregion

		#region Raw resources

		/// <summary>lpName and lpType: ids below 0x10000 (MAKEINTRESOURCE), "#123", or names; returns an HRSRC.</summary>
		public static void* FindResource(void* hModule, IntPtr lpName, IntPtr lpType)
		{
			ResEntry oEntry = ResFind(hModule, ResKey(lpType), ResKey(lpName));
			if (oEntry == null) {
				return null;
			}
			lock (ResState.oLock) {
				if (oEntry.hInfo == 0) {
					oEntry.hInfo = ResState.nNextInfo++;
					ResState.aByInfo[oEntry.hInfo] = oEntry;
				}
				return (void*)oEntry.hInfo;
			}
		}

		private static ResEntry ResByInfo(void* hResInfo)
		{
			lock (ResState.oLock) {
				return ResState.aByInfo.TryGetValue((nint)hResInfo, out ResEntry o) ? o : null;
			}
		}

		/// <summary>The HGLOBAL of a resource is its HRSRC + 0x8000.</summary>
		public static void* LoadResource(void* hModule, void* hResInfo)
		{
			return ResByInfo(hResInfo) == null ? null : (byte*)hResInfo + 0x8000;
		}

		/// <summary>The resource's bytes, copied into the arena once (so a 32-bit narrowing keeps the address).</summary>
		public static void* LockResource(void* hResData)
		{
			ResEntry oEntry = ResByInfo((byte*)hResData - 0x8000);
			if (oEntry == null) {
				return null;
			}
			lock (ResState.oLock) {
				if (oEntry.pLocked == IntPtr.Zero) {
					oEntry.pLocked = Arena.Alloc((uint)Math.Max(oEntry.aData.Length, 1));
					Marshal.Copy(oEntry.aData, 0, oEntry.pLocked, oEntry.aData.Length);
				}
				return (void*)oEntry.pLocked;
			}
		}

		public static uint SizeofResource(void* hModuke, void* hResInfo)
		{
			ResEntry oEntry = ResByInfo(hResInfo);
			return oEntry == null ? 0u : (uint)oEntry.aData.Length;
		}

		#endregion

		#region Strings

		/// <summary>
		/// String tables (RT_STRING): block uID/16+1, entry uID%16, UTF-16 length-prefixed. Writes
		/// the ANSI text (cut to nBufferMax-1 bytes) and returns its length; 0 when missing.
		/// </summary>
		public static int LoadString(void* hInstance, uint uID, IntPtr lpBuffer, int nBufferMax)
		{
			string cText = null;
			foreach (ResModule oModule in ResModulesFor(hInstance)) {
				if (oModule.aIndex.TryGetValue("#6\n#" + (uID / 16 + 1), out ResEntry oEntry)) {
					cText = ResStringOfBlock(oEntry.aData, (int)(uID % 16));
					if (cText != null) {
						break;
					}
				}
			}
			return __WriteString(lpBuffer, cText ?? "", nBufferMax);
		}

		private static string ResStringOfBlock(byte[] aData, int nIndex)
		{
			int nOffset = 0;
			for (int i = 0; i < 16 && nOffset + 2 <= aData.Length; i++) {
				int nLen = BitConverter.ToUInt16(aData, nOffset);
				if (i == nIndex) {
					return nLen == 0 || nOffset + 2 + nLen * 2 > aData.Length ? null : Encoding.Unicode.GetString(aData, nOffset + 2, nLen * 2);
				}
				nOffset += 2 + nLen * 2;
			}
			return null;
		}

		#endregion

		#region Images

		/// <summary>
		/// IMAGE_BITMAP 0, IMAGE_ICON 1, IMAGE_CURSOR 2. LR_LOADFROMFILE (0x10): lpszName is a BMP,
		/// ICO or CUR file (its header gives the size; ICO/CUR: the first image); otherwise an
		/// RT_BITMAP, RT_GROUP_ICON or RT_GROUP_CURSOR resource (the image nearest 32 pixels, or
		/// cxDesired). cxDesired/cyDesired 0 keep the image's size (LR_DEFAULTSIZE 0x40: 32 for
		/// icons and cursors). hinst null with an OIC_/OCR_ id gives the stock icon or cursor.
		/// LR_SHARED (0x8000) returns the same handle for the same resource. null when missing.
		/// </summary>
		public static void* LoadImage(void* hinst, IntPtr lpszName, uint uType, int cxDesired, int cydesired, uint fuLoad)
		{
			if (uType > 2 || lpszName == IntPtr.Zero) {
				return null;
			}
			if ((fuLoad & LR_LOADFROMFILE) != 0) {
				return ResLoadImageFile(__ReadString(lpszName), uType, cxDesired, cydesired, fuLoad);
			}
			if (hinst == null && __IsAtom(lpszName) && uType != 0) {
				void* hStock = uType == 1 ? IconStockIcon((int)lpszName) : IconStockCursor((int)lpszName);
				if (hStock != null) {
					return hStock;
				}
			}
			string cName = ResKey(lpszName);
			if (uType == 0) {
				ResEntry oBitmap = ResFind(hinst, "#2" /* RT_BITMAP */, cName);
				if (oBitmap == null || !ResDibSize(oBitmap.aData, 0, out int nWidth, out int nHeight, out int nBits)) {
					return null;
				}
				return GdiNewBitmap(cxDesired != 0 ? cxDesired : nWidth, cydesired != 0 ? cydesired : nHeight, nBits);
			}
			bool lCursor = uType == 2;
			ResEntry oGroup = ResFind(hinst, lCursor ? "#12" /* RT_GROUP_CURSOR */ : "#14" /* RT_GROUP_ICON */, cName);
			if (oGroup == null) {
				return null;
			}
			string cSharedKey = oGroup.oModule.hModule + "/" + oGroup.cType + "/" + cName + "/" + cxDesired + "/" + cydesired + "/" + (fuLoad & 0x40);
			if ((fuLoad & 0x8000 /* LR_SHARED */) != 0) {
				lock (ResState.oLock) {
					if (ResState.aShared.TryGetValue(cSharedKey, out nint hShared) && IconGet((void*)hShared) != null) {
						return (void*)hShared;
					}
				}
			}
			void* hIcon = ResIconOfGroup(oGroup, lCursor, cxDesired, cydesired, fuLoad);
			if (hIcon != null && (fuLoad & 0x8000 /* LR_SHARED */) != 0) {
				IconGet(hIcon).lShared = true;
				lock (ResState.oLock) {
					ResState.aShared[cSharedKey] = (nint)hIcon;
				}
			}
			return hIcon;
		}

		/// <summary>cBitmap passes a literal 0 as hinst.</summary>
		public static void* LoadImage(int hinst, IntPtr lpszName, uint uType, int cxDesired, int cydesired, uint fuLoad)
		{
			return LoadImage((void*)(nint)hinst, lpszName, uType, cxDesired, cydesired, fuLoad);
		}

		/// <summary>hInstance null: the stock icons IDI_APPLICATION .. IDI_SHIELD; else an icon resource at 32x32.</summary>
		public static void* LoadIcon(void* hInstance, IntPtr lpIconName)
		{
			return LoadImage(hInstance, lpIconName, 1 /* IMAGE_ICON */, 0, 0, 0x40 /* LR_DEFAULTSIZE */ | 0x8000 /* LR_SHARED */);
		}

		/// <summary>Size and depth of a DIB (BITMAPINFOHEADER or BITMAPCOREHEADER) or a PNG image at nOffset.</summary>
		private static bool ResDibSize(byte[] a, int nOffset, out int nWidth, out int nHeight, out int nBits)
		{
			nWidth = nHeight = nBits = 0;
			if (a == null || nOffset < 0 || nOffset + 16 > a.Length) {
				return false;
			}
			if (a[nOffset] == 0x89 && a[nOffset + 1] == (byte)'P' && a[nOffset + 2] == (byte)'N' && a[nOffset + 3] == (byte)'G') {
				if (nOffset + 24 > a.Length) {
					return false;
				}
				nWidth = (a[nOffset + 16] << 24) | (a[nOffset + 17] << 16) | (a[nOffset + 18] << 8) | a[nOffset + 19];
				nHeight = (a[nOffset + 20] << 24) | (a[nOffset + 21] << 16) | (a[nOffset + 22] << 8) | a[nOffset + 23];
				nBits = 32;
				return true;
			}
			uint nSize = BitConverter.ToUInt32(a, nOffset);
			if (nSize == 12) {
				nWidth = BitConverter.ToUInt16(a, nOffset + 4);
				nHeight = BitConverter.ToUInt16(a, nOffset + 6);
				nBits = BitConverter.ToUInt16(a, nOffset + 10);
				return true;
			}
			if (nSize >= 40) {
				nWidth = BitConverter.ToInt32(a, nOffset + 4);
				nHeight = Math.Abs(BitConverter.ToInt32(a, nOffset + 8));
				nBits = BitConverter.ToUInt16(a, nOffset + 14);
				return true;
			}
			return false;
		}

		/// <summary>Size of an icon or cursor image: the DIB's height holds image and mask (halved); PNG as is.</summary>
		private static bool ResIconImageSize(byte[] a, int nOffset, out int nWidth, out int nHeight, out int nBits)
		{
			if (!ResDibSize(a, nOffset, out nWidth, out nHeight, out nBits)) {
				return false;
			}
			if (a[nOffset] != 0x89) {
				nHeight /= 2;
			}
			return true;
		}

		private static void* ResNewIcon(bool lCursor, int nWidth, int nHeight, int nBits, int nHotX, int nHotY, int cxDesired, int cyDesired, uint fuLoad)
		{
			int nCx = cxDesired != 0 ? cxDesired : (fuLoad & 0x40 /* LR_DEFAULTSIZE */) != 0 ? 32 : nWidth;
			int nCy = cyDesired != 0 ? cyDesired : (fuLoad & 0x40 /* LR_DEFAULTSIZE */) != 0 ? 32 : nHeight;
			return IconAdd(new IconObject { lCursor = lCursor, nWidth = nCx, nHeight = nCy, nBitsPixel = nBits, nHotX = nHotX, nHotY = nHotY });
		}

		/// <summary>
		/// An icon or cursor of an RT_GROUP_ICON/RT_GROUP_CURSOR resource: of its images
		/// (14-byte entries after the 6-byte header, the image id at 12) the one nearest the wanted
		/// width (32 when none), then the deepest, read from its RT_ICON/RT_CURSOR resource.
		/// </summary>
		private static void* ResIconOfGroup(ResEntry oGroup, bool lCursor, int cxDesired, int cyDesired, uint fuLoad)
		{
			byte[] a = oGroup.aData;
			if (a.Length < 6) {
				return null;
			}
			int nCount = BitConverter.ToUInt16(a, 4);
			int nWanted = cxDesired != 0 ? cxDesired : 32;
			int nBest = -1, nBestDistance = int.MaxValue, nBestBits = -1;
			for (int i = 0; i < nCount && 6 + i * 14 + 14 <= a.Length; i++) {
				int o = 6 + i * 14;
				int nWidth = lCursor ? BitConverter.ToUInt16(a, o) : (a[o] == 0 ? 256 : a[o]);
				int nBits = BitConverter.ToUInt16(a, o + 6);
				int nDistance = Math.Abs(nWidth - nWanted);
				if (nDistance < nBestDistance || (nDistance == nBestDistance && nBits > nBestBits)) {
					nBest = o;
					nBestDistance = nDistance;
					nBestBits = nBits;
				}
			}
			if (nBest < 0) {
				return null;
			}
			int nId = BitConverter.ToUInt16(a, nBest + 12);
			if (!oGroup.oModule.aIndex.TryGetValue((lCursor ? "#1" /* RT_CURSOR */ : "#3" /* RT_ICON */) + "\n#" + nId, out ResEntry oImage)) {
				return null;
			}
			// An RT_CURSOR image starts with its hot spot (two words).
			int nImage = lCursor ? 4 : 0;
			if (!ResIconImageSize(oImage.aData, nImage, out int nImageWidth, out int nImageHeight, out int nImageBits)) {
				return null;
			}
			int nHotX = lCursor ? BitConverter.ToUInt16(oImage.aData, 0) : nImageWidth / 2;
			int nHotY = lCursor ? BitConverter.ToUInt16(oImage.aData, 2) : nImageHeight / 2;
			return ResNewIcon(lCursor, nImageWidth, nImageHeight, nImageBits, nHotX, nHotY, cxDesired, cyDesired, fuLoad);
		}

		/// <summary>LoadImage from a file: a BMP (file header 'BM', then the DIB header), or an ICO/CUR (its first image).</summary>
		private static void* ResLoadImageFile(string cFile, uint uType, int cxDesired, int cyDesired, uint fuLoad)
		{
			byte[] a;
			try {
				a = File.ReadAllBytes(cFile);
			}
			catch (Exception) {
				return null;
			}
			if (uType == 0) {
				if (a.Length < 14 + 12 || a[0] != (byte)'B' || a[1] != (byte)'M' || !ResDibSize(a, 14, out int nWidth, out int nHeight, out int nBits)) {
					return null;
				}
				return GdiNewBitmap(cxDesired != 0 ? cxDesired : nWidth, cyDesired != 0 ? cyDesired : nHeight, nBits);
			}
			return ResIconOfFile(a, 0, uType == 2, cxDesired, cyDesired, fuLoad);
		}

		/// <summary>
		/// Image nIndex of an ICO/CUR file (ICONDIR: reserved 0, type 1 icon / 2 cursor, count;
		/// 16-byte entries: width, height, colours, reserved, planes or hot x, bits or hot y, size, offset).
		/// </summary>
		private static void* ResIconOfFile(byte[] a, int nIndex, bool lCursor, int cxDesired, int cyDesired, uint fuLoad)
		{
			if (a.Length < 6 || BitConverter.ToUInt16(a, 0) != 0 || (BitConverter.ToUInt16(a, 2) != 1 && BitConverter.ToUInt16(a, 2) != 2)) {
				return null;
			}
			bool lCursorFile = BitConverter.ToUInt16(a, 2) == 2;
			int nCount = BitConverter.ToUInt16(a, 4);
			int o = 6 + nIndex * 16;
			if (nIndex >= nCount || o + 16 > a.Length) {
				return null;
			}
			int nImage = (int)BitConverter.ToUInt32(a, o + 12);
			int nEntryWidth = a[o] == 0 ? 256 : a[o];
			int nEntryHeight = a[o + 1] == 0 ? 256 : a[o + 1];
			int nWidth = nEntryWidth, nHeight = nEntryHeight, nBits = lCursorFile ? 0 : BitConverter.ToUInt16(a, o + 6);
			if (ResIconImageSize(a, nImage, out int nImageWidth, out int nImageHeight, out int nImageBits)) {
				nWidth = nImageWidth;
				nHeight = nImageHeight;
				nBits = nImageBits;
			}
			int nHotX = lCursorFile ? BitConverter.ToUInt16(a, o + 4) : nWidth / 2;
			int nHotY = lCursorFile ? BitConverter.ToUInt16(a, o + 6) : nHeight / 2;
			return ResNewIcon(lCursor, nWidth, nHeight, nBits, nHotX, nHotY, cxDesired, cyDesired, fuLoad);
		}

		/// <summary>
		/// From an .ico file: nIconIndex 0xFFFFFFFF gives the number of images, a valid index an
		/// icon (32x32) of that image. From a PE file (exe/dll): the number of RT_GROUP_ICON
		/// resources, or an icon of the n-th. null for a missing file or index; 1 for a file that is
		/// neither (0 when counting).
		/// </summary>
		public static void* ExtractIcon(void* hInst, IntPtr lpszExeFileName, uint nIconIndex)
		{
			string cFile = __ReadString(lpszExeFileName);
			byte[] a;
			try {
				a = File.ReadAllBytes(cFile);
			}
			catch (Exception) {
				return null;
			}
			bool lCount = nIconIndex == 0xFFFFFFFF;
			if (a.Length >= 2 && a[0] == (byte)'M' && a[1] == (byte)'Z') {
				List<ResEntry> aGroups = ResReadFile(cFile)?.aEntries.FindAll(o => o.cType == "#14" /* RT_GROUP_ICON */) ?? new List<ResEntry>();
				return lCount ? (void*)(nint)aGroups.Count : nIconIndex < (uint)aGroups.Count ? ResIconOfGroup(aGroups[(int)nIconIndex], false, 32, 32, 0) : null;
			}
			if (a.Length >= 6 && a[0] == 0 && a[1] == 0 && a[2] == 1 && a[3] == 0) {
				int nCount = BitConverter.ToUInt16(a, 4);
				return lCount ? (void*)(nint)nCount : nIconIndex < (uint)nCount ? ResIconOfFile(a, (int)nIconIndex, false, 32, 32, 0) : null;
			}
			return lCount ? null : (void*)1;
		}

		#endregion

		#region Libraries

		/// <summary>"CAPaint.dll" (or a path to it, or "CAPaint") loads the CAPaint stand-in (CAPaint.cs); anything else null.</summary>
		public static void* LoadLibrary(IntPtr lpLibFileName)
		{
			string c = Path.GetFileName(__ReadString(lpLibFileName).Replace('\\', '/'));
			bool lCAPaint = string.Equals(c, "CAPaint.dll", StringComparison.OrdinalIgnoreCase) || string.Equals(c, "CAPaint", StringComparison.OrdinalIgnoreCase);
			return lCAPaint ? (void*)ResCAPaintModule : null;
		}

		/// <summary>The exports of the CAPaint library by name; null otherwise (and for ordinals).</summary>
		public static void* GetProcAddress(void* hModule, IntPtr lpProcName)
		{
			return (nint)hModule != ResCAPaintModule || __IsAtom(lpProcName) ? null : CAPaint.Export(__ReadString(lpProcName));
		}

		#endregion
	}
}
