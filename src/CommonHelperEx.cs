/*
 * Generic static data access helpers for one table, whose name is taken from ToString() of a fresh
 * T instance built with Activator. Reads do one of three things: run a caller's full SQL string,
 * wrap the condition text from DataParse<Object>.SQLSearchCondition in a SELECT TOP query, or call
 * a paging stored procedure (proGetList by default) through GetList2DataSet. The results are then
 * mapped to T with DataParse<T> or returned as DataSet XML. Writes go through DBAccessEx<T>, with
 * WHERE clauses built from field/value pairs whose values have single quotes doubled. Most methods
 * catch exceptions, log them with Log.Write and return null, an empty string or 0, and the GetList
 * overloads return null rather than an empty list when no rows come back. GetTotalPages and the
 * Pagination methods work together to produce page counts and HTML page links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using QUABETO.ComLib.DB;
using QUABETO.ComLib.XML;
using QUABETO.ComLib.File;
using QUABETO.ComLib.Config;

namespace QUABETO.ComLib
{
    public class CommonHelperEx<T> : DBAccessEx
    {
        /// <summary>
        /// {0} is the row limit, {1} the table name from T.ToString() and {2} the condition text,
        /// which may carry its own WHERE and ORDER BY; for example 1, Users and "WHERE A=1" give
        /// SELECT TOP 1 * FROM Users WHERE A=1.
        /// </summary>
        private const string SQL_SELECT_TOP = "SELECT TOP {0} * FROM {1} {2} ";
        private const string SQL_GETTOTALPAGE = "SELECT COUNT(*) AS TOTALROWS FROM {0} {1} ";
        /// <summary>
        /// The table is aliased T, so condition text can refer to it by that alias; {0} is a column
        /// name or *.
        /// </summary>
        private const string SQL_COUNT = "SELECT COUNT({0}) AS TOTALROWS FROM {1} AS T {2} ";

        /// <summary>
        /// The template already supplies WHERE, so callers must pass a bare predicate; this is why
        /// Delete(object) cuts the WHERE out of its condition text.
        /// </summary>
        private const string SQL_DELETE = "DELETE FROM {0} WHERE {1}";

        /// <summary>
        /// {0} is the comma-joined list of SUM expressions that Sum builds.
        /// </summary>
        private const string SQL_SUM = "SELECT {0} FROM {1} {2} ";


        /// <summary>
        /// Doubles every single quote so the value can sit between quotes in an SQL literal, e.g.
        /// a'b becomes a''b; null turns into an empty string, so a null value compares against ''.
        /// </summary>
        private static string SqlValue(string value) {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Returns the first matching row mapped to T, or default(T) when the condition is null, no
        /// row matches, or anything throws. A string condition is run as complete SQL; any other
        /// object is turned into condition text and wrapped in SELECT TOP 1.
        /// </summary>
        public static T GetOne(object condition) {
            try {
                if (condition == null) {
                    return default(T);
                }

                T obj = System.Activator.CreateInstance<T>();

                string sql = "";

                // An exact type check: only a string is taken as raw SQL, and every other object
                // goes through SQLSearchCondition.
                if (condition.GetType() == typeof(string)) {
                    sql = (string)condition;
                }
                else {
                    string strSql = DataParse<Object>.SQLSearchCondition(condition);
                    sql = string.Format(SQL_SELECT_TOP, 1, obj.ToString(), strSql);
                }

                if (string.IsNullOrEmpty(sql)) {
                    return default(T);
                }

                // The built sql is a string, so GetOne2DataSet runs it unchanged instead of
                // building the query a second time.
                DataSet ds = GetOne2DataSet(sql);
                // At least one table with at least one row is required before mapping; anything
                // less gives default(T).
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) {
                    return DataParse<T>.FromDataSet(ds);
                }
                else {
                    return default(T);
                }
            }
            catch (Exception ex) {
                Log.Write("GetOne", ex.Source, ex.Message, ex.StackTrace);
                return default(T);
            }
        }

        /// <summary>
        /// Follows the same query path as GetOne but returns the DataSet's GetXml text, or an empty
        /// string when the condition is null, no row matches or an exception occurs.
        /// </summary>
        public static string GetOne2Xml(object condition) {
            try {
                if (condition == null) {
                    return "";
                }

                T obj = System.Activator.CreateInstance<T>();

                string sql = "";

                if (condition.GetType() == typeof(string)) {
                    sql = (string)condition;
                }
                else {
                    string strSql = DataParse<Object>.SQLSearchCondition(condition);
                    sql = string.Format(SQL_SELECT_TOP, 1, obj.ToString(), strSql);
                }

                if (string.IsNullOrEmpty(sql)) {
                    return "";
                }

                DataSet ds = GetOne2DataSet(sql);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) {
                    return ds.GetXml();
                }
                else {
                    return "";
                }
            }
            catch (Exception ex) {
                // Errors are logged under the same GetOne label as GetOne, so the log entries of
                // the two methods look alike.
                Log.Write("GetOne", ex.Source, ex.Message, ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Unlike GetOne there is no null check here: a null condition makes GetType throw, and the
        /// catch returns null. The DataSet comes straight from DBAccessEx.Select and may have zero
        /// rows, so callers check the rows themselves.
        /// </summary>
        public static DataSet GetOne2DataSet(Object condition) {
            try {
                T obj = System.Activator.CreateInstance<T>();

                string sql = "";

                if (condition.GetType() == typeof(string)) {
                    sql = (string)condition;
                }
                else {
                    string strSql = DataParse<Object>.SQLSearchCondition(condition);
                    sql = string.Format(SQL_SELECT_TOP, 1, obj.ToString(), strSql);
                }

                if (string.IsNullOrEmpty(sql)) {
                    return null;
                }

                return DBAccessEx.Select(sql);

            }
            catch (Exception ex) {
                Log.Write("GetOne2DataSet", ex.Source, ex.Message, ex.StackTrace);
                return null;
            }
        }


        /// <summary>
        /// layal doi tuong : nTop se lay so luong record can tra ve
        /// </summary>
        /// <returns></returns>
        public static List<T> GetList(string sqlString) {
            // Runs sqlString exactly as given and maps every row of the first table to T; null or
            // empty SQL, no rows or an exception all give null.
            try {
                T obj = System.Activator.CreateInstance<T>();

                if (string.IsNullOrEmpty(sqlString)) {
                    return null;
                }

                DataSet ds = DBAccessEx.Select(sqlString);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) {
                    return DataParse<T>.FromDataSet2List(ds);
                }
                else {
                    return null;
                }
            }
            catch (Exception ex) {
                Log.Write("GetList", ex.Source, ex.Message, ex.StackTrace);
                return null;
            }
        }
        /// <summary>
        /// layal doi tuong : nTop se lay so luong record can tra ve
        /// </summary>
        /// <returns></returns>
        public static List<T> GetList(Object condition,int nTop = 99999) {
            // Builds SELECT TOP nTop from the condition text with a default limit of 99999. An
            // empty condition leaves {2} blank, so the first nTop rows of the table come back
            // unfiltered, and no rows gives null.
            try {
                T obj = System.Activator.CreateInstance<T>();
                string strSql = DataParse<Object>.SQLSearchCondition(condition);

                if (string.IsNullOrEmpty(strSql)) {
                    strSql = "";
                }

                DataSet ds = DBAccessEx.Select(string.Format(SQL_SELECT_TOP, nTop, obj.ToString(), strSql));
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) {
                    return DataParse<T>.FromDataSet2List(ds);
                }
                else {
                    return null;
                }
            }
            catch (Exception ex) {
                Log.Write("GetList", ex.Source, ex.Message, ex.StackTrace);
                return null;
            }
            
        }

        /// <summary>
        /// layal doi tuong : nTop se lay so luong record can tra ve
        /// </summary>
        /// <returns></returns>
        public static List<T> GetList(Object condition,string strStoredProcedureName) {
            // Asks the named procedure for page 1 with 99000000 items per page, so RowStart is 1
            // and RowEnd 99000000, which returns all matches in one call.
            try {
                DataSet ds = GetList2DataSet(condition, strStoredProcedureName, 1, 99000000);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) {
                    return DataParse<T>.FromDataSet2List(ds);
                }
                else {
                    return null;
                }
            }
            catch (Exception ex) {
                Log.Write("GetList", ex.Source, ex.Message, ex.StackTrace);
                return null;
            }

        }

        /// <summary>
        /// layal doi tuong : nTop se lay so luong record can tra ve
        /// </summary>
        /// <returns></returns>
        public static List<T> GetList(Object condition, int nCurPage, int itemInPage) {
            // Uses the default paging procedure proGetList.
            string strStoredProcedureName = "proGetList";
            return GetList(condition, strStoredProcedureName, nCurPage, itemInPage);
        }
        /// <summary>
        /// layal doi tuong : nTop se lay so luong record can tra ve
        /// </summary>
        /// <returns></returns>
        public static List<T> GetList(Object condition, string strStoredProcedureName, int nCurPage, int itemInPage) {
            // Maps one page from the procedure to T; an empty page gives null.
            try {
                DataSet ds = GetList2DataSet(condition, strStoredProcedureName, nCurPage, itemInPage);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) {
                    return DataParse<T>.FromDataSet2List(ds);
                }
                else {
                    return null;
                }
            }
            catch (Exception ex) {
                Log.Write("GetList", ex.Source, ex.Message, ex.StackTrace);
                return null;
            }

        }


        /// <summary>
        /// lay danh sach dang xml
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="nCurPage"></param>
        /// <param name="itemInPage"></param>
        /// <returns></returns>
        public static string GetList2Xml(Object condition, int nCurPage, int itemInPage) {
            // The XML variant also defaults to proGetList.
            string strStoredProcedureName = "proGetList";

            return GetList2Xml(condition, strStoredProcedureName, nCurPage, itemInPage);
        }

        /// <summary>
        /// layal doi tuong : nTop se lay so luong record can tra ve
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="strStoredProcedureName"></param>
        /// <param name="nCurPage"></param>
        /// <param name="itemInPage"></param>
        /// <returns></returns>
        public static string GetList2Xml(Object condition, string strStoredProcedureName, int nCurPage, int itemInPage) {
            // Returns the page as DataSet XML, or an empty string when the page has no rows or the
            // call throws.
            try {
                DataSet ds = GetList2DataSet(condition, strStoredProcedureName, nCurPage, itemInPage);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) {
                    return ds.GetXml();
                }
                else {
                    return "";
                }
            }
            catch (Exception ex) {
                Log.Write("GetList2Xml", ex.Source, ex.Message, ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Uses the default paging procedure proGetList.
        /// </summary>
        public static DataSet GetList2DataSet(Object condition, int nCurPage, int itemInPage) {
            string strStoredProcedureName = "proGetList";
            return GetList2DataSet(condition, strStoredProcedureName, nCurPage, itemInPage);
        }
        /// <summary>
        /// layal doi tuong : nTop se lay so luong record can tra ve
        /// </summary>
        /// <returns></returns>
        public static DataSet GetList2DataSet(Object condition, string strStoredProcedureName, int nCurPage, int itemInPage) {
            // Calls the paging procedure with @RowStart, @RowEnd, @Condition and @Table, plus
            // @OrderBy when the condition text contains ORDER BY. If SQLSearchCondition gives
            // null, Split throws and the catch returns null.
            try {
                string strConditon = DataParse<Object>.SQLSearchCondition(condition);

                // Splits on the exact upper-case marker ORDER BY because the procedure takes the
                // filter and the ordering separately. The part before the marker stays the filter
                // and the part after becomes @OrderBy; a lower-case order by stays inside
                // @Condition.
                string[] strArrTemp = strConditon.Split(new string[] { "ORDER BY" }, StringSplitOptions.None);
                strConditon = strArrTemp[0];
                // The array is sized to exactly 4 or 5 so that no empty slot is passed to Select.
                int nParrams = 4;
                if (strArrTemp.Length > 1) {
                    nParrams = 5;
                }

                SqlParameter[] spparams = new SqlParameter[nParrams];
                // Page numbers start at 1: page 3 with 20 per page gives RowStart 41 and RowEnd
                // 60, and page 1 gives 1 to itemInPage. Page 0 would give RowStart -19 and RowEnd
                // 0 for 20 per page.
                int nStart = (nCurPage - 1) * itemInPage + 1;

                spparams[0] = new SqlParameter("@RowStart", SqlDbType.VarChar);
                // Both row bounds are declared VarChar; the start value is turned into text here,
                // while the end value is assigned as an int.
                spparams[0].Value = nStart.ToString();

                spparams[1] = new SqlParameter("@RowEnd", SqlDbType.VarChar);
                spparams[1].Value = nCurPage * itemInPage;

                spparams[2] = new SqlParameter("@Condition", SqlDbType.NVarChar);
                spparams[2].Value = strConditon;

                // table name
                T obj = System.Activator.CreateInstance<T>();
                spparams[3] = new SqlParameter("@Table", SqlDbType.VarChar);
                // The procedure receives the table name as the ToString() of a new T.
                spparams[3].Value = obj.ToString();

                if (strArrTemp.Length > 1) {
                    spparams[4] = new SqlParameter("@OrderBy", SqlDbType.NVarChar);
                    // The ORDER BY marker is added back because Split removed it from the text.
                    spparams[4].Value = " ORDER BY " + strArrTemp[1];
                }

                return DBAccessEx.Select(strStoredProcedureName, spparams);
            }
            catch (Exception ex) {
                Log.Write("GetList2DataSet", ex.Source, ex.Message, ex.StackTrace);
                return null;
            }

        }


        /// <summary>
        /// Passes "ID" in the position where the overload below passes arrExcludeFields. Returns
        /// DBAccessEx&lt;T&gt;.Insert's result, or 0 when it throws.
        /// </summary>
        public static int Insert(T obj) {
            try {
                return DBAccessEx<T>.Insert(obj, new string[] { "ID" });
            }
            catch (Exception ex) {
                QUABETO.ComLib.File.Log.Write("Insert", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Them 1 record,cung record bi xoa phan tu cua mang arrExcludeFields
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="arrExcludeFields"></param>
        /// <returns></returns>
        public static int Insert(T obj, string[] arrExcludeFields) {
            // Forwards arrExcludeFields unchanged; any exception is logged and gives 0.
            try {
                return DBAccessEx<T>.Insert(obj, arrExcludeFields);
            }
            catch (Exception ex) {
                Log.Write("Insert", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// update obj - where id = id // update all field
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="conditionString"></param>
        /// <returns></returns>
        public static int Update(T obj,string conditionString) {
            // An empty condition returns 0, so this overload never updates without a filter. WHERE
            // is added unless the text already contains it anywhere (checked case-insensitively);
            // for example "ID=5" becomes " WHERE ID=5".
            try {
                if (string.IsNullOrEmpty(conditionString)) {
                    return 0;
                }

                if (conditionString.ToUpper().IndexOf("WHERE") < 0) {
                    conditionString = " WHERE " + conditionString;
                }

                // Uses the same field-list and flag convention as the arrFields/bExclude
                // overloads, with "ID" as the list and true as the flag.
                return DBAccessEx<T>.Update(obj, new string[] { "ID" }, true, conditionString);
            }
            catch (Exception ex) {
                Log.Write("Update", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// update obj set field1=value AND field2 = value where fieldYYY = value
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="conditionField"></param>
        /// <param name="conditionValue"></param>
        /// <returns></returns>
        public static int Update(T obj, string conditionField,string conditionValue) {
            // An empty field name returns 0. Otherwise it builds WHERE [field]='value' with quotes
            // doubled by SqlValue, so NAME and a'b give WHERE [NAME]='a''b'; a null value compares
            // against ''.
            try {
                if (string.IsNullOrEmpty(conditionField)) {
                    return 0;
                }
                return DBAccessEx<T>.Update(obj, new string[] { "ID" }, true, " WHERE [" + conditionField + "]='" + SqlValue(conditionValue) + "'");
            }
            catch (Exception ex) {
                Log.Write("Update", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// update obj set field1=value AND field2 = value where fieldYYY = value and fieldAAA = value
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="conditionFields"></param>
        /// <param name="conditionValues"></param>
        /// <returns></returns>
        public static int Update(T obj, string[] conditionFields, string[] conditionValues) {
            // A null or empty array on either side returns 0. Pairs are taken only up to the
            // shorter array: fields {A,B,C} with values {1,2} give WHERE [A]='1' AND [B]='2'.
            try {
                if (conditionFields == null || conditionFields.Length == 0 
                    || conditionValues == null || conditionValues.Length == 0) {
                    return 0;
                }

                int nArrLength = Math.Min(conditionFields.Length, conditionValues.Length);

                string condition = " WHERE ";
                string strTemp = "";
                for (int i = 0; i < nArrLength; i++) {
                    condition += strTemp + "[" + conditionFields[i] + "]='" + SqlValue(conditionValues[i]) + "'";
                    // strTemp is empty before the first pair, so AND appears only between pairs.
                    strTemp = " AND ";
                }
                
                return DBAccessEx<T>.Update(obj, new string[] { "ID" }, true, condition);

            }
            catch (Exception ex) {
                Log.Write("Update", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// update selected field
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="arrFields"></param>
        /// <param name="bExclude"></param>
        /// <param name="condition"></param>
        /// <returns></returns>
        public static int Update(T obj, string[] arrFields,bool bExclude ,object condition) {
            // Empty condition text returns 0 instead of updating every row. arrFields and bExclude
            // pass straight through to DBAccessEx<T>.Update.
            try {
                string sqlCondition = DataParse<Object>.SQLSearchCondition(condition);
                if (string.IsNullOrEmpty(sqlCondition)) {
                    return 0;
                }
                // WHERE is prefixed only when the text holds no WHERE at all, as in the string
                // overload.
                if (sqlCondition.ToUpper().IndexOf("WHERE") < 0) {
                    sqlCondition = " WHERE " + sqlCondition;
                }

                return DBAccessEx<T>.Update(obj, arrFields, bExclude, sqlCondition);
            }
            catch (Exception ex) {
                Log.Write("Update", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Like the single-field overload above but with an explicit field list. A null obj, a null
        /// or empty arrFields, or an empty conditionField returns 0 before any SQL is built.
        /// </summary>
        public static int Update(T obj, string[] arrFields, bool bExclude, string conditionField,string conditionValue) {
            try {
                if (obj == null || arrFields == null || arrFields.Length == 0 || string.IsNullOrEmpty(conditionField)) {
                    return 0;
                }

                return DBAccessEx<T>.Update(obj, arrFields, bExclude, " WHERE [" + conditionField + "]='" + SqlValue(conditionValue) + "'");
            }
            catch (Exception ex) {
                Log.Write("Update", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Adds the obj and field-list checks of the overload above to the paired conditions; the
        /// shorter of the two condition arrays bounds the pairs.
        /// </summary>
        public static int Update(T obj, string[] arrFields, bool bExclude, string[] conditionFields, string[] conditionValues) {
            try {
                if (obj == null || arrFields == null || arrFields.Length == 0) {
                    return 0;
                }

                if (conditionFields == null || conditionFields.Length == 0
                    || conditionValues == null || conditionValues.Length == 0) {
                    return 0;
                }

                int nArrLength = Math.Min(conditionFields.Length, conditionValues.Length);

                // With fields {A,B} and values {x,y}, this clause ends up as WHERE [A]='x' AND
                // [B]='y'.
                string condition = " WHERE ";
                string strTemp = "";
                for (int i = 0; i < nArrLength; i++) {
                    condition += strTemp + "[" + conditionFields[i] + "]='" + SqlValue(conditionValues[i]) + "'";
                    strTemp = " AND ";
                }

                return DBAccessEx<T>.Update(obj, arrFields, bExclude, condition);
            }
            catch (Exception ex) {
                Log.Write("Update", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }


        /// <summary>
        /// xoa records theo dieu kien
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public static int Delete(object condition) {
            // A null condition or empty condition text returns 0, so no DELETE without a filter is
            // sent.
            try {
                if (condition == null) {
                    return 0;
                }
                string strSql = DataParse<Object>.SQLSearchCondition(condition);

                if (string.IsNullOrEmpty(strSql)) {
                    return 0;
                }
                // SQL_DELETE already supplies WHERE, so the first "WHERE " in the condition is
                // removed: "WHERE A=1" becomes "A=1" and the statement reads DELETE FROM table
                // WHERE A=1. The match is found on an upper-cased copy, but the removal is made in
                // the original text at the same index.
                int nWhere = strSql.ToUpper().IndexOf("WHERE ");
                if (nWhere > -1) {
                    strSql = strSql.Remove(nWhere, "WHERE ".Length);
                }

                T obj = System.Activator.CreateInstance<T>();
                return DBAccessEx.Delete(string.Format(SQL_DELETE, obj.ToString(), strSql));
            }
            catch (Exception ex) {
                Log.Write("Delete", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// xoa mot record theo id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static int Delete(decimal id) {
            // Deletes by the ID column using the decimal's text, so 12 gives WHERE [ID]='12'.
            T obj = System.Activator.CreateInstance<T>();
            return Delete("ID", id.ToString());
        }

        /// <summary>
        /// xoa mot record theo id
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static int Delete(T obj,decimal id) {
            // Runs the same delete by ID as the overload above.
            return Delete("ID", id.ToString());
        }

        /// <summary>
        /// xoa records where fieldName = fieldValue
        /// </summary>
        /// <param name="strFieldName"></param>
        /// <param name="strValue"></param>
        /// <returns></returns>
        public static int Delete(string strFieldName, string strValue) {
            // An empty field name returns 0. Otherwise it issues DELETE FROM table WHERE
            // [field]='value' with quotes doubled; the result is DBAccessEx.Delete's return value,
            // or 0 on an exception.
            try {
                if (string.IsNullOrEmpty(strFieldName)) {
                    return 0;
                }

                T obj = System.Activator.CreateInstance<T>();
                return DBAccessEx.Delete(string.Format(SQL_DELETE, obj.ToString(), " [" + strFieldName + "]='" + SqlValue(strValue) + "'"));
            }
            catch (Exception ex) {
                Log.Write("Delete", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// xoa records where field1 = value1 AND field2 = value2
        /// </summary>
        /// <param name="conditionFieldNames"></param>
        /// <param name="conditionFieldValues"></param>
        /// <returns></returns>
        public static int Delete(string[] conditionFieldNames, string[] conditionFieldValues) {
            // A null or empty array returns 0. Pairs are bounded by the shorter array and joined
            // with AND, each starting with a space before the bracketed field.
            try {
                if (conditionFieldNames == null || conditionFieldValues == null
                    || conditionFieldNames.Length == 0 || conditionFieldValues.Length == 0) {
                    return 0;
                }

                string conditionString = "";
                string strTemp = "";
                int nArrLength = Math.Min(conditionFieldNames.Length, conditionFieldValues.Length);
                for (int i = 0; i < nArrLength; i++) {
                    conditionString += strTemp + " [" + conditionFieldNames[i] + "]='" + SqlValue(conditionFieldValues[i]) + "'";
                    strTemp = " AND ";
                }

                T obj = System.Activator.CreateInstance<T>();
                return DBAccessEx.Delete(string.Format(SQL_DELETE, obj.ToString(), conditionString));
            }
            catch (Exception ex) {
                Log.Write("Delete", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// tinh tong so trang
        /// </summary>
        /// <param name="nItemsPerPage">so item trong mot page</param>
        /// <param name="condition">dieu kien lay record</param>
        /// <returns>return tong so trang</returns>
        public static int GetTotalPages(object condition,int nItemsPerPage,ref int nTotalItems) {
            // Counts rows with Count(condition) and then rounds up: 20 rows at 10 per page give 2,
            // and 23 rows give 2.3 + 0.5 = 2.8, which rounds to 3. Zero rows give 0. A page size
            // of 0 makes the modulo throw, so the catch returns 0 and nTotalItems keeps its old
            // value.
            try {
                int nTotalPages = 0;
                int nRowCount = 0;
                nRowCount = Count(condition);

                if (nRowCount % nItemsPerPage == 0) {
                    nTotalPages = nRowCount / nItemsPerPage;
                }
                else {
                    // Adding 0.5 before Math.Round rounds up here because the division has a
                    // remainder; 25 rows at 10 per page give 2.5 + 0.5 = 3.0, which is 3.
                    nTotalPages = (int)Math.Round(((float)nRowCount / (float)nItemsPerPage) + 0.5);
                }
                nTotalItems = nRowCount;
                return nTotalPages;
            }
            catch (Exception ex) {
                Log.Write("GetTotalPages", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// tinh tong so trang
        /// </summary>
        /// <param name="nItemsPerPage">so item trong mot page</param>
        /// <param name="condition">dieu kien lay record</param>
        /// <returns>return tong so trang</returns>
        public static int GetTotalPages(object condition,string strStoredProcedureName, int nItemsPerPage, ref int nTotalItems) {
            // Uses the Count-based overload above.
            return GetTotalPages(condition, nItemsPerPage, ref nTotalItems);
        }

        /// <summary>
        /// tinh tong so trang
        /// </summary>
        /// <param name="nItemsPerPage">so item trong mot page</param>
        /// <param name="condition">dieu kien lay record</param>
        /// <returns>return tong so trang</returns>
        public static int GetTotalPagesEx(object condition, string strStoredProcedureName, int nItemsPerPage, ref int nTotalItems) {
            // Counts by fetching every matching row through the procedure as one page of 99999990
            // and taking the row count of the first table. No rows set nTotalItems to 0 and return
            // 0; the page rounding matches GetTotalPages.
            try {
                int nTotalPages = 0;
                int nRowCount = 0;
                T obj = System.Activator.CreateInstance<T>();
                DataSet ds = GetList2DataSet(condition, strStoredProcedureName, 1, 99999990);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) {

                    // Prefixing "0" leaves the count unchanged, e.g. 7 becomes "07", which parses
                    // to 7.
                    nRowCount = int.Parse("0" + ds.Tables[0].Rows.Count);
                    nTotalItems = nRowCount;
                }
                else {
                    nTotalItems = 0;
                    return 0;
                }

                if (nRowCount % nItemsPerPage == 0) {
                    nTotalPages = nRowCount / nItemsPerPage;
                }
                else {
                    nTotalPages = (int)Math.Round(((float)nRowCount / (float)nItemsPerPage) + 0.5);
                }
                nTotalItems = nRowCount;
                return nTotalPages;
            }
            catch (Exception ex) {
                Log.Write("GetTotalPages", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Returns an empty string when there is at most one page. Otherwise it shows a window of
        /// up to five pages around nCurPage, kept within 1 to nTotalPages: page 1 of 10 shows 1-3,
        /// page 5 shows 3-7 and page 10 shows 8-10. Links call the client-side functions
        /// PriviousPage, SelectPage and NextPage with link and nView, and the current page is a
        /// plain span.
        /// </summary>
        public static string Pagination(int nCurPage, int nTotalPages, string link, int nView) {
            try {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                int nMinPage = 0;
                int nMaxPage = 0;
                if (nTotalPages > 1) {
                    if (nCurPage - 2 <= 0) {
                        nMinPage = 1;
                    }
                    else {
                        nMinPage = nCurPage - 2;
                    }

                    if (nCurPage + 2 > nTotalPages) {
                        nMaxPage = nTotalPages;
                    }
                    else {
                        nMaxPage = nCurPage + 2;
                    }

                    sb.Append("<div class=\"pagination\"><ul>");

                    // The previous arrow appears only after page 1, and the next arrow only before
                    // the last page.
                    if (nCurPage > 1) {
                        sb.Append("<li><a href=\"javascript:void(0);\"  onclick=\"PriviousPage('" + link + "'," + nView + ");\">«</a></li>");
                    }
                    
                    for (int i = nMinPage; i <= nMaxPage; i++) {
                        if (nCurPage == i) {
                            sb.Append("<li><span>" + i + "</span></li>");
                        }
                        else {
                            sb.Append("<li><a href=\"javascript:void(0);\" onclick=\"SelectPage(" + i + ",'" + link + "'," + nView + ")\">" + i + "</a></li>");
                        }
                    }

                    if (nCurPage < nTotalPages) {
                        sb.Append("<li><a href=\"javascript:void(0);\"  onclick=\"NextPage('" + link + "'," + nView + ");\">»</a></li>");
                    }
                    sb.Append("</ul></div>");
                }
                return sb.ToString();
            }
            catch (Exception ex) {
                Log.Write("Pagination", ex.Source, ex.Message, ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Uses the same window as the overload above but builds real hrefs with a p query
        /// parameter. p=min1 and p=plus1 mark previous and next, while the numbered links carry the
        /// page number.
        /// </summary>
        public static string Pagination(int nCurPage, int nTotalPages, string link) {
            try {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                int nMinPage = 0;
                int nMaxPage = 0;
                // Uses & when the link already has a query string and ? otherwise, so page?c=2
                // becomes page?c=2&p=4.
                string p = link.IndexOf("?") > -1 ? "&" : "?";
                if (nTotalPages > 1) {
                    if (nCurPage - 2 <= 0) {
                        nMinPage = 1;
                    }
                    else {
                        nMinPage = nCurPage - 2;
                    }

                    if (nCurPage + 2 > nTotalPages) {
                        nMaxPage = nTotalPages;
                    }
                    else {
                        nMaxPage = nCurPage + 2;
                    }

                    sb.Append("<div class=\"pagination\"><ul>");

                    if (nCurPage > 1) {
                        sb.Append("<li><a href=\"" + link + p + "p=min1\" >«</a></li>");
                    }
                    
                    for (int i = nMinPage; i <= nMaxPage; i++) {
                        if (nCurPage == i) {
                            sb.Append("<li><span>" + i + "</span></li>");
                        }
                        else {
                            sb.Append("<li><a href=\"" + link + p + "p=" + i + "\">" + i + "</a></li>");

                        }
                    }

                    if (nCurPage < nTotalPages) {
                        sb.Append("<li><a href=\"" + link + p + "p=plus1\">»</a></li>");
                    }
                    sb.Append("</ul></div>");
                }
                return sb.ToString();
            }
            catch (Exception ex) {
                Log.Write("Pagination", ex.Source, ex.Message, ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Uses the same window and current-page span. Every link calls the client-side function
        /// Go2: numbered links pass the page number, and previous and next pass the fixed values
        /// 9090 and 9999.
        /// </summary>
        public static string PaginationEx(int nCurPage, int nTotalPages, string link) {
            try {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                int nMinPage = 0;
                int nMaxPage = 0;
                int nIdx = link.IndexOf("?");
                if (nTotalPages > 1) {
                    if (nCurPage - 2 <= 0) {
                        nMinPage = 1;
                    }
                    else {
                        nMinPage = nCurPage - 2;
                    }

                    if (nCurPage + 2 > nTotalPages) {
                        nMaxPage = nTotalPages;
                    }
                    else {
                        nMaxPage = nCurPage + 2;
                    }

                    sb.Append("<div class=\"pagination\"><ul>");

                    if (nCurPage > 1) {
                        sb.Append("<li><a href=\"javascript:void(0)\" onclick=\"Go2(9090)\" >«</a></li>");
                    }

                    for (int i = nMinPage; i <= nMaxPage; i++) {
                        if (nCurPage == i) {
                            sb.Append("<li><span>" + i + "</span></li>");
                        }
                        else {
                            sb.Append("<li><a href=\"javascript:void(0)\" onclick=\"Go2(" + i + ")\" >" + i + "</a></li>");
                        }
                    }

                    if (nCurPage < nTotalPages) {
                        sb.Append("<li><a href=\"javascript:void(0)\" onclick=\"Go2(9999)\">»</a></li>");
                    }
                    sb.Append("</ul></div>");
                }
                return sb.ToString();
            }
            catch (Exception ex) {
                Log.Write("Pagination", ex.Source, ex.Message, ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// dem records
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public static int Count(object condition) {
            // Counts with * over the rows that match the condition.
            return Count("*", condition);
        }

        /// <summary>
        /// dem records
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public static int Count(string fieldName, object condition) {
            // An empty field name counts *. Any {TABLE_NAME} placeholder in the condition text is
            // replaced by the table name, and everything from ORDER BY onward is dropped before it
            // goes into the COUNT query. TOTALROWS is read from the first row; no rows or an
            // exception give 0.
            try {
                T obj = System.Activator.CreateInstance<T>();
                if (string.IsNullOrEmpty(fieldName)) {
                    fieldName = "*";
                }
                string strSql = (DataParse<Object>.SQLSearchCondition(condition) ?? "").Replace("{TABLE_NAME}", obj.ToString());
                strSql = strSql.Split(new string[] { "ORDER BY" }, StringSplitOptions.None)[0];
                DataSet ds = DBAccessEx.Select(string.Format(SQL_COUNT, fieldName, obj.ToString(), strSql));
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) {
                    // The "0" prefix makes 42 into "042", which parses to 42, and a DBNull value
                    // into "0", which parses to 0.
                    return int.Parse("0" + ds.Tables[0].Rows[0]["TOTALROWS"]);
                }
                else {
                    return 0;
                }
            }
            catch (Exception ex) {
                Log.Write("Count", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Null or empty fieldNames returns null. Builds one SUM per field, aliased SUM_ plus the
        /// field name, so {A,B} give SUM(A) AS SUM_A ,  SUM(B) AS SUM_B; the condition is handled
        /// as in Count.
        /// </summary>
        public static List<decimal> Sum(string[] fieldNames,object condition) {
            try {
                T obj = System.Activator.CreateInstance<T>();
                if (fieldNames == null || fieldNames.Length == 0) {
                    return null;
                }
                string strFieldNames = "";
                string strTemp = "";
                foreach (string fieldName in fieldNames) {
                    strFieldNames += strTemp + " SUM(" + fieldName + ") AS SUM_" + fieldName;
                    strTemp = " , ";
                }
                if (string.IsNullOrEmpty(strFieldNames)) {
                    return null;
                }
                string strSql = (DataParse<Object>.SQLSearchCondition(condition) ?? "").Replace("{TABLE_NAME}", obj.ToString());
                strSql = strSql.Split(new string[] { "ORDER BY" }, StringSplitOptions.None)[0];
                DataSet ds = DBAccessEx.Select(string.Format(SQL_SUM, strFieldNames, obj.ToString(), strSql));
                List<decimal> lstValue = new List<decimal>();
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) {
                    // Values are read by column index in fieldNames order. A column whose read or
                    // conversion throws is skipped, so the list can be shorter than fieldNames. No
                    // rows give an empty list, not null.
                    for (int i = 0; i < fieldNames.Length; i++) {
                        try {
                            string sumValue = ("" + ds.Tables[0].Rows[0][i]) ?? "";
                            lstValue.Add(NumberUtil.TryParseDecimal(sumValue));
                        }
                        catch { 
                        }
                    }
                }
                return lstValue;

            }
            catch (Exception ex) {
                Log.Write("Sum", ex.Source, ex.Message, ex.StackTrace);
                return null;
            }
        }
    }
}
