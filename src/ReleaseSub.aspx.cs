using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Text;
using Galsalor.App_Code;

namespace Galsalor
{
    public class ReleaseSub : System.Web.UI.Page
    {
        protected Label LabMsg;
        protected TextBox TxtSubTitle;
        protected DropDownList DDLSubNameID;
        protected DropDownList DDLTeacherID;
        protected DropDownList DDLSchTimeID;
        protected DropDownList DDLPlaceID;
        protected TextBox TxtSubPeriod;
        protected TextBox TxtStuQuantity;
        protected TextBox TxtStuApplyS;
        protected TextBox TxtStuApplyE;
        protected TextBox TxtExamDate;
        protected DropDownList DDLSignTypeID;
        protected DropDownList DDLSubPropertyID;
        protected DropDownList DDLGroupID;
        protected DropDownList DDLSchAreaID;
        protected DropDownList DDLEnrollID;
        protected DropDownList DDLTextBookID;
        protected DropDownList DDLEndType;
        protected DropDownList DDLSexID;
        protected CheckBoxList CBLGrade;
        protected CheckBoxList CBLWeekDay1;
        protected CheckBoxList CBLWeekDay2;
        protected CheckBoxList CBLWeekDay3;
        protected CheckBoxList CBLWeekDay4;
        protected CheckBoxList CBLWeekDay5;
        protected CheckBoxList CBLWeekDay6;
        protected CheckBoxList CBLWeekDay7;
        protected CheckBoxList CBLLimits;
        protected TextBox TxtComment;
        protected Button BT_Add;

        private ClassDatabase db = new ClassDatabase();
        private AccessRight ar = new AccessRight();
        private AutoTransfer at = new AutoTransfer();
        private CheckFunction cf = new CheckFunction();
        private static string BSConfig = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            ar.TeaRight();
            if (!Page.IsPostBack)
            {
                ShowData();
                
                //读取系统设置
                System.Data.SqlClient.SqlDataReader dr = db.ExcuteReader("SELECT ConfigName,ConfigValue FROM BS_Config where ConfigCode='B010'");
                while (dr.Read())
                {
                    BSConfig = dr[1].ToString();
                }
                if (BSConfig == "Y")
                {
                    LabMsg.Text = "老师开课申请操作,开课后需管理员审核通过才生效";
                }
                else
                {
                    LabMsg.Text = "老师开课申请操作,添加后及时生效";
                }
                dr.Close();
            }
        }

        //显示数据
        protected void ShowData()
        {
            try
            {
                db.BindDDLList(DDLSubNameID, "N", "BS_SubName", "ID", "SubName", "State='Y'", "ID");
                db.BindDDLList(DDLTeacherID, "N", "Teacher", "ID", "TeaName", "UserID='" + ar.SessionTea() + "' and State='Y'", "ID");
                db.BindDDLList(DDLSchTimeID, "N", "BS_SchTime", "ID", "SchTimeName", "State='Y'", "ID");
                db.BindDDLList(DDLPlaceID, "N", "BS_SchPlace", "ID", "SchPlaceName", "State='Y'", "ID");
                db.BindDDLList(DDLSubPropertyID, "N", "BS_SubProperty", "ID", "PropertyName", "State='Y'", "ID");
                db.BindDDLList(DDLGroupID, "N", "BS_Group", "ID", "GroupName", "State='Y'", "ID");
                db.BindDDLList(DDLSchAreaID, "N", "BS_SchArea", "ID", "SchAreaName", "State='Y'", "ID");
                db.BindDDLList(DDLTextBookID, "N", "BS_TextBook", "ID", "HaveBook", "State='Y'", "ID");
                db.BindCheckBoxListBySql(CBLLimits, "ID", "LimitName", "select ID,LimitName from BS_Limit where State='Y'");
                db.BindCheckBoxListBySql(CBLGrade, "ID", "GradeName", "select ID,GradeName from BS_Grade where State='Y'");
                List<CheckBoxList> Listck = new List<CheckBoxList>();
                Listck.Add(CBLWeekDay1);
                Listck.Add(CBLWeekDay2);
                Listck.Add(CBLWeekDay3);
                Listck.Add(CBLWeekDay4);
                Listck.Add(CBLWeekDay5);
                Listck.Add(CBLWeekDay6);
                Listck.Add(CBLWeekDay7);
                db.BindCheckBoxListBySqlForList(Listck, "DayCode", "DayName", "select DayCode,DayName from BS_WeekDay where State='Y'");
            }
            catch (Exception e)
            {
                LabMsg.Text = e.Message;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        protected void BT_Add_Click(object sender, EventArgs e)
        {
            string SubTitle = TxtSubTitle.Text.ToString();
            string SubNameID = DDLSubNameID.SelectedValue.ToString();
            string TeacherID = DDLTeacherID.SelectedValue.ToString();
            string SchTimeID = DDLSchTimeID.SelectedValue.ToString();
            string SchPlaceID = DDLPlaceID.SelectedValue.ToString();
            string Period = TxtSubPeriod.Text.ToString();
            string StuApplyDateS = TxtStuApplyS.Text.ToString();
            string StuApplyDateE = TxtStuApplyE.Text.ToString();
            string StuQuantity = TxtStuQuantity.Text.ToString();
            string SubPropertyID = DDLSubPropertyID.SelectedValue.ToString();
            string GroupID = DDLGroupID.SelectedValue.ToString();
            string SchAreaID = DDLSchAreaID.SelectedValue.ToString();
            string SignType = DDLSignTypeID.SelectedValue.ToString();
            //考核方式
            string Enroll = DDLEnrollID.SelectedValue.ToString();
            //教材情况
            string TextBookID = DDLTextBookID.SelectedValue.ToString();
            string EndType = DDLEndType.SelectedValue.ToString();
            string Sex = DDLSexID.SelectedValue.ToString();
            string ExamDate = TxtExamDate.Text.ToString();
            string Comment = TxtComment.Text.ToString();

            string GradeValue = "";
            string LimitValue = "";
            string WeekDay1 = "";
            string WeekDay2 = "";
            string WeekDay3 = "";
            string WeekDay4 = "";
            string WeekDay5 = "";
            string WeekDay6 = "";
            string WeekDay7 = "";
            bool IsContinue = true;
            bool IsRight = true;
            string sqltemp = "";
            //效验输入数据
            Comment = cf.InitString(Comment);
            SubTitle = cf.InitString(SubTitle);
            StuApplyDateS = cf.InitString(StuApplyDateS);
            StuApplyDateE = cf.InitString(StuApplyDateE);
            ExamDate = cf.InitString(ExamDate);
            if (SubTitle == "")
            {
                IsRight = false;
                sqltemp = "请输入选课简述";
            }
            else if (SubTitle.Length > 50)
            {
                IsRight = false;
                sqltemp = "选课简述不得大于50字";
            }
            if (IsRight)
            {
                if (SubNameID == "")
                {
                    IsRight = false;
                    sqltemp = "请选择课程";
                }
            }
            if (IsRight)
            {
                if (SchTimeID == "")
                {
                    IsRight = false;
                    sqltemp = "请选择上课学期";
                }
            }
            if (IsRight)
            {
                if (SchPlaceID == "")
                {
                    IsRight = false;
                    sqltemp = "请选择上课地点";
                }
            }
            if (IsRight)
            {
                if (Period == "")
                {
                    IsRight = false;
                    sqltemp = "请设置学时";
                }
                else
                {
                    if (!cf.IsNumeric(Period))
                    {
                        IsRight = false;
                        sqltemp = "学时必须是数字";
                    }
                }
            }
            if (IsRight)
            {
                if (StuQuantity == "")
                {
                    IsRight = false;
                    sqltemp = "请设置限定人数";
                }
                else
                {
                    if (!cf.IsNumeric(StuQuantity))
                    {
                        IsRight = false;
                        sqltemp = "限定人数必须是数字";
                    }
                }
            }
            if (IsRight)
            {
                if (!cf.IsDate(StuApplyDateS) || !cf.IsDate(StuApplyDateE))
                {
                    IsRight = false;
                    sqltemp = "报名时间格式错误";
                }
                else
                {
                    if (DateTime.Compare(DateTime.Parse(StuApplyDateS), DateTime.Parse(StuApplyDateE)) >= 0)
                    {
                        IsRight = false;
                        sqltemp = "报名时间范围选择错误";
                    }
                }
            }
            if (IsRight)
            {
                if (!cf.IsDate(ExamDate))
                {
                    IsRight = false;
                    sqltemp = "考试时间格式错误";
                }
                else
                {
                    if (DateTime.Compare(DateTime.Parse(StuApplyDateE), DateTime.Parse(ExamDate)) >= 0)
                    {
                        IsRight = false;
                        sqltemp = "考试时间必须在报名时间之后";
                    }
                }
            }
            if (IsRight)
            {
                foreach (ListItem LitChecking in CBLGrade.Items)
                {
                    if (LitChecking.Selected)
                    {
                        GradeValue = GradeValue + LitChecking.Value + ",";
                    }
                }
                if (GradeValue == "")
                {
                    IsRight = false;
                    sqltemp = "请至少选择一个上课年级";
                }
            }
            if (IsRight)
            {
                foreach (ListItem LitChecking in CBLWeekDay1.Items)
                {
                    if (LitChecking.Selected)
                    {
                        WeekDay1 = WeekDay1 + LitChecking.Value + ",";
                        IsContinue = false;
                    }
                }
                foreach (ListItem LitChecking in CBLWeekDay2.Items)
                {
                    if (LitChecking.Selected)
                    {
                        WeekDay2 = WeekDay2 + LitChecking.Value + ",";
                        IsContinue = false;
                    }
                }
                foreach (ListItem LitChecking in CBLWeekDay3.Items)
                {
                    if (LitChecking.Selected)
                    {
                        WeekDay3 = WeekDay3 + LitChecking.Value + ",";
                        IsContinue = false;
                    }
                }
                foreach (ListItem LitChecking in CBLWeekDay4.Items)
                {
                    if (LitChecking.Selected)
                    {
                        WeekDay4 = WeekDay4 + LitChecking.Value + ",";
                        IsContinue = false;
                    }
                }
                foreach (ListItem LitChecking in CBLWeekDay5.Items)
                {
                    if (LitChecking.Selected)
                    {
                        WeekDay5 = WeekDay5 + LitChecking.Value + ",";
                        IsContinue = false;
                    }
                }
                foreach (ListItem LitChecking in CBLWeekDay6.Items)
                {
                    if (LitChecking.Selected)
                    {
                        WeekDay6 = WeekDay6 + LitChecking.Value + ",";
                        IsContinue = false;
                    }
                }
                foreach (ListItem LitChecking in CBLWeekDay7.Items)
                {
                    if (LitChecking.Selected)
                    {
                        WeekDay7 = WeekDay7 + LitChecking.Value + ",";
                        IsContinue = false;
                    }
                }
                if (IsContinue)
                {
                    IsRight = false;
                    sqltemp = "请至少选择一个上课节次";
                }
            }
            if (IsRight)
            {
                foreach (ListItem LitChecking in CBLLimits.Items)
                {
                    if (LitChecking.Selected)
                    {
                        LimitValue = LimitValue + LitChecking.Value + ",";
                    }
                }
            }
            if (IsRight)
            {
                List<string> listweekday = new List<string>();
                listweekday.Add(WeekDay1);
                listweekday.Add(WeekDay2);
                listweekday.Add(WeekDay3);
                listweekday.Add(WeekDay4);
                listweekday.Add(WeekDay5);
                listweekday.Add(WeekDay6);
                listweekday.Add(WeekDay7);

                string[] wdsc1 = null;//;分割
                string[] wdsc2 = null;//,分割

                //检测冲突
                StringBuilder sqlSubLite = new StringBuilder();
                sqlSubLite.Append("select TMS.WeekDayValue from TeaMapSub TMS ");
                sqlSubLite.Append(" inner join BS_SchTime ST on ST.ID=TMS.SchTimeID ");
                sqlSubLite.AppendFormat(" where TMS.SchTimeID='{0}' ", SchTimeID);
                sqlSubLite.AppendFormat(" and TMS.SchPlaceID='{0}' ", SchPlaceID);
                sqlSubLite.Append(" and TMS.State='Y' and ST.State='Y'");
                DataTable dtWeekDay = db.SqlDataTable(sqlSubLite.ToString());
                if (dtWeekDay.Rows.Count > 0)
                {
                    for (int i = 0; i < dtWeekDay.Rows.Count; i++)
                    {
                        wdsc1 = Convert.ToString(dtWeekDay.Rows[i][0].ToString()).Split(';');
                        int icount = 0;
                        foreach (string scitem in listweekday)
                        {
                            string[] splitlist = scitem.Split(',');
                            wdsc2 = wdsc1[icount].Split(',');
                            for (int j = 0; j < splitlist.Length - 1; j++)
                            {
                                for (int x = 0; x < wdsc2.Length - 1; x++)
                                {
                                    if (splitlist[j].ToString().Trim() == wdsc2[x].ToString().Trim())
                                    {
                                        IsRight = false;
                                        sqltemp = "选课资料与已有资料冲突(上课学期/地点),周" + (icount + 1) + "节次" + splitlist[j].ToString() + "";
                                        break;
                                    }
                                }
                                if (!IsRight)
                                {
                                    break;
                                }
                            }
                            if (!IsRight)
                            {
                                break;
                            }
                            icount++;
                        }
                        if (!IsRight)
                        {
                            break;
                        }
                    }
                }
            }
            if (IsRight)
            {
                if (Comment == "")
                {
                    Comment = " ";
                }
                else
                {
                    if (Comment.Length > 200)
                    {
                        IsRight = false;
                        sqltemp = "备注不得大于200字";
                    }
                }
            }
            if (IsRight)
            {
                try
                {
                    string DayValue = WeekDay1 + ";" + WeekDay2 + ";" + WeekDay3 + ";" + WeekDay4 + ";" + WeekDay5 + ";" + WeekDay6 + ";" + WeekDay7;
                    string FlagValue = db.IsExistInTable("select ConfigValue from BS_Config where ConfigCode='B010' and ConfigValue='Y'") ? "N" : "Y";
                    string TeacherUserNameID = "";
                    System.Data.SqlClient.SqlDataReader myReader = db.ExcuteReader("select ID from Teacher where UserID='" + ar.SessionTea() + "'");
                    while (myReader.Read())
                    {
                        TeacherUserNameID = myReader[0].ToString();
                    }
                    myReader.Close();
                    string EditDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);

                    StringBuilder sql = new StringBuilder();
                    sql.Append(" insert into TeaMapSub ");
                    sql.Append(" (ID,SubNameID,TeacherID,SchTimeID,SchPlaceID,Period,StuApplyDateS,StuApplyDateE,");
                    sql.Append(" StuQuantity,ApplyQuantity,SubPropertyID,GroupID,SchAreaID,SignType,");
                    sql.Append(" WeekDayValue,Enroll,TextBookID,EndType,GradeValue,Sex,LimitValue,");
                    sql.Append(" ExamDate,Comment,TeaUserNameID,EditDate,State,SubTitle)");
                    sql.AppendFormat(" values('{0}','{1}','{2}','{3}','{4}',{5},'{6}','{7}',", at.AutoNewStrID(), SubNameID, TeacherID, SchTimeID, SchPlaceID, Period, StuApplyDateS, StuApplyDateE);
                    sql.AppendFormat(" {0},{1},'{2}','{3}','{4}',{5},", StuQuantity, 0, SubPropertyID, GroupID, SchAreaID, SignType);
                    sql.AppendFormat(" '{0}','{1}',{2},'{3}','{4}',{5},'{6}',", DayValue, Enroll, TextBookID, EndType, GradeValue, Sex, LimitValue);
                    sql.AppendFormat(" '{0}','{1}',{2},'{3}','{4}','{5}')", ExamDate, Comment, TeacherUserNameID, EditDate, FlagValue, SubTitle);
                    
                    db.ExcuteCommandSql(sql.ToString());
                    
                    TxtSubTitle.Text = "";
                    TxtComment.Text = "";
                    TxtSubPeriod.Text = "";
                    TxtExamDate.Text = "";
                    TxtStuQuantity.Text = "";
                    TxtStuApplyS.Text = "";
                    TxtStuApplyE.Text = "";
                    LabMsg.Text = "添加我的选课成功[" + DDLSubNameID.SelectedItem.ToString() + "]";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "添加我的选课失败" + ex.Message.ToString();
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = sqltemp;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
    }
}
namespace Galsalor
{
    public class ScoreStu : System.Web.UI.Page
    {
        protected Label LabMsg;
        protected Button BtMenuList;
        protected Button Button1;
        protected Button BtMenuMan;
        protected Button BtExport;
        protected DropDownList DDLClass;
        protected Panel PanelData;
        protected GridView GridView1;

        private ClassDatabase db = new ClassDatabase();
        private CheckFunction cf = new CheckFunction();
        private AccessRight ar = new AccessRight();
        private AutoTransfer at = new AutoTransfer();
        public string GID = "";
        public string EndType = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            ar.TeaRight();
            try
            {
                GID = HttpContext.Current.Request.QueryString["ID"].ToString();
                EndType = ViewState["EndType"].ToString();
            }
            catch
            {
            }
            if (!Page.IsPostBack)
            {
                ShowData();
                PanelData.Visible = true;
            }
        }
        protected void ShowData()
        {
            bool IsRight = true;
            string sTemp = "";
            #region 输入参数检测
            if (cf.IsNullOrEmpty(GID))
            {
                IsRight = false;
                sTemp = "无效的参数";
            }
            else
            {
                StringBuilder sqlCheck = new StringBuilder();
                sqlCheck.Append(" select TMS.EndType from TeaMapSub TMS ");
                sqlCheck.Append(" inner join Teacher T on T.ID=TMS.TeaUserNameID ");
                sqlCheck.AppendFormat(" where TMS.ID='{0}' ", GID.Replace("'", "''"));
                sqlCheck.AppendFormat(" and T.UserID='{0}' ", ar.SessionTea());

                DataTable dtCheck = db.SqlDataTable(sqlCheck.ToString());
                if (dtCheck.Rows.Count <= 0)
                {
                    IsRight = false;
                    sTemp = "浏览的数据不存在";
                }
                else
                {
                    ViewState["EndType"] = dtCheck.Rows[0][0].ToString();
                    EndType = ViewState["EndType"].ToString();
                }
            }
            #endregion
            if (!IsRight)
            {
                ShowUI su = new ShowUI();
                su.ShowPagePublic(sTemp);
            }
            else
            {
                ShowClass("AllClass");
            }
        }
        protected void ShowClass(string CID)
        {
            try
            {
                StringBuilder sqlSub = new StringBuilder();
                sqlSub.Append(" select SMS.ID,SMS.State,S.StuName,C.ClassName,SN.SubName,TMS.ExamDate,TMS.StuQuantity,ST.SchTimeName,SMS.ScoreValue ");
                sqlSub.Append(" from TeaMapSub TMS ");
                sqlSub.Append(" inner join StuMapSub SMS on TMS.ID=SMS.TeaMapSubID and SMS.State='Y' ");
                sqlSub.Append(" inner join Student S on S.ID=SMS.StudentID ");
                sqlSub.Append(" inner join BS_Class C on C.ID=S.ClassID ");
                sqlSub.Append(" inner join BS_SubName SN on SN.ID=TMS.SubNameID ");
                sqlSub.Append(" inner join BS_SchTime ST on ST.ID=TMS.SchTimeID ");
                sqlSub.AppendFormat(" where SMS.TeaMapSubID='{0}' ", GID.Replace("'", "''"));
                if (CID != "AllClass") sqlSub.AppendFormat(" and C.ID='{0}' ", CID.Replace("'", "''"));
                sqlSub.Append(" and SMS.State='Y' and TMS.State='Y' and C.State='Y' order by C.ID,SMS.ID ");
                DataTable dtClass = db.SqlDataTable(sqlSub.ToString());
                if (dtClass.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtClass.Rows)
                    {
                        dr["State"] = at.TranMapSubState(dr["State"].ToString());
                    }
                    dtClass = dtClass.DefaultView.ToTable();
                    GridView1.PageSize = ar.GridViewPageSize();
                    GridView1.DataSource = dtClass;
                    GridView1.DataBind();
                    GridView1.Columns[7].Visible = false;
                    GridView1.Columns[8].Visible = true;
                    BtExport.Visible = true;
                    LabMsg.Text = "当前班级共有学生数：" + dtClass.Rows.Count;
                }
                else
                {
                    GridView1.DataBind();
                    BtExport.Visible = false;
                    LabMsg.Text = "当前无资料";
                }
            }
            catch (Exception e)
            {
                LabMsg.Text = e.Message;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
        protected void GridView1_AllRowEditMode(object sender, EventArgs e)
        {
            GridView1.Columns[7].Visible = true;
            GridView1.Columns[8].Visible = false;
            foreach (GridViewRow gr in GridView1.Rows)
            {
                if (EndType == "C")
                {
                    TextBox TxtScore = (TextBox)gr.Cells[7].FindControl("TxtScore");
                    TxtScore.Text = ((Label)gr.Cells[8].FindControl("LabScore")).Text.ToString();
                    TxtScore.Visible = true;
                    ((DropDownList)gr.Cells[7].FindControl("DDLScore")).Visible = false;
                }
                else if (EndType == "R")
                {
                    //考查
                    DropDownList DDLScore = (DropDownList)gr.Cells[7].FindControl("DDLScore");
                    db.BindDDLBySql(DDLScore, "N", "RankName", "RankName", "select RankName from BS_Rank where State='Y'");
                    string ScoreValue = ((Label)gr.Cells[8].FindControl("LabScore")).Text.ToString();
                    if (DDLScore != null)
                    {
                        System.Web.UI.WebControls.ListItem clst = DDLScore.Items.FindByValue(ScoreValue.ToString());
                        if (clst != null)
                        {
                            DDLScore.SelectedIndex = -1;
                            clst.Selected = true;
                        }
                    }
                    ((TextBox)gr.Cells[7].FindControl("TxtScore")).Visible = false;
                }
            }
        }
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
        }
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            GridView1.PageIndex = e.NewPageIndex;
            ShowData();
        }
        protected void BtMenuList_Click(object sender, EventArgs e)
        {
            PanelData.Visible = true;
            ShowData();
        }
        //确定操作
        protected void BtMenuMan_Click(object sender, EventArgs e)
        {
            #region 检测
            bool IsRight = true;
            string sTemp = "";
            int iCount = 0;
            List<string[]> sList = new List<string[]>();
            string sqlTemp = "";
            string ScoreValue = "";
            if (GridView1.Columns[7].Visible != true)
            {
                IsRight = false;
                sTemp = "非编辑模式,不允许保存";
            }
            if (IsRight)
            {
                for (int i = 0; i < GridView1.Rows.Count; i++)
                {
                    CheckBox ck = (CheckBox)GridView1.Rows[i].Cells[0].FindControl("CheckSelect");
                    string sv = GridView1.DataKeys[i].Value.ToString();
                    string[] list = new string[2];
                    if (ck.Checked)
                    {
                        sqlTemp = "select State from StuMapSub where ID='" + sv + "'";
                        DataTable dtState = db.SqlDataTable(sqlTemp);
                        if (dtState.Rows.Count <= 0)
                        {
                            IsRight = false;
                            sTemp = "第" + (i + 1) + "笔数据不存在";
                            break;
                        }
                        else
                        {
                            if (dtState.Rows[0][0].ToString() != "Y")
                            {
                                IsRight = false;
                                sTemp = "第" + (i + 1) + "笔数据状态不允许保存";
                                break;
                            }
                        }
                        if (IsRight)
                        {
                            if (EndType == "C")
                            {
                                ScoreValue = ((TextBox)GridView1.Rows[i].Cells[7].FindControl("TxtScore")).Text.ToString();
                                if (!cf.IsNumeric(ScoreValue))
                                {
                                    IsRight = false;
                                    sTemp = "第" + (i + 1) + "笔数据异常,必须为数字";
                                    break;
                                }
                                else
                                {
                                    if (ScoreValue.Length > 3)
                                    {
                                        IsRight = false;
                                        sTemp = "第" + (i + 1) + "笔数据异常,数字太大";
                                        break;
                                    }
                                }
                            }
                        }
                        if (IsRight)
                        {
                            iCount++;
                            list[0] = i.ToString();
                            list[1] = sv;
                            sList.Add(list);
                        }
                    }
                }
            }
            #endregion
            #region
            if (IsRight)
            {
                if (iCount == 0)
                {
                    LabMsg.Text = "请勾选需要保存的数据";
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
                else
                {
                    try
                    {
                        string EditDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);
                        string sValue = "";
                        foreach (string[] sTemp2 in sList)
                        {
                            if (sTemp2.Length != 0)
                            {
                                if (EndType == "C")
                                {
                                    sValue = ((TextBox)GridView1.Rows[int.Parse(sTemp2[0])].Cells[7].FindControl("TxtScore")).Text.ToString();
                                }
                                else if (EndType == "R")
                                {
                                    sValue = ((DropDownList)GridView1.Rows[int.Parse(sTemp2[0])].Cells[7].FindControl("DDLScore")).SelectedValue.ToString();
                                }
                                sqlTemp = "update StuMapSub set ScoreValue='" + sValue + "' where ID='" + sTemp2[1].ToString() + "'";
                                db.ExcuteCommandSql(sqlTemp);
                            }
                        }
                        ShowClass("AllClass");
                        LabMsg.Text = "操作的[" + iCount + "]笔数据成功";
                    }
                    catch (Exception ex)
                    {
                        LabMsg.Text = "操作数据失败[" + iCount + "]" + ex.Message.ToString();
                        Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                    }
                }
            }
            else
            {
                LabMsg.Text = sTemp;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
            #endregion
            Page.ClientScript.RegisterStartupScript(Page.GetType(), "close", "$(this).dialog('close')", true);
        }
        protected void DDLClass_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowClass(DDLClass.SelectedValue.ToString());
        }
        protected void BtExport_Click(object sender, EventArgs e)
        {
            //导出Excel数据
            string FileName = "";
            try
            {
                FileName = DDLClass.SelectedItem.Text.ToString();
            }
            catch
            {
                FileName = DateTime.Now.ToString("yyyyMMddHHmmss");
            }
            FileName = FileName + ".xls";
            GridView1.AllowPaging = false;
            GridView1.AllowSorting = false;
            ShowClass(DDLClass.SelectedValue.ToString());
            GridView1.Columns[0].Visible = false;
            if (GridView1.BottomPagerRow != null) GridView1.BottomPagerRow.Visible = false;
            at.ExportExcelFromGridView(FileName, GridView1);
        }
        public override void VerifyRenderingInServerForm(System.Web.UI.Control control)
        {
        }
    }
}
