// Part of the SQL Server stand-in (see Program.cs): runs translated statements on SQLite
// and shapes their results the way SQL Server would type them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStandIn
{
    enum ColumnType { Int1, Int2, Int4, Int8, Bit, Float, Decimal, DateTime, NVarChar, NVarCharMax, VarBinaryMax }

    sealed class Column { public string Name = ""; public ColumnType Type; public byte Prec = 18, Scale; }

    sealed class Result
    {
        public List<Column> Columns;     // null: no result set
        public List<object[]> Rows;      // values already converted to the column's type
        public long Count = -1;          // rows affected or returned; -1: no count
        public byte CurCmd;              // TDS CurCmd of the DONE token
    }

    sealed class Engine : IDisposable
    {
        public static readonly object Lock = new object();
        static readonly Dictionary<string, bool> TextCols = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        public static bool Verbose = Environment.GetEnvironmentVariable("SQLSTUB_LOG") == "1";
        public bool LogErrors = true;

        readonly SqliteConnection conn;
        sqlite3 Db => conn.Handle;

        public Engine(string path)
        {
            conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
            conn.Open();
            Register(conn);
            Exec("PRAGMA busy_timeout=15000");
            Exec("PRAGMA journal_mode=WAL");
        }

        public void Dispose() { try { if (!InAutocommit()) Exec("ROLLBACK"); } catch { } conn.Dispose(); }

        public void Interrupt() => raw.sqlite3_interrupt(Db);

        public bool InAutocommit() => raw.sqlite3_get_autocommit(Db) != 0;

        public void Exec(string sql)
        {
            if (raw.sqlite3_exec(Db, sql) != raw.SQLITE_OK) throw new SqlError(raw.sqlite3_errmsg(Db).utf8_to_string());
        }

        public static void RefreshSchema(Engine e)
        {
            var map = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            var tables = e.Query("SELECT name FROM sqlite_master WHERE type='table'", null).Rows.Select(r => (string)r[0]).ToList();
            foreach (var t in tables)
                foreach (var r in e.Query("PRAGMA table_info(\"" + t.Replace("\"", "\"\"") + "\")", null).Rows)
                {
                    string col = (string)r[1], type = ((string)r[2] ?? "").ToLowerInvariant();
                    bool text = (type.Contains("char") || type.Contains("text") || type == "xml" || type == "sysname") && !type.Contains("date");
                    map[col] = map.TryGetValue(col, out var old) ? old && text : text;
                }
            lock (TextCols) { TextCols.Clear(); foreach (var kv in map) TextCols[kv.Key] = kv.Value; }
        }

        static bool IsTextColumn(string name) { lock (TextCols) return TextCols.TryGetValue(name, out var b) && b; }

        /// <summary>Runs a T-SQL batch; yields one result per statement; an error ends the batch.</summary>
        public List<Result> Run(string tsql, Dictionary<string, object> pars, out string error)
        {
            error = null;
            var results = new List<Result>();
            // Every Run call, on any Engine and so from any connection, holds this one static
            // lock. Batches therefore run strictly one at a time here, whereas SQL Server runs
            // sessions concurrently.
            lock (Lock)
            {
                try
                {
                    var stmts = TSql.Split(TSql.Tokenize(tsql));
                    // Any failing statement ends the whole batch here, because the catch lies
                    // outside this loop. In SQL Server many errors, such as a primary key
                    // violation, end only that statement, and the batch goes on with the next one.
                    foreach (var toks in stmts)
                    {
                        var st = TSql.Translate(toks, IsTextColumn);
                        if (Verbose) Console.WriteLine("[sql] " + st.Sql.Replace("\n", " "));
                        if (st.Sql.Length == 0) { results.Add(new Result()); continue; }
                        results.Add(Query(st.Sql, pars, st.Verb));
                        foreach (var a in st.After) Query(a, null);
                        if (st.Ddl) RefreshSchema(this);
                    }
                }
                catch (SqlError ex) { error = ex.Message; }
                catch (Exception ex) { error = ex.Message; Console.Error.WriteLine("[internal error] " + ex); }
            }
            if (error != null && LogErrors) Console.Error.WriteLine("[sql error] " + error + "\n    in: " + tsql.Trim().Replace("\n", " "));
            return results;
        }

        /// <summary>Prepares and runs one SQLite statement (and any statements left in its tail).</summary>
        public Result Query(string sql, Dictionary<string, object> pars, string verb = "")
        {
            Result res = null;
            string rest = sql;
            while (!string.IsNullOrWhiteSpace(rest))
            {
                if (raw.sqlite3_prepare_v2(Db, rest, out sqlite3_stmt stmt, out string tail) != raw.SQLITE_OK)
                    throw new SqlError(raw.sqlite3_errmsg(Db).utf8_to_string());
                rest = tail;
                if (stmt == null || stmt.IsInvalid) break;
                using (stmt)
                {
                    Bind(stmt, pars);
                    int ncol = raw.sqlite3_column_count(stmt);
                    var rows = new List<object[]>();
                    int rc;
                    while ((rc = raw.sqlite3_step(stmt)) == raw.SQLITE_ROW)
                    {
                        var row = new object[ncol];
                        for (int i = 0; i < ncol; i++) row[i] = Value(stmt, i);
                        rows.Add(row);
                    }
                    if (rc != raw.SQLITE_DONE) throw new SqlError(raw.sqlite3_errmsg(Db).utf8_to_string());
                    if (ncol > 0)
                    {
                        var names = new string[ncol]; var decls = new string[ncol];
                        for (int i = 0; i < ncol; i++) { names[i] = raw.sqlite3_column_name(stmt, i).utf8_to_string(); decls[i] = raw.sqlite3_column_decltype(stmt, i).utf8_to_string(); }
                        res = Shape(names, decls, rows);
                        res.CurCmd = 0xC1; res.Count = rows.Count;
                    }
                    else
                    {
                        res = new Result();
                        switch (verb)
                        {
                            case "insert": res.CurCmd = 0xC3; res.Count = raw.sqlite3_changes(Db); break;
                            case "delete": res.CurCmd = 0xC4; res.Count = raw.sqlite3_changes(Db); break;
                            case "update": res.CurCmd = 0xC5; res.Count = raw.sqlite3_changes(Db); break;
                        }
                    }
                }
            }
            return res ?? new Result();
        }

        static object Value(sqlite3_stmt s, int i)
        {
            switch (raw.sqlite3_column_type(s, i))
            {
                case raw.SQLITE_INTEGER: return raw.sqlite3_column_int64(s, i);
                case raw.SQLITE_FLOAT: return raw.sqlite3_column_double(s, i);
                case raw.SQLITE_TEXT: return raw.sqlite3_column_text(s, i).utf8_to_string();
                case raw.SQLITE_BLOB: return raw.sqlite3_column_blob(s, i).ToArray();
                default: return null;
            }
        }

        static void Bind(sqlite3_stmt s, Dictionary<string, object> pars)
        {
            int n = raw.sqlite3_bind_parameter_count(s);
            for (int i = 1; i <= n; i++)
            {
                string name = raw.sqlite3_bind_parameter_name(s, i).utf8_to_string();
                if (pars == null || name == null || !pars.TryGetValue(name, out var v))
                    throw new SqlError("Must declare the scalar variable \"" + name + "\".");
                switch (v)
                {
                    case null: raw.sqlite3_bind_null(s, i); break;
                    case long l: raw.sqlite3_bind_int64(s, i, l); break;
                    case int l: raw.sqlite3_bind_int64(s, i, l); break;
                    case bool b: raw.sqlite3_bind_int64(s, i, b ? 1 : 0); break;
                    case double d: raw.sqlite3_bind_double(s, i, d); break;
                    case decimal m: if (m == decimal.Truncate(m) && Math.Abs(m) < long.MaxValue) raw.sqlite3_bind_int64(s, i, (long)m); else raw.sqlite3_bind_double(s, i, (double)m); break;
                    case DateTime dt: raw.sqlite3_bind_text(s, i, Dt.Format(dt)); break;
                    case byte[] bytes: raw.sqlite3_bind_blob(s, i, bytes); break;
                    default: raw.sqlite3_bind_text(s, i, Convert.ToString(v, CultureInfo.InvariantCulture)); break;
                }
            }
        }

        // ------------------------------------------------------------ result typing
        static readonly Regex SimpleName = new Regex(@"^[\p{L}_#@][\p{L}\p{N}_#@$]*$");

        static Result Shape(string[] names, string[] decls, List<object[]> rows)
        {
            var cols = new List<Column>();
            for (int i = 0; i < names.Length; i++)
            {
                var c = new Column { Name = decls[i] == null && !SimpleName.IsMatch(names[i] ?? "") ? "" : names[i] ?? "" };
                var vals = rows.Select(r => r[i]).Where(v => v != null).ToList();
                if (decls[i] != null) FromDecl(c, decls[i]); else Infer(c, vals);
                // values that do not fit the declared type: send the column as text
                if (!vals.All(v => TryConvert(v, c, out _)))
                {
                    if (c.Type == ColumnType.Int4 || c.Type == ColumnType.Int2 || c.Type == ColumnType.Int1) { c.Type = ColumnType.Int8; }
                    if (!vals.All(v => TryConvert(v, c, out _))) c.Type = ColumnType.NVarChar;
                }
                if (c.Type == ColumnType.NVarChar && vals.Any(v => (v as string)?.Length > 4000 || v is byte[])) c.Type = ColumnType.NVarCharMax;
                cols.Add(c);
            }
            var outRows = new List<object[]>(rows.Count);
            foreach (var r in rows)
            {
                var o = new object[r.Length];
                for (int i = 0; i < r.Length; i++) o[i] = r[i] == null ? null : TryConvert(r[i], cols[i], out var v) ? v : null;
                outRows.Add(o);
            }
            return new Result { Columns = cols, Rows = outRows };
        }

        static void FromDecl(Column c, string decl)
        {
            string d = decl.ToLowerInvariant().Trim();
            var m = Regex.Match(d, @"^([a-z0-9_ ]+?)\s*(?:\(\s*(-?\d+)\s*(?:,\s*(\d+)\s*)?\))?$");
            string b = m.Success ? m.Groups[1].Value.Trim() : d;
            if (b.EndsWith("_text")) b = b.Substring(0, b.Length - 5);   // date columns, see TSql.CreateTable
            int a1 = m.Success && m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
            int a2 = m.Success && m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0;
            switch (b)
            {
                case "bigint": c.Type = ColumnType.Int8; break;
                case "int": case "integer": c.Type = ColumnType.Int4; break;
                case "smallint": c.Type = ColumnType.Int2; break;
                case "tinyint": c.Type = ColumnType.Int1; break;
                case "bit": c.Type = ColumnType.Bit; break;
                case "float": case "real": case "double": case "double precision": c.Type = ColumnType.Float; break;
                case "decimal": case "numeric": c.Type = ColumnType.Decimal; c.Prec = (byte)(a1 > 0 && a1 <= 38 ? a1 : 18); c.Scale = (byte)Math.Min(a2, c.Prec); break;
                case "money": case "smallmoney": c.Type = ColumnType.Decimal; c.Prec = 19; c.Scale = 4; break;
                case "datetime": case "smalldatetime": case "date": case "datetime2": c.Type = ColumnType.DateTime; break;
                case "binary": case "varbinary": case "image": case "blob": case "timestamp": case "rowversion": c.Type = ColumnType.VarBinaryMax; break;
                case "text": case "ntext": case "xml": c.Type = ColumnType.NVarCharMax; break;
                default: c.Type = a1 < 0 || a1 > 4000 ? ColumnType.NVarCharMax : ColumnType.NVarChar; break;
            }
        }

        static void Infer(Column c, List<object> vals)
        {
            if (vals.Count == 0) { c.Type = ColumnType.NVarChar; return; }
            if (vals.All(v => v is long)) { c.Type = vals.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? ColumnType.Int4 : ColumnType.Int8; return; }
            if (vals.All(v => v is long || v is double)) { c.Type = ColumnType.Float; return; }
            if (vals.All(v => v is string s && Dt.IsNormal(s))) { c.Type = ColumnType.DateTime; return; }
            if (vals.All(v => v is byte[])) { c.Type = ColumnType.VarBinaryMax; return; }
            c.Type = ColumnType.NVarChar;
        }

        static bool TryConvert(object v, Column c, out object r)
        {
            r = null;
            var inv = CultureInfo.InvariantCulture;
            switch (c.Type)
            {
                case ColumnType.Int1: case ColumnType.Int2: case ColumnType.Int4: case ColumnType.Int8:
                    {
                        long l;
                        if (v is long x) l = x;
                        else if (v is double d && d == Math.Floor(d) && Math.Abs(d) < 9e18) l = (long)d;
                        else if (v is string s && long.TryParse(s.Trim(), NumberStyles.Integer, inv, out var p)) l = p;
                        else return false;
                        long min = c.Type == ColumnType.Int1 ? 0 : c.Type == ColumnType.Int2 ? short.MinValue : c.Type == ColumnType.Int4 ? int.MinValue : long.MinValue;
                        long max = c.Type == ColumnType.Int1 ? 255 : c.Type == ColumnType.Int2 ? short.MaxValue : c.Type == ColumnType.Int4 ? int.MaxValue : long.MaxValue;
                        if (l < min || l > max) return false;
                        r = l; return true;
                    }
                case ColumnType.Bit:
                    if (v is long bl) { r = bl != 0; return true; }
                    if (v is double bd) { r = bd != 0; return true; }
                    if (v is string bs) { bs = bs.Trim().ToLowerInvariant(); if (bs == "1" || bs == "true") { r = true; return true; } if (bs == "0" || bs == "false") { r = false; return true; } }
                    return false;
                case ColumnType.Float:
                    if (v is long fl) { r = (double)fl; return true; }
                    if (v is double fd) { r = fd; return true; }
                    if (v is string fs && double.TryParse(fs, NumberStyles.Float, inv, out var fp)) { r = fp; return true; }
                    return false;
                case ColumnType.Decimal:
                    {
                        decimal m;
                        try
                        {
                            if (v is long dl) m = dl;
                            else if (v is double dd) m = (decimal)dd;
                            else if (v is string ds && decimal.TryParse(ds, NumberStyles.Float, inv, out var dp)) m = dp;
                            else return false;
                        }
                        catch (OverflowException) { return false; }
                        m = Math.Round(m, c.Scale, MidpointRounding.AwayFromZero);
                        if (Math.Abs(m) >= (decimal)Math.Pow(10, Math.Min(28, c.Prec - c.Scale))) c.Prec = 38;
                        r = m; return true;
                    }
                case ColumnType.DateTime:
                    if (v is string dts && Dt.TryParse(dts, out var dt)) { r = dt; return true; }
                    if (v is long || v is double) { r = new DateTime(1900, 1, 1).AddDays(Convert.ToDouble(v)); return true; }
                    return false;
                case ColumnType.VarBinaryMax:
                    if (v is byte[] bb) { r = bb; return true; }
                    return false;
                default:
                    if (v is string str) r = str;
                    else if (v is double sd) r = sd.ToString("R", inv);
                    else if (v is byte[] sb) r = "0x" + Convert.ToHexString(sb);
                    else r = Convert.ToString(v, inv);
                    return true;
            }
        }

        // ------------------------------------------------------------ T-SQL functions for SQLite
        static object N(object o) => o is DBNull ? null : o;

        static void Register(SqliteConnection c)
        {
            c.CreateCollation("DTCMP", (a, b) =>
            {
                if (Dt.IsNormal(a) && Dt.IsNormal(b)) return string.CompareOrdinal(a, b);
                bool pa = Dt.TryParse(a, out var da), pb = Dt.TryParse(b, out var db);
                if (pa && pb) return da.CompareTo(db);
                return string.CompareOrdinal(a, b);
            });
            c.CreateFunction("dtnorm", (object v) => Dt.Norm(N(v)), true);
            c.CreateFunction("tsql_newid", () => Guid.NewGuid().ToString().ToUpperInvariant());
            c.CreateFunction("tsql_right", (object s, object n) =>
            {
                if (N(s) == null || N(n) == null) return null;
                string str = Convert.ToString(s, CultureInfo.InvariantCulture); int k = Convert.ToInt32(n);
                // A negative length gives an empty string here. SQL Server returns an empty string
                // only for a length of zero and raises an invalid length error for RIGHT with a
                // negative length.
                return k <= 0 ? "" : k >= str.Length ? str : str.Substring(str.Length - k);
            }, true);
            c.CreateFunction("tsql_charindex", (object f, object s, object st) =>
            {
                if (N(f) == null || N(s) == null) return (object)null;
                int start = Math.Max(1, N(st) == null ? 1 : Convert.ToInt32(st));
                string str = Convert.ToString(s, CultureInfo.InvariantCulture);
                if (start > str.Length) return 0L;
                // CHARINDEX always matches without regard to case here. SQL Server compares by the
                // collation of its arguments, so under a case-sensitive collation 'A' is not found
                // in 'abc'.
                return (object)(long)(str.IndexOf(Convert.ToString(f, CultureInfo.InvariantCulture), start - 1, StringComparison.OrdinalIgnoreCase) + 1);
            }, true);
            // CEILING and FLOOR always return a double here, so CEILING of the integer 3 comes
            // back as 3.0. SQL Server returns a value of the argument's own type, for example an
            // int for an int.
            c.CreateFunction("tsql_ceiling", (object v) => N(v) == null ? null : (object)Math.Ceiling(Convert.ToDouble(v, CultureInfo.InvariantCulture)), true);
            c.CreateFunction("tsql_floor", (object v) => N(v) == null ? null : (object)Math.Floor(Convert.ToDouble(v, CultureInfo.InvariantCulture)), true);
            c.CreateFunction("tsql_convert", (string type, object v, object style) => Dt.Convert(type, N(v), N(style)), true);
            c.CreateFunction("tsql_dateadd", (string part, object n, object d) =>
            {
                if (N(n) == null || N(d) == null) return null;
                var dt = Dt.Require(d); double k = Convert.ToDouble(n, CultureInfo.InvariantCulture); int ik = (int)k;
                switch (Dt.Part(part))
                {
                    case "year": dt = dt.AddYears(ik); break;
                    case "quarter": dt = dt.AddMonths(3 * ik); break;
                    case "month": dt = dt.AddMonths(ik); break;
                    case "week": dt = dt.AddDays(7 * ik); break;
                    case "hour": dt = dt.AddHours(ik); break;
                    case "minute": dt = dt.AddMinutes(ik); break;
                    case "second": dt = dt.AddSeconds(ik); break;
                    case "millisecond": dt = dt.AddMilliseconds(ik); break;
                    default: dt = dt.AddDays(ik); break;
                }
                return Dt.Format(dt);
            }, true);
            c.CreateFunction("tsql_datediff", (string part, object a, object b) =>
            {
                if (N(a) == null || N(b) == null) return (object)null;
                DateTime x = Dt.Require(a), y = Dt.Require(b);
                long r;
                switch (Dt.Part(part))
                {
                    case "year": r = y.Year - x.Year; break;
                    case "quarter": r = (y.Year - x.Year) * 4 + (y.Month - 1) / 3 - (x.Month - 1) / 3; break;
                    case "month": r = (y.Year - x.Year) * 12 + y.Month - x.Month; break;
                    case "week": r = (long)Math.Floor((y.Date.AddDays(-(int)y.DayOfWeek) - x.Date.AddDays(-(int)x.DayOfWeek)).TotalDays / 7); break;
                    case "hour": r = (long)(Trunc(y, TimeSpan.TicksPerHour) - Trunc(x, TimeSpan.TicksPerHour)).TotalHours; break;
                    case "minute": r = (long)(Trunc(y, TimeSpan.TicksPerMinute) - Trunc(x, TimeSpan.TicksPerMinute)).TotalMinutes; break;
                    case "second": r = (long)(Trunc(y, TimeSpan.TicksPerSecond) - Trunc(x, TimeSpan.TicksPerSecond)).TotalSeconds; break;
                    case "millisecond": r = (long)(y - x).TotalMilliseconds; break;
                    default: r = (long)(y.Date - x.Date).TotalDays; break;
                }
                return (object)r;
            }, true);
            c.CreateFunction("tsql_datepart", (string part, object d) =>
            {
                if (N(d) == null) return (object)null;
                var dt = Dt.Require(d);
                switch (Dt.Part(part))
                {
                    case "year": return (long)dt.Year;
                    case "quarter": return (long)((dt.Month - 1) / 3 + 1);
                    case "month": return (long)dt.Month;
                    case "dayofyear": return (long)dt.DayOfYear;
                    case "week": return (long)CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(dt, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
                    // Sunday always counts as 1 here. SQL Server gives this numbering only under
                    // its default DATEFIRST 7 setting and shifts it when SET DATEFIRST changes.
                    case "weekday": return (long)dt.DayOfWeek + 1;
                    case "hour": return (long)dt.Hour;
                    case "minute": return (long)dt.Minute;
                    case "second": return (long)dt.Second;
                    case "millisecond": return (long)dt.Millisecond;
                    default: return (long)dt.Day;
                }
            }, true);
        }

        static DateTime Trunc(DateTime d, long unit) => new DateTime(d.Ticks / unit * unit);
    }

    /// <summary>Datetime values are stored as 'yyyy-MM-dd HH:mm:ss[.fff]' text.</summary>
    static class Dt
    {
        static readonly Regex Normal = new Regex(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d(\.\d{1,3})?$");
        static readonly string[] Formats = {
            "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd", "yyyy-M-d H:m:s.FFFFFFF", "yyyy-M-d H:m", "yyyy-M-d", "yyyy/M/d H:m:s.FFFFFFF", "yyyy/M/d H:m", "yyyy/M/d",
            "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyy.M.d", "yyyy.M.d H:m:s", "yyyy年M月d日", "yyyy年M月d日 H:m:s", "yyyy/M/d tt h:m:s", "yyyy-M-d tt h:m:s", "H:m:s", "H:m" };

        public static bool IsNormal(string s) => s != null && s.Length >= 19 && Normal.IsMatch(s);

        public static string Format(DateTime d) => d.Millisecond != 0 ? d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) : d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

        public static bool TryParse(string s, out DateTime d)
        {
            s = s?.Trim() ?? "";
            if (s.Length == 0) { d = new DateTime(1900, 1, 1); return true; }
            if (DateTime.TryParseExact(s, Formats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.NoCurrentDateDefault, out d))
            { if (d.Year == 1) d = new DateTime(1900, 1, 1) + d.TimeOfDay; return true; }
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out d);
        }

        public static DateTime Require(object v)
        {
            if (v is long || v is double) return new DateTime(1900, 1, 1).AddDays(System.Convert.ToDouble(v));
            string s = System.Convert.ToString(v, CultureInfo.InvariantCulture);
            if (TryParse(s, out var d)) return d;
            throw new SqlError("Conversion failed when converting date and/or time from character string.");
        }

        public static string Norm(object v)
        {
            if (v == null) return null;
            if (v is string s && IsNormal(s)) return s;
            return Format(Require(v));
        }

        public static string Part(string p)
        {
            switch ((p ?? "").Trim('\'', ' ').ToLowerInvariant())
            {
                case "yy": case "yyyy": case "year": return "year";
                case "qq": case "q": case "quarter": return "quarter";
                case "mm": case "m": case "month": return "month";
                case "dy": case "y": case "dayofyear": return "dayofyear";
                case "wk": case "ww": case "week": return "week";
                case "dw": case "w": case "weekday": return "weekday";
                case "hh": case "hour": return "hour";
                case "mi": case "n": case "minute": return "minute";
                case "ss": case "s": case "second": return "second";
                case "ms": case "millisecond": return "millisecond";
                // Any datepart name not listed above counts as day here, so DATEADD(foo, 1, d)
                // adds one day. SQL Server rejects an unrecognized datepart with an error.
                default: return "day";
            }
        }

        /// <summary>CONVERT(type, value, style) / CAST(value AS type).</summary>
        public static object Convert(string type, object v, object style)
        {
            if (v == null) return null;
            var inv = CultureInfo.InvariantCulture;
            var m = Regex.Match(type ?? "", @"^([a-z0-9_]+)(?:\((-?\d+|max)(?:,(\d+))?\))?$");
            string b = m.Success ? m.Groups[1].Value : type;
            int len = m.Success && m.Groups[2].Success && m.Groups[2].Value != "max" ? int.Parse(m.Groups[2].Value) : -1;
            switch (b)
            {
                case "datetime": case "smalldatetime": case "date": case "datetime2":
                    {
                        var d = Require(v);
                        // CONVERT to date still returns text with a time of 00:00:00 here, in the
                        // form yyyy-MM-dd 00:00:00. SQL Server's date type holds no time part.
                        return b == "date" ? Format(d.Date) : Format(d);
                    }
                case "int": case "bigint": case "smallint": case "tinyint": case "bit":
                    {
                        // No range check is made here. CONVERT(tinyint, 300) returns 300, where
                        // SQL Server raises an arithmetic overflow. For bit, a number is not
                        // reduced to 0 or 1: 5 stays 5 and 0.5 becomes 0. SQL Server turns any
                        // nonzero number into 1.
                        if (v is long) return v;
                        if (v is double dd) return (long)Math.Truncate(dd);
                        if (long.TryParse(System.Convert.ToString(v, inv).Trim(), NumberStyles.Integer, inv, out var l)) return b == "bit" ? (l != 0 ? 1L : 0L) : l;
                        throw new SqlError("Conversion failed when converting the varchar value '" + v + "' to data type " + b + ".");
                    }
                case "decimal": case "numeric": case "float": case "real": case "money":
                    {
                        // Precision and scale are ignored here. A number comes back unchanged and
                        // text comes back as a double, so CONVERT(decimal(5,2), 1.005) stays
                        // 1.005. SQL Server rounds to the target scale and raises an error when
                        // the value exceeds the precision.
                        if (v is long || v is double) return v;
                        if (double.TryParse(System.Convert.ToString(v, inv), NumberStyles.Float, inv, out var d)) return d;
                        throw new SqlError("Error converting data type varchar to " + b + ".");
                    }
                case "char": case "varchar": case "nchar": case "nvarchar": case "text": case "ntext":
                    {
                        string s;
                        int st = style == null ? -1 : System.Convert.ToInt32(style, inv);
                        // Dates are stored as text. With no style (st is -1), a date therefore
                        // comes back as its stored yyyy-MM-dd HH:mm:ss text, and unlisted styles
                        // such as 0 or 100 reach the default branch below. SQL Server's style 0,
                        // its default for datetime, gives the 'mon dd yyyy hh:miAM' form instead.
                        if (v is string vs && st >= 0 && TryParse(vs, out var d) && (IsNormal(vs) || vs.Length >= 8))
                        {
                            switch (st)
                            {
                                case 23: s = d.ToString("yyyy-MM-dd", inv); break;
                                case 108: case 8: case 24: s = d.ToString("HH:mm:ss", inv); break;
                                case 111: s = d.ToString("yyyy/MM/dd", inv); break;
                                case 112: s = d.ToString("yyyyMMdd", inv); break;
                                case 102: s = d.ToString("yyyy.MM.dd", inv); break;
                                case 101: s = d.ToString("MM/dd/yyyy", inv); break;
                                case 121: case 21: case 25: s = d.ToString("yyyy-MM-dd HH:mm:ss.fff", inv); break;
                                default: s = d.ToString("yyyy-MM-dd HH:mm:ss", inv); break;
                            }
                        }
                        else if (v is double dv) s = dv.ToString("R", inv);
                        else s = System.Convert.ToString(v, inv);
                        if ((b == "char" || b == "nchar") && len > 0) s = s.PadRight(len);
                        // When no length is given (len is -1), the text is never cut here. SQL
                        // Server treats CAST or CONVERT to varchar or nvarchar without a length as
                        // a length of 30.
                        return len > 0 && s.Length > len ? s.Substring(0, len) : s;
                    }
                default: return v;
            }
        }
    }
}
