/*
 * Admin page that lists the BS_TextBook rows in a GridView and allows editing only their State
 * in-row. Page_Load binds the grid on the first request only, and each edit-mode change or save
 * rebinds through ShowData.
 */
namespace Galsalor
{
    using System;
    using System.Data;
    using System.Text;
    using System.Web.UI;
    using App_Code;
    using System.Web.UI.WebControls;

    public partial class BS_TextBook : Page
    {
        ClassDatabase db = new ClassDatabase();
        AccessRight ar = new AccessRight();

        /// <summary>
        /// ar.AdminRight runs on every request; the grid is bound only on the first request and
        /// postbacks rely on view state.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            ar.AdminRight();
            if (Page.IsPostBack == false)
            {
                ShowData();
            }
        }

        /// <summary>
        /// Rebinds the grid with every row and shows the count, or an empty-state message when
        /// there are no rows. An exception shows its message and queues ChangeMsgClass('Danger').
        /// </summary>
        protected void ShowData()
        {
            try
            {
                //显示基础资料
                StringBuilder sb = new StringBuilder();
                sb.Append(" select ID,HaveBook,State from BS_TextBook order by ID ");
                DataTable dt = db.SqlDataTable(sb.ToString());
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
            catch (Exception ee)
            {
                LabMsg.Text = ee.Message;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        /// <summary>
        /// The DDLState selection, held in HaveBook, is written to the State column. Only Y or N is
        /// accepted; any other value shows an error and nothing is written.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            string ID = GridView1.DataKeys[e.RowIndex].Value.ToString();
            string HaveBook = ((DropDownList)row.FindControl("DDLState")).SelectedValue;

            bool ifRunEditSql = true;
            string EditSqlMsg = "";
            if (ifRunEditSql)
            {
                if ((HaveBook != "Y") && (HaveBook != "N"))
                {
                    ifRunEditSql = false;
                    EditSqlMsg = "状态值设定错误";
                }
            }
            if (ifRunEditSql)
            {
                try
                {
                    String sqlString = " update BS_TextBook set State='" + HaveBook + "' where ID='" + ID + "' ";
                    db.ExcuteCommandSql(sqlString);
                    // Leaving edit mode before ShowData makes the row render read-only. The
                    // success text is set afterwards because ShowData overwrites LabMsg.
                    GridView1.EditIndex = -1;
                    ShowData();
                    LabMsg.Text = "编辑预定教材成功,ID[" + ID + "]";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "编辑预定教材失败,ID[" + ID + "]" + ex.Message;
                    Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }

            }
            else
            {
                LabMsg.Text = EditSqlMsg;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        /// <summary>
        /// The row switches to its edit template only through the rebind that follows.
        /// </summary>
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            ShowData();
        }

        /// <summary>
        /// Drops edit mode and rebinds without saving.
        /// </summary>
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            ShowData();
        }

    }
}
