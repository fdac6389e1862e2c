namespace Galsalor
{
    public partial class ApplySub
    {
        protected global::System.Web.UI.WebControls.Label LabMsg;
        protected global::System.Web.UI.WebControls.Button BtMenuList;
        protected global::System.Web.UI.WebControls.Panel PanelAdd;
        protected global::System.Web.UI.WebControls.TextBox TxtID;
        protected global::System.Web.UI.WebControls.TextBox TxtSubTitle;
        protected global::System.Web.UI.WebControls.TextBox TxtSubNameID;
        protected global::System.Web.UI.WebControls.TextBox TxtSubName;
        protected global::System.Web.UI.WebControls.TextBox TxtTeacher;
        protected global::System.Web.UI.WebControls.TextBox TxtSchTime;
        protected global::System.Web.UI.WebControls.TextBox TxtPlace;
        protected global::System.Web.UI.WebControls.TextBox TxtStuApplyS;
        protected global::System.Web.UI.WebControls.TextBox TxtStuApplyE;
        protected global::System.Web.UI.WebControls.TextBox TxtExamDate;
        protected global::System.Web.UI.WebControls.DropDownList DDLSignType;
        protected global::System.Web.UI.WebControls.TextBox TxtSubProperty;
        protected global::System.Web.UI.WebControls.TextBox TxtGroup;
        protected global::System.Web.UI.WebControls.TextBox TxtSchArea;
        protected global::System.Web.UI.WebControls.DropDownList DDLEnroll;
        protected global::System.Web.UI.WebControls.TextBox TxtTextBook;
        protected global::System.Web.UI.WebControls.DropDownList DDLEndType;
        protected global::System.Web.UI.WebControls.DropDownList DDLSexID;
        protected global::System.Web.UI.WebControls.TextBox TxtSubPeriod;
        protected global::System.Web.UI.WebControls.TextBox TxtStuQuantity;
        protected global::System.Web.UI.WebControls.TextBox TxtApplyQuantity;
        protected global::System.Web.UI.WebControls.CheckBoxList CBLGrade;
        protected global::System.Web.UI.WebControls.CheckBoxList CBLWeekDay1;
        protected global::System.Web.UI.WebControls.CheckBoxList CBLWeekDay2;
        protected global::System.Web.UI.WebControls.CheckBoxList CBLWeekDay3;
        protected global::System.Web.UI.WebControls.CheckBoxList CBLWeekDay4;
        protected global::System.Web.UI.WebControls.CheckBoxList CBLWeekDay5;
        protected global::System.Web.UI.WebControls.CheckBoxList CBLWeekDay6;
        protected global::System.Web.UI.WebControls.CheckBoxList CBLWeekDay7;
        protected global::System.Web.UI.WebControls.CheckBoxList CBLLimits;
        protected global::System.Web.UI.WebControls.TextBox TxtComment;
        protected global::System.Web.UI.WebControls.Button BT_Add;
        protected global::System.Web.UI.WebControls.Panel PanelData;
        protected global::System.Web.UI.WebControls.GridView GridView1;
    }
}
