/*
 * Static front end that sends SQL text and stored procedure calls to one shared DBBase, first
 * built from the connection string name that ConfigReader returns for the arguments cn_string_ex
 * and CNStringEx. Each query and command method locks synObject, returns null or 0 for a null or
 * empty command without touching the database, then gets the instance through the private
 * GetDBBase and hands the work to it. GetDBBase(string) can swap the shared instance for one built
 * from another name. After that swap, every later call in this class runs against the new
 * database.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using QUABETO.ComLib.Config;
using QUABETO.ComLib.XML;

namespace QUABETO.ComLib.DB
{
    /// <summary>
    /// ********************************************
    /// <para>目的：多数据库访问类</para> 
    /// *********************************************
    /// </summary>
    public class DBAccessEx
    {
        /// <summary>
        /// Lock object used by every query and command method here; since it is public, outside
        /// code can also lock on it.
        /// </summary>
        public static object synObject = new object();

        /// <summary>
        /// Name the shared DBBase was built from; GetDBBase(string) compares against it ignoring
        /// case and overwrites it when switching databases.
        /// </summary>
        private static string m_cnStringName = ConfigReader.ReadString("cn_string_ex", "CNStringEx");

        /// <summary>
        /// Created once when the type initializes, and replaced only by GetDBBase(string).
        /// </summary>
        private static DBBase m_db=new DBBase(m_cnStringName);

        /// <summary>
        /// Returns the shared instance, or a new DBBase from the configured name when it is null;
        /// callers assign the result back to m_db, so that new one becomes shared.
        /// </summary>
        private static DBBase GetDBBase()
        {
            if (synObject == null)
            {
                synObject = new object();
            }

            if (m_db != null)
            {
                return m_db;
            }
            else
            {
                return new DBBase(ConfigReader.ReadString("cn_string_ex", "CNStringEx"));
            }
        }

      
        /// <summary>
        /// 获取数据库操作对象
        /// </summary>
        /// <param name="cnStringName"></param>
        /// <returns></returns>
        public static DBBase GetDBBase(string cnStringName)
        {
            if (synObject == null)
            {
                synObject = new object();
            }

            // Reuses the current instance when the names differ only in case, e.g. current
            // "CNStringEx" and argument "cnstringex" both upper-case to "CNSTRINGEX", so no new
            // DBBase is built.
            if ((m_db != null) && !string.IsNullOrEmpty(cnStringName) && (m_cnStringName.ToUpper().Equals(cnStringName.ToUpper())))
            {
                return m_db;
            }

            // A null or empty name returns null instead of falling back to the configured default.
            if (string.IsNullOrEmpty(cnStringName))
            {
                return null;
            }
            else
            {
                // Name and instance are replaced together under the lock, so later calls see the
                // new database until another name is passed.
                lock (synObject)
                {
                    m_cnStringName = cnStringName;
                    m_db = new DBBase(m_cnStringName);
                    return m_db;
                }
            }
        }

        /// <summary>
        ///  1、查询 2、Select command text
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public static DataSet Select(string strSql)
        {
            lock (synObject)
            {
                if (string.IsNullOrEmpty(strSql))
                {
                    return null;
                }

                // Assigning back to m_db keeps any instance GetDBBase had to create.
                m_db = GetDBBase();

                return m_db.ExecuteQuery(strSql, CommandType.Text);
            }
        }

        /// <summary>
        /// 1、存储过程查询 2、Select stored procedures
        /// </summary>
        /// <param name="strStored"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static DataSet Select(string strStored, SqlParameter[] param)
        {
            lock (synObject)
            {
                if (string.IsNullOrEmpty(strStored))
                {
                    return null;
                }

                m_db = GetDBBase();

                // The name runs as a stored procedure, and param is passed through unchanged.
                return m_db.ExecuteQuery(strStored, CommandType.StoredProcedure, param);
            }
        }

        /// <summary>
        /// 插入 Insert  
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public static int Insert(string strSql)
        {
            lock (synObject)
            {
                if (string.IsNullOrEmpty(strSql))
                {
                    return 0;
                }

                m_db = GetDBBase();

                // Insert, Update, Delete and ExecuteNonQuery all send text through the same
                // ExecuteNonQuery call; only the method name differs.
                return m_db.ExecuteNonQuery(strSql, CommandType.Text);
            }
        }

        /// <summary>
        /// 插入带返回新插入的ID
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public static int InsertEx(string strSql)
        {
            lock (synObject)
            {
                if (string.IsNullOrEmpty(strSql))
                {
                    return 0;
                }

                m_db = GetDBBase();

                // Concatenating with "" turns the scalar into text before parsing, e.g. a returned
                // 42 becomes "42" and then 42.
                return int.Parse(m_db.ExecuteScalar(strSql, CommandType.Text) + "");
            }
        }

        /// <summary>
        /// 修改 Update
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public static int Update(string strSql)
        {
            lock (synObject)
            {
                if (string.IsNullOrEmpty(strSql))
                {
                    return 0;
                }

                m_db = GetDBBase();

                return m_db.ExecuteNonQuery(strSql, CommandType.Text);
            }
        }

        /// <summary>
        /// 删除Delete
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public static int Delete(string strSql)
        {
            lock (synObject)
            {
                if (string.IsNullOrEmpty(strSql))
                {
                    return 0;
                }

                m_db = GetDBBase();
                return m_db.ExecuteNonQuery(strSql, CommandType.Text);
            }
        }

        /// <summary>
        /// 查询 Select command text
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public static DataSet ExecuteQuery(string strSql)
        {
            lock (synObject)
            {
                if (string.IsNullOrEmpty(strSql))
                {
                    return null;
                }

                m_db = GetDBBase();

                // Same path as Select(string).
                return m_db.ExecuteQuery(strSql, CommandType.Text);
            }
        }

        /// <summary>
        ///  存储过程查询   Select stored procedures
        /// </summary>
        /// <param name="strStored"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static DataSet ExecuteQuery(string strStored, SqlParameter[] param)
        {
            lock (synObject)
            {
                if (string.IsNullOrEmpty(strStored))
                {
                    return null;
                }

                m_db = GetDBBase();

                // Same path as Select(string, SqlParameter[]).
                return m_db.ExecuteQuery(strStored, CommandType.StoredProcedure, param);
            }
        }

        /// <summary>
        /// 执行无返回结果的Command
        /// </summary>
        /// <param name="strSql">sql语句</param>
        /// <returns>返回受影响行数</returns>
        public static int ExecuteNonQuery(string strSql)
        {
            lock (synObject)
            {
                if (string.IsNullOrEmpty(strSql))
                {
                    return 0;
                }

                m_db = GetDBBase();

                return m_db.ExecuteNonQuery(strSql, CommandType.Text);
            }
        }

        /// <summary>
        /// 当前数据库名称
        /// </summary>
        /// <returns></returns>
        public static string CurrentDatabaseName()
        {
            lock (synObject)
            {
                // No input check here; the name comes from whichever database m_db currently
                // points to, which changes after GetDBBase(string).
                m_db = GetDBBase();
                return m_db.CurrentDatabaseName();
            }
        }

        /// <summary>
        /// 获得数据库服务器名称
        /// </summary>
        /// <returns></returns>
        public static string CurrentDatabaseServerName()
        {
            lock (synObject)
            {
                m_db = GetDBBase();
                return m_db.CurrentServerName();
            }
        }
    }
}
