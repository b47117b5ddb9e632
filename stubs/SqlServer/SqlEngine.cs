// A stand-in for SQL Server, for running QUABETO.ComLib where no SQL Server can be had: not SQL Server itself.
// Runs one client's SQL on its own SQLite connection, and serves the library's stored procedures.
using System;
using System.Collections.Generic;
using System.Globalization;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    internal enum ColumnKind { Int, Float, Bit, DateTime, NVarChar }

    /// <summary>
    /// One statement's result: a row set (Names set), or the rows it changed (Count, -1 for none).
    /// </summary>
    internal class SqlResult
    {
        public string[] Names;
        public ColumnKind[] Kinds;
        public List<object[]> Rows = new List<object[]>();
        public long Count = -1;
    }

    internal class SqlEngineException : Exception
    {
        public readonly List<SqlResult> Results;

        public SqlEngineException(string message, List<SqlResult> results) : base(message)
        {
            Results = results;
        }
    }

    internal class SqlEngine : IDisposable
    {
        private readonly SqliteConnection m_cn;

        public SqlEngine(string databaseFile)
        {
            m_cn = new SqliteConnection("Data Source=" + databaseFile + ";Version=3;Default Timeout=30");
            m_cn.Open();
        }

        public void Dispose()
        {
            m_cn.Dispose();
        }

        public void Transaction(string command)
        {
            try
            {
                using (SqliteCommand cmd = new SqliteCommand(command, m_cn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (SqliteException)
            {
                // Commit and rollback errors, such as when no transaction is open, are dropped
                // here, while SQL Server reports them.
                if (command == "BEGIN") throw;
            }
        }

        public List<SqlResult> ExecuteBatch(string sql, List<KeyValuePair<string, object>> parameters)
        {
            List<SqlResult> results = new List<SqlResult>();
            foreach (string statement in SqlTranslator.Split(sql))
            {
                try
                {
                    using (SqliteCommand cmd = new SqliteCommand(SqlTranslator.Translate(statement), m_cn))
                    {
                        if (parameters != null)
                        {
                            foreach (KeyValuePair<string, object> p in parameters)
                                cmd.Parameters.Add(new SqliteParameter(p.Key, p.Value ?? DBNull.Value));
                        }
                        using (SqliteDataReader reader = cmd.ExecuteReader())
                        {
                            results.Add(ReadResult(reader, statement));
                        }
                    }
                }
                catch (SqliteException ex)
                {
                    throw new SqlEngineException(ex.Message, results);
                }
            }
            return results;
        }

        public List<SqlResult> ExecuteProcedure(string name, List<KeyValuePair<string, object>> parameters)
        {
            switch (name.ToLowerInvariant().Replace("[", "").Replace("]", "").Replace("dbo.", ""))
            {
                case "sp_executesql":
                    // the statement, the parameters' declaration, then the values; the first two may come without names
                    return ExecuteBatch(Convert.ToString(parameters[0].Value), parameters.GetRange(Math.Min(2, parameters.Count), Math.Max(0, parameters.Count - 2)));
                case "prorunsql":
                    List<SqlResult> results = ExecuteBatch(Text(parameters, "@SqlString", ""), null);
                    if (Number(parameters, "@ReturnRowsAffected", 0) <= 0) return results;
                    long changed = 0;
                    foreach (SqlResult r in results)
                    {
                        if (r.Names == null && r.Count > 0) changed += r.Count;
                    }
                    SqlResult affected = new SqlResult { Names = new[] { "ROWS_AFFECTED" }, Kinds = new[] { ColumnKind.Int } };
                    affected.Rows.Add(new object[] { changed });
                    return new List<SqlResult> { affected };
                case "progetlist":
                    long start = Number(parameters, "@RowStart", 1);
                    long end = Number(parameters, "@RowEnd", 10);
                    return Page(parameters, Math.Max(0, end - start + 1), Math.Max(0, start - 1));
                case "progetone":
                    return Page(parameters, 1, 0);
                default:
                    // Only the four names above are served. Any other procedure, including the
                    // system procedures SQL Server has, fails with this message.
                    throw new SqlEngineException("Could not find stored procedure '" + name + "'.", new List<SqlResult>());
            }
        }

        /// <summary>
        /// proGetList and proGetOne: a page of SELECT * FROM @Table AS T @Condition @OrderBy, or its TOTALROWS with @IsCount above 0.
        /// </summary>
        private List<SqlResult> Page(List<KeyValuePair<string, object>> parameters, long count, long offset)
        {
            string from = " FROM " + Text(parameters, "@Table", "") + " AS T " + Text(parameters, "@Condition", "");
            if (Number(parameters, "@IsCount", 0) > 0)
                return ExecuteBatch("SELECT COUNT(*) AS TOTALROWS" + from, null);
            return ExecuteBatch("SELECT *" + from + " " + Text(parameters, "@OrderBy", "") + " LIMIT " + count + " OFFSET " + offset, null);
        }

        private static object Find(List<KeyValuePair<string, object>> parameters, string name)
        {
            foreach (KeyValuePair<string, object> p in parameters)
            {
                if (string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)) return p.Value;
            }
            return null;
        }

        private static string Text(List<KeyValuePair<string, object>> parameters, string name, string fallback)
        {
            object value = Find(parameters, name);
            return value == null ? fallback : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static long Number(List<KeyValuePair<string, object>> parameters, string name, long fallback)
        {
            long value;
            return long.TryParse(Text(parameters, name, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }

        private static SqlResult ReadResult(SqliteDataReader reader, string statement)
        {
            SqlResult result = new SqlResult();
            if (reader.FieldCount == 0)
            {
                string verb = statement.TrimStart().Split(' ', '\t', '\r', '\n')[0].ToUpperInvariant();
                if (verb == "INSERT" || verb == "UPDATE" || verb == "DELETE") result.Count = reader.RecordsAffected;
                return result;
            }
            int columns = reader.FieldCount;
            result.Names = new string[columns];
            result.Kinds = new ColumnKind[columns];
            string[] declared = new string[columns];
            for (int c = 0; c < columns; c++)
            {
                result.Names[c] = reader.GetName(c);
                declared[c] = (reader.GetDataTypeName(c) ?? "").ToUpperInvariant();
            }
            while (reader.Read())
            {
                object[] row = new object[columns];
                for (int c = 0; c < columns; c++)
                {
                    try
                    {
                        row[c] = reader.IsDBNull(c) ? null : reader.GetValue(c);
                    }
                    catch (Exception)
                    {
                        row[c] = null;
                    }
                }
                result.Rows.Add(row);
            }
            for (int c = 0; c < columns; c++)
            {
                result.Kinds[c] = KindOf(declared[c], result.Rows, c);
                foreach (object[] row in result.Rows) row[c] = ConvertTo(result.Kinds[c], row[c]);
            }
            return result;
        }

        /// <summary>
        /// The type that the column's table declares, else that of its first value.
        /// </summary>
        private static ColumnKind KindOf(string declared, List<object[]> rows, int column)
        {
            // A column with no declared type, such as an expression, takes the kind of its first
            // non-null value and is text when all its values are null. SQL Server types an
            // expression from the query itself.
            if (declared.Length == 0)
            {
                foreach (object[] row in rows)
                {
                    object v = row[column];
                    if (v == null) continue;
                    if (v is long || v is int) return ColumnKind.Int;
                    if (v is double || v is decimal || v is float) return ColumnKind.Float;
                    if (v is bool) return ColumnKind.Bit;
                    if (v is System.DateTime) return ColumnKind.DateTime;
                    break;
                }
                return ColumnKind.NVarChar;
            }
            // Kinds are picked by substrings of the declared type, so DECIMAL and MONEY columns go
            // out as float and every integer column as an 8-byte integer. SQL Server keeps each
            // column's own type and exact decimals.
            if (declared.Contains("INT")) return ColumnKind.Int;
            if (declared.Contains("BIT")) return ColumnKind.Bit;
            if (declared.Contains("DATE") || declared.Contains("TIME")) return ColumnKind.DateTime;
            foreach (string f in new[] { "FLOAT", "REAL", "DOUBLE", "DECIMAL", "NUMERIC", "MONEY" })
            {
                if (declared.Contains(f)) return ColumnKind.Float;
            }
            return ColumnKind.NVarChar;
        }

        private static object ConvertTo(ColumnKind kind, object value)
        {
            if (value == null) return null;
            try
            {
                switch (kind)
                {
                    case ColumnKind.Int: return value is bool ? ((bool)value ? 1L : 0L) : Convert.ToInt64(value, CultureInfo.InvariantCulture);
                    case ColumnKind.Float: return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    case ColumnKind.Bit:
                        if (value is bool) return value;
                        if (value is string) return (string)value == "1" || ((string)value).ToLowerInvariant() == "true";
                        return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
                    case ColumnKind.DateTime: return value is System.DateTime ? value : null;
                    default:
                        if (value is System.DateTime) return ((System.DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                        return Convert.ToString(value, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
                // A value that does not convert to its column's kind, which SQLite lets a column
                // hold, is sent as NULL. SQL Server refuses such a value when it is written.
                return null;
            }
        }
    }
}
