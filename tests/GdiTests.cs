/*
 * Checks the GDI wrapper classes for colour, brush, pen, font, bitmap, icon, pointer and image
 * list. It reads the created objects back with GetObject, compares handles with stock objects, and
 * inspects what drawing calls logged in GdiLog and DragState. LogFont and Psz are local helpers,
 * and TestWindow supplies a visible top-level window that ImageTests uses too.
 */
using System;
using Classmate;
using VO;
using VOWin32APILibrary;
using XSharp;
using static VOWin32APILibrary.Functions;

namespace Classmate.Tests
{
	public unsafe class GdiTests
	{
		public GdiTests() => User.Reset();

		[Fact]
		public void ColorFromRgbValuesAndFromAColorRef()
		{
			// A component above 255 keeps only its low byte: 300 becomes 44. ColorRef packs red
			// into the low byte, then green, then blue, giving 0x2C140A.
			cColor oColor = new cColor(10, 20, 300);
			Assert.Equal((10u, 20u, 44u, 0x2C140Au), (oColor.Red, oColor.Green, oColor.Blue, oColor.ColorRef));
			// A COLORREF unpacks in the same byte order, with red in the low byte.
			oColor = new cColor(0x302010u);
			Assert.Equal((0x10u, 0x20u, 0x30u), (oColor.Red, oColor.Green, oColor.Blue));
		}

		[Fact]
		public void BrushOfAStockIdAColourAndAHatchStyle()
		{
			_winLOGBRUSH s;
			Assert.True(new cBrush(4).Handle() == GetStockObject(4));
			cBrush oBrush = new cBrush(new __Usual(new cColor(255, 0, 0)));
			GetObject(oBrush.Handle(), sizeof(_winLOGBRUSH), &s);
			// Style 0 is a solid brush, and red reads back as 0xFF.
			Assert.Equal((0u, 0xFFu), (s.lbStyle, s.lbColor));
			oBrush = new cBrush(new __Usual(new cColor(0, 0, 255)), 5 /* HS_DIAGCROSS */);
			void* hBrush = oBrush.Handle();
			GetObject(hBrush, sizeof(_winLOGBRUSH), &s);
			// Style 2 is a hatched brush; blue reads back as 0xFF0000 with hatch 5.
			Assert.Equal((2u, 0xFF0000u, (nint)5), (s.lbStyle, s.lbColor, s.lbHatch));
			oBrush.Destroy();
			// GetObject answers 0 for the freed handle, which shows that Destroy deleted it.
			Assert.Equal(0, GetObject(hBrush, 0, null));
		}

		[Fact]
		public void PenOfAStyleWidthAndColour()
		{
			_winLOGPEN s;
			GetObject(new cPen(new __Usual(new cColor(0, 128, 0)), 1 /* PS_DASH */, 3).Handle(), sizeof(_winLOGPEN), &s);
			// Green 128 reads back as 0x8000.
			Assert.Equal((1u, 3, 0x8000u), (s.lopnStyle, s.lopnWidth.x, s.lopnColor));
			Assert.True(new cPen().Handle() == GetStockObject(7 /* BLACK_PEN */));
		}

		[Fact]
		public void FontAttributesReachTheCreatedFont()
		{
			cFont oFont = new cFont(__Usual._NIL, 12, "Arial");
			oFont.Bold = true;
			oFont.Italic = true;
			oFont.Underline = true;
			oFont.Strikethru = true;
			oFont.Width = 7;
			oFont.CharSet = 161 /* GREEK_CHARSET */;
			_winLOGFONT s = LogFont(oFont.Handle());
			// At 96 pixels per inch, 12 points give a height of -16 (12 × 96 / 72). Weight 700 is
			// bold, and 255 marks each set flag.
			Assert.Equal((-16, 7, 700, 255, 255, 255, 161), (s.lfHeight, s.lfWidth, s.lfWeight, s.lfItalic, s.lfUnderline, s.lfStrikeOut, s.lfCharSet));
			Assert.Equal("Arial", new string((sbyte*)s.lfFaceName));
			oFont.Height = -20;
			Assert.Equal(-20, LogFont(oFont.Handle()).lfHeight);
		}

		[Fact]
		public void PointSizeFollowsTheDevicePixelsPerInch()
		{
			void* hPrinter = CreateIC(Psz("WINSPOOL"), Psz("Printer"), IntPtr.Zero, null);
			cFont oFont = new cFont();
			oFont.SetPointSize(12, hPrinter);
			// The printer here has 600 pixels per inch: 12 × 600 / 72 gives -100, and 100 × 72 /
			// 600 gives back 12.
			Assert.Equal(-100, oFont.Height);
			Assert.Equal(1200, (int)(oFont.GetPointSize(hPrinter) * 100));
			oFont.SetPointSize(10, null);
			// 10 × 96 / 72 is 13.33, rounded to 13; converting back, 13 × 72 / 96 gives 9.75.
			Assert.Equal(-13, oFont.Height);
			Assert.Equal(9.75, (double)oFont.GetPointSize(null));
			// A positive height is a cell height, which includes internal leading, so the point
			// size still comes out as 9.75.
			oFont.Height = 16;
			Assert.Equal(9.75, (double)oFont.GetPointSize(null));
		}

		[Fact]
		public void StockFontReportsItsAttributesUntilChanged()
		{
			cFont oFont = new cFont(17 /* DEFAULT_GUI_FONT */);
			Assert.True(oFont.Handle() == GetStockObject(17));
			Assert.Equal((-11, "MS Shell Dlg", true), (oFont.Height, oFont.FaceName, oFont.IsStock));
			oFont.Bold = true;
			// Changing an attribute replaces the stock font with a created one that keeps the
			// stock height.
			Assert.Equal((false, -11, 700), (oFont.IsStock, LogFont(oFont.Handle()).lfHeight, LogFont(oFont.Handle()).lfWeight));
		}

		[Fact]
		public void BitmapFromAResourceAndAFile()
		{
			cBitmap oBitmap = new cBitmap(900);
			Assert.Equal((4, 4), (oBitmap.Size.Width, oBitmap.Size.Height));
			void* hDC = GetDC(null);
			// The 4 by 4 bitmap drawn at 5,6 is logged as BitBlt over 5..9 and 6..10.
			Assert.True(oBitmap.Draw(hDC, 5, 6, 100, 0, 0, 0));
			ImageTests.AssertDrawn("BitBlt", 5, 6, 9, 10);
			oBitmap = new cBitmap(ImageTests.WriteBmp(6, 3, 8, 16));
			Assert.Equal((6, 3), (oBitmap.Size.Width, oBitmap.Size.Height));
			oBitmap.Destroy();
			// After Destroy the bitmap has no size, and Draw fails.
			Assert.Null(oBitmap.Size);
			Assert.False(oBitmap.Draw(hDC, 0, 0, 0, 0, 0, 0));
		}

		[Fact]
		public void IconFromAResourceAHandleAndAFile()
		{
			cIcon oIcon = new cIcon(901);
			void* hDC = GetDC(null);
			Assert.True(oIcon.Draw(hDC, 1, 2));
			// The icon is drawn 16 pixels square from 1,2.
			ImageTests.AssertDrawn("DrawIcon", 1, 2, 17, 18);
			// A handle given is borrowed: Destroy leaves the icon.
			new cIcon(__Usual._NIL, (IntPtr)oIcon.Handle()).Destroy();
			Assert.True(oIcon.Draw(hDC));
			Assert.True(oIcon.ExtractIcon(typeof(GdiTests).Assembly.Location, 0));
			// A failed extraction leaves the icon with no handle.
			Assert.False(oIcon.ExtractIcon(ImageTests.WriteBmp(1, 1, 24, 0), 0));
			Assert.True(oIcon.Handle() == null);
		}

		[Fact]
		public void PointerOfAStandardCursorMovesInsideItsClipRectangle()
		{
			cPointer oPointer = new cPointer((IntPtr)32515 /* IDC_CROSS */);
			Assert.True(oPointer.Handle() == LoadCursor(null, (IntPtr)32515));
			oPointer.Position = new cPoint(300, 200);
			Assert.Equal((300, 200), (oPointer.Position.X, oPointer.Position.Y));
			Assert.True(oPointer.Confine(new cBoundingBox(new __Usual(new cPoint(10, 20)), new __Usual(new cDimension(100, 50)))));
			// Confining to the box of size 100 by 50 at 10,20 pulls the pointer to the box's
			// top-left corner.
			Assert.Equal((10, 20), (oPointer.Position.X, oPointer.Position.Y));
			oPointer.Position = new cPoint(500, 500);
			// A point outside the box is clamped to its last pixel: 10 + 100 - 1 = 109 and 20 + 50
			// - 1 = 69.
			Assert.Equal((109, 69), (oPointer.Position.X, oPointer.Position.Y));
			// Releases the clip, so the pointer is no longer held inside the box.
			oPointer.Confine(null);
		}

		[Fact]
		public void ImageListTakesImagesAndDragsOneOverAWindow()
		{
			cImageList oList = new cImageList(4, new __Usual(new cDimension(4, 4)), 0x19 /* ILC_COLOR24 | ILC_MASK */, 2);
			Assert.Equal(0, oList.AddBitmap(new cBitmap(900), null));
			// The 12 by 4 bitmap is cut into three 4 by 4 images at indexes 1 to 3, so the next
			// add lands at 4.
			Assert.Equal(1, oList.AddBitmap(new cBitmap(ImageTests.WriteBmp(12, 4, 24, 0)), new cBitmap(ImageTests.WriteBmp(12, 4, 1, 0))));
			Assert.Equal(4, oList.AddMasked(new cBitmap(900), new cColor(255, 0, 255)));
			Assert.Equal(5, oList.AddIcon(new cIcon(901)));
			Assert.Equal((6, 4, 4), (oList.ImageCount, oList.ImageSize.Width, oList.ImageSize.Height));

			TestWindow oWindow = new TestWindow();
			oList.DragHotSpot = new cPoint(2, 3);
			Assert.True(oList.BeginDrag(5));
			Assert.True(oList.DragEnter(oWindow, new cPoint(10, 10)));
			// The client point becomes a point of the whole window.
			_winRECT r;
			_winPOINT p = default;
			GetWindowRect((void*)oWindow.hWnd, &r);
			ClientToScreen((void*)oWindow.hWnd, &p);
			// DragEnter shifts the client point by the client origin's offset from the window's
			// corner, and keeps the hot spot's y of 3.
			Assert.Equal((oWindow.hWnd, 10 + p.x - r.left, 10 + p.y - r.top, 3), (DragState.LockWindow, DragState.X, DragState.Y, DragState.HotSpotY));
			Assert.True(oList.DragMove(new cPoint(30, 40)));
			Assert.Equal((30 + p.x - r.left, 40 + p.y - r.top), (DragState.X, DragState.Y));
			Assert.True(oList.DragLeave());
			oList.EndDrag();
			Assert.False(DragState.Dragging);
		}

		private static _winLOGFONT LogFont(void* hFont)
		{
			_winLOGFONT s;
			GetObject(hFont, sizeof(_winLOGFONT), &s);
			return s;
		}

		/// <summary>
		/// Allocates an unmanaged copy of the string for CreateIC.
		/// </summary>
		private static IntPtr Psz(string c) => XSharp.RT.Functions.StringAlloc(c);
	}

	/// <summary>A top-level window of the test program.</summary>
	internal unsafe class TestWindow : cWindow
	{
		public TestWindow() => _CreateWindow("GdiTestWindow", 0, "Test", WS_OVERLAPPEDWINDOW | WS_VISIBLE, 100, 50, 300, 200, null, null);
	}
}
