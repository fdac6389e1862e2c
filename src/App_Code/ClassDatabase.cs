/*
 * Wraps SQL Server access around one connection and one command per instance, both held in public
 * fields and reused across calls. Every query method opens the connection through SqlConnOpen.
 * SqlDataTable, IsExistInTable, GetArrayListFromSql and the two ExcuteCommandSql overloads close
 * it before returning, while ExcuteReader leaves it open for the returned reader, and closing that
 * reader does not close the connection. The binding methods build on SqlDataTable to fill
 * DropDownList and CheckBoxList controls. The connection string is read once, from the ConnKey app
 * setting, when the class is first used; if that setting is absent, the static initializer throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using System.Data;

using System.Web.UI.WebControls;
using System.Collections;
using System.Configuration;

namespace Galsalor.App_Code
{
    public class ClassDatabase
    {
        /// <summary>
        /// 临时连接 在方法中启动时创建 退出方法时close
        /// </summary>
        public SqlConnection SqlConn;
        /// <summary>
        /// SqlCommand对象
        /// </summary>
        public SqlCommand SqlComm;
        /// <summary>
        /// 设置连接数据库的提供程序字符串
        /// </summary>
        public static string ConnKeyStr = ConfigurationManager.AppSettings["ConnKey"].ToString();
        /// <summary>
        /// 方法：初始化并打开数据库连接
        /// </summary>
        public void SqlConnOpen()
        {
            // The connection is created on first use and reopened on later calls after a previous
            // method has closed it. A failed Open is rethrown with a fixed message in place of the
            // provider's error.
            if (SqlConn == null)
            {
                SqlConn = new SqlConnection(ConnKeyStr);
                if (SqlConn.State != ConnectionState.Open)//如果链接状态不是打开的话 打开链接
                {
                    try
                    {
                        SqlConn.Open();
                    }
                    catch//捕获链接异常
                    {
                        throw new Exception("打开数据库失败！");
                    }
                }
            }
            else
            {
                if (SqlConn.State != ConnectionState.Open)//如果链接状态不是打开的话 打开链接
                {
                    try
                    {
                        SqlConn.Open();
                    }
                    catch//捕获链接异常
                    {
                        throw new Exception("打开数据库失败！");
                    }
                }
            }
        }

        /// <summary>
        /// 方法：关闭数据库连接
        /// </summary>
        public void SqlConnClose()
        {
            // SqlConnOpen must have run at least once first; while SqlConn is still null, this
            // line throws NullReferenceException.
            if (SqlConn.State != ConnectionState.Closed)//关闭连接
            {
                SqlConn.Close();
            }
        }

        /// <summary>
        /// 查询结果集是一张表
        /// </summary>
        /// <param name="Sql"></param>
        /// <returns></returns>
        public DataTable SqlDataTable(string Sql)
        {
            DataTable FNResult = new DataTable();
            SqlConnOpen();
            // Fill runs on the already open connection and leaves it open. The finally block
            // closes it even when the query fails, and the exception still propagates.
            SqlDataAdapter daTemp = new SqlDataAdapter(Sql, SqlConn);
            try
            {
                daTemp.Fill(FNResult);
            }
            finally
            {
                SqlConnClose();
            }
            return FNResult;
        }

        /// <summary>
        /// 方法：对数据库进行增加、修改、和删除操作
        /// </summary>
        /// <param name="Sql"></param>
        public void ExcuteCommandSql(string Sql)
        {

            // This reopens the shared connection and replaces SqlComm. On failure, callers get a
            // plain Exception that carries only the original message.
            SqlConnOpen();
            SqlComm = new SqlCommand(Sql, SqlConn);
            try
            {
                SqlComm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                SqlComm.Dispose();
                SqlConnClose();
            }
        }

        /// <summary>
        /// 方法：带参数对数据库进行增加、修改、和删除操作
        /// </summary>
        /// <param name="Sql"></param>
        /// <param name="Params"></param>
        public void ExcuteCommandSql(string Sql, params SqlParameter[] Params)
        {

            // Calling with no parameters gives an empty array, and an explicit null skips
            // AddRange.
            SqlConnOpen();
            SqlComm = new SqlCommand(Sql, SqlConn);
            if (Params != null)
            {
                SqlComm.Parameters.AddRange(Params);
            }
            try
            {
                SqlComm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                SqlComm.Dispose();
                SqlConnClose();
            }
        }

        /// <summary>
        /// 把sql查询的结果集转换到ArrayList中
        /// </summary>
        /// <param name="Sql"></param>
        /// <returns></returns>
        public ArrayList GetArrayListFromSql(string Sql)
        {
            ArrayList ResultArray = new ArrayList();
            // The connection is opened here and again inside ExcuteReader, which finds it open and
            // reuses it. Only the first column of each row is collected as a string, with DBNull
            // becoming empty, and the finally block closes the connection the reader used.
            SqlConnOpen();
            try
            {
                SqlDataReader sdrTemp = this.ExcuteReader(Sql);
                while (sdrTemp.Read())
                {
                    ResultArray.Add(sdrTemp[0].ToString());
                }
                sdrTemp.Close();
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            finally
            {
                SqlConnClose();
            }
            return ResultArray;
        }

        /// <summary>
        /// 绑定DropDownList选项值
        /// </summary>
        /// <param name="DDL"></param>
        /// <param name="All"></param>
        /// <param name="Table"></param>
        /// <param name="FieldValue"></param>
        /// <param name="FieldText"></param>
        /// <param name="Where"></param>
        /// <param name="OrderBy"></param>
        public void BindDDLList(DropDownList DDL, string All, string Table, string FieldValue, string FieldText, string Where, string OrderBy)
        {
            DDL.Items.Clear();
            // Clauses are joined without checks, so Where and OrderBy must both be non-empty. An
            // empty Where produces "where  order by", which SQL Server rejects.
            string Sql = "select " + FieldValue + "," + FieldText + " from " + Table + " where " + Where + " order by " + OrderBy;
            DataTable dtTemp = SqlDataTable(Sql);
            DDL.DataSource = dtTemp;
            DDL.DataTextField = FieldText;
            DDL.DataValueField = FieldValue;
            DDL.DataBind();
            // The ALL item is added after DataBind, so it comes last, with "ALL" as both its text
            // and value. Any other value of All adds nothing.
            if (All == "ALL")
            {
                DDL.Items.Add("ALL");
            }
        }

        /// <summary>
        /// 通过Sql绑定
        /// </summary>
        /// <param name="DDL"></param>
        /// <param name="All"></param>
        /// <param name="FieldValue"></param>
        /// <param name="FieldText"></param>
        /// <param name="Sql"></param>
        public void BindDDLBySql(DropDownList DDL, string All, string FieldValue, string FieldText, string Sql)
        {
            // Works like BindDDLList but takes a complete query; FieldValue and FieldText must
            // name columns that the query returns.
            DDL.Items.Clear();
            DataTable dtTemp = SqlDataTable(Sql);
            DDL.DataSource = dtTemp;
            DDL.DataValueField = FieldValue;
            DDL.DataTextField = FieldText;
            DDL.DataBind();
            if (All == "ALL")
            {
                DDL.Items.Add("ALL");
            }
        }

        public void BindCheckBoxListBySql(CheckBoxList CBL, string FieldValue, string FieldText, string Sql)
        {
            CBL.Items.Clear();
            DataTable dtTemp = SqlDataTable(Sql);
            CBL.DataSource = dtTemp;
            CBL.DataValueField = FieldValue;
            CBL.DataTextField = FieldText;
            CBL.DataBind();
        }


        public void BindCheckBoxListBySqlForList(System.Collections.Generic.List<CheckBoxList> CBLS, string FieldValue, string FieldText, string Sql)
        {
            // The query runs once and the same DataTable is bound to every list, so all lists
            // receive identical items.
            DataTable dtTemp = SqlDataTable(Sql);
            foreach (CheckBoxList cbl in CBLS)
            {
                cbl.Items.Clear();
                cbl.DataSource = dtTemp;
                cbl.DataValueField = FieldValue;
                cbl.DataTextField = FieldText;
                cbl.DataBind();
            }
        }

        /// <summary>
        /// 以SqlDataReader形式返回数据集
        /// </summary>
        /// <param name="Sql"></param>
        /// <returns></returns>
        public SqlDataReader ExcuteReader(string Sql)
        {
            SqlDataReader sdrTemp = null;
            SqlConnOpen();
            // The command is disposed before the reader is returned. The connection stays open
            // until SqlConnClose runs in a later call. On failure, the connection is closed before
            // the message is rethrown.
            SqlComm = new SqlCommand(Sql, SqlConn);
            try
            {
                sdrTemp = SqlComm.ExecuteReader();
            }
            catch (Exception e)
            {
                SqlConnClose();
                throw new Exception(e.Message);
            }
            SqlComm.Dispose();
            return sdrTemp;
        }

        /// <summary>
        /// 判断某条数据是否存在表中
        /// </summary>
        /// <param name="Sql"></param>
        /// <returns></returns>
        public bool IsExistInTable(string Sql)
        {
            DataTable FNResult = new DataTable();
            SqlConnOpen();
            SqlDataAdapter daTemp = new SqlDataAdapter(Sql, SqlConn);
            try
            {
                daTemp.Fill(FNResult);
            }
            finally
            {
                SqlConnClose();
            }
            // Any returned row means true, whatever its content; a query that returns zero rows,
            // such as one for an unknown UserID, gives false.
            if (FNResult.Rows.Count < 1)
            {
                return false;
            }
            return true;
        }
    }
}
