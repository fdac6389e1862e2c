/*
 * Shows the registration record for the current machine on a page that first calls
 * ar.AdminRight(). On the first request ShowData selects the BS_Register row whose MAC column
 * equals the first part of sf.GetMAC(), then copies each column into its label. Dates that
 * cf.IsDate accepts are shown as yyyy-MM-dd HH:mm:ss; other values show the text "null". Any
 * exception puts its message in LabMsg and registers ChangeMsgClass('Danger') to style it as an
 * error.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Galsalor.App_Code;
using System.Text;

namespace Galsalor
{
    public partial class RegInfo : System.Web.UI.Page
    {
        AccessRight ar = new AccessRight();
        ClassDatabase db = new ClassDatabase();
        CheckFunction cf = new CheckFunction();
        ServerFunction sf = new ServerFunction();

        protected void Page_Load(object sender, EventArgs e)
        {
            ar.AdminRight();
            // The data loads only on the first request; on postbacks the labels keep their text
            // through view state.
            if (!Page.IsPostBack)
            {
                ShowData();
            }
        }

        protected void ShowData()
        {
            StringBuilder sql = new StringBuilder();
            try
            {
                sql.Append("select IPName,MACCode,AddTime,MAC,CustName,DomainName,EndTime,HID,Contacts,QQ,TelePhone,Email ");
                sql.Append("from BS_Register ");
                // Only the text before the first '|' is matched, so a GetMAC result of "A|B"
                // queries MAC='A'. If no row matches, the read loop never runs and the labels keep
                // their markup defaults.
                sql.AppendFormat("where MAC='{0}'", sf.GetMAC().Split('|')[0].ToString());
                System.Data.SqlClient.SqlDataReader dr = db.ExcuteReader(sql.ToString());
                // If several rows match, each one overwrites the labels, so the last row read is
                // the one shown.
                while (dr.Read())
                {
                    LabIPName.Text = dr["IPName"].ToString();
                    LabMACCode.Text = dr["MACCode"].ToString();
                    LabAddTime.Text = cf.IsDate(dr["AddTime"].ToString()) == true ? Convert.ToDateTime(dr["AddTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss") : "null";
                    LabMAC.Text = dr["MAC"].ToString();
                    LabCustName.Text = dr["CustName"].ToString();
                    LabDomainName.Text = dr["DomainName"].ToString();
                    LabEndTime.Text = cf.IsDate(dr["EndTime"].ToString()) == true ? Convert.ToDateTime(dr["EndTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss") : "null";
                    LabHID.Text = dr["HID"].ToString();
                    LabContacts.Text = dr["Contacts"].ToString();
                    LabQQ.Text = dr["QQ"].ToString();
                    LabTelePhone.Text = dr["TelePhone"].ToString();
                    LabEmail.Text = dr["Email"].ToString();
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                LabMsg.Text = ex.Message;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
    }
}
