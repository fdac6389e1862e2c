namespace Galsalor
{
    public partial class ApplyStu
    {
        protected System.Web.UI.WebControls.Label LabMsg;
        protected System.Web.UI.WebControls.Button BtMenuList;
        protected System.Web.UI.WebControls.Button BtMenuMan;
        protected System.Web.UI.WebControls.DropDownList DDLState;
        protected System.Web.UI.WebControls.Panel PanelData;
        protected System.Web.UI.WebControls.GridView GridView1;
    }
}
