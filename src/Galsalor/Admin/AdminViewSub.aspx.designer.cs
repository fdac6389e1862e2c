namespace Galsalor
{
    public partial class AdminViewSub
    {
        protected global::System.Web.UI.WebControls.Label LabMsg;
        protected global::System.Web.UI.WebControls.DetailsView DetailsView1;
        protected global::System.Web.UI.WebControls.DropDownList DDLState;
        protected global::System.Web.UI.WebControls.Button BT_Save;
    }
}
