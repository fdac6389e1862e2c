/*
 * Lets a logged-in student browse open courses, open one course's details and apply for it.
 * Page_Load calls ar.StuRight on every request and fills the list only on the first one. Clicking
 * a course name loads its record into the detail panel and stores its ID in TxtID, which
 * BT_Add_Click reads later, so an application depends on that click having run first. Applying
 * runs a chain of checks, each guarded by isTF. If all pass, it inserts the enrolment and
 * increments the course's applied count while holding a lock shared with ViewSub. PanelData and
 * PanelAdd are toggled so that only the list or the detail form is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;

using System.Data;
using System.Data.SqlClient;

namespace Galsalor
{
    public partial class ApplySub : System.Web.UI.Page
    {
        #region 实例化对象
        private App_Code.ClassDatabase db = new App_Code.ClassDatabase();
        private App_Code.CheckFunction cf = new App_Code.CheckFunction();
        private App_Code.AutoTransfer at = new App_Code.AutoTransfer();
        private App_Code.AccessRight ar = new App_Code.AccessRight();
        #endregion
        /// <summary>
        /// The list is bound only on the first request because each later event that shows the list
        /// rebinds it itself.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            ar.StuRight();//用户权限认证
            if (!Page.IsPostBack)
            {
                ShowData();
                PanelData.Visible = true;
                PanelAdd.Visible = false;
            }
        }
        /// <summary>
        /// Doubles single quotes so the value can sit inside a '...' literal in the concatenated
        /// SQL; for example O'Neil becomes O''Neil. Convert.ToString turns null into an empty
        /// string.
        /// </summary>
        private string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
        /// <summary>
        /// Lists courses whose own State and whose school-time State are both 'Y', newest ID first.
        /// Each state code is converted for display and long titles are shortened.
        /// </summary>
        protected void ShowData()
        {

            try
            {
                string cmdstr = "select TMS.ID,TMS.SubTitle,TMS.State,SN.SubName,T.TeaName,ST.SchTimeName, ";
                cmdstr += " TMS.Period,TMS.StuQuantity,TMS.ApplyQuantity from TeaMapSub TMS ";
                cmdstr += " inner join BS_SchTime ST on ST.ID=TMS.SchTimeID ";
                cmdstr += " inner join BS_SubName SN on SN.ID=TMS.SubNameID ";
                cmdstr += " inner join Teacher T on T.ID=TMS.TeacherID where TMS.State='Y' and ST.State='Y' order by TMS.ID desc ";
                DataTable dt = db.SqlDataTable(cmdstr);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        dr["State"] = at.TranMapSubState(dr["State"].ToString());
                        // A title longer than ten characters keeps its first ten characters plus
                        // "…", so a 12-character title shows 10 characters and the ellipsis. The
                        // change is made only in the DataTable; the database is not touched.
                        if (dr["SubTitle"].ToString().Length > 10)
                        {
                            dr["SubTitle"] = dr["SubTitle"].ToString().Substring(0, 10) + "…";
                        }
                    }
                    dt = dt.DefaultView.ToTable();
                    // The page size is set before binding so the pager splits the rows by the
                    // configured size.
                    GridView1.PageSize = ar.GridViewPageSize();
                    GridView1.DataSource = dt;
                    GridView1.DataBind();
                    LabMsg.Text = "当前共有资料数：" + dt.Rows.Count;
                }
                else
                {
                    GridView1.DataBind();
                    LabMsg.Text = "当前无资料";
                }

            }
            catch (Exception ee)
            {
                LabMsg.Text = ee.Message;
                // Exceptions are shown in LabMsg, and a startup script calls the client function
                // ChangeMsgClass with 'Danger'. The same pattern reports every error on this page.
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
        /// <summary>
        /// Rebinds the list when returning from the detail form, because a GridView's DataSource is
        /// not kept across postbacks.
        /// </summary>
        protected void BtMenuList_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = false;
            PanelData.Visible = true;
            ShowData();
        }
        /// <summary>
        /// Applies the current student to the course whose ID is in TxtID. Each check runs only
        /// while isTF is still true and sets strError when it fails. The insert and the count
        /// increment happen only when every check has passed; otherwise strError is shown at the
        /// end.
        /// </summary>
        protected void BT_Add_Click(object sender, EventArgs e)
        {
            #region 验证
            bool isTF = true;
            string strError = "";
            string ID = TxtID.Text;
            // TxtID is empty when no course was opened through BtSubName_Click.
            if (cf.IsNullOrEmpty(ID)) { isTF = false; strError = "参数错误,请重新选择课程再申请"; }
            if (isTF)
            {
                StringBuilder sb = new StringBuilder();
                // Each BS_UnSignStu row joined to this student by UserID carries a blocked
                // SubNameID. The second column repeats the requested course's SubNameID so the two
                // can be compared row by row.
                sb.AppendFormat(" select USS.SubNameID,(select SubNameID from TeaMapSub where ID='{0}') from BS_UnSignStu USS ", SqlText(ID));
                sb.Append(" inner join Student S on S.ID=USS.StudentID ");
                sb.AppendFormat(" where S.UserID='{0}' ", SqlText(ar.SessionStu()));
                SqlDataReader sqldr = db.ExcuteReader(sb.ToString());
                while (sqldr.Read())
                {
                    // A blocked SubNameID of "0" bars every course, while a match with the
                    // requested course's subject bars only that subject. A student with no rows in
                    // BS_UnSignStu is not blocked.
                    if (sqldr[0].ToString() == "0") { isTF = false; strError = "你的账号禁止申请任何课程";break; }
                    if (sqldr[0].ToString() == sqldr[1].ToString()) { isTF = false; strError = "你的账号禁止申请此课程"; break; }
                }
                sqldr.Close();
            }
            if (isTF)
            {
                try
                {
                    // Every step from reading the quota to incrementing ApplyQuantity runs inside
                    // this lock. Two applications handled here therefore cannot both see the same
                    // last free place.
                    lock (ViewSub.ApplyLock)//检查名额与写入申请须逐一进行,与ViewSub共用
                    {
                        int intStudentQuantity = 0;
                        int intStuMapSubQuantity = 0;
                        string studentID = "";
                        StringBuilder sb = new StringBuilder();
                        #region 检验课程信息
                        sb.Clear();
                        sb.Append(" select SubNameID,SchTimeID,StuApplyDateS,StuApplyDateE,StuQuantity,ApplyQuantity, ");
                        sb.Append(" SubPropertyID,SignType,WeekDayValue,Enroll,GradeValue,Sex,State ");
                        sb.AppendFormat(" from TeaMapSub where ID='{0}' ", SqlText(ID));
                        // The course row is read again inside the lock instead of reusing the
                        // values shown in the form, so its state, dates and counts are current.
                        DataTable dataTable = db.SqlDataTable(sb.ToString());
                        if (dataTable.Rows.Count <= 0)
                        {
                            isTF = false; strError = "该选课资料已不存在";
                        }
                        else
                        {
                            //课程状态
                            if (dataTable.Rows[0]["State"].ToString() != "Y") { isTF = false; strError = "该课程当前状态为不允许申请"; }
                            // Both ends of the application window are inclusive: the request is
                            // refused only when the current time is before StuApplyDateS or after
                            // StuApplyDateE. Both dates are parsed from their string form using
                            // the server's culture.
                            if (isTF)
                            {
                                //检验报名日期
                                if (DateTime.Now < DateTime.Parse(dataTable.Rows[0]["StuApplyDateS"].ToString()))
                                {
                                    isTF = false; strError = "该课程尚未开始申请";
                                }
                                else if (DateTime.Now > DateTime.Parse(dataTable.Rows[0]["StuApplyDateE"].ToString()))
                                {
                                    isTF = false; strError = "该课程已经结束申请";
                                }
                            }
                            if (isTF)
                            {
                                // A SignType of 1 refuses online applications; any other number
                                // passes.
                                if (int.Parse(dataTable.Rows[0]["SignType"].ToString()) == 1) { isTF = false; strError = "该课程不允许网上报名"; }
                            }
                            //检验学生性别，年级
                            if (isTF)
                            {
                                // Loads the student's grade, sex and row ID by UserID; studentID
                                // is kept for the insert later. A course Sex of 2 imposes no sex
                                // restriction. Any other value must equal the student's StuSex,
                                // otherwise the loop stops with the sex-limit message.
                                sb.Clear();
                                sb.Append("select C.GradeID,S.StuSex,S.ID from Student S ");
                                sb.Append(" inner join BS_Class C on C.ID=S.ClassID ");
                                sb.AppendFormat(" where S.UserID='{0}'", SqlText(ar.SessionStu()));
                                DataTable StuClass = db.SqlDataTable(sb.ToString());
                                for (int i = 0; i < StuClass.Rows.Count; i++)
                                {
                                    studentID = StuClass.Rows[0]["ID"].ToString();
                                    #region 性别限制
                                    //限制性别不为空
                                    if (int.Parse(dataTable.Rows[0]["Sex"].ToString()) != 2)
                                    {
                                        //报名性别！=限制的性别
                                        if (int.Parse(dataTable.Rows[0]["Sex"].ToString()) != int.Parse(StuClass.Rows[i]["StuSex"].ToString()))
                                        {
                                            isTF = false; strError = "该课程报名有性别限制"; break;
                                        }
                                    }
                                    #endregion
                                    #region 年级限制
                                    if (isTF)
                                    {
                                        // The grade limit applies only when GradeValue has a comma
                                        // after its first character. The student passes when any
                                        // comma-separated piece equals their GradeID, so "3,5,"
                                        // admits grades 3 and 5. A value without a comma imposes
                                        // no grade limit at all.
                                        string gradeValue = dataTable.Rows[0]["GradeValue"].ToString();
                                        if (gradeValue.IndexOf(",") > 0)
                                        {
                                            isTF = false;
                                            foreach (string id in gradeValue.Split(','))
                                            {
                                                if (id == StuClass.Rows[i]["GradeID"].ToString())
                                                {
                                                    isTF = true;break;
                                                }
                                            }
                                            if (!isTF) { strError = "该课程限制年级与当前学生年级不符"; break; }
                                        }
                                    }
                                    #endregion
                                }
                            }

                            //检验报名人数
                            if (isTF)
                            {
                                // The course is full when StuQuantity is at or below
                                // ApplyQuantity; for example, 30 places with 30 applied refuses
                                // the request. The 'A010' config value read next becomes the cap
                                // on the student's applications in the same school time. If no
                                // such config row exists, the cap stays 0.
                                if (int.Parse(dataTable.Rows[0]["StuQuantity"].ToString()) <= int.Parse(dataTable.Rows[0]["ApplyQuantity"].ToString())) { isTF = false; strError = "申请的人数已达到该课程的限制报名人数"; }
                                sb.Clear();
                                sb.Append(" select ConfigValue from BS_Config where ConfigCode='A010' ");
                                DataTable dtLimit = db.SqlDataTable(sb.ToString());
                                if (dtLimit.Rows.Count > 0)
                                {
                                    intStudentQuantity = int.Parse(dtLimit.Rows[0][0].ToString());
                                }
                            }
                            //检验报名时间是否重复
                            if (isTF)
                            {
                                // Collects the student's enrolments in the same SchTimeID,
                                // ignoring those with State 'D'. The code uses them for the cap,
                                // the duplicate check and the timetable clash check.
                                sb.Clear();
                                sb.Append(" select TMS.ID,TMS.SubNameID,TMS.SchTimeID,TMS.WeekDayValue from StuMapSub SMS ");
                                sb.AppendFormat(" inner join TeaMapSub TMS on TMS.ID=SMS.TeaMapSubID and TMS.SchTimeID='{0}' ", dataTable.Rows[0]["SchTimeID"].ToString());
                                sb.Append(" inner join Student S on S.ID=SMS.StudentID ");
                                sb.AppendFormat(" where S.UserID='{0}' and SMS.State<>'D' ", SqlText(ar.SessionStu()));
                                DataTable StuSub = db.SqlDataTable(sb.ToString());
                                intStuMapSubQuantity = StuSub.Rows.Count;
                                if (intStuMapSubQuantity > 0)
                                {
                                    // With a cap of 2 and two enrolments already in this school
                                    // time, the request is refused. When the student has no
                                    // enrolments in it, the cap is not consulted at all.
                                    if (intStuMapSubQuantity >= intStudentQuantity)
                                    {
                                        isTF = false; strError = "本学年你已达到最大允许申请课程数,不允许申请";
                                    }
                                    else
                                    {
                                        //当前学期学生已报名课表
                                        string[] WeekDayValue1 = dataTable.Rows[0]["WeekDayValue"].ToString().Split(';');
                                        // WeekDayValue is split into days by ';' and each day into
                                        // sections by ','. Every loop below stops one short of its
                                        // split length, so the piece after the last separator is
                                        // never compared.
                                        for (int i = 0; i < intStuMapSubQuantity; i++)
                                        {
                                            //判断该课程已被申请
                                            if (StuSub.Rows[i]["ID"].ToString() == ID) { isTF = false; strError = "该选课已经申请,不允许重复申请"; continue; }
                                            string[] WeekDayValue2 = StuSub.Rows[i]["WeekDayValue"].ToString().Split(';');
                                            // Days are compared by position: day w1 of an existing
                                            // course is checked only against day w1 of the new
                                            // one. For example, a new course "1,2,;" and an
                                            // existing course "2,;" meet at day index 0 on section
                                            // "2". That produces the clash message for week day 1,
                                            // section 2.
                                            for (int w1 = 0; w1 < WeekDayValue2.Length-1; w1++)
                                            {
                                                string[] wd2 = WeekDayValue2[w1].Split(',');
                                                string[] wd1 = WeekDayValue1[w1].Split(',');
                                                for (int w2 = 0; w2 < wd2.Length-1; w2++)
                                                {
                                                    for (int w3 = 0; w3 < wd1.Length-1; w3++)
                                                    {
                                                        if (wd2[w2].Trim() == wd1[w3].Trim())
                                                        {
                                                            isTF = false;strError ="申请课程冲突(课程/上课学期),周"+(w1+1)+"节次"+wd2[w2];
                                                            break;
                                                        }
                                                        if (!isTF) { break; }
                                                    }
                                                    // Each loop level re-checks isTF because break
                                                    // leaves only the innermost loop.
                                                    if (!isTF) { break; }
                                                }
                                                if (!isTF) { break; }
                                            }
                                            if (!isTF) { break; }
                                        }
                                    }
                                }
                            }
                        }
                        #endregion

                        if (isTF)
                        {
                            // RegTime and EditDate receive the same formatted timestamp. The new
                            // row starts with State 'N', and its ID column takes the value of
                            // at.AutoNewStrID().
                            string regTime = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);//当前系统的时间
                            sb.Clear();
                            sb.Append(" insert into StuMapSub(ID,StudentID,TeaMapSubID,RegTime,EditDate,State) ");
                            sb.AppendFormat(" values('{0}','{1}',", at.AutoNewStrID(), studentID);
                            sb.AppendFormat(" '{0}',", SqlText(ID));
                            sb.AppendFormat(" '{0}','{0}',", regTime);
                            sb.AppendFormat(" '{0}') ", "N");
                            db.ExcuteCommandSql(sb.ToString());
                            //修改申请人数
                            sb.Clear();
                            // The count is incremented in SQL rather than from the value read
                            // earlier, and inside the same lock, so each insert raises the stored
                            // count by exactly one.
                            sb.AppendFormat(" update TeaMapSub set ApplyQuantity=ApplyQuantity+1 where ID='{0}'", SqlText(ID));
                            db.ExcuteCommandSql(sb.ToString());

                            // TxtSubName still holds the name loaded by BtSubName_Click, so the
                            // message names the course applied for.
                            LabMsg.Text = "申请课程成功[" + this.TxtSubName.Text+"]";
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Exceptions, such as a date string that DateTime.Parse rejects, are reported
                    // here. isTF is usually still true in that case, so the block below leaves
                    // this message in place.
                    LabMsg.Text = "申请课程失败" + ex.Message;
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            if (!isTF)
            {
                LabMsg.Text = strError;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
            #endregion
        }
        /// <summary>
        /// The clicked button's naming container is its GridViewRow, and the course ID is read from
        /// that row's first cell text. The grid's first column must therefore show the ID.
        /// </summary>
        protected void BtSubName_Click(object sender, EventArgs e)
        {
            try
            {
                //绑定
                int i = ((GridViewRow)((Button)sender).NamingContainer).RowIndex;
                string id = GridView1.Rows[i].Cells[0].Text;
                //绑定周节段列表
                List<CheckBoxList> cbl = new List<CheckBoxList>();
                cbl.Add(this.CBLWeekDay1);
                cbl.Add(this.CBLWeekDay2);
                cbl.Add(this.CBLWeekDay3);
                cbl.Add(this.CBLWeekDay4);
                cbl.Add(this.CBLWeekDay5);
                cbl.Add(this.CBLWeekDay6);
                cbl.Add(this.CBLWeekDay7);
                // All seven day lists are filled with the same active BS_WeekDay rows. Their order
                // in cbl must match the day order inside WeekDayValue.
                db.BindCheckBoxListBySqlForList(cbl, "DayCode", "DayName", "select DayCode,DayName from BS_WeekDay where State='Y'");

                // These lists are refilled only when the course has values, so they are cleared
                // first. Otherwise a previously opened course's items would remain.
                CBLGrade.Items.Clear();
                CBLLimits.Items.Clear();

                //绑定当前课程基本信息
                StringBuilder sb = new StringBuilder();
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
                sb.AppendFormat(" where TMS.ID='{0}' and TMS.State='Y' and ST.State='Y' ", SqlText(id));
                DataTable dt = db.SqlDataTable(sb.ToString());
                // The fields are filled only while the course and its school time are both still
                // 'Y'.
                if (dt.Rows.Count > 0)
                {
                    TxtID.Text = id;
                    TxtSubNameID.Text = dt.Rows[0]["SNID"].ToString();
                    TxtSubTitle.Text = dt.Rows[0]["SubTitle"].ToString();
                    TxtSubName.Text = dt.Rows[0]["SubName"].ToString();
                    TxtTeacher.Text = dt.Rows[0]["TeaName"].ToString();
                    TxtSchTime.Text = dt.Rows[0]["SchTimeName"].ToString();
                    TxtPlace.Text = dt.Rows[0]["SchPlaceName"].ToString();
                    TxtSubPeriod.Text = dt.Rows[0]["Period"].ToString();
                    TxtStuQuantity.Text = dt.Rows[0]["StuQuantity"].ToString();
                    TxtApplyQuantity.Text = dt.Rows[0]["ApplyQuantity"].ToString();
                    TxtStuApplyS.Text = dt.Rows[0]["StuApplyDateS"].ToString();
                    TxtStuApplyE.Text = dt.Rows[0]["StuApplyDateE"].ToString();
                    TxtExamDate.Text = dt.Rows[0]["ExamDate"].ToString();
                    // A value missing from a drop-down list makes SelectedValue throw, and the
                    // catch below reports it.
                    DDLSignType.SelectedValue = dt.Rows[0]["SignType"].ToString();
                    TxtSubProperty.Text = dt.Rows[0]["PropertyName"].ToString();
                    TxtGroup.Text = dt.Rows[0]["GroupName"].ToString();
                    TxtSchArea.Text = dt.Rows[0]["SchAreaName"].ToString();
                    DDLEnroll.SelectedValue = dt.Rows[0]["Enroll"].ToString();
                    TxtTextBook.Text = dt.Rows[0]["HaveBook"].ToString();
                    DDLSexID.SelectedValue = dt.Rows[0]["Sex"].ToString();
                    TxtComment.Text = dt.Rows[0]["Comment"].ToString();

                    // Turns the stored list into an SQL IN list: "3,5," loses its trailing comma
                    // to become "3,5", then "3','5", then "'3','5'". Every grade bound this way is
                    // ticked, so the list shows exactly the course's allowed grades.
                    string strCodes = dt.Rows[0]["GradeValue"].ToString();
                    if (strCodes.IndexOf(",") > 0)
                    {
                        strCodes = strCodes.Substring(0, strCodes.Length - 1);
                        strCodes = strCodes.Replace(",", "','");
                        strCodes = "'" + strCodes + "'";
                        db.BindCheckBoxListBySql(CBLGrade, "ID", "GradeName", "select ID,GradeName from BS_Grade where State='Y' and ID in (" + strCodes + ") ");
                        foreach (ListItem li in CBLGrade.Items)
                        {
                            li.Selected = true;
                        }
                    }
                    // LimitValue is converted the same way and matched against active BS_Limit
                    // rows.
                    strCodes = dt.Rows[0]["LimitValue"].ToString();
                    if (strCodes.IndexOf(",") > 0)
                    {
                        strCodes = strCodes.Substring(0, strCodes.Length - 1);
                        strCodes = strCodes.Replace(",", "','");
                        strCodes = "'" + strCodes + "'";
                        db.BindCheckBoxListBySql(CBLLimits, "ID", "LimitName", "select ID,LimitName from BS_Limit where State='Y' and ID in (" + strCodes + ") ");
                        foreach (ListItem li in CBLLimits.Items)
                        {
                            li.Selected = true;
                        }
                    }


                    // Ticks timetable slots. The value is split by ';' into one piece per day list
                    // in cbl order, and each piece is split by ','. Pieces "1,2,", "" and "3,"
                    // tick items 1 and 2 on day one, nothing on day two and item 3 on day three.
                    strCodes = dt.Rows[0]["WeekDayValue"].ToString();
                    if (strCodes.IndexOf(";") >= 0)
                    {
                        string[] strDays = strCodes.Split(';');
                        int iDay = 0;
                        foreach (CheckBoxList cblw in cbl)
                        {
                            foreach (ListItem li in cblw.Items)
                            {
                                if (strDays[iDay].IndexOf(",") > 0)
                                {
                                    string[] strSections = strDays[iDay].Split(',');
                                    for (int iw = 0; iw < strSections.Length - 1; iw++)
                                    {
                                        if (li.Value == strSections[iw]) { li.Selected = true; }
                                    }
                                }
                            }
                            iDay++;
                        }
                    }

                }
                PanelAdd.Visible = true;
                PanelData.Visible = false;
                LabMsg.Text = "当前浏览课程[" + this.TxtSubName.Text + "]";
            }
            catch (System.Exception error)
            {
                LabMsg.Text = error.Message;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
            
        }
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Paging rebinds through ShowData, which also refreshes the row-count message.
            GridView1.PageIndex = e.NewPageIndex;
            this.ShowData();
        }
    }
}
