/*
 * Manages the BS_SubType table of names, each with a Y/N state and a comment, through a list panel
 * with an editable GridView and an add panel. It follows the same pattern as BS_SubTermination:
 * grid events set EditIndex or PageIndex and call ShowData to rebind, while edit and add validate
 * in a fixed order and stop at the first failure. IDs are strings; new ones come from
 * at.AutoNewStrID(), and every ID placed in SQL is quoted and passed through SqlText. A delete is
 * refused while any BS_SubName row points at the type through SubTypeID.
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
    public class BS_SubType : Page
    {
        protected Label LabMsg;
        protected Button Button2;
        protected Button Button1;
        protected Panel PanelAdd;
        protected TextBox TxtSubName;
        protected DropDownList DDLState;
        protected TextBox TxtComment;
        protected Button BT_Add;
        protected Panel PanelData;
        protected GridView GridView1;

        ClassDatabase db = new ClassDatabase();
        /// <summary>
        /// Used by Page_Load and by ShowData, which takes the grid page size from it.
        /// </summary>
        AccessRight ar = new AccessRight();
        AutoTransfer at = new AutoTransfer();

        /// <summary>
        /// Each single quote becomes two so the value fits inside a quoted SQL literal; null
        /// becomes an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// ar.AdminRight() runs on every request before anything else; only the first request binds
        /// the list and picks the list panel.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            ar.AdminRight();

            if (!Page.IsPostBack)
            {
                ShowData();
                PanelData.Visible = true;
                PanelAdd.Visible = false;
            }
        }

        /// <summary>
        /// Loads all rows ordered by ID, adds ShortComment from column 3 (Comment) cut to 10
        /// characters plus an ellipsis, and binds. Errors are shown in LabMsg in the danger style
        /// instead of propagating.
        /// </summary>
        protected void ShowData()
        {
            try
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.Append(" select ID,SubName,State,Comment from BS_SubType order by ID ");
                DataTable dataTable = db.SqlDataTable(strBuilder.ToString());

                if (dataTable.Rows.Count > 0)
                {
                    dataTable.Columns.Add("ShortComment", Type.GetType("System.String"));
                    foreach (DataRow dr in dataTable.Rows)
                    {
                        if (dr[3].ToString().Length > 10)
                        {
                            dr["ShortComment"] = dr[3].ToString().Substring(0, 10) + "…";
                        }
                        else
                        {
                            dr["ShortComment"] = dr[3].ToString();
                        }
                    }

                    dataTable = dataTable.DefaultView.ToTable();

                    // Set on every bind with rows, before DataBind, so this bind is split into
                    // pages of that size. The empty branch leaves PageSize unchanged.
                    GridView1.PageSize = ar.GridViewPageSize();
                    GridView1.DataSource = dataTable;
                    GridView1.DataBind();

                    LabMsg.Text = "当前共有资料数：" + dataTable.Rows.Count;
                }
                else
                {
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
        /// Cell 1's first control gives SubName by position, not by ID, so moving that column
        /// changes what is read. Only SubName is trimmed; Comment is used as typed.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            string ID = GridView1.DataKeys[e.RowIndex].Value.ToString();

            string _SubName = ((TextBox)row.Cells[1].Controls[0]).Text.Trim();
			string _State = ((DropDownList)row.FindControl("DDLState")).SelectedValue;
            string _Comment = ((TextBox)row.FindControl("TxtCommentEdit")).Text;
            string strSql;

            bool ok = true;
            string errMsg = "";

            // Checks go in order: empty, then longer than 20, then duplicate. The database is
            // queried only for a non-empty name of at most 20 characters, so a 21-character name
            // fails before any query runs.
            if (_SubName=="")
            {
                ok = false;
                errMsg = "请输入课程类型";
            }
            else if (_SubName.Length > 20)
            {
                ok = false;
                errMsg = "课程类型不得大于20字";
            }
            else if (db.IsExistInTable(" select top 1 id from BS_SubType where ID<>'" + SqlText(ID) + "' and SubName='" + SqlText(_SubName) + "' "))
            {
                ok = false;
                errMsg = "课程类型[" + _SubName + "]重复，编辑失败";
            }

            if (ok)
            {
                if (_State != "Y" && _State != "N")
                {
                    ok = false;
                    errMsg = "状态值设定错误";
                }
            }

            if (ok)
            {
                if (_Comment == "")
                {
                    // An empty comment is stored as a single space; otherwise the limit is 200
                    // characters.
                    _Comment = " ";
                }
                else if (_Comment.Length > 200)
                {
                    ok = false;
                    errMsg = "备注不得大于200字";
                }
            }



            if (ok)
            {
                try
                {
                    strSql = " update BS_SubType set SubName='" + SqlText(_SubName) + "',State='" + SqlText(_State) + "',Comment='" + SqlText(_Comment) + "' where ID='" + SqlText(ID) + "' ";
                    db.ExcuteCommandSql(strSql);

                    // EditIndex is reset before the rebind so the row shows in read mode. LabMsg
                    // is set after ShowData because ShowData overwrites it with the row count.
                    GridView1.EditIndex = -1;
                    ShowData();
                    LabMsg.Text = "编辑课程类型成功[" + _SubName + "]";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "编辑课程类型失败[" + _SubName + "]" + ex.Message;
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
        /// The rebind is what renders the chosen row with its edit controls.
        /// </summary>
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            ShowData();
        }

        /// <summary>
        /// Adds a confirm prompt quoting cell 1 to the delete link in cell 5, only for rows in
        /// plain Normal or Alternate state; rows being edited are skipped.
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if (e.Row.RowState == DataControlRowState.Normal || e.Row.RowState == DataControlRowState.Alternate)
                {
                    ((LinkButton)e.Row.Cells[5].Controls[0]).Attributes.Add("onclick", "javascript:return confirm('你确认要删除课程类型\"" + e.Row.Cells[1].Text + "\"吗?')");
                }
            }
        }

        /// <summary>
        /// Refuses the delete while BS_SubName has any row with this SubTypeID; otherwise deletes
        /// and rebinds. ok and errMsg carry the outcome, including the success text, to one block
        /// at the end that picks the Info or Danger style.
        /// </summary>
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            bool ok = true;
            string errMsg = "";

            string ID = GridView1.DataKeys[e.RowIndex].Value.ToString();
            try
            {
                // 检查该课程类型下是否有课程
                string strSql = " select top 1 ID from BS_SubName where SubTypeID='" + SqlText(ID) + "' ";
                if(db.IsExistInTable(strSql))
                { 
                    ok = false;
                    errMsg = "刪除一个课程类型失败[" + GridView1.Rows[e.RowIndex].Cells[1].Text + "],其下有课程";
                    // The final block registers the same type and empty key again, and
                    // ClientScriptManager keeps only the first registration for a key, so the
                    // style is applied once.
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }

                if (ok)
                {
                    strSql = " delete from BS_SubType where ID='" + SqlText(ID) + "' ";
                    db.ExcuteCommandSql(strSql);

                    // Read before ShowData, so the name comes from the deleted row and not from
                    // the rebound grid.
                    string _SubName = GridView1.Rows[e.RowIndex].Cells[1].Text;

                    GridView1.EditIndex = -1;
                    ShowData();
                    errMsg = "刪除一个课程类型成功[" + _SubName + "]";
                }
            }
            catch
            {
                // Exceptions from the check, the delete or the rebind all end here and report
                // failure using the name in the current Rows.
                ok = false;
                errMsg = "刪除一个课程类型失败[" + GridView1.Rows[e.RowIndex].Cells[1].Text + "]";
            }

            if (ok)
            {
                LabMsg.Text = errMsg;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Info')", true);
            }
            else
            {
                LabMsg.Text = errMsg;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        /// <summary>
        /// Rebinding from the table drops any values typed in edit mode.
        /// </summary>
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            ShowData();
        }

        /// <summary>
        /// PageIndex must be set before ShowData, which rebinds the whole table.
        /// </summary>
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            GridView1.PageIndex = e.NewPageIndex;
            ShowData();
        }

        /// <summary>
        /// Shows the add form only; nothing is bound until Button2_Click.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = true;
            PanelData.Visible = false;
        }

        /// <summary>
        /// Rebinds on return so rows added in the form appear in the list.
        /// </summary>
        protected void Button2_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = false;
            PanelData.Visible = true;

            ShowData();
        }

        /// <summary>
        /// Unlike the edit path, the name is not trimmed, so leading or trailing spaces count
        /// towards the 20-character limit and take part in the duplicate match.
        /// </summary>
        protected void BT_Add_Click(object sender, EventArgs e)
        {
            bool ok = true;
            string errMsg = "";

            string _SubName = TxtSubName.Text;
            string _State = DDLState.Text;
            string _Comment = TxtComment.Text;
            string strSql;

            if (_SubName=="")
            {
                ok = false;
                errMsg = "请输入课程类型";
            }
            else if (_SubName.Length > 20)
            {
                ok = false;
                errMsg = "课程类型不得大于20字";
            }
            else if (db.IsExistInTable(" select top 1 id from BS_SubType where SubName='" + SqlText(_SubName) + "' "))
            {
                ok = false;
                errMsg = "课程类型[" + _SubName + "]已存在，不允許添加";
            }

            if (ok)
            {
                if (_State != "Y" && _State != "N")
                {
                    ok = false;
                    errMsg = "状态值设定错误";
                }
            }

            if (ok)
            {
                if (_Comment == "")
                {
                    _Comment = " ";
                }
                else if (_Comment.Length > 200)
                {
                    ok = false;
                    errMsg = "备注不得大于200字";
                }
            }

            if (ok)
            {
                try
                {
                    // The ID is generated only after all checks pass and just before the insert;
                    // it is a string, quoted like every other ID on this page.
                    string ID = at.AutoNewStrID();
                    strSql = " insert into BS_SubType(ID,SubName,State,Comment) values('" + SqlText(ID) + "','" + SqlText(_SubName) + "','" + SqlText(_State) + "','" + SqlText(_Comment) + "' ) ";
                    db.ExcuteCommandSql(strSql);
                    LabMsg.Text = "添加课程类型成功[" + _SubName + "]";

                    // The fields are cleared only after a successful insert. The grid is not
                    // rebound here, so the list updates when Button2_Click returns to it.
                    TxtSubName.Text = "";
                    DDLState.Text= "";
                    TxtComment.Text = "";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "添加课程类型失败[" + _SubName + "]" + ex.Message;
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
