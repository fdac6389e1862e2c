/*
 * Lets the signed-in administrator view and edit their own BS_Admin record. On first load,
 * ShowData finds the row whose UserID equals ar.SessionAdmin() and fills the form, leaving the
 * password box empty. On save, the name, optional password and Y/N state are checked in order,
 * stopping at the first error, and the row named by the ID text box is updated, changing the
 * password only when a new one was typed.
 */
using System;
using System.Web.UI;
using System.Data;
using System.Configuration;

namespace Galsalor
{
    public partial class Setting : Page
    {
        App_Code.ClassDatabase db = new App_Code.ClassDatabase();        
        App_Code.AccessRight ar = new App_Code.AccessRight();

        protected void Page_Load(object sender, EventArgs e)
        {
            // The admin check runs before the form is filled or any save handler executes.
            ar.AdminRight();
            if (!Page.IsPostBack == true)
            {
                ShowData();
            }
        }
        protected void ShowData()
        {
            try
            {
                System.Text.StringBuilder st = new System.Text.StringBuilder();
                // PassWord is selected but never copied into a control, so the password box starts
                // empty and an unchanged save keeps the stored password.
                st.Append(" select ID,UserID,UserName,PassWord,EditDate,LoginDate,State from BS_Admin where UserID='" + ar.SessionAdmin() + "' ");
                DataTable dt = db.SqlDataTable(st.ToString());
                if (dt.Rows.Count > 0)
                {
                    TxtID.Text = dt.Rows[0][0].ToString();
                    TxtUserID.Text = dt.Rows[0][1].ToString();
                    TxtUserName.Text = dt.Rows[0][2].ToString();
                    TxtEditDate.Text = dt.Rows[0][4].ToString();
                    TxtLoginDate.Text = dt.Rows[0][5].ToString();
                    // Setting SelectedValue to a code not in the list throws, which the catch
                    // below reports in the label.
                    DDLState.SelectedValue = dt.Rows[0][6].ToString();
                }
                else
                {
                    LabMsg.Text = "登陆的账号不存在";
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }               
            }
            catch (Exception err)
            {
                LabMsg.Text = err.Message;
            }
        }
        /// <summary>
        /// Validates and saves the profile form; Msg holds the first error found and isSet stops
        /// the later checks once one fails.
        /// </summary>
        protected void BT_Add_Click(object sender, EventArgs e)
        {
            // The row to update is identified by the ID shown in the form, filled earlier by
            // ShowData.
            string StrID = TxtID.Text;
            string StrUserID = ar.SessionAdmin();
            string StrUserName = TxtUserName.Text.Trim();
            string StrPassWord = TxtPassWord.Text;
            string StrState = DDLState.SelectedValue;
            bool isSet = true;
            string Msg = "";
            App_Code.CheckFunction cf = new App_Code.CheckFunction();
            // The name is processed before the empty and length checks, so they apply to the
            // processed text.
            StrUserName = cf.InitString(StrUserName);
            if (cf.IsNullOrEmpty(StrID) == true)
            {
                isSet = false;
                Msg = "ID错误";
            }            
            if (isSet == true)
            {
                if (StrUserName == "")
                {
                    isSet = false;
                    Msg = "请输入姓名";
                }
                else if (StrUserName.Length > 20)
                {
                    isSet = false;
                    Msg = "姓名不得大于20字";
                }
            }
            if (isSet == true)
            {
                // An empty password means keep the current one; only a typed password is checked
                // and replaced.
                if (StrPassWord != "")
                {
                    if (StrPassWord.Length > 30)
                    {
                        isSet = false;
                        Msg = "密码不得大于30字";
                    }
                    else
                    {
                        // The 30-character limit applies to the typed text; what is stored is the
                        // result of cf.md5 with 32 as its length argument.
                        StrPassWord = cf.md5(StrPassWord, 32);
                    }
                }
            }
            if (isSet == true)
            {
                if (StrState != "Y" && StrState != "N")
                {
                    isSet = false;
                    Msg = "状态值设定错误";
                }
            }
            if (isSet == true)
            {
                try
                {
                    StrUserName = StrUserName.Replace("'", "''");
                    StrID = StrID.Replace("'", "''");
                    string StrDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);
                    string sqlGO = "Update BS_Admin set UserName='" + StrUserName + "',State='" + StrState + "' ";
                    sqlGO = sqlGO + " ,EditDate='" + StrDate + "' where ID='" + StrID + "' ";
                    // Switches to the statement that also writes PassWord only when a new password
                    // was typed and hashed above.
                    if (StrPassWord.Length > 0)
                    {
                        sqlGO = "Update BS_Admin set UserName='" + StrUserName + "',PassWord='" + StrPassWord + "',State='" + StrState + "' ";
                        sqlGO = sqlGO + " ,EditDate='" + StrDate + "' where ID='" + StrID + "' ";
                    }
                    db.ExcuteCommandSql(sqlGO);
                    // ShowData reloads the saved values before the success text is set, so that
                    // text is the last thing written to the label.
                    ShowData();
                    LabMsg.Text = "设置个人资料成功";
                }
                catch (Exception E)
                {
                    LabMsg.Text = "设置个人资料失败" + E.Message;
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = Msg;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

    }
}
