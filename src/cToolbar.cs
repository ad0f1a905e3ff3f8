using System.Collections.Generic;
using XSharp;
using XSharp.Internal;
using VO;
using static VOWin32APILibrary.Functions;

namespace Classmate
{
	/// <summary>
	/// A toolbar (common control ToolbarWindow32) of an owner window, 28 pixels high at the top of
	/// its client area (the bottom with CCS_BOTTOM): made with the control arguments, or by Create
	/// later; AddItem adds buttons, whose clicks call the owner methods named by their symCommand.
	/// </summary>
	public unsafe class cToolbar : cControl
	{
		private const string TOOLBARCLASSNAME = "ToolbarWindow32";
		private const uint TB_ADDBUTTONS = WM_USER + 20;
		private const uint TB_BUTTONCOUNT = WM_USER + 24;
		private const uint TB_GETITEMRECT = WM_USER + 29;
		private const uint TB_BUTTONSTRUCTSIZE = WM_USER + 30;
		private const uint CCS_TOP = 0x0001;
		private const uint TBSTYLE_TOOLTIPS = 0x0100;
		private const uint TBSTYLE_FLAT = 0x0800;
		private const int TBSTYLE_SEP = 0x0001;

		private const int TOOLBAR_HEIGHT = 28;

		/// <summary>
		/// TBBUTTON as TB_ADDBUTTONS takes it (64-bit layout: 6 reserved bytes, pointer-sized
		/// dwData and iString).
		/// </summary>
		private struct _winTBBUTTON
		{
			public int iBitmap;
			public int idCommand;
			public byte fsState;
			public byte fsStyle;
			public fixed byte bReserved[6];
			public IntPtr dwData;
			public IntPtr iString;
		}

		/// <summary>
		/// Copies of the items added, in button order.
		/// </summary>
		protected List<cToolBarItem> aItems = new List<cToolBarItem>();

		[ClipperCallingConvention(new string[] { "oOwner", "xID", "oPoint", "oDimension", "cText", "nStyle", "nExStyle" })]
		public cToolbar(params __Usual[] args)
		{
			if (args != null && args.Length > 0)
			{
				Create(args);
			}
		}

		/// <summary>
		/// Creates the toolbar window in oOwner (arguments as the constructor's) unless it exists,
		/// and adds the buttons of the items added so far. Returns true when the window exists.
		/// </summary>
		[ClipperCallingConvention(new string[] { "oOwner", "xID", "oPoint", "oDimension", "cText", "nStyle", "nExStyle" })]
		public virtual bool Create(params __Usual[] args)
		{
			if (hWnd != IntPtr.Zero)
			{
				return true;
			}
			if (!_CreateBar(TOOLBARCLASSNAME, CCS_TOP | TBSTYLE_TOOLTIPS | TBSTYLE_FLAT, TOOLBAR_HEIGHT, args))
			{
				return false;
			}
			SendMessage(TB_BUTTONSTRUCTSIZE, sizeof(_winTBBUTTON), 0);
			foreach (cToolBarItem oItem in aItems)
			{
				_AddButton(oItem);
			}
			return true;
		}

		/// <summary>
		/// The number of buttons (separators included).
		/// </summary>
		public virtual int ButtonCount
		{
			get
			{
				if (hWnd == IntPtr.Zero)
				{
					return aItems.Count;
				}
				return SendMessage(TB_BUTTONCOUNT, 0, 0);
			}
		}

		/// <summary>
		/// Adds a button described by oItem (copied, so the item may be reused for the next one). A
		/// separator (ButtonStyle 1) gets no command id.
		/// </summary>
		public virtual bool AddItem(cToolBarItem oItem)
		{
			cToolBarItem oCopy;
			if (oItem == null)
			{
				return false;
			}
			aItems.Add(oCopy = oItem._Copy());
			if (hWnd == IntPtr.Zero)
			{
				return true;
			}
			return _AddButton(oCopy);
		}

		protected virtual bool _AddButton(cToolBarItem oItem)
		{
			_winTBBUTTON* sButton;
			__Psz pszCaption = default(__Psz);
			bool lSeparator = (oItem.ButtonStyle & TBSTYLE_SEP) != 0;
			int nResult;

			sButton = (_winTBBUTTON*)XSharp.RT.Functions.MemAlloc((uint)sizeof(_winTBBUTTON));
			sButton->iBitmap = lSeparator ? 0 : oItem.ImageIndex;
			sButton->idCommand = lSeparator ? 0 : oItem.MenuID;
			sButton->fsState = (byte)oItem.ButtonState;
			sButton->fsStyle = (byte)oItem.ButtonStyle;
			sButton->iString = (IntPtr)(-1);
			if (!lSeparator && !string.IsNullOrEmpty(oItem.Caption))
			{
				pszCaption = XSharp.RT.Functions.StringAlloc(oItem.Caption);
				sButton->iString = (IntPtr)pszCaption;
			}
			nResult = SendMessage(TB_ADDBUTTONS, 1, (void*)sButton);
			if ((IntPtr)pszCaption != IntPtr.Zero)
			{
				XSharp.RT.Functions.MemFree((IntPtr)pszCaption);
			}
			XSharp.RT.Functions.MemFree((IntPtr)sButton);
			return nResult != 0;
		}

		/// <summary>
		/// The rectangle of the button at the zero-based position nID (TB_GETITEMRECT), in the
		/// toolbar's client coordinates; an empty box when there is no such button.
		/// </summary>
		public virtual cBoundingBox GetItemBoundingBox(uint nID)
		{
			_winRECT sRect = new _winRECT();
			cBoundingBox oBox = new cBoundingBox();
			if (hWnd != IntPtr.Zero && SendMessage(TB_GETITEMRECT, (int)nID, (void*)&sRect) != 0)
			{
				oBox.Set(sRect.left, sRect.top, sRect.right, sRect.bottom);
			}
			return oBox;
		}

		/// <summary>
		/// A button click: calls the owner's method named by the symCommand of the button with the
		/// command id LoWord(wParam) and returns 1; otherwise the default processing.
		/// </summary>
		public override int _ProcessCommandMsg(cEvent oEvent)
		{
			int nID = XSharp.Core.Functions.LoWord(oEvent.wParam);
			foreach (cToolBarItem oItem in aItems)
			{
				if ((oItem.ButtonStyle & TBSTYLE_SEP) == 0 && oItem.MenuID == nID)
				{
					if (Classmate_Gui.Functions._SendIfMethod(oParent, XSharp.RT.Functions.Symbol2String(oItem.symCommand)))
					{
						return 1;
					}
					break;
				}
			}
			return base._ProcessCommandMsg(oEvent);
		}

		/// <summary>
		/// Places the toolbar across the top (CCS_BOTTOM: the bottom) of oCanvasArea (see _AlignBar).
		/// </summary>
		public override bool _AutoAlign(cBoundingBox oCanvasArea)
		{
			return _AlignBar(oCanvasArea, TOOLBAR_HEIGHT);
		}
	}
}
