namespace Galsalor
{
    public partial class BS_Upload
    {
        protected global::System.Web.UI.WebControls.Label LabMsg;
        protected global::System.Web.UI.WebControls.Label LabNavigoNo;
        protected global::System.Web.UI.WebControls.Panel PanelUpload;
        protected global::System.Web.UI.WebControls.RadioButton Rbt1;
        protected global::System.Web.UI.WebControls.RadioButton Rbt2;
        protected global::System.Web.UI.WebControls.FileUpload FileUploadExcel;
        protected global::System.Web.UI.WebControls.Button btnUp;
        protected global::System.Web.UI.WebControls.Panel PanelData;
        protected global::System.Web.UI.WebControls.Panel PanelDdlStu;
        protected global::System.Web.UI.WebControls.DropDownList DDLSchAreaID_Add;
        protected global::System.Web.UI.WebControls.DropDownList DDLGroupID_Add;
        protected global::System.Web.UI.WebControls.DropDownList DDLGradeID_Add;
        protected global::System.Web.UI.WebControls.DropDownList DDLClassID_Add;
        protected global::System.Web.UI.WebControls.Panel PanelDdlTea;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList1;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList2;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList3;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList4;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Button btnSave;
    }
}
