/*
 * Code-behind for a page that lists student subject scores and lets a user edit and save them in
 * bulk. ShowData builds one of two SQL queries: one filters by the period, class and subject
 * dropdowns, the other by a student name fragment. It binds the result to GridView1 in read mode
 * and stores in ViewState whether scores are typed ("C") or picked from rank names ("R").
 * Page_Load restores that flag into EndType on each postback, and GridView1_AllRowEditMode and
 * BtMenuMan_Click rely on it to choose between the TxtScore box and the DDLScore list. Saving is
 * accepted only after the grid has been switched into edit mode, and BtExport_Click reruns the
 * query unpaged to write an .xls file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Text;
using Galsalor.App_Code;

namespace Galsalor
{
    public partial class StudentScore : System.Web.UI.Page
    {
        ClassDatabase db = new ClassDatabase();
        CheckFunction cf = new CheckFunction();
        AccessRight ar = new AccessRight();
        AutoTransfer at = new AutoTransfer();
        /// <summary>
        /// Score entry mode for the current grid: "C" for typed scores, "R" for rank names, empty
        /// until a search has returned rows. As a field it resets every request and is refilled
        /// from ViewState in Page_Load.
        /// </summary>
        public string EndType = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            ar.AdminRight();

            try
            {
                // ViewState holds no EndType until ShowData has found rows, so the indexer returns
                // null and ToString throws; the empty catch leaves EndType as the empty string in
                // that case.
                EndType = this.ViewState["EndType"].ToString();
            }
            catch
            {
            }

            // Lists are bound only on the first request; on postbacks the dropdowns keep their
            // items and selections through view state.
            if (!this.Page.IsPostBack)
            {
                db.BindDDLList(DDLSchTimeID, "N", "BS_SchTime", "ID", "SchTimeName", "State='Y'", "ID");
                db.BindDDLList(DDLGrade, "N", "BS_Grade", "ID", "GradeName", "State='Y'", "ID");
                db.BindDDLList(DDLSubName, "N", "BS_SubName", "ID", "SubName", "State='Y'", "ID");
                // The class list is filtered by whichever grade is selected right after DDLGrade
                // is bound, so it must be bound after DDLGrade; later grade changes rebind it in
                // DDLGrade_SelectedIndexChanged.
                db.BindDDLList(DDLClass, "N", "BS_Class", "ID", "ClassName", "State='Y' and GradeID='" + DDLGrade.SelectedValue.Replace("'", "''") + "'", "ID");
                PanelData.Visible = true;
            }
        }

        protected void BtSearch_Click(object sender, EventArgs e)
        {
             ShowData();
        }

        protected void ShowData()
        {
            try
            {
                string SearchUser = TxtSearchUser.Text;
                SearchUser = cf.InitString(SearchUser);
                System.Text.StringBuilder sbSql = new System.Text.StringBuilder();


                // An empty search box selects the dropdown query, which returns rows for the
                // chosen period, class and subject. Any text switches to a name search that
                // ignores all three dropdowns.
                if (SearchUser == "")
                {
                    sbSql.Append(" select SMS.ID,SMS.State,S.StuName,S.StuNumber,C.ClassName,SN.SubName,TMS.ExamDate,TMS.StuQuantity,ST.SchTimeName,SMS.ScoreValue,TMS.EndType ");
                    sbSql.Append(" from TeaMapSub TMS ");
                    sbSql.Append(" inner join StuMapSub SMS on TMS.ID=SMS.TeaMapSubID ");
                    sbSql.Append(" inner join Student S on S.ID=SMS.StudentID ");
                    sbSql.Append(" inner join BS_Class C on C.ID=S.ClassID ");
                    sbSql.Append(" inner join BS_SubName SN on SN.ID=TMS.SubNameID ");
                    sbSql.Append(" inner join BS_SchTime ST on ST.ID=TMS.SchTimeID ");
                    // Single quotes in each value are doubled so it stays inside its SQL string
                    // literal, for example a'b becomes a''b.
                    sbSql.AppendFormat(" where ST.ID='{0}' ", DDLSchTimeID.SelectedValue.Replace("'", "''"));
                    sbSql.AppendFormat(" and C.ID='{0}' ", DDLClass.SelectedValue.Replace("'", "''"));
                    sbSql.AppendFormat(" and SN.ID='{0}' ", DDLSubName.SelectedValue.Replace("'", "''"));
                    sbSql.Append(" and SMS.State='Y' and TMS.State='Y' and S.State='Y' order by SMS.ID ");
                }
                else
                {
                    sbSql.Append(" select SMS.ID,SMS.State,S.StuName,S.StuNumber,C.ClassName,SN.SubName,TMS.ExamDate,TMS.StuQuantity,ST.SchTimeName,SMS.ScoreValue,TMS.EndType ");
                    sbSql.Append(" from TeaMapSub TMS ");
                    sbSql.Append(" inner join StuMapSub SMS on TMS.ID=SMS.TeaMapSubID and SMS.State='Y' ");
                    sbSql.Append(" inner join Student S on S.ID=SMS.StudentID ");
                    sbSql.Append(" inner join BS_Class C on C.ID=S.ClassID ");
                    sbSql.Append(" inner join BS_SubName SN on SN.ID=TMS.SubNameID ");
                    sbSql.Append(" inner join BS_SchTime ST on ST.ID=TMS.SchTimeID ");
                    // Matches the text anywhere in the name: "Li" gives like '%Li%'. This branch
                    // also requires the period, class and subject rows to be active, which the
                    // dropdown branch does not check.
                    sbSql.AppendFormat(" where S.StuName like '%{0}%' ", (SearchUser ?? "").Replace("'", "''"));
                    sbSql.Append(" and ST.State='Y' and SMS.State='Y' and TMS.State='Y' and S.State='Y' and C.State='Y' and SN.State='Y' order by SMS.ID ");
                }

                DataTable dt = db.SqlDataTable(sbSql.ToString());

                if (dt.Rows.Count > 0)
                {
                    // The mode defaults to "R" and becomes "C" if any row belongs to an offering
                    // with EndType "C". Rows with R, C, R therefore put the whole grid in "C"
                    // mode.
                    this.ViewState["EndType"] = "R";
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Before binding, State is replaced with the text returned by
                        // at.TranMapSubState, so the grid shows that text rather than the stored
                        // code.
                        dr["State"] = at.TranMapSubState(dr["State"].ToString());
                        if (dr["EndType"].ToString() == "C") 
                        {
                            this.ViewState["EndType"] = "C";
                        }
                    }
                    dt = dt.DefaultView.ToTable();
                    // EndType is refreshed here as well as in Page_Load because this request's
                    // handlers run after Page_Load has already read the old value.
                    EndType = this.ViewState["EndType"].ToString();
                    GridView1.PageSize = ar.GridViewPageSize();
                    GridView1.DataSource = dt;
                    GridView1.DataBind();
                    // Binding always leaves the grid in read mode. Column 8 holds the
                    // TxtScore/DDLScore editors and column 9 the LabScore label, and
                    // BtMenuMan_Click uses column 8's visibility to tell whether editing is on.
                    GridView1.Columns[8].Visible = false;
                    GridView1.Columns[9].Visible = true;

                    BtExport.Visible = true;
                    LabMsg.Text = "当前共有资料数：" + dt.Rows.Count;
                }
                else
                {
                    // No DataSource is set in this branch, so DataBind renders an empty grid
                    // instead of rows from an earlier search.
                    GridView1.DataBind();
                    BtExport.Visible = false;
                    LabMsg.Text = "当前无资料";
                }

            }
            catch (Exception ex)
            {
                // Any query or binding failure is shown as the exception message and styled as an
                // error by the client-side ChangeMsgClass('Danger') call.
                LabMsg.Text = ex.Message;
                this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        /// <summary>
        /// Switches every row to editing: it shows column 8, hides column 9 and seeds each editor
        /// from the row's LabScore text. EndType must already be "C" or "R" from an earlier search;
        /// when it is empty, neither branch runs.
        /// </summary>
        protected void GridView1_AllRowEditMode(object sender, EventArgs e)
        {
            GridView1.Columns[8].Visible = true;
            GridView1.Columns[9].Visible = false;
            foreach (GridViewRow dr in GridView1.Rows)
            {
                if (EndType == "C")
                {
                    TextBox TxtScore = (TextBox)dr.Cells[8].FindControl("TxtScore");
                    TxtScore.Text = ((Label)dr.Cells[9].FindControl("LabScore")).Text;
                    TxtScore.Visible = true;
                    ((DropDownList)dr.Cells[8].FindControl("DDLScore")).Visible = false;
                }
                else if (EndType == "R")
                {
                    DropDownList DDLScore = (DropDownList)dr.Cells[8].FindControl("DDLScore");
                    // Each row's list is rebound from active BS_Rank entries with RankName as both
                    // text and value, so the stored ScoreValue is matched by name.
                    db.BindDDLBySql(DDLScore, "N", "RankName", "RankName", "select RankName from BS_Rank where State='Y'");
                    string ScoreValue = ((Label)dr.Cells[9].FindControl("LabScore")).Text;
                    if (DDLScore != null)
                    {
                        ListItem liItem = DDLScore.Items.FindByValue(ScoreValue);
                        if (liItem != null)
                        {
                            // SelectedIndex is cleared first because a DropDownList with two
                            // selected items throws at render time. A score that is not in the
                            // list leaves the default selection.
                            DDLScore.SelectedIndex = -1;
                            liItem.Selected = true;
                        }
                    }
                    ((TextBox)dr.Cells[8].FindControl("TxtScore")).Visible = false;
                }
            }        
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if ((e.Row.RowType == DataControlRowType.DataRow) && (e.Row.RowState != DataControlRowState.Normal))
            {
               
            }
        }

        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The grid is not kept bound between requests, so changing page requires rerunning the
            // query.
            GridView1.PageIndex = e.NewPageIndex;
            ShowData();
        }

        protected void BtMenuList_Click(object sender, EventArgs e)
        {
            PanelData.Visible = true;
            ShowData();
        }
        /// <summary>
        /// Saves the scores of checked rows in two passes. Validation runs over the rows first and
        /// the first failing row stops everything, so nothing is written unless every checked row
        /// passes. Then one UPDATE per row writes the score.
        /// </summary>
        protected void BtMenuMan_Click(object sender, EventArgs e)
        {
            bool Flag = true;
            string Msg = "";

            int CheckedCount = 0;
          

            List<string[]> lstHasCheck = new List<string[]>();

            //检查选取且资料状态是正常的数据


          
            string sqlWhere="";




            // Saving needs the editors visible. After ShowData the grid is in read mode, so
            // GridView1_AllRowEditMode must switch it first.
            if (!GridView1.Columns[8].Visible)
            {
                Flag = false;
                Msg = "非编辑模式,不允许保存";
            }

            if (Flag)
            {
                for(int i=0;i<GridView1.Rows.Count;i++)
                {
                    CheckBox CheckSelect = (CheckBox)GridView1.Rows[i].Cells[0].FindControl("CheckSelect");
                    // The row's data key is the StuMapSub ID used in the state check and the
                    // update; DataKeys is indexed by the same position as Rows.
                    string ThisKeyID = GridView1.DataKeys[i].Value.ToString();

                    string[] ArrRow = new string[2];

                    if (CheckSelect.Checked)
                    {
                        // State is re-read from the database rather than taken from the grid, so a
                        // record removed or changed since the search is caught here.
                        sqlWhere = "select State from StuMapSub where ID='" + ThisKeyID.Replace("'", "''") + "'";

                        DataTable dtCurrent = db.SqlDataTable(sqlWhere);
                        if (dtCurrent.Rows.Count <= 0)
                        {
                            Flag = false;
                            // Row numbers in messages are 1-based positions on the current page:
                            // the first row (i = 0) is reported as 第1笔.
                            Msg = "第" + (i + 1) + "笔数据不存在";
                            break;
                        }

                        if (dtCurrent.Rows[0][0].ToString() != "Y")
                        {
                            Flag = false;
                            Msg = "第" + (i + 1) + "笔数据状态不允许保存";
                            break;
                        }
                        if (Flag&&EndType=="C")
                        {
                            string Score = ((TextBox)GridView1.Rows[i].Cells[8].FindControl("TxtScore")).Text;
                            
                            if (cf.IsNumeric(Score))
                            {
                                // For typed scores, a numeric value longer than three characters
                                // is refused: "100" passes and "1000" does not. The check applies
                                // only when cf.IsNumeric accepts the text.
                                if (Score.Length > 3)
                                {
                                    Flag = false;
                                    Msg = "第" + (i + 1) + "笔数据异常,数字太大";
                                    break;
                                }
                            }
                        }


                        if (Flag)
                        {
                            CheckedCount = CheckedCount + 1;
                            // Each entry keeps the grid row index as a string and the record key,
                            // so the save loop can read the editor from the same row.
                            ArrRow[0] = i.ToString();
                            ArrRow[1] = ThisKeyID;
                            lstHasCheck.Add(ArrRow);
                        }
                    }
                }
            }

            
            if (Flag)
            {
                // If validation passes but no rows are checked, nothing is written and the user is
                // asked to tick rows.
                if (CheckedCount == 0)
                {
                    LabMsg.Text = "请勾选需要保存的数据";
                    this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
                else
                {
                    try
                    {
                        string ScoreValue="";
                        foreach (var ArrRow in lstHasCheck)
                        {
                            if (ArrRow.Length != 0)
                            {
                                if (EndType == "C")
                                {
                                    ScoreValue = ((TextBox)GridView1.Rows[int.Parse(ArrRow[0])].Cells[8].FindControl("TxtScore")).Text;
                                }
                                else if (EndType == "R")
                                {
                                    // In rank mode the saved value is the selected RankName, which
                                    // is also the list's value field.
                                    ScoreValue = ((DropDownList)GridView1.Rows[int.Parse(ArrRow[0])].Cells[8].FindControl("DDLScore")).SelectedValue;                                
                                }
                                                         
                                sqlWhere = "update StuMapSub set ScoreValue='" + ScoreValue.Replace("'", "''") + "' where ID='" + ArrRow[1].Replace("'", "''") + "'";
                                db.ExcuteCommandSql(sqlWhere);
                                
                            }
                        }
                        // The class name is captured for the message before ShowData reloads the
                        // grid in read mode. ShowData's own count message is then overwritten on
                        // the next line.
                        string Operation = DDLClass.SelectedItem.ToString();
                        ShowData();
                        LabMsg.Text = "操作[" + Operation + "]的[" + CheckedCount + "]笔数据成功";
                    }
                    catch (Exception ex)
                    {
                        LabMsg.Text = "操作数据失败[" + CheckedCount + "]" + ex.Message;
                        this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                    }
                }
            }
            else
            {
                LabMsg.Text = Msg;
                this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }

            // This dialog-close script is registered on every outcome, success or error.
            this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "close", "$(this).dialog('close')", true);
        }
       
        
        protected void DDLGrade_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebinds the class list to the active classes of the newly selected grade, using the
            // same filter as the first page load.
            db.BindDDLList(DDLClass, "N", "BS_Class", "ID", "ClassName", "State='Y' and GradeID='" + DDLGrade.SelectedValue.Replace("'", "''") + "'", "ID");
        }
        /// <summary>
        /// Exports all matching rows, not just the current page. Paging and sorting are turned off
        /// before ShowData rebinds, and the checkbox column and pager row are hidden so they stay
        /// out of the file.
        /// </summary>
        protected void BtExport_Click(object sender, EventArgs e)
        {
            string fileName = "";
            try
            {
                fileName = DDLClass.SelectedItem.Text;
            }
            catch
            {
                // When DDLClass has no selected item, SelectedItem is null and .Text throws, so a
                // yyyyMMddHHmmss timestamp names the file instead.
                fileName = System.DateTime.Now.ToString("yyyyMMddHHmmss");
            }

            fileName = fileName + ".xls";

            GridView1.AllowPaging = false;
            GridView1.AllowSorting = false;
            ShowData();
            GridView1.Columns[0].Visible = false;
            if (GridView1.BottomPagerRow != null)
            {
                GridView1.BottomPagerRow.Visible = false;
            }

            at.ExportExcelFromGridView(fileName, GridView1);
        }


        /// <summary>
        /// This empty override turns off the ASP.NET check that server controls render inside a
        /// form tag. Without it, rendering the grid on its own for the export would throw.
        /// </summary>
        public override void VerifyRenderingInServerForm(Control control)
        {
        }
    }
}
