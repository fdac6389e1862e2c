namespace Galsalor
{
    public partial class TeaSetting
    {
        protected global::System.Web.UI.WebControls.Label LabMsg;
        protected global::System.Web.UI.WebControls.TextBox TxtID;
        protected global::System.Web.UI.WebControls.TextBox TxtUserID;
        protected global::System.Web.UI.WebControls.TextBox TxtUserName;
        protected global::System.Web.UI.WebControls.TextBox TxtPassword;
        protected global::System.Web.UI.WebControls.TextBox TxtIDCard;
        protected global::System.Web.UI.WebControls.TextBox TxtGraduateSchool;
        protected global::System.Web.UI.WebControls.TextBox TxtEducation;
        protected global::System.Web.UI.WebControls.TextBox TxtPosition;
        protected global::System.Web.UI.WebControls.TextBox TxtIntro;
        protected global::System.Web.UI.WebControls.TextBox TxtComment;
        protected global::System.Web.UI.WebControls.Button BT_Edit;
    }
}
