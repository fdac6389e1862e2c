/*
 * Shows one TeaMapSub record, joined with its course name, teacher, school time, subject and
 * subject type, and lets an administrator change its State. Page_Load checks admin rights and
 * reads the ID on every request, but fills the state list and the detail view only on first load.
 * Saving re-reads the stored state, refuses missing or D-state records, writes State with
 * EditDate, then redisplays through ShowData.
 */
using System;
using System.Web.UI;
using System.Data;

namespace Galsalor
{
    //课程明细与核准(~/Admin/ViewSub.aspx?ID=),由Release.aspx的"课程明细"打开
    public partial class AdminViewSub : Page
    {
        App_Code.ClassDatabase db = new App_Code.ClassDatabase();
        App_Code.AccessRight ar = new App_Code.AccessRight();
        App_Code.AutoTransfer at = new App_Code.AutoTransfer();

        string StrID = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            ar.AdminRight();
            // Quotes are doubled because StrID is spliced into SQL literals in both ShowData and
            // BT_Save_Click; a missing ID becomes empty and matches no row.
            StrID = (Request.QueryString["ID"] ?? "").Replace("'", "''");
            if (!Page.IsPostBack)
            {
                // The list is filled before ShowData because ShowData selects the record's current
                // State in it.
                at.DDLForState(DDLState);
                ShowData();
            }
        }
        protected void ShowData()
        {
            System.Text.StringBuilder st = new System.Text.StringBuilder();
            st.Append(" select TMS.SubTitle,TMS.State,TMS.Comment,SN.SubName,T.TeaName,");
            st.Append(" ST.SchTimeName,SJ.SubName as SJName,STY.SubName as STYName ");
            st.Append(" from TeaMapSub TMS ");
            st.Append(" inner join BS_SubName SN on SN.ID=TMS.SubNameID ");
            st.Append(" inner join Teacher T on T.ID=TMS.TeacherID ");
            st.Append(" inner join BS_SchTime ST on ST.ID=TMS.SchTimeID ");
            st.Append(" inner join BS_Subject SJ on SJ.ID=SN.SubjectID ");
            st.Append(" inner join BS_SubType STY on STY.ID=SN.SubTypeID ");
            st.AppendFormat(" where TMS.ID='{0}' ", StrID);
            DataTable dt = db.SqlDataTable(st.ToString());
            // With no match, the save button is hidden and ChangeMsgClass('Danger') is queued to
            // run in the browser.
            if (dt.Rows.Count <= 0)
            {
                BT_Save.Visible = false;
                LabMsg.Text = "浏览的数据不存在";
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                return;
            }
            // StateName holds the display text for the raw State code, so both can be bound.
            dt.Columns.Add("StateName", typeof(string));
            dt.Rows[0]["StateName"] = at.TranMapSubState(dt.Rows[0]["State"].ToString());
            DetailsView1.DataSource = dt;
            DetailsView1.DataBind();
            DDLState.SelectedValue = dt.Rows[0]["State"].ToString();
        }
        protected void BT_Save_Click(object sender, EventArgs e)
        {
            // State is read again at save time, so a record removed or set to D after it was shown
            // is rejected before the update.
            DataTable dtState = db.SqlDataTable("select TMS.State from TeaMapSub TMS where TMS.ID='" + StrID + "'");
            string Msg = "";
            if (dtState.Rows.Count <= 0)
            {
                Msg = "保存的数据不存在";
            }
            else if (dtState.Rows[0][0].ToString() == "D")
            {
                Msg = "状态为已删除的资料,不允许修改";
            }
            if (Msg != "")
            {
                LabMsg.Text = Msg;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                return;
            }
            try
            {
                string StrDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);
                db.ExcuteCommandSql("update TeaMapSub set State='" + DDLState.SelectedValue.Replace("'", "''") + "',EditDate='" + StrDate + "' where ID='" + StrID + "'");
                // Redisplay runs before the message so the view already shows the saved state.
                ShowData();
                LabMsg.Text = "修改选课状态成功[" + DDLState.SelectedItem.Text + "]";
            }
            catch (Exception E)
            {
                LabMsg.Text = "修改选课状态失败" + E.Message;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
    }
}
