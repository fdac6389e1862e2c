namespace Galsalor
{
    public partial class SiteTeaMenu
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder TeaContentPlace_Header;
        protected global::System.Web.UI.WebControls.Label UserName;
        protected global::System.Web.UI.WebControls.Label UserID;
        protected global::System.Web.UI.HtmlControls.HtmlForm f1;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder TeaContentPlace;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder TeaContentPlace_Footer;
    }
}
