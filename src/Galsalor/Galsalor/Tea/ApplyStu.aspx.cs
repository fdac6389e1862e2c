/*
 * Lets a teacher review the students enrolled in one course offering, given by the query string
 * "ID", and change their enrolment state in bulk. ShowData first checks that the offering belongs
 * to the teacher's session user. It then binds the non-deleted enrolments to GridView1, with State
 * codes replaced by display text, and fills DDLState. BtMenuMan_Click checks every ticked row
 * against its stored state and the B040 setting, and stops at the first row that fails. When all
 * rows pass, it writes the chosen state and an edit time to each row, then rebinds the grid.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Galsalor
{
    public partial class ApplyStu : System.Web.UI.Page
    {
        App_Code.ClassDatabase db = new App_Code.ClassDatabase();
        App_Code.CheckFunction cf = new App_Code.CheckFunction();
        App_Code.AccessRight ar = new App_Code.AccessRight();
        App_Code.AutoTransfer at = new App_Code.AutoTransfer();

        /// <summary>
        /// Re-read from the query string on every request by Page_Load; "" when the parameter is
        /// missing, because the throw from ToString on null is swallowed.
        /// </summary>
        public string GID = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            //验证是否为教师
            ar.TeaRight();

            try
            {
                GID = HttpContext.Current.Request.QueryString["ID"].ToString();
            }
            catch
            {
            }
            if (!this.IsPostBack)
            {
                ShowData();
                // The panel is made visible even when ShowData has returned early after
                // ShowPagePublic.
                PanelData.Visible = true;
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SafeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 显示GridView选择记录数据
        /// </summary>
        protected void ShowData()
        {
            bool pass = true;
            string mess = "";
            //校验传入参数是否合法
            if (cf.IsNullOrEmpty(GID))
            {
                pass = false;
                mess = "无效的参数";
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(" select T.TeaName from TeaMapSub TMS ");
                sb.Append(" inner join Teacher T on T.ID=TMS.TeaUserNameID ");
                sb.AppendFormat(" where TMS.ID='{0}' ", SafeSql(GID));
                // Ownership check: the offering must be linked through TeaUserNameID to the
                // Teacher whose UserID is the session teacher, otherwise the page reports the data
                // as missing.
                sb.AppendFormat(" and T.UserID='{0}' ", ar.SessionTea());
                DataTable dt = db.SqlDataTable(sb.ToString());
                if (dt.Rows.Count <= 0)
                {
                    pass = false;
                    mess = "浏览的数据不存在";
                }
            }
            if (!pass)
            {
                App_Code.ShowUI si = new App_Code.ShowUI();
                si.ShowPagePublic(mess);
                return;
            }
            try
            {
                //construct SQL
                StringBuilder sb = new StringBuilder();
                sb.Append(" select SMS.ID,SMS.State,S.StuName,C.ClassName,SN.SubName,TMS.ExamDate,TMS.StuQuantity,ST.SchTimeName ");
                sb.Append(" from TeaMapSub TMS ");
                sb.Append(" inner join StuMapSub SMS on TMS.ID=SMS.TeaMapSubID ");
                sb.Append(" inner join Student S on S.ID=SMS.StudentID ");
                sb.Append(" inner join BS_Class C on C.ID=S.ClassID ");
                sb.Append(" inner join BS_SubName SN on SN.ID=TMS.SubNameID ");
                sb.Append(" inner join BS_SchTime ST on ST.ID=TMS.SchTimeID ");
                // Deleted enrolments ('D') and inactive offerings are left out, and rows are
                // ordered by enrolment ID so paging stays stable between requests.
                sb.AppendFormat(" where SMS.TeaMapSubID='{0}' and SMS.State<>'D' and TMS.State='Y' order by SMS.ID ", SafeSql(GID));

                DataTable dt = db.SqlDataTable(sb.ToString());
                if (dt.Rows.Count > 0)
                {
                    foreach(DataRow dr in dt.Rows)
                    {
                        // The State column is overwritten with display text for the grid, which is
                        // why BtMenuMan_Click reads the stored state back from the database.
                        dr["State"] = at.TranMapSubState(dr["State"].ToString());
                    }
                    dt = dt.DefaultView.ToTable();

                    // The page size comes from ar, so paging is controlled in one place shared
                    // with other pages.
                    GridView1.PageSize = ar.GridViewPageSize();
                    GridView1.DataSource = dt;
                    GridView1.DataBind();
                    LabMsg.Text = "当前共有资料数：" + dt.Rows.Count;

                    DDLState.Visible = true;
                    // The state drop-down is only filled and shown when there is at least one
                    // enrolment to act on.
                    at.DDLForState(DDLState);
                }
                else
                {
                    // Binding with no new source lets the grid show its empty state instead of
                    // stale rows.
                    GridView1.DataBind();
                    LabMsg.Text = "当前无资料，请添加";

                    DDLState.Visible = false;
                }
            }
            catch (Exception ex)
            {
                LabMsg.Text = ex.Message;
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if (e.Row.RowState != DataControlRowState.Normal)
                {
                }
            }
        }

        /// <summary>
        /// GridView分页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The new page index must be set before ShowData rebinds, or the grid would redraw the
            // old page.
            GridView1.PageIndex = e.NewPageIndex;//移动到新页时调用
            ShowData();
        }


        /// <summary>
        /// 返回菜单，控制显示数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void BtMenuList_Click(object sender, EventArgs e)
        {
            PanelData.Visible = true;
            ShowData();
        }

        /// <summary>
        /// 检测记录的状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void BtMenuMan_Click(object sender, EventArgs e)
        {
            bool pass = true;
            string mess = "";
            int selectCount = 0;
            List<string> mapIDList = new List<string>();
            string sql = "";
            string config = "";

            // An empty selected value means no target state was chosen, and nothing else is
            // checked.
            string state = DDLState.SelectedValue;
            if (cf.IsNullOrEmpty(state))
            {
                pass = false;
                mess = "请选择一个操作的状态项目";
            }
            if (pass)
            {
                //获取审核设置状态
                sql = " select ConfigValue from BS_Config where ConfigCode = 'B040' ";
                DataTable dtc = db.SqlDataTable(sql);
                if (dtc.Rows.Count > 0)
                {
                    config = dtc.Rows[0][0].ToString();
                }

                // Only rows on the grid's current page are examined; each row's data key is the
                // enrolment ID used for the lookups and updates.
                for (int i = 0; i < GridView1.Rows.Count; i++)
                {
                    CheckBox chk = (CheckBox)GridView1.Rows[i].Cells[0].FindControl("CheckSelect");
                    string chkID = GridView1.DataKeys[i].Value.ToString();
                    if (chk.Checked)
                    {
                        // The state is read fresh for each ticked row. The first missing, deleted
                        // or locked approved row stops the loop, so no row is updated; the message
                        // counts rows from 1 on this page.
                        sql = "select State from StuMapSub where ID='" + chkID + "'";
                        DataTable dt = db.SqlDataTable(sql);
                        if (dt.Rows.Count <= 0)
                        {
                            pass = false;
                            mess = "第" + (i + 1) + "笔数据不存在";
                            break;
                        }
                        else if (dt.Rows[0][0].ToString() == "D")
                        {
                            pass = false;
                            mess = "第" + (i + 1) + "笔数据为已删除的资料,不允许操作";
                            break;
                        }
                        else if (dt.Rows[0][0].ToString() == "Y" && config != "Y")
                        {
                            pass = false;
                            mess = "第" + (i + 1) + "笔数据已审核通过,不允许操作";
                            break;
                        }
                        selectCount++;
                        mapIDList.Add(chkID);
                    }
                }
            }

            if (pass)
            {
                // Passing validation with nothing ticked still sends no update and only shows a
                // prompt.
                if (selectCount == 0)
                {
                    LabMsg.Text = "请勾选需要操作的数据";
                    this.ClientScript.RegisterStartupScript(this.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
                else
                {
                    try
                    {
                        string nowDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);
                        // Every selected row gets the same target state and the same EditDate
                        // timestamp.
                        foreach (var mapID in mapIDList)
                        {
                            if (mapID != "")
                            {
                                sql = "update StuMapSub set State='" + SafeSql(state) + "',EditDate='" + nowDate + "'" + " where ID='" + mapID + "'";
                                db.ExcuteCommandSql(sql);
                            }
                        }
                        
                        // The chosen state's text is read before ShowData runs at.DDLForState on
                        // the same drop-down.
                        string nameChange = DDLState.SelectedItem.ToString();
                        ShowData();
                        LabMsg.Text = "操作[" + selectCount + "]笔数据状态改为[" + nameChange + "]成功";
                    }
                    catch (Exception ex)
                    {
                        LabMsg.Text = "操作数据失败[" + selectCount + "]" + ex.Message;
                        this.ClientScript.RegisterStartupScript(this.GetType(), "", "ChangeMsgClass('Danger')", true);
                    }
                }
            }
            else
            {
                LabMsg.Text = mess;
                this.ClientScript.RegisterStartupScript(this.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
            // The dialog-close script is registered on every path, whether the action succeeded or
            // failed.
            this.ClientScript.RegisterStartupScript(this.GetType(), "close", "$(this).dialog('close')", true);
        }
    }
}
