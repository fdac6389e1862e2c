namespace Galsalor
{
    public partial class ViewSub
    {
        protected System.Web.UI.WebControls.Label LabMsg;
        protected System.Web.UI.WebControls.Panel PanelData;
        protected System.Web.UI.WebControls.Label LabSubTitle;
        protected System.Web.UI.WebControls.TextBox TxtSubNameID;
        protected System.Web.UI.WebControls.Label LabSubName;
        protected System.Web.UI.WebControls.Label LabSchTime;
        protected System.Web.UI.WebControls.Label LabStuApplyS;
        protected System.Web.UI.WebControls.Label LabStuApplyE;
        protected System.Web.UI.WebControls.Label LabSignType;
        protected System.Web.UI.WebControls.Label LabGroup;
        protected System.Web.UI.WebControls.Label LabEnroll;
        protected System.Web.UI.WebControls.Label LabEndType;
        protected System.Web.UI.WebControls.Label LabTeacher;
        protected System.Web.UI.WebControls.Label LabPlace;
        protected System.Web.UI.WebControls.Label LabExamDate;
        protected System.Web.UI.WebControls.Label LabSubProperty;
        protected System.Web.UI.WebControls.Label LabSchArea;
        protected System.Web.UI.WebControls.Label LabTextBook;
        protected System.Web.UI.WebControls.Label LabSexID;
        protected System.Web.UI.WebControls.Label LabSubPeriod;
        protected System.Web.UI.WebControls.Label LabStuQuantity;
        protected System.Web.UI.WebControls.Label LabApplyQuantity;
        protected System.Web.UI.WebControls.CheckBoxList CBLGrade;
        protected System.Web.UI.WebControls.CheckBoxList CBLWeekDay1;
        protected System.Web.UI.WebControls.CheckBoxList CBLWeekDay2;
        protected System.Web.UI.WebControls.CheckBoxList CBLWeekDay3;
        protected System.Web.UI.WebControls.CheckBoxList CBLWeekDay4;
        protected System.Web.UI.WebControls.CheckBoxList CBLWeekDay5;
        protected System.Web.UI.WebControls.CheckBoxList CBLWeekDay6;
        protected System.Web.UI.WebControls.CheckBoxList CBLWeekDay7;
        protected System.Web.UI.WebControls.CheckBoxList CBLLimits;
        protected System.Web.UI.WebControls.Label LabLimit;
        protected System.Web.UI.WebControls.Label LabComment;
        protected System.Web.UI.WebControls.Button BT_Add;
    }
}
