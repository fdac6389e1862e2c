/*
 * Imports students or teachers from an Excel file in two steps. In step one, btnUp_Click reads the
 * upload through eu.GetDataSetFromExcel. It keeps the first 7 (student) or 5 (teacher) columns of
 * the first table, binds them to GridView1 and swaps PanelUpload for PanelData. In step two,
 * btnSave_Click reads the values back from the grid's cells and checks every row. Only if all rows
 * pass does it insert the rows one by one. Rbt1/Rbt2 select the mode in both steps, and
 * ViewState["celltext"] keeps the header that ReflashGV reapplies after each postback.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Galsalor.App_Code;
using System.Text;

namespace Galsalor
{
    public partial class BS_Upload : System.Web.UI.Page
    {
        ClassDatabase db = new ClassDatabase();
        ExcelUpload eu = new ExcelUpload();
        AccessRight ar = new AccessRight();
        AutoTransfer at = new AutoTransfer();
        CheckFunction cf = new CheckFunction();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included, so it comes before any button or list
            // handler.
            ar.AdminRight();
            // InitDefault runs only on the first request; later postbacks keep the panel
            // visibility and messages from view state.
            if (!Page.IsPostBack)
            {
                InitDefault();
            }
        }

        protected void InitDefault()
        {
            LabMsg.Text = "批量导入共分两个步骤,分别为Excel文件读取(1/2)、资料保存(2/2)";
            LabNavigoNo.Text = "1/2";
            PanelUpload.Visible = true;
            PanelData.Visible = false;
        }

        /// <summary>
        /// Fills the four lists with State='Y' rows ordered by ID. The class list is filtered by
        /// the grade list's SelectedValue, so the grade list must be bound first; reversing these
        /// lines would filter classes by a stale or empty grade.
        /// </summary>
        protected void InitDdlAdd()
        {
            db.BindDDLList(DDLSchAreaID_Add, "N", "BS_SchArea", "ID", "SchAreaName", "State='Y'", "ID");
            db.BindDDLList(DDLGroupID_Add, "N", "BS_Group", "ID", "GroupName", "State='Y'", "ID");
            db.BindDDLList(DDLGradeID_Add, "N", "BS_Grade", "ID", "GradeName", "State='Y'", "ID");
            db.BindDDLList(DDLClassID_Add, "N", "BS_Class", "ID", "ClassName", "GradeID='" + DDLGradeID_Add.SelectedValue + "' and State='Y'", "ID");
        }

        /// <summary>
        /// Rebinds classes for the newly chosen grade. ViewState["celltext"] is set only by a
        /// successful read in btnUp_Click, and before that ToString here would throw.
        /// </summary>
        protected void DDLGradeID_Add_SelectedIndexChanged(object sender, EventArgs e)
        {
            db.BindDDLList(DDLClassID_Add, "N", "BS_Class", "ID", "ClassName", "GradeID='" + DDLGradeID_Add.SelectedValue + "' and State='Y'", "ID");
            // The header cell that ReflashGV adds is not rebuilt on postback, so it is applied
            // again here.
            ReflashGV(ViewState["celltext"].ToString());
        }

        /// <summary>
        /// Replaces all header cells with one cell. That cell's text holds literal
        /// "&lt;/td&gt;&lt;td &gt;" separators, so it renders as several header columns. With no
        /// rows the grid is left alone.
        /// </summary>
        protected void ReflashGV(string celltext)
        {
            if (GridView1.Rows.Count > 0)
            {
                GridView1.HeaderRow.Cells.Clear();
                TableCell tc = new TableCell();
                tc.Text = celltext;
                GridView1.HeaderRow.Cells.Add(tc);
            }
        }

        /// <summary>
        /// Doubles single quotes so the value fits inside a '...' SQL literal, e.g. O'Neil becomes
        /// O''Neil; null is returned unchanged.
        /// </summary>
        private string SqlText(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Step one of the import. Every failure path clears flg and fills msg, and the message is
        /// shown once at the end. A successful read sets LabMsg directly and moves the page to step
        /// two.
        /// </summary>
        protected void btnUp_Click(object sender, EventArgs e)
        {
            bool flg = true;
            string msg = "";
            string errmsg;
            string dtType = "";
            // With neither mode chosen, the file is not read at all.
            if(!Rbt1.Checked && !Rbt2.Checked)
            {
                msg = "请点选上传资料为学生或老师";
                flg = false;
            }
            else
            {
                if (Rbt1.Checked)
                {
                    dtType = "Stu";
                }
                else if (Rbt2.Checked)
                {
                    dtType = "Tea";
                }
                try
                {
                    // A null result means the read failed, and errmsg holds the reason shown to
                    // the user.
                    DataSet ds = eu.GetDataSetFromExcel(FileUploadExcel,out errmsg);
                    if (ds == null)
                    {
                        msg = errmsg;
                        flg = false;
                    }
                    else if (ds.Tables.Count <= 0 || ds.Tables[0].Rows.Count <= 0)
                    {
                        msg = errmsg;
                        flg = false;
                    }
                    else if (dtType == "Stu")
                    {
                        DataTable dt = ds.Tables[0];
                        // Files with fewer than 7 columns are rejected. With more columns, ToTable
                        // keeps the first seven by position under the file's own column names. The
                        // false argument keeps every row, duplicates included.
                        if (dt.Columns.Count < 7)
                        {
                            msg = "上传文件的列不足";
                            flg = false;
                        }
                        else
                        {
                            DataTable dt2 = dt.DefaultView.ToTable(false, dt.Columns[0].ColumnName, dt.Columns[1].ColumnName, dt.Columns[2].ColumnName, dt.Columns[3].ColumnName, dt.Columns[4].ColumnName, dt.Columns[5].ColumnName, dt.Columns[6].ColumnName);
                            GridView1.DataSource = dt2;
                            GridView1.DataBind();
                            PanelUpload.Visible = false;
                            PanelData.Visible = true;
                            PanelDdlStu.Visible = true;
                            PanelDdlTea.Visible = false;
                            LabMsg.Text = "文件读取成功,共有行数 " + dt2.Rows.Count;
                            // The lists are filled in both modes, but only student mode shows
                            // them; btnSave_Click reads them only when Rbt1 is checked.
                            InitDdlAdd();
                            // Header text for ReflashGV, stored in view state so later postbacks
                            // can reapply it.
                            ViewState["celltext"] = "序号</td><td >账号</td><td >姓名</td><td >学号</td><td >考号</td><td >身份证</td><td>性别";
                            ReflashGV(ViewState["celltext"].ToString());
                            LabNavigoNo.Text = "2/2";
                        }
                    }
                    else if (dtType == "Tea")
                    {
                        DataTable dt = ds.Tables[0];
                        // Teacher files need at least 5 columns: number, account, name, password
                        // and ID card, in that order.
                        if (dt.Columns.Count < 5)
                        {
                            msg = "上传文件的列不足";
                            flg = false;
                        }
                        else
                        {
                            DataTable dt2 = dt.DefaultView.ToTable(false, dt.Columns[0].ColumnName, dt.Columns[1].ColumnName, dt.Columns[2].ColumnName, dt.Columns[3].ColumnName, dt.Columns[4].ColumnName);
                            GridView1.DataSource = dt2;
                            GridView1.DataBind();
                            PanelUpload.Visible = false;
                            PanelData.Visible = true;
                            PanelDdlStu.Visible = false;
                            // Both list panels are hidden, because teacher rows take no area,
                            // group or class.
                            PanelDdlTea.Visible = false;
                            LabMsg.Text = "文件读取成功,共有行数 " + dt2.Rows.Count;
                            InitDdlAdd();
                            ViewState["celltext"] = "序号</td><td >账号</td><td >姓名<td >密码</td><td >身份证";
                            ReflashGV(ViewState["celltext"].ToString());
                            LabNavigoNo.Text = "2/2";
                        }
                    }
                    else
                    {
                        msg = "请选择学生或老师再读取文件";
                        flg = false;
                    }
                }
                catch(Exception ex)
                {
                    msg = "文件读取失败," + ex.Message;
                    flg = false;
                }
            }
            // The success path has already set LabMsg, so only failures reach here, and they also
            // switch the message style to danger.
            if (!flg)
            {
                LabMsg.Text = msg;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        /// <summary>
        /// Step two. It first checks every row and stops at the first problem, so one message
        /// reports only the first bad row. If anything fails, nothing from the check loop is saved.
        /// The mode comes from the radio buttons as they are at save time.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            bool flg = true;
            string msg = "";
            if (Rbt1.Checked)
            {
                string SchAreaID = DDLSchAreaID_Add.SelectedValue; //校区
                string GroupID = DDLGroupID_Add.SelectedValue; //组号
                string ClassID = DDLClassID_Add.SelectedValue; //班号
                // The area, group and class chosen in the lists are applied to every imported
                // student.
                if (cf.IsNullOrEmpty(SchAreaID) || cf.IsNullOrEmpty(GroupID) || cf.IsNullOrEmpty(ClassID))
                {
                    flg = false;
                    msg = "请选择校区、班级等资料";
                }
                if (flg)
                {
                    // Each cell is read through cf.InitString before it is checked. A failed check
                    // sets msg and breaks out of the row loop.
                    for (int i = 0; i < GridView1.Rows.Count; i++)
                    {
                        //上传数据检查
                        string table_no = GridView1.Rows[i].Cells[0].Text;  //序号
                        string table_UserID = cf.InitString(GridView1.Rows[i].Cells[1].Text);    //账号
                        string table_StuName = cf.InitString(GridView1.Rows[i].Cells[2].Text);   //姓名
                        string table_StuNumber = cf.InitString(GridView1.Rows[i].Cells[3].Text);     //学号
                        string table_StuExamNumber = cf.InitString(GridView1.Rows[i].Cells[4].Text);     //考号
                        string table_IDCard = cf.InitString(GridView1.Rows[i].Cells[5].Text);     //身份证
                        string table_StuSex = cf.InitString(GridView1.Rows[i].Cells[6].Text);     //性別，男、女  

                        if (table_UserID == "")
                        {
                            flg = false;
                            msg = "序号[" + table_no + "]的账号不能为空";
                            break;
                        }
                        else if (table_UserID.Length > 20)
                        {
                            flg = false;
                            msg = "序号[" + table_no + "]的账号不得大于20字";
                            break;
                        }
                        // Compares row i only with later rows, so each pair is checked once. For 3
                        // rows the pairs are (0,1), (0,2) and (1,2). Duplicates are checked before
                        // the empty-field checks below. For example, two rows that both have an
                        // empty 学号 are reported as duplicates, not as empty.
                        for (int j = i + 1; j < GridView1.Rows.Count; j++)
                        {
                            if (table_UserID.Equals(cf.InitString(GridView1.Rows[j].Cells[1].Text)))
                            {
                                flg = false;
                                msg = "序号[" + table_no + "]的账号和序号[" + GridView1.Rows[j].Cells[0].Text + "]重复";
                                // This break leaves only the inner loop. The flg checks below are
                                // then skipped, and the check at the end of the outer loop stops
                                // it.
                                break;
                            }
                            else if (flg && table_StuNumber.Equals(cf.InitString(GridView1.Rows[j].Cells[3].Text)))
                            {
                                flg = false;
                                msg = "序号[" + table_no + "]的学号和序号[" + GridView1.Rows[j].Cells[0].Text + "]重复";
                                break;
                            }
                            else if (flg && table_StuExamNumber.Equals(cf.InitString(GridView1.Rows[j].Cells[4].Text)))
                            {
                                flg = false;
                                msg = "序号[" + table_no + "]的考号和序号[" + GridView1.Rows[j].Cells[0].Text + "]重复";
                                break;
                            }
                            else if (flg && table_IDCard.Equals(cf.InitString(GridView1.Rows[j].Cells[5].Text)))
                            {
                                flg = false;
                                msg = "序号[" + table_no + "]的身份证号和序号[" + GridView1.Rows[j].Cells[0].Text + "]重复";
                                break;
                            }
                        }

                        // The field checks run in a fixed order: name, student number, exam
                        // number, ID card, sex. Each text field must be non-empty and at most 20
                        // characters.
                        if (flg)
                        {
                            if (table_StuName == "")
                            {
                                flg = false;
                                msg = "序号[" + table_no + "]的姓名不能为空";
                                break;
                            }
                            else if (table_StuName.Length > 20)
                            {
                                flg = false;
                                msg = "序号[" + table_no + "]的姓名不得大于20字";
                                break;
                            }
                        }
                        if (flg)
                        {
                            if (table_StuNumber == "")
                            {
                                flg = false;
                                msg = "序号[" + table_no + "]的学号不能为空";
                                break;
                            }
                            else if (table_StuNumber.Length > 20)
                            {
                                flg = false;
                                msg = "序号[" + table_no + "]的学号不得大于20字";
                                break;
                            }
                        }
                        if (flg)
                        {
                            if (table_StuExamNumber == "")
                            {
                                flg = false;
                                msg = "序号[" + table_no + "]的考号不能为空";
                                break;
                            }
                            else if (table_StuExamNumber.Length > 20)
                            {
                                flg = false;
                                msg = "序号[" + table_no + "]的考号不得大于20字";
                                break;
                            }
                        }
                        if (flg)
                        {
                            if (table_IDCard == "")
                            {
                                flg = false;
                                msg = "序号[" + table_no + "]的身份证号不能为空";
                                break;
                            }
                            else if (table_IDCard.Length > 20)
                            {
                                flg = false;
                                msg = "序号[" + table_no + "]的身份证号不得大于20字";
                                break;
                            }
                        }
                        // Sex is only required to be non-empty here; its value is turned into the
                        // stored code by at.TranSexID when the row is inserted.
                        if (flg && table_StuSex == "")
                        {
                            flg = false;
                            msg = "序号[" + table_no + "]的性别不能为空";
                            break;
                        }

                        // Runs after all in-file checks for this row pass. It sends one query per
                        // field against Student, so a clean file of n rows costs up to 4n lookups.
                        if (flg && db.IsExistInTable("select top 1 ID from Student where UserID='" + SqlText(table_UserID) + "' "))
                        {
                            flg = false;
                            msg = "序号[" + table_no + "]的账号已存在数据库";
                            break;
                        }
                        if (flg && db.IsExistInTable("select top 1 ID from Student where StuNumber='" + SqlText(table_StuNumber) + "' "))
                        {
                            flg = false;
                            msg = "序号[" + table_no + "]的学号已存在数据库";
                            break;
                        }
                        if (flg && db.IsExistInTable("select top 1 ID from Student where StuExamNumber='" + SqlText(table_StuExamNumber) + "' "))
                        {
                            flg = false;
                            msg = "序号[" + table_no + "]的考号已存在数据库";
                            break;
                        }
                        if (flg && db.IsExistInTable("select top 1 ID from Student where IDCard='" + SqlText(table_IDCard) + "' "))
                        {
                            flg = false;
                            msg = "序号[" + table_no + "]的身份证号已存在数据库";
                            break;
                        }

                        // Stops the outer loop once any check above has failed for this row.
                        if (!flg)
                        {
                            break;
                        }
                    }
                }
                // Insert loop, reached only after every row passed. Each cell is read again from
                // the grid rather than reused from the check loop.
                if (flg)
                {
                    foreach (GridViewRow gvr in GridView1.Rows)
                    {
                        string table_no = gvr.Cells[0].Text;  //序号
                        string table_UserID = cf.InitString(gvr.Cells[1].Text);    //账号
                        string table_StuName = cf.InitString(gvr.Cells[2].Text);   //姓名
                        string table_StuNumber = cf.InitString(gvr.Cells[3].Text);     //学号
                        string table_StuExamNumber = cf.InitString(gvr.Cells[4].Text);     //考号
                        string table_IDCard = cf.InitString(gvr.Cells[5].Text);     //身份证
                        string table_StuSex = cf.InitString(gvr.Cells[6].Text);     //性別，男、女        

                        try
                        {
                            StringBuilder sql = new StringBuilder();
                            sql.Append(" insert into Student(ID,UserID,StuName,StuSex,IDCard, ");
                            sql.Append(" Password,SchAreaID,GroupID,ClassID,State,StuNumber,StuExamNumber) ");
                            // Each row gets a fresh ID from at.AutoNewStrID().
                            sql.AppendFormat(" values('{0}',", at.AutoNewStrID());
                            sql.AppendFormat(" '{0}',", SqlText(table_UserID));
                            sql.AppendFormat(" '{0}',", SqlText(table_StuName));
                            // The converted sex value goes into the SQL without quotes, unlike the
                            // text columns around it.
                            sql.AppendFormat(" {0},", at.TranSexID(table_StuSex));
                            sql.AppendFormat(" '{0}', ", SqlText(table_IDCard));
                            // The initial password is the md5 of the account itself, computed with
                            // argument 32.
                            sql.AppendFormat(" '{0}', ", cf.md5(table_UserID, 32));
                            sql.AppendFormat(" '{0}', ", SchAreaID);
                            sql.AppendFormat(" '{0}', ", GroupID);
                            // New students are stored with State 'Y', the same flag the dashboard
                            // counts and the lists filter on.
                            sql.AppendFormat(" '{0}','Y', ", ClassID);
                            sql.AppendFormat(" '{0}','{1}') ", SqlText(table_StuNumber), SqlText(table_StuExamNumber));
                            db.ExcuteCommandSql(sql.ToString());
                        }
                        catch (Exception ex)
                        {
                            flg = false;
                            msg = "保存到序号[" + table_no + "]出错," + ex.Message;
                            break;
                        }
                    }
                }
            }
            else if (Rbt2.Checked)
            {
                // Teacher rows need no list selections. The account is the only field checked for
                // duplicates, both within the file and against Teacher.
                for (int i = 0; i < GridView1.Rows.Count; i++)
                {
                    //上传数据检查
                    string table_no = GridView1.Rows[i].Cells[0].Text;  //序号
                    string table_UserID = cf.InitString(GridView1.Rows[i].Cells[1].Text);    //账号
                    string table_TeaName = cf.InitString(GridView1.Rows[i].Cells[2].Text);   //姓名
                    string table_Password = cf.InitString(GridView1.Rows[i].Cells[3].Text);     //密碼
                    string table_IDCard = cf.InitString(GridView1.Rows[i].Cells[4].Text);     //身份证  

                    if (table_UserID == "")
                    {
                        flg = false;
                        msg = "序号[" + table_no + "]的账号不能为空";
                        break;
                    }
                    else if (table_UserID.Length > 20)
                    {
                        flg = false;
                        msg = "序号[" + table_no + "]的账号不得大于20字";
                        break;
                    }
                    // Pairwise check of later rows, as in student mode, but only on the account
                    // column.
                    for (int j = i + 1; j < GridView1.Rows.Count; j++)
                    {
                        if (table_UserID.Equals(cf.InitString(GridView1.Rows[j].Cells[1].Text)))
                        {
                            flg = false;
                            msg = "序号[" + table_no + "]的账号和序号[" + GridView1.Rows[j].Cells[0].Text + "]重复";
                            break;
                        }
                    }

                    if (flg)
                    {
                        if (table_TeaName == "")
                        {
                            flg = false;
                            msg = "序号[" + table_no + "]的姓名不能为空";
                            break;
                        }
                        else if (table_TeaName.Length > 20)
                        {
                            flg = false;
                            msg = "序号[" + table_no + "]的姓名不得大于20字";
                            break;
                        }
                    }
                    if (flg)
                    {
                        if (table_Password == "")
                        {
                            flg = false;
                            msg = "序号[" + table_no + "]的密码不能为空";
                            break;
                        }
                        else if (table_Password.Length > 30)
                        {
                            flg = false;
                            msg = "序号[" + table_no + "]的密码不得大于30字";
                            break;
                        }
                    }
                    if (flg)
                    {
                        if (table_IDCard == "")
                        {
                            flg = false;
                            msg = "序号[" + table_no + "]的身份证号不能为空";
                            break;
                        }
                        else if (table_IDCard.Length > 20)
                        {
                            flg = false;
                            msg = "序号[" + table_no + "]的身份证号不得大于20字";
                            break;
                        }
                    }
                    // Skipped when an earlier check on this row failed, so no lookup is made for a
                    // row already rejected.
                    if (flg && db.IsExistInTable("select top 1 ID from Teacher where UserID='" + SqlText(table_UserID) + "' "))
                    {
                        flg = false;
                        msg = "序号[" + table_no + "]的账号已存在数据库";
                        break;
                    }

                    if (!flg)
                    {
                        break;
                    }
                }
                if (flg)
                {
                    foreach (GridViewRow gvr in GridView1.Rows)
                    {
                        string table_no = gvr.Cells[0].Text;  //序号
                        string table_UserID = cf.InitString(gvr.Cells[1].Text);    //账号
                        string table_TeaName = cf.InitString(gvr.Cells[2].Text);   //姓名
                        // The saved password is the HtmlDecode of the raw cell text, not
                        // cf.InitString as in the check loop. The value hashed below is that
                        // decoded text.
                        string table_Password = HttpUtility.HtmlDecode(gvr.Cells[3].Text);     //密碼
                        string table_IDCard = cf.InitString(gvr.Cells[4].Text);     //身份证       

                        try
                        {
                            StringBuilder sql = new StringBuilder();
                            sql.Append(" insert into Teacher(ID,UserID,TeaName,Password,IDCard,State) ");
                            sql.AppendFormat(" values('{0}',", at.AutoNewStrID());
                            sql.AppendFormat(" '{0}',", SqlText(table_UserID));
                            sql.AppendFormat(" '{0}',", SqlText(table_TeaName));
                            // Only the md5 of the file's password is stored, never the plain text.
                            sql.AppendFormat(" '{0}',", cf.md5(table_Password, 32));
                            sql.AppendFormat(" '{0}',", SqlText(table_IDCard));
                            sql.Append(" 'Y') ");
                            db.ExcuteCommandSql(sql.ToString());
                        }
                        catch (Exception ex)
                        {
                            flg = false;
                            msg = "保存到序号[" + table_no + "]出错," + ex.Message;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Reached when neither radio button is checked at save time.
                flg = false;
                msg = "未知类别的数据,无法保存,请返回重新操作";
            }
            
            if (flg)
            {
                LabMsg.Text = "所有资料保存成功";
                GridView1.DataBind();
                // Hiding the button after a full save keeps the same grid from being submitted
                // again from this page.
                btnSave.Visible = false;
            }
            else
            {
                LabMsg.Text = msg;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
            // Reapplies the custom header after every save attempt, success or failure, because
            // this postback rebuilt the header without it.
            ReflashGV(ViewState["celltext"].ToString());
        }
    }
}
