// Stand-in for Microsoft SQL Server used to run the program here (SQL Server can't run on this machine).
// T-SQL tokenizer, statement splitter and the T-SQL -> SQLite rewriting (only what the project uses).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    enum TK { Ident, QIdent, Str, Num, Param, Var, Op, LP, RP, Comma, Dot, Semi }

    sealed class Tok
    {
        public TK K;
        public string V;   // Ident: text; QIdent: name without quotes; Str: content; others: text
        public Tok(TK k, string v) { K = k; V = v; }
        public bool Is(string kw) => K == TK.Ident && string.Equals(V, kw, StringComparison.OrdinalIgnoreCase);
        public bool IsName => K == TK.Ident || K == TK.QIdent;
        public string Up => V.ToUpperInvariant();
        public string Emit()
        {
            switch (K)
            {
                case TK.QIdent: return "\"" + V.Replace("\"", "\"\"") + "\"";
                case TK.Str: return "'" + V.Replace("'", "''") + "'";
                default: return V;
            }
        }
        public override string ToString() => Emit();
    }

    abstract class Stmt { }
    sealed class SimpleStmt : Stmt { public List<Tok> T; }
    sealed class IfStmt : Stmt { public List<Tok> Cond; public List<Stmt> Then = new List<Stmt>(), Else = new List<Stmt>(); }

    /// What the executor needs to run one T-SQL statement.
    sealed class Plan
    {
        public string Kind;            // QUERY, DML, DDL, IGNORE, USE, ERROR
        public byte CurCmd;            // DONE curcmd for DML
        public List<string> Sql = new List<string>();
        public Dictionary<string, string> Hints = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string UseDb;
        public int ErrNumber;
        public string ErrMessage;
    }

    interface ITranslateContext
    {
        string DbAlias(string dbName);                     // schema alias of another database (attached), null for the current one
        Dictionary<string, string> TableColumns(string schema, string table); // column -> declared type, null if no such table
        bool IsStringParam(string name);
        bool IsNumericParam(string name);
        long LastIdentity { get; }
    }

    static class Sql
    {
        // ---------------------------------------------------------------- tokenizer
        static bool IdStart(char c) => char.IsLetter(c) || c == '_' || c == '#';
        static bool IdChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$' || c == '@';

        public static List<Tok> Tokenize(string s)
        {
            var r = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && s[i + 1] == '*')
                {
                    int d = 0;
                    while (i < n)
                    {
                        if (i + 1 < n && s[i] == '/' && s[i + 1] == '*') { d++; i += 2; }
                        else if (i + 1 < n && s[i] == '*' && s[i + 1] == '/') { d--; i += 2; if (d == 0) break; }
                        else i++;
                    }
                    continue;
                }
                if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; c = '\''; }
                if (c == '\'' || c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : c;
                    var sb = new StringBuilder();
                    i++;
                    while (i < n)
                    {
                        if (s[i] == close)
                        {
                            if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; }
                            i++; break;
                        }
                        sb.Append(s[i++]);
                    }
                    r.Add(new Tok(c == '\'' ? TK.Str : TK.QIdent, sb.ToString()));
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    int st = i;
                    if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
                    {
                        i += 2;
                        while (i < n && Uri.IsHexDigit(s[i])) i++;
                    }
                    else
                    {
                        while (i < n && char.IsDigit(s[i])) i++;
                        if (i < n && s[i] == '.') { i++; while (i < n && char.IsDigit(s[i])) i++; }
                        if (i < n && (s[i] == 'e' || s[i] == 'E'))
                        {
                            int j = i + 1;
                            if (j < n && (s[j] == '+' || s[j] == '-')) j++;
                            if (j < n && char.IsDigit(s[j])) { i = j; while (i < n && char.IsDigit(s[i])) i++; }
                        }
                    }
                    r.Add(new Tok(TK.Num, s.Substring(st, i - st)));
                    continue;
                }
                if (c == '@')
                {
                    int st = i; i++;
                    bool var = i < n && s[i] == '@';
                    if (var) i++;
                    while (i < n && IdChar(s[i])) i++;
                    r.Add(new Tok(var ? TK.Var : TK.Param, s.Substring(st, i - st)));
                    continue;
                }
                if (IdStart(c))
                {
                    int st = i;
                    while (i < n && IdChar(s[i])) i++;
                    string w = s.Substring(st, i - st);
                    r.Add(w.StartsWith("#") ? new Tok(TK.QIdent, w) : new Tok(TK.Ident, w));
                    continue;
                }
                switch (c)
                {
                    case '(': r.Add(new Tok(TK.LP, "(")); i++; continue;
                    case ')': r.Add(new Tok(TK.RP, ")")); i++; continue;
                    case ',': r.Add(new Tok(TK.Comma, ",")); i++; continue;
                    case '.': r.Add(new Tok(TK.Dot, ".")); i++; continue;
                    case ';': r.Add(new Tok(TK.Semi, ";")); i++; continue;
                }
                if (i + 1 < n)
                {
                    string two = s.Substring(i, 2);
                    if (two == "<>" || two == "!=" || two == ">=" || two == "<=" || two == "||" || two == "!<" || two == "!>")
                    {
                        r.Add(new Tok(TK.Op, two == "!<" ? ">=" : two == "!>" ? "<=" : two)); i += 2; continue;
                    }
                }
                r.Add(new Tok(TK.Op, c.ToString()));
                i++;
            }
            return r;
        }

        public static string Emit(IEnumerable<Tok> toks) => string.Join(" ", toks.Select(t => t.Emit()));

        // ---------------------------------------------------------------- statement splitting
        static readonly HashSet<string> StartKw = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT","INSERT","UPDATE","DELETE","CREATE","ALTER","DROP","TRUNCATE","USE","SET","DECLARE",
            "EXEC","EXECUTE","PRINT","BEGIN","COMMIT","ROLLBACK","IF","WHILE","RETURN","GRANT"
        };

        /// Splits a batch into statements: at ';' or where a statement keyword starts a new statement.
        public static List<Stmt> Parse(List<Tok> t)
        {
            int i = 0;
            return ParseList(t, ref i, false);
        }

        static List<Stmt> ParseList(List<Tok> t, ref int i, bool inBlock)
        {
            var list = new List<Stmt>();
            while (i < t.Count)
            {
                if (t[i].K == TK.Semi) { i++; continue; }
                if (inBlock && t[i].Is("END")) { i++; break; }
                list.Add(ParseOne(t, ref i));
            }
            return list;
        }

        static bool IsBeginBlock(List<Tok> t, int i) =>
            t[i].Is("BEGIN") && !(i + 1 < t.Count && (t[i + 1].Is("TRAN") || t[i + 1].Is("TRANSACTION") || t[i + 1].Is("DISTRIBUTED")));

        static List<Stmt> ParseBody(List<Tok> t, ref int i)
        {
            while (i < t.Count && t[i].K == TK.Semi) i++;
            if (i >= t.Count) return new List<Stmt>();
            if (IsBeginBlock(t, i)) { i++; return ParseList(t, ref i, true); }
            return new List<Stmt> { ParseOne(t, ref i) };
        }

        static Stmt ParseOne(List<Tok> t, ref int i)
        {
            if (t[i].Is("IF"))
            {
                i++;
                int s = i, depth = 0;
                while (i < t.Count)
                {
                    if (t[i].K == TK.LP) depth++;
                    else if (t[i].K == TK.RP) depth--;
                    else if (depth == 0 && i > s && t[i].K == TK.Ident && StartKw.Contains(t[i].V)) break;
                    i++;
                }
                var st = new IfStmt { Cond = t.GetRange(s, i - s) };
                st.Then = ParseBody(t, ref i);
                int save = i;
                while (i < t.Count && t[i].K == TK.Semi) i++;
                if (i < t.Count && t[i].Is("ELSE")) { i++; st.Else = ParseBody(t, ref i); }
                else i = save;
                return st;
            }
            if (IsBeginBlock(t, i))
            {
                i++;
                var inner = ParseList(t, ref i, true);
                var blk = new IfStmt { Cond = null, Then = inner };
                return blk;
            }
            int start = i, d = 0, caseDepth = 0;
            i++;
            while (i < t.Count)
            {
                var tk = t[i];
                if (tk.K == TK.LP) d++;
                else if (tk.K == TK.RP) d--;
                else if (d == 0)
                {
                    if (tk.K == TK.Semi) break;
                    if (tk.Is("CASE")) caseDepth++;
                    else if (tk.Is("END")) { if (caseDepth > 0) caseDepth--; else break; }
                    else if (tk.Is("ELSE") && caseDepth == 0) break;
                    else if (tk.K == TK.Ident && StartKw.Contains(tk.V) && !Continues(t, start, i)) break;
                }
                i++;
            }
            return new SimpleStmt { T = t.GetRange(start, i - start) };
        }

        static bool SeenAtDepth0(List<Tok> t, int from, int to, string kw)
        {
            int d = 0;
            for (int k = from; k < to; k++)
            {
                if (t[k].K == TK.LP) d++;
                else if (t[k].K == TK.RP) d--;
                else if (d == 0 && t[k].Is(kw)) return true;
            }
            return false;
        }

        static bool Continues(List<Tok> t, int st, int i)
        {
            string first = t[st].Up, kw = t[i].Up;
            var prev = t[i - 1];
            switch (kw)
            {
                case "SELECT":
                    if (prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT")) return true;
                    if (first == "INSERT" && !SeenAtDepth0(t, st, i, "VALUES")) return true;
                    if (first == "WITH") return true;
                    if (first == "CREATE" && SeenAtDepth0(t, st, i, "VIEW")) return true;
                    return false;
                case "INSERT": case "UPDATE": case "DELETE":
                    return prev.Is("ON") || prev.Is("FOR") || prev.Is("AFTER") || prev.Is("OF");
                case "SET":
                    if (first == "UPDATE" && !SeenAtDepth0(t, st, i, "SET")) return true;
                    if (prev.Is("DELETE") || prev.Is("UPDATE")) return true;
                    return first == "ALTER" && !t[st + 1].Is("TABLE");
                case "DROP": case "ALTER":
                    return first == "ALTER";
                case "IF":
                    return prev.Is("TABLE") || prev.Is("VIEW") || prev.Is("INDEX") || prev.Is("TRIGGER") || prev.Is("DROP");
                case "EXEC": case "EXECUTE":
                    return first == "INSERT";
            }
            return false;
        }

        // ---------------------------------------------------------------- helpers
        public static int Match(List<Tok> t, int lp)
        {
            int d = 0;
            for (int k = lp; k < t.Count; k++)
            {
                if (t[k].K == TK.LP) d++;
                else if (t[k].K == TK.RP && --d == 0) return k;
            }
            return t.Count - 1;
        }

        static int MatchBack(List<Tok> t, int rp)
        {
            int d = 0;
            for (int k = rp; k >= 0; k--)
            {
                if (t[k].K == TK.RP) d++;
                else if (t[k].K == TK.LP && --d == 0) return k;
            }
            return 0;
        }

        /// Ranges [s,e) of comma separated items at depth 0 between from and to.
        static List<(int s, int e)> SplitCommas(List<Tok> t, int from, int to)
        {
            var r = new List<(int, int)>();
            int d = 0, s = from;
            for (int k = from; k < to; k++)
            {
                if (t[k].K == TK.LP) d++;
                else if (t[k].K == TK.RP) d--;
                else if (d == 0 && t[k].K == TK.Comma) { r.Add((s, k)); s = k + 1; }
            }
            if (to > s || r.Count > 0) r.Add((s, to));
            return r;
        }

        static Tok Id(string v) => new Tok(TK.Ident, v);
        static Tok S(string v) => new Tok(TK.Str, v);
        static Tok LP() => new Tok(TK.LP, "(");
        static Tok RP() => new Tok(TK.RP, ")");
        static Tok Comma() => new Tok(TK.Comma, ",");
        static Tok Num(string v) => new Tok(TK.Num, v);

        static readonly HashSet<string> TableHints = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "NOLOCK","READUNCOMMITTED","ROWLOCK","UPDLOCK","HOLDLOCK","NOWAIT","READPAST","TABLOCK","TABLOCKX",
            "PAGLOCK","XLOCK","READCOMMITTED","REPEATABLEREAD","SERIALIZABLE","FORCESEEK","FORCESCAN"
        };

        static bool IsHintList(List<Tok> t, int lp, int rp)
        {
            if (rp <= lp + 1) return false;
            for (int k = lp + 1; k < rp; k++)
                if (!(t[k].K == TK.Comma || (t[k].K == TK.Ident && TableHints.Contains(t[k].V)))) return false;
            return true;
        }

        // ---------------------------------------------------------------- translation of one statement
        public static Plan Translate(List<Tok> src, ITranslateContext ctx)
        {
            var p = new Plan();
            var t = new List<Tok>(src);
            if (t.Count == 0) { p.Kind = "IGNORE"; return p; }

            // table hints, COLLATE, OPTION(...)
            for (int k = 0; k < t.Count; k++)
            {
                // Table hints such as NOLOCK, UPDLOCK or TABLOCK are removed and have no effect on
                // locking, whereas SQL Server applies them.
                if (t[k].Is("WITH") && k + 1 < t.Count && t[k + 1].K == TK.LP)
                {
                    int rp = Match(t, k + 1);
                    if (IsHintList(t, k + 1, rp)) { t.RemoveRange(k, rp - k + 1); k--; continue; }
                }
                if (t[k].K == TK.LP && k > 0 && t[k - 1].IsName)
                {
                    int rp = Match(t, k);
                    if (IsHintList(t, k, rp) && (rp - k) == 2) { t.RemoveRange(k, rp - k + 1); k--; continue; }
                }
                // COLLATE clauses are dropped, so the comparison uses the column's own collation
                // rather than the one named, unlike SQL Server.
                if (t[k].Is("COLLATE") && k + 1 < t.Count && t[k + 1].IsName) { t.RemoveRange(k, 2); k--; continue; }
                // OPTION(...) query hints are discarded without effect.
                if (t[k].Is("OPTION") && k + 1 < t.Count && t[k + 1].K == TK.LP)
                {
                    int rp = Match(t, k + 1);
                    t.RemoveRange(k, rp - k + 1); k--; continue;
                }
            }

            string first = t[0].Up;
            switch (first)
            {
                case "SET": case "PRINT": case "COMMIT": case "ROLLBACK": case "SAVE": case "GRANT": case "DECLARE": case "RETURN": case "WHILE":
                    p.Kind = "IGNORE"; return p;
                // BEGIN TRAN and BEGIN DISTRIBUTED TRANSACTION are also ignored. No transaction is
                // opened, so a later ROLLBACK undoes nothing, unlike in SQL Server.
                case "BEGIN":
                    p.Kind = "IGNORE"; return p;
                case "USE":
                    p.Kind = "USE"; p.UseDb = t.Count > 1 ? t[1].V : ""; return p;
                case "EXEC": case "EXECUTE":
                    // Every EXEC fails with error 2812, even when a procedure of that name exists.
                    // SQL Server runs the procedure if it exists.
                    p.Kind = "ERROR"; p.ErrNumber = 2812;
                    p.ErrMessage = "Could not find stored procedure '" + (t.Count > 1 ? t[1].V : "") + "'.";
                    return p;
            }

            RewriteNames(t, ctx);

            if (first == "CREATE" && t.Count > 2 && t[1].Is("TABLE")) return CreateTable(t, ctx, p);
            if (first == "ALTER") return AlterTable(t, ctx, p);
            if (first == "TRUNCATE" && t.Count > 2)
            {
                p.Kind = "DDL";
                p.Sql.Add("DELETE FROM " + Emit(t.Skip(2)));
                return p;
            }
            if (first == "CREATE" || first == "DROP")
            {
                // CLUSTERED and NONCLUSTERED are dropped, so every index becomes an ordinary
                // SQLite index and no table is stored in index order.
                t.RemoveAll(x => x.Is("CLUSTERED") || x.Is("NONCLUSTERED"));
                Top(t);
                p.Kind = "DDL";
                var ddl = Functions(t, 0, t.Count, ctx);
                Concat(ddl, ctx, StatementColumns(ddl, ctx));
                p.Sql.Add(Emit(ddl));
                return p;
            }

            // DELETE t WHERE ... / INSERT t (...) VALUES: FROM and INTO are optional in T-SQL
            if (first == "DELETE" && t.Count > 1 && t[1].IsName && !t[1].Is("FROM")) t.Insert(1, Id("FROM"));
            if (first == "INSERT" && t.Count > 1 && t[1].IsName && !t[1].Is("INTO")) t.Insert(1, Id("INTO"));
            Top(t);
            if (first == "SELECT") SelectList(t, ctx, p);
            var o = Functions(t, 0, t.Count, ctx);
            var cols = StatementColumns(o, ctx);
            foreach (var key in p.Hints.Keys.ToList())
            {
                string h = p.Hints[key];
                if (!h.StartsWith("col:")) continue;
                if (cols.TryGetValue(h.Substring(4), out var decl) && !string.IsNullOrEmpty(decl)) p.Hints[key] = decl;
                else p.Hints.Remove(key);
            }
            Concat(o, ctx, cols);
            if (first == "SELECT") OrderBy(o, ctx);

            switch (first)
            {
                case "SELECT": case "WITH": case "VALUES": p.Kind = "QUERY"; break;
                case "INSERT": p.Kind = "DML"; p.CurCmd = 0xC3; break;
                case "UPDATE": p.Kind = "DML"; p.CurCmd = 0xC5; break;
                case "DELETE": p.Kind = "DML"; p.CurCmd = 0xC4; break;
                default: p.Kind = "DDL"; break;
            }
            p.Sql.Add(Emit(o));
            return p;
        }

        /// DB..T, [DB]..T, DB.dbo.T -> alias.T (or T for the current database); dbo.X -> X.
        static void RewriteNames(List<Tok> t, ITranslateContext ctx)
        {
            for (int k = 0; k + 3 < t.Count; k++)
            {
                if (k > 0 && t[k - 1].K == TK.Dot) continue;
                if (!t[k].IsName || t[k + 1].K != TK.Dot) continue;
                bool twoDots = t[k + 2].K == TK.Dot && t[k + 3].IsName;
                bool dboMid = t[k + 2].IsName && (t[k + 2].V.Equals("dbo", StringComparison.OrdinalIgnoreCase)) && k + 4 < t.Count && t[k + 3].K == TK.Dot && t[k + 4].IsName
                              && !t[k].V.Equals("dbo", StringComparison.OrdinalIgnoreCase);
                if (!twoDots && !dboMid) continue;
                int objIdx = twoDots ? k + 3 : k + 4;
                string alias = ctx.DbAlias(t[k].V);
                var obj = t[objIdx];
                t.RemoveRange(k, objIdx - k + 1);
                if (alias == null) t.Insert(k, obj);
                else t.InsertRange(k, new[] { new Tok(TK.QIdent, alias), new Tok(TK.Dot, "."), obj });
            }
            for (int k = 0; k + 2 < t.Count; k++)
            {
                if (t[k].IsName && t[k].V.Equals("dbo", StringComparison.OrdinalIgnoreCase) && t[k + 1].K == TK.Dot && t[k + 2].IsName
                    && !(k > 0 && t[k - 1].K == TK.Dot))
                {
                    t.RemoveRange(k, 2);
                }
            }
        }

        /// SELECT [DISTINCT] TOP n / TOP (n) ... -> SELECT ... LIMIT n
        static void Top(List<Tok> t)
        {
            for (int k = 0; k < t.Count; k++)
            {
                if (!t[k].Is("SELECT")) continue;
                int j = k + 1;
                if (j < t.Count && (t[j].Is("DISTINCT") || t[j].Is("ALL"))) j++;
                if (j + 1 >= t.Count || !t[j].Is("TOP")) continue;
                List<Tok> n;
                int end;
                if (t[j + 1].K == TK.LP) { end = Match(t, j + 1); n = t.GetRange(j + 1, end - j); }
                else { end = j + 1; n = new List<Tok> { t[j + 1] }; }
                int rem = end - j + 1;
                // PERCENT and WITH TIES are removed and n becomes a row count. TOP 10 PERCENT
                // returns at most 10 rows, not a tenth of the rows as in SQL Server, and tied rows
                // past the limit are left out.
                if (end + 1 < t.Count && t[end + 1].Is("PERCENT")) rem++;
                if (j + rem + 1 < t.Count && t[j + rem].Is("WITH") && t[j + rem + 1].Is("TIES")) rem += 2;
                t.RemoveRange(j, rem);
                // find the end of this SELECT
                int d = 0, q = k + 1;
                for (; q < t.Count; q++)
                {
                    if (t[q].K == TK.LP) d++;
                    else if (t[q].K == TK.RP) { if (d == 0) break; d--; }
                    else if (d == 0 && (t[q].K == TK.Semi || t[q].Is("UNION") || t[q].Is("EXCEPT") || t[q].Is("INTERSECT"))) break;
                }
                var ins = new List<Tok> { Id("LIMIT") };
                ins.AddRange(n);
                t.InsertRange(q, ins);
            }
        }

        static bool IsColRef(List<Tok> t, int s, int e)
        {
            if (e <= s) return false;
            for (int k = s; k < e; k++)
            {
                bool even = (k - s) % 2 == 0;
                if (even && !t[k].IsName) return false;
                if (!even && t[k].K != TK.Dot) return false;
            }
            return (e - s) % 2 == 1 && !t[e - 1].Is("NULL");
        }

        static readonly HashSet<string> NotAlias = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "END", "NULL", "FROM", "AND", "OR", "NOT", "THEN", "ELSE", "DISTINCT", "ALL" };

        static string TypeText(List<Tok> t, int s, int e)
        {
            var sb = new StringBuilder();
            for (int k = s; k < e; k++) sb.Append(t[k].V);
            return sb.ToString().ToUpperInvariant();
        }

        /// Top-level select list: adds an alias to unnamed expressions (sent as "" like SQL Server does)
        /// and records the T-SQL type of CAST/CONVERT/aggregate columns for the result metadata.
        static void SelectList(List<Tok> t, ITranslateContext ctx, Plan p)
        {
            int s = 1;
            if (s < t.Count && (t[s].Is("DISTINCT") || t[s].Is("ALL"))) s++;
            int e = s, d = 0;
            for (; e < t.Count; e++)
            {
                if (t[e].K == TK.LP) d++;
                else if (t[e].K == TK.RP) d--;
                else if (d == 0 && (t[e].Is("FROM") || t[e].Is("INTO") || t[e].Is("UNION") || t[e].Is("EXCEPT") || t[e].Is("INTERSECT")
                          || t[e].Is("ORDER") || t[e].Is("GROUP") || t[e].Is("HAVING") || t[e].Is("WHERE") || t[e].Is("LIMIT") || t[e].K == TK.Semi)) break;
            }
            var items = SplitCommas(t, s, e);
            int noname = 0;
            for (int ii = items.Count - 1; ii >= 0; ii--)
            {
                var (a, b) = items[ii];
                if (b <= a) continue;
                if (t[b - 1].V == "*") continue;
                string alias = null;
                int exprEnd = b;
                if (b - a >= 3 && t[b - 2].Is("AS") && (t[b - 1].IsName || t[b - 1].K == TK.Str)) { alias = t[b - 1].V; exprEnd = b - 2; }
                else if (b - a >= 2 && (t[b - 1].IsName) && !NotAlias.Contains(t[b - 1].V) && t[b - 2].K != TK.Dot
                         && (t[b - 2].K == TK.RP || t[b - 2].IsName || t[b - 2].K == TK.Str || t[b - 2].K == TK.Num || t[b - 2].K == TK.Param || t[b - 2].K == TK.Var)
                         && !(t[b - 2].K == TK.Ident && (t[b - 2].Is("DISTINCT") || t[b - 2].Is("ALL"))))
                { alias = t[b - 1].V; exprEnd = b - 1; }
                else if (b - a >= 3 && t[a].IsName && t[a + 1].K == TK.Op && t[a + 1].V == "=")
                {
                    // alias = expr
                    alias = t[a].V;
                    var exprToks = t.GetRange(a + 2, b - a - 2);
                    t.RemoveRange(a, b - a);
                    t.InsertRange(a, exprToks);
                    b = a + exprToks.Count;
                    t.Insert(b, Id("AS")); t.Insert(b + 1, new Tok(TK.QIdent, alias));
                    exprEnd = b;
                }
                if (alias == null && IsColRef(t, a, b)) continue;
                if (alias == null && t[a].K == TK.LP && Match(t, a) == b - 1 && IsColRef(t, a + 1, b - 1))
                {
                    // (col) as in SELECT DISTINCT(col): keeps the column's name
                    t.Insert(b, Id("AS"));
                    t.Insert(b + 1, new Tok(TK.QIdent, t[b - 2].V));
                    continue;
                }
                string hint = Hint(t, a, exprEnd);
                if (alias == null)
                {
                    alias = "__noname" + (noname++);
                    t.Insert(b, Id("AS"));
                    t.Insert(b + 1, new Tok(TK.QIdent, alias));
                }
                if (hint != null) p.Hints[alias] = hint;
            }
        }

        static string Hint(List<Tok> t, int a, int e)
        {
            if (e - a == 1 && t[a].K == TK.Var && t[a].V.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase)) return "NUMERIC(38,0)";
            if (e - a == 3 && t[a].Is("SCOPE_IDENTITY")) return "NUMERIC(38,0)";
            if (e - a < 3 || t[a].K != TK.Ident || t[a + 1].K != TK.LP || Match(t, a + 1) != e - 1) return null;
            string fn = t[a].Up;
            int close = e - 1;
            switch (fn)
            {
                case "CAST": case "TRY_CAST":
                    {
                        int d = 0;
                        for (int k = a + 2; k < close; k++)
                        {
                            if (t[k].K == TK.LP) d++; else if (t[k].K == TK.RP) d--;
                            else if (d == 0 && t[k].Is("AS")) return TypeText(t, k + 1, close);
                        }
                        return null;
                    }
                case "CONVERT": case "TRY_CONVERT":
                    {
                        var args = SplitCommas(t, a + 2, close);
                        return args.Count > 0 ? TypeText(t, args[0].s, args[0].e) : null;
                    }
                case "COUNT": return "INT";
                case "GETDATE": case "SYSDATETIME": case "GETUTCDATE": case "DATEADD": return "DATETIME";
                case "COUNT_BIG": return "BIGINT";
                case "SUM": case "MIN": case "MAX": case "AVG": case "ISNULL": case "COALESCE":
                    {
                        var args = SplitCommas(t, a + 2, close);
                        if (args.Count == 0) return null;
                        int s = args[0].s;
                        if (t[s].Is("DISTINCT")) s++;
                        if (IsColRef(t, s, args[0].e)) return "col:" + t[args[0].e - 1].V;
                        return null;
                    }
            }
            return null;
        }

        // ---------------------------------------------------------------- functions
        static List<Tok> Functions(List<Tok> t, int s, int e, ITranslateContext ctx)
        {
            var o = new List<Tok>();
            for (int i = s; i < e; i++)
            {
                var tk = t[i];
                if (tk.K == TK.Var)
                {
                    string v = tk.V.ToUpperInvariant();
                    // @@IDENTITY and SCOPE_IDENTITY() both become the same context value, fixed
                    // when the statement is translated. SQL Server keeps them apart: @@IDENTITY
                    // also sees identity values produced by triggers in other scopes.
                    if (v == "@@IDENTITY") { o.Add(Num(ctx.LastIdentity.ToString(CultureInfo.InvariantCulture))); continue; }
                    // SQLite's changes() counts only rows touched by the last INSERT, UPDATE or
                    // DELETE. So @@ROWCOUNT after a SELECT does not give the number of rows
                    // returned, as it does in SQL Server.
                    if (v == "@@ROWCOUNT") { o.Add(Id("changes")); o.Add(LP()); o.Add(RP()); continue; }
                    // @@VERSION is a fixed text here instead of the server's version string.
                    if (v == "@@VERSION") { o.Add(S("Microsoft SQL Server stand-in (SQLite)")); continue; }
                    // @@SPID is always 51 here, while SQL Server returns the current session's id.
                    if (v == "@@SPID") { o.Add(Num("51")); continue; }
                    o.Add(tk); continue;
                }
                if (tk.Is("CURRENT_TIMESTAMP")) { o.AddRange(Call("tsql_getdate")); continue; }
                if (tk.K != TK.Ident || i + 1 >= e || t[i + 1].K != TK.LP || (i > s && t[i - 1].K == TK.Dot))
                {
                    o.Add(tk); continue;
                }
                int close = Match(t, i + 1);
                if (close >= e) close = e - 1;
                var args = SplitCommas(t, i + 2, close);
                List<Tok> A(int k) => k < args.Count ? Functions(t, args[k].s, args[k].e, ctx) : new List<Tok> { Id("NULL") };
                string fn = tk.Up;
                switch (fn)
                {
                    case "GETDATE": case "SYSDATETIME": o.AddRange(Call("tsql_getdate")); break;
                    case "GETUTCDATE": case "SYSUTCDATETIME": o.AddRange(Call("tsql_getutcdate")); break;
                    case "NEWID": o.AddRange(Call("tsql_newid")); break;
                    // SCOPE_IDENTITY() gets the same value as @@IDENTITY, with no limit to the
                    // current scope.
                    case "SCOPE_IDENTITY": o.Add(Num(ctx.LastIdentity.ToString(CultureInfo.InvariantCulture))); break;
                    case "ISNULL": o.AddRange(Call("ifnull", A(0), A(1))); break;
                    case "LEN": o.AddRange(Call("tsql_len", A(0))); break;
                    case "LEFT": o.AddRange(Call("tsql_left", A(0), A(1))); break;
                    case "RIGHT": o.AddRange(Call("tsql_right", A(0), A(1))); break;
                    case "CHARINDEX": o.AddRange(args.Count > 2 ? Call("tsql_charindex", A(0), A(1), A(2)) : Call("tsql_charindex", A(0), A(1))); break;
                    case "SUBSTRING": o.AddRange(Call("substr", A(0), A(1), A(2))); break;
                    case "REPLICATE": o.AddRange(Call("tsql_replicate", A(0), A(1))); break;
                    case "SPACE": o.AddRange(Call("tsql_replicate", new List<Tok> { S(" ") }, A(0))); break;
                    case "ISNUMERIC": o.AddRange(Call("tsql_isnumeric", A(0))); break;
                    case "YEAR": case "MONTH": case "DAY":
                        o.AddRange(AsInteger(Call("tsql_datepart", new List<Tok> { S(fn.ToLowerInvariant()) }, A(0)))); break;
                    case "DATEPART":
                        o.AddRange(AsInteger(Call("tsql_datepart", new List<Tok> { S(args.Count > 0 ? t[args[0].s].V.ToLowerInvariant() : "") }, A(1)))); break;
                    case "DATEADD":
                        o.AddRange(Call("tsql_dateadd", new List<Tok> { S(args.Count > 0 ? t[args[0].s].V.ToLowerInvariant() : "") }, A(1), A(2))); break;
                    case "DATEDIFF":
                        o.AddRange(Call("tsql_datediff", new List<Tok> { S(args.Count > 0 ? t[args[0].s].V.ToLowerInvariant() : "") }, A(1), A(2))); break;
                    case "CONVERT": case "TRY_CONVERT":
                        if (args.Count < 2) goto default;
                        o.AddRange(ConvertTo(TypeText(t, args[0].s, args[0].e), A(1), args.Count > 2 ? A(2) : null));
                        break;
                    case "CAST": case "TRY_CAST":
                        {
                            int d = 0, asAt = -1;
                            for (int k = i + 2; k < close; k++)
                            {
                                if (t[k].K == TK.LP) d++; else if (t[k].K == TK.RP) d--;
                                else if (d == 0 && t[k].Is("AS")) { asAt = k; break; }
                            }
                            if (asAt < 0) goto default;
                            o.AddRange(ConvertTo(TypeText(t, asAt + 1, close), Functions(t, i + 2, asAt, ctx), null));
                            break;
                        }
                    case "OBJECT_ID":
                        o.AddRange(ObjectId(t, args, ctx));
                        break;
                    default:
                        o.Add(tk); o.Add(LP());
                        o.AddRange(Functions(t, i + 2, close, ctx));
                        o.Add(RP());
                        break;
                }
                i = close;
            }
            return o;
        }

        static List<Tok> Call(string name, params List<Tok>[] args)
        {
            var r = new List<Tok> { Id(name), LP() };
            for (int k = 0; k < args.Length; k++)
            {
                if (k > 0) r.Add(Comma());
                r.AddRange(args[k]);
            }
            r.Add(RP());
            return r;
        }

        static List<Tok> AsInteger(List<Tok> x)
        {
            var r = new List<Tok> { Id("CAST"), LP() };
            r.AddRange(x);
            r.Add(Id("AS")); r.Add(Id("INTEGER")); r.Add(RP());
            return r;
        }

        static List<Tok> Cast(List<Tok> x, string type)
        {
            var r = new List<Tok> { Id("CAST"), LP() };
            r.AddRange(x);
            r.Add(Id("AS")); r.Add(Id(type)); r.Add(RP());
            return r;
        }

        /// CONVERT(type, x [, style]) and CAST(x AS type).
        static List<Tok> ConvertTo(string type, List<Tok> x, List<Tok> style)
        {
            string baseType = type, len = null, scale = null;
            int lp = type.IndexOf('(');
            if (lp > 0)
            {
                baseType = type.Substring(0, lp);
                var inner = type.Substring(lp + 1).TrimEnd(')').Split(',');
                len = inner[0];
                if (inner.Length > 1) scale = inner[1];
            }
            switch (baseType)
            {
                case "INT": case "INTEGER": case "BIGINT": case "SMALLINT": case "TINYINT": case "BIT":
                    // BIT converts like any integer, so CAST(5 AS BIT) gives 5 where SQL Server
                    // gives 1. Values outside the TINYINT or SMALLINT range raise no overflow
                    // error, unlike SQL Server.
                    return Cast(x, "INTEGER");
                case "CHAR": case "VARCHAR": case "NCHAR": case "NVARCHAR": case "TEXT": case "NTEXT": case "SYSNAME":
                    {
                        var r = style != null ? Call("tsql_fmtdate", x, style) : Cast(x, "TEXT");
                        // Without a declared length nothing is truncated. SQL Server cuts CAST or
                        // CONVERT to a character type with no length at 30 characters.
                        if (len != null && int.TryParse(len, out int n) && n > 0) r = Call("substr", r, new List<Tok> { Num("1") }, new List<Tok> { Num(len) });
                        return r;
                    }
                case "DATETIME": case "DATETIME2": case "SMALLDATETIME": case "DATETIMEOFFSET":
                    return Call("tsql_todate", x, style ?? new List<Tok> { Num("0") }, new List<Tok> { Num("0") });
                case "DATE":
                    return Call("tsql_todate", x, style ?? new List<Tok> { Num("0") }, new List<Tok> { Num("1") });
                // DECIMAL and NUMERIC go through floating-point REAL and round(), so results are
                // approximate and the declared precision is ignored, unlike SQL Server's exact
                // decimal arithmetic.
                case "DECIMAL": case "NUMERIC":
                    if (scale != null) return Call("round", Cast(x, "REAL"), new List<Tok> { Num(scale) });
                    if (len != null) return Call("round", Cast(x, "REAL"), new List<Tok> { Num("0") });
                    return Call("round", Cast(x, "REAL"), new List<Tok> { Num("0") });
                // MONEY and SMALLMONEY become floating-point REAL here, not SQL Server's
                // fixed-point type with four decimal places.
                case "MONEY": case "SMALLMONEY": case "FLOAT": case "REAL":
                    return Cast(x, "REAL");
                case "VARBINARY": case "BINARY": case "IMAGE":
                    return Cast(x, "BLOB");
                default:
                    return Cast(x, "TEXT");
            }
        }

        static List<Tok> ObjectId(List<Tok> t, List<(int s, int e)> args, ITranslateContext ctx)
        {
            string schema = null;
            Tok nameTok;
            if (args.Count > 0 && args[0].e - args[0].s == 1 && t[args[0].s].K == TK.Str)
            {
                // 'db..t', 'db.dbo.t', 'dbo.t', '[dbo].[t]'
                var parts = t[args[0].s].V.Split('.').Select(x => x.Trim().TrimStart('[').TrimEnd(']')).ToList();
                string name = parts[parts.Count - 1];
                if (parts.Count >= 3 && parts[0].Length > 0 && !parts[0].Equals("tempdb", StringComparison.OrdinalIgnoreCase))
                    schema = ctx.DbAlias(parts[0]);
                nameTok = S(name);
            }
            else if (args.Count > 0) nameTok = new Tok(TK.Param, Emit(t.GetRange(args[0].s, args[0].e - args[0].s)));
            else nameTok = Id("NULL");
            // OBJECT_ID finds only tables and views and returns their SQLite rowid. SQL Server
            // also finds procedures, constraints and other objects and returns its own object id.
            string master = schema == null ? "sqlite_master" : "\"" + schema + "\".sqlite_master";
            return new List<Tok>
            {
                LP(), Id("SELECT"), Id("rowid"), Id("FROM"), Id(master), Id("WHERE"), Id("type"), Id("IN"), LP(), S("table"), Comma(), S("view"), RP(),
                Id("AND"), Id("name"), new Tok(TK.Op, "="), nameTok, Id("COLLATE"), Id("NOCASE"), RP()
            };
        }

        // ---------------------------------------------------------------- tables and columns of a statement
        sealed class TableRef { public string Schema, Name, Alias; public Dictionary<string, string> Cols; }

        static Dictionary<string, string> StatementColumns(List<Tok> t, ITranslateContext ctx)
        {
            var all = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int k = 0; k < t.Count; k++)
            {
                if (!t[k].IsName || (k > 0 && t[k - 1].K == TK.Dot)) continue;
                Dictionary<string, string> cols = null;
                if (k + 2 < t.Count && t[k + 1].K == TK.Dot && t[k + 2].IsName) cols = ctx.TableColumns(t[k].V, t[k + 2].V);
                if (cols == null) cols = ctx.TableColumns(null, t[k].V);
                if (cols == null) continue;
                foreach (var kv in cols) if (!all.ContainsKey(kv.Key)) all[kv.Key] = kv.Value;
            }
            return all;
        }

        static bool IsTextType(string decl)
        {
            if (decl == null) return false;
            string u = decl.ToUpperInvariant();
            return u.Contains("CHAR") || u.Contains("TEXT") || u.Contains("UNIQUEIDENTIFIER") || u.Contains("SYSNAME") || u.Contains("XML");
        }

        static List<TableRef> FromTables(List<Tok> t, ITranslateContext ctx)
        {
            var r = new List<TableRef>();
            int d = 0, k = 0;
            for (; k < t.Count; k++)
            {
                if (t[k].K == TK.LP) d++; else if (t[k].K == TK.RP) d--;
                else if (d == 0 && t[k].Is("FROM")) break;
            }
            bool expect = true;
            for (k++; k < t.Count; k++)
            {
                var tk = t[k];
                if (tk.K == TK.LP) { int m = Match(t, k); if (expect) expect = false; k = m; continue; }
                if (tk.K == TK.RP || tk.K == TK.Semi) break;
                if (tk.Is("WHERE") || tk.Is("GROUP") || tk.Is("ORDER") || tk.Is("HAVING") || tk.Is("UNION") || tk.Is("LIMIT") || tk.Is("EXCEPT") || tk.Is("INTERSECT")) break;
                if (tk.Is("JOIN") || tk.K == TK.Comma) { expect = true; continue; }
                if (!expect || !tk.IsName) continue;
                expect = false;
                var tr = new TableRef { Name = tk.V };
                if (k + 2 < t.Count && t[k + 1].K == TK.Dot && t[k + 2].IsName) { tr.Schema = tk.V; tr.Name = t[k + 2].V; k += 2; }
                int a = k + 1;
                if (a < t.Count && t[a].Is("AS")) a++;
                if (a < t.Count && t[a].IsName && !(t[a].K == TK.Ident && (t[a].Is("ON") || t[a].Is("INNER") || t[a].Is("LEFT") || t[a].Is("RIGHT")
                    || t[a].Is("JOIN") || t[a].Is("CROSS") || t[a].Is("FULL") || t[a].Is("OUTER") || t[a].Is("WHERE") || t[a].Is("GROUP")
                    || t[a].Is("ORDER") || t[a].Is("HAVING") || t[a].Is("UNION") || t[a].Is("LIMIT"))))
                { tr.Alias = t[a].V; k = a; }
                tr.Cols = ctx.TableColumns(tr.Schema, tr.Name);
                r.Add(tr);
            }
            return r;
        }

        // ---------------------------------------------------------------- string '+' -> '||'
        static readonly HashSet<string> TextFunctions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "tsql_left", "tsql_right", "substr", "ltrim", "rtrim", "trim", "upper", "lower", "replace", "tsql_replicate", "tsql_fmtdate", "tsql_newid", "tsql_getdate", "tsql_todate", "char", "nchar" };

        static bool IsUnaryPos(List<Tok> t, int k)
        {
            if (k == 0) return true;
            var p = t[k - 1];
            return p.K == TK.Op || p.K == TK.LP || p.K == TK.Comma || (p.K == TK.Ident && (p.Is("SELECT") || p.Is("WHERE") || p.Is("AND") || p.Is("OR")
                || p.Is("THEN") || p.Is("ELSE") || p.Is("WHEN") || p.Is("SET") || p.Is("RETURN") || p.Is("NOT") || p.Is("ON") || p.Is("BY") || p.Is("LIKE") || p.Is("IN")));
        }

        /// Start index of the operand ending at index end (inclusive).
        static int OperandStart(List<Tok> t, int end)
        {
            int k = end;
            if (t[k].K == TK.RP)
            {
                k = MatchBack(t, k);
                if (k > 0 && t[k - 1].K == TK.Ident && !IsKeywordBeforeParen(t[k - 1])) k--;
            }
            else if (t[k].Is("END"))
            {
                int dd = 0;
                for (; k >= 0; k--)
                {
                    if (t[k].Is("END")) dd++;
                    else if (t[k].Is("CASE") && --dd == 0) break;
                }
                if (k < 0) k = 0;
            }
            while (k >= 2 && t[k - 1].K == TK.Dot && t[k - 2].IsName) k -= 2;
            return k;
        }

        /// End index (inclusive) of the operand starting at index st.
        static int OperandEnd(List<Tok> t, int st)
        {
            int k = st;
            if (k < t.Count && t[k].K == TK.Op && (t[k].V == "-" || t[k].V == "+")) k++;
            if (k >= t.Count) return t.Count - 1;
            if (t[k].K == TK.LP) return Match(t, k);
            if (t[k].Is("CASE"))
            {
                int dd = 0;
                for (; k < t.Count; k++)
                {
                    if (t[k].Is("CASE")) dd++;
                    else if (t[k].Is("END") && --dd == 0) return k;
                }
                return t.Count - 1;
            }
            if (t[k].K == TK.Ident && k + 1 < t.Count && t[k + 1].K == TK.LP) return Match(t, k + 1);
            while (k + 2 < t.Count && t[k + 1].K == TK.Dot && t[k + 2].IsName) k += 2;
            return k;
        }

        static bool IsKeywordBeforeParen(Tok t) => t.Is("IN") || t.Is("EXISTS") || t.Is("AND") || t.Is("OR") || t.Is("NOT") || t.Is("WHERE") || t.Is("ON") || t.Is("SELECT") || t.Is("VALUES") || t.Is("AS") || t.Is("WHEN") || t.Is("THEN");

        static bool Texty(List<Tok> t, int s, int e, ITranslateContext ctx, Dictionary<string, string> cols)
        {
            if (s > e) return false;
            var a = t[s];
            if (s == e)
            {
                if (a.K == TK.Str) return true;
                if (a.K == TK.Param) return ctx.IsStringParam(a.V);
                if (a.IsName) return cols.TryGetValue(a.V, out var ty) && IsTextType(ty);
                return false;
            }
            if (a.K == TK.LP && Match(t, s) == e)
            {
                for (int k = s + 1; k < e; k++) if (t[k].K == TK.Op && t[k].V == "||") return true;
                return e - s == 2 && Texty(t, s + 1, s + 1, ctx, cols);
            }
            if (a.K == TK.Ident && s + 1 <= e && t[s + 1].K == TK.LP)
            {
                if (TextFunctions.Contains(a.V)) return true;
                if (a.Is("CAST") && e - 2 > s && t[e - 1].Is("TEXT") && t[e - 2].Is("AS")) return true;
                if (a.Is("ifnull") || a.Is("coalesce"))
                {
                    foreach (var (x, y) in SplitCommas(t, s + 2, e))
                        if (y > x && OperandEnd(t, x) == y - 1 && Texty(t, x, y - 1, ctx, cols)) return true;
                }
                return false;
            }
            if (IsColRef(t, s, e + 1)) return cols.TryGetValue(t[e].V, out var ty2) && IsTextType(ty2);
            return false;
        }

        static bool IsNumericType(string decl)
        {
            if (decl == null) return false;
            string u = decl.ToUpperInvariant();
            return u.Contains("INT") || u.StartsWith("DECIMAL") || u.StartsWith("NUMERIC") || u.Contains("MONEY") || u.StartsWith("FLOAT") || u.StartsWith("REAL") || u == "BIT";
        }

        static bool Numeric(List<Tok> t, int s, int e, ITranslateContext ctx, Dictionary<string, string> cols)
        {
            if (s > e) return false;
            if (t[s].K == TK.Op && (t[s].V == "-" || t[s].V == "+")) s++;
            if (s > e) return false;
            var a = t[s];
            if (s == e)
            {
                if (a.K == TK.Num) return true;
                if (a.K == TK.Param) return ctx.IsNumericParam(a.V);
                if (a.IsName) return cols.TryGetValue(a.V, out var ty) && IsNumericType(ty);
                return false;
            }
            if (a.K == TK.Ident && t[s + 1].K == TK.LP && (a.Is("COUNT") || a.Is("tsql_len") || a.Is("tsql_charindex"))) return true;
            if (a.Is("CAST") && e - 2 > s && (t[e - 1].Is("INTEGER") || t[e - 1].Is("REAL")) && t[e - 2].Is("AS")) return true;
            if (IsColRef(t, s, e + 1)) return cols.TryGetValue(t[e].V, out var ty2) && IsNumericType(ty2);
            return false;
        }

        static void Concat(List<Tok> t, ITranslateContext ctx, Dictionary<string, string> cols)
        {
            // chains of operands joined by '+'; a chain with a text operand becomes '||'
            var pluses = new List<(int plus, int ls, int le, int rs, int re)>();
            for (int k = 1; k < t.Count - 1; k++)
            {
                if (t[k].K != TK.Op || t[k].V != "+" || IsUnaryPos(t, k)) continue;
                int le = k - 1, ls = OperandStart(t, le);
                int rs = k + 1, re = OperandEnd(t, rs);
                pluses.Add((k, ls, le, rs, re));
            }
            int i = 0;
            while (i < pluses.Count)
            {
                int j = i;
                while (j + 1 < pluses.Count && pluses[j + 1].ls == pluses[j].rs && pluses[j + 1].le == pluses[j].re) j++;
                bool text = false, num = false;
                for (int k = i; k <= j; k++)
                {
                    text |= Texty(t, pluses[k].ls, pluses[k].le, ctx, cols) || Texty(t, pluses[k].rs, pluses[k].re, ctx, cols);
                    num |= Numeric(t, pluses[k].ls, pluses[k].le, ctx, cols) || Numeric(t, pluses[k].rs, pluses[k].re, ctx, cols);
                }
                if (num) text = false;   // as in SQL Server, int + varchar is an addition
                if (text) for (int k = i; k <= j; k++) t[pluses[k].plus] = new Tok(TK.Op, "||");
                i = j + 1;
            }
        }

        // ---------------------------------------------------------------- ORDER BY of a column two joined tables share
        static void OrderBy(List<Tok> t, ITranslateContext ctx)
        {
            int d = 0, ob = -1;
            for (int k = 0; k + 1 < t.Count; k++)
            {
                if (t[k].K == TK.LP) d++; else if (t[k].K == TK.RP) d--;
                else if (d == 0 && t[k].Is("ORDER") && t[k + 1].Is("BY")) ob = k + 2;
            }
            if (ob < 0) return;
            int end = ob; d = 0;
            for (; end < t.Count; end++)
            {
                if (t[end].K == TK.LP) d++; else if (t[end].K == TK.RP) d--;
                else if (d == 0 && (t[end].Is("LIMIT") || t[end].K == TK.Semi)) break;
            }
            // select list items
            int s = 1; if (s < t.Count && (t[s].Is("DISTINCT") || t[s].Is("ALL"))) s++;
            int fe = s; d = 0;
            for (; fe < t.Count; fe++)
            {
                if (t[fe].K == TK.LP) d++; else if (t[fe].K == TK.RP) d--;
                else if (d == 0 && t[fe].Is("FROM")) break;
            }
            var items = SplitCommas(t, s, fe);
            List<TableRef> tables = null;
            var terms = SplitCommas(t, ob, end);
            for (int ti = terms.Count - 1; ti >= 0; ti--)
            {
                var (a, b) = terms[ti];
                if (b - a < 1 || !t[a].IsName) continue;
                if (!(b - a == 1 || (b - a == 2 && (t[a + 1].Is("ASC") || t[a + 1].Is("DESC"))))) continue;
                string name = t[a].V;
                List<Tok> repl = null;
                bool aliased = false;
                foreach (var (x, y) in items)
                {
                    if (y - x >= 2 && t[y - 1].IsName && string.Equals(t[y - 1].V, name, StringComparison.OrdinalIgnoreCase) && (t[y - 2].Is("AS") || t[y - 2].K != TK.Dot) && !IsColRef(t, x, y)) { aliased = true; break; }
                    if (y - x >= 3 && IsColRef(t, x, y) && string.Equals(t[y - 1].V, name, StringComparison.OrdinalIgnoreCase)) { repl = t.GetRange(x, y - x); break; }
                }
                if (aliased) continue;
                if (repl == null)
                {
                    tables ??= FromTables(t, ctx);
                    var having = tables.Where(x => x.Cols != null && x.Cols.ContainsKey(name)).ToList();
                    if (having.Count < 2) continue;
                    var tr = having[0];
                    repl = new List<Tok>();
                    if (tr.Alias == null && tr.Schema != null) { repl.Add(new Tok(TK.QIdent, tr.Schema)); repl.Add(new Tok(TK.Dot, ".")); }
                    repl.Add(new Tok(TK.QIdent, tr.Alias ?? tr.Name)); repl.Add(new Tok(TK.Dot, ".")); repl.Add(new Tok(TK.QIdent, name));
                }
                t.RemoveAt(a);
                t.InsertRange(a, repl);
            }
        }

        // ---------------------------------------------------------------- DDL
        static readonly HashSet<string> TextTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "CHAR", "VARCHAR", "NCHAR", "NVARCHAR", "TEXT", "NTEXT", "UNIQUEIDENTIFIER", "SYSNAME", "XML" };

        /// One column definition: name type [constraints] -> SQLite text. identityPk: make it INTEGER PRIMARY KEY AUTOINCREMENT.
        static string ColumnDef(List<Tok> t, int s, int e, bool identityPk, ITranslateContext ctx, out bool identity, out bool inlinePk, bool forAlter)
        {
            identity = false; inlinePk = false;
            var sb = new StringBuilder();
            sb.Append(t[s].Emit());
            int k = s + 1;
            // type
            string typeName = null, typeText = "";
            if (k < e && t[k].IsName && !t[k].Is("IDENTITY") && !t[k].Is("NOT") && !t[k].Is("NULL") && !t[k].Is("PRIMARY") && !t[k].Is("DEFAULT") && !t[k].Is("CONSTRAINT"))
            {
                typeName = t[k].V.ToUpperInvariant();
                typeText = typeName;
                k++;
                if (k < e && t[k].IsName && (typeName == "DOUBLE" && t[k].Is("PRECISION"))) { typeText += " PRECISION"; k++; }
                if (k < e && t[k].K == TK.LP)
                {
                    int m = Match(t, k);
                    var inner = new StringBuilder();
                    for (int q = k + 1; q < m; q++) inner.Append(t[q].Is("MAX") ? "-1" : t[q].V);
                    typeText += "(" + inner + ")";
                    k = m + 1;
                }
            }
            var rest = new List<string>();
            bool notNull = false, hasDefault = false;
            for (; k < e; k++)
            {
                var tk = t[k];
                if (tk.Is("IDENTITY"))
                {
                    identity = true;
                    // The seed and increment in IDENTITY(seed, increment) are skipped, so
                    // numbering follows SQLite's AUTOINCREMENT or the MAX+1 trigger instead of the
                    // declared values, unlike SQL Server.
                    if (k + 1 < e && t[k + 1].K == TK.LP) k = Match(t, k + 1);
                    continue;
                }
                if (tk.Is("CLUSTERED") || tk.Is("NONCLUSTERED") || tk.Is("ROWGUIDCOL") || tk.Is("SPARSE")) continue;
                if (tk.Is("COLLATE")) { k++; continue; }
                if (tk.Is("PRIMARY") && k + 1 < e && t[k + 1].Is("KEY")) { inlinePk = true; k++; if (!identityPk) rest.Add("PRIMARY KEY"); continue; }
                if (tk.Is("NOT") && k + 1 < e && t[k + 1].Is("NULL")) { notNull = true; k++; continue; }
                if (tk.Is("NULL")) continue;
                if (tk.Is("CONSTRAINT") && k + 1 < e) { k++; continue; }
                if (tk.Is("DEFAULT"))
                {
                    hasDefault = true;
                    int st = k + 1, en = st;
                    if (en < e && t[en].K == TK.LP) en = Match(t, en);
                    else if (en + 1 < e && t[en].K == TK.Ident && t[en + 1].K == TK.LP) en = Match(t, en + 1);
                    else if (en < e && t[en].K == TK.Op && en + 1 < e) en++;
                    var expr = Functions(t, st, Math.Min(en + 1, e), ctx);
                    string ex = Emit(expr).Replace("tsql_getdate ( )", "strftime('%Y-%m-%d %H:%M:%f','now','localtime')")
                                          .Replace("tsql_newid ( )", "upper(hex(randomblob(4))||'-'||hex(randomblob(2))||'-'||hex(randomblob(2))||'-'||hex(randomblob(2))||'-'||hex(randomblob(6)))");
                    if (expr.Count > 0 && expr[0].K != TK.LP) ex = "(" + ex + ")";
                    rest.Add("DEFAULT " + ex);
                    k = en;
                    continue;
                }
                rest.Add(Emit(Functions(t, k, k + 1, ctx)));
            }
            if (identityPk)
            {
                sb.Append(" INTEGER PRIMARY KEY AUTOINCREMENT");
            }
            else
            {
                if (typeText.Length > 0) sb.Append(' ').Append(typeText);
                // For ALTER TABLE ADD without a DEFAULT, NOT NULL is left out, so the added column
                // accepts nulls. SQL Server keeps the constraint.
                if (notNull && !(forAlter && !hasDefault)) sb.Append(" NOT NULL");
            }
            foreach (var r in rest) sb.Append(' ').Append(r);
            if (typeName != null && TextTypes.Contains(typeName) && !identityPk) sb.Append(" COLLATE NOCASE");
            return sb.ToString();
        }

        static Plan CreateTable(List<Tok> t, ITranslateContext ctx, Plan p)
        {
            p.Kind = "DDL";
            int k = 2;
            bool ifNotExists = false;
            if (t[k].Is("IF") && k + 2 < t.Count && t[k + 1].Is("NOT") && t[k + 2].Is("EXISTS")) { ifNotExists = true; k += 3; }
            int nameStart = k;
            while (k < t.Count && t[k].K != TK.LP) k++;
            string tableName = Emit(t.GetRange(nameStart, k - nameStart));
            string bareName = t[k - 1].V;
            int close = Match(t, k);
            var items = SplitCommas(t, k + 1, close);
            // find the PK constraint and identity columns
            string pkCols = null;
            foreach (var (s, e) in items)
            {
                int q = s;
                if (t[q].Is("CONSTRAINT")) q += 2;
                if (q + 1 < e && t[q].Is("PRIMARY") && t[q + 1].Is("KEY"))
                {
                    int lp = q + 2;
                    while (lp < e && t[lp].K != TK.LP) lp++;
                    if (lp < e) pkCols = string.Join(",", t.GetRange(lp + 1, Match(t, lp) - lp - 1).Where(x => x.IsName && !x.Is("ASC") && !x.Is("DESC")).Select(x => x.V.ToLowerInvariant()));
                }
            }
            bool anyInlinePk = items.Any(it => { for (int q = it.s; q + 1 < it.e; q++) if (t[q].Is("PRIMARY") && t[q + 1].Is("KEY") && !(q == it.s || (q == it.s + 2 && t[it.s].Is("CONSTRAINT")))) return true; return false; });
            var defs = new List<string>();
            var triggers = new List<string>();
            bool identityMadePk = false;
            string identityCol = null;
            foreach (var (s, e) in items)
            {
                if (e <= s) continue;
                int q = s;
                if (t[q].Is("CONSTRAINT")) q += 2;
                bool isConstraint = q < e && (t[q].Is("PRIMARY") || t[q].Is("UNIQUE") || t[q].Is("FOREIGN") || t[q].Is("CHECK") || t[q].Is("INDEX"));
                if (isConstraint) continue;
                bool hasIdentity = false, hasPk = false;
                for (int z = s; z < e; z++) { if (t[z].Is("IDENTITY")) hasIdentity = true; if (t[z].Is("PRIMARY")) hasPk = true; }
                string colLower = t[s].V.ToLowerInvariant();
                bool makePk = hasIdentity && (hasPk || pkCols == colLower || (pkCols == null && !anyInlinePk));
                defs.Add(ColumnDef(t, s, e, makePk, ctx, out _, out _, false));
                if (makePk) { identityMadePk = true; identityCol = colLower; }
                else if (hasIdentity)
                {
                    string c = t[s].Emit();
                    // An identity column that is not the key is filled by a trigger using MAX+1.
                    // Numbers freed by deleting the highest row are handed out again, which SQL
                    // Server's identity does not do. An explicit value is accepted without
                    // IDENTITY_INSERT, where SQL Server raises an error.
                    triggers.Add($"CREATE TRIGGER \"__identity_{bareName}_{t[s].V}\" AFTER INSERT ON {tableName} FOR EACH ROW WHEN NEW.{c} IS NULL BEGIN " +
                                 $"UPDATE {tableName} SET {c} = (SELECT IFNULL(MAX({c}),0)+1 FROM {tableName}) WHERE rowid = NEW.rowid; END");
                }
            }
            foreach (var (s, e) in items)
            {
                if (e <= s) continue;
                int q = s;
                if (t[q].Is("CONSTRAINT")) q += 2;
                if (!(q < e && (t[q].Is("PRIMARY") || t[q].Is("UNIQUE") || t[q].Is("FOREIGN") || t[q].Is("CHECK")))) continue;
                if (t[q].Is("PRIMARY") && identityMadePk && pkCols == identityCol) continue;
                var c = new List<Tok>();
                for (int z = s; z < e; z++)
                {
                    if (t[z].Is("CLUSTERED") || t[z].Is("NONCLUSTERED")) continue;
                    if (t[z].Is("WITH") && z + 1 < e && t[z + 1].K == TK.LP) { z = Match(t, z + 1); continue; }
                    if (t[z].Is("ON") && z + 1 < e && !(t[z + 1].Is("DELETE") || t[z + 1].Is("UPDATE"))) { z++; continue; }
                    c.Add(t[z]);
                }
                defs.Add(Emit(c));
            }
            p.Sql.Add("CREATE TABLE " + (ifNotExists ? "IF NOT EXISTS " : "") + tableName + " (" + string.Join(", ", defs) + ")");
            p.Sql.AddRange(triggers);
            return p;
        }

        static Plan AlterTable(List<Tok> t, ITranslateContext ctx, Plan p)
        {
            p.Kind = "DDL";
            if (t.Count < 4 || !t[1].Is("TABLE")) { p.Kind = "IGNORE"; return p; }
            int k = 2;
            int nameStart = k;
            while (k + 1 < t.Count && t[k + 1].K == TK.Dot) k += 2;
            string tableName = Emit(t.GetRange(nameStart, k - nameStart + 1));
            k++;
            if (k >= t.Count) { p.Kind = "IGNORE"; return p; }
            if (t[k].Is("ADD"))
            {
                k++;
                // ALTER TABLE ADD of a constraint or a default is ignored, so such constraints and
                // defaults are never enforced here, unlike in SQL Server.
                if (k < t.Count && (t[k].Is("CONSTRAINT") || t[k].Is("PRIMARY") || t[k].Is("FOREIGN") || t[k].Is("UNIQUE") || t[k].Is("CHECK") || t[k].Is("DEFAULT")))
                { p.Kind = "IGNORE"; return p; }
                if (k < t.Count && t[k].Is("COLUMN")) k++;
                foreach (var (s, e) in SplitCommas(t, k, t.Count))
                {
                    int s2 = s;
                    if (s2 < e && t[s2].Is("COLUMN")) s2++;
                    if (e > s2) p.Sql.Add("ALTER TABLE " + tableName + " ADD COLUMN " + ColumnDef(t, s2, e, false, ctx, out _, out _, true));
                }
                return p;
            }
            if (t[k].Is("DROP") && k + 1 < t.Count && t[k + 1].Is("COLUMN"))
            {
                foreach (var (s, e) in SplitCommas(t, k + 2, t.Count))
                    if (e > s) p.Sql.Add("ALTER TABLE " + tableName + " DROP COLUMN " + t[s].Emit());
                return p;
            }
            // ALTER COLUMN and any other ALTER TABLE form not handled above are ignored, so the
            // column keeps its old definition, whereas SQL Server changes it.
            p.Kind = "IGNORE";   // ALTER COLUMN etc.: SQLite types are flexible
            return p;
        }
    }
}
