// Stand-in for SQL Server: turns the T-SQL that this project sends into SQLite's dialect,
// doing only what SQLite does not: GO batches, statements with no ';' between them, TOP n,
// CONVERT, DATEDIFF, GETDATE()+n, ISNULL, MONTH/DAY/YEAR, schema-qualified names, CREATE SCHEMA,
// CREATE PROCEDURE and EXEC, and the case-insensitive text of SQL Server's default collation.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlStandIn
{
    internal static class TSql
    {
        private static readonly Regex Token = new Regex(@"\s+|--[^\n]*|/\*.*?\*/|N?'(?:[^']|'')*'|\[[^\]]*\]|""[^""]*""|\d+(?:\.\d+)?|[\w@#$]+|<>|!=|<=|>=|.", RegexOptions.Singleline);
        private static readonly Regex Go = new Regex(@"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        private static readonly string[] Starts = { "select", "insert", "update", "delete", "exec", "execute", "create", "drop", "alter" };
        private static readonly string[] TextTypes = { "char", "varchar", "nchar", "nvarchar", "text", "ntext" };

        public static string Translate(string sql, StandInConnection conn)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string batch in Go.Split(sql))
            {
                List<string> t = Tokens(batch);
                // The procedure is not compiled. Its name, @parameter tokens and body are stored
                // as text in sys_procs, so errors in the body appear only at EXEC, unlike SQL
                // Server.
                if (t.Count > 2 && Is(t[0], "create") && (Is(t[1], "procedure") || Is(t[1], "proc")))
                {
                    int a = t.FindIndex(x => Is(x, "as"));
                    sb.AppendFormat("insert or replace into sys_procs values({0},{1},{2});\n", Quote(t[NameEnd(t, 2)].Trim('[', ']')),
                        Quote(string.Join(",", t.Skip(3).Take(a - 3).Where(x => x.StartsWith("@")))), Quote(Join(t.Skip(a + 1).ToList())));
                    continue;
                }
                foreach (List<string> st in Split(t))
                {
                    foreach (List<string> s in Statement(st, conn))
                    {
                        sb.Append(Join(s)).Append(";\n");
                    }
                }
            }
            return sb.ToString();
        }

        // Tokens joined with a space, except next to ( ) , . so that names of expressions stay as written.
        private static string Join(List<string> t)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < t.Count; i++)
            {
                if (i > 0 && "(),.".IndexOf(t[i][0]) < 0 && "(),.".IndexOf(t[i - 1][0]) < 0) sb.Append(' ');
                sb.Append(t[i]);
            }
            return sb.ToString();
        }

        private static bool Is(string token, string word)
        {
            return string.Equals(token, word, StringComparison.OrdinalIgnoreCase);
        }

        private static string Quote(string text)
        {
            return "'" + text.Replace("'", "''") + "'";
        }

        // Index of the last part of the name that starts at t[i] (schema.name).
        private static int NameEnd(List<string> t, int i)
        {
            while (i + 2 < t.Count && t[i + 1] == ".") i += 2;
            return i;
        }

        private static List<string> Tokens(string sql)
        {
            List<string> t = new List<string>();
            foreach (Match m in Token.Matches(sql))
            {
                string s = m.Value;
                if (char.IsWhiteSpace(s[0]) || s.StartsWith("--") || s.StartsWith("/*")) continue;
                t.Add(s.StartsWith("N'") ? s.Substring(1) : s);
            }
            return t;
        }

        // One statement ends at ';' or where the next one starts at the outer level.
        private static List<List<string>> Split(List<string> t)
        {
            List<List<string>> all = new List<List<string>>();
            List<string> cur = new List<string>();
            int depth = 0;
            foreach (string s in t)
            {
                bool start = depth == 0 && cur.Count > 0 && Starts.Any(w => Is(s, w));
                if (start && Is(s, "select"))
                {
                    string prev = cur[cur.Count - 1];
                    start = !(Is(prev, "union") || Is(prev, "all") || Is(prev, "as") || Is(prev, "except") || Is(prev, "intersect")
                        || (Is(cur[0], "insert") && !cur.Any(x => Is(x, "values") || Is(x, "select"))));
                }
                if (s == ";" || start)
                {
                    if (cur.Count > 0) all.Add(cur);
                    cur = new List<string>();
                    if (s == ";") continue;
                }
                if (s == "(") depth++;
                if (s == ")") depth--;
                cur.Add(s);
            }
            if (cur.Count > 0) all.Add(cur);
            return all;
        }

        private static IEnumerable<List<string>> Statement(List<string> t, StandInConnection conn)
        {
            if (Is(t[0], "exec") || Is(t[0], "execute"))
            {
                foreach (List<string> s in Exec(t, conn)) yield return s;
                yield break;
            }
            if (t.Count > 2 && Is(t[0], "create") && Is(t[1], "schema"))
            {
                conn.Schemas.Add(t[2].Trim('[', ']'));
                yield return new List<string> { "insert or ignore into sys_schemas values(" + Quote(t[2].Trim('[', ']')) + ")" };
                yield break;
            }
            bool table = t.Count > 1 && Is(t[0], "create") && Is(t[1], "table");
            string limit = null;
            for (int i = 0; i < t.Count; i++)
            {
                string s = t[i], next = i + 1 < t.Count ? t[i + 1] : "";
                if (next == "." && conn.Schemas.Contains(s.Trim('[', ']')))
                {
                    t.RemoveRange(i, 2);
                    i--;
                }
                else if (i == 1 && Is(s, "top") && Is(t[0], "select"))
                {
                    // Only a literal TOP n directly after the statement's SELECT is moved to a
                    // trailing LIMIT. TOP (n), TOP n PERCENT and TOP inside a subquery are not
                    // handled, though SQL Server accepts them.
                    limit = t[2];
                    t.RemoveRange(1, 2);
                    i--;
                }
                else if (Is(s, "isnull") && next == "(")
                {
                    t[i] = "ifnull";
                }
                else if (Is(s, "getdate") && next == "(" && i + 2 < t.Count && t[i + 2] == ")")
                {
                    bool days = i + 4 < t.Count && (t[i + 3] == "+" || t[i + 3] == "-") && char.IsDigit(t[i + 4][0]);
                    // Only a number added to or subtracted from GETDATE() becomes a day offset.
                    // The value is local time as text to the whole second, while SQL Server
                    // returns a datetime with milliseconds.
                    t[i] = "datetime('now','localtime'" + (days ? ",'" + t[i + 3] + t[i + 4] + " days'" : "") + ")";
                    t.RemoveRange(i + 1, days ? 4 : 2);
                }
                else if (Is(s, "datediff") && next == "(")
                {
                    t[i + 2] = Quote(t[i + 2]);
                }
                else if (Is(s, "convert") && next == "(")
                {
                    // CONVERT(type, expr[, style]) -> CAST(expr AS type)
                    int comma = Outer(t, i + 2, ","), close = Outer(t, i + 2, ")");
                    // A third, style argument of CONVERT is dropped, so it does not shape the
                    // output as it does in SQL Server.
                    int end = Math.Min(close, Outer(t, comma + 1, ","));
                    List<string> type = t.GetRange(i + 2, comma - i - 2), expr = t.GetRange(comma + 1, end - comma - 1);
                    t.RemoveRange(i, close - i + 1);
                    t.InsertRange(i, new[] { "cast", "(" }.Concat(expr).Concat(new[] { "as" }).Concat(type).Concat(new[] { ")" }));
                }
                else if (table && TextTypes.Any(w => Is(s, w)))
                {
                    int at = next == "(" ? Outer(t, i + 2, ")") + 1 : i + 1;
                    // COLLATE NOCASE is added to text columns only in CREATE TABLE, and SQLite's
                    // NOCASE folds only ASCII letters, while SQL Server's case-insensitive default
                    // folds other letters too.
                    t.InsertRange(at, new[] { "collate", "nocase" });
                }
            }
            if (limit != null) t.AddRange(new[] { "limit", limit });
            yield return t;
        }

        // Index of the first token w at the outer level of t from start (or the closing ')').
        private static int Outer(List<string> t, int start, string w)
        {
            int depth = 0;
            for (int i = start; i < t.Count; i++)
            {
                if (depth == 0 && (t[i] == w || t[i] == ")")) return i;
                if (t[i] == "(") depth++;
                if (t[i] == ")") depth--;
            }
            return t.Count;
        }

        // EXEC name arg, ... runs the stored body with each @parameter given its argument.
        private static IEnumerable<List<string>> Exec(List<string> t, StandInConnection conn)
        {
            int end = NameEnd(t, 1);
            string name = t[end].Trim('[', ']'), pars, body;
            using (SqliteCommand cmd = conn.Inner.CreateCommand())
            {
                cmd.CommandText = "select params, body from sys_procs where name=@name";
                cmd.Parameters.AddWithValue("@name", name);
                using (SqliteDataReader rd = cmd.ExecuteReader())
                {
                    if (!rd.Read()) throw new SqliteException("Could not find stored procedure '" + name + "'.");
                    pars = rd.GetString(0);
                    body = rd.GetString(1);
                }
            }
            List<List<string>> args = new List<List<string>> { new List<string>() };
            foreach (string s in t.Skip(end + 1))
            {
                if (s == ",") args.Add(new List<string>());
                else args[args.Count - 1].Add(s);
            }
            string[] names = pars.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> code = new List<string>();
            foreach (string s in Tokens(body))
            {
                int k = Array.FindIndex(names, n => Is(n, s));
                // Arguments are matched to parameters by position only and pasted in as tokens;
                // named arguments, OUTPUT and parameter defaults are not handled as in SQL Server.
                if (k >= 0 && k < args.Count) code.AddRange(args[k]);
                else code.Add(s);
            }
            foreach (List<string> st in Split(code))
            {
                foreach (List<string> s in Statement(st, conn)) yield return s;
            }
        }
    }

    internal static class Dates
    {
        public static DateTime? Value(object v)
        {
            if (v == null || v is DBNull) return null;
            return v is DateTime ? (DateTime)v : DateTime.Parse(v.ToString(), CultureInfo.InvariantCulture);
        }
    }

    // DATEDIFF(part, a, b): the part's boundaries crossed from a to b, as SQL Server counts them.
    [SqliteFunction(Name = "datediff", Arguments = 3, FuncType = FunctionType.Scalar)]
    internal class DateDiff : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            DateTime? a = Dates.Value(args[1]), b = Dates.Value(args[2]);
            if (a == null || b == null) return DBNull.Value;
            DateTime x = a.Value, y = b.Value;
            switch (args[0].ToString().ToLowerInvariant())
            {
                case "year": case "yy": case "yyyy": return (long)(y.Year - x.Year);
                case "month": case "mm": case "m": return (long)((y.Year - x.Year) * 12 + y.Month - x.Month);
                case "day": case "dd": case "d": return Ticks(x, y, TimeSpan.TicksPerDay);
                case "hour": case "hh": return Ticks(x, y, TimeSpan.TicksPerHour);
                case "minute": case "mi": case "n": return Ticks(x, y, TimeSpan.TicksPerMinute);
                case "second": case "ss": case "s": return Ticks(x, y, TimeSpan.TicksPerSecond);
            }
            // SQL Server also accepts parts such as week or quarter, which throw here.
            throw new NotSupportedException("datediff " + args[0]);
        }

        private static long Ticks(DateTime x, DateTime y, long unit)
        {
            return y.Ticks / unit - x.Ticks / unit;
        }
    }

    [SqliteFunction(Name = "month", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal class Month : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            DateTime? d = Dates.Value(args[0]);
            return d == null ? (object)DBNull.Value : (long)d.Value.Month;
        }
    }

    [SqliteFunction(Name = "day", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal class Day : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            DateTime? d = Dates.Value(args[0]);
            return d == null ? (object)DBNull.Value : (long)d.Value.Day;
        }
    }

    [SqliteFunction(Name = "year", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal class Year : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            DateTime? d = Dates.Value(args[0]);
            return d == null ? (object)DBNull.Value : (long)d.Value.Year;
        }
    }
}
