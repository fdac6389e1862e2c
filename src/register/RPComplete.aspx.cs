/*
 * Page that RPReply redirects to after a password update; it has no server-side logic beyond its
 * header and footer controls.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Galsalor.App_Code;

namespace Galsalor.register
{
    public partial class RPComplete : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
