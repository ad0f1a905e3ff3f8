/*
 * Holds one data-browser column on top of a header item, adding a server column number, data type,
 * picture string and edit mode, and copies itself shallowly through Clone.
 */
namespace Classmate
{
    public class cDataBrowserColumn : cHeaderControlItem
    {
        public cDataBrowserColumn() : base() 
        { 
            Picture = Picture ?? "";
        }
        public uint ServerCol;
        public int DataType;
        public string Picture;
        public int ExtEditMode;
        public new virtual cDataBrowserColumn Clone()
        {
            return (cDataBrowserColumn)base.MemberwiseClone();
        }
    }
}
