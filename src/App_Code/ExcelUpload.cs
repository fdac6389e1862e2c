/*
 * Turns an uploaded Excel file into a DataSet. Upload saves the posted file under ~/upload/ and
 * returns its extension or an error text. ExcelSheetName lists the workbook's tables through the
 * OLE DB schema, and ExcelDataSource reads the first listed one and drops blank rows.
 * GetDataSetFromExcel runs these in that order and uses msg both as the error message for its
 * caller and as the file type that picks the Jet provider for .xls or the ACE provider for .xlsx.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Collections;

namespace Galsalor.App_Code
{
    public class ExcelUpload
    {
        private CheckFunction cf = new CheckFunction();
        /// <summary>
        /// 获取Excel数据
        /// </summary>
        /// <param name="fuExcel">FileUpload对象</param>
        /// <param name="msg">返回的错误</param>
        /// <returns></returns>
        public DataSet GetDataSetFromExcel(System.Web.UI.WebControls.FileUpload fuExcel, out string msg)
        {
            DataSet ds = new DataSet();
            // Upload returns the bare extension only on success, so any other text means failure.
            // In that case the caller receives the text in msg and gets a null DataSet.
            msg = Upload(fuExcel);
            //判断文件类型是否正确
            if (msg != ".xls" && msg != ".xlsx")
            {
                ds = null;//文件格式有误
            }
            else
            {
                // The path is rebuilt from the same folder and FileName that Upload passed to
                // SaveAs, so the two must stay in step. If the schema lists no tables,
                // sheetNames[0] throws.
                string fileName = fuExcel.FileName;
                string excelPath = System.Web.HttpContext.Current.Server.MapPath("~/upload/") + fileName;
                //获取第一张excel工作表的sheetname
                ArrayList sheetNames = this.ExcelSheetName(excelPath, msg);
                //获取sheet中数据源
                ds = this.ExcelDataSource(excelPath, sheetNames[0].ToString(), msg);
            }
            return ds;
        }
        /// <summary>
        /// Excel文件上传并返回文件类型
        /// </summary>
        /// <param name="myFileUpload">FileUpload服务器控件的Id</param>
        /// <returns></returns>
        private string Upload(System.Web.UI.WebControls.FileUpload myFileUpload)
        {
            bool filexsl = false;
            string[] filetype = { ".xls", ".xlsx" };//上传文件类型字符串数组
            string msg = "";
            string filePath = System.Web.HttpContext.Current.Request.MapPath("~/upload/");//默认路径
            if (myFileUpload.HasFile) //验证文件是否存在  
            {   //检测是否符合文件类型
                // The extension is lower-cased before the comparison, so ".XLS" is accepted.
                string FileClass = System.IO.Path.GetExtension(myFileUpload.FileName).ToLower();
                for (int i = 0; i < filetype.Length; i++)
                {
                    if (FileClass == filetype[i])
                    {
                        filexsl = true;
                        msg = filetype[i];
                    }
                }
                if (filexsl) //符合文件类型  
                {
                    //限制文件大小50byte-1m
                    int FileLen = myFileUpload.PostedFile.ContentLength;
                    // Files of 50 bytes or fewer are treated as empty, and files of 1048576 bytes
                    // or more are refused, so accepted files are 51 to 1048575 bytes.
                    if (FileLen <= 50)
                    {
                        msg = "上传的文件没有资料";
                    }
                    else if (FileLen >= 1048576)
                    {
                        msg = "上传的文件超过1M";
                    }
                    else
                    {
                        try//保存文件 
                        {
                            myFileUpload.SaveAs(filePath + myFileUpload.FileName);
                        }
                        catch (Exception ex)//文件保存出错  
                        {
                            // A save error is appended to the extension, so msg no longer equals
                            // ".xls" or ".xlsx" and the caller treats the upload as failed.
                            msg = msg + ex.Message;
                        }
                    }
                }
                else//文件类型不符，返回文件名  
                {
                    msg = "不允许上传其他类型的文件：" + myFileUpload.PostedFile.FileName;
                }
            }
            else //文件不存在
            {
                msg = "请选择要上传的Excel文件";
            }

            return msg;
        }

        /// <summary>
        /// 读取Excel中数据源
        /// </summary>
        /// <param name="filepath">存储的路径</param>
        /// <param name="sheetname">表名</param>
        /// <returns>返回存储表中数据源的DataSet</returns>
        protected DataSet ExcelDataSource(string filepath, string sheetname, string filetype)
        {
            string strConn;
            //判断扩展名
            if (filetype == ".xls")
            {
                // Jet 4.0 reads the older .xls format. Any other type, including .xlsx, goes to
                // the ACE 12.0 provider, which must be installed on the server.
                strConn = "Provider=Microsoft.Jet.OLEDB.4.0;" + //office 2003版本
                           "Data Source=" + filepath + ";" +
                           "Extended Properties=Excel 8.0;";
            }
            else
            {
                strConn = "Provider=Microsoft.ACE.OLEDB.12.0;" +
                            "Data Source=" + filepath + ";" +
                            "Extended Properties=Excel 12.0;";
            }

            OleDbConnection objConn = new OleDbConnection(strConn);
            // The adapter is built from the connection string, so Fill opens and closes its own
            // connection. The brackets let the sheet name contain spaces.
            OleDbDataAdapter dapExcel = new OleDbDataAdapter("select * from [" + sheetname + "]", strConn);
            DataSet ds = new DataSet();
            dapExcel.Fill(ds);
            objConn.Close();
            // Only the first table is kept. Clearing the collection detaches it, because a
            // DataTable can belong to only one DataSet and Add would otherwise throw.
            DataTable dtResult = ds.Tables[0];
            RemoveEmptyRow(dtResult);
            ds.Tables.Clear();
            ds.Tables.Add(dtResult);
            return ds;
        }

        /// <summary>
        /// 移除数据集中全为空的数据行
        /// </summary>
        /// <param name="dt">DataTable一条数据的集合</param>
        protected void RemoveEmptyRow(DataTable dt)
        {
            // Rows are collected first and removed afterwards, because removing rows while
            // indexing through dt.Rows would shift later rows and skip some.
            List<DataRow> listDel = new List<DataRow>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                bool blFlag = true;
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    // A row counts as empty only when every cell's trimmed text is empty; DBNull
                    // cells print as empty text.
                    if (!string.IsNullOrEmpty(dt.Rows[i][j].ToString().Trim()))
                    {
                        blFlag = false;
                    }
                }
                if (blFlag)
                {
                    listDel.Add(dt.Rows[i]);
                }
            }
            for (int i = 0; i < listDel.Count; i++)
            {
                dt.Rows.Remove(listDel[i]);
            }
        }
        /// <summary>
        /// 读取excel数据工作表名称
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        protected ArrayList ExcelSheetName(string filepath, string filetype)
        {
            ArrayList Arraytablename = new ArrayList();
            string strConn;
            //判断扩展名
            if (filetype == ".xls")
            {
                strConn = "Provider=Microsoft.Jet.OLEDB.4.0;" + //office 2003版本
                   "Data Source=" + filepath + ";" +
                   "Extended Properties=Excel 8.0;";
            }
            else
            {
                strConn = "Provider=Microsoft.ACE.OLEDB.12.0;" +
                    "Data Source=" + filepath + ";" +
                    "Extended Properties=Excel 12.0;";
            }

            OleDbConnection objConn = new OleDbConnection(strConn);
            DataTable schemaTable;
            try
            {
                objConn.Open();//打开数据连接
                // Only TABLE entries are kept. Their order is decided by the provider, so the
                // first entry is not guaranteed to be the first sheet in the workbook.
                schemaTable = objConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });//Tables、Procedures...,枚举查看有所有名称的集合
            }
            finally
            {
                // Closing in finally releases the file even when opening fails. Because a failure
                // rethrows, schemaTable is only read once it has been assigned.
                objConn.Close();
            }
            foreach (DataRow d in schemaTable.Rows)
            {
                // Column 2 of an OLE DB Tables schema row is TABLE_NAME.
                Arraytablename.Add(d[2]);
            }
            return Arraytablename;
        }
    }
}
