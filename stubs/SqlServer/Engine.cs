// Stand-in for SQL Server: runs T-SQL batches and stored procedures in SQLite. The schema "smart"
// is an attached database; procedures are kept here and run statement by statement with their
// parameters bound.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
    /// <summary>An error that goes back to the client as an ERROR token.</summary>
    public class SqlError : Exception
    {
        public int Number;
        public SqlError(int number, string message) : base(message) { Number = number; }
    }

    /// <summary>What one statement gave: a result set (Names not null) or a row count.</summary>
    public class Result
    {
        public List<string> Names;
        public List<string> DeclTypes;
        public List<object[]> Rows = new List<object[]>();
        public int Count;
    }

    public class ProcParam
    {
        public string Name, Type, Default;
        public bool Output;
    }

    public class Procedure
    {
        public string Name;
        public List<ProcParam> Params = new List<ProcParam>();
        public List<string> Statements;
    }

    public class Argument
    {
        public string Name;
        public object Value;
        public bool Output;
    }

    public class Engine
    {
        private readonly SqliteConnection db;
        private readonly Dictionary<string, Procedure> procedures = new Dictionary<string, Procedure>(StringComparer.OrdinalIgnoreCase);
        public readonly object Gate = new object();
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";

        public Engine()
        {
            // The whole store lives in memory, so every table, row and procedure is gone when the
            // process ends, unlike SQL Server, which keeps its databases on disk.
            db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            // GETDATE in this stub gives local time as a text string in DateFormat, unlike SQL
            // Server, which returns a datetime value.
            db.CreateFunction("getdate", () => DateTime.Now.ToString(DateFormat, Inv));
            // The schema smart is a second in-memory SQLite database, so a name qualified with
            // smart reaches that separate database rather than a schema inside the same one as in
            // SQL Server.
            using (var cmd = new SqliteCommand("ATTACH DATABASE ':memory:' AS smart", db)) cmd.ExecuteNonQuery();
        }

        /// <summary>Runs a file of GO-separated batches.</summary>
        public void LoadFile(string path)
        {
            foreach (var batch in Regex.Split(File.ReadAllText(path), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                if (batch.Trim().Length == 0) continue;
                try { RunBatch(batch, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)); }
                catch (Exception e) { throw new Exception(path + ": " + e.Message + "\n" + batch, e); }
            }
        }

        /// <summary>A batch: one CREATE PROCEDURE, or statements run in order.</summary>
        public List<Result> RunBatch(string sql, Dictionary<string, object> vars)
        {
            var results = new List<Result>();
            sql = StripComments(sql);
            if (Regex.IsMatch(sql, @"^\s*CREATE\s+PROC(EDURE)?\b", RegexOptions.IgnoreCase))
            {
                var p = ParseProcedure(sql);
                // A repeated CREATE PROCEDURE silently replaces the earlier one here, unlike SQL
                // Server, which raises an error that the object already exists.
                procedures[p.Name] = p;
                return results;
            }
            foreach (var statement in SplitStatements(sql)) RunStatement(statement, vars, results);
            return results;
        }

        /// <summary>Runs a stored procedure; fills the OUTPUT arguments' values.</summary>
        public List<Result> RunProcedure(string name, List<Argument> args)
        {
            Procedure proc;
            if (!procedures.TryGetValue(NormalName(name), out proc))
                throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
            var vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < args.Count; i++)
            {
                var a = args[i];
                if (string.IsNullOrEmpty(a.Name))
                {
                    if (i >= proc.Params.Count) throw new SqlError(8144, "Procedure or function " + proc.Name + " has too many arguments specified.");
                    a.Name = proc.Params[i].Name;
                }
                if (!a.Name.StartsWith("@")) a.Name = "@" + a.Name;
                var decl = proc.Params.FirstOrDefault(p => string.Equals(p.Name, a.Name, StringComparison.OrdinalIgnoreCase));
                if (decl == null) throw new SqlError(8145, a.Name + " is not a parameter for procedure " + proc.Name + ".");
                vars[decl.Name] = ConvertTo(a.Value, decl.Type);
            }
            foreach (var p in proc.Params.Where(p => !vars.ContainsKey(p.Name)))
            {
                if (p.Default == null && !p.Output)
                    throw new SqlError(201, "Procedure or function '" + proc.Name + "' expects parameter '" + p.Name + "', which was not supplied.");
                vars[p.Name] = p.Default == null ? null : ConvertTo(Scalar("SELECT " + p.Default, vars), p.Type);
            }
            var results = new List<Result>();
            foreach (var statement in proc.Statements)
            {
                // Only assignments of the form SET or SELECT @v = expression are run by the stub
                // itself; every other statement goes to SQLite as it stands, so T-SQL control flow
                // such as IF, WHILE or DECLARE is not interpreted as SQL Server would.
                var set = Regex.Match(statement, @"^\s*(?:SET|SELECT)\s+(@\w+)\s*=\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (set.Success)
                {
                    var target = proc.Params.FirstOrDefault(p => string.Equals(p.Name, set.Groups[1].Value, StringComparison.OrdinalIgnoreCase));
                    object value = Scalar("SELECT " + set.Groups[2].Value, vars);
                    vars[set.Groups[1].Value] = target == null ? value : ConvertTo(value, target.Type);
                }
                else RunStatement(statement, vars, results);
            }
            foreach (var a in args.Where(a => a.Output)) a.Value = vars[a.Name];
            return results;
        }

        public string ParamType(string procName, string paramName)
        {
            var p = procedures[NormalName(procName)].Params.First(x => string.Equals(x.Name, paramName, StringComparison.OrdinalIgnoreCase));
            return p.Type;
        }

        private object Scalar(string sql, Dictionary<string, object> vars)
        {
            var results = new List<Result>();
            RunStatement(sql, vars, results);
            var r = results[0];
            return r.Rows.Count > 0 ? r.Rows[0][0] : null;
        }

        private void RunStatement(string statement, Dictionary<string, object> vars, List<Result> results)
        {
            string sql = Translate(statement);
            using (var cmd = new SqliteCommand(sql, db))
            {
                foreach (Match m in Regex.Matches(Regex.Replace(sql, @"'([^']|'')*'", "''"), @"(?<!@)@\w+"))
                {
                    if (cmd.Parameters.Contains(m.Value)) continue;
                    object value;
                    if (!vars.TryGetValue(m.Value, out value))
                        throw new SqlError(137, "Must declare the scalar variable \"" + m.Value + "\".");
                    cmd.Parameters.AddWithValue(m.Value, ToSqlite(value));
                }
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.FieldCount == 0)
                    {
                        results.Add(new Result { Count = Math.Max(reader.RecordsAffected, 0) });
                        return;
                    }
                    var r = new Result { Names = new List<string>(), DeclTypes = new List<string>() };
                    for (int i = 0; i < reader.FieldCount; i++) r.Names.Add(reader.GetName(i));
                    // Declared types are read on the first row, where expressions have a value type too.
                    bool more = reader.Read();
                    for (int i = 0; i < reader.FieldCount; i++) r.DeclTypes.Add(DeclType(reader, i));
                    for (; more; more = reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++) row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        r.Rows.Add(row);
                    }
                    r.Count = r.Rows.Count;
                    results.Add(r);
                }
            }
        }

        private static string DeclType(SqliteDataReader reader, int i)
        {
            try { return reader.GetDataTypeName(i); } catch { return ""; }
        }

        /// <summary>The T-SQL that SQLite does not read, in the forms the schema uses.</summary>
        private static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"\b(?:BIG)?INT\s+IDENTITY\s*(?:\(\s*\d+\s*,\s*\d+\s*\))?(?:\s+NOT\s+NULL)?(?:\s+PRIMARY\s+KEY)?", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\(\s*max\s*\)", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"(?<![\w'])N'", "'");
            sql = Regex.Replace(sql, @"\[?\bdbo\b\]?\.", "", RegexOptions.IgnoreCase);
            // SQLite's changes() counts only rows changed by the latest INSERT, UPDATE or DELETE,
            // so @@ROWCOUNT after a SELECT differs from SQL Server, which counts the rows the
            // SELECT returned.
            sql = Regex.Replace(sql, @"@@ROWCOUNT\b", "changes()", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\b0x((?:[0-9A-Fa-f]{2})+)\b", "X'$1'");
            return sql;
        }

        private static string StripComments(string sql)
        {
            return Regex.Replace(sql, @"('([^']|'')*')|--[^\n]*", m => m.Groups[1].Success ? m.Value : "");
        }

        /// <summary>Splits on semicolons outside quotes and brackets.</summary>
        private static List<string> SplitStatements(string sql)
        {
            var list = new List<string>();
            var current = new StringBuilder();
            char quote = '\0';
            foreach (char c in sql)
            {
                if (quote != '\0') { if (c == quote) quote = '\0'; }
                else if (c == '\'' || c == '"') quote = c;
                else if (c == '[') quote = ']';
                else if (c == ';') { Add(list, current); continue; }
                current.Append(c);
            }
            Add(list, current);
            return list;
        }

        private static void Add(List<string> list, StringBuilder sb)
        {
            if (sb.ToString().Trim().Length > 0) list.Add(sb.ToString().Trim());
            sb.Clear();
        }

        private static string NormalName(string name)
        {
            var parts = name.Replace("[", "").Replace("]", "").Split('.');
            return parts.Length == 1 ? "dbo." + parts[0] : parts[parts.Length - 2] + "." + parts[parts.Length - 1];
        }

        /// <summary>CREATE PROCEDURE name @p type [= default] [OUTPUT], ... AS [BEGIN] ... [END]</summary>
        private static Procedure ParseProcedure(string sql)
        {
            var m = Regex.Match(sql, @"^\s*CREATE\s+PROC(?:EDURE)?\s+([\w\.\[\]]+)(.*?)\bAS\b(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            var proc = new Procedure { Name = NormalName(m.Groups[1].Value) };
            string head = m.Groups[2].Value.Trim();
            if (head.StartsWith("(") && head.EndsWith(")")) head = head.Substring(1, head.Length - 2);
            foreach (var part in Regex.Split(head, @",(?![^(]*\))"))
            {
                if (part.Trim().Length == 0) continue;
                var p = Regex.Match(part.Trim(), @"^(@\w+)\s+(\w+(?:\s*\([^)]*\))?)\s*(?:=\s*(.+?))?\s*(OUTPUT|OUT)?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (!p.Success) throw new SqlError(102, "Incorrect syntax near '" + part.Trim() + "'.");
                proc.Params.Add(new ProcParam
                {
                    Name = p.Groups[1].Value,
                    Type = p.Groups[2].Value,
                    Default = p.Groups[3].Success ? p.Groups[3].Value : null,
                    Output = p.Groups[4].Success
                });
            }
            string body = m.Groups[3].Value.Trim();
            var block = Regex.Match(body, @"^BEGIN\b(.*)\bEND$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            proc.Statements = SplitStatements(block.Success ? block.Groups[1].Value : body);
            return proc;
        }

        /// <summary>Converts an argument to a parameter's declared type, as SQL Server does on a call.</summary>
        private static object ConvertTo(object value, string type)
        {
            if (value == null || value is DBNull) return null;
            string t = type.ToUpperInvariant();
            string s = Convert.ToString(value, Inv).Trim();
            try
            {
                // Any string other than 0 or false becomes 1 here, so a value such as abc converts
                // to 1 where SQL Server fails with a conversion error.
                if (t.StartsWith("BIT"))
                    return value is bool b ? (b ? 1L : 0L) : (s.Equals("true", StringComparison.OrdinalIgnoreCase) || (s != "0" && !s.Equals("false", StringComparison.OrdinalIgnoreCase)) ? 1L : 0L);
                if (t.Contains("INT") && s.Length == 0) return 0L;
                if (t.Contains("INT")) return value is bool bi ? (bi ? 1L : 0L) : Convert.ToInt64(value is string ? (object)long.Parse(s, Inv) : value, Inv);
                if (t.StartsWith("FLOAT") || t.StartsWith("REAL") || t.StartsWith("DEC") || t.StartsWith("NUMERIC") || t.Contains("MONEY"))
                    return value is string ? double.Parse(s, Inv) : Convert.ToDouble(value, Inv);
                if (t.Contains("DATE") || t.Contains("TIME"))
                    return (value is DateTime d ? d : DateTime.Parse(s, Inv)).ToString(DateFormat, Inv);
            }
            catch (FormatException)
            {
                throw new SqlError(8114, "Error converting data type nvarchar to " + type.ToLowerInvariant() + ".");
            }
            if (value is byte[]) return value;
            return value is bool bs ? (bs ? "1" : "0") : value is DateTime dt ? dt.ToString(DateFormat, Inv) : Convert.ToString(value, Inv);
        }

        private static object ToSqlite(object value)
        {
            switch (value)
            {
                case null: return DBNull.Value;
                case bool b: return b ? 1L : 0L;
                case DateTime d: return d.ToString(DateFormat, Inv);
                case decimal m: return (double)m;
                case Guid g: return g.ToString();
                case TimeSpan ts: return ts.ToString();
                case DateTimeOffset o: return o.ToString(DateFormat + " zzz", Inv);
                default: return value;
            }
        }
    }
}
