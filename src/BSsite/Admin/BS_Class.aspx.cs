/*
 * Class maintenance page for BS_Class, where each class belongs to a grade through GradeID. Every
 * request first calls ar.AdminRight(). The list joins BS_Grade and shows only classes whose grade
 * has State 'Y'. Grid events change EditIndex or PageIndex and rebind through ShowData, and
 * RowDataBound fills and preselects a grade dropdown in rows that contain one. Class names must be
 * unique within a grade on add and update, and a class cannot be deleted while Student rows
 * reference it.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using Galsalor.App_Code;

namespace Galsalor
{
    public partial class BS_Class : System.Web.UI.Page
    {
        /// <summary>
        /// These are created with each page instance, so each request gets its own helpers.
        /// </summary>
        ClassDatabase db = new ClassDatabase();
        CheckFunction cf = new CheckFunction();
        AccessRight ar = new AccessRight();
        AutoTransfer at = new AutoTransfer();


        protected void Page_Load(object sender, EventArgs e)
        {
            // This runs first on every request, postbacks included.
            ar.AdminRight();
            if (!Page.IsPostBack)
            {
                ShowData();
                PanelData.Visible = true;
                PanelAdd.Visible = false;
            }
        }


        //执行带参数的SQL
        private int ExecuteParamSql(string sql, params SqlParameter[] parameters)
        {
            // Returns the affected row count. The finally closes the connection even if the
            // command throws, and the exception still goes to the caller.
            db.SqlConnOpen();
            try
            {
                SqlCommand cmd = new SqlCommand(sql, db.SqlConn);
                cmd.Parameters.AddRange(parameters);
                return cmd.ExecuteNonQuery();
            }
            finally
            {
                db.SqlConnClose();
            }
        }


        //带参数检查资料是否存在
        private bool IsExistParam(string sql, params SqlParameter[] parameters)
        {
            // Returns true when the query yields one or more rows; the column values are not read.
            DataTable dt = new DataTable();
            db.SqlConnOpen();
            try
            {
                SqlCommand cmd = new SqlCommand(sql, db.SqlConn);
                cmd.Parameters.AddRange(parameters);
                new SqlDataAdapter(cmd).Fill(dt);
            }
            finally
            {
                db.SqlConnClose();
            }
            return dt.Rows.Count > 0;
        }


        //显示列表
        protected void ShowData()
        {
            try
            {
                System.Text.StringBuilder str = new System.Text.StringBuilder();
                // The inner join drops classes whose GradeID matches no grade. The filter drops
                // classes whose grade State is not 'Y', so the count shown covers only what
                // remains. GID feeds the dropdown preselection in RowDataBound.
                str.Append(" Select C.ID,C.ClassName,C.State,G.GradeName,G.ID as GID from BS_Class C ");
                str.Append(" INNER JOIN BS_Grade G ON C.GradeID=G.ID ");
                str.Append(" where G.State='Y' Order By C.ID ");
                DataTable data = db.SqlDataTable(str.ToString());

                if (data.Rows.Count > 0)
                {
                    // The page size is taken from ar.GridViewPageSize() on each bind, but only
                    // when rows exist.
                    GridView1.PageSize = ar.GridViewPageSize();
                    GridView1.DataSource = data;
                    GridView1.DataBind();

                    LabMsg.Text = @"当前共有资料数：" + data.Rows.Count;
                }
                else
                {
                    // No DataSource is set in this branch, so the grid shows no rows for this
                    // request.
                    GridView1.DataBind();
                    LabMsg.Text = @"当前无资料，请添加";
                }
            }
            catch (Exception ex)
            {
                LabMsg.Text = ex.Message;
                this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }


        //數据更新
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            // The record ID comes from DataKeys. The name comes from the first control in cell 1,
            // and state and grade come from the row's template dropdowns.
            GridViewRow gvr = GridView1.Rows[e.RowIndex];
            string strID = GridView1.DataKeys[e.RowIndex].Value.ToString();
            string ClassName = ((TextBox)gvr.Cells[1].Controls[0]).Text.Trim();
            string State = ((DropDownList)gvr.FindControl("DDLState")).SelectedValue;
            string GradeID = ((DropDownList)gvr.FindControl("DDLGradeName")).SelectedValue;

            bool isUp = true;
            string Msg = "";
            ClassName = cf.InitString(ClassName);
            if (ClassName == "")
            {
                isUp = false;
                Msg = "请输入班级名称";
            }
            else if (ClassName.Length > 20)
            {
                isUp = false;
                Msg = "班级名称不得大于20字";
            }
            else if (IsExistParam("select top 1 id from BS_Class where ID<>@ID and ClassName=@ClassName and GradeID=@GradeID ",
                new SqlParameter("@ID", strID), new SqlParameter("@ClassName", ClassName), new SqlParameter("@GradeID", GradeID)))
            {
                // The row being edited is excluded by ID<>@ID, and names are compared only within
                // the chosen GradeID. Example: renaming to a name another class already uses in
                // the same grade is refused, while the same name under a different grade is
                // accepted.
                isUp = false;
                Msg = "同年级下班级名称[" + ClassName + "]重复，编辑失败";
            }

            // The empty-grade check runs after the duplicate query, which has already run with
            // whatever GradeID was selected.
            if (isUp && cf.IsNullOrEmpty(GradeID))
            {
                isUp = false;
                Msg = "必须选择年级";
            }

            if (isUp && (State != "Y" && State != "N"))
            {
                isUp = false;
                Msg = "状态值设定错误";
            }


            if (isUp)
            {
                try
                {
                    // All four columns are written on every update, including GradeID, so a class
                    // can move to another grade.
                    string sqlstr = " update BS_Class set ClassName=@ClassName,State=@State,GradeID=@GradeID where ID=@ID ";

                    ExecuteParamSql(sqlstr,
                        new SqlParameter("@ClassName", ClassName),
                        new SqlParameter("@State", State),
                        new SqlParameter("@GradeID", GradeID),
                        new SqlParameter("@ID", strID));
                    // The row leaves edit mode before rebinding so it shows the saved values.
                    GridView1.EditIndex = -1;
                    ShowData();

                    LabMsg.Text = "编辑班级名称成功[" + ClassName + "]";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "编辑班级名称失败[" + ClassName + "]" + ex.Message;
                    this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = Msg;
                this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }


        //编辑
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            ShowData();
        }


        //資料绑定
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // The confirm is attached only to rows in plain Normal or Alternate state. Its
                // text uses the class name from cell 1 and the ID from cell 0.
                if (e.Row.RowState == DataControlRowState.Normal || e.Row.RowState == DataControlRowState.Alternate)
                {
                    ((LinkButton)e.Row.Cells[5].Controls[0]).Attributes.Add("onclick", "javascript:return confirm('你确认要删除班级名称\"" + e.Row.Cells[1].Text + "(ID:" + e.Row.Cells[0].Text + "\")吗?')");
                }

                // Only rows whose template contains DDLGradeName get a control here; other rows
                // return null and are skipped. Each such row runs its own BS_Grade query through
                // BindDDLList.
                DropDownList ddl = (DropDownList)e.Row.FindControl("DDLGradeName");
                if (ddl != null)
                {
                    db.BindDDLList(ddl, "N", "BS_Grade", "ID", "GradeName", "State='Y'", "ID");
              
                    if (ddl != null)
                    {
                        // GID comes from the bound DataRowView. If that grade is not among the
                        // active grades listed, li is null and the dropdown keeps whatever
                        // BindDDLList selected.
                        string GID = (e.Row.DataItem as DataRowView)["GID"].ToString();
                        ListItem li = ddl.Items.FindByValue(GID);
                        if (li != null)
                        {
                            // Clearing the selection first is needed because a DropDownList with
                            // two items marked Selected throws when it renders.
                            ddl.SelectedIndex = -1;
                            li.Selected = true;
                        }
                    }
                }
            }
        }


        //刪除
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            bool isDel = true;
            string Msg = "";
            string strID = GridView1.DataKeys[e.RowIndex].Value.ToString();

            try
            {
                // Any Student row with this ClassID blocks the delete.
                string sql = " select top 1 ID from Student where ClassID='" + strID + "' ";
                if (db.IsExistInTable(sql))
                {
                    isDel = false;
                    Msg = "刪除一个班级失败[" + GridView1.Rows[e.RowIndex].Cells[1].Text + "],其下有学生";
                    this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }

                if (isDel)
                {
                    string sqlstr = " delete from BS_Class where ID='" + strID + "' ";
                    db.ExcuteCommandSql(sqlstr);
                    // The class name is read before ShowData rebinds, because afterwards that row
                    // index may hold a different class.
                    string ClassName = GridView1.Rows[e.RowIndex].Cells[1].Text;
                    GridView1.EditIndex = -1;
                    ShowData();

                    Msg = "刪除一个班级成功[" + ClassName + "]";
                }
            }
            catch
            {
                // Any exception from the lookup or the delete ends up as this generic failure
                // message.
                isDel = false;
                Msg = "刪除一个班级失败[" + GridView1.Rows[e.RowIndex].Cells[1].Text + "]";
            }

            if (isDel)
            {
                LabMsg.Text = Msg;
                // Success uses the 'Info' style, and every failure path uses 'Danger'.
                this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Info')", true);
            }
            else
            {
                LabMsg.Text = Msg;
                this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }


        //取消编辑
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            // Clearing EditIndex and rebinding discards unsaved edits in the row.
            GridView1.EditIndex = -1;
            this.ShowData();
        }


        //页面更新
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The new page index shows only after the rebind.
            GridView1.PageIndex = e.NewPageIndex;
            this.ShowData();
        }


        //添加菜单按鈕切换
        protected void BtMenuAdd_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = true;
            PanelData.Visible = false;
            // The grade list is refilled from active grades each time the add panel opens.
            db.BindDDLList(DDLGradeName_Add, "N", "BS_Grade", "ID", "GradeName", "State='Y'", "ID");
        }


        //资料列表切换
        protected void BtMenuList_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = false;
            PanelData.Visible = true;
            // Rebinding here shows classes added while the add panel was open.
            ShowData();
        }


        //添加
        protected void BT_Add_Click(object sender, EventArgs e)
        {
            bool isAdd = true;
            string Msg = "";
            string ClassName = TxtClassName_Add.Text;
            // For a DropDownList, Text returns the selected value, so this reads the same thing as
            // SelectedValue.
            string State = DDLState_Add.Text;
            string GradeID = DDLGradeName_Add.SelectedValue;

            ClassName = cf.InitString(ClassName);

            // Here the grade is checked first, so the duplicate query below never runs with an
            // empty GradeID.
            if (cf.IsNullOrEmpty(GradeID))
            {
                isAdd = false;
                Msg = "请选择正确的年级";
            }

            if (isAdd)
            {
                if (ClassName == "")
                {
                    isAdd = false;
                    Msg = "请输入班级名称";
                }
                else if (ClassName.Length > 20)
                {
                    isAdd = false;
                    Msg = "班级名称不得大于20字";
                }
                else if (IsExistParam("select top 1 id from BS_Class where ClassName=@ClassName and GradeID=@GradeID ",
                    new SqlParameter("@ClassName", ClassName), new SqlParameter("@GradeID", GradeID)))
                {
                    // The same name is allowed under a different grade; only a match on both name
                    // and GradeID blocks the insert.
                    isAdd = false;
                    Msg = "同年级下班级名称[" + ClassName + "]已存在，不允許添加";
                }
            }

            // Only "Y" or "N" reaches the insert.
            if (isAdd && (State != "Y" && State != "N"))
            {
                isAdd = false;
                Msg = "状态值设定错误";
            }


            if (isAdd)
            {
                try
                {
                    System.Text.StringBuilder str = new System.Text.StringBuilder();
                    str.Append(" insert into BS_Class(ID,ClassName,State,GradeID) ");
                    str.Append(" values(@ID,@ClassName,@State,@GradeID)");
                    // The new ID is whatever at.AutoNewStrID() returns, and all values are bound
                    // as parameters.
                    ExecuteParamSql(str.ToString(),
                        new SqlParameter("@ID", at.AutoNewStrID()),
                        new SqlParameter("@ClassName", ClassName),
                        new SqlParameter("@State", State),
                        new SqlParameter("@GradeID", GradeID));

                    // The grid is not rebound after the insert. The new class appears once
                    // BtMenuList switches back to the list.
                    LabMsg.Text = "添加班级名称成功[" + ClassName + "]";
                    TxtClassName_Add.Text = "";
                    DDLState_Add.Text = "";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "添加班级名称失败[" + ClassName + "]" + ex.Message;
                    this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = Msg;
                this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
    }
}
