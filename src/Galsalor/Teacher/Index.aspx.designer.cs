namespace Galsalor
{
   public partial class TeaIndex
   {
      protected global::System.Web.UI.WebControls.GridView GridView1;
      protected global::System.Web.UI.WebControls.Label LabBSTeaName;
      protected global::System.Web.UI.WebControls.Label LabComment;
      protected global::System.Web.UI.WebControls.Label LabEducation;
      protected global::System.Web.UI.WebControls.Label LabGraduateSchool;
      protected global::System.Web.UI.WebControls.Label LabIDCard;
      protected global::System.Web.UI.WebControls.Label LabIntro;
      protected global::System.Web.UI.WebControls.Label LabMsg;
      protected global::System.Web.UI.WebControls.Label LabPosition;
      protected global::System.Web.UI.WebControls.Label LabTeaMapSub;
      protected global::System.Web.UI.WebControls.Label LabTeaName;
      protected global::System.Web.UI.WebControls.Label LabUserID;
   }
}
