/*
 * Maintains the records of table BS_SubName, each pointing at a BS_Subject row and a BS_SubType
 * row, on one page with three panels: a grid list (PanelData), an add form (PanelAdd) and an edit
 * form (PanelEdit), of which each menu handler shows one. Every handler that changes the grid's
 * page, edit row or contents calls ShowData to query and rebind it, and RowDataBound then fills
 * the per-row dropdowns. Edits go either through the grid's inline edit row or through the edit
 * panel, which BtMenuEdit_Click fills from a single checked row before BT_Edit_Click saves it. Add
 * and both edit paths run ordered checks where the first failure sets the message and the validate
 * flag skips the rest, and any failure writes LabMsg and registers the client call
 * ChangeMsgClass('Danger').
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using Galsalor.App_Code;

namespace Galsalor
{
    public partial class BS_SubName : System.Web.UI.Page
    {
        /// <summary>
        /// ClassDatabase runs every query and command on this page; cf, ar and at supply the string
        /// preparation, the access call and the new IDs used below.
        /// </summary>
        ClassDatabase db = new ClassDatabase();
        CheckFunction cf = new CheckFunction();
        AccessRight ar = new AccessRight();
        AutoTransfer at = new AutoTransfer();

        protected void Page_Load(object sender, EventArgs e)
        {
            // AdminRight runs on every request, postbacks included, before any panel or grid work.
            ar.AdminRight();
            // Only the first request sets the panels and fills the grid; on postbacks the handlers
            // below call ShowData themselves whenever the grid must change.
            if (!Page.IsPostBack)
            {
                ShowData();
                PanelData.Visible = true;
                PanelAdd.Visible = false;
                PanelEdit.Visible = false;
            }
        }
        /// <summary>
        /// Queries each course name with its subject and subtype names and the IDs its dropdowns
        /// preselect, binds the result to GridView1 and writes the row count to LabMsg. The inner
        /// joins and the State='Y' filter drop any course whose subject or subtype is missing or
        /// not in state Y, so such rows appear neither in the grid nor in the count. Callers that
        /// want their own message must set LabMsg after calling this, because every path here
        /// overwrites it.
        /// </summary>
        protected void ShowData()
        {
            try
            {
                StringBuilder cmdText = new StringBuilder();
                cmdText.Append(" select SN.ID,SN.SubName,SN.State,SN.Comment, ");
                cmdText.Append(" ISNULL(SJ.SubName,'') as SubjectName,ISNULL(ST.SubName,'') as SubTypeName, ");
                cmdText.Append(" SJ.ID as SJID,ST.ID as STID from BS_SubName SN ");
                cmdText.Append(" inner join BS_Subject SJ on SN.SubjectID=SJ.ID ");
                cmdText.Append(" inner join BS_SubType ST on SN.SubTypeID=ST.ID ");
                cmdText.Append(" where SJ.State='Y' and ST.State='Y' order by SN.ID");
                DataTable dt = db.SqlDataTable(cmdText.ToString());
                if (dt.Rows.Count > 0)
                {
                    // ShortComment is a preview of Comment, which is column index 3 of the select
                    // list, so reordering that list changes what dr[3] reads. A 15-character
                    // comment becomes its first 10 characters plus an ellipsis; one of exactly 10
                    // characters is kept whole.
                    dt.Columns.Add("ShortComment", Type.GetType("System.String"));
                    foreach (DataRow dr in dt.Rows)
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
                    // With no filter or sort set on the default view, ToTable returns the same
                    // rows in the same order.
                    dt = dt.DefaultView.ToTable();
                    GridView1.PageSize = ar.GridViewPageSize();
                    GridView1.DataSource = dt;
                    GridView1.DataBind();
                    LabMsg.Text = "当前共有资料数：" + dt.Rows.Count;
                }
                else
                {
                    // DataSource is not assigned on this path, so on a fresh request the grid
                    // binds to nothing and renders empty.
                    GridView1.DataBind();
                    LabMsg.Text = "当前无资料，请添加";
                }
            }
            catch (Exception ex)
            {
                // Query errors show only the exception text; no Danger style is registered on this
                // path.
                LabMsg.Text = ex.Message;
            }
        }
        /// <summary>
        /// Saves the grid's inline edit row, taking the key from the row's DataKeys entry and the
        /// new values from its edit-template controls. Checks run in the order name, state,
        /// comment, and the first failure decides the message. The duplicate check excludes the
        /// row's own ID, so saving a course under its unchanged name passes. Example: a
        /// 21-character name fails the length check and the database lookup is never run.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            string dk = GridView1.DataKeys[e.RowIndex].Value.ToString();
            string subName = ((TextBox)row.FindControl("TxtSubName")).Text.Trim();
            string state = ((DropDownList)row.FindControl("DDLState")).SelectedValue;
            string subTypeID = ((DropDownList)row.FindControl("DDLSubTypeName")).SelectedValue;
            string subjectID = ((DropDownList)row.FindControl("DDLSubjectName")).SelectedValue;
            string comment = ((TextBox)row.FindControl("TxtCommentEdit")).Text;

            bool validate = true;
            string msg = "";
            // The empty and length checks below apply to the values cf.InitString returns, not to
            // the raw text.
            subName = cf.InitString(subName);
            comment = cf.InitString(comment);
            if (subName == "")
            {
                validate = false;
                msg = "请输入课程名称";
            }
            else if (subName.Length > 20)
            {
                validate = false;
                msg = "课程名称不得大于20字";
            }
            else if (db.IsExistInTable("select top 1 id from BS_SubName where ID<>'" + dk + "' and SubName='" + subName + "' "))
            {
                validate = false;
                msg = "课程名称[" + subName + "]重复，编辑失败";
            }
            if (validate)
            {
                if (state != "Y" && state != "N")
                {
                    validate = false;
                    msg = "状态值设定错误";
                }
            }
            if (validate)
            {
                // An empty comment is stored as a single space instead of being rejected; 200
                // characters pass, 201 fail.
                if (comment == "")
                {
                    comment = " ";
                }
                else if (comment.Length > 200)
                {
                    validate = false;
                    msg = "备注不得大于200字";
                }
            }
            if (validate)
            {
                try
                {
                    string cmdTxt = " update BS_SubName set SubName='" + subName + "',State='" + state + "',Comment='" + comment + "', ";
                    cmdTxt = cmdTxt + " SubjectID='" + subjectID + "',SubTypeID='" + subTypeID + "' where ID='" + dk + "' ";
                    db.ExcuteCommandSql(cmdTxt);
                    // Leaving edit mode before ShowData makes the rebind render the row read-only;
                    // the success message comes after ShowData because ShowData replaces LabMsg.
                    GridView1.EditIndex = -1;
                    ShowData();
                    LabMsg.Text = "编辑课程名称成功[" + subName + "]";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "编辑课程名称失败[" + subName + "]" + ex.Message;
                    Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = msg;
                Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // Setting EditIndex alone does not redraw the grid; rebinding through ShowData renders
            // the chosen row with its edit template and raises RowDataBound to fill its dropdowns.
            GridView1.EditIndex = e.NewEditIndex;
            ShowData();
        }
        /// <summary>
        /// Runs for each data row during DataBind and fills the subject and subtype dropdowns only
        /// when the row's template contains them, from BS_Subject and BS_SubType rows in state Y
        /// ordered by ID, then preselects the row's saved SJID and STID from ShowData's query. Each
        /// such row costs one BindDDLList call per dropdown. When the saved ID is not in the bound
        /// list, the dropdown keeps whatever selection BindDDLList left.
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DropDownList ddlItem = (DropDownList)e.Row.FindControl("DDLSubjectName");
                if (ddlItem != null)
                {
                    db.BindDDLList(ddlItem, "N", "BS_Subject", "ID", "SubName", "State='Y'", "ID");
                    if (ddlItem != null)
                    {
                        string subjectID = ((DataRowView)e.Row.DataItem)["SJID"].ToString();
                        ListItem liItem = ddlItem.Items.FindByValue(subjectID);
                        if (liItem != null)
                        {
                            // Clearing the selection first matters because a DropDownList throws
                            // at render time when more than one item is marked Selected.
                            ddlItem.SelectedIndex = -1;
                            liItem.Selected = true;
                        }
                    }
                }
                DropDownList ddlItem2 = (DropDownList)e.Row.FindControl("DDLSubTypeName");
                if (ddlItem2 != null)
                {
                    db.BindDDLList(ddlItem2, "N", "BS_SubType", "ID", "SubName", "State='Y'", "ID");
                    if (ddlItem2 != null)
                    {
                        string subTypeID = ((DataRowView)e.Row.DataItem)["STID"].ToString();
                        ListItem liItem = ddlItem2.Items.FindByValue(subTypeID);
                        if (liItem != null)
                        {
                            ddlItem2.SelectedIndex = -1;
                            liItem.Selected = true;
                        }
                    }
                }
            }
        }
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            // Cancelling drops the edit row and rebinds so the stored values show again; nothing
            // is saved.
            GridView1.EditIndex = -1;
            ShowData();
        }
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The new page's rows need a fresh ShowData query and bind to appear.
            GridView1.PageIndex = e.NewPageIndex;
            ShowData();
        }
        /// <summary>
        /// Shows only the add panel and refills its subtype and subject dropdowns each time it
        /// opens, so the lists follow the current rows in state Y.
        /// </summary>
        protected void BtMenuAdd_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = true;
            PanelData.Visible = false;
            PanelEdit.Visible = false;
            InitDdlAdd();
            StyleAdd();
        }
        protected void BtMenuList_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = false;
            PanelData.Visible = true;
            PanelEdit.Visible = false;
            ShowData();
            StyleList();
        }
        /// <summary>
        /// StyleAdd, StyleList and StyleEdit set which menu buttons show with each panel; StyleAdd
        /// leaves BtMenuAdd as it was, and none of them touches BtMenuDel.
        /// </summary>
        protected void StyleAdd()
        {
            BtMenuEdit.Visible = false;
            BtDel.Visible = false;
        }
        protected void StyleList()
        {
            BtMenuAdd.Visible = true;
            BtMenuEdit.Visible = true;
            BtDel.Visible = true;
        }
        protected void StyleEdit()
        {
            BtMenuAdd.Visible = true;
            BtMenuEdit.Visible = true;
            BtDel.Visible = false;
        }
        /// <summary>
        /// Both dropdown pairs list only rows in state Y ordered by ID, and must be filled before
        /// any SelectedValue is set on them.
        /// </summary>
        protected void InitDdlAdd()
        {
            db.BindDDLList(DDLSubType_Add, "N", "BS_SubType", "ID", "SubName", "State='Y'", "ID");
            db.BindDDLList(DDLSubject_Add, "N", "BS_Subject", "ID", "SubName", "State='Y'", "ID");
        }
        protected void InitDdlEdit()
        {
            db.BindDDLList(DDLSubType_Edit, "N", "BS_SubType", "ID", "SubName", "State='Y'", "ID");
            db.BindDDLList(DDLSubject_Edit, "N", "BS_Subject", "ID", "SubName", "State='Y'", "ID");
        }
        /// <summary>
        /// Validates the add form and inserts one BS_SubName row under an ID from at.AutoNewStrID.
        /// Checks run in order: name present, at most 20 characters and unused; subtype chosen;
        /// subject chosen; state Y or N; comment at most 200 characters. Since the first failure
        /// blocks the rest, an empty name with no subtype reports only the name message. The grid
        /// is not rebound here, so the new row shows once the list is reopened.
        /// </summary>
        protected void BT_Add_Click(object sender, EventArgs e)
        {
            bool validate = true;
            string msg = "";

            string subName = TxtSubName_Add.Text;
            // For a DropDownList, Text returns the selected value, so this reads the same as
            // SelectedValue.
            string state = DDLState_Add.Text;
            string comment = TxtComment_Add.Text;
            string subTypeID = DDLSubType_Add.SelectedValue;
            string subjectID = DDLSubject_Add.SelectedValue;
            subName = cf.InitString(subName);
            comment = cf.InitString(comment);
            if (subName == "")
            {
                validate = false;
                msg = "请输入课程名称";
            }
            else if (subName.Length > 20)
            {
                validate = false;
                msg = "课程名称不得大于20字";
            }
            else if (db.IsExistInTable("select top 1 id from BS_SubName where SubName='" + subName + "' "))
            {
                // No ID is excluded and no State is filtered here, so a new name may not match any
                // existing row, including rows in state N.
                validate = false;
                msg = "课程名称[" + subName + "]已存在，不允許添加";
            }

            if (validate)
            {
                if (subTypeID == "")
                {
                    validate = false;
                    msg = "请选择正确的课程类型";
                }
            }
            if (validate)
            {
                if (subjectID == "")
                {
                    validate = false;
                    msg = "请选择正确的学习领域";
                }
            }
            if (validate)
            {
                if (state != "Y" && state != "N")
                {
                    validate = false;
                    msg = "状态值设定错误";
                }
            }
            if (validate)
            {
                if (comment == "")
                {
                    comment = " ";
                }
                else if (comment.Length > 200)
                {
                    validate = false;
                    msg = "备注不得大于200字";
                }
            }
            if (validate)
            {
                try
                {
                    String cmdText = " insert into BS_SubName(ID,SubName,State,Comment,SubTypeID,SubjectID) " +
                        "values('" + at.AutoNewStrID() + "','" + subName + "','" + state + "','" + comment + "','" + subTypeID + "','" + subjectID + "' ) ";
                    db.ExcuteCommandSql(cmdText);
                    LabMsg.Text = "添加课程名称成功[" + subName + "]";
                    // On success only name, state and comment are cleared; the subtype and subject
                    // choices stay selected for the next entry.
                    TxtSubName_Add.Text = "";
                    DDLState_Add.Text = "";
                    TxtComment_Add.Text = "";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "添加课程名称失败[" + subName + "]" + ex.Message;
                    Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = msg;
                Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
        /// <summary>
        /// Opens the edit panel for the one checked grid row. line keeps the index of the last
        /// checked row, which is the chosen one only when count is 1; zero, or two and more checked
        /// rows, give an error message instead. The name comes from the grid label, while state,
        /// comment, subject and subtype are read again from the database by ID.
        /// </summary>
        protected void BtMenuEdit_Click(object sender, EventArgs e)
        {
            int count = 0, line = 0;
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                GridViewRow row = GridView1.Rows[i];
                CheckBox cb = (CheckBox)row.Cells[0].FindControl("CheckSelect");
                if (cb.Checked)
                {
                    line = i;count = count + 1;
                }
            }
            if (count == 0)
            {
                LabMsg.Text = "请勾选需要修改的数据";
                Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
            }
            else if (count == 1)
            {
                GridViewRow row = GridView1.Rows[line];
                string id = ((Label)row.FindControl("LabID")).Text;
                string subName = ((Label)row.Cells[2].FindControl("LabSubName")).Text;
                // TxtID_Edit carries the ID to BT_Edit_Click on the next postback.
                TxtID_Edit.Text = id;
                PanelData.Visible = false;
                PanelAdd.Visible = false;
                PanelEdit.Visible = true;
                // This must precede the SelectedValue assignments below, since a DropDownList only
                // accepts a SelectedValue matching one of its items.
                InitDdlEdit();
                // Columns are read by position (1 State, 2 Comment, 3 SubjectID, 4 SubTypeID), and
                // Rows[0] requires the ID to still exist.
                DataTable dtS = db.SqlDataTable("select SubName,State,Comment,SubjectID,SubTypeID from BS_SubName where ID='" + id + "' ");
                TxtSubName_Edit.Text = subName;
                TxtComment_Edit.Text = dtS.Rows[0][2].ToString();
                DDLSubject_Edit.SelectedValue = dtS.Rows[0][3].ToString();
                DDLSubType_Edit.SelectedValue = dtS.Rows[0][4].ToString();
                DDLState_Edit.SelectedValue = dtS.Rows[0][1].ToString();
                StyleEdit();
            }
            else
            {
                LabMsg.Text = "修改时只允许选择一笔资料";
                Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
        /// <summary>
        /// Saves the edit panel for the ID that BtMenuEdit_Click placed in TxtID_Edit, with the
        /// same ordered checks as GridView1_RowUpdating. The panel stays open and the grid is not
        /// rebound, so the list shows the change once it is reopened.
        /// </summary>
        protected void BT_Edit_Click(object sender, EventArgs e)
        {
            string id = TxtID_Edit.Text;
            // Doubling single quotes keeps an apostrophe in the ID from ending the quoted literal
            // in the statements below.
            id = id.Replace("'", "''");
            string subName = TxtSubName_Edit.Text.Trim();
            string state = DDLState_Edit.SelectedValue;
            string subTypeID = DDLSubType_Edit.SelectedValue;
            string subjectID = DDLSubject_Edit.SelectedValue;
            string comment = TxtComment_Edit.Text;

            bool validate = true;
            string msg = "";
            subName = cf.InitString(subName);
            comment = cf.InitString(comment);
            if (subName == "")
            {
                validate = false;
                msg = "请输入课程名称";
            }
            else if (subName.Length > 20)
            {
                validate = false;
                msg = "课程名称不得大于20字";
            }
            else if (db.IsExistInTable("select top 1 id from BS_SubName where ID<>'" + id + "' and SubName='" + subName + "' "))
            {
                validate = false;
                msg = "课程名称[" + subName + "]重复，编辑失败";
            }
            if (validate)
            {
                if (state != "Y" && state != "N")
                {
                    validate = false;
                    msg = "状态值设定错误";
                }
            }
            if (validate)
            {
                if (comment == "")
                {
                    comment = " ";
                }
                else if (comment.Length > 200)
                {
                    validate = false;
                    msg = "备注不得大于200字";
                }
            }
            if (validate)
            {
                try
                {
                    string cmdTxt = " update BS_SubName set SubName='" + subName + "',State='" + state + "',Comment='" + comment + "', ";
                    cmdTxt = cmdTxt + " SubjectID='" + subjectID + "',SubTypeID='" + subTypeID + "' where ID='" + id + "' ";
                    db.ExcuteCommandSql(cmdTxt);
                    LabMsg.Text = "编辑课程名称成功[" + subName + "]";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "编辑课程名称失败[" + subName + "]" + ex.Message;
                    Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = msg;
                Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
        /// <summary>
        /// Deletes the checked grid rows in two passes. The first pass collects IDs and stops at
        /// the first checked row that still has a TeaMapSub entry not in state D; then nothing at
        /// all is deleted and the message names that ID. Only when every checked row passes does
        /// the second pass delete them. Example: rows A and B checked with B referenced gives no
        /// deletion and an error for B.
        /// </summary>
        protected void BtMenuDel_Click(object sender, EventArgs e)
        {
            bool validate = true;
            string msg = "";
            int count = 0;
            List<String> delIdList = new List<String>();
            string cmdText = "";
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                GridViewRow row = GridView1.Rows[i];
                CheckBox cb = (CheckBox)row.Cells[0].FindControl("CheckSelect");
                Label lab = (Label)row.Cells[0].FindControl("LabID");
                if (cb.Checked)
                {
                    cmdText = "select top 1 ID from TeaMapSub where SubNameID='" + lab.Text + "' and State<>'D' ";
                    if (db.IsExistInTable(cmdText))
                    {
                        validate = false;
                        msg = "删除课程失败[ID:" + lab.Text + "],其下有选课";
                        break;
                    }
                    count = count + 1;
                    delIdList.Add(lab.Text);
                }
            }
            if (validate)
            {
                if (count == 0)
                {
                    validate = false;
                    msg = "请勾选需要删除的数据";
                }
                else
                {
                    try
                    {
                        // Each ID gets its own command; when one throws, the loop ends, the
                        // deletions already run are not reverted by this method, and the message
                        // shows the full count.
                        foreach (string id in delIdList)
                        {
                            // Rows whose LabID label is empty are skipped but still counted in the
                            // reported number.
                            if (id != "")
                            {
                                cmdText = "Delete from BS_SubName where ID='" + id + "' ";
                                db.ExcuteCommandSql(cmdText);
                            }
                        }
                        // ShowData runs before msg is copied to LabMsg below, so the result
                        // message replaces its row count.
                        ShowData();
                        msg = "删除[" + count + "]笔数据成功";
                    }
                    catch (Exception ex)
                    {
                        validate = false;
                        msg = "删除数据失败[" + count + "]" + ex.Message;
                    }
                }
            }
            if (validate)
            {
                LabMsg.Text = msg;
                // Success uses the Info style; every failure uses Danger.
                Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Info')", true);
            }
            else
            {
                LabMsg.Text = msg;
                Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
            }
            // Registered under its own key "close" so it is emitted alongside the style script,
            // which uses the empty key; startup scripts sharing a type and key are written only
            // once per page.
            Page.ClientScript.RegisterStartupScript(GetType(), "close", "$(this).dialog('close')", true);
        }
    }
}
