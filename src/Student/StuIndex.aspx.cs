/*
 * Builds a student's home page from the session's UserID. It shows profile details, a count of the
 * student's class by sex, a per-school-time summary of the student's course applications by state,
 * and a paged list of active notices. ShowData runs these queries in that order on the first
 * request and finishes by calling ShowGridView. Paging later rebinds only the notice grid. An
 * exception anywhere in ShowData skips the remaining sections and is shown in LabMsg.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;

using System.Data;
using System.Data.SqlClient;
namespace Galsalor
{
    public partial class StuIndex : System.Web.UI.Page
    {
        #region 实例化对象
        private App_Code.ClassDatabase db = new App_Code.ClassDatabase();
        private App_Code.AccessRight ar = new App_Code.AccessRight();
        private App_Code.CheckFunction cf = new App_Code.CheckFunction();
        private App_Code.AutoTransfer at = new App_Code.AutoTransfer();
        #endregion
        protected void Page_Load(object sender, EventArgs e)
        {
            // ShowData runs only on the first request; paging rebinds the notices on its own.
            ar.StuRight();//用户权限认证
            if (!Page.IsPostBack)
            {
                this.ShowData();
            }
        }
        private string SqlText(object value)
        {
            // Doubles single quotes so the value fits inside a quoted SQL literal; null becomes an
            // empty string.
            return Convert.ToString(value).Replace("'", "''");
        }
        protected void ShowData()
        {
            //绑定学生基本信息
            StringBuilder sb = new StringBuilder();
            try
            {
                // The left joins keep the student row when no group or active class teacher
                // exists. If the class has several active BS_Teacher rows, the reader returns one
                // row per teacher and the labels end with the last row's values.
                sb.Append(" select S.UserID,S.StuName,S.StuSex,S.StuAge,");
                sb.Append(" SA.SchAreaName,G.GroupName,C.ClassName,GR.GradeName,");
                sb.Append(" S.IDCard,S.StuExamNo,S.StuEmail,S.StuHobby,S.StuFinishSchool,");
                sb.Append(" S.StuFinishDate,S.Comment,S.State,S.StuNumber,S.StuExamNumber,T.TeaName ");
                sb.Append(" from Student S ");
                sb.Append(" inner join BS_SchArea SA on SA.ID=S.SchAreaID ");
                sb.Append(" inner join BS_Class C on C.ID=S.ClassID ");
                sb.Append(" inner join BS_Grade GR on GR.ID=C.GradeID ");
                sb.Append(" left join BS_Group G on G.ID=S.GroupID ");
                sb.Append(" left join BS_Teacher BT on BT.ClassID=S.ClassID and BT.State='Y' ");
                sb.Append(" left join Teacher T on T.ID=BT.TeacherID ");
                sb.AppendFormat(" where S.UserID='{0}' ", SqlText(ar.SessionStu()));

                SqlDataReader sqldr = db.ExcuteReader(sb.ToString());
                while (sqldr.Read())
                {
                    // Empty optional fields display the literal text "null". StuFinishDate is
                    // shown as a short date only when cf.IsDate returns true.
                    this.LabTeaName.Text = cf.IsNullOrEmpty(sqldr["TeaName"].ToString()) == false ? sqldr["TeaName"].ToString() : "null";
                    this.LabUserID.Text = sqldr["UserID"].ToString();
                    this.LabStuName.Text = sqldr["StuName"].ToString();
                    this.LabStuNumber.Text = cf.IsNullOrEmpty(sqldr["StuNumber"].ToString()) == false ? sqldr["StuNumber"].ToString() : "null";
                    this.LabStuExamNumber.Text = cf.IsNullOrEmpty(sqldr["StuExamNumber"].ToString()) == false ? sqldr["StuExamNumber"].ToString() : "null";
                    this.LabIDCard.Text = cf.IsNullOrEmpty(sqldr["IDCard"].ToString()) == false ? sqldr["IDCard"].ToString() : "null";
                    this.LabStuSex.Text = at.TranSex(sqldr["StuSex"].ToString());
                    this.LabSchAreaName.Text = sqldr["SchAreaName"].ToString();
                    this.LabGroupName.Text = cf.IsNullOrEmpty(sqldr["GroupName"].ToString()) == false ? sqldr["GroupName"].ToString() : "null";
                    this.LabClassName.Text = "[" + sqldr["GradeName"].ToString() + "] " + sqldr["ClassName"].ToString();
                    this.LabStuExamNo.Text = cf.IsNullOrEmpty(sqldr["StuExamNo"].ToString()) == false ? sqldr["StuExamNo"].ToString() : "null";
                    this.LabStuEmail.Text = cf.IsNullOrEmpty(sqldr["StuEmail"].ToString()) == false ? sqldr["StuEmail"].ToString() : "null";
                    this.LabStuFinishSchool.Text = cf.IsNullOrEmpty(sqldr["StuFinishSchool"].ToString()) == false ? sqldr["StuFinishSchool"].ToString() : "null";
                    this.LabStuFinishDate.Text = cf.IsDate(sqldr["StuFinishDate"].ToString()) == true ? Convert.ToDateTime(sqldr["StuFinishDate"].ToString()).ToShortDateString() : "null";
                    this.LabStuHobby.Text = cf.IsNullOrEmpty(sqldr["StuHobby"].ToString()) == false ? sqldr["StuHobby"].ToString() : "null";
                    this.LabComment.Text = cf.IsNullOrEmpty(sqldr["Comment"].ToString()) == false ? sqldr["Comment"].ToString() : "null";
                }
                sqldr.Close();

                //班级统计
                int intMale = 0, intFemale = 0, intSecret = 0;
                sb.Clear();
                // Counts the students in this student's class, grouped by StuSex. Codes 1, 0 and 2
                // fill the three counts shown, and any other code is left out of the total; for
                // example, 12 and 10 give 总数:22 (男:12; 女:10; 保密:0).
                sb.Append("select StuSex,COUNT(*) as Qty from Student where ClassID=(select ClassID from Student ");
                sb.AppendFormat(" where UserID='{0}') group by StuSex ", SqlText(ar.SessionStu()));
                sqldr = db.ExcuteReader(sb.ToString());
                while (sqldr.Read())
                {
                    switch (sqldr[0].ToString())
                    {
                        case "1": intMale = int.Parse(sqldr[1].ToString()); break;
                        case "0": intFemale = int.Parse(sqldr[1].ToString()); break;
                        case "2": intSecret = int.Parse(sqldr[1].ToString()); break;
                    }
                }
                sqldr.Close();
                LabClassStatistics.Text = "总数:" + (intMale + intFemale+intSecret) + " (男:" + intMale + "; 女:" + intFemale + "; 保密:" + intSecret + ")";
                //选课情况
                string strDiv = "";
                string strStateText = "";
                int iCount = 0;
                sb.Clear();
                // Rows come grouped by school time and state and are ordered by school-time name,
                // so all rows of one school time sit next to each other.
                sb.Append(" select ST.SchTimeName,SMS.State,COUNT(*) as Qty from StuMapSub SMS ");
                sb.Append(" inner join TeaMapSub TMS on TMS.ID=SMS.TeaMapSubID ");
                sb.Append(" inner join BS_SchTime ST on ST.ID=TMS.SchTimeID ");
                sb.Append(" inner join Student S on S.ID=SMS.StudentID ");
                sb.AppendFormat(" where S.UserID='{0}'  ", SqlText(ar.SessionStu()));
                sb.Append(" group by ST.SchTimeName,SMS.State order by ST.SchTimeName desc ");
                DataTable dt = db.SqlDataTable(sb.ToString());
                iCount = dt.Rows.Count;
                if (iCount <= 0)
                {
                    strDiv += "<div class='profile-info-value'>";
                    strDiv += "null";
                    strDiv += "</div>";
                }
                else
                {
                    for (int i = 0; i < iCount; i++)
                    {
                        // strStateText gathers "state:count; " pieces and is written into one div,
                        // then reset, when the next row has another school time or the last row is
                        // reached. For example, rows (T2,N,3), (T2,Y,1), (T1,N,2) give one div for
                        // T2 with two states and one for T1 with one.
                        strStateText = strStateText + at.TranMapSubState(dt.Rows[i][1].ToString()) + ":" + dt.Rows[i][2].ToString() + "; ";
                        // A single row uses ", " as its separator instead of " , "; with no rows
                        // at all, one "null" div is produced.
                        if (iCount == 1)
                        {
                            strDiv += "<div class='profile-info-value'>";
                            strDiv += dt.Rows[i][0].ToString() + ", " + strStateText;
                            strDiv += "</div>";
                        }
                        else
                        {
                            if (i == (iCount - 1))
                            {
                                strDiv += "<div class='profile-info-value'>";
                                strDiv += dt.Rows[i][0].ToString() + " , " + strStateText;
                                strDiv += "</div>";
                                strStateText = "";
                            }
                            else if (dt.Rows[i][0].ToString() != dt.Rows[i + 1][0].ToString())
                            {
                                strDiv += "<div class='profile-info-value'>";
                                strDiv += dt.Rows[i][0].ToString() + " , " + strStateText;
                                strDiv += "</div>";
                                strStateText = "";
                            }
                        }
                    }
                }
                // The Label renders this markup as given, so the divs appear as HTML.
                LabStuMapSub.Text = strDiv;
                //绑定公告
                this.ShowGridView();
            }
            catch (Exception outerror)
            {
                LabMsg.Text = outerror.Message;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
            
        }
        //绑定公告
        protected void ShowGridView()
        {
            // Shows only active notices, newest first. When there are none, the grid is left
            // unbound.
            string strSql = "select ID,NoTitle,NoDate,Hits from BS_Notice where State='Y' order by NoDate desc";
            DataTable dt = db.SqlDataTable(strSql);
            if (dt.Rows.Count > 0)
            {
                GridView1.PageSize = ar.GridViewPageSize();
                GridView1.DataSource = dt;
                GridView1.DataBind();
            }
        }
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Only the notice query runs again, because the grid's data source is not kept between
            // requests.
            GridView1.PageIndex = e.NewPageIndex;
            this.ShowGridView();
        }
    }
}
