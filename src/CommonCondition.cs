/*
 * Holds default search options for building queries, and uses reflection to create instances of
 * any type with string properties set to empty and common numeric properties set to -1.
 */
using System;
using QUABETO.ComLib.Constants;
using QUABETO.ComLib.XML;
using System.Web;
using System.Web.UI.WebControls;
using QUABETO.ComLib.File;

namespace QUABETO.ComLib
{
    public class CommonCondition
    {
        // mặc định
        public CommonCondition()
        {
            // Conditions default to AND with equality matching, and the ordering fields start as
            // empty strings rather than null.
            OPERATOR = SQLOPERATORS.AND;
            SEARCH_TYPE = SQLSEARCHTYPES.EQUAL;
            ORDER_BY = "";
            ORDER_TYPE = "";
        }

        public string OPERATOR { get; set; }
        public string SEARCH_TYPE { get; set; }
        public string ORDER_BY { get; set; }
        public string ORDER_TYPE { get; set; }
    }
    public class CommonCondition<T>
    {
        /// <summary>
        /// Tạo đối tượng có mặc định kiểu dữ liệu = string là ""
        /// </summary>
        /// <returns></returns>
        public static T Init()
        {
            // T needs a public parameterless constructor; properties of any other type keep the
            // value that constructor gave them.
            T _t = Activator.CreateInstance<T>();
            var pros = _t.GetType().GetProperties();
            foreach (var item in pros)
            {
                // Type.ToString yields the full name, so this matches System.String exactly; a
                // nullable Int32 property matches neither branch.
                if (item.PropertyType.FullName.Equals(typeof(String).ToString()))
                {
                    item.SetValue(_t, "", null);
                }
                else if (item.PropertyType.FullName.Equals(typeof(Decimal).ToString())
                    || item.PropertyType.FullName.Equals(typeof(Int32).ToString())
                    || item.PropertyType.FullName.Equals(typeof(Int64).ToString())
                    || item.PropertyType.FullName.Equals(typeof(Single).ToString())
                    || item.PropertyType.FullName.Equals(typeof(Double).ToString()))
                {
                    // ChangeType converts the Int32 -1 to the property's type, giving -1m for
                    // Decimal or -1.0 for Double, so SetValue receives a value of the matching
                    // type.
                    item.SetValue(_t, Convert.ChangeType(-1, item.PropertyType), null);
                }
            }
            return _t;
        }
    }
}
