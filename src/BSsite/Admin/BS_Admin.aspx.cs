/*
 * Admin account maintenance page for BS_Admin. Every request first calls ar.AdminRight(). The
 * first GET lists accounts in GridView1, and postbacks rebuild the grid through ShowData after
 * each edit, cancel, page or delete event changes EditIndex or PageIndex. Button1 and Button2 swap
 * between the list panel and the add panel, where BT_Add_Click validates and inserts. Update and
 * delete refuse to act when fewer than two accounts exist in total. Results go to LabMsg, and
 * failures also register the client call ChangeMsgClass('Danger').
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
    public partial class BS_Admin : System.Web.UI.Page
    {
        /// <summary>
        /// These are created fresh for each request along with the page, so no state is shared
        /// between requests through them.
        /// </summary>
        ClassDatabase db = new ClassDatabase();
        CheckFunction cf = new CheckFunction();
        AutoTransfer at = new AutoTransfer();
        AccessRight ar = new AccessRight();

        protected void Page_Load(object sender, EventArgs e)
        {
            // This runs before anything else on every request, postbacks included, so no handler
            // below runs ahead of it.
            ar.AdminRight();
            // Only the first request binds the grid here. Postback handlers rebind it themselves
            // after changing grid state.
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
            // Returns the affected row count. The finally closes db.SqlConn even when
            // ExecuteNonQuery throws, and the exception still reaches the caller.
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
            DataTable dt = new DataTable();
            // Returns true when the query yields at least one row; the selected columns are
            // ignored. Example: "select top 1 id ... where UserID=@UserID" with one match fills
            // one row, so the result is true.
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
                // The grid receives only the first 8 characters of the stored PassWord followed by
                // "...". The update handler takes any new password from the TxtPassWord template
                // instead of this column.
                str.Append(" select ID,UserID,UserName,left(PassWord,8)+'...' as PassWord,EditDate,State from BS_Admin order by ID ");
                DataTable data = db.SqlDataTable(str.ToString());

                if (data.Rows.Count > 0)
                {
                    GridView1.DataSource = data;
                    GridView1.DataBind();

                    LabMsg.Text = @"当前共有资料数：" + data.Rows.Count;
                }
                else
                {
                    // This branch binds without setting DataSource, so the grid renders with no
                    // rows for this request.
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
            // The record ID comes from DataKeys. UserID is read as plain cell text, so it cannot
            // be edited. UserName comes from the first control in cell 1, and password and state
            // come from the row's templates.
            GridViewRow gvr = GridView1.Rows[e.RowIndex];
            string strID = GridView1.DataKeys[e.RowIndex].Value.ToString();
            string UserID = gvr.Cells[0].Text.Trim();
            string UserName = ((TextBox)gvr.Cells[1].Controls[0]).Text.Trim();
            string PassWord = ((TextBox)gvr.FindControl("TxtPassWord")).Text.Trim();
            string State = ((DropDownList)gvr.FindControl("DDLState")).SelectedValue;

            bool isUp = true;
            string Msg = "";
            UserName = cf.InitString(UserName);
            // The checks use the value after cf.InitString, so input that it reduces to "" counts
            // as missing.
            if (UserName == "")
            {
                isUp = false;
                Msg = "请输入管理员姓名";
            }
            else if (UserName.Length > 20)
            {
                isUp = false;
                Msg = "管理员姓名不得大于20字";
            }


            // A blank password means the current one is kept. Only a non-blank value is
            // length-checked and passed through cf.md5.
            if (isUp && PassWord != "")
            {
                if (PassWord.Length > 30)
                {
                    isUp = false;
                    Msg = "管理员密码不得大于30字";
                }
                else
                {
                    PassWord = cf.md5(PassWord, 32);
                }
            }

            // Setting any State other than Y is refused while the table holds fewer than two rows
            // in total, whatever their State. Example: a count of 1 is less than 2, so the update
            // is rejected with the message below.
            if (isUp && State != "Y")
            {
                string sql = "select count(*) from BS_Admin";
                DataTable dtcount = db.SqlDataTable(sql);
                if (dtcount.Rows.Count > 0)
                {
                    if ((Convert.ToInt32(dtcount.Rows[0][0].ToString()) < 2))
                    {
                        isUp = false;
                        Msg = "当前仅有一个管理员账号，不允许状态设为N";
                    }
                }
            }


            if (isUp)
            {
                try
                {
                    string sqlTime = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);

                    string sqlstr = "Update BS_Admin set UserName=@UserName,State=@State,EditDate=@EditDate ";
                    sqlstr += " where ID=@ID ";

                    // Without a new password the shorter statement is used. @PassWord is still
                    // passed, but only this longer form references it.
                    if (PassWord.Length > 0)
                    {
                        sqlstr = "Update BS_Admin set UserName=@UserName,PassWord=@PassWord,State=@State,EditDate=@EditDate ";
                        sqlstr += " where ID=@ID ";
                    }

                    ExecuteParamSql(sqlstr,
                        new SqlParameter("@UserName", UserName),
                        new SqlParameter("@PassWord", PassWord),
                        new SqlParameter("@State", State),
                        new SqlParameter("@EditDate", sqlTime),
                        new SqlParameter("@ID", strID));
                    // The grid leaves edit mode before rebinding so the saved row renders as
                    // read-only.
                    GridView1.EditIndex = -1;
                    ShowData();

                    // ShowData has just set the row count message, and this replaces it with the
                    // success text.
                    LabMsg.Text = "编辑管理员账号成功[" + UserID + "]";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "编辑管理员账号失败[" + UserID + "]" + ex.Message;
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
            // GridView keeps no data between requests here, so the edit row appears only after
            // ShowData rebinds.
            GridView1.EditIndex = e.NewEditIndex;
            ShowData();
        }


        //資料绑定
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Only rows in plain Normal or Alternate state get the confirm; a row being edited
                // does not. Returning false from confirm cancels the delete postback.
                if (e.Row.RowState == DataControlRowState.Normal || e.Row.RowState == DataControlRowState.Alternate)
                {
                    ((LinkButton)e.Row.Cells[6].Controls[0]).Attributes.Add("onclick", "javascript:return confirm('你确认要删除管理员账号\"" + e.Row.Cells[0].Text + "\"吗?')");
                }
            }
        }


        //刪除
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The delete targets the ID from DataKeys, not the text shown in the row.
            string strID = GridView1.DataKeys[e.RowIndex].Value.ToString();


            // All accounts are counted regardless of State. A count below 2 blocks deletion so the
            // last account cannot be removed. Example: count 1 shows the message and returns.
            string sql = "select count(*) from BS_Admin";
            DataTable dtcount = db.SqlDataTable(sql);
            if (dtcount.Rows.Count > 0)
            {
                if ((Convert.ToInt32(dtcount.Rows[0][0].ToString()) < 2))
                {
                    LabMsg.Text = "仅剩一个管理员账号，不允许删除";
                    this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                    return;
                }

                try
                {
                    string sqlstr = " delete from BS_Admin where ID='" + strID + "' ";
                    db.ExcuteCommandSql(sqlstr);
                    // UserID is read from the grid row before ShowData rebinds, because after
                    // rebinding that index may hold a different row or none.
                    string UserID = GridView1.Rows[e.RowIndex].Cells[0].Text;
                    GridView1.EditIndex = -1;
                    ShowData();

                    LabMsg.Text = "刪除一个管理员账号成功[" + UserID + "]";
                }
                catch
                {
                    // The failure message reads the same cell; the grid has not been rebound at
                    // this point.
                    LabMsg.Text = "刪除一个管理员账号失败[" + GridView1.Rows[e.RowIndex].Cells[0].Text + "]";
                    this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                // This branch runs only if the count query returned no row at all.
                LabMsg.Text = "无管理员资料可删除";
                this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }


        //取消编辑
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            // Clearing EditIndex and rebinding returns the row to display mode without saving.
            GridView1.EditIndex = -1;
            this.ShowData();
        }


        //页面更新
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The new page index takes effect only through the rebind that follows.
            GridView1.PageIndex = e.NewPageIndex;
            this.ShowData();
        }



        //添加按鈕
        protected void Button1_Click(object sender, EventArgs e)
        {
            // Switching to the add panel does not query the database; the list is hidden until
            // Button2 is clicked.
            PanelAdd.Visible = true;
            PanelData.Visible = false;
        }


        //返回按鈕
        protected void Button2_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = false;
            PanelData.Visible = true;
            // Coming back rebinds so accounts added in the meantime appear in the list.
            ShowData();
        }


        //添加
        protected void BT_Add_Click(object sender, EventArgs e)
        {
            // Checks run in sequence, and each later block runs only while isAdd is still true, so
            // Msg holds the first failure found.
            bool isAdd = true;
            string Msg = "";
            string UserID = TxtUserID.Text;
            string UserName = TxtUserName.Text;
            string PassWord = TxtPassWord.Text;
            string State = DDLState.SelectedValue;

            UserID = cf.InitString(UserID);
            UserName = cf.InitString(UserName);

            if (UserID == "")
            {
                isAdd = false;
                Msg = "请输入管理员账号";
            }
            else if (UserID.Length > 20)
            {
                isAdd = false;
                Msg = "管理员账号不得大于20字";
            }
            else if (IsExistParam("select top 1 id from BS_Admin where UserID=@UserID ", new SqlParameter("@UserID", UserID)))
            {
                // The duplicate check runs only after the empty and length checks pass, and it
                // uses the value returned by InitString.
                isAdd = false;
                Msg = "管理员账号[" + UserID + "]已存在，不允許添加";
            }

            if (isAdd)
            {
                if (UserName == "")
                {
                    isAdd = false;
                    Msg = "请输入姓名";
                }
                else if (UserName.Length > 20)
                {
                    isAdd = false;
                    Msg = "姓名不得大于20字";
                }
            }

            if (isAdd)
            {
                // Unlike update, add requires a password.
                if (PassWord == "")
                {
                    isAdd = false;
                    Msg = "请输入密码";
                }
                else if (PassWord.Length > 30)
                {
                    isAdd = false;
                    Msg = "密码不得大于30字";
                }
                else
                {
                    // The stored value is the cf.md5(...,32) result, the same call LoginFunction
                    // uses before comparing.
                    PassWord = cf.md5(PassWord, 32);
                }
            }

            // Only "Y" or "N" may pass. The value is later placed directly into the insert text
            // rather than bound as a parameter.
            if (isAdd && (State != "Y" && State != "N"))
            {
                isAdd = false;
                Msg = "状态值设定错误";
            }


            if (isAdd)
            {
                try
                {
                    string sqlTime = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);

                    // New accounts always get Limits '0,0,0,0'. State is the checked Y or N value.
                    string sqlstr = "insert into BS_Admin(ID,UserID,UserName,PassWord,EditDate,LoginDate,State,Limits) "
                        + " values(@ID,@UserID,@UserName,@PassWord,@EditDate,@LoginDate,'" + State + "','0,0,0,0') ";
                    db.SqlConnOpen();
                    SqlCommand cmd = new SqlCommand(sqlstr, db.SqlConn);
                    cmd.Parameters.Add(new SqlParameter("@ID", SqlDbType.VarChar, 20));
                    cmd.Parameters.Add(new SqlParameter("@UserID", SqlDbType.VarChar, 20));
                    cmd.Parameters.Add(new SqlParameter("@UserName", SqlDbType.VarChar, 20));
                    cmd.Parameters.Add(new SqlParameter("@PassWord", SqlDbType.VarChar, 50));
                    cmd.Parameters.Add(new SqlParameter("@EditDate", SqlDbType.DateTime));
                    cmd.Parameters.Add(new SqlParameter("@LoginDate", SqlDbType.DateTime));
                    // The new ID is whatever at.AutoNewStrID() returns for this insert.
                    cmd.Parameters["@ID"].Value = at.AutoNewStrID();
                    cmd.Parameters["@UserID"].Value = UserID;
                    cmd.Parameters["@UserName"].Value = UserName;
                    cmd.Parameters["@PassWord"].Value = PassWord;
                    cmd.Parameters["@EditDate"].Value = sqlTime;
                    // New accounts start with LoginDate 1900-01-01 00:00:00 until LoginFunction
                    // records a real sign-in.
                    cmd.Parameters["@LoginDate"].Value = "1900-01-01 00:00:00";
                    cmd.ExecuteNonQuery();
                    // This close runs only on success; the catch below closes the connection when
                    // any step above throws.
                    db.SqlConnClose();


                    LabMsg.Text = "添加管理员账号成功[" + UserID + "]";
                    // The inputs are cleared so the next add starts blank. The grid is not rebound
                    // until Button2 is clicked.
                    TxtUserID.Text = "";
                    TxtUserName.Text = "";
                    TxtPassWord.Text = "";
                    DDLState.Text = "";
                }
                catch (Exception ex)
                {
                    db.SqlConnClose();
                    LabMsg.Text = "添加管理员账号失败[" + UserID + "]" + ex.Message;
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
