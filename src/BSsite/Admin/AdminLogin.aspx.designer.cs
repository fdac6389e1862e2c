namespace Galsalor
{
    public partial class AdminLogin
    {
        protected global::System.Web.UI.WebControls.TextBox TxtUserID;
        protected global::System.Web.UI.WebControls.TextBox TxtPassWord;
        protected global::System.Web.UI.WebControls.Label LabMsg;
        protected global::System.Web.UI.WebControls.Button BT_Login;
    }
}
