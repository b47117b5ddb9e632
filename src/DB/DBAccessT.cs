/*
 * Builds SQL for an entity type T with DataParse<T> helpers and runs it against a static DBBase of
 * its own. The table name is the ToString of a fresh T made by Activator.CreateInstance<T>, so T
 * needs a public parameterless constructor. Reads go through proRunSql and are mapped back to a
 * List<T>; inserts and updates run as plain command text on DBBase. Statics of a generic class
 * exist once per closed type, so each T gets its own lock, DBBase and connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using QUABETO.ComLib.File;
using QUABETO.ComLib.XML;
using QUABETO.ComLib.Config;

namespace QUABETO.ComLib.DB
{
    public class DBAccess<T>
    {
        #region Declare
        /// <summary>
        /// One lock per T, so DBAccess&lt;A&gt;, DBAccess&lt;B&gt; and DBAccess do not serialise
        /// against each other.
        /// </summary>
        public static object synObject = new object();

        /// <summary>
        /// Uses the same config key as DBAccess, but this is a separate DBBase with its own
        /// connection.
        /// </summary>
        private static DBBase m_db = new DBBase(ConfigReader.ReadString("cn_string", "CNString"));
        #endregion

        /// <summary>
        /// Same rule as in DBAccess: returns m_db when set, otherwise a new unstored DBBase from
        /// config.
        /// </summary>
        private static DBBase GetDBBase()
        {
            // create object lock nếu chưa tồn tại
            if (DBAccess<T>.synObject == null)
            {
                DBAccess<T>.synObject = new object();
            }
            
            if (m_db != null)
            {
                return m_db;
            }

            return new DBBase(ConfigReader.ReadString("cn_string", "CNString"));
        }

        /// <summary>
        /// The condition is appended after one space exactly as given. For a T whose ToString
        /// returns "Users" and the condition "WHERE Id=5", the text is "SELECT * FROM Users WHERE
        /// Id=5"; an empty condition selects every row. If T does not override ToString, the full
        /// type name is used.
        /// </summary>
        public static DataSet Select2DataSet(string strCondition)
        {
            lock (synObject)
            {
                T obj = Activator.CreateInstance<T>();
                string strSql = "SELECT * FROM " + obj.ToString() + " " + strCondition;

                m_db = GetDBBase();

                return RunSqlByStoredProcedure(strSql);
            }
        }

        /// <summary>
        /// Same SQL as Select2DataSet; DataParse&lt;T&gt;.FromDataSet2List maps the rows, and null
        /// is returned when no DataSet came back.
        /// </summary>
        public static List<T> Select(string strCondition)
        {
            lock (synObject)
            {
                T obj = Activator.CreateInstance<T>();
                string strSql = "SELECT * FROM " + obj.ToString() + " " + strCondition;

                m_db = GetDBBase();

                DataSet rs = RunSqlByStoredProcedure(strSql);

                if (rs != null && rs.Tables[0] != null)
                {
                    return DataParse<T>.FromDataSet2List(rs);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The nested call takes the same lock again on this thread, which re-entrancy allows.
        /// </summary>
        public static int Insert(T item)
        {
            lock (synObject)
            {
                if (item == null)
                    return 0;

                return Insert(item, null);
            }
        }

        /// <summary>
        /// Exclude fields, when given, are handed to DataParse&lt;T&gt;.ToSQLInsert. The statement
        /// runs as plain text through ExecuteScalar, not through proRunSql.
        /// </summary>
        public static int Insert(T item, string[] arrExcludeFields)
        {
            string strSql = "";

            try
            {
                lock (synObject)
                {
                    if (item == null)
                        return 0;

                    if (arrExcludeFields != null && arrExcludeFields.Length > 0)
                    {
                        strSql = DataParse<T>.ToSQLInsert(item, arrExcludeFields);
                    }
                    else
                    {
                        strSql = DataParse<T>.ToSQLInsert(item);
                    }

                    if (string.IsNullOrEmpty(strSql))
                        return 0;

                    WriteLogSqlString(strSql, ConfigReader.ReadInt("write_sql_log", 0));
                    
                    m_db = GetDBBase();

                    // ExecuteScalar returns the first column of the first row, or null. Appending
                    // "" turns null or DBNull into "", which returns 0; what a non-empty value
                    // means depends on the generated SQL.
                    string result = (m_db.ExecuteScalar(strSql, CommandType.Text, null) + "");

                    if (string.IsNullOrEmpty(result))
                        return 0;

                    return NumberUtil.TryParseInt(result, 0);
                }
            }
            catch (Exception ex)
            {
                // strSql is declared outside the try so the failing statement can be logged here.
                // It is still "" when the failure happened before the SQL was built.
                WriteLogSqlString(strSql, ConfigReader.ReadInt("write_sql_log_when_error", 1));
                throw ex;
            }
        }

        /// <summary>
        /// arrFields and bExclude are passed unchanged to DataParse&lt;T&gt;.ToSQLUpdate. An empty
        /// condition returns 0 before any SQL is built.
        /// </summary>
        public static int Update(T item, string[] arrFields, bool bExclude, string strCondition)
        {
            string strSql = "";

            try
            {
                lock (synObject)
                {
                    if (item == null || string.IsNullOrEmpty(strCondition))
                        return 0;

                    // The check ignores case, and " WHERE " is prefixed when the word is absent,
                    // so "Id=5" becomes " WHERE Id=5".
                    if (strCondition.ToUpper().IndexOf("WHERE") < 0)
                        strCondition = " WHERE " + strCondition;

                    strSql = DataParse<T>.ToSQLUpdate(item, arrFields, bExclude, strCondition);

                    if (string.IsNullOrEmpty(strSql))
                        return 0;

                    WriteLogSqlString(strSql, ConfigReader.ReadInt("write_sql_log", 0));
                    
                    m_db = GetDBBase();

                    // Runs as plain text and returns SqlClient's affected-row count directly.
                    return m_db.ExecuteNonQuery(strSql, CommandType.Text, null);
                }
            }
            catch (Exception ex)
            {
                WriteLogSqlString(strSql, ConfigReader.ReadInt("write_sql_log_when_error", 1));
                throw ex;
            }
        }
        /// <summary>
        /// Same steps as the overload above, but no field list is passed to ToSQLUpdate.
        /// </summary>
        public static int Update(T item, string strCondition)
        {
            string strSql = "";

            try
            {
                lock (synObject)
                {
                    if (item == null || string.IsNullOrEmpty(strCondition))
                        return 0;

                    if (strCondition.ToUpper().IndexOf("WHERE") < 0)
                        strCondition = " WHERE " + strCondition;

                    strSql = DataParse<T>.ToSQLUpdate(item, strCondition);

                    if (string.IsNullOrEmpty(strSql))
                        return 0;

                    WriteLogSqlString(strSql, ConfigReader.ReadInt("write_sql_log", 0));

                    m_db = GetDBBase();

                    return m_db.ExecuteNonQuery(strSql, CommandType.Text, null);
                }
            }
            catch (Exception ex)
            {
                WriteLogSqlString(strSql, ConfigReader.ReadInt("write_sql_log_when_error", 1));
                throw ex;
            }
        }

        /// <summary>
        /// Wraps the text in proRunSql with flag 1 and reads ROWS_AFFECTED, just as
        /// DBAccess.ExecuteNonQuery does.
        /// </summary>
        private static int ExecuteNonQuery(string strSql)
        {
            lock (synObject)
            {
                if (string.IsNullOrEmpty(strSql))
                    return 0;

                m_db = GetDBBase();

                DataSet rs = RunSqlByStoredProcedure(strSql, 1);

                if (rs != null && rs.Tables.Count > 0 && rs.Tables[0].Rows.Count > 0)
                {
                    return (NumberUtil.TryParseInt((rs.Tables[0].Rows[0]["ROWS_AFFECTED"]) + "", 0));
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// There is no try/catch here, so only the logging inside DBBase records a failure; callers
        /// set m_db under the lock first.
        /// </summary>
        private static DataSet RunSqlByStoredProcedure(string sqlString, int nReturnRowsAffected = 0)
        {
            if (string.IsNullOrEmpty(sqlString))
                return null;

            WriteLogSqlString(sqlString, ConfigReader.ReadInt("write_sql_log", 0));

            string strStored = "proRunSql";

            SqlParameter[] pars = new SqlParameter[2];

            pars[0] = new SqlParameter("@ReturnRowsAffected", SqlDbType.Int);
            pars[0].Value = nReturnRowsAffected;

            pars[1] = new SqlParameter("@SqlString", SqlDbType.NVarChar);
            pars[1].Value = sqlString;

            return m_db.ExecuteQuery(strStored, CommandType.StoredProcedure, pars);
        }

        /// <summary>
        /// Writes the text under SQL_LOG only when flag is positive.
        /// </summary>
        protected static void WriteLogSqlString(string sqlString, int flag)
        {
            if (flag > 0)
            {
                Log.Write("SQL_LOG", sqlString);                
            }
        }

        /// <summary>
        /// Same param[2]/param[4] logging as in DBAccess; any error while building the log line is
        /// swallowed.
        /// </summary>
        protected static void WriteLogStore(SqlParameter[] param, int flag)
        {
            if (flag > 0)
            {
                try
                {
                    Log.Write("SQL_LOG", param[2].Value.ToString() + (param.Length > 4 ? param[4].Value.ToString() : ""));                    
                }
                catch
                {

                }
            }
        }
    }
}
