/*
 * Maps data between instances of T and other forms by reflection. XML elements or attributes,
 * DataSet and DataTable rows, and DataSet XML become T objects when their element, attribute or
 * column names match T's public property names. A T can also be turned into XML, a one-row
 * DataTable or DataSet, or SQL INSERT, UPDATE and WHERE text, with values formatted by switching
 * on the property type's full name. The search-condition builders route properties by name
 * suffixes or reserved names and collect SQL fragments holding placeholders, which are replaced
 * with whitelisted words only at the end; apart from two read-only word arrays no state is shared
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using QUABETO.ComLib.Constants;
using QUABETO.ComLib.File;
using QUABETO.ComLib.Language;
namespace QUABETO.ComLib.XML
{
    using DateTime = System.DateTime;

    /// <summary>
    /// Instances are created through Activator.CreateInstance&lt;T&gt;, so T needs a public
    /// parameterless constructor; property lookups use the runtime type of the instance, and the
    /// SQL and DataTable builders take their table name from item.ToString().
    /// </summary>
    public class DataParse<T>
    {
        /// <summary>
        /// Each node in the list is one candidate property, matched by its exact, case-sensitive
        /// element name in the private XmlNodeList mapping.
        /// </summary>
        public static T FromXml(XmlNodeList nodelist, bool convertUnicodeFromUTF8=true)
        {
            return Mapping(nodelist,convertUnicodeFromUTF8);
        }
        /// <summary>
        /// Expects a single record whose root element's children are the property elements, for
        /// example &lt;Item&gt;&lt;ID&gt;5&lt;/ID&gt;&lt;NAME&gt;x&lt;/NAME&gt;&lt;/Item&gt; gives
        /// a T with ID 5 and NAME "x"; strings go through the UTF-8 conversion because the default
        /// flag is used.
        /// </summary>
        public static T FromXml(string xmlResult)
        {
            XmlDocument doc = new XmlDocument();
            // LoadXml throws an XmlException on malformed text, and an empty string fails too
            // since it has no root element; nothing is caught in this method.
            doc.LoadXml(xmlResult);
            return FromXml(doc.DocumentElement.ChildNodes);
        }

        public static T FromXmlAttr(XmlNode node)
        {
            // A fresh instance is the starting point, so properties with no matching attribute
            // keep whatever T's constructor left in them.
            T entityProxy = Activator.CreateInstance<T>();
            PropertyInfo[] entityProperties = entityProxy.GetType().GetProperties();
            foreach (PropertyInfo property in entityProperties)
            {
                // Attribute and property names are compared after lowering both, so price="3"
                // fills a property named PRICE or Price; the break keeps the first matching
                // attribute.
                for (int i = 0; i < node.Attributes.Count; i++)
                {
                    if (property.Name.ToLower().Equals(node.Attributes[i].Name.ToLower()))
                    {
                        // Convert.ChangeType with the invariant culture turns "1.5" into 1.5
                        // whatever the current culture is; a value that cannot be converted to the
                        // property type throws and aborts the whole mapping.
                        property.SetValue(entityProxy, Convert.ChangeType(node.Attributes[i].Value, property.PropertyType, System.Globalization.CultureInfo.InvariantCulture), null);
                        break;
                    }
                }
            }
            return entityProxy;
        }

        /// <summary>
        /// Returns null when either the XML or the XPath is empty, an empty list when the XPath
        /// selects nothing, and otherwise one T per selected node, each filled from that node's
        /// attributes.
        /// </summary>
        public static List<T> FromXmlAttr2List(string xmlResult, string xpath)
        {
            try
            {
                if (!string.IsNullOrEmpty(xmlResult)
                    && !string.IsNullOrEmpty(xpath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(xmlResult);
                    // SelectNodes evaluates the XPath against the whole document, so an expression
                    // such as //Row picks matching elements at any depth.
                    XmlNodeList nodeList = doc.SelectNodes(xpath);
                    List<T> result = new List<T>();
                    foreach (XmlNode node in nodeList)
                    {
                        // Each selected node is mapped on its own, so an element without
                        // attributes gives a blank instance rather than being dropped.
                        result.Add(FromXmlAttr(node));
                    }
                    return result;
                }
                return null;
            }
            catch (Exception ex)
            {
                // Failures from parsing, XPath evaluation or conversion are logged with their
                // source, message and stack trace, then rethrown with throw;, which keeps the
                // original stack trace for the caller.
                Log.Write("FromXmlAttr2List", ex.Source, ex.Message, ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Treats every child of the root element as one record and that child's own elements as
        /// its properties:
        /// &lt;Rows&gt;&lt;Row&gt;&lt;ID&gt;1&lt;/ID&gt;&lt;/Row&gt;&lt;Row&gt;&lt;ID&gt;2&lt;/ID&gt;&lt;/Row&gt;&lt;/Rows&gt;
        /// gives two items with ID 1 and 2. Empty input returns null rather than an empty list.
        /// </summary>
        public static List<T> FromXml2List(string xmlResult)
        {
            if (!string.IsNullOrEmpty(xmlResult))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlResult);
                XmlNodeList nodeList = doc.DocumentElement.ChildNodes;
                List<T> result = new List<T>();
                foreach (XmlNode node in nodeList)
                {
                    // Each record goes through FromXml(XmlNodeList) with its default flag, so
                    // string values in this overload are passed through the UTF-8 conversion.
                    result.Add(FromXml(node.ChildNodes));
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Same as the one-argument overload, except that the records are the nodes the XPath
        /// selects and the caller decides whether strings get the UTF-8 conversion.
        /// </summary>
        public static List<T> FromXml2List(string xmlResult,string xpath,bool convertUnicodeFromUTF8=true)
        {
            if (!string.IsNullOrEmpty(xmlResult))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlResult);
                // Unlike FromXmlAttr2List, the XPath is not checked for emptiness here and errors
                // are not logged; any problem surfaces as an exception from this call.
                XmlNodeList nodeList =doc.SelectNodes(xpath);
                List<T> result = new List<T>();
                foreach (XmlNode node in nodeList)
                {
                    result.Add(FromXml(node.ChildNodes,convertUnicodeFromUTF8));
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Collects the inner text of every node the XPath selects into a string array; only empty
        /// XML input returns null.
        /// </summary>
        public static string[] FromXml2Array(string xmlResult, string xpath)
        {
            if (!string.IsNullOrEmpty(xmlResult))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlResult);
                XmlNodeList nodeList = doc.SelectNodes(xpath);
                StringBuilder sb = new StringBuilder();
                foreach (XmlNode node in nodeList)
                {
                    sb.Append(node.InnerText + ";");
                }
                // The texts are joined with ';' and split again, so a value containing ';' becomes
                // several entries and empty values at either end are lost to Trim. Nodes "a" and
                // "b" give "a;b;", trimmed to "a;b", then ["a","b"]; when nothing matches, the
                // empty string splits into a one-element array holding "".
                return sb.ToString().Trim(';').Split(';');
            }
            return null;
        }

        /// <summary>
        /// Returns default(T) for a null DataSet or one without tables. Every row of the first
        /// table is mapped but each result replaces the previous one, so the last row wins; a table
        /// with no rows returns the blank instance created before the loop.
        /// </summary>
        public static T FromDataSet(DataSet ds)
        {
            if (ds == null || ds.Tables.Count == 0)
            {
                return default(T);
            }

            T item = Activator.CreateInstance<T>();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                item = Mapping(row);
            }
            // The DataSet passed in is disposed here, so the caller must not rely on it
            // afterwards.
            ds.Dispose();
            return item;
        }

        /// <summary>
        /// Works like FromDataSet on a single table, except that zero rows return default(T), which
        /// is null for a class T, instead of a blank instance. The last row wins and the table is
        /// disposed.
        /// </summary>
        public static T FromDataTable(DataTable dt)
        {
            if (dt == null || dt.Rows.Count == 0)
            {
                return default(T);
            }

            T item = Activator.CreateInstance<T>();
            foreach (DataRow row in dt.Rows)
            {
                item = Mapping(row);
            }
            dt.Dispose();
            return item;
        }

        /// <summary>
        /// Reads DataSet XML such as the output of ToXmlDataSet, letting ReadXml infer the tables,
        /// then keeps the last row of the first table as FromDataSet does. Empty input or XML that
        /// yields no table returns default(T).
        /// </summary>
        public static T FromDataSetXml(string xmlResult)
        {
            if (!string.IsNullOrEmpty(xmlResult))
            {
                DataSet ds = new DataSet();
                // ReadXml infers the schema from the element structure:
                // <NewDataSet><X><ID>1</ID></X></NewDataSet> yields a table X with a column ID and
                // one row.
                ds.ReadXml(new StringReader(xmlResult));
                if (ds == null || ds.Tables.Count == 0)
                {
                    return default(T);
                }

                T item = Activator.CreateInstance<T>();
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    item = Mapping(row);
                }
                ds.Dispose();
                return item;
            }
            return default(T);
        }
        /// <summary>
        /// Returns the first table inferred from DataSet XML, or null when the input is empty or no
        /// table results; parse errors pass through unchanged.
        /// </summary>
        public static DataTable FromDataSetXml2DataTable(string xmlResult)
        {
            try
            {
                if (!string.IsNullOrEmpty(xmlResult))
                {
                    DataSet ds = new DataSet();
                    ds.ReadXml(new StringReader(xmlResult));
                    if (ds != null && ds.Tables.Count > 0)
                    {
                        DataTable dt=ds.Tables[0];
                        // The DataSet is disposed before its first table is handed back; that
                        // table object is what the caller receives.
                        ds.Dispose();
                        return dt;
                    }                   
                }
                return null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Maps every row of the first table in order. A null DataSet or one without tables returns
        /// null, while a table with no rows returns an empty list; the DataSet is disposed
        /// afterwards.
        /// </summary>
        public static List<T> FromDataSet2List(DataSet ds)
        {
            if (ds == null || ds.Tables.Count == 0)
            {
                return null;
            }

            List<T> items = new List<T>();
            T obj;
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                obj = Mapping(row);
                items.Add(obj);
            }
            ds.Dispose();
            return items;
        }
        /// <summary>
        /// Gives the same result as FromDataSet2List, but as an instance method it needs a
        /// DataParse&lt;T&gt; object to be called on.
        /// </summary>
        public List<T> FromDataSet2ListEx(DataSet ds)
        {
            if (ds == null || ds.Tables.Count == 0)
            {
                return null;
            }
            List<T> items = new List<T>();
            T obj;
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                obj = Mapping(row);
                items.Add(obj);
            }
            ds.Dispose();
            return items;
        }
        /// <summary>
        /// Unlike FromDataSet2List, a table with no rows returns null rather than an empty list; a
        /// non-empty table is mapped row by row in order and then disposed.
        /// </summary>
        public static List<T> FromDataTable2List(DataTable dt)
        {
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }

            List<T> items = new List<T>();
            T obj;
            foreach (DataRow row in dt.Rows)
            {
                obj = Mapping(row);
                items.Add(obj);
            }
            dt.Dispose();
            return items;
        }

        /// <summary>
        /// Parses DataSet XML and returns one T per row of the first table, or null for empty input
        /// or when no table is produced.
        /// </summary>
        public static List<T> FromDataSetXml2List(string xmlResult)
        {
            if (!string.IsNullOrEmpty(xmlResult))
            {
                DataSet ds = new DataSet();
                ds.ReadXml(new StringReader(xmlResult));
                if (ds == null || ds.Tables.Count == 0)
                {
                    return null;
                }

                List<T> items = new List<T>();
                T obj;
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    obj = Mapping(row);
                    items.Add(obj);
                }
                ds.Dispose();
                return items;
            }
            return null;
        }

        /// <summary>
        /// Builds one DataSet XML document holding every item as a row. Each item's XML comes
        /// wrapped in the DataSet's default &lt;NewDataSet&gt; root; the wrapper is stripped per
        /// item and written once around the whole, so two items give
        /// &lt;NewDataSet&gt;&lt;X&gt;…&lt;/X&gt;&lt;X&gt;…&lt;/X&gt;&lt;/NewDataSet&gt;, with X
        /// taken from item.ToString(). A null or empty list returns "".
        /// </summary>
        public static string FromList2DatasetXml(List<T> items)
        {
            if (items == null || items.Count == 0) return "";
            StringBuilder sbXml = new StringBuilder("<NewDataSet>");
            string xml = "";
            foreach (T item in items)
            {
                // Replace removes the wrapper tags wherever they occur in the item's XML, leaving
                // only its row element.
                xml = ToXmlDataSet(item).Replace("<NewDataSet>", "").Replace("</NewDataSet>", "");
                sbXml.Append(xml);
            }
            sbXml.Append("</NewDataSet>");
            return sbXml.ToString();
        }

        /// <summary>
        /// Builds a T from nodes whose element names equal property names. The INT32, DOUBLE,
        /// FLOAT, DECIMAL, DATETIME and BOOL cases parse the text and throw on bad or empty text,
        /// STRING is trimmed, and any other type receives the trimmed text, which SetValue rejects
        /// with an ArgumentException unless the property can hold a string.
        /// </summary>
        private static T Mapping(XmlNodeList nodelist, bool convertUnicodeFromUTF8 = true)
        {
            T entityProxy = Activator.CreateInstance<T>();
            // Detects a culture that writes decimals with a comma: there "1,11" parses as 1.11 and
            // prints back as "1,11"; in a culture where ',' groups thousands it parses as 111 and
            // prints "111", so the test fails. The result picks the numeric branch below.
            decimal decPointTest = decimal.Parse("1,11");

            foreach (XmlNode node in nodelist)
            {
                // GetProperty matches the node name exactly, including case, so text nodes,
                // comments and unknown elements find no property and are skipped.
                PropertyInfo property = entityProxy.GetType().GetProperty(node.Name);
                if (property != null)
                {
                    double dou;
                    decimal dec;
                    float flo;
                    switch (property.PropertyType.FullName)
                    {
                        case SystemTypeString.INT32:
                            // int.Parse uses the current culture and throws on empty or
                            // non-numeric text, so an empty <ID/> element aborts the mapping.
                            property.SetValue(entityProxy, int.Parse(node.InnerText), null);
                            break;
                        case SystemTypeString.DOUBLE:
                            dou = 0;
                            // In a comma-decimal culture the dot in XML text such as "2.5" becomes
                            // a comma, giving "2,5", which double.Parse reads as 2.5; elsewhere
                            // the text is parsed as it stands.
                            if (decPointTest.ToString().Equals("1,11"))
                                dou = double.Parse(node.InnerText.Replace(".", ","));
                            else
                                dou = double.Parse(node.InnerText);
                            property.SetValue(entityProxy, dou, null);
                            break;
                        case SystemTypeString.FLOAT:
                            flo = 0;
                            if (decPointTest.ToString().Equals("1,11"))
                                flo = float.Parse(node.InnerText.Replace(".", ","));
                            else
                                flo = float.Parse(node.InnerText);
                            property.SetValue(entityProxy, flo, null);
                            break;
                        case SystemTypeString.DECIMAL:
                            dec = 0;
                            if (decPointTest.ToString().Equals("1,11"))
                                dec = decimal.Parse(node.InnerText.Replace(".", ","));
                            else
                                dec = decimal.Parse(node.InnerText);
                            property.SetValue(entityProxy, dec, null);
                            break;
                        // With the flag set, string text goes through ConvertUtil.UTF8ToUnicode
                        // before trimming; it pairs with ToXml's convert2UTF8 flag, which calls
                        // ConvertUtil.UnicodeToUTF8 on output.
                        case SystemTypeString.STRING:
                            if (convertUnicodeFromUTF8)
                                property.SetValue(entityProxy, ConvertUtil.UTF8ToUnicode(node.InnerText).Trim(), null);
                            else
                                property.SetValue(entityProxy, node.InnerText.Trim(), null);
                            break;
                        case SystemTypeString.DATETIME:
                            // DateTime.Parse reads the trimmed text with the current culture, so
                            // the order of day and month depends on the machine the code runs on.
                            property.SetValue(entityProxy, DateTime.Parse(node.InnerText.Trim()), null);
                            break;
                        case SystemTypeString.BOOL:
                            // bool.Parse accepts "true" or "false" in any letter case and throws
                            // for other text such as "1".
                            property.SetValue(entityProxy, bool.Parse(node.InnerText.Trim()), null);
                            break;
                        default:
                            property.SetValue(entityProxy, node.InnerText.Trim(), null);
                            break;
                    }
                }
            }

            return entityProxy;
        }
        /// <summary>
        /// Builds a T from a DataRow by walking its table's columns and filling the property with
        /// the same name. Null cells are skipped, so the property keeps its constructor value;
        /// INT32 and the floating types go through NumberUtil helpers, while INT64, DATETIME and
        /// BOOL use Parse calls that throw on bad text.
        /// </summary>
        private static T Mapping(DataRow row)
        {
            T entityProxy = Activator.CreateInstance<T>();
            int totalCol = row.Table.Columns.Count;
            decimal decPointTest = decimal.Parse("1,11");
            for (int i = 0; i < totalCol; i++)
            {
                PropertyInfo property = entityProxy.GetType().GetProperty(row.Table.Columns[i].ColumnName);
                // row.IsNull is looked up by the property name, which equals the column name here,
                // so DBNull cells never reach the conversions below.
                if (property != null && !row.IsNull(property.Name))
                {
                    double dou;
                    decimal dec;
                    float flo;
                    switch (property.PropertyType.FullName)
                    {
                        case SystemTypeString.INT32:
                            // The cell's text goes to NumberUtil.TryParseInt with 0 as the second
                            // argument, unlike the XML mapping, which calls int.Parse.
                            property.SetValue(entityProxy, NumberUtil.TryParseInt(row[property.Name].ToString(),0), null);
                            break;
                        case SystemTypeString.INT64:
                            // long.Parse throws on text it cannot read, such as "3.5" stored in
                            // the column.
                            property.SetValue(entityProxy, long.Parse(row[property.Name].ToString()), null);
                            break;
                        case SystemTypeString.DOUBLE:
                            dou = 0;
                            // In a comma-decimal culture a dot in the cell text becomes a comma
                            // before parsing; a double cell already prints with a comma there, so
                            // the replace only changes text that arrived with a dot.
                            if (decPointTest.ToString().Equals("1,11"))
                                dou = NumberUtil.TryParseDouble(row[property.Name].ToString().Replace(".", ","), 0);
                            else
                                dou = NumberUtil.TryParseDouble(row[property.Name].ToString(), 0);
                            property.SetValue(entityProxy, dou, null);
                            break;
                        case SystemTypeString.FLOAT:
                            flo = 0;
                            if (decPointTest.ToString().Equals("1,11"))
                                flo = NumberUtil.TryParseFloat(row[property.Name].ToString().Replace(".", ","), 0);
                            else
                                flo = NumberUtil.TryParseFloat(row[property.Name].ToString(), 0);
                            property.SetValue(entityProxy, flo, null);
                            break;
                        case SystemTypeString.DECIMAL:
                            dec = 0;
                            if (decPointTest.ToString().Equals("1,11"))
                                dec = NumberUtil.TryParseDecimal(row[property.Name].ToString().Replace(".", ","), decimal.Zero);
                            else
                                dec = NumberUtil.TryParseDecimal(row[property.Name].ToString(), decimal.Zero);
                            property.SetValue(entityProxy, dec, null);
                            break;
                        case SystemTypeString.STRING:                            
                            property.SetValue(entityProxy, row[property.Name].ToString().Trim(), null);
                            break;
                        case SystemTypeString.DATETIME:                            
                            // The cell is printed and parsed again with the current culture, so a
                            // DateTime cell round-trips, while a string cell must be in a format
                            // that culture reads.
                            property.SetValue(entityProxy, DateTime.Parse(row[property.Name].ToString().Trim()), null);
                            break;
                        case SystemTypeString.BOOL:
                            // A bool cell prints as "True" or "False", which bool.Parse accepts; a
                            // numeric cell such as 1 throws.
                            property.SetValue(entityProxy, bool.Parse(row[property.Name].ToString()), null);
                            break;
                        default:
                            // Unlisted types get the raw cell object, which must be assignable to
                            // the property type, for example a Guid column into a Guid property.
                            property.SetValue(entityProxy, row[property.Name], null);
                            break;
                    }
                }
            }

            return entityProxy;
        }

        /// <summary>
        /// Writes one element per public property, each on its own line, inside a &lt;nodeName&gt;
        /// wrapper unless nodeName is empty. For ID 3 and NAME " a " the result is &lt;Item&gt;,
        /// &lt;ID&gt;3&lt;/ID&gt;, &lt;NAME&gt;&lt;![CDATA[a]]&gt;&lt;/NAME&gt; and &lt;/Item&gt;
        /// on four lines, the shape FromXml(string) expects.
        /// </summary>
        public static string ToXml(T item,bool convert2UTF8=true,string nodeName="Item")
        {
            // GetType() on the instance means properties of a derived runtime type are written
            // too; a null item throws here.
            PropertyInfo[] properties = item.GetType().GetProperties();
            StringBuilder builder = new StringBuilder();
            // Null and empty nodeName both leave out the wrapper, producing bare property
            // elements.
            if (!string.IsNullOrEmpty(nodeName))
            {
                builder.AppendLine("<"+nodeName+">");
            }
            foreach (PropertyInfo property in properties)
            {
                // The string test compares full type names, so only properties declared as string
                // get CDATA; a null string becomes empty CDATA because null + "" gives "".
                if (property.PropertyType.FullName.Equals(typeof(string).ToString()))
                {
                    if (convert2UTF8)
                    {                        
                        builder.AppendLine("<" + property.Name + "><![CDATA[" + ConvertUtil.UnicodeToUTF8((property.GetValue(item, null) + "" ?? "").Trim()) + "]]></" + property.Name + ">");
                    }
                    else
                    {
                        builder.AppendLine("<" + property.Name + "><![CDATA[" + (property.GetValue(item, null) + "" ?? "").Trim() + "]]></" + property.Name + ">");
                    }
                }
                else
                {
                    // Other values are not placed in CDATA or escaped; a null prints as an empty
                    // element, and DateTime or decimal values print in the current culture's
                    // format.
                    builder.AppendLine("<" + property.Name + ">" + property.GetValue(item, null) + "</" + property.Name + ">");
                }
            }
            if (!string.IsNullOrEmpty(nodeName))
            {
                builder.AppendLine("</"+nodeName+ ">");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns the XML of the one-row DataSet built by ToDataSet, disposing the DataSet once
        /// its XML has been taken.
        /// </summary>
        public static string ToXmlDataSet(T item)
        {
            DataSet ds = ToDataSet(item);
            string xml = "";
            if (ds != null)
            {
                xml = ds.GetXml();
                ds.Dispose();
            }
            return xml;
        }

        /// <summary>
        /// Returns "" when the exclusion array is null or empty, so a caller with nothing to
        /// exclude needs the one-argument overload.
        /// </summary>
        public static string ToSQLInsert(T item, string[] arrExcludeFields)
        {
            if (arrExcludeFields == null || arrExcludeFields.Length == 0) return "";
            // Names are joined as ";ID;ROWVER;" so each one is matched with its delimiters; the
            // outer semicolons let the first and last names match like the middle ones, and ID
            // does not match USERID.
            string exFields = ";" + string.Join(";", arrExcludeFields) + ";";            
            return SQLInsert(item,exFields);
        }
        /// <summary>
        /// Builds the INSERT from every property except those whose name contains "_STRVAL".
        /// </summary>
        public static string ToSQLInsert(T item)
        {
            return SQLInsert(item, "");
        }

        /// <summary>
        /// Produces "INSERT INTO &lt;table&gt; ([A],[B]) VALUES(a,b); SELECT
        /// ISNULL(SCOPE_IDENTITY(),1) AS [SCOPE_IDENTITY]", with each column and value on its own
        /// line. The table name is item.ToString(), which for a T that does not override ToString
        /// is the type's full name.
        /// </summary>
        private static string SQLInsert(T item, string strExludeFields)
        {           
            PropertyInfo[] properties = item.GetType().GetProperties();
            StringBuilder sbCols = new StringBuilder();
            StringBuilder sbVals = new StringBuilder();
            sbCols.AppendLine("INSERT INTO " + item.ToString() + " (");
            sbVals.AppendLine(" VALUES(");
            // Any property whose name contains this text is left out of both the column and the
            // value lists.
            string topPattern = "_STRVAL";
            string separator = "";
            decimal decPointTest = decimal.Parse("1,11");
            foreach (PropertyInfo property in properties)
            {
                if (property.Name.IndexOf(topPattern) >= 0) continue;
                // Trimming the semicolons makes an exclusion string of "" or ";;" count as no
                // exclusions; otherwise a property is skipped when ";Name;" occurs in the list,
                // matched case-sensitively.
                if(!string.IsNullOrEmpty(strExludeFields.Trim(';'))
                    && strExludeFields.IndexOf(";"+property.Name+";")>=0)
                {
                    continue;
                }

                // separator is "" for the first written column and "," after it, so columns and
                // values get matching prefixes.
                sbCols.AppendLine(separator + "[" + property.Name + "]");
                if (property.PropertyType.FullName.Equals(typeof(string).ToString()))
                {
                    // A string property with one of these date column names, compared in upper
                    // case, is written as its own text, or as the current time formatted
                    // "yyyyMMddHHmmss" by DateTimeConvert.GetDate when it is empty.
                    if (property.Name.ToUpper().Equals("CREATE_DATE")
                        || property.Name.ToUpper().Equals("CREATED_DATE")
                        || property.Name.ToUpper().Equals("DATE_CREATE")
                        || property.Name.ToUpper().Equals("DATE_CREATED")
                        || property.Name.ToUpper().Equals("UPDATE_DATE")
                        || property.Name.ToUpper().Equals("UPDATED_DATE")
                        )
                    {
                        // null + "" yields "", so an unset date string takes the current time on
                        // the next line.
                        string strDate = (property.GetValue(item, null) + "" ?? "");

                        if (string.IsNullOrEmpty(strDate)) strDate = QUABETO.ComLib.DateTime.DateTimeConvert.GetDate(DateTime.Now,"yyyyMMddHHmmss");
                        sbVals.AppendLine(separator + "N'" + strDate + "'");
                    }
                    else
                    {
                        // Other strings become N'…' literals with each single quote doubled and
                        // the text trimmed, so O'Brien is written as N'O''Brien'.
                        sbVals.AppendLine(separator + "N'" + (property.GetValue(item, null) + "" ?? "").Replace("'", "''").Trim() + "'");
                    }
                }
                else if (property.PropertyType.FullName.Equals(typeof(decimal).ToString())
                    || property.PropertyType.FullName.Equals(typeof(float).ToString())
                    || property.PropertyType.FullName.Equals(typeof(double).ToString())
                    )
                {
                    // Decimal, float and double values are printed, read back with
                    // NumberUtil.TryParseDecimal and, in a comma-decimal culture, have the comma
                    // turned into a dot: 2.5 prints as "2,5", parses to 2.5, prints "2,5" again
                    // and is written as 2.5.
                    if (decPointTest.ToString().Equals("1,11"))
                        sbVals.AppendLine(separator + NumberUtil.TryParseDecimal(property.GetValue(item, null) + "" ?? "", decimal.Zero).ToString().Replace(",", "."));
                    else
                        sbVals.AppendLine(separator + NumberUtil.TryParseDecimal(property.GetValue(item, null) + "" ?? "", decimal.Zero).ToString());
                }
                else if (property.PropertyType.FullName.Equals(typeof(DateTime).ToString()))
                {
                    // DateTime values are written as a quoted yyyyMMdd string built from year,
                    // two-digit month and two-digit day, so the time of day is dropped.
                    DateTime dateTimeVal = (DateTime)property.GetValue(item, null);
                    sbVals.AppendLine(separator + "'" + dateTimeVal.Year + dateTimeVal.Month.ToString("00") + dateTimeVal.Day.ToString("00") + "'");
                }
                else if (property.PropertyType.FullName.Equals(typeof(bool).ToString()))
                {
                    bool val = (bool)property.GetValue(item, null);
                    // Booleans become the bare digits 1 or 0.
                    sbVals.AppendLine(separator + (val ? "1" : "0"));
                }
                else if (property.Name.IndexOf(topPattern) < 0)
                {
                    // Remaining types, such as int or long, are written unquoted with their
                    // default ToString.
                    sbVals.AppendLine(separator + property.GetValue(item, null));
                }
                separator = ",";
            }
            // Both lists are closed with ')' and joined by a space before the identity query.
            sbCols.AppendLine(")");
          
            sbVals.AppendLine(")");
            // SCOPE_IDENTITY() returns the identity value generated in the same scope, and ISNULL
            // makes the batch return 1 when the insert produced none.
            string getIdentity = "; SELECT ISNULL(SCOPE_IDENTITY(),1) AS [SCOPE_IDENTITY]";
            return sbCols.ToString()+" "+ sbVals.ToString()+getIdentity;
        }

        /// <summary>
        /// Considers every property, with no field list, and appends strCondition unchanged, for
        /// example the output of SQLCondition.
        /// </summary>
        public static string ToSQLUpdate(T item, string strCondition)
        {
            return SQLUpdate(item, "", true,strCondition);
        }
        /// <summary>
        /// Returns "" when no field names are given. With bExclude true the named properties are
        /// left out; with false only they are written. Names are joined as ";A;B;" for delimited,
        /// case-sensitive matching.
        /// </summary>
        public static string ToSQLUpdate(T item,string[] arrFields,bool bExclude, string strCondition)
        {
            if (arrFields == null || arrFields.Length == 0) return "";
            string strFields = ";" + string.Join(";", arrFields) + ";";
           
            return SQLUpdate(item, strFields, bExclude, strCondition);
        }

        /// <summary>
        /// Check whether fields will be update or not base on bExclude
        /// </summary>
        /// <param name="item"></param>
        /// <param name="strFields"></param>
        /// <param name="bExclude"> if true then strFields is exclude fields list, else strFields is a select fields list - update those fields</param>
        /// <param name="strCondition"></param>
        /// <returns></returns>
        private static string SQLUpdate(T item, string strFields, bool bExclude, string strCondition)
        {
            // Each written property becomes "[Name]=value" on its own line after "UPDATE
            // <item.ToString()> SET ", joined by commas, and the result ends with a space and
            // strCondition. Both modes format values alike, except that exclude mode reads numbers
            // with decimal.Parse, which throws on unreadable text, while include mode uses
            // NumberUtil.TryParseDecimal.
            PropertyInfo[] properties = item.GetType().GetProperties();
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("UPDATE " + item.ToString() + " SET ");
            string separator = "";
            string topPattern = "_STRVAL";
            decimal decPointTest = decimal.Parse("1,11");

            foreach (PropertyInfo property in properties)
            {
                // In exclude mode every property is visited except listed ones; names containing
                // _STRVAL are filtered inside the type branches.
                if (bExclude)
                {
                    // An empty strFields excludes nothing, so every property is considered.
                    if(!string.IsNullOrEmpty(strFields)
                        && strFields.IndexOf(";" + property.Name + ";") >= 0)
                    {
                        continue;
                    }

                    if (property.PropertyType.FullName.Equals(typeof(string).ToString())
                        && property.Name.IndexOf(topPattern) < 0)
                    {
                        // String values are quoted as N'…' with single quotes doubled but, unlike
                        // the INSERT builder, are not trimmed.
                        builder.AppendLine(separator + "[" + property.Name + "]=N'" + (property.GetValue(item, null) + "" ?? "").Replace("'", "''") + "'");
                    }
                    else if (property.PropertyType.FullName.Equals(typeof(decimal).ToString())
                    || property.PropertyType.FullName.Equals(typeof(float).ToString())
                    || property.PropertyType.FullName.Equals(typeof(double).ToString())
                    )
                    {
                        // decimal.Parse reads the value's current-culture text, and in a
                        // comma-decimal culture the comma is then swapped for a dot, so 2.5 is
                        // written as [X]=2.5.
                        if (decPointTest.ToString().Equals("1,11"))
                            builder.AppendLine(separator + "[" + property.Name + "]=" + decimal.Parse(property.GetValue(item, null) + "" ?? "").ToString().Replace(",", "."));
                        else
                            builder.AppendLine(separator + "[" + property.Name + "]=" + decimal.Parse(property.GetValue(item, null) + "" ?? "").ToString());
                    }
                    else if (property.PropertyType.FullName.Equals(typeof(DateTime).ToString()))
                    {
                        DateTime dateTimeVal = (DateTime)property.GetValue(item, null);
                        // Date values keep only year, month and day as 'yyyyMMdd'.
                        builder.AppendLine(separator + "[" + property.Name + "]='" + dateTimeVal.Year + dateTimeVal.Month.ToString("00") + dateTimeVal.Day.ToString("00") + "'");
                    }
                    else if (property.PropertyType.FullName.Equals(typeof(bool).ToString()))
                    {
                        bool val = (bool)property.GetValue(item, null);
                        builder.AppendLine(separator + "[" + property.Name + "]=" + (val ? "1" : "0"));
                    }
                    else if (property.Name.IndexOf(topPattern) < 0)
                    {
                        builder.AppendLine(separator + "[" + property.Name + "]=" + property.GetValue(item, null));
                    }

                    // In this mode the separator becomes "," after each property visited.
                    separator = ",";
                }
                else
                {
                    // In include mode a property is written only when ";Name;" appears in the
                    // list, so an empty list yields "UPDATE … SET " with no assignments.
                    if(!string.IsNullOrEmpty(strFields) 
                        && strFields.IndexOf(";"+property.Name+";")>-1)
                    {
                        if (property.PropertyType.FullName.Equals(typeof(string).ToString())
                        && property.Name.IndexOf(topPattern) < 0)
                        {
                            builder.AppendLine(separator + "[" + property.Name + "]=N'" + (property.GetValue(item, null) + "" ?? "").Replace("'", "''") + "'");
                        }
                        else if (property.PropertyType.FullName.Equals(typeof(decimal).ToString())
                        || property.PropertyType.FullName.Equals(typeof(float).ToString())
                        || property.PropertyType.FullName.Equals(typeof(double).ToString())
                        )
                        {
                            // Include mode reads numbers through NumberUtil.TryParseDecimal with
                            // decimal.Zero as its second argument.
                            if (decPointTest.ToString().Equals("1,11"))
                                builder.AppendLine(separator + "[" + property.Name + "]=" + NumberUtil.TryParseDecimal(property.GetValue(item, null) + "" ?? "", decimal.Zero).ToString().Replace(",", "."));
                            else
                                builder.AppendLine(separator + "[" + property.Name + "]=" + NumberUtil.TryParseDecimal(property.GetValue(item, null) + "" ?? "", decimal.Zero).ToString());
                        }
                        else if (property.PropertyType.FullName.Equals(typeof(DateTime).ToString()))
                        {
                            DateTime dateTimeVal = (DateTime)property.GetValue(item, null);
                            builder.AppendLine(separator + "[" + property.Name + "]='" + dateTimeVal.Year + dateTimeVal.Month.ToString("00") + dateTimeVal.Day.ToString("00") + "'");
                        }
                        else if (property.PropertyType.FullName.Equals(typeof(bool).ToString()))
                        {
                            bool val = (bool)property.GetValue(item, null);
                            builder.AppendLine(separator + "[" + property.Name + "]=" + (val ? "1" : "0"));
                        }
                        else if (property.Name.IndexOf(topPattern) < 0)
                        {
                            builder.AppendLine(separator + "[" + property.Name + "]=" + property.GetValue(item, null));
                        }
                        // The comma separator is set only after a listed property has been
                        // written, so unlisted properties add nothing.
                        separator = ",";
                    }
                }
            }

            // The condition follows after a single space, for example " WHERE [ID]=5".
            return builder.ToString() + " " + strCondition;
        }



        /// <summary>
        /// Builds " WHERE " plus "[Name]=value" lines joined by SQLOPERATORS.AND. Null or empty
        /// values are skipped, numbers must be above zero and dates later than DateTime.MinValue,
        /// while every non-empty string and every bool is included, so a false bool adds [Flag]=0.
        /// With nothing included, the result is just the WHERE line.
        /// </summary>
        public static string SQLCondition(T item)
        {

            // A null item gives "", not a WHERE line.
            if (item == null) return "";
            PropertyInfo[] properties = item.GetType().GetProperties();
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(" WHERE ");
            // Empty for the first condition and SQLOPERATORS.AND before each later one.
            string operatorPattern = "";
            foreach (PropertyInfo property in properties)
            {
                // A null property value turns into "" through null + "", which is how unset
                // reference properties are skipped; value types print something and go on to the
                // type checks.
                if (string.IsNullOrEmpty((property.GetValue(item, null) + "") ?? "")) continue;
                 
                switch (property.PropertyType.FullName)
                {
                    // Integers of zero or below count as unset and are left out; the value is read
                    // back from its own ToString before the test.
                    case SystemTypeString.INT32:
                        if (int.Parse((property.GetValue(item, null) + "") ?? "") > 0)
                        {
                            builder.AppendLine(operatorPattern + "[" + property.Name + "]=" + property.GetValue(item, null));
                            operatorPattern = SQLOPERATORS.AND;
                        }
                        break;
                    case SystemTypeString.DOUBLE:
                    case SystemTypeString.FLOAT:
                        // Double and float values of zero or below are left out; the test parses
                        // the value's current-culture text.
                        if (double.Parse((property.GetValue(item, null) + "") ?? "") > 0)
                        {
                            builder.AppendLine(operatorPattern + "[" + property.Name + "]=" + property.GetValue(item, null));
                            operatorPattern = SQLOPERATORS.AND;
                        }
                        break;
                    case SystemTypeString.DECIMAL:
                        if (decimal.Parse((property.GetValue(item, null) + "") ?? "") > decimal.Zero)
                        {
                            builder.AppendLine(operatorPattern + "[" + property.Name + "]=" + property.GetValue(item, null));
                            operatorPattern = SQLOPERATORS.AND;
                        }
                        break;

                    case SystemTypeString.STRING:
                        // Non-empty strings become equality tests on N'…' literals, with single
                        // quotes doubled.
                        builder.AppendLine(operatorPattern + "[" + property.Name + "]=N'" + (property.GetValue(item, null) + "" ?? "").Replace("'", "''") + "'");
                        operatorPattern = SQLOPERATORS.AND;
                        break;
                    case SystemTypeString.BOOL:
                        // A bool value is never empty, so each bool property adds a test: true
                        // gives 1 and false gives 0.
                        builder.AppendLine(operatorPattern + "[" + property.Name + "]=" + ((bool)property.GetValue(item, null) ? "1" : "0"));
                        operatorPattern = SQLOPERATORS.AND;
                        break;
                    case SystemTypeString.DATETIME:
                        DateTime dateTimeVal = (DateTime)property.GetValue(item, null);
                        // DateTime.MinValue, the default for an unset DateTime, counts as unset;
                        // other dates are compared as 'yyyyMMdd' text from
                        // DateTimeConvert.GetDate.
                        if (dateTimeVal > DateTime.MinValue)
                        {
                            builder.AppendLine(operatorPattern + "[" + property.Name + "]='" + QUABETO.ComLib.DateTime.DateTimeConvert.GetDate(dateTimeVal, "yyyyMMdd") + "'");
                            operatorPattern = SQLOPERATORS.AND;
                        }
                        break;
                    default:
                        // Other types, such as long or enum values, are written with their default
                        // ToString and no quotes.
                        builder.AppendLine(operatorPattern + "[" + property.Name + "]=" + property.GetValue(item, null));
                        operatorPattern = SQLOPERATORS.AND;
                        break;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Whitelist for the joining operator; AllowedWord falls back to SQLOPERATORS.AND when
        /// anything else is supplied.
        /// </summary>
        private static readonly string[] m_arrOperators = { SQLOPERATORS.AND, SQLOPERATORS.OR };
        /// <summary>
        /// Whitelist of comparison words that may replace {SEARCH_TYPE}; anything else falls back
        /// to SQLSEARCHTYPES.EQUAL.
        /// </summary>
        private static readonly string[] m_arrSearchTypes = { SQLSEARCHTYPES.EQUAL, SQLSEARCHTYPES.LIKE, SQLSEARCHTYPES.MORE_THAN, SQLSEARCHTYPES.MORE_THAN_EQUAL
                                                            , SQLSEARCHTYPES.LESS_THAN, SQLSEARCHTYPES.LESS_THAN_EQUAL, SQLSEARCHTYPES.NOT };

        /// <summary>
        /// The search word when it is one of the allowed words, else the default word
        /// </summary>
        private static string AllowedWord(string word, string defaultWord, params string[] allowedWords)
        {
            // Both sides are trimmed and compared ignoring case, so " like " matches an allowed
            // LIKE; a null word is compared as "", and with no allowed words the default comes
            // back.
            foreach (string allowed in allowedWords)
            {
                // The caller's word is returned as given, spaces and case included, not the
                // allowed entry it matched.
                if (allowed.Trim().Equals((word ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                    return word;
            }
            return defaultWord;
        }

        /// <summary>
        /// The sort fields when they are column names, each with ASC or DESC or not, else ""
        /// </summary>
        private static string SortFields(string fields)
        {
            // One field is a word name or a bracketed name of word characters and spaces,
            // optionally dotted as in T.NAME or [dbo].[My Col], optionally followed by ASC or
            // DESC. The whole string must be a comma list of such fields, ignoring case: "T.NAME
            // DESC, [Unit Price]" comes back unchanged, while "NAME; x", "" and null give "".
            string field = @"(\w+|\[[\w ]+\])(\.(\w+|\[[\w ]+\]))*(\s+(ASC|DESC))?";
            return System.Text.RegularExpressions.Regex.IsMatch(fields ?? "", @"^\s*" + field + @"(\s*,\s*" + field + @")*\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase) ? fields : "";
        }

        /// <summary>
        /// Search query base on fields is Contant special key word lick: FROM, TO, FR etc
        /// </summary>
        private static Operators GetOperators(Operators opt, string proName, string proVal, ref bool bBreak)
        {
            // Looks for an Operators property with exactly the search property's name, sets it to
            // the value and raises bBreak so the caller stops handling that property. The same
            // object is returned either way.
            foreach (var pro in opt.GetType().GetProperties())
            {
                if (pro.Name.Equals(proName))
                {
                    // The value is assigned as a string, so the matching Operators property must
                    // accept a string.
                    pro.SetValue(opt, proVal, null);
                    bBreak = true;
                    return opt;
                }
            }
            return opt;
        }
        /// <summary>
        /// Create query for search function with field from..to and between two field (FR0,TO0,BW0,BW1,BW2)
        /// </summary>
        private static List<From2> GetF2_BW_TEL
            (List<From2> lstF2_BW_TEL, PropertyInfo propInfo, T item, string subFix, string sqlString)
        {
            // The field name is everything before the last occurrence of the suffix, so PRICE_FR0
            // with suffix _FR0 gives PRICE. The suffix must be present; the callers check that
            // LastIndexOf is above zero before calling.
            string fieldName = propInfo.Name.Substring(0, propInfo.Name.LastIndexOf(subFix));
            int nMatched = 0;
            foreach (From2 f2 in lstF2_BW_TEL)
            {
                // A further suffix for a field already listed fills its own {suffix_VAL}
                // placeholder in that entry instead of adding one: after PRICE_FR0 creates the
                // BETWEEN entry, PRICE_TO0 fills {_TO0_VAL} and COUNT becomes 2. Only the first
                // entry with that field name is updated.
                if (f2.FIELDNAME.Equals(fieldName))
                {
                    f2.SQLSTRING = f2.SQLSTRING.Replace("{" + subFix + "_VAL}", ((propInfo.GetValue(item, null) + "") ?? "").Replace("'", "''"));
                    // COUNT tracks how many parts of a multi-part condition have been filled; the
                    // range step later writes only entries with two or more.
                    f2.COUNT++;
                    nMatched++;
                    break;
                }
            }

            // No entry exists for this field yet, so one or more new entries are built according
            // to the suffix.
            if (nMatched == 0)
            {
                From2 f2 = new From2();
                f2.FIELDNAME = fieldName;

                if (subFix.Equals("_OR_SEARCH") || subFix.Equals("_AND_SEARCH"))
                {
                    string strVal = (propInfo.GetValue(item, null) + "" ?? "").Trim().Replace("'", "''");
                    // The value is split on single spaces, so two spaces in a row produce an empty
                    // word.
                    string[] arrKey = strVal.Split(' ');
                    string orGlobal = ",";
                    // Full-text mode applies when the search_fulltext setting is 1 and the value
                    // has several words. The statement so far lives in element 0 and is reused,
                    // and the slot filled follows the list count: for the first field the list is
                    // empty, so "[{FIELD_NAME_0},]" becomes "[TITLE],"; the next field fills
                    // "[{FIELD_NAME_1},]".
                    if (QUABETO.ComLib.Config.ConfigReader.ReadInt("search_fulltext", 0) == 1 && arrKey.Length > 1)
                    {
                        if (lstF2_BW_TEL.Count > 0)
                            sqlString = lstF2_BW_TEL[0].SQLSTRING;

                        // With three entries already listed, the comma is dropped from the slot
                        // pattern searched for.
                        if (lstF2_BW_TEL.Count == 3)
                            orGlobal = "";

                        f2 = new From2();
                        f2.FIELDNAME = fieldName;
                        // The value placeholder is filled with percent signs removed; once filled
                        // it stays in the reused statement.
                        f2.SQLSTRING = sqlString.Replace("[{FIELD_NAME_" + lstF2_BW_TEL.Count + "}" + orGlobal + "]", "[" + f2.FIELDNAME + "]" + orGlobal).Replace("{" + subFix + "_VAL}", strVal.Replace("%", ""));
                        f2.COUNT++;
                        lstF2_BW_TEL.Add(f2);
                        // Element 0 is overwritten with the newest statement, so it carries every
                        // filled slot into the final full-text step.
                        lstF2_BW_TEL[0].SQLSTRING = f2.SQLSTRING;
                    }
                    else
                    {
                        //SQLString that included keyword
                        string strKeyTemp = "";

                        // Otherwise the words are expanded into several LIKE-style entries for the
                        // same field, later joined with OR or AND.
                        if (arrKey.Length > 0)
                        {
                            // Leading runs of words come first, dropping one word from the end
                            // each pass and stopping once two or fewer remain: "a b c d" gives "a
                            // b c d", "a b c" and "a b"; one or two words give just the whole
                            // value.
                            for (int i = 0; i < arrKey.Length; i++)
                            {
                                string[] arrKey2 = new string[arrKey.Length];
                                arrKey.CopyTo(arrKey2, 0);
                                // Array.Resize shortens the copy by i elements, keeping the first
                                // words.
                                Array.Resize(ref arrKey2, arrKey2.Length - i);
                                // Join rebuilds the phrase from the words kept.
                                strKeyTemp = string.Join(" ", arrKey2);
                                f2 = new From2();
                                f2.FIELDNAME = fieldName;
                                f2.SQLSTRING = sqlString.Replace("{FIELD_NAME}", f2.FIELDNAME).Replace("{" + subFix + "_VAL}", strKeyTemp);
                                f2.COUNT++;
                                lstF2_BW_TEL.Add(f2);
                                if (arrKey2.Length <= 2)
                                    break;
                            }

                            if (arrKey.Length > 1)
                            {
                                string[] arrKey2 = new string[arrKey.Length];
                                arrKey.CopyTo(arrKey2, 0);
                                // Then words are blanked from the front, one more each pass, for
                                // length minus two passes, so "a b c d" also gives "b c d" and "c
                                // d".
                                for (long j = 0; j < arrKey.Length - 2; j++)
                                {
                                    arrKey2[j] = "";
                                    // Trim removes the leading spaces left where blanked words
                                    // were joined.
                                    strKeyTemp = string.Join(" ", arrKey2).Trim();
                                    f2 = new From2();
                                    f2.FIELDNAME = fieldName;
                                    f2.SQLSTRING = sqlString.Replace("{FIELD_NAME}", f2.FIELDNAME).Replace("{" + subFix + "_VAL}", strKeyTemp);
                                    f2.COUNT++;
                                    lstF2_BW_TEL.Add(f2);
                                }

                                // For a two-word value, when the search_by_word setting is 1, each
                                // word is also added alone wrapped in %: "red car" adds "%red%"
                                // and "%car%" besides "red car".
                                if (arrKey.Length < 3 && QUABETO.ComLib.Config.ConfigReader.ReadInt("search_by_word", 0) == 1)
                                {
                                    foreach (string key in arrKey)
                                    {
                                        if (!string.IsNullOrEmpty(key))
                                        {
                                            f2 = new From2();
                                            f2.FIELDNAME = fieldName;
                                            f2.SQLSTRING = sqlString.Replace("{FIELD_NAME}", f2.FIELDNAME).Replace("{" + subFix + "_VAL}", "%" + key + "%");
                                            f2.COUNT++;
                                            lstF2_BW_TEL.Add(f2);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (subFix.Equals("_FR0") || subFix.Equals("_TO0")
                    || subFix.Equals("_LESS") || subFix.Equals("_LESS_EQUAL")
                    || subFix.Equals("_MORE") || subFix.Equals("_MORE_EQUAL")
                    || subFix.Equals("_OR") || subFix.Equals("_AND")
                    )
                {
                    // Single-value comparisons fill both the field name and the value, with single
                    // quotes doubled; an _FR0 or _TO0 entry keeps the other bound's placeholder
                    // until the matching suffix arrives.
                    f2.SQLSTRING = sqlString.Replace("{FIELD_NAME}", f2.FIELDNAME).Replace("{" + subFix + "_VAL}", ((propInfo.GetValue(item, null) + "") ?? "").Replace("'", "''"));
                    f2.COUNT++;
                    lstF2_BW_TEL.Add(f2);
                }
                else if (subFix.Equals("_IS_EMPTY") || subFix.Equals("_NOT_EMPTY")
                    || subFix.Equals("_IS_NULL") || subFix.Equals("_NOT_NULL")
                    || subFix.Equals("_IS_NULL_OR_EMPTY") || subFix.Equals("_NOT_NULL_OR_EMPTY")
                    )
                {
                    // These tests need only the field name; the property just has to be non-empty
                    // for the condition to be added.
                    f2.SQLSTRING = sqlString.Replace("{FIELD_NAME}", f2.FIELDNAME);
                    f2.COUNT++;
                    lstF2_BW_TEL.Add(f2);
                }
                else if (subFix.Equals("_IN") || subFix.Equals("_NOT") || subFix.Equals("_NOT_IN"))
                {
                    string val = ((propInfo.GetValue(item, null) + "") ?? "").Replace("'", "''");
                    // For _IN and _NOT_IN a comma list is quoted item by item: "a,b" becomes
                    // 'a','b', and spaces are kept, so "a, b" gives 'a',' b'. _NOT quotes the
                    // whole value once, and an empty value leaves the parentheses empty.
                    if (!string.IsNullOrEmpty(val))
                    {
                        if (subFix.Equals("_IN") || subFix.Equals("_NOT_IN"))
                            val = "'" + val.Replace(",", "','") + "'";
                        else
                            val = "'" + val + "'";
                    }
                    f2.SQLSTRING = sqlString.Replace("{FIELD_NAME}", f2.FIELDNAME).Replace("{" + subFix + "_VAL}", val);
                    f2.COUNT++;
                    lstF2_BW_TEL.Add(f2);
                }
                else if (subFix.Equals("_MULTI_OR"))
                {
                    // The value is split on SQLMULTIORDELIMITED.VALUE and each non-empty piece
                    // becomes its own entry under one field name; SQLSearchCondition later joins a
                    // field's entries with OR inside one pair of parentheses.
                    string strVal = (propInfo.GetValue(item, null) + "" ?? "").Trim().Replace("'", "''");
                    if (!string.IsNullOrEmpty(strVal))
                    {
                        // StringSplitOptions.None keeps empty pieces, which the check below skips.
                        string[] arrVal = strVal.Split(new string[] { SQLMULTIORDELIMITED.VALUE }, StringSplitOptions.None);
                        foreach (string val in arrVal)
                        {
                            if (!string.IsNullOrEmpty(val))
                            {
                                f2 = new From2();
                                f2.FIELDNAME = fieldName;
                                f2.SQLSTRING = sqlString.Replace("{FIELD_NAME}", f2.FIELDNAME).Replace("{" + subFix + "_VAL}", val);
                                f2.COUNT++;
                                lstF2_BW_TEL.Add(f2);
                            }
                        }
                    }
                }
                else
                {
                    // Remaining suffixes, such as the _BW, _TEL, _OR0 and _ORF0 parts, fill only
                    // their value placeholder; their templates take column names from other
                    // values, so {FIELD_NAME} is not replaced.
                    f2.SQLSTRING = sqlString.Replace("{" + subFix + "_VAL}", ((propInfo.GetValue(item, null) + "") ?? "").Replace("'", "''"));
                    f2.COUNT++;
                    lstF2_BW_TEL.Add(f2);
                }
            }
            return lstF2_BW_TEL;
        }
        /// <summary>
        /// Builds a WHERE clause, plus an optional ORDER BY, from a search model's non-empty
        /// properties. Names ending in a known suffix are routed into From2 lists through
        /// GetF2_BW_TEL, names matching an Operators property set options, and other values become
        /// "[Name]{SEARCH_TYPE} value" joined by {OPERTATOR}. After the loop the lists are appended
        /// in a fixed order, a full-text join goes in front, and placeholders are replaced with
        /// whitelisted words.
        /// </summary>
        public static string SQLSearchCondition(T item)
        {
            if (item == null) return "";
            PropertyInfo[] properties = item.GetType().GetProperties();
            StringBuilder builder = new StringBuilder();
            // Holds the ORDER_BY, ORDER_TYPE, OPERATOR, SEARCH_TYPE and SEARCH_TYPE0 values read
            // at the end; GetOperators fills them from properties of the same names.
            Operators operators = new Operators();
            builder.AppendLine(" WHERE ");
            string[] arrSearchSuffixes = new string[] { "_OR_SEARCH", "_AND_SEARCH" };
            // {OR_SEARCH} and {AND_SEARCH} mark where the connective between keyword clauses goes;
            // they are emptied for the first clause and become OR or AND for later ones.
            string[] arrSearchSql = new string[]{" {OR_SEARCH} ([{FIELD_NAME}] {SEARCH_TYPE} N'{_OR_SEARCH_VAL}') "
                                        ," {AND_SEARCH} ([{FIELD_NAME}] {SEARCH_TYPE} N'{_AND_SEARCH_VAL}') "};
            // Full-text templates with three field slots; GetF2_BW_TEL fills slots, and unused
            // ones are stripped before the join goes to the front of the result.
            string[] arrFreeTextSQLStr = new string[]{" INNER JOIN FREETEXTTABLE({TABLE_NAME},( [{FIELD_NAME_0},] [{FIELD_NAME_1},] [{FIELD_NAME_2}]), N'{_OR_SEARCH_VAL}') FT ON T.ID = FT.[Key] "
                                        ," INNER JOIN FREETEXTTABLE({TABLE_NAME}, ( [{FIELD_NAME_0},] [{FIELD_NAME_1},] [{FIELD_NAME_2}]) , N'{_AND_SEARCH_VAL}') FT ON T.ID = FT.[Key] "};

            string[] arrOrAndSuffixes = new string[] { "_OR", "_AND" };
            string[] arrOrAndSql = new string[]{" {OR_SEARCH} ([{FIELD_NAME}] {SEARCH_TYPE} N'{_OR_VAL}') "
                                        ," {AND_SEARCH} ([{FIELD_NAME}] {SEARCH_TYPE} N'{_AND_VAL}') "};

            // This array and arrCompareSql are parallel. _NOT_IN must be tried before _IN, because
            // a name such as CODE_NOT_IN also ends with _IN and would otherwise get the IN
            // template.
            string[] arrCompareSuffixes = new string[] { "_LESS_EQUAL", "_LESS", "_MORE_EQUAL", "_MORE", "_NOT_IN", "_IN", "_NOT" };
            string[] arrCompareSql = new string[] {" ([{FIELD_NAME}] <= N'{_LESS_EQUAL_VAL}') "
                                        ," ([{FIELD_NAME}] < N'{_LESS_VAL}') "
                                        ," ([{FIELD_NAME}] >= N'{_MORE_EQUAL_VAL}') "
                                        ," ([{FIELD_NAME}] > N'{_MORE_VAL}') "
                                        ," ([{FIELD_NAME}] NOT IN ({_NOT_IN_VAL})) "
                                        ," ([{FIELD_NAME}] IN ({_IN_VAL})) "
            ," ([{FIELD_NAME}] != ({_NOT_VAL})) "
        };

            // The empty first entry is skipped by the loop and shifts the indexes so that j / 3
            // picks the template: _FR0 and _TO0 give 0, the _BW parts 1, the _TEL parts 2, _OR0
            // and _OR1 3, and _ORF0 and _ORT0 4.
            string[] arrRangeSuffixes = new string[]{ "","_FR0", "_TO0", "_BW0", "_BW1", "_BW2"
                                           ,"_TEL0","_TEL1","_TEL2"
                                           ,"_OR0","_OR1"
                                            ,"_ORF0","_ORT0"};

            // Each range template needs values from two or more properties, which is why only
            // entries with COUNT of at least 2 are written.
            string[] arrRangeSql = new string[]{" ([{FIELD_NAME}] BETWEEN '{_FR0_VAL}' AND '{_TO0_VAL}') "
                                            ," ('{_BW0_VAL}' BETWEEN {_BW1_VAL} AND {_BW2_VAL}) "
                                            ," ({_TEL1_VAL} {SEARCH_TYPE} '{SEARCH_TYPE_0}{_TEL0_VAL}{SEARCH_TYPE_0}' OR {_TEL2_VAL} {SEARCH_TYPE} '{SEARCH_TYPE_0}{_TEL0_VAL}{SEARCH_TYPE_0}') "
                                            ," (({_OR0_VAL} BETWEEN '{_ORF0_VAL}' AND '{_ORT0_VAL}') OR ({_OR1_VAL} BETWEEN '{_ORF0_VAL}' AND '{_ORT0_VAL}')) "
                                        ," (({_OR0_VAL} BETWEEN '{_ORF0_VAL}' AND '{_ORT0_VAL}') OR ({_OR1_VAL} BETWEEN '{_ORF0_VAL}' AND '{_ORT0_VAL}')) "};

            // Parallel to arrEmptySql; these tests take no value, so any non-empty property value
            // switches them on.
            string[] arrEmptySuffixes = new string[]{"_IS_EMPTY", "_NOT_EMPTY", "_IS_NULL", "_NOT_NULL", "_IS_NULL_OR_EMPTY", "_NOT_NULL_OR_EMPTY"};
            string[] arrEmptySql = new string[]{ " ([{FIELD_NAME}] = '') "
                                                   , " ([{FIELD_NAME}] != '') "
                                             , " ([{FIELD_NAME}] IS NULL) "
                                             , " ([{FIELD_NAME}] IS NOT NULL) "
                                             , " ([{FIELD_NAME}] IS NULL OR [{FIELD_NAME}] = '') "
                                             , " ([{FIELD_NAME}] IS NOT NULL AND [{FIELD_NAME}] != '') "
        };

            string[] arrMultiOrSuffixes = new string[] { "_MULTI_OR" };
            string[] arrMultiOrSql = new string[]{" ([{FIELD_NAME}] {SEARCH_TYPE} N'{_MULTI_OR_VAL}') "
        };

            string operatorTemp = "";
            // Language filter that also matches rows marked 'all'.
            string langSql = " ([LANGUAGE]='{0}' OR [LANGUAGE]='all') ";
            //Condition for find key word include key word exact this key
            List<From2> lstOrF2 = new List<From2>();
            // Full-text entries, with element 0 holding the statement built so far; the list above
            // it takes the word-run keyword entries.
            List<From2> lstOrFtF2 = new List<From2>();
            // Comparison entries, each appended separately after {OPERTATOR}.
            List<From2> lstAndF2 = new List<From2>();
            // _MULTI_OR entries, grouped per field in ORed parentheses.
            List<From2> lstMultiOrFieldF2 = new List<From2>();
            //Condition for search that not every include key before it or after it
            List<From2> lstOrAnd = new List<From2>();
            // Multi-part ranges keyed by field name.
            List<From2> lstRange = new List<From2>();
            // Null and empty tests.
            List<From2> lstEmpty = new List<From2>();

            // Reset for each property and set once an Operators property or a suffix handler has
            // taken it.
            bool alreadyAdded = false;
            // Follows the last keyword-search property: a LIKE-style keyword search sets it to
            // false, which drops the ORDER BY at the end.
            bool preferenceOrTable = true;
            int nSuffixEnd = 0;
            int idxOfF = -1;
            // Comma-decimal culture test, as in the row mapping.
            decimal decPointTest = decimal.Parse("1,11");

            for (int i = 0; i < properties.Length; i++)
            {
                alreadyAdded = false;
                // Null values and empty strings are skipped; value-type properties print something
                // and go on.
                if (string.IsNullOrEmpty((properties[i].GetValue(item, null) + "") ?? "")) continue;

                switch (properties[i].PropertyType.FullName)
                {
                    case SystemTypeString.STRING:
                        // Names that exist on Operators, such as ORDER_BY or SEARCH_TYPE, only set
                        // those options and add nothing to the WHERE clause.
                        operators = GetOperators(operators, properties[i].Name, (properties[i].GetValue(item, null) + "") ?? "", ref alreadyAdded);
                        if (alreadyAdded) continue;

                        #region Month Implement - OR - AND
                        for (int j = 0; j < arrSearchSuffixes.Length; j++)
                        {
                            nSuffixEnd = 0;
                            idxOfF = -1;
                            // LastIndexOf finds the suffix's final occurrence, so the test below
                            // looks at the end of the name.
                            idxOfF = properties[i].Name.LastIndexOf(arrSearchSuffixes[j]);

                            // nSuffixEnd equals the name length only when the suffix ends the
                            // name: in TITLE_OR_SEARCH it starts at 5, and 5 + 10 = 15 is the
                            // name's length. idxOfF > 0 also requires at least one character
                            // before the suffix.
                            nSuffixEnd = arrSearchSuffixes[j].Length + (idxOfF > 0 ? idxOfF : 0);

                            if (idxOfF > 0
                                && properties[i].Name.Length == nSuffixEnd
                                )
                            {
                                // Percent signs are removed only for the word count that chooses
                                // full text; GetF2_BW_TEL reads the value again itself.
                                string searchKeyTemp = ((properties[i].GetValue(item, null) + "") ?? "").Replace("%", "").Trim();
                                // Full text is used per property when the setting is on and the
                                // value has more than one word; otherwise word-run LIKE entries
                                // are built.
                                if (QUABETO.ComLib.Config.ConfigReader.ReadInt("search_fulltext", 0) == 1 && searchKeyTemp.Split(' ').Length > 1)
                                {
                                    preferenceOrTable = true;
                                    lstOrFtF2 = GetF2_BW_TEL(lstOrFtF2, properties[i], item, arrSearchSuffixes[j], arrFreeTextSQLStr[j]);
                                }
                                else
                                {
                                    preferenceOrTable = false;
                                    lstOrF2 = GetF2_BW_TEL(lstOrF2, properties[i], item, arrSearchSuffixes[j], arrSearchSql[j]);
                                }
                                alreadyAdded = true;
                                break;
                            }
                        }
                        if (alreadyAdded) continue;
                        #endregion

                        #region Month Implement - OR - AND  with mutli words for search each other without relation

                        // _MULTI_OR is checked before the plain _OR loop, because a name like
                        // COLOR_MULTI_OR also ends with _OR and would otherwise be taken as a
                        // plain OR search.
                        for (int j = 0; j < arrMultiOrSuffixes.Length; j++)
                        {
                            idxOfF = properties[i].Name.LastIndexOf(arrMultiOrSuffixes[j]);
                            nSuffixEnd = arrMultiOrSuffixes[j].Length + (idxOfF > 0 ? idxOfF : 0);
                            if (idxOfF > 0
                               && properties[i].Name.Length == nSuffixEnd
                               )
                            {
                                lstMultiOrFieldF2 = GetF2_BW_TEL(lstMultiOrFieldF2, properties[i], item, arrMultiOrSuffixes[j], arrMultiOrSql[j]);
                                alreadyAdded = true;
                                break;
                            }
                        }

                        if (alreadyAdded) continue;

                        for (int j = 0; j < arrSearchSuffixes.Length; j++)
                        {
                            // Both suffix arrays have two entries, so the loop bound fits
                            // arrOrAndSuffixes.
                            idxOfF = properties[i].Name.LastIndexOf(arrOrAndSuffixes[j]);
                            nSuffixEnd = arrOrAndSuffixes[j].Length + (idxOfF > 0 ? idxOfF : 0);
                            if (idxOfF > 0
                               && properties[i].Name.Length == nSuffixEnd
                               )
                            {
                                lstOrAnd = GetF2_BW_TEL(lstOrAnd, properties[i], item, arrOrAndSuffixes[j], arrOrAndSql[j]);
                                alreadyAdded = true;
                                break;
                            }
                        }
                        if (alreadyAdded) continue;
                        #endregion

                        #region Month Implement loop some fields for check >,<,>=,<=,IN,NOT IN,!=
                        // No continue follows this loop directly, but alreadyAdded stays true and
                        // the check after the empty-test loop skips the property.
                        for (int j = 0; j < arrCompareSuffixes.Length; j++)
                        {
                            idxOfF = properties[i].Name.LastIndexOf(arrCompareSuffixes[j]);

                            nSuffixEnd = arrCompareSuffixes[j].Length + (idxOfF > 0 ? idxOfF : 0);

                            if (idxOfF > 0
                                && properties[i].Name.Length == nSuffixEnd
                                )
                            {
                                lstAndF2 = GetF2_BW_TEL(lstAndF2, properties[i], item, arrCompareSuffixes[j], arrCompareSql[j]);
                                alreadyAdded = true;
                                break;
                            }
                        }
                        #endregion

                        #region Month Implement loop some fields for check some values, like from,to, between
                        for (int j = 0; j < arrEmptySuffixes.Length; j++)
                        {
                            idxOfF = properties[i].Name.LastIndexOf(arrEmptySuffixes[j]);

                            nSuffixEnd = arrEmptySuffixes[j].Length + (idxOfF > 0 ? idxOfF : 0);

                            if (idxOfF > 0
                                && properties[i].Name.Length == nSuffixEnd
                                )
                            {
                                lstEmpty = GetF2_BW_TEL(lstEmpty, properties[i], item, arrEmptySuffixes[j], arrEmptySql[j]);
                                alreadyAdded = true;
                                break;
                            }
                        }
                        // This check also ends the handling of properties matched by the
                        // comparison loop.
                        if (alreadyAdded) continue;

                        for (int j = 1; j < arrRangeSuffixes.Length; j++)
                        {
                            idxOfF = properties[i].Name.LastIndexOf(arrRangeSuffixes[j]);

                            nSuffixEnd = arrRangeSuffixes[j].Length + (idxOfF > 0 ? idxOfF : 0);

                            if (idxOfF > 0
                                && properties[i].Name.Length == nSuffixEnd
                                )
                            {
                                // Example: QTY_BW1 is found at j = 4, and 4 / 3 = 1 selects the BW
                                // template.
                                lstRange = GetF2_BW_TEL(lstRange, properties[i], item, arrRangeSuffixes[j], arrRangeSql[j / 3]);
                                alreadyAdded = true;
                                break;
                            }
                        }

                        if (alreadyAdded) continue;
                        #endregion

                        //init default condition search
                        #region Month search SQL generator
                        //language
                        if (properties[i].Name.Equals("LANGUAGE"))
                        {
                            // Append rather than AppendLine keeps the next condition on the same
                            // line.
                            builder.Append(operatorTemp + string.Format(langSql, (properties[i].GetValue(item, null) + "").Replace("'", "''")));
                            operatorTemp = "{OPERTATOR}";
                            continue;
                        }
                        // Names containing NAME or ITEM_CODE get {SEARCH_TYPE_0} around the value;
                        // with SEARCH_TYPE LIKE and SEARCH_TYPE0 "%" this reads [CUST_NAME] LIKE
                        // N'%abc%'.
                        if (properties[i].Name.IndexOf("NAME") > -1 || properties[i].Name.IndexOf("ITEM_CODE") > -1)
                        {
                            builder.AppendLine(operatorTemp + "[" + properties[i].Name + "] {SEARCH_TYPE} N'{SEARCH_TYPE_0}" + (properties[i].GetValue(item, null) + "" ?? "").Replace("'", "''") + "{SEARCH_TYPE_0}'");
                        }
                        else
                        {
                            builder.AppendLine(operatorTemp + "[" + properties[i].Name + "]{SEARCH_TYPE} N'" + (properties[i].GetValue(item, null) + "" ?? "").Replace("'", "''") + "'");
                        }
                        // From the second condition on, each line is prefixed with {OPERTATOR},
                        // replaced at the end by the chosen operator.
                        operatorTemp = "{OPERTATOR}";
                        #endregion

                        break;
                    case SystemTypeString.INT32:
                    case SystemTypeString.INT64:
                    case SystemTypeString.FLOAT:
                    case SystemTypeString.DOUBLE:
                    case SystemTypeString.DECIMAL:
                        try
                        {
                            // Numbers above -1 are used, so 0 is searched for while -1 and below
                            // are left out. In a comma-decimal culture the value is read as
                            // decimal and its comma turned into a dot; elsewhere its default
                            // ToString is written. Exceptions are swallowed and the property is
                            // skipped.
                            if (NumberUtil.TryParseDecimal((properties[i].GetValue(item, null) + "") ?? "", decimal.Zero) > decimal.MinusOne)
                            {
                                if(decPointTest.ToString().Equals("1,11"))
                                    builder.AppendLine(operatorTemp + "[" + properties[i].Name + "]{SEARCH_TYPE} " + NumberUtil.TryParseDecimal((properties[i].GetValue(item, null) + "") ?? "", decimal.Zero).ToString().Replace(",","."));
                                else
                                    builder.AppendLine(operatorTemp + "[" + properties[i].Name + "]{SEARCH_TYPE} " + (properties[i].GetValue(item, null) + ""));
                                operatorTemp = "{OPERTATOR}";
                            }
                        }
                        catch { }
                        break;
                    case SystemTypeString.DATETIME:
                        try
                        {
                            DateTime dateTimeVal = (DateTime)properties[i].GetValue(item, null);
                            // Dates equal to DateTime.MinValue count as unset; others are compared
                            // as 'yyyyMMdd'.
                            if (dateTimeVal > DateTime.MinValue)
                            {
                                builder.AppendLine(operatorTemp + "[" + properties[i].Name + "]{SEARCH_TYPE} '" + dateTimeVal.Year + dateTimeVal.Month.ToString("00") + dateTimeVal.Day.ToString("00") + "'");

                                operatorTemp = "{OPERTATOR}";
                            }
                        }
                        catch { }
                        break;
                    default:
                        #region Implement Free Finance
                        // DEBT and WARNINGQTY act as flags: when their value prints as true they
                        // add a fixed expression over the QUANTITY, LAT_PRICE, PAY_VALUE or
                        // QUANTITY_MIN columns instead of comparing the property itself.
                        if (properties[i].Name.Equals("DEBT"))
                        {
                            if (properties[i].GetValue(item, null).ToString().ToUpper().Equals("TRUE"))
                            {
                                builder.AppendLine(operatorTemp + " ((QUANTITY*LAT_PRICE)-PAY_VALUE>0)");
                            }
                        }
                        else if (properties[i].Name.Equals("WARNINGQTY"))
                        {
                            if (properties[i].GetValue(item, null).ToString().ToUpper().Equals("TRUE"))
                            {
                                builder.AppendLine(operatorTemp + " QUANTITY <= QUANTITY_MIN");
                            }
                        }
                        else
                        #endregion
                        {
                            // Any other type is written unquoted with its default ToString.
                            builder.AppendLine(operatorTemp + "[" + properties[i].Name + "]{SEARCH_TYPE} " + properties[i].GetValue(item, null));
                        }
                        operatorTemp = "{OPERTATOR}";
                        break;
                }
            }
            // " WHERE " plus a two-character line break is 9 characters, so a shorter buffer means
            // no condition was added; the prefix is cleared so the first list fragment does not
            // start with an operator.
            if (builder.Length < 10)
            {
                operatorTemp = "";
            }
            #region Implement month search with some fields have opertor between
            // Comparison fragments are appended one by one, each after {OPERTATOR} once something
            // precedes it.
            if (lstAndF2 != null && lstAndF2.Count > 0)
            {
                foreach (From2 f2 in lstAndF2)
                {
                    builder.Append(operatorTemp + f2.SQLSTRING);
                    operatorTemp = "{OPERTATOR}";
                }
            }

            if (lstEmpty != null && lstEmpty.Count > 0)
            {
                foreach (From2 f2 in lstEmpty)
                {
                    // Empty and null tests follow the comparisons with the same prefix rule.
                    builder.Append(operatorTemp + f2.SQLSTRING);
                    operatorTemp = "{OPERTATOR}";
                }
            }

            if (lstRange != null && lstRange.Count > 0)
            {
                foreach (From2 f2 in lstRange)
                {
                    // A range entry is written only after two or more of its parts were filled, so
                    // a lone PRICE_FR0 without PRICE_TO0 adds nothing.
                    if (f2.COUNT > 1)
                    {
                        builder.Append(operatorTemp + f2.SQLSTRING);
                        operatorTemp = "{OPERTATOR}";
                    }
                }
            }
            #endregion

            #region Implement month search that allow not contail exactly search (inlude two with or without or between)
            if (lstMultiOrFieldF2 != null && lstMultiOrFieldF2.Count > 0)
            {
                string orGlobal = "";
                string orTemp = "";
                // Grouping starts with the first entry's field name.
                string fieldNameTemp = lstMultiOrFieldF2[0].FIELDNAME;
                foreach (From2 f2 in lstMultiOrFieldF2)
                {
                    // One field's entries arrive together; when the name changes, the collected
                    // ORs are closed in parentheses and written. Values v1 and v2 for COLOR give "
                    // ( ([COLOR] {SEARCH_TYPE} N'v1')  OR  ([COLOR] {SEARCH_TYPE} N'v2') ) ".
                    if (!f2.FIELDNAME.Equals(fieldNameTemp)
                        && !string.IsNullOrEmpty(orTemp))
                    {
                        builder.Append(operatorTemp + " ( " + orTemp + " ) ");
                        operatorTemp = "{OPERTATOR}";
                        orTemp = "";
                        orGlobal = "";
                    }
                    // Within a group each later entry is preceded by " OR ".
                    orTemp = orTemp + orGlobal + f2.SQLSTRING;
                    orGlobal = " OR ";
                    fieldNameTemp = f2.FIELDNAME;
                }

                // Writes the last field's group, which the loop leaves pending.
                if (!string.IsNullOrEmpty(orTemp))
                {
                    builder.Append(operatorTemp + " ( " + orTemp + " ) ");
                    operatorTemp = "{OPERTATOR}";
                }
            }
            #endregion

            #region Implement month search include exactlly keyword
            // Plain _OR and _AND keyword entries, gathered into one parenthesized group.
            if (lstOrAnd != null && lstOrAnd.Count > 0)
            {
                string or = "";
                string and = "";
                string clauses = "";
                string strTemp = "";

                foreach (From2 f2 in lstOrAnd)
                {
                    // The first clause gets empty connectives and later ones OR or AND, depending
                    // on which placeholder their template holds.
                    clauses += f2.SQLSTRING.Replace("{OR_SEARCH}", or).Replace("{AND_SEARCH}", and);
                    or = " OR ";
                    and = " AND ";
                }

                // The prefix is the current operator placeholder, which becomes the chosen
                // operator at the end.
                strTemp = operatorTemp;
                if (!string.IsNullOrEmpty(clauses))
                {
                    // With conditions present the clauses go in parentheses after the prefix;
                    // otherwise they are appended bare, right after WHERE.
                    if (builder != null && builder.Length > 10)
                    {
                        builder.Append(strTemp + "(" + clauses + ")");
                    }
                    else
                    {
                        builder.Append(clauses);
                    }
                }
            }

            // Word-run keyword entries: TITLE_OR_SEARCH "big red car" gives clauses for "big red
            // car", "big red" and "red car", joined with OR.
            if (lstOrF2 != null && lstOrF2.Count > 0)
            {
                string or = "";
                string and = "";
                string clauses = "";
                string strTemp = "";

                foreach (From2 f2 in lstOrF2)
                {
                    clauses += f2.SQLSTRING.Replace("{OR_SEARCH}", or).Replace("{AND_SEARCH}", and);
                    or = " OR ";
                    and = " AND ";
                }

                // The link to earlier conditions follows the first entry's template, AND for an
                // _AND_SEARCH property and OR otherwise, independent of the Operators setting.
                if (lstOrF2[0].SQLSTRING.IndexOf("{AND_SEARCH}") > -1)
                    strTemp = " AND ";
                else
                    strTemp = " OR ";

                if (!string.IsNullOrEmpty(clauses))
                {
                    if (builder != null && builder.Length > 10)
                    {
                        builder.Append(strTemp + "(" + clauses + ")");
                    }
                    else
                    {
                        builder.Append(clauses);
                    }
                }
            }

            if (lstOrFtF2 != null && lstOrFtF2.Count > 0)
            {
                // Unfilled slots and their commas are removed. With TITLE as the only field, "(
                // [TITLE], [{FIELD_NAME_1},] [{FIELD_NAME_2}])" becomes "( [TITLE],  )" and then
                // "( [TITLE])".
                string strTemp = lstOrFtF2[0].SQLSTRING.Replace("[{FIELD_NAME_1},]", "")
                                                        .Replace("[{FIELD_NAME_2}]", "")
                                                        .Replace(",]", "]")
                                                        .Replace(",  )", ")")
                                                        .Replace(", )", ")");
                if (!string.IsNullOrEmpty(strTemp))
                {
                    // With no conditions the builder is replaced by the join alone, dropping "
                    // WHERE "; otherwise the join is put first.
                    if (builder.Length < 10)
                    {
                        builder = new StringBuilder();
                        builder.Append(strTemp);
                    }
                    else
                    {
                        // Insert at 0 puts the join ahead of " WHERE ", giving "INNER JOIN … FT ON
                        // T.ID = FT.[Key]  WHERE …".
                        builder.Insert(0, strTemp);
                    }
                }
            }
            #endregion

            #region Final month search for support search model that generate on form
            // ORDER BY is added only when the sort list passes SortFields and no LIKE-style
            // keyword search was last used; the order type is kept only if it is ASC or DESC.
            if (!string.IsNullOrEmpty(SortFields(operators.ORDER_BY)) && preferenceOrTable!=false)
            {
                operators.ORDER_BY = " ORDER BY " + operators.ORDER_BY + " " + AllowedWord(operators.ORDER_TYPE, "", "ASC", "DESC");
            }
            else
            {
                operators.ORDER_BY = "";
            }

            // When there are no conditions, the result is just the ORDER BY text or "".
            string result = operators.ORDER_BY;
            if (builder.Length > 9)
            {
                // Placeholders are replaced last: {OPERTATOR} by the whitelisted operator (AND by
                // default), {SEARCH_TYPE} by the whitelisted comparison (EQUAL by default), both
                // padded with spaces, and {SEARCH_TYPE_0} by SEARCH_TYPE0 with single quotes
                // doubled.
                result = builder.ToString().Replace("{OPERTATOR}", " " + AllowedWord(operators.OPERATOR, SQLOPERATORS.AND, m_arrOperators) + " ").Replace("{SEARCH_TYPE}", " " + AllowedWord(operators.SEARCH_TYPE, SQLSEARCHTYPES.EQUAL, m_arrSearchTypes) + " ").Replace("{SEARCH_TYPE_0}", operators.SEARCH_TYPE0.Replace("'", "''"))
                                       + " " + operators.ORDER_BY;
            }
            #endregion

            return result;
        }

        /// <summary>
        /// Search builder driven by fixed property names rather than suffixes. OPERATOR,
        /// SEARCH_TYPE, ORDER_BY and ORDER_TYPE set options, paired bound and phone properties fill
        /// shared templates written only when both halves are set, and other values become
        /// "[Name]{SEARCH_TYPE}value" conditions; numbers must be above -1 to count.
        /// </summary>
        public static string SQLSearchCondition_000(T item)
        {
            if (item == null) return "";
            PropertyInfo[] properties = item.GetType().GetProperties();
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(" WHERE ");

            // Paired templates use {0} and {1}, filled by string.Replace rather than
            // string.Format, so their {SEARCH_TYPE} placeholders survive until the end.
            string mvmntDateBW = " (MVMNT_DATE BETWEEN '{0}' AND '{1}') ";
            string receiptDateBW = " (RECEIPTDATE BETWEEN '{0}' AND '{1}') ";
            string deliveryDate = " (DELIVERYDATE BETWEEN '{0}' AND '{1}') ";
            string customerPhone = " (CUSTOMERPHONE {SEARCH_TYPE} '{SEARCH_TYPE_0}{0}{SEARCH_TYPE_0}' OR CUSTOMERPHONE2 {SEARCH_TYPE} '{SEARCH_TYPE_0}{1}{SEARCH_TYPE_0}') ";
            // Each pair counter reaches 2 only when both halves were set, and each pair is written
            // only then.
            int customerPhoneCount = 0;
            string phoneNum = " (PHONENUMBER {SEARCH_TYPE} '{SEARCH_TYPE_0}{0}{SEARCH_TYPE_0}' OR PHONENUMBER2 {SEARCH_TYPE} '{SEARCH_TYPE_0}{1}{SEARCH_TYPE_0}') ";
            string qtyBw = " ({0} BETWEEN QTY_FROM AND QTY_TO) ";
            string apprDateBW = " ('{0}' BETWEEN APPROVED_DATE_FROM AND APPROVED_DATE_TO) ";
            string sessionTime = " ('{0}' BETWEEN START_TIME AND END_TIME) ";
            string langSql = " ([LANGUAGE]='{0}' OR [LANGUAGE]='all') ";
            int receiptDateCount = 0;
            int deliveryDateCount = 0;
            int mvmntDateCount = 0;
            int phoneNumCount = 0;
            string operatorTemp = "";
            // Defaults used when the model sets no OPERATOR or SEARCH_TYPE.
            string operatorPattern = SQLOPERATORS.AND;
            string searchTypePattern = SQLSEARCHTYPES.EQUAL;
            string searchType0Pattern = "";
            string orderPattern = "";
            string orderTypePattern = "";
            // Properties are read in reflection order, and the conditions follow that order.
            for (int i = 0; i < properties.Length; i++)
            {
                if (string.IsNullOrEmpty((properties[i].GetValue(item, null) + "") ?? "")) continue;

                switch (properties[i].PropertyType.FullName)
                {
                    case SystemTypeString.STRING:
                        #region Search condition
                        if (properties[i].Name.Equals("OPERATOR"))
                        {
                            operatorPattern = AllowedWord((properties[i].GetValue(item, null) + "") ?? "", SQLOPERATORS.AND, m_arrOperators);
                        }
                        else if (properties[i].Name.Equals("SEARCH_TYPE"))
                        {
                            // Only LIKE, after trimming and upper-casing, sets "%" for
                            // {SEARCH_TYPE_0}; any other search type leaves it empty.
                            searchTypePattern = AllowedWord((properties[i].GetValue(item, null) + "") ?? "", SQLSEARCHTYPES.EQUAL, m_arrSearchTypes);
                            if (searchTypePattern.ToUpper().Trim().Equals("LIKE"))
                                searchType0Pattern = "%";
                            else
                                searchType0Pattern = "";
                        }
                        else if (properties[i].Name.Equals("ORDER_BY"))
                        {
                            // An ORDER_BY value that fails SortFields becomes "", which drops the
                            // ORDER BY.
                            orderPattern = SortFields((properties[i].GetValue(item, null) + "") ?? "");
                        }
                        else if (properties[i].Name.Equals("ORDER_TYPE"))
                        {
                            orderTypePattern = (properties[i].GetValue(item, null) + "") ?? "";
                            // The test is case-sensitive, so "asc" is rejected; a value that
                            // passes is kept untrimmed.
                            if (";ASC;DESC;".IndexOf(";" + orderTypePattern.Trim() + ";") < 0)
                            {
                                orderTypePattern = "";
                            }
                        }
                        else if (properties[i].Name.Equals("APPROVED_DATE_BW"))
                        {
                            // Tests whether the value lies between the APPROVED_DATE_FROM and
                            // APPROVED_DATE_TO columns.
                            builder.Append(operatorTemp + string.Format(apprDateBW, (properties[i].GetValue(item, null) + "").Replace("'", "''")));
                            operatorTemp = "{OPERTATOR}";
                        }
                        else if (properties[i].Name.Equals("SESSION_TIME_BW"))
                        {
                            builder.Append(operatorTemp + string.Format(sessionTime, (properties[i].GetValue(item, null) + "").Replace("'", "''")));
                            operatorTemp = "{OPERTATOR}";
                        }
                        else if (properties[i].Name.Equals("LANGUAGE"))
                        {
                            // LANGUAGE also matches rows marked 'all'.
                            builder.Append(operatorTemp + string.Format(langSql, (properties[i].GetValue(item, null) + "").Replace("'", "''")));
                            operatorTemp = "{OPERTATOR}";
                        }
                        else if (properties[i].Name.Equals("RECEIPTFROM"))
                        {
                            // RECEIPTFROM and RECEIPTTO each fill one bound and count it; the
                            // delivery, phone and movement pairs below work the same way.
                            receiptDateBW = receiptDateBW.Replace("{0}", ((properties[i].GetValue(item, null) + "") ?? "").Replace("'", "''"));
                            receiptDateCount++;
                        }
                        else if (properties[i].Name.Equals("RECEIPTTO"))
                        {
                            receiptDateBW = receiptDateBW.Replace("{1}", ((properties[i].GetValue(item, null) + "") ?? "").Replace("'", "''"));
                            receiptDateCount++;
                        }
                        else if (properties[i].Name.Equals("DELIVERYFROM"))
                        {
                            deliveryDate = deliveryDate.Replace("{0}", ((properties[i].GetValue(item, null) + "") ?? "").Replace("'", "''"));
                            deliveryDateCount++;
                        }
                        else if (properties[i].Name.Equals("DELIVERYTO"))
                        {
                            deliveryDate = deliveryDate.Replace("{1}", ((properties[i].GetValue(item, null) + "") ?? "").Replace("'", "''"));
                            deliveryDateCount++;
                        }
                        else if (properties[i].Name.Equals("CUSTOMERPHONE"))
                        {
                            customerPhone = customerPhone.Replace("{0}", ((properties[i].GetValue(item, null) + "") ?? "").Replace("'", "''"));
                            customerPhoneCount++;
                        }
                        else if (properties[i].Name.Equals("CUSTOMERPHONE2"))
                        {
                            customerPhone = customerPhone.Replace("{1}", ((properties[i].GetValue(item, null) + "") ?? "").Replace("'", "''"));
                            customerPhoneCount++;
                        }
                        else if (properties[i].Name.Equals("PHONENUMBER"))
                        {
                            phoneNum = phoneNum.Replace("{0}", ((properties[i].GetValue(item, null) + "") ?? "").Replace("'", "''"));
                            phoneNumCount++;
                        }
                        else if (properties[i].Name.Equals("PHONENUMBER2"))
                        {
                            phoneNum = phoneNum.Replace("{1}", ((properties[i].GetValue(item, null) + "") ?? "").Replace("'", "''"));
                            phoneNumCount++;
                        }
                        else if (properties[i].Name.Equals("MVMNT_DATE_FROM"))
                        {
                            mvmntDateBW = mvmntDateBW.Replace("{0}", ((properties[i].GetValue(item, null) + "") ?? "").Replace("'", "''"));
                            mvmntDateCount++;
                        }
                        else if (properties[i].Name.Equals("MVMNT_DATE_TO"))
                        {
                            mvmntDateBW = mvmntDateBW.Replace("{1}", ((properties[i].GetValue(item, null) + "") ?? "").Replace("'", "''"));
                            mvmntDateCount++;
                        }
                        else
                        {

                            // Same NAME and ITEM_CODE rule as the suffix-driven builder, wrapping
                            // the value in {SEARCH_TYPE_0}.
                            if (properties[i].Name.IndexOf("NAME") > -1 || properties[i].Name.IndexOf("ITEM_CODE") > -1)
                            {
                                builder.AppendLine(operatorTemp + "[" + properties[i].Name + "] {SEARCH_TYPE} N'{SEARCH_TYPE_0}" + (properties[i].GetValue(item, null) + "" ?? "").Replace("'", "''") + "{SEARCH_TYPE_0}'");
                            }
                            else
                            {
                                builder.AppendLine(operatorTemp + "[" + properties[i].Name + "]{SEARCH_TYPE} N'" + (properties[i].GetValue(item, null) + "" ?? "").Replace("'", "''") + "'");
                            }
                            operatorTemp = "{OPERTATOR}";
                        }
                        #endregion
                        break;
                    case SystemTypeString.INT32:
                        try
                        {
                            // 0 and above count as set; a parse failure is swallowed by the empty
                            // catch and the property is skipped.
                            if (int.Parse((properties[i].GetValue(item, null) + "") ?? "") > -1)
                            {
                                if (properties[i].Name.Equals("QTY_BW"))
                                {
                                    // QTY_BW tests whether the number lies between the QTY_FROM
                                    // and QTY_TO columns.
                                    builder.Append(operatorTemp + string.Format(qtyBw, properties[i].GetValue(item, null)));
                                }
                                else
                                {
                                    builder.AppendLine(operatorTemp + "[" + properties[i].Name + "]{SEARCH_TYPE}" + properties[i].GetValue(item, null));
                                }
                                operatorTemp = "{OPERTATOR}";

                            }
                        }
                        catch { }
                        break;
                    case SystemTypeString.DECIMAL:
                        try
                        {
                            // Decimal values above -1 count and are written unquoted with their
                            // default ToString.
                            if (decimal.Parse((properties[i].GetValue(item, null) + "") ?? "") > decimal.MinusOne)
                            {
                                builder.AppendLine(operatorTemp + "[" + properties[i].Name + "]{SEARCH_TYPE}" + properties[i].GetValue(item, null));
                                operatorTemp = "{OPERTATOR}";
                            }
                        }
                        catch
                        { }
                        break;
                    case SystemTypeString.FLOAT:
                        try
                        {
                            if (float.Parse((properties[i].GetValue(item, null) + "") ?? "") > -1f)
                            {
                                builder.AppendLine(operatorTemp + "[" + properties[i].Name + "]{SEARCH_TYPE}" + properties[i].GetValue(item, null));
                                operatorTemp = "{OPERTATOR}";
                            }
                        }
                        catch
                        { }
                        break;
                    case SystemTypeString.DOUBLE:
                        try
                        {
                            if (double.Parse((properties[i].GetValue(item, null) + "") ?? "") > -1)
                            {
                                builder.AppendLine(operatorTemp + "[" + properties[i].Name + "]{SEARCH_TYPE}" + properties[i].GetValue(item, null));
                                operatorTemp = "{OPERTATOR}";
                            }
                        }
                        catch
                        { }
                        break;
                    case SystemTypeString.INT64:
                        try
                        {
                            if (long.Parse((properties[i].GetValue(item, null) + "") ?? "") > -1)
                            {
                                builder.AppendLine(operatorTemp + "[" + properties[i].Name + "]{SEARCH_TYPE}" + properties[i].GetValue(item, null));
                                operatorTemp = "{OPERTATOR}";
                            }
                        }
                        catch
                        { }
                        break;
                    case SystemTypeString.DATETIME:
                        #region Search Conditio
                        try
                        {
                            // Dates later than DateTime.MinValue are compared as 'yyyyMMdd'.
                            DateTime dateTimeVal = (DateTime)properties[i].GetValue(item, null);
                            if (dateTimeVal > DateTime.MinValue)
                            {
                                builder.AppendLine(operatorTemp + "[" + properties[i].Name + "]{SEARCH_TYPE} '" + dateTimeVal.Year + dateTimeVal.Month.ToString("00") + dateTimeVal.Day.ToString("00") + "'");

                                operatorTemp = "{OPERTATOR}";
                            }
                        }
                        catch { }
                        #endregion
                        break;
                    default:
                        #region Free financing implement
                        if (properties[i].Name.Equals("DEBT"))
                        {
                            if (properties[i].GetValue(item, null).ToString().ToUpper().Equals("TRUE"))
                            {
                                builder.AppendLine(operatorTemp + " ((QUANTITY*LAT_PRICE)-PAY_VALUE>0)");
                            }
                        }
                        else if (properties[i].Name.Equals("WARNINGQTY"))
                        {
                            if (properties[i].GetValue(item, null).ToString().ToUpper().Equals("TRUE"))
                            {
                                builder.AppendLine(operatorTemp + " QUANTITY <= QUANTITY_MIN");
                            }
                        }
                        else
                        #endregion
                        {
                            builder.AppendLine(operatorTemp + "[" + properties[i].Name + "]{SEARCH_TYPE}" + properties[i].GetValue(item, null));
                        }
                        operatorTemp = "{OPERTATOR}";
                        break;
                }
            }
            if (builder.Length < 10)
            {
                operatorTemp = "";
            }
            #region Search pattern customization
            // When both the receipt and delivery ranges are complete they are ORed inside one pair
            // of parentheses; otherwise each complete range is added alone.
            if (deliveryDateCount == 2 && receiptDateCount == 2)
            {
                builder.Append(operatorTemp + "(" + receiptDateBW + " OR " + deliveryDate + ")");
                operatorTemp = "{OPERTATOR}";
            }
            else
            {

                if (receiptDateCount == 2)
                {
                    builder.Append(operatorTemp + receiptDateBW);
                    operatorTemp = "{OPERTATOR}";
                }

                if (deliveryDateCount == 2)
                {
                    builder.Append(operatorTemp + deliveryDate);
                    operatorTemp = "{OPERTATOR}";
                }
            }

            if (customerPhoneCount == 2)
            {
                builder.Append(operatorTemp + customerPhone);
                operatorTemp = "{OPERTATOR}";
            }

            if (phoneNumCount == 2)
            {
                builder.Append(operatorTemp + phoneNum);
                operatorTemp = "{OPERTATOR}";
            }

            // The movement range is the last fragment, so the prefix is not updated after it.
            if (mvmntDateCount == 2)
            {
                builder.Append(operatorTemp + mvmntDateBW);
            }

            if (!string.IsNullOrEmpty(orderPattern))
            {
                // The sort list is followed by the order type, which may be empty.
                orderPattern = " ORDER BY " + orderPattern + " " + orderTypePattern;
            }
            #endregion
            // With no condition beyond " WHERE ", only the ORDER BY text, possibly "", is
            // returned.
            if (builder.Length < 10)
            {
                return orderPattern;
            }
            // Placeholders are replaced by the patterns as they are, with no padding, and the
            // ORDER BY text is appended.
            return builder.ToString().Replace("{OPERTATOR}", operatorPattern).Replace("{SEARCH_TYPE}", searchTypePattern).Replace("{SEARCH_TYPE_0}", searchType0Pattern)
                                       + orderPattern;
        }

        /// <summary>
        /// Wraps the one-row table from ToDataTable in a new DataSet through a collection
        /// initializer; the DataSet keeps its default name, which gives its XML the
        /// &lt;NewDataSet&gt; root.
        /// </summary>
        public static DataSet ToDataSet(T item)
        {
            return new DataSet { Tables = { ToDataTable(item) } };
        }

        public static DataTable ToDataTable(T item)
        {
            DataTable dataTable = new DataTable();
            // The table name, and with it the row element name in DataSet XML, is item.ToString().
            dataTable.TableName = item.ToString();
            PropertyInfo[] properties = item.GetType().GetProperties();
            foreach (var property in properties)
            {
                // One column per public property with the property's type; a property of a
                // Nullable type makes Columns.Add throw, since DataSet columns do not accept
                // Nullable types.
                dataTable.Columns.Add(property.Name, property.PropertyType);
            }
            // Exactly one row is added and filled from the item's current values.
            var tableRow = dataTable.Rows.Add();
            foreach (var prop in properties)
            {
                // Column names equal property names, so Mapping(DataRow) can read the row back
                // into a T.
                tableRow[prop.Name] = prop.GetValue(item, null);
            }
            return dataTable;
        }

        /// <summary>
        /// Builds a table with one column per property that TypeDescriptor reports for TItem and
        /// one row per item, in list order. An empty list gives a table with columns and no rows, a
        /// null list throws at the foreach, and the table gets no name.
        /// </summary>
        public static DataTable ToDataTable<TItem>(IList<TItem> data)
        {
            // Properties come from the declared type TItem, not from each item's runtime type as
            // in ToDataTable(T).
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(TItem));
            DataTable table = new DataTable();
            for (int i = 0; i < props.Count; i++)
            {
                PropertyDescriptor prop = props[i];
                table.Columns.Add(prop.Name, prop.PropertyType);
            }
            // One buffer sized to the property count serves every item.
            object[] values = new object[props.Count];
            foreach (TItem item in data)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = props[i].GetValue(item);
                }
                // Rows.Add stores the values in a new row, so the buffer can be refilled for the
                // next item.
                table.Rows.Add(values);
            }
            return table;
        }
        /// <summary>
        /// Same as the generic overload, with T as the element type.
        /// </summary>
        public static DataTable ToDataTable(List<T> data)
        {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(T));
            DataTable table = new DataTable();
            for (int i = 0; i < props.Count; i++)
            {
                PropertyDescriptor prop = props[i];
                table.Columns.Add(prop.Name, prop.PropertyType);
            }
            object[] values = new object[props.Count];
            foreach (T item in data)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = props[i].GetValue(item);
                }
                table.Rows.Add(values);
            }
            return table;
        }
    }
}
