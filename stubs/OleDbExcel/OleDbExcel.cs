// Stand-in for the Jet/ACE OLE DB Excel provider (System.Data.OleDb), which Mono does not implement.
// Only what ExcelUpload calls: OleDbConnection(string), Open, Close, GetOleDbSchemaTable (the sheet
// names, as "Sheet1$"), OleDbDataAdapter("select * from [Sheet1$]", connectionString) and Fill(DataSet),
// first row as column headers. The sheets are read by the NuGet package ExcelDataReader.
// Compiled into the site; it wins over Mono's assembly (CS0436).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using ExcelDataReader;

namespace System.Data.OleDb
{
    /// <summary>
    /// Reads workbooks with ExcelDataReader in place of the OLE DB provider. The connection and the
    /// adapter each take the file path from Data Source in the connection string, and both go
    /// through Read, which loads every sheet of the file.
    /// </summary>
    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    }

    public class OleDbConnection
    {
        private string dataSource;

        public OleDbConnection(string connectionString)
        {
            dataSource = Regex.Match(connectionString, "Data Source=([^;]*)").Groups[1].Value;
        }

        public void Open()
        {
            if (!File.Exists(dataSource)) throw new FileNotFoundException(dataSource);
        }

        public void Close()
        {
        }

        /// <summary>
        /// The schema Guid and the restrictions are ignored here, unlike OLE DB, which filters by
        /// them; every sheet comes back as a TABLE row.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("TABLE_CATALOG");
            dt.Columns.Add("TABLE_SCHEMA");
            dt.Columns.Add("TABLE_NAME");
            dt.Columns.Add("TABLE_TYPE");
            foreach (DataTable sheet in Read(dataSource, false).Tables)
            {
                dt.Rows.Add(null, null, sheet.TableName + "$", "TABLE");
            }
            return dt;
        }

        internal static DataSet Read(string path, bool withRows)
        {
            DataSet ds = new DataSet();
            using (FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(fs))
            {
                do
                {
                    DataTable dt = new DataTable(reader.Name);
                    bool header = true;
                    while (withRows && reader.Read())
                    {
                        if (header)
                        {
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                string name = Convert.ToString(reader.GetValue(i));
                                dt.Columns.Add(name == "" || dt.Columns.Contains(name) ? "F" + (i + 1) : name);
                            }
                            header = false;
                            continue;
                        }
                        object[] row = new object[dt.Columns.Count];
                        for (int i = 0; i < row.Length && i < reader.FieldCount; i++)
                        {
                            row[i] = reader.GetValue(i) ?? DBNull.Value;
                        }
                        dt.Rows.Add(row);
                    }
                    ds.Tables.Add(dt);
                } while (reader.NextResult());
            }
            return ds;
        }
    }

    public class OleDbDataAdapter
    {
        private string sheet;
        private string dataSource;

        public OleDbDataAdapter(string selectCommandText, string selectConnectionString)
        {
            sheet = Regex.Match(selectCommandText, @"\[(.*)\$\]").Groups[1].Value;
            dataSource = Regex.Match(selectConnectionString, "Data Source=([^;]*)").Groups[1].Value;
        }

        public int Fill(DataSet dataSet)
        {
            DataTable dt = OleDbConnection.Read(dataSource, true).Tables[sheet];
            dt.DataSet.Tables.Remove(dt);
            dataSet.Tables.Add(dt);
            return dt.Rows.Count;
        }
    }
}
