/*
 * Converts date and time text between compact digit forms such as yyyyMMddHHmmss and
 * slash-separated day-first forms, and formats DateTime values into the same set of format names.
 * GetDate(string, string) picks a path by separator: text containing '/' or '-' goes to
 * GetDateFromDDMMYYYY, which splits it into day, month and year segments, while digit-only text
 * goes to GetDateFromYYYYMMDD, which reads fixed character positions. Both paths hand any time
 * part to FormatTime. GetYear through GetSesscond strip separators with CleanSpare and read fixed
 * positions of year-first digits, and GetDateEx combines them to build a DateTime. Every member is
 * static and no state is shared.
 */
using System;

namespace QUABETO.ComLib.DateTime
{
    /// <summary>
    /// 日期时间转换
    /// </summary>
    public class DateTimeConvert
    {
        /// <summary>
        /// Removes spaces, slashes, hyphens and colons so the positional reads line up, e.g.
        /// "2006-07-08 12:30:45" becomes "20060708123045".
        /// </summary>
        private static string CleanSpare(string strDate)
        {
            strDate = strDate.Replace(" ", "");
            strDate = strDate.Replace("/", "");
            strDate = strDate.Replace("-", "");
            strDate = strDate.Replace(":", "");
            return strDate;
        }

        /// <summary>
        /// 取当前时间对应的所需数据通用函数
        /// </summary>
        /// <param name="strDate">当前时间</param>
        /// <returns>显示日期，形如08/07/2006</returns>
        public static string GetDate(String strDate)
        {
            if (string.IsNullOrEmpty(strDate)) return "";
            strDate = strDate.Trim();

            // Input is read as year-first digits: "20060708" gives "08/07/2006". Anything under 8
            // characters after trimming gives "" instead of reaching Substring.
            if (strDate.Length < 8) return "";

            return strDate.Substring(6, 2) + "/" + strDate.Substring(4, 2) + "/" + strDate.Substring(0, 4);
        }

        /// <summary>
        /// 取当前时间对应的所需数据通用函数
        /// </summary>
        /// <param name="strDate">当前时间</param>
        /// <param name="formatToGet">预期的日期格式</param>
        /// <returns>显示日期，究竟显示为何格式终取决于formatToGet的值</returns>
        public static string GetDate(string strDate, string formatToGet)
        {
            if (string.IsNullOrEmpty(strDate)) return "";
            strDate = strDate.Trim();

            // Inputs under 6 characters return "" before either branch, so the position-based
            // parser never sees fewer than six characters.
            if (strDate.Length < 6) return "";


            // Hyphens become slashes so that a single separator test picks the branch. Formats
            // that return the text unchanged therefore hand back a hyphenated input
            // slash-separated.
            strDate = strDate.Replace("-", "/");
            if (strDate.IndexOf("/") > -1)
            {
                return GetDateFromDDMMYYYY(strDate, formatToGet);
            }
            else
            {
                return GetDateFromYYYYMMDD(strDate, formatToGet);
            }
        }

        /// <summary>
        /// Segments are always read as day, month and year in that order, whichever of them has
        /// four digits.
        /// </summary>
        private static string GetDateFromDDMMYYYY(string strDate, string formatToGet)
        {
            // Anything after the first space is treated as the time part, and strDateArray[1]
            // reaches FormatTime only when it exists.
            string[] strDateArray = strDate.Split(new char[] { ' ' });
            string[] strDateSegment = strDateArray[0].Split(new char[] { '/' });
            if (strDateSegment == null || strDateSegment.Length != 3)
            {
                strDateSegment = strDate.Split(new char[] { '-' });
            }

            // Without exactly three segments the result is "", so an input like "08/07" gives an
            // empty string for every format.
            if (strDateSegment == null || strDateSegment.Length != 3)
            {
                return "";
            }

            switch (formatToGet)
            {
                case "dd/MM/yyyy":
                case "dd/MM/yyyy HH:mm:ss":
                    // These two formats return the input as given, with no zero padding:
                    // "8/7/2006" stays "8/7/2006".
                    return strDate;
                case "yyMM":
                    // The year is padded to four digits before its last two are taken, so "2006"
                    // gives "06" and "6" also gives "06" from "0006".
                    return strDateSegment[2].PadLeft(4, '0').Substring(2, 2)
                        + strDateSegment[1].PadLeft(2, '0');
                case "yyMMdd":
                    return strDateSegment[2].PadLeft(4, '0').Substring(2, 2)
                        + strDateSegment[1].PadLeft(2, '0')
                        + strDateSegment[0].PadLeft(2, '0');
                case "yyyy":
                    return strDateSegment[2].PadLeft(4, '0');
                case "yyyyMM":
                    return strDateSegment[2].PadLeft(4, '0')
                        + strDateSegment[1].PadLeft(2, '0');
                case "yyyyMMdd":
                    return strDateSegment[2].PadLeft(4, '0')
                        + strDateSegment[1].PadLeft(2, '0')
                        + strDateSegment[0].PadLeft(2, '0');
                case "yyyyMMddHHmmss":
                    // Example: "8/7/2006 9:5:3" gives "2006" + "07" + "08" + FormatTime("9:5:3",
                    // "") = "090503", i.e. "20060708090503". With no time part, "000000" is
                    // appended.
                    return strDateSegment[2].PadLeft(4, '0')
                        + strDateSegment[1].PadLeft(2, '0')
                        + strDateSegment[0].PadLeft(2, '0')
                        + (strDateArray.Length > 1 ? FormatTime(strDateArray[1], "") : "000000");
                case "HH:mm:ss":
                    return strDateArray.Length > 1 ? FormatTime(strDateArray[1], ":") : "00:00:00";
                case "HHmmss":
                    return strDateArray.Length > 1 ? FormatTime(strDateArray[1], "") : "000000";
                case "MM/yyyy":
                    return strDateSegment[1].PadLeft(2, '0') + "/" + strDateSegment[2].PadLeft(4, '0');
                case "MMdd":
                    return strDateSegment[1].PadLeft(2, '0') + strDateSegment[0].PadLeft(2, '0');
                case "dd/MM":
                    return strDateSegment[0].PadLeft(2, '0') + "/" + strDateSegment[1].PadLeft(2, '0');
                // A single space and any unknown format both return the slash-normalised input.
                case " ":
                    return strDate;
                default:
                    return strDate;
            }
        }

        /// <summary>
        /// Reads fixed positions of a yyyyMMdd[HHmmss] digit string. A case whose length guard
        /// fails breaks out, and the method returns the input unchanged.
        /// </summary>
        private static string GetDateFromYYYYMMDD(string strDate, string formatToGet)
        {
            switch (formatToGet)
            {
                case "MM/yyyy":
                    if (strDate.Length > 5)
                    {
                        return strDate.Substring(4, 2) + "/"
                            + strDate.Substring(0, 4);
                    }
                    break;
                case "dd/MM/yyyy":
                    if (strDate.Length > 7)
                    {
                        return strDate.Substring(6, 2) + "/"
                            + strDate.Substring(4, 2) + "/"
                            + strDate.Substring(0, 4);
                    }
                    break;
                case "dd/MM/yyyy HH:mm:ss":
                    if (strDate.Length > 7)
                    {
                        return strDate.Substring(6, 2) + "/"
                            + strDate.Substring(4, 2) + "/"
                            + strDate.Substring(0, 4) + " "
                            + (strDate.Length > 8 ? FormatTime(strDate.Substring(8), ":") : "00:00:00");
                    }
                    break;
                case "HHmmss":
                    // Needs a time part after the eight date digits, so "20060708" alone fails the
                    // guard and comes back unchanged.
                    if (strDate.Length > 8)
                    {
                        return FormatTime(strDate.Substring(8), "");
                    }
                    break;
                case "HH:mm:ss":
                    if (strDate.Length > 8)
                    {
                        return FormatTime(strDate.Substring(8), ":");
                    }
                    break;
                case "MMdd":
                    if (strDate.Length > 7)
                    {
                        return strDate.Substring(4, 2) + strDate.Substring(6, 2);
                    }
                    break;
                case "dd/MM":
                    if (strDate.Length > 7)
                    {
                        return strDate.Substring(6, 2) + "/" + strDate.Substring(4, 2);
                    }
                    break;
                case "yyMM":
                    if (strDate.Length > 5)
                    {
                        // yyMM and yyMMdd drop the century: "20060708" gives "0607" and "060708".
                        return strDate.Substring(2, 4);
                    }
                    break;
                case "yyMMdd":
                    if (strDate.Length > 7)
                    {
                        return strDate.Substring(2, 6);
                    }
                    break;
                case "yyyy":
                case "yyyyMM":
                case "yyyyMMdd":
                    // Takes at most as many leading characters as the format has and right-pads
                    // with '0'. So "200607" with "yyyyMMdd" gives "20060700", and "20060708" with
                    // "yyyy" gives "2006".
                    return strDate.Substring(0, Math.Min(formatToGet.Length, strDate.Length)).PadRight(formatToGet.Length, '0');
                case "yyyyMMddHHmmss":
                    // Shorter input is right-padded with zeros, so "20060708" gives
                    // "20060708000000". Input of full length or longer falls through and is
                    // returned as is, not truncated.
                    if (strDate.Length < formatToGet.Length)
                    {
                        return strDate.PadRight(formatToGet.Length, '0');
                    }
                    break;
                case " ":
                    return strDate;
                default:
                    return strDate;
            }
            return strDate;
        }

        /// <summary>
        /// Normalises a time to two-digit parts joined by strSeparate.
        /// </summary>
        private static string FormatTime(string strTime, string strSeparate)
        {
            string strFormat = "";
            // Colon-separated text is handled part by part: "9:5:3" with "" gives "090503". The
            // test is > 0, so text starting with ':' takes the positional branches instead.
            if (strTime.IndexOf(':') > 0)
            {
                string[] strDrillTime = strTime.Split(new char[] { ':' });
                if (strDrillTime.Length > 0)
                {
                    string strTemp = "";
                    for (int i = 0; i < strDrillTime.Length; i++)
                    {
                        strFormat = strFormat + strTemp + strDrillTime[i].PadLeft(2, '0');
                        strTemp = strSeparate;
                    }
                }
            }
            else if (strTime.Length > 4)
            {//HHmmss
                // Digits without colons are cut at positions 2 and 4. The remainder is
                // left-padded, so a 5-character "12304" becomes "12" + sep + "30" + sep + "04".
                strFormat = strTime.Substring(0, 2) + strSeparate + strTime.Substring(2, 2) + strSeparate + strTime.Substring(4).PadLeft(2, '0');
            }
            else if (strTime.Length > 2)
            {//HHmm
                // Three or four digits are read as hours then minutes: "123" gives "12" + sep +
                // "03".
                strFormat = strTime.Substring(0, 2) + strSeparate + strTime.Substring(2).PadLeft(2, '0');
            }
            else if (strTime.Length > 0)
            {//HH
                // One or two digits are read as hours only and the separator is not used: "9"
                // gives "09". Empty input falls through every branch and returns "".
                strFormat = strTime.Substring(0).PadLeft(2, '0');
            }
            return strFormat;
        }

        /// <summary>
        /// 获取日历中特定日期
        /// </summary>
        /// <param name="dt">特定的一天</param>
        public static string GetDate(System.DateTime dt)
        {
            // "0#" pads day and month to two digits (day 8 gives "08"); the year is written
            // without padding.
            int day = dt.Day;
            int month = dt.Month;
            int year = dt.Year;
            return day.ToString("0#") + "/" + month.ToString("0#") + "/" + year.ToString();
        }

        /// <summary>
        /// 获取日历中特定日期
        /// </summary>
        public static string GetDate(System.DateTime dt, string formatToGet)
        {
            int day = dt.Day;
            int month = dt.Month;
            int year = dt.Year;
            int hour = dt.Hour;
            int min = dt.Minute;
            int sec = dt.Second;

            switch (formatToGet)
            {
                case "yyMM":
                    // The year's text is cut after its first two characters. So 2006 gives "06",
                    // month 7 gives "07", and the result is "0607".
                    return year.ToString().Substring(2) + month.ToString("0#");
                case "yyMMdd":
                    return year.ToString().Substring(2) + month.ToString("0#") + day.ToString("0#");
                case "yyyy":
                    return year.ToString();
                case "yyyyMM":
                    return year.ToString() + month.ToString("0#");
                case "dd/MM/yyyy":
                    return day.ToString("0#") + "/" + month.ToString("0#") + "/" + year.ToString();
                case "dd/MM/yyyy HH:mm:ss":
                    return day.ToString("0#") + "/" + month.ToString("0#") + "/" + year.ToString()
                        + " " + hour.ToString("0#") + ":" + min.ToString("0#") + ":" + sec.ToString("0#");
                case "yyyyMMdd":
                    return year.ToString() + month.ToString("0#") + day.ToString("0#");
                case "yyyyMMddHHmmss":
                    return year.ToString() + month.ToString("0#") + day.ToString("0#")
                        + hour.ToString("0#") + min.ToString("0#") + sec.ToString("0#");
                case "HH:mm:ss":
                    return hour.ToString("0#") + ":" + min.ToString("0#") + ":" + sec.ToString("0#");
                case "HHmmss":
                    return hour.ToString("0#") + min.ToString("0#") + sec.ToString("0#");
                case "MMdd":
                    return month.ToString("0#") + day.ToString("0#");
                case "dd/MM":
                    return day.ToString("0#") + "/" + month.ToString("0#");
                case "MM/yyyy":
                    return month.ToString("0#") + "/" + year.ToString();
                case " ":
                    // Blank and unrecognised formats fall back to ToShortDateString, whose layout
                    // follows the current culture rather than a fixed pattern.
                    return dt.ToShortDateString();
                default:
                    break;
            }
            return dt.ToShortDateString();
        }

        /// <summary>
        /// Builds a DateTime from day-first text ("08/07/2006 12:30:45", or with '-') or from
        /// year-first digits ("20060708123045"). Null, empty or under-8-character input yields the
        /// default DateTime (year 1, midnight). Int32.Parse and the DateTime constructor throw on
        /// non-numeric or out-of-range segments, so malformed text raises an exception instead of
        /// returning the default.
        /// </summary>
        public static System.DateTime GetDateEx(string strDate)
        {
            if (string.IsNullOrEmpty(strDate)) return new System.DateTime();
            strDate = strDate.Trim();

            if (strDate.Length < 8) return new System.DateTime();

            // Only the text before the first space is split, so the time part stays out of the
            // date segments.
            string[] dateSegment = strDate.Split(' ')[0].Split("/".ToCharArray());
            if ((dateSegment == null) || (dateSegment.Length < 3))
            {
                dateSegment = strDate.Split(' ')[0].Split("-".ToCharArray());
            }
            // Spaces are removed before the positional fallback and the time readers. "08/07/2006
            // 12:30:45" becomes "08/07/200612:30:45", which CleanSpare later turns into
            // "08072006123045", with hour "12" at position 8.
            strDate = strDate.Replace(" ", "");
            if ((dateSegment == null) || (dateSegment.Length < 3))
            {
                // Fallback for digit-only input: "20060708" yields "08", "07", "2006", in the same
                // day, month, year order as the split paths.
                dateSegment = new string[] { strDate.Substring(6, 2), strDate.Substring(4, 2), strDate.Substring(0, 4) };
            }

            // 转换为实际日期，注意，格式为dd/MM/yyyy
            return new System.DateTime(
                Int32.Parse(dateSegment[2]),
                Int32.Parse(dateSegment[1]),
                Int32.Parse(dateSegment[0]),
                GetHour(strDate),
                GetMinute(strDate),
                GetSesscond(strDate));
        }

        /// <summary>
        /// 取用/分隔的日期中的年份(YYYY/MM/DD)
        /// </summary>
        /// <param name="strDate">连续日期</param>
        /// <returns>YYYY</returns>
        public static int GetYear(string strDate)
        {
            // All these readers assume year-first text: "2006-07-08" cleans to "20060708" and
            // gives 2006, while "08/07/2006" would read "0807". Parsing goes through
            // NumberUtil.TryParseInt with 0 as the second argument.
            if (string.IsNullOrEmpty(strDate)) return 0;
            strDate = strDate.Trim();

            if (strDate.Length < 4) return 0;

            strDate = CleanSpare(strDate);
            return NumberUtil.TryParseInt(strDate.Substring(0, 4), 0);
        }

        /// <summary>
        /// 取用/分隔的日期中的月份(YYYY/MM/DD)
        /// </summary>
        /// <param name="strDate">连续日期</param>
        /// <returns>MM</returns>
        public static int GetMonth(string strDate)
        {
            if (string.IsNullOrEmpty(strDate)) return 0;
            strDate = strDate.Trim();

            strDate = CleanSpare(strDate);
            // The length check comes after cleaning, so "2006-07" cleans to six digits and yields
            // month "07".
            if (strDate.Length < 6) return 0;

            return NumberUtil.TryParseInt(strDate.Substring(4, 2), 0);
        }

        /// <summary>
        /// 取用/分隔的日期中的日期(YYYY/MM/DD)
        /// </summary>
        /// <param name="strDate">连续日期</param>
        /// <returns>DD</returns>
        public static int GetDay(string strDate)
        {
            if (string.IsNullOrEmpty(strDate)) return 0;
            strDate = strDate.Trim();

            strDate = CleanSpare(strDate);
            // Needs eight digits after cleaning; "2006-07-08" gives "08".
            if (strDate.Length < 8) return 0;

            return NumberUtil.TryParseInt(strDate.Substring(6, 2), 0);
        }

        public static int GetHour(string strDate)
        {
            if (string.IsNullOrEmpty(strDate)) return 0;
            strDate = strDate.Trim();
            // Here the length is checked on the trimmed text before separators are removed. So
            // "2006-07-08 12:30" (16 characters) passes, cleans to "200607081230" and gives hour
            // "12".
            if (strDate.Length < 14) return 0;

            strDate = CleanSpare(strDate);
            return NumberUtil.TryParseInt(strDate.Substring(8, 2), 0);
        }

        public static int GetMinute(string strDate)
        {
            if (string.IsNullOrEmpty(strDate)) return 0;
            strDate = strDate.Trim();
            if (strDate.Length < 14) return 0;

            strDate = CleanSpare(strDate);
            // Uses the same check as GetHour; the example there gives minute "30".
            return NumberUtil.TryParseInt(strDate.Substring(10, 2), 0);
        }

        public static int GetSesscond(string strDate)
        {
            if (string.IsNullOrEmpty(strDate)) return 0;
            strDate = strDate.Trim();
            strDate = CleanSpare(strDate);
            // Unlike GetHour and GetMinute, the length is checked after cleaning. So "2006-07-08
            // 12:30" has only 12 digits and yields 0 seconds, while "2006-07-08 12:30:45" gives
            // 45.
            if (strDate.Length < 14) return 0;

            return NumberUtil.TryParseInt(strDate.Substring(12, 2), 0);
        }
    }
}
