namespace Galsalor.register
{
    public partial class Register
    {
        protected RHead RHead;
        protected System.Web.UI.HtmlControls.HtmlForm from1;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvCustName;
        protected System.Web.UI.WebControls.TextBox TxtCustName;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvTxtContacts;
        protected System.Web.UI.WebControls.TextBox TxtContacts;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvQQ;
        protected System.Web.UI.WebControls.TextBox TxtQQ;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvTxtTelePhone;
        protected System.Web.UI.WebControls.TextBox TxtTelePhone;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvTxtEmail;
        protected System.Web.UI.WebControls.TextBox TxtEmail;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvt_user;
        protected System.Web.UI.WebControls.RegularExpressionValidator revtxtu_user;
        protected System.Web.UI.WebControls.TextBox txtt_user;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvt_pass;
        protected System.Web.UI.WebControls.TextBox txtt_pass;
        protected System.Web.UI.WebControls.CompareValidator cbpass;
        protected System.Web.UI.WebControls.TextBox txtt_pass2;
        protected System.Web.UI.WebControls.Button btnSubmit;
        protected RFooter RFooter;
    }
}
