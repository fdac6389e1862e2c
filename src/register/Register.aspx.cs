/*
 * Creates the first administrator account and registers the installation through RegisterClient.
 * On the first load, CheckDefault asks RegisterClient for the registration state; it shows the
 * returned message for state 2 and transfers to RegisterComplete.aspx for state 3. btnSubmit_Click
 * returns early when CheckKeyOnline reports true. Otherwise it splits the GetMAC result into
 * machine name and MAC address, inserts a BS_Admin row with an ID from AutoNewStrID if the user
 * name is free, and then sends the contact details to RegisterServer.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Galsalor.App_Code;
using System.Text;
using System.Data.SqlClient;
using regsiter;

namespace Galsalor.register
{
    public partial class Register : System.Web.UI.Page
    {
        private ClassDatabase db = new ClassDatabase();
        private AutoTransfer at = new AutoTransfer();
        private CheckFunction cf = new CheckFunction();
        private ClientFunction sf = new ClientFunction();
        private RegisterClient registerclient = new RegisterClient("A001");

        protected void Page_Load(object sender, EventArgs e)
        {
            // The check runs only on the first request, so postbacks from the submit button skip
            // it.
            if (!Page.IsPostBack)
            {
                CheckDefault();
            }
        }

        protected void CheckDefault()
        {
            string msg = "";
            string serverMac = sf.GetMAC();
            string[] mac = serverMac.Split('|');
            int registerState = registerclient.CheckState(out msg);
            if (registerState == 2)
            {
                MessageBox.Show(this, msg);
                return;
            }
            else if (registerState == 3)
            {
                // Passing true keeps the query string and form values for the target page, and the
                // browser's address does not change.
                Server.Transfer("RegisterComplete.aspx", true);
            }

        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            string msg = "";
            if (registerclient.CheckKeyOnline(out msg))
            {
                return;
            }

            string allMac = sf.GetMAC();
            // An empty result stops here. Otherwise the string must hold at least two
            // '|'-separated parts, machine name first and MAC address second, or mac[1] throws.
            if (string.IsNullOrEmpty(allMac))
            {
                MessageBox.Show(this, "无法申请授权！");
                return;
            }
            string url = Request.Url.Host.ToString();
            string[] mac = allMac.Split('|');
            string macAddress = mac[1];
            string machineName = mac[0];
            string cname = TxtCustName.Text.ToString();
            string intranetDomain = url;
            string t_company = TxtContacts.Text.ToString();
            string tel = TxtQQ.Text.ToString();
            string telphone = TxtTelePhone.Text.ToString();
            string email = TxtEmail.Text.ToString();

            string reVal = "";
            // The new ID is taken before the name check, so the counter advances even when the
            // name is already in use.
            string newid = at.AutoNewStrID();
            string nameKey = txtt_user.Text.Trim();
            string strPass = txtt_pass.Text.Trim();

            StringBuilder sqlStr = new StringBuilder();
            sqlStr.Clear();
            // Doubling single quotes keeps the name intact inside this lookup's literal; the
            // insert below passes the name as the @UserID parameter instead.
            if (!db.IsExistInTable("select top 1 ID from BS_Admin where UserID='" + nameKey.Replace("'", "''") + "'"))
            {
                sqlStr.Append(" insert into BS_Admin(ID,UserID,UserName,Password,EditDate,LoginDate,State,Limits) ");
                sqlStr.AppendFormat(" values('{0}',", newid);
                sqlStr.Append(" @UserID,");
                sqlStr.AppendFormat(" '{0}',", "系统管理员");
                sqlStr.AppendFormat(" '{0}',", cf.md5(strPass, 32));
                // EditDate and LoginDate both get today's date. State is Y, the approved code in
                // TranMapSubState, and Limits starts as 0,0,0,0.
                sqlStr.AppendFormat(" '{0}',", System.DateTime.Now.ToString("yyyy-MM-dd"));
                sqlStr.AppendFormat(" '{0}',", System.DateTime.Now.ToString("yyyy-MM-dd"));
                sqlStr.AppendFormat(" '{0}',", "Y");
                sqlStr.Append(" '0,0,0,0') ");
                db.ExcuteCommandSql(sqlStr.ToString(), new SqlParameter("@UserID", nameKey));

                // The account row is already written when RegisterServer is called, so if
                // RegisterServer returns false the account stays and the page remains without a
                // message.
                if (registerclient.RegisterServer(macAddress, machineName, cname, intranetDomain, t_company, tel, telphone, email, out reVal))
                {
                    Server.Transfer("RegisterComplete.aspx", true);
                }
            }
            else
            {
                MessageBox.Show(this, "用户名已存在！");
            }
        }
    }
}
