// Stand-in for Windows gdi32 (device contexts, pens, brushes, fonts, bitmaps, regions, palettes,
// enhanced metafiles) and the user32 drawing and rectangle helpers, as the VO SDK wraps them.
// Objects are small integer handles (0x10000+, stock objects 0x10000 + id) that keep what they were
// created with; drawing calls check their handles, are counted in GdiLog and render nothing.
// Text metrics follow one plain model (GdiTextMetrics).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using VO;

namespace VO
{
	/// <summary>LOGPEN (the structure GetObject fills for a pen).</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct _winLOGPEN
	{
		public uint lopnStyle;
		public _winPOINT lopnWidth;
		public uint lopnColor;
	}

	/// <summary>LOGBRUSH (the structure GetObject fills for a brush); 64-bit layout.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct _winLOGBRUSH
	{
		public uint lbStyle;
		public uint lbColor;
		public nint lbHatch;
	}

	/// <summary>LOGPALETTE: palNumEntries PALETTEENTRY values (red, green, blue, flags) from palPalEntry on.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct _winLOGPALETTE
	{
		public ushort palVersion;
		public ushort palNumEntries;
		public uint palPalEntry;
	}
}

namespace VOWin32APILibrary
{
	/// <summary>
	/// What was drawn: every drawing call into any device context (replays of metafiles included)
	/// is counted here by name; the last call's name, rectangle and text are kept.
	/// </summary>
	public static unsafe class GdiLog
	{
		private static readonly Dictionary<string, int> aCounts = new Dictionary<string, int>();

		/// <summary>Name of the last drawing call (e.g. "LineTo"), null when none.</summary>
		public static string LastCall { get; private set; }

		/// <summary>Rectangle of the last drawing call, in the DC's logical units.</summary>
		public static VO._winRECT LastRect { get; private set; }

		/// <summary>Text of the last TextOut.</summary>
		public static string LastText { get; private set; }

		/// <summary>The colours of the pens created since the last Clear.</summary>
		public static readonly List<uint> PenColors = new List<uint>();

		/// <summary>Number of calls of that name into any DC since the last Clear.</summary>
		public static int Count(string cName)
		{
			lock (aCounts) {
				return aCounts.TryGetValue(cName, out int n) ? n : 0;
			}
		}

		/// <summary>Number of calls of that name into one DC.</summary>
		public static int Count(void* hDC, string cName)
		{
			return Functions.GdiCountCalls(hDC, cName);
		}

		/// <summary>Forgets the global counts and the last call (the DCs keep their own).</summary>
		public static void Clear()
		{
			lock (aCounts) {
				aCounts.Clear();
				PenColors.Clear();
				LastCall = null;
				LastRect = default;
				LastText = null;
			}
		}

		internal static void Add(string cName, VO._winRECT sRect, string cText)
		{
			lock (aCounts) {
				aCounts.TryGetValue(cName, out int n);
				aCounts[cName] = n + 1;
				LastCall = cName;
				LastRect = sRect;
				if (cText != null) {
					LastText = cText;
				}
			}
		}
	}

	public static unsafe partial class Functions
	{
		#region GDI object table

		internal enum GdiDCKind { Screen /* or a window of it: hWnd */, Memory, Printer, Info, MetaFile }

		internal class GdiObject
		{
			public bool lStock;
			/// <summary>Number of DCs that have this object selected.</summary>
			public int nSelected;
		}

		internal sealed class GdiPen : GdiObject
		{
			public int nStyle;
			public int nWidth;
			public uint nColor;
		}

		internal sealed class GdiBrush : GdiObject
		{
			public int nStyle;          // BS_SOLID 0, BS_NULL 1, BS_HATCHED 2, BS_PATTERN 3
			public uint nColor;
			public int nHatch;
		}

		internal sealed class GdiFont : GdiObject
		{
			public _winLOGFONT sLogFont;
		}

		internal sealed class GdiBitmap : GdiObject
		{
			public int nWidth;
			public int nHeight;
			public int nPlanes;
			public int nBitsPixel;
			/// <summary>The memory DC it is selected into, 0 when none.</summary>
			public nint hDC;
		}

		internal sealed class GdiRegion : GdiObject
		{
			/// <summary>Disjoint rectangles whose union is the region.</summary>
			public List<_winRECT> aRects = new List<_winRECT>();
		}

		internal sealed class GdiPalette : GdiObject
		{
			public int nEntries;
		}

		internal sealed class GdiCall
		{
			public string cName;
			public _winRECT sRect;
			public string cText;
		}

		internal sealed class GdiDC : GdiObject
		{
			public GdiDCKind nDCKind;
			/// <summary>The device is the printer (printer, printer IC, and DCs made from them).</summary>
			public bool lPrinter;
			public bool lLandscape;
			/// <summary>Printer paper in device pixels, portrait (A4 at 600 dpi by default).</summary>
			public int nPaperWidth = 4960;
			public int nPaperHeight = 7016;
			public nint hWnd;
			/// <summary>Obtained by GetDC/GetWindowDC/BeginPaint: ReleaseDC frees it.</summary>
			public bool lReleasable;
			public nint hPen, hBrush, hFont, hBitmap, hPalette;
			public uint nBkColor = 0xFFFFFF;
			public uint nTextColor = 0;
			public int nStretchMode = 1 /* BLACKONWHITE */;
			public int nX, nY;
			public List<GdiCall> aCalls = new List<GdiCall>();
			// printing
			public bool lInDoc;
			public bool lInPage;
		}

		/// <summary>The GDI tables, in a class of their own so that they are ready whichever part of Functions runs first.</summary>
		private static class GdiState
		{
			/// <summary>Windows default system colours (COLOR_SCROLLBAR .. COLOR_MENUBAR), as COLORREF.</summary>
			public static readonly uint[] aSysColors = {
				0xC8C8C8, 0x000000, 0xD1B499, 0xDBCDBF, 0xF0F0F0, 0xFFFFFF, 0x646464, 0x000000,
				0x000000, 0x000000, 0xB4B4B4, 0xFCF7F4, 0xABABAB, 0xD77800, 0xFFFFFF, 0xF0F0F0,
				0xA0A0A0, 0x6D6D6D, 0x000000, 0x000000, 0xFFFFFF, 0x696969, 0xE3E3E3, 0x000000,
				0xE1FFFF, 0x000000, 0xCC6600, 0xEAD1B9, 0xF2E4D7, 0xFF9933, 0xF0F0F0 };
			public static readonly object oLock = new object();
			public static readonly Dictionary<nint, GdiObject> aObjects = GdiCreateStockObjects();
			public static readonly Dictionary<nint, List<GdiCall>> aMetaFiles = new Dictionary<nint, List<GdiCall>>();
			public static nint nNext = 0x10100;
			public static nint nNextMetaFile = 0x60000;
		}

		private const int GdiStockBase = 0x10000;

		private static Dictionary<nint, GdiObject> GdiCreateStockObjects()
		{
			var a = new Dictionary<nint, GdiObject>();
			void Brush(int nId, int nStyle, uint nColor) => a[GdiStockBase + nId] = new GdiBrush { lStock = true, nStyle = nStyle, nColor = nColor };
			void Pen(int nId, int nStyle, uint nColor) => a[GdiStockBase + nId] = new GdiPen { lStock = true, nStyle = nStyle, nWidth = 1, nColor = nColor };
			void Font(int nId, int nHeight, int nWidth, int nWeight, byte nCharSet, byte nPitch, string cFace)
			{
				var o = new GdiFont { lStock = true };
				o.sLogFont.lfHeight = nHeight;
				o.sLogFont.lfWidth = nWidth;
				o.sLogFont.lfWeight = nWeight;
				o.sLogFont.lfCharSet = nCharSet;
				o.sLogFont.lfPitchAndFamily = nPitch;
				for (int i = 0; i < cFace.Length && i < 31; i++) {
					o.sLogFont.lfFaceName[i] = (byte)cFace[i];
				}
				a[GdiStockBase + nId] = o;
			}
			Brush(0 /* WHITE_BRUSH */, 0, 0xFFFFFF);
			Brush(1 /* LTGRAY_BRUSH */, 0, 0xC0C0C0);
			Brush(2 /* GRAY_BRUSH */, 0, 0x808080);
			Brush(3 /* DKGRAY_BRUSH */, 0, 0x404040);
			Brush(4 /* BLACK_BRUSH */, 0, 0x000000);
			Brush(5 /* NULL_BRUSH */, 1 /* BS_NULL */, 0);
			Pen(6 /* WHITE_PEN */, 0 /* PS_SOLID */, 0xFFFFFF);
			Pen(7 /* BLACK_PEN */, 0, 0x000000);
			Pen(8 /* NULL_PEN */, 5 /* PS_NULL */, 0);
			Font(10 /* OEM_FIXED_FONT */, 12, 8, 400, 255 /* OEM_CHARSET */, 0x31, "Terminal");
			Font(11 /* ANSI_FIXED_FONT */, 12, 9, 400, 0, 0x31, "Courier");
			Font(12 /* ANSI_VAR_FONT */, 12, 9, 400, 0, 0x22, "MS Sans Serif");
			Font(13 /* SYSTEM_FONT */, 16, 7, 700, 0, 0x22, "System");
			Font(14 /* DEVICE_DEFAULT_FONT */, 16, 7, 700, 0, 0x22, "System");
			a[GdiStockBase + 15 /* DEFAULT_PALETTE */] = new GdiPalette { lStock = true, nEntries = 20 };
			Font(16 /* SYSTEM_FIXED_FONT */, 15, 8, 400, 0, 0x31, "Fixedsys");
			Font(17 /* DEFAULT_GUI_FONT */, -11, 0, 400, 0, 0, "MS Shell Dlg");
			Brush(18 /* DC_BRUSH */, 0, 0xFFFFFF);
			Pen(19 /* DC_PEN */, 0, 0x000000);
			// The 1x1 monochrome bitmap every memory DC starts with.
			a[GdiStockBase + 21] = new GdiBitmap { lStock = true, nWidth = 1, nHeight = 1, nPlanes = 1, nBitsPixel = 1 };
			return a;
		}

		internal static void* GdiAdd(GdiObject o)
		{
			lock (GdiState.oLock) {
				// Handles are not reused until the range is exhausted.
				while (GdiState.aObjects.ContainsKey(GdiState.nNext)) {
					GdiState.nNext = GdiState.nNext >= 0x1FFFF ? 0x10100 : GdiState.nNext + 1;
				}
				nint h = GdiState.nNext;
				GdiState.aObjects[h] = o;
				GdiState.nNext = GdiState.nNext >= 0x1FFFF ? 0x10100 : GdiState.nNext + 1;
				return (void*)h;
			}
		}

		internal static GdiObject GdiGet(void* h)
		{
			lock (GdiState.oLock) {
				return GdiState.aObjects.TryGetValue((nint)h, out GdiObject o) ? o : null;
			}
		}

		internal static GdiDC GdiGetDC(void* hDC)
		{
			return GdiGet(hDC) as GdiDC;
		}

		/// <summary>A DC that can be drawn into (not an information context).</summary>
		internal static GdiDC GdiDrawDC(void* hDC)
		{
			GdiDC oDC = GdiGet(hDC) as GdiDC;
			return oDC != null && oDC.nDCKind != GdiDCKind.Info ? oDC : null;
		}

		/// <summary>A new DC with the default objects selected.</summary>
		internal static GdiDC GdiNewDC(GdiDCKind nDCKind, bool lPrinter)
		{
			var o = new GdiDC { nDCKind = nDCKind, lPrinter = lPrinter };
			GdiSelect(o, ref o.hPen, GdiStockBase + 7 /* BLACK_PEN */);
			GdiSelect(o, ref o.hBrush, GdiStockBase + 0 /* WHITE_BRUSH */);
			GdiSelect(o, ref o.hFont, GdiStockBase + 13 /* SYSTEM_FONT */);
			GdiSelect(o, ref o.hPalette, GdiStockBase + 15 /* DEFAULT_PALETTE */);
			if (nDCKind == GdiDCKind.Memory) {
				GdiSelect(o, ref o.hBitmap, GdiStockBase + 21);
			}
			return o;
		}

		/// <summary>Puts hNew into a DC slot and returns the previous handle, keeping selection counts.</summary>
		private static nint GdiSelect(GdiDC oDC, ref nint hSlot, nint hNew)
		{
			lock (GdiState.oLock) {
				nint hOld = hSlot;
				if (hOld != 0 && GdiState.aObjects.TryGetValue(hOld, out GdiObject oOld)) {
					oOld.nSelected--;
					if (oOld is GdiBitmap oOldBitmap) {
						oOldBitmap.hDC = 0;
					}
				}
				hSlot = hNew;
				if (hNew != 0 && GdiState.aObjects.TryGetValue(hNew, out GdiObject oNew)) {
					oNew.nSelected++;
				}
				return hOld;
			}
		}

		/// <summary>Frees a DC: its objects are deselected (not deleted).</summary>
		internal static void GdiFreeDC(void* hDC, GdiDC oDC)
		{
			GdiSelect(oDC, ref oDC.hPen, 0);
			GdiSelect(oDC, ref oDC.hBrush, 0);
			GdiSelect(oDC, ref oDC.hFont, 0);
			GdiSelect(oDC, ref oDC.hPalette, 0);
			GdiSelect(oDC, ref oDC.hBitmap, 0);
			lock (GdiState.oLock) {
				GdiState.aObjects.Remove((nint)hDC);
			}
		}

		internal static void GdiRecord(GdiDC oDC, string cName, int nLeft, int nTop, int nRight, int nBottom, string cText = null)
		{
			var sRect = new _winRECT { left = nLeft, top = nTop, right = nRight, bottom = nBottom };
			lock (GdiState.oLock) {
				oDC.aCalls.Add(new GdiCall { cName = cName, sRect = sRect, cText = cText });
			}
			GdiLog.Add(cName, sRect, cText);
		}

		internal static int GdiCountCalls(void* hDC, string cName)
		{
			GdiDC oDC = GdiGetDC(hDC);
			if (oDC == null) {
				return 0;
			}
			lock (GdiState.oLock) {
				int n = 0;
				foreach (GdiCall oCall in oDC.aCalls) {
					if (oCall.cName == cName) {
						n++;
					}
				}
				return n;
			}
		}

		#endregion

		#region Objects

		public static void* CreatePen(int fnPenStyle, int nWidth, uint clrref)
		{
			if (fnPenStyle < 0 || fnPenStyle > 6 /* PS_INSIDEFRAME */) {
				return null;
			}
			GdiLog.PenColors.Add(clrref);
			return GdiAdd(new GdiPen { nStyle = fnPenStyle, nWidth = nWidth, nColor = clrref });
		}

		public static void* CreateSolidBrush(uint crColor)
		{
			return GdiAdd(new GdiBrush { nStyle = 0 /* BS_SOLID */, nColor = crColor });
		}

		public static void* CreateHatchBrush(int fnStyle, uint clref)
		{
			if (fnStyle < 0 || fnStyle > 5 /* HS_DIAGCROSS */) {
				return null;
			}
			return GdiAdd(new GdiBrush { nStyle = 2 /* BS_HATCHED */, nColor = clref, nHatch = fnStyle });
		}

		public static void* CreateFontIndirect(_winLOGFONT* lplf)
		{
			if (lplf == null) {
				return null;
			}
			return GdiAdd(new GdiFont { sLogFont = *lplf });
		}

		public static void* CreateRectRgn(int X1, int X2, int X3, int X4)
		{
			var o = new GdiRegion();
			var sRect = new _winRECT { left = Math.Min(X1, X3), top = Math.Min(X2, X4), right = Math.Max(X1, X3), bottom = Math.Max(X2, X4) };
			if (sRect.right > sRect.left && sRect.bottom > sRect.top) {
				o.aRects.Add(sRect);
			}
			return GdiAdd(o);
		}

		/// <summary>RGN_DIFF (4), the mode the library uses, only; returns the region type, ERROR (0) otherwise.</summary>
		public static int CombineRgn(void* hrgnDest, void* hrgnSrc1, void* hrgnSrc2, int fnCombineMode)
		{
			var oDest = GdiGet(hrgnDest) as GdiRegion;
			var oSrc1 = GdiGet(hrgnSrc1) as GdiRegion;
			var oSrc2 = GdiGet(hrgnSrc2) as GdiRegion;
			if (oDest == null || oSrc1 == null || oSrc2 == null || fnCombineMode != 4 /* RGN_DIFF */) {
				return 0 /* ERROR */;
			}
			oDest.aRects = GdiSubtract(oSrc1.aRects, oSrc2.aRects);
			return GdiRegionType(oDest.aRects);
		}

		private static int GdiRegionType(List<_winRECT> a)
		{
			return a.Count == 0 ? 1 /* NULLREGION */ : a.Count == 1 ? 2 /* SIMPLEREGION */ : 3 /* COMPLEXREGION */;
		}

		private static bool GdiIntersect(_winRECT r1, _winRECT r2, out _winRECT r)
		{
			r = new _winRECT { left = Math.Max(r1.left, r2.left), top = Math.Max(r1.top, r2.top), right = Math.Min(r1.right, r2.right), bottom = Math.Min(r1.bottom, r2.bottom) };
			return r.right > r.left && r.bottom > r.top;
		}

		/// <summary>a minus b, as disjoint rectangles.</summary>
		private static List<_winRECT> GdiSubtract(List<_winRECT> a, List<_winRECT> b)
		{
			var aResult = new List<_winRECT>(a);
			foreach (_winRECT rCut in b) {
				var aNext = new List<_winRECT>();
				foreach (_winRECT r in aResult) {
					if (!GdiIntersect(r, rCut, out _winRECT x)) {
						aNext.Add(r);
						continue;
					}
					// Up to four pieces: above, below, left and right of the cut.
					if (x.top > r.top) aNext.Add(new _winRECT { left = r.left, top = r.top, right = r.right, bottom = x.top });
					if (x.bottom < r.bottom) aNext.Add(new _winRECT { left = r.left, top = x.bottom, right = r.right, bottom = r.bottom });
					if (x.left > r.left) aNext.Add(new _winRECT { left = r.left, top = x.top, right = x.left, bottom = x.bottom });
					if (x.right < r.right) aNext.Add(new _winRECT { left = x.right, top = x.top, right = r.right, bottom = x.bottom });
				}
				aResult = aNext;
			}
			return aResult;
		}

		private static _winRECT GdiBounds(List<_winRECT> a)
		{
			if (a == null || a.Count == 0) {
				return default;
			}
			_winRECT sBounds = a[0];
			foreach (_winRECT r in a) {
				sBounds.left = Math.Min(sBounds.left, r.left);
				sBounds.top = Math.Min(sBounds.top, r.top);
				sBounds.right = Math.Max(sBounds.right, r.right);
				sBounds.bottom = Math.Max(sBounds.bottom, r.bottom);
			}
			return sBounds;
		}

		public static void* CreateHalftonePalette(void* hdc)
		{
			if (GdiGetDC(hdc) == null) {
				return null;
			}
			return GdiAdd(new GdiPalette { nEntries = 256 });
		}

		public static void* CreatePalette(_winLOGPALETTE* lplgpl)
		{
			return GdiAdd(new GdiPalette { nEntries = lplgpl->palNumEntries });
		}

		public static void* CreateCompatibleDC(void* hDc)
		{
			return GdiAddDCOf(GdiDCKind.Memory, hDc);
		}

		/// <summary>A new DC for the device of hDCRef (null: the screen); null when hDCRef is no DC.</summary>
		private static void* GdiAddDCOf(GdiDCKind nDCKind, void* hDCRef)
		{
			GdiDC oRef = GdiGetDC(hDCRef);
			if (hDCRef != null && oRef == null) {
				return null;
			}
			GdiDC oDC = GdiNewDC(nDCKind, oRef != null && oRef.lPrinter);
			if (oRef != null) {
				oDC.lLandscape = oRef.lLandscape;
				oDC.nPaperWidth = oRef.nPaperWidth;
				oDC.nPaperHeight = oRef.nPaperHeight;
			}
			return GdiAdd(oDC);
		}

		public static void* CreateBitmap(int nWidth, int nHeight, uint cPlanes, uint cBitsPerPel, void* lpvBits)
		{
			if (nWidth < 0 || nHeight < 0) {
				return null;
			}
			return GdiAdd(new GdiBitmap { nWidth = nWidth, nHeight = nHeight, nPlanes = (int)cPlanes, nBitsPixel = (int)(cPlanes * cBitsPerPel) });
		}

		/// <summary>A bitmap object for the stand-in's own loaders (LoadImage, image lists).</summary>
		internal static void* GdiNewBitmap(int nWidth, int nHeight, int nBitsPixel)
		{
			return GdiAdd(new GdiBitmap { nWidth = nWidth, nHeight = nHeight, nPlanes = 1, nBitsPixel = nBitsPixel });
		}

		/// <summary>WHITE_BRUSH 0 .. DC_PEN 19; the handle of a stock object is 0x10000 + its id.</summary>
		public static void* GetStockObject(int fnObject)
		{
			if (fnObject < 0 || fnObject > 21 || GdiGet((void*)(nint)(GdiStockBase + fnObject)) == null) {
				return null;
			}
			return (void*)(nint)(GdiStockBase + fnObject);
		}

		/// <summary>FALSE for stock, unknown, DC and still selected objects.</summary>
		public static bool DeleteObject(void* hObject)
		{
			lock (GdiState.oLock) {
				if (!GdiState.aObjects.TryGetValue((nint)hObject, out GdiObject o) || o.lStock || o is GdiDC || o.nSelected > 0) {
					return false;
				}
				GdiState.aObjects.Remove((nint)hObject);
				return true;
			}
		}

		/// <summary>The clipping region is not kept (nothing is rendered): SIMPLEREGION for a DC, ERROR (0) otherwise.</summary>
		public static int IntersectClipRect(void* hdc, int nLeftRect, int nTopRect, int nRightRect, int nBottomRect)
		{
			return GdiGetDC(hdc) == null ? 0 : 2;
		}

		/// <summary>Deletes a DC made by CreateIC/CreateCompatibleDC/PrintDlg (not one from GetDC).</summary>
		public static bool DeleteDC(void* hdc)
		{
			GdiDC oDC = GdiGetDC(hdc);
			if (oDC == null || oDC.lReleasable) {
				return false;
			}
			GdiFreeDC(hdc, oDC);
			return true;
		}

		/// <summary>
		/// Returns the previously selected object of that kind. A bitmap goes only into a memory DC
		/// and into one DC at a time; for a region (the clip, not kept) the region
		/// type is returned, as in Windows; palettes need SelectPalette.
		/// </summary>
		public static void* SelectObject(void* hdc, void* hgdiobj)
		{
			GdiDC oDC = GdiGetDC(hdc);
			GdiObject o = GdiGet(hgdiobj);
			if (oDC == null || o == null) {
				return null;
			}
			switch (o) {
				case GdiPen _:
					return (void*)GdiSelect(oDC, ref oDC.hPen, (nint)hgdiobj);
				case GdiBrush _:
					return (void*)GdiSelect(oDC, ref oDC.hBrush, (nint)hgdiobj);
				case GdiFont _:
					return (void*)GdiSelect(oDC, ref oDC.hFont, (nint)hgdiobj);
				case GdiBitmap oBitmap:
					if (oDC.nDCKind != GdiDCKind.Memory) {
						return null;
					}
					if (oBitmap.hDC != 0 && oBitmap.hDC != (nint)hdc && !oBitmap.lStock) {
						return null;
					}
					void* hOld = (void*)GdiSelect(oDC, ref oDC.hBitmap, (nint)hgdiobj);
					oBitmap.hDC = (nint)hdc;
					return hOld;
				case GdiRegion oRegion:
					return (void*)(nint)GdiRegionType(oRegion.aRects);
			}
			return null;
		}

		/// <summary>OBJ_PEN 1, OBJ_BRUSH 2, OBJ_PAL 5, OBJ_FONT 6, OBJ_BITMAP 7: the object selected in the DC.</summary>
		public static void* GetCurrentObject(void* hdc, uint uObjectType)
		{
			GdiDC oDC = GdiGetDC(hdc);
			if (oDC == null) {
				return null;
			}
			switch (uObjectType) {
				case 1: return (void*)oDC.hPen;
				case 2: return (void*)oDC.hBrush;
				case 5: return (void*)oDC.hPalette;
				case 6: return (void*)oDC.hFont;
				case 7: return (void*)oDC.hBitmap;
			}
			return null;
		}

		public static void* SelectPalette(void* hdc, void* hpal, bool bForceBackground)
		{
			GdiDC oDC = GdiGetDC(hdc);
			if (oDC == null || !(GdiGet(hpal) is GdiPalette)) {
				return null;
			}
			return (void*)GdiSelect(oDC, ref oDC.hPalette, (nint)hpal);
		}

		/// <summary>The devices are true colour: no palette entries are mapped (0); GDI_ERROR for a bad DC.</summary>
		public static uint RealizePalette(void* hdc)
		{
			return GdiGetDC(hdc) == null ? 0xFFFFFFFF : 0u;
		}

		/// <summary>
		/// Fills LOGPEN, LOGBRUSH, LOGFONT, BITMAP (bitmaps; icons and cursors are described as a
		/// BITMAP of their size too) or the entry count of a palette; returns the bytes written, or
		/// the size needed when lpvObject is null; 0 for anything else.
		/// </summary>
		public static int GetObject(void* hgdiobj, int cbBuffer, void* lpvObject)
		{
			GdiObject o = GdiGet(hgdiobj);
			switch (o) {
				case GdiPen oPen: {
					var s = new _winLOGPEN { lopnStyle = (uint)oPen.nStyle, lopnWidth = new _winPOINT { x = oPen.nWidth }, lopnColor = oPen.nColor };
					return GdiCopyOut(&s, sizeof(_winLOGPEN), cbBuffer, lpvObject);
				}
				case GdiBrush oBrush: {
					var s = new _winLOGBRUSH { lbStyle = (uint)oBrush.nStyle, lbColor = oBrush.nColor, lbHatch = oBrush.nHatch };
					return GdiCopyOut(&s, sizeof(_winLOGBRUSH), cbBuffer, lpvObject);
				}
				case GdiFont oFont: {
					_winLOGFONT s = oFont.sLogFont;
					return GdiCopyOut(&s, sizeof(_winLOGFONT), cbBuffer, lpvObject);
				}
				case GdiBitmap oBitmap:
					return GdiBitmapOut(oBitmap.nWidth, oBitmap.nHeight, oBitmap.nPlanes, oBitmap.nBitsPixel, cbBuffer, lpvObject);
				case GdiPalette oPalette: {
					ushort n = (ushort)oPalette.nEntries;
					return GdiCopyOut(&n, sizeof(ushort), cbBuffer, lpvObject);
				}
			}
			IconObject oIcon = IconGet(hgdiobj);
			if (oIcon != null) {
				return GdiBitmapOut(oIcon.nWidth, oIcon.nHeight, 1, oIcon.nBitsPixel, cbBuffer, lpvObject);
			}
			return 0;
		}

		private static int GdiBitmapOut(int nWidth, int nHeight, int nPlanes, int nBitsPixel, int cbBuffer, void* lpvObject)
		{
			var s = new _WINBITMAP {
				bmType = 0,
				bmWidth = nWidth,
				bmHeight = nHeight,
				bmWidthBytes = ((nWidth * nBitsPixel + 15) / 16) * 2,
				bmPlanes = (ushort)nPlanes,
				bmBitsPixel = (ushort)nBitsPixel,
				bmBits = null };
			return GdiCopyOut(&s, sizeof(_WINBITMAP), cbBuffer, lpvObject);
		}

		private static int GdiCopyOut(void* pSource, int nSize, int cbBuffer, void* lpvObject)
		{
			if (lpvObject == null) {
				return nSize;
			}
			int n = Math.Min(nSize, Math.Max(cbBuffer, 0));
			Buffer.MemoryCopy(pSource, lpvObject, n, n);
			return n;
		}

		#endregion

		#region Text metrics

		/// <summary>
		/// The plain font model: lfHeight > 0 is the cell height h, lfHeight < 0 the character
		/// height c with h = round(c*16/13), 0 means 16; internal leading round(h*3/16), descent
		/// round(h/5), average width lfWidth or round(h*7/16), maximum width twice that.
		/// </summary>
		private static _WINTEXTMETRIC GdiTextMetrics(GdiDC oDC)
		{
			_winLOGFONT sFont = (GdiGet((void*)oDC.hFont) as GdiFont)?.sLogFont ?? default;
			int nHeight;
			if (sFont.lfHeight > 0) {
				nHeight = sFont.lfHeight;
			}
			else if (sFont.lfHeight < 0) {
				nHeight = (-sFont.lfHeight * 16 + 6) / 13;
			}
			else {
				nHeight = 16;
			}
			int nLeading = (nHeight * 3 + 8) / 16;
			if (sFont.lfHeight < 0) {
				nLeading = nHeight + sFont.lfHeight;
			}
			int nDescent = (nHeight + 2) / 5;
			int nAve = sFont.lfWidth > 0 ? sFont.lfWidth : (nHeight * 7 + 8) / 16;
			int nDpi = GdiDeviceCaps(oDC, LOGPIXELSY);
			return new _WINTEXTMETRIC {
				tmHeight = nHeight,
				tmAscent = nHeight - nDescent,
				tmDescent = nDescent,
				tmInternalLeading = nLeading,
				tmExternalLeading = 0,
				tmAveCharWidth = nAve,
				tmMaxCharWidth = nAve * 2,
				tmWeight = sFont.lfWeight == 0 ? 400 : sFont.lfWeight,
				tmOverhang = 0,
				tmDigitizedAspectX = nDpi,
				tmDigitizedAspectY = nDpi,
				tmFirstChar = 0x20,
				tmLastChar = 0xFF,
				tmDefaultChar = 0x1F,
				tmBreakChar = 0x20,
				tmItalic = sFont.lfItalic,
				tmUnderlined = sFont.lfUnderline,
				tmStruckOut = sFont.lfStrikeOut,
				// TMPF_FIXED_PITCH (bit 0) set means a variable pitch font; 6 = vector, TrueType.
				tmPitchAndFamily = (byte)((sFont.lfPitchAndFamily & 0xF0) | ((sFont.lfPitchAndFamily & 3) == 1 /* FIXED_PITCH */ ? 0 : 1) | 6),
				tmCharSet = sFont.lfCharSet };
		}

		public static bool GetTextMetrics(void* hdc, _WINTEXTMETRIC* lpMetries)
		{
			GdiDC oDC = GdiGetDC(hdc);
			if (oDC == null || lpMetries == null) {
				return false;
			}
			*lpMetries = GdiTextMetrics(oDC);
			return true;
		}

		#endregion

		#region Device contexts

		/// <summary>GetDC(null) is a DC of the screen; otherwise one of the window's client area.</summary>
		public static void* GetDC(void* hwnd)
		{
			if (hwnd != null && !IsWindow(hwnd)) {
				return null;
			}
			GdiDC oDC = GdiNewDC(GdiDCKind.Screen, false);
			oDC.hWnd = (nint)hwnd;
			oDC.lReleasable = true;
			return GdiAdd(oDC);
		}

		public static void* GetWindowDC(void* hwnd) => GetDC(hwnd);

		/// <summary>The DC BeginPaint hands out; ReleaseDC(hWnd, hDC) frees it.</summary>
		public static void* __CreateWindowDC(void* hWnd) => GetDC(hWnd);

		/// <summary>1 when hdc came from GetDC/GetWindowDC/BeginPaint for that window, else 0.</summary>
		public static int ReleaseDC(void* hwnd, void* hdc)
		{
			GdiDC oDC = GdiGetDC(hdc);
			if (oDC == null || !oDC.lReleasable || oDC.hWnd != (nint)hwnd) {
				return 0;
			}
			GdiFreeDC(hdc, oDC);
			return 1;
		}

		/// <summary>
		/// The screen: 1024x768, 32 bits, 96 dpi; printer DCs answer from PrinterDeviceCaps
		/// (Printing.cs); 0 for the indexes the library does not ask.
		/// </summary>
		public static int GetDeviceCaps(void* hdc, int nIndex)
		{
			GdiDC oDC = GdiGetDC(hdc);
			return oDC == null ? 0 : GdiDeviceCaps(oDC, nIndex);
		}

		internal static int GdiDeviceCaps(GdiDC oDC, int nIndex)
		{
			if (oDC.lPrinter) {
				return PrinterDeviceCaps(oDC, nIndex);
			}
			switch (nIndex) {
				case 8 /* HORZRES */: return 1024;
				case 10 /* VERTRES */: return 768;
				case 12 /* BITSPIXEL */: return 32;
				case 88 /* LOGPIXELSX */: return 96;
				case 90 /* LOGPIXELSY */: return 96;
			}
			return 0;
		}

		public static uint SetBkColor(void* hdc, uint crColor)
		{
			GdiDC oDC = GdiGetDC(hdc);
			return oDC == null ? 0xFFFFFFFF /* CLR_INVALID */ : GdiSwap(ref oDC.nBkColor, crColor);
		}

		/// <summary>Sets x to v and returns what x was.</summary>
		internal static T GdiSwap<T>(ref T x, T v)
		{
			T o = x;
			x = v;
			return o;
		}

		public static uint SetTextColor(void* hdc, uint crColor)
		{
			GdiDC oDC = GdiGetDC(hdc);
			return oDC == null ? 0xFFFFFFFF /* CLR_INVALID */ : GdiSwap(ref oDC.nTextColor, crColor);
		}

		public static int SetStretchBltMode(void* hdc, int iStretchMode)
		{
			GdiDC oDC = GdiGetDC(hdc);
			return oDC == null || iStretchMode < 1 || iStretchMode > 4 ? 0 : GdiSwap(ref oDC.nStretchMode, iStretchMode);
		}

		#endregion

		#region Drawing

		public static bool MoveToEx(void* hdc, int X, int y, _winPOINT* lpPoint)
		{
			GdiDC oDC = GdiDrawDC(hdc);
			if (oDC == null) {
				return false;
			}
			if (lpPoint != null) {
				lpPoint->x = oDC.nX;
				lpPoint->y = oDC.nY;
			}
			oDC.nX = X;
			oDC.nY = y;
			return true;
		}

		public static bool LineTo(void* hdc, int nXEnd, int nYEnd)
		{
			GdiDC oDC = GdiDrawDC(hdc);
			if (oDC == null) {
				return false;
			}
			GdiRecord(oDC, "LineTo", oDC.nX, oDC.nY, nXEnd, nYEnd);
			oDC.nX = nXEnd;
			oDC.nY = nYEnd;
			return true;
		}

		public static bool Rectangle(void* hdc, int X1, int Y1, int X2, int Y2)
		{
			return GdiDraw(hdc, "Rectangle", X1, Y1, X2, Y2);
		}

		public static bool PatBlt(void* hdc, int nXLeft, int nYLeft, int nWidth, int nHeight, uint Rop)
		{
			return GdiDraw(hdc, "PatBlt", nXLeft, nYLeft, nXLeft + nWidth, nYLeft + nHeight);
		}

		private static bool GdiDraw(void* hdc, string cName, int nLeft, int nTop, int nRight, int nBottom)
		{
			GdiDC oDC = GdiDrawDC(hdc);
			if (oDC == null) {
				return false;
			}
			GdiRecord(oDC, cName, nLeft, nTop, nRight, nBottom);
			return true;
		}

		/// <summary>A raster operation reads the source when its source bits differ from its pattern bits.</summary>
		private static bool GdiRopUsesSource(uint nRop)
		{
			return (((nRop >> 2) ^ nRop) & 0x00330000) != 0;
		}

		public static bool BitBlt(void* hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, void* hdcSrc, int nXSrc, int nYSrc, uint dwRop)
		{
			return (!GdiRopUsesSource(dwRop) || GdiGetDC(hdcSrc) != null) && GdiDraw(hdcDest, "BitBlt", nXDest, nYDest, nXDest + nWidth, nYDest + nHeight);
		}

		/// <summary>
		/// lpBits arrives as a 32-bit address (cImage computes it from the DIB in the arena) and is
		/// widened with __Ptr; returns the number of scan lines, nSrcHeight, or 0 on bad arguments.
		/// </summary>
		public static int StretchDIBits(void* hdc, int XDest, int yDest, int nDestWidth, int nDestHeight, int XSrc, int YSrc, int nSrcWidth, int nSrcHeight, uint lpBits, _WINBITMAPINFO* lpBitsInfo, uint iUsage, uint Rop)
		{
			GdiDC oDC = GdiDrawDC(hdc);
			void* pBits = __Ptr(lpBits);
			if (oDC == null || lpBitsInfo == null || (pBits == null && GdiRopUsesSource(Rop)) || lpBitsInfo->bmiHeader.biSize < 12) {
				return 0;
			}
			GdiRecord(oDC, "StretchDIBits", XDest, yDest, XDest + nDestWidth, yDest + nDestHeight);
			return Math.Abs(nSrcHeight);
		}

		public static bool FillRgn(void* hdc, void* hrgn, void* hbr)
		{
			var oRegion = GdiGet(hrgn) as GdiRegion;
			if (oRegion == null || !(GdiGet(hbr) is GdiBrush)) {
				return false;
			}
			_winRECT s = GdiBounds(oRegion.aRects);
			return GdiDraw(hdc, "FillRgn", s.left, s.top, s.right, s.bottom);
		}

		public static bool DrawIcon(void* hdc, int x, int y, void* hIcon)
		{
			IconObject oIcon = IconGet(hIcon);
			return oIcon != null && GdiDraw(hdc, "DrawIcon", x, y, x + oIcon.nWidth, y + oIcon.nHeight);
		}

		/// <summary>Zero width or height means the icon's own size (without DI_DEFAULTSIZE).</summary>
		public static bool DrawIconEx(void* hdc, int xLeft, int yTop, void* hIcon, int cxWidth, int cyWidth, uint istepIfAniCur, void* hbrFlickerFreeDraw, uint nFlags)
		{
			IconObject oIcon = IconGet(hIcon);
			if (oIcon == null) {
				return false;
			}
			int nWidth = cxWidth != 0 ? cxWidth : (nFlags & 8 /* DI_DEFAULTSIZE */) != 0 ? 32 : oIcon.nWidth;
			int nHeight = cyWidth != 0 ? cyWidth : (nFlags & 8 /* DI_DEFAULTSIZE */) != 0 ? 32 : oIcon.nHeight;
			return GdiDraw(hdc, "DrawIconEx", xLeft, yTop, xLeft + nWidth, yTop + nHeight);
		}

		public static bool TextOut(void* hdc, int nXStart, int nYStart, IntPtr lpString, int cbString)
		{
			GdiDC oDC = GdiDrawDC(hdc);
			if (oDC == null || cbString < 0) {
				return false;
			}
			string cText = XSharp.RT.Functions.Mem2String(lpString, (uint)cbString);
			_WINTEXTMETRIC sTM = GdiTextMetrics(oDC);
			GdiRecord(oDC, "TextOut", nXStart, nYStart, nXStart + cText.Length * sTM.tmAveCharWidth, nYStart + sTM.tmHeight, cText);
			return true;
		}

		#endregion

		#region Colours and rectangles

		/// <summary>Windows default colours (COLOR_BTNFACE 0xF0F0F0, COLOR_BTNSHADOW 0xA0A0A0, ...); 0 out of range.</summary>
		public static uint GetSysColor(int nIndex)
		{
			return nIndex >= 0 && nIndex < GdiState.aSysColors.Length ? GdiState.aSysColors[nIndex] : 0u;
		}

		public static byte GetRValue(uint rgb)
		{
			return (byte)(rgb & 0xFF);
		}

		public static byte GetGValue(uint rgb)
		{
			return (byte)((rgb >> 8) & 0xFF);
		}

		public static byte GetBValue(uint rgb)
		{
			return (byte)((rgb >> 16) & 0xFF);
		}

		public static bool IsRectEmpty(_winRECT* lprc)
		{
			return lprc == null || lprc->right <= lprc->left || lprc->bottom <= lprc->top;
		}

		public static bool SetRect(_winRECT* lprc, int xLeft, int yTop, int xRight, int yBottom)
		{
			if (lprc == null) {
				return false;
			}
			lprc->left = xLeft;
			lprc->top = yTop;
			lprc->right = xRight;
			lprc->bottom = yBottom;
			return true;
		}

		#endregion

		#region Enhanced metafiles

		/// <summary>
		/// A recording DC: what is drawn into it is kept (call names and rectangles); the file name,
		/// frame and description are not kept.
		/// </summary>
		public static void* CreateEnhMetaFile(void* hdcRef, IntPtr lpFilename, _winRECT* lpRect, IntPtr lpDescription)
		{
			return GdiAddDCOf(GdiDCKind.MetaFile, hdcRef);
		}

		/// <summary>Ends the recording: the DC is deleted and a metafile handle (0x60000+) returned.</summary>
		public static void* CloseEnhMetaFile(void* hdc)
		{
			GdiDC oDC = GdiGetDC(hdc);
			if (oDC == null || oDC.nDCKind != GdiDCKind.MetaFile) {
				return null;
			}
			GdiFreeDC(hdc, oDC);
			lock (GdiState.oLock) {
				nint h = GdiState.nNextMetaFile++;
				GdiState.aMetaFiles[h] = oDC.aCalls;
				return (void*)h;
			}
		}

		/// <summary>Replays the records into the target DC's log (after a "PlayEnhMetaFile" entry), unscaled.</summary>
		public static bool PlayEnhMetaFile(void* hdc, void* hemf, _winRECT* lpRect)
		{
			GdiDC oDC = GdiDrawDC(hdc);
			List<GdiCall> aRecords;
			lock (GdiState.oLock) {
				GdiState.aMetaFiles.TryGetValue((nint)hemf, out aRecords);
			}
			if (oDC == null || aRecords == null || lpRect == null) {
				return false;
			}
			GdiRecord(oDC, "PlayEnhMetaFile", lpRect->left, lpRect->top, lpRect->right, lpRect->bottom);
			foreach (GdiCall oCall in aRecords) {
				GdiRecord(oDC, oCall.cName, oCall.sRect.left, oCall.sRect.top, oCall.sRect.right, oCall.sRect.bottom, oCall.cText);
			}
			return true;
		}

		public static bool DeleteEnhMetaFile(void* hemf)
		{
			lock (GdiState.oLock) {
				return GdiState.aMetaFiles.Remove((nint)hemf);
			}
		}

		#endregion
	}
}
