/*
 * Lets a signed-in teacher publish a course offering through an ASP.NET Web Forms page. On first
 * load, Page_Load fills every drop-down and checkbox list from the lookup tables through ShowData,
 * then reads system setting B010 to choose the notice shown. BT_Add_Click reads all fields and
 * runs a chain of checks in which each step runs only while IsRight is still true, so only the
 * first failure is reported. It then compares the chosen weekday periods with those of active
 * offerings sharing the same term and place, and writes one TeaMapSub row. Setting B010 decides
 * that row's State: a value of 'Y' stores "N", anything else stores "Y".
 */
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
        /// <summary>
        /// The seven weekday lists are kept in a fixed order, because their position becomes the
        /// index of a ';' segment in the stored WeekDayValue and the day number in conflict
        /// messages.
        /// </summary>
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
        /// <summary>
        /// Because this field is static, its value is shared by every request to this page in the
        /// application, not just the current one; only Page_Load reads it, and BT_Add_Click queries
        /// the setting again.
        /// </summary>
        private static string BSConfig = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // This call runs on every request, postbacks included, before any data is bound or any
            // button handler runs.
            ar.TeaRight();
            if (!Page.IsPostBack)
            {
                ShowData();
                
                //读取系统设置
                System.Data.SqlClient.SqlDataReader dr = db.ExcuteReader("SELECT ConfigName,ConfigValue FROM BS_Config where ConfigCode='B010'");
                // If several B010 rows exist, the last one read wins; if none exist, BSConfig
                // keeps whatever an earlier request left in it, starting from the empty string.
                while (dr.Read())
                {
                    BSConfig = dr[1].ToString();
                }
                // Only the exact value "Y" selects the notice that offerings need administrator
                // approval; any other value selects the immediate-effect notice.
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
                // The teacher list is filtered by the session user's UserID, so it offers only the
                // teacher rows linked to the signed-in account.
                db.BindDDLList(DDLTeacherID, "N", "Teacher", "ID", "TeaName", "UserID='" + ar.SessionTea() + "' and State='Y'", "ID");
                db.BindDDLList(DDLSchTimeID, "N", "BS_SchTime", "ID", "SchTimeName", "State='Y'", "ID");
                db.BindDDLList(DDLPlaceID, "N", "BS_SchPlace", "ID", "SchPlaceName", "State='Y'", "ID");
                db.BindDDLList(DDLSubPropertyID, "N", "BS_SubProperty", "ID", "PropertyName", "State='Y'", "ID");
                db.BindDDLList(DDLGroupID, "N", "BS_Group", "ID", "GroupName", "State='Y'", "ID");
                db.BindDDLList(DDLSchAreaID, "N", "BS_SchArea", "ID", "SchAreaName", "State='Y'", "ID");
                db.BindDDLList(DDLTextBookID, "N", "BS_TextBook", "ID", "HaveBook", "State='Y'", "ID");
                // The limit and grade lists use each row's ID as the item value; BT_Add_Click
                // later joins these values into comma lists.
                db.BindCheckBoxListBySql(CBLLimits, "ID", "LimitName", "select ID,LimitName from BS_Limit where State='Y'");
                db.BindCheckBoxListBySql(CBLGrade, "ID", "GradeName", "select ID,GradeName from BS_Grade where State='Y'");
                // All seven weekday lists are bound together from a single query, so each day
                // offers the same DayCode options and the codes can be compared across stored
                // offerings.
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
                // Any binding failure is shown as the raw exception message, and the
                // ChangeMsgClass('Danger') client call switches the label to its error style.
                LabMsg.Text = e.Message;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        /// <summary>
        /// Validates the form, checks it for schedule conflicts and inserts the offering. The
        /// message label shows either the first error or the result of the insert.
        /// </summary>
        protected void BT_Add_Click(object sender, EventArgs e)
        {
            string SubTitle = TxtSubTitle.Text;
            string SubNameID = DDLSubNameID.SelectedValue;
            string TeacherID = DDLTeacherID.SelectedValue;
            string SchTimeID = DDLSchTimeID.SelectedValue;
            string SchPlaceID = DDLPlaceID.SelectedValue;
            string Period = TxtSubPeriod.Text;
            string StuApplyDateS = TxtStuApplyS.Text;
            string StuApplyDateE = TxtStuApplyE.Text;
            string StuQuantity = TxtStuQuantity.Text;
            string SubPropertyID = DDLSubPropertyID.SelectedValue;
            string GroupID = DDLGroupID.SelectedValue;
            string SchAreaID = DDLSchAreaID.SelectedValue;
            // SignType, TextBookID and Sex are later written into the insert without quotes, so
            // their selected values must be valid numeric SQL literals.
            string SignType = DDLSignTypeID.SelectedValue;
            //考核方式
            string Enroll = DDLEnrollID.SelectedValue;
            //教材情况
            string TextBookID = DDLTextBookID.SelectedValue;
            string EndType = DDLEndType.SelectedValue;
            string Sex = DDLSexID.SelectedValue;
            string ExamDate = TxtExamDate.Text;
            string Comment = TxtComment.Text;

            string GradeValue = "";
            string LimitValue = "";
            string WeekDay1 = "";
            string WeekDay2 = "";
            string WeekDay3 = "";
            string WeekDay4 = "";
            string WeekDay5 = "";
            string WeekDay6 = "";
            string WeekDay7 = "";
            // IsContinue stays true until any period is checked on any day. IsRight gates every
            // later step, and ErrMsg holds the message of the first check that failed.
            bool IsContinue = true;
            bool IsRight = true;
            string ErrMsg = "";
            //效验输入数据
            Comment = cf.InitString(Comment);
            SubTitle = cf.InitString(SubTitle);
            StuApplyDateS = cf.InitString(StuApplyDateS);
            StuApplyDateE = cf.InitString(StuApplyDateE);
            ExamDate = cf.InitString(ExamDate);
            // The title must be non-empty and at most 50 characters after InitString.
            if (SubTitle == "")
            {
                IsRight = false;
                ErrMsg = "请输入选课简述";
            }
            else if (SubTitle.Length > 50)
            {
                IsRight = false;
                ErrMsg = "选课简述不得大于50字";
            }
            if (IsRight)
            {
                if (SubNameID == "")
                {
                    IsRight = false;
                    ErrMsg = "请选择课程";
                }
            }
            if (IsRight)
            {
                if (SchTimeID == "")
                {
                    IsRight = false;
                    ErrMsg = "请选择上课学期";
                }
            }
            if (IsRight)
            {
                if (SchPlaceID == "")
                {
                    IsRight = false;
                    ErrMsg = "请选择上课地点";
                }
            }
            if (IsRight)
            {
                // Period must be non-empty and pass IsNumeric, because it is spliced into the
                // insert unquoted.
                if (Period == "")
                {
                    IsRight = false;
                    ErrMsg = "请设置学时";
                }
                else
                {
                    if (!cf.IsNumeric(Period))
                    {
                        IsRight = false;
                        ErrMsg = "学时必须是数字";
                    }
                }
            }
            if (IsRight)
            {
                if (StuQuantity == "")
                {
                    IsRight = false;
                    ErrMsg = "请设置限定人数";
                }
                else
                {
                    if (!cf.IsNumeric(StuQuantity))
                    {
                        IsRight = false;
                        ErrMsg = "限定人数必须是数字";
                    }
                }
            }
            if (IsRight)
            {
                // Both application dates must pass IsDate, and the start must be strictly earlier;
                // entering the same value for both makes Compare return 0, which is rejected.
                if (!cf.IsDate(StuApplyDateS) || !cf.IsDate(StuApplyDateE))
                {
                    IsRight = false;
                    ErrMsg = "报名时间格式错误";
                }
                else
                {
                    if (DateTime.Compare(DateTime.Parse(StuApplyDateS), DateTime.Parse(StuApplyDateE)) >= 0)
                    {
                        IsRight = false;
                        ErrMsg = "报名时间范围选择错误";
                    }
                }
            }
            if (IsRight)
            {
                if (!cf.IsDate(ExamDate))
                {
                    IsRight = false;
                    ErrMsg = "考试时间格式错误";
                }
                else
                {
                    // The exam date must be strictly after the end of the application period; this
                    // check runs only once both application dates have already passed.
                    if (DateTime.Compare(DateTime.Parse(StuApplyDateE), DateTime.Parse(ExamDate)) >= 0)
                    {
                        IsRight = false;
                        ErrMsg = "考试时间必须在报名时间之后";
                    }
                }
            }
            if (IsRight)
            {
                foreach (ListItem LitChecking in CBLGrade.Items)
                {
                    if (LitChecking.Selected)
                    {
                        // Each checked value is followed by a comma, so checking the grades with
                        // values 3 and 5 gives "3,5," with a trailing comma; the conflict check
                        // relies on this same format for weekdays.
                        GradeValue = GradeValue + LitChecking.Value + ",";
                    }
                }
                if (GradeValue == "")
                {
                    IsRight = false;
                    ErrMsg = "请至少选择一个上课年级";
                }
            }
            if (IsRight)
            {
                // Each day's selected period codes are collected into its own comma list in the
                // same trailing-comma form, and any checked period clears IsContinue.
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
                // IsContinue is still true only when no period was checked on any of the seven
                // days.
                if (IsContinue)
                {
                    IsRight = false;
                    ErrMsg = "请至少选择一个上课节次";
                }
            }
            if (IsRight)
            {
                // Limits are optional, so an empty LimitValue is accepted and stored as an empty
                // string.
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
                // This list holds the new offering's seven day strings in the same order as the
                // ';' segments of DayValue built below, so index icount refers to the same day on
                // both sides.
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
                // Fetches the WeekDayValue of every active offering in the chosen term and place
                // whose term row is also active. Offerings in another place or term never
                // conflict.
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
                        // Each stored value is split on ';' into per-day segments, and segment
                        // icount is compared with the new offering's day icount.
                        wdsc1 = dtWeekDay.Rows[i][0].ToString().Split(';');
                        int icount = 0;
                        foreach (string scitem in listweekday)
                        {
                            string[] splitlist = scitem.Split(',');
                            wdsc2 = wdsc1[icount].Split(',');
                            // Both loops stop one element short to skip the empty string after the
                            // trailing comma. For example, a new day 3 of "2,4," splits into
                            // "2","4","" and a stored day 3 of "4,6," splits into "4","6",""; "4"
                            // matches, so the message reports day 3, period 4.
                            for (int j = 0; j < splitlist.Length - 1; j++)
                            {
                                for (int x = 0; x < wdsc2.Length - 1; x++)
                                {
                                    if (splitlist[j].Trim() == wdsc2[x].Trim())
                                    {
                                        IsRight = false;
                                        ErrMsg = "选课资料与已有资料冲突(上课学期/地点),周" + (icount + 1) + "节次" + splitlist[j];
                                        // The first match ends the search: each enclosing loop
                                        // tests IsRight and breaks in turn, so ErrMsg names only
                                        // the first conflict found.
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
                            // icount advances once per new day so that it stays aligned with the
                            // stored segment index.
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
                // An empty comment is replaced by a single space before the insert, and a
                // non-empty comment may be at most 200 characters.
                if (Comment == "")
                {
                    Comment = " ";
                }
                else
                {
                    if (Comment.Length > 200)
                    {
                        IsRight = false;
                        ErrMsg = "备注不得大于200字";
                    }
                }
            }
            if (IsRight)
            {
                try
                {
                    // Joins the seven day lists with ';' in day order. If only day 2 has periods 1
                    // and 3, the result is ";1,3,;;;;;", the same format the conflict check
                    // splits.
                    string DayValue = WeekDay1 + ";" + WeekDay2 + ";" + WeekDay3 + ";" + WeekDay4 + ";" + WeekDay5 + ";" + WeekDay6 + ";" + WeekDay7;
                    // Setting B010 is queried again here rather than taken from the static
                    // BSConfig. When B010 is 'Y', the row is stored with State "N"; otherwise it
                    // is stored with State "Y".
                    string FlagValue = db.IsExistInTable("select ConfigValue from BS_Config where ConfigCode='B010' and ConfigValue='Y'") ? "N" : "Y";
                    string TeacherUserNameID = "";
                    // Looks up the ID of the Teacher row for the session user, separate from the
                    // TeacherID chosen in the drop-down. If several rows match, the last one read
                    // wins.
                    System.Data.SqlClient.SqlDataReader myReader = db.ExcuteReader("select ID from Teacher where UserID='" + ar.SessionTea() + "'");
                    while (myReader.Read())
                    {
                        TeacherUserNameID = myReader[0].ToString();
                    }
                    myReader.Close();
                    // The edit time is formatted with a 24-hour clock to the second.
                    string EditDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);

                    StringBuilder sql = new StringBuilder();
                    sql.Append(" insert into TeaMapSub ");
                    sql.Append(" (ID,SubNameID,TeacherID,SchTimeID,SchPlaceID,Period,StuApplyDateS,StuApplyDateE,");
                    sql.Append(" StuQuantity,ApplyQuantity,SubPropertyID,GroupID,SchAreaID,SignType,");
                    sql.Append(" WeekDayValue,Enroll,TextBookID,EndType,GradeValue,Sex,LimitValue,");
                    sql.Append(" ExamDate,Comment,TeaUserNameID,EditDate,State,SubTitle)");
                    // The row ID comes from AutoNewStrID and ApplyQuantity starts at 0. Period,
                    // StuQuantity, SignType, TextBookID, Sex and TeacherUserNameID are placed
                    // unquoted, while all other values are quoted.
                    sql.AppendFormat(" values('{0}','{1}','{2}','{3}','{4}',{5},'{6}','{7}',", at.AutoNewStrID(), SubNameID, TeacherID, SchTimeID, SchPlaceID, Period, StuApplyDateS, StuApplyDateE);
                    sql.AppendFormat(" {0},{1},'{2}','{3}','{4}',{5},", StuQuantity, 0, SubPropertyID, GroupID, SchAreaID, SignType);
                    sql.AppendFormat(" '{0}','{1}',{2},'{3}','{4}',{5},'{6}',", DayValue, Enroll, TextBookID, EndType, GradeValue, Sex, LimitValue);
                    sql.AppendFormat(" '{0}','{1}',{2},'{3}','{4}','{5}')", ExamDate, Comment, TeacherUserNameID, EditDate, FlagValue, SubTitle);
                    
                    db.ExcuteCommandSql(sql.ToString());
                    
                    // Only the text boxes are cleared; drop-down and checkbox selections remain,
                    // which lets the message below name the course that was just added.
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
                    // A failed lookup or insert shows the exception message in the error style;
                    // the form keeps its entered values.
                    LabMsg.Text = "添加我的选课失败" + ex.Message;
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                // A validation failure shows only the first error recorded, styled as an error.
                LabMsg.Text = ErrMsg;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
    }
}
