/*
 * Lists teacher-to-subject records (TeaMapSub joined to subject name, teacher, schedule time,
 * subject and subject type) for administrators and lets them change a record's state, open records
 * in the detail page, or delete them in bulk by setting State to 'D'. Rows already in state 'D'
 * are never listed. Every handler that changes the grid's page, edit row or data calls ShowData
 * afterwards, which re-queries the database and rebinds GridView1. The admin check runs on every
 * request before anything else, and the schedule-time dropdown is filled only on the first request
 * because the default query filters on its selected value.
 */
using System;
using System.Web.UI;
using System.Data;
using System.Collections.Generic;

namespace Galsalor
{
    public partial class Release : Page
    {

        /// <summary>
        /// Helpers kept for the page's lifetime: db runs SQL text and binds lists, cf processes
        /// input, ar handles admin access and settings, at translates and fills state values.
        /// </summary>
        App_Code.ClassDatabase db = new App_Code.ClassDatabase();
        App_Code.CheckFunction cf = new App_Code.CheckFunction();
        App_Code.AccessRight ar = new App_Code.AccessRight();
        App_Code.AutoTransfer at = new App_Code.AutoTransfer();

        protected void Page_Load(object sender, EventArgs e)
        {
            ar.AdminRight();
            // True only on the first GET; on postbacks the dropdown and grid keep their contents
            // through view state.
            if (!Page.IsPostBack == true)
            {
                PanelData.Visible = true;
                // Fills the schedule-time dropdown from BS_SchTime rows with State='Y', ordered by
                // ID; this must run before ShowData, whose default query reads
                // DDLSchTimeID.SelectedValue.
                db.BindDDLList(DDLSchTimeID, "N", "BS_SchTime", "ID", "SchTimeName", "State='Y'", "ID");
                ShowData();
            }
        }
        /// <summary>
        /// Builds one of two queries, runs it, adds a display column for the state, and binds the
        /// result to GridView1; it also overwrites LabMsg, so callers that want their own message
        /// must set it after calling this.
        /// </summary>
        protected void ShowData()
        {
            try
            {
                string strSearchUser = TxtSearchUser.Text;
                // The processed search text picks the query: empty means filter by the selected
                // schedule time, anything else means search by subject name.
                strSearchUser = cf.InitString(strSearchUser);
                System.Text.StringBuilder st = new System.Text.StringBuilder();
                if (strSearchUser == "")
                {
                    st.Append(" select TMS.ID,TMS.SubTitle,TMS.State,TMS.Comment,SN.SubName,T.TeaName,");
                    st.Append(" ST.SchTimeName,SJ.SubName as SJName,STY.SubName as STYName ");
                    st.Append(" from TeaMapSub TMS ");
                    st.Append(" inner join BS_SubName SN on SN.ID=TMS.SubNameID ");
                    st.Append(" inner join Teacher T on T.ID=TMS.TeacherID ");
                    st.Append(" inner join BS_SchTime ST on ST.ID=TMS.SchTimeID ");
                    st.Append(" inner join BS_Subject SJ on SJ.ID=SN.SubjectID ");
                    st.Append(" inner join BS_SubType STY on STY.ID=SN.SubTypeID ");
                    // Single quotes in the selected value are doubled so it stays inside the
                    // quoted literal.
                    st.AppendFormat(" where ST.ID='{0}' ", DDLSchTimeID.SelectedValue.Replace("'", "''"));
                    st.Append(" and TMS.State<>'D' order by TMS.ID desc ");
                }
                else
                {
                    st.Clear();
                    st.Append(" select TMS.ID,TMS.SubTitle,TMS.State,TMS.Comment,SN.SubName,T.TeaName,");
                    st.Append(" ST.SchTimeName,SJ.SubName as SJName,STY.SubName as STYName ");
                    st.Append(" from TeaMapSub TMS ");
                    st.Append(" inner join BS_SubName SN on SN.ID=TMS.SubNameID ");
                    st.Append(" inner join Teacher T on T.ID=TMS.TeacherID ");
                    st.Append(" inner join BS_SchTime ST on ST.ID=TMS.SchTimeID ");
                    st.Append(" inner join BS_Subject SJ on SJ.ID=SN.SubjectID ");
                    st.Append(" inner join BS_SubType STY on STY.ID=SN.SubTypeID ");
                    // A name search matches the text anywhere in SN.SubName and ignores the
                    // schedule-time dropdown, so records from every schedule time can appear.
                    st.AppendFormat(" where SN.SubName like '%{0}%' ", strSearchUser.Replace("'", "''"));
                    st.Append(" and TMS.State<>'D' order by TMS.ID desc ");
                }
                DataTable dt = db.SqlDataTable(st.ToString());
                if (dt.Rows.Count > 0)
                {                    
                    // StateName is added after the query because the readable label comes from
                    // at.TranMapSubState, not from the database; each row's State code is
                    // translated in turn.
                    dt.Columns.Add("StateName", Type.GetType("System.String"));

                    foreach (DataRow row in dt.Rows)
                    {
                        row["StateName"] = at.TranMapSubState(row["State"].ToString());
                    }
                    dt = dt.DefaultView.ToTable();

                    // The page size comes from the shared admin setting on every bind.
                    GridView1.PageSize = ar.GridViewPageSize();
                    GridView1.DataSource = dt;
                    GridView1.DataBind();
                    // Reports the total number of matching rows, not the number on the current
                    // grid page.
                    LabMsg.Text = "当前共有资料数：" + dt.Rows.Count;
                }
                else
                {
                    // With no rows the grid is rebound without assigning the empty table, and the
                    // label asks for other search conditions.
                    GridView1.DataBind();
                    LabMsg.Text = "请根据合适的条件查询";
                }
            }
            catch (Exception err)
            {
                // Any failure in building, querying or binding is shown as the raw exception
                // message; the grid keeps what it last displayed.
                LabMsg.Text = err.Message;
            }
        }
        protected void BtSearch_Click(object sender, EventArgs e)
        {
            ShowData();
        }
        /// <summary>
        /// Saves the state picked in the edit row's DDLState after two layers of checks: the new
        /// value must be non-empty and must not be 'Y', since approval is done from the course
        /// detail page; then the stored record must exist and must not be in state 'D'. Only then
        /// are State and EditDate updated.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, System.Web.UI.WebControls.GridViewUpdateEventArgs e)
        {
            System.Web.UI.WebControls.GridViewRow row = GridView1.Rows[e.RowIndex];
            // The record ID comes from the grid's data key for the edited row, with quotes doubled
            // for the SQL below.
            string StrID = GridView1.DataKeys[e.RowIndex].Value.ToString().Replace("'", "''");
            // The text of cell 2 is used only to name the record in the result message.
            string StrCourseName = row.Cells[2].Text;
            string StrState = ((System.Web.UI.WebControls.DropDownList)row.FindControl("DDLState")).SelectedValue;
            bool ok = true;
            string Msg = "";
            if (ok == true)
            {
                if (cf.IsNullOrEmpty(StrState) == true)
                {
                    ok = false;
                    Msg = "状态值设定错误";
                }
                else if (StrState == "Y")
                {                    
                    ok = false;
                    Msg = "核准请点开课程明细进行操作";
                }
            }
            if (ok == true)
            {
                // Re-reads the stored record so the check uses the current database state rather
                // than the grid's copy; only column 0, State, is examined.
                string SqlCmd = "select TMS.State,TMS.ApplyQuantity,SubNameID,SchTimeID from TeaMapSub TMS where TMS.ID='" + StrID + "'";
                DataTable dtState = db.SqlDataTable(SqlCmd);
                if (dtState.Rows.Count <= 0)
                {
                    ok = false;
                    Msg = "保存的数据不存在";
                }
                else if (dtState.Rows[0][0].ToString() == "D")
                {
                    ok = false;
                    Msg = "状态为已删除的资料,不允许修改";
                }
            }
            if (ok == true)
            {
                try
                {
                    // EditDate is stored as server local time in a sortable text form, for example
                    // 2024-03-05 14:07:09.
                    string StrDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);
                    string sqlGO = " update TeaMapSub set State='" + StrState.Replace("'", "''") + "',EditDate='" + StrDate + "'";
                    sqlGO = sqlGO + " where ID='" + StrID + "' ";
                    db.ExcuteCommandSql(sqlGO);
                    // Leaves edit mode before rebinding so the grid redraws the row in read-only
                    // form.
                    GridView1.EditIndex = -1;
                    ShowData();
                    // Set after ShowData so this message replaces the row count that ShowData
                    // writes.
                    LabMsg.Text = "修改选课状态成功[" + StrCourseName + "]";
                }
                catch (Exception E)
                {
                    LabMsg.Text = "编辑课程名称失败[" + StrCourseName + "]" + E.Message;
                    // Adds a client script that switches the message label to its 'Danger' style;
                    // the empty key means it is registered at most once per request.
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = Msg;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
        protected void GridView1_RowEditing(object sender, System.Web.UI.WebControls.GridViewEditEventArgs e)
        {
            // Putting the row into edit mode needs a rebind so the grid renders that row's edit
            // template.
            GridView1.EditIndex = e.NewEditIndex;
            ShowData();
        }
        /// <summary>
        /// For each data row that contains a DDLState dropdown, fills it with the state options and
        /// preselects the row's current State; if the stored code is not among the options, the
        /// default selection stays.
        /// </summary>
        protected void GridView1_RowDataBound(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
        {
            if (e.Row.RowType == System.Web.UI.WebControls.DataControlRowType.DataRow)
            {
                System.Web.UI.WebControls.DropDownList DDL = (System.Web.UI.WebControls.DropDownList)e.Row.FindControl("DDLState");
                if (DDL != null)
                {
                    at.DDLForState(DDL);
                    if (DDL != null)
                    {
                        // DataItem is a DataRowView because ShowData binds a DataTable.
                        string checkstate = ((System.Data.DataRowView)e.Row.DataItem)["State"].ToString();
                        System.Web.UI.WebControls.ListItem li = DDL.Items.FindByValue(checkstate);
                        if (li != null)
                        {
                            // Clears any existing selection first, because a DropDownList throws
                            // when more than one item is marked selected.
                            DDL.SelectedIndex = -1;
                            li.Selected = true;
                        }
                    }
                }
            }
        }
        protected void GridView1_RowCancelingEdit(object sender, System.Web.UI.WebControls.GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            ShowData();
        }
        protected void GridView1_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e)
        {
            // Paging re-runs the whole query; the grid then shows only the slice for the new page
            // index.
            GridView1.PageIndex = e.NewPageIndex;
            ShowData();
        }
        protected void BtMenuList_Click(object sender, EventArgs e)
        {
            PanelData.Visible = true;
            ShowData();
        }
        /// <summary>
        /// Collects the data keys of the checked rows on the current grid page; with none checked
        /// it shows an error and stops, otherwise it redirects to ViewSub.aspx with a checked ID in
        /// the query string.
        /// </summary>
        protected void BtMenuEdit_Click(object sender, EventArgs e)
        {
            int i = 0;
            List<String> items = new List<string>();
            for (int j = 0; j < GridView1.Rows.Count; j++)
            {
                // The checkbox sits in the first cell; only rows on the page currently shown are
                // visited.
                System.Web.UI.WebControls.CheckBox ck = (System.Web.UI.WebControls.CheckBox)GridView1.Rows[j].Cells[0].FindControl("CheckSelect");
                string waitdelID = GridView1.DataKeys[j].Value.ToString();
                if (ck.Checked == true)
                {
                    i = i + 1;
                    items.Add(waitdelID);
                }
            }
            if (i == 0)
            {
                LabMsg.Text = "请勾选需要修改的数据";
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                return;
            }
            try
            {
                foreach (string item in items)
                {
                    if (item != "")
                    {
                        // A non-empty checked ID sends the browser to the detail page with that ID
                        // as the ID parameter.
                        Response.Redirect("~/Admin/ViewSub.aspx?ID=" + item ?? "");
                    }
                }
                ShowData();
                LabMsg.Text = "打开了[" + i + "]笔数据";
            }
            catch (Exception E)
            {
                LabMsg.Text = "打开数据失败[" + i + "]" + E.Message;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
        /// <summary>
        /// Deletes the checked rows on the current page in two passes: first every checked row is
        /// re-read and checked, stopping at the first that is missing, already 'D' or approved
        /// ('Y'); only if all pass is each one updated to State='D'. For example, if the third row
        /// on the page is checked and approved, the message names row 3 and nothing is deleted.
        /// </summary>
        protected void BtMenuDel_Click(object sender, EventArgs e)
        {
            bool ok = true;
            string Msg = "";
            int i = 0;
            List<String> items = new List<string>();
            string SqlCmd = "";
            for (int j = 0; j < GridView1.Rows.Count; j++)
            {
                System.Web.UI.WebControls.CheckBox ck = (System.Web.UI.WebControls.CheckBox)GridView1.Rows[j].Cells[0].FindControl("CheckSelect");
                string waitdelID = GridView1.DataKeys[j].Value.ToString();
                if (ck.Checked == true)
                {                    
                    SqlCmd = "select TMS.State,TMS.ApplyQuantity,SubNameID,SchTimeID from TeaMapSub TMS where TMS.ID='" + waitdelID.Replace("'", "''") + "'";
                    DataTable dtState = db.SqlDataTable(SqlCmd);
                    if (dtState.Rows.Count <= 0)
                    {
                        ok = false;
                        // The row number is the 1-based position on the current grid page, not the
                        // record ID.
                        Msg = "第" + (j + 1) + "笔数据不存在";
                        break;
                    }
                    else if (dtState.Rows[0][0].ToString() == "D")
                    {
                        ok = false;
                        Msg = "第" + (j + 1) + "笔数据为已删除的资料,不允许重复删除";
                        break;
                    }
                    else if (dtState.Rows[0][0].ToString() == "Y")
                    {
                        ok = false;
                        Msg = "第" + (j + 1) + "笔数据已审核通过,不允许删除";
                        break;
                    }
                    else
                    {
                        i = i + 1;
                        items.Add(waitdelID);
                    }
                }
            }
            if (ok == true)
            {
                if (i == 0)
                {
                    LabMsg.Text = "请勾选需要删除的数据";
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
                else
                {                    
                    try
                    {
                        foreach (string item in items)
                        {
                            // Each update gets its own timestamp, taken just before that row is
                            // written.
                            string StrDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);

                            if (item != "")
                            {
                                SqlCmd = "update TeaMapSub set State='D',EditDate='" + StrDate + "' where ID='" + item.Replace("'", "''") + "'";
                                db.ExcuteCommandSql(SqlCmd);
                            }
                        }
                        // Rebinding first removes the deleted rows from view; the message is set
                        // afterwards so it replaces the row count.
                        ShowData();
                        LabMsg.Text = "删除[" + i + "]笔数据成功";
                    }
                    catch (Exception E)
                    {
                        LabMsg.Text = "删除数据失败[" + i + "]" + E.Message;
                        Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                    }
                }                
            }
            else
            {
                LabMsg.Text = Msg;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
            // Registered under its own key on every outcome so it is emitted alongside the
            // 'Danger' script; it runs the client dialog's close call.
            Page.ClientScript.RegisterStartupScript(Page.GetType(), "close", "$(this).dialog('close')", true);
        }

    }
}
