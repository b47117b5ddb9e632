// A stand-in for SQL Server, for running QUABETO.ComLib where no SQL Server can be had: not SQL Server itself.
// Turns the T-SQL that the library writes into SQLite's; text inside string literals is left alone.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    internal static class SqlTranslator
    {
        private static readonly Regex IdentCurrent = new Regex(@"\bIDENT_CURRENT\s*\(\s*N?'([^']*)'\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex Top = new Regex(@"^\s*SELECT\s+(DISTINCT\s+)?TOP\s*\(?\s*(\d+)\s*\)?", RegexOptions.IgnoreCase);
        private static readonly Regex[] Patterns = {
            new Regex(@"\bISNULL\s*\(", RegexOptions.IgnoreCase),
            new Regex(@"\bSCOPE_IDENTITY\s*\(\s*\)", RegexOptions.IgnoreCase),
            new Regex(@"\bINT\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+NOT\s+NULL)?\s+PRIMARY\s+KEY", RegexOptions.IgnoreCase)
        };
        private static readonly string[] Replacements = { "IFNULL(", "last_insert_rowid()", "INTEGER PRIMARY KEY AUTOINCREMENT" };

        /// <summary>
        /// Splits a batch into its statements at the semicolons outside literals and [names].
        /// </summary>
        public static List<string> Split(string sql)
        {
            List<string> statements = new List<string>();
            StringBuilder current = new StringBuilder();
            char quote = '\0';
            foreach (char c in sql)
            {
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                }
                else if (c == '\'') quote = '\'';
                else if (c == '[') quote = ']';
                else if (c == ';')
                {
                    statements.Add(current.ToString());
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            statements.Add(current.ToString());
            return statements.FindAll(s => s.Trim().Length > 0);
        }

        /// <summary>
        /// Only ISNULL, SCOPE_IDENTITY, IDENTITY primary keys, IDENT_CURRENT, N prefixes and a
        /// leading TOP are rewritten. Any other T-SQL reaches SQLite unchanged and fails where
        /// SQLite's syntax differs.
        /// </summary>
        public static string Translate(string statement)
        {
            statement = IdentCurrent.Replace(statement, "(SELECT seq FROM sqlite_sequence WHERE name = '$1')");
            StringBuilder result = new StringBuilder();
            int pos = 0;
            while (pos < statement.Length)
            {
                int quote = statement.IndexOf('\'', pos);
                if (quote < 0) quote = statement.Length;
                string code = statement.Substring(pos, quote - pos);
                for (int i = 0; i < Patterns.Length; i++) code = Patterns[i].Replace(code, Replacements[i]);
                if (quote < statement.Length && code.Length > 0 && (code[code.Length - 1] == 'N' || code[code.Length - 1] == 'n')
                    && (code.Length == 1 || !IsNamePart(code[code.Length - 2])))
                {
                    code = code.Substring(0, code.Length - 1);
                }
                result.Append(code);
                if (quote >= statement.Length) break;
                int end = quote + 1;
                while (end < statement.Length)
                {
                    if (statement[end] == '\'' && (end + 1 >= statement.Length || statement[end + 1] != '\'')) break;
                    end += statement[end] == '\'' ? 2 : 1;
                }
                end = System.Math.Min(end + 1, statement.Length);
                result.Append(statement, quote, end - quote);
                pos = end;
            }

            string sql = result.ToString();
            Match top = Top.Match(sql);
            if (top.Success)
            {
                // TOP is only found at the start of a statement and becomes a LIMIT at its end, so
                // a TOP inside a subquery is left as it is.
                sql = "SELECT " + top.Groups[1].Value + sql.Substring(top.Length) + " LIMIT " + top.Groups[2].Value;
            }
            return sql;
        }

        private static bool IsNamePart(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == ']' || c == '#';
        }
    }
}
