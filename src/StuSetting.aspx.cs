/*
 * Shows the logged-in student's profile and saves the editable part of it. ShowData joins Student
 * with school area and class for the session user and copies the first row, by column position,
 * into the form controls. BT_Edit_Click reads the posted controls, passes the free-text fields
 * through CheckFunction.InitString, and checks them one rule at a time, stopping at the first
 * failure. If a password was entered, it hashes it with cf.md5. It then updates the Student row
 * whose ID is in TxtID and calls ShowData to reload the stored values.
 */
using Galsalor.App_Code;
using System;
using System.Data;
using System.Text;
using System.Web.UI.WebControls;

namespace Galsalor
{
    public partial class StuSetting : System.Web.UI.Page
    {
        ClassDatabase db = new ClassDatabase();
        AccessRight ar = new AccessRight();
        //--------------------------------------------------
        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included.
            ar.StuRight();
            // Fills the controls only on the first request; on a postback they keep the posted
            // values, which BT_Edit_Click then reads.
            if (!Page.IsPostBack)
            {
                ShowData();
            }
        }
        //---------------------------------------------------------
        private static string SqlText(object value)
        {
            // Doubles single quotes for use inside a quoted SQL literal; null becomes an empty
            // string.
            return Convert.ToString(value).Replace("'", "''");
        }
        //---------------------------------------------------------
        protected void ShowData()
        {
            StringBuilder sbSql = new StringBuilder();
            try
            {
                // Columns are read below by ordinal 0 to 16, so this select order must match those
                // indexes.
                sbSql.Append(" select S.ID,S.UserID,S.StuName,S.StuSex,S.StuAge,SA.SchAreaName,");
                // The class name is aliased as ClassID, so TxtClassID shows the name, just as
                // TxtSchAreaID shows the area name.
                sbSql.Append(" C.ClassName as ClassID,S.IDCard,S.StuExamNo,S.StuEmail,S.StuHobby,S.StuFinishSchool,");
                sbSql.Append(" S.StuFinishDate,S.Comment,S.State,S.StuNumber,S.StuExamNumber from Student S ");
                // With inner joins, a student with no matching area or class returns no row and
                // gets the "account does not exist" message.
                sbSql.Append(" inner join BS_SchArea SA on SA.ID=S.SchAreaID ");
                sbSql.Append(" inner join BS_Class C on C.ID=S.ClassID ");
                sbSql.AppendFormat(" where UserID='{0}' ", SqlText(ar.SessionStu()));
                DataTable dt = db.SqlDataTable(sbSql.ToString());
                if (dt.Rows.Count > 0)
                {
                    // Only the first returned row is used.
                    TxtID.Text = dt.Rows[0][0].ToString();
                    TxtUserID.Text = dt.Rows[0][1].ToString();
                    TxtStuName.Text = dt.Rows[0][2].ToString();
                    DDLStuSex.Text = dt.Rows[0][3].ToString();
                    TxtStuAge.Text = dt.Rows[0][4].ToString();
                    TxtSchAreaID.Text = dt.Rows[0][5].ToString();
                    TxtClassID.Text = dt.Rows[0][6].ToString();
                    TxtIDCard.Text = dt.Rows[0][7].ToString();
                    TxtStuExamNo.Text = dt.Rows[0][8].ToString();
                    TxtStuEmail.Text = dt.Rows[0][9].ToString();
                    TxtStuHobby.Text = dt.Rows[0][10].ToString();
                    TxtStuFinishSchool.Text = dt.Rows[0][11].ToString();
                    // An empty or NULL date makes Convert.ToDateTime throw; the catch shows the
                    // error, and the fields after this line stay unfilled.
                    TxtStuFinishDate.Text = Convert.ToDateTime(dt.Rows[0][12].ToString()).ToShortDateString();
                    TxtComment.Text = dt.Rows[0][13].ToString();
                    DDLState.SelectedValue = dt.Rows[0][14].ToString();
                    TxtStuNumber.Text = dt.Rows[0][15].ToString();
                    TxtStuExamNumber.Text = dt.Rows[0][16].ToString();
                }
                else
                {
                    LabMsg.Text = "登陆的账号不存在";
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            catch (Exception ex)
            {
                LabMsg.Text = ex.Message;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
        //----------------------------------------------------------
        protected void BT_Edit_Click(object sender, EventArgs e)
        {
            string ID = TxtID.Text;
            string StuName = TxtStuName.Text;
            // Unlike the other fields, the password is not passed through InitString, so it is
            // checked and hashed exactly as typed.
            string StuPassword = TxtPassword.Text;
            string StuExamNo = TxtStuExamNo.Text;
            string StuEmail = TxtStuEmail.Text;
            string StuHobby = TxtStuHobby.Text;
            string StuFinishSchool = TxtStuFinishSchool.Text;
            string StuFinishDate = TxtStuFinishDate.Text;
            string Comment = TxtComment.Text;
            bool iState = true;
            string sStateReason = "";
            CheckFunction cf = new CheckFunction();

            StuName = cf.InitString(StuName);
            StuExamNo = cf.InitString(StuExamNo);
            StuEmail = cf.InitString(StuEmail);
            StuHobby = cf.InitString(StuHobby);
            StuFinishSchool = cf.InitString(StuFinishSchool);
            StuFinishDate = cf.InitString(StuFinishDate);
            Comment = cf.InitString(Comment);
            //-------------------------------------------------
            if (cf.IsNullOrEmpty(ID))
            {
                iState = false;
                sStateReason = "ID错误";
            }
            // Each later block runs only while iState is still true, so only the first failing
            // rule's message is shown.
            if (iState)
            {
                if (StuName == "")
                {
                    iState = false;
                    sStateReason = "请输入姓名";
                }
                else if (StuName.Length > 20)
                {
                    iState = false;
                    sStateReason = "姓名不得大于20字";
                }
            }
            if (iState)
            {
                // An empty password means the stored one is kept: the update below then leaves out
                // the Password column.
                if (StuPassword != "")
                {
                    // The 30-character limit applies to the plain text; what gets stored is the
                    // result of cf.md5.
                    if (StuPassword.Length > 30)
                    {
                        iState = false;
                        sStateReason = "密码不得大于30字";
                    }
                    else
                    {
                        StuPassword = cf.md5(StuPassword, 32);
                    }
                }
            }
            if (iState)
            {
                // The exam number may be empty; only its length is limited.
                if (StuExamNo.Length > 30)
                {
                    iState = false;
                    sStateReason = "会考证号不得大于30字";
                }
            }
            if (iState)
            {
                if (StuEmail != "")
                {
                    if (StuEmail.Length > 100)
                    {
                        iState = false;
                        sStateReason = "邮箱不得大于100字";
                    }
                    else if (StuEmail.IndexOf("@") <= 0 || StuEmail.IndexOf(".") <= 0)
                    {
                        iState = false;
                        sStateReason = "邮箱格式错误";
                    }
                }
            }
            if (iState)
            {
                if (StuHobby.Length > 100)
                {
                    iState = false;
                    sStateReason = "兴趣爱好不得大于100字";
                }
            }
            if (iState)
            {
                if (StuFinishSchool.Length > 50)
                {
                    iState = false;
                    sStateReason = "毕业学校不得大于50字";
                }
            }
            if (iState)
            {
                // Only the length is checked, not whether the text is a valid date; it is stored
                // as text.
                if (StuFinishDate.Length > 10)
                {
                    iState = false;
                    sStateReason = "毕业时间不得大于10字";
                }
            }
            if (iState)
            {
                // An empty comment is stored as a single space instead of an empty string.
                if (Comment == "")
                {
                    Comment = " ";
                }
                else if (Comment.Length > 200)
                {
                    iState = false;
                    sStateReason = "备注不得大于200字";
                }
            }
            if (iState)
            {
                try
                {
                    StringBuilder updateStr = new StringBuilder();
                    // The two statements differ only in whether Password is set.
                    if (StuPassword == "")
                    {
                        updateStr.Clear();
                        updateStr.Append(" update Student set ");
                        updateStr.AppendFormat(" StuName='{0}',", SqlText(StuName));
                        updateStr.AppendFormat(" StuExamNo='{0}',StuEmail='{1}',", SqlText(StuExamNo), SqlText(StuEmail));
                        updateStr.AppendFormat(" StuHobby='{0}',StuFinishSchool='{1}',", SqlText(StuHobby), SqlText(StuFinishSchool));
                        updateStr.AppendFormat(" StuFinishDate='{0}',Comment='{1}'", SqlText(StuFinishDate), SqlText(Comment));
                        updateStr.AppendFormat(" where ID='{0}' ", SqlText(ID));
                    }
                    else
                    {
                        updateStr.Clear();
                        updateStr.Append(" update Student set ");
                        updateStr.AppendFormat(" StuName='{0}',Password='{1}',", SqlText(StuName), SqlText(StuPassword));
                        updateStr.AppendFormat(" StuExamNo='{0}',StuEmail='{1}',", SqlText(StuExamNo), SqlText(StuEmail));
                        updateStr.AppendFormat(" StuHobby='{0}',StuFinishSchool='{1}',", SqlText(StuHobby), SqlText(StuFinishSchool));
                        updateStr.AppendFormat(" StuFinishDate='{0}',Comment='{1}'", SqlText(StuFinishDate), SqlText(Comment));
                        updateStr.AppendFormat(" where ID='{0}' ", SqlText(ID));
                    }
                    // Both the success and failure paths show the outcome in LabMsg.
                    db.ExcuteCommandSql(updateStr.ToString());
                    // Reloads the controls from the database, so they show what was actually
                    // stored.
                    ShowData();
                    // This message replaces any error text that ShowData has just written to the
                    // label.
                    LabMsg.Text = "设置个人资料成功";
                }
                catch (Exception ex)
                {
                    // A database failure leaves the stored profile as it was and shows the
                    // exception text.
                    LabMsg.Text = "设置个人资料失败" + ex.Message;
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                // Shows the first failing rule's reason, and nothing is written to the database.
                LabMsg.Text = sStateReason;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
    }
}
