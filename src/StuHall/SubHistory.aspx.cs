/*
 * Lists the logged-in student's course applications in a paged grid and lets the student cancel
 * one. ShowData joins the student, application, teacher mapping, subject, teacher and
 * schedule-time tables for the session student, and replaces both state codes with AutoTransfer
 * text before binding. Each paging or refresh event calls ShowData again, because the grid's data
 * source is not kept across postbacks. Cancelling runs several checks in order: the configured
 * cancel window, the application end date and the sign-up type. Only if all pass does it mark the
 * application 'D' and decrement the mapping's applied count, then rebind.
 */
using Galsalor.App_Code;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web.UI.WebControls;

namespace Galsalor
{
    public partial class SubHistory : System.Web.UI.Page
    {
        ClassDatabase db = new ClassDatabase();
        CheckFunction cf = new CheckFunction();
        AutoTransfer at = new AutoTransfer();
        AccessRight ar = new AccessRight();
        //-----------------------------------------
        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included, before any data is loaded.
            ar.StuRight();
            // Only the first request loads data here; postback handlers call ShowData themselves.
            if (!Page.IsPostBack)
            {
                ShowData();
                PanelData.Visible = true;
            }
        }
        //-----------------------------------------
        private static string SqlText(object value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal, e.g.
            // O'Neil becomes O''Neil; a null value becomes an empty string.
            return Convert.ToString(value).Replace("'", "''");
        }
        //-----------------------------------------
        protected void ShowData()
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // Both state columns get aliases so the student's and the teacher mapping's states
                // can be translated separately below.
                sbSql.Append(" select SMS.ID,S.UserID,S.StuName,SMS.RegTime,SMS.State as StuState,TMS.State as TeaState,");
                sbSql.Append(" SN.SubName,T.TeaName,ST.SchTimeName,TMS.Period,TMS.StuQuantity,TMS.ApplyQuantity ");
                sbSql.Append(" from Student S ");
                sbSql.Append(" inner join StuMapSub SMS on SMS.StudentID=S.ID ");
                sbSql.Append(" inner join TeaMapSub TMS on TMS.ID=SMS.TeaMapSubID ");
                sbSql.Append(" inner join BS_SubName SN on SN.ID=TMS.SubNameID ");
                sbSql.Append(" inner join Teacher T on T.ID=TMS.TeacherID ");
                sbSql.Append(" inner join BS_SchTime ST on ST.ID=TMS.SchTimeID ");
                // Rows already marked 'D' are the ones RowDeleting has cancelled, so they drop out
                // of the list.
                sbSql.AppendFormat(" where S.UserID='{0}' and SMS.State<>'D' ", SqlText(ar.SessionStu()));
                // An application is listed only while its teacher mapping, schedule time and
                // subject are all in state 'Y'.
                sbSql.Append(" and TMS.State='Y' and ST.State='Y' and SN.State='Y' ");
                sbSql.Append(" order by SMS.RegTime desc ");
                DataTable dt = db.SqlDataTable(sbSql.ToString());
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // The raw state codes are overwritten in place with AutoTransfer's display
                        // text before binding.
                        dr["StuState"] = at.TranMapSubState(dr["StuState"].ToString());
                        dr["TeaState"] = at.TranMapSubState(dr["TeaState"].ToString());
                    }
                    // The default view has no sort or filter set, so the copied table keeps the
                    // RegTime-descending order from the query.
                    dt = dt.DefaultView.ToTable();
                    GridView1.PageSize = ar.GridViewPageSize();
                    GridView1.DataSource = dt;
                    GridView1.DataBind();
                    LabMsg.Text = "当前共有资料数：" + dt.Rows.Count;
                }
                else
                {
                    // With no data source assigned on this path, binding leaves the grid without
                    // rows.
                    GridView1.DataBind();
                    LabMsg.Text = "当前无资料，请添加";
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a database error, ends up only as text in the message
                // label.
                LabMsg.Text = ex.Message;
            }
        }
        //-----------------------------------------
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Rows in edit or selected state carry combined flags, so they do not match and
                // get no confirmation.
                if (e.Row.RowState == DataControlRowState.Normal || e.Row.RowState == DataControlRowState.Alternate)
                {
                    // Assumes the delete LinkButton is the first control in the ninth cell; a
                    // different column layout makes this cast throw.
                    LinkButton MyDel = (LinkButton)e.Row.Cells[8].Controls[0];
                    // The dialog names the course by the first two cells; choosing cancel returns
                    // false and stops the delete postback.
                    MyDel.Attributes.Add("onclick", "javascript:return confirm('你确认要取消申请课程\"" + e.Row.Cells[0].Text + "-" + e.Row.Cells[1].Text + "\"吗?')");
                }
            }
        }
        //-----------------------------------------
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            GridView1.PageIndex = e.NewPageIndex;
            ShowData();
        }
        //-----------------------------------------
        protected void BtMenuList_Click(object sender, EventArgs e)
        {
            PanelData.Visible = true;
            ShowData();
        }
        //-----------------------------------------
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            bool iState = true;
            string sStateReason = "";
            int iCancelDays = 0;
            GridViewRow gvr = GridView1.Rows[e.RowIndex];
            // The application ID comes from the grid's data key, while sDelKey is used only in
            // messages.
            string sId = GridView1.DataKeys[e.RowIndex].Value.ToString();
            string sDelKey = gvr.Cells[0].Text + "-" + gvr.Cells[1].Text;
            string sTeacherSubID = "";
            StringBuilder sbSql = new StringBuilder();
            // The cancel window in days comes from config code A040; if several rows match, the
            // last one wins, and with none it stays 0.
            sbSql.Append(" select ConfigValue from BS_Config where ConfigCode='A040' ");
            SqlDataReader dr = db.ExcuteReader(sbSql.ToString());
            while (dr.Read())
            {
                iCancelDays = int.Parse(dr[0].ToString());
            }
            dr.Close();
            sbSql.Clear();
            // Re-reads the application by its key; the TMS.State='Y' filter means an inactive
            // mapping returns no row.
            sbSql.Append(" select SMS.State as StuState,SMS.RegTime,TMS.SignType,TMS.StuApplyDateE,TMS.State as TeaState,TMS.ID ");
            sbSql.Append(" from StuMapSub SMS ");
            sbSql.Append(" inner join TeaMapSub TMS on TMS.ID=SMS.TeaMapSubID ");
            sbSql.AppendFormat(" where SMS.ID='{0}' and TMS.State='Y' ", SqlText(sId));
            SqlDataReader dr1 = db.ExcuteReader(sbSql.ToString());
            while (dr1.Read())
            {
                // Each check runs only if every earlier one passed, so the message names the first
                // rule that failed.
                if (iState)
                {
                    // E.g. RegTime 1 March with A040 = 3 gives a deadline of 4 March, so a cancel
                    // on 5 March is refused.
                    if (DateTime.Parse(dr1["RegTime"].ToString()).AddDays(iCancelDays) < DateTime.Now)
                    {
                        iState = false;
                        sStateReason = "申请时间已过去" + iCancelDays + "天以上,不允许操作";
                    }
                }
                if (iState)
                {
                    // StuApplyDateE marks the end of the application period; after it, cancelling
                    // is refused.
                    if (DateTime.Now > DateTime.Parse(dr1["StuApplyDateE"].ToString()))
                    {
                        iState = false;
                        sStateReason = "该课程已经结束申请不允许取消操作";
                    }
                }
                if (iState)
                {
                    // SignType 1 marks a course that only takes offline sign-up.
                    if (int.Parse(dr1["SignType"].ToString()) == 1)
                    {
                        iState = false;
                        sStateReason = "该课程仅允许线下报名,不允许操作";
                    }
                }
                if (iState)
                {
                    // The mapping ID is kept only when every check passed; it is needed for the
                    // count decrement.
                    sTeacherSubID = dr1["ID"].ToString();
                }
            }
            dr1.Close();
            // No row from the query leaves the ID empty, and this gives the generic refusal
            // message.
            if (iState && sTeacherSubID == "")
            {
                iState = false;
                sStateReason = "该课程当前状态不允许取消操作";
            }
            if (iState)
            {
                try
                {
                    string deTime = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);
                    // The cancel marks the application 'D', which hides it from ShowData, and
                    // stamps EditDate; the row is not removed.
                    string deSql = " update StuMapSub set State='D',EditDate='" + deTime + "' where ID='" + SqlText(sId) + "' ";
                    db.ExcuteCommandSql(deSql);//删除操作
                    // The two commands run one after the other, so if this one throws, the
                    // application stays marked 'D'.
                    deSql = " update TeaMapSub set ApplyQuantity=ApplyQuantity-1 where ID='" + SqlText(sTeacherSubID) + "' ";
                    db.ExcuteCommandSql(deSql);//删除操作
                    // Leaves edit mode before the grid is rebuilt.
                    GridView1.EditIndex = -1;
                    ShowData();
                    LabMsg.Text = "取消申请课程成功[" + sDelKey + "]";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "取消申请课程失败[" + sDelKey + "]" + ex.Message;
                    // Registers a startup call to the client-side ChangeMsgClass with 'Danger',
                    // which runs after the page loads.
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = sStateReason + "[" + sDelKey + "]";
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
    }
}
