/*
 * Lets a user list, edit, delete and add rows of BS_SubTermination, each a start date, end date,
 * Y/N state and comment, on one ASP.NET page with a list panel and an add panel. Page_Load binds
 * the list only on the first request. The grid events set EditIndex or PageIndex and then call
 * ShowData to rebind, so the order is always set first, then rebind. Update and add run the same
 * chain of checks and stop at the first failure through the ok flag. Messages go to LabMsg, and
 * failures also register the client call ChangeMsgClass('Danger').
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Text;
using System.Data;
using System.Data.SqlClient;

using Galsalor.App_Code;

namespace Galsalor
{
    public class BS_SubTermination : Page
    {
        protected Label LabMsg;
        protected Button Button2;
        protected Button Button1;
        protected Panel PanelAdd;
        protected TextBox TxtDateStart;
        protected TextBox TxtDateEnd;
        protected DropDownList DDLState;
        protected TextBox TxtComment;
        protected Button BT_Add;
        protected Panel PanelData;
        protected GridView GridView1;

        ClassDatabase db = new ClassDatabase();
        CheckFunction cf = new CheckFunction();

        /// <summary>
        /// Doubles every single quote so the text can sit inside a quoted SQL literal, for example
        /// O'Neil becomes O''Neil; null becomes an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// ar.AdminRight() runs on every request, postbacks included, before anything else. Only
        /// the first request binds data and picks the list panel; on postbacks, binding is left to
        /// the event handlers below.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            AccessRight ar = new AccessRight();
            ar.AdminRight();

            if (!Page.IsPostBack)
            {
                ShowData();
                PanelData.Visible = true;
                PanelAdd.Visible = false;
            }
        }

        /// <summary>
        /// Loads every row ordered by ID, adds a ShortComment column for display and binds
        /// GridView1. Each grid event calls it afterwards, so the current EditIndex and PageIndex
        /// apply to freshly read data. Any exception is shown in LabMsg in the danger style instead
        /// of propagating.
        /// </summary>
        protected void ShowData()
        {
            try
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.Append(" select ID,DateStart,DateEnd,State,Comment from BS_SubTermination order by ID ");
                DataTable dataTable = db.SqlDataTable(strBuilder.ToString());

                if (dataTable.Rows.Count > 0)
                {
                    // ShortComment exists only in this DataTable and is never written back. Index
                    // 4 is Comment by its position in the select list, so reordering the select
                    // changes which column is shortened.
                    dataTable.Columns.Add("ShortComment", Type.GetType("System.String"));
                    foreach (DataRow dr in dataTable.Rows)
                    {
                        // A 12-character comment keeps characters 0 to 9 and gains an ellipsis, 11
                        // characters in all. A comment of exactly 10 characters is copied
                        // unchanged, and a DBNull value becomes an empty string through ToString.
                        if (dr[4].ToString().Length > 10)
                        {
                            dr["ShortComment"] = dr[4].ToString().Substring(0, 10) + "…";
                        }
                        else
                        {
                            dr["ShortComment"] = dr[4].ToString();
                        }
                    }

                    // Copies the table through its default view; with no sort or filter set on the
                    // view, the ORDER BY ID order is kept.
                    dataTable = dataTable.DefaultView.ToTable();
                    GridView1.DataSource = dataTable;
                    GridView1.DataBind();


                    LabMsg.Text = "当前共有资料数：" + dataTable.Rows.Count;
                }
                else
                {
                    // No DataSource is set on this path, so the bind shows no rows.
                    GridView1.DataBind();
                    LabMsg.Text = "当前无资料，请添加";
                }
            }
            catch (Exception ex)
            {
                LabMsg.Text = ex.Message;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        /// <summary>
        /// Reads the edited values from the row's template controls by ID and the key from
        /// DataKeys. Checks run in a fixed order: start date, end date, duplicate date pair, state,
        /// comment. The first failure sets errMsg and skips the rest. On success the row is
        /// written, edit mode ends and the grid rebinds. On failure the grid is not rebound.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            string strID = GridView1.DataKeys[e.RowIndex].Value.ToString();

            string strDateStart = ((TextBox)row.FindControl("TxtDateStartEdit")).Text;
            string strDateEnd = ((TextBox)row.FindControl("TxtDateEndEdit")).Text;
			// FindControl is scoped to the row, so this finds the edit template's DDLState, not
			// the DDLState field of the add panel.
			string strState = ((DropDownList)row.FindControl("DDLState")).SelectedValue;
            string strComment = ((TextBox)row.FindControl("TxtCommentEdit")).Text;
            string strSql;

            bool ok = true;
            string errMsg = "";

            // All three text values pass through cf.InitString before any empty or length check,
            // so the checks see its output rather than the raw text.
            strDateStart = cf.InitString(strDateStart);
            strDateEnd = cf.InitString(strDateEnd);
            strComment = cf.InitString(strComment);

            if (strDateStart == "")
            {
                ok = false;
                errMsg = "请输入开始时间";
            }
            else if (strDateStart.Length!=10)
            {
                ok = false;
                errMsg = "开始时间长度异常";
            }
            // 结束时间
            if (ok)
            {
                if (strDateEnd == "")
                {
                    ok = false;
                    errMsg = "请输入结束时间";
                }
                else if (strDateEnd.Length != 10)
                {
                    ok = false;
                    errMsg = "结束时间长度异常";
                }
            }

            if (ok)
            {
                // ID<>strID leaves out the row being edited, so saving a row with its own
                // unchanged dates is not a clash. Only an exact match on both dates counts; ranges
                // that merely overlap do not.
                if (db.IsExistInTable(" select top 1 id from BS_SubTermination where ID<>" + strID + " and DateStart='" + SqlText(strDateStart) + "' and DateEnd='" + SqlText(strDateEnd) + "' "))
                {
                    ok = false;
                    errMsg = "报名时间[" + strDateStart + "~" + strDateEnd + "]重复，编辑失败";
                }
            }

            if (ok)
            {
                // Only the exact values Y and N pass; any other value, including an empty one, is
                // rejected.
                if (strState != "Y" && strState != "N")
                {
                    ok = false;
                    errMsg = "状态值设定错误";
                }
            }

            if (ok)
            {
                if (strComment == "")
                {
                    // An empty comment is stored as a single space, the same as in BT_Add_Click.
                    // The 200 limit counts characters of the InitString output.
                    strComment = " ";
                }
                else if (strComment.Length > 200)
                {
                    ok = false;
                    errMsg = "备注不得大于200字";
                }
            }

            if (ok)
            {
                try
                {
                    strSql = " update BS_SubTermination set DateStart='" + SqlText(strDateStart) + "',DateEnd='" + SqlText(strDateEnd) + "',State='" + SqlText(strState) + "',Comment='" + SqlText(strComment) + "' where ID=" + strID + " ";
                    db.ExcuteCommandSql(strSql);

                    // EditIndex is reset before ShowData so the rebind renders the row in read
                    // mode. LabMsg is set after ShowData because ShowData overwrites it with the
                    // row count.
                    GridView1.EditIndex = -1;
                    ShowData();
                    LabMsg.Text = "编辑报名时间成功[" + strDateStart + "~" + strDateEnd + "]";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "编辑报名时间失败[" + strDateStart + "~" + strDateEnd + "]" + ex.Message;
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = errMsg;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        /// <summary>
        /// Setting EditIndex alone does not redraw the grid; the rebind makes the chosen row render
        /// with its edit template.
        /// </summary>
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            ShowData();
        }

        /// <summary>
        /// Adds a browser confirm prompt to the delete link of data rows in plain Normal or
        /// Alternate state, quoting the text of cells 1 and 2. A row in edit mode has a combined
        /// state that equals neither value, so it is skipped. The cast relies on the first control
        /// of cell 6 being a LinkButton in read mode.
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if (e.Row.RowState == DataControlRowState.Normal || e.Row.RowState == DataControlRowState.Alternate)
                {
                    ((LinkButton)e.Row.Cells[6].Controls[0]).Attributes.Add("onclick", "javascript:return confirm('你确认要删除报名时间\"" + e.Row.Cells[1].Text + "~" + e.Row.Cells[2].Text + "\"吗?')");
                }
            }
        }

        /// <summary>
        /// Deletes by the row's data key and then rebinds. A failure at any step, including the
        /// rebind, ends in the catch block.
        /// </summary>
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            string strID = GridView1.DataKeys[e.RowIndex].Value.ToString();
            try
            {
                string strSql = " delete from BS_SubTermination where ID='" + SqlText(strID) + "' ";
                db.ExcuteCommandSql(strSql);

                // Read before ShowData, because after the rebind Rows holds fresh data and
                // e.RowIndex may point at another row or none.
                string strDates = GridView1.Rows[e.RowIndex].Cells[1].Text + "~" + GridView1.Rows[e.RowIndex].Cells[2].Text;

                GridView1.EditIndex = -1;
                ShowData();
                LabMsg.Text = "刪除一个报名时间成功[" + strDates + "]";
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Info')", true);
            }
            catch
            {
                // The message quotes only the start date cell; the exception text is not shown.
                LabMsg.Text = "刪除一个报名时间失败[" + GridView1.Rows[e.RowIndex].Cells[1].Text + "]";
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        /// <summary>
        /// The typed values are discarded because the grid is rebound from the table.
        /// </summary>
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            ShowData();
        }

        /// <summary>
        /// The new index must be set before the rebind; the grid pages over the full table that
        /// ShowData loads each time.
        /// </summary>
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            GridView1.PageIndex = e.NewPageIndex;
            ShowData();
        }


        /// <summary>
        /// Shows the add form and hides the list without binding anything; Button1_Click below does
        /// the same.
        /// </summary>
        protected void PanelAdd_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = true;
            PanelData.Visible = false;
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = true;
            PanelData.Visible = false;
        }

        /// <summary>
        /// Rebinds on the way back so rows added while the form was open appear in the list.
        /// </summary>
        protected void Button2_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = false;
            PanelData.Visible = true;

            ShowData();
        }

        /// <summary>
        /// Validates the add form in the same order as GridView1_RowUpdating, except that the
        /// duplicate check excludes no ID, and then inserts without an ID value.
        /// </summary>
        protected void BT_Add_Click(object sender, EventArgs e)
        {
            bool ok = true;
            string errMsg = "";

            string strDateStart = TxtDateStart.Text;
            string strDateEnd = TxtDateEnd.Text;
            // Text on a DropDownList returns the selected value, so the Y/N check compares values,
            // not display text.
            string strState = DDLState.Text;
            string strComment = TxtComment.Text;
            string strSql;

            strDateStart = cf.InitString(strDateStart);
            strDateEnd = cf.InitString(strDateEnd);
            strComment = cf.InitString(strComment);

            if (strDateStart == "")
            {
                ok = false;
                errMsg = "请输入开始时间";
            }
            else if (strDateStart.Length != 10)
            {
                ok = false;
                errMsg = "开始时间长度异常";
            }

            // 结束时间
            if (ok)
            {
                if (strDateEnd == "")
                {
                    ok = false;
                    errMsg = "请输入结束时间";
                }
                else if (strDateEnd.Length != 10)
                {
                    ok = false;
                    errMsg = "结束时间长度异常";
                }
            }

            if (ok)
            {
                if (db.IsExistInTable(" select top 1 id from BS_SubTermination where DateStart='" + SqlText(strDateStart) + "' and DateEnd='" + SqlText(strDateEnd) + "' "))
                {
                    ok = false;
                    errMsg = "报名时间[" + strDateStart + "~" + strDateEnd + "]已存在，不允許添加";
                }
            }

            if (ok)
            {
                if (strState != "Y" && strState != "N")
                {
                    ok = false;
                    errMsg = "状态值设定错误";
                }
            }

            if (ok)
            {
                if (strComment == "")
                {
                    strComment = " ";
                }
                else if (strComment.Length > 200)
                {
                    ok = false;
                    errMsg = "备注不得大于200字";
                }
            }

            // On success the add panel stays visible and the grid is not rebound; the list
            // refreshes when Button2_Click returns to it.
            if (ok)
            {
                try
                {
                    strSql = " insert into BS_SubTermination(DateStart,DateEnd,State,Comment) values('" + SqlText(strDateStart) + "','" + SqlText(strDateEnd) + "','" + SqlText(strState) + "','" + SqlText(strComment) + "' ) ";
                    db.ExcuteCommandSql(strSql);
                    LabMsg.Text = "添加报名时间成功[" + strDateStart + "~" + strDateEnd + "]";

                    // The fields are cleared only after a successful insert, so a failed insert
                    // keeps the typed values for correction.
                    TxtDateStart.Text = "";
                    TxtDateEnd.Text = "";
                    DDLState.Text = "";
                    TxtComment.Text = "";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "添加报名时间失败[" + strDateStart + "~" + strDateEnd + "]" + ex.Message;
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = errMsg;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
    }
}
