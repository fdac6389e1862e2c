/*
 * Admin page for head-teacher assignments. Each BS_Teacher row links a teacher to a class, and the
 * list joins in the teacher, class and grade names for a paged GridView that supports in-row edit
 * and delete. ShowData rebuilds the grid from a fresh query and is called after every change of
 * edit index, page index or panel, because the grid is bound only on first load and in these
 * handlers. Adding works in steps: a name search fills the teacher list, the grade list drives the
 * class list, then BT_Add_Click checks the inputs in a fixed order and inserts.
 */
namespace Galsalor
{
    using System;
    using System.Data;
    using System.Text;
    using System.Web.UI;
    using App_Code;
    using System.Web.UI.WebControls;

    public partial class BS_Teacher : Page
    {
        /// <summary>
        /// These helpers are created per page object, so each request gets its own set; every
        /// lookup, binding and write below goes through them.
        /// </summary>
        ClassDatabase db = new ClassDatabase();
        CheckFunction cf = new CheckFunction();
        AccessRight ar = new AccessRight();
        AutoTransfer at = new AutoTransfer();

        /// <summary>
        /// ar.AdminRight runs on every request, postbacks included, before any data work. The grid
        /// is bound and the list panel shown only on the first request; postbacks rely on view
        /// state plus the handlers that call ShowData.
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
        /// Rebuilds the grid from the database. It adds a display-only ShortComment column, sets
        /// the page size and shows a row count, or an empty-state message when there are no rows.
        /// </summary>
        protected void ShowData()
        {
            try
            {
                //显示基础资料
                StringBuilder sb = new StringBuilder();
                // The left joins keep assignment rows whose teacher, class or grade no longer
                // matches, with nulls in those columns. The aliases CID and GID are read back in
                // RowDataBound to preselect the edit dropdowns.
                sb.Append(" select BT.ID,BT.State,BT.Comment,T.ID as TID,T.TeaName,BC.ID as CID,BC.ClassName,BG.ID as GID,BG.GradeName ");
                sb.Append(" from BS_Teacher BT ");
                sb.Append(" left join Teacher T on BT.TeacherID=T.ID ");
                sb.Append(" left join BS_Class BC on BT.ClassID=BC.ID ");
                sb.Append(" left join BS_Grade BG on BG.ID=BC.GradeID ");
                sb.Append(" order by BT.ID ");
                DataTable dt = db.SqlDataTable(sb.ToString());
                if (dt.Rows.Count > 0)
                {
                    dt.Columns.Add("ShortComment", typeof(string));
                    foreach (DataRow dr in dt.Rows)
                    {
                        // dr[2] is Comment by its position in the select list, so reordering the
                        // selected columns changes which field gets shortened. A 15-character
                        // comment becomes its first 10 characters plus "…"; a 10-character one is
                        // copied as is.
                        if (dr[2].ToString().Length > 10)
                        {
                            dr["ShortComment"] = dr[2].ToString().Substring(0, 10) + "…";
                        }
                        else
                        {
                            dr["ShortComment"] = dr[2].ToString();
                        }
                    }
                    // No sort or filter is set on the default view, so the copied table keeps the
                    // query's ID order.
                    dt = dt.DefaultView.ToTable();
                    // The page size is taken from ar.GridViewPageSize on every bind.
                    GridView1.PageSize = ar.GridViewPageSize();
                    GridView1.DataSource = dt;
                    GridView1.DataBind();
                    // The count covers all rows returned, not just the rows on the current page.
                    LabMsg.Text = "当前共有资料数：" + dt.Rows.Count;
                }
                else
                {
                    // DataSource is not set in this branch, so the bind produces an empty grid.
                    GridView1.DataBind();
                    LabMsg.Text = "当前无资料，请添加";
                }
            }
            catch (Exception ee)
            {
                // The exception message replaces the status text, and ChangeMsgClass('Danger') is
                // queued to run in the browser after the page loads.
                LabMsg.Text = ee.Message;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        /// <summary>
        /// Saves an in-row edit. The checks run in this order: class chosen, no duplicate
        /// teacher-class pair, state Y or N, comment length. Once one fails the later ones are
        /// skipped, so the first failure's message is the one shown.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            // The row's key comes from DataKeys, not from a visible cell.
            string ID = GridView1.DataKeys[e.RowIndex].Value.ToString();
            string TeaID = ((Label)row.FindControl("LabTID")).Text;
            string TeaName = ((Label)row.FindControl("LabTeaName")).Text;
            string ClassID = ((DropDownList)row.FindControl("DDLClassName")).SelectedValue;
            string State = ((DropDownList)row.FindControl("DDLState")).SelectedValue;
            string GradeID = ((DropDownList)row.FindControl("DDLGradeName")).SelectedValue;
            string Mycomment = ((TextBox)row.FindControl("TxtComment")).Text.Trim();

            bool ifRunEditSql = true;
            string EditSqlMsg = "";
            //检查备注
            Mycomment = cf.InitString(Mycomment);
            if (ClassID == "")
            {
                ifRunEditSql = false;
                EditSqlMsg = "请选择班级";
            }
            //检查是否重复
            else if (db.IsExistInTable("select top 1 id from BS_Teacher where ID<>'" + ID + "' and TeacherID='" + TeaID + "' and ClassID=" + ClassID + " "))
            {
                ifRunEditSql = false;
                EditSqlMsg = "该班级下班主任[" + TeaName + "]重复，编辑失败";
            }
            if (ifRunEditSql)
            {
                if ((State != "Y") && (State != "N"))
                {
                    ifRunEditSql = false;
                    EditSqlMsg = "状态值设定错误";
                }
            }
            if (ifRunEditSql)
            {
                // An empty comment is stored as a single space. The 200-character limit is counted
                // after cf.InitString has processed the text.
                if (Mycomment == "")
                {
                    Mycomment = " ";
                }
                else if (Mycomment.Length > 200)
                {
                    ifRunEditSql = false;
                    EditSqlMsg = "备注不得大于200字";
                }
            }
            if (ifRunEditSql)
            {
                try
                {
                    String sqlString = " update BS_Teacher set ClassID='" + ClassID + "',State='" + State + "',Comment='" + Mycomment + "' where ID='" + ID + "' ";
                    db.ExcuteCommandSql(sqlString);
                    // Clearing EditIndex before the rebind makes the saved row render in read mode
                    // again.
                    GridView1.EditIndex = -1;
                    ShowData();
                    // This is set after ShowData because ShowData overwrites LabMsg with the row
                    // count.
                    LabMsg.Text = "编辑班主任成功[" + TeaName + "]";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "编辑班主任失败[" + TeaName + "]" + ex.Message;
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
        /// Setting EditIndex and then rebinding makes the chosen row render with its edit template;
        /// without the rebind the grid keeps its previous rows.
        /// </summary>
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            ShowData();
        }

        /// <summary>
        /// For rows in Normal or Alternate state, adds a confirm prompt to the link in cell 7 using
        /// the JavaScript-encoded teacher name. Edit-mode rows have a different RowState and get no
        /// prompt. For rows that contain the dropdowns, it binds the active grades and the classes
        /// of the row's grade, then preselects the row's own GID and CID.
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if ((e.Row.RowState == DataControlRowState.Normal) || (e.Row.RowState == DataControlRowState.Alternate))
                {
                    ((LinkButton)e.Row.Cells[7].Controls[0]).Attributes.Add("onclick", "javascript:return confirm('你确认要删除班主任\"" + System.Web.HttpUtility.JavaScriptStringEncode(((Label)e.Row.Cells[1].FindControl("LabTeaName")).Text) + "\"吗?')");
                }

                DropDownList DDLGradeName = (DropDownList)e.Row.FindControl("DDLGradeName");
                if (DDLGradeName != null)
                {
                    db.BindDDLList(DDLGradeName, "N", "BS_Grade", "ID", "GradeName", "State='Y'", "ID");
                    if (DDLGradeName != null)
                    {
                        //查找得到当前绑定记录GradeID 在下拉菜单中的位置
                        DataRowView drv = (DataRowView)e.Row.DataItem;
                        String GradeID = (drv["GID"]).ToString();
                        ListItem myItem = DDLGradeName.Items.FindByValue(GradeID);
                        //如果找得到,设置SelectedIndex 为找到的ListItem的序号
                        if (myItem != null)
                        {
                            // Clearing the selection first matters because a DropDownList with two
                            // selected items throws at render time. If the row's GID is not among
                            // the active grades, the default selection from binding stays.
                            DDLGradeName.SelectedIndex = -1;
                            myItem.Selected = true;
                        }
                    }
                }

                DropDownList DDLClassName = (DropDownList)e.Row.FindControl("DDLClassName");
                if (DDLClassName != null)
                {
                    DataRowView drv = (DataRowView)e.Row.DataItem;
                    String GradeID = (drv["GID"]).ToString();
                    // The class list is filtered by the row's stored grade, so it matches the
                    // preselected grade and not any later choice;
                    // DDLGradeName_SelectedIndexChanged rebinds it when the grade changes.
                    db.BindDDLList(DDLClassName, "N", "BS_Class", "ID", "ClassName", "GradeID='" + GradeID + "' and State='Y'", "ID");
                    if (DDLClassName != null)
                    {
                        //查找得到当前绑定记录ClassID 在下拉菜单中的位置
                        String ClsID = (drv["CID"]).ToString();
                        ListItem myItem = DDLClassName.Items.FindByValue(ClsID);
                        //如果找得到,设置SelectedIndex 为找到的ListItem的序号
                        if (myItem != null)
                        {
                            DDLClassName.SelectedIndex = -1;
                            myItem.Selected = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The teacher name is read from the row after the delete but before ShowData, because
        /// rebinding replaces GridView1.Rows. Any exception, including one from the delete itself,
        /// leads to the failure message.
        /// </summary>
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            String ID = GridView1.DataKeys[e.RowIndex].Value.ToString();
            try
            {
                String sqlString = " delete from BS_Teacher where ID='" + ID + "' ";
                db.ExcuteCommandSql(sqlString);
                String TeaName = GridView1.Rows[e.RowIndex].Cells[1].Text;
                GridView1.EditIndex = -1;
                ShowData();
                LabMsg.Text = "刪除一个班主任成功[" + TeaName + "]";

            }
            catch
            {
                LabMsg.Text = "刪除一个班主任失败[" + GridView1.Rows[e.RowIndex].Cells[1].Text + "]";
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "",
                        "ChangeMsgClass('Danger')", true);
            }
        }

        /// <summary>
        /// Leaves edit mode and rebinds without saving anything.
        /// </summary>
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            ShowData();
        }

        /// <summary>
        /// The new page index only takes effect through the rebind that follows.
        /// </summary>
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            GridView1.PageIndex = e.NewPageIndex;
            ShowData();
        }

        /// <summary>
        /// The grade list must be bound first, because the class list is filtered by its
        /// SelectedValue. The grid is not rebound while the add panel is showing.
        /// </summary>
        protected void BtMenuAdd_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = true;
            PanelData.Visible = false;
            db.BindDDLList(DDLGradeName_Add, "N", "BS_Grade", "ID", "GradeName", "State='Y'", "ID");
            db.BindDDLList(DDLClassName_Add, "N", "BS_Class", "ID", "ClassName", "GradeID='" + DDLGradeName_Add.SelectedValue + "' and State='Y'", "ID");
        }

        /// <summary>
        /// Rebinds on return so that rows added in the add panel appear.
        /// </summary>
        protected void BtMenuList_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = false;
            PanelData.Visible = true;
            ShowData();
        }


        /// <summary>
        /// Validates the add form, then inserts one row with an ID from at.AutoNewStrID. On success
        /// it clears the comment and search boxes but does not rebind the hidden grid.
        /// </summary>
        protected void BT_Add_Click(object sender, EventArgs e)
        {
            bool ifRunSql = true;
            String msgInfo = "";
            String myTeaID = DDLTeaName_Add.SelectedValue;
            String myTeaName = "";
            // Text on a DropDownList returns its selected value, so these hold IDs and state
            // codes, not display text.
            String myGradeID = DDLGradeName_Add.Text;
            String myClassID = DDLClassName_Add.Text;
            String myState = DDLState_Add.Text;
            String myComment = TxtComment_Add.Text;
            myComment = cf.InitString(myComment);
            // With an empty teacher list SelectedValue is "" and SelectedItem is null, so the name
            // is read only after this check.
            if (myTeaID == "")
            {
                ifRunSql = false;
                msgInfo = "请选择一位老师";
            }
            else
            {
                myTeaName = DDLTeaName_Add.SelectedItem.Text;
            }
            if (ifRunSql)
            {
                if (myClassID == "")
                {
                    ifRunSql = false;
                    msgInfo = "请选择一个班级";
                }
                else if (db.IsExistInTable("select top 1 id from BS_Teacher where TeacherID='" + myTeaID + "' and ClassID='" + myClassID + "' "))
                {
                    ifRunSql = false;
                    msgInfo = "老师[" + myTeaName + "]已是当前班级班主任，不允許重复";
                }
            }
            if (ifRunSql)
            {
                if ((myState != "Y") && (myState != "N"))
                {
                    ifRunSql = false;
                    msgInfo = "状态值设定错误";
                }
            }
            if (ifRunSql)
            {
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
                    var sqlString = " insert into BS_Teacher (ID,TeacherID,ClassID,State,Comment) ";
                    sqlString += " values('" + at.AutoNewStrID() + "','" + myTeaID + "','" + myClassID + "','" + myState + "','" + myComment + "') ";
                    db.ExcuteCommandSql(sqlString);
                    LabMsg.Text = "添加班主任成功[" + myTeaName + "]";
                    TxtComment_Add.Text = "";
                    // DDLTeaName_Add keeps its found items, so another class can be assigned to
                    // the same teacher without searching again.
                    TxtSearch.Text = "";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "添加班主任失败[" + myTeaName + "]" + ex.Message;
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
        /// When the add panel's grade changes, the class list is refilled with that grade's active
        /// classes.
        /// </summary>
        protected void DDLGradeID_Add_SelectedIndexChanged(object sender, EventArgs e)
        {
            db.BindDDLList(DDLClassName_Add, "N", "BS_Class", "ID", "ClassName", "GradeID='" + DDLGradeName_Add.SelectedValue + "' and State='Y'", "ID");
        }

        /// <summary>
        /// Fills DDLTeaName_Add with at most 50 active teachers whose name contains the text, each
        /// shown as UserID-TeaName with ID as its value. An empty box or no match shows an error
        /// message instead.
        /// </summary>
        protected void BT_FindTea_Click(object sender, EventArgs e)
        {
            bool ifRunSql = true;
            String msgInfo = "";
            String myCheckInfo = TxtSearch.Text;
            myCheckInfo = cf.InitString(myCheckInfo);
            if (myCheckInfo == "")
            {
                ifRunSql = false;
                msgInfo = "请输入查询老师姓名";
            }
            else
            {
                //初始化DDLTeaName_Add
                db.BindDDLBySql(DDLTeaName_Add, "N", "ID", "TeaName", "select top 50 ID,(UserID +'-'+ TeaName) as TeaName from Teacher where TeaName like '%" + myCheckInfo + "%' and State='Y'");
                if (DDLTeaName_Add.Items.Count <= 0)
                {
                    DDLTeaName_Add.Items.Clear();
                    ifRunSql = false;
                    msgInfo = "不存在老师姓名[" + myCheckInfo + "]";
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
        /// The sender's NamingContainer is the grid row being edited, so only that row's class list
        /// is refilled, with the active classes of the newly chosen grade.
        /// </summary>
        protected void DDLGradeName_SelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList ddlst = (DropDownList)sender;
            GridViewRow gvrow = (GridViewRow)ddlst.NamingContainer;
            int selectedrowindex = gvrow.RowIndex;

            String GradeID = ddlst.SelectedValue;
            DropDownList ddlClassName = (DropDownList)GridView1.Rows[selectedrowindex].Cells[3].FindControl("DDLClassName");
            db.BindDDLList(ddlClassName, "N", "BS_Class", "ID", "ClassName", "GradeID='" + GradeID + "' and State='Y'", "ID");
        }

    }
}
