/*
 * Shows one course offering to a signed-in student and lets them apply for it. The offering's ID
 * comes from the query string "ID" and is read again on every request. ShowData runs on the first
 * load only. It checks that the offering exists and is active, fills the labels, and ticks the
 * grade, limit and per-day period lists from comma- and semicolon-separated columns. BT_Add_Click
 * runs under a static lock. It checks quota, bans, state, application window, sign type, sex,
 * grade, the A010 maximum and timetable clashes with the student's other enrolments in the same
 * SchTimeID. When every check passes, it inserts a StuMapSub row and increments ApplyQuantity.
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Galsalor
{
    public partial class ViewSub : System.Web.UI.Page
    {
        //建立数据库
        App_Code.ClassDatabase db = new App_Code.ClassDatabase();
        /// <summary>
        /// ar handles the student login check and supplies the session user ID that every
        /// per-student query filters Student.UserID by.
        /// </summary>
        App_Code.AccessRight ar = new App_Code.AccessRight();
        App_Code.CheckFunction cf = new App_Code.CheckFunction();
        /// <summary>
        /// at turns stored codes into display text, and its AutoNewStrID supplies the key for new
        /// StuMapSub rows.
        /// </summary>
        App_Code.AutoTransfer at = new App_Code.AutoTransfer();

        /// <summary>
        /// GID is an instance field, so it starts empty on every request and is only set from the
        /// query string in Page_Load; postback handlers rely on Page_Load having run first.
        /// </summary>
        public string GID = "";
        /// <summary>
        /// The lock is static, so one object is shared by every request in the application domain.
        /// Every click on this page waits for it, not only clicks on the same course.
        /// </summary>
        internal static readonly object ApplyLock = new object();
        protected void Page_Load(object sender, EventArgs e)
        {
            //验证是否登陆
            ar.StuRight();

            try
            {
                // When "ID" is missing, the indexer returns null and ToString throws. The empty
                // catch then leaves GID as "", which ShowData and BT_Add_Click reject as a bad
                // parameter.
                GID = HttpContext.Current.Request.QueryString["ID"].ToString();
            }
            catch
            {
            }
            if (!this.IsPostBack)
            {
                // Runs only on the first load; postbacks keep the control contents from view state
                // instead of querying again.
                ShowData();
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SafeSql(string value)
        {
            // Doubling each single quote lets the value sit inside a '...' SQL literal, so O'Neil
            // becomes O''Neil. Null is passed through unchanged.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 显示页面数据
        /// </summary>
        protected void ShowData()
        {
            bool pass = true;
            string mess = "";
            string SubName = "";
            
            //校验传入参数是否合法
            if (cf.IsNullOrEmpty(GID))
            {
                pass = false;
                mess = "无效的参数";
            }
            else
            {
                // First query only confirms the offering exists with State 'Y' and fetches SubName
                // for the heading message; the detail query below joins more tables.
                string sql = "select SN.SubName from TeaMapSub TMS inner join BS_SubName SN on SN.ID=TMS.SubNameID ";
                sql += " where TMS.ID='" + SafeSql(GID) + "' and TMS.State='Y' ";
                DataTable dt = db.SqlDataTable(sql);
                if (dt.Rows.Count <= 0)
                {
                    pass = false;
                    mess = "浏览的数据不存在";
                }
                else
                {
                    SubName = dt.Rows[0][0].ToString();
                }
            }
            // Any failed check hands the message to ShowUI.ShowPagePublic and returns before any
            // control is bound.
            if (!pass)
            {
                App_Code.ShowUI si = new App_Code.ShowUI();
                si.ShowPagePublic(mess);
                return;
            }
            try
            {
                List<CheckBoxList> cList = new List<CheckBoxList>();
                cList.Add(CBLWeekDay1);
                cList.Add(CBLWeekDay2);
                cList.Add(CBLWeekDay3);
                cList.Add(CBLWeekDay4);
                cList.Add(CBLWeekDay5);
                cList.Add(CBLWeekDay6);
                cList.Add(CBLWeekDay7);
                // The seven lists are passed in Monday-to-Sunday position order; that list order
                // is what the WeekDayValue segments are matched against further down.
                db.BindCheckBoxListBySqlForList(cList, "DayCode", "DayName", "select DayCode,DayName from BS_WeekDay where State='Y'");

                // Both lists are emptied so their items come only from the bindings below. A
                // course with no grade or limit entries then shows an empty list.
                CBLGrade.Items.Clear();
                CBLLimits.Items.Clear();
                
                StringBuilder sb = new StringBuilder();
                DataTable dt;

                sb.Append(" select TMS.ID,TMS.Period,TMS.SubTitle,TMS.StuApplyDateS,TMS.StuApplyDateE, ");
                sb.Append(" TMS.StuQuantity,TMS.ApplyQuantity,TMS.SignType,TMS.WeekDayValue,TMS.Enroll, ");
                sb.Append(" TMS.EndType,TMS.GradeValue,TMS.Sex,TMS.LimitValue,TMS.ExamDate, ");
                sb.Append(" TMS.Comment,TMS.State,SN.ID as SNID,SN.SubName,T.TeaName,ST.SchTimeName, ");
                sb.Append(" SP.SchPlaceName,SPR.PropertyName,G.GroupName,SA.SchAreaName,TB.HaveBook ");
                sb.Append(" from TeaMapSub TMS ");
                sb.Append(" inner join BS_SubName SN ON SN.ID=TMS.SubNameID ");
                sb.Append(" inner join Teacher T on T.ID=TMS.TeacherID ");
                sb.Append(" inner join BS_SchTime ST on ST.ID=TMS.SchTimeID ");
                sb.Append(" inner join BS_SchPlace SP on SP.ID=TMS.SchPlaceID ");
                sb.Append(" left join BS_SubProperty SPR on SPR.ID=TMS.SubPropertyID ");
                sb.Append(" left join BS_Group G on G.ID=TMS.GroupID ");
                sb.Append(" left join BS_SchArea SA on SA.ID=TMS.SchAreaID ");
                sb.Append(" left join BS_TextBook TB on TB.ID=TMS.TextBookID ");
                // Also requires the time slot to be active. If the slot's State is not 'Y', no row
                // comes back: the labels stay blank, yet the panel and heading below are still
                // shown.
                sb.AppendFormat(" where TMS.ID='{0}' and TMS.State='Y' and ST.State='Y' ", SafeSql(GID));

                dt = db.SqlDataTable(sb.ToString());
                if (dt.Rows.Count > 0)
                {
                    TxtSubNameID.Text = dt.Rows[0]["SNID"].ToString();
                    LabSubTitle.Text = dt.Rows[0]["SubTitle"].ToString();
                    LabSubName.Text = dt.Rows[0]["SubName"].ToString();
                    LabTeacher.Text = dt.Rows[0]["TeaName"].ToString();
                    LabSchTime.Text = dt.Rows[0]["SchTimeName"].ToString();
                    LabPlace.Text = dt.Rows[0]["SchPlaceName"].ToString();
                    LabSubPeriod.Text = dt.Rows[0]["Period"].ToString();
                    LabStuQuantity.Text = dt.Rows[0]["StuQuantity"].ToString();
                    LabApplyQuantity.Text = dt.Rows[0]["ApplyQuantity"].ToString();
                    LabStuApplyS.Text = dt.Rows[0]["StuApplyDateS"].ToString();
                    LabStuApplyE.Text = dt.Rows[0]["StuApplyDateE"].ToString();
                    LabExamDate.Text = dt.Rows[0]["ExamDate"].ToString();
                    LabSignType.Text = at.TranSignType(dt.Rows[0]["SignType"].ToString());
                    LabSubProperty.Text = dt.Rows[0]["PropertyName"].ToString();
                    LabGroup.Text = dt.Rows[0]["GroupName"].ToString();
                    LabSchArea.Text = dt.Rows[0]["SchAreaName"].ToString();
                    LabEnroll.Text = at.TranEnroll(dt.Rows[0]["Enroll"].ToString());
                    LabTextBook.Text = dt.Rows[0]["HaveBook"].ToString();
                    LabSexID.Text = at.TranSex(dt.Rows[0]["Sex"].ToString());
                    // An empty comment is displayed as the literal text "null" rather than a blank
                    // label.
                    LabComment.Text = (!cf.IsNullOrEmpty(dt.Rows[0]["Comment"].ToString())) ? dt.Rows[0]["Comment"].ToString() : "null";
                    LabEndType.Text = at.TranEndType(dt.Rows[0]["EndType"].ToString());
                    
                    //绑定年级
                    string gradeList = dt.Rows[0]["GradeValue"].ToString();
                    // GradeValue is expected to end with a comma. For "3,5," the trailing comma is
                    // cut to give "3,5", which is quoted to "'3','5'" and used in the IN list. A
                    // value with no comma, or one starting with a comma, binds nothing.
                    if (gradeList.IndexOf(",") > 0)
                    {
                        gradeList = gradeList.Substring(0,gradeList.Length-1);
                        gradeList = gradeList.Replace(",","','");
                        gradeList = "'"+gradeList+"'";
                        db.BindCheckBoxListBySql(CBLGrade, "ID", "GradeName", "select ID,GradeName from BS_Grade where State='Y' and ID in (" + gradeList + ") ");
                        // Every bound grade belongs to the course's allowed set, so all of them
                        // are shown ticked.
                        foreach(ListItem cl in CBLGrade.Items)
                        {
                            cl.Selected = true;
                        }
                    }
                    //显示课程限制
                    gradeList = dt.Rows[0]["LimitValue"].ToString();
                    // LimitValue uses the same trailing-comma format as GradeValue; the variable
                    // is reused for it.
                    if (gradeList.IndexOf(",") > 0)
                    {
                        gradeList = gradeList.Substring(0, gradeList.Length - 1);
                        gradeList = gradeList.Replace(",", "','");
                        gradeList = "'" + gradeList + "'";
                        db.BindCheckBoxListBySql(CBLLimits, "ID", "LimitName", "select ID,LimitName from BS_Limit where State='Y' and ID in (" + gradeList + ") ");
                        foreach (ListItem cl in CBLLimits.Items)
                        {
                            cl.Selected = true;
                        }
                    }
                    else
                    {
                        // Only the limit section falls back to the text "null"; an empty grade
                        // list gets no such label.
                        LabLimit.Text = "null";
                    }
                    //绑定星期列表
                    string weekList = dt.Rows[0]["WeekDayValue"].ToString();
                    // WeekDayValue holds one segment per weekday separated by ';', and each
                    // segment is a comma-terminated list of period codes. Segment index i drives
                    // the i-th list in cList.
                    if (weekList.IndexOf(";") >= 0)
                    {
                        string[] wkList = weekList.Split(';');
                        int index = 0;
                        foreach (CheckBoxList chkList in cList)
                        {
                            foreach (ListItem li in chkList.Items)
                            {
                                // A segment with no comma, such as an empty day, selects nothing
                                // for that day. The check repeats for each item but gives the same
                                // answer each time.
                                if (wkList[index].IndexOf(",") > 0)
                                {
                                    string[] jcList = wkList[index].Split(',');
                                    // The loop stops one short because the last split element is
                                    // the empty text after the trailing comma. For "2,4," only "2"
                                    // and "4" are compared with each item's value.
                                    for (int i = 0; i < jcList.Length - 1; i++)
                                    {
                                        if (li.Value == jcList[i])
                                        {
                                            li.Selected = true;
                                        }
                                    }
                                }
                            }
                            // index advances once per CheckBoxList, not per item. Fewer than seven
                            // segments therefore throw an IndexOutOfRangeException, which the
                            // catch below shows as the message.
                            index++;
                        }
                    }
                }
                PanelData.Visible = true;
                LabMsg.Text = "当前浏览课程[" + SubName + "]";
            }
            catch (Exception ex)
            {
                LabMsg.Text = ex.Message;
                // Registers a startup call to the page's ChangeMsgClass('Danger') script to style
                // the message as an error.
                this.ClientScript.RegisterStartupScript(this.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        /// <summary>
        /// 申请课程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void BT_Add_Click(object sender, EventArgs e)
        {
            // Holding the lock from the quota read through the insert and the ApplyQuantity
            // increment stops two requests in this process from both passing the same last-seat
            // check.
            lock (ApplyLock)//检查名额与写入申请须逐一进行,ApplySub共用
            {
                bool pass = true;
                string mess = "";
                string SubName = "";
                //校验各项参数
                if (cf.IsNullOrEmpty(GID))
                {
                    pass = false;
                    mess = "参数错误";
                }
                else
                {
                    string sql = "select SN.SubName,TMS.StuQuantity,TMS.ApplyQuantity from TeaMapSub TMS inner join BS_SubName SN on SN.ID=TMS.SubNameID where TMS.ID='" + SafeSql(GID) + "'";
                    DataTable dt = db.SqlDataTable(sql);
                    if (dt.Rows.Count <= 0)
                    {
                        pass = false;
                        mess = "申请的数据不存在";
                    }
                    else if (int.Parse(dt.Rows[0]["StuQuantity"].ToString()) <= int.Parse(dt.Rows[0]["ApplyQuantity"].ToString()))
                    {
                        pass = false;
                        mess = "申请的人数已达到该课程的限制报名人数";
                    }
                    else
                    {
                        SubName = dt.Rows[0]["SubName"].ToString();
                    }
                }
                if (pass)
                {
                    //是否有禁止报名课程的限制
                    StringBuilder strb = new StringBuilder();
                    // Each row pairs one ban's SubNameID with this offering's own SubNameID, so
                    // the loop can compare them without another query.
                    strb.AppendFormat(" select USS.SubNameID,(select SubNameID from TeaMapSub where ID='{0}') from BS_UnSignStu USS ", SafeSql(GID));
                    strb.Append(" inner join Student S on S.ID=USS.StudentID ");
                    strb.AppendFormat(" where S.UserID='{0}' ", ar.SessionStu());
                    SqlDataReader dr = db.ExcuteReader(strb.ToString());
                    while (dr.Read())
                    {
                        // A ban whose SubNameID is "0" blocks every course; a ban that equals this
                        // course's SubNameID blocks only this one.
                        if (dr[0].ToString() == "0")
                        {
                            pass = false;
                            mess = "你的账号禁止申请任何课程";
                            break;
                        }
                        else if (dr[0].ToString() == dr[1].ToString())
                        {
                            pass = false;
                            mess = "你的账号禁止申请此课程";
                            break;
                        }
                    }
                    // The reader is closed before the next query is run.
                    dr.Close();
                }
            
            
                if (pass)
                {
                    try
                    {
                        int maxApplyCount = 0;
                        int applyCount = 0;
                        string isPassVal = "";
                        string studentID = "";
                        StringBuilder strb = new StringBuilder();
                    
                        //首先查询传入值选课信息是否有报错
                        strb.Clear();
                        strb.Append(" select SubNameID,SchTimeID,StuApplyDateS,StuApplyDateE,StuQuantity,ApplyQuantity, ");
                        strb.Append(" SubPropertyID,SignType,WeekDayValue,Enroll,GradeValue,Sex,State ");
                        strb.AppendFormat(" from TeaMapSub where ID='{0}' ", SafeSql(GID));
                        DataTable dt = db.SqlDataTable(strb.ToString());
                        if (dt.Rows.Count <= 0)
                        {
                            pass = false;
                            mess = "该选课资料已不存在";
                        }
                        else
                        {
                            // State is checked again here because the quota query above does not
                            // filter on State.
                            if (dt.Rows[0]["State"].ToString() != "Y")
                            {
                                pass = false;
                                mess = "该课程当前状态为不允许申请";
                            }
                            //检查需要报名的时间节点是否合法
                            if (pass)
                            {
                                // Both ends of the window are inclusive: the application passes
                                // when Now equals either StuApplyDateS or StuApplyDateE. Dates
                                // that don't parse throw into the catch below.
                                if (System.DateTime.Now < DateTime.Parse(dt.Rows[0]["StuApplyDateS"].ToString()))
                                {
                                    pass = false;
                                    mess = "该课程尚未开始申请";
                                }
                                else if (System.DateTime.Now > DateTime.Parse(dt.Rows[0]["StuApplyDateE"].ToString()))
                                {
                                    pass = false;
                                    mess = "该课程已经结束申请";
                                }
                            }
                            // SignType 1 is rejected with the not-online-sign-up message.
                            if (pass && int.Parse(dt.Rows[0]["SignType"].ToString()) == 1)
                            {
                                pass = false;
                                mess = "该课程不允许网上报名";
                            }
                            //检查是否符合性别和年级的限制，先获取学生年级
                            if (pass)
                            {
                                strb.Clear();
                                strb.Append("select C.GradeID,S.StuSex,S.ID from Student S ");
                                strb.Append(" inner join BS_Class C on C.ID=S.ClassID ");
                                strb.AppendFormat(" where S.UserID='{0}'", ar.SessionStu());
                                DataTable dtStu = db.SqlDataTable(strb.ToString());
                                // If no Student row matches the session user, the loop body never
                                // runs. Neither restriction is then applied, and studentID stays
                                // empty for the insert.
                                for (int i = 0; i < dtStu.Rows.Count; i++)
                                {
                                    studentID = dtStu.Rows[0]["ID"].ToString();
                                    // Sex 2 lets either sex apply; any other value must equal the
                                    // student's StuSex.
                                    if (int.Parse(dt.Rows[0]["Sex"].ToString()) != 2 && int.Parse(dt.Rows[0]["Sex"].ToString()) != int.Parse(dtStu.Rows[i]["StuSex"].ToString()))
                                    {
                                        pass = false;
                                        mess = "该课程报名有性别限制";
                                        break;
                                    }
                                    else if (pass)
                                    {
                                        string[] gradeIds = dt.Rows[0]["GradeValue"].ToString().Split(',');
                                        string gradeChk = dt.Rows[0]["GradeValue"].ToString();
                                        // The grade check applies only when GradeValue contains a
                                        // comma past position 0. pass is cleared and set back only
                                        // on a match. The empty element after the trailing comma
                                        // never equals a real GradeID.
                                        if (gradeChk.IndexOf(",") > 0)
                                        {
                                            pass = false;
                                            foreach (string gi in gradeIds)
                                            {
                                                if (gi == dtStu.Rows[i]["GradeID"].ToString())
                                                {
                                                    pass = true;
                                                    break;
                                                }
                                            }
                                            if (!pass)
                                            {
                                                mess = "该课程限制年级与当前学生年级不符";
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            //检查允许选课之查
                            if (pass)
                            {
                                strb.Clear();
                                // A010 supplies the maximum number of applications and A050 the
                                // state written for a new enrolment. A missing A010 row leaves the
                                // maximum at 0, and a missing A050 row leaves the state as "".
                                strb.Append(" select ConfigCode,ConfigValue from BS_Config where ConfigCode in ('A010','A050') ");
                                SqlDataReader dr = db.ExcuteReader(strb.ToString());
            
                                while (dr.Read())
                                {
                                    switch (dr[0].ToString())
                                    {
                                        case "A010":
                                            maxApplyCount = int.Parse(dr[1].ToString());
                                            break;
                                        case "A050":
                                            isPassVal = (dr[1].ToString() == "Y") ? "Y" : "N";
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                dr.Close();
                            }
                            //开始查询学生可报名课程是否冲突
                            if (pass)
                            {
                                strb.Clear();
                                strb.Append(" select TMS.ID,TMS.SubNameID,TMS.SchTimeID,TMS.WeekDayValue,SMS.State from StuMapSub SMS ");
                                // Counts only the student's enrolments that are not deleted ('D')
                                // and share this offering's SchTimeID; other time periods are
                                // neither limited nor clash-checked.
                                strb.AppendFormat(" inner join TeaMapSub TMS on TMS.ID=SMS.TeaMapSubID and TMS.SchTimeID='{0}' ", dt.Rows[0]["SchTimeID"].ToString());
                                strb.Append(" inner join Student S on S.ID=SMS.StudentID ");
                                strb.AppendFormat(" where S.UserID='{0}' and SMS.State<>'D' ", ar.SessionStu());
                                DataTable dt_Old = db.SqlDataTable(strb.ToString());
                                applyCount = dt_Old.Rows.Count;
                                if (applyCount > 0)
                                {
                                    // Checked only when at least one enrolment exists. A first
                                    // application passes even if A010 is 0; with A010 set to 3, a
                                    // fourth application in the same SchTimeID is rejected.
                                    if (applyCount >= maxApplyCount)
                                    {
                                        pass = false;
                                        mess = "本学年你已达到最大允许申请课程数,不允许申请";
                                    }
                                    else
                                    {
                                        string[] WeekListNew = dt.Rows[0]["WeekDayValue"].ToString().Split(';');
                                        for (int row = 0; row < applyCount; row++)
                                        {
                                            // Enrolling in the same offering again is refused. Any
                                            // other enrolled offering goes on to the day-by-day
                                            // period comparison.
                                            if (dt_Old.Rows[row]["ID"].ToString() == GID)
                                            {
                                                pass = false;
                                                mess = "该选课已经申请,不允许重复申请";
                                            }
                                            else
                                            {
                                                string[] WeekListOld = dt_Old.Rows[row]["WeekDayValue"].ToString().Split(';');
                                                // Days and periods are compared position by
                                                // position, and the last element of each split is
                                                // skipped as the empty text after a trailing
                                                // delimiter. With old day 1 "1,2," and new day 1
                                                // "2,3,", both have period "2", giving the message
                                                // 周1节次2.
                                                for (int i = 0; i < WeekListOld.Length - 1; i++)
                                                {
                                                    string[] JCList = WeekListOld[i].Split(',');
                                                    string[] JCListNew = WeekListNew[i].Split(',');
                                                    for (int j = 0; j < JCList.Length - 1; j++)
                                                    {
                                                        for (int k = 0; k < JCListNew.Length - 1; k++)
                                                        {
                                                            if (JCList[j].Trim() == JCListNew[k].Trim())
                                                            {
                                                                pass = false;
                                                                mess = "申请课程冲突(课程/上课学年),周" + (i + 1) + "节次" + JCList[j];
                                                                break;
                                                            }
                                                            if (!pass)
                                                            {
                                                                break;
                                                            }
                                                        }
                                                        if (!pass)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                    if (!pass)
                                                    {
                                                        break;
                                                    }
                                                }
                                                if (!pass)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (pass)
                        {
                            // One formatted timestamp is used for both RegTime and EditDate.
                            string nowDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);
                            strb.Clear();
                            strb.Append(" insert into StuMapSub(ID,StudentID,TeaMapSubID,RegTime,EditDate,State) ");
                            strb.AppendFormat(" values('{0}','{1}',", at.AutoNewStrID(), studentID);
                            strb.AppendFormat(" '{0}',", SafeSql(GID));
                            strb.AppendFormat(" '{0}','{0}',", nowDate);
                            // The new enrolment's state comes straight from A050: "Y" or "N", or
                            // "" if that config row was missing.
                            strb.AppendFormat(" '{0}') ", isPassVal);
                            db.ExcuteCommandSql(strb.ToString());

                            strb.Clear();
                            // The increment happens inside the same lock as the quota check, so
                            // the next request's check sees the new count.
                            strb.AppendFormat(" update TeaMapSub set ApplyQuantity=ApplyQuantity+1 where ID='{0}'", SafeSql(GID));
                            db.ExcuteCommandSql(strb.ToString());

                            LabMsg.Text = "申请课程成功[" + SubName + "]";
                        }
                    }
                    catch (Exception ex)
                    {
                        LabMsg.Text = "申请课程失败[" + SubName  + "]" + ex.Message;
                        this.ClientScript.RegisterStartupScript(this.GetType(), "", "ChangeMsgClass('Danger')", true);
                    }
                }

                // Any failed check, from this handler or the validation inside the try, ends here
                // with its message styled as an error.
                if (!pass)
                {
                    LabMsg.Text = mess;
                    this.ClientScript.RegisterStartupScript(this.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
        }
    }
}
