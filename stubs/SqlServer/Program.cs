// STAND-IN FOR MICROSOFT SQL SERVER — not the real thing.
//
// SQL Server cannot be had on this machine, so this small console program takes its place
// for the site: it listens on 127.0.0.1, speaks the part of the TDS protocol (7.4, no
// encryption) that System.Data.SqlClient uses — PRELOGIN, LOGIN7, SQL batches, RPC
// sp_executesql with parameters, result sets, row counts, errors, ATTENTION, simple
// transactions — and hands the statements on to SQLite (NuGet Microsoft.Data.Sqlite),
// translating the T-SQL the site sends (TOP n, ISNULL, GETDATE(), CONVERT, LEFT, '+' on
// strings, N'..', [names]...). Text comes back as NVARCHAR, so Chinese text survives.
//
// Usage: SqlServer [port=1433] [dbfile=Galsalor.db] [schemafile=web/App_Data/Galsalor.sql]
// When dbfile is missing or empty, it is created by running schemafile (T-SQL DDL and seed
// rows, statements separated by ';' and/or GO lines). Set SQLSTUB_LOG=1 to log statements;
// 'SqlServer --translate < file.sql' prints the SQLite form of T-SQL statements.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            if (args.Length > 0 && args[0] == "--translate")
            {   // debugging aid: print the SQLite form of the T-SQL read from standard input
                foreach (var toks in TSql.Split(TSql.Tokenize(Console.In.ReadToEnd())))
                    try { var st = TSql.Translate(toks, _ => false); Console.WriteLine(st.Sql + ";"); st.After.ForEach(x => Console.WriteLine(x + ";")); }
                    catch (Exception ex) { Console.WriteLine("-- error: " + ex); }
                return 0;
            }
            int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
            string db = Path.GetFullPath(args.Length > 1 ? args[1] : "Galsalor.db");
            string schema = args.Length > 2 ? args[2] : "web/App_Data/Galsalor.sql";

            if (!File.Exists(db) || new FileInfo(db).Length == 0)
            {
                if (!CreateDatabase(db, schema)) return 1;
            }
            using (var e = new Engine(db)) Engine.RefreshSchema(e);

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, database {db}");
            int next = 51;
            while (true)
            {
                var c = listener.AcceptTcpClient();
                c.NoDelay = true;
                var s = new TdsSession(c, db, Interlocked.Increment(ref next));
                new Thread(s.Run) { IsBackground = true }.Start();
            }
        }

        /// <summary>Creates the database from the T-SQL schema script; reports statements that fail.</summary>
        static bool CreateDatabase(string db, string schema)
        {
            if (File.Exists(db)) File.Delete(db);
            if (!File.Exists(schema))
            {
                Console.Error.WriteLine($"schema file {schema} not found: starting with an empty database");
                using (new Engine(db)) { }
                return true;
            }
            string text = File.ReadAllText(schema);
            var batches = Regex.Split(text, @"^\s*GO\s*;?\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            int ok = 0, failed = 0;
            using (var e = new Engine(db))
            {
                e.LogErrors = false;
                e.Exec("BEGIN");
                foreach (var batch in batches)
                {
                    foreach (var toks in TSql.Split(TSql.Tokenize(batch)))
                    {
                        string tsql = string.Concat(toks.ConvertAll(t => t.Emit()));
                        var results = e.Run(tsql, null, out string error);
                        if (error == null) ok++;
                        else { failed++; Console.Error.WriteLine($"schema: statement failed: {error}\n    {Short(tsql)}"); }
                    }
                }
                e.Exec("COMMIT");
            }
            Console.WriteLine($"database {db} created from {schema}: {ok} statements ran, {failed} failed");
            return true;
        }

        static string Short(string s) { s = Regex.Replace(s.Trim(), @"\s+", " "); return s.Length > 300 ? s.Substring(0, 300) + "..." : s; }
    }
}
