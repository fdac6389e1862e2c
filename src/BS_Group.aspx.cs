/*
 * Lets an administrator list, edit, add and delete rows of the BS_Group table, where each row has
 * ID, GroupName and State. Page_Load runs the admin check on every request, and only the first
 * request binds GridView1 and shows PanelData. Each grid event handler sets EditIndex or PageIndex
 * and then calls ShowData to rebind from a fresh query. Editing and adding share one check order:
 * the cleaned name must be non-empty, at most 20 characters and not a duplicate, and only then
 * must State be Y or N. A delete is refused while TeaMapSub or Student rows still point at the
 * group.
 */
using System;
using System.Text;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Galsalor.App_Code;   //从App_Code导入全部函数库

namespace Galsalor      //要注意! 本文件的 class 名称和 namespace 必须和 aspx 档中对应一致
{
    public partial class BS_Group : System.Web.UI.Page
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
            // This runs before the postback test, so grid and button postbacks go through the same
            // check.
            ar.AdminRight();   //检查是否管理员权限，如不是管理员，则导向错误处理页面

            // Postbacks skip this block and rely on view state for the grid and the panels, and
            // the handlers rebind where they need to.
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
                str.Append(" select ID,GroupName,State from BS_Group order by ID ");
                DataTable dt = db.SqlDataTable(str.ToString());   //查询出资料
                // If rows exist, the grid is bound to dt. If there are none, DataBind runs with no
                // data source, so the grid renders empty.
                if (dt.Rows.Count > 0)
                {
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
                // Any query error shows its raw message and switches the label style through a
                // startup call to the page's ChangeMsgClass script.
                LabMsg.Text = Err.Message;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        //编辑资料
        protected void GridView1_RowUpdating(Object sender, GridViewUpdateEventArgs e)
        {
            // Cells[1].Controls[0] is the edit TextBox of the name column, so changing the column
            // order breaks this cast. The ID comes from DataKeys, so the grid must use ID as its
            // key.
            GridViewRow myrow = GridView1.Rows[e.RowIndex];
            string id = GridView1.DataKeys[e.RowIndex].Value.ToString();

            string groupname = ((TextBox)myrow.Cells[1].Controls[0]).Text.Trim();
            string state = ((DropDownList)myrow.FindControl("DDLState")).SelectedValue;

            bool ok = true;
            string errstr = "";

            groupname = cf.InitString(groupname);
            // The else-if chain stops at the first failure, so only one message is shown. The
            // duplicate query leaves out this row's own ID, so saving an unchanged name passes.
            if (groupname == "")
            {
                ok = false;
                errstr = "请输入开课组/系";
            }
            else if (groupname.Length > 20)
            {
                ok = false;
                errstr = "开课组/系不得大于20字";
            }
            else if (db.IsExistInTable(" select top 1 id from BS_Group where ID<>'" + id.Replace("'", "''") + "' and GroupName='" + groupname.Replace("'", "''") + "' "))
            {
                ok = false;
                errstr = "开课组/系[" + Server.HtmlEncode(groupname) + "]重复，编辑失败";
            }

            // State is checked only after the name checks pass, so a name error takes priority
            // over a state error.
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
                    // Quotes are doubled in the name and the ID. State is inserted as is because
                    // by this point it can only be Y or N.
                    string mycmd = " update BS_Group set GroupName='" + groupname.Replace("'", "''") + "',State='" + state + "' where ID='" + id.Replace("'", "''") + "' ";
                    db.ExcuteCommandSql(mycmd);

                    // EditIndex is reset before the rebind so the row renders read-only again.
                    // LabMsg is set after ShowData because ShowData overwrites it with the row
                    // count.
                    GridView1.EditIndex = -1;   //取消编辑状态
                    ShowData();
                    LabMsg.Text = "编辑开课组/系成功[" + Server.HtmlEncode(groupname) + "]";
                }
                catch (Exception e1)
                {
                    LabMsg.Text = "编辑开课组/系失败[" + Server.HtmlEncode(groupname) + "]" + Server.HtmlEncode(e1.Message);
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
            // Setting EditIndex and then rebinding makes that row render with its edit controls.
            GridView1.EditIndex = e.NewEditIndex;
            ShowData();
        }

        //为删除按钮添加确认提示
        protected void GridView1_RowDataBound(Object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Rows in edit mode carry the Edit flag, so they fail this test and are skipped.
                // In those rows Cells[4] does not hold the delete LinkButton.
                if ((e.Row.RowState == DataControlRowState.Normal || e.Row.RowState == DataControlRowState.Alternate))
                {
                    ((LinkButton)e.Row.Cells[4].Controls[0]).Attributes.Add("onclick", "javascript:return confirm('你确认要删除开课组/系\"" + e.Row.Cells[1].Text + "\"吗?')");
                }
            }
        }

        //删除资料
        protected void GridView1_RowDeleting(Object sender, GridViewDeleteEventArgs e)
        {
            // Two checks run in order: first TeaMapSub rows whose State is not 'D', then any
            // Student row with this GroupID. The first match blocks the delete and sets its
            // message.
            bool ok = true;
            string errstr = "";

            string id = GridView1.DataKeys[e.RowIndex].Value.ToString();

            try
            {
                string mycmd = " select top 1 ID from TeaMapSub where GroupID='" + id.Replace("'", "''") + "' and State<>'D' ";
                if (db.IsExistInTable(mycmd))
                {
                    ok = false;
                    errstr = "刪除一个开课组/系失败[" + GridView1.Rows[e.RowIndex].Cells[1].Text + "],其下有选课";
                    // The same type and the empty key are registered again at the end of this
                    // method. Only the first registration for a given type and key is emitted, so
                    // the script is still sent once.
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }

                if (ok == true)
                {
                    mycmd = " select top 1 ID from Student where GroupID='" + id.Replace("'", "''") + "' ";
                    if (db.IsExistInTable(mycmd))
                    {
                        ok = false;
                        errstr = "刪除一个开课组/系失败[" + GridView1.Rows[e.RowIndex].Cells[1].Text + "],其下有学生";
                        Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                    }
                }

                if (ok == true)
                {
                    mycmd = " delete from BS_Group where ID='" + id.Replace("'", "''") + "' ";
                    db.ExcuteCommandSql(mycmd);

                    // The name is read before ShowData rebinds, because after the rebind the row
                    // at RowIndex may hold a different group or may no longer exist.
                    String groupname = GridView1.Rows[e.RowIndex].Cells[1].Text;
                    GridView1.EditIndex = -1;
                    ShowData();
                    // errstr is reused here as the success text, and ok chooses the Info or Danger
                    // style below.
                    errstr = "刪除一个开课组/系成功[" + groupname + "]";
                }
            }
            catch
            {
                // Any exception from the checks or the delete ends here. The message shows the
                // group name but not the exception text.
                ok = false;
                errstr = "刪除一个开课组/系失败[" + GridView1.Rows[e.RowIndex].Cells[1].Text + "]";
            }

            // Info marks a successful delete. Every refusal or failure uses Danger.
            if (ok == true)
            {
                LabMsg.Text = errstr;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Info')", true);
            }
            else
            {
                LabMsg.Text = errstr;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        //取消编辑
        protected void GridView1_RowCancelingEdit(Object sender, GridViewCancelEditEventArgs e)
        {
            // Cancelling clears the edit row and rebinds, which discards the values typed into it.
            GridView1.EditIndex = -1;
            ShowData();
        }

        //换页设置
        protected void GridView1_PageIndexChanging(Object sender, GridViewPageEventArgs e)
        {
            // The page index must be set before the rebind so the grid shows the requested page.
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
            // Returning to the list rebinds it, so groups added in PanelAdd appear without another
            // request.
            PanelAdd.Visible = false;    //切换
            PanelData.Visible = true;   //切换
            ShowData();
        }

        protected void BT_Add_Click(object sender, EventArgs e)
        {
            bool ok = true;
            string errstr = "";

            string groupname = TxtSchAreaName.Text;
            // For a DropDownList, Text returns the selected value, so State gets the same Y/N
            // check as in the edit path.
            string state = DDLState.Text;

            groupname = cf.InitString(groupname);
            if (groupname == "")
            {
                ok = false;
                errstr = "请输入开课组/系";
            }
            else if (groupname.Length > 20)
            {
                ok = false;
                errstr = "开课组/系不得大于20字";
            }
            else if (db.IsExistInTable(" select top 1 id from BS_Group where GroupName='" + groupname.Replace("'", "''") + "' "))
            {
                ok = false;
                errstr = "开课组/系[" + Server.HtmlEncode(groupname) + "]已存在，不允許添加";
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
                    // The new ID is taken from at.AutoNewStrID(). The name has its quotes doubled,
                    // and State is already limited to Y or N.
                    string mycmd = " insert into BS_Group(ID,GroupName,State) values('" + at.AutoNewStrID() + "','" + groupname.Replace("'", "''") + "','" + state + "' ) ";
                    db.ExcuteCommandSql(mycmd);
                    LabMsg.Text = "添加开课组/系成功[" + Server.HtmlEncode(groupname) + "]";

                    // After a successful insert the form is cleared for the next entry. PanelAdd
                    // stays visible and the grid is not rebound until Button2 is clicked.
                    TxtSchAreaName.Text = "";
                    DDLState.Text = "";
                }
                catch (Exception e1)
                {
                    LabMsg.Text = "添加开课组/系失败[" + Server.HtmlEncode(groupname) + "]" + Server.HtmlEncode(e1.Message);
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
