/*
 * Lets an administrator list, edit, add and delete rows of the BS_Limit table, where each row has
 * ID, LimitName and State. Page_Load runs the admin check on every request, and only the first
 * request binds GridView1 and shows PanelData. Each grid handler sets EditIndex or PageIndex and
 * then rebinds through ShowData. Editing and adding use the same check order: the cleaned name
 * must be non-empty, at most 20 characters and unique, and then State must be Y or N. Deletion
 * runs no reference checks, and Button1 and Button2 switch between PanelAdd and PanelData.
 */
using System;
using System.Text;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Galsalor.App_Code;   //从App_Code导入全部函数库

namespace Galsalor      //要注意! 本文件的 class 名称和 namespace 必须和 aspx 档中对应一致
{
    public partial class BS_Limit : System.Web.UI.Page
    {
        /// <summary>
        /// A new page object is built for each request, so these helper instances keep no state
        /// between postbacks.
        /// </summary>
        ClassDatabase db = new ClassDatabase();
        CheckFunction cf = new CheckFunction();
        AccessRight ar = new AccessRight();
        AutoTransfer at = new AutoTransfer();

        

        protected void Page_Load(object sender, EventArgs e)
        {
            // This runs before the postback test, so every grid and button postback is checked as
            // well.
            ar.AdminRight();   //检查是否管理员权限，如不是管理员，则导向错误处理页面

            // Postbacks skip this block and rely on view state for the grid and the panels.
            if (!Page.IsPostBack)
            {
                ShowData();     //显示资料
                PanelData.Visible = true;
                PanelAdd.Visible = false;
            }
        }

        //资料显示
        protected void ShowData()
        {
            try
            {
                StringBuilder str = new StringBuilder();
                str.Append(" select ID,LimitName,State from BS_Limit order by ID ");
                DataTable dt = db.SqlDataTable(str.ToString());   //查询出资料
                if (dt.Rows.Count > 0)
                {
                    // PageSize is set before DataBind so paging uses the value from
                    // ar.GridViewPageSize(). It is set only when rows exist, and an empty table
                    // binds with the current page size.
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
            catch (Exception Err)
            {
                // A query error shows its raw message and switches the label to the Danger style
                // through the page's ChangeMsgClass script.
                LabMsg.Text = Err.Message;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        //编辑资料
        protected void GridView1_RowUpdating(Object sender, GridViewUpdateEventArgs e)
        {
            // Cells[1].Controls[0] must be the name column's edit TextBox, and DDLState is found
            // by its ID inside the edit row. The key comes from DataKeys.
            GridViewRow myrow = GridView1.Rows[e.RowIndex];
            string id = GridView1.DataKeys[e.RowIndex].Value.ToString();

            string limitname = ((TextBox)myrow.Cells[1].Controls[0]).Text.Trim();
            string state = ((DropDownList)myrow.FindControl("DDLState")).SelectedValue;

            bool ok = true;
            string errstr = "";

            limitname = cf.InitString(limitname);
            // Checks stop at the first failure. The duplicate query leaves out this row's ID, so
            // saving a name unchanged is allowed.
            if (limitname == "")
            {
                ok = false;
                errstr = "请输入限制要求";
            }
            else if (limitname.Length > 20)
            {
                ok = false;
                errstr = "限制要求不得大于20字";
            }
            else if (db.IsExistInTable(" select top 1 id from BS_Limit where ID<>'" + id.Replace("'", "''") + "' and LimitName='" + limitname.Replace("'", "''") + "' "))
            {
                ok = false;
                errstr = "限制要求[" + Server.HtmlEncode(limitname) + "]重复，编辑失败";
            }

            // State is checked only when the name is valid, so a name error is reported first.
            if (ok == true)
            {
                if (state != "Y" && state != "N")
                {
                    ok = false;
                    errstr = "状态值设定错误";
                }
            }

            if (ok == true)
            {
                try
                {
                    // Quotes are doubled in the name and the ID. State can only be Y or N by this
                    // point.
                    string mycmd = " update BS_Limit set LimitName='" + limitname.Replace("'", "''") + "',State='" + state + "' where ID='" + id.Replace("'", "''") + "' ";
                    db.ExcuteCommandSql(mycmd);

                    // EditIndex is reset before ShowData so the row renders read-only. LabMsg is
                    // written afterwards because ShowData replaces it with the row count.
                    GridView1.EditIndex = -1;   //取消编辑状态
                    ShowData();
                    LabMsg.Text = "编辑限制要求成功[" + Server.HtmlEncode(limitname) + "]";
                }
                catch (Exception e1)
                {
                    LabMsg.Text = "编辑限制要求失败[" + Server.HtmlEncode(limitname) + "]" + Server.HtmlEncode(e1.Message);
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = errstr;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        //进入编辑状态
        protected void GridView1_RowEditing(Object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            ShowData();
        }

        //为删除按钮添加确认提示
        protected void GridView1_RowDataBound(Object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Rows in edit mode fail this test, so the prompt is added only where Cells[4]
                // holds the delete LinkButton.
                if ((e.Row.RowState == DataControlRowState.Normal || e.Row.RowState == DataControlRowState.Alternate))
                {
                    ((LinkButton)e.Row.Cells[4].Controls[0]).Attributes.Add("onclick", "javascript:return confirm('你确认要删除限制要求\"" + e.Row.Cells[1].Text + "\"吗?')");
                }
            }
        }

        //删除资料
        protected void GridView1_RowDeleting(Object sender, GridViewDeleteEventArgs e)
        {
            // The row is deleted directly, with no check for other tables that refer to it.
            string id = GridView1.DataKeys[e.RowIndex].Value.ToString();
            try
            {
                string mycmd = " delete from BS_Limit where ID='" + id.Replace("'", "''") + "' ";
                db.ExcuteCommandSql(mycmd);

                // The name is read before the rebind, because afterwards RowIndex may point at
                // another row or past the end.
                String limitname = GridView1.Rows[e.RowIndex].Cells[1].Text;
                GridView1.EditIndex = -1;
                ShowData();
                LabMsg.Text = "刪除一个限制要求成功[" + limitname + "]";
            }
            catch
            {
                // Any exception gives a generic failure message that includes the name but not the
                // exception text.
                LabMsg.Text = "刪除一个限制要求失败[" + GridView1.Rows[e.RowIndex].Cells[1].Text + "]";
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        //取消编辑
        protected void GridView1_RowCancelingEdit(Object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            ShowData();
        }

        //换页设置
        protected void GridView1_PageIndexChanging(Object sender, GridViewPageEventArgs e)
        {
            // The page index must be set before the rebind so the new page is shown.
            GridView1.PageIndex = e.NewPageIndex;
            ShowData();
        }

        //增加资料
        protected void Button1_Click(object sender, EventArgs e)
        {
            // The grid is not rebound here because it stays hidden while the add form is shown.
            PanelAdd.Visible = true;    //切换
            PanelData.Visible = false;   //切换
        }
        protected void Button2_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = false;    //切换
            PanelData.Visible = true;   //切换
            // Rebinding on return shows any limits added in PanelAdd.
            ShowData();
        }

        protected void BT_Add_Click(object sender, EventArgs e)
        {
            bool ok = true;
            string errstr = "";

            string limitname = TxtLimitName.Text;
            // For a DropDownList, Text returns the selected value, which is then checked against Y
            // and N.
            string state = DDLState.Text;

            limitname = cf.InitString(limitname);
            if (limitname == "")
            {
                ok = false;
                errstr = "请输入限制要求";
            }
            else if (limitname.Length > 20)
            {
                ok = false;
                errstr = "限制要求不得大于20字";
            }
            else if (db.IsExistInTable(" select top 1 id from BS_Limit where LimitName='" + limitname.Replace("'", "''") + "' "))
            {
                ok = false;
                errstr = "限制要求[" + Server.HtmlEncode(limitname) + "]已存在，不允許添加";
            }

            if (ok == true)
            {
                if (state != "Y" && state != "N")
                {
                    ok = false;
                    errstr = "状态值设定错误";
                }
            }

            if (ok == true)
            {
                try
                {
                    // The ID comes from at.AutoNewStrID(). The name has its quotes doubled.
                    string mycmd = " insert into BS_Limit(ID,LimitName,State) values('" + at.AutoNewStrID() + "','" + limitname.Replace("'", "''") + "','" + state+"' ) ";
                    db.ExcuteCommandSql(mycmd);
                    LabMsg.Text = "添加限制要求成功[" + Server.HtmlEncode(limitname) + "]";

                    // After a successful insert the form is cleared, and the grid is rebound only
                    // when Button2 returns to the list.
                    TxtLimitName.Text = "";
                    DDLState.Text = "";
                }
                catch (Exception e1)
                {
                    LabMsg.Text = "添加限制要求失败[" + Server.HtmlEncode(limitname) + "]" + Server.HtmlEncode(e1.Message);
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = errstr;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
    }
}
