// Stand-in for the Windows comctl32 image lists (ImageList_*) as the VO SDK wraps them: an image
// list is a handle (0x50000+) that keeps its image size, number of images and background colour,
// and a strip bitmap as wide as its images; drawing is checked and counted in
// GdiLog; the drag image state is readable through DragState.
using System;
using System.Collections.Generic;
using VO;

namespace VOWin32APILibrary
{
	/// <summary>The image list drag operation (ImageList_BeginDrag .. ImageList_EndDrag).</summary>
	public static class DragState
	{
		/// <summary>Between ImageList_BeginDrag and ImageList_EndDrag.</summary>
		public static bool Dragging { get; internal set; }

		public static int HotSpotX { get; internal set; }
		public static int HotSpotY { get; internal set; }

		/// <summary>The window of ImageList_DragEnter (IntPtr.Zero: the desktop or none).</summary>
		public static IntPtr LockWindow { get; internal set; }

		/// <summary>Position of the last DragEnter/DragMove, relative to the lock window.</summary>
		public static int X { get; internal set; }
		public static int Y { get; internal set; }

		internal static void Reset()
		{
			Dragging = false;
			HotSpotX = 0;
			HotSpotY = 0;
			LockWindow = IntPtr.Zero;
			X = 0;
			Y = 0;
		}
	}

	public static unsafe partial class Functions
	{
		internal sealed class ImageListObject
		{
			public int nCx;
			public int nCy;
			public int nCount;
			public uint nBkColor = 0xFFFFFFFF /* CLR_NONE */;
			public nint hbmImage;
			public nint hbmMask;
		}

		/// <summary>The image list table, in a class of its own so that it is ready whichever part of Functions runs first.</summary>
		private static class ImageListState
		{
			public static readonly object oLock = new object();
			public static readonly Dictionary<nint, ImageListObject> aLists = new Dictionary<nint, ImageListObject>();
			public static nint nNext = 0x50000;
		}

		private static ImageListObject ImageListGet(void* himl)
		{
			lock (ImageListState.oLock) {
				return ImageListState.aLists.TryGetValue((nint)himl, out ImageListObject o) ? o : null;
			}
		}

		/// <summary>ILC_COLOR4/8/16/24/32 give the depth (ILC_COLOR: 4); ILC_MASK (1) adds a mask.</summary>
		public static void* ImageList_Create(int cx, int cy, uint flags, int cInitial, int cGrow)
		{
			if (cx <= 0 || cy <= 0 || cInitial < 0) {
				return null;
			}
			int nBits = (int)(flags & 0xFE);
			if (nBits == 0) {
				nBits = 4;
			}
			var o = new ImageListObject { nCx = cx, nCy = cy };
			o.hbmImage = (nint)GdiNewBitmap(cx, cy, nBits);
			if ((flags & 1 /* ILC_MASK */) != 0) {
				o.hbmMask = (nint)GdiNewBitmap(cx, cy, 1);
			}
			lock (ImageListState.oLock) {
				nint h = ImageListState.nNext++;
				ImageListState.aLists[h] = o;
				return (void*)h;
			}
		}

		public static bool ImageList_Destroy(void* himl)
		{
			ImageListObject o;
			lock (ImageListState.oLock) {
				if (!ImageListState.aLists.TryGetValue((nint)himl, out o)) {
					return false;
				}
				ImageListState.aLists.Remove((nint)himl);
			}
			DeleteObject((void*)o.hbmImage);
			DeleteObject((void*)o.hbmMask);
			return true;
		}

		/// <summary>Adds as many images as the bitmap is wide (bitmap width / cx, at least 1); returns the first index, -1 on error.</summary>
		public static int ImageList_Add(void* himi, void* hbmImage, void* hbmMask)
		{
			ImageListObject o = ImageListGet(himi);
			var oBitmap = GdiGet(hbmImage) as GdiBitmap;
			if (o == null || oBitmap == null || (hbmMask != null && !(GdiGet(hbmMask) is GdiBitmap))) {
				return -1;
			}
			return ImageListAppend(o, Math.Max(oBitmap.nWidth / o.nCx, 1));
		}

		public static int ImageList_AddMasked(void* himo, void* hbmImage, uint crMasg)
		{
			return ImageList_Add(himo, hbmImage, null);
		}

		private static int ImageListAppend(ImageListObject o, int nImages)
		{
			int nFirst;
			lock (ImageListState.oLock) {
				nFirst = o.nCount;
				o.nCount += nImages;
			}
			// The strip bitmaps follow the number of images.
			foreach (nint h in new[] { o.hbmImage, o.hbmMask }) {
				if (GdiGet((void*)h) is GdiBitmap oBitmap) {
					oBitmap.nWidth = o.nCx * Math.Max(o.nCount, 1);
				}
			}
			return nFirst;
		}

		/// <summary>Appends the icon; returns its index, -1 on error.</summary>
		public static int ImageList_AddIcon(void* himl, void* hicon)
		{
			ImageListObject o = ImageListGet(himl);
			return o == null || IconGet(hicon) == null ? -1 : ImageListAppend(o, 1);
		}

		public static int ImageList_GetImageCount(void* himi)
		{
			ImageListObject o = ImageListGet(himi);
			return o == null ? 0 : o.nCount;
		}

		public static bool ImageList_GetIconSize(void* himl, int* cx, int* cy)
		{
			ImageListObject o = ImageListGet(himl);
			if (o == null || cx == null || cy == null) {
				return false;
			}
			*cx = o.nCx;
			*cy = o.nCy;
			return true;
		}

		/// <summary>Returns the previous colour (CLR_NONE 0xFFFFFFFF at first).</summary>
		public static uint ImageList_SetBkColor(void* himl, uint clrBK)
		{
			ImageListObject o = ImageListGet(himl);
			return o == null ? 0xFFFFFFFF /* CLR_NONE */ : GdiSwap(ref o.nBkColor, clrBK);
		}

		public static uint ImageList_GetBkColor(void* himl)
		{
			ImageListObject o = ImageListGet(himl);
			return o == null ? 0xFFFFFFFF /* CLR_NONE */ : o.nBkColor;
		}

		/// <summary>Checks image iImage and overlay mask iOverlay (1..15); overlays are not drawn, so not kept.</summary>
		public static bool ImageList_SetOverlayImage(void* himl, int iImage, int iOverlay)
		{
			ImageListObject o = ImageListGet(himl);
			if (o == null || iOverlay < 1 || iOverlay > 15 || iImage < -1 || iImage >= o.nCount) {
				return false;
			}
			return true;
		}

		public static bool ImageList_Draw(void* himl, int i, void* hdcDst, int x, int y, uint fStyle)
		{
			ImageListObject o = ImageListGet(himl);
			return o != null && i >= 0 && i < o.nCount && GdiDraw(hdcDst, "ImageList_Draw", x, y, x + o.nCx, y + o.nCy);
		}

		/// <summary>The strip bitmaps and the image's rectangle in them.</summary>
		public static bool ImageList_GetImageInfo(void* himl, int i, _winIMAGEINFO* pImageInfo)
		{
			ImageListObject o = ImageListGet(himl);
			if (o == null || pImageInfo == null || i < 0 || i >= o.nCount) {
				return false;
			}
			pImageInfo->hbmImage = (void*)o.hbmImage;
			pImageInfo->hbmMask = (void*)o.hbmMask;
			pImageInfo->Unused1 = 0;
			pImageInfo->Unused2 = 0;
			pImageInfo->rcImage = new _winRECT { left = i * o.nCx, top = 0, right = (i + 1) * o.nCx, bottom = o.nCy };
			return true;
		}

		#region Drag

		public static bool ImageList_BeginDrag(void* himlTrack, int iTrack, int dxHotspot, int dyHotspot)
		{
			ImageListObject o = ImageListGet(himlTrack);
			if (o == null || iTrack < 0 || iTrack >= o.nCount || DragState.Dragging) {
				return false;
			}
			DragState.Reset();
			DragState.Dragging = true;
			DragState.HotSpotX = dxHotspot;
			DragState.HotSpotY = dyHotspot;
			return true;
		}

		/// <summary>Locks the window (null: the desktop); the drag image is at (x, y).</summary>
		public static bool ImageList_DragEnter(void* hwndLock, int x, int Y)
		{
			if (!DragState.Dragging || (hwndLock != null && !IsWindow(hwndLock))) {
				return false;
			}
			DragState.LockWindow = (IntPtr)hwndLock;
			DragState.X = x;
			DragState.Y = Y;
			return true;
		}

		public static bool ImageList_DragMove(int x, int Y)
		{
			if (!DragState.Dragging) {
				return false;
			}
			DragState.X = x;
			DragState.Y = Y;
			return true;
		}

		public static bool ImageList_DragShowNolock(bool fShow)
		{
			return DragState.Dragging;
		}

		/// <summary>Unlocks the window.</summary>
		public static bool ImageList_DragLeave(void* hwndLock)
		{
			if (!DragState.Dragging) {
				return false;
			}
			DragState.LockWindow = IntPtr.Zero;
			return true;
		}

		public static void ImageList_EndDrag()
		{
			DragState.Reset();
		}

		#endregion
	}
}
