// Part of the SQL Server stand-in (see Program.cs): turns the T-SQL the site sends into
// SQLite SQL. Works on tokens; handles only what the site and its schema script use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// Turns T-SQL text into SQLite SQL. Tokenize breaks the text into tokens, and Split cuts a
    /// batch into statements at top-level semicolons or where a keyword starts a new statement.
    /// Translate maps each statement to a Stmt holding the SQLite text and, for CREATE TABLE,
    /// trigger statements in After. Before emitting, Translate strips dbo. prefixes and NOLOCK
    /// hints, then runs Top, Funcs and Plus in that order, so Plus sees the renamed functions. A
    /// caller-supplied predicate tells Plus which names are text columns, and forms it cannot
    /// translate raise SqlError.
    /// </summary>
    enum TokKind { Space, Str, Ident, QIdent, Num, Param, Op }

    sealed class Tok
    {
        public TokKind K; public string T;
        public Tok(TokKind k, string t) { K = k; T = t; }
        public bool Is(string s) => (K == TokKind.Ident) && string.Equals(T, s, StringComparison.OrdinalIgnoreCase);
        public bool IsOp(string s) => K == TokKind.Op && T == s;
        public bool IsName => K == TokKind.Ident || K == TokKind.QIdent;
        public string Emit() => K switch
        {
            TokKind.Str => "'" + T.Replace("'", "''") + "'",
            TokKind.QIdent => "\"" + T.Replace("\"", "\"\"") + "\"",
            _ => T
        };
        public override string ToString() => Emit();
    }

    /// <summary>One translated statement: SQLite text plus what kind it was.</summary>
    sealed class Stmt
    {
        public string Sql = "";          // SQLite SQL ("" = nothing to run)
        public string Verb = "";         // first keyword of the T-SQL statement (lower case)
        public List<string> After = new List<string>(); // extra SQLite statements (triggers for DDL)
        public bool Ddl;
    }

    static class TSql
    {
        // ---------------------------------------------------------------- tokenizer
        public static List<Tok> Tokenize(string s)
        {
            var r = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { int j = i; while (j < n && char.IsWhiteSpace(s[j])) j++; r.Add(new Tok(TokKind.Space, " ")); i = j; continue; }
                if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; r.Add(new Tok(TokKind.Space, " ")); continue; }
                if (c == '/' && i + 1 < n && s[i + 1] == '*') { int j = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = j < 0 ? n : j + 2; r.Add(new Tok(TokKind.Space, " ")); continue; }
                if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; c = '\''; }
                if (c == '\'' || c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : c;
                    var sb = new StringBuilder(); int j = i + 1;
                    while (j < n)
                    {
                        if (s[j] == close) { if (j + 1 < n && s[j + 1] == close) { sb.Append(close); j += 2; continue; } break; }
                        sb.Append(s[j]); j++;
                    }
                    if (j >= n) throw new SqlError("Unclosed quotation mark after the character string '" + sb + "'.");
                    r.Add(new Tok(c == '\'' ? TokKind.Str : TokKind.QIdent, sb.ToString())); i = j + 1; continue;
                }
                if (c == '@')
                {
                    int j = i + 1; while (j < n && (s[j] == '@' || IsWord(s[j]))) j++;
                    r.Add(new Tok(TokKind.Param, s.Substring(i, j - i))); i = j; continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    int j = i;
                    if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X')) { j += 2; while (j < n && Uri.IsHexDigit(s[j])) j++; }
                    else
                    {
                        while (j < n && (char.IsDigit(s[j]) || s[j] == '.')) j++;
                        if (j < n && (s[j] == 'e' || s[j] == 'E') && j + 1 < n && (char.IsDigit(s[j + 1]) || ((s[j + 1] == '-' || s[j + 1] == '+') && j + 2 < n && char.IsDigit(s[j + 2]))))
                        { j += 2; while (j < n && char.IsDigit(s[j])) j++; }
                    }
                    r.Add(new Tok(TokKind.Num, s.Substring(i, j - i))); i = j; continue;
                }
                if (IsWord(c))
                {
                    int j = i; while (j < n && (IsWord(s[j]) || s[j] == '$')) j++;
                    r.Add(new Tok(TokKind.Ident, s.Substring(i, j - i))); i = j; continue;
                }
                if (i + 1 < n)
                {
                    string two = s.Substring(i, 2);
                    if (two == "<>" || two == "<=" || two == ">=" || two == "!=" || two == "||" || two == "!<" || two == "!>")
                    { r.Add(new Tok(TokKind.Op, two)); i += 2; continue; }
                }
                r.Add(new Tok(TokKind.Op, c.ToString())); i++;
            }
            return r;
        }

        static bool IsWord(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '#';

        static string Emit(IEnumerable<Tok> toks)
        {
            var sb = new StringBuilder();
            foreach (var t in toks)
            {
                // keep tokens apart where gluing them would change meaning
                if (sb.Length > 0 && t.K != TokKind.Space && t.K != TokKind.Op && (IsWord(sb[sb.Length - 1]) || sb[sb.Length - 1] == '\'' || sb[sb.Length - 1] == '"')
                    && (t.K == TokKind.Ident || t.K == TokKind.Num || t.K == TokKind.Str || t.K == TokKind.QIdent || t.K == TokKind.Param))
                    sb.Append(' ');
                sb.Append(t.Emit());
            }
            return sb.ToString().Trim();
        }

        // ---------------------------------------------------------------- splitting
        static readonly HashSet<string> AlwaysStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "create", "truncate", "use", "print", "declare", "exec", "execute", "grant", "begin", "commit", "rollback", "if" };
        static readonly HashSet<string> NotAfter = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "on", "for", "after", "instead", "of", "or", "table", "index", "union", "all", "except", "intersect", "as" };

        /// <summary>Splits a batch into statements: at ';' and, as T-SQL allows, where a new statement keyword starts.</summary>
        public static List<List<Tok>> Split(List<Tok> toks)
        {
            var res = new List<List<Tok>>();
            var cur = new List<Tok>();
            int depth = 0; Tok prev = null; string first = null; bool sawValues = false, ifBody = false, createView = false;
            void Flush() { if (cur.Any(t => t.K != TokKind.Space)) res.Add(cur); cur = new List<Tok>(); first = null; prev = null; sawValues = false; ifBody = false; createView = false; }
            foreach (var t in toks)
            {
                if (t.K == TokKind.Space) { cur.Add(t); continue; }
                if (t.IsOp("(")) depth++;
                else if (t.IsOp(")")) depth--;
                if (depth == 0 && t.IsOp(";")) { Flush(); continue; }
                if (depth == 0 && first != null && t.K == TokKind.Ident && !(prev != null && prev.K == TokKind.Ident && NotAfter.Contains(prev.T)) && !(prev != null && prev.IsOp(".")))
                {
                    string w = t.T.ToLowerInvariant();
                    bool starts = AlwaysStarts.Contains(w) || w == "insert" || w == "update" || w == "delete" || w == "select"
                                  || (w == "drop" && first != "alter") || (w == "alter" && first != "alter") || (w == "set" && first != "update");
                    if (w == "select" && ((first == "insert" && !sawValues) || createView || first == "with")) starts = false;
                    if (w == "begin" && (first == "begin" || first == "commit" || first == "rollback")) starts = false;
                    if (first == "if" && starts && !ifBody) { ifBody = true; starts = false; }
                    if (starts) Flush();
                }
                if (t.Is("values")) sawValues = true;
                if (first == "create" && prev != null && prev.Is("create") && t.Is("view")) createView = true;
                if (first == null) first = t.K == TokKind.Ident ? t.T.ToLowerInvariant() : "?";
                cur.Add(t); prev = t;
            }
            Flush();
            return res;
        }

        // ---------------------------------------------------------------- helpers on token lists
        static int Next(List<Tok> t, int i) { i++; while (i < t.Count && t[i].K == TokKind.Space) i++; return i; }
        static int Prev(List<Tok> t, int i) { i--; while (i >= 0 && t[i].K == TokKind.Space) i--; return i; }
        static int Match(List<Tok> t, int open)
        {
            int d = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].IsOp("(")) d++;
                else if (t[i].IsOp(")")) { d--; if (d == 0) return i; }
            }
            throw new SqlError("Incorrect syntax: missing ')'.");
        }
        static int MatchBack(List<Tok> t, int close)
        {
            int d = 0;
            for (int i = close; i >= 0; i--)
            {
                if (t[i].IsOp(")")) d++;
                else if (t[i].IsOp("(")) { d--; if (d == 0) return i; }
            }
            return -1;
        }
        static List<List<Tok>> Args(List<Tok> t, int open, int close)
        {
            var res = new List<List<Tok>>(); var cur = new List<Tok>(); int d = 0;
            for (int i = open + 1; i < close; i++)
            {
                if (t[i].IsOp("(")) d++; else if (t[i].IsOp(")")) d--;
                if (d == 0 && t[i].IsOp(",")) { res.Add(cur); cur = new List<Tok>(); continue; }
                cur.Add(t[i]);
            }
            if (cur.Any(x => x.K != TokKind.Space) || res.Count > 0) res.Add(cur);
            return res;
        }
        static List<Tok> Trim(List<Tok> t) { var r = t.SkipWhile(x => x.K == TokKind.Space).ToList(); while (r.Count > 0 && r[r.Count - 1].K == TokKind.Space) r.RemoveAt(r.Count - 1); return r; }
        static Tok Str(string s) => new Tok(TokKind.Str, s);
        static Tok Id(string s) => new Tok(TokKind.Ident, s);
        static Tok Op(string s) => new Tok(TokKind.Op, s);
        static List<Tok> Seq(params object[] parts)
        {
            var r = new List<Tok>();
            foreach (var p in parts)
            {
                if (p is string s) r.AddRange(Tokenize(s));
                else if (p is Tok tk) r.Add(tk);
                else if (p is List<Tok> l) r.AddRange(l);
            }
            return r;
        }

        // ---------------------------------------------------------------- statement translation
        public static Stmt Translate(List<Tok> toks, Func<string, bool> isTextColumn)
        {
            var st = new Stmt();
            var t = StripDbo(toks);
            int f = Next(t, -1);
            if (f >= t.Count) return st;
            st.Verb = t[f].K == TokKind.Ident ? t[f].T.ToLowerInvariant() : "";
            int s2 = Next(t, f);
            string second = s2 < t.Count && t[s2].K == TokKind.Ident ? t[s2].T.ToLowerInvariant() : "";
            switch (st.Verb)
            {
                case "set":
                    if (t.Skip(s2).Any(x => x.K == TokKind.Param)) throw new SqlError("SET of variables is not supported by this stand-in.");
                    // SQL Server applies these options, and SET IDENTITY_INSERT must be ON there
                    // before explicit identity values can be inserted. Here every such SET is
                    // ignored, so explicit identity values are accepted at any time.
                    return st; // SET NOCOUNT/ANSI_NULLS/IDENTITY_INSERT...: nothing to do
                // In SQL Server these switch the database, print a message or grant permissions,
                // but here they produce no SQL and have no effect.
                case "use": case "print": case "grant": return st;
                case "begin":
                    if (second == "tran" || second == "transaction") { st.Sql = "BEGIN"; return st; }
                    break;
                case "commit": st.Sql = "COMMIT"; return st;
                case "rollback": st.Sql = "ROLLBACK"; return st;
                case "truncate":
                    if (second == "table") { st.Sql = "DELETE FROM " + Emit(t.Skip(Next(t, s2))); return st; }
                    break;
                case "if":
                    {   // IF OBJECT_ID('x') IS NOT NULL DROP TABLE x  /  IF EXISTS(...) DROP TABLE x
                        int d = t.FindIndex(x => x.Is("drop"));
                        if (d > 0 && Next(t, d) < t.Count && t[Next(t, d)].Is("table"))
                        { st.Sql = "DROP TABLE IF EXISTS " + Emit(t.Skip(Next(t, Next(t, d)))); st.Ddl = true; return st; }
                        throw new SqlError("IF statements are not supported by this stand-in.");
                    }
                case "declare": case "exec": case "execute":
                    // SQL Server supports variables and procedure calls, but here DECLARE, EXEC
                    // and EXECUTE always throw.
                    throw new SqlError(st.Verb.ToUpperInvariant() + " is not supported by this stand-in.");
                case "create":
                    st.Ddl = true;
                    if (second == "table") return CreateTable(t, st);
                    t = StripStorage(t);
                    // SQL Server builds clustered or nonclustered indexes from these words, but
                    // here they are dropped and SQLite creates its ordinary index.
                    t.RemoveAll(x => x.Is("clustered") || x.Is("nonclustered"));
                    break;
                case "drop": case "alter": st.Ddl = true; break;
                case "delete":   // DELETE T WHERE ...  ->  DELETE FROM T WHERE ...
                    if (s2 < t.Count && !t[s2].Is("from")) t.Insert(s2, Id("FROM ")); break;
            }
            t = Top(t);
            t = Funcs(t);
            t = Plus(t, isTextColumn);
            st.Sql = Emit(t);
            return st;
        }

        static List<Tok> StripDbo(List<Tok> t)
        {
            var r = new List<Tok>();
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].IsName && t[i].T.Equals("dbo", StringComparison.OrdinalIgnoreCase) && i + 1 < t.Count && t[i + 1].IsOp(".")
                    && !(i > 0 && t[i - 1].IsOp("."))) { i++; continue; }
                // table hints: WITH (NOLOCK) / (NOLOCK)
                if (t[i].IsOp("(") && i + 2 < t.Count && t[i + 1].Is("nolock") && t[i + 2].IsOp(")"))
                {
                    int p = Prev(r, r.Count);
                    if (p >= 0 && r[p].Is("with")) r.RemoveRange(p, r.Count - p);
                    i += 2; continue;
                }
                r.Add(t[i]);
            }
            return r;
        }

        // Removes WITH (options) and ON [PRIMARY] / TEXTIMAGE_ON [PRIMARY] storage clauses.
        static List<Tok> StripStorage(List<Tok> t)
        {
            var r = new List<Tok>(t);
            for (int i = 0; i < r.Count; i++)
            {
                if ((r[i].Is("on") || r[i].Is("textimage_on")) && Next(r, i) < r.Count && r[Next(r, i)].IsName
                    && (r[Next(r, i)].T.Equals("primary", StringComparison.OrdinalIgnoreCase) || r[i].Is("textimage_on")))
                { int e = Next(r, i); r.RemoveRange(i, e - i + 1); i--; continue; }
                if (r[i].Is("with") && Next(r, i) < r.Count && r[Next(r, i)].IsOp("("))
                {
                    int o = Next(r, i), c = Match(r, o);
                    if (r.Skip(o).Take(c - o).Any(x => x.IsOp("="))) { r.RemoveRange(i, c - i + 1); i--; }
                }
            }
            return r;
        }

        // ---------------------------------------------------------------- TOP n  ->  LIMIT n
        static List<Tok> Top(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Is("top")) continue;
                int p = Prev(t, i);
                if (p < 0 || !(t[p].Is("select") || t[p].Is("distinct") || t[p].Is("all"))) continue;
                int a = Next(t, i); if (a >= t.Count) continue;
                List<Tok> count; int end;
                if (t[a].IsOp("(")) { int c = Match(t, a); count = t.GetRange(a, c - a + 1); end = c; }
                else { count = new List<Tok> { t[a] }; end = a; }
                int pe = Next(t, end);
                if (pe < t.Count && t[pe].Is("percent")) throw new SqlError("TOP ... PERCENT is not supported by this stand-in.");
                // WITH TIES is consumed and discarded, so LIMIT returns exactly n rows. SQL Server
                // would also return any rows that tie with the last one.
                if (pe < t.Count && t[pe].Is("with") && Next(t, pe) < t.Count && t[Next(t, pe)].Is("ties")) end = Next(t, pe);
                t.RemoveRange(i, end - i + 1);
                t.Insert(i, new Tok(TokKind.Space, " "));
                // end of this SELECT: the ')' closing its parentheses, or the end of the statement
                int d = 0, k = i;
                for (; k < t.Count; k++)
                {
                    if (t[k].IsOp("(")) d++;
                    else if (t[k].IsOp(")")) { if (d == 0) break; d--; }
                }
                var lim = new List<Tok> { new Tok(TokKind.Space, " "), Id("LIMIT"), new Tok(TokKind.Space, " ") };
                lim.AddRange(count); lim.Add(new Tok(TokKind.Space, " "));
                t.InsertRange(k, lim);
            }
            return t;
        }

        // ---------------------------------------------------------------- functions
        static readonly Dictionary<string, string> Renames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        { { "isnull", "ifnull" }, { "substring", "substr" }, { "datalength", "length" }, { "newid", "tsql_newid" }, { "scope_identity", "last_insert_rowid" },
          { "ceiling", "tsql_ceiling" }, { "floor", "tsql_floor" } };

        static List<Tok> Funcs(List<Tok> t)
        {
            var r = new List<Tok>();
            for (int i = 0; i < t.Count; i++)
            {
                var x = t[i];
                if (x.K == TokKind.Param && (x.T.Equals("@@identity", StringComparison.OrdinalIgnoreCase)))
                { r.AddRange(Seq("last_insert_rowid()")); continue; }
                if (x.Is("current_timestamp")) { r.AddRange(Seq("datetime('now','localtime')")); continue; }
                int o = Next(t, i);
                bool call = x.K == TokKind.Ident && o < t.Count && t[o].IsOp("(") && !(Prev(t, i) >= 0 && t[Prev(t, i)].IsOp("."));
                if (!call) { r.Add(x); continue; }
                string name = x.T.ToLowerInvariant();
                int c = Match(t, o);
                var args = Args(t, o, c).Select(a => Funcs(Trim(a))).ToList();
                List<Tok> rep = null;
                switch (name)
                {
                    case "getdate": case "sysdatetime": case "getutcdate":
                        // SQLite's datetime() returns whole seconds as text, while SQL Server's
                        // GETDATE and SYSDATETIME carry fractional seconds. SYSDATETIME gets no
                        // extra precision here.
                        rep = Seq(name == "getutcdate" ? "datetime('now')" : "datetime('now','localtime')"); break;
                    case "left":
                        if (args.Count == 2) rep = Seq("substr(", args[0], ",1,", args[1], ")"); break;
                    case "right":
                        if (args.Count == 2) rep = Seq("tsql_right(", args[0], ",", args[1], ")"); break;
                    case "len":
                        if (args.Count == 1) rep = Seq("length(rtrim(", args[0], "))"); break;
                    case "charindex":
                        // Under SQL Server's default case-insensitive collation, CHARINDEX ignores
                        // case. SQLite's instr compares exactly, so 'A' is not found in 'abc'
                        // here.
                        if (args.Count == 2) rep = Seq("instr(", args[1], ",", args[0], ")");
                        else if (args.Count == 3) rep = Seq("tsql_charindex(", args[0], ",", args[1], ",", args[2], ")");
                        break;
                    case "year": case "month": case "day":
                        if (args.Count == 1) rep = Seq("tsql_datepart(", Str(name), ",", args[0], ")"); break;
                    case "dateadd": case "datediff": case "datepart": case "datename":
                        if (args.Count >= 2)
                        {
                            rep = Seq("tsql_" + (name == "datename" ? "datepart" : name) + "(", Str(Emit(args[0]).ToLowerInvariant()));
                            foreach (var a in args.Skip(1)) rep.AddRange(Seq(",", a));
                            rep.Add(Op(")"));
                        }
                        break;
                    case "convert":
                        if (args.Count >= 2)
                            rep = Seq("tsql_convert(", Str(Emit(args[0]).Replace(" ", "").ToLowerInvariant()), ",", args[1], ",", args.Count > 2 ? args[2] : Seq("NULL"), ")");
                        break;
                    case "cast":
                        {
                            var a = args.Count == 1 ? args[0] : null;
                            int asIx = a == null ? -1 : a.FindLastIndex(z => z.Is("as"));
                            if (asIx > 0)
                            {
                                string ty = Emit(a.Skip(asIx + 1)).Replace(" ", "").ToLowerInvariant();
                                rep = Seq("tsql_convert(", Str(ty), ",", Trim(a.Take(asIx).ToList()), ",NULL)");
                            }
                            break;
                        }
                    default:
                        // SCOPE_IDENTITY becomes last_insert_rowid, which returns the rowid of the
                        // connection's last insert into any table, whether or not it has an
                        // identity column. SQL Server returns the last identity value from the
                        // current scope.
                        if (Renames.TryGetValue(name, out var nn)) { rep = Seq(nn + "("); for (int k = 0; k < args.Count; k++) { if (k > 0) rep.Add(Op(",")); rep.AddRange(args[k]); } rep.Add(Op(")")); }
                        break;
                }
                if (rep == null)
                {   // keep the call; its arguments were translated above
                    r.Add(x); r.Add(Op("("));
                    for (int k = 0; k < args.Count; k++) { if (k > 0) r.Add(Op(",")); r.AddRange(args[k]); }
                    r.Add(Op(")"));
                }
                else { r.Add(new Tok(TokKind.Space, " ")); r.AddRange(rep); r.Add(new Tok(TokKind.Space, " ")); }
                i = c;
            }
            return r;
        }

        // ---------------------------------------------------------------- '+' between strings -> '||'
        static readonly HashSet<string> StringFuncs = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "substr", "upper", "lower", "ltrim", "rtrim", "trim", "replace", "tsql_right", "char", "tsql_newid", "printf", "format", "replicate", "space", "reverse", "quotename", "str" };

        static List<Tok> Plus(List<Tok> t, Func<string, bool> isText)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].IsOp("+")) continue;
                int p = Prev(t, i), n = Next(t, i);
                if (p < 0 || n >= t.Count) continue;
                if (t[p].K == TokKind.Op && !t[p].IsOp(")")) continue;           // unary +
                if (t[p].K == TokKind.Ident && IsKeyword(t[p].T)) continue;
                if (Stringy(t, p, false, isText) || Stringy(t, n, true, isText)) t[i] = Op("||");
            }
            return t;
        }

        static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "select", "where", "and", "or", "not", "on", "set", "values", "when", "then", "else", "case", "return", "like", "in", "is", "by", "as" };
        static bool IsKeyword(string s) => Keywords.Contains(s);

        // Does the operand at index i (start of operand if forward, end of operand if backward) produce text?
        static bool Stringy(List<Tok> t, int i, bool forward, Func<string, bool> isText)
        {
            var x = t[i];
            if (x.K == TokKind.Str) return true;
            if (x.K == TokKind.Num || x.K == TokKind.Param) return false;
            if (forward)
            {
                if (x.IsName)
                {
                    int n = Next(t, i);
                    if (n < t.Count && t[n].IsOp("(") && x.K == TokKind.Ident) return FuncStringy(t, i, n, Match(t, n), isText);
                    // a.b.c: take the last name
                    while (n + 1 < t.Count && t[n].IsOp(".") && t[Next(t, n)].IsName) { i = Next(t, n); n = Next(t, i); }
                    return isText(t[i].T);
                }
                if (x.IsOp("(")) return GroupStringy(t, i, Match(t, i), isText);
                return false;
            }
            if (x.IsName) return isText(x.T);
            if (x.IsOp(")"))
            {
                int o = MatchBack(t, i); if (o < 0) return false;
                int f = Prev(t, o);
                if (f >= 0 && t[f].K == TokKind.Ident && !IsKeyword(t[f].T)) return FuncStringy(t, f, o, i, isText);
                return GroupStringy(t, o, i, isText);
            }
            return false;
        }

        static bool FuncStringy(List<Tok> t, int name, int open, int close, Func<string, bool> isText)
        {
            string f = t[name].T;
            if (StringFuncs.Contains(f)) return true;
            if (f.Equals("tsql_convert", StringComparison.OrdinalIgnoreCase))
            {
                int a = Next(t, open);
                return a < t.Count && t[a].K == TokKind.Str && (t[a].T.Contains("char") || t[a].T.Contains("text"));
            }
            if (f.Equals("ifnull", StringComparison.OrdinalIgnoreCase) || f.Equals("coalesce", StringComparison.OrdinalIgnoreCase) || f.Equals("max", StringComparison.OrdinalIgnoreCase) || f.Equals("min", StringComparison.OrdinalIgnoreCase))
                return GroupStringy(t, open, close, isText);
            return false;
        }

        static bool GroupStringy(List<Tok> t, int open, int close, Func<string, bool> isText)
        {
            int d = 0;
            for (int k = open + 1; k < close; k++)
            {
                if (t[k].IsOp("(")) d++; else if (t[k].IsOp(")")) d--;
                if (d != 0) continue;
                if (t[k].K == TokKind.Str || t[k].IsOp("||")) return true;
                if (t[k].IsName && !(Next(t, k) < close && (t[Next(t, k)].IsOp(".") || t[Next(t, k)].IsOp("("))) && isText(t[k].T)) return true;
            }
            return false;
        }

        // ---------------------------------------------------------------- CREATE TABLE
        static readonly string[] TextTypes = { "char", "varchar", "nchar", "nvarchar", "text", "ntext", "sysname", "xml", "uniqueidentifier" };
        static readonly string[] DateTypes = { "datetime", "smalldatetime", "date", "datetime2" };

        static Stmt CreateTable(List<Tok> t, Stmt st)
        {
            int ct = Next(t, Next(t, -1));           // "table"
            int nameIx = Next(t, ct);
            var nameToks = new List<Tok>();
            int o = nameIx;
            while (o < t.Count && !t[o].IsOp("(")) { if (t[o].K != TokKind.Space) nameToks.Add(t[o]); o++; }
            if (o >= t.Count) throw new SqlError("CREATE TABLE without a column list is not supported.");
            string table = nameToks.Last().T;
            int c = Match(t, o);
            var defs = Args(t, o, c).Select(Trim).ToList();
            var outDefs = new List<string>();
            var dateCols = new List<string>();
            string identity = null; bool identityPk = false;
            var tableCons = new List<List<Tok>>();
            foreach (var d0 in defs)
            {
                var d = StripStorage(d0);
                if (d.Count == 0) continue;
                if (d[0].Is("constraint") || d[0].Is("primary") || d[0].Is("unique") || d[0].Is("foreign") || d[0].Is("check") || d[0].Is("index"))
                {
                    d.RemoveAll(x => x.Is("clustered") || x.Is("nonclustered"));
                    tableCons.Add(d); continue;
                }
                string col = d[0].T;
                int ti = Next(d, 0);
                if (ti >= d.Count) { outDefs.Add(Emit(d)); continue; }
                string type = d[ti].T.ToLowerInvariant();
                // date columns get TEXT affinity ("..._text"), so '20261210' is not turned into a number
                var typeToks = new List<Tok> { Id(DateTypes.Contains(type) ? type + "_text" : type) };
                int after = ti + 1;
                int tp = Next(d, ti);
                if (tp < d.Count && d[tp].IsOp("("))
                {
                    int tc = Match(d, tp);
                    foreach (var x in d.GetRange(tp, tc - tp + 1)) typeToks.Add(x.Is("max") ? new Tok(TokKind.Num, "-1") : x);
                    after = tc + 1;
                }
                var rest = new List<Tok>();
                bool isIdentity = false, pk = false;
                for (int k = after; k < d.Count; k++)
                {
                    var x = d[k];
                    if (x.Is("identity"))
                    {
                        isIdentity = true;
                        int n = Next(d, k); if (n < d.Count && d[n].IsOp("(")) k = Match(d, n);
                        continue;
                    }
                    if (x.Is("clustered") || x.Is("nonclustered") || x.Is("rowguidcol") || x.Is("sparse")) continue;
                    if (x.Is("not") && Next(d, k) < d.Count && d[Next(d, k)].Is("for")) { k = Next(d, Next(d, Next(d, k))); continue; } // NOT FOR REPLICATION
                    // The COLLATE clause and its collation name are dropped. Text columns later
                    // get NOCASE, and date columns get DTCMP, in place of whatever collation was
                    // named.
                    if (x.Is("collate")) { k = Next(d, k); continue; }
                    if (x.Is("primary")) pk = true;
                    if (x.Is("default"))
                    {
                        int n = Next(d, k);
                        if (n < d.Count && d[n].K == TokKind.Ident && Next(d, n) < d.Count && d[Next(d, n)].IsOp("("))
                        {   // DEFAULT getdate()  ->  DEFAULT (getdate())
                            int e = Match(d, Next(d, n));
                            rest.Add(x); rest.Add(Op("(")); rest.AddRange(d.GetRange(n, e - n + 1)); rest.Add(Op(")"));
                            k = e; continue;
                        }
                    }
                    rest.Add(x);
                }
                rest = Funcs(rest);
                bool isText = TextTypes.Contains(type), isDate = DateTypes.Contains(type);
                if (isDate) dateCols.Add(col);
                if (isIdentity)
                {
                    identity = col;
                    if (pk)
                    {
                        RemovePk(rest);
                        outDefs.Add(new Tok(TokKind.QIdent, col).Emit() + " INTEGER PRIMARY KEY AUTOINCREMENT " + Emit(rest));
                        identityPk = true; continue;
                    }
                    rest.RemoveAll(x => x.Is("not") || (x.Is("null")));
                }
                string def = new Tok(TokKind.QIdent, col).Emit() + " " + Emit(typeToks) + " " + Emit(rest);
                if (isText) def += " COLLATE NOCASE";
                if (isDate) def += " COLLATE DTCMP";
                outDefs.Add(def);
            }
            foreach (var tc in tableCons)
            {
                // PRIMARY KEY (identitycol) as a table constraint: make the identity column the rowid
                int pkIx = tc.FindIndex(x => x.Is("primary"));
                if (identity != null && !identityPk && pkIx >= 0)
                {
                    int op = tc.FindIndex(pkIx, x => x.IsOp("("));
                    var cols = op < 0 ? new List<List<Tok>>() : Args(tc, op, Match(tc, op));
                    if (cols.Count == 1 && Trim(cols[0]).Count > 0 && Trim(cols[0])[0].T.Equals(identity, StringComparison.OrdinalIgnoreCase))
                    {
                        int ix = outDefs.FindIndex(s => s.StartsWith(new Tok(TokKind.QIdent, identity).Emit() + " "));
                        string restOf = outDefs[ix].Substring(outDefs[ix].IndexOf(' ') + 1);
                        restOf = restOf.Substring(restOf.IndexOf(' ') + 1);
                        outDefs[ix] = new Tok(TokKind.QIdent, identity).Emit() + " INTEGER PRIMARY KEY AUTOINCREMENT " + restOf;
                        identityPk = true; continue;
                    }
                }
                outDefs.Add(Emit(tc));
            }
            string q = new Tok(TokKind.QIdent, table).Emit();
            st.Sql = "CREATE TABLE " + q + " (\n  " + string.Join(",\n  ", outDefs) + "\n)";
            if (dateCols.Count > 0)
            {
                string sets = string.Join(", ", dateCols.Select(x => { var qc = new Tok(TokKind.QIdent, x).Emit(); return qc + "=dtnorm(" + qc + ")"; }));
                string of = string.Join(", ", dateCols.Select(x => new Tok(TokKind.QIdent, x).Emit()));
                st.After.Add("CREATE TRIGGER " + new Tok(TokKind.QIdent, table + "__dt_ins").Emit() + " AFTER INSERT ON " + q + " BEGIN UPDATE " + q + " SET " + sets + " WHERE rowid=NEW.rowid; END");
                st.After.Add("CREATE TRIGGER " + new Tok(TokKind.QIdent, table + "__dt_upd").Emit() + " AFTER UPDATE OF " + of + " ON " + q + " BEGIN UPDATE " + q + " SET " + sets + " WHERE rowid=NEW.rowid; END");
            }
            if (identity != null && !identityPk)
            {
                string qc = new Tok(TokKind.QIdent, identity).Emit();
                // Unlike a SQL Server identity, this trigger assigns max+1. If the row with the
                // highest value is deleted, that value is handed out again.
                st.After.Add("CREATE TRIGGER " + new Tok(TokKind.QIdent, table + "__identity").Emit() + " AFTER INSERT ON " + q + " WHEN NEW." + qc + " IS NULL BEGIN UPDATE " + q + " SET " + qc + "=(SELECT ifnull(max(" + qc + "),0)+1 FROM " + q + ") WHERE rowid=NEW.rowid; END");
            }
            return st;
        }

        static void RemovePk(List<Tok> rest)
        {
            for (int k = 0; k < rest.Count; k++)
                if (rest[k].Is("primary")) { int n = Next(rest, k); rest.RemoveRange(k, n - k + 1); return; }
        }
    }

    sealed class SqlError : Exception { public SqlError(string m) : base(m) { } }
}
