namespace Galsalor
{
   public partial class BS_SchTime
   {
      protected global::System.Web.UI.WebControls.Label LabMsg;
      protected global::System.Web.UI.WebControls.Button Button2;
      protected global::System.Web.UI.WebControls.Button Button1;
      protected global::System.Web.UI.WebControls.Panel PanelAdd;
      protected global::System.Web.UI.WebControls.TextBox TxtSubName;
      protected global::System.Web.UI.WebControls.DropDownList DDLState;
      protected global::System.Web.UI.WebControls.Button BT_Add;
      protected global::System.Web.UI.WebControls.Panel PanelData;
      protected global::System.Web.UI.WebControls.GridView GridView1;
   }
}
