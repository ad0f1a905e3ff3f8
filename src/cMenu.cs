using System.Collections.Generic;
using Win32 = VOWin32APILibrary.Functions;
using static VOWin32APILibrary.Functions;

namespace Classmate
{
	/// <summary>
	/// A native menu built from cMenuItem objects: create it with cMenu() and add items with
	/// AppendItem; an item with a ChildMenu becomes a popup holding that menu. A command from an
	/// item calls the method named by its symCommand on its InvokeOn object or, without one, on
	/// the window that received the command. The popup captioned "Window" becomes hWindowMenu,
	/// the list of MDI children.
	/// </summary>
	public unsafe class cMenu
	{
		public void* hMenu;
		/// <summary>
		/// The popup where an MDI shell lists its children (WM_MDISETMENU); null when the menu has
		/// no "Window" popup. A program may also set it.
		/// </summary>
		public void* hWindowMenu;
		protected List<cMenuItem> aItems;

		public cMenu()
		{
			aItems = new List<cMenuItem>();
			hMenu = Win32.CreateMenu();
		}

		/// <summary>
		/// Appends oItem at the end: a separator (Type MF_SEPARATOR), a popup (ChildMenu set) or a
		/// command item with MenuID; Type and State (MF_GRAYED, MF_CHECKED ...) are passed to
		/// AppendMenu as flags.
		/// </summary>
		public virtual bool AppendItem(cMenuItem oItem)
		{
			uint nFlags;
			uint nIDNewItem;
			IntPtr pszCaption = IntPtr.Zero;
			bool lOk;

			if (oItem == null || hMenu == null)
			{
				return false;
			}
			nFlags = oItem.Type | oItem.State;
			if (oItem.ChildMenu != null)
			{
				nFlags |= MF_POPUP;
				// Menu handles are small numbers, so the popup's handle fits the id parameter.
				nIDNewItem = (uint)(long)oItem.ChildMenu.hMenu;
			}
			else
			{
				nIDNewItem = oItem.MenuID;
			}
			if ((nFlags & MF_SEPARATOR) == 0)
			{
				pszCaption = (IntPtr)XSharp.RT.Functions.StringAlloc(oItem.Caption ?? "");
			}
			lOk = Win32.AppendMenu(hMenu, nFlags, nIDNewItem, pszCaption);
			if (pszCaption != IntPtr.Zero)
			{
				XSharp.RT.Functions.MemFree(pszCaption);
			}
			if (lOk)
			{
				aItems.Add(oItem);
				if (oItem.ChildMenu != null && hWindowMenu == null && _IsWindowCaption(oItem.Caption))
				{
					hWindowMenu = oItem.ChildMenu.hMenu;
				}
			}
			return lOk;
		}

		/// <summary>
		/// Destroys the native menu with its popups.
		/// </summary>
		public virtual bool Destroy()
		{
			bool lOk = true;
			if (hMenu != null)
			{
				lOk = Win32.DestroyMenu(hMenu);
			}
			_Forget();
			return lOk;
		}

		/// <summary>
		/// The item with command id nItemID (searched in the popups too) or, with lByPosition, the
		/// item at that zero-based position of this menu; null if there is none.
		/// </summary>
		public virtual cMenuItem GetItemAttributes(uint nItemID, bool lByPosition)
		{
			if (lByPosition)
			{
				return nItemID < (uint)aItems.Count ? aItems[(int)nItemID] : null;
			}
			return _FindItem(nItemID);
		}

		public virtual void* Handle()
		{
			return hMenu;
		}

		/// <summary>
		/// Handles a WM_COMMAND from this menu: the item with the command id of LoWord(wParam)
		/// calls the method named by its symCommand. Returns 1 when a method was called, else 0.
		/// </summary>
		public virtual int _ProcessCommandMsg(cEvent oEvent)
		{
			cMenuItem oItem;
			if (oEvent == null || oEvent.uMsg != WM_COMMAND || (oItem = _FindItem(XSharp.Core.Functions.LoWord(oEvent.wParam))) == null)
			{
				return 0;
			}
			return Classmate_Gui.Functions._SendIfMethod(oItem.InvokeOn ?? Classmate_Gui.Functions.WindowObjectFromHandle((IntPtr)oEvent.hWnd),
				XSharp.RT.Functions.Symbol2String(oItem.symCommand)) ? 1 : 0;
		}

		protected virtual cMenuItem _FindItem(uint nItemID)
		{
			cMenuItem oFound;
			foreach (cMenuItem oItem in aItems)
			{
				if (oItem.ChildMenu != null)
				{
					if ((oFound = oItem.ChildMenu._FindItem(nItemID)) != null)
					{
						return oFound;
					}
				}
				else if ((oItem.Type & MF_SEPARATOR) == 0 && oItem.MenuID == nItemID)
				{
					return oItem;
				}
			}
			return null;
		}

		private void _Forget()
		{
			// DestroyMenu takes the popups with it, so their objects lose their handles too.
			foreach (cMenuItem oItem in aItems)
			{
				if (oItem.ChildMenu != null)
				{
					oItem.ChildMenu._Forget();
				}
			}
			hMenu = null;
			hWindowMenu = null;
		}

		private static bool _IsWindowCaption(string cCaption)
		{
			return string.Equals((cCaption ?? "").Replace("&", "").Trim(), "Window", StringComparison.OrdinalIgnoreCase);
		}
	}
}
