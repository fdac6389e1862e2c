namespace Galsalor
{
    public partial class UserLogin
    {
        protected global::System.Web.UI.WebControls.RadioButtonList RBLUserType;
        protected global::System.Web.UI.WebControls.TextBox TxtUserID;
        protected global::System.Web.UI.WebControls.TextBox TxtPassWord;
        protected global::System.Web.UI.WebControls.Button BT_Login;
        protected global::System.Web.UI.WebControls.Label LabMsg;
    }
}
