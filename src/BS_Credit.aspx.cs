/*
 * Manages the BS_Credit table from two panels: PanelData shows the rows in a grid with edit and
 * delete, and PanelAdd holds a form for a new row. The buttons switch which panel is visible.
 * ShowData reloads the table, adds a shortened comment column and rebinds, and every grid handler
 * sets EditIndex or PageIndex before calling it. Edit and add both check the name, a Y/N state and
 * a comment of at most 200 characters, and they double single quotes in text put into SQL. Results
 * go to LabMsg, and failures also call ChangeMsgClass('Danger').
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
/// <summary>
/// BS_Credit 的摘要说明
/// </summary>
public class BS_Credit : System.Web.UI.Page
{
    protected Label LabMsg;
    protected Button Button2;
    protected Button Button1;
    protected Panel PanelAdd;
    protected TextBox TxtSubName;
    protected DropDownList DDLState;
    protected TextBox TxtComment;
    protected Button BT_Add;
    protected Panel PanelData;
    protected GridView GridView1;

    /// <summary>
    /// Used by ShowData and every handler that queries or writes BS_Credit.
    /// </summary>
    ClassDatabase db = new ClassDatabase();

    protected void Page_Load(object sender,EventArgs e)
    {
        // The access check runs on every request, postbacks included, before any data is loaded.
        AccessRight ar = new AccessRight();
        ar.AdminRight();
        // On the first request only, this binds the grid and starts on the list panel with the add
        // form hidden.
        if (!Page.IsPostBack)
        {
            ShowData();
            PanelData.Visible = true;
            PanelAdd.Visible = false;

        }
    }     
    protected void ShowData()
    {
        try 
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(" select ID,CreditName,State,Comment from BS_Credit order by ID ");
             DataTable dt = db.SqlDataTable(sb.ToString());
            if( dt.Rows.Count >0 )
            {
                // Adds a display column computed from Comment (index 3) for each row. For example,
                // a 15-character comment becomes its first 10 characters plus "…", while a
                // 10-character one is kept whole.
                dt.Columns.Add("ShortComment", Type.GetType("System.String"));
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr[3].ToString().Length > 10)
                    {
                        dr["ShortComment"] = dr[3].ToString().Substring(0, 10) + "…";
                    }
                    else
                    {
                        dr["ShortComment"] = dr[3].ToString();
                    }
                }
                // ToTable copies the rows through the default view into a new table, and that copy
                // is what gets bound.
                dt = dt.DefaultView.ToTable();
                GridView1.DataSource = dt;
                GridView1.DataBind();
                 LabMsg.Text="当前共有资料数："+ dt.Rows.Count;
            }
            else
            {
                // Binding with no data source clears the grid when the table is empty.
                GridView1.DataBind();
              LabMsg.Text="当前无资料，请添加";
                
            }
        
        }
       catch( Exception Ex) 
        { 
            // Load errors only set the message text, and no ChangeMsgClass call is registered
            // here.
            LabMsg.Text = Ex.Message;
        }     
    }
    
    /// <summary>
    /// Saves name, state and comment for the row at e.RowIndex, keyed by that row's data key. The
    /// checks run in order, and the first failure's message is the one shown.
    /// </summary>
    protected void GridView1_RowUpdating(Object sender, GridViewUpdateEventArgs e)
    {
        GridViewRow CurrentRow = GridView1.Rows[e.RowIndex] ;
        string ID =GridView1.DataKeys[e.RowIndex].Value.ToString();
        // The name comes from the first control in cell 1, the bound field's edit text box, and is
        // trimmed before checking.
        string CreditName =((TextBox)CurrentRow.Cells[1].Controls[0]).Text.Trim();
        string state = ((DropDownList)CurrentRow.FindControl("DDLState")).SelectedValue;
        string comment = ((TextBox)CurrentRow.FindControl("TxtCommentEdit")).Text;
        bool ok = true;
        string strresult = "";
        // The name is refused if it is empty, longer than 20 characters, or already used by
        // another row (different ID). The duplicate query doubles single quotes in the name.
        if (CreditName == "")
        {
            ok = false;
            strresult = "请输入学分";
        }
        else if (CreditName.Length > 20)
        {
            ok = false;
            strresult = "学分不得大于20字";
        }
        else if (db.IsExistInTable("select top 1 id from BS_Credit where ID<>" + ID + " and CreditName='" + CreditName.Replace("'", "''") + "' "))
        {
            ok = false;
            strresult = "学分[" + CreditName + "]重复，编辑失败";
        }
        // Checked only while ok still holds, so an earlier name error is not overwritten. The
        // dropdown must give exactly Y or N.
        if (ok == true  &&  state != "Y" && state != "N")
        {
            ok = false;
            strresult = "状态值设定错误";
        }
        if (ok)
        {
            // An empty comment is stored as a single space.
            if (comment == "")
            {
                comment = " ";
            }
            else if (comment.Length > 200)
            {
                ok = false;
                strresult = "备注不得大于200字";
            }
        }
        if (ok)
        {
            try 
            {
                // Single quotes in the text values are doubled so they stay inside the SQL string
                // literals. The state can only be Y or N by this point.
                string strinitcmd=" update BS_Credit set CreditName='" + CreditName.Replace("'", "''") + "',State='" + state + "',Comment='" + comment.Replace("'", "''") + "'" + " where ID=" + ID + " ";
                db.ExcuteCommandSql(strinitcmd);
                // Edit mode ends before the rebind, and the success text is set last so ShowData's
                // row count does not replace it.
                GridView1.EditIndex = -1;
                ShowData();
                LabMsg.Text = "编辑学分成功[" + CreditName + "]";                
            }
            catch(Exception Ex)
            {
              LabMsg.Text = "编辑学分失败[" + CreditName + "]"+Ex.Message;
              Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);

            }
        }
        else
        {
            LabMsg.Text = strresult;
            Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
        }      
     }
    protected void GridView1_RowEditing(Object sender, GridViewEditEventArgs e)
    {
        GridView1.EditIndex = e.NewEditIndex;       
        ShowData();
    }
    /// <summary>
    /// Adds a browser confirm showing the name from cell 1 to the delete link in cell 5. Rows in
    /// edit state are skipped, since their state is not plain Normal or Alternate.
    /// </summary>
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            if (e.Row.RowState == DataControlRowState.Normal || e.Row.RowState == DataControlRowState.Alternate)
            {
                ((LinkButton)e.Row.Cells[5].Controls[0]).Attributes.Add("onclick", "javascript:return confirm('你确认要删除学分\"" + e.Row.Cells[1].Text + "\"吗?')");
            }
        }
    }
    protected void GridView1_RowDeleting(Object sender, GridViewDeleteEventArgs e)
    {
       
        string ID = GridView1.DataKeys[e.RowIndex].Value.ToString();
        try
        {
            string strcmd=" delete from BS_Credit where ID='" + ID + "' ";
            db.ExcuteCommandSql(strcmd);
            // The name is read after the delete but before ShowData rebinds, while the grid still
            // holds the old row at this index.
            string CreditName = GridView1.Rows[e.RowIndex].Cells[1].Text;
            GridView1.EditIndex = -1;
            ShowData();
            LabMsg.Text = "刪除一个学分成功[" + CreditName + "]";
            
        }
        catch 
        {
            // The catch takes no exception, so the message gives only the row's name.
            LabMsg.Text = "刪除一个学分失败[" +GridView1.Rows[e.RowIndex].Cells[1].Text + "]";
              Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);

        }
    }
    protected void GridView1_RowCancelingEdit(Object sender, GridViewCancelEditEventArgs e)
    {
        GridView1.EditIndex = -1; 
        ShowData();
    }
    protected void GridView1_PageIndexChanging(Object sender, GridViewPageEventArgs e)
    {
       GridView1.PageIndex = e.NewPageIndex;
        ShowData();
    }
    /// <summary>
    /// Same effect as Button1_Click: shows the add form and hides the list.
    /// </summary>
    protected void PanelAdd_Click(object sender, EventArgs e)
    {
        PanelAdd.Visible = true;
        PanelData.Visible = false;
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        PanelAdd.Visible = true;
        PanelData.Visible = false;
    }
    /// <summary>
    /// Returns to the list and reloads it, which is how rows added in the form appear.
    /// </summary>
    protected void Button2_Click(object sender, EventArgs e)
    {
        PanelAdd.Visible = false;
        PanelData.Visible = true;
        ShowData();
    }
    /// <summary>
    /// Adds a row from the form fields. The name must pass IsNumeric, parse as an int no greater
    /// than 10000, and not match an existing CreditName.
    /// </summary>
    protected void BT_Add_Click(object sender, EventArgs e)
    {
      bool ok=true;
        string strresult = "";
        string CreditName=TxtSubName.Text;
        string state=DDLState.Text;
        string comment=TxtComment.Text;
         CheckFunction cf = new CheckFunction();
        // For example, "500" passes both numeric checks, while "20000" parses but is refused as
        // over 10000.
        if (!cf.IsNumeric(CreditName))
        {
            ok = false;
            strresult = "请正确输入学分";

        }
        else if (!int.TryParse(CreditName, out int credit) || credit > 10000)
        {
            ok = false;
            strresult = "学分不得大于10000";

        }
        else if (db.IsExistInTable("select top 1 ID from BS_Credit where CreditName='"+CreditName.Replace("'", "''")+"' "))
        {
            ok = false;
            strresult = "学分[" + CreditName + "]已存在，不允許添加";
        }
        if (ok==true &&  state != "Y" && state != "N")
        {
            ok = false;
            strresult = "状态值设定错误";
        }
        if (ok)
        {
            if (comment == "")
            {
                comment = " ";
            }
            else if (comment.Length > 200)
            {
                ok = false;
                strresult = "备注不得大于200字";
            }
        }
        if (ok)
        { 
            try 
            {              
           // No ID is supplied in the insert, so the row's ID comes from the table itself.
           string strinitcmd=" insert into BS_Credit(CreditName,State,Comment) values('" + CreditName.Replace("'", "''") + "','" + state + "','" + comment.Replace("'", "''")+"' ) ";           
           db.ExcuteCommandSql(strinitcmd);  
               
                LabMsg.Text = "添加学分成功[" + CreditName + "]";               
                // The fields are cleared only after a successful insert, and the grid is not
                // rebound here.
                TxtSubName.Text = "";
                DDLState.Text = "";
                TxtComment.Text = "";
                
            }
            catch(Exception Ex)
            {
                LabMsg.Text = "添加学分失败[" + CreditName + "]"+Ex.Message;
              Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);

            }
        }
        else
        {
            LabMsg.Text =strresult;
              Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);  
        }
    }
}
}
