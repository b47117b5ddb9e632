/*
 * Converts between number strings and decimals in two notations: "en" uses period decimals with
 * comma grouping, and "vi" uses the reverse. It also parses strings to numeric types with fallback
 * defaults. ToNumber and ToString first probe the current culture by parsing "1,11". They then
 * rewrite separators so the framework parser or formatter, which follows that culture, sees its
 * own convention. DetectLanguage guesses the notation when ToNumber gets no language.
 */
using System;

namespace QUABETO.ComLib
{
    public class NumberUtil
    {
        /// <summary>
        /// Static, so one value is shared by every caller and thread in the process.
        /// </summary>
        private static string m_strLanguage = "";

        public static void SetLanguage(string newLanguage)
        {
            m_strLanguage = newLanguage;
        }

        public static string GetLanguage()
        {
            return m_strLanguage;
        }

        /// <summary>
        /// Gets the actual language from the number string format.
        /// 1) en is English.
        ///   Float digit separator is . (period)
        ///   Integer separator is , (comma)
        /// 2) vi: is Vietnamese.
        ///   Float digit separator is , (comma)
        ///   Integer separator is . (period)
        /// </summary>
        /// <param name="value">The number string value</param>
        /// <returns></returns>
        private static string DetectLanguage(string value)
        {
            // Worked cases: "1.234.567" is vi (more than one period) and "1,234,567" is en.
            // "1,234.5" is en because the period comes last. "1.5" and "1.234" are en, since the
            // fraction is not three digits or the integer part is under three. "123.456" is vi,
            // and so are "1,5" and "12".
            string[] aV = value.Split('.');
            if (aV.Length > 2)
            {
                return "vi";
            }
            aV = value.Split(',');
            if (aV.Length > 2)
            {
                return "en";
            }

            if (value.Split('.').Length == 2 && value.Split(',').Length == 2)
            {
                if (value.IndexOf(".") > value.IndexOf(","))
                {
                    return "en";
                }
                return "vi";
            }
            else if (value.Split('.').Length == 2)
            {
                if (value.Split('.')[1].Length != 3 || value.Split('.')[0].Length < 3)
                {
                    return "en";
                }
                return "vi";
            }
            else if (value.Split(',').Length == 2)
            {
                return "vi";
            }
            return "vi";
        }

        /// <summary>
        /// To Number value as a decimal.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="fromLanguage"></param>
        /// <returns></returns>
        public static decimal ToNumber(string value, string fromLanguage = "vi")
        {
            if (string.IsNullOrEmpty(value))
            {
                return decimal.Zero;
            }
            // Detection runs only for null or empty; the default argument is "vi", and any value
            // other than "en" is treated as vi.
            if (string.IsNullOrEmpty(fromLanguage))
            {
                fromLanguage = DetectLanguage(value);
            }
            // decimal.Parse follows the current culture. Where comma is the decimal mark, "1,11"
            // parses to 1.11 and prints back as "1,11". Where comma groups digits, it parses as
            // 111 and prints "111", so the else branch runs.
            decimal decPointTest = decimal.Parse("1,11");
            string strValue = "";
            decimal output = decimal.Zero;
            if (decPointTest.ToString().Equals("1,11"))
            {
                if (fromLanguage.ToLower().Equals("en"))
                {
                    // Under a comma-decimal culture, en "1,234.5" loses its commas to give
                    // "1234.5". The period then becomes a comma, giving "1234,5", which parses to
                    // 1234.5.
                    strValue = value.Replace(",", "").Replace(".", ",");
                }
                else
                {
                    strValue = value.Replace(".", "");
                }
            }
            else
            {
                if (fromLanguage.ToLower().Equals("en"))
                {
                    strValue = value.Replace(",", "");
                }
                else
                {
                    // Under a period-decimal culture, vi "1.234,5" becomes "1234,5" and then
                    // "1234.5".
                    strValue = value.Replace(".", "").Replace(",", ".");
                }
            }
            // A failed parse leaves output at zero, so unreadable input returns 0 rather than
            // throwing.
            decimal.TryParse(strValue, out output);
            return output;
        }

        /// <summary>
        /// To String value as a string.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="toLanguage"></param>
        /// <param name="digits"></param>
        /// <param name="bShowZeroDigit"></param>
        /// <returns></returns>
        public static string ToString(decimal value, string toLanguage = "vi", int digits = 0, bool bShowZeroDigit = false)
        {
            if (string.IsNullOrEmpty(toLanguage))
            {
                toLanguage = "vi";
            }
            decimal decPointTest = decimal.Parse("1,11");
            string strValue = "";
            // '0' always prints the given number of decimals, while '#' drops trailing zeros.
            // Digits of 0 or less print no fraction.
            char strDigit = bShowZeroDigit ? '0' : '#';
            if (decPointTest.ToString().Equals("1,11"))
            {
                strValue = digits > 0 ? ("#,##0." + ("".PadRight(digits, strDigit))) : "#,#0";
                if (toLanguage.ToLower().Equals("en"))
                {
                    return value.ToString(strValue).Replace(".", ";").Replace(",", ".").Replace(";", ",");
                }
                return value.ToString(strValue);
            }
            else
            {
                strValue = digits > 0 ? ("#,##0." + ("".PadRight(digits, strDigit))) : "#,##0";
                if (toLanguage.ToLower().Equals("en"))
                {
                    return value.ToString(strValue);
                }
                // Period and comma are swapped through a ';' placeholder so one replacement does
                // not undo the other. For example, 1234.5 with digits 2 and zero digits shown
                // formats as "1,234.50" and comes out "1.234,50".
                return value.ToString(strValue).Replace(",", ";").Replace(".", ",").Replace(";", ".");
            }
        }

        /// <summary>
        /// Parse Integer
        /// </summary>
        /// <param name="val"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static int TryParseInt(string val, int def = 0)
        {
            // Null or empty returns def. A positive def also replaces any parsed value of zero or
            // less, and a failed parse leaves zero. So TryParseInt("abc", 5) and TryParseInt("-3",
            // 5) both give 5, while TryParseInt("-3") gives -3.
            if (string.IsNullOrEmpty(val))
            {
                return def;
            }
            int iVal = 0;
            int.TryParse(val, out iVal);
            if (iVal <= 0 && def > 0)
            {
                return def;
            }
            return iVal;
        }

        /// <summary>
        /// Parse Long
        /// </summary>
        /// <param name="val"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static long TryParseLong(string val, long def = 0)
        {
            if (string.IsNullOrEmpty(val))
            {
                return def;
            }
            long iVal = 0;
            long.TryParse(val, out iVal);
            if (iVal <= 0 && def > 0)
            {
                return def;
            }
            return iVal;
        }

        /// <summary>
        /// Parse Decimal value
        /// </summary>
        /// <param name="val"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static decimal TryParseDecimal(string val, decimal def = decimal.Zero)
        {
            // Same default rule as TryParseInt. The parse uses the current culture's separators as
            // given, with no rewriting.
            if (string.IsNullOrEmpty(val))
            {
                return def;
            }
            decimal iVal = decimal.Zero;
            decimal.TryParse(val, out iVal);
            if (iVal <= decimal.Zero && def > decimal.Zero)
            {
                return def;
            }
            return iVal;
        }

        /// <summary>
        /// Parse float value
        /// </summary>
        /// <param name="val"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static float TryParseFloat(string val, float def = 0)
        {
            if (string.IsNullOrEmpty(val))
            {
                return def;
            }
            float iVal = 0;
            float.TryParse(val, out iVal);
            if (iVal <= 0 && def > 0)
            {
                return def;
            }
            return iVal;
        }

        /// <summary>
        /// Parse double value
        /// </summary>
        /// <param name="val"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static double TryParseDouble(string val, double def = 0)
        {
            if (string.IsNullOrEmpty(val))
            {
                return def;
            }
            double iVal = 0;
            double.TryParse(val, out iVal);
            if (iVal <= 0 && def > 0)
            {
                return def;
            }
            return iVal;
        }
        /// <summary>
        /// Parse to boolean value.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static bool TryParseBool(string val)
        {
            // bool.TryParse accepts only "true" or "false", in any letter case; anything else
            // returns false.
            if (string.IsNullOrEmpty(val))
            {
                return false;
            }
            bool iVal = false;
            bool.TryParse(val, out iVal);
            return iVal;
        }
    }
}
