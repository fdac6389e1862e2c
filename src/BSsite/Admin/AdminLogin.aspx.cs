/*
 * Admin sign-in page: every load fills the site name, footer text and footer link from ar and
 * clears LabMsg. Clicking the login button first runs RegisterClient("A001").CheckKeyOnline. A
 * false result redirects to the register page with its message. Otherwise LoginFunction checks the
 * account against BS_Admin, stamps LoginDate, stores the UserID in session and redirects to
 * index.aspx. CheckingKeyOnline reads BS_Register rows for this machine's first MAC segment and
 * asks the registration server about each one, using the stored EndTime when that exchange fails.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using Galsalor.App_Code;
using Galsalor;
using regsiter;

namespace Galsalor
{
    public partial class AdminLogin : System.Web.UI.Page
    {
        /// <summary>
        /// Helpers are created with the page object, and ASP.NET builds a new page object for each
        /// request, so nothing in them carries over between requests.
        /// </summary>
        private ClassDatabase db = new ClassDatabase();
        private CheckFunction cf = new CheckFunction();
        private AccessRight ar = new AccessRight();
        private ServerFunction sf = new ServerFunction();

        /// <summary>
        /// 网站名称
        /// </summary>
        protected string LocalSiteName = "";
        /// <summary>
        /// These start empty and are set on every load, postbacks included, so the markup that
        /// reads them always gets the values ar returns for this request.
        /// </summary>
        protected string LocalSiteFooter = "";
        protected string SitePoweredUrl = "";


        /// <summary>
        /// Page_Load runs before control click events in the page lifecycle, so LabMsg is cleared
        /// first and any message set by a handler survives to render.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            LocalSiteName = ar.SiteName();
            LocalSiteFooter = ar.SitePowered;
            SitePoweredUrl = ar.SitePoweredUrl;
            LabMsg.Text = "";
        }


        protected void BT_Login_Click(object sender, EventArgs e)
        {
            string ErrMsg = "";
            // Only a true result lets LoginFunction run. On false, the out message is shown and
            // the user goes to the register page, and return stops the handler.
            if (!new RegisterClient("A001").CheckKeyOnline(out ErrMsg))
            {
                MessageBox.ShowAndRedirect(this.Page, ErrMsg, "../register/Register.aspx");
                return;
            }

            LoginFunction();
        }


        //联网检测授权
        protected bool CheckingKeyOnline()
        {
            //**************************检查加密的时间是否已逾期*************************
            bool isCheck = true;
            string ErrMsg = "";

            // The starting values are replaced by the Split result on the next line. Only
            // strMac[0], the first '|'-separated segment of GetMAC, is used afterwards.
            string[] strMac = new string[4] { "1", "2", "3", "4" };
            strMac = sf.GetMAC().Split('|');
            // The MAC segment and this derived code together form the lookup key into BS_Register
            // and the query string sent to the server.
            string MacCode = sf.GetMacCodeForKey(strMac[0]);
            int lnCount = 0;

            // Column 0 is EndTime and column 1 is HIDCode. The code below reads them by index, so
            // the column order here must not change.
            string sql = "select EndTime,HIDCode from BS_Register where MAC='" + strMac[0] + "' and MACCode='" + MacCode + "'";
            DataTable dt = db.SqlDataTable(sql);
            lnCount = dt.Rows.Count;

            //通过与网站验证处理的代码 begin
            try
            {
                // There is one server request per matching row. isCheck and ErrMsg are overwritten
                // on each pass, so the last row's reply decides the outcome unless an exception
                // ends the loop early.
                for (int i = 0; i < lnCount; i++)
                {
                    string PostUrl = ar.RegServer + "/RegisterCheckServer.aspx?SysType=A01&MAC=" + strMac[0] + "&MACCode=" + MacCode + "&HIDCode=" + dt.Rows[i][1].ToString();
                    string PostData = "test";
                    string result = sf.RequestPost(PostData, PostUrl, true);

                    // The reply is either an error code or a date string. Err0 keeps the raw text
                    // "Err0" as its message because the block after the loop treats exactly that
                    // text as the signal to use the stored EndTime.
                    switch (result)
                    {
                        case "Err0":    //数据异常
                            isCheck = false;
                            ErrMsg = "Err0";
                            break;
                        case "Err1":    //提交的资料缺失
                            isCheck = false;
                            ErrMsg = "提交的资料缺失";
                            break;
                        case "Err2":    //未获授权
                            isCheck = false;
                            ErrMsg = "本软件未授权";
                            break;
                        case "Err3":    //其它错误
                            isCheck = false;
                            ErrMsg = "授权检查失败";
                            break;
                        // Any other reply is parsed as a date. Text that does not parse throws and
                        // lands in the catch. A future date is written back to that row's EndTime
                        // so a later offline fallback sees it.
                        default:        //授权时间
                            if (Convert.ToDateTime(result) < DateTime.Now)
                            {
                                isCheck = false;
                                ErrMsg = "授权已到期";
                            }
                            else
                            {
                                isCheck = true;
                                string sql3 = "update BS_Register set EndTime='" + result + "' "
                                            + " where MAC='" + strMac[0] + "' and MACCode='" + MacCode + "' and HIDCode='" + dt.Rows[i][1].ToString() + "' ";
                                db.ExcuteCommandSql(sql3);
                            }
                            break;
                    }
                }
            }
            catch  //检查失败（重新读取时间）
            {
                // Any exception, such as a failed request or an unparsable date, is reported as
                // Err0 so the block below falls back to the locally stored EndTime.
                isCheck = false;
                ErrMsg = "Err0";
            }


            // With at least one row, only an Err0 outcome consults storage, and only row 0's
            // EndTime. Example: the server cannot be reached and the stored EndTime is later than
            // now, so isCheck becomes true. If it is earlier, the message becomes 授权已到期. Err1 to
            // Err3 stay failures.
            if (lnCount > 0)
            {
                if (!isCheck && ErrMsg == "Err0")
                {
                    if (Convert.ToDateTime(dt.Rows[0][0].ToString()) < DateTime.Now)
                    {
                        isCheck = false;
                        ErrMsg = "授权已到期";
                    }
                    else
                    {
                        isCheck = true;
                    }
                }
            }
            else
            {
                // No row for this MAC pair means no server call was made and the result is 本软件未授权.
                isCheck = false;
                ErrMsg = "本软件未授权"; //联网检测资料不符
            }

            if (isCheck)
                return true;
            else
            {
                // The message goes to LabMsg and the caller only gets the bool.
                LabMsg.Text = ErrMsg;
                return false;
            }
        }



        /// <summary>
        /// Validates input, looks up State for the matching UserID and PassWord, then either
        /// records the login and redirects or shows one error. Each check runs only if the previous
        /// ones passed.
        /// </summary>
        protected void LoginFunction()
        {
            bool isCheck = true;
            string ErrMsg = "";
            string UserID = TxtUserID.Text;
            string PassWord = TxtPassWord.Text;
            // An empty box returns with no message, leaving LabMsg as Page_Load cleared it.
            if (string.IsNullOrEmpty(UserID))
                return;
            // The empty and length checks below see the value returned by cf.InitString, not the
            // raw text.
            UserID = cf.InitString(UserID);
            if (UserID == "")
            {
                isCheck = false;
                ErrMsg = "请输入账号";
                TxtUserID.Focus();
            }
            else if (UserID.Length > 20)
            {
                // More than 20 characters is rejected before any database access.
                isCheck = false;
                ErrMsg = "账号错误";
                TxtUserID.Focus();
            }
            else
            {
                // The query compares the cf.md5(...,32) result, so stored passwords must come from
                // the same call. BS_Admin's add and update handlers write them that way.
                PassWord = cf.md5(PassWord, 32);
                try
                {
                    System.Text.StringBuilder str = new System.Text.StringBuilder();
                    str.Append("select State from BS_Admin where UserID=@UserID and PassWord=@PassWord ");
                    DataTable dtState = new DataTable();
                    db.SqlConnOpen();
                    SqlCommand cmd = new SqlCommand(str.ToString(), db.SqlConn);
                    cmd.Parameters.AddWithValue("@UserID", UserID);
                    cmd.Parameters.AddWithValue("@PassWord", PassWord);
                    // The connection is closed on the next line after Fill succeeds, and in the
                    // catch when anything here throws.
                    new SqlDataAdapter(cmd).Fill(dtState);
                    db.SqlConnClose();

                    // No matching row means a wrong account or password. The message appends a
                    // reset link carrying the UserID, which the Label renders as HTML.
                    if (dtState.Rows.Count <= 0)
                    {
                        isCheck = false;
                        ErrMsg = @"账号或密码错误";
                        ErrMsg += string.Format(" <a href='../register/RPReply.aspx?UserID={0}'><u>重设密码</u></a>", UserID);
                    }
                    else if (dtState.Rows[0][0].ToString() != "Y")
                    {
                        // Only State "Y" may sign in. If several rows match, only the first row's
                        // State is checked.
                        isCheck = false;
                        ErrMsg = @"该账号不允许登陆";
                    }
                }
                catch (Exception ex)
                {
                    db.SqlConnClose();
                    isCheck = false;
                    // The exception text itself becomes the message shown to the user.
                    ErrMsg = ex.Message;
                }
            }

            if (isCheck)
            {
                // LoginDate is written as a yyyy-MM-dd HH:mm:ss string built from the server
                // clock.
                string sqlTime = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);
                db.SqlConnOpen();
                try
                {
                    SqlCommand cmdLogin = new SqlCommand("update BS_Admin set LoginDate='" + sqlTime + "' where UserID=@UserID", db.SqlConn);
                    cmdLogin.Parameters.AddWithValue("@UserID", UserID);
                    cmdLogin.ExecuteNonQuery();
                }
                finally
                {
                    // The finally closes the connection, but there is no catch here. If the update
                    // throws, the session is not set and no redirect happens.
                    db.SqlConnClose();
                }

                //访问权限
                Session["Admin25175"] = UserID;

                // The session entry set above is the one AdminLoginOut clears.
                // Response.Redirect(url) ends the current response, so nothing after it runs.
                Response.Redirect("index.aspx");
            }
            else
            {
                // ErrMsg may hold the reset link's HTML, which the Label outputs as markup.
                LabMsg.Text = ErrMsg;
            }
        }
    }
}
