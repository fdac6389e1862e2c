namespace Galsalor.register
{
    public partial class RPReply
    {
        protected RHead RHead;
        protected System.Web.UI.HtmlControls.HtmlForm from1;
        protected System.Web.UI.WebControls.TextBox TxtUserID;
        protected System.Web.UI.WebControls.TextBox txtt_pass;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected System.Web.UI.WebControls.TextBox txtt_pass2;
        protected System.Web.UI.WebControls.CompareValidator cbpass;
        protected System.Web.UI.WebControls.Button btnUpdate;
        protected RFooter RFooter;
    }
}
