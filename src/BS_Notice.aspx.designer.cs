namespace Galsalor
{
   public partial class BS_Notice
   {
      protected global::System.Web.UI.WebControls.DropDownList DDLState;
      protected global::System.Web.UI.WebControls.DropDownList DDLState_Edit;
      protected global::System.Web.UI.WebControls.GridView GridView1;
      protected global::System.Web.UI.WebControls.Label LabMsg;
      protected global::System.Web.UI.WebControls.Panel PanelAdd;
      protected global::System.Web.UI.WebControls.Panel PanelData;
      protected global::System.Web.UI.WebControls.Panel PanelEdit;
      protected global::System.Web.UI.HtmlControls.HtmlTextArea TxtEditor;
      protected global::System.Web.UI.HtmlControls.HtmlTextArea TxtEditorEdit;
      protected global::System.Web.UI.WebControls.TextBox TxtID_Edit;
      protected global::System.Web.UI.HtmlControls.HtmlInputText TxtNoTitle;
      protected global::System.Web.UI.WebControls.TextBox TxtNoTitle_Edit;
   }
}
