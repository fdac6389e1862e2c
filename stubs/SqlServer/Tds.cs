// Part of the SQL Server stand-in (see Program.cs): the server side of the TDS 7.4 subset
// that System.Data.SqlClient (Mono / corefx managed SNI) uses, without encryption.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>Little-endian writer for a TDS message body.</summary>
    sealed class TdsWriter
    {
        readonly MemoryStream ms = new MemoryStream();
        public long Length => ms.Length;
        public TdsWriter B(int b) { ms.WriteByte((byte)b); return this; }
        public TdsWriter U16(int v) { B(v); B(v >> 8); return this; }
        public TdsWriter I32(int v) { U16(v); U16(v >> 16); return this; }
        public TdsWriter U32(uint v) => I32((int)v);
        public TdsWriter I64(long v) { I32((int)v); I32((int)(v >> 32)); return this; }
        public TdsWriter Bytes(byte[] b) { ms.Write(b, 0, b.Length); return this; }
        public TdsWriter BVar(string s) { B(s.Length); return Bytes(Encoding.Unicode.GetBytes(s)); }
        public TdsWriter UsVar(string s) { U16(s.Length); return Bytes(Encoding.Unicode.GetBytes(s)); }
        public byte[] ToArray() => ms.ToArray();
        /// <summary>Token with a USHORT length prefix.</summary>
        public TdsWriter Token(int type, TdsWriter body) { var b = body.ToArray(); B(type); U16(b.Length); return Bytes(b); }
    }

    /// <summary>Little-endian reader over a TDS message body.</summary>
    sealed class TdsReader
    {
        readonly byte[] b; public int P;
        public TdsReader(byte[] data, int pos = 0) { b = data; P = pos; }
        public bool End => P >= b.Length;
        public byte U8() => b[P++];
        public int U16() { int v = b[P] | (b[P + 1] << 8); P += 2; return v; }
        public int I32() { int v = BitConverter.ToInt32(b, P); P += 4; return v; }
        public uint U32() => (uint)I32();
        public long I64() { long v = BitConverter.ToInt64(b, P); P += 8; return v; }
        public byte[] Bytes(int n) { var r = new byte[n]; Array.Copy(b, P, r, 0, n); P += n; return r; }
        public string Uni(int chars) { var s = Encoding.Unicode.GetString(b, P, chars * 2); P += chars * 2; return s; }
        public string BVar() => Uni(U8());
    }

    sealed class TdsSession
    {
        // Chinese_PRC_CI_AS: LCID 0x0804, ignore case/kana/width, sort id 0 -> code page 936
        static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
        const byte DoneFinal = 0, DoneMore = 1, DoneError = 2, DoneCount = 0x10, DoneAttn = 0x20;

        readonly TcpClient client; readonly NetworkStream ns; readonly string dbPath; readonly int spid;
        int packetSize = 4096; Engine engine; long tranId;

        public TdsSession(TcpClient c, string db, int id) { client = c; ns = c.GetStream(); dbPath = db; spid = id; }

        public void Run()
        {
            try
            {
                while (true)
                {
                    var (type, status, data) = ReadMessage();
                    if (data == null) break;
                    // On a reset-connection flag this stub only rolls back an open transaction.
                    // SQL Server also resets the rest of the session's state.
                    if ((status & 0x18) != 0 && engine != null && !engine.InAutocommit())
                        try { engine.Exec("ROLLBACK"); } catch { }          // RESETCONNECTION from the pool
                    switch (type)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10: Login(data); break;
                        case 0x01: Batch(data); break;
                        case 0x03: Rpc(data); break;
                        case 0x0E: Transaction(data); break;
                        case 0x06: Send(new TdsWriter().Token2Done(0xFD, DoneAttn, 0, 0)); break;
                        default: SendError("Unsupported TDS packet type " + type + ".", 0xFD); break;
                    }
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (Exception ex) { Console.Error.WriteLine("[tds] connection " + spid + ": " + ex); }
            finally { engine?.Dispose(); client.Close(); }
        }

        // ------------------------------------------------------------ packets
        (int, int, byte[]) ReadMessage()
        {
            var body = new MemoryStream(); var h = new byte[8]; int type = -1, status0 = 0;
            while (true)
            {
                if (!ReadFull(h, 8)) return (0, 0, null);
                int len = (h[2] << 8) | h[3];
                if (type < 0) { type = h[0]; status0 = h[1]; }
                var buf = new byte[Math.Max(0, len - 8)];
                if (!ReadFull(buf, buf.Length)) return (0, 0, null);
                body.Write(buf, 0, buf.Length);
                if ((h[1] & 1) != 0) return (type, status0, body.ToArray());
            }
        }

        bool ReadFull(byte[] b, int n)
        {
            int got = 0;
            while (got < n) { int k = ns.Read(b, got, n - got); if (k <= 0) return false; got += k; }
            return true;
        }

        void Send(TdsWriter w, int type = 0x04)
        {
            var data = w.ToArray(); int max = packetSize - 8, off = 0; byte id = 1;
            var outp = new MemoryStream();
            do
            {
                int n = Math.Min(max, data.Length - off);
                bool last = off + n >= data.Length;
                outp.WriteByte((byte)type); outp.WriteByte((byte)(last ? 1 : 0));
                outp.WriteByte((byte)((n + 8) >> 8)); outp.WriteByte((byte)(n + 8));
                outp.WriteByte((byte)(spid >> 8)); outp.WriteByte((byte)spid); outp.WriteByte(id++); outp.WriteByte(0);
                outp.Write(data, off, n); off += n;
            } while (off < data.Length);
            var all = outp.ToArray();
            ns.Write(all, 0, all.Length);
        }

        // ------------------------------------------------------------ login
        void PreLogin()
        {
            // options: VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID, MARS
            var data = new byte[] { 11, 0, 0x08, 0x34, 0, 0, 2, 0, 0, 0, 0, 0, 0 };
            int[] lens = { 6, 1, 1, 4, 1 };
            var w = new TdsWriter(); int off = lens.Length * 5 + 1;
            for (int i = 0; i < lens.Length; i++) { w.B(i).B(off >> 8).B(off).B(0).B(lens[i]); off += lens[i]; }
            w.B(0xFF).Bytes(data);
            Send(w);
        }

        void Login(byte[] d)
        {
            // Only the packet size and the database name are read from the LOGIN7 record, and
            // credentials are never checked. The database opened is always dbPath, whatever name
            // was asked for, which is then only echoed in the first ENVCHANGE. SQL Server
            // authenticates the login and opens the named database.
            var r = new TdsReader(d);
            r.P = 8; int requested = r.I32();
            r.P = 68; int dbOff = r.U16(), dbLen = r.U16();
            string db = dbLen > 0 ? Encoding.Unicode.GetString(d, dbOff, dbLen * 2) : "";
            if (db.Length == 0) db = "Galsalor";
            try { engine = new Engine(dbPath); }
            catch (Exception ex) { SendError("Cannot open database: " + ex.Message, 0xFD); return; }
            int size = requested >= 512 && requested <= 32767 ? requested : 4096;
            var w = new TdsWriter();
            w.Token(0xE3, new TdsWriter().B(1).BVar(db).BVar("master"));
            w.Token(0xE3, new TdsWriter().B(7).B(5).Bytes(Collation).B(0));
            w.Token(0xE3, new TdsWriter().B(2).BVar("us_english").BVar(""));
            w.Token(0xAD, new TdsWriter().B(1).B(0x74).B(0).B(0).B(4).BVar("Microsoft SQL Server").B(11).B(0).B(0x08).B(0x34));
            w.Token(0xE3, new TdsWriter().B(4).BVar(size.ToString()).BVar(packetSize.ToString()));
            w.Token2Done(0xFD, DoneFinal, 0, 0);
            Send(w);
            packetSize = size;
        }

        // ------------------------------------------------------------ requests
        static int SkipHeaders(byte[] d) => d.Length >= 4 ? BitConverter.ToInt32(d, 0) : 0;

        void Batch(byte[] d)
        {
            int off = SkipHeaders(d);
            string sql = Encoding.Unicode.GetString(d, off, d.Length - off);
            Respond(sql, null, false);
        }

        void Rpc(byte[] d)
        {
            var r = new TdsReader(d, SkipHeaders(d));
            var w = new TdsWriter();
            try
            {
                int nl = r.U16();
                string proc = nl == 0xFFFF ? "#" + r.U16() : r.Uni(nl);
                r.U16(); // option flags
                var pars = new List<(string name, object value)>();
                while (!r.End)
                {
                    byte peek = DataPeek(d, r.P);
                    if (peek == 0xFF || peek == 0x80 || peek == 0xFE) break;   // next RPC in a batch: not used by SqlCommand
                    string name = r.BVar(); r.U8();
                    pars.Add((name, ReadValue(r)));
                }
                string p = proc.ToLowerInvariant();
                if (p == "#10" || p == "sp_executesql" || p == "dbo.sp_executesql")
                {
                    if (pars.Count == 0) throw new SqlError("Procedure expects parameter '@statement'.");
                    var dict = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    foreach (var (name, value) in pars.Skip(2)) dict[name.StartsWith("@") ? name : "@" + name] = value;
                    Respond(Convert.ToString(pars[0].value) ?? "", dict, true);
                    return;
                }
                // The call answers with return status 0 but resets nothing, unlike SQL Server,
                // which clears session state for sp_reset_connection.
                if (p == "sp_reset_connection") { w.B(0x79).I32(0).Token2Done(0xFE, DoneFinal, 0xE0, 0); Send(w); return; }
                throw new SqlError("Could not find stored procedure '" + proc + "'.");
            }
            catch (Exception ex) when (ex is SqlError || ex is IndexOutOfRangeException || ex is ArgumentException || ex is NotSupportedException)
            {
                SendError(ex is SqlError ? ex.Message : "Malformed or unsupported RPC request: " + ex.Message, 0xFE);
            }
        }

        /// <summary>Runs work; if it takes long, watches the socket for an ATTENTION packet and interrupts SQLite.</summary>
        bool Watch(Action work)
        {
            var done = new ManualResetEventSlim(); bool attn = false;
            var th = new Thread(() =>
            {
                if (done.Wait(200)) return;
                var sock = client.Client;
                try
                {
                    while (!done.IsSet)
                    {
                        if (!sock.Poll(20000, SelectMode.SelectRead)) continue;
                        var h = new byte[8];
                        if (sock.Available == 0 || !ReadFull(h, 8)) { engine.Interrupt(); if (Engine.Verbose) Console.WriteLine("[tds] client went away"); return; }
                        var rest = new byte[Math.Max(0, ((h[2] << 8) | h[3]) - 8)];
                        ReadFull(rest, rest.Length);
                        if (h[0] == 0x06) { attn = true; engine.Interrupt(); if (Engine.Verbose) Console.WriteLine("[tds] attention"); return; }
                    }
                }
                catch (Exception) { engine.Interrupt(); }
            }) { IsBackground = true };
            th.Start();
            try { work(); }
            finally { done.Set(); th.Join(); }
            return attn;
        }

        static byte DataPeek(byte[] d, int p) => p < d.Length ? d[p] : (byte)0;

        void Respond(string sql, Dictionary<string, object> pars, bool rpc)
        {
            string error = null; List<Result> results = null;
            if (Watch(() => results = engine.Run(sql, pars, out error)))
            {   // ATTENTION (cancel / command timeout) arrived while the statement ran
                Send(new TdsWriter().Token2Done(0xFD, DoneAttn, 0, 0));
                return;
            }
            var w = new TdsWriter();
            byte doneTok = (byte)(rpc ? 0xFF : 0xFD);
            for (int i = 0; i < results.Count; i++)
            {
                var res = results[i];
                if (res.Columns != null) { WriteColumns(w, res.Columns); foreach (var row in res.Rows) WriteRow(w, res.Columns, row); }
                bool last = i == results.Count - 1 && error == null && !rpc;
                w.Token2Done(doneTok, (byte)((last ? 0 : DoneMore) | (res.Count >= 0 ? DoneCount : 0)), res.CurCmd, Math.Max(0, res.Count));
            }
            if (error != null) WriteError(w, error);
            if (rpc) { w.B(0x79).I32(error == null ? 0 : -6); w.Token2Done(0xFE, error == null ? DoneFinal : DoneError, 0xE0, 0); }
            else if (error != null || results.Count == 0) w.Token2Done(0xFD, error == null ? DoneFinal : DoneError, 0, 0);
            Send(w);
        }

        void Transaction(byte[] d)
        {
            var r = new TdsReader(d, SkipHeaders(d));
            int req = r.U16();
            var w = new TdsWriter();
            try
            {
                switch (req)
                {
                    case 5: // begin
                        engine.Exec("BEGIN");
                        tranId++;
                        w.Token(0xE3, new TdsWriter().B(8).B(8).I64(tranId).B(0));
                        break;
                    case 7: // commit
                    case 8: // rollback
                        if (!engine.InAutocommit()) engine.Exec(req == 7 ? "COMMIT" : "ROLLBACK");
                        w.Token(0xE3, new TdsWriter().B(req == 7 ? 9 : 10).B(0).B(8).I64(tranId));
                        break;
                    // Save points are accepted and do nothing here. In SQL Server they mark a
                    // point that a later rollback can return to.
                    case 9: break; // save point: ignored
                    default: throw new SqlError("Distributed transactions are not supported by this stand-in.");
                }
                w.Token2Done(0xFD, DoneFinal, 0, 0);
                Send(w);
            }
            catch (Exception ex) { SendError(ex.Message, 0xFD); }
        }

        void SendError(string msg, int doneTok)
        {
            var w = new TdsWriter(); WriteError(w, msg);
            w.Token2Done(doneTok, DoneError, 0, 0);
            Send(w);
        }

        void WriteError(TdsWriter w, string msg)
        {
            // Every error goes out as number 50000, class 16, state 1 from server
            // "SqlServerStandIn". SQL Server reports the specific number and severity of each
            // error.
            w.Token(0xAA, new TdsWriter().I32(50000).B(1).B(16).UsVar(msg.Length > 4000 ? msg.Substring(0, 4000) : msg).BVar("SqlServerStandIn").BVar("").I32(1));
        }

        // ------------------------------------------------------------ parameter values (TYPE_INFO + data)
        static object ReadValue(TdsReader r)
        {
            byte t = r.U8();
            switch (t)
            {
                case 0x1F: return null;
                case 0x30: return (long)r.U8();
                case 0x32: return r.U8() != 0;
                case 0x34: return (long)(short)r.U16();
                case 0x38: return (long)r.I32();
                case 0x7F: return r.I64();
                case 0x3B: return (double)BitConverter.ToSingle(r.Bytes(4), 0);
                case 0x3E: return BitConverter.ToDouble(r.Bytes(8), 0);
                case 0x3D: return DateTime8(r);
                case 0x3A: return SmallDateTime(r);
                case 0x3C: return Money8(r);
                case 0x7A: return (decimal)r.I32() / 10000m;
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                    {
                        r.U8(); int len = r.U8();
                        if (len == 0) return null;
                        switch (t)
                        {
                            case 0x26: return len == 1 ? r.U8() : len == 2 ? (short)r.U16() : len == 4 ? r.I32() : r.I64();
                            case 0x68: return r.U8() != 0;
                            case 0x6D: return len == 4 ? BitConverter.ToSingle(r.Bytes(4), 0) : BitConverter.ToDouble(r.Bytes(8), 0);
                            case 0x6E: return len == 4 ? (decimal)r.I32() / 10000m : Money8(r);
                            case 0x6F: return len == 4 ? SmallDateTime(r) : DateTime8(r);
                            default: return new Guid(r.Bytes(16)).ToString().ToUpperInvariant();
                        }
                    }
                case 0x6A: case 0x6C: case 0x37: case 0x3F:
                    {
                        r.U8(); r.U8(); int scale = r.U8(); int len = r.U8();
                        if (len == 0) return null;
                        bool pos = r.U8() == 1;
                        var mag = new BigInteger(r.Bytes(len - 1).Concat(new byte[] { 0 }).ToArray());
                        decimal v = (decimal)mag / (decimal)BigInteger.Pow(10, scale);
                        return pos ? v : -v;
                    }
                case 0x28: { int len = r.U8(); if (len == 0) return null; return new DateTime(1, 1, 1).AddDays(Int24(r)); }
                case 0x29: { int sc = r.U8(); int len = r.U8(); if (len == 0) return null; return new DateTime(1900, 1, 1).Add(Time(r, len, sc)); }
                case 0x2A: case 0x2B:
                    {
                        int sc = r.U8(); int len = r.U8(); if (len == 0) return null;
                        var tm = Time(r, len - (t == 0x2A ? 3 : 5), sc);
                        var dt = new DateTime(1, 1, 1).AddDays(Int24(r)).Add(tm);
                        if (t == 0x2B) dt = dt.AddMinutes((short)r.U16());
                        return dt;
                    }
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
                    {
                        int max = r.U16();
                        byte[] coll = (t == 0xA5 || t == 0xAD) ? null : r.Bytes(5);
                        byte[] data;
                        if (max == 0xFFFF) data = Plp(r);
                        else { int len = r.U16(); data = len == 0xFFFF ? null : r.Bytes(len); }
                        if (data == null) return null;
                        if (t == 0xE7 || t == 0xEF) return Encoding.Unicode.GetString(data);
                        if (t == 0xA7 || t == 0xAF) return CodePage(coll).GetString(data);
                        return data;
                    }
                case 0x23: case 0x63: case 0x22:
                    {
                        r.I32();
                        byte[] coll = t == 0x22 ? null : r.Bytes(5);
                        int len = r.I32();
                        if (len < 0) return null;
                        var data = r.Bytes(len);
                        return t == 0x63 ? Encoding.Unicode.GetString(data) : t == 0x23 ? CodePage(coll).GetString(data) : (object)data;
                    }
                case 0xF1:
                    {
                        if (r.U8() != 0) { r.BVar(); r.BVar(); r.Uni(r.U16()); }
                        var data = Plp(r);
                        return data == null ? null : Encoding.Unicode.GetString(data);
                    }
                default: throw new NotSupportedException("parameter type 0x" + t.ToString("X2"));
            }
        }

        static byte[] Plp(TdsReader r)
        {
            long total = r.I64();
            if (total == -1) return null;
            var ms = new MemoryStream();
            while (true) { int n = r.I32(); if (n == 0) break; var b = r.Bytes(n); ms.Write(b, 0, n); }
            return ms.ToArray();
        }

        static Encoding CodePage(byte[] coll)
        {
            int lcid = coll == null ? 0x0804 : (coll[0] | (coll[1] << 8) | ((coll[2] & 0x0F) << 16));
            int sort = coll == null ? 0 : coll[4];
            int cp = sort != 0 ? 1252 : lcid switch { 0x0804 => 936, 0x1004 => 936, 0x0404 => 950, 0x0C04 => 950, 0x0411 => 932, 0x0412 => 949, 0x0419 => 1251, 0x0408 => 1253, 0x041F => 1254, 0x040D => 1255, 0x0401 => 1256, 0x041E => 874, 0x042A => 1258, _ => 1252 };
            return Encoding.GetEncoding(cp);
        }

        static int Int24(TdsReader r) { var b = r.Bytes(3); return b[0] | (b[1] << 8) | (b[2] << 16); }
        static TimeSpan Time(TdsReader r, int len, int scale)
        {
            var b = r.Bytes(len); long v = 0;
            for (int i = len - 1; i >= 0; i--) v = (v << 8) | b[i];
            for (int i = scale; i < 7; i++) v *= 10;
            return new TimeSpan(v);
        }
        static DateTime DateTime8(TdsReader r) { int days = r.I32(); uint ticks = r.U32(); return new DateTime(1900, 1, 1).AddDays(days).AddMilliseconds(Math.Round(ticks * 10.0 / 3.0)); }
        static DateTime SmallDateTime(TdsReader r) { int days = r.U16(); int mins = r.U16(); return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(mins); }
        static decimal Money8(TdsReader r) { long hi = r.I32(); long lo = r.U32(); return (decimal)((hi << 32) | lo) / 10000m; }

        // ------------------------------------------------------------ result sets
        static void WriteColumns(TdsWriter w, List<Column> cols)
        {
            w.B(0x81).U16(cols.Count);
            foreach (var c in cols)
            {
                // Every result column is flagged nullable, whatever the data, and any column type
                // outside the listed cases gets no TYPE_INFO written at all.
                w.U32(0).U16(0x0001 | 0x0008);   // user type; flags: nullable, updatable unknown
                switch (c.Type)
                {
                    case ColumnType.Int1: w.B(0x26).B(1); break;
                    case ColumnType.Int2: w.B(0x26).B(2); break;
                    case ColumnType.Int4: w.B(0x26).B(4); break;
                    case ColumnType.Int8: w.B(0x26).B(8); break;
                    case ColumnType.Bit: w.B(0x68).B(1); break;
                    case ColumnType.Float: w.B(0x6D).B(8); break;
                    case ColumnType.Decimal: w.B(0x6A).B(17).B(c.Prec).B(c.Scale); break;
                    case ColumnType.DateTime: w.B(0x6F).B(8); break;
                    case ColumnType.NVarChar: w.B(0xE7).U16(8000).Bytes(Collation); break;
                    case ColumnType.NVarCharMax: w.B(0xE7).U16(0xFFFF).Bytes(Collation); break;
                    case ColumnType.VarBinaryMax: w.B(0xA5).U16(0xFFFF); break;
                }
                w.BVar(c.Name.Length > 128 ? c.Name.Substring(0, 128) : c.Name);
            }
        }

        static void WriteRow(TdsWriter w, List<Column> cols, object[] row)
        {
            w.B(0xD1);
            for (int i = 0; i < cols.Count; i++)
            {
                var v = row[i]; var c = cols[i];
                switch (c.Type)
                {
                    case ColumnType.Int1: case ColumnType.Int2: case ColumnType.Int4: case ColumnType.Int8:
                        if (v == null) { w.B(0); break; }
                        long l = (long)v;
                        if (c.Type == ColumnType.Int1) w.B(1).B((int)l); else if (c.Type == ColumnType.Int2) w.B(2).U16((int)l); else if (c.Type == ColumnType.Int4) w.B(4).I32((int)l); else w.B(8).I64(l);
                        break;
                    case ColumnType.Bit: if (v == null) w.B(0); else w.B(1).B((bool)v ? 1 : 0); break;
                    case ColumnType.Float: if (v == null) w.B(0); else w.B(8).I64(BitConverter.DoubleToInt64Bits((double)v)); break;
                    case ColumnType.Decimal:
                        {
                            if (v == null) { w.B(0); break; }
                            decimal m = (decimal)v;
                            var scaled = new BigInteger(Math.Abs(m) * (decimal)Math.Pow(10, c.Scale) + 0m);
                            var bytes = scaled.ToByteArray();
                            w.B(17).B(m < 0 ? 0 : 1);
                            for (int k = 0; k < 16; k++) w.B(k < bytes.Length ? bytes[k] : 0);
                            break;
                        }
                    case ColumnType.DateTime:
                        {
                            if (v == null) { w.B(0); break; }
                            var dt = (DateTime)v;
                            int days = (int)(dt.Date - new DateTime(1900, 1, 1)).TotalDays;
                            uint ticks = (uint)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3);
                            if (ticks >= 25920000) { ticks = 0; days++; }
                            w.B(8).I32(days).U32(ticks);
                            break;
                        }
                    case ColumnType.NVarChar:
                        if (v == null) w.U16(0xFFFF);
                        else { var b = Encoding.Unicode.GetBytes((string)v); w.U16(b.Length).Bytes(b); }
                        break;
                    case ColumnType.NVarCharMax: case ColumnType.VarBinaryMax:
                        {
                            if (v == null) { w.I64(-1); break; }
                            var b = v as byte[] ?? Encoding.Unicode.GetBytes((string)v);
                            w.I64(b.Length);
                            if (b.Length > 0) w.I32(b.Length).Bytes(b);
                            w.I32(0);
                            break;
                        }
                }
            }
        }
    }

    static class TdsWriterExtensions
    {
        public static TdsWriter Token2Done(this TdsWriter w, int token, int status, int curCmd, long count)
            => w.B(token).U16(status).U16(curCmd).I64(count);
    }
}
