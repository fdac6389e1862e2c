namespace Galsalor
{
   public partial class StudentScore
   {
      protected global::System.Web.UI.WebControls.Button BtExport;
      protected global::System.Web.UI.WebControls.DropDownList DDLClass;
      protected global::System.Web.UI.WebControls.DropDownList DDLGrade;
      protected global::System.Web.UI.WebControls.DropDownList DDLSchTimeID;
      protected global::System.Web.UI.WebControls.DropDownList DDLSubName;
      protected global::System.Web.UI.WebControls.GridView GridView1;
      protected global::System.Web.UI.WebControls.Label LabMsg;
      protected global::System.Web.UI.WebControls.Panel PanelData;
      protected global::System.Web.UI.WebControls.TextBox TxtSearchUser;
   }
}
