/*
 * Routes every database call through one shared DBBase held in m_db, with the shared synObject
 * lock serialising access. Plain SQL text is never run directly: RunSqlByStoredProcedure passes it
 * to the stored procedure proRunSql as @SqlString, along with an @ReturnRowsAffected flag. The
 * count-returning methods then read ROWS_AFFECTED from the first row of the first returned table.
 * Overloads that take a procedure name and parameters go straight to DBBase.ExecuteQuery. Logging
 * of SQL text or parameter values is switched by the config integers write_sql_log and
 * write_sql_log_when_error.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using QUABETO.ComLib.File;
using QUABETO.ComLib.Config;

namespace QUABETO.ComLib.DB
{
    /// <summary>
    /// dbaccess
    /// </summary>
    public class DBAccess
    {
        #region Declare
        /// <summary>
        /// object để lock. chống truy xuất dồng thời.
        /// </summary>
        public static object synObject = new object();

        /// <summary>
        /// Read once from config key cn_string, with CNString as the default. GetDBBase(string)
        /// compares a requested name against it to decide whether the shared instance can be
        /// reused.
        /// </summary>
        private static string m_cnStringName = ConfigReader.ReadString("cn_string", "CNString");

        /// <summary>
        /// Built during type initialisation from m_cnStringName. Every caller of this class shares
        /// this one DBBase, and therefore its single connection, which DBBase opens on first use.
        /// </summary>
        private static DBBase m_db = new DBBase(m_cnStringName);
        #endregion
       
        /// <summary>
        /// Returns m_db whenever it is set. Only when m_db is null does it build a new DBBase from
        /// the configured name; the public callers store that result by assigning it back to m_db.
        /// </summary>
        private static DBBase GetDBBase()
        {
            // create object lock nếu chưa tồn tại
            if (DBAccess.synObject == null)
            {
                DBAccess.synObject = new object();
            }

            // nếu lần đầu tiên khởi tạo dbbase từ đây thì lấy cn string name mặc định từ file config.
            // nếu lần đàu tiên khởi tạo dbbase thông qua phương thức GetDBBase(string cnStringName) --> ý là lấy cnStringName từ nguồn khác
            // thì dbbase đã dược tạo trong phương thức GetDBBase(string cnStringName) 
            if (m_db != null)
            {
                return m_db;
            }

            return new DBBase(ConfigReader.ReadString("cn_string", "CNString"));
        }

        /// <summary>
        /// nếu trong chương trình phải bạn phải lấy chuỗi kết nối từ nguồn khác thay vì config thì phương thức này dùng để đọc
        /// chuỗi kết nối từ nơi nguồn khác khi bạn truyền vào.
        /// </summary>
        /// <param name="cnStringName"></param>
        /// <returns></returns>
        public static DBBase GetDBBase(string cnStringName)
        {
            // create object lock nếu chưa tồn tại
            if (DBAccess.synObject == null)
            {
                DBAccess.synObject = new object();
            }
            // The name comparison ignores case, so "cnstring" reuses an instance created for
            // "CNString".
            if (m_db != null && string.Equals(m_cnStringName, cnStringName, StringComparison.OrdinalIgnoreCase))
            {
                return m_db;
            }

            // A null or empty name returns null and leaves the current name and instance as they
            // were.
            if (string.IsNullOrEmpty(cnStringName)) 
                return null;

            // Under the lock, both the name and the instance are replaced, so every later call in
            // this class uses the new connection. This method replaces the previous DBBase but
            // does not close it.
            lock (synObject)
            {
                m_cnStringName = cnStringName;
                m_db = new DBBase(m_cnStringName);
                return m_db;
            }
        }

        /// <summary>
        /// select data
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public static DataSet Select(string strSql)
        {
            lock (synObject)
            {
                // The check is a case-insensitive substring search: "select 1" passes, while "exec
                // p" returns null without touching the database.
                if (string.IsNullOrEmpty(strSql) || strSql.ToUpper().IndexOf("SELECT") < 0)
                    return null;

                // RunSqlByStoredProcedure reads the static m_db directly, so the field has to be
                // set before that call.
                m_db = GetDBBase();

                return RunSqlByStoredProcedure(strSql);
            }
        }

        /// <summary>
        /// Instance counterpart of Select(string) with the same checks, routed through
        /// RunSqlByStoredProcedureEx; it is called on a DBAccess object.
        /// </summary>
        public DataSet SelectEx(string strSql)
        {
            lock (synObject)
            {
                if (string.IsNullOrEmpty(strSql) || strSql.ToUpper().IndexOf("SELECT") < 0)
                    return null;

                m_db = GetDBBase();

                return RunSqlByStoredProcedureEx(strSql);
            }
        }

        /// <summary>
        /// Runs the named stored procedure with the caller's parameters directly, without
        /// proRunSql. On any failure the parameters are logged when write_sql_log_when_error is
        /// positive (default 1), and the exception is thrown again.
        /// </summary>
        public static DataSet Select(string strStored, SqlParameter[] param)
        {
            try
            {
                lock (synObject)
                {                                       
                    if (string.IsNullOrEmpty(strStored))
                        return null;

                    m_db = GetDBBase();
                    // WriteLogStore reads param[2], and param[4] when more than four parameters
                    // exist.
                    WriteLogStore(param, ConfigReader.ReadInt("write_sql_log", 0));

                    return m_db.ExecuteQuery(strStored, CommandType.StoredProcedure, param);
                }
            }
            catch (Exception ex)
            {
                WriteLogStore(param, ConfigReader.ReadInt("write_sql_log_when_error", 1));
                throw ex;
            }
        }

        /// <summary>
        /// Instance copy of Select(string, SqlParameter[]) with the same steps and logging.
        /// </summary>
        public DataSet SelectEx(string strStored, SqlParameter[] param)
        {
            try
            {
                lock (synObject)
                {

                    if (string.IsNullOrEmpty(strStored))
                        return null;

                    m_db = GetDBBase();
                    WriteLogStore(param, ConfigReader.ReadInt("write_sql_log", 0));

                    return m_db.ExecuteQuery(strStored, CommandType.StoredProcedure, param);
                }
            }
            catch (Exception ex)
            {
                WriteLogStore(param, ConfigReader.ReadInt("write_sql_log_when_error", 1));
                throw ex;
            }
        }

        /// <summary>
        /// insert
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public static int Insert(string strSql)
        {
            lock (synObject)
            {
                if (string.IsNullOrEmpty(strSql))
                    return 0;

                m_db = GetDBBase();
                
                // Passes 2 as @ReturnRowsAffected, where ExecuteNonQuery passes 1; proRunSql alone
                // gives these values any meaning.
                DataSet rs = RunSqlByStoredProcedure(strSql, 2);

                if (rs != null && rs.Tables.Count > 0 && rs.Tables[0].Rows.Count > 0)
                {
                    // Appending "" turns a DBNull cell into "" before parsing. A first table
                    // without a ROWS_AFFECTED column makes the DataRow indexer throw.
                    return (NumberUtil.TryParseInt((rs.Tables[0].Rows[0]["ROWS_AFFECTED"]) + "", 0));
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Same steps as Insert(string), flag 2 included.
        /// </summary>
        public static int InsertEx(string strSql)
        {
            lock (synObject)
            {
                if (string.IsNullOrEmpty(strSql))
                    return 0;

                m_db = GetDBBase();

                DataSet rs = RunSqlByStoredProcedure(strSql, 2);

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
        /// ExecuteNonQuery takes synObject again on the same thread. Monitor locks are re-entrant,
        /// so this nested lock does not block.
        /// </summary>
        public static int Update(string strSql)
        {
            lock (synObject)
            {
                if (string.IsNullOrEmpty(strSql))
                    return 0;

                m_db = GetDBBase();

                return ExecuteNonQuery(strSql);
            }
        }
        /// <summary>
        /// Identical to Update(string): both go through ExecuteNonQuery with flag 1.
        /// </summary>
        public static int Delete(string strSql)
        {
            lock (synObject)
            {
                if (string.IsNullOrEmpty(strSql))
                    return 0;

                m_db = GetDBBase();

                return ExecuteNonQuery(strSql);
            }
        }

        /// <summary>
        /// thực thi query vào database và trả lại kq
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public static DataSet ExecuteQuery(string strSql)
        {
            lock (synObject)
            {
                if (string.IsNullOrEmpty(strSql))
                    return null;

                m_db = GetDBBase();

                // Unlike Select(string), any non-empty text is accepted; there is no SELECT check.
                return RunSqlByStoredProcedure(strSql);
            }
        }
        /// <summary>
        /// Same path and logging as Select(string, SqlParameter[]).
        /// </summary>
        public static DataSet ExecuteQuery(string strStored, SqlParameter[] param)
        {
            try
            {
                lock (synObject)
                {

                    if (string.IsNullOrEmpty(strStored))
                        return null;

                    m_db = GetDBBase();
                    WriteLogStore(param, ConfigReader.ReadInt("write_sql_log", 0));

                    return m_db.ExecuteQuery(strStored, CommandType.StoredProcedure, param);
                }
            }
            catch (Exception ex)
            {
                WriteLogStore(param, ConfigReader.ReadInt("write_sql_log_when_error", 1));
                throw ex;
            }
        }
        /// <summary>
        /// Returns the ROWS_AFFECTED value proRunSql reports for flag 1, or 0 when the text is
        /// empty or no row comes back.
        /// </summary>
        public static int ExecuteNonQuery(string strSql)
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
        /// DBBase parses the catalog out of the connection string; the server is not queried.
        /// </summary>
        public static string CurrentDatabaseName()
        {
            lock (synObject)
            {
                m_db = GetDBBase();
                return m_db.CurrentDatabaseName();
            }
        }

        /// <summary>
        /// Returns the Data Source part of the connection string, again without contacting the
        /// server.
        /// </summary>
        public static string CurrentDatabaseServerName()
        {
            lock (synObject)
            {
                m_db = GetDBBase();
                return m_db.CurrentServerName();
            }
        }

        /// <summary>
        /// Every caller holds synObject and has just set m_db, which is used here without a null
        /// check. With both config flags positive, a failing statement is logged twice: once before
        /// execution and once in the catch.
        /// </summary>
        private static DataSet RunSqlByStoredProcedure(string sqlString, int nReturnRowsAffected = 0)
        {
            try
            {
                if (string.IsNullOrEmpty(sqlString))
                    return null;

                WriteLogSqlString(sqlString, ConfigReader.ReadInt("write_sql_log", 0));

                string strStored = "proRunSql";

                SqlParameter[] pars = new SqlParameter[2];

                pars[0] = new SqlParameter("@ReturnRowsAffected", SqlDbType.Int);
                pars[0].Value = nReturnRowsAffected;

                // No Size is set, so SqlClient infers the parameter length from the string value.
                pars[1] = new SqlParameter("@SqlString", SqlDbType.NVarChar);
                pars[1].Value = sqlString;
                
                return m_db.ExecuteQuery(strStored, CommandType.StoredProcedure, pars);
            }
            catch (Exception ex)
            {
                WriteLogSqlString(sqlString, ConfigReader.ReadInt("write_sql_log_when_error", 1));
                throw ex;
            }
        }

        /// <summary>
        /// Instance copy of RunSqlByStoredProcedure, reached only from SelectEx(string).
        /// </summary>
        private DataSet RunSqlByStoredProcedureEx(string sqlString, int nReturnRowsAffected = 0)
        {
            try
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
            catch (Exception ex)
            {
                WriteLogSqlString(sqlString, ConfigReader.ReadInt("write_sql_log_when_error", 1));
                throw ex;
            }
        }

        /// <summary>
        /// flag comes from a config integer; zero or a negative value turns logging off.
        /// </summary>
        protected static void WriteLogSqlString(string sqlString, int flag)
        {
            if (flag > 0)
            {
                Log.Write("SQL_LOG", sqlString);
            }
        }

        /// <summary>
        /// Logs the value of param[2], followed by param[4] when the array has more than four
        /// entries. Any exception inside is swallowed, such as fewer than three parameters or a
        /// null Value, so logging cannot end the surrounding query call.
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
