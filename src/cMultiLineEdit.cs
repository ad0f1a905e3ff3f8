using System.IO;
using System.Runtime.InteropServices;
using VO;
using static VOWin32APILibrary.Functions;

namespace Classmate
{
	/// <summary>
	/// A multi-line edit control; base of cRichEdit. Save2File writes the content through the
	/// control's stream-out (EM_STREAMOUT), so the format (SF_TEXT, SF_RTF) is the control's.
	/// </summary>
	public unsafe class cMultiLineEdit : cSingleLineEdit
	{
		private const uint EM_LINEFROMCHAR = 0x00C9;

		/// <summary>
		/// The file Save2File writes; the stream callback finds the control by its window handle,
		/// the cookie (as cRichEdit.SetText's callback does).
		/// </summary>
		protected FileStream oSaveStream;
		private static readonly _RTFSaveCallBackDelegate delSave2File = new _RTFSaveCallBackDelegate(_Save2FileCallBack);

		/// <summary>
		/// The zero-based line that holds the character at nCharPos.
		/// </summary>
		public virtual int GetLineFromCharPos(int nCharPos)
		{
			return SendMessage(EM_LINEFROMCHAR, nCharPos, 0);
		}

		/// <summary>
		/// Writes the content to cFile (created or overwritten) in format nFormat; false when the
		/// file cannot be written or the control reports a stream error.
		/// </summary>
		public virtual bool Save2File(string cFile, uint nFormat)
		{
			_wineditstream sEditStream;

			try
			{
				oSaveStream = new FileStream(cFile, FileMode.Create, FileAccess.Write);
			}
			catch (Exception)
			{
				return false;
			}
			sEditStream.dwCookie = (uint)(int)hWnd;
			sEditStream.dwError = 0;
			sEditStream.pfnCallback = (void*)Marshal.GetFunctionPointerForDelegate(delSave2File);
			try
			{
				SendMessage(EM_STREAMOUT, (int)nFormat, (void*)&sEditStream);
			}
			finally
			{
				oSaveStream.Close();
				oSaveStream = null;
			}
			return sEditStream.dwError == 0;
		}

		/// <summary>
		/// Stream-out callback: writes the cb bytes the control hands over; a nonzero result stops
		/// the stream.
		/// </summary>
		private static uint _Save2FileCallBack(uint dwCookie, byte* pbBuff, int cb, int* pcb)
		{
			FileStream oStream = (Classmate_Gui.Functions.WindowObjectFromHandle((IntPtr)dwCookie) as cMultiLineEdit)?.oSaveStream;
			*pcb = 0;
			if (oStream == null)
			{
				return 1;
			}
			try
			{
				oStream.Write(new ReadOnlySpan<byte>(pbBuff, cb));
			}
			catch (IOException)
			{
				return 1;
			}
			*pcb = cb;
			return 0;
		}
	}
}
