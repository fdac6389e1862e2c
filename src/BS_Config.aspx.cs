/*
 * Lists the BS_Config table in a grid ordered by ConfigCode and lets an administrator edit only
 * the ConfigValue of one row at a time. Page_Load runs the AccessRight check on every request and
 * binds the grid only on the first one. Each grid event sets EditIndex or PageIndex and then calls
 * ShowData to rebind. On update, the new value is checked against rules chosen by the row's
 * ConfigCode, then against a duplicate-code query, and only then written. Every outcome goes to
 * LabMsg, and failures also register a startup call to ChangeMsgClass('Danger').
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
/// BS_Config 的摘要说明
/// </summary>
public class BS_Config : System.Web.UI.Page
{
    protected Label LabMsg;
    protected GridView GridView1;

    /// <summary>
    /// Used by ShowData and the update handler for every query and command.
    /// </summary>
    ClassDatabase db = new ClassDatabase();
    CheckFunction cf = new CheckFunction();
    AccessRight ar = new AccessRight();
    protected void Page_Load(object sender,EventArgs e)
    {
        // Runs before any data is read, on postbacks too, so each grid event passes the same check
        // first.
        ar.AdminRight();
        // Only the first request binds the grid here, because the grid keeps its rows across
        // postbacks and the handlers rebind whenever they change it.
        if (!Page.IsPostBack)
        {
            ShowData();
        }
    }
    /// <summary>
    /// Reloads the whole table and binds it, so the grid's current EditIndex and PageIndex apply to
    /// fresh data. Callers set those before calling.
    /// </summary>
    protected void ShowData()
    {
        try 
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(" select ID,ConfigCode,ConfigName,ConfigValue,Comment from BS_Config order by ConfigCode ");
            DataTable dt = db.SqlDataTable(sb.ToString());
            if( dt.Rows.Count >0 )
            {
                GridView1.DataSource = dt;
                GridView1.DataBind();
                LabMsg.Text = "当前共有资料数："+ dt.Rows.Count;
            }
            else
            {
                // Binding with no DataSource clears the grid instead of leaving old rows shown.
                GridView1.DataBind();
                LabMsg.Text = "当前无资料，请添加";
                
            }
        
        }
       catch( Exception Ex) 
        { 
             // Query errors become the message text rather than being thrown.
             LabMsg.Text =Ex.Message;
       Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
       }     
    }
    /// <summary>
    /// Validates the edited value of the row at e.RowIndex and writes it back by that row's data
    /// key. ConfigCode and ConfigName are read from the cell text, so only ConfigValue can change.
    /// </summary>
    protected void GridView1_RowUpdating(Object sender, GridViewUpdateEventArgs e)
    {
        GridViewRow CurrentRow = GridView1.Rows[e.RowIndex] ;
        string ID =GridView1.DataKeys[e.RowIndex].Value.ToString();
        // Cell 1 holds ConfigCode, and its text decides which rule set in the switch below
        // applies.
        string CfgCode = GridView1.Rows[e.RowIndex].Cells[1].Text;

        string CfgName = GridView1.Rows[e.RowIndex].Cells[2].Text;

        string CfgValue = ((TextBox)CurrentRow.FindControl("TxtConfigValueEdit")).Text;
        bool okcfgvalue = true;
        string strresultcfg = "";
        // The empty test and every rule below apply to the InitString result, not the raw text box
        // value.
        CfgValue = cf.InitString(CfgValue);
        if (CfgValue == "")
        {
            okcfgvalue = false;
            strresultcfg = "请输入项目设定值";
        }
        else
        {
            // Codes with no case fall to default and are refused, so a new ConfigCode needs its
            // own case before it can be edited here.
            switch (CfgCode)
            {
                // Numeric settings must be at most 10 characters, numeric per IsNumeric, and not
                // above 99. For example, "150" passes the first two checks and fails on 150 > 99.
                case "A010":
                case "A020":
                case "A030":
                case "A031":
                case "A040":
                    if (CfgValue.Length > 10)
                    {
                        okcfgvalue = false;
                        strresultcfg = "[" + CfgName + "]的设定值不得大于10字";                   
                    }
                    else if (!cf.IsNumeric(CfgValue))
                    {
                        okcfgvalue = false;
                        strresultcfg = "[" + CfgName + "]必须为数字";                      
                    }
                    else if (Convert.ToInt32(CfgValue) > 99)
                    {
                        okcfgvalue = false;
                        strresultcfg = "[" + CfgName + "]的设定值不得大于99";
                    }
                    break;
                // Yes/no flags are upper-cased before the test, so "y" is accepted and stored as
                // "Y".
                case "B010":
                case "B020":
                case "B030":
                case "B040":
                case "A050":
                    if (CfgValue.Length > 10)
                    {
                        okcfgvalue = false;
                        strresultcfg = "[" + CfgName + "]的设定值不得大于10字";
                    }
                    else
                    {
                        CfgValue = CfgValue.ToUpper();
                        if (CfgValue != "Y" && CfgValue != "N")
                        {
                            okcfgvalue = false;
                            strresultcfg = "[" + CfgName + "]的设定值必须为Y或N";                   
                        }
                    }
                    break;
                 // The range check looks for the value inside the text "1,2,3,4". For example, "3"
                 // is found at index 4 and passes, while "5" gives -1 and is refused.
                 case "C010":
                    if (CfgValue.Length > 10)
                    {
                        okcfgvalue = false;
                        strresultcfg = "[" + CfgName + "]的设定值不得大于10字";
                    }
                    else if (!cf.IsNumeric(CfgValue))
                    {
                        okcfgvalue = false;
                        strresultcfg = "[" + CfgName + "]必须为数字";
                    }
                    else if ("1,2,3,4".IndexOf(CfgValue) < 0)
                    {
                        okcfgvalue = false;
                        strresultcfg = "[" + CfgName + "]设定值范围1~4";
                    }
                    
                    break; 
                // The range 5 to 50 is inclusive: "4" and "51" are refused, while "5" and "50"
                // pass.
                case "C011":
                   if (CfgValue.Length > 10)
                    {
                        okcfgvalue = false;
                        strresultcfg = "[" + CfgName + "]的设定值不得大于10字";
                    }
                    else if (!cf.IsNumeric(CfgValue))
                    {
                        okcfgvalue = false;
                        strresultcfg = "[" + CfgName + "]必须为数字";

                    }
                    else if (Convert.ToInt32(CfgValue) > 50 || Convert.ToInt32(CfgValue) < 5)
                    {
                        okcfgvalue = false;
                        strresultcfg = "[" + CfgName + "]的设定值必须在5~50之间";                                          
                    }                    
                    break;
                    // Free text with only a 20-character limit and no numeric check.
                    case "C012":
                     if (CfgValue.Length > 20)
                    {
                        okcfgvalue = false;
                        strresultcfg = "[" + CfgName + "]的设定值不得大于20字";
                    }
                    break; 
                default:
                    okcfgvalue = false;
                    strresultcfg = "[" + CfgName + "]的设定异常";
                    break; 
            }
        }
      
        // Runs only when the value passed its rules. It looks for another row (different ID) with
        // the same ConfigCode, and finding one blocks the save.
        if (okcfgvalue && db.IsExistInTable("select top 1 id from BS_Config where ID<>'" + ID + "' and ConfigCode='" + CfgCode + "' "))
        {
            okcfgvalue = false;
            strresultcfg = "系统设定项目[" + CfgCode + "]重复，编辑失败";
        }
        if (okcfgvalue)
        {
            try 
            {
                string strinitcmd = " update BS_Config set ConfigValue='" + CfgValue + "' where ID='" + ID + "' ";
                db.ExcuteCommandSql(strinitcmd);
                // EditIndex is reset before ShowData so the rebound grid leaves edit mode. The
                // success text is set afterwards because ShowData overwrites LabMsg with the row
                // count.
                GridView1.EditIndex = -1;
                ShowData();
                LabMsg.Text = "编辑设置成功[" + CfgName + "]"; 
                
            }
            catch(Exception Ex)
            {
                LabMsg.Text = "编辑设置失败[" + CfgName + "]"+Ex.Message;
            Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);

            }
        }
        else
        {
            LabMsg.Text = strresultcfg;
            Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
           }   
    }
    /// <summary>
    /// Marks the clicked row for editing and rebinds so it renders with its edit controls.
    /// </summary>
    protected void GridView1_RowEditing(Object sender, GridViewEditEventArgs e)
    {
        GridView1.EditIndex = e.NewEditIndex;       
        ShowData();
    }
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
    }
   
    /// <summary>
    /// Setting EditIndex to -1 and rebinding discards the unsaved edit.
    /// </summary>
    protected void GridView1_RowCancelingEdit(Object sender, GridViewCancelEditEventArgs e)
    {
        GridView1.EditIndex = -1; 
        ShowData();
    }
    /// <summary>
    /// Paging rebinds from a fresh query at the new page index.
    /// </summary>
    protected void GridView1_PageIndexChanging(Object sender, GridViewPageEventArgs e)
    {
       GridView1.PageIndex = e.NewPageIndex;
        ShowData();
    }
}
}
