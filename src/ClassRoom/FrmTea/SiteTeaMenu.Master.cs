/*
 * Master page for the teacher pages: each load shows the name returned by
 * ar.GetNameByUserID("tea") in UserName and copies the site name, footer text and footer link into
 * protected fields for the markup.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Galsalor.App_Code;

namespace Galsalor
{
    public partial class SiteTeaMenu : System.Web.UI.MasterPage
    {
        private AccessRight ar = new AccessRight();
        protected string LocalSiteName = "";
        protected string LocalSiteFooter = "";
        protected string SitePoweredUrl = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            UserName.Text = ar.GetNameByUserID("tea");
            LocalSiteName = ar.SiteName();
            LocalSiteFooter = ar.SitePowered;
            SitePoweredUrl = ar.SitePoweredUrl;
        }
    }
}
