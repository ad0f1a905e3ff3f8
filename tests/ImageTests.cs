/*
 * Checks cImage loading BMP data from a file, from a string of the file's bytes, from an open file
 * handle and from a resource. It also covers writing and cloning, error reporting, drawing through
 * StretchDIBits, and a picture control that paints its image. WriteBmp builds the bitmap files in
 * the temporary folder, and AssertDrawn compares the last GDI call logged and its rectangle;
 * GdiTests uses both as well.
 */
using System;
using System.IO;
using Classmate;
using VOWin32APILibrary;
using XSharp;
using static VOWin32APILibrary.Functions;

namespace Classmate.Tests
{
	public unsafe class ImageTests
	{
		public ImageTests() => User.Reset();

		[Fact]
		public void LoadsABmpFromAFileAStringAndAnOpenFile()
		{
			string cFile = WriteBmp(5, 3, 8, 16);
			cImage oImage = new cImage();
			IntPtr hFile = XSharp.Core.Functions.FOpen2(cFile, 0);
			// The same object is loaded three ways, and each load must report 5 by 3 with 16
			// colours.
			foreach (Func<bool> fLoad in new Func<bool>[] { () => oImage.LoadFromFile(cFile), () => oImage.LoadFromDynaString(Classmate_Function.Functions.cmFileReadString(cFile)), () => oImage.LoadFromOpenFile((void*)hFile) })
				Assert.Equal((true, 5, 3, 16), (fLoad(), oImage.Width, oImage.Height, oImage.Colors));
		}

		[Fact]
		public void LoadsABitmapResource()
		{
			cImage oImage = new cImage();
			Assert.True(oImage.LoadFromResource(new cResourceID(900)));
			Assert.Equal((4, 4, 0), (oImage.Width, oImage.Height, oImage.Colors));
		}

		[Fact]
		public void WritesAndClonesTheSameBmp()
		{
			string cFile = WriteBmp(5, 3, 4, 16), cOut = cFile + ".out";
			cImage oImage = new cImage();
			oImage.LoadFromFile(cFile);
			Assert.True(oImage.Write2File(cOut));
			// The written file must match the input byte for byte.
			Assert.Equal(File.ReadAllBytes(cFile), File.ReadAllBytes(cOut));
			cImage oClone = oImage.Clone();
			Assert.True(oClone.Handle() != oImage.Handle());
			Assert.Equal((5, 3, 16), (oClone.Width, oClone.Height, oClone.Colors));
		}

		[Fact]
		public void FileThatIsNoBmpLeavesNoImageAndSaysWhy()
		{
			string cFile = Path.GetTempPath() + "GdiText.bmp";
			File.WriteAllText(cFile, "This text is not a bitmap, nor anything else.");
			cImage oImage = new cImage();
			// A valid image is loaded first, so the failing load must also clear it.
			oImage.LoadFromFile(WriteBmp(5, 3, 8, 16));
			Assert.False(oImage.LoadFromFile(cFile));
			Assert.Equal((false, 2, "Unknown file format"), (oImage.IsValid, oImage.LastError, oImage.LastErrorMessage));
			Assert.False(oImage.LoadFromFile(cFile + ".missing"));
			Assert.Equal((1, "File not found"), (oImage.LastError, oImage.LastErrorMessage));
		}

		[Fact]
		public void DrawStretchesIntoADC()
		{
			cImage oImage = new cImage();
			oImage.LoadFromFile(WriteBmp(5, 3, 8, 16));
			void* hDC = GetDC(null);
			void* hPalette = GetCurrentObject(hDC, 5 /* OBJ_PAL */);
			Assert.True(oImage.Draw(hDC, 1, 2, 50, 40, 0, 0, true));
			// The logged rectangle runs from the origin to origin plus size: 1 + 50 and 2 + 40.
			AssertDrawn("StretchDIBits", 1, 2, 51, 42);
			// Drawing must put back the palette the DC had before.
			Assert.True(GetCurrentObject(hDC, 5) == hPalette);
			// Keeping the aspect, 5 by 3 fills the width; not stretched, it is cut to its size.
			oImage.Draw(hDC, 1, 2, 50, 40, 0, 0, true, true);
			// 5 by 3 scaled to a width of 50 gives a height of 30, so the bottom is 2 + 30.
			AssertDrawn("StretchDIBits", 1, 2, 51, 32);
			oImage.Draw(hDC, 0, 0, 50, 40);
			// Without stretching, the image is drawn at its own 5 by 3.
			AssertDrawn("StretchDIBits", 0, 0, 5, 3);
		}

		[Fact]
		public void PictureControlPaintsItsImage()
		{
			TestWindow oWindow = new TestWindow();
			cPictureControl oPicture = new cPictureControl(new __Usual(oWindow), 950, new __Usual(new cPoint(10, 10)), new __Usual(new cDimension(100, 80)));
			InvalidateRect((void*)oPicture.hWnd, null, false);
			// With no image, painting must not fail.
			UpdateWindow((void*)oPicture.hWnd); // no image yet: nothing to draw
			oPicture.Image = new cImage();
			oPicture.Image.LoadFromFile(WriteBmp(5, 3, 24, 0));
			oPicture.Stretch = true;
			InvalidateRect((void*)oPicture.hWnd, null, false);
			UpdateWindow((void*)oPicture.hWnd);
			// The stretched image fills the 100 by 80 control, inset by 2 pixels on each side.
			AssertDrawn("StretchDIBits", 2, 2, 98, 78);
		}

		internal static void AssertDrawn(string cCall, int nLeft, int nTop, int nRight, int nBottom)
		{
			Assert.Equal((cCall, nLeft, nTop, nRight, nBottom), (GdiLog.LastCall, GdiLog.LastRect.left, GdiLog.LastRect.top, GdiLog.LastRect.right, GdiLog.LastRect.bottom));
		}

		/// <summary>A BMP file in the temporary folder (one a shape): nColors palette entries, then the bits.</summary>
		internal static string WriteBmp(int nWidth, int nHeight, int nBits, int nColors)
		{
			// 54 header bytes and 4 bytes per palette entry come first. Each row is rounded up to
			// whole 32-bit words: 5 pixels at 8 bits is 40 bits, which becomes 8 bytes, times 3
			// rows is 24. With 16 colours that gives an offset of 118 and a size of 142.
			int nOffBits = 54 + nColors * 4, nSize = nOffBits + (nWidth * nBits + 31) / 32 * 4 * nHeight;
			byte[] a = new byte[nSize];
			// Everything after the header is filled with the low byte of its index, which serves
			// as both palette and pixels.
			for (int i = 54; i < nSize; i++)
				a[i] = (byte)i;
			a[0] = (byte)'B';
			a[1] = (byte)'M';
			// Writes ints in machine byte order, which is little-endian on x86: the file size, the
			// offset of the bits, the 40-byte header size, width, height, 1 plane in the low half
			// with the bit count above it, and the count of colours used.
			foreach ((int nAt, int nValue) in new[] { (2, nSize), (10, nOffBits), (14, 40), (18, nWidth), (22, nHeight), (26, 1 | nBits << 16), (46, nColors) })
				BitConverter.TryWriteBytes(a.AsSpan(nAt), nValue);
			string cFile = Path.GetTempPath() + $"Gdi{nWidth}x{nHeight}x{nBits}.bmp";
			File.WriteAllBytes(cFile, a);
			return cFile;
		}
	}
}
