/*
 * Exercises single-line edit, rich edit and date-time picker controls on a window whose EditWindow
 * subclass counts edit and picker changes and records focus gains and losses. Keys go straight to
 * a control's window through Key, while User.SetKeyState sets the Insert state. The rich edit
 * tests cover RTF and plain text round trips (including text longer than one stream callback
 * call), character and paragraph formatting, FindText flags and ranges, saving to a file, and
 * printing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Classmate;
using VOWin32APILibrary;
using VO;
using XSharp;
using static VOWin32APILibrary.Functions;

namespace Classmate.Tests
{
	public unsafe class EditTests
	{
		public EditTests() => User.Reset();

		/// <summary>The program's window that holds the controls and counts their events.</summary>
		private class EditWindow : cWindow
		{
			public int nEditChanges, nDateChanges;
			public List<bool> aFocus = new List<bool>();
			public EditWindow() => _CreateWindow("EditTestWindow", 0, "Edit", (uint)(WS_OVERLAPPEDWINDOW | WS_VISIBLE), 0, 0, 400, 400, null, null);
			public override int OnEditChange(cControlEvent oEvent) { nEditChanges++; return 0; }
			public override int OnControlFocusChange(cControlFocusChangeEvent oEvent) { aFocus.Add(oEvent.GotFocus); return 0; }
			public override int OnDateTimePickerChange(cControlNotifyEvent oEvent) { nDateChanges++; return 0; }
		}

		/// <summary>
		/// Wraps any object as an __Usual for the constructors that take usual arguments.
		/// </summary>
		private static __Usual U(object o) => new __Usual(o);
		/// <summary>
		/// Returns the message's result.
		/// </summary>
		private static int Key(cWindow o, uint nMsg, int nKey) => SendMessage((void*)o.hWnd, nMsg, (uint)nKey, 0);

		[Fact]
		public void SingleLineEditTakesTextKeysAndReportsChangesAndFocus()
		{
			EditWindow oWin = new EditWindow();
			cSingleLineEdit oEdit = new cSingleLineEdit(U(oWin), 701, U(new cPoint(10, 10)), U(new cDimension(200, 20)));
			oEdit.TextValue = "Hello World";
			Assert.Equal(1, oWin.nEditChanges);
			// The end is exclusive: 6..11 covers the five letters of "World".
			oEdit.Selection = new cSelection(6, 11);
			Assert.Equal("World", oEdit.SelectedText);
			oEdit.SelectedText = "There";
			Assert.Equal("Hello There", oEdit.TextValue);
			Assert.True(oEdit.Modified);
			Assert.True(oEdit.Undo());
			Assert.Equal("Hello World", oEdit.TextValue);

			oEdit.CursorPosition = 5;
			// With override 2 the typed X overwrites the space at position 5, giving "HelloXWorld"
			// with no change in length.
			oEdit.InsertModeOverride = 2;
			Key(oEdit, WM_CHAR, 'X');
			Assert.Equal("HelloXWorld", oEdit.TextValue);
			oEdit.InsertModeOverride = 0;
			// With the override cleared, the Insert key state decides, and Y is inserted at 6,
			// which moves the caret to 7.
			User.SetKeyState(VK_INSERT, false, true);
			Key(oEdit, WM_CHAR, 'Y');
			Assert.Equal("HelloXYWorld", oEdit.TextValue);
			Assert.Equal(7, oEdit.CursorPosition);

			// The limit of 12 equals the current length, so Z is refused.
			oEdit.TextLimit = 12;
			Key(oEdit, WM_CHAR, 'Z');
			Assert.Equal("HelloXYWorld", oEdit.TextValue);
			// Read-only refuses typing even over a selection.
			oEdit.ReadOnly = true;
			oEdit.Selection = new cSelection(0, 5);
			Key(oEdit, WM_CHAR, 'Q');
			Assert.Equal("HelloXYWorld", oEdit.TextValue);
			// The five changes are: setting the text, replacing the selection, Undo, X and Y.
			Assert.Equal(5, oWin.nEditChanges);

			// Moving focus into the edit and then back to the window reports a gain followed by a
			// loss.
			oEdit.SetFocus();
			oWin.SetFocus();
			Assert.Equal(new[] { true, false }, oWin.aFocus);
		}

		[Fact]
		public void RichEditStreamsFormatsFindsAndSaves()
		{
			EditWindow oWin = new EditWindow();
			cRichEdit oRich = new cRichEdit(U(oWin), 702, U(new cPoint(0, 40)), U(new cDimension(300, 200)));
			string cRtf = @"{\rtf1\ansi The {\b quick} fox\par}";
			oRich.RTFValue = cRtf;
			Assert.Equal(cRtf, oRich.RTFValue);
			oRich.TextValue = "The quick brown fox\r\njumps over the lazy dog";
			Assert.Equal("The quick brown fox\r\njumps over the lazy dog", oRich.TextValue);
			Assert.Equal(1, oRich.GetLineFromCharPos(25));

			oRich.Selection = new cSelection(4, 9);
			Assert.Equal("quick", oRich.SelectedText);
			cFont oFont = new cFont(__Usual._NIL, 12, "Courier New");
			oFont.Bold = true;
			oRich.SetFont(oFont, SCF_SELECTION);
			oRich.SetTextColor(new cColor(255, 0, 0), SCF_SELECTION);
			oRich.SetProtected(true, SCF_SELECTION);
			// With true the getters report the formatting applied to the selection above; with
			// false they report formatting that was left unchanged.
			cFont oBack = oRich.GetFont(true);
			Assert.Equal("Courier New", oBack.FaceName);
			Assert.True(oBack.Bold);
			Assert.Equal(12, (int)Math.Round((double)oBack.GetPointSize(null)));
			// Red sits in the low byte of a COLORREF, so cColor(255, 0, 0) reads back as 0x0000FF.
			Assert.Equal(0x0000FFu, oRich.GetTextColor(true).ColorRef);
			Assert.True(oRich.GetProtected(true));
			Assert.False(oRich.GetProtected(false));
			Assert.False(oRich.GetFont(false).Bold);

			oRich.ParaAlignment = 3;    // PFA_CENTER
			oRich.PrimaryIndent = 720;
			oRich.SecondaryIndent = 360;
			oRich.RightMargin = 144;
			oRich.Numbering = 1;        // PFN_BULLET
			// Alignment and numbering come back as uint and the indents as int, so the boxed
			// values compare equal only with these types.
			Assert.Equal(new object[] { 3u, 720, 360, 144, 1u }, new object[] { oRich.ParaAlignment, oRich.PrimaryIndent, oRich.SecondaryIndent, oRich.RightMargin, oRich.Numbering });

			Assert.Equal(10, oRich.FindText("brown", 1 /* FR_DOWN */, new cRange(0, 30)));
			// A null range searches the whole text, and -1 means no match.
			Assert.Equal(-1, oRich.FindText("cat", 1, null));

			string cFile = Path.Combine(Path.GetTempPath(), "EditTests.txt");
			Assert.True(oRich.Save2File(cFile, SF_TEXT));
			Assert.Equal(oRich.TextValue, File.ReadAllText(cFile));
			File.Delete(cFile);

			cPrinter oPrinter = new cPrinter(new cPrintServer());
			Assert.True(oRich.SetTargetDevice(oPrinter));
			// Print must return the full text length, meaning every character was printed.
			Assert.Equal(oRich.TextLength, oRich.Print(oPrinter, null, null, true));
			Assert.True(oRich.SetTargetDevice(null));
		}

		[Fact]
		public void RichEditFindHonoursCaseWholeWordsAndTheRange()
		{
			EditWindow oWin = new EditWindow();
			cRichEdit oRich = new cRichEdit(U(oWin), 703, U(new cPoint(0, 40)), U(new cDimension(300, 200)));
			oRich.TextValue = "The quick brown fox";
			Assert.Equal(4, oRich.FindText("QUICK", 1, null));
			Assert.Equal(-1, oRich.FindText("QUICK", 1 | 4 /* FR_MATCHCASE */, null));
			// "he" occurs only inside "The", so a whole-word search finds nothing.
			Assert.Equal(-1, oRich.FindText("he", 1 | 2 /* FR_WHOLEWORD */, null));
			// "fox" occupies 16..19, so a range ending at 18 cuts it off, while 10..19 finds it at
			// 16.
			Assert.Equal(-1, oRich.FindText("fox", 1, new cRange(0, 18)));
			Assert.Equal(16, oRich.FindText("fox", 1, new cRange(10, 19)));
		}

		[Fact]
		public void RichEditStreamsTextLongerThanOneCallbackCall()
		{
			cRichEdit oRich = new cRichEdit(U(new EditWindow()), 705, U(new cPoint(0, 40)), U(new cDimension(300, 200)));
			// The 9000 characters go past a single callback call, and the trailing é checks that
			// non-ASCII text survives the stream.
			string cText = new string('x', 9000) + "\r\nend \u00e9";
			oRich.TextValue = cText;
			Assert.Equal(cText, oRich.TextValue);
		}

		[Fact]
		public void DateTimePickerHoldsDateTimeFormatRangeAndCalendarLook()
		{
			EditWindow oWin = new EditWindow();
			cDateTimePicker oPicker = new cDateTimePicker(U(oWin), 704, U(new cPoint(0, 250)), U(new cDimension(120, 20)));
			__Date dDate = XSharp.RT.Functions.ConDate(2024, 2, 28);
			oPicker.DateValue = dDate;
			oPicker.TimeValue = "09:05:30";
			Assert.Equal(dDate, oPicker.DateValue);
			Assert.Equal("09:05:30", oPicker.TimeValue);
			Assert.True(oPicker.SetFormat("dd.MM.yyyy HH:mm"));
			Assert.Equal("28.02.2024 09:05", oPicker.TextValue);

			// The maximum is 29 February at 23:00. The first Up reaches that date, the second
			// cannot pass it, and only one change is reported.
			_WINSYSTEMTIME sMax = new _WINSYSTEMTIME { wYear = 2024, wMonth = 2, wDay = 29, wHour = 23 };
			Assert.True(oPicker.SetRange(null, &sMax));
			Key(oPicker, WM_KEYDOWN, VK_UP);
			Key(oPicker, WM_KEYDOWN, VK_UP);
			Assert.Equal(XSharp.RT.Functions.ConDate(2024, 2, 29), oPicker.DateValue);
			Assert.Equal(1, oWin.nDateChanges);
			Assert.True(oPicker.Modified);

			cColor oColor = new cColor(0, 0, 255);
			Assert.True(oPicker.SetMonthControlColor(2 /* MCSC_TITLEBK */, oColor));
			Assert.Equal(oColor.ColorRef, oPicker.GetMonthControlColor(2).ColorRef);
			cFont oFont = new cFont(__Usual._NIL, 9, "Arial");
			oPicker.SetMonthControlFont(oFont);
			// DTM_GETMCFONT answers the month calendar's font handle, compared here as an int.
			Assert.Equal((int)(long)oFont.Handle(), oPicker.SendMessage(0x100A /* DTM_GETMCFONT */, 0, 0));

			// A null date time clears the picker: an empty date and an empty time.
			oPicker.SetDateTime(null);
			Assert.Equal(__Date.NullDate(), oPicker.DateValue);
			Assert.Equal("", oPicker.TimeValue);
		}
	}
}
