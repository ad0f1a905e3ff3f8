/*
 * Tests a message-box wrapper against a User layer that records the last box's caption, text,
 * owner, style and beep count, and returns queued or default answers. Each test resets that shared
 * state first, and parallel runs are disabled for the assembly because the tests share it and the
 * active window.
 */
using System;
using Classmate;
using VOWin32APILibrary;
using XSharp;
using static VOWin32APILibrary.Functions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Classmate.Tests
{
	public unsafe class MessageBoxTests
	{
		public MessageBoxTests() => User.Reset();

		[Fact]
		public void ShowAnswersWithTheButtonTheUserPressed()
		{
			IntPtr pClass = StringAlloc("Static");
			void* hOwner = CreateWindowEx(0, pClass, IntPtr.Zero, WS_VISIBLE, 0, 0, 200, 100, null, null, null, null);
			Assert.Equal((IntPtr)hOwner, (IntPtr)GetActiveWindow());

			cTextBox oBox = new cTextBox(new __Usual((IntPtr)hOwner), "Caption", "Text", MB_YESNO | MB_DEFBUTTON2, true);
			// With no queued answer, the box returns IDNO, the button picked by MB_DEFBUTTON2 in
			// MB_YESNO.
			Assert.Equal(IDNO, oBox.Show());
			Assert.Equal("Caption", User.LastMessageBoxCaption);
			Assert.Equal("Text", User.LastMessageBoxText);
			Assert.Equal((IntPtr)hOwner, User.LastMessageBoxOwner);
			Assert.Equal(1, User.BeepCount);

			User.QueueMessageBoxAnswer(IDCANCEL);
			// With a NIL owner the box still reports hOwner, the active window; built without the
			// trailing true, it shows style 0 and does not beep again.
			oBox = new cTextBox(__Usual._NIL, "Caption", "Other");
			Assert.Equal(IDCANCEL, oBox.Show());
			Assert.Equal((IntPtr)hOwner, User.LastMessageBoxOwner);
			Assert.Equal(0u, User.LastMessageBoxStyle);
			Assert.Equal(1, User.BeepCount);
		}

		private static IntPtr StringAlloc(string c) => (IntPtr)XSharp.RT.Functions.StringAlloc(c);
	}
}
