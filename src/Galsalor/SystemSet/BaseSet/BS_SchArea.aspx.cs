/*
 * Lets an administrator list, edit, delete and add rows of BS_SchArea (ID, SchAreaName, State)
 * through GridView1 and an add panel. Every request passes ar.AdminRight first. The grid is bound
 * on the first request and reloaded by ShowData after each grid action. There is no comment
 * column, so the checks are a non-empty name of at most 20 characters, no duplicate among other
 * rows, and State Y or N. A delete is refused while TeaMapSub still has a row for this area whose
 * State is not 'D'. Each delete outcome is gathered into one message set at the end of the
 * handler.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using Galsalor.App_Code;


namespace Galsalor
{
    public partial class BS_SchArea : System.Web.UI.Page
    {
        /// <summary>
        /// These helpers are created with each page instance, which ASP.NET builds anew for every
        /// request, so nothing in them survives between postbacks.
        /// </summary>
        private ClassDatabase db = new ClassDatabase();     //实例化数据库操作类
        private CheckFunction cf = new CheckFunction();     //实例化检查函数类
        private AccessRight ar = new AccessRight();   //实例化权限函数类
        private AutoTransfer at = new AutoTransfer();   //实例化自动转换函数类

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, before binding and before any event handler.
            ar.AdminRight();    //验证管理员权限

            // Binding only on the first request keeps postback rows in view state, so RowUpdating
            // reads the edited values rather than freshly rebuilt rows.
            if (!Page.IsPostBack)
            {
                ShowData();     //初始数据绑定
                // The list starts visible and the add form hidden.
                PanelData.Visible = true;
                PanelAdd.Visible = false;

            }
        }

        #region 数据绑定

        /*******************************************************
        *功能函数：绑定页面数据
        *相关属性：
        *      GridView1 
        *修改：2016.6.12
        ********************************************************/
        protected void ShowData()
        {
            // Reloads every BS_SchArea row ordered by ID and binds it unchanged. PageSize is not
            // set here. LabMsg is overwritten with the row count, so callers set their own message
            // afterwards. An exception shows its message with the 'Danger' style.
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(" select ID,SchAreaName,State from BS_SchArea order by ID ");
                System.Data.DataTable dt = db.SqlDataTable(sb.ToString());
                if (dt.Rows.Count > 0)
                {
                    GridView1.DataSource = dt;
                    GridView1.DataBind();
                    LabMsg.Text = "当前共有资料数：" + dt.Rows.Count;
                }
                else
                {
                    // No DataSource is assigned here, so the bind runs with no source and the grid
                    // shows no rows.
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
            GridViewRow row = GridView1.Rows[e.RowIndex];      //获取行数据
            // The key from DataKeys, not a visible cell, identifies the record for the duplicate
            // check and the UPDATE.
            string ID = GridView1.DataKeys[e.RowIndex].Value.ToString();     //此为索引号
            // Depends on the name column sitting at index 1 with a TextBox as its first control in
            // edit mode.
            string TxtEdit = ((TextBox)row.Cells[1].Controls[0]).Text.Trim();    //文本框数据
            string State = ((DropDownList)row.FindControl("DDLState")).SelectedValue;//获取状态

            // Only the first failing check sets StrInfo, because every later check is gated on
            // CanFlag.
            bool CanFlag = true;
            string StrInfo = "";
            // The length limit, the duplicate lookup and the stored value all use the text
            // returned by cf.InitString.
            TxtEdit = cf.InitString(TxtEdit);
            //检测模块
            if (TxtEdit == "")
            {
                CanFlag = false;
                StrInfo = "请输入校区代码";
            }
            else if (TxtEdit.Length > 20)
            {
                CanFlag = false;
                StrInfo = "校区代码不得大于20字";
            }
            else if (db.IsExistInTable("select top 1 id from BS_SchArea where ID<>'" + ID + "' and SchAreaName='" + TxtEdit + "' "))
            {
                // The own ID is excluded, so saving an unchanged name passes while reusing another
                // row's name fails.
                CanFlag = false;
                StrInfo = "校区代码[" + TxtEdit + "]重复，编辑失败";
            }
            // Only exactly Y or N passes.
            if (CanFlag && State != "Y" && State != "N")
            {
                CanFlag = false;
                StrInfo = "状态值设定错误";
            }

            //更新模块
            if (CanFlag)
            {
                try
                {
                    // The WHERE on ID limits the change to the edited row.
                    string sql = " update BS_SchArea set SchAreaName='" + TxtEdit + "',State='" + State
                        + "' where ID='" + ID + "' ";
                    db.ExcuteCommandSql(sql);

                    // EditIndex is cleared before rebinding so the grid returns in read mode.
                    // LabMsg is written after ShowData, which would otherwise replace it.
                    GridView1.EditIndex = -1;
                    ShowData();     //初始数据绑定
                    LabMsg.Text = "编辑校区代码成功[" + TxtEdit + "]";

                }
                catch (Exception EX)
                {
                    LabMsg.Text = "编辑校区代码失败[" + TxtEdit + "]" + EX.Message;
                    Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                // On a failed check the row stays in edit mode with the typed values.
                LabMsg.Text = StrInfo;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }//End 更新变更数据 GridView1_RowUpdating()

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // The edit controls appear only after rebinding with the new EditIndex.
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
            // Only data rows get the prompt.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {

                // A row in edit mode carries the Edit flag and matches neither state, so it gets
                // no prompt. In this grid the delete LinkButton is the first control of cell 4. A
                // false from confirm cancels the postback, so RowDeleting runs only after the user
                // agrees.
                if (e.Row.RowState == DataControlRowState.Normal || e.Row.RowState == DataControlRowState.Alternate)
                {
                    ((LinkButton)e.Row.Cells[4].Controls[0]).Attributes.Add("onclick", "javascript:return confirm('你确认要删除校区代码\"" + e.Row.Cells[1].Text + "\"吗?')");
                }
            }

        }//End GridView1_RowDataBound()

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // CanFlag and StrInfo collect the outcome so that one closing block sets LabMsg and
            // its style for refusal, failure or success.
            bool CanFlag = true;
            string StrInfo = "";
            string ID = GridView1.DataKeys[e.RowIndex].Value.ToString();     //此为索引号
            try
            {
                // A TeaMapSub row pointing at this area blocks the delete unless its State is 'D'.
                string sql = " select top 1 ID from TeaMapSub where SchAreaID='" + ID + "' and State<>'D' ";
                if (db.IsExistInTable(sql))
                {
                    CanFlag = false;
                    StrInfo = "刪除一个校区代码失败[" + GridView1.Rows[e.RowIndex].Cells[1].Text + "],其下有选课";
                    Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }

                if (CanFlag)
                {
                    // Reached only when no such reference was found.
                    sql = " delete from BS_SchArea where ID='" + ID + "' ";
                    db.ExcuteCommandSql(sql);

                    // Read before ShowData, because after rebinding this index may hold a
                    // different record or none.
                    string SchAreaName = GridView1.Rows[e.RowIndex].Cells[1].Text;     //校区代码
                    GridView1.EditIndex = -1;
                    ShowData();     //初始数据绑定
                    // Kept in StrInfo because ShowData just wrote the count into LabMsg; the
                    // closing block then writes this text over it.
                    StrInfo = "刪除一个校区代码成功[" + SchAreaName + "]";
                }
            }
            catch
            {
                // An exception from either the reference check or the DELETE lands here without
                // its reason, and CanFlag false sends it to the 'Danger' branch.
                CanFlag = false;
                StrInfo = "刪除一个校区代码失败[" + GridView1.Rows[e.RowIndex].Cells[1].Text + "]";
            }
            // Refusal, failure and success each reach exactly one of these two branches.
            if (CanFlag)
            {
                LabMsg.Text = StrInfo;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Info')", true);
            }
            else
            {
                LabMsg.Text = StrInfo;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }//End 行数据删除动作 GridView1_RowDeleting()

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            // Discards the typed values and redraws the row from the database in read mode.
            GridView1.EditIndex = -1;
            ShowData();

        }//End 取消编辑按钮 GridView1_RowCancelingEdit()

        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // PageIndex is set before rebinding; the grid picks its page from the full table that
            // ShowData supplies.
            GridView1.PageIndex = e.NewPageIndex;
            ShowData();    //显示数据
        }//End 换页动作 GridView1_PageIndexChanging()
        #endregion

        #region 动作函数

        protected void Button1_Click(object sender, EventArgs e)
        {
            // Shows the add form and hides the list without loading data.
            PanelAdd.Visible = true;
            PanelData.Visible = false;
        }//End 转换面板 Button1_Click()

        protected void Button2_Click(object sender, EventArgs e)
        {
            // Returns to the list and rebinds. This is when newly added areas appear, since
            // BT_Add_Click does not rebind.
            PanelAdd.Visible = false;
            PanelData.Visible = true;
            ShowData();     //初始数据绑定
        }//End 取消按钮 Button2_Click()

        protected void BT_Add_Click(object sender, EventArgs e)
        {
            // Uses the same checks as RowUpdating, except that the duplicate test covers every
            // row, because the new record has no ID yet.
            bool CanFlag = true;
            string StrInfo = "";
            string TxtAdd = TxtSchAreaName.Text;
            // DropDownList.Text returns the value of the selected item.
            string State = DDLState.Text;

            // Checks and the INSERT use the text returned by cf.InitString.
            TxtAdd = cf.InitString(TxtAdd);
            //检测模块
            if (TxtAdd == "")
            {
                CanFlag = false;
                StrInfo = "请输入校区代码";
            }
            else if (TxtAdd.Length > 20)
            {
                CanFlag = false;
                StrInfo = "校区代码不得大于20字";
            }
            else if (db.IsExistInTable("select top 1 id from BS_SchArea where SchAreaName='" + TxtAdd + "' "))
            {
                // Any existing row with the same name blocks the insert.
                CanFlag = false;
                StrInfo = "校区代码[" + TxtAdd + "]已存在，不允許添加";
            }
            if (CanFlag && State != "Y" && State != "N")
            {
                CanFlag = false;
                StrInfo = "状态值设定错误";
            }


            //插入数据模块
            if (CanFlag)
            {
                try
                {
                    // The ID is whatever at.AutoNewStrID() returns at insert time.
                    string sql = " insert into BS_SchArea(ID,SchAreaName,State) values('" + at.AutoNewStrID() + "','" + TxtAdd + "','" + State + "' ) ";
                    db.ExcuteCommandSql(sql);

                    // On success the inputs are cleared and the add form stays open; the grid is
                    // not refreshed here.
                    LabMsg.Text = "添加校区代码成功[" + TxtAdd + "]";
                    TxtSchAreaName.Text = "";
                    DDLState.Text = "";
                }
                catch (Exception EX)
                {
                    LabMsg.Text = "添加校区代码失败[" + TxtAdd + "]" + EX.Message;
                    Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                // The typed values stay in the inputs for correction.
                LabMsg.Text = StrInfo;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }//End 添加校区代码按钮 BT_Add_Click()
        #endregion

    }
}
