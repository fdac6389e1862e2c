namespace Galsalor
{
    public partial class RegInfo
    {
        protected global::System.Web.UI.WebControls.Label LabMsg;
        protected global::System.Web.UI.WebControls.Label LabCustName;
        protected global::System.Web.UI.WebControls.Label LabDomainName;
        protected global::System.Web.UI.WebControls.Label LabMAC;
        protected global::System.Web.UI.WebControls.Label LabIPName;
        protected global::System.Web.UI.WebControls.Label LabHID;
        protected global::System.Web.UI.WebControls.Label LabMACCode;
        protected global::System.Web.UI.WebControls.Label LabAddTime;
        protected global::System.Web.UI.WebControls.Label LabEndTime;
        protected global::System.Web.UI.WebControls.Label LabContacts;
        protected global::System.Web.UI.WebControls.Label LabQQ;
        protected global::System.Web.UI.WebControls.Label LabTelePhone;
        protected global::System.Web.UI.WebControls.Label LabEmail;
    }
}
