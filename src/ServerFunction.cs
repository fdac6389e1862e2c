/*
 * Three standalone helpers that share no state. One posts a string as a URL-encoded form field and
 * returns the reply text. One reads this machine's network adapters through WMI. One turns a
 * string into a short code cut from its MD5 hash. Only the POST catches its exceptions; the other
 * two let them reach the caller.
 */
using System;
using System.Data;
using System.Net;
using System.Web;
using System.Text;
using System.Web.Security; 
using System.Management;

namespace Galsalor
{
    public class ServerFunction
    {
        /// <summary>
        /// Sends PostData as the single form field "s", URL-encoded and then UTF-8 encoded, and
        /// returns the trimmed reply. Any exception during the request returns "Err0" instead.
        /// </summary>
        public string RequestPost(string PostData, string url, bool isProxy)
        {
            string result = "";//返回数据

            try
            {
                byte[] DataArray = System.Text.Encoding.UTF8.GetBytes("s=" + HttpUtility.UrlEncode(PostData));
                WebClient wc = new WebClient();
                wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                wc.Headers.Add("ContentLength", PostData.Length.ToString());
                if (isProxy) { wc.Proxy = System.Net.WebRequest.GetSystemWebProxy(); }//使用系统代理
                byte[] ReDataArray = wc.UploadData(url, "POST", DataArray);//发送返回数据 
                result = System.Text.Encoding.UTF8.GetString(ReDataArray);//返回数据读取 
                DataArray = null;
                ReDataArray = null;
                wc.Dispose();
                return result.Trim().ToString();
            }
            catch (Exception)
            {
                result = "Err0";
            }
            return result;
        }
        #region 获取mac
        /// <summary>
        /// Joins the MAC addresses of every IP-enabled adapter with no separator between them. ip
        /// keeps only the first address of the last enabled adapter seen. The result has the form
        /// "macs|ip", with an empty side when nothing was found.
        /// </summary>
        public string GetMAC()
        {
            string br = "", ip = "";
            ManagementClass mc;
            mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                if (Convert.ToBoolean(mo["IPEnabled"]))//网卡是否打开
                {
                    br += mo["MACAddress"].ToString();//获取mac                         
                    String[] ipAddress = (String[])mo["IPAddress"];
                    if (ipAddress.Length > 0)
                    {
                        ip = ipAddress[0];
                    }
                }
            }
            return br + "|" + ip;
        }
        #endregion
        #region 得到M
        /// <summary>
        /// Hashes "A01" plus the input and keeps 16 characters from index 8 of the 32-character
        /// uppercase hex digest. It then prefixes "A01" again, so the result is always 19
        /// characters long.
        /// </summary>
        public string GetMacCodeForKey(string str)
        {
            str = "A01" + str;
            str = FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5").ToUpper().Substring(8,16);
            return "A01"+str;
        }
        #endregion
    }
}
