using System.Runtime.InteropServices;
using Win32 = VOWin32APILibrary.Functions;
using static VOWin32APILibrary.Functions;

namespace Classmate
{
	/// <summary>
	/// WM_HSCROLL / WM_VSCROLL. Type is the SB_ code (low word of wParam); ToPosition is where the
	/// bar goes: the thumb position (high word) for SB_THUMBTRACK/SB_THUMBPOSITION, else the bar's
	/// current position moved by the step (line 1, page the bar's page size or 1 without one,
	/// SB_TOP/SB_BOTTOM the range ends), kept inside the range. lParam 0 means the window's own
	/// scroll bar (IsWindowScroll), otherwise the scroll bar control lParam.
	/// </summary>
	public unsafe class cScrollBarChangeEvent : cEvent
	{
		/// <summary>
		/// The window that owns the scroll bar (hWnd, or the control for SB_CTL) and the bar type,
		/// as GetScrollInfo/SetScrollInfo take them.
		/// </summary>
		protected internal void* hScrollWnd;
		protected internal int nBar;
		protected int nToPosition;

		public cScrollBarChangeEvent(cEvent oEvent) : base(oEvent)
		{
			VO._winSCROLLINFO si = new VO._winSCROLLINFO();
			int nPos;
			int nPage;
			int nLast;

			if (lParam != 0)
			{
				hScrollWnd = (void*)(long)lParam;
				nBar = SB_CTL;
			}
			else
			{
				hScrollWnd = hWnd;
				nBar = (uMsg == WM_VSCROLL) ? SB_VERT : SB_HORZ;
			}
			si.cbSize = (uint)Marshal.SizeOf(si);
			si.fMask = SIF_RANGE | SIF_PAGE | SIF_POS;
			Win32.GetScrollInfo(hScrollWnd, nBar, &si);
			nPos = si.nPos;
			nPage = si.nPage > 0 ? (int)si.nPage : 1;
			switch (Type)
			{
				case SB_THUMBTRACK:
				case SB_THUMBPOSITION:
					nPos = (int)((wParam >> 16) & 0xFFFF);
					break;
				case SB_LINEUP:
					nPos -= 1;
					break;
				case SB_LINEDOWN:
					nPos += 1;
					break;
				case SB_PAGEUP:
					nPos -= nPage;
					break;
				case SB_PAGEDOWN:
					nPos += nPage;
					break;
				case SB_TOP:
					nPos = si.nMin;
					break;
				case SB_BOTTOM:
					nPos = si.nMax;
					break;
			}
			// The last position a bar takes is nMax - (page - 1), as Windows counts it.
			nLast = si.nMax - (si.nPage > 1 ? (int)si.nPage - 1 : 0);
			if (nPos > nLast)
			{
				nPos = nLast;
			}
			if (nPos < si.nMin)
			{
				nPos = si.nMin;
			}
			nToPosition = nPos;
		}

		public virtual int Type
		{
			get { return (int)(wParam & 0xFFFF); }
		}

		public virtual int ToPosition
		{
			get { return nToPosition; }
		}

		public virtual bool IsVerticalScroll
		{
			get { return uMsg == WM_VSCROLL; }
		}

		public virtual bool IsWindowScroll
		{
			get { return lParam == 0; }
		}
	}
}
