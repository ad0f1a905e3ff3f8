using XSharp;
using static XSharp.RT.Functions;
using Win32 = VOWin32APILibrary.Functions;

namespace Classmate
{
	/// <summary>
	/// Loader of the CAPaint image DLL: loads it once and keeps the export pointers that cImage
	/// turns into delegates. The module handle is kept in Classmate_Gui.Functions.hCAPaint.
	/// </summary>
	public static unsafe class CAPaintFunctions
	{
		private const string CAPAINT_DLL = "CAPaint.dll";

		public static void* pDIBCreateFromFile;
		public static void* pDIBCreateFromPtr;
		public static void* pDIBGetInfo;
		public static void* pDIBSaveas;
		public static void* pDIBDelete;
		public static void* pCAPaintLastError;
		public static void* pCAPaintLastErrorMsg;

		/// <summary>
		/// Loads the DLL on the first call and takes its exports; later calls return at once.
		/// Returns false when the DLL or one of its exports is missing.
		/// </summary>
		public static bool LoadCAPaint()
		{
			if (Classmate_Gui.Functions.hCAPaint != null)
			{
				return true;
			}
			__Psz pszName = StringAlloc(CAPAINT_DLL);
			void* hModule = Win32.LoadLibrary((IntPtr)pszName);
			MemFree((IntPtr)pszName);
			if (hModule == null)
			{
				return false;
			}
			Classmate_Gui.Functions.hCAPaint = hModule;

			pDIBCreateFromFile = _GetExport(hModule, "DIBCreateFromFile");
			pDIBCreateFromPtr = _GetExport(hModule, "DIBCreateFromPtr");
			pDIBGetInfo = _GetExport(hModule, "DIBGetInfo");
			pDIBSaveas = _GetExport(hModule, "DIBSaveAs");
			pDIBDelete = _GetExport(hModule, "DIBDelete");
			pCAPaintLastError = _GetExport(hModule, "CAPaintLastError");
			pCAPaintLastErrorMsg = _GetExport(hModule, "CAPaintLastErrorMsg");

			return pDIBCreateFromFile != null && pDIBCreateFromPtr != null && pDIBGetInfo != null &&
				pDIBSaveas != null && pDIBDelete != null && pCAPaintLastError != null && pCAPaintLastErrorMsg != null;
		}

		private static void* _GetExport(void* hModule, string cName)
		{
			__Psz pszName = StringAlloc(cName);
			void* pProc = Win32.GetProcAddress(hModule, (IntPtr)pszName);
			MemFree((IntPtr)pszName);
			return pProc;
		}
	}
}
