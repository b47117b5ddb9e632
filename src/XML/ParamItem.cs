/*
 * Holds one named parameter with a value, a type name and a comparison operator, and converts it
 * to and from XML. ToXml writes the four fields as ParamName, ParamValue, ParamType and
 * ParamOperator elements, which are exactly the names of the public properties. FromXml reads that
 * shape back by matching each child element name to a property through reflection. FromXmlAttr
 * does the same matching against the attributes of a single element.
 */
using System;
using System.Xml;
using System.Reflection;

namespace QUABETO.ComLib.XML
{
    /// <summary>
    /// 参数子项类，Xml参数格式如下
    ///<ParamItem>
    ///        <ParamName><![CDATA[参数名]]></ParamName> 
    ///        <ParamValue><![CDATA[值]]></ParamValue> 
    ///</ParamItem>
    /// </summary>
    public class ParamItem
    {
        private string m_strName;
        private string m_strVal;
        private string m_strType;
        private string m_strOperator;

        /// <summary>
        /// Leaves every field null; FromXml and FromXmlAttr start from this and fill only what the
        /// node supplies.
        /// </summary>
        public ParamItem()
        { }

        /// <summary>
        /// typeof(string).ToString() gives "System.String"; every constructor with values but no
        /// operator sets it to "=".
        /// </summary>
        public ParamItem(string strName, string strVal)
        {
            this.m_strName = strName;
            this.m_strVal = strVal;
            this.m_strType = typeof(string).ToString();
            this.m_strOperator = "=";
        }

        public ParamItem(string strName, string strVal, string strType)
        {
            this.m_strName = strName;
            this.m_strVal = strVal;
            this.m_strType = strType;
            this.m_strOperator = "=";

        }

        public ParamItem(string strName, string strVal, string strType, string strOperator)
        {
            this.m_strName = strName;
            this.m_strVal = strVal;
            this.m_strType = strType;
            this.m_strOperator = strOperator;
        }

        public string ToXml()
        {
            // Value and operator are wrapped in CDATA sections, while name and type are inserted
            // as they are; a null field yields an empty element.
            return "<ParamItem><ParamName>" + m_strName + "</ParamName><ParamValue><![CDATA[" + m_strVal + "]]></ParamValue><ParamType>" + m_strType + "</ParamType><ParamOperator><![CDATA[" + m_strOperator + "]]></ParamOperator></ParamItem>";
        }

        public string ParamName
        {
            set
            {
                m_strName = value;
            }
            get
            {
                return m_strName;
            }
        }

        public string ParamValue
        {
            set
            {
                m_strVal = value;
            }
            get
            {
                return m_strVal;
            }
        }

        public string ParamType
        {
            set
            {
                m_strType = value;
            }
            get
            {
                return m_strType;
            }
        }

        public string ParamOperator
        {
            set
            {
                m_strOperator = value;
            }
            get
            {
                return m_strOperator;
            }
        }

        /// <summary>
        /// FromXmlNode
        /// </summary>
        /// <param name="node">节点格式：
        ///<ParamName>参数名</ParamName> 
        ///<ParamValue>值</ParamValue> 
        ///</param>
        /// <returns></returns>
        public static ParamItem FromXml(XmlNode node)
        {
            ParamItem paramItem = new ParamItem();
            foreach (XmlNode item in node.ChildNodes)
            {
                // The lookup is by exact, case-sensitive element name. Children with unknown tags
                // are skipped, and properties with no matching child stay null.
                PropertyInfo property = paramItem.GetType().GetProperty(item.Name);
                if (property != null)
                {
                    // InnerText returns CDATA content without its markers, so values written by
                    // ToXml are read as plain text.
                    property.SetValue(paramItem, item.InnerText, null);
                }
            }
            return paramItem;
        }

        /// <summary>
        /// FromXmlAttr
        /// </summary>
        /// <param name="node">节点格式：
        ///<ParamItem 
        /// ParamName = "参数名" 
        /// ParamValue="值" 
        /// ParamOperator="=" 
        /// ParamType="System.String" /> 
        ///</param>
        /// <returns></returns>
        public static ParamItem FromXmlAttr(XmlNode node)
        {
            ParamItem paramItem = new ParamItem();
            foreach (PropertyInfo property in paramItem.GetType().GetProperties())
            {
                // Each public property is looked up as an attribute of the same name; a missing
                // attribute leaves that property null.
                if (node.Attributes[property.Name] != null && property.Name.Equals(node.Attributes[property.Name].Name))
                {
                    property.SetValue(paramItem, node.Attributes[property.Name].Value, null);
                }
            }
            return paramItem;
        }
    }
}
