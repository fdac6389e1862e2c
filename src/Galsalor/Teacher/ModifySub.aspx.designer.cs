namespace Galsalor
{
   public partial class ModifySub
   {
      protected global::System.Web.UI.WebControls.GridView GridView1;
      protected global::System.Web.UI.WebControls.Label LabMsg;
      protected global::System.Web.UI.WebControls.Panel PanelData;
   }
}
