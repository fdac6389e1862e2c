namespace Galsalor
{
    public partial class Student
    {
        protected global::System.Web.UI.WebControls.Label LabMsg;
        protected global::System.Web.UI.WebControls.Button BtMenuList;
        protected global::System.Web.UI.WebControls.Button BtMenuAdd;
        protected global::System.Web.UI.WebControls.Button BtMenuEdit;
        protected global::System.Web.UI.WebControls.Button BtMenuDel;
        protected global::System.Web.UI.WebControls.Button BtDel;
        protected global::System.Web.UI.WebControls.DropDownList DDLGrade;
        protected global::System.Web.UI.WebControls.DropDownList DDLClass;
        protected global::System.Web.UI.WebControls.TextBox TxtSearchUser;
        protected global::System.Web.UI.WebControls.Button BtSearch;
        protected global::System.Web.UI.WebControls.Panel PanelEdit;
        protected global::System.Web.UI.WebControls.TextBox TxtID_Edit;
        protected global::System.Web.UI.WebControls.TextBox TxtUserID_Edit;
        protected global::System.Web.UI.WebControls.TextBox TxtStuName_Edit;
        protected global::System.Web.UI.WebControls.TextBox TxtStuNumber_Edit;
        protected global::System.Web.UI.WebControls.TextBox TxtStuExamNumber_Edit;
        protected global::System.Web.UI.WebControls.TextBox TxtIDCard_Edit;
        protected global::System.Web.UI.WebControls.TextBox TxtPassword_Edit;
        protected global::System.Web.UI.WebControls.TextBox TxtStuAge_Edit;
        protected global::System.Web.UI.WebControls.DropDownList DDLStuSex_Edit;
        protected global::System.Web.UI.WebControls.DropDownList DDLSchAreaID_Edit;
        protected global::System.Web.UI.WebControls.DropDownList DDLGroupID_Edit;
        protected global::System.Web.UI.WebControls.DropDownList DDLGradeID_Edit;
        protected global::System.Web.UI.WebControls.DropDownList DDLClassID_Edit;
        protected global::System.Web.UI.WebControls.TextBox TxtStuExamNo_Edit;
        protected global::System.Web.UI.WebControls.TextBox TxtStuEmail_Edit;
        protected global::System.Web.UI.WebControls.TextBox TxtStuHobby_Edit;
        protected global::System.Web.UI.WebControls.TextBox TxtStuFinishSchool_Edit;
        protected global::System.Web.UI.WebControls.TextBox TxtStuFinishDate_Edit;
        protected global::System.Web.UI.WebControls.DropDownList DDLState_Edit;
        protected global::System.Web.UI.WebControls.TextBox TxtComment_Edit;
        protected global::System.Web.UI.WebControls.Button BT_Edit;
        protected global::System.Web.UI.WebControls.Panel PanelAdd;
        protected global::System.Web.UI.WebControls.TextBox TxtUserID_Add;
        protected global::System.Web.UI.WebControls.TextBox TxtStuName_Add;
        protected global::System.Web.UI.WebControls.TextBox TxtStuNumber_Add;
        protected global::System.Web.UI.WebControls.TextBox TxtStuExamNumber_Add;
        protected global::System.Web.UI.WebControls.TextBox TxtIDCard_Add;
        protected global::System.Web.UI.WebControls.TextBox TxtPassword_ADD;
        protected global::System.Web.UI.WebControls.TextBox TxtStuAge_Add;
        protected global::System.Web.UI.WebControls.DropDownList DDLStuSex_Add;
        protected global::System.Web.UI.WebControls.DropDownList DDLSchAreaID_Add;
        protected global::System.Web.UI.WebControls.DropDownList DDLGroupID_Add;
        protected global::System.Web.UI.WebControls.DropDownList DDLGradeID_Add;
        protected global::System.Web.UI.WebControls.DropDownList DDLClassID_Add;
        protected global::System.Web.UI.WebControls.TextBox TxtStuExamNo_Add;
        protected global::System.Web.UI.WebControls.TextBox TxtStuEmail_Add;
        protected global::System.Web.UI.WebControls.TextBox TxtStuHobby_Add;
        protected global::System.Web.UI.WebControls.TextBox TxtStuFinishSchool_Add;
        protected global::System.Web.UI.WebControls.TextBox TxtStuFinishDate_Add;
        protected global::System.Web.UI.WebControls.DropDownList DDLState_Add;
        protected global::System.Web.UI.WebControls.TextBox TxtComment_Add;
        protected global::System.Web.UI.WebControls.Button BT_Add;
        protected global::System.Web.UI.WebControls.Panel PanelData;
        protected global::System.Web.UI.WebControls.GridView GridView1;
    }
}
