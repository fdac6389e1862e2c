namespace Galsalor
{
    public partial class BS_Class
    {
        protected global::System.Web.UI.WebControls.Label LabMsg;
        protected global::System.Web.UI.WebControls.Button BtMenuList;
        protected global::System.Web.UI.WebControls.Button BtMenuAdd;
        protected global::System.Web.UI.WebControls.Panel PanelAdd;
        protected global::System.Web.UI.WebControls.TextBox TxtClassName_Add;
        protected global::System.Web.UI.WebControls.DropDownList DDLGradeName_Add;
        protected global::System.Web.UI.WebControls.DropDownList DDLState_Add;
        protected global::System.Web.UI.WebControls.Button BT_Add;
        protected global::System.Web.UI.WebControls.Panel PanelData;
        protected global::System.Web.UI.WebControls.GridView GridView1;
    }
}
