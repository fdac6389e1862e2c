/*
 * On every page load, fills the UserName label from AccessRight.GetNameByUserID with the literal
 * "stu" and copies the site name, footer text and footer URL into protected fields the master page
 * markup can read.
 */
using System;
using Galsalor.App_Code;

namespace Galsalor
{
    public partial class SiteStuMenu : System.Web.UI.MasterPage
    {
        AccessRight ar = new AccessRight();
        protected string LocalSiteName = "";
        protected string LocalSiteFooter = "";
        protected string SitePoweredUrl = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            UserName.Text = ar.GetNameByUserID("stu");
            LocalSiteName = ar.SiteName();
            LocalSiteFooter = ar.SitePowered;
            SitePoweredUrl = ar.SitePoweredUrl;
        }
    }
}
