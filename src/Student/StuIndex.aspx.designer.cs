namespace Galsalor
{
    public partial class StuIndex
    {
        protected global::System.Web.UI.WebControls.Label LabMsg;
        protected global::System.Web.UI.WebControls.Label LabUserID;
        protected global::System.Web.UI.WebControls.Label LabStuName;
        protected global::System.Web.UI.WebControls.Label LabStuSex;
        protected global::System.Web.UI.WebControls.Label LabStuNumber;
        protected global::System.Web.UI.WebControls.Label LabStuExamNumber;
        protected global::System.Web.UI.WebControls.Label LabIDCard;
        protected global::System.Web.UI.WebControls.Label LabStuExamNo;
        protected global::System.Web.UI.WebControls.Label LabSchAreaName;
        protected global::System.Web.UI.WebControls.Label LabGroupName;
        protected global::System.Web.UI.WebControls.Label LabClassName;
        protected global::System.Web.UI.WebControls.Label LabStuEmail;
        protected global::System.Web.UI.WebControls.Label LabStuFinishSchool;
        protected global::System.Web.UI.WebControls.Label LabStuFinishDate;
        protected global::System.Web.UI.WebControls.Label LabStuHobby;
        protected global::System.Web.UI.WebControls.Label LabComment;
        protected global::System.Web.UI.WebControls.Label LabClassStatistics;
        protected global::System.Web.UI.WebControls.Label LabTeaName;
        protected global::System.Web.UI.WebControls.Label LabStuMapSub;
        protected global::System.Web.UI.WebControls.GridView GridView1;
    }
}
