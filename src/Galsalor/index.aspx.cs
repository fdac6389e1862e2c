/*
 * Admin start page that calls ar.AdminRight() and then, on the first request, fills labels with
 * data. ShowData first reads the BS_Admin row of the admin given by ar.SessionAdmin() and shows
 * its dates formatted or as "null". It then reuses the same StringBuilder and reader variable for
 * a second query that returns several counts at once. All counts are of State='Y' rows, except
 * BS_UnSignStu, which counts every row. Any exception shows its message in LabMsg with the danger
 * style.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Galsalor.App_Code;
using System.Text;

namespace Galsalor
{
    public partial class index : System.Web.UI.Page
    {
        AccessRight ar = new AccessRight();
        ClassDatabase db = new ClassDatabase();
        CheckFunction cf = new CheckFunction();

        protected void Page_Load(object sender, EventArgs e)
        {
            ar.AdminRight();
            if (!Page.IsPostBack)
            {
                ShowData();
            }
        }

        protected void ShowData()
        {
            StringBuilder sql = new StringBuilder();
            try
            {
                sql.Append(" select UserID,UserName,EditDate,LoginDate ");
                sql.Append(" from BS_Admin ");
                // If no BS_Admin row matches, the loop never runs and the profile labels keep
                // their markup text.
                sql.AppendFormat(" where UserID='{0}' ",ar.SessionAdmin());
                System.Data.SqlClient.SqlDataReader dr = db.ExcuteReader(sql.ToString());
                while (dr.Read())
                {
                    LabUserID.Text = dr["UserID"].ToString();
                    LabUserName.Text = dr["UserName"].ToString();
                    LabEditDate.Text = cf.IsDate(dr["EditDate"].ToString()) == true ? Convert.ToDateTime(dr["EditDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss") : "null";
                    LabLoginDate.Text = cf.IsDate(dr["LoginDate"].ToString()) == true ? Convert.ToDateTime(dr["LoginDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss") : "null"; 
                }
                dr.Close();

                // The builder still holds the first query; without Clear the count query would be
                // appended to it and fail.
                sql.Clear();
                sql.Append("select top 1 ");
                sql.Append("(select COUNT(*) from Student where State='Y') as SQty, ");
                sql.Append("(select COUNT(*) from BS_Class where State='Y') as CQty, ");
                sql.Append("(select COUNT(*) from BS_SchPlace where State='Y') as PQty, ");
                sql.Append("(select COUNT(*) from TeaMapSub where State='Y') as TMSQty, ");
                sql.Append("(select COUNT(*) from Teacher where State='Y') as TQty, ");
                sql.Append("(select COUNT(*) from BS_UnSignStu) as USSQty, ");
                sql.Append("(select COUNT(*) from StuMapSub where State='Y') as SMSQty, ");
                sql.Append("(select COUNT(*) from BS_SubName where State='Y') as SNQty ");
                // Each count is a scalar subquery that does not depend on BS_WeekDay. That table
                // only supplies rows, and top 1 keeps one of them. If BS_WeekDay is empty, no row
                // returns and the count labels stay unchanged.
                sql.Append("from BS_WeekDay ");
                dr = db.ExcuteReader(sql.ToString());
                while (dr.Read())
                {
                    LabStudent.Text = dr["SQty"].ToString();
                    LabClass.Text = dr["CQty"].ToString();
                    LabSchPlace.Text = dr["PQty"].ToString();
                    LabTeaMapSub.Text = dr["TMSQty"].ToString();
                    LabTeacher.Text = dr["TQty"].ToString();
                    LabUnSignStu.Text = dr["USSQty"].ToString();
                    LabStuMapSub.Text = dr["SMSQty"].ToString();
                    LabSubName.Text = dr["SNQty"].ToString();
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                LabMsg.Text = ex.Message;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
    }
}
