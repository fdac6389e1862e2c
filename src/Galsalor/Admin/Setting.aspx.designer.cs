namespace Galsalor
{
    public partial class Setting
    {
        protected global::System.Web.UI.WebControls.Label LabMsg;
        protected global::System.Web.UI.WebControls.TextBox TxtID;
        protected global::System.Web.UI.WebControls.TextBox TxtUserID;
        protected global::System.Web.UI.WebControls.TextBox TxtEditDate;
        protected global::System.Web.UI.WebControls.TextBox TxtLoginDate;
        protected global::System.Web.UI.WebControls.TextBox TxtUserName;
        protected global::System.Web.UI.WebControls.TextBox TxtPassWord;
        protected global::System.Web.UI.WebControls.DropDownList DDLState;
        protected global::System.Web.UI.WebControls.Button BT_Add;
    }
}
