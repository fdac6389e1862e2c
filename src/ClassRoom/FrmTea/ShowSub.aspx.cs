/*
 * Lets a logged-in teacher view and edit one course-offering row of TeaMapSub, chosen by the ID
 * query string. Page_Load runs the teacher right check and reads the ID into GID. On first load
 * only, it calls ShowData, which confirms the row belongs to the session teacher, binds every
 * lookup list and fills the form from the row. BT_Save_Click re-checks ownership and state,
 * validates fields in a fixed order that stops at the first failure, and rejects weekly slots that
 * clash with approved courses at the same time and place. It then writes the update and calls
 * ShowData again to redisplay the stored values. The weekly schedule is held as seven
 * ';'-separated segments, one per CBLWeekDay list, each a run of comma-terminated codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using Galsalor.App_Code;

namespace Galsalor
{
    public partial class ShowSub : System.Web.UI.Page
    {
        private ClassDatabase db = new ClassDatabase();
        private AccessRight ar = new AccessRight();
        private CheckFunction cf = new CheckFunction();
        private AutoTransfer at = new AutoTransfer();
        /// <summary>
        /// Course-mapping row id taken from the query string, with quotes doubled. It stays empty
        /// when ID is absent, and ShowData and BT_Save_Click both reject an empty value.
        /// </summary>
        public string GID = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included, before the query string is read.
            ar.TeaRight();
            try
            {
                // When ID is missing, QueryString returns null and ToString throws; the empty
                // catch swallows that and GID stays empty. Single quotes are doubled because GID
                // is later placed inside quoted SQL literals.
                GID = HttpContext.Current.Request.QueryString["ID"].ToString().Replace("'", "''");
            }
            catch
            { }

            // Only on first load: on postback the controls carry the posted values, and rebinding
            // here would overwrite the user's edits before BT_Save_Click reads them.
            if (!this.Page.IsPostBack)
            {
                ShowData();
            }
        }

        /// <summary>
        /// Works in two passes: a light query confirms the row exists for this teacher and fetches
        /// the course name for the header. Only if that passes are the lists bound and the full row
        /// loaded into the controls.
        /// </summary>
        protected void ShowData()
        {
            bool flag = true;
            string msg = "";
            string svalue = "";
            //验证参数
            if (cf.IsNullOrEmpty(GID))
            {
                flag = false;
                msg = "无效的参数";
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(" select SN.SubName from TeaMapSub TMS ");
                sb.Append(" inner join BS_SubName SN on SN.ID=TMS.SubNameID ");
                sb.Append(" inner join Teacher T on T.ID=TMS.TeacherID ");
                sb.AppendFormat(" where TMS.ID='{0}' ", GID);
                // Ownership filter: the row must map to a Teacher whose UserID is the session
                // teacher, so an ID belonging to another teacher yields zero rows and the
                // not-found message.
                sb.AppendFormat(" and T.UserID='{0}' ", ar.SessionTea());
                DataTable dbtable = db.SqlDataTable(sb.ToString());
                if (dbtable.Rows.Count <= 0)
                {
                    flag = false;
                    msg = "浏览的数据不存在";
                }
                else
                {
                    // Column 0 is SubName, kept for the LabMsg header at the end of the method.
                    svalue = dbtable.Rows[0][0].ToString();
                }
            }
            if (!flag)
            {
                // On failure the message goes to ShowUI.ShowPagePublic and the method returns
                // before any control is bound, so PanelData keeps the visibility set in the
                // markup.
                ShowUI sui = new ShowUI();
                sui.ShowPagePublic(msg);
                return;
            }

            try
            {
                at.DDLForState(DDLState);
                // Lists are bound before the row is read so that the SelectedValue assignments
                // below can find their items.
                db.BindDDLList(DDLPlaceID, "N", "BS_SchPlace", "ID", "SchPlaceName", "State='Y'", "ID");
                db.BindDDLList(DDLSubPropertyID, "N", "BS_SubProperty", "ID", "PropertyName", "State='Y'", "ID");
                db.BindDDLList(DDLGroupID, "N", "BS_Group", "ID", "GroupName", "State='Y'", "ID");
                db.BindDDLList(DDLSchAreaID, "N", "BS_SchArea", "ID", "SchAreaName", "State='Y'", "ID");
                db.BindDDLList(DDLTextBookID, "N", "BS_TextBook", "ID", "HaveBook", "State='Y'", "ID");
                db.BindCheckBoxListBySql(CBLGrade, "ID", "GradeName", "select ID,GradeName from BS_Grade where State='Y'");
                db.BindCheckBoxListBySql(CBLLimits, "ID", "LimitName", "select ID,LimitName from BS_Limit where State='Y' ");

                // The seven day lists in order; position k here matches segment k of WeekDayValue,
                // both when loading here and when saving.
                List<CheckBoxList> CblList = new List<CheckBoxList>();
                CblList.Add(CBLWeekDay1);
                CblList.Add(CBLWeekDay2);
                CblList.Add(CBLWeekDay3);
                CblList.Add(CBLWeekDay4);
                CblList.Add(CBLWeekDay5);
                CblList.Add(CBLWeekDay6);
                CblList.Add(CBLWeekDay7);
                db.BindCheckBoxListBySqlForList(CblList, "DayCode", "DayName", "select DayCode,DayName from BS_WeekDay where State='Y'");

                #region 课程
                StringBuilder sb = new StringBuilder();
                sb.Append(" select TMS.ID,TMS.Period,TMS.SubTitle,TMS.StuApplyDateS,TMS.StuApplyDateE, ");
                sb.Append(" TMS.StuQuantity,TMS.ApplyQuantity,TMS.SignType,TMS.WeekDayValue,TMS.Enroll, ");
                sb.Append(" TMS.EndType,TMS.GradeValue,TMS.Sex,TMS.LimitValue,TMS.ExamDate, ");
                sb.Append(" TMS.Comment,TMS.State,SN.ID as SNID,SN.SubName,T.TeaName,ST.SchTimeName, ");
                sb.Append(" TMS.SchPlaceID,TMS.SubPropertyID,TMS.GroupID,TMS.SchAreaID,TMS.TextBookID ");
                sb.Append(" from TeaMapSub TMS ");
                sb.Append(" inner join BS_SubName SN ON SN.ID=TMS.SubNameID ");
                sb.Append(" inner join Teacher T on T.ID=TMS.TeacherID ");
                sb.Append(" inner join Teacher Tea on Tea.ID=TMS.TeaUserNameID ");
                sb.Append(" inner join BS_SchTime ST on ST.ID=TMS.SchTimeID ");
                // This query joins the owner through TeaUserNameID, while the first check used
                // TeacherID; when it returns no row the form stays empty but the panel is still
                // shown.
                sb.AppendFormat(" where TMS.ID='{0}' and Tea.UserID='{1}' ", GID,ar.SessionTea());
                DataTable dbtable = db.SqlDataTable(sb.ToString());

                if (dbtable.Rows.Count > 0)
                {
                    TxtSubTitle.Text = dbtable.Rows[0]["SubTitle"].ToString();
                    TxtSubName.Text = dbtable.Rows[0]["SubName"].ToString();
                    TxtTeacher.Text = dbtable.Rows[0]["TeaName"].ToString();
                    TxtSchTime.Text = dbtable.Rows[0]["SchTimeName"].ToString();
                    // Assigning a SelectedValue that is not among the bound items throws, which
                    // ends in the catch below with the exception text shown.
                    DDLPlaceID.SelectedValue = dbtable.Rows[0]["SchPlaceID"].ToString();
                    TxtSubPeriod.Text = dbtable.Rows[0]["Period"].ToString();
                    TxtStuQuantity.Text = dbtable.Rows[0]["StuQuantity"].ToString();
                    TxtApplyQuantity.Text = dbtable.Rows[0]["ApplyQuantity"].ToString();
                    // Dates are shown as yyyy-MM-dd HH:mm:ss; a DBNull value formats to an empty
                    // string.
                    TxtStuApplyS.Text = String.Format("{0:yyyy-MM-dd HH:mm:ss}", dbtable.Rows[0]["StuApplyDateS"]);
                    TxtStuApplyE.Text = String.Format("{0:yyyy-MM-dd HH:mm:ss}", dbtable.Rows[0]["StuApplyDateE"]);
                    TxtExamDate.Text = String.Format("{0:yyyy-MM-dd HH:mm:ss}", dbtable.Rows[0]["ExamDate"]);
                    DDLSignType.SelectedValue = dbtable.Rows[0]["SignType"].ToString();
                    DDLSubPropertyID.SelectedValue = dbtable.Rows[0]["SubPropertyID"].ToString();
                    DDLGroupID.SelectedValue = dbtable.Rows[0]["GroupID"].ToString();
                    DDLSchAreaID.SelectedValue = dbtable.Rows[0]["SchAreaID"].ToString();
                    DDLEnroll.SelectedValue = dbtable.Rows[0]["Enroll"].ToString();
                    DDLTextBookID.SelectedValue = dbtable.Rows[0]["TextBookID"].ToString();
                    DDLSexID.SelectedValue = dbtable.Rows[0]["Sex"].ToString();
                    TxtComment.Text = dbtable.Rows[0]["Comment"].ToString();
                    DDLEndType.SelectedValue = dbtable.Rows[0]["EndType"].ToString();
                    DDLState.SelectedValue = dbtable.Rows[0]["State"].ToString();

                    // GradeValue holds comma-terminated codes, e.g. "1,3,", which Split turns into
                    // ["1","3",""]; the trailing empty piece matches no item. The IndexOf test is
                    // true for any non-empty value of that form, because the first comma comes
                    // after at least one character.
                    string gradecode = dbtable.Rows[0]["GradeValue"].ToString();
                    if (gradecode.IndexOf(",") > 0)
                    {
                        foreach (var splitvalue in gradecode.Split(','))
                        {
                            foreach (ListItem item in CBLGrade.Items)
                            {
                                if (splitvalue == item.Value)
                                {
                                    item.Selected = true;
                                }
                            }
                        }
                    }
                    // LimitValue uses the same comma-terminated form, parsed the same way against
                    // CBLLimits, reusing the variable.
                    gradecode = dbtable.Rows[0]["LimitValue"].ToString();
                    if (gradecode.IndexOf(",") > 0)
                    {
                        foreach (var splitvalue in gradecode.Split(','))
                        {
                            foreach (ListItem item in CBLLimits.Items)
                            {
                                if (splitvalue == item.Value)
                                {
                                    item.Selected = true;
                                }
                            }
                        }
                    }

                    // Example: "1,2,;;3,;;;;" splits into seven segments; segment 0 ticks codes 1
                    // and 2 in CBLWeekDay1, and segment 2 ticks 3 in CBLWeekDay3. A value with no
                    // ';' leaves every day list unticked.
                    string weekdaycodes = dbtable.Rows[0]["WeekDayValue"].ToString();
                    if (weekdaycodes.IndexOf(';') >= 0)
                    {
                        string[] weekdayitem = weekdaycodes.Split(';');
                        int i = 0;
                        foreach (var item in CblList)
                        {
                            foreach (ListItem temp in item.Items)
                            {
                                // The segment is split again for each item in the day list. The
                                // bound Length-1 drops the empty piece after the final comma, so
                                // "1,2," tests only 1 and 2.
                                if (weekdayitem[i].IndexOf(",") > 0)
                                {
                                    string[] subweekdaycode = weekdayitem[i].Split(',');
                                    for (int j = 0; j < subweekdaycode.Length - 1; j++)
                                    {
                                        if (temp.Value == subweekdaycode[j])
                                        {
                                            temp.Selected = true;
                                        }
                                    }
                                }
                            }
                            // i advances once per day list, tying list k to segment k.
                            i++;
                        }
                    }
                }
                #endregion

                // Reached even when the full query returned no row.
                PanelData.Visible = true;
                LabMsg.Text = "当前浏览课程[" + svalue + "]";
            }
            catch (Exception ex)
            {
                // Any failure above shows the exception text and registers the startup script
                // ChangeMsgClass('Danger') to restyle the message.
                LabMsg.Text = ex.Message;
                this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        /// <summary>
        /// Validation is a chain of if (flag) blocks, so only the first failing rule sets msg; e.g.
        /// an empty subtitle plus a non-numeric period reports only the subtitle. Nothing is
        /// written unless every block passes.
        /// </summary>
        protected void BT_Save_Click(object sender, EventArgs e)
        {
            #region 获取并验证数据
            bool flag = true;
            string msg = "";
            string subtitle = TxtSubTitle.Text;
            string placeid = DDLPlaceID.SelectedValue;
            string period = TxtSubPeriod.Text;
            string stuapplys = TxtStuApplyS.Text;
            string stuapplye = TxtStuApplyE.Text;
            string stuquantity = TxtStuQuantity.Text;
            string subpropertyid = DDLSubPropertyID.SelectedValue;
            string groupid = DDLGroupID.SelectedValue;
            string schareaid = DDLSchAreaID.SelectedValue;
            string signtype = DDLSignType.SelectedValue;
            string enroll = DDLEnroll.SelectedValue;
            string textbookid = DDLTextBookID.SelectedValue;
            string endtype = DDLEndType.SelectedValue;
            string state = DDLState.SelectedValue;
            // Filled from the stored row rather than the form; both feed the clash query further
            // down.
            string subnameid = "";
            string schtimeid = "";
            
            string sex = DDLSexID.SelectedValue;
            string examdate = TxtExamDate.Text;
            string comment = TxtComment.Text;

            string gradevalue = "";
            string limitvalue = "";
            string weekday1 = "";
            string weekday2 = "";
            string weekday3 = "";
            string weekday4 = "";
            string weekday5 = "";
            string weekday6 = "";
            string weekday7 = "";
            // String flag; any ticked slot in any day list sets it to "false".
            string noweekday="true";
            comment = cf.InitString(comment);
            subtitle = cf.InitString(subtitle);
            stuapplys = cf.InitString(stuapplys);
            stuapplye = cf.InitString(stuapplye);
            examdate = cf.InitString(examdate);
            
             
            // GID is empty when the ID query string was absent.
            if (cf.IsNullOrEmpty(GID))
            {
                flag = false;
                msg = "参数错误";
            }
            else
            {
                StringBuilder sb1 = new StringBuilder();
                sb1.Append(" select TMS.State,TMS.ApplyQuantity,SubNameID,SchTimeID from TeaMapSub TMS ");
                sb1.Append(" inner join BS_SubName SN on SN.ID=TMS.SubNameID ");
                sb1.Append(" inner join Teacher T on T.ID=TMS.TeacherID ");
                sb1.AppendFormat(" where TMS.ID='{0}' ",GID);
                // Same ownership filter as in ShowData; column 0 is TMS.State, columns 2 and 3 are
                // SubNameID and SchTimeID.
                sb1.AppendFormat(" and T.UserID='{0}' ", ar.SessionTea());
                DataTable dbtable = db.SqlDataTable(sb1.ToString());
                if (dbtable.Rows.Count <= 0)
                {
                    flag = false;
                    msg = "保存的数据不存在";
                }
                else
                {
                    // Rows in state D (deleted) or Y (approved) are locked; any other state may be
                    // edited.
                    if (dbtable.Rows[0][0].ToString() == "D")
                    {
                        flag = false;
                        msg = "已删除的资料,不允许修改";
                    }
                    else if (dbtable.Rows[0][0].ToString() == "Y")
                    {
                        flag = false;
                        msg = "该课程已被核准,不允许修改";
                    }
                    else
                    {
                        subnameid = dbtable.Rows[0][2].ToString();
                        schtimeid = dbtable.Rows[0][3].ToString();
                    }
                }
            }


            if (flag)
            {
                if (subtitle == "")
                {
                    flag = false;
                    msg = "请输入选课简述";
                }
                else if (subtitle.Length > 50)
                {
                    flag = false;
                    msg = "选课简述不得大于50字";
                }
            }
            if (flag)
            {
                if (placeid == "")
                {
                    flag = false;
                    msg = "请选择上课地点";
                }
            }
            if (flag)
            {
                if (period == "")
                {
                    flag = false;
                    msg = "请设置学时";
                }
                else if (!cf.IsNumeric(period))
                {
                    flag = false;
                    msg = "学时必须是数字";
                }
            }
            if (flag)
            {
                if (stuquantity == "")
                {
                    flag = false;
                    msg = "请设置限定人数";
                }
                else if (!cf.IsNumeric(stuquantity))
                {
                    flag = false;
                    msg = "限定人数必须是数字";
                }
            }
            if (flag)
            {
                if ((!cf.IsDate(stuapplys)) || (!cf.IsDate(stuapplye)))
                {
                    flag = false;
                    msg = "报名时间格式错误";
                }
                else if (DateTime.Compare(DateTime.Parse(stuapplys), DateTime.Parse(stuapplye)) >= 0)
                {
                    flag = false;
                    msg = "报名时间范围选择错误";
                }
            }
            if (flag)
            {
                if (!cf.IsDate(examdate))
                {
                    flag = false;
                    msg = "考试时间格式错误";
                }
                else if (DateTime.Compare(DateTime.Parse(stuapplye), DateTime.Parse(examdate)) >= 0)
                {
                    flag = false;
                    msg = "考试时间必须在报名时间之后";
                }
            }
            if (flag)
            {
                foreach (ListItem item in CBLGrade.Items)
                {
                    if (item.Selected == true)
                    {
                        // Each ticked code is followed by a comma, producing e.g. "1,3,", the form
                        // ShowData parses.
                        gradevalue += item.Value + ",";
                    }
                }
                if (gradevalue == "")
                {
                    flag = false;
                    msg = "请至少选择一个上课年级";
                }
            }
            if (flag)
            {
                // Each day's ticked slot codes build their own comma-terminated string; together
                // they become the seven segments of WeekDayValue.
                foreach (ListItem item in CBLWeekDay1.Items)
                {
                    if (item.Selected == true)
                    {
                        weekday1 += item.Value + ",";
                        noweekday = "false";
                    }
                }
                foreach (ListItem item in CBLWeekDay2.Items)
                {
                    if (item.Selected == true)
                    {
                        weekday2 += item.Value + ",";
                        noweekday = "false";
                    }
                }
                foreach (ListItem item in CBLWeekDay3.Items)
                {
                    if (item.Selected == true)
                    {
                        weekday3 += item.Value + ",";
                        noweekday = "false";
                    }
                }
                foreach (ListItem item in CBLWeekDay4.Items)
                {
                    if (item.Selected == true)
                    {
                        weekday4 += item.Value + ",";
                        noweekday = "false";
                    }
                }
                foreach (ListItem item in CBLWeekDay5.Items)
                {
                    if (item.Selected == true)
                    {
                        weekday5 += item.Value + ",";
                        noweekday = "false";
                    }
                }
                foreach (ListItem item in CBLWeekDay6.Items)
                {
                    if (item.Selected == true)
                    {
                        weekday6 += item.Value + ",";
                        noweekday = "false";
                    }
                }
                foreach (ListItem item in CBLWeekDay7.Items)
                {
                    if (item.Selected == true)
                    {
                        weekday7 += item.Value + ",";
                        noweekday = "false";
                    }
                }
                if (noweekday != "false")
                {
                    flag = false;
                    msg = "请至少选择一个上课节次";
                }
            }
            if (flag)
            {
                // Limits are optional, so an empty limitvalue is accepted.
                foreach (ListItem item in CBLLimits.Items)
                {
                    if (item.Selected == true)
                    {
                        limitvalue += item.Value + ",";
                    }
                }
            }


            if (flag)
            {
                // Same day order as the saved segments, so index i in both the new and the stored
                // values refers to the same weekday.
                List<string> commoncode = new List<string>();
                commoncode.Add(weekday1);
                commoncode.Add(weekday2);
                commoncode.Add(weekday3);
                commoncode.Add(weekday4);
                commoncode.Add(weekday5);
                commoncode.Add(weekday6);
                commoncode.Add(weekday7);

                string[] splitweekdaycodes=null;
                string[] commoncodes=null;
                StringBuilder sb2 = new StringBuilder();
                sb2.Append("select TMS.WeekDayValue from TeaMapSub TMS ");
                sb2.Append(" inner join BS_SchTime ST on ST.ID=TMS.SchTimeID ");
                // Clash candidates are approved courses for a different subject at the same school
                // time and place, whose time entry is itself active. Rows with the same SubNameID,
                // this course's own row included, are never compared.
                sb2.AppendFormat(" where TMS.SubNameID<>'{0}' ", subnameid);
                sb2.AppendFormat(" and TMS.SchTimeID='{0}' ", schtimeid);
                sb2.AppendFormat(" and TMS.SchPlaceID='{0}' ", placeid);
                sb2.Append(" and TMS.State='Y' and ST.State='Y'");
                DataTable dbtablecode = db.SqlDataTable(sb2.ToString());
                if (dbtablecode.Rows.Count > 0)
                {
                    for (int rowindex = 0; rowindex < dbtablecode.Rows.Count; rowindex++)
                    {
                        if (flag == false)
                        {
                            break;
                        }

                        // The stored value is split into day segments, and segment i is read for
                        // day i, so stored values are expected to carry seven ';' parts as this
                        // method writes them.
                        splitweekdaycodes = dbtablecode.Rows[rowindex][0].ToString().Split(';');
                        int i = 0;
                        foreach (string subcode in commoncode)
                        {
                            if (flag == false)
                            {
                                break;
                            }
                            string[] subcode1 = subcode.Split(',');
                            commoncodes = splitweekdaycodes[i].Split(',');
                            // Both inner bounds stop at Length-1 to skip the empty piece after the
                            // trailing comma; e.g. new "2,4," against stored "4,5," matches on 4.
                            for (int j = 0; j < subcode1.Length - 1; j++)
                            {
                                if (flag == false)
                                {
                                    break;
                                }
                                for (int k = 0; k < commoncodes.Length - 1; k++)
                                {
                                    if (subcode1[j].Trim() == commoncodes[k].Trim())
                                    {
                                        flag = false;
                                        // Reports weekday i+1 and the clashing slot code. The flag
                                        // checks at each loop head end the outer loops after this
                                        // inner break.
                                        msg = "保存的资料与已审核的资料冲突(上课学期/地点),周" + (i + 1) + "节次" + subcode1[j];
                                        break;
                                    }
                                }
                            }

                            i += 1;
                        }
                    }
                }
            }


            if (flag)
            {
                // An empty comment is stored as a single space.
                if (comment == "")
                {
                    comment = " ";
                }
                else if (comment.Length > 200)
                {
                    flag = false;
                    msg = "备注不得大于200字";
                }
            }
            #endregion

            if (flag)
            {
                try
                {
                    // Seven segments joined with ';', e.g. "1,2,;;3,;;;;" when only days one and
                    // three have slots.
                    string weekdaycode = weekday1 + ";" + weekday2 + ";" + weekday3 + ";" + weekday4 + ";" + weekday5 + ";" + weekday6 + ";" + weekday7;
                    // EditDate uses the server's local time.
                    string editdate = String.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);
                    StringBuilder sb = new StringBuilder();
                    sb.Append(" update TeaMapSub set ");
                    // Text values are quoted. Period and StuQuantity, already checked numeric, are
                    // inserted bare, as are SchAreaID, SignType, Enroll and Sex from the
                    // drop-downs.
                    sb.AppendFormat(" SchPlaceID='{0}',Period={1},StuApplyDateS='{2}', ", placeid, period, stuapplys);
                    sb.AppendFormat(" StuApplyDateE='{0}',StuQuantity={1},SubPropertyID='{2}', ", stuapplye, stuquantity,subpropertyid);
                    sb.AppendFormat(" GroupID='{0}',SchAreaID={1},SignType={2}, ", groupid, schareaid, signtype);
                    sb.AppendFormat(" WeekDayValue='{0}',Enroll={1},TextBookID='{2}', ", weekdaycode, enroll, textbookid);
                    sb.AppendFormat(" EndType='{0}',GradeValue='{1}',Sex={2}, ", endtype, gradevalue, sex);
                    sb.AppendFormat(" LimitValue='{0}',ExamDate='{1}',Comment='{2}', ", limitvalue, examdate,comment);
                    sb.AppendFormat(" EditDate='{0}',State='{1}',SubTitle='{2}' ", editdate, state, subtitle);
                    // Updates by GID alone; ownership and state were checked above.
                    sb.AppendFormat(" where ID='{0}' ", GID);
                    db.ExcuteCommandSql(sb.ToString());
                    // The reload rebinds all lists and rereads the row. LabMsg is set afterwards
                    // because ShowData writes its own header text.
                    ShowData();
                    LabMsg.Text = "保存课程修改成功[" + TxtSubName.Text + "]";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "保存课程修改失败[" + TxtSubName.Text + "]" + ex.Message;
                    this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                // Shows the first failing rule's message.
                LabMsg.Text = msg;
                this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);//没有的话就设置警告框
            }
        }
    }
}
