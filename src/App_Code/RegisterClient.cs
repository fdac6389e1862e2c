/*
 * Checks and requests this machine's authorization against a registration server. CheckKeyOnline
 * takes the MAC from ClientFunction, derives its MACCode and looks up the stored HIDCode in
 * BS_Register. It posts all three to RegisterCheckServer.aspx and, when the reply is a future
 * date, copies it into the local EndTime; CheckState turns that outcome into a number.
 * RegisterServer posts customer details to RegisterServer.aspx and inserts the returned values as
 * a new BS_Register row. ResultMessage maps every reply to an error text, or to empty for success.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using Galsalor;
using Galsalor.App_Code;

namespace regsiter
{
    /// <summary>
    /// 授权客户端：向注册服务器检查与申请本机授权
    /// </summary>
    public class RegisterClient
    {
        private string SysType;
        private ClassDatabase db = new ClassDatabase();
        private AccessRight ar = new AccessRight();
        private ServerFunction sf = new ServerFunction();
        private ClientFunction cf = new ClientFunction();

        public RegisterClient(string sysType)
        {
            SysType = sysType;
        }

        /// <summary>
        /// 联网检测授权
        /// </summary>
        public bool CheckKeyOnline(out string msg)
        {
            // MacAddress keeps only the segment after the last '|', so an empty ClientFunction
            // result gives an empty MAC here.
            string mac = MacAddress();
            string macCode = sf.GetMacCodeForKey(mac);
            // Stays empty when no local row matches, and the empty value is still sent to the
            // server.
            string hidCode = "";
            DataTable dt = db.SqlDataTable("select HIDCode from BS_Register where MAC='" + mac.Replace("'", "") + "' and MACCode='" + macCode + "'");
            if (dt.Rows.Count > 0)
            {
                hidCode = dt.Rows[0][0].ToString();
            }
            string result = sf.RequestPost("test", ar.RegServer + "/RegisterCheckServer.aspx?SysType=" + SysType + "&MAC=" + HttpUtility.UrlEncode(mac) + "&MACCode=" + macCode + "&HIDCode=" + HttpUtility.UrlEncode(hidCode), true);
            msg = ResultMessage(result);
            if (msg != "")
            {
                return false;
            }
            // The whole reply is converted here, not just the last '|' segment that ResultMessage
            // checked; a past date returns false without updating the local row.
            if (Convert.ToDateTime(result) < DateTime.Now)
            {
                msg = "授权已到期";
                return false;
            }
            // If no row matches MAC and MACCode, nothing changes and the method still returns
            // true.
            db.ExcuteCommandSql("update BS_Register set EndTime='" + Convert.ToDateTime(result).ToString("yyyy-MM-dd HH:mm:ss") + "' where MAC='" + mac.Replace("'", "") + "' and MACCode='" + macCode + "'");
            return true;
        }

        /// <summary>
        /// 授权状态：3 已授权，2 检查失败（msg为原因），其它 未注册
        /// </summary>
        public int CheckState(out string msg)
        {
            // E.g. reply Err2 gives 本软件未授权 and 1, Err0 gives 数据异常 and 2, and a future date gives
            // 3.
            if (CheckKeyOnline(out msg))
            {
                return 3;
            }
            if (msg == "本软件未授权" || msg == "授权已到期")
            {
                return 1;
            }
            return 2;
        }

        /// <summary>
        /// 向注册服务器申请授权
        /// </summary>
        public bool RegisterServer(string mac, string machineName, string custName, string domain, string contacts, string qq, string telephone, string email, out string reVal)
        {
            // MACCode comes from the mac argument, so CheckKeyOnline later finds this row only if
            // the caller passed the same MAC that MacAddress returns.
            string macCode = sf.GetMacCodeForKey(mac);
            string url = ar.RegServer + "/RegisterServer.aspx?SysType=" + SysType + "&MAC=" + HttpUtility.UrlEncode(mac) + "&MACCode=" + macCode
                + "&IPName=" + HttpUtility.UrlEncode(machineName) + "&CustName=" + HttpUtility.UrlEncode(custName) + "&DomainName=" + HttpUtility.UrlEncode(domain)
                + "&Contacts=" + HttpUtility.UrlEncode(contacts) + "&QQ=" + HttpUtility.UrlEncode(qq) + "&TelePhone=" + HttpUtility.UrlEncode(telephone) + "&Email=" + HttpUtility.UrlEncode(email);
            string result = sf.RequestPost("test", url, true);
            reVal = ResultMessage(result);
            if (reVal != "")
            {
                return false;
            }
            //注册成功时服务器返回 HIDCode|EndTime
            string[] reg = result.Split('|');
            // reg[0] fills both HID and HIDCode, and the last segment fills EndTime; a reply
            // without '|' puts the same value in all three.
            db.ExcuteCommandSql("insert into BS_Register(IPName,MACCode,AddTime,MAC,CustName,DomainName,EndTime,HID,HIDCode,Contacts,QQ,TelePhone,Email) values(@IPName,@MACCode,@AddTime,@MAC,@CustName,@DomainName,@EndTime,@HID,@HIDCode,@Contacts,@QQ,@TelePhone,@Email)",
                new SqlParameter("@IPName", machineName), new SqlParameter("@MACCode", macCode),
                new SqlParameter("@AddTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")), new SqlParameter("@MAC", mac),
                new SqlParameter("@CustName", custName), new SqlParameter("@DomainName", domain),
                new SqlParameter("@EndTime", reg[reg.Length - 1]), new SqlParameter("@HID", reg[0]),
                new SqlParameter("@HIDCode", reg[0]), new SqlParameter("@Contacts", contacts),
                new SqlParameter("@QQ", qq), new SqlParameter("@TelePhone", telephone),
                new SqlParameter("@Email", email));
            return true;
        }

        private string MacAddress()
        {
            string[] mac = cf.GetMAC().Split('|');
            return mac[mac.Length - 1];
        }

        /// <summary>
        /// 服务器的错误回复转为提示信息，正常回复返回空字符串
        /// </summary>
        private string ResultMessage(string result)
        {
            switch (result)
            {
                case "Err0":    //数据异常
                    return "数据异常";
                case "Err1":    //提交的资料缺失
                    return "提交的资料缺失";
                case "Err2":    //未获授权
                    return "本软件未授权";
                case "Err3":    //其它错误
                    return "授权检查失败";
            }
            // Any other reply counts as success only if its last '|' segment parses as a date; a
            // plain "OK" yields 数据异常.
            string[] reg = result.Split('|');
            DateTime endTime;
            if (!DateTime.TryParse(reg[reg.Length - 1], out endTime))
            {
                return "数据异常";
            }
            return "";
        }
    }
}
