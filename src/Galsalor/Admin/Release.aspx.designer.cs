namespace Galsalor
{
    public partial class Release
    {
        protected global::System.Web.UI.WebControls.Label LabMsg;
        protected global::System.Web.UI.WebControls.Button BtMenuList;
        protected global::System.Web.UI.WebControls.Button BtMenuDel;
        protected global::System.Web.UI.WebControls.Button BtDel;
        protected global::System.Web.UI.WebControls.DropDownList DDLSchTimeID;
        protected global::System.Web.UI.WebControls.TextBox TxtSearchUser;
        protected global::System.Web.UI.WebControls.Button BtSearch;
        protected global::System.Web.UI.WebControls.Panel PanelData;
        protected global::System.Web.UI.WebControls.GridView GridView1;
    }
}
