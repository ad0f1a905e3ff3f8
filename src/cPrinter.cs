namespace Classmate
{
	/// <summary>
	/// A printer: its device contexts, paper and printable area (in 0.1 mm), the captions and
	/// messages of the print and preview windows, and the print run itself (_PrintStart,
	/// Terminate) with the recorded pages of the preview (GetPrintMetaPage).
	/// </summary>
	public unsafe class cPrinter
	{
		public int _PaperWidth10thMM;
		public int _PaperLength10thMM;
		public int _PrintAreaWidth10thMM;
		public int _PrintAreaLength10thMM;

		protected void* hDC;
		protected void* hPrinterDC;

		public cPrinter()
		{
		}

		public virtual void* DeviceContext
		{
			get { return hDC; }
		}

		public virtual void* PrinterDeviceContext
		{
			get { return hPrinterDC; }
		}

		public virtual string PreviewCaption
		{
			get { return ""; }
		}

		public virtual string PrintCaption
		{
			get { return ""; }
		}

		public virtual string PrintMessage1
		{
			get { return ""; }
		}

		public virtual string PrintMessage2
		{
			get { return ""; }
		}

		public virtual void* CreatePrinterDC()
		{
			return hPrinterDC;
		}

		public virtual bool GetPrintMetaPage(PrintMetaPage* sMetaPage)
		{
			return false;
		}

		public virtual bool _PrintStart()
		{
			return false;
		}

		public virtual bool Terminate()
		{
			return true;
		}
	}
}
