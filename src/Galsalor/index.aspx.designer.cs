namespace Galsalor
{
    public partial class index
    {
        protected global::System.Web.UI.WebControls.Label LabMsg;
        protected global::System.Web.UI.WebControls.Label LabUserID;
        protected global::System.Web.UI.WebControls.Label LabUserName;
        protected global::System.Web.UI.WebControls.Label LabEditDate;
        protected global::System.Web.UI.WebControls.Label LabLoginDate;
        protected global::System.Web.UI.WebControls.Label LabClass;
        protected global::System.Web.UI.WebControls.Label LabSchPlace;
        protected global::System.Web.UI.WebControls.Label LabSubName;
        protected global::System.Web.UI.WebControls.Label LabTeacher;
        protected global::System.Web.UI.WebControls.Label LabStudent;
        protected global::System.Web.UI.WebControls.Label LabUnSignStu;
        protected global::System.Web.UI.WebControls.Label LabTeaMapSub;
        protected global::System.Web.UI.WebControls.Label LabStuMapSub;
    }
}
