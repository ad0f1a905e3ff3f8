// An example program that uses the library: an MDI shell with a menu and a status bar, two
// children, the find dialog, the open-file dialog and a message box, run by the ordinary message
// loop until the shell is closed. The user is played on the Windows stand-in: whenever the program
// is idle, a timer takes the user's next step (a menu command and the answers the user gives).
using System;
using System.Runtime.InteropServices;
using Classmate;
using VO;
using VOWin32APILibrary;
using XSharp;
using static VOWin32APILibrary.Functions;

unsafe class cExampleShell : cMDIShell
{
	public cFindDialog oFind;
	private int nChildren;

	public cExampleShell()
	{
		cMenu oFile = new cMenu(), oMenu = new cMenu();
		oFile.AppendItem(new cMenuItem { Caption = "&New", MenuID = 101, symCommand = "FileNew", Description = "Opens a new window" });
		oFile.AppendItem(new cMenuItem { Caption = "&Find...", MenuID = 102, symCommand = "EditFind", Description = "Finds a text" });
		oFile.AppendItem(new cMenuItem { Caption = "&Open...", MenuID = 103, symCommand = "FileOpen", Description = "Opens a file" });
		oFile.AppendItem(new cMenuItem { Caption = "&About", MenuID = 104, symCommand = "HelpAbout", Description = "About the example" });
		oFile.AppendItem(new cMenuItem { Caption = "E&xit", MenuID = 105, symCommand = "FileExit", Description = "Ends the example" });
		oMenu.AppendItem(new cMenuItem { Caption = "&File", ChildMenu = oFile });
		Menu = oMenu;
		StatusBar = new cStatusBar(this);
		Caption = "Example";
	}

	public void FileNew()
	{
		cMDIChild oChild = new cMDIChild(this);
		oChild.Caption = "Document " + ++nChildren;
		Console.WriteLine("opened child: " + oChild.Caption + ", children open: " + XSharp.RT.Functions.ALen(MDIChildren));
	}

	public void EditFind()
	{
		oFind = new cFindDialog(this, "");
		Console.WriteLine("find dialog shown: " + oFind.Show(SW_SHOWNORMAL));
	}

	public void FileOpen()
	{
		cOpenFileDialog oOpen = new cOpenFileDialog(this, "");
		oOpen.Show(SW_SHOWNORMAL);
		Console.WriteLine("file picked: " + oOpen.File);
	}

	public void HelpAbout()
	{
		int nButton = new cTextBox(this, "About", "An example of the library", MB_OKCANCEL).Show();
		Console.WriteLine("message box answered: " + (nButton == IDOK ? "OK" : "Cancel"));
	}

	public void FileExit() => EndWindow();

	public override int Dispatch(cEvent oEvent)
	{
		if (oFind != null && oEvent.uMsg == oFind.MessageID && (oFind.Flags & 0x08) != 0)
			Console.WriteLine("find received: " + oFind.FindText);
		return base.Dispatch(oEvent);
	}

	public override int OnDestroy(cEvent oEvent)
	{
		Console.WriteLine("shell closed");
		return base.OnDestroy(oEvent);
	}
}

unsafe static class Program
{
	delegate void TimerProc(void* hWnd, uint uMsg, uint nID, uint nTime);

	static cExampleShell oShell;
	static int nStep;
	static readonly TimerProc delUser = UserStep;

	/// <summary>The user: one step each time the program is idle.</summary>
	static void UserStep(void* hWnd, uint uMsg, uint nID, uint nTime)
	{
		switch (nStep++)
		{
			case 0: case 1: Command(101); break;
			case 2: User.QueueFindAnswer(0x09, "needle"); User.QueueFindAnswer(0x40); Command(102); break;
			case 3: User.QueueFileAnswer("C:\\Documents\\report.txt"); Command(103); break;
			case 4: User.QueueMessageBoxAnswer(IDOK); Command(104); break;
			default: KillTimer(null, nID); Command(105); break;
		}
	}

	static void Command(uint nID) => PostMessage(oShell.Handle(), WM_COMMAND, nID, 0);

	static void Main()
	{
		_winMSG sMsg;

		oShell = new cExampleShell();
		oShell.Show(SW_SHOWNORMAL);
		SetTimer(null, 0, 100, (void*)Marshal.GetFunctionPointerForDelegate(delUser));
		while (GetMessage(&sMsg, null, 0, 0))
		{
			if (!oShell._PreProcessMessage(&sMsg))
			{
				TranslateMessage(&sMsg);
				DispatchMessage(&sMsg);
			}
		}
		Console.WriteLine("message loop ended, exit code " + sMsg.wParam);
	}
}
