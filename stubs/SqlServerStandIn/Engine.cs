// Stand-in for Microsoft SQL Server used to run the program here (SQL Server can't run on this machine).
// Runs translated statements on SQLite: one SQLite file per database, other databases ATTACHed on demand.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStandIn
{
    sealed class Param
    {
        public string Name;     // without '@'
        public string Type;     // lower-case SQL Server type name
        public object Value;    // long, double, string, byte[] or null
    }

    enum ColType { Int1, Int2, Int4, Int8, Bit, Float, Money, DateTime, Decimal, NVarChar, NVarCharMax, VarBinaryMax }

    sealed class Column { public string Name; public ColType Type; public int Scale; }

    sealed class Outcome
    {
        public string Kind;          // ROWS, COUNT, DONE, ERROR, USE
        public List<Column> Cols;
        public List<object[]> Rows;
        public long Count;
        public byte CurCmd;
        public int ErrNumber;
        public string ErrMessage;
        public string NewDb, OldDb;
    }

    sealed class SqlFail : Exception
    {
        public int Number;
        public SqlFail(int number, string msg) : base(msg) { Number = number; }
    }

    sealed class DbConn
    {
        public string Name;
        public SqliteConnection Conn;
        public sqlite3 H => Conn.Handle;
        public HashSet<string> Attached = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, Dictionary<string, string>> ColCache = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        public int CacheVersion;
    }

    /// State of one client connection (shared by its MARS sessions, as SQL Server copies a MARS batch's
    /// environment back to the connection when the batch ends) or of a start-up script.
    sealed class Session : ITranslateContext
    {
        public string Database;
        public string LoginDatabase;
        public long LastIdentity { get; set; }
        public Dictionary<string, Param> Params = new Dictionary<string, Param>(StringComparer.OrdinalIgnoreCase);
        DbConn Cur => Engine.Get(Database);

        public string DbAlias(string dbName)
        {
            string canon = Engine.CanonicalName(dbName);
            if (string.Equals(canon, Database, StringComparison.OrdinalIgnoreCase)) return null;
            var c = Cur;
            if (!c.Attached.Contains(canon))
            {
                Engine.Get(canon); // creates the file when missing
                Engine.RunRaw(c, "ATTACH DATABASE '" + Engine.PathOf(canon).Replace("'", "''") + "' AS \"" + canon + "\"", null);
                c.Attached.Add(canon);
                Engine.SchemaVersion++;
            }
            return canon;
        }

        public Dictionary<string, string> TableColumns(string schema, string table)
        {
            var c = Cur;
            if (schema != null && !c.Attached.Contains(schema) && !schema.Equals("main", StringComparison.OrdinalIgnoreCase)) return null;
            if (c.CacheVersion != Engine.SchemaVersion) { c.ColCache.Clear(); c.CacheVersion = Engine.SchemaVersion; }
            string key = (schema ?? "main") + "." + table;
            if (c.ColCache.TryGetValue(key, out var cols)) return cols;
            var r = Engine.RunRaw(c, "PRAGMA \"" + (schema ?? "main") + "\".table_info(\"" + table.Replace("\"", "\"\"") + "\")", null);
            if (r.Rows.Count > 0)
            {
                cols = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var row in r.Rows) { string n = row[1] as string; if (n != null && !cols.ContainsKey(n)) cols[n] = row[2] as string ?? ""; }
            }
            c.ColCache[key] = cols;
            return cols;
        }

        public bool IsNumericParam(string name)
        {
            if (!Params.TryGetValue(name.TrimStart('@'), out var p)) return false;
            return p.Value is long || p.Value is double;
        }

        public bool IsStringParam(string name)
        {
            if (!Params.TryGetValue(name.TrimStart('@'), out var p)) return false;
            return p.Type.Contains("char") || p.Type.Contains("text") || p.Type == "xml";
        }
    }

    sealed class RawResult
    {
        public List<string> Names = new List<string>();
        public List<string> Decls = new List<string>();
        public List<object[]> Rows = new List<object[]>();
        public int Changes;
    }

    static class Engine
    {
        public static string Folder;
        public static readonly object Lock = new object();
        public static int SchemaVersion = 1;
        static readonly Dictionary<string, DbConn> conns = new Dictionary<string, DbConn>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, string> canon = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static string CanonicalName(string name)
        {
            name = name.Trim();
            if (canon.TryGetValue(name, out var c)) return c;
            if (name.IndexOfAny(new[] { '/', '\\', '\0' }) >= 0 || name.Length == 0 || name == "." || name == "..")
                throw new SqlFail(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
            foreach (var f in Directory.GetFiles(Folder, "*.db"))
            {
                string n = Path.GetFileNameWithoutExtension(f);
                if (string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) { canon[name] = n; return n; }
            }
            canon[name] = name;
            return name;
        }

        public static string PathOf(string db) => Path.Combine(Folder, CanonicalName(db) + ".db");

        public static DbConn Get(string db)
        {
            string name = CanonicalName(db);
            if (conns.TryGetValue(name, out var c)) return c;
            var conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = PathOf(name), Pooling = false }.ToString());
            conn.Open();
            Functions.Register(conn);
            c = new DbConn { Name = name, Conn = conn };
            RunRaw(c, "PRAGMA synchronous=OFF", null);
            conns[name] = c;
            return c;
        }

        // ------------------------------------------------------------ raw execution
        static string Err(sqlite3 h) => raw.sqlite3_errmsg(h).utf8_to_string();

        public static RawResult RunRaw(DbConn c, string sql, Session s)
        {
            var h = c.H;
            int rc = raw.sqlite3_prepare_v2(h, sql, out sqlite3_stmt stmt);
            if (rc != raw.SQLITE_OK) { stmt?.Dispose(); throw MapError(Err(h)); }
            if (stmt == null || stmt.IsInvalid) return new RawResult();
            using (stmt)
            {
                int pc = raw.sqlite3_bind_parameter_count(stmt);
                for (int i = 1; i <= pc; i++)
                {
                    string pn = raw.sqlite3_bind_parameter_name(stmt, i).utf8_to_string() ?? "";
                    string key = pn.TrimStart('@', ':', '$');
                    if (s == null || !s.Params.TryGetValue(key, out var p))
                        throw new SqlFail(137, "Must declare the scalar variable \"" + pn + "\".");
                    Bind(stmt, i, p.Value);
                }
                var r = new RawResult();
                int cc = raw.sqlite3_column_count(stmt);
                for (int i = 0; i < cc; i++)
                {
                    r.Names.Add(raw.sqlite3_column_name(stmt, i).utf8_to_string() ?? "");
                    r.Decls.Add(raw.sqlite3_column_decltype(stmt, i).utf8_to_string());
                }
                while ((rc = raw.sqlite3_step(stmt)) == raw.SQLITE_ROW)
                {
                    var row = new object[cc];
                    for (int i = 0; i < cc; i++)
                    {
                        switch (raw.sqlite3_column_type(stmt, i))
                        {
                            case raw.SQLITE_INTEGER: row[i] = raw.sqlite3_column_int64(stmt, i); break;
                            case raw.SQLITE_FLOAT: row[i] = raw.sqlite3_column_double(stmt, i); break;
                            case raw.SQLITE_TEXT: row[i] = raw.sqlite3_column_text(stmt, i).utf8_to_string(); break;
                            case raw.SQLITE_BLOB: row[i] = raw.sqlite3_column_blob(stmt, i).ToArray(); break;
                            default: row[i] = null; break;
                        }
                    }
                    r.Rows.Add(row);
                }
                if (rc != raw.SQLITE_DONE) throw MapError(Err(h));
                r.Changes = raw.sqlite3_changes(h);
                return r;
            }
        }

        static void Bind(sqlite3_stmt st, int i, object v)
        {
            switch (v)
            {
                case null: raw.sqlite3_bind_null(st, i); break;
                case long l: raw.sqlite3_bind_int64(st, i, l); break;
                case int n: raw.sqlite3_bind_int64(st, i, n); break;
                case double d: raw.sqlite3_bind_double(st, i, d); break;
                case string str: raw.sqlite3_bind_text(st, i, str); break;
                case byte[] b: raw.sqlite3_bind_blob(st, i, b); break;
                default: raw.sqlite3_bind_text(st, i, Convert.ToString(v, CultureInfo.InvariantCulture)); break;
            }
        }

        static SqlFail MapError(string msg)
        {
            string m = msg ?? "";
            string after(string p) => m.Substring(m.IndexOf(p, StringComparison.Ordinal) + p.Length).Trim();
            if (m.StartsWith("no such table: ")) { var n = after("no such table: "); return new SqlFail(208, "Invalid object name '" + n + "'."); }
            if (m.StartsWith("no such column: ")) { var n = after("no such column: "); return new SqlFail(207, "Invalid column name '" + n + "'."); }
            if (m.StartsWith("duplicate column name: "))
            {
                var n = after("duplicate column name: ");
                return new SqlFail(2705, "Column names in each table must be unique. Column name '" + n + "' is specified more than once.");
            }
            if (m.StartsWith("table ") && m.EndsWith(" already exists"))
                return new SqlFail(2714, "There is already an object named '" + m.Substring(6, m.Length - 6 - 15).Trim('"') + "' in the database.");
            // Every SQLite unique failure becomes 2627 here, whereas SQL Server reports a
            // duplicate in a unique index that is not a constraint as 2601.
            if (m.StartsWith("UNIQUE constraint failed")) return new SqlFail(2627, "Violation of PRIMARY KEY or UNIQUE constraint. Cannot insert duplicate key (" + m + ").");
            if (m.StartsWith("NOT NULL constraint failed: "))
            {
                var n = after("NOT NULL constraint failed: ");
                int dot = n.LastIndexOf('.');
                return new SqlFail(515, "Cannot insert the value NULL into column '" + n.Substring(dot + 1) + "', table '" + (dot > 0 ? n.Substring(0, dot) : "") + "'; column does not allow nulls.");
            }
            if (m.Contains("syntax error")) return new SqlFail(102, "Incorrect syntax (" + m + ").");
            if (m.Contains("ambiguous column name")) return new SqlFail(209, "Ambiguous column name (" + m + ").");
            return new SqlFail(50000, m);
        }

        // ------------------------------------------------------------ batches
        public static List<Outcome> ExecuteBatch(Session s, string text, Dictionary<string, Param> prms)
        {
            var outs = new List<Outcome>();
            lock (Lock)
            {
                s.Params = prms ?? new Dictionary<string, Param>(StringComparer.OrdinalIgnoreCase);
                List<Stmt> stmts;
                try { stmts = Sql.Parse(Sql.Tokenize(text)); }
                catch (Exception ex) { outs.Add(Error(102, "Incorrect syntax: " + ex.Message)); return outs; }
                RunList(s, stmts, outs);
            }
            return outs;
        }

        static Outcome Error(int n, string m) => new Outcome { Kind = "ERROR", ErrNumber = n, ErrMessage = m };

        static void RunList(Session s, List<Stmt> list, List<Outcome> outs)
        {
            foreach (var st in list)
            {
                if (st is IfStmt ifs)
                {
                    bool cond = true;
                    if (ifs.Cond != null)
                    {
                        var toks = new List<Tok> { new Tok(TK.Ident, "SELECT"), new Tok(TK.Ident, "CASE"), new Tok(TK.Ident, "WHEN") };
                        toks.AddRange(ifs.Cond);
                        toks.AddRange(new[] { new Tok(TK.Ident, "THEN"), new Tok(TK.Num, "1"), new Tok(TK.Ident, "ELSE"), new Tok(TK.Num, "0"), new Tok(TK.Ident, "END") });
                        var tmp = new List<Outcome>();
                        RunSimple(s, toks, tmp);
                        if (tmp.Count == 1 && tmp[0].Kind == "ERROR") { outs.Add(tmp[0]); continue; }
                        cond = tmp.Count == 1 && tmp[0].Rows != null && tmp[0].Rows.Count > 0 && Convert.ToInt64(tmp[0].Rows[0][0]) == 1;
                    }
                    RunList(s, cond ? ifs.Then : ifs.Else, outs);
                }
                else RunSimple(s, ((SimpleStmt)st).T, outs);
            }
        }

        static void RunSimple(Session s, List<Tok> toks, List<Outcome> outs)
        {
            try
            {
                var plan = Sql.Translate(toks, s);
                var c = Get(s.Database);
                switch (plan.Kind)
                {
                    case "IGNORE":
                        outs.Add(new Outcome { Kind = "DONE" });
                        return;
                    case "ERROR":
                        outs.Add(Error(plan.ErrNumber, plan.ErrMessage));
                        return;
                    case "USE":
                        {
                            string old = s.Database;
                            // CanonicalName returns the name unchanged when no file matches, and
                            // Get then creates that file, so USE of an unknown database switches
                            // to a new empty one here; SQL Server instead fails with error 911.
                            string nn = CanonicalName(plan.UseDb);
                            Get(nn);
                            s.Database = nn;
                            outs.Add(new Outcome { Kind = "USE", NewDb = nn, OldDb = old });
                            return;
                        }
                    case "DDL":
                        foreach (var q in plan.Sql) { Log(q); RunRaw(c, q, s); }
                        SchemaVersion++;
                        outs.Add(new Outcome { Kind = "DONE" });
                        return;
                    case "DML":
                        {
                            Log(plan.Sql[0]);
                            var r = RunRaw(c, plan.Sql[0], s);
                            if (plan.CurCmd == 0xC3 && r.Changes > 0) s.LastIdentity = raw.sqlite3_last_insert_rowid(c.H);
                            outs.Add(new Outcome { Kind = "COUNT", Count = r.Changes, CurCmd = plan.CurCmd });
                            return;
                        }
                    default:
                        {
                            Log(plan.Sql[0]);
                            var r = RunRaw(c, plan.Sql[0], s);
                            if (r.Names.Count == 0) { outs.Add(new Outcome { Kind = "DONE" }); return; }
                            outs.Add(BuildRows(r, plan.Hints));
                            return;
                        }
                }
            }
            catch (SqlFail f) { outs.Add(Error(f.Number, f.Message)); }
            catch (Exception ex) { outs.Add(Error(50000, ex.Message)); }
        }

        public static bool Verbose;
        static void Log(string sql) { if (Verbose) Console.Error.WriteLine("[sql] " + sql); }

        // ------------------------------------------------------------ result typing
        static Outcome BuildRows(RawResult r, Dictionary<string, string> hints)
        {
            int n = r.Names.Count;
            var cols = new List<Column>();
            var rows = r.Rows.Select(x => (object[])x.Clone()).ToList();
            for (int i = 0; i < n; i++)
            {
                string name = r.Names[i];
                string decl = r.Decls[i];
                if (string.IsNullOrEmpty(decl) && hints.TryGetValue(name, out var h)) decl = h;
                var col = new Column { Name = name.StartsWith("__noname") ? "" : name };
                bool ok = false;
                if (!string.IsNullOrEmpty(decl) && MapDecl(decl, out var ct, out int scale))
                {
                    col.Type = ct; col.Scale = scale;
                    ok = ConvertColumn(rows, i, col, decl);
                }
                if (!ok) { Infer(r.Rows, i, col); ConvertColumn(rows, i, col, null); }
                cols.Add(col);
            }
            return new Outcome { Kind = "ROWS", Cols = cols, Rows = rows, Count = rows.Count, CurCmd = 0xC1 };
        }

        static bool MapDecl(string decl, out ColType t, out int scale)
        {
            string u = decl.ToUpperInvariant().Trim();
            scale = 0; t = ColType.NVarChar;
            string baseT = u, args = null;
            int lp = u.IndexOf('(');
            if (lp >= 0) { baseT = u.Substring(0, lp).Trim(); args = u.Substring(lp + 1).TrimEnd(')', ' '); }
            switch (baseT)
            {
                case "INT": case "INTEGER": t = ColType.Int4; return true;
                case "BIGINT": t = ColType.Int8; return true;
                case "SMALLINT": t = ColType.Int2; return true;
                case "TINYINT": t = ColType.Int1; return true;
                case "BIT": t = ColType.Bit; return true;
                case "FLOAT": case "REAL": case "DOUBLE": case "DOUBLE PRECISION": t = ColType.Float; return true;
                case "MONEY": case "SMALLMONEY": t = ColType.Money; return true;
                case "DATETIME": case "DATE": case "SMALLDATETIME": case "DATETIME2": case "DATETIMEOFFSET": t = ColType.DateTime; return true;
                case "DECIMAL": case "NUMERIC":
                    t = ColType.Decimal;
                    if (args != null) { var parts = args.Split(','); if (parts.Length > 1) int.TryParse(parts[1].Trim(), out scale); }
                    scale = Math.Max(0, Math.Min(scale, 38));
                    return true;
                // TIME and UNIQUEIDENTIFIER columns are sent as nvarchar text here, while SQL
                // Server returns them as its time and uniqueidentifier types, which a client reads
                // as TimeSpan and Guid.
                case "CHAR": case "VARCHAR": case "NCHAR": case "NVARCHAR": case "SYSNAME": case "UNIQUEIDENTIFIER": case "TIME":
                    {
                        t = ColType.NVarChar;
                        if (args != null && (args == "MAX" || args == "-1" || (int.TryParse(args, out int len) && len > 4000))) t = ColType.NVarCharMax;
                        return true;
                    }
                case "TEXT": case "NTEXT": case "XML": t = ColType.NVarCharMax; return true;
                case "VARBINARY": case "BINARY": case "IMAGE": case "BLOB": t = ColType.VarBinaryMax; return true;
            }
            return false;
        }

        static void Infer(List<object[]> rows, int i, Column col)
        {
            bool anyText = false, anyReal = false, anyBlob = false, anyInt = false, big = false;
            foreach (var row in rows)
            {
                switch (row[i])
                {
                    case long l: anyInt = true; if (l < int.MinValue || l > int.MaxValue) big = true; break;
                    case double _: anyReal = true; break;
                    case string _: anyText = true; break;
                    case byte[] _: anyBlob = true; break;
                }
            }
            col.Scale = 0;
            if (anyBlob) col.Type = ColType.VarBinaryMax;
            else if (anyText) col.Type = ColType.NVarChar;
            else if (anyReal) col.Type = ColType.Float;
            else if (anyInt && big) col.Type = ColType.Int8;
            else col.Type = ColType.Int4;
        }

        /// Converts column i of all rows to the CLR value sent for col.Type; false when a value does not fit.
        static bool ConvertColumn(List<object[]> rows, int i, Column col, string decl)
        {
            var conv = new object[rows.Count];
            for (int pass = 0; pass < 2; pass++)
            {
                bool ok = true;
                for (int k = 0; k < rows.Count && ok; k++)
                {
                    object v = rows[k][i];
                    if (v == null) { conv[k] = null; continue; }
                    ok = TryConv(v, col, out conv[k]);
                }
                if (ok)
                {
                    if (col.Type == ColType.NVarChar && conv.Any(x => x is string str && str.Length > 4000)) col.Type = ColType.NVarCharMax;
                    for (int k = 0; k < rows.Count; k++) rows[k][i] = conv[k];
                    return true;
                }
                // integers that do not fit the declared width go as BIGINT
                if (pass == 0 && (col.Type == ColType.Int1 || col.Type == ColType.Int2 || col.Type == ColType.Int4)) { col.Type = ColType.Int8; continue; }
                return false;
            }
            return false;
        }

        static bool TryConv(object v, Column col, out object o)
        {
            o = null;
            var inv = CultureInfo.InvariantCulture;
            switch (col.Type)
            {
                case ColType.Int1: case ColType.Int2: case ColType.Int4: case ColType.Int8:
                    {
                        long l;
                        if (v is long ll) l = ll;
                        else if (v is double d) { if (double.IsNaN(d) || Math.Abs(d) > 9e18) return false; l = (long)Math.Truncate(d); }
                        else if (v is string s)
                        {
                            s = s.Trim();
                            if (s.Length == 0) l = 0;
                            else if (!long.TryParse(s, NumberStyles.Integer, inv, out l))
                            {
                                if (decimal.TryParse(s, NumberStyles.Float, inv, out var dm)) l = (long)Math.Truncate(dm); else return false;
                            }
                        }
                        else return false;
                        switch (col.Type)
                        {
                            case ColType.Int1: if (l < 0 || l > 255) return false; o = (byte)l; return true;
                            case ColType.Int2: if (l < short.MinValue || l > short.MaxValue) return false; o = (short)l; return true;
                            case ColType.Int4: if (l < int.MinValue || l > int.MaxValue) return false; o = (int)l; return true;
                            default: o = l; return true;
                        }
                    }
                case ColType.Bit:
                    if (v is long lb) { o = lb != 0; return true; }
                    if (v is double db) { o = db != 0; return true; }
                    if (v is string sb)
                    {
                        sb = sb.Trim();
                        if (sb == "" || sb == "0" || sb.Equals("false", StringComparison.OrdinalIgnoreCase)) { o = false; return true; }
                        if (sb == "1" || sb.Equals("true", StringComparison.OrdinalIgnoreCase)) { o = true; return true; }
                    }
                    return false;
                case ColType.Float:
                    if (v is long lf) { o = (double)lf; return true; }
                    if (v is double df) { o = df; return true; }
                    if (v is string sf) { sf = sf.Trim(); if (sf == "") { o = 0.0; return true; } if (double.TryParse(sf, NumberStyles.Float, inv, out var pf)) { o = pf; return true; } }
                    return false;
                case ColType.Money: case ColType.Decimal:
                    {
                        decimal m;
                        try
                        {
                            if (v is long lm) m = lm;
                            else if (v is double dm) m = (decimal)dm;
                            else if (v is string sm) { sm = sm.Trim(); if (sm == "") m = 0; else if (!decimal.TryParse(sm, NumberStyles.Float, inv, out m)) return false; }
                            else return false;
                        }
                        catch (OverflowException) { return false; }
                        o = Math.Round(m, col.Type == ColType.Money ? 4 : col.Scale, MidpointRounding.AwayFromZero);
                        return true;
                    }
                case ColType.DateTime:
                    if (v is string sd)
                    {
                        if (sd.Trim() == "") { o = new DateTime(1900, 1, 1); return true; }
                        if (Dates.TryParse(sd, 0, out var dt)) { o = dt; return true; }
                        return false;
                    }
                    if (v is long || v is double) { o = new DateTime(1900, 1, 1).AddDays(Convert.ToDouble(v)); return true; }
                    return false;
                case ColType.NVarChar: case ColType.NVarCharMax:
                    if (v is string st) o = st;
                    else if (v is long lt) o = lt.ToString(inv);
                    else if (v is double dt2) o = dt2.ToString("R", inv);
                    else if (v is byte[] bt) o = Encoding.UTF8.GetString(bt);
                    else return false;
                    return true;
                case ColType.VarBinaryMax:
                    if (v is byte[] bb) { o = bb; return true; }
                    if (v is string sbin) { o = Encoding.UTF8.GetBytes(sbin); return true; }
                    return false;
            }
            return false;
        }
    }

    static class Dates
    {
        public const string Fmt = "yyyy-MM-dd HH:mm:ss.fff";
        static readonly string[] Iso =
        {
            "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd",
            "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm", "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyyMMdd HH:mm",
            "yyyy-MM-dd HH:mm:ss.FFFFFFFzzz", "yyyy-MM-ddTHH:mm:ss.FFFFFFFzzz", "yyyy-MM-ddTHH:mm:ssZ", "yyyy-MM-ddTHH:mm:ss.FFFFFFFZ"
        };
        static readonly string[] Dmy =
        {
            "d/M/yyyy", "d/M/yyyy H:m", "d/M/yyyy H:m:s", "d/M/yyyy H:m:s.FFF", "d/M/yy",
            "d.M.yyyy", "d.M.yyyy H:m:s", "d-M-yyyy", "d-M-yyyy H:m:s"
        };
        static readonly string[] Mdy = { "M/d/yyyy", "M/d/yyyy H:m", "M/d/yyyy H:m:s", "M/d/yyyy h:m:s tt", "M/d/yyyy H:m:s.FFF", "M/d/yy" };

        public static bool TryParse(string s, int style, out DateTime d)
        {
            s = s.Trim();
            var inv = CultureInfo.InvariantCulture;
            var st = DateTimeStyles.AllowWhiteSpaces;
            if (DateTime.TryParseExact(s, Iso, inv, st, out d)) return true;
            if (style == 103 || style == 3 || style == 104 || style == 4 || style == 105 || style == 5)
                return DateTime.TryParseExact(s, Dmy, inv, st, out d);
            if (DateTime.TryParseExact(s, Mdy, inv, st, out d)) return true;
            if (style == 0 && DateTime.TryParseExact(s, Dmy, inv, st, out d)) return true;
            return DateTime.TryParse(s, inv, st, out d);
        }

        public static DateTime? From(object v, int style)
        {
            if (v == null || v is DBNull) return null;
            if (v is string s) { if (s.Trim() == "") return new DateTime(1900, 1, 1); if (TryParse(s, style, out var d)) return d; throw new InvalidOperationException("Conversion failed when converting date and/or time from character string."); }
            if (v is long || v is double || v is int) return new DateTime(1900, 1, 1).AddDays(Convert.ToDouble(v));
            throw new InvalidOperationException("Conversion failed when converting date and/or time.");
        }

        public static string Format(DateTime d) => d.ToString(Fmt, CultureInfo.InvariantCulture);

        public static string FormatStyle(DateTime d, int style)
        {
            string f;
            switch (style)
            {
                case 1: f = "MM/dd/yy"; break;
                case 101: f = "MM/dd/yyyy"; break;
                case 3: f = "dd/MM/yy"; break;
                case 103: f = "dd/MM/yyyy"; break;
                case 4: f = "dd.MM.yy"; break;
                case 104: f = "dd.MM.yyyy"; break;
                case 5: f = "dd-MM-yy"; break;
                case 105: f = "dd-MM-yyyy"; break;
                case 8: case 108: f = "HH:mm:ss"; break;
                case 10: f = "MM-dd-yy"; break;
                case 110: f = "MM-dd-yyyy"; break;
                case 11: f = "yy/MM/dd"; break;
                case 111: f = "yyyy/MM/dd"; break;
                case 12: f = "yyMMdd"; break;
                case 112: f = "yyyyMMdd"; break;
                case 20: case 120: f = "yyyy-MM-dd HH:mm:ss"; break;
                case 21: case 121: f = "yyyy-MM-dd HH:mm:ss.fff"; break;
                case 23: f = "yyyy-MM-dd"; break;
                case 126: f = "yyyy-MM-ddTHH:mm:ss.fff"; break;
                default: f = "MMM dd yyyy h:mmtt"; break;
            }
            return d.ToString(f, CultureInfo.InvariantCulture);
        }
    }

    /// SQLite functions standing in for T-SQL built-ins.
    static class Functions
    {
        static bool N(object o) => o == null || o is DBNull;
        static string Str(object o) => o switch { string s => s, long l => l.ToString(CultureInfo.InvariantCulture), double d => d.ToString("R", CultureInfo.InvariantCulture), byte[] b => Encoding.UTF8.GetString(b), _ => Convert.ToString(o, CultureInfo.InvariantCulture) };
        static long Int(object o) => o switch { long l => l, double d => (long)d, string s => long.Parse(s.Trim(), CultureInfo.InvariantCulture), _ => Convert.ToInt64(o, CultureInfo.InvariantCulture) };

        public static void Register(SqliteConnection c)
        {
            // The text carries exact milliseconds, while SQL Server's datetime rounds to
            // increments of 1/300 second, ending in .000, .003 or .007.
            c.CreateFunction<object>("tsql_getdate", () => Dates.Format(DateTime.Now));
            c.CreateFunction<object>("tsql_getutcdate", () => Dates.Format(DateTime.UtcNow));
            c.CreateFunction<object>("tsql_newid", () => Guid.NewGuid().ToString().ToUpperInvariant());
            c.CreateFunction<object, object>("tsql_len", a => N(a) ? null : (object)(long)Str(a).TrimEnd(' ').Length);
            c.CreateFunction<object, object, object>("tsql_left", (a, n) =>
            {
                if (N(a) || N(n)) return null;
                // A negative length is clamped to 0 and gives an empty string here, both in
                // tsql_left and tsql_right; SQL Server raises an invalid length parameter error
                // instead.
                string s = Str(a); long k = Math.Max(0, Int(n));
                return k >= s.Length ? s : s.Substring(0, (int)k);
            });
            c.CreateFunction<object, object, object>("tsql_right", (a, n) =>
            {
                if (N(a) || N(n)) return null;
                string s = Str(a); long k = Math.Max(0, Int(n));
                return k >= s.Length ? s : s.Substring(s.Length - (int)k);
            });
            c.CreateFunction("tsql_charindex", (Func<object[], object>)(args =>
            {
                if (args.Length < 2 || N(args[0]) || N(args[1])) return null;
                string needle = Str(args[0]), hay = Str(args[1]);
                long start = args.Length > 2 && !N(args[2]) ? Math.Max(1, Int(args[2])) : 1;
                if (start > hay.Length) return 0L;
                // Matching always ignores case here, while SQL Server's CHARINDEX follows the
                // collation, so under a case-sensitive collation the results can differ.
                int idx = hay.IndexOf(needle, (int)start - 1, StringComparison.OrdinalIgnoreCase);
                return (long)(idx + 1);
            }));
            c.CreateFunction<object, object, object>("tsql_replicate", (a, n) =>
            {
                if (N(a) || N(n)) return null;
                long k = Int(n);
                if (k < 0) return null;
                return string.Concat(Enumerable.Repeat(Str(a), (int)k));
            });
            // Only text that double.TryParse accepts counts as numeric here; SQL Server's
            // ISNUMERIC also returns 1 for some other text, such as a lone currency sign, which
            // gives 0 here.
            c.CreateFunction<object, object>("tsql_isnumeric", a =>
                N(a) ? 0L : (a is long || a is double) ? 1L : double.TryParse(Str(a).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? 1L : 0L);
            c.CreateFunction<object, object, object>("tsql_datepart", (p, x) =>
            {
                var d = Dates.From(x, 0);
                if (d == null) return null;
                var v = d.Value;
                switch (Str(p).ToLowerInvariant())
                {
                    case "year": case "yy": case "yyyy": return (long)v.Year;
                    case "month": case "mm": case "m": return (long)v.Month;
                    case "day": case "dd": case "d": return (long)v.Day;
                    case "hour": case "hh": return (long)v.Hour;
                    case "minute": case "mi": case "n": return (long)v.Minute;
                    case "second": case "ss": case "s": return (long)v.Second;
                    case "millisecond": case "ms": return (long)v.Millisecond;
                    // Sunday is always 1 here, matching SQL Server only under the default
                    // DATEFIRST 7; this function never looks at a session DATEFIRST setting.
                    case "weekday": case "dw": return (long)v.DayOfWeek + 1;
                    case "dayofyear": case "dy": case "y": return (long)v.DayOfYear;
                    case "quarter": case "qq": case "q": return (long)((v.Month - 1) / 3 + 1);
                    case "week": case "wk": case "ww": return (long)CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(v, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
                }
                throw new InvalidOperationException("'" + Str(p) + "' is not a recognized datepart option.");
            });
            c.CreateFunction<object, object, object, object>("tsql_dateadd", (p, n, x) =>
            {
                var d = Dates.From(x, 0);
                if (d == null || N(n)) return null;
                var v = d.Value; double k = n is double dd ? dd : Int(n);
                switch (Str(p).ToLowerInvariant())
                {
                    case "year": case "yy": case "yyyy": v = v.AddYears((int)k); break;
                    case "quarter": case "qq": case "q": v = v.AddMonths(3 * (int)k); break;
                    case "month": case "mm": case "m": v = v.AddMonths((int)k); break;
                    case "day": case "dd": case "d": case "dayofyear": case "dy": case "y": case "weekday": case "dw": v = v.AddDays((int)k); break;
                    case "week": case "wk": case "ww": v = v.AddDays(7 * (int)k); break;
                    case "hour": case "hh": v = v.AddHours((int)k); break;
                    case "minute": case "mi": case "n": v = v.AddMinutes((int)k); break;
                    case "second": case "ss": case "s": v = v.AddSeconds((int)k); break;
                    case "millisecond": case "ms": v = v.AddMilliseconds((int)k); break;
                    default: throw new InvalidOperationException("'" + Str(p) + "' is not a recognized dateadd option.");
                }
                return Dates.Format(v);
            });
            c.CreateFunction<object, object, object, object>("tsql_datediff", (p, a, b) =>
            {
                var x = Dates.From(a, 0); var y = Dates.From(b, 0);
                if (x == null || y == null) return null;
                var d1 = x.Value; var d2 = y.Value;
                switch (Str(p).ToLowerInvariant())
                {
                    case "year": case "yy": case "yyyy": return (long)(d2.Year - d1.Year);
                    case "quarter": case "qq": case "q": return (long)((d2.Year * 4 + (d2.Month - 1) / 3) - (d1.Year * 4 + (d1.Month - 1) / 3));
                    case "month": case "mm": case "m": return (long)((d2.Year * 12 + d2.Month) - (d1.Year * 12 + d1.Month));
                    case "day": case "dd": case "d": case "dayofyear": case "dy": case "y": return (long)(d2.Date - d1.Date).TotalDays;
                    case "week": case "wk": case "ww": return (long)Math.Floor(((d2.Date - d1.Date).TotalDays + (int)d1.DayOfWeek) / 7.0);
                    case "hour": case "hh": return (long)(new DateTime(d2.Year, d2.Month, d2.Day, d2.Hour, 0, 0) - new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, 0, 0)).TotalHours;
                    case "minute": case "mi": case "n": return (long)(Trunc(d2, TimeSpan.TicksPerMinute) - Trunc(d1, TimeSpan.TicksPerMinute)).TotalMinutes;
                    case "second": case "ss": case "s": return (long)(Trunc(d2, TimeSpan.TicksPerSecond) - Trunc(d1, TimeSpan.TicksPerSecond)).TotalSeconds;
                    // The result is a long here, while SQL Server's DATEDIFF returns int and
                    // raises an overflow error when the span does not fit, for example
                    // milliseconds across more than about 24 days.
                    case "millisecond": case "ms": return (long)(d2 - d1).TotalMilliseconds;
                }
                throw new InvalidOperationException("'" + Str(p) + "' is not a recognized datediff option.");
            });
            // tsql_todate(x, style, dateOnly): CONVERT/CAST to datetime or date
            c.CreateFunction<object, object, object, object>("tsql_todate", (x, style, dateOnly) =>
            {
                var d = Dates.From(x, N(style) ? 0 : (int)Int(style));
                if (d == null) return null;
                return Dates.Format(!N(dateOnly) && Int(dateOnly) == 1 ? d.Value.Date : d.Value);
            });
            // tsql_fmtdate(x, style): CONVERT(varchar, x, style); non-dates are returned as text
            c.CreateFunction<object, object, object>("tsql_fmtdate", (x, style) =>
            {
                if (N(x)) return null;
                if (x is string s && Dates.TryParse(s, 0, out var d) && s.Trim().Length >= 8 && !N(style))
                    return Dates.FormatStyle(d, (int)Int(style));
                return Str(x);
            });
        }

        static DateTime Trunc(DateTime d, long ticks) => new DateTime(d.Ticks - d.Ticks % ticks);
    }
}
