/*
 * Lists all of the signed-in teacher's course offerings whose school time is in state 'Y' in a
 * paged GridView, and lets the teacher change one row's state or mark the checked rows as 'D'.
 * Page_Load runs the teacher check on every request and binds only on the first load. Edit,
 * cancel, page change, update and delete all adjust GridView1 and then call ShowData to rebind.
 * Before writing, the update and the delete re-read the row's stored State and ApplyQuantity. The
 * delete also refuses any row that is already approved or has an approved student selection in
 * StuMapSub. Messages go to LabMsg, and failures add the ChangeMsgClass('Danger') script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Galsalor.App_Code;
using System.Text;
using System.Data;
namespace Galsalor
{
    public partial class ModifySub : System.Web.UI.Page
    {
        ClassDatabase db = new ClassDatabase();
        CheckFunction cf = new CheckFunction();
        AccessRight ar = new AccessRight();
        AutoTransfer at = new AutoTransfer();

        /// <summary>
        /// Binding only on the first load keeps the posted checkbox and dropdown values in
        /// GridView1 for the handlers to read on a postback.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            ar.TeaRight();
            if (!Page.IsPostBack)
            {
                ShowData();
                PanelData.Visible = true;
            }
        }

        /// <summary>
        /// Doubles single quotes so the value can be placed between quotes in the SQL text; null
        /// becomes an empty string.
        /// </summary>
        private static string SqlSafe(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Reloads every offering of the session teacher, newest ID first, and replaces State with
        /// the text from at.TranMapSubState. GridView1_RowDataBound relies on State holding that
        /// text. Exceptions end up in LabMsg.
        /// </summary>
        protected void ShowData()
        {
            try
            {
                StringBuilder strb = new StringBuilder();
                strb.Append(" select TMS.ID,TMS.SubTitle,TMS.State,TMS.Comment,SN.SubName,TMS.Enroll,TMS.SignType,");
                strb.Append(" ST.SchTimeName,SP.SchPlaceName,TMS.Period,TMS.StuQuantity,TMS.ApplyQuantity ");
                strb.Append(" from TeaMapSub TMS ");
                strb.Append(" inner join Teacher T on T.ID=TMS.TeaUserNameID ");
                strb.Append(" inner join BS_SubName SN on SN.ID=TMS.SubNameID ");
                // The school time filter is part of the inner join, so offerings whose BS_SchTime
                // row is not 'Y' are left out.
                strb.Append(" inner join BS_SchTime ST on ST.ID=TMS.SchTimeID and ST.State='Y' ");
                strb.Append(" inner join BS_SchPlace SP on SP.ID=TMS.SchPlaceID ");
                // There is no filter on TMS.State, so rows already in 'D' are listed too. The
                // update and delete checks refuse them.
                strb.AppendFormat(" where T.UserID='{0}' order by TMS.ID desc", SqlSafe(ar.SessionTea()));
                DataTable dt = db.SqlDataTable(strb.ToString());
                if (dt.Rows.Count > 0)
                {
                    //转换State,SignType,Enroll
                    dt.Columns.Add("SignTypeName", System.Type.GetType("System.String"));
                    // The added columns hold display text next to the raw Enroll and SignType
                    // codes.
                    dt.Columns.Add("EnrollName", System.Type.GetType("System.String"));
                    foreach (DataRow dr in dt.Rows)
                    {
                        dr["State"] = at.TranMapSubState(dr["State"].ToString());
                        dr["EnrollName"] = at.TranEnroll(dr["Enroll"].ToString());
                        dr["SignTypeName"] = at.TranSignType(dr["SignType"].ToString());
                    }
                    // The default view has no sort or filter, so the copy keeps the query's order.
                    dt = dt.DefaultView.ToTable();

                    // The page size is assigned before binding so paging uses it.
                    GridView1.PageSize = ar.GridViewPageSize();
                    GridView1.DataSource = dt;
                    GridView1.DataBind();
                    LabMsg.Text = "当前共有资料数：" + dt.Rows.Count;
                }
                else
                {
                    // With no rows and no DataSource assigned in this request, the grid renders
                    // empty.
                    GridView1.DataBind();
                    LabMsg.Text = "当前无资料，请添加";
                }
            }
            catch (Exception ex)
            {
                LabMsg.Text = ex.Message;
            }
        }


        /// <summary>
        /// Takes the key from DataKeys and the new value from DDLState. It refuses an empty value,
        /// a row that no longer exists, a stored 'D', or a stored 'Y' with ApplyQuantity above 0.
        /// The first failure sets ErrMsg and the later checks are skipped. Example: a stored 'Y'
        /// with ApplyQuantity 0 can still be changed.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            string id = GridView1.DataKeys[e.RowIndex].Value.ToString();
            // Cell 2's text is used only in the messages and depends on the column order.
            string title = row.Cells[2].Text;
            DropDownList DDLState = (DropDownList)row.FindControl("DDLState");
            string state = DDLState.SelectedValue;

            bool IsOK = true;
            string ErrMsg = "";
            if (IsOK && cf.IsNullOrEmpty(state))
            {
                IsOK = false;
                ErrMsg = "状态值设定错误";
            }

            //判断DB
            if (IsOK)
            {
                // The check reads the current database row, so changes made after the page
                // rendered are taken into account.
                string SqlCmd = "select TMS.State,TMS.ApplyQuantity,SubNameID,SchTimeID from TeaMapSub TMS where TMS.ID='" + SqlSafe(id) + "'";
                DataTable dt = db.SqlDataTable(SqlCmd);
                if (dt.Rows.Count <= 0)
                {
                    IsOK = false;
                    ErrMsg = "保存的数据不存在";
                }
                else
                {
                    if (dt.Rows[0][0].ToString() == "D")
                    {
                        IsOK = false;
                        ErrMsg = "状态为已删除的资料,不允许修改";
                    }
                    else if (dt.Rows[0][0].ToString() == "Y" && int.Parse(dt.Rows[0][1].ToString()) > 0)
                    {
                        IsOK = false;
                        ErrMsg = "该课程已有学生申请,不允许修改";
                    }
                }
            }

            if (IsOK)
            {
                try
                {
                    string SqlCmd = "";
                    string SqlEditDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);

                    SqlCmd = " update TeaMapSub set State='" + SqlSafe(state) + "' where ID='" + SqlSafe(id) + "' ";

                    db.ExcuteCommandSql(SqlCmd);
                    // EditIndex is reset before rebinding so the row returns to read mode. The
                    // message is set afterwards because ShowData overwrites LabMsg.
                    GridView1.EditIndex = -1;
                    ShowData();
                    LabMsg.Text = "修改选课状态成功[" + title + "]";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "编辑课程名称失败[" + title + "]" + ex.Message;
                    // The script uses an empty key, so only one script per page type and key is
                    // emitted in a request.
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = ErrMsg;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        /// <summary>
        /// The rebind renders the row's edit template, whose DDLState RowDataBound then fills.
        /// </summary>
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            ShowData();
        }

        /// <summary>
        /// Fills each data row's DDLState through at.DDLForState. It then selects the item whose
        /// Value, passed through at.TranMapSubState, equals the row's State text. If nothing
        /// matches, the list keeps the selection at.DDLForState left.
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                //设定DDLState
                DropDownList DDLState = (DropDownList)e.Row.FindControl("DDLState");
                if (DDLState != null)
                {
                    at.DDLForState(DDLState);
                    if (DDLState != null)
                    {
                        string stateName = (e.Row.DataItem as DataRowView)["State"].ToString();
                        ListItem item = DDLState.Items.Cast<ListItem>().FirstOrDefault(x => at.TranMapSubState(x.Value) == stateName);
                        if (item != null)
                        {
                            // The selection is cleared first so that only one item ends up
                            // selected, as a DropDownList requires when it renders.
                            DDLState.SelectedIndex = -1;
                            item.Selected = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebinding with EditIndex -1 discards the unsaved dropdown choice.
        /// </summary>
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            ShowData();
        }

        /// <summary>
        /// The whole result is reloaded and the grid shows the page at the new index.
        /// </summary>
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            GridView1.PageIndex = e.NewPageIndex;
            ShowData();
        }

        protected void BtMenuList_Click(object sender, EventArgs e)
        {
            PanelData.Visible = true;
            ShowData();
        }
        /// <summary>
        /// The first pass checks each checked row on the displayed page, in this order: it exists,
        /// it is not 'D', it is not 'Y', and no StuMapSub row with State 'Y' points to it. The pass
        /// stops at the first failure and reports its 1-based position. Only when every checked row
        /// passed does the second pass set each id to 'D' with EditDate. Example: row 2 is stored
        /// as 'Y'; the message names row 2 and nothing is written.
        /// </summary>
        protected void BtMenuDel_Click(object sender, EventArgs e)
        {
            bool IsOK = true;
            string ErrMsg = "";
            int i = 0;
            List<string> strList = new List<string>();
            string SqlCmd = "";


            //检查
            for (int j = 0; j < GridView1.Rows.Count; j++)
            {
                // Rows and DataKeys cover only the displayed page and share the same row
                // positions.
                CheckBox ck = (CheckBox)GridView1.Rows[j].Cells[0].FindControl("CheckSelect");
                string id = GridView1.DataKeys[j].Value.ToString();
                if (ck.Checked)
                {
                    //判断是否存在
                    SqlCmd = "select TMS.State,TMS.ApplyQuantity,SubNameID,SchTimeID from TeaMapSub TMS where TMS.ID='" + SqlSafe(id) + "'";
                    DataTable dt = db.SqlDataTable(SqlCmd);
                    if (dt.Rows.Count <= 0)
                    {
                        IsOK = false;
                        ErrMsg = "第" + (j + 1) + "笔数据不存在";
                        break;
                    }
                    //是否已经删除
                    if (dt.Rows[0][0].ToString() == "D")
                    {
                        IsOK = false;
                        ErrMsg = "第" + (j + 1) + "笔数据为已删除的资料,不允许重复删除";
                        break;
                    }
                    //是否已经通过
                    if (dt.Rows[0][0].ToString() == "Y")
                    {
                        IsOK = false;
                        ErrMsg = "第" + (j + 1) + "笔数据已审核通过,不允许删除";
                        break;
                    }

                    //已存在学生选课
                    if (IsOK)
                    {
                        // TOP 1 is enough because IsExistInTable only needs to learn whether at
                        // least one approved selection references this offering.
                        SqlCmd = "select top 1 ID from StuMapSub where TeaMapSubID='"+ SqlSafe(id) + "' and State='Y'";
                        if (db.IsExistInTable(SqlCmd))
                        {
                            IsOK = false;
                            ErrMsg = "第" + (j + 1) + "笔数据存在已经核准的学生选课,不允许删除";
                            break;
                        }
                    }
                    i = i + 1;
                    strList.Add(id);
                }
            }

            if (IsOK)
            {
                // An i of 0 means that no checkbox was ticked.
                if (i == 0)
                {
                    LabMsg.Text = "请勾选需要删除的数据";
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
                else
                {
                    try
                    {
                        string SqlEditDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", System.DateTime.Now);

                        // Each id is its own ExcuteCommandSql call. If one throws, the earlier
                        // calls have already been issued before the catch reports the failure.
                        foreach (string id in strList)
                        {
                            if (id != "")
                            {
                                //修改教师选课
                                SqlCmd = "update TeaMapSub set State='" + "D" + "',EditDate='" + SqlEditDate + "' where ID='" + SqlSafe(id) + "'";
                                db.ExcuteCommandSql(SqlCmd);
                            }
                        }
                        // ShowData runs before the success message because it writes LabMsg
                        // itself.
                        ShowData();
                        LabMsg.Text = "删除[" + i + "]笔数据成功";
                    }
                    catch (Exception ex)
                    {
                        LabMsg.Text = "删除数据失败[" + i + "]" + ex.Message;
                        Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                    }
                }
            }
            else
            {
                LabMsg.Text = ErrMsg;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
            // Registered on every path under the key "close", so it is emitted alongside any
            // ChangeMsgClass script registered with the empty key.
            Page.ClientScript.RegisterStartupScript(Page.GetType(), "close", "$(this).dialog('close')", true);
        }
    }
}
