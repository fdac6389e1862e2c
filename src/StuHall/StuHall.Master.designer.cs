namespace Galsalor
{
    public partial class SiteStuMenu
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder StuContentPlace_Header;
        protected global::System.Web.UI.WebControls.Label UserName;
        protected global::System.Web.UI.WebControls.Label UserID;
        protected global::System.Web.UI.HtmlControls.HtmlForm f1;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder StuContentPlace;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder StuContentPlace_Footer;
    }
}
