/*
 * Lets the logged-in teacher view and edit their own Teacher row. On first load, ShowData reads
 * the row whose UserID is the session teacher into the text boxes, putting the row ID into TxtID.
 * BT_Edit_Click validates fields in order and stops at the first failure. It then updates the row
 * by session UserID, changing the password only when one was typed.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using Galsalor.App_Code;

namespace Galsalor
{
    public partial class TeaSetting : System.Web.UI.Page
    {
        private ClassDatabase db = new ClassDatabase();
        private AccessRight ar = new AccessRight();
        private CheckFunction cf = new CheckFunction();
        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included.
            ar.TeaRight();
            if (!this.Page.IsPostBack)
            {
                ShowData();
            }
        }

        /// <summary>
        /// Columns are read by position, so the select list order must match the assignments, 0 ID
        /// through 8 Comment; State, column 9, is fetched but not shown.
        /// </summary>
        protected void ShowData()
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append(" select ID,UserID,TeaName,IDCard,GraduateSchool,Education,Position,Intro,Comment,State ");
                sb.AppendFormat(" from Teacher where UserID='{0}' ",ar.SessionTea());
                DataTable dbtable = db.SqlDataTable(sb.ToString());
                if (dbtable.Rows.Count > 0)
                {
                    TxtID.Text = dbtable.Rows[0][0].ToString();
                    TxtUserID.Text =  dbtable.Rows[0][1].ToString();
                    TxtUserName.Text = dbtable.Rows[0][2].ToString();
                    TxtIDCard.Text = dbtable.Rows[0][3].ToString();
                    TxtGraduateSchool.Text =  dbtable.Rows[0][4].ToString();
                    TxtEducation.Text = dbtable.Rows[0][5].ToString();
                    TxtPosition.Text = dbtable.Rows[0][6].ToString();
                    TxtIntro.Text = dbtable.Rows[0][7].ToString();
                    TxtComment.Text = dbtable.Rows[0][8].ToString();
                }
                else
                {
                    // No row for the session UserID, so the form stays empty.
                    LabMsg.Text = "登陆的账号不存在" ;
                    this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);//没有的话就设置警告框
                }
            }
            catch (Exception ex)
            {
                LabMsg.Text = ex.Message;
                this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        protected void BT_Edit_Click(object sender, EventArgs e)
        {
            #region 获取、验证数据
            // TxtID only has to be non-empty; the update itself keys on the session UserID.
            string gid = TxtID.Text.Replace("'", "''");
            string userid = ar.SessionTea();
            string teaname = TxtUserName.Text.Trim();
            // Password is neither trimmed nor passed through InitString; an empty box means keep
            // the current password.
            string password = TxtPassword.Text;
            string idcard = TxtIDCard.Text;
            string graduateschool = TxtGraduateSchool.Text;
            string education = TxtEducation.Text;
            string position = TxtPosition.Text;
            string intro = TxtIntro.Text;
            string comment = TxtComment.Text;

            bool flag = true;
            string msg = "";
            userid=cf.InitString(userid);
            teaname = cf.InitString(teaname);
            idcard = cf.InitString(idcard);
            graduateschool = cf.InitString(graduateschool);
            education = cf.InitString(education);
            position = cf.InitString(position);
            intro = cf.InitString(intro);
            comment = cf.InitString(comment);

            if (cf.IsNullOrEmpty(gid))
            {
                flag = false;
                msg = "ID错误";
            }


                if (flag)
                {
                    if (teaname == "")
                    {
                        flag = false;
                        msg = "请输入姓名";
                    }
                    else if (teaname.Length > 20)
                    {
                        flag = false;
                        msg = "姓名不得大于20字";
                    }
                }

            //验证密码
            if (flag)
            {
                // Length is checked on the typed text; the value is then replaced by the result of
                // cf.md5(password, 32), and the later Length > 0 test sees that result.
                if (password != "")
                {
                    if (password.Length > 30)
                    {
                        flag = false;
                        msg = "密码不得大于30字";
                    }
                    else
                    {
                        password = cf.md5(password, 32);
                    }
                }
            }
            // The remaining fields are optional and only capped in length: 30 characters for ID
            // card, school, education and position, 300 for the intro.
            if (flag)
            {
                if (idcard.Length > 30)
                {
                    flag = false;
                    msg = "身份证号不得大于30字";
                }
            }
            if (flag)
            {
                if (graduateschool.Length > 30)
                {
                    flag = false;
                    msg = "毕业学校不得大于30字";
                }
            }
            if (flag)
            {
                if (education.Length > 30)
                {
                    flag = false;
                    msg = "学历不得大于30字";
                }
            }
            if (flag)
            {
                if (position.Length > 30)
                {
                    flag = false;
                    msg = "职位不得大于30字";
                }
            }
            if (flag)
            {
                if (intro.Length > 300)
                {
                    flag = false;
                    msg = "简介不得大于300字";
                }
            }
            #endregion

            if (flag)
            {
                if (comment == "")
                {
                    // An empty comment is stored as a single space.
                    comment = " ";
                }
                else if (comment.Length > 200)
                {
                    flag = false;
                    msg = "备注不得大于200字";
                }
            }

            #region 保存数据
            if (flag)
            {
                try
                {
                    // This statement leaves Password untouched; when a new password was given, it
                    // is rebuilt below with the Password column added.
                    string sqlstr = " update Teacher set TeaName='"+teaname+"',IDCard='"+idcard+"',";
                    sqlstr +=" GraduateSchool='"+graduateschool+"',Education='"+education+"',Position='"+position+"',";
                    sqlstr += " Intro='"+intro+"',Comment='"+comment+"' where UserID='"+userid+"' ";

                    if (password.Length > 0)
                    {
                        sqlstr = " update Teacher set TeaName='" + teaname + "',Password='"+password+"',IDCard='" + idcard + "',";
                        sqlstr += " GraduateSchool='" + graduateschool + "',Education='" + education + "',Position='" + position + "',";
                        sqlstr += " Intro='" + intro + "',Comment='" + comment + "' where UserID='" + userid + "' ";
                    }
                    db.ExcuteCommandSql(sqlstr);
                    // ShowData is not rerun after saving, so the boxes keep the submitted values.
                    LabMsg.Text = "设置个人资料成功";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "设置个人资料失败" + ex.Message;
                    this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = msg;
                this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);//没有的话就设置警告框
            }
            #endregion

        }
    }
}
