/*
 * Builds and parses the XML strings passed as call parameters. ParamUtil<T> flattens an object's
 * non-empty public properties into a NewDataSet/Table document. The non-generic ParamUtil builds
 * that layout from name/value arrays, or a Params document from ParamItem.ToXml fragments. The
 * signed variants first place accesscode, a random eight-digit otv and a signature from
 * Cryptography.CalcHMACSHA1 at the front of the list, taking credentials either from ConfigReader
 * or from arguments. The parse methods turn Params or XPath-selected nodes back into a
 * ParamItemList, or a DataSet's first table into a flat value array; most failures are written
 * through File.Log.Write and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Xml;
using System.IO;
using System.Reflection;
using QUABETO.ComLib.Config;

namespace QUABETO.ComLib.XML
{
    public class ParamUtil<T>
    {
        /// <summary>
        /// Generate Xml Params
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static string GenerateXmlParams(T item)
        {
            // GetType reads the runtime type, so properties declared on a subclass of T are
            // included too.
            PropertyInfo[] properties = item.GetType().GetProperties();
            StringBuilder sb = new StringBuilder("<NewDataSet>");
            sb.Append("<Table>");
            string sVal = "";
            foreach (PropertyInfo property in properties)
            {
                // Concatenating with "" turns a null property value into an empty string; other
                // values are formatted by their ToString and trimmed.
                sVal = (property.GetValue(item, null) + "").Trim();
                // A property named ID in any casing with the value 0 counts as unset, so an object
                // with Id = 0 produces no Id element.
                if (property.Name.ToUpper().Equals("ID") && sVal.Equals("0"))
                {
                    sVal = "";
                }
                // Empty values are omitted entirely rather than written as empty elements.
                if (!string.IsNullOrEmpty(sVal))
                {
                    sb.Append("<" + property.Name + "><![CDATA[" + sVal + "]]></" + property.Name + ">");
                }
            }
            sb.Append("</Table>");
            sb.Append("</NewDataSet>");

            return sb.ToString();
        }
    }

    /// <summary>
    /// Xml参数工具类
    /// </summary>
    public class ParamUtil
    {
        /// <summary>
        /// 生成Xml参数
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static string GenerateXmlParams(ParamItemList param)
        {
            // A null list returns ""; otherwise the output matches ParamItemList.ToXml preceded by
            // an XML declaration.
            try
            {
                if (param == null)
                {
                    return "";
                }
                StringBuilder sbXmlParams = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><Params>");
                foreach (ParamItem item in param)
                {
                    sbXmlParams.Append(item.ToXml());
                }
                return sbXmlParams.Append("</Params>").ToString();
            }
            catch (Exception e)
            {
                // throw; rethrows the same exception with its stack trace after the failure is
                // recorded.
                File.Log.Write("GenerateXMLParams", e.Source, e.Message, e.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// 生成Xml参数
        /// </summary>
        /// <param name="paramNames"></param>
        /// <param name="vals"></param>
        /// <returns></returns>
        public static string GenerateXmlParams(string[] paramNames, string[] vals)
        {
            try
            {
                if (paramNames == null || vals == null)
                {
                    return "";
                }
                // Pairs only up to the shorter array, so three names with two values give two
                // elements and the extra name is ignored.
                int paramLength = paramNames.Length > vals.Length ? vals.Length : paramNames.Length;
                StringBuilder sbXmlParams = new StringBuilder("<NewDataSet>");
                sbXmlParams.Append("<Table>");
                for (int i = 0; i < paramLength; i++)
                {
                    // Each name becomes both the opening and closing tag, with its value in a
                    // CDATA section.
                    sbXmlParams.Append("<" + paramNames[i] + "><![CDATA[" + vals[i] + "]]></" + paramNames[i] + ">");
                }
                sbXmlParams.Append("</Table>");
                sbXmlParams.Append("</NewDataSet>");

                return sbXmlParams.ToString();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Generate Security Params
        /// </summary>
        /// <param name="funcName"></param>
        /// <param name="accessCode"></param>
        /// <param name="secretKey"></param>
        /// <param name="randomVal"></param>
        /// <param name="deltaOTP"></param>
        /// <returns></returns>
        public static string GenerateCheckSum(string funcName, string accessCode, string secretKey, string randomVal, string deltaOTP)
        {
            try
            {
                // The signature is computed from funcName, randomVal and deltaOTP concatenated in
                // that order, with secretKey as the key argument. Only accessCode, the signature
                // and randomVal (as otp) are written out; deltaOTP is not.
                StringBuilder sbXmlParams = new StringBuilder("<NewDataSet>");
                sbXmlParams.Append("<Table>");
                sbXmlParams.Append("<accesscode>" + accessCode + "</accesscode>");
                string checkSum = QUABETO.ComLib.Security.Cryptography.CalcHMACSHA1(funcName + randomVal + deltaOTP, secretKey);
                sbXmlParams.Append("<signature>" + checkSum + "</signature>");
                sbXmlParams.Append("<otp>" + randomVal + "</otp>");
                sbXmlParams.Append("</Table></NewDataSet>");

                return sbXmlParams.ToString();
            }
            catch (Exception e)
            {
                File.Log.Write("GenerateCheckSum", e.Source, e.Message, e.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// 生成Xml参数
        /// </summary>
        /// <param name="param">参数列表</param>
        /// <param name="funcName">web service调用的函数名</param>
        /// <returns></returns>
        public static string GenerateXmlParams(ParamItemList param, string funcName)
        {
            try
            {
                //计算安全码
                string accessCode = ConfigReader.ReadString("accesscode");
                // The secret key is stored under a key derived from the access code, so accesscode
                // must be read first: an access code "abc" looks up "abc_secretkey".
                string secretKey = ConfigReader.ReadString(accessCode + "_secretkey");
                string deltaOtv = ConfigReader.ReadString("delta_otv");
                // A fresh otv is drawn on every call, so two calls with the same arguments give
                // different signatures.
                int otvVal = NextOtv();
                // The three signing items always come first, in the order accesscode, otv,
                // signature; the caller's items follow them.
                ParamItemList signParam = new ParamItemList(new ParamItem("accesscode", accessCode));
                signParam.Add(new ParamItem("otv", otvVal.ToString()));
                // For funcName "GetUser" and otv 12345678, the signed text is "GetUser12345678"
                // followed by the delta_otv value.
                signParam.Add(new ParamItem("signature", QUABETO.ComLib.Security.Cryptography.CalcHMACSHA1(funcName + otvVal.ToString() + deltaOtv, secretKey)));
                if (param != null && param.Count > 0)
                {
                    // The caller's ParamItem objects are added to signParam as the same instances.
                    signParam.AddRange(param);
                }
                //完成计算安全码
                StringBuilder sbXmlParams = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><Params>");
                foreach (ParamItem item in signParam)
                {
                    sbXmlParams.Append(item.ToXml());
                }
                return sbXmlParams.Append("</Params>").ToString();
            }
            catch (Exception e)
            {
                File.Log.Write("GenerateXMLParams", e.Source, e.Message, e.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// 生成Xml参数
        /// </summary>
        /// <param name="param">参数列表</param>
        /// <param name="funcName">web service调用的函数名</param>
        /// <param name="accessCode">安全码</param>
        /// <param name="secretKey">密钥</param>
        /// <param name="deltaOtv">偏移时间</param>
        /// <returns>Xml参数</returns>
        public static string GenerateXmlParams(ParamItemList param, string funcName, string accessCode, string secretKey, string deltaOtv)
        {
            try
            {
                //计算安全码
                int otvVal = NextOtv();
                ParamItemList signParam = new ParamItemList(new ParamItem("accesscode", accessCode));
                signParam.Add(new ParamItem("otv", otvVal.ToString()));
                signParam.Add(new ParamItem("signature", QUABETO.ComLib.Security.Cryptography.CalcHMACSHA1(funcName + otvVal.ToString() + deltaOtv, secretKey)));
                if (param != null && param.Count > 0)
                {
                    signParam.AddRange(param);
                }
                //完成计算安全码
                StringBuilder sbXmlParams = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><Params>");
                foreach (ParamItem item in signParam)
                {
                    sbXmlParams.Append(item.ToXml());
                }
                return sbXmlParams.Append("</Params>").ToString();
            }
            catch (Exception e)
            {
                File.Log.Write("GenerateXMLParams", e.Source, e.Message, e.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// 生成一次性随机值
        /// </summary>
        /// <returns></returns>
        private static int NextOtv()
        {
            // Four random bytes read as an unsigned int, taken modulo 89999999, give 0 to
            // 89999998. Adding 10000000 gives 10000000 to 99999998, which is always eight decimal
            // digits and fits in an int.
            byte[] buffer = new byte[4];
            using (System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                rng.GetBytes(buffer);
            }
            return 10000000 + (int)(BitConverter.ToUInt32(buffer, 0) % 89999999u);
        }

        /// <summary>
        /// 解析Xml参数
        /// </summary>
        /// <param name="xmlResult"></param>
        /// <returns></returns>
        public static ParamItemList ParseXmlParams(string xmlResult)
        {
            try
            {
                // Null or empty input returns null, not an empty list.
                if (string.IsNullOrEmpty(xmlResult))
                {
                    return null;
                }
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities referenced by
                // the input.
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(xmlResult);
                // Each direct child of the root element becomes one ParamItem, in document order,
                // whatever the root is named.
                XmlNodeList paramNodeList = xmlDocument.DocumentElement.ChildNodes;
                ParamItemList paramList = new ParamItemList();
                foreach (XmlNode paramNode in paramNodeList)
                {
                    paramList.Add(ParamItem.FromXml(paramNode));
                }
                return paramList;
            }
            catch (Exception e)
            {
                File.Log.Write("ParseXmlParams", e.Source, e.Message, e.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// 根据Xpath解析Xml
        /// </summary>
        /// <param name="xmlResult"></param>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public static ParamItemList ParseXmlParamsAttr(string xmlResult, string xpath)
        {
            try
            {
                if (string.IsNullOrEmpty(xmlResult))
                {
                    return null;
                }
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(xmlResult);
                // Each node the XPath selects is read through its attributes; if nothing matches,
                // the result is an empty list.
                XmlNodeList paramNodeList = xmlDocument.SelectNodes(xpath);
                ParamItemList paramList = new ParamItemList();
                foreach (XmlNode paramNode in paramNodeList)
                {
                    paramList.Add(ParamItem.FromXmlAttr(paramNode));
                }
                return paramList;
            }
            catch (Exception e)
            {
                File.Log.Write("ParseXmlParamsAttr", e.Source, e.Message, e.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Get CheckSum Object
        /// </summary>
        /// <param name="xmlParams">xmlParams</param>
        /// <returns></returns>
        public static Security.CheckSum GetCheckSum(string xmlParams)
        {
            try
            {
                // Null or empty input skips parsing and falls through to return null.
                if (!string.IsNullOrEmpty(xmlParams))
                {
                    return DataParse<Security.CheckSum>.FromDataSetXml(xmlParams);
                }
            }
            catch (Exception e)
            {
                File.Log.Write("GetCheckSum", e.Source, e.Message, e.StackTrace);
                throw;
            }

            return null;
        }

        /// <summary>
        /// Get CheckSum ObjectList
        /// </summary>
        /// <param name="xmlParams">xmlParams</param>
        /// <returns></returns>
        public static List<Security.CheckSum> GetCheckSumList(string xmlParams)
        {
            try
            {
                if (!string.IsNullOrEmpty(xmlParams))
                {
                    return DataParse<Security.CheckSum>.FromDataSetXml2List(xmlParams);
                }
            }
            catch (Exception e)
            {
                File.Log.Write("GetCheckSumList", e.Source, e.Message, e.StackTrace);
                throw;
            }

            return null;
        }

        /// <summary>
        /// Loads the XML into a DataSet and returns every non-null cell of its first table as a
        /// string, row by row and column by column, without the column names. For example, the
        /// output of GenerateXmlParams(new[]{"a","b"}, new[]{"1","2"}) gives ["1","2"].
        /// </summary>
        public static string[] GetParamsFromXml(string xmlParams)
        {
            try
            {
                if (!string.IsNullOrEmpty(xmlParams))
                {
                    DataSet dataSet = new DataSet();
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // DTDs are ignored and no resolver is set, so the reader does not fetch
                    // external resources.
                    settings.DtdProcessing = DtdProcessing.Ignore;
                    settings.XmlResolver = null;
                    dataSet.ReadXml(XmlReader.Create(new StringReader(xmlParams), settings));
                    // A document with no table-shaped elements gives no tables and returns null.
                    if (dataSet == null || dataSet.Tables.Count == 0)
                    {
                        return null;
                    }
                    List<string> ret = new List<string>();
                    DataRowCollection rows = dataSet.Tables[0].Rows;
                    string colName = "";
                    foreach (DataRow item in rows)
                    {
                        foreach (DataColumn col in item.Table.Columns)
                        {
                            colName = col.ColumnName;
                            if (!item.IsNull(colName))
                            {
                                // Concatenating with "" converts each cell value to its string
                                // form.
                                ret.Add(item[colName] + "");
                            }
                        }
                    }
                    dataSet.Dispose();
                    return ret.ToArray();
                }
            }
            catch
            {
                throw;
            }

            // Reached only for null or empty input.
            return null;
        }
    }
}
