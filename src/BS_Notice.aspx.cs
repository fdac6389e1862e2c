/*
 * Manages notice records in the BS_Notice table for administrators. A paged grid lists the
 * notices; rows can be edited inline or deleted one at a time or in checked batches, and separate
 * add and edit panels write the full record including its content. Page_Load checks admin rights
 * on every request and, on the first load only, binds the grid and shows just the data panel; the
 * button handlers then switch which of the three panels is visible. Each grid action sets
 * GridView1 state such as EditIndex or PageIndex and then calls ShowData to rebind, and success
 * messages are written after that call because ShowData sets LabMsg itself. The checks and
 * database calls use db's connection, which is opened for one parameterised command and closed
 * again in a finally block.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Generic;
 
using Galsalor.App_Code;

namespace Galsalor
{
    public partial class BS_Notice : System.Web.UI.Page
    {
        /// <summary>
        /// db holds the one connection used by every query and command on this page; each method
        /// opens it and closes it again before returning, so no connection stays open from one call
        /// to the next.
        /// </summary>
        ClassDatabase db = new ClassDatabase();
        CheckFunction cf = new CheckFunction();
        AccessRight ar = new AccessRight();
        AutoTransfer at = new AutoTransfer();

        protected void Page_Load(object sender, EventArgs e)
        {
            // The rights check runs before the IsPostBack test, so it covers postbacks and grid
            // events as well as the first load.
            ar.AdminRight();//检查是不是管理员
            // Binding only on the first load keeps a postback from rebinding the grid before its
            // handler reads the posted row values and checkboxes; after that, each handler rebinds
            // for itself.
            if (!IsPostBack)
            { 
                ShowData();//显示公告资料
                PanelData.Visible = true;
                PanelAdd.Visible = false;
                PanelEdit.Visible = false;
            }
        }

        #region 自定义函数 页面载入时

        //显示资料
        protected void ShowData()
        {
            try
            {
                //取得所有资料
                StringBuilder sb = new StringBuilder();
                sb.Append(" select ID,NoTitle,UserID,NoDate,State from BS_Notice order by ID desc ");
                DataTable dt = db.SqlDataTable(sb.ToString());

                if (dt.Rows.Count > 0)
                {
                    // Page size is set only on the branch with rows; with an empty table the grid
                    // keeps whatever page size it already had.
                    GridView1.PageSize = ar.GridViewPageSize();
                    GridView1.DataSource = dt;
                    GridView1.DataBind();
                    // Handlers that report their own result set LabMsg after calling ShowData, so
                    // this count message is replaced in those cases.
                    LabMsg.Text = "当前共有资料数：" + dt.Rows.Count;
                }
                else
                {
                    GridView1.DataBind();//呈现一行空白的数据(解决无资料时无法修改的问题)
                    LabMsg.Text = "当前无资料，请添加";
                }
            }
            catch (Exception ex)
            {
                // On failure the grid is left as it was, and the exception text is shown with the
                // same ChangeMsgClass('Danger') startup call that every error path here registers.
                LabMsg.Text = ex.Message;
                Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        //以参数执行查询，判断是否存在记录
        private bool ExistsInTable(string sqlString, params SqlParameter[] parameters)
        {
            // The connection is opened before the try, so the finally closes only a connection
            // that was actually opened; it is closed whether the query succeeds or throws, and any
            // exception still reaches the caller.
            db.SqlConnOpen();
            try
            {
                SqlCommand cmd = new SqlCommand(sqlString, db.SqlConn);
                cmd.Parameters.AddRange(parameters);
                object result = cmd.ExecuteScalar();
                // No matching row gives null and a NULL first column gives DBNull, and both count
                // as not found; the existence queries select id, so any matching row counts as
                // existing.
                return result != null && result != DBNull.Value;
            }
            finally
            {
                db.SqlConnClose();
            }
        }

        //以参数执行命令
        private void ExecuteCommand(string sqlString, params SqlParameter[] parameters)
        {
            db.SqlConnOpen();
            try
            {
                SqlCommand cmd = new SqlCommand(sqlString, db.SqlConn);
                cmd.Parameters.AddRange(parameters);
                // The affected row count is discarded, so deleting an ID that no longer exists
                // finishes without error.
                cmd.ExecuteNonQuery();
            }
            finally
            {
                db.SqlConnClose();
            }
        }

        //以参数执行查询，返回资料表
        private DataTable QueryTable(string sqlString, params SqlParameter[] parameters)
        {
            db.SqlConnOpen();
            try
            {
                SqlCommand cmd = new SqlCommand(sqlString, db.SqlConn);
                cmd.Parameters.AddRange(parameters);
                DataTable dt = new DataTable();
                // The adapter fills the table through the connection that is already open, and the
                // filled table is still usable after the finally closes that connection.
                new SqlDataAdapter(cmd).Fill(dt);
                return dt;
            }
            finally
            {
                db.SqlConnClose();
            }
        }

        #endregion

        #region GridView1的相关事件和函数

        //当更新时发生
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];//确定记录间的定位
            string ID = GridView1.DataKeys[e.RowIndex].Value.ToString();//这里用.Text万一有特殊字符在前台转义后就会不一样了,非常危险!
            string NoTitle = ((TextBox)row.FindControl("TxtNoTitle")).Text.Trim();
             
            // State comes from the row's template DropDownList; any value other than Y or N is
            // rejected further down.
            string State = ((DropDownList)row.FindControl("DDLState")).SelectedValue;        

            bool isMsg = true;
            string strMsg = "";
            //字符串有效化处理
            NoTitle = cf.InitString(NoTitle);

            // The checks run in order and stop at the first failure, so only one message is shown;
            // the limit of 50 matches the VarChar(50) parameter used by the duplicate query.
            if (NoTitle == "")
            {
                isMsg = false;
                strMsg = "请输入标题";
            }
            else if (NoTitle.Length > 50 )
            {
                isMsg = false;
                strMsg = "标题不得大于50字";
            }
            else if (ExistsInTable("select top 1 id from BS_Notice where ID<>@ID and NoTitle=@NoTitle ",
                new SqlParameter("@ID", SqlDbType.VarChar, 20) { Value = ID },
                new SqlParameter("@NoTitle", SqlDbType.VarChar, 50) { Value = NoTitle }))
            //检查标题名称是否重复
            {
                isMsg = false;
                strMsg = "标题[" + NoTitle + "]重复，编辑失败";
            }
           
            // The state check runs only if the title checks passed, so the first error message is
            // the one kept.
            if (isMsg)
            {
                if (State != "Y" && State != "N")
                {
                    isMsg = false;
                    strMsg = "状态值设定错误";
                }
            }
         
            if (isMsg)
            {
                try
                {
                    string sqlString = " update BS_Notice set NoTitle=@NoTitle,State=@State where ID=@ID ";

                    // The inner finally closes the connection even if the update throws; the outer
                    // catch then reports the exception, and it also catches a failure to open the
                    // connection.
                    db.SqlConnOpen();
                    SqlCommand cmd = new SqlCommand(sqlString, db.SqlConn);
                    cmd.Parameters.AddWithValue("@NoTitle", NoTitle);
                    cmd.Parameters.AddWithValue("@State", State);
                    cmd.Parameters.AddWithValue("@ID", ID);
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    finally
                    {
                        db.SqlConnClose();
                    }
                    // EditIndex is cleared before ShowData so the rebind shows the row read-only
                    // again; the message is set after ShowData because ShowData writes its own
                    // count message.
                    GridView1.EditIndex = -1;//完成编辑，离开编辑模式
                    ShowData();
                    LabMsg.Text = "编辑公告成功[" + NoTitle + "]";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "编辑公告失败[" + NoTitle + "]" + ex.Message;
                    Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = strMsg;//反馈错误信息
                Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        //进入编辑（点击编辑按钮时发生）
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // EditIndex is set before rebinding so the chosen row is drawn with its edit template;
            // e.NewEditIndex is the row's index on the current page.
            GridView1.EditIndex = e.NewEditIndex;//进入编辑模式
            ShowData();
        }

        //GridView RowDataBound 事件
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Only data rows whose state is exactly Normal or Alternate get the confirmation; a
            // row in edit mode carries the Edit flag, fails both equality tests and keeps its
            // buttons unchanged.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // The delete LinkButton is taken as the first control of cell 6 and the title from
                // HyperLink1 in cell 1, so this depends on the grid's column layout; when the user
                // declines, confirm returns false and the delete postback is cancelled.
                if (e.Row.RowState == DataControlRowState.Normal || e.Row.RowState == DataControlRowState.Alternate)
                {
                    ((LinkButton)e.Row.Cells[6].Controls[0]).Attributes.Add("onclick", "javascript:return confirm('你确认要删除公告\"" + ((HyperLink)e.Row.Cells[1].FindControl("HyperLink1")).Text + "\"吗?')");
                }
            }
        }

        //当删除一行时发生
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The key comes from DataKeys. The delete runs first, and the title is then read from
            // the row before ShowData, because rebinding replaces the rows and e.RowIndex would
            // then point at other data.
            string ID = GridView1.DataKeys[e.RowIndex].Value.ToString();
            try
            {
                string sqlString = " delete from BS_Notice where ID=@ID ";

                ExecuteCommand(sqlString, new SqlParameter("@ID", SqlDbType.VarChar, 20) { Value = ID });
                //获取标题
                string NoTitle = ((HyperLink)GridView1.Rows[e.RowIndex].Cells[1].FindControl("HyperLink1")).Text;

                GridView1.EditIndex = -1;//完成删除，离开编辑模式
                ShowData();
                LabMsg.Text = "刪除一个公告成功[" + NoTitle + "]";

            }
            catch
            {
                // The catch reads the title from the same row, which is still bound because
                // ShowData has not run yet.
                LabMsg.Text = "刪除一个公告失败[" + ((HyperLink)GridView1.Rows[e.RowIndex].Cells[1].FindControl("HyperLink1")).Text + "]";
                Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        //取消编辑时发生
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            // Clearing EditIndex and rebinding throws away the edited values without saving them.
            GridView1.EditIndex = -1;//离开编辑模式
            ShowData();
        }

        //点击翻页按钮时发生（查看其它页）
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The new index must be set before ShowData, because the rebind shows the page that
            // PageIndex names.
            GridView1.PageIndex = e.NewPageIndex;//点击后到达的新的页索引
            ShowData();
        }

        #endregion


        #region 添加公告区块

        //转入添加区块

        protected void Button1_Click(object sender, EventArgs e)
        {
            // Only panel visibility changes here; nothing is read or saved.
            PanelAdd.Visible = true;
            PanelData.Visible = false;
            PanelEdit.Visible = false;
        }

        //转入数据浏览区块
        protected void Button2_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = false;
            PanelData.Visible = true;
            PanelEdit.Visible = false;
            // Rebinding on return makes notices added in the add panel appear, because
            // BT_Add_Click does not refresh the grid.
            ShowData();
        }

        //添加一个公告
        //执行添加
        protected void BT_Add_Click(object sender, EventArgs e)
        {
            bool isMsg = true;
            string strMsg = "";

            // Title and content are read through Value and the state through DDLState.Text; only
            // the title goes through cf.InitString, and the content is passed to the insert as
            // entered.
            string NoTitle = TxtNoTitle.Value;

            string State = DDLState.Text;

            string NoContent = TxtEditor.Value;

            //对输入值进行初步有效化处理
            NoTitle = cf.InitString(NoTitle);

            if (NoTitle == "")
            {
                isMsg = false;
                strMsg = "请输入标题";
            }
            else if (NoTitle.Length > 50)
            {
                isMsg = false;
                strMsg = "标题不得大于50字";
            }
            else if (ExistsInTable("select top 1 id from BS_Notice where NoTitle=@NoTitle ",
                new SqlParameter("@NoTitle", SqlDbType.VarChar, 50) { Value = NoTitle }))
            //检查标题名称是否重复
            {
                isMsg = false;
                strMsg = "标题[" + NoTitle + "]已存在，不允許添加";
            }

             if (isMsg )
            {
                if (State != "Y" && State!="N")
                {
                    isMsg = false;
                    strMsg = "状态值设定错误";
                }
            }

            if (isMsg)
            {
                    try
                    {
                        // The date is stored as text with a four-digit year, month, day and
                        // 24-hour time, 19 characters in all, which fits the VarChar(30)
                        // parameter.
                        string newNoDate = String.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);//当前日期 
                        
                        // A new notice starts with Hits at 0; its ID and UserID are taken from at
                        // and ar when the insert runs.
                        string sqlString = "insert into BS_Notice(ID,NoTitle,State,UserID,NoDate,NoContent,Hits) "
                            + " values(@ID,@NoTitle,@State,@UserID,@NoDate,@NoContent,0) ";
                        db.SqlConnOpen();
                        SqlCommand cmd = new SqlCommand(sqlString, db.SqlConn);
                        cmd.Parameters.Add("@ID",SqlDbType.VarChar , 20);
                        cmd.Parameters.Add("@NoTitle", SqlDbType.VarChar,50);
                        cmd.Parameters.Add("@State", SqlDbType.VarChar, 1);
                        cmd.Parameters.Add("@UserID",SqlDbType.VarChar, 20);
                        cmd.Parameters.Add("@NoDate",SqlDbType.VarChar, 30);
                        cmd.Parameters.Add("@NoContent", SqlDbType.VarChar, 500000);
                        cmd.Parameters["@ID"].Value = at.AutoNewStrID();
                        cmd.Parameters["@NoTitle"].Value = NoTitle;
                        cmd.Parameters["@State"].Value = State;
                        cmd.Parameters["@UserID"].Value = ar.SessionAdmin();
                        cmd.Parameters["@NoDate"].Value = newNoDate;
                        cmd.Parameters["@NoContent"].Value = NoContent;
                        try
                        {
                            // The finally closes the connection even if the insert throws, and the
                            // outer catch then shows the error together with the title.
                            cmd.ExecuteNonQuery();
                        }
                        finally
                        {
                            db.SqlConnClose();
                        }


                        // On success the inputs are cleared and the add panel stays visible for
                        // another entry.
                        LabMsg.Text = "添加公告成功[" + NoTitle + "]";
                        TxtNoTitle.Value = "";
                        DDLState.Text = "";
                        TxtEditor.Value = "";
                    }
                    catch (Exception ex)
                    {
                        LabMsg.Text = "添加公告失败[" + NoTitle + "]" + ex.Message;
                        Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
                    }
                }
                else
                {
                    LabMsg.Text = strMsg;//反馈错误信息
                    Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
                }
             
            

        }

        #endregion

        #region 删除和编辑按钮相关功能

        //点击删除按钮执行的"删除所选記錄"功能
        protected void BtMenuDel_Click(object sender, EventArgs e)
        {
            // SelectRow counts the checked rows and delIDs keeps their keys; only the rows of the
            // current grid page are scanned.
            int SelectRow = 0;
            List<string> delIDs = new List<string> { };//以宣告变量，windows窗体开发也可用多维数组
            string SQLString = "";

            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                CheckBox myReadCb = (CheckBox)GridView1.Rows[i].Cells[0].FindControl("CheckSelect");
                string myID = GridView1.DataKeys[i].Value.ToString();
                if (myReadCb.Checked)
                {
                    SelectRow += 1;
                    delIDs.Add(myID);
                }
            }
            if (SelectRow == 0)
            {
                LabMsg.Text = "请勾选需要删除的数据";
                Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
            }
            else
            {
                try
                {
                    foreach (string delID in delIDs)
                    {
                        // Empty keys are skipped but were still counted in SelectRow, so the
                        // message reports checked rows rather than rows deleted.
                        if (delID != "")
                        {
                            SQLString = " Delete from BS_Notice where ID=@ID ";
                            // Each delete is its own command with its own open and close; if one
                            // throws, the deletes before it remain done and the catch reports the
                            // checked count.
                            ExecuteCommand(SQLString, new SqlParameter("@ID", SqlDbType.VarChar, 20) { Value = delID });
                        }
                    }
                    // ShowData runs before LabMsg is set, so the success message replaces the
                    // count message.
                    ShowData();
                    LabMsg.Text = "删除[" + SelectRow + "]笔数据成功";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "删除数据失败[" + SelectRow + "]" + ex.Message;
                    Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            // This script is registered on every path, success or error, under its own key, so it
            // does not replace a danger script registered under the empty key.
            Page.ClientScript.RegisterStartupScript(GetType(), "close", "$(this).dialog('close')", true);//关闭上级菜单
        }

        //点击编辑按钮执行的"修改"功能
        protected void BtMenuEdit_Click(object sender, EventArgs e)
        {
            // Only the index of the last checked row is kept, which is enough because editing goes
            // on only when exactly one row is checked; for example, checking rows 0 and 2 gives
            // SelectRow 2 and the warning.
            int SelectRow = 0;//记录所选择的记录数
            int rowIndex = 0;//记录要操作的行的索引
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                CheckBox cb = (CheckBox)GridView1.Rows[i].Cells[0].FindControl("CheckSelect");
                if (cb.Checked)
                {
                    rowIndex = i;
                    SelectRow += 1;
                }
            }
            if (SelectRow == 0)
            {
                LabMsg.Text = "请勾选需要修改的数据";
                Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
            }
            else if (SelectRow == 1)
            {
                GridViewRow row = GridView1.Rows[rowIndex];
                string ID = GridView1.DataKeys[rowIndex].Value.ToString();

                //将当前记录ID存储到隐藏的文本框中供编辑时用的WHERE条件过滤传值用。
                TxtID_Edit.Text = ID;//隐藏一个用着方便

                PanelData.Visible = false ;
                PanelAdd.Visible = false;
                PanelEdit.Visible = true;
                //设置带入修改区块的值

                DataTable dt = QueryTable(" select NoTitle,State,NoContent from BS_Notice where ID=@ID",
                    new SqlParameter("@ID", SqlDbType.VarChar, 20) { Value = ID });
                // Columns are read by their place in the select list, so title is 0, state 1 and
                // content 2. The first row is read without a check, so the record must still
                // exist, and its state must match an item in DDLState_Edit.
                TxtNoTitle_Edit.Text = dt.Rows[0][0].ToString();
                TxtEditorEdit.Value = dt.Rows[0][2].ToString();
                DDLState_Edit.SelectedValue = dt.Rows[0][1].ToString();
            }
            else
            {
                LabMsg.Text = "修改时只允许选择一笔资料";
                Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
            #endregion

        #region 编辑公告功能

        //执行编辑
        protected void BT_Edit_Click(object sender, EventArgs e)
        {
            // The ID is read back from TxtID_Edit, which BtMenuEdit_Click filled on an earlier
            // postback; here the title is trimmed before cf.InitString, which the add path does
            // not do.
            string ID = TxtID_Edit.Text;
            string NoTitle = TxtNoTitle_Edit.Text.Trim();
            string State = DDLState_Edit.SelectedValue;
            string NoContent = TxtEditorEdit.Value;

            bool isMsg = true;
            string strMsg = "";

            //对输入值进行初步有效化处理
            NoTitle = cf.InitString(NoTitle);

            if (NoTitle == "")
            {
                isMsg = false;
                strMsg = "请输入标题";
            }
            else if (NoTitle.Length > 50 )
            {
                isMsg = false;
                strMsg = "标题不得大于50字";
            }
            else if (ExistsInTable("select top 1 id from BS_Notice where ID<>@ID and NoTitle=@NoTitle ",
                new SqlParameter("@ID", SqlDbType.VarChar, 20) { Value = ID },
                new SqlParameter("@NoTitle", SqlDbType.VarChar, 50) { Value = NoTitle }))
            //检查标题名称是否重复
            {
                isMsg = false;
                strMsg = "标题[" + NoTitle + "]重复，编辑失败";
            }

            if (isMsg)
            {
                if (State != "Y" && State != "N")
                {
                    isMsg = false;
                    strMsg = "状态值设定错误";
                }
            }

            // Empty content is replaced with a single space before the update, and only once every
            // check has passed.
            if (isMsg && NoContent == "")
            {
                NoContent = " ";
            }

            if (isMsg)
            {
                try
                {
                    // This edit also stamps NoDate with the current time and UserID with the
                    // session user, while inline editing changes only the title and state.
                    string newNoDate = String.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);//当前日期 

                    string sqlString = "Update BS_Notice set NoTitle=@NoTitle,UserID=@UserID,State=@State,NoDate=@NoDate,NoContent=@NoContent "
                        + " where ID=@ID ";
                    db.SqlConnOpen();
                    SqlCommand cmd = new SqlCommand(sqlString, db.SqlConn);
                    cmd.Parameters.Add("@NoTitle", SqlDbType.VarChar, 50);
                    cmd.Parameters.Add("@State", SqlDbType.VarChar, 1);
                    cmd.Parameters.Add("@UserID", SqlDbType.VarChar, 20);
                    cmd.Parameters.Add("@NoDate", SqlDbType.VarChar, 30);
                    cmd.Parameters.Add("@NoContent", SqlDbType.VarChar, 500000);
                    cmd.Parameters.Add("@ID", SqlDbType.VarChar, 20);
                    cmd.Parameters["@NoTitle"].Value = NoTitle;
                    cmd.Parameters["@State"].Value = State;
                    cmd.Parameters["@UserID"].Value = ar.SessionAdmin();
                    cmd.Parameters["@NoDate"].Value = newNoDate;
                    cmd.Parameters["@NoContent"].Value = NoContent;
                    cmd.Parameters["@ID"].Value = ID;
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    finally
                    {
                        db.SqlConnClose();
                    }


                    // On success the edit fields are cleared but TxtID_Edit keeps its ID, the edit
                    // panel stays visible, and the grid is not rebound until Button2 returns to
                    // it.
                    LabMsg.Text = "编辑公告成功[" + NoTitle + "]";
                    TxtNoTitle_Edit.Text = "";
                    DDLState_Edit.Text = "";
                    TxtEditorEdit.Value = "";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "编辑公告失败[" + NoTitle + "]" + ex.Message;
                    Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = strMsg;//反馈错误信息
                Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        #endregion
    }
}
