namespace Galsalor
{
    public partial class BS_SubName
    {
        protected global::System.Web.UI.WebControls.Label LabMsg;
        protected global::System.Web.UI.WebControls.Button BtMenuList;
        protected global::System.Web.UI.WebControls.Button BtMenuAdd;
        protected global::System.Web.UI.WebControls.Button BtMenuEdit;
        protected global::System.Web.UI.WebControls.Button BtMenuDel;
        protected global::System.Web.UI.WebControls.Button BtDel;
        protected global::System.Web.UI.WebControls.Panel PanelEdit;
        protected global::System.Web.UI.WebControls.TextBox TxtID_Edit;
        protected global::System.Web.UI.WebControls.TextBox TxtSubName_Edit;
        protected global::System.Web.UI.WebControls.DropDownList DDLSubType_Edit;
        protected global::System.Web.UI.WebControls.DropDownList DDLSubject_Edit;
        protected global::System.Web.UI.WebControls.DropDownList DDLState_Edit;
        protected global::System.Web.UI.WebControls.TextBox TxtComment_Edit;
        protected global::System.Web.UI.WebControls.Button BT_Edit;
        protected global::System.Web.UI.WebControls.Panel PanelAdd;
        protected global::System.Web.UI.WebControls.TextBox TxtSubName_Add;
        protected global::System.Web.UI.WebControls.DropDownList DDLSubType_Add;
        protected global::System.Web.UI.WebControls.DropDownList DDLSubject_Add;
        protected global::System.Web.UI.WebControls.DropDownList DDLState_Add;
        protected global::System.Web.UI.WebControls.TextBox TxtComment_Add;
        protected global::System.Web.UI.WebControls.Button BT_Add;
        protected global::System.Web.UI.WebControls.Panel PanelData;
        protected global::System.Web.UI.WebControls.GridView GridView1;
    }
}
