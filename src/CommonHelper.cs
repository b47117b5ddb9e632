/*
 * Builds SQL Server statements and stored-procedure calls for the table that belongs to a model
 * type T, runs them through the inherited DBAccess helpers, and turns the rows back into T
 * objects, lists, XML, counts, sums or maxima. It also renders HTML page links. A condition is
 * either a string, which is used as given, or an object that DataParse turns into a WHERE clause;
 * GetCondition is where most members tell the two apart. Unless a caller passes one, the table
 * name is the string form of a fresh new T(). Paged reads go through GetList2DataSet, which sends
 * row bounds, condition, table and ORDER BY to a stored procedure (proGetList by default), and
 * GetTotalPages plus Pagination turn a row count into page links. Most public members catch their
 * own exceptions, log them with Log.Write and return null, "", 0 or default(T) instead of
 * throwing.
 */
namespace QUABETO.ComLib
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using QUABETO.ComLib.DB;
    using System.Text;
    using QUABETO.ComLib.File;
    using QUABETO.ComLib.XML;

    /// <summary>
    /// The new() constraint lets every member create a throwaway T whose string form (obj + "") is
    /// spliced into SQL as the table name. Select and Delete are reached through the DBAccess base
    /// class, so the static members need no instance, while the Ex members create their own
    /// DBAccess.
    /// </summary>
    public class CommonHelper<T> : DBAccess where T : new()
    {
        /// <summary>
        /// Placeholders: {0} is the row limit, {1} the table and {2} the condition text, which is
        /// appended as written and so must carry its own WHERE.
        /// </summary>
        private const string SQL_SELECT_TOP = "SELECT TOP {0} * FROM {1} {2} ";

        /// <summary>
        /// Placeholders are the table and the condition text.
        /// </summary>
        private const string SQL_GETTOTALPAGE = "SELECT COUNT(*) AS TOTALROWS FROM {0} {1} ";

        /// <summary>
        /// The table gets the alias T, so condition text produced for an object can refer to T; {0}
        /// is the counted column or *.
        /// </summary>
        private const string SQL_COUNT = "SELECT COUNT({0}) AS TOTALROWS FROM {1} AS T {2} ";

        /// <summary>
        /// Unlike the SELECT templates, this one already contains WHERE, which is why Delete strips
        /// the WHERE keyword from object-built conditions before formatting.
        /// </summary>
        private const string SQL_DELETE = "DELETE FROM {0} WHERE {1}";

        /// <summary>
        /// {0} is a ready-made select list, such as the ISNULL(SUM(...)) columns built in Sum.
        /// </summary>
        private const string SQL_SUM = "SELECT {0} FROM {1} {2} ";

        /// <summary>
        /// The result column is read back by its MAXVALUE alias in Max.
        /// </summary>
        private const string SQL_GETMAX = "SELECT MAX({0}) AS MAXVALUE FROM {1} {2} ";

        /// <summary>
        /// The table name is placed inside a quoted literal because IDENT_CURRENT takes the name as
        /// a string and returns the last identity value issued for that table.
        /// </summary>
        private const string SQL_CURRENTIDENTITY = "SELECT IDENT_CURRENT ('{0}') AS CURRENTIDENTITY";

        /// <summary>
        /// Placeholders: row limit, the single distinct column, the table, and the condition text.
        /// </summary>
        private const string SQL_SEL_DISTINCT = "SELECT DISTINCT TOP {0} {1} FROM {2} {3}";

        /// <summary>
        /// A string condition is returned unchanged. Any other non-null object goes to
        /// DataParse&lt;object&gt;.SQLSearchCondition, and isObject reports this so callers know
        /// they got a bare clause that still needs a SELECT or DELETE around it. A null condition,
        /// or one that yields empty text, gives "" with isObject false for null.
        /// </summary>
        private static string GetCondition(object condition, out bool isObject, bool requiredWhere = false)
        {
            isObject = false;
            if (condition == null)
            {
                return "";
            }
            var strCondition = "";
            if (condition.GetType() == typeof(string))
            {
                strCondition = (string)condition;
            }
            else
            {
                isObject = true;
                strCondition = DataParse<object>.SQLSearchCondition(condition);
            }
            if (string.IsNullOrEmpty(strCondition))
            {
                return "";
            }
            // The WHERE test is a case-insensitive search over the whole text, so a condition that
            // already mentions WHERE anywhere gets no prefix. For example, "[A]=1" becomes " WHERE
            // [A]=1" only when requiredWhere is true.
            if (requiredWhere && strCondition.ToUpper().IndexOf("WHERE") < 0)
            {
                strCondition = " WHERE " + strCondition;
            }
            return strCondition;
        }

        /// <summary>
        /// Convenience form for callers that do not care which kind of condition was passed.
        /// </summary>
        private static string GetCondition(object condition, bool requiredWhere = false)
        {
            bool isObject = false;
            return GetCondition(condition, out isObject, requiredWhere);
        }

        /// <summary>
        /// A string condition must be a complete SELECT statement, because only object conditions
        /// are wrapped in SELECT TOP 1 * FROM table. The first row is mapped to a T by
        /// DataParse&lt;T&gt;.FromDataSet. Null input, empty condition text, no rows and any
        /// exception all give default(T).
        /// </summary>
        public static T GetOne(object condition)
        {
            string sqlString = "";
            try
            {
                if (condition == null)
                {
                    return default(T);
                }
                T obj = new T();
                bool isObject = false;
                sqlString = GetCondition(condition, out isObject, false);
                // For an object condition producing " WHERE [Name]=N'a'" on table Users, this
                // yields "SELECT TOP 1 * FROM Users  WHERE [Name]=N'a' ".
                if (isObject)
                {
                    sqlString = string.Format(SQL_SELECT_TOP, 1, obj + "", sqlString);
                }
                if (string.IsNullOrEmpty(sqlString))
                {
                    return default(T);
                }
                // The object overload of GetOne2DataSet repeats the condition handling, but here
                // sqlString is already a full statement, so it is passed on as a string and used
                // unchanged.
                DataSet ds = GetOne2DataSet(sqlString);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    return DataParse<T>.FromDataSet(ds);
                }
                return default(T);
            }
            catch (Exception ex)
            {
                // The SQL text goes into the log entry so a failing statement can be traced.
                Log.Write("GetOne", sqlString + "\n" + ex.Source, ex.Message, ex.StackTrace);
                return default(T);
            }
        }

        /// <summary>
        /// 获取单个对象
        /// SqlParameter[] param = new SqlParameter[1];
        /// param[0] = new SqlParameter("@Condition", SqlDbType.NVarChar);
        /// param[0].Value = " WHERE [Name]=N'44'";
        /// DataSet ds = DBAccess.Select("proGetList", param);
        /// </summary>
        public static T GetOne(object condition, string strStoredProcedureName)
        {
            // Unlike the overload above, the condition is not turned into a SELECT here. It is
            // handed to the stored procedure as @Condition by GetOne2DataSet, which also splits
            // off any ORDER BY into @OrderBy.
            try
            {
                if (condition == null)
                {
                    return default(T);
                }
                DataSet ds = GetOne2DataSet(condition, strStoredProcedureName);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    return DataParse<T>.FromDataSet(ds);
                }
                return default(T);
            }
            catch (Exception ex)
            {
                Log.Write("GetOne", ex);
                return default(T);
            }
        }

        /// <summary>
        /// Runs the same query as GetOne but returns the DataSet serialized by DataSet.GetXml
        /// instead of a T. It disposes the DataSet once the XML is taken and returns "" for null
        /// input, no rows or an error.
        /// </summary>
        public static string GetOne2Xml(object condition)
        {
            string sqlString = "";
            try
            {
                if (condition == null)
                {
                    return "";
                }
                T obj = new T();
                bool isObject = false;
                sqlString = GetCondition(condition, out isObject, false);
                if (isObject)
                {
                    sqlString = string.Format(SQL_SELECT_TOP, 1, obj + "", sqlString);
                }
                if (string.IsNullOrEmpty(sqlString))
                {
                    return "";
                }
                DataSet ds = GetOne2DataSet(sqlString);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    string xml = ds.GetXml();
                    ds.Dispose();
                    return xml;
                }
                return "";
            }
            catch (Exception ex)
            {
                Log.Write("GetOne", sqlString + "\n" + ex.Source, ex.Message, ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取单个对象
        /// </summary>
        public static DataSet GetOne2DataSet(object condition)
        {
            string sqlString = "";
            try
            {
                // There is no null check on condition: GetCondition returns "" for null, so the
                // empty-text test below ends in null without reaching the database.
                T obj = new T();
                bool isObject = false;
                sqlString = GetCondition(condition, out isObject, false);
                if (isObject)
                {
                    sqlString = string.Format(SQL_SELECT_TOP, 1, obj + "", sqlString);
                }
                if (string.IsNullOrEmpty(sqlString))
                {
                    return null;
                }
                // A string condition reaches Select unchanged and must be a whole statement.
                return Select(sqlString);
            }
            catch (Exception ex)
            {
                Log.Write("GetOne2DataSet", sqlString + "\n" + ex.Source, ex.Message, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// 获取单个对象
        /// SqlParameter[] param = new SqlParameter[1];
        /// param[0] = new SqlParameter("@Condition", SqlDbType.NVarChar);
        /// param[0].Value = " WHERE [Name]=N'44'";
        /// DataSet ds = DBAccess.Select("proGetOne", param);
        /// </summary>
        public static DataSet GetOne2DataSet(object condition, string strStoredProcedureName, int nCount = 0)
        {
            // Calls a stored procedure with @Condition (the WHERE part), @Table (T's string form)
            // and @OrderBy, plus @IsCount when nCount is above 0. The parameter array is sized 3
            // or 4 to fit.
            string sqlString = "";
            try
            {
                T obj = new T();
                sqlString = GetCondition(condition, false);
                // The split is case-sensitive and matches only the exact text "ORDER BY". For "
                // WHERE A=1 ORDER BY B DESC", arr[0] is " WHERE A=1 " and arr[1] is " B DESC",
                // which is rebuilt below as " ORDER BY  B DESC". With no ORDER BY the array has
                // one element and @OrderBy is "".
                string[] arr = sqlString.Split(new string[] { "ORDER BY" }, StringSplitOptions.None);
                sqlString = arr[0];
                int nLen = 3;
                if (nCount > 0)
                {
                    nLen++;
                }
                SqlParameter[] param = new SqlParameter[nLen];
                param[0] = new SqlParameter("@Condition", SqlDbType.NVarChar);
                param[0].Value = sqlString;

                param[1] = new SqlParameter("@Table", SqlDbType.VarChar);
                param[1].Value = obj + "";

                param[2] = new SqlParameter("@OrderBy", SqlDbType.NVarChar);
                if (arr.Length > 1)
                {
                    // Only the text between the first and second "ORDER BY" is used, so any later
                    // occurrence is dropped.
                    param[2].Value = " ORDER BY " + arr[1];
                }
                else
                {
                    param[2].Value = "";
                }
                if (nCount > 0)
                {
                    param[3] = new SqlParameter("@IsCount", SqlDbType.Int);
                    param[3].Value = nCount;
                }
                return Select(strStoredProcedureName, param);
            }
            catch (Exception ex)
            {
                Log.Write("GetOne2DataSet", sqlString + "\n" + ex.Source, ex.Message, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Takes a complete SQL statement and maps every row of the first table through
        /// DataParse&lt;T&gt;.FromDataSet2List. Returns null, not an empty list, when the text is
        /// empty or no rows come back.
        /// </summary>
        public static List<T> GetList(string sqlString)
        {
            try
            {
                if (string.IsNullOrEmpty(sqlString))
                {
                    return null;
                }
                DataSet ds = Select(sqlString);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    return DataParse<T>.FromDataSet2List(ds);
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Write("GetList", sqlString + "\n" + ex.Source, ex.Message, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// TOP
        /// </summary>
        public static List<T> GetList(object condition, int nTop = 99999)
        {
            string sqlString = "";
            try
            {
                T obj = new T();
                if (condition == null)
                {
                    return null;
                }
                bool isObject = false;
                sqlString = GetCondition(condition, out isObject, false);
                if (isObject)
                {
                    sqlString = string.Format(SQL_SELECT_TOP, nTop, obj + "", sqlString);
                }
                DataSet ds = Select(sqlString);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    return DataParse<T>.FromDataSet2List(ds);
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Write("GetList", sqlString + "\n" + ex.Source, ex.Message, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Same flow as the static GetList(object, int), but runs the statement through a new
        /// DBAccess instance's SelectEx and maps rows with a DataParse&lt;T&gt; instance's
        /// FromDataSet2ListEx, so it must be called on a CommonHelper&lt;T&gt; object.
        /// </summary>
        public List<T> GetListEx(object condition, int nTop = 99999)
        {
            string sqlString = "";
            try
            {
                T obj = new T();
                if (condition == null)
                {
                    return null;
                }
                bool isObject = false;
                sqlString = GetCondition(condition, out isObject, false);
                if (isObject)
                {
                    sqlString = string.Format(SQL_SELECT_TOP, nTop, obj + "", sqlString);
                }
                DBAccess dbm = new DBAccess();
                DataSet ds = dbm.SelectEx(sqlString);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    DataParse<T> parser = new DataParse<T>();
                    return parser.FromDataSet2ListEx(ds);

                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Write("GetList", sqlString + "\n" + ex.Source, ex.Message, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// SqlParameter[] param = new SqlParameter[1];
        /// param[0] = new SqlParameter("@Condition", SqlDbType.NVarChar);
        /// param[0].Value = " WHERE [Name]=N'3'";
        /// DataSet ds = DBAccess.Select("proGetList", param);
        /// </summary>
        public static List<T> GetList(object condition, string strStoredProcedureName)
        {
            // Fetches everything through the paging procedure by asking for page 1 with 99000000
            // rows per page, which gives @RowStart "1" and @RowEnd 99000000.
            try
            {
                DataSet ds = GetList2DataSet(condition, strStoredProcedureName, 1, 99000000);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    return DataParse<T>.FromDataSet2List(ds);
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Write("GetList", ex.Source, ex.Message, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Paged list through the default proGetList procedure. For example, nCurPage 2 with
        /// itemInPage 10 requests rows 11 to 20.
        /// </summary>
        public static List<T> GetList(object condition, int nCurPage, int itemInPage)
        {
            string strStoredProcedureName = "proGetList";
            return GetList(condition, strStoredProcedureName, nCurPage, itemInPage);
        }

        /// <summary>
        /// Instance counterpart that pages through proGetList using the SelectEx path.
        /// </summary>
        public List<T> GetListEx(object condition, int nCurPage, int itemInPage)
        {
            string strStoredProcedureName = "proGetList";
            return GetListEx(condition, strStoredProcedureName, nCurPage, itemInPage);
        }


        /// <summary>
        /// Returns T objects built from distinct values of one column, up to nTop of them; nTop 0
        /// or less becomes 999999. An empty column name or null condition gives null.
        /// </summary>
        public static List<T> GetList(object condition, string fieldDistinct, int nTop)
        {
            string sqlString = "";
            try
            {
                if (string.IsNullOrEmpty(fieldDistinct))
                {
                    return null;
                }
                if (nTop <= 0)
                {
                    nTop = 999999;
                }
                if (condition == null)
                {
                    return null;
                }
                T obj = new T();
                bool isObject = false;
                // This is called before the condition text is built, so the field lands in the
                // generated ORDER BY. It writes into the caller's condition object, which keeps
                // the new ORDER_BY value afterwards.
                ModelUtil.SetValueAt(condition, "ORDER_BY", fieldDistinct);
                sqlString = GetCondition(condition, out isObject, false);
                if (isObject)
                {
                    // For an object condition this yields, for example, "SELECT DISTINCT TOP 50
                    // [City] FROM Users <condition>". The resulting rows carry only that column,
                    // so other members of each T are filled only as far as FromDataSet2List fills
                    // them from absent columns.
                    sqlString = string.Format(SQL_SEL_DISTINCT, nTop, fieldDistinct, obj, sqlString);
                }
                // A string condition skips the formatting above and is run as a full statement.
                return GetList(sqlString);
            }
            catch (Exception ex)
            {
                Log.Write("GetList", sqlString + "\n" + ex.Source, ex.Message, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// 获取满足条件的对象集合
        /// SqlParameter[] param = new SqlParameter[1];
        /// param[0] = new SqlParameter("@Condition", SqlDbType.NVarChar);
        /// param[0].Value = " WHERE [Name]=N'3'";
        /// DataSet ds = DBAccess.Select("proGetList", param);
        /// </summary>
        public static List<T> GetList(object condition, string strStoredProcedureName, int nCurPage, int itemInPage)
        {
            // Thin wrapper: GetList2DataSet does the paging and parameter work, and this only maps
            // the first table to a list, with null for no rows or an error.
            try
            {
                DataSet ds = GetList2DataSet(condition, strStoredProcedureName, nCurPage, itemInPage);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    return DataParse<T>.FromDataSet2List(ds);
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Write("GetList", ex.Source, ex.Message, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Same as the static paged GetList, but both the database call (GetList2DataSetEx) and the
        /// row mapping go through instances.
        /// </summary>
        public List<T> GetListEx(object condition, string strStoredProcedureName, int nCurPage, int itemInPage)
        {
            try
            {
                DataSet ds = GetList2DataSetEx(condition, strStoredProcedureName, nCurPage, itemInPage);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    DataParse<T> parser = new DataParse<T>();
                    return parser.FromDataSet2ListEx(ds);
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Write("GetList", ex.Source, ex.Message, ex.StackTrace);
                return null;
            }
        }

        public static List<T> GetList(object condition, int nCurPage, int itemInPage, int nItemsNeed2Get)
        {
            string strStoredProcedureName = "proGetList";
            return GetList(condition, strStoredProcedureName, nCurPage, itemInPage, nItemsNeed2Get);
        }

        public static List<T> GetList(object condition, string strStoredProcedureName, int nCurPage, int itemInPage, int nItemsNeed2Get)
        {
            try
            {
                DataSet ds = GetList2DataSet(condition, strStoredProcedureName, nCurPage, itemInPage, nItemsNeed2Get);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    return DataParse<T>.FromDataSet2List(ds);
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Write("GetList", ex.Source, ex.Message, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// XML form of a proGetList page, as produced by DataSet.GetXml.
        /// </summary>
        public static string GetList2Xml(object condition, int nCurPage, int itemInPage)
        {
            string strStoredProcedureName = "proGetList";
            return GetList2Xml(condition, strStoredProcedureName, nCurPage, itemInPage);
        }

        /// <summary>
        /// 获取满足条件的对象集合
        /// </summary>
        public static string GetList2Xml(object condition, string strStoredProcedureName, int nCurPage, int itemInPage)
        {
            // The DataSet is disposed once its XML has been taken; an empty page or an error gives
            // "".
            try
            {
                DataSet ds = GetList2DataSet(condition, strStoredProcedureName, nCurPage, itemInPage);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    string xml = ds.GetXml();
                    ds.Dispose();
                    return xml;
                }
                return "";
            }
            catch (Exception ex)
            {
                Log.Write("GetList2Xml", ex.Source, ex.Message, ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Raw DataSet for one proGetList page, for callers that want the table itself rather than
        /// T objects.
        /// </summary>
        public static DataSet GetList2DataSet(object condition, int nCurPage, int itemInPage)
        {
            string strStoredProcedureName = "proGetList";
            return GetList2DataSet(condition, strStoredProcedureName, nCurPage, itemInPage);
        }

        /// <summary>
        /// 获取满足条件的对象集合
        /// </summary>
        public static DataSet GetList2DataSet(object condition, string strStoredProcedureName, int nCurPage, int itemInPage, int nItemsNeed2Get = -1, int nCount = 0)
        {
            // Builds the parameters for a paging stored procedure: @RowStart, @RowEnd, @Condition
            // (the WHERE part), @Table and @OrderBy, plus @IsCount when nCount is above 0. The
            // procedure name is supplied by the caller, and the result is whatever Select returns
            // for it.
            string sqlString = "";
            try
            {
                sqlString = GetCondition(condition, false);
                // The ORDER BY part is moved out of the condition, presumably so the procedure can
                // place it itself, and rebuilt as " ORDER BY ..." for @OrderBy. See GetOne2DataSet
                // for a worked split.
                string[] arr = sqlString.Split(new string[] { "ORDER BY" }, StringSplitOptions.None);
                sqlString = arr[0];
                int nLen = 5;
                if (nCount > 0)
                {
                    nLen++;
                }
                SqlParameter[] param = new SqlParameter[nLen];
                // Rows are 1-based and both bounds are inclusive. For page 3 with 20 per page,
                // @RowStart is "41" and @RowEnd is 60.
                int nStart = (nCurPage - 1) * itemInPage + 1;
                // @RowStart is sent as text even though it comes from an int.
                param[0] = new SqlParameter("@RowStart", SqlDbType.VarChar);
                param[0].Value = nStart.ToString();
                param[1] = new SqlParameter("@RowEnd", SqlDbType.VarChar);
                // A positive nItemsNeed2Get is sent as the end row as is, not added to the start
                // row.
                if (nItemsNeed2Get > 0)
                {
                    param[1].Value = nItemsNeed2Get;
                }
                else
                {
                    // Page times page size. Large arguments can overflow int here; the internal
                    // callers use page 1 with sizes of at most 99999990.
                    param[1].Value = nCurPage * itemInPage;
                }
                param[2] = new SqlParameter("@Condition", SqlDbType.NVarChar);
                param[2].Value = sqlString;
                T obj = new T();
                param[3] = new SqlParameter("@Table", SqlDbType.VarChar);
                param[3].Value = obj + "";
                param[4] = new SqlParameter("@OrderBy", SqlDbType.NVarChar);
                if (arr.Length > 1)
                {
                    param[4].Value = " ORDER BY " + arr[1];
                }
                else
                {
                    param[4].Value = "";
                }
                // GetTotalPagesEx passes nCount 1 here to get a row count instead of rows; the
                // count is then read from a TOTALROWS column.
                if (nCount > 0)
                {
                    param[5] = new SqlParameter("@IsCount", SqlDbType.Int);
                    param[5].Value = nCount;
                }
                return Select(strStoredProcedureName, param);
            }
            catch (Exception ex)
            {
                Log.Write("GetList2DataSet", sqlString + "\n" + ex.Source, ex.Message, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// 获取满足条件的对象集合
        /// </summary>
        public DataSet GetList2DataSetEx(object condition, string strStoredProcedureName, int nCurPage, int itemInPage, int nItemsNeed2Get = -1, int nCount = 0)
        {
            // Identical parameter building to GetList2DataSet, but the call goes through a new
            // DBAccess instance's SelectEx.
            string sqlString = "";
            try
            {
                sqlString = GetCondition(condition, false);
                string[] arr = sqlString.Split(new string[] { "ORDER BY" }, StringSplitOptions.None);
                sqlString = arr[0];
                int nLen = 5;
                if (nCount > 0)
                {
                    nLen++;
                }
                SqlParameter[] param = new SqlParameter[nLen];
                int nStart = (nCurPage - 1) * itemInPage + 1;
                param[0] = new SqlParameter("@RowStart", SqlDbType.VarChar);
                param[0].Value = nStart.ToString();
                param[1] = new SqlParameter("@RowEnd", SqlDbType.VarChar);
                if (nItemsNeed2Get > 0)
                {
                    param[1].Value = nItemsNeed2Get;
                }
                else
                {
                    param[1].Value = nCurPage * itemInPage;
                }
                param[2] = new SqlParameter("@Condition", SqlDbType.NVarChar);
                param[2].Value = sqlString;
                T obj = new T();
                param[3] = new SqlParameter("@Table", SqlDbType.VarChar);
                param[3].Value = obj + "";
                param[4] = new SqlParameter("@OrderBy", SqlDbType.NVarChar);
                if (arr.Length > 1)
                {
                    param[4].Value = " ORDER BY " + arr[1];
                }
                else
                {
                    param[4].Value = "";
                }
                if (nCount > 0)
                {
                    param[5] = new SqlParameter("@IsCount", SqlDbType.Int);
                    param[5].Value = nCount;
                }
                DBAccess dbm = new DBAccess();
                return dbm.SelectEx(strStoredProcedureName, param);
            }
            catch (Exception ex)
            {
                Log.Write("GetList2DataSet", sqlString + "\n" + ex.Source, ex.Message, ex.StackTrace);
                return null;
            }
        }
        /// <summary>
        /// 插入对象，获取ID
        /// </summary>
        public static int Insert(T obj)
        {
            // The "ID" column is left out of the insert. The return value is whatever
            // DBAccess<T>.Insert returns, and 0 on an exception, so 0 can mean either failure or
            // that value.
            try
            {
                return DBAccess<T>.Insert(obj, new string[] { "ID" });
            }
            catch (Exception ex)
            {
                Log.Write("Insert", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 插入对象，获取ID
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="arrExcludeFields">不需要操作的字段</param>
        public static int Insert(T obj, string[] arrExcludeFields)
        {
            // Callers choose the excluded columns themselves; pass "ID" too if it should still be
            // left out.
            try
            {
                return DBAccess<T>.Insert(obj, arrExcludeFields);
            }
            catch (Exception ex)
            {
                Log.Write("Insert", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 更新对象
        /// </summary>
        public static int Update(T obj, string conditionString)
        {
            // The condition string is passed to DBAccess<T>.Update as written, so it must already
            // include WHERE. Every column except ID is updated (the true flag makes the list an
            // exclusion list), and an empty condition updates nothing and returns 0.
            try
            {
                if (string.IsNullOrEmpty(conditionString))
                {
                    return 0;
                }
                return DBAccess<T>.Update(obj, new string[] { "ID" }, true, conditionString);
            }
            catch (Exception ex)
            {
                Log.Write("Update", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 更新对象
        /// </summary>
        public static int Update(T obj, string conditionField, string conditionValue)
        {
            try
            {
                if (string.IsNullOrEmpty(conditionField))
                {
                    return 0;
                }
                // Single quotes in the value are doubled and the value is written as an N''
                // literal. For example, field Name with value O'Neil gives " WHERE
                // [Name]=N'O''Neil'". A null value becomes an empty string through + "".
                return DBAccess<T>.Update(obj, new string[] { "ID" }, true, " WHERE [" + conditionField + "]=N'" + (conditionValue + "").Replace("'", "''") + "'");
            }
            catch (Exception ex)
            {
                Log.Write("Update", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Field and value arrays are paired by index and joined with AND. Only as many pairs as
        /// the shorter array holds are used, so extra entries in the longer array are ignored.
        /// </summary>
        public static int Update(T obj, string[] conditionFields, string[] conditionValues)
        {
            try
            {
                if (conditionFields == null || conditionFields.Length == 0 || conditionValues == null || conditionValues.Length == 0)
                {
                    return 0;
                }
                int nMin = Math.Min(conditionFields.Length, conditionValues.Length);
                string strCondition = " WHERE ";
                string strAnd = "";
                for (int i = 0; i < nMin; i++)
                {
                    // With fields {A, B, C} and values {1, 2}, the loop builds " WHERE [A]=N'1'
                    // AND [B]=N'2'". strAnd is empty only for the first pair.
                    strCondition += strAnd + "[" + conditionFields[i] + "]=N'" + (conditionValues[i] + "").Replace("'", "''") + "'";
                    strAnd = " AND ";
                }
                return DBAccess<T>.Update(obj, new string[] { "ID" }, true, strCondition);
            }
            catch (Exception ex)
            {
                Log.Write("Update", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 更新对象
        /// </summary>
        public static int Update(T obj, string[] arrFields, bool bExclude, object condition)
        {
            // arrFields and bExclude go straight to DBAccess<T>.Update, where bExclude true means
            // the listed columns are skipped and false presumably means only they are set. The
            // condition follows the GetCondition rules without a forced WHERE.
            try
            {
                if (condition == null)
                {
                    return 0;
                }
                string sqlString = GetCondition(condition);
                if (string.IsNullOrEmpty(sqlString))
                {
                    return 0;
                }
                return DBAccess<T>.Update(obj, arrFields, bExclude, sqlString);
            }
            catch (Exception ex)
            {
                Log.Write("Update", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 更新对象
        /// </summary>
        public static int Update(T obj, string[] arrFields, bool bExclude, string conditionField, string conditionValue)
        {
            // Requires a non-null object and a non-empty field list in addition to a condition
            // field; any of these missing returns 0 before the database is reached.
            try
            {
                if (obj == null || arrFields == null || arrFields.Length == 0 || string.IsNullOrEmpty(conditionField))
                {
                    return 0;
                }
                return DBAccess<T>.Update(obj, arrFields, bExclude, " WHERE [" + conditionField + "]=N'" + (conditionValue + "").Replace("'", "''") + "'");

            }
            catch (Exception ex)
            {
                Log.Write("Update", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 更新对象
        /// </summary>
        public static int Update(T obj, string[] arrFields, bool bExclude, string[] conditionFields, string[] conditionValues)
        {
            // Combines the chosen-column update with the multi-field AND condition used by the
            // array form of Update above.
            try
            {
                if (obj == null || arrFields == null || arrFields.Length == 0)
                {
                    return 0;
                }
                if (conditionFields == null || conditionFields.Length == 0 || conditionValues == null || conditionValues.Length == 0)
                {
                    return 0;
                }
                int nMin = Math.Min(conditionFields.Length, conditionValues.Length);
                string strCondition = " WHERE ";
                string strAnd = "";
                for (int i = 0; i < nMin; i++)
                {
                    strCondition += strAnd + "[" + conditionFields[i] + "]=N'" + (conditionValues[i] + "").Replace("'", "''") + "'";
                    strAnd = " AND ";
                }
                return DBAccess<T>.Update(obj, arrFields, bExclude, strCondition);
            }
            catch (Exception ex)
            {
                Log.Write("Update", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// A string condition must be a complete DELETE statement and is passed as is. An object
        /// condition is turned into a clause and placed into the DELETE FROM table WHERE template.
        /// </summary>
        public static int Delete(object condition)
        {
            try
            {
                if (condition == null)
                {
                    return 0;
                }
                T obj = new T();
                bool isObject = false;
                string sqlString = GetCondition(condition, out isObject, false);
                if (string.IsNullOrEmpty(sqlString))
                {
                    return 0;
                }
                // SQL_DELETE already supplies WHERE, so the first "WHERE " found
                // (case-insensitively) is cut out. For example, " WHERE [A]=1" becomes "  [A]=1"
                // and then "DELETE FROM Users WHERE   [A]=1".
                if (isObject)
                {
                    int nWhere = sqlString.ToUpper().IndexOf("WHERE ");
                    if (nWhere > -1)
                    {
                        sqlString = sqlString.Remove(nWhere, "WHERE ".Length);
                    }
                    sqlString = string.Format(SQL_DELETE, obj + "", sqlString);
                }
                return DBAccess.Delete(sqlString);
            }
            catch (Exception ex)
            {
                Log.Write("Delete", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// The id is written as its decimal text, so 12 becomes '12', and it is matched against the
        /// ID column.
        /// </summary>
        public static int Delete(decimal id)
        {
            return Delete("ID", id + "");
        }

        /// <summary>
        /// Deletes by the ID column exactly as Delete(decimal) does.
        /// </summary>
        public static int Delete(T obj, decimal id)
        {
            return Delete("ID", id + "");
        }

        /// <summary>
        /// 删除对象
        /// </summary>
        public static int Delete(string strFieldName, string strValue)
        {
            // The value is quoted with single quotes doubled but without the N prefix the Update
            // overloads use. For example, Code with x'y gives "DELETE FROM Users WHERE
            // [Code]='x''y'".
            try
            {
                if (string.IsNullOrEmpty(strFieldName))
                {
                    return 0;
                }
                T obj = new T();
                return DBAccess.Delete(string.Format(SQL_DELETE, obj + "", " [" + strFieldName + "]='" + (strValue + "").Replace("'", "''") + "'"));
            }
            catch (Exception ex)
            {
                Log.Write("Delete", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Pairs names and values up to the shorter array and joins them with AND. The statement is
        /// only sent when both arrays have at least one entry.
        /// </summary>
        public static int Delete(string[] conditionFieldNames, string[] conditionFieldValues)
        {
            try
            {
                if (conditionFieldNames == null || conditionFieldValues == null || conditionFieldNames.Length == 0 || conditionFieldValues.Length == 0)
                {
                    return 0;
                }
                string strCondition = "";
                string strAnd = "";
                int nMin = Math.Min(conditionFieldNames.Length, conditionFieldValues.Length);
                for (int i = 0; i < nMin; i++)
                {
                    strCondition += strAnd + " [" + conditionFieldNames[i] + "]='" + (conditionFieldValues[i] + "").Replace("'", "''") + "'";
                    strAnd = " AND ";
                }
                T obj = new T();
                return DBAccess.Delete(string.Format(SQL_DELETE, obj + "", strCondition));
            }
            catch (Exception ex)
            {
                Log.Write("Delete", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Counts non-null ID values that match the condition and rounds up to whole pages. The
        /// count is also returned through nTotalItems. An nItemsPerPage of 0 throws on the modulo,
        /// which is caught and returns 0, leaving nTotalItems unchanged.
        /// </summary>
        public static int GetTotalPages(object condition, int nItemsPerPage, ref int nTotalItems)
        {
            try
            {
                int nTotalPages = 0;
                int nCount = 0;
                nCount = Count("ID", condition);
                if (nCount % nItemsPerPage == 0)
                {
                    nTotalPages = nCount / nItemsPerPage;
                }
                else
                {
                    // This rounds up a fractional page count. With 45 items and 10 per page, 4.5 +
                    // 0.5 rounds to 5; with 41 items, 4.6 rounds to 5. Exact multiples take the
                    // branch above, so 40 items gives 4.
                    nTotalPages = (int)Math.Round((float)nCount / (float)nItemsPerPage + 0.5);
                }
                nTotalItems = nCount;
                return nTotalPages;
            }
            catch (Exception ex)
            {
                Log.Write("GetTotalPages", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Delegates to the count-based overload above, so the page count comes from Count over ID.
        /// </summary>
        public static int GetTotalPages(object condition, string strStoredProcedureName, int nItemsPerPage, ref int nTotalItems)
        {
            return GetTotalPages(condition, nItemsPerPage, ref nTotalItems);
        }

        public static int GetTotalPagesEx(object condition, string strStoredProcedureName, int nItemsPerPage, ref int nTotalItems)
        {
            try
            {
                int nTotalPages = 0;
                int nCount = 0;
                DataSet ds = GetList2DataSet(condition, strStoredProcedureName, 1, 99999990, -1, 1);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    nCount = NumberUtil.TryParseInt(ds.Tables[0].Rows[0]["TOTALROWS"] + "", 0);
                    nTotalItems = nCount;
                    ds.Dispose();
                }
                else
                {
                    nTotalItems = 0;
                    return 0;
                }
                if (nCount % nItemsPerPage == 0)
                {
                    nTotalPages = nCount / nItemsPerPage;
                }
                else
                {
                    nTotalPages = (int)Math.Round((float)nCount / (float)nItemsPerPage + 0.5);
                }
                nTotalItems = nCount;
                return nTotalPages;
            }
            catch (Exception ex)
            {
                Log.Write("GetTotalPages", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Renders a list of up to five page numbers centred on the current page, with previous and
        /// next arrows, as links whose onclick calls PriviousPage, SelectPage or NextPage with link
        /// and nView. It returns "" when there is one page or none.
        /// </summary>
        public static string Pagination(int nCurPage, int nTotalPages, string link, int nView)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                int nStart = 0;
                int nEnd = 0;
                if (nTotalPages > 1)
                {
                    // Window bounds are clamped to 1..nTotalPages. For 10 pages: page 1 shows 1 to
                    // 3, page 5 shows 3 to 7, and page 10 shows 8 to 10.
                    if (nCurPage - 2 <= 0)
                    {
                        nStart = 1;
                    }
                    else
                    {
                        nStart = nCurPage - 2;
                    }
                    if (nCurPage + 2 > nTotalPages)
                    {
                        nEnd = nTotalPages;
                    }
                    else
                    {
                        nEnd = nCurPage + 2;
                    }
                    sb.Append("<div class=\"pagination\"><ul>");
                    if (nCurPage > 1)
                    {
                        // The link is placed inside a single-quoted JavaScript string, so it is
                        // inserted verbatim into the handler.
                        sb.Append("<li><a href=\"javascript:void(0);\"  onclick=\"PriviousPage('" + link + "'," + nView + ");\">«</a></li>");
                    }
                    for (int i = nStart; i <= nEnd; i++)
                    {
                        if (nCurPage == i)
                        {
                            // The current page is rendered as a plain span, not a link.
                            sb.Append("<li><span>" + i + "</span></li>");
                        }
                        else
                        {
                            sb.Append("<li><a href=\"javascript:void(0);\" onclick=\"SelectPage(" + i + ",'" + link + "'," + nView + ")\">" + i + "</a></li>");
                        }
                    }
                    if (nCurPage < nTotalPages)
                    {
                        sb.Append("<li><a href=\"javascript:void(0);\"  onclick=\"NextPage('" + link + "'," + nView + ");\">»</a></li>");
                    }
                    sb.Append("</ul></div>");
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                Log.Write("Pagination", ex.Source, ex.Message, ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Same five-page window as the overload above, but as ordinary href links carrying a p
        /// query parameter. The arrows use the tokens p=min1 and p=plus1 instead of page numbers,
        /// so the page that reads p has to handle those as well.
        /// </summary>
        public static string Pagination(int nCurPage, int nTotalPages, string link)
        {
            try
            {
                if (nTotalPages < 2)
                {
                    return "";
                }
                StringBuilder sb = new StringBuilder();
                int nStart = 0;
                int nEnd = 0;
                // Chooses "&" when the link already has a query string and "?" otherwise. For
                // example, "list.aspx?cat=2" gets "list.aspx?cat=2&p=3". A null link throws here
                // and the method returns "".
                var strLinkBase = link.IndexOf("?") > -1 ? "&" : "?";
                if (nCurPage - 2 <= 0)
                {
                    nStart = 1;
                }
                else
                {
                    nStart = nCurPage - 2;
                }
                if (nCurPage + 2 > nTotalPages)
                {
                    nEnd = nTotalPages;
                }
                else
                {
                    nEnd = nCurPage + 2;
                }
                sb.Append("<div class=\"pagination\"><ul>");
                if (nCurPage > 1)
                {
                    sb.Append("<li><a href=\"" + link + strLinkBase + "p=min1\" >«</a></li>");
                }
                for (int i = nStart; i <= nEnd; i++)
                {
                    if (nCurPage == i)
                    {
                        sb.Append("<li><span>" + i + "</span></li>");
                    }
                    else
                    {
                        sb.Append("<li><a href=\"" + link + strLinkBase + "p=" + i + "\">" + i + "</a></li>");
                    }
                }
                if (nCurPage < nTotalPages)
                {
                    sb.Append("<li><a href=\"" + link + strLinkBase + "p=plus1\">»</a></li>");
                }
                sb.Append("</ul></div>");
                return sb.ToString();
            }
            catch (Exception ex)
            {
                Log.Write("Pagination", ex.Source, ex.Message, ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Five-page window with JavaScript Go2 calls, plus shortcuts to page 1 and to the last
        /// page with dots when those pages fall outside the window. The arrows pass the fixed
        /// values 9090 and 9999 to Go2 in place of a page number.
        /// </summary>
        public static string PaginationEx(int nCurPage, int nTotalPages, string link)
        {
            try
            {
                if (nTotalPages < 2)
                {
                    return "";
                }
                StringBuilder sb = new StringBuilder();
                int nStart = 0;
                int nEnd = 0;
                var strLinkBase = link.IndexOf("?") > -1 ? "&" : "?";
                if (nCurPage - 2 <= 0)
                {
                    nStart = 1;
                }
                else
                {
                    nStart = nCurPage - 2;
                }
                if (nCurPage + 2 > nTotalPages)
                {
                    nEnd = nTotalPages;
                }
                else
                {
                    nEnd = nCurPage + 2;
                }
                sb.Append("<div class=\"pagination\"><ul>");
                if (nCurPage > 1)
                {
                    sb.Append("<li><a href=\"javascript:void(0)\" onclick=\"Go2(9090)\" >«</a></li>");
                    // The page-1 shortcut appears only when the window starts after page 1, which
                    // means nCurPage is at least 4. For example, with 10 pages and page 5 the
                    // output is «, 1 ..., 3 to 7, ... 10, ».
                    if (nTotalPages > 3 && nCurPage > 3)
                    {
                        sb.Append("<li><a href=\"javascript:void(0)\" onclick=\"Go2(1)\" >1</a><span class=\"pg-dots\">...</span></li>");
                    }
                }
                for (int i = nStart; i <= nEnd; i++)
                {
                    if (nCurPage == i)
                    {
                        sb.Append("<li><span>" + i + "</span></li>");
                    }
                    else
                    {
                        sb.Append("<li><a href=\"javascript:void(0)\" onclick=\"Go2(" + i + ")\" >" + i + "</a></li>");
                    }
                }
                // The last-page shortcut appears while the window ends before the last page. For
                // 10 pages, page 7 still shows "... 10" but page 8, whose window is 6 to 10, does
                // not.
                if (nTotalPages > 3 && nCurPage < nTotalPages - 2)
                {
                    sb.Append("<li><span class=\"pg-dots\">...</span><a href=\"javascript:void(0)\" onclick=\"Go2(" + nTotalPages + ")\">" + nTotalPages + "</a></li>");
                }
                if (nCurPage < nTotalPages)
                {
                    sb.Append("<li><a href=\"javascript:void(0)\" onclick=\"Go2(9999)\">»</a></li>");
                }

                sb.Append("</ul></div>");
                return sb.ToString();
            }
            catch (Exception ex)
            {
                Log.Write("Pagination", ex.Source, ex.Message, ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Counts all matching rows with COUNT(*).
        /// </summary>
        public static int Count(object condition)
        {
            return Count("*", condition);
        }

        /// <summary>
        /// Counts non-null values of fieldName in T's own table.
        /// </summary>
        public static int Count(string fieldName, object condition)
        {
            T obj = new T();
            return Count(fieldName, condition, obj + "");
        }

        /// <summary>
        /// Builds SELECT COUNT(field) FROM table AS T plus the condition, with any ORDER BY removed
        /// because it is not needed for a count. Here a string condition is only a clause, not a
        /// full statement as in GetOne or GetList. An empty field name becomes *, and an empty
        /// table name falls back to T's string form.
        /// </summary>
        public static int Count(string fieldName, object condition, string tableName)
        {
            try
            {
                if (string.IsNullOrEmpty(fieldName))
                {
                    fieldName = "*";
                }
                bool isObject = false;

                // GetCondition can return "" but not null, so the ?? only guards against that
                // case. Everything from the first exact "ORDER BY" onward is dropped.
                string cond = (GetCondition(condition, out isObject) ?? "").Split(new string[] { "ORDER BY" }, StringSplitOptions.None)[0];
                if (string.IsNullOrEmpty(tableName))
                {
                    tableName = new T() + "";
                }
                if (isObject)
                {
                    // Object-built conditions may contain a {TABLE_NAME} placeholder, which is
                    // filled with the table being counted; string conditions are used without this
                    // replacement.
                    cond = cond.Replace("{TABLE_NAME}", tableName);
                }
                return DoCount(fieldName, tableName, cond);
            }
            catch (Exception ex)
            {
                Log.Write("Count", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Shared by Count and CurrentIdentity. It reads the TOTALROWS column of the first row with
        /// 0 as the parse default and returns 0 when no row comes back. It has no try/catch of its
        /// own, so errors reach the caller's handler.
        /// </summary>
        private static int DoCount(string fieldName, string tableName, string sqlString)
        {
            DataSet ds = Select(string.Format(SQL_COUNT, fieldName, tableName, sqlString));
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                int nCount = NumberUtil.TryParseInt(ds.Tables[0].Rows[0]["TOTALROWS"] + "", 0);
                ds.Dispose();
                return nCount;
            }
            return 0;
        }

        /// <summary>
        /// SUM
        /// </summary>
        public static decimal Sum(string fieldName, object condition)
        {
            // Returns the first sum, or 0 when the list form returns null (an error) or an empty
            // list (no result row).
            var arr = Sum(new string[] { fieldName }, condition);
            if (arr != null && arr.Count > 0)
            {
                return arr[0];
            }

            return 0;
        }

        /// <summary>
        /// Builds one ISNULL(SUM(f),0) AS SUM_f column per field over the matching rows and returns
        /// the sums in the same order as fieldNames. A null or empty field list or an exception
        /// gives null, while a query that returns no row gives an empty list.
        /// </summary>
        public static List<decimal> Sum(string[] fieldNames, object condition)
        {
            try
            {
                T obj = new T();
                if (fieldNames == null || fieldNames.Length == 0)
                {
                    return null;
                }
                string strFields = "";
                string gap = "";
                foreach (string f in fieldNames)
                {
                    // For {Price, Qty} the select list becomes " ISNULL(SUM(Price),0) AS SUM_Price
                    // ,  ISNULL(SUM(Qty),0) AS SUM_Qty". ISNULL makes a sum over no rows come back
                    // as 0 rather than NULL.
                    strFields += gap + " ISNULL(SUM(" + f + "),0) AS SUM_" + f;
                    gap = " , ";
                }
                if (string.IsNullOrEmpty(strFields))
                {
                    return null;
                }

                bool isObject = false;
                // Same condition handling as Count: ORDER BY is removed and, for object
                // conditions, {TABLE_NAME} is filled with T's table.
                string cond = (GetCondition(condition, out isObject) ?? "").Split(new string[] { "ORDER BY" }, StringSplitOptions.None)[0];
                if (isObject)
                {
                    cond = cond.Replace("{TABLE_NAME}", obj + "");
                }
                string strSql = string.Format(SQL_SUM, strFields, obj + "", cond);
                DataSet ds = Select(strSql);
                List<decimal> arr = new List<decimal>();
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < fieldNames.Length; i++)
                    {
                        // Columns are read by position, which matches fieldNames because the
                        // select list was built in that order.
                        arr.Add(NumberUtil.TryParseDecimal(ds.Tables[0].Rows[0][i] + "", 0));
                    }
                    ds.Dispose();
                }
                return arr;
            }
            catch (Exception ex)
            {
                Log.Write("Sum", ex.Source, ex.Message, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// 最大值
        /// </summary>
        public static decimal Max(string fieldName)
        {
            // Maximum over the whole table, because a null condition adds no filter.
            return Max(fieldName, null);
        }

        /// <summary>
        /// Returns MAX(fieldName) over matching rows, or 0 when the field name is empty, on error,
        /// or when no row comes back. The condition is handled here directly instead of through
        /// GetCondition: a string is taken as a clause and an object goes through
        /// SQLSearchCondition with {TABLE_NAME} replaced.
        /// </summary>
        public static decimal Max(string fieldName, object condition)
        {
            try
            {
                T obj = new T();
                if (string.IsNullOrEmpty(fieldName))
                {
                    return 0;
                }
                string cond = "";
                if (condition != null)
                {
                    //条件
                    if (condition.GetType() == typeof(string))
                    {
                        cond = (string)condition;
                    }
                    else
                    {
                        cond = (DataParse<Object>.SQLSearchCondition(condition) ?? "").Replace("{TABLE_NAME}", obj + "");
                    }
                }
                // Anything from the first "ORDER BY" is removed, since only the WHERE part can sit
                // after MAX's FROM.
                cond = cond.Split(new string[] { "ORDER BY" }, StringSplitOptions.None)[0];
                DataSet ds = Select(string.Format(SQL_GETMAX, fieldName, obj + "", cond));
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // When there are no matching rows, MAX yields NULL, which becomes "" after +
                    // "" and is then parsed with 0 as the default argument.
                    decimal nMax = NumberUtil.TryParseDecimal(ds.Tables[0].Rows[0]["MAXVALUE"] + "", 0);
                    ds.Dispose();
                    return nMax;
                }
                return 0;
            }
            catch (Exception ex)
            {
                Log.Write("Max", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 注意：如有初始化数据，会有误差
        /// </summary>
        public static decimal CurrentIdentity(int nSeed = 0)
        {
            // Reads IDENT_CURRENT for T's table. A value of 1 is treated specially by adding the
            // current ID count, and any other value gets nSeed added. For example, 37 with nSeed 1
            // gives 38; 1 with five counted rows gives 6; no result row gives nSeed. There is no
            // try/catch here, so database errors reach the caller.
            T obj = new T();
            DataSet ds = Select(string.Format(SQL_CURRENTIDENTITY, obj + ""));
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                decimal nIdentity = NumberUtil.TryParseDecimal(ds.Tables[0].Rows[0]["CURRENTIDENTITY"] + "", 0);
                ds.Dispose();
                if (nIdentity == 1)
                {
                    return nIdentity + DoCount("ID", obj + "", "");
                }
                return nIdentity + nSeed;
            }
            return nSeed;
        }
    }
}
