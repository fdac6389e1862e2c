namespace Galsalor
{
   public partial class BS_Sex
   {
      protected global::System.Web.UI.WebControls.Label LabMsg;
      protected global::System.Web.UI.WebControls.GridView GridView1;
   }
}
