/*
 * Reads and writes one table per model type T, taking the table name from a new T's ToString().
 * DataParse<T> builds INSERT and UPDATE text from a T and turns query results back into a List<T>.
 * Each method takes the lock, builds its SQL, returns 0 or null when there is nothing to run, and
 * then executes through a shared DBBase. Static fields of a generic type exist once per closed
 * type, so each T has its own lock and DBBase. They are also separate from the non-generic
 * DBAccessEx.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using QUABETO.ComLib.XML;
using QUABETO.ComLib.Config;

namespace QUABETO.ComLib.DB
{
    /// <summary>
    /// ********************************************
    /// <para>目的：基于单表的数据库访问类</para> 
    /// *********************************************
    /// </summary>
    public class DBAccessEx<T>
    {
        /// <summary>
        /// DBAccessEx&lt;A&gt; and DBAccessEx&lt;B&gt; lock different objects, so calls for
        /// different model types do not block each other.
        /// </summary>
        public static object synObject = new object();

        /// <summary>
        /// Built from the same configured name as the non-generic default but held apart from it,
        /// so DBAccessEx.GetDBBase(string) does not change it.
        /// </summary>
        private static DBBase m_db = new DBBase(ConfigReader.ReadString("cn_string_ex", "CNStringEx"));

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
        /// 根据条件查询为DataSet
        /// </summary>
        /// <param name="strCondition"></param>
        /// <returns></returns>
        public static DataSet Select2DataSet(string strCondition)
        {
            lock (synObject)
            {
                // T needs a public parameterless constructor for Activator.CreateInstance<T>; the
                // instance only supplies the table name.
                T obj = Activator.CreateInstance<T>();
                // strCondition is appended after a space as written, so it carries its own
                // keyword: a T whose ToString gives "Users" with "WHERE Id = 5" yields "SELECT *
                // FROM Users WHERE Id = 5", and an empty condition selects all rows.
                string sql = "SELECT * FROM " + obj.ToString() + " " + strCondition;

                m_db = GetDBBase();

                return m_db.ExecuteQuery(sql, CommandType.Text);
            }
        }

        /// <summary>
        /// 根据条件查询为Model
        /// </summary>
        /// <param name="strCondition"></param>
        /// <returns></returns>
        public static List<T> Select(string strCondition)
        {
            lock (synObject)
            {
                T obj = Activator.CreateInstance<T>();
                string sql = "SELECT * FROM " + obj.ToString() + " " + strCondition;

                m_db = GetDBBase();

                DataSet ds = m_db.ExecuteQuery(sql, CommandType.Text);

                // A null DataSet returns null, not an empty list.
                if (ds != null && ds.Tables[0] != null)
                {
                    return DataParse<T>.FromDataSet2List(ds);
                }

                return null;
            }
        }

        /// <summary>
        /// 插入 根据Model
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static int Insert(T item)
        {
            lock (synObject)
            {
                // For a value-type T this check never matches.
                if (item == null)
                {
                    return 0;
                }

                // Monitor locks are re-entrant, so this nested call on the same thread takes
                // synObject again without blocking.
                return Insert(item,null);

            }
        }

        /// <summary>
        /// 插入 根据Model
        /// </summary>
        /// <param name="item">对象</param>
        /// <param name="arrExcludeFields">不插入的字段</param>
        /// <returns></returns>
        public static int Insert(T item, string[] arrExcludeFields)
        {
            lock (synObject)
            {
                if (item == null)
                {
                    return 0;
                }

                string strSql = "";

                // A null or empty exclusion list uses the single-argument ToSQLInsert overload.
                if ((arrExcludeFields != null) && (arrExcludeFields.Length > 0))
                {
                    strSql = DataParse<T>.ToSQLInsert(item, arrExcludeFields);
                }
                else
                {
                    strSql = DataParse<T>.ToSQLInsert(item);
                }

                // An empty statement from DataParse returns 0 without contacting the database.
                if (string.IsNullOrEmpty(strSql))
                {
                    return 0;
                }

                m_db = GetDBBase();

                // The scalar is treated as the new row's id; a null result becomes "" and returns
                // 0, while 17 becomes "17" and returns 17.
                string id = m_db.ExecuteScalar(strSql, CommandType.Text) + "";
                if (string.IsNullOrEmpty(id))
                {
                    return 0;
                }

                return int.Parse(id);
            }
        }

        /// <summary>
        /// 更新 根据Model
        /// </summary>
        /// <param name="item"></param>
        /// <param name="arrFields"></param>
        /// <param name="bExclude"></param>
        /// <param name="strCondtion"></param>
        /// <returns></returns>
        public static int Update(T item, string[] arrFields, bool bExclude, string strCondtion)
        {
            lock (synObject)
            {
                if (item == null)
                {
                    return 0;
                }

                // The field list, exclude flag and condition go to DataParse as given; an empty
                // result returns 0 below.
                string sql = DataParse<T>.ToSQLUpdate(item, arrFields, bExclude, strCondtion);
                if (string.IsNullOrEmpty(sql))
                {
                    return 0;
                }

                m_db = GetDBBase();
                return m_db.ExecuteNonQuery(sql, CommandType.Text);
            }
        }

        /// <summary>
        /// 更新 根据Model
        /// </summary>
        /// <param name="item"></param>
        /// <param name="strCondtion"></param>
        /// <returns></returns>
        public static int Update(T item, string strCondtion)
        {
            lock (synObject)
            {
                if (item == null)
                {
                    return 0;
                }

                // Same as the longer overload, but DataParse chooses the columns itself.
                string sql = DataParse<T>.ToSQLUpdate(item, strCondtion);
                if (string.IsNullOrEmpty(sql))
                {
                    return 0;
                }

                m_db = GetDBBase();
                return m_db.ExecuteNonQuery(sql, CommandType.Text);
            }
        }
    }
}
