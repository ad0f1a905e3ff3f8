// Stand-in for the Windows rich edit control (riched20 "RichEdit20A") and the comctl32 date-time
// picker ("SysDateTimePick32"): each keeps the state the code sets by messages and answers the
// messages that read it back. No RTF renderer: the content is kept as it is streamed in (plain text
// or the RTF text) and streamed out as it is. Character formats: one default format and one of the
// selection (the last one set with SCF_SELECTION, whatever the selection is); one paragraph format.
using System;
using System.Collections.Generic;
using System.Globalization;
using VO;
using XSharp.Internal;

namespace VOWin32APILibrary
{
	/// <summary>RichEdit20A: the edit state plus streams, formats, find, event mask and print measuring.</summary>
	internal sealed unsafe class __RichEditControl : __EditControl
	{
		_WINCHARFORMAT sDefault, sSel;
		_WINparaformat sPara;
		int nEventMask;
		uint nBkColor = 0xFFFFFF;

		public __RichEditControl()
		{
			sDefault.yHeight = 200;     // 10 points in twips
			sSel = sDefault;
			sPara.wAlignment = 1;       // PFA_LEFT
		}

		public override int Message(uint uMsg, uint wParam, int lParam)
		{
			void* p = Functions.__Ptr(lParam);
			switch ((int)uMsg)
			{
				case Functions.EM_EXGETSEL:
					((_WINcharrange*)p)->cpMin = SelMin;
					((_WINcharrange*)p)->cpMax = SelMin + SelLength;
					return 0;
				case Functions.EM_EXSETSEL:
					SetSel(((_WINcharrange*)p)->cpMin, ((_WINcharrange*)p)->cpMax);
					return nSelEnd;
				case Functions.EM_EXLIMITTEXT:
					nLimit = lParam == 0 ? 65536 : lParam;
					return 0;
				case Functions.EM_GETSELTEXT:
					return Functions.__WriteString((IntPtr)p, Text.Substring(SelMin, SelLength), SelLength + 1);
				case Functions.EM_EXLINEFROMCHAR:
					return LineOf(lParam);
				case Functions.EM_STREAMIN:
				case Functions.EM_STREAMOUT:
					return Stream((_wineditstream*)p, uMsg == Functions.EM_STREAMIN);
				case Functions.EM_SETCHARFORMAT:
					if (wParam != 1)    // SCF_DEFAULT, SCF_ALL
						SetFormat(ref sDefault, (_WINCHARFORMAT*)p);
					if (wParam != 0)    // SCF_SELECTION, SCF_ALL
						SetFormat(ref sSel, (_WINCHARFORMAT*)p);
					return 1;
				case Functions.EM_GETCHARFORMAT:
					return Read(p, wParam == 1 ? sSel : sDefault);
				case Functions.EM_SETPARAFORMAT:
					{
						_WINparaformat* s = (_WINparaformat*)p;
						uint m = s->dwMask;
						if ((m & Functions.PFM_STARTINDENT) != 0) sPara.dxStartIndent = s->dxStartIndent;
						if ((m & Functions.PFM_RIGHTINDENT) != 0) sPara.dxRightIndent = s->dxRightIndent;
						if ((m & Functions.PFM_OFFSET) != 0) sPara.dxOffset = s->dxOffset;
						if ((m & Functions.PFM_ALIGNMENT) != 0) sPara.wAlignment = s->wAlignment;
						if ((m & Functions.PFM_NUMBERING) != 0) sPara.wNumbering = s->wNumbering;
						return 1;
					}
				case Functions.EM_GETPARAFORMAT:
					return Read(p, sPara);
				case Functions.EM_FINDTEXT:
					return Find((_WINfindtext*)p, wParam);
				case Functions.EM_SETEVENTMASK:
					{
						int nOld = nEventMask;
						nEventMask = lParam;
						return nOld;
					}
				case Functions.EM_GETEVENTMASK:
					return nEventMask;
				case Functions.EM_SETBKGNDCOLOR:
					{
						uint nOld = nBkColor;
						nBkColor = wParam != 0 ? 0xFFFFFF : (uint)lParam;
						return (int)nOld;
					}
				case Functions.EM_SETTARGETDEVICE:
					// A printer DC (or 0 for the window) the lines wrap for.
					return wParam == 0 || Functions.GdiGetDC((void*)wParam) != null ? 1 : 0;
				case Functions.EM_FORMATRANGE:
					return p == null ? 0 : Fit((_winformatrange*)p);
			}
			return base.Message(uMsg, wParam, lParam);
		}

		/// <summary>Copies a format (cbSize, dwMask, ...) to p; the caller's mask stays, all of it is valid.</summary>
		static int Read<T>(void* p, T v) where T : unmanaged
		{
			uint nMask = ((uint*)p)[1];
			*(T*)p = v;
			((uint*)p)[0] = (uint)sizeof(T);
			return (int)(((uint*)p)[1] = nMask);
		}

		/// <summary>Sets the attributes of s that its mask names in d.</summary>
		static void SetFormat(ref _WINCHARFORMAT d, _WINCHARFORMAT* s)
		{
			uint m = s->dwMask;
			d.dwEffects = (d.dwEffects & ~m) | (s->dwEffects & m);
			if ((m & Functions.CFM_SIZE) != 0) d.yHeight = s->yHeight;
			if ((m & Functions.CFM_COLOR) != 0) d.crTextColor = s->crTextColor;
			if ((m & Functions.CFM_FACE) != 0)
			{
				d.bPitchAndFamily = s->bPitchAndFamily;
				for (int i = 0; i < 32; i++)
					d.szFaceName[i] = s->szFaceName[i];
			}
		}

		/// <summary>EM_STREAMIN/EM_STREAMOUT through the caller's callback, 4 KB a call; the bytes moved.</summary>
		int Stream(_wineditstream* es, bool lIn)
		{
			var fCallback = (delegate* unmanaged<uint, byte*, int, int*, uint>)es->pfnCallback;
			byte* b = stackalloc byte[4096];
			byte[] a = Functions.__Bytes(Text);
			List<byte> aIn = new List<byte>();
			int nAt = 0, n;
			while (lIn || nAt < a.Length)
			{
				n = lIn ? 4096 : Math.Min(4096, a.Length - nAt);
				if (!lIn)
					new ReadOnlySpan<byte>(a, nAt, n).CopyTo(new Span<byte>(b, n));
				if ((es->dwError = fCallback(es->dwCookie, b, n, &n)) != 0 || n <= 0)
					break;
				if (lIn)
					aIn.AddRange(new ReadOnlySpan<byte>(b, n).ToArray());
				nAt += n;
			}
			if (lIn)
			{
				Text = System.Text.Encoding.Latin1.GetString(aIn.ToArray());
				nSelStart = nSelEnd = 0;
				cUndo = null;
				lModified = false;
				Notify(Functions.EN_CHANGE);
			}
			return nAt;
		}

		/// <summary>EM_FINDTEXT: FR_DOWN (1) searches chrg forwards, else backwards; FR_WHOLEWORD 2, FR_MATCHCASE 4.</summary>
		int Find(_WINfindtext* f, uint nFlags)
		{
			string t = Text, c = Functions.__ReadString((IntPtr)f->lpstrText);
			int nFrom = Math.Min(f->chrg.cpMin, t.Length), nTo = f->chrg.cpMax < 0 ? t.Length : Math.Min(f->chrg.cpMax, t.Length);
			int nLo = Math.Min(nFrom, nTo), nHi = Math.Max(nFrom, nTo);
			for (int k = 0; k <= nHi - nLo - c.Length; k++)
			{
				int i = (nFlags & 1) != 0 ? nLo + k : nHi - c.Length - k;
				if (string.Compare(t, i, c, 0, c.Length, (nFlags & 4) != 0 ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0
					&& ((nFlags & 2) == 0 || (Edge(t, i - 1) && Edge(t, i + c.Length))))
					return i;
			}
			return -1;
		}

		static bool Edge(string t, int i) => i < 0 || i >= t.Length || !char.IsLetterOrDigit(t[i]);

		/// <summary>
		/// EM_FORMATRANGE: the first character of chrg that does not fit rc (twips), with lines 1.2
		/// times the default height and characters half of it wide.
		/// </summary>
		int Fit(_winformatrange* f)
		{
			string t = Text;
			int nEnd = f->chrg.cpMax < 0 ? t.Length : Math.Min(f->chrg.cpMax, t.Length);
			int nHeight = Math.Max(1, (int)sDefault.yHeight);
			int nLines = (f->rc.bottom - f->rc.top) * 5 / (nHeight * 6), nPerLine = Math.Max(1, (f->rc.right - f->rc.left) * 2 / nHeight);
			int i = Math.Max(0, f->chrg.cpMin), nLine = 1, nCol = 0;
			for (; i < nEnd && nLines > 0; i++)
			{
				if (t[i] == '\n' || ++nCol > nPerLine)
				{
					if (++nLine > nLines)
						return t[i] == '\n' ? i + 1 : i;
					nCol = t[i] == '\n' ? 0 : 1;
				}
			}
			return i;
		}
	}

	/// <summary>SysDateTimePick32: the date (or none), range, format (the window text shows the date in it), month calendar colours and font.</summary>
	internal sealed unsafe class __DateTimePickerControl : __Control
	{
		DateTime? dValue = DateTime.Today, dMin, dMax;
		string cFormat;
		readonly uint[] aColors = new uint[6];
		uint hFont;

		public override int Message(uint uMsg, uint wParam, int lParam)
		{
			_WINSYSTEMTIME* p = (_WINSYSTEMTIME*)Functions.__Ptr(lParam);
			switch (uMsg)
			{
				case 0x1001:    // DTM_GETSYSTEMTIME: GDT_VALID 0, GDT_NONE 1
					if (dValue == null)
						return 1;
					Put(dValue.Value, p);
					return 0;
				case 0x1002:    // DTM_SETSYSTEMTIME
					{
						DateTime? d = wParam == 1 ? null : Get(p);
						if (wParam != 1 && (d == null || d < dMin || d > dMax))
							return 0;
						dValue = d;
						Show();
						return 1;
					}
				case 0x1004:    // DTM_SETRANGE: GDTR_MIN 1, GDTR_MAX 2
					dMin = (wParam & 1) != 0 ? Get(p) : null;
					dMax = (wParam & 2) != 0 ? Get(p + 1) : null;
					return 1;
				case 0x1005:    // DTM_SETFORMAT (null: the short date)
					cFormat = p == null ? null : Functions.__ReadString((IntPtr)p);
					Show();
					return 1;
				case 0x1006:    // DTM_SETMCCOLOR: the old colour, -1 for a wrong index
					{
						if (wParam > 5)
							return -1;
						uint nOld = aColors[wParam];
						aColors[wParam] = (uint)lParam;
						return (int)nOld;
					}
				case 0x1007:    // DTM_GETMCCOLOR
					return wParam > 5 ? -1 : (int)aColors[wParam];
				case 0x1009:    // DTM_SETMCFONT
					hFont = wParam;
					return 0;
				case 0x100A:    // DTM_GETMCFONT
					return (int)hFont;
				case Functions.WM_CREATE:
					Show();
					break;
				case Functions.WM_KEYDOWN:
					// Up and Down change the day by one within the range, as the user does; DTN_DATETIMECHANGE to the parent.
					if ((wParam == Functions.VK_UP || wParam == Functions.VK_DOWN) && dValue != null)
					{
						DateTime d = dValue.Value.AddDays(wParam == Functions.VK_UP ? 1 : -1);
						if (d < dMin || d > dMax)
							return 0;
						dValue = d;
						Show();
						byte* n = (byte*)Arena.Alloc((uint)(sizeof(_winNMHDR) + 4 + sizeof(_WINSYSTEMTIME)));   // NMDATETIMECHANGE: nmhdr, dwFlags (GDT_VALID), st
						((_winNMHDR*)n)->hwndFrom = Handle;
						((_winNMHDR*)n)->idFrom = oWnd.nId;
						((_winNMHDR*)n)->_code = unchecked((uint)-759);    // DTN_DATETIMECHANGE
						Put(d, (_WINSYSTEMTIME*)(n + sizeof(_winNMHDR) + 4));
						Functions.SendMessage(oWnd.oParent.Handle, Functions.WM_NOTIFY, oWnd.nId, (int)(long)n);
						Arena.Free((IntPtr)n);
					}
					return 0;
				case Functions.WM_GETDLGCODE:
					return Functions.DLGC_WANTARROWS;
			}
			return Default(uMsg, wParam, lParam);
		}

		void Show() => oWnd.cText = dValue == null ? "" : dValue.Value.ToString(cFormat == null ? "d" : cFormat.Length == 1 ? "%" + cFormat : cFormat, CultureInfo.InvariantCulture);

		static DateTime? Get(_WINSYSTEMTIME* p)
		{
			try { return new DateTime(p->wYear, p->wMonth, p->wDay, p->wHour, p->wMinute, p->wSecond); }
			catch (ArgumentOutOfRangeException) { return null; }
		}

		static void Put(DateTime d, _WINSYSTEMTIME* p)
		{
			*p = new _WINSYSTEMTIME { wYear = (ushort)d.Year, wMonth = (ushort)d.Month, wDayOfWeek = (ushort)d.DayOfWeek, wDay = (ushort)d.Day, wHour = (ushort)d.Hour, wMinute = (ushort)d.Minute, wSecond = (ushort)d.Second };
		}
	}
}
