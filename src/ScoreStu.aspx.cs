/*
 * Lets the signed-in teacher list and enter scores for the active students of one TeaMapSub course
 * named by the ID query parameter. ShowData confirms the course belongs to that teacher, keeps its
 * EndType in ViewState and binds the roster through ShowClass. GridView1_AllRowEditMode swaps
 * display column 8 for edit column 7, using a text box when EndType is C and a rank list when it
 * is R. BtMenuMan_Click validates the checked rows before writing each ScoreValue, and
 * BtExport_Click rebinds without paging for the Excel export.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Text;
using Galsalor.App_Code;

namespace Galsalor
{
    public class ScoreStu : System.Web.UI.Page
    {
        protected Label LabMsg;
        protected Button BtMenuList;
        protected Button Button1;
        protected Button BtMenuMan;
        protected Button BtExport;
        protected DropDownList DDLClass;
        protected Panel PanelData;
        protected GridView GridView1;

        private ClassDatabase db = new ClassDatabase();
        private CheckFunction cf = new CheckFunction();
        private AccessRight ar = new AccessRight();
        private AutoTransfer at = new AutoTransfer();
        /// <summary>
        /// GID holds the TeaMapSub ID from the query string; it and EndType stay empty when their
        /// source is missing.
        /// </summary>
        public string GID = "";
        public string EndType = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            ar.TeaRight();
            // The empty catch absorbs the exception on first load, when ViewState has no EndType
            // yet, and when ID is absent; since GID is read first, a missing ID also skips
            // restoring EndType.
            try
            {
                GID = HttpContext.Current.Request.QueryString["ID"].ToString();
                EndType = ViewState["EndType"].ToString();
            }
            catch
            {
            }
            if (!Page.IsPostBack)
            {
                ShowData();
                PanelData.Visible = true;
            }
        }
        protected void ShowData()
        {
            bool IsRight = true;
            string sTemp = "";
            #region 输入参数检测
            if (cf.IsNullOrEmpty(GID))
            {
                IsRight = false;
                sTemp = "无效的参数";
            }
            else
            {
                // The join to Teacher, filtered by the session user's UserID, limits the check to
                // this teacher's own courses, so another teacher's course ID reads as 浏览的数据不存在.
                StringBuilder sqlCheck = new StringBuilder();
                sqlCheck.Append(" select TMS.EndType from TeaMapSub TMS ");
                sqlCheck.Append(" inner join Teacher T on T.ID=TMS.TeaUserNameID ");
                sqlCheck.AppendFormat(" where TMS.ID='{0}' ", GID.Replace("'", "''"));
                sqlCheck.AppendFormat(" and T.UserID='{0}' ", ar.SessionTea());

                DataTable dtCheck = db.SqlDataTable(sqlCheck.ToString());
                if (dtCheck.Rows.Count <= 0)
                {
                    IsRight = false;
                    sTemp = "浏览的数据不存在";
                }
                else
                {
                    // Kept in ViewState because the edit and save postbacks rely on EndType
                    // without repeating this check.
                    ViewState["EndType"] = dtCheck.Rows[0][0].ToString();
                    EndType = ViewState["EndType"].ToString();
                }
            }
            #endregion
            if (!IsRight)
            {
                ShowUI su = new ShowUI();
                // ShowPagePublic ends the request, so nothing after it runs for a rejected ID.
                su.ShowPagePublic(sTemp);
            }
            else
            {
                ShowClass("AllClass");
            }
        }
        /// <summary>
        /// Binds the course's students, from all classes when CID is "AllClass" or from one class
        /// otherwise, ordered by class and enrolment ID.
        /// </summary>
        protected void ShowClass(string CID)
        {
            try
            {
                StringBuilder sqlSub = new StringBuilder();
                sqlSub.Append(" select SMS.ID,SMS.State,S.StuName,C.ClassName,SN.SubName,TMS.ExamDate,TMS.StuQuantity,ST.SchTimeName,SMS.ScoreValue ");
                sqlSub.Append(" from TeaMapSub TMS ");
                // Enrolments in any state other than Y are dropped, and rows are also dropped when
                // the course or the class is not in state Y.
                sqlSub.Append(" inner join StuMapSub SMS on TMS.ID=SMS.TeaMapSubID and SMS.State='Y' ");
                sqlSub.Append(" inner join Student S on S.ID=SMS.StudentID ");
                sqlSub.Append(" inner join BS_Class C on C.ID=S.ClassID ");
                sqlSub.Append(" inner join BS_SubName SN on SN.ID=TMS.SubNameID ");
                sqlSub.Append(" inner join BS_SchTime ST on ST.ID=TMS.SchTimeID ");
                sqlSub.AppendFormat(" where SMS.TeaMapSubID='{0}' ", GID.Replace("'", "''"));
                if (CID != "AllClass") sqlSub.AppendFormat(" and C.ID='{0}' ", CID.Replace("'", "''"));
                sqlSub.Append(" and SMS.State='Y' and TMS.State='Y' and C.State='Y' order by C.ID,SMS.ID ");
                DataTable dtClass = db.SqlDataTable(sqlSub.ToString());
                if (dtClass.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtClass.Rows)
                    {
                        // Every listed row has State Y, so each gets the same display text from
                        // TranMapSubState.
                        dr["State"] = at.TranMapSubState(dr["State"].ToString());
                    }
                    dtClass = dtClass.DefaultView.ToTable();
                    GridView1.PageSize = ar.GridViewPageSize();
                    GridView1.DataSource = dtClass;
                    GridView1.DataBind();
                    // Each bind leaves the grid in display mode, with score label column 8 shown
                    // and editor column 7 hidden; BtMenuMan_Click treats column 7's visibility as
                    // the edit-mode flag.
                    GridView1.Columns[7].Visible = false;
                    GridView1.Columns[8].Visible = true;
                    BtExport.Visible = true;
                    // The count covers all returned rows, not just the current page.
                    LabMsg.Text = "当前班级共有学生数：" + dtClass.Rows.Count;
                }
                else
                {
                    GridView1.DataBind();
                    BtExport.Visible = false;
                    LabMsg.Text = "当前无资料";
                }
            }
            catch (Exception e)
            {
                // Any query or binding error is shown as the message instead of failing the page.
                LabMsg.Text = e.Message;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
        /// <summary>
        /// Switches every row on the current page to edit mode and seeds each editor from the shown
        /// score; with an EndType other than C or R, the columns still swap but no editor is set
        /// up.
        /// </summary>
        protected void GridView1_AllRowEditMode(object sender, EventArgs e)
        {
            GridView1.Columns[7].Visible = true;
            GridView1.Columns[8].Visible = false;
            foreach (GridViewRow gr in GridView1.Rows)
            {
                // For C the score is entered as free text and the rank list is hidden.
                if (EndType == "C")
                {
                    TextBox TxtScore = (TextBox)gr.Cells[7].FindControl("TxtScore");
                    TxtScore.Text = ((Label)gr.Cells[8].FindControl("LabScore")).Text;
                    TxtScore.Visible = true;
                    ((DropDownList)gr.Cells[7].FindControl("DDLScore")).Visible = false;
                }
                else if (EndType == "R")
                {
                    //考查
                    DropDownList DDLScore = (DropDownList)gr.Cells[7].FindControl("DDLScore");
                    // Each row's list is bound separately from the names in BS_Rank with State Y.
                    db.BindDDLBySql(DDLScore, "N", "RankName", "RankName", "select RankName from BS_Rank where State='Y'");
                    string ScoreValue = ((Label)gr.Cells[8].FindControl("LabScore")).Text;
                    if (DDLScore != null)
                    {
                        System.Web.UI.WebControls.ListItem clst = DDLScore.Items.FindByValue(ScoreValue);
                        if (clst != null)
                        {
                            // Clearing the selection first avoids two selected items, which
                            // DropDownList rejects at render; a stored score that is not a rank
                            // name leaves the bound default selected.
                            DDLScore.SelectedIndex = -1;
                            clst.Selected = true;
                        }
                    }
                    ((TextBox)gr.Cells[7].FindControl("TxtScore")).Visible = false;
                }
            }
        }
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
        }
        /// <summary>
        /// Paging re-runs ShowData, so the ownership check repeats and the grid returns to display
        /// mode.
        /// </summary>
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            GridView1.PageIndex = e.NewPageIndex;
            ShowData();
        }
        protected void BtMenuList_Click(object sender, EventArgs e)
        {
            PanelData.Visible = true;
            ShowData();
        }
        //确定操作
        protected void BtMenuMan_Click(object sender, EventArgs e)
        {
            #region 检测
            bool IsRight = true;
            string sTemp = "";
            int iCount = 0;
            List<string[]> sList = new List<string[]>();
            string sqlTemp = "";
            string ScoreValue = "";
            // Saving requires edit mode, detected by column 7 being visible.
            if (GridView1.Columns[7].Visible != true)
            {
                IsRight = false;
                sTemp = "非编辑模式,不允许保存";
            }
            if (IsRight)
            {
                // Only rows on the current grid page are examined, and DataKeys[i] is used as the
                // StuMapSub ID.
                for (int i = 0; i < GridView1.Rows.Count; i++)
                {
                    CheckBox ck = (CheckBox)GridView1.Rows[i].Cells[0].FindControl("CheckSelect");
                    string sv = GridView1.DataKeys[i].Value.ToString();
                    string[] list = new string[2];
                    if (ck.Checked)
                    {
                        // Each checked enrolment's State is read again, so a row changed since
                        // display is refused.
                        sqlTemp = "select State from StuMapSub where ID='" + sv + "'";
                        DataTable dtState = db.SqlDataTable(sqlTemp);
                        if (dtState.Rows.Count <= 0)
                        {
                            IsRight = false;
                            // Row numbers in messages are 1-based positions on the page, e.g. the
                            // third row reports 第3笔.
                            sTemp = "第" + (i + 1) + "笔数据不存在";
                            // The first failure stops the loop; nothing is written because the
                            // update pass runs only if every checked row passed.
                            break;
                        }
                        else
                        {
                            if (dtState.Rows[0][0].ToString() != "Y")
                            {
                                IsRight = false;
                                sTemp = "第" + (i + 1) + "笔数据状态不允许保存";
                                break;
                            }
                        }
                        if (IsRight)
                        {
                            // Only EndType C values are checked: they must pass IsNumeric and be
                            // at most three characters, so "100" can pass but "1000" is rejected;
                            // rank choices are not validated.
                            if (EndType == "C")
                            {
                                ScoreValue = ((TextBox)GridView1.Rows[i].Cells[7].FindControl("TxtScore")).Text;
                                if (!cf.IsNumeric(ScoreValue))
                                {
                                    IsRight = false;
                                    sTemp = "第" + (i + 1) + "笔数据异常,必须为数字";
                                    break;
                                }
                                else
                                {
                                    if (ScoreValue.Length > 3)
                                    {
                                        IsRight = false;
                                        sTemp = "第" + (i + 1) + "笔数据异常,数字太大";
                                        break;
                                    }
                                }
                            }
                        }
                        if (IsRight)
                        {
                            iCount++;
                            // The row index is kept so the save pass reads the value from the same
                            // row's editor.
                            list[0] = i.ToString();
                            list[1] = sv;
                            sList.Add(list);
                        }
                    }
                }
            }
            #endregion
            #region
            if (IsRight)
            {
                // No checked rows is reported as an error, not treated as an empty save.
                if (iCount == 0)
                {
                    LabMsg.Text = "请勾选需要保存的数据";
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
                else
                {
                    try
                    {
                        string EditDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);
                        string sValue = "";
                        foreach (string[] sRow in sList)
                        {
                            if (sRow.Length != 0)
                            {
                                if (EndType == "C")
                                {
                                    // The value is read again from the editor; for R it is the
                                    // selected rank name.
                                    sValue = ((TextBox)GridView1.Rows[int.Parse(sRow[0])].Cells[7].FindControl("TxtScore")).Text;
                                }
                                else if (EndType == "R")
                                {
                                    sValue = ((DropDownList)GridView1.Rows[int.Parse(sRow[0])].Cells[7].FindControl("DDLScore")).SelectedValue;
                                }
                                sqlTemp = "update StuMapSub set ScoreValue='" + sValue + "' where ID='" + sRow[1] + "'";
                                // Each row is a separate update, so a failure partway keeps the
                                // earlier updates, and the error message shows the count of all
                                // checked rows, not of saved ones.
                                db.ExcuteCommandSql(sqlTemp);
                            }
                        }
                        // The rebind returns the grid to display mode and lists all classes,
                        // whatever DDLClass shows.
                        ShowClass("AllClass");
                        LabMsg.Text = "操作的[" + iCount + "]笔数据成功";
                    }
                    catch (Exception ex)
                    {
                        LabMsg.Text = "操作数据失败[" + iCount + "]" + ex.Message;
                        Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                    }
                }
            }
            else
            {
                LabMsg.Text = sTemp;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
            #endregion
            // Registered on every path, success or error, so the dialog is closed after each save
            // attempt.
            Page.ClientScript.RegisterStartupScript(Page.GetType(), "close", "$(this).dialog('close')", true);
        }
        protected void DDLClass_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowClass(DDLClass.SelectedValue);
        }
        protected void BtExport_Click(object sender, EventArgs e)
        {
            //导出Excel数据
            string FileName = "";
            try
            {
                // SelectedItem is null when DDLClass has no items, so the file is then named from
                // the current time as yyyyMMddHHmmss.
                FileName = DDLClass.SelectedItem.Text;
            }
            catch
            {
                FileName = DateTime.Now.ToString("yyyyMMddHHmmss");
            }
            FileName = FileName + ".xls";
            // Paging and sorting are switched off before rebinding so the export holds every row,
            // not one page.
            GridView1.AllowPaging = false;
            GridView1.AllowSorting = false;
            ShowClass(DDLClass.SelectedValue);
            // Column 0, which holds the CheckSelect boxes, is hidden from the export.
            GridView1.Columns[0].Visible = false;
            if (GridView1.BottomPagerRow != null) GridView1.BottomPagerRow.Visible = false;
            at.ExportExcelFromGridView(FileName, GridView1);
        }
        /// <summary>
        /// An empty body lets controls such as GridView1 be rendered outside the server form
        /// without the HttpException the base method raises.
        /// </summary>
        public override void VerifyRenderingInServerForm(System.Web.UI.Control control)
        {
        }
    }
}
