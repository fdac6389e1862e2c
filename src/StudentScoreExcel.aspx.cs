/*
 * Code-behind for a page that lists, for one period and one grade, either students' existing
 * StuMapSub entries with their scores or the eligible subjects students still lack, and exports
 * the list as an .xls file. CheckBoxFlag picks which of two queries ShowData runs, and both
 * queries read the period and grade from the dropdowns bound in Page_Load. Paging and export both
 * rerun ShowData because the grid is not kept bound between requests.
 */
using System;
using System.Data;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Galsalor.App_Code;

namespace Galsalor
{
    public partial class StudentScoreExcel : System.Web.UI.Page
    {
        ClassDatabase db = new ClassDatabase();
        CheckFunction cf = new CheckFunction();
        AccessRight ar = new AccessRight();
        AutoTransfer at = new AutoTransfer();
        DataTable ScoreTable;
        protected void Page_Load(object sender, EventArgs e)
        {
            ar.AdminRight();

            if (!this.Page.IsPostBack)
            {
                db.BindDDLList(DDLSchTimeID, "N", "BS_SchTime", "ID", "SchTimeName", "State='Y'", "ID");
                db.BindDDLList(DDLGrade, "N", "BS_Grade", "ID", "GradeName", "State='Y'", "ID");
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
                System.Text.StringBuilder sbSql = new System.Text.StringBuilder();

                // When checked, the query returns every active StuMapSub row for the period whose
                // student's class is in the selected grade, with its score and exam date.
                if (CheckBoxFlag.Checked)
                {
                    sbSql.Append(" select SN.SubName,BC.ClassName,S.StuNumber,S.StuName,ST.SchTimeName, ");
                    sbSql.Append(" SP.SchPlaceName,T.TeaName,SMS.ID,SMS.ScoreValue,TMS.ExamDate ");
                    sbSql.Append(" from Student S ");
                    sbSql.Append(" inner join StuMapSub SMS on S.ID=SMS.StudentID ");
                    sbSql.Append(" inner join TeaMapSub TMS on TMS.ID=SMS.TeaMapSubID ");
                    sbSql.Append(" inner join BS_SubName SN on SN.ID=TMS.SubNameID ");
                    sbSql.Append(" inner join Teacher T on T.ID=TMS.TeacherID ");
                    sbSql.Append(" inner join BS_Class BC on BC.ID=S.ClassID  ");
                    sbSql.Append(" inner join BS_SchTime ST on ST.ID=TMS.SchTimeID ");
                    sbSql.Append(" inner join BS_SchPlace SP on SP.ID=TMS.SchPlaceID ");
                    sbSql.AppendFormat(" where ST.ID='{0}' ", DDLSchTimeID.SelectedValue.Replace("'", "''"));
                    sbSql.AppendFormat(" and BC.GradeID='{0}' ", DDLGrade.SelectedValue.Replace("'", "''"));
                    sbSql.Append(" and SMS.State='Y' and TMS.State='Y' order by SMS.ID ");
                }
                else
                {
                    // When unchecked, subquery x pairs each student of the grade with each
                    // eligible offering. The left join against subquery y, filtered on y.ID is
                    // null, keeps only pairs with no active StuMapSub row for that student and
                    // subject in the period.
                    sbSql.Append(" select * from");
                    sbSql.Append(" (select distinct s.ID,s.StuNumber,s.StuName,sn.ID as SubNameID,sn.SubName,");
                    // These rows get blank ExamDate and ScoreValue columns, so both query shapes
                    // expose the same column names.
                    sbSql.Append(" st.SchTimeName,c.ClassName,t.TeaName,sp.SchPlaceName,' ' as ExamDate,' ' as ScoreValue from Student s");
                    sbSql.Append(" inner join BS_Class c on c.ID=s.ClassID");
                    // An offering is open to the grade when its comma-separated GradeValue lists
                    // the grade ID followed by a comma. With grade 3, GradeValue "2,3," becomes
                    // ",2,3," and contains ",3,"; the leading comma keeps grade 3 from matching
                    // 13.
                    sbSql.AppendFormat(" inner join TeaMapSub tms on ','+tms.GradeValue like '%,{0},%'", DDLGrade.SelectedValue.Replace("'", "''"));
                    sbSql.Append(" inner join BS_SchTime st on st.ID=tms.SchTimeID");
                    sbSql.Append(" inner join BS_SubName sn on sn.ID=tms.SubNameID");
                    sbSql.Append(" inner join Teacher t on t.ID=tms.TeacherID");
                    sbSql.Append(" inner join BS_SchPlace sp on sp.ID=tms.SchPlaceID");
                    // Only offerings whose property row carries this code count as eligible; any
                    // other offering never shows up as missing.
                    sbSql.Append(" inner join BS_SubProperty spp on spp.ID=tms.SubPropertyID and spp.PropertyNameCode='A1100'");

                    sbSql.AppendFormat(" where st.ID='{0}'", DDLSchTimeID.SelectedValue.Replace("'", "''"));
                    sbSql.AppendFormat(" and c.GradeID='{0}'", DDLGrade.SelectedValue.Replace("'", "''"));
                    sbSql.Append(" and s.State='Y' and c.State='Y' and tms.State='Y' and sn.State='Y' and t.State='Y' and sp.State='Y'");
                    sbSql.Append(" ) x left join");
                    sbSql.Append(" (select distinct s.ID,tms.SubNameID from Student s");
                    sbSql.Append(" inner join BS_Class c on c.ID=s.ClassID");
                    sbSql.Append(" inner join StuMapSub sms on sms.StudentID=s.ID");
                    sbSql.Append(" inner join TeaMapSub tms on tms.ID=sms.TeaMapSubID");
                    sbSql.Append(" inner join BS_SchTime st on st.ID=tms.SchTimeID");
                    sbSql.AppendFormat(" where st.ID='{0}'", DDLSchTimeID.SelectedValue.Replace("'", "''"));
                    sbSql.AppendFormat(" and c.GradeID='{0}'", DDLGrade.SelectedValue.Replace("'", "''"));
                    sbSql.Append("and s.State='Y' and c.State='Y' and tms.State='Y' and sms.State='Y'");
                    // Matching is by student and subject, not by offering, so a student registered
                    // for the subject under another teacher or place is not listed as missing.
                    sbSql.Append(" ) y on x.ID=y.ID and x.SubNameID=y.SubNameID");
                    sbSql.Append(" where y.ID is null");
                }


                DataTable dt = db.SqlDataTable(sbSql.ToString());

                if (dt.Rows.Count > 0)
                {
                    GridView1.PageSize = ar.GridViewPageSize();
                    GridView1.DataSource = dt;
                    GridView1.DataBind();
                    BtExport.Visible = true;
                    LabMsg.Text = "当前共有资料数：" + dt.Rows.Count;
                }
                else
                {
                    // No DataSource is set here, so the rebind empties the grid of earlier
                    // results, and the export button is hidden.
                    GridView1.DataBind();
                    BtExport.Visible = false;
                    LabMsg.Text = "当前无资料";
                }
                ScoreTable = dt;
            }
            catch (Exception ex)
            {
                LabMsg.Text = ex.Message;
                this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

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

        
        /// <summary>
        /// Exports the full list in one file. Paging and sorting are switched off before ShowData
        /// rebinds, and the pager row is hidden. The file is named after the grade text, or a
        /// yyyyMMddHHmmss timestamp when no grade item is selected.
        /// </summary>
        protected void BtExport_Click(object sender, EventArgs e)
        {
            GridView1.AllowPaging = false;
            string fileName = "";
            try
            {
                fileName = DDLGrade.SelectedItem.Text;
            }
            catch
            {
                fileName = System.DateTime.Now.ToString("yyyyMMddHHmmss");
            }

            fileName = fileName + ".xls";

            GridView1.AllowPaging = false;
            GridView1.AllowSorting = false;
            ShowData();
            if (GridView1.BottomPagerRow != null)
            {
                GridView1.BottomPagerRow.Visible = false;
            }

            at.ExportExcelFromGridView(fileName, GridView1);
        }

        /// <summary>
        /// This empty override suppresses the ASP.NET check that server controls render inside a
        /// form, so the grid can be rendered on its own into the export.
        /// </summary>
        public override void VerifyRenderingInServerForm(Control control)
        {
        }
    }
}
