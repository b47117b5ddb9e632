using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace QUABETO.ComLib
{
    /// <summary>
    /// Reflection helpers that read and write public properties by name and match property values
    /// against a given value.
    /// </summary>
    public class ModelUtil
    {
        public static List<string> GetPropertiesNames(object item)
        {
            PropertyInfo[] propertyInfos = item.GetType().GetProperties();
            List<string> lReturn = new List<string>();

            foreach (var info in propertyInfos)
            {
                lReturn.Add(info.Name);
            }
            return lReturn;
        }

        /// <summary>
        /// Returns the first property whose value equals val and whose name starts with
        /// prefixProName, or "" when none matches. GetProperties returns properties in no
        /// guaranteed order, so with several matches the result may vary.
        /// </summary>
        public static string GetPropertiesName(object item, object val, string prefixProName = "")
        {
            // get properties of specified type using GetProperties
            PropertyInfo[] propertyInfos = item.GetType().GetProperties();
            foreach (PropertyInfo info in propertyInfos)
            {
                // Only exactly decimal, double, float and int qualify, since FullName is compared
                // to names such as "System.Int32". Nullable and long properties fall through to
                // the string comparison.
                if (info.PropertyType.FullName.Equals(typeof(decimal).ToString()) || info.PropertyType.FullName.Equals(typeof(double).ToString())
                    || info.PropertyType.FullName.Equals(typeof(float).ToString()) || info.PropertyType.FullName.Equals(typeof(int).ToString()))
                {
                    // Both sides are compared as decimals. The property value is formatted
                    // invariantly and read as "en", while a string val is read as "vi", so "1.234"
                    // matches 1234.
                    if ((NumberUtil.ToNumber(Convert.ToString(info.GetValue(item, null), CultureInfo.InvariantCulture), "en") == NumberUtil.ToNumber(Convert.ToString(val, CultureInfo.InvariantCulture), val is string ? "vi" : "en")) && (string.IsNullOrEmpty(prefixProName) || info.Name.IndexOf(prefixProName) == 0))
                    {
                        return info.Name;
                    }
                }
                else
                {
                    if (((info.GetValue(item, null)?.ToString() ?? "").Equals(val?.ToString() ?? "")) && (string.IsNullOrEmpty(prefixProName) || info.Name.IndexOf(prefixProName) == 0))
                    {
                        return info.Name;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Case-insensitive lookup; null when no property matches. Numeric values come back boxed
        /// as decimal, so an int property yields a decimal.
        /// </summary>
        public static object GetValueAt(object item, string proName)
        {
            // get properties of specified type using GetProperties
            PropertyInfo[] propertyInfos = item.GetType().GetProperties();
            foreach (PropertyInfo info in propertyInfos)
            {
                if (info.Name.ToUpper().Equals(proName.ToUpper()))
                {
                    if (info.PropertyType.FullName.Equals(typeof(decimal).ToString()) || info.PropertyType.FullName.Equals(typeof(double).ToString())
                    || info.PropertyType.FullName.Equals(typeof(float).ToString()) || info.PropertyType.FullName.Equals(typeof(int).ToString()))
                    {
                        return NumberUtil.ToNumber(Convert.ToString(info.GetValue(item, null), CultureInfo.InvariantCulture), "en");
                    }
                    return info.GetValue(item, null);
                }
            }
            return null;
        }

        /// <summary>
        /// Case-insensitive. val must be assignable to the property type or SetValue throws.
        /// Returns the same item whether or not a property was set.
        /// </summary>
        public static object SetValueAt(object item, string proName, object val)
        {
            // get properties of specified type using GetProperties
            PropertyInfo[] propertyInfos = item.GetType().GetProperties();
            foreach (PropertyInfo info in propertyInfos)
            {
                if (info.Name.ToUpper().Equals(proName.ToUpper()))
                {
                    info.SetValue(item, val, null);
                    return item;
                }
            }
            return item;
        }
    }
}
