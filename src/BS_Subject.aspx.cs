/*
 * Maintains the BS_Subject table (name, Y/N State, free-text comment) through a paged GridView and
 * an add panel toggled by Button1 and Button2. ShowData re-reads every row, adds a display-only
 * ShortComment column holding at most the first 10 comment characters, and rebinds; the grid
 * handlers adjust EditIndex or PageIndex and then call it. Edit and add validate in one order
 * (name non-empty, at most 20 characters and unique; State Y or N; comment at most 200 characters)
 * and report only the first failure. A subject is deleted only if no BS_SubName row refers to it
 * through SubjectID.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;
using Galsalor.App_Code;

namespace Galsalor
{
   public partial class BS_Subject : System.Web.UI.Page
   {
      private ClassDatabase db = new ClassDatabase();
      private AccessRight ar = new AccessRight();
      private AutoTransfer at = new AutoTransfer();
      protected void Page_Load(object sender, EventArgs e)
      {
         // AdminRight runs on every request, before the first-load check.
         ar.AdminRight();
         if (!Page.IsPostBack)
         {
            // Binding happens only on the first load; later requests rely on view state until a
            // handler calls ShowData.
            ShowData(); PanelData.Visible = true; PanelAdd.Visible = false;
         }
      }


      protected void ShowData()
      {
         try
         {
            //将SQL查询语句添加到Stringbuilder中
            StringBuilder strb = new StringBuilder();
            strb.Append(" select ID,SubName,State,Comment from BS_Subject order by ID ");
            DataTable dt = db.SqlDataTable(strb.ToString());
            if (dt.Rows.Count > 0)
            {

               // ShortComment exists only in the bound DataTable, not in the database, and serves
               // the grid's list display.
               dt.Columns.Add("ShortComment", System.Type.GetType("System.String"));
               foreach (DataRow dtrow in dt.Rows)
               {
                  // Column 3 is Comment by the select order; a comment over 10 characters keeps
                  // its first 10 plus an ellipsis, so "abcdefghijkl" shows as "abcdefghij…", while
                  // one of exactly 10 characters is shown unchanged.
                  if (dtrow[3].ToString().Length > 10)
                  {
                     dtrow["ShortComment"] = dtrow[3].ToString().Substring(0, 10) + "…";
                  }
                  else
                  {
                     dtrow["ShortComment"] = dtrow[3].ToString();
                  }
               }
               // The default view has no sort or filter set here, so the copy keeps the same rows
               // in ID order.
               dt = dt.DefaultView.ToTable();

               GridView1.PageSize = ar.GridViewPageSize(); 
               GridView1.DataSource = dt; GridView1.DataBind(); 
               LabMsg.Text = "当前共有资料数：" + dt.Rows.Count;

            }
            else
            {
               // With no rows, the grid is bound without a source, so it shows nothing and the
               // label asks for input.
               GridView1.DataBind(); LabMsg.Text = "当前无资料，请添加";
            }
         }
         catch (Exception ex)
         {
            // Unlike the edit and add failures, a load error only sets the label text and
            // registers no 'Danger' style call.
            LabMsg.Text = ex.Message;
         }
      }

      //******载入数据**********************************

      //grid表格更新
      protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
      {
         GridViewRow row = GridView1.Rows[e.RowIndex];
         string ID = GridView1.DataKeys[e.RowIndex].Value.ToString();
         // In edit mode the name's TextBox is the first control of cell 1, and its value is
         // trimmed; the comment comes from the TxtCommentEdit template control and is not trimmed.
         string SubName = ((TextBox)row.Cells[1].Controls[0]).Text.Trim();
         string State = ((DropDownList)row.FindControl("DDLState")).SelectedValue;
         string Comment = ((TextBox)row.FindControl("TxtCommentEdit")).Text;

         // Each later check runs only while blEdit is still true, so the first failure's message
         // is the one shown.
         bool blEdit = true; string err = "";

         if (SubName == "") { blEdit = false; err = "请输入学习领域"; }
         else
         {
            if (SubName.Length > 20) { blEdit = false; err = "学习领域不得大于20字"; }
            else
            {
               // The row's own ID is excluded, so saving an unchanged name passes; quotes are
               // doubled, so A'B is matched as 'A''B'.
               string sql = "select top 1 id from BS_Subject where ID<>'" + ID + "' and SubName='" + SubName.Replace("'", "''") + "' ";
               if (db.IsExistInTable(sql)) { blEdit = false; err = "学习领域[" + SubName + "]重复，编辑失败"; }
            }
         }
         if (blEdit)
         {
            if (State != "Y" && State != "N") { blEdit = false; err = "状态值设定错误"; }
         }
         if (blEdit)
         {
            // An empty comment is stored as a single space; a non-empty one is limited to 200
            // characters, so 201 fails.
            if (Comment == "") { Comment = " "; }
            else
            {
               if (Comment.Length > 200) { blEdit = false; err = "备注不得大于200字"; }
            }
         }
         if (blEdit)
         {
            try
            {
               string strsql = " update BS_Subject set SubName='" + SubName.Replace("'", "''") + "',State='" + State + "',Comment='" + Comment.Replace("'", "''") + "' where ID='" + ID + "' ";
               db.ExcuteCommandSql(strsql);
               // EditIndex is reset before ShowData so the row redraws read-only, and the message
               // follows ShowData so the count text does not overwrite it.
               GridView1.EditIndex = -1; ShowData(); LabMsg.Text = "编辑学习领域成功[" + SubName + "]";
            }
            catch (Exception ex)
            {
               LabMsg.Text = "编辑学习领域失败[" + SubName + "]" + ex.Message;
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
            // Only rows in plain display state get the prompt, because a row being edited carries
            // the Edit flag; cell 5's first control is taken as the delete LinkButton, and
            // cancelling the confirm returns false and stops the postback.
            if (e.Row.RowState == DataControlRowState.Normal || e.Row.RowState == DataControlRowState.Alternate)
            {
               ((LinkButton)e.Row.Cells[5].Controls[0]).Attributes.Add("onclick", "javascript:return confirm('你确认要删除学习领域\"" + e.Row.Cells[1].Text + "\"吗?')");
            }
         }
      }

      protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
      {
         bool blDel = true; string err = "";
         string ID = GridView1.DataKeys[e.RowIndex].Value.ToString();
         try
         {
            // Any BS_SubName row with this SubjectID blocks the delete, whatever its state.
            string sql = " select top 1 ID from BS_SubName where SubjectID='" + ID + "' ";
            if (db.IsExistInTable(sql))
            { blDel = false; err = "刪除一个学习领域失败[" + GridView1.Rows[e.RowIndex].Cells[1].Text + "],其下有课程"; Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true); }
            if (blDel)
            {
               sql = " delete from BS_Subject where ID='" + ID + "' ";
               db.ExcuteCommandSql(sql);
               // The name is read before ShowData rebinds, while e.RowIndex still refers to the
               // deleted row.
               string SubName = GridView1.Rows[e.RowIndex].Cells[1].Text;
               GridView1.EditIndex = -1; ShowData(); err = "刪除一个学习领域成功[" + SubName + "]";
            }
         }
         catch
         {
            // Any exception, including one from the check query, produces a failure message
            // without exception details.
            blDel = false; err = "刪除一个学习领域失败[" + GridView1.Rows[e.RowIndex].Cells[1].Text + "]";
         }
         // Success uses the 'Info' style, refusal and failure use 'Danger'; all registrations
         // share one type and key, so only the first in a request is emitted.
         if (blDel) { LabMsg.Text = err; Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Info')", true); }
         else { LabMsg.Text = err; Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true); }
      }

      protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
      {
         GridView1.EditIndex = -1; ShowData();
      }

      protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
      {
         // The new page index takes effect only when ShowData rebinds.
         GridView1.PageIndex = e.NewPageIndex; ShowData();
      }

      //*********************************** 
      //panel显示切换
      protected void Button1_Click(object sender, EventArgs e)
      {
         PanelAdd.Visible = true; PanelData.Visible = false;
      }
      protected void Button2_Click(object sender, EventArgs e)
      {
         // Rebinding on return lets rows added in the add panel show up.
         PanelAdd.Visible = false; PanelData.Visible = true; ShowData();
      }

      //panel添加
      protected void BT_Add_Click(object sender, EventArgs e)
      {
         bool blAdd = true; string err = "";
         // The add inputs are not trimmed, so surrounding spaces count toward the length and
         // uniqueness checks.
         string SubName = TxtSubName.Text;
         // DropDownList.Text returns the selected value, which must be Y or N.
         string State = DDLState.Text;
         string Comment = TxtComment.Text;

         if (SubName == "") { blAdd = false; err = "请输入学习领域"; }
         else
         {
            if (SubName.Length > 20) { blAdd = false; err = "学习领域不得大于20字"; }
            else
            {
               string sql = "select top 1 id from BS_Subject where SubName='" + SubName.Replace("'", "''") + "' ";
               // The uniqueness test spans all rows, since a new entry has no ID yet to exclude.
               if (db.IsExistInTable(sql)) { blAdd = false; err = "学习领域[" + SubName + "]已存在，不允許添加"; }
            }
         }
         if (blAdd)
         {
            if (State != "Y" && State != "N") { blAdd = false; err = "状态值设定错误"; }
         }
         if (blAdd)
         {
            // As in edit, an empty comment is saved as a single space, and 200 characters is the
            // largest length accepted.
            if (Comment == "") { Comment = " "; }
            else
            {
               if (Comment.Length > 200) { blAdd = false; err = "备注不得大于200字"; }
            }
         }
         if (blAdd)
         {
            try
            {
               // The new ID is the value from at.AutoNewStrID(); the grid is not rebound here, so
               // the row appears after Button2 returns to the list.
               string strsql = " insert into BS_Subject(ID,SubName,State,Comment) values('" + at.AutoNewStrID() + "','" + SubName.Replace("'", "''") + "','" + State + "','" + Comment.Replace("'", "''") + "' ) ";
               db.ExcuteCommandSql(strsql);
               LabMsg.Text = "添加学习领域成功[" + SubName + "]"; TxtSubName.Text = ""; DDLState.Text = ""; TxtComment.Text = "";
            }
            catch (Exception ex)
            {
               LabMsg.Text = "添加学习领域失败[" + SubName + "]" + ex.Message;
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
