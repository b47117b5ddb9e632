/*
 * A plain holder of six string properties describing a parameter, with no behaviour beyond get and
 * set.
 */
using System;

namespace QUABETO.ComLib.XML
{
    /// <summary>
    /// 参数属性类
    /// </summary>
    public class ParamAttr
    {
        public ParamAttr()
        { }

        public string Name { get; set; }

        public string FName { get; set; }

        public string Type { get; set; }

        public string Default { get; set; }

        public string Value { get; set; }

        public string Description { get; set; }
    }
}
