namespace Galsalor
{
    public partial class BS_UnSignStu
    {
        protected global::System.Web.UI.WebControls.Label LabMsg;

        protected global::System.Web.UI.WebControls.Button BtMenuList;

        protected global::System.Web.UI.WebControls.Button BtMenuAdd;

        protected global::System.Web.UI.WebControls.TextBox TxtSearchUser;

        protected global::System.Web.UI.WebControls.Button BtSearch;

        protected global::System.Web.UI.WebControls.Panel PanelData;

        protected global::System.Web.UI.WebControls.GridView GridView1;

        protected global::System.Web.UI.WebControls.Panel PanelAdd;

        protected global::System.Web.UI.WebControls.TextBox TxtSearch;

        protected global::System.Web.UI.WebControls.Button BT_FindStu;

        protected global::System.Web.UI.WebControls.DropDownList DDLStuName_Add;

        protected global::System.Web.UI.WebControls.DropDownList DDLSubName_Add;

        protected global::System.Web.UI.WebControls.CheckBox ChkSub;

        protected global::System.Web.UI.WebControls.TextBox TxtComment_Add;

        protected global::System.Web.UI.WebControls.Button BT_Add;
    }
}
