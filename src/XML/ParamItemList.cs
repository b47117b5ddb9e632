/*
 * A list of ParamItem with a constructor that seeds it with one item, and a static ToXml that
 * concatenates each item's ToXml output inside a single Params root element.
 */
using System.Collections.Generic;
using System.Text;

namespace QUABETO.ComLib.XML
{
    /// <summary>
    /// 参数列表类，Xml参数列表格式如下
    ///<Params>
    ///<ParamItem>
    ///        <ParamName><![CDATA[参数名]]></ParamName> 
    ///        <ParamValue><![CDATA[值]]></ParamValue> 
    ///</ParamItem>
    ///</Params>
    /// </summary>
    public class ParamItemList : List<ParamItem>
    {
        public ParamItemList()
        { }

        public ParamItemList(ParamItem item)
        {
            this.Add(item);
        }

        public static string ToXml(ParamItemList paramList)
        {
            // A null list gives an empty string and an empty list gives "<Params></Params>"; no
            // XML declaration is written, unlike ParamUtil.GenerateXmlParams.
            if (paramList == null)
            {
                return "";
            }
            StringBuilder sbXmlParams = new StringBuilder("<Params>");
            foreach (ParamItem param in paramList)
            {
                sbXmlParams.Append(param.ToXml());
            }
            sbXmlParams.Append("</Params>");
            return sbXmlParams.ToString();
        }
    }
}
