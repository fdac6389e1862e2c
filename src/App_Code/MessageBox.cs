/*
 * Shows a browser alert, optionally followed by navigation, by registering a startup script on the
 * page. The text and the URL are JavaScript-string-encoded so quotes stay inside the literals.
 * Both methods share the key "message", so only the first call per request with the same page type
 * takes effect.
 */
using System;
using System.Web;
using System.Web.UI;

namespace regsiter
{
    public class MessageBox
    {
        /// <summary>
        /// 弹出提示信息
        /// </summary>
        public static void Show(Page page, string msg)
        {
            page.ClientScript.RegisterStartupScript(page.GetType(), "message", "alert('" + HttpUtility.JavaScriptStringEncode(msg) + "');", true);
        }

        /// <summary>
        /// 弹出提示信息后转到指定页面
        /// </summary>
        public static void ShowAndRedirect(Page page, string msg, string url)
        {
            page.ClientScript.RegisterStartupScript(page.GetType(), "message", "alert('" + HttpUtility.JavaScriptStringEncode(msg) + "');window.location.href='" + HttpUtility.JavaScriptStringEncode(url) + "';", true);
        }
    }
}
