/*
 * Carries everything needed to draw one browser cell: the owning browser and column, its row,
 * column and record numbers, the device context and rectangle, the text with its colors, font and
 * alignment, and focus and deleted flags.
 */
using VO;


namespace Classmate
{
    public class cDataBrowserDrawCellInfo
    {
        public cDataBrowserDrawCellInfo () : base()
        {
            TextValue = TextValue ?? "";
        }
        public cDataBrowser DataBrowser ;
        public cDataBrowserColumn BrowserColumn ;
        public bool HasFocus ;
        public int RowNo ;
        public int ColumnNo ;
        public unsafe void* hDC ;
        public string  TextValue ;
        public cColor TextColor ;
        public cColor TextBackGroundColor ;
        public int TextAlignment ;
        public cFont Font ;
        public unsafe _winRECT* Rect;
        public int RecNo;
        public bool Deleted;
    }
}
