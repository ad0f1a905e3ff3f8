/*
 * Runs the common dialog wrappers against answers queued on User, then checks both the Win32
 * structure each Show handed over, as User recorded it, and the values the wrapper reads back
 * afterwards. Validation, cancel, default extensions and the modeless find dialog's messages,
 * pumped through a message loop to its owner, are covered too.
 */
using System;
using System.Collections.Generic;
using Classmate;
using VO;
using VOWin32APILibrary;
using XSharp;
using static VOWin32APILibrary.Functions;
using RT = XSharp.RT.Functions;

namespace Classmate.Tests
{
	public unsafe class CommonDialogTests
	{
		public CommonDialogTests() => User.Reset();

		private class cFindOwner : cWindow
		{
			public cFindDialog oFind;
			public List<string> aReceived = new List<string>();

			public cFindOwner() => _CreateWindow("CommonDialogTestOwner", 0, "Owner", (uint)WS_OVERLAPPEDWINDOW, 0, 0, 400, 300, null, null);

			public override int Dispatch(cEvent oEvent)
			{
				// Records each message the find dialog sends its owner as find text, replace text
				// and hex flags, before normal dispatch.
				if (oFind != null && oEvent.uMsg == oFind.MessageID)
					aReceived.Add(oFind.FindText + "|" + ((cReplaceDialog)oFind).ReplaceText + "|" + oFind.Flags.ToString("X"));
				return base.Dispatch(oEvent);
			}
		}

		[Fact]
		public void OpenDialogShowsItsSettingsAndGivesTheFilesPicked()
		{
			// A 2 x 2 array of NIL whose rows become (description, pattern) pairs.
			__Array aFilters = __Array.__ArrayNew(2, 2);
			string[] aTexts = { "Text", "*.txt", "All", "*.*" };
			// i / 2 picks the row and i % 2 the column, so i = 3 writes "*.*" into row 1, column
			// 1; ToObject unwraps the usual to the row's __Array.
			for (int i = 0; i < 4; i++)
				((__Array)__Usual.ToObject(aFilters[i / 2]))[i % 2] = aTexts[i];
			cOpenFileDialog oOpen = new cOpenFileDialog();
			oOpen.Caption = "Pick";
			oOpen.Filters = aFilters;
			oOpen.InitialDirectory = "C:\\Data";
			oOpen.DefaultExtension = "txt";
			oOpen.FilterIndex = 2;
			oOpen.Flags |= 0x200; // OFN_ALLOWMULTISELECT
			Assert.Equal("", oOpen.File); // nothing picked yet
			User.QueueFileAnswer("C:\\Data\\a.txt", "C:\\Data\\b.log");

			Assert.True(oOpen.Show(0));
			_WINOPENFILENAME sSeen = User.LastOpenFileName;
			Assert.Equal("Pick", RT.Psz2String(sSeen.lpstrTitle));
			// Pairs are joined by zero bytes and end with a second zero: 5 + 6 + 4 + 4 + 1 = 20
			// bytes.
			Assert.Equal("Text\0*.txt\0All\0*.*\0\0", RT.Mem2String((IntPtr)sSeen.lpstrFilter, 20));
			Assert.Equal("C:\\Data", RT.Psz2String(sSeen.lpstrInitialDir));
			Assert.Equal("txt", RT.Psz2String(sSeen.lpstrDefExt));
			Assert.True(sSeen.nFilterIndex == 2 && sSeen.Flags == 0x80220); // OFN_EXPLORER, OFN_ALLOWMULTISELECT, OFN_ENABLEHOOK
			// Files holds every path picked, while File gives the first.
			Assert.Equal(2u, RT.ALen(oOpen.Files));
			Assert.Equal("C:\\Data\\b.log", (string)oOpen.Files[1]);
			Assert.Equal("C:\\Data\\a.txt", oOpen.File);
			User.QueueFileAnswer("C:\\Data\\c.txt");
			Assert.True(oOpen.Show(0));
			Assert.Equal("C:\\Data\\c.txt", oOpen.File);
		}

		[Fact]
		public void ValidationRejectsAFileAndCancelLeavesNoError()
		{
			List<string> aAsked = new List<string>();
			// A code block that logs each name it is asked about and rejects any name containing
			// "bad".
			__Usual bValid = new __Usual(new Func<__Usual, __Usual>(c => { aAsked.Add(c); return !((string)c).Contains("bad"); }));
			cSaveFileDialog oSave = new cSaveFileDialog();
			oSave.DefaultExtension = "txt";
			oSave.CBValid = bValid;
			// The rejected first answer makes the dialog ask again, so one Show consumes both
			// queued answers.
			User.QueueFileAnswer("C:\\Out\\bad.txt");
			User.QueueFileAnswer("C:\\Out\\good");

			Assert.True(oSave.Show(0));
			// The extensionless answer has DefaultExtension appended before the code block sees
			// it.
			Assert.Equal(new[] { "C:\\Out\\bad.txt", "C:\\Out\\good.txt" }, aAsked);
			Assert.Equal("C:\\Out\\good.txt", oSave.File);
			// The dot in "C:\Out\good.txt" is at index 11, so the extension starts at 12.
			Assert.Equal(12, oSave.FileExtensionOffset);
			User.QueueFileAnswer("");
			Assert.False(oSave.Show(0));

			cOpenFileDialog oOpen = new cOpenFileDialog(null, "C:\\bad.txt");
			oOpen.CBValid = bValid;
			// The starting name is one the code block rejects; Show returns false and Error stays
			// 0.
			Assert.False(oOpen.Show(0));
			Assert.Equal(0u, oOpen.Error);
		}

		[Fact]
		public void ColorDialogStartsOnTheColourAndGivesTheOneChosen()
		{
			cColorDialog oDialog = new cColorDialog(null, new cColor(0x123456u));
			User.QueueColorAnswer(0xAABBCCu);

			Assert.True(oDialog.Show(0));
			// rgbResult shows the starting colour; the chosen one is read back only through
			// oDialog.Color.
			Assert.Equal(0x123456u, User.LastChooseColor.rgbResult);
			Assert.Equal(0xFFFFFFu, ((uint*)User.LastChooseColor.lpCustColors)[15]);
			Assert.Equal(0xAABBCCu, oDialog.Color.ColorRef);
		}

		[Fact]
		public void FontDialogStartsOnTheFontAndGivesTheOneChosen()
		{
			// The screen's device context, passed through as the printer DC.
			void* hDC = GetDC(null);
			cFontDialog oDialog = new cFontDialog(null, new cFont(0, 12, "Arial"));
			oDialog.Color = new cColor(0x00FF00u);
			oDialog.SizeRange = new cRange(8, 24);
			oDialog.PrinterDC = hDC;
			User.QueueFontAnswer("Courier New", 11.5, 0x0000FFu);

			Assert.True(oDialog.Show(0));
			_winLOGFONT sFont = User.LastLogFont;
			Assert.Equal("Arial", new string((sbyte*)sFont.lfFaceName));
			Assert.Equal(0x00FF00u, User.LastChooseFont.rgbColors);
			Assert.Equal(0x2149u, User.LastChooseFont.Flags); // + CF_EFFECTS, CF_LIMITSIZE
			Assert.True(User.LastChooseFont.nSizeMin == 8 && User.LastChooseFont.nSizeMax == 24);
			Assert.Equal((IntPtr)hDC, (IntPtr)User.LastChooseFont.hDC);
			Assert.Equal("Courier New", oDialog.Font.FaceName);
			// 11.5 points times 10 is compared as the integer 115 rather than as an exact float.
			Assert.Equal(115, (int)(oDialog.PointSize * 10.0));
			Assert.Equal(0x0000FFu, oDialog.Color.ColorRef);
		}

		[Fact]
		public void FindAndReplaceReachTheOwnerUntilTheDialogCloses()
		{
			cFindOwner oOwner = new cFindOwner();
			cReplaceDialog oDialog = new cReplaceDialog(oOwner, "abc", "xyz");
			oOwner.oFind = oDialog;
			// One answer per find message; each recorded flag value below is the queued bits plus
			// 0x100, as 0x0D gives 10D.
			User.QueueFindAnswer(0x0D); // FR_FINDNEXT | FR_MATCHCASE | FR_DOWN
			User.QueueFindAnswer(0x20, "abd", "xy"); // FR_REPLACEALL
			User.QueueFindAnswer(0x40); // FR_DIALOGTERM

			Assert.True(oDialog.Show(0));
			void* hDialog = (void*)oDialog.hWnd;
			Assert.True(IsWindowVisible(hDialog));
			_winMSG sMsg;
			// GetMessage returns false on WM_QUIT, ending the pump after the queued answers have
			// reached the owner's Dispatch.
			while (GetMessage(&sMsg, null, 0, 0))
				DispatchMessage(&sMsg);
			// The closing message brings no texts of its own, so it carries those of the previous
			// answer.
			Assert.Equal(new[] { "abc|xyz|10D", "abd|xy|120", "abd|xy|140" }, oOwner.aReceived);
			// Once closed, the window is gone and the dialog's GCHandle has been freed.
			Assert.False(IsWindow(hDialog) || oDialog.gch.IsAllocated);
			oDialog.Destroy();
			Assert.True(oDialog.Destroy()); // as the finalizer does after the program's Destroy

			// Texts longer than the 256-byte buffers are cut, each buffer keeping its terminator.
			oDialog = new cReplaceDialog(oOwner, new string('f', 300), new string('r', 300));
			Assert.Equal((new string('f', 255), new string('r', 255)), (oDialog.FindText, oDialog.ReplaceText));
		}

		[Fact]
		public void PrintDialogsTakeAndGiveTheirSettings()
		{
			cPrintDialog oPrint = new cPrintDialog(null);
			oPrint.MaxPage = 9;
			oPrint.FromPage = 2;
			oPrint.ToPage = 3;
			oPrint.Copies = 2;
			oPrint.Flags = 2; // PD_PAGENUMS
			User.QueuePrintAnswer(4, 6, 3, 2);
			Assert.True(oPrint.Show(0));
			_WINPRINTDLG sSeen = User.LastPrintDlg;
			// The structure carries the settings given before Show, with the minimum page set to
			// 1.
			Assert.Equal(new[] { 2, 3, 2, 1, 9 }, new int[] { sSeen.nFromPage, sSeen.nToPage, sSeen.nCopies, sSeen.nMinPage, sSeen.nMaxPage });
			// The hook flag appears only in the structure; oPrint.Flags still reads 2 afterwards.
			Assert.Equal(PD_ENABLEPRINTHOOK | 2, sSeen.Flags);
			Assert.Equal(new[] { 4, 6, 3 }, new int[] { oPrint.FromPage, oPrint.ToPage, oPrint.Copies });
			Assert.True(oPrint.Flags == 2 && oPrint.hDevMode != null && oPrint.hDevNames != null);
			User.QueueColorAnswer(0); // any other answer cancels
			Assert.False(oPrint.Show(0));

			cPrintSetupDialog oSetup = new cPrintSetupDialog(null);
			Assert.True(oSetup.Show(0));
			// Print setup sends its own flag and hook but leaves the wrapper's Flags at 0.
			Assert.Equal(PD_PRINTSETUP | PD_ENABLESETUPHOOK, User.LastPrintDlg.Flags);
			Assert.Equal(0u, oSetup.Flags);
			User.QueueColorAnswer(0);
			Assert.False(oSetup.Show(0));

			cPageSetupDialog oPage = new cPageSetupDialog(null);
			oPage.Margins = new cBoundingBox(1000, 1100, 1200, 1300);
			oPage.MinMargins = new cBoundingBox(500, 500, 500, 500);
			Assert.True(oPage.Show(0));
			// Setting Margins and MinMargins adds their flags to the hook flag.
			Assert.Equal((uint)(PSD_ENABLEPAGESETUPHOOK | PSD_MARGINS | PSD_MINMARGINS), User.LastPageSetupDlg.Flags);
			Assert.Equal(new[] { 1000, 1100, 1200, 1300 }, new[] { oPage.Margins.Left, oPage.Margins.Top, oPage.Margins.Right, oPage.Margins.Bottom });
			Assert.Equal(new[] { 21000, 29700 }, new[] { oPage.PaperSize.Width, oPage.PaperSize.Height });
			Assert.True(oPage.hDevMode != null);
			User.QueueColorAnswer(0);
			Assert.False(oPage.Show(0));
		}
	}
}
