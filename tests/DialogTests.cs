/*
 * Checks modal and modeless dialogs built from dialog resource 200 and the plain template 210. It
 * verifies that Show blocks until EndDialog, that the owner is disabled while a modal dialog runs
 * and enabled again afterwards, and that Result holds the EndDialog value. The two user dialog
 * classes react to a WM_COMMAND for button 201 and note whether their parent was enabled at that
 * moment.
 */
using System;
using Classmate;
using VOWin32APILibrary;
using XSharp;
using static VOWin32APILibrary.Functions;

namespace Classmate.Tests
{
	public unsafe class DialogTests
	{
		public DialogTests() => User.Reset();

		/// <summary>Button 201 ends the dialog with 5; the owner's state is noted then.</summary>
		private class cUserDialog : cDialog
		{
			public bool lOwnerEnabled = true;
			public cUserDialog(params __Usual[] a) : base(a) { }
			public override int OnCommand(cEvent e)
			{
				// Only button 201 is handled; any other command answers 0.
				if (e.wParam != 201)
					return 0;
				// Read while the dialog is still up, so the test can see that the owner was
				// disabled during the modal loop.
				lOwnerEnabled = IsWindowEnabled(ParenthWnd);
				return EndDialog(5) ? 1 : 0;
			}
		}

		/// <summary>Once it shows, the user does nMsg(nParam); button 201 ends it with 5.</summary>
		private class cUserModal : cModalDialog
		{
			public uint nMsg, nParam;
			public bool lOwnerEnabled = true;
			public cUserModal(params __Usual[] a) : base(a) { }
			public override int OnInitDialog(cEvent e)
			{
				// Posting rather than sending queues the message, so the dialog's own loop handles
				// it after initialisation completes.
				PostMessage(nMsg, (int)nParam, 0);
				return base.OnInitDialog(e);
			}
			public override int OnCommand(cEvent e)
			{
				if (e.wParam != 201)
					return 0;
				lOwnerEnabled = IsWindowEnabled(ParenthWnd);
				return EndDialog(5) ? 1 : 0;
			}
		}

		[Fact]
		public void DialogRunsModallyUntilClosedOrReturnsAtOnce()
		{
			// With false the dialog is modeless, and Show returns at once.
			cDialog oOwner = new cDialog(__Usual._NIL, 200, false);
			Assert.True(oOwner.Show(SW_SHOWNORMAL));
			Assert.True(oOwner.IsVisible());
			Assert.Equal("Dialog 200", oOwner.Caption);
			Assert.True(GetDlgItem(oOwner.Handle(), 201) != null);

			cUserDialog oDialog = new cUserDialog(oOwner, new __Usual(new cResourceID(200)), true);
			// Posted before Show, so the modal loop picks it up and ends the dialog; Show returns
			// only after that.
			oDialog.PostMessage(WM_COMMAND, 201, 0);
			Assert.True(oDialog.Show(SW_SHOWNORMAL));
			Assert.False(oDialog.lOwnerEnabled);
			Assert.True(IsWindowEnabled(oOwner.Handle()));
			Assert.Equal(5, oDialog.Result);

			// A dialog shown over a window with the focus takes the keys.
			SetFocus(GetDlgItem(oOwner.Handle(), 201));
			cDialog oModeless = new cDialog(oOwner, 200, false);
			oModeless.Show(SW_SHOWNORMAL);
			Assert.True(GetFocus() == oModeless.Handle() || IsChild(oModeless.Handle(), GetFocus()));
		}

		[Fact]
		public void ModalDialogReturnsTheEndDialogValue()
		{
			cDialog oOwner = new cDialog(__Usual._NIL, 200, false);
			oOwner.Show(SW_SHOWNORMAL);
			cUserModal oDialog = new cUserModal(oOwner, 200) { nMsg = WM_COMMAND, nParam = 201 };
			Assert.True(oDialog.Show(SW_SHOWNORMAL));
			Assert.Equal(5, oDialog.Result);
			Assert.False(oDialog.lOwnerEnabled);
			Assert.True(IsWindowEnabled(oOwner.Handle()));

			// Closing through the system menu ends the dialog without a value, which leaves Result
			// at 0.
			oDialog = new cUserModal(oOwner, 200) { nMsg = WM_SYSCOMMAND, nParam = SC_CLOSE };
			Assert.True(oDialog.Show(SW_SHOWNORMAL));
			Assert.Equal(0, oDialog.Result);
			// Show answers false when no dialog comes from id 299.
			Assert.False(new cModalDialog(oOwner, 299).Show(SW_SHOWNORMAL));
		}

		[Fact]
		public void ModalDialogRunsAPlainDialogTemplate()
		{
			// 210 is 200 as a DIALOG template: Enter clicks its button 201, which has the focus.
			cUserModal oDialog = new cUserModal(__Usual._NIL, 210) { nMsg = WM_KEYDOWN, nParam = VK_RETURN };
			Assert.True(oDialog.Show(SW_SHOWNORMAL));
			Assert.Equal(5, oDialog.Result);
		}
	}
}
