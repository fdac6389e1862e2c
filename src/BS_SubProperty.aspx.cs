/*
 * Lists the rows of BS_SubProperty in a grid and lets each row's State be switched between Y and N
 * through the grid's inline edit row, while codes and names are only shown. Every change of edit
 * mode calls ShowData to query and rebind, and the update handler writes its message after that
 * rebind so it survives.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using Galsalor.App_Code;

namespace Galsalor
{
    public partial class BS_SubProperty : System.Web.UI.Page
    {
        ClassDatabase db = new ClassDatabase();
        AccessRight ar = new AccessRight();
        AutoTransfer at = new AutoTransfer();

        protected void Page_Load(object sender, EventArgs e)
        {
            // AdminRight runs on every request; the grid is filled only on the first, and the edit
            // handlers rebind it themselves.
            ar.AdminRight();
            if (!Page.IsPostBack)
            {
                ShowData();
            }
        }
        /// <summary>
        /// No rows are filtered out here, and a failing query shows its message with the Danger
        /// style.
        /// </summary>
        protected void ShowData()
        {
            try
            {
                StringBuilder cmdText = new StringBuilder();
                cmdText.Append(" select ID,PropertyNameCode,PropertyName,State from BS_SubProperty order by ID ");
                DataTable dt = db.SqlDataTable(cmdText.ToString());
                if (dt.Rows.Count > 0)
                {
                    GridView1.DataSource = dt;
                    GridView1.DataBind();
                    LabMsg.Text = "当前共有资料数：" + dt.Rows.Count;
                }
                else
                {
                    GridView1.DataBind();
                    LabMsg.Text = "当前无资料，请添加";
                }
            }
            catch (Exception ex)
            {
                LabMsg.Text = ex.Message;
                Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
        /// <summary>
        /// Only State is read from the edit row; validate starts true, so the state check always
        /// runs and any value other than Y or N is rejected before the update.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            string dk = GridView1.DataKeys[e.RowIndex].Value.ToString();
            string state = ((DropDownList)row.FindControl("DDLState")).SelectedValue;

            bool validate = true;
            string msg = "";
            if (validate)
            {
                if (state != "Y" && state != "N")
                {
                    validate = false;
                    msg = "状态值设定错误";
                }
            }
            if (validate)
            {
                try
                {
                    string cmdTxt = " update BS_SubProperty set State='" + state + "' where ID='" + dk + "' ";
                    db.ExcuteCommandSql(cmdTxt);
                    // Leaving edit mode before ShowData renders the row read-only, and the message
                    // follows ShowData because ShowData overwrites LabMsg.
                    GridView1.EditIndex = -1;
                    ShowData();
                    LabMsg.Text = "编辑课程性质成功,ID[" + dk + "]";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "编辑课程性质失败,ID[" + dk + "]" + ex.Message;
                    Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = msg;
                Page.ClientScript.RegisterStartupScript(GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // Rebinding is what makes the chosen row render with its edit template.
            GridView1.EditIndex = e.NewEditIndex;
            ShowData();
        }
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            ShowData();
        }
    }
}
