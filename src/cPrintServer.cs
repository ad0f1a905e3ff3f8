/*
 * Base print server whose hooks do nothing and return fixed codes, -1 and -2 from PrintPageBody,
 * for derived classes to override.
 */
namespace Classmate
{
/// <summary>
/// The cPrintServer class.
/// </summary>
public class cPrintServer
{
   public cPrintServer() : base()
   {
      return ;
   }

   public virtual void OnPrintDlgShow()
   {
      return ;
   }

   public virtual int PrintEnd()
   {
      return -1;
   }

   public virtual int PrintPageBody()
   {
      return -2;
   }

   public virtual int PrintPageFooter()
   {
      return -1;
   }

   public virtual int PrintPageHeader()
   {
      return -1;
   }

   public virtual int PrintSetPage(int nPageNo)
   {
      return -1;
   }

   public virtual int PrintStart()
   {
      return -1;
   }
}
}
