namespace Galsalor
{
    public partial class StuSetting
    {
        protected global::System.Web.UI.WebControls.Label LabMsg;
        protected global::System.Web.UI.WebControls.TextBox TxtID;
        protected global::System.Web.UI.WebControls.TextBox TxtUserID;
        protected global::System.Web.UI.WebControls.TextBox TxtStuNumber;
        protected global::System.Web.UI.WebControls.TextBox TxtStuExamNumber;
        protected global::System.Web.UI.WebControls.TextBox TxtIDCard;
        protected global::System.Web.UI.WebControls.TextBox TxtStuName;
        protected global::System.Web.UI.WebControls.TextBox TxtPassword;
        protected global::System.Web.UI.WebControls.DropDownList DDLStuSex;
        protected global::System.Web.UI.WebControls.TextBox TxtStuAge;
        protected global::System.Web.UI.WebControls.TextBox TxtSchAreaID;
        protected global::System.Web.UI.WebControls.TextBox TxtGroupID;
        protected global::System.Web.UI.WebControls.TextBox TxtClassID;
        protected global::System.Web.UI.WebControls.TextBox TxtStuExamNo;
        protected global::System.Web.UI.WebControls.TextBox TxtStuEmail;
        protected global::System.Web.UI.WebControls.TextBox TxtStuHobby;
        protected global::System.Web.UI.WebControls.TextBox TxtStuFinishSchool;
        protected global::System.Web.UI.WebControls.TextBox TxtStuFinishDate;
        protected global::System.Web.UI.WebControls.TextBox TxtComment;
        protected global::System.Web.UI.WebControls.DropDownList DDLState;
        protected global::System.Web.UI.WebControls.Button BT_Edit;
    }
}
