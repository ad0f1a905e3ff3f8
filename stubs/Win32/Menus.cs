// Stand-in for Windows user32 menus and keyboard accelerators as the VO SDK wraps them: menus are
// handles (0x20000+) that keep their popups (destroyed with them); accelerator tables are read
// from the loaded modules' RT_ACCELERATOR resources.
using System;
using System.Collections.Generic;
using VO;

namespace VOWin32APILibrary
{
	public static unsafe partial class Functions
	{
		private static readonly Dictionary<long, List<long>> __aMenus = new Dictionary<long, List<long>>();
		internal static readonly Dictionary<long, ushort[]> __aAccelerators = new Dictionary<long, ushort[]>();
		private static long __nNextMenu = 0x20000;
		private static long __nNextAccel = 0x80000;

		public const uint MF_POPUP = 0x0010;
		public const uint MF_SEPARATOR = 0x0800;
		public const uint TPM_RETURNCMD = 0x0100;

		public static void* CreateMenu()
		{
			__aMenus[++__nNextMenu] = new List<long>();
			return (void*)__nNextMenu;
		}

		public static bool AppendMenu(void* hMenu, uint uFlags, uint uIDNewItem, IntPtr lpNewItem)
		{
			if (!__aMenus.TryGetValue((long)hMenu, out List<long> aPopups))
				return false;
			if ((uFlags & MF_POPUP) != 0)
				aPopups.Add(uIDNewItem);
			return true;
		}

		public static bool DestroyMenu(void* hMenu)
		{
			if (!__aMenus.Remove((long)hMenu, out List<long> aPopups))
				return false;
			foreach (long h in aPopups)
				DestroyMenu((void*)h);
			return true;
		}

		public static bool IsMenu(void* hMenu) => __aMenus.ContainsKey((long)hMenu);

		public static bool SetMenu(void* hWnd, void* hMenu)
		{
			__Wnd w = __W(hWnd);
			if (w == null || (hMenu != null && !IsMenu(hMenu)))
				return false;
			w.hMenu = hMenu;
			return true;
		}

		public static void* GetMenu(void* hWnd) => __W(hWnd)?.hMenu;

		public static bool DrawMenuBar(void* hWnd) => __W(hWnd) != null;

		/// <summary>The popup menu answers with the command the user queued (User.QueueMenuCommand), else 0 as when dismissed.</summary>
		public static int TrackPopupMenu(void* hMenu, uint uFlags, int x, int y, int nReserved, void* hWnd, _winRECT* prcRect)
		{
			if (!IsMenu(hMenu) || __W(hWnd) == null)
				return 0;
			int nCmd = User.__TakeMenuCommand();
			if ((uFlags & TPM_RETURNCMD) != 0)
				return nCmd;
			if (nCmd != 0)
				PostMessage(hWnd, WM_COMMAND, (uint)nCmd, 0);
			return nCmd != 0 ? 1 : 0;
		}

		/// <summary>Loads an accelerator table (8-byte entries: flags, key, command, padding; the last has flag 0x80).</summary>
		public static void* LoadAccelerators(void* hInstance, IntPtr lpTableName)
		{
			void* hRes = FindResource(hInstance, lpTableName, (IntPtr)9);
			if (hRes == null)
				return null;
			ushort* p = (ushort*)LockResource(LoadResource(hInstance, hRes));
			ushort[] aTable = new ushort[SizeofResource(hInstance, hRes) / 2];
			for (int i = 0; i < aTable.Length; i++)
				aTable[i] = p[i];
			__aAccelerators[++__nNextAccel] = aTable;
			return (void*)__nNextAccel;
		}

		/// <summary>A key that matches an entry of the table sends WM_COMMAND (high word 1) to hWnd.</summary>
		public static int TranslateAccelerator(void* hWnd, void* hAccTable, _winMSG* lpMsg)
		{
			if (lpMsg == null || !__aAccelerators.TryGetValue((long)hAccTable, out ushort[] aTable))
				return 0;
			bool lKeyDown = lpMsg->message == WM_KEYDOWN || lpMsg->message == WM_SYSKEYDOWN;
			if (!lKeyDown && lpMsg->message != WM_CHAR)
				return 0;
			int nMods = ((GetKeyState(VK_CONTROL) & 0x8000) != 0 ? 0x08 : 0) | ((GetKeyState(VK_SHIFT) & 0x8000) != 0 ? 0x04 : 0) | ((GetKeyState(VK_MENU) & 0x8000) != 0 ? 0x10 : 0);
			for (int i = 0; i + 3 < aTable.Length; i += 4)
			{
				int nFlags = aTable[i];
				bool lVirt = (nFlags & 0x01) != 0;
				if (lVirt == lKeyDown && aTable[i + 1] == lpMsg->wParam && (!lVirt || (nFlags & 0x1C) == nMods))
				{
					SendMessage(hWnd, WM_COMMAND, __MakeLong(aTable[i + 2], 1), 0);
					return 1;
				}
				if ((nFlags & 0x80) != 0)
					break;
			}
			return 0;
		}
	}

	public static partial class User
	{
		private static readonly Queue<int> aMenuCommands = new Queue<int>();

		/// <summary>The command id the user picks in the next popup (context) menu.</summary>
		public static void QueueMenuCommand(int nID) => aMenuCommands.Enqueue(nID);

		internal static int __TakeMenuCommand() => aMenuCommands.Count > 0 ? aMenuCommands.Dequeue() : 0;
	}
}
