/*
 * Lets a signed-in administrator set a new password for the account named in the UserID query
 * string. Page_Load checks the admin session first and then copies the cleaned ID into TxtUserID.
 * btnUpdate_Click hashes the new password as a 32-character MD5 string, writes it with the edit
 * time to BS_Admin, and then redirects to RPComplete.aspx.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Galsalor.App_Code;
using regsiter;
using System.Text;
using System.Data.SqlClient;

namespace Galsalor.register
{
    public partial class RPReply : System.Web.UI.Page
    {
        private ClassDatabase db = new ClassDatabase();
        private AutoTransfer at = new AutoTransfer();
        private CheckFunction cf = new CheckFunction();
        private AccessRight ar = new AccessRight();
        private ServerFunction sf = new ServerFunction();

        protected void Page_Load(object sender, EventArgs e)
        {
            ar.AdminRight();
            string strID = "";
            // InitString strips single quotes and turns a missing parameter into "". This runs on
            // every load, postbacks included, so the box always shows the query-string value.
            strID = cf.InitString(Request.QueryString["UserID"]);
            TxtUserID.Text = strID;
        }

        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            bool saveEndFlag = true;
            string strID = TxtUserID.Text;//当前账号ID
            string strPass = txtt_pass.Text;//第一次输入的新密码
            string strPass2 = txtt_pass2.Text;//第二次输入的新密码

            // An entry over 100 characters blocks the save, and the message reports the current
            // length.
            if (txtt_pass.Text.Length > 100)
            {
                saveEndFlag = false;
                MessageBox.Show(this.Page, "密码最多只能填写100个字符！当前" + txtt_pass.Text.Length + "字符");
            }
            if (saveEndFlag)
            {
                try
                {
                    string UpdateTime = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);
                    StringBuilder sqlStr = new StringBuilder();
                    // The user ID is passed as a parameter, while the hash and the timestamp are
                    // formatted into the statement; the hash contains only hex characters.
                    sqlStr.AppendFormat("update BS_Admin set PassWord='{0}',EditDate='{1}' where UserID=@UserID", cf.md5(strPass, 32), UpdateTime);
                    db.ExcuteCommandSql(sqlStr.ToString(), new SqlParameter("@UserID", strID));
                }
                catch
                {
                    saveEndFlag = false;
                    MessageBox.Show(this, "失败,请重新操作！");
                }
                if (saveEndFlag)
                {
                    // The redirect runs only after a successful update and sits outside the try,
                    // so its thread abort is not caught and reported as a failure.
                    Response.Redirect("RPComplete.aspx");
                }
            }
        }
    }
}
