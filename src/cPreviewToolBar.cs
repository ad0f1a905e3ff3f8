/*
 * Builds the preview toolbar's buttons and a text control that shows the current page or page
 * range to the right of the last button. AddToolbarItems fills a single cToolBarItem, adds it, and
 * then changes some of its fields before each further AddItem, so any setting left unchanged stays
 * as it was for the previous call. The text control exists only once AddToolbarItems has run;
 * _AutoAlign and SetPageNo skip it until then.
 */
using XSharp;

namespace Classmate
{
public class cPreviewToolBar : cToolbar
{
   /// <summary>
   /// Created by AddToolbarItems; null before that.
   /// </summary>
   protected cTextControl oPgText;

   public override bool _AutoAlign(cBoundingBox oCanvasArea)
   {
      base._AutoAlign(oCanvasArea);
      cBoundingBox oItemBdr;
      if (this.oPgText is object)
      {
         cBoundingBox oMyCanvasArea = this.CanvasArea;
         // Takes the area from the right edge of the last item to the right edge of the canvas; if
         // that area is less than a pixel wide, the text is hidden.
         oItemBdr = this.GetItemBoundingBox((uint)(ButtonCount - 1));
         oItemBdr.Left = oItemBdr.Right;
         oItemBdr.Right = oMyCanvasArea.Right;
         if (oItemBdr.Width < 1)
            this.oPgText.Hide();
         else
         {
            this.oPgText.WindowArea = oItemBdr;
            if (!this.oPgText.IsVisible())
               this.oPgText.Show( 1);
         }
      }
      return true;
   }

   public virtual void AddToolbarItems()
   {
      // Commands are named by symCommand strings, and tooltips are looked up by number through
      // LanguageString.
      cToolBarItem oToolBarItem = new cToolBarItem( );
      oToolBarItem.Caption = "";
      oToolBarItem.ImageIndex = 5;
      oToolBarItem.MenuID = 10001;
      oToolBarItem.ButtonStyle =  0;
      oToolBarItem.ButtonState = 4;
      oToolBarItem.symCommand = "OnToolBarPrint";
      oToolBarItem.ToolTip = Classmate_Gui.Functions.LanguageString( 1005);
      this.AddItem(oToolBarItem);
      // Only ButtonStyle changes before this AddItem, so the item passed still carries the print
      // entry's image, menu id, command and tooltip.
      oToolBarItem.ButtonStyle = 1; 
         this.AddItem(oToolBarItem);
      oToolBarItem.ImageIndex = 32;
      oToolBarItem.MenuID = 10002;
      oToolBarItem.ButtonStyle = 0;
      oToolBarItem.symCommand = "OnToolBarFirstPage";
      oToolBarItem.ToolTip = Classmate_Gui.Functions.LanguageString( 1006);
      this.AddItem(oToolBarItem);
      oToolBarItem.ImageIndex = 33;
      oToolBarItem.MenuID = 10003;
      oToolBarItem.ButtonStyle = 0;
      oToolBarItem.symCommand = "OnToolBarPrevPage";
      oToolBarItem.ToolTip =Classmate_Gui.Functions.LanguageString( 1007);
      this.AddItem(oToolBarItem);
      oToolBarItem.ImageIndex = 34;
      oToolBarItem.MenuID = 10004;
      oToolBarItem.ButtonStyle = 0; 
      oToolBarItem.symCommand = "OnToolBarNextPage";
      oToolBarItem.ToolTip = Classmate_Gui.Functions.LanguageString( 1008);
      this.AddItem(oToolBarItem);
      oToolBarItem.ImageIndex = 35;
      oToolBarItem.MenuID = 10005;
      oToolBarItem.ButtonStyle =  0;
      oToolBarItem.symCommand = "OnToolBarLastPage";
      oToolBarItem.ToolTip = Classmate_Gui.Functions.LanguageString ( 1009);
      this.AddItem(oToolBarItem);
      oToolBarItem.ButtonStyle = 1;
      this.AddItem(oToolBarItem);
      oToolBarItem.ImageIndex = 74;
      oToolBarItem.MenuID = 10006;
      oToolBarItem.ButtonStyle = 0;
      oToolBarItem.symCommand = "OnToolBarGotoPage";
      oToolBarItem.ToolTip = Classmate_Gui.Functions.LanguageString( 1010);
      this.AddItem(oToolBarItem);
      oToolBarItem.ButtonStyle =  1; 
         this.AddItem(oToolBarItem);
      oToolBarItem.ImageIndex = 60;
      oToolBarItem.MenuID = 10007;
      oToolBarItem.ButtonStyle = 6;
      oToolBarItem.ButtonState =  5;
      oToolBarItem.symCommand = "OnToolBarSinglePage";
      oToolBarItem.ToolTip = Classmate_Gui.Functions.LanguageString( 1011);
      this.AddItem(oToolBarItem);
      oToolBarItem.ImageIndex = 61;
      oToolBarItem.MenuID = 10008; 
      oToolBarItem.ButtonStyle = 6;
      oToolBarItem.ButtonState = 4;
      oToolBarItem.symCommand = "OnToolBarDoublePage";
      oToolBarItem.ToolTip =Classmate_Gui.Functions.LanguageString( 1012);
      this.AddItem(oToolBarItem);
      oToolBarItem.ButtonStyle =  1; 
         this.AddItem(oToolBarItem);
      oToolBarItem.ImageIndex = 73;
      oToolBarItem.MenuID = 10009;
      oToolBarItem.ButtonStyle =  2;
      oToolBarItem.ButtonState = 5; 
      oToolBarItem.ToolTip = Classmate_Gui.Functions.LanguageString( 1013);
      oToolBarItem.symCommand = "OnToolBarSplitBarLock";
      this.AddItem(oToolBarItem);
      oToolBarItem.ButtonStyle = 1;
      this.AddItem(oToolBarItem);
      // Created after all buttons; _AutoAlign places it in the space after the final item.
      this.oPgText = new cTextControl( this, 100, XSharp.__Usual._NIL, XSharp.__Usual._NIL, XSharp.__Usual._NIL, 0x5400000C, 0x00020000);
      this.oPgText.Font = new cFont(12);
      return ;
   }

   /// <summary>
   /// A negative first page selects a separate message, equal pages show one number, and otherwise
   /// the first and last pages are joined by another language string. For example, 3 and 4 give
   /// string 1015, "3", string 1017, "4". Does nothing before AddToolbarItems.
   /// </summary>
   public virtual void SetPageNo(int nFirstPage, int nLastPage)
   {
      string cPgNo = "";
      if (this.oPgText is object)
      {
          if (nFirstPage < 0)
          {
              cPgNo = Classmate_Gui.Functions.LanguageString(1014);
          }
          else if (nLastPage == nFirstPage)
          {
              cPgNo = Classmate_Gui.Functions.LanguageString(1015) + Classmate_Function.Functions.Int2Str(nFirstPage);
          }
          else
          {
              cPgNo = Classmate_Gui.Functions.LanguageString(1015) + Classmate_Function.Functions.Int2Str(nFirstPage) + Classmate_Gui.Functions.LanguageString(1017) + Classmate_Function.Functions.Int2Str(nLastPage);
          }
          this.oPgText.TextValue = cPgNo;
      }
      return ;
   }
}
}
