namespace Classmate {
	public partial class cFont {
		//--------------
		// Set/Get the typeface name (lfFaceName of the LOGFONT, at most 31 characters)

		public virtual unsafe string FaceName {
			get {
				byte* pFace = (*(sLogFont)).lfFaceName;
				char[] aChars = new char[32];
				int nLen = 0;
				while (nLen < 31 && pFace[nLen] != 0) {
					aChars[nLen] = (char)pFace[nLen];
					nLen++;
				}
				return new string(aChars, 0, nLen);
			}
			set {
				string cFace = value ?? "";
				// Longer names are cut to the 31 characters the LOGFONT holds before its terminator.
				if (cFace.Length > 31)
					cFace = cFace.Substring(0, 31);
				if (cFace != this.FaceName) {
					byte* pFace = (*(sLogFont)).lfFaceName;
					int i;
					for (i = 0; i < cFace.Length; i++)
						pFace[i] = (byte)cFace[i];
					for (; i < 32; i++)
						pFace[i] = 0;
					this.lChanged = true;
				}
			}
		}
	}//cFont
}
