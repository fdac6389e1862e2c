namespace Galsalor
{
    public partial class ShowSub
    {
        protected global::System.Web.UI.WebControls.Label LabMsg;
        protected global::System.Web.UI.WebControls.Panel PanelData;
        protected global::System.Web.UI.WebControls.TextBox TxtSubTitle;
        protected global::System.Web.UI.WebControls.TextBox TxtSubName;
        protected global::System.Web.UI.WebControls.TextBox TxtTeacher;
        protected global::System.Web.UI.WebControls.TextBox TxtSchTime;
        protected global::System.Web.UI.WebControls.DropDownList DDLPlaceID;
        protected global::System.Web.UI.WebControls.TextBox TxtStuApplyS;
        protected global::System.Web.UI.WebControls.TextBox TxtStuApplyE;
        protected global::System.Web.UI.WebControls.TextBox TxtExamDate;
        protected global::System.Web.UI.WebControls.DropDownList DDLSignType;
        protected global::System.Web.UI.WebControls.DropDownList DDLSubPropertyID;
        protected global::System.Web.UI.WebControls.DropDownList DDLGroupID;
        protected global::System.Web.UI.WebControls.DropDownList DDLSchAreaID;
        protected global::System.Web.UI.WebControls.DropDownList DDLEnroll;
        protected global::System.Web.UI.WebControls.DropDownList DDLTextBookID;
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
        protected global::System.Web.UI.WebControls.DropDownList DDLState;
        protected global::System.Web.UI.WebControls.Button BT_Save;
    }
}
