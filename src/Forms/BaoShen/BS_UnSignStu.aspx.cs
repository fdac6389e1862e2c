/*
 * Admin page for course blocks on students. Each BS_UnSignStu row ties a student to one course,
 * or, with SubNameID '0', to all courses. The list view can be filtered by part of a student's
 * UserID and allows editing only the comment or deleting a row. To add, a name search fills the
 * student list, then BT_Add_Click lets a student hold either one all-courses row or distinct
 * single-course rows, not both, before inserting.
 */
namespace Galsalor
{
    using System;
    using System.Data;
    using System.Text;
    using System.Web.UI;
    using App_Code;
    using System.Web.UI.WebControls;

    public partial class BS_UnSignStu : Page
    {
        ClassDatabase db = new ClassDatabase();
        CheckFunction cf = new CheckFunction();
        AccessRight ar = new AccessRight();
        AutoTransfer at = new AutoTransfer();

        /// <summary>
        /// ar.AdminRight runs on every request; the data is bound and the list panel shown only on
        /// the first request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            ar.AdminRight();
            if (Page.IsPostBack == false)
            {
                ShowData();
                PanelData.Visible = true;
                PanelAdd.Visible = false;
            }
        }

        /// <summary>
        /// ShowData reads TxtSearchUser itself, so a search is just a rebind.
        /// </summary>
        protected void BtSearch_Click(object sender, EventArgs e)
        {
            ShowData();
        }

        /// <summary>
        /// Builds one of two queries that differ only in the UserID filter, adds a
        /// shortened-comment column, then binds with the configured page size. An exception shows
        /// its message and queues ChangeMsgClass('Danger').
        /// </summary>
        protected void ShowData()
        {
            try
            {
                String myCheckInfo = TxtSearchUser.Text;
                myCheckInfo = cf.InitString(myCheckInfo);
                //显示基础资料
                StringBuilder sb = new StringBuilder();
                if (myCheckInfo == "")
                {
                    sb.Append(" select u.ID,u.Comment,s.UserID,s.StuName,bc.ClassName,bc.GradeID,s.StuNumber, ");
                    // A SubNameID of '0' matches no course row, so the case expression swaps its
                    // null course name for the all-courses label.
                    sb.Append(" case when u.SubNameID='0' then '*禁选所有课程*' else bs.SubName end SubName ");
                    sb.Append(" from BS_UnSignStu u ");
                    // The inner joins drop block rows whose student, or that student's class,
                    // cannot be found; the left join keeps '0' rows that have no course.
                    sb.Append(" inner join Student s on u.StudentID=s.ID ");
                    sb.Append(" inner join BS_Class bc on s.ClassID=bc.ID ");
                    sb.Append(" left join BS_SubName bs on u.SubNameID=bs.ID ");
                    sb.Append(" order by u.ID ");
                }
                else
                {
                    sb.Clear();
                    sb.Append(" select u.ID,u.Comment,s.UserID,s.StuName,bc.ClassName,bc.GradeID,s.StuNumber, ");
                    sb.Append(" case when u.SubNameID='0' then '*禁选所有课程*' else bs.SubName end SubName ");
                    sb.Append(" from BS_UnSignStu u ");
                    sb.Append(" inner join Student s on u.StudentID=s.ID ");
                    sb.Append(" inner join BS_Class bc on s.ClassID=bc.ID ");
                    sb.Append(" left join BS_SubName bs on u.SubNameID=bs.ID ");
                    // The processed search text is placed inside like '%...%', so "12" matches any
                    // UserID containing 12.
                    sb.AppendFormat(" where s.UserID like '%{0}%' order by u.ID ", myCheckInfo);
                }
                DataTable dt = db.SqlDataTable(sb.ToString());
                if (dt.Rows.Count > 0)
                {
                    dt.Columns.Add("ShortComment", typeof(string));
                    foreach (DataRow dr in dt.Rows)
                    {
                        // dr[1] is Comment by its position in the select list. A 15-character
                        // comment shows its first 10 characters plus "…".
                        if (dr[1].ToString().Length > 10)
                        {
                            dr["ShortComment"] = dr[1].ToString().Substring(0, 10) + "…";
                        }
                        else
                        {
                            dr["ShortComment"] = dr[1].ToString();
                        }
                    }
                    dt = dt.DefaultView.ToTable();
                    GridView1.PageSize = ar.GridViewPageSize();
                    GridView1.DataSource = dt;
                    GridView1.DataBind();
                    LabMsg.Text = "当前共有资料数：" + dt.Rows.Count;
                }
                else
                {
                    GridView1.DataBind();
                    LabMsg.Text = "当前无资料，请添加";
                }
            }
            catch (Exception ee)
            {
                LabMsg.Text = ee.Message;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        /// <summary>
        /// Saves only the comment. StuInfo joins the text of cells 0 and 1 for the result message.
        /// An empty comment is stored as a single space, and more than 200 characters after
        /// cf.InitString is refused.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            string ID = GridView1.DataKeys[e.RowIndex].Value.ToString();
            string StuInfo = row.Cells[0].Text + "-" + row.Cells[1].Text;
            string Mycomment = ((TextBox)row.FindControl("TxtComment")).Text.Trim();

            bool ifRunEditSql = true;
            string EditSqlMsg = "";
            //检查备注
            Mycomment = cf.InitString(Mycomment);
            if (Mycomment == "")
            {
                Mycomment = " ";
            }
            else if (Mycomment.Length > 200)
            {
                ifRunEditSql = false;
                EditSqlMsg = "备注不得大于200字";
            }
            if (ifRunEditSql)
            {
                try
                {
                    String sqlString = " update BS_UnSignStu set Comment='" + Mycomment + "' where ID='" + ID + "' ";
                    db.ExcuteCommandSql(sqlString);
                    // Edit mode is cleared before the rebind. The message is set after ShowData,
                    // because ShowData replaces LabMsg with the count.
                    GridView1.EditIndex = -1;
                    ShowData();
                    LabMsg.Text = "编辑禁选资料成功[" + StuInfo + "]";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "编辑禁选资料失败[" + StuInfo + "]" + ex.Message;
                    Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }

            }
            else
            {
                LabMsg.Text = EditSqlMsg;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        /// <summary>
        /// The row shows its edit template only after the rebind.
        /// </summary>
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            ShowData();
        }

        /// <summary>
        /// StyleAdd hides the list's search box while the add panel is open; StyleList shows it and
        /// BtMenuAdd again.
        /// </summary>
        protected void StyleAdd()
        {
            TxtSearchUser.Visible = false;
        }

        protected void StyleList()
        {
            BtMenuAdd.Visible = true;
            TxtSearchUser.Visible = true;
        }

        /// <summary>
        /// Only read-mode rows get the confirm prompt on the link in cell 7, built from the text of
        /// cells 0 and 1.
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if ((e.Row.RowState == DataControlRowState.Normal) || (e.Row.RowState == DataControlRowState.Alternate))
                {
                    ((LinkButton)e.Row.Cells[7].Controls[0]).Attributes.Add("onclick", "javascript:return confirm('你确认要删除禁选资料\"" + e.Row.Cells[0].Text + "-" + e.Row.Cells[1].Text + "\"吗?')");
                }
            }
        }

        /// <summary>
        /// Cell 1's text is read before ShowData because the rebind replaces the grid rows. Any
        /// exception gives the failure message.
        /// </summary>
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            String ID = GridView1.DataKeys[e.RowIndex].Value.ToString();
            try
            {
                String sqlString = " delete from BS_UnSignStu where ID='" + ID + "' ";
                db.ExcuteCommandSql(sqlString);
                String StuInfo = GridView1.Rows[e.RowIndex].Cells[1].Text;
                GridView1.EditIndex = -1;
                ShowData();
                LabMsg.Text = "刪除一个禁选资料成功[" + StuInfo + "]";

            }
            catch
            {
                LabMsg.Text = "刪除一个禁选资料失败[" + GridView1.Rows[e.RowIndex].Cells[1].Text + "]";
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "",
                        "ChangeMsgClass('Danger')", true);
            }
        }

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            ShowData();
        }

        /// <summary>
        /// The new page index takes effect only through the rebind.
        /// </summary>
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            GridView1.PageIndex = e.NewPageIndex;
            ShowData();
        }

        /// <summary>
        /// Binds only the active courses; the student list stays empty until a name search fills
        /// it.
        /// </summary>
        protected void BtMenuAdd_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = true;
            PanelData.Visible = false;
            db.BindDDLList(DDLSubName_Add, "N", "BS_SubName", "ID", "SubName", "State='Y'", "ID");
            StyleAdd();
        }

        protected void BtMenuList_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = false;
            PanelData.Visible = true;
            ShowData();
            StyleList();
        }


        /// <summary>
        /// Checks the student, then the course rules, then the comment. The first failure stops
        /// later checks and its message is shown; otherwise one row is inserted with an ID from
        /// at.AutoNewStrID.
        /// </summary>
        protected void BT_Add_Click(object sender, EventArgs e)
        {
            bool ifRunSql = true;
            String msgInfo = "";
            String myStuID = DDLStuName_Add.SelectedValue;
            String myStuName = "";
            // Text on a DropDownList returns the selected value, so this holds a course ID.
            String mySubNameID = DDLSubName_Add.Text;
            bool mySubNameAll = ChkSub.Checked;
            String myComment = TxtComment_Add.Text;
            myComment = cf.InitString(myComment);
            if (myStuID == "")
            {
                ifRunSql = false;
                msgInfo = "请选择一位学生";
            }
            else
            {
                myStuName = DDLStuName_Add.SelectedItem.Text;
            }
            if (ifRunSql)
            {
                //全部课程处理
                if (mySubNameAll)
                {
                    mySubNameID = "0";
                    //仅判断是否记录了全部课程，如果已记录，提示重复
                    if (db.IsExistInTable("select top 1 id from BS_UnSignStu where StudentID='" + myStuID + "' and SubNameID='0' "))
                    {
                        ifRunSql = false;
                        msgInfo = "学生[" + myStuName + "]已禁选全部课程，不允許重复";
                    }
                    //如果记录了单科禁选，提示需先解除单科限制
                    else if (db.IsExistInTable("select top 1 id from BS_UnSignStu where StudentID='" + myStuID + "' "))
                    {
                        ifRunSql = false;
                        msgInfo = "学生[" + myStuName + "]已有禁选课程，请先取消禁选课程再设置禁选所有";
                    }
                }
                else if (mySubNameID == "")
                {
                    ifRunSql = false;
                    msgInfo = "请选择一个课程";
                }
                else if (db.IsExistInTable("select top 1 id from BS_UnSignStu where StudentID='" + myStuID + "' and SubNameID='" + mySubNameID + "' "))
                {
                    ifRunSql = false;
                    msgInfo = "学生[" + myStuName + "]已有该门课程的禁选记录，不允許重复";
                }
                else if (db.IsExistInTable("select top 1 id from BS_UnSignStu where StudentID='" + myStuID + "' and SubNameID='0' "))
                {
                    ifRunSql = false;
                    msgInfo = "学生[" + myStuName + "]已禁选全部课程，不需要单独设置课程";
                }
            }
            if (ifRunSql)
            {
                // An empty comment is stored as a single space; over 200 characters is refused.
                if (myComment == "")
                {
                    myComment = " ";
                }
                else if (myComment.Length > 200)
                {
                    ifRunSql = false;
                    msgInfo = "备注不得大于200字";
                }
            }
            if (ifRunSql)
            {
                try
                {
                    //资料入库
                    var sqlString = " insert into BS_UnSignStu (ID,StudentID,SubNameID,Comment) ";
                    sqlString += " values('" + at.AutoNewStrID() + "','" + myStuID + "','" + mySubNameID + "','" + myComment + "') ";
                    db.ExcuteCommandSql(sqlString);
                    LabMsg.Text = "添加禁选学生成功[" + myStuName + "]";
                    TxtComment_Add.Text = "";
                    // DDLStuName_Add keeps its found items, so the same student can get further
                    // blocks without searching again.
                    TxtSearch.Text = "";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "添加禁选学生失败[" + myStuName + "]" + ex.Message;
                    Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "",
                            "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = msgInfo;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "",
                        "ChangeMsgClass('Danger')", true);
            }
        }

        /// <summary>
        /// Fills DDLStuName_Add with at most 100 active students whose name contains the text, each
        /// shown as UserID-StuName with ID as its value. An empty box or no match shows an error
        /// message.
        /// </summary>
        protected void BT_FindTea_Click(object sender, EventArgs e)
        {
            bool ifRunSql = true;
            String msgInfo = "";
            String myInputName = TxtSearch.Text;
            myInputName = cf.InitString(myInputName);
            if (myInputName == "")
            {
                ifRunSql = false;
                msgInfo = "请输入查询学生姓名";
            }
            else
            {
                //初始化DDLStuName_Add
                db.BindDDLBySql(DDLStuName_Add, "N", "ID", "StuName", "select top 100 ID,(UserID +'-'+ StuName) as StuName from Student where StuName like '%" + myInputName + "%' and State='Y'");
                if (DDLStuName_Add.Items.Count <= 0)
                {
                    DDLStuName_Add.Items.Clear();
                    ifRunSql = false;
                    msgInfo = "不存在学生姓名[" + myInputName + "]";
                }
            }
            if (!ifRunSql)
            {
                LabMsg.Text = msgInfo;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "",
                        "ChangeMsgClass('Danger')", true);
            }
        }

        /// <summary>
        /// The course list is hidden while all courses is checked, because BT_Add_Click then stores
        /// '0' and ignores the list.
        /// </summary>
        protected void ChkSub_CheckedChanged(object sender, EventArgs e)
        {
            if (ChkSub.Checked)
            {
                DDLSubName_Add.Visible = false;
            }
            else
            {
                DDLSubName_Add.Visible = true;
            }
        }
    }
}
