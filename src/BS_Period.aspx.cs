/*
 * Manages period records in the BS_Period table for administrators, through a grid with inline
 * editing, single-row delete and paging, plus an add panel. Page_Load checks admin rights on every
 * request and binds the grid only on the first load; each grid event then changes GridView1 state
 * and calls ShowData to rebind. ShowData adds a computed ShortComment column for display. The save
 * paths check the name, a Y or N state and an optional comment before running parameterised
 * commands on db's connection, which is closed in a finally after each command.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using Galsalor.App_Code;

namespace Galsalor
{
    public partial class BS_Period : System.Web.UI.Page
    {
        /// <summary>
        /// db is the only field; each query opens its connection and closes it again before
        /// returning.
        /// </summary>
        ClassDatabase db = new ClassDatabase();

        protected void Page_Load(object sender, EventArgs e)
        {
            // The rights object is local here because this check is the only place on the page
            // that uses it.
            AccessRight ar = new AccessRight();
            ar.AdminRight();//检查是不是管理员
            if (!IsPostBack)
            {
                ShowData();//显示学时资料
                PanelData.Visible = true;
                PanelAdd.Visible = false;
               
            }
        }

        #region 自定义函数 页面载入时

        //显示资料
        protected void ShowData()
        {
            try
            {
                //取得所有资料
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append(" select ID,PeriodName,State,Comment from BS_Period order by ID ");
                DataTable dt0 = db.SqlDataTable(sb.ToString());

                if (dt0.Rows.Count > 0)
                {
                    DataTable dt = new DataTable();
                    //添加新列 ，并赋值
                    dt0.Columns.Add("ShortComment",System.Type.GetType("System.String"));
                    foreach(DataRow dr in dt0.Rows)
                    {
                        // dr[3] is Comment because of its place in the select list, so changing
                        // the column order changes which value is shortened.
                        if(dr[3].ToString().Length > 10)
                        {
                            dr["ShortComment"] = dr[3].ToString().Substring(0, 10) + "…";
                        }
                        else
                        {
                            dr["ShortComment"] = dr[3].ToString(); 
                        }
                    }
                    // ToTable copies the view into a new table, which replaces the empty table
                    // created above and becomes the data source.
                    dt = dt0.DefaultView.ToTable();
                    GridView1.DataSource = dt;
                    GridView1.DataBind();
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
                // Unlike the save paths, this catch shows the message without registering the
                // danger script.
                LabMsg.Text = ex.Message;
            }
        }

        //以参数执行查询，判断是否存在记录
        private bool ExistsInTable(string sqlString, params SqlParameter[] parameters)
        {
            db.SqlConnOpen();
            try
            {
                SqlCommand cmd = new SqlCommand(sqlString, db.SqlConn);
                cmd.Parameters.AddRange(parameters);
                object result = cmd.ExecuteScalar();
                // A row whose first column is not NULL counts as existing; no row and a NULL
                // column both give false.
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
                cmd.ExecuteNonQuery();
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
            // The name is the first control of cell 1, the TextBox a bound column shows in edit
            // mode. Unlike the add path, it is not checked to be numeric, only to be non-empty and
            // at most 20 characters.
            string PeriodName = ((TextBox)row.Cells[1].Controls[0]).Text.Trim();

            string State = ((DropDownList)row.FindControl("DDLState")).SelectedValue;
            string Comment = ((TextBox)row.FindControl("TxtCommentEdit")).Text;

            bool isMsg = true;
            string strMsg = "";
            if (PeriodName == "")
            {
                isMsg = false;
                strMsg = "请输入学时";
            }
            else if (PeriodName.Length > 20 )
            {
                isMsg = false;
                strMsg = "学时不得大于20字";
            }
            else if (ExistsInTable("select top 1 id from BS_Period where ID<>@ID and PeriodName=@PeriodName ",
                new SqlParameter("@ID", ID),
                new SqlParameter("@PeriodName", PeriodName)))
            //检查标题名称是否重复
            {
                isMsg = false;
                strMsg = "学时[" + PeriodName + "]重复，编辑失败";
            }
           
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
                // An empty comment becomes a single space, and the 200 limit applies only to
                // non-empty text, so a blank comment always passes.
                if (Comment == "")
                {
                    Comment = " ";
                }
                else if (Comment.Length > 200)
                {
                    isMsg = false;
                    strMsg = "备注不得大于200字";
                }
            }
            if (isMsg)
            {
                try
                {
                    string sqlString = " update BS_Period set PeriodName=@PeriodName,State=@State,Comment=@Comment where ID=@ID ";
                    db.SqlConnOpen();
                    SqlCommand cmd = new SqlCommand(sqlString, db.SqlConn);
                    cmd.Parameters.AddWithValue("@PeriodName", PeriodName);
                    cmd.Parameters.AddWithValue("@State", State);
                    cmd.Parameters.AddWithValue("@Comment", Comment);
                    cmd.Parameters.AddWithValue("@ID", ID);
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    finally
                    {
                        db.SqlConnClose();
                    }
                    // EditIndex is reset before rebinding so the row is shown read-only; the
                    // message comes after ShowData, which would otherwise overwrite it.
                    GridView1.EditIndex = -1;//完成编辑，离开编辑模式
                    ShowData();
                    LabMsg.Text = "编辑学时成功[" + PeriodName + "]";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "编辑学时失败[" + PeriodName + "]" + ex.Message;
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
            GridView1.EditIndex = e.NewEditIndex;//进入编辑模式
            ShowData();
        }

        //GridView RowDataBound 事件
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // The confirm is attached to the first control of cell 5 in rows not in edit mode,
                // with cell 1's text as the period name; declining returns false and cancels the
                // delete postback.
                if (e.Row.RowState == DataControlRowState.Normal || e.Row.RowState == DataControlRowState.Alternate)
                {
                    ((LinkButton)e.Row.Cells[5].Controls[0]).Attributes.Add("onclick", "javascript:return confirm('你确认要删除学时\"" + e.Row.Cells[1].Text + "\"吗?')");
                }
            }
        }

        //当删除一行时发生
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            string ID = GridView1.DataKeys[e.RowIndex].Value.ToString();
            try
            {
                string sqlString = " delete from BS_Period where ID=@ID ";
                ExecuteCommand(sqlString, new SqlParameter("@ID", ID));
                //获取学时名称
                string PeriodName = GridView1.Rows[e.RowIndex].Cells[1].Text;

                GridView1.EditIndex = -1;//完成编辑，离开编辑模式
                ShowData();
                LabMsg.Text = "刪除一个学时成功[" + PeriodName + "]";
                // A successful delete registers the Info style script instead of Danger.
                Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Info')", true);
                
            }
            catch
            {
                LabMsg.Text = "刪除一个学时失败[" + GridView1.Rows[e.RowIndex].Cells[1].Text + "]";
                Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        //取消编辑时发生
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;//离开编辑模式
            ShowData();
        }

        //点击翻页按钮时发生（查看其它页）
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            GridView1.PageIndex = e.NewPageIndex;//点击后到达的新的页索引
            ShowData();
        }

        #endregion

        #region 添加学时区块

        //弹出添加学时区块
        protected void PanelAdd_Click(object sender, EventArgs e)
        {
            // Shows the add panel and hides the grid, the same as Button1_Click.
            PanelAdd.Visible = true;
            PanelData.Visible = false;
        }

        //弹出添加学时区块
        protected void Button1_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = true;
            PanelData.Visible = false;
        }

        //弹回数据浏览区块
        protected void Button2_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = false;
            PanelData.Visible = true;
            // Rebinding on return makes periods added in the add panel appear in the grid.
            ShowData();
        }

        //添加一个学时
        //执行添加
        protected void BT_Add_Click(object sender, EventArgs e)
        {
            bool isMsg = true;
            string strMsg = "";

            // The period name is taken from TxtSubName and must pass the numeric check below.
            string PeriodName = TxtSubName.Text;

            string State = DDLState.Text;

            string Comment = TxtComment.Text;
            CheckFunction cf = new CheckFunction();
            if (!cf.IsNumeric(PeriodName))
            {
                isMsg = false;
                strMsg = "请正确输入学时";
            }
            else if (!int.TryParse(PeriodName, out int period) || period > 10000)
            {
                isMsg = false;
                strMsg = "学时不得大于10000";
            }
            else if (ExistsInTable("select top 1 ID from BS_Period where PeriodName=@PeriodName ",
                new SqlParameter("@PeriodName", PeriodName)))
            //检查标题名称是否重复
            {
                isMsg = false;
                strMsg = "学时[" + PeriodName + "]已存在，不允許添加";
            }

            if(isMsg)
            {
                if (State != "Y" && State != "N")
                {
                    isMsg = false;
                    strMsg = "状态值设定错误";
                }
            }
            
            if (isMsg)
            {
                if (Comment == "" )
                {
                    Comment = " ";
                }
                else if (Comment.Length > 200)
                {
                    isMsg = false;
                    strMsg = "备注不得大于200字";
                }
            }
            if (isMsg)
            {
                try
                {
                    

                    // The insert supplies no ID; only the name, state and comment are written.
                    string sqlString = " insert into BS_Period(PeriodName,State,Comment) values(@PeriodName,@State,@Comment) ";
                    db.SqlConnOpen();
                    SqlCommand cmd = new SqlCommand(sqlString, db.SqlConn);
                    cmd.Parameters.AddWithValue("@PeriodName", PeriodName);
                    cmd.Parameters.AddWithValue("@State", State);
                    cmd.Parameters.AddWithValue("@Comment", Comment);
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    finally
                    {
                        db.SqlConnClose();
                    }
                    // On success the inputs are cleared and the add panel stays open; the grid is
                    // refreshed when Button2 returns to it.
                    LabMsg.Text = "添加学时成功[" + PeriodName + "]";
                    TxtSubName.Text = "";
                    DDLState.Text = "";
                    TxtComment.Text = "";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "添加学时失败[" + PeriodName + "]" + ex.Message;
                    Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = strMsg;
                Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        #endregion

       
    }
}
