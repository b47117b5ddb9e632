/*
 * A List of ParamAttr whose second constructor starts the list with one given item.
 */
using System.Collections.Generic;

namespace QUABETO.ComLib.XML
{
    /// <summary>
    /// 参数属性列表类
    /// </summary>
    public class ParamAttrList : List<ParamAttr>
    {
        public ParamAttrList()
        { }

        public ParamAttrList(ParamAttr item)
        {
            this.Add(item);
        }
    }
}
