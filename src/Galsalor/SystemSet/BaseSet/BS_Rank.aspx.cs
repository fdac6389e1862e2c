/*
 * Lets an administrator list, edit, delete and add rows of the BS_Rank table (ID, RankName, State,
 * Comment) through GridView1 and an add panel. Every request first passes ar.AdminRight. Only the
 * first, non-postback request binds the grid. After that, each grid handler changes EditIndex or
 * PageIndex and then calls ShowData, which reloads the rows from the database. Edits and additions
 * run the same checks in the same order: non-empty name, at most 20 characters, no duplicate name,
 * State Y or N, comment at most 200 characters. The first failure is reported in LabMsg. PanelData
 * and PanelAdd are swapped so that only one of them shows at a time.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Data;
using Galsalor.App_Code;


namespace Galsalor
{
    public partial class BS_Rank : System.Web.UI.Page
    {
        /// <summary>
        /// These helpers are created with each page instance, and ASP.NET builds a new page
        /// instance for every request, so no field value here carries over between postbacks.
        /// </summary>
        private ClassDatabase db = new ClassDatabase();     //实例化数据库操作类
        private CheckFunction cf = new CheckFunction();     //实例化检查函数类
        private AccessRight ar = new AccessRight();   //实例化权限函数类
        private AutoTransfer at = new AutoTransfer();   //实例化自动转换函数类

        protected void Page_Load(object sender, EventArgs e)
        {
            // The rights check comes before any binding and before any event handler runs, on
            // postbacks as well as the first request.
            ar.AdminRight();    //验证管理员权限

            // On postbacks the grid keeps its rows through view state. Rebinding here would
            // rebuild the rows before RowUpdating reads the edited values, and would throw away
            // the edit or page state.
            if (!Page.IsPostBack)
            {
                ShowData();     //初始数据绑定

                // The list starts visible and the add form hidden; the click handlers below swap
                // the two.
                PanelData.Visible = true;
                PanelAdd.Visible = false;
            }
        }

        /////////////////////////////////////////////////数据绑定//////////////////////////////////////////////////

        /*******************************************************
        *功能函数：绑定页面数据
        *相关属性：
        *      GridView1 
        *修改：2016.6.12
        ********************************************************/
        protected void ShowData()
        {
            // Reloads every BS_Rank row ordered by ID and rebinds GridView1. It overwrites LabMsg
            // with the row count, so a caller that wants its own message must set it after this
            // call. Any exception puts its message in LabMsg and registers the
            // ChangeMsgClass('Danger') startup call.
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(" select ID,RankName,State,Comment from BS_Rank order by ID ");
                System.Data.DataTable dt = db.SqlDataTable(sb.ToString());
                if (dt.Rows.Count > 0)
                {
                    DataTable newDt = new DataTable();
                    // ShortComment is a display-only column added to the fetched table; nothing
                    // below writes it back to the database.
                    dt.Columns.Add("ShortComment", Type.GetType("System.String"));
                    foreach (DataRow dr in dt.Rows)
                    {

                        // dr[3] is Comment only because of its position in the select list. A
                        // 12-character comment becomes its first 10 characters plus "…". One of
                        // exactly 10 characters is kept whole, and a null Comment gives an empty
                        // string.
                        if (dr[3].ToString().Length > 10)
                        {
                            dr["ShortComment"] = dr[3].ToString().Substring(0, 10) + "…";

                        }
                        else
                        {
                            dr["ShortComment"] = dr[3].ToString();
                        }
                    }
                    // ToTable copies the default view into a new table that includes ShortComment;
                    // that copy, not dt, becomes the data source.
                    newDt = dt.DefaultView.ToTable();
                    // PageSize is set only in this branch, so an empty result leaves the grid's
                    // page size as it was.
                    GridView1.PageSize = ar.GridViewPageSize();   //根据session数值设定pagesize
                    GridView1.DataSource = newDt;
                    GridView1.DataBind();
                    // The count covers the whole table, not just the rows on the current page.
                    LabMsg.Text = "当前共有资料数：" + dt.Rows.Count;
                }
                else
                {
                    // No DataSource is assigned in this branch, so the bind runs with no source
                    // and the grid shows no rows.
                    GridView1.DataBind();
                    LabMsg.Text = "当前无资料，请添加";
                } 
            }
            catch (Exception EX)
            {
                LabMsg.Text = EX.Message;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }//End 数据绑定 ShowData()

        /*******************************************************
        *功能函数：更新变更数据
        *相关属性：
        *      GridView1 
        *修改：2016.6.12
        ********************************************************/
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            // Reads the row in edit mode, validates its values, writes them back with an UPDATE by
            // ID, then leaves edit mode and rebinds.
            GridViewRow row = GridView1.Rows[e.RowIndex];      //获取行数据
            // The record key comes from DataKeys rather than from a visible cell. It drives both
            // the duplicate check and the UPDATE.
            string ID = GridView1.DataKeys[e.RowIndex].Value.ToString();     //此为索引号
            // Depends on the name column sitting at index 1 and rendering a TextBox as its first
            // control in edit mode.
            string TxtEdit = ((TextBox)row.Cells[1].Controls[0]).Text.Trim();    //文本框数据
            string State = ((DropDownList)row.FindControl("DDLState")).SelectedValue;//获取状态
            string Comment = ((TextBox)row.FindControl("TxtCommentEdit")).Text;

            // CanFlag turns false at the first failed check and StrInfo keeps that check's
            // message. Every later check is gated on CanFlag, so only one message is ever shown.
            bool CanFlag = true;
            string StrInfo = "";
            // Both values pass through cf.InitString before any check. The length limits, the
            // duplicate lookup and the stored value all use the processed text.
            TxtEdit = cf.InitString(TxtEdit);
            Comment = cf.InitString(Comment);
            //检测模块
            if (TxtEdit == "")
            {
                CanFlag = false;
                StrInfo = "请输入等级";
            }
            else if (TxtEdit.Length > 20)
            {
                CanFlag = false;
                StrInfo = "等级不得大于20字";
            }
            else if (db.IsExistInTable("select top 1 id from BS_Rank where ID<>'" + ID + "' and RankName='" + TxtEdit + "' "))
            {
                // The lookup excludes the row's own ID. Saving a rank under its unchanged name
                // passes, while taking another row's name fails.
                CanFlag = false;
                StrInfo = "等级[" + TxtEdit + "]重复，编辑失败";
            }
            // Any State value other than exactly Y or N is refused, even when the name checks
            // passed.
            if (CanFlag && State != "Y" && State != "N")
            {
                CanFlag = false;
                StrInfo = "状态值设定错误";
            }
            if (CanFlag)
            {
                if (Comment == "")
                {
                    // An empty comment is stored as a single space, so that row's ShortComment
                    // later shows one space as well.
                    Comment = " ";
                }
                else if (Comment.Length > 200)
                {
                    CanFlag = false;
                    StrInfo = "备注不得大于200字";
                }
            }

            //更新模块
            if (CanFlag)
            {
                try
                {
                    // The WHERE on ID limits the change to the edited row, and the values go in as
                    // they stand after InitString.
                    string sql = " update BS_Rank set RankName='" + TxtEdit + "',State='" + State + "',Comment='" + Comment
                        + "' where ID='" + ID + "' ";
                    db.ExcuteCommandSql(sql);

                    // EditIndex is cleared before rebinding so the grid returns in read mode.
                    // LabMsg is set after ShowData because ShowData replaces it with the row
                    // count.
                    GridView1.EditIndex = -1;
                    ShowData();     //初始数据绑定
                    LabMsg.Text = "编辑等级成功[" + TxtEdit + "]";

                }
                catch (Exception EX)
                {
                    // The exception text follows the name so the reason for the failure is
                    // visible.
                    LabMsg.Text = "编辑等级失败[" + TxtEdit + "]" + EX.Message;
                    Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                // A failed check leaves EditIndex set and skips the rebind, so the row stays in
                // edit mode with the typed values ready to correct.
                LabMsg.Text = StrInfo;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }//End 更新变更数据 GridView1_RowUpdating()

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // The new EditIndex only shows once the grid is rebound; the edit controls that
            // RowUpdating reads exist only after this rebind.
            GridView1.EditIndex = e.NewEditIndex;
            ShowData();     //初始数据绑定

        }//End 编辑按钮动作 GridView1_RowEditing()

        /*******************************************************
        *功能函数：每行数据绑定事件
        *相关属性：
        *      GridView1 
        *修改：2016.6.12
        ********************************************************/
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Only data rows get the prompt; header, footer and pager rows are skipped.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {

                // RowState is a flag set, so a row in edit mode (Edit, or Alternate plus Edit)
                // matches neither value and gets no prompt. For rows in read mode, the first
                // control of cell 5 is the delete LinkButton. When confirm returns false the
                // postback is cancelled, so RowDeleting runs only after the user agrees. Cell 1's
                // text is placed in the prompt as shown.
                if (e.Row.RowState == DataControlRowState.Normal || e.Row.RowState == DataControlRowState.Alternate)
                {
                    ((LinkButton)e.Row.Cells[5].Controls[0]).Attributes.Add("onclick", "javascript:return confirm('你确认要删除等级\"" + e.Row.Cells[1].Text + "\"吗?')");
                }
            }

        }//End GridView1_RowDataBound()

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // Only the clicked row's key is used, so the DELETE targets that single ID.
            string ID = GridView1.DataKeys[e.RowIndex].Value.ToString();     //此为索引号
            try
            {
                string sql = " delete from BS_Rank where ID='" + ID + "' ";
                db.ExcuteCommandSql(sql);

                // The name is read after the DELETE but before ShowData. Once the grid is rebound,
                // the same index may hold a different record or none.
                string RankName = GridView1.Rows[e.RowIndex].Cells[1].Text;     //等级名称
                GridView1.EditIndex = -1;
                ShowData();     //初始数据绑定

                LabMsg.Text = "刪除一个等级成功[" + RankName + "]";
                // The 'Info' style marks success. The message is set after ShowData so it replaces
                // the count text.
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Info')", true);

            }
            catch
            {
                // The catch takes no exception object, so no reason is shown; the name still comes
                // from the current row.
                LabMsg.Text = "刪除一个等级失败[" + GridView1.Rows[e.RowIndex].Cells[1].Text + "]";
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }//End 行数据删除动作 GridView1_RowDeleting()

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            // Leaving edit mode discards the typed values, and the rebind redraws the row from the
            // database.
            GridView1.EditIndex = -1;
            ShowData();

        }//End 取消编辑按钮 GridView1_RowCancelingEdit()

        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // PageIndex must be set before rebinding. ShowData supplies the full table, and the
            // grid picks the visible page from PageIndex.
            GridView1.PageIndex = e.NewPageIndex;
            ShowData();    //显示数据
        }//End 换页动作 GridView1_PageIndexChanging()
        /////////////////////////////////////////////////数据绑定//////////////////////////////////////////////////

        protected void PanelAdd_Click(object sender, EventArgs e)
        {
            // Shows the add form and hides the list. Nothing is loaded, because the add form reads
            // only its own inputs.
            PanelAdd.Visible = true;
            PanelData.Visible = false;
        }//End 转换面板 PanelAdd_Click()

        protected void Button1_Click(object sender, EventArgs e)
        {
            // Makes the same panel swap as PanelAdd_Click.
            PanelAdd.Visible = true;
            PanelData.Visible = false;
        }//End 转换面板 Button1_Click()

        #region 添加等级

        protected void Button2_Click(object sender, EventArgs e)
        {
            // Returns to the list and rebinds. This is when newly added rows appear, since
            // BT_Add_Click does not rebind.
            PanelAdd.Visible = false;
            PanelData.Visible = true;
            ShowData();     //初始数据绑定
        }//End 取消按钮 Button2_Click()

        protected void BT_Add_Click(object sender, EventArgs e)
        {
            // Uses the same checks as RowUpdating, except that the duplicate test compares against
            // every row, because the new record has no ID yet.
            bool CanFlag = true;
            string StrInfo = "";
            string TxtAdd = TxtSubName.Text;
            // DropDownList.Text returns the value of the selected item.
            string State = DDLState.Text;
            string Comment = TxtComment.Text;

            TxtAdd = cf.InitString(TxtAdd);
            Comment = cf.InitString(Comment);

            //检测模块
            if (TxtAdd == "")
            {
                CanFlag = false;
                StrInfo = "请输入等级";
            }
            else if (TxtAdd.Length > 20)
            {
                CanFlag = false;
                StrInfo = "等级不得大于20字";
            }
            else if (db.IsExistInTable("select top 1 id from BS_Rank where RankName='" + TxtAdd + "' "))
            {
                // Any existing row with the same name blocks the insert.
                CanFlag = false;
                StrInfo = "等级[" + TxtAdd + "]已存在，不允許添加";
            }
            if (CanFlag && State != "Y" && State != "N")
            {
                CanFlag = false;
                StrInfo = "状态值设定错误";
            }
            if (CanFlag)
            {
                if (Comment == "")
                {
                    // Same single-space substitution as in RowUpdating.
                    Comment = " ";
                }
                else if (Comment.Length > 200)
                {
                    CanFlag = false;
                    StrInfo = "备注不得大于200字";
                }
            }

            //插入数据模块
            if (CanFlag)
            {
                try
                {
                    // The ID is whatever at.AutoNewStrID() returns at insert time; name, state and
                    // comment go in as validated.
                    string sql = " insert into BS_Rank(ID,RankName,State,Comment) values('" + at.AutoNewStrID() + "','" + TxtAdd + "','" + State + "','" + Comment + "' ) ";
                    db.ExcuteCommandSql(sql);

                    // On success the inputs are cleared and the add form stays open; the grid is
                    // not refreshed until Button2_Click.
                    LabMsg.Text = "添加等级成功[" + TxtAdd + "]";
                    TxtSubName.Text = "";
                    DDLState.Text = "";
                    TxtComment.Text = "";

                }
                catch (Exception EX)
                {
                    LabMsg.Text = "添加等级失败[" + TxtAdd + "]" + EX.Message;
                    Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                // Failed checks leave the typed values in the inputs so they can be corrected.
                LabMsg.Text = StrInfo;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }//End 添加等级按钮 BT_Add_Click()
        #endregion
    }
}
