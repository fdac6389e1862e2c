/*
 * Provides small string checks and conversions used by the pages and helper classes: digit and
 * date tests, null-or-blank detection, quote stripping for request values, and MD5 hashing through
 * FormsAuthentication. IsNullOrEmpty is the shared base, and InitString, IsDate and
 * CheckStrAInStrB all send their empty-input cases through it.
 */
using System;
using System.Web;
using System.Security.Cryptography;
using System.Web.Security;

namespace Galsalor.App_Code
{
    public class CheckFunction
    {
        /// <summary>
        /// 检测一个字符串是否为数字
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public bool IsNumeric(string str)
        {
            // Only ASCII digits 0 to 9 pass, so "-1", "1.5" and full-width digits return false.
            // Null and empty strings also return false.
            if (str == null || str == "")
            {
                return false;
            }
            char[] chr = new char[str.Length];
            chr = str.ToCharArray();
            for (int i = 0; i < chr.Length; i++)
            {
                if (chr[i] < '0' || chr[i] > '9')
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 判断一个字符串是否为NULL或为空
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public bool IsNullOrEmpty(string str)
        {
            if (str == null)
            {
                return true;
            }

            // Whitespace-only strings count as empty here, unlike with string.IsNullOrEmpty.
            if (str.Trim() == "")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 初始化字符串 如果是NULL或空 则返回空字符串 主要用于接收参数
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string InitString(string str)
        {
            // Every single quote is removed, so "O'Neil" becomes "ONeil". Null or blank input
            // becomes "". Other non-blank input is kept as is, including surrounding spaces.
            if (!IsNullOrEmpty(str))
            {
                str = str.Replace("'", "");
            }
            else
            {
                str = "";
            }
            return str;
        }
        /// <summary>
        /// 字符串加密
        /// </summary>
        /// <param name="str">需要加密的字符串</param>
        /// <param name="code">加密位数</param>
        /// <returns></returns>
        public string md5(string str, int code)
        {

            // Substring(8, 16) keeps zero-based positions 8 to 23 of the 32-character lowercase
            // hex digest. Any code other than 16 returns the full 32 characters, and RPReply and
            // Register pass 32.
            if (code == 16)
            {//16位MD5加密（取32位加密的9~25字符）
                return FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5").ToLower().Substring(8, 16);
            }
            return FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5").ToLower();
        }

        /// <summary>
        /// 检测是否是合法日期
        /// </summary>
        /// <param name="strDate"></param>
        /// <returns></returns>
        public bool IsDate(string strDate)
        {
            if (IsNullOrEmpty(strDate))
            {
                return false;
            }
            try
            {
                // DateTime.Parse uses the current culture, so which formats pass depends on the
                // server's culture settings.
                DateTime dt = DateTime.Parse(strDate);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 判断某字符串是否包含在另外一个字符中
        /// </summary>
        /// <param name="StrB">字符串B</param>
        /// <param name="StrA">字符串A</param>
        /// <returns></returns>
        public bool CheckStrAInStrB(string StrB, string StrA)
        {
            // The first argument is the containing string. A blank StrB returns true for any StrA.
            // A null StrA with a non-blank StrB makes IndexOf throw ArgumentNullException.
            if (IsNullOrEmpty(StrB))
            {
                return true;
            }

            if (StrB.IndexOf(StrA) >= 0)
            {
                return true;
            }
            return false;
        }
    }
}
