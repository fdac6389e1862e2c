/*
 * Builds the teacher home page for the signed-in teacher. It shows profile labels from Teacher,
 * the class names linked to the teacher through BS_Teacher, a summary of TeaMapSub counts per
 * school time and state written as HTML into LabTeaMapSub, and a paged grid of notices. ShowData
 * runs these steps in that order, reusing one StringBuilder, and closes each reader before the
 * next query. An exception in any step skips the remaining steps, including the notice grid, and
 * shows the message in LabMsg with the danger style. Paging rebinds only the notice grid.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Galsalor.App_Code;
using System.Text;
using System.Data.SqlClient;
using System.Data;

namespace Galsalor
{
    public partial class TeaIndex : System.Web.UI.Page
    {
        ClassDatabase db = new ClassDatabase();
        AccessRight ar = new AccessRight();
        CheckFunction cf = new CheckFunction();
        AutoTransfer at = new AutoTransfer();


        protected void Page_Load(object sender, EventArgs e)
        {
            ar.TeaRight();
            if (!Page.IsPostBack)
            {
                ShowData();
            }
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal; null becomes an
        /// empty string.
        /// </summary>
        private static string SqlSafe(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Empty profile fields are shown as the literal text "null". If several Teacher rows share
        /// the UserID, the labels end up with the values of the last row read.
        /// </summary>
        protected void ShowData()
        {
            StringBuilder strb = new StringBuilder();
            try
            {
                //teacher列表 
                strb.Append(" select UserID,TeaName,IDCard,GraduateSchool,Education,Position,Intro,Comment");
                strb.AppendFormat(" from Teacher where UserID='{0}' ", SqlSafe(ar.SessionTea()));
                SqlDataReader dr = db.ExcuteReader(strb.ToString());
                while (dr.Read())
                {
                    LabTeaName.Text = cf.IsNullOrEmpty(dr["TeaName"].ToString())? "null" : dr["TeaName"].ToString();
                    LabUserID.Text = dr["UserID"].ToString();
                    LabIDCard.Text = cf.IsNullOrEmpty(dr["IDCard"].ToString()) ? "null" : dr["IDCard"].ToString();
                    LabGraduateSchool.Text = cf.IsNullOrEmpty(dr["GraduateSchool"].ToString()) ? "null" : dr["GraduateSchool"].ToString();
                    LabEducation.Text = cf.IsNullOrEmpty(dr["Education"].ToString()) ? "null" : dr["Education"].ToString();
                    LabPosition.Text = cf.IsNullOrEmpty(dr["Position"].ToString()) ? "null" : dr["Position"].ToString();
                    LabIntro.Text = cf.IsNullOrEmpty(dr["Intro"].ToString()) ? "null" : dr["Intro"].ToString();
                    LabComment.Text = cf.IsNullOrEmpty(dr["Comment"].ToString()) ? "null" : dr["Comment"].ToString();
                }
                dr.Close();

                // Each distinct class name is followed by ';'. For example, classes A and B give
                // "A;B;". An empty result selects the message saying the teacher is not a class
                // teacher.
                string strClass = "";
                strb.Clear();
                strb.Append(" select distinct C.ClassName from Teacher T inner join BS_Teacher BT on T.ID=BT.TeacherID ");
                strb.Append(" inner join BS_Class C on C.ID=BT.ClassID ");
                strb.AppendFormat(" where T.UserID='{0}' and BT.State='Y' and C.State='Y' ", SqlSafe(ar.SessionTea()));

                dr = db.ExcuteReader(strb.ToString());
                while (dr.Read())
                {
                    strClass = strClass + dr[0].ToString() + ";";
                }
                dr.Close();
                if (strClass == "")
                {
                    LabBSTeaName.Text = "我不是班主任";
                }
                else
                {
                    LabBSTeaName.Text = "我是班主任:" + strClass;
                }

                 
                //教师选课名单
                string strhtml = "";
                string resulttype = "";
                int i = 0;
                int Qty=0;
                strb.Clear();
                // The query groups by school time name and state, and sorts by SchTimeName
                // descending. The sort keeps rows with the same time name next to each other,
                // which the loop below depends on.
                strb.Append(" select ST.SchTimeName,TMS.State,COUNT(*) as Qty from TeaMapSub TMS ");
                strb.Append(" inner join BS_SchTime ST on ST.ID=TMS.SchTimeID ");
                strb.Append(" inner join Teacher T on T.ID=TMS.TeacherID ");
                strb.AppendFormat(" where T.UserID='{0}' and ST.State='Y' ", SqlSafe(ar.SessionTea()));
                strb.Append(" group by ST.SchTimeName,TMS.State order by ST.SchTimeName desc ");

                DataTable dt = db.SqlDataTable(strb.ToString());
                Qty = dt.Rows.Count;
                if( Qty <=0 )
                {
                    strhtml += "<div class='profile-info-value'>";
                    strhtml += "null";
                    strhtml += "</div>";
                }
                else
                {
                    // Appends "state:count; " for each row into resulttype, and writes a div with
                    // the time name whenever the next row has a different time name or the last
                    // row is reached. Example: rows (T2,Y,3),(T2,D,1),(T1,Y,2) give one div for T2
                    // listing two entries and one div for T1 listing one. A single-row result uses
                    // ", " as the separator instead of " , ".
                    for (i=0;i< Qty;i++)
                    {
                        resulttype = resulttype + at.TranMapSubState(dt.Rows[i][1].ToString()) + ":" + dt.Rows[i][2].ToString() + "; ";
                        if (Qty == 1)
                        {
                            strhtml += "<div class='profile-info-value'>";
                            strhtml += dt.Rows[i][0].ToString() + ", " + resulttype;
                            strhtml += "</div>";
                        }
                        else
                        {
                            if (i == (Qty-1))
                            {
                                strhtml += "<div class='profile-info-value'>";
                                strhtml += dt.Rows[i][0].ToString() + " , " + resulttype;
                                strhtml += "</div>"; 
                                // resulttype is cleared after each div so the next time name
                                // starts a fresh list.
                                resulttype = "";
                            }
                            else if (dt.Rows[i][0].ToString() != dt.Rows[i + 1][0].ToString())
                            {
                                strhtml += "<div class='profile-info-value'>";
                                strhtml += dt.Rows[i][0].ToString() + " , " + resulttype;
                                strhtml += "</div>";
                                resulttype = "";
                            }

                        }
                    }
                }
                // The HTML is assigned to the label's Text and rendered as markup.
                LabTeaMapSub.Text = strhtml;

                // Runs inside the try, so the notice grid is bound only if every earlier step
                // succeeded.
                ShowGridView();
            }
            catch (Exception ex)
            {
                LabMsg.Text = ex.Message;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }


        /// <summary>
        /// Notices in State 'Y', newest NoDate first. When there are none, the grid is not bound in
        /// this call.
        /// </summary>
        protected void ShowGridView()
        {
            string SqlCmd = "select ID,NoTitle,NoDate,Hits from BS_Notice" + " where State='Y' order by NoDate desc";
            DataTable dt = db.SqlDataTable(SqlCmd);
            if (dt.Rows.Count > 0)
            {
                GridView1.PageSize = ar.GridViewPageSize();
                GridView1.DataSource = dt;
                GridView1.DataBind();
            }
        }


        /// <summary>
        /// Only the notice grid is rebound on this postback; the profile and summary labels are not
        /// reloaded.
        /// </summary>
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            GridView1.PageIndex = e.NewPageIndex;
            ShowGridView();
        }


    }
}
