/*
 * Maintains the BS_SchTime table of term names with a Y/N State, using a paged GridView and a
 * separate add panel. Every request first calls ar.AdminRight(). ShowData is the one loader: it
 * re-queries the whole table and rebinds the grid, and each grid handler changes EditIndex or
 * PageIndex before calling it so the grid renders in the new mode. Edit and add share one
 * validation chain (name non-empty, at most 20 characters, unique, State Y or N) that stops at the
 * first failure, whose text goes to LabMsg with a client-side 'Danger' style call.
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
   public partial class BS_SchTime : System.Web.UI.Page
   {

      private ClassDatabase db = new ClassDatabase();
      private AccessRight ar = new AccessRight();
      private AutoTransfer at = new AutoTransfer();
      protected void Page_Load(object sender, EventArgs e)
      {
         // AdminRight is called before any data work on every request, postbacks included.
         ar.AdminRight();
         // The grid is bound only on the first request; on postbacks its view state carries the
         // rows until a handler calls ShowData.
         if (!Page.IsPostBack)
         {
            ShowData();
            PanelData.Visible = true; PanelAdd.Visible = false;
         }
      }

      protected void ShowData()
      {
         try
         {
            StringBuilder strb = new StringBuilder();
            strb.Append(" select ID,SchTimeName,State from BS_SchTime order by ID ");
            // When the table is empty, the grid is bound with no source assigned, so no rows
            // render and the label asks for data instead of showing a count.
            DataTable dt = db.SqlDataTable(strb.ToString()); if (dt.Rows.Count > 0)
            {
               // The page size comes from ar.GridViewPageSize() and is reapplied before every
               // bind.
               GridView1.PageSize = ar.GridViewPageSize(); GridView1.DataSource = dt; GridView1.DataBind();
               LabMsg.Text = "当前共有资料数：" + dt.Rows.Count;
            }
            else
            {
               GridView1.DataBind(); LabMsg.Text = "当前无资料，请添加";
            }
         }
         catch (Exception ex)
         {
            LabMsg.Text = ex.Message;
            // Every script registration on this page uses the same type and key, so within one
            // request only the first one registered is emitted.
            Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
         }
      }


      protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
      {
         GridViewRow row = GridView1.Rows[e.RowIndex];
         string ID = GridView1.DataKeys[e.RowIndex].Value.ToString();
         // In edit mode the name column's TextBox is the first control of cell 1; the value is
         // trimmed, so "  Fall  " becomes "Fall" before the length check.
         string SchTimeName = ((TextBox)row.Cells[1].Controls[0]).Text.Trim();
         string State = ((DropDownList)row.FindControl("DDLState")).SelectedValue;

         // Each later check runs only while blEdit is still true, so only the first failed rule's
         // message reaches the user.
         bool blEdit = true; string err = "";
         if (SchTimeName == "")
         {
            blEdit = false; err = "请输入学期";
         }
         else
         {
            if (SchTimeName.Length > 20)
            {
               blEdit = false; err = "学期不得大于20字";
            }
            else
            {
               // The duplicate check skips the row's own ID, so saving a row with its name
               // unchanged passes; single quotes are doubled, so a name A'B is matched as the
               // literal 'A''B'.
               string sql = "select top 1 id from BS_SchTime where ID<>'" + ID + "' and SchTimeName='" + SchTimeName.Replace("'", "''") + "' ";
               if (db.IsExistInTable(sql)) { blEdit = false; err = "学期[" + SchTimeName + "]重复，编辑失败"; }
            }
         }
         if (blEdit)
         {
            // Any State other than exactly Y or N, including an empty selection, stops the update.
            if (State != "Y" && State != "N") { blEdit = false; err = "状态值设定错误"; }
         }
         if (blEdit)
         {
            try
            {
               string strsql = " update BS_SchTime set SchTimeName='" + SchTimeName.Replace("'", "''") + "',State='" + State + "' where ID='" + ID + "' ";
               db.ExcuteCommandSql(strsql);
               // EditIndex is reset before ShowData so the row redraws read-only, and the success
               // text is set after ShowData so it replaces the row-count message.
               GridView1.EditIndex = -1; ShowData(); LabMsg.Text = "编辑学期成功[" + SchTimeName + "]";
            }
            catch (Exception ex)
            {
               LabMsg.Text = "编辑学期失败[" + SchTimeName + "]" + ex.Message;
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

      protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
      {
         if (e.Row.RowType == DataControlRowType.DataRow)
         {
            // Only rows in plain display state get the prompt, because an edited row carries the
            // Edit flag and matches neither value; cell 4's first control is taken as the delete
            // LinkButton, and cancelling the confirm returns false and stops its postback.
            if (e.Row.RowState == DataControlRowState.Normal || e.Row.RowState == DataControlRowState.Alternate)
            {
               ((LinkButton)e.Row.Cells[4].Controls[0]).Attributes.Add("onclick", "javascript:return confirm('你确认要删除上课学年\"" + e.Row.Cells[1].Text + "\"吗?')");
            }
         }
      }

      protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
      {
         bool blDel = true; string err = "";
         string ID = GridView1.DataKeys[e.RowIndex].Value.ToString();
         try
         {
            // A term cannot be removed while any TeaMapSub row with this SchTimeID has a State
            // other than 'D'.
            string sql = " select top 1 ID from TeaMapSub where SchTimeID='" + ID + "' and State<>'D' ";
            if (db.IsExistInTable(sql))
            { blDel = false; err = "刪除一个学期失败[" + GridView1.Rows[e.RowIndex].Cells[1].Text + "],其下有选课"; Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true); }
            if (blDel)
            {
               sql = " delete from BS_SchTime where ID='" + ID + "' ";
               db.ExcuteCommandSql(sql);
               // The name is read before ShowData rebinds the grid, while e.RowIndex still refers
               // to the deleted row.
               string SchTimeName = GridView1.Rows[e.RowIndex].Cells[1].Text;
               GridView1.EditIndex = -1; ShowData(); err = "刪除一个学期成功[" + SchTimeName + "]";
            }
         }
         catch
         {
            // Any exception, including one from the check query, ends in a failure message that
            // carries no exception detail.
            blDel = false; err = "刪除一个学期失败[" + GridView1.Rows[e.RowIndex].Cells[1].Text + "]";
         }
         // Success is styled 'Info'; both a refusal and a failure are styled 'Danger'.
         if (blDel) { LabMsg.Text = err; Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Info')", true); }
         else { LabMsg.Text = err; Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true); }
      }

      protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
      {
         GridView1.EditIndex = -1;
         ShowData();
      }
      protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
      {
         // The new page only shows once ShowData rebinds the grid.
         GridView1.PageIndex = e.NewPageIndex;
         ShowData();
      }
      protected void Button1_Click(object sender, EventArgs e)
      {
         // Button1 swaps to the add panel without reloading; Button2 swaps back and rebinds so
         // that rows added in the meantime appear.
         PanelAdd.Visible = true; PanelData.Visible = false;
      }
      protected void Button2_Click(object sender, EventArgs e)
      {
         PanelAdd.Visible = false; PanelData.Visible = true; ShowData();
      }
      protected void BT_Add_Click(object sender, EventArgs e)
      {
         bool blAdd = true; string err = "";
         // Unlike the edit path, the name is not trimmed, so surrounding spaces count toward the
         // 20-character limit and the duplicate match.
         String SchTimeName = TxtSubName.Text;
         // For a DropDownList, Text returns the selected value.
         String State = DDLState.Text;

         if (SchTimeName == "")
         {
            blAdd = false; err = "请输入学期";
         }
         else
         {
            if (SchTimeName.Length > 20)
            {
               blAdd = false; err = "学期不得大于20字";
            }
            else
            {
               string sql = "select top 1 id from BS_SchTime where SchTimeName='" + SchTimeName.Replace("'", "''") + "' ";
               // The duplicate test covers every row, since a new name has no own ID to exclude.
               if (db.IsExistInTable(sql)) { blAdd = false; err = "学期[" + SchTimeName + "]已存在，不允許添加"; }
            }
         }
         if (blAdd)
         {
            if (State != "Y" && State != "N") { blAdd = false; err = "状态值设定错误"; }
         }
         if (blAdd)
         {
            try
            {
               // The new row's ID is the value returned by at.AutoNewStrID(); the grid is not
               // rebound here, so the added row appears only after Button2 returns to the list.
               string strsql = " insert into BS_SchTime(ID,SchTimeName,State) values('" + at.AutoNewStrID() + "','" + SchTimeName.Replace("'", "''") + "','" + State + "' ) ";
               db.ExcuteCommandSql(strsql);
               LabMsg.Text = "添加学期成功[" + SchTimeName + "]"; TxtSubName.Text = ""; DDLState.Text = "";
            }
            catch (Exception ex)
            {
               LabMsg.Text = "添加学期失败[" + SchTimeName + "]" + ex.Message;
               Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
         }
         else
         {
            LabMsg.Text = err;
            Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
         }
      }
   }
}
