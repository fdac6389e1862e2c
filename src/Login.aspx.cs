/*
 * Signs in a teacher or a student. The radio selection chooses the Teacher or Student table, and a
 * parameterised query matches UserID, the md5 value of the password and State 'Y'. On success the
 * UserID goes into a role-specific session key before redirecting to that role's home page.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Galsalor.App_Code;

namespace Galsalor
{
    /// <summary>
    /// 老师、学生登录 (~/Login.aspx)，仿 AdminLogin.LoginFunction
    /// </summary>
    public partial class UserLogin : System.Web.UI.Page
    {
        private ClassDatabase db = new ClassDatabase();
        private CheckFunction cf = new CheckFunction();
        private AccessRight ar = new AccessRight();
        protected string LocalSiteName = "";
        protected string LocalSiteFooter = "";
        protected string SitePoweredUrl = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            LocalSiteName = ar.SiteName();
            LocalSiteFooter = ar.SitePowered;
            SitePoweredUrl = ar.SitePoweredUrl;
            LabMsg.Text = "";
        }

        protected void BT_Login_Click(object sender, EventArgs e)
        {
            // Any value other than "Stu", including no selection, signs in as teacher.
            bool IsTea = RBLUserType.SelectedValue != "Stu";
            string UserID = cf.InitString(TxtUserID.Text.Trim());
            // The length check applies to the value after InitString, so empty or over-20 input
            // never reaches the database.
            if (UserID == "" || UserID.Length > 20)
            {
                LabMsg.Text = "请输入正确的账号";
                return;
            }
            DataTable dtState = new DataTable();
            db.SqlConnOpen();
            SqlCommand cmd = new SqlCommand("select UserID from " + (IsTea ? "Teacher" : "Student") + " where UserID=@UserID and Password=@PassWord and State='Y'", db.SqlConn);
            cmd.Parameters.AddWithValue("@UserID", UserID);
            cmd.Parameters.AddWithValue("@PassWord", cf.md5(TxtPassWord.Text, 32));
            try
            {
                new SqlDataAdapter(cmd).Fill(dtState);
            }
            finally
            {
                // Closing in finally keeps the connection from staying open when Fill throws; the
                // exception itself still propagates.
                db.SqlConnClose();
            }
            if (dtState.Rows.Count <= 0)
            {
                LabMsg.Text = "账号或密码错误";
                return;
            }
            Session[IsTea ? "Tea25175" : "Stu25175"] = UserID;
            Response.Redirect(IsTea ? "~/Teacher/Index.aspx" : "~/Student/StuIndex.aspx");
        }
    }
}
