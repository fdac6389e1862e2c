/*
 * Ends the current request with a response that holds only a script: it alerts a message and sends
 * the top window to the admin login page or to the teacher/student login page.
 */
using System;
using System.Web;

namespace Galsalor.App_Code
{
    public class ShowUI
    {
        /// <summary>
        /// 提示信息后转到管理登录页，并结束当前请求
        /// </summary>
        /// <param name="msg"></param>
        public void ShowPage(string msg)
        {
            AlertAndGo(msg, "~/Admin/AdminLogin.aspx");
        }

        /// <summary>
        /// 提示信息后转到老师、学生登录页，并结束当前请求
        /// </summary>
        /// <param name="msg"></param>
        public void ShowPagePublic(string msg)
        {
            AlertAndGo(msg, "~/Login.aspx");
        }

        private void AlertAndGo(string msg, string url)
        {
            HttpResponse res = HttpContext.Current.Response;
            res.Clear();
            res.Write("<script type=\"text/javascript\">alert('" + HttpUtility.JavaScriptStringEncode(msg) + "');top.location.href='" + VirtualPathUtility.ToAbsolute(url) + "';</script>");
            // Response.End aborts the request with ThreadAbortException, so caller code after
            // ShowPage or ShowPagePublic does not run.
            res.End();
        }
    }
}
