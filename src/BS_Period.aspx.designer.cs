namespace Galsalor
{
   public partial class BS_Period
   {
      protected global::System.Web.UI.WebControls.DropDownList DDLState;
      protected global::System.Web.UI.WebControls.GridView GridView1;
      protected global::System.Web.UI.WebControls.Label LabMsg;
      protected global::System.Web.UI.WebControls.Panel PanelAdd;
      protected global::System.Web.UI.WebControls.Panel PanelData;
      protected global::System.Web.UI.WebControls.TextBox TxtComment;
      protected global::System.Web.UI.WebControls.TextBox TxtSubName;
   }
}
