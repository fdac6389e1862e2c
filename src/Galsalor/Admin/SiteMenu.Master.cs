/*
 * Admin master page that, on each load, shows the name for the "admin" user ID in its UserName
 * label and exposes the site name, footer text and powered-by link as protected fields for its
 * markup.
 */
using System;

namespace Galsalor
{
    public partial class SiteMenu : System.Web.UI.MasterPage
    {
        App_Code.AccessRight ar = new App_Code.AccessRight();
        ServerFunction sf = new ServerFunction();
        protected string LocalSiteName = "";
        protected string LocalSiteFooter = "";
        protected string SitePoweredUrl = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            UserName.Text = ar.GetNameByUserID("admin");
            LocalSiteName = ar.SiteName();
            LocalSiteFooter = ar.SitePowered;
            SitePoweredUrl = ar.SitePoweredUrl;
        }
    }
}
