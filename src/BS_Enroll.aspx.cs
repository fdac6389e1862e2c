/*
 * Shows the BS_Enroll table in a grid and lets an administrator change only each row's State,
 * which must be Y or N. Page_Load runs the access check on every request and binds on the first.
 * The edit, cancel and update handlers set EditIndex and call ShowData to rebind. Outcomes are
 * written to LabMsg, and failures also call ChangeMsgClass('Danger').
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
/// BS_Enroll 的摘要说明
/// </summary>
public class BS_Enroll : System.Web.UI.Page
{
    protected Label LabMsg;
    protected GridView GridView1;

    ClassDatabase db = new ClassDatabase();
    
    protected void Page_Load(object sender,EventArgs e)
    {
        AccessRight ar = new AccessRight();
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
            StringBuilder sb = new StringBuilder();
            sb.Append(" select ID,EnrollNameCode,EnrollName,State from BS_Enroll order by ID ");
            // Binding with no data source clears the grid when the table is empty.
            DataTable dt = db.SqlDataTable(sb.ToString());
            if( dt.Rows.Count >0 )
            {
                GridView1.DataSource=dt;
                GridView1.DataBind();
                LabMsg.Text="当前共有资料数："+ dt.Rows.Count;
            }
            else
            {
                GridView1.DataBind();
                LabMsg.Text="当前无资料，请添加";
                
            }
        
        }
       catch( Exception Ex) 
        { 
            LabMsg.Text = Ex.Message;
       Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
}     
    }
    
    /// <summary>
    /// Reads the row's data key and the state dropdown from the edited row. No other column is
    /// read, so only State changes.
    /// </summary>
    protected void GridView1_RowUpdating(Object sender, GridViewUpdateEventArgs e)
    {
        GridViewRow CurrentRow = GridView1.Rows[e.RowIndex] ;
        string ID =GridView1.DataKeys[e.RowIndex].Value.ToString();
        string state = ((DropDownList)CurrentRow.FindControl("DDLState")).SelectedValue;
     bool ok=true;
        string strresult = "";
        // ok is always true at this point, so this reduces to the Y/N test.
        if (ok == true && state != "Y" && state != "N")
        {
            ok = false;
            strresult = "状态值设定错误";
        }
        if (ok)
        {
            try 
            { 
            // ID goes unquoted into the WHERE clause, and state can only be Y or N by this point.
            string strinitcmd=" update BS_Enroll set State='" + state + "' where ID=" + ID + " ";
               db.ExcuteCommandSql(strinitcmd);
                // Edit mode ends before the rebind, and the message is set afterwards since
                // ShowData overwrites LabMsg.
                GridView1.EditIndex = -1;
                ShowData();
                LabMsg.Text = "编辑录取方式成功,ID[" + ID + "]";
                
            }
            catch(Exception Ex)
            {
                LabMsg.Text = "编辑录取方式失败,ID[" + ID + "]"+Ex.Message;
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
    /// Clears edit mode without saving.
    /// </summary>
    protected void GridView1_RowCancelingEdit(Object sender, GridViewCancelEditEventArgs e)
    {
        GridView1.EditIndex = -1; 
        ShowData();
    }
}
}
