/*
 * Converts short status, sex, sign-up and assessment codes stored in the database into display
 * text, and converts sex text back to a code. The string-returning Tran methods give "参数错误" for
 * null or blank input, checked through CheckFunction.IsNullOrEmpty, and "参数溢出" for a code their
 * switch does not know. AutoNewStrID issues date-prefixed sequential IDs from the counter table
 * BS_CreateNewID under a process-wide lock. ExportExcelFromGridView writes a rendered GridView to
 * the response as a download.
 */
using System;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace Galsalor.App_Code
{
    public class AutoTransfer
    {
        private ClassDatabase db = new ClassDatabase();
        private CheckFunction cf = new CheckFunction();
        /// <summary>
        /// 审核状态转换
        /// </summary>
        /// <param name="str"></param>
        public string TranMapSubState(string str)
        {
            // The result stays at the error text when str is null or blank. Codes are
            // case-sensitive, so "y" gives "参数溢出".
            string TranState = "参数错误";
            if (!cf.IsNullOrEmpty(str))
            {
                switch (str)
                {
                    case "Y":
                        TranState = "已核准";
                        break;
                    case "N":
                        TranState = "未审核";
                        break;
                    case "E":
                        TranState = "审核不过";
                        break;
                    case "D":
                        TranState = "已删除";
                        break;
                    default:
                        TranState = "参数溢出";
                        break;
                }
            }

            return TranState;
        }

        /// <summary>
        /// 绑定状态的选项
        /// </summary>
        /// <param name="ddl"></param>
        public void DDLForState(DropDownList ddl)
        {
            // The list is cleared first so that binding again on a postback does not duplicate
            // items. The values match the codes TranMapSubState accepts; only the text for D
            // differs ("删除" here, "已删除" there).
            ddl.Items.Clear();
            ddl.Items.Add(new ListItem("已核准", "Y"));
            ddl.Items.Add(new ListItem("未审核", "N"));
            ddl.Items.Add(new ListItem("审核不过", "E"));
            ddl.Items.Add(new ListItem("删除", "D"));
        }

        /// <summary>
        /// 性别转换
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string TranSex(string str)
        {
            // Example: "1" gives "男", "3" gives "参数溢出", and " " gives "参数错误" because blank input
            // skips the switch.
            string TranSex = "参数错误";
            if (!cf.IsNullOrEmpty(str))
            {
                switch (str)
                {
                    case "0":
                        TranSex = "女";
                        break;
                    case "1":
                        TranSex = "男";
                        break;
                    case "2":
                        TranSex = "保密/不限";
                        break;
                    default:
                        TranSex = "参数溢出";
                        break;
                }
            }
            return TranSex;
        }
        /// <summary>
        /// 性别转换
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public int TranSexID(string str)
        {
            // This is the reverse of TranSex. Unlike TranSex, unknown, null or blank text all map
            // to 2 rather than to an error, so the result is always one of the codes 0 to 2 that
            // TranSex accepts.
            int TranSex = 2;
            if (!cf.IsNullOrEmpty(str))
            {
                switch (str)
                {
                    case "女":
                        TranSex = 0;
                        break;
                    case "男":
                        TranSex = 1;
                        break;
                    default:
                        TranSex = 2;
                        break;
                }
            }
            return TranSex;
        }
        /// <summary>
        /// 报名方式转换
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string TranSignType(string str)
        {
            // Uses the same 0 to 2 scheme and the same two error texts as TranSex.
            string signType = "参数错误";
            if (!cf.IsNullOrEmpty(str))
            {
                switch (str)
                {
                    case "0":
                        signType = "网上报名";
                        break;
                    case "1":
                        signType = "线下报名";
                        break;
                    case "2":
                        signType = "不限";
                        break;
                    default:
                        signType = "参数溢出";
                        break;
                }
            }
            return signType;
        }

        /// <summary>
        /// 报名时间转换
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string TranEnroll(string str)
        {
            // Only "0" and "1" are valid here; "2" gives "参数溢出".
            string enrollType = "参数错误";
            if (!cf.IsNullOrEmpty(str))
            {
                switch (str)
                {
                    case "0":
                        enrollType = "按时间";
                        break;
                    case "1":
                        enrollType = "老师甄选";
                        break;
                    default:
                        enrollType = "参数溢出";
                        break;
                }
            }
            return enrollType;
        }

        /// <summary>
        /// 考核类型转换
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string TranEndType(string str)
        {
            // Letter codes C and R are case-sensitive, like the status codes.
            string endType = "参数错误";
            if (!cf.IsNullOrEmpty(str))
            {
                switch (str)
                {
                    case "C":
                        endType = "学分";
                        break;
                    case "R":
                        endType = "等级";
                        break;
                    default:
                        endType = "参数溢出";
                        break;
                }
            }
            return endType;
        }


        /// <summary>
        /// The lock is static, so one lock covers every AutoTransfer instance in the application
        /// domain and two requests cannot interleave the read and the update of the counter.
        /// </summary>
        private static readonly object NewIDLock = new object();

        /// <summary>
        /// 自动生成编号
        /// </summary>
        /// <returns></returns>
        public string AutoNewStrID()
        {
            lock (NewIDLock)//读取并更新编号须一次完成，同时请求不得取到同一编号
            {
                // The date is taken ten minutes in the past. IDs issued in the first ten minutes
                // after midnight therefore still carry the previous day's date and continue that
                // day's sequence.
                string TodayDate = string.Format("{0:yyyyMMdd}", DateTime.Now.AddMinutes(-10));//今日字符串
                string strSql = " select StrDate,IntDate from BS_CreateNewID ";
                int tempMaxID = 0;
                string ResultValue = "00000000";
                SqlDataReader sdr = db.ExcuteReader(strSql);
                // If the table has several rows, only the last row read decides tempMaxID. With no
                // rows it stays 0, which yields an ID ending in 00000000 and stores IntDate 0.
                while (sdr.Read())
                {
                    if (sdr[0].ToString() == TodayDate)
                    {
                        tempMaxID = int.Parse(sdr[1].ToString()) + 1;//今天有运行过
                    }
                    else
                    {
                        // A different stored date means a new day, so the sequence restarts at 1.
                        tempMaxID = 1;
                    }
                }
                sdr.Close();
                ResultValue = ResultValue + tempMaxID.ToString();
                // Padding and then keeping the last 8 characters zero-fills the counter. For
                // counter 42, "00000000"+"42" becomes "0000000042", the last eight are "00000042",
                // and the ID is yyyyMMdd followed by 00000042, 16 characters in all. Counters
                // above 99999999 lose their leading digits.
                ResultValue = TodayDate + ResultValue.Substring(ResultValue.Length - 8, 8);//格式化
                // Only the first ID of a day also stores the new date; later calls just advance
                // the counter. Neither update has a WHERE clause, so each applies to every row of
                // the table.
                if (tempMaxID == 1)
                {
                    db.ExcuteCommandSql("update BS_CreateNewID set StrDate='" + TodayDate + "' , IntDate =" + tempMaxID + ", CurValue='" + ResultValue + "' ");
                }
                else
                {
                    db.ExcuteCommandSql("update BS_CreateNewID set IntDate =" + tempMaxID + ", CurValue='" + ResultValue + "' ");
                }
                return ResultValue;
            }
        }



        /// <summary>
        /// 把GridView内容转换到excel中。
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="ToExcelGrid">转换的GirdView表格名称</param>
        public void ExportExcelFromGridView(string filename, GridView ToExcelGrid)
        {
            // Clearing and buffering make sure only the rendered grid reaches the client. The
            // headers mark the output as an Excel attachment, and the file name is URL-encoded so
            // non-ASCII names survive in the header.
            HttpContext.Current.Response.Clear();
            HttpContext.Current.Response.Buffer = true;
            HttpContext.Current.Response.Charset = "UTF-8"; //设置字符集
            HttpContext.Current.Response.AppendHeader("Content-Disposition", "attachment;filename=" + System.Web.HttpUtility.UrlEncode(filename));//设置头
            HttpContext.Current.Response.ContentEncoding = System.Text.Encoding.UTF8;//设置编码
            HttpContext.Current.Response.ContentType = "application/ms-excel";//设置输出文件类型为excel文件.
            ToExcelGrid.Page.EnableViewState = false;

            System.IO.StringWriter sw = new System.IO.StringWriter(new System.Globalization.CultureInfo("ZH-CN", true));
            HtmlTextWriter hw = new HtmlTextWriter(sw);
            // The grid is rendered as HTML markup, not a binary workbook; Excel opens it because
            // of the ms-excel content type. The calling page must override
            // VerifyRenderingInServerForm, or ASP.NET rejects rendering the grid outside its form.
            ToExcelGrid.RenderControl(hw);//GridView.RenderControl    
            HttpContext.Current.Response.Write(sw.ToString());
            // Response.End stops the page so nothing is appended after the grid. It does this by
            // raising ThreadAbortException, which a surrounding catch-all would intercept.
            HttpContext.Current.Response.End();
        }
    }
}
