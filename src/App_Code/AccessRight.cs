/*
 * Reads site settings from the BS_Config table and checks the current session against the admin,
 * teacher and student account tables. Each role keeps its user ID under its own session key.
 * SessionAdmin, SessionTea and SessionStu read those keys as strings, and GetNameByUserID and the
 * three Right methods build their queries from them. The Right methods run at the start of a page
 * load, as RPReply does, and pass a message to the ShowUI instance when the session is empty or
 * its ID is not found in the role's table.
 */
using System;
using System.Linq;
using System.Web;

namespace Galsalor.App_Code
{
    public class AccessRight
    {
        /// <summary>
        /// 系统版权版本
        /// </summary>
        public string SitePowered = "Powered by talnorex.example";

        /// <summary>
        /// 系统版权链接版本
        /// </summary>
        public string SitePoweredUrl = "javascript:window.open('http://www.talnorex.example')";

        /// <summary>
        /// 注册服务器地址
        /// </summary>
        public string RegServer = System.Configuration.ConfigurationManager.AppSettings["RegServer"] ?? "http://reg.talnorex.example";

        /// <summary>
        /// Every query in this class runs through this one helper. Each reader below is closed as
        /// soon as it has been read, because the helper reuses its single connection for the next
        /// query.
        /// </summary>
        private ClassDatabase db = new ClassDatabase();
        private ShowUI ui = new ShowUI();
        /// <summary>
        /// Returns the value stored under config code C012, or the built-in default name when no
        /// row matches. If several rows match, the last one read wins.
        /// </summary>
        public string SiteName()
        {
            string FNResult = "25175选课系统";
            string strSql = "select ConfigValue from BS_Config where ConfigCode='C012'";
            System.Data.SqlClient.SqlDataReader sdr = db.ExcuteReader(strSql);
            while (sdr.Read())
            {
                FNResult = sdr[0].ToString();
            }
            sdr.Close();
            return FNResult;
        }


        /// <summary>
        /// 获取Session的值
        /// </summary>
        /// <returns></returns>
        public string SessionAdmin()
        {
            // Convert.ToString turns a missing session entry (null) into an empty string, and that
            // empty string is what the Right methods treat as a timed-out login.
            return Convert.ToString(HttpContext.Current.Session["Admin25175"]);
        }

        /// <summary>
        /// 获取Session的值
        /// </summary>
        /// <returns></returns>
        public string SessionTea()
        {
            return Convert.ToString(HttpContext.Current.Session["Tea25175"]);
        }


        /// <summary>
        /// 获取Session的值
        /// </summary>
        /// <returns></returns>
        public string SessionStu()
        {
            return Convert.ToString(HttpContext.Current.Session["Stu25175"]);
        }


        /// <summary>
        /// 根据用户ID获取不同大类用户的姓名
        /// </summary>
        /// <param name="str">用户大类</param>
        /// <returns></returns>
        public string GetNameByUserID(string str)
        {
            string ResultStr = "";
            string sqlStr = "";
            // str picks both the table and the session key: "admin", "tea" or "stu". Any other
            // value leaves sqlStr empty when it reaches ExcuteReader.
            switch (str)
            {
                case "admin":
                    sqlStr = "select UserName from BS_Admin where UserID='" + SessionAdmin() + "'";
                    break;
                case "tea":
                    sqlStr = "select TeaName from Teacher where UserID='" + SessionTea() + "'";
                    break;
                case "stu":
                    sqlStr = "select StuName from Student where UserID='" + SessionStu() + "'";
                    break;
            }
            System.Data.SqlClient.SqlDataReader sdr = db.ExcuteReader(sqlStr);
            // The name from the last matching row is returned. With no match, the result stays
            // empty.
            while (sdr.Read())
            {
                ResultStr = sdr[0].ToString();
            }
            sdr.Close();
            return ResultStr;

        }
        //admin 管理员 tea 老师 stu 学生
        public void AdminRight()
        {
            // rightFlag records the outcome: 20 when the session holds no admin ID, 0 when the ID
            // exists in BS_Admin, and 30 when an ID is set but not found.
            int rightFlag = 0;
            if (SessionAdmin() == "")
            {
                rightFlag = 20;
            }
            else if (db.IsExistInTable("select top 1 ID from BS_Admin where UserID='" + SessionAdmin() + "'"))
            {
                rightFlag = 0;
            }
            else
            {
                rightFlag = 30;
            }
            // Only a non-zero flag produces a message; 0 returns without any further action.
            switch (rightFlag)
            {
                case 20:
                    ui.ShowPage("管理登录已超时");
                    break;
                case 30:
                    ui.ShowPage("登陆的账号无权限");
                    break;
                case 0:
                    break;
                default:
                    ui.ShowPage("出现未知错误");
                    break;
            }
        }


        /// <summary>
        /// Same three-way check as AdminRight, run against the Teacher table and the teacher
        /// session key, with messages sent through ShowPagePublic instead of ShowPage.
        /// </summary>
        public void TeaRight()
        {
            int rightFlag = 0;
            if (SessionTea() == "")
            {
                rightFlag = 20;
            }
            else if (db.IsExistInTable("select top 1 ID from Teacher where UserID='" + SessionTea() + "'"))
            {
                rightFlag = 0;
            }
            else
            {
                rightFlag = 30;
            }
            switch (rightFlag)
            {
                case 20:
                    ui.ShowPagePublic("老师登录已超时");
                    break;
                case 30:
                    ui.ShowPagePublic("登陆的账号无权限");
                    break;
                case 0:
                    break;
                default:
                    ui.ShowPagePublic("出现未知错误");
                    break;
            }
        }

        /// <summary>
        /// Same check run against the Student table and the student session key, also reporting
        /// through ShowPagePublic.
        /// </summary>
        public void StuRight()
        {
            int rightFlag = 0;
            if (SessionStu() == "")
            {
                rightFlag = 20;
            }
            else if (db.IsExistInTable("select top 1 ID from Student where UserID='" + SessionStu() + "'"))
            {
                rightFlag = 0;
            }
            else
            {
                rightFlag = 30;
            }
            switch (rightFlag)
            {
                case 20:
                    ui.ShowPagePublic("学生登录已超时");
                    break;
                case 30:
                    ui.ShowPagePublic("登陆的账号无权限");
                    break;
                case 0:
                    break;
                default:
                    ui.ShowPagePublic("出现未知错误");
                    break;
            }
        }


        /// <summary>
        /// 返回列表每页显示的记录数
        /// </summary>
        /// <returns></returns>
        public int GridViewPageSize()
        {
            // Gets the rows per page from config code C011, defaulting to 10 when no row exists. A
            // non-numeric stored value makes Convert.ToInt32 throw a FormatException.
            int ResultValue = 10;
            string strSql = "select ConfigValue from BS_Config where ConfigCode='C011'";
            System.Data.SqlClient.SqlDataReader sdr = db.ExcuteReader(strSql);
            while (sdr.Read())
            {
                ResultValue = Convert.ToInt32(sdr[0].ToString());
            }
            sdr.Close();
            return ResultValue;
        }

    }
}
