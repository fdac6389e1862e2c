/*
 * Lists the BS_SignType rows (code, name, state) in a GridView and allows only the State column to
 * be edited, restricted to Y or N. AdminRight is called on every request, and ShowData loads and
 * binds all rows ordered by ID only on the first request. The edit, cancel and update handlers
 * change EditIndex and then call ShowData, so the grid is redrawn in the matching mode.
 */
using System;
using System.Web.UI;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Galsalor.App_Code;
using System.Text;

namespace Galsalor
{
   public partial class BS_SignType : System.Web.UI.Page
   {

      private ClassDatabase db = new ClassDatabase();
      protected void Page_Load(object sender, EventArgs e)
      {
         AccessRight ar = new AccessRight();
         // Runs before the first-request check, so postbacks are covered too.
         ar.AdminRight();
         if (!Page.IsPostBack)
         {
            ShowData();
         }
      }

      protected void ShowData()
      {
         try
         {
            StringBuilder strb = new StringBuilder();
            strb.Append(" select ID,SignNameCode,SignName,State from BS_SignType order by ID ");
            DataTable dt = db.SqlDataTable(strb.ToString());
            // An empty table binds the grid with no source, so no rows render and the label asks
            // for data instead of giving a count.
            if (dt.Rows.Count > 0)
            {
               GridView1.DataSource = dt; GridView1.DataBind(); LabMsg.Text = "当前共有资料数：" + dt.Rows.Count;
            }
            else
            {
               GridView1.DataBind(); LabMsg.Text = "当前无资料，请添加";
            }
         }
         catch (Exception ex)
         {
            LabMsg.Text = ex.Message;
            // Query errors show their message in LabMsg and trigger the client
            // ChangeMsgClass('Danger') call.
            Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
         }
      }


      protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
      {
         GridViewRow row = GridView1.Rows[e.RowIndex];
         string ID = GridView1.DataKeys[e.RowIndex].Value.ToString();
         // Only State is taken from the edited row; the code and name stay as stored.
         string State = ((DropDownList)row.FindControl("DDLState")).SelectedValue;

         bool blEdit = true; string err = "";
         if (blEdit)
         {
            // Any State other than exactly Y or N, including an empty selection, is rejected
            // before any SQL runs.
            if (State != "Y" && State != "N") { blEdit = false; err = "状态值设定错误"; }
         }
         if (blEdit)
         {
            try
            {
               // The ID is concatenated without quotes, and only State is changed.
               string strsql = " update BS_SignType set State='" + State + "' where ID=" + ID + " ";
               db.ExcuteCommandSql(strsql);
               // EditIndex is reset before rebinding so the row returns to display mode, and the
               // message is set afterwards so the count does not overwrite it.
               GridView1.EditIndex = -1; ShowData(); LabMsg.Text = "编辑报名方式成功,ID[" + ID + "]";
            }
            catch (Exception ex)
            {
               LabMsg.Text = "编辑报名方式失败,ID[" + ID + "]" + ex.Message;
               Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
         }
         else
         {
            LabMsg.Text = err;
            Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
         }
      }

      protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
      {
         GridView1.EditIndex = e.NewEditIndex;
         ShowData();
      }

      protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
      {
         // Cancelling discards the dropdown choice simply by rebinding from the database in
         // display mode.
         GridView1.EditIndex = -1;
         ShowData();
      }

   }
}
