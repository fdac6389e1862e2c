/*
 * Manages the BS_Grade table with a list panel and an add panel, switched by Button1 and Button2.
 * Whenever rows exist, the grid's page size is read from AccessRight, and each grid handler sets
 * EditIndex or PageIndex before ShowData rebinds. Edit and add pass the name through InitString,
 * then require it to be non-empty, at most 20 characters and unused by another row, with a Y/N
 * state. New rows get their ID from AutoTransfer. A grade can be deleted only when no BS_Class row
 * points to it through GradeID.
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
using System.Text;
using Galsalor.App_Code;

namespace Galsalor
{
    /// <summary>
    /// BS_Grade 的摘要说明
    /// </summary>
    public class BS_Grade : System.Web.UI.Page
    {
        protected Label LabMsg;
        protected Button Button2;
        protected Button Button1;
        protected Panel PanelAdd;
        protected TextBox TxtGradeName;
        protected DropDownList DDLState;
        protected Button BT_Add;
        protected Panel PanelData;
        protected GridView GridView1;

        /// <summary>
        /// These helpers are created with the page and shared by its handlers: database access,
        /// InitString, the access and page-size checks, and new-ID generation.
        /// </summary>
        ClassDatabase db = new ClassDatabase();
        CheckFunction cf = new CheckFunction();
        AccessRight ar = new AccessRight();
        AutoTransfer at = new AutoTransfer();


        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included.
            ar.AdminRight();
            if (!Page.IsPostBack)
            {
                ShowData();
                PanelData.Visible = true;
                PanelAdd.Visible = false;

            }
        }
        protected void ShowData()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(" select ID,GradeName,State from BS_Grade order by ID ");
                DataTable dt = db.SqlDataTable(sb.ToString());
                if (dt.Rows.Count > 0)
                {
                    // The page size is set only when rows exist, and before binding, so it applies
                    // to this bind.
                    GridView1.PageSize = ar.GridViewPageSize();
                    GridView1.DataSource = dt;
                    GridView1.DataBind();
                    LabMsg.Text = "当前共有资料数：" + dt.Rows.Count;
                }
                else
                {
                    // Binding with no data source clears the grid when the table is empty.
                    GridView1.DataBind();
                    LabMsg.Text = "当前无资料，请添加";

                }

            }
            catch (Exception Ex)
            {
                LabMsg.Text = Ex.Message;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        /// <summary>
        /// Validates the edited name and state of the row at e.RowIndex and saves them by that
        /// row's data key. The first failing check sets the message.
        /// </summary>
        protected void GridView1_RowUpdating(Object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow CurrentRow = GridView1.Rows[e.RowIndex];
            string ID = GridView1.DataKeys[e.RowIndex].Value.ToString();
            string ClassGrade = ((TextBox)CurrentRow.Cells[1].Controls[0]).Text.Trim();
            string state = ((DropDownList)CurrentRow.FindControl("DDLState")).SelectedValue;
            bool ok = true;
            string strresult = "";
            // The empty, length and duplicate tests apply to the InitString result, not the raw
            // text.
            ClassGrade = cf.InitString(ClassGrade);
            if (ClassGrade == "")
            {
                ok = false;
                strresult = "请输入年级名称";
            }
            else if (ClassGrade.Length > 20)
            {
                ok = false;
                strresult = "年级名称不得大于20字";
            }
            else if (db.IsExistInTable("select top 1 id from BS_Grade where ID<>'" + ID + "' and GradeName='" + ClassGrade + "' "))
            {
                ok = false;
                strresult = "年级名称[" + ClassGrade + "]重复，编辑失败";
            }
            // Skipped once ok is false, which keeps the name error as the message.
            if (ok == true && state != "Y" && state != "N")
            {
                ok = false;
                strresult = "状态值设定错误";
            }
            if (ok)
            {
                try
                {
                    // ID is quoted in the WHERE clause, matching the string IDs inserted by
                    // BT_Add_Click.
                    string strinitcmd = " update BS_Grade set GradeName='" + ClassGrade + "',State='" + state + "' where ID='" + ID + "' ";
                    db.ExcuteCommandSql(strinitcmd);
                    // Edit mode ends before the rebind, and the success text comes after it
                    // because ShowData overwrites LabMsg.
                    GridView1.EditIndex = -1;
                    ShowData();
                    LabMsg.Text = "编辑年级名称成功[" + ClassGrade + "]";

                }
                catch (Exception Ex)
                {
                    LabMsg.Text = "编辑年级名称失败[" + ClassGrade + "]" + Ex.Message;
                    Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);

                }
            }
            else
            {
                LabMsg.Text = strresult;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
        protected void GridView1_RowEditing(Object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            ShowData();
        }
        /// <summary>
        /// Adds a confirm prompt to the delete link in cell 4, naming the grade from cell 1. Rows
        /// in edit state are skipped.
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if (e.Row.RowState == DataControlRowState.Normal || e.Row.RowState == DataControlRowState.Alternate)
                {
                    ((LinkButton)e.Row.Cells[4].Controls[0]).Attributes.Add("onclick", "javascript:return confirm('你确认要删除年级名称\"" + e.Row.Cells[1].Text + "\"吗?')");
                }
            }
        }
        /// <summary>
        /// Deletes a grade only after checking BS_Class for rows whose GradeID matches. ok and
        /// strresult carry the outcome to a single block at the end, which picks Info or Danger
        /// styling.
        /// </summary>
        protected void GridView1_RowDeleting(Object sender, GridViewDeleteEventArgs e)
        {
            bool ok = true;
            string strresult = "";
            string ID = GridView1.DataKeys[e.RowIndex].Value.ToString();           
            try
            {
                string strcmd = " select top 1 ID from BS_Class where GradeID='" + ID + "' ";        
                // A class still under the grade blocks the delete, and nothing is changed.
                if (db.IsExistInTable(strcmd))
                {
                    ok = false;
                    strresult = "刪除一个年级失败[" + GridView1.Rows[e.RowIndex].Cells[1].Text + "],其下有班级";
                    Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }         
                if (ok)
                {
                     strcmd = " delete from BS_Grade where ID='" + ID + "' ";
                    db.ExcuteCommandSql(strcmd);
                    // The name is read before ShowData rebinds the grid, while the old row is
                    // still at this index.
                    string gradeName = GridView1.Rows[e.RowIndex].Cells[1].Text;
                    GridView1.EditIndex = -1;
                    ShowData();
                    strresult = "刪除一个年级成功[" + gradeName + "]";
                }
                
              
            }
            catch
            {
                // Any error, including one from the existence query, ends here with a message that
                // gives only the row's name.
                ok = false;
                strresult = "刪除一个年级失败[" + GridView1.Rows[e.RowIndex].Cells[1].Text + "]";
            }
            if (ok)
            {
                LabMsg.Text = strresult;
                // Success is styled Info, and every failure path uses Danger.
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Info')", true);
            }
            else
            {
                LabMsg.Text = strresult;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
        protected void GridView1_RowCancelingEdit(Object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            ShowData();
        }
        protected void GridView1_PageIndexChanging(Object sender, GridViewPageEventArgs e)
        {
            GridView1.PageIndex = e.NewPageIndex;
            ShowData();
        }

        /// <summary>
        /// Shows the add form and hides the list.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = true;
            PanelData.Visible = false;
        }
        /// <summary>
        /// Going back to the list reloads it, so grades added in the form appear.
        /// </summary>
        protected void Button2_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = false;
            PanelData.Visible = true;
            ShowData();
        }
        /// <summary>
        /// Runs the same name and state checks as the edit path, but the duplicate query compares
        /// against every row, since a new row has no ID to exclude.
        /// </summary>
        protected void BT_Add_Click(object sender, EventArgs e)
        {
            bool ok = true;
            string strresult = "";

            string ClassGrade = TxtGradeName.Text;
            string state = DDLState.Text;
            ClassGrade = cf.InitString(ClassGrade);
            if (ClassGrade == "")
            {
                ok = false;
                strresult = "请输入年级名称";
            }
            else if (ClassGrade.Length > 20)
            {
                ok = false;
                strresult = "年级名称不得大于20字";
            }
            else if (db.IsExistInTable("select top 1 id from BS_Grade where GradeName='" + ClassGrade + "' "))
            {
                ok = false;
                strresult = "年级名称[" + ClassGrade + "]已存在，不允許添加";
            }
            if (ok == true && state != "Y" && state != "N")
            {
                ok = false;
                strresult = "状态值设定错误";
            }
            if (ok)
            {
                try
                {
                    // The new ID comes from AutoNewStrID and is written as a quoted string
                    // together with the name and state.
                    string strcmd = " insert into BS_Grade(ID,GradeName,State) values('" + at.AutoNewStrID() + "','" + ClassGrade + "','" + state + "' ) ";
                    db.ExcuteCommandSql(strcmd);

                    LabMsg.Text = "添加年级名称成功[" + ClassGrade + "]";
                    // The form is cleared only after a successful insert, and the grid stays
                    // unbound until the list is shown again.
                    TxtGradeName.Text = "";
                    DDLState.Text = "";
                }
                catch (Exception Ex)
                {
                    LabMsg.Text = "添加年级名称失败[" + ClassGrade + "]" + Ex.Message;
                    Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = strresult;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
    }
}
