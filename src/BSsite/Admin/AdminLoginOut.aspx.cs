/*
 * Logs out by nulling three session entries, including the Admin25175 key set by AdminLogin, then
 * abandoning the session and redirecting to the admin login page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Galsalor;

namespace Galsalor
{
    public class AdminLoginOut : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            HttpContext.Current.Session["Admin25175"] = null;
            HttpContext.Current.Session["Tea25175"] = null;
            HttpContext.Current.Session["Stu25175"] = null;
            HttpContext.Current.Session.Abandon();

            Response.Redirect("~/Admin/AdminLogin.aspx");
        }
    }
}
