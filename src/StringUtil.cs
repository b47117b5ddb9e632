/*
 * Breaks text into display lines, either at a fixed character count or at a pixel width measured
 * with a System.Drawing font. Each public Trunking overload splits the input on '\n' and passes
 * every piece to the matching private TrunkString. TrunkString appends to one shared ArrayList and
 * recurses on what remains after each emitted line. A line is cut after the last space inside the
 * limit when there is one, otherwise mid-word, and the lines are returned in input order as a
 * string array.
 */
using System;
using System.Linq;
using System.Collections;
using System.Drawing;

namespace QUABETO.ComLib
{
    /// <summary>
    /// 字符串工具类
    /// </summary>
    public class StringUtil
    {
        /// <summary>
        /// 字符串主要用于描绘图形文字，当图形文字的长度大于指定长度是被截换。
        /// </summary>
        /// <param name="strSource">字符串的来源</param>
        /// <param name="nLen">指定截取字符串的长度</param>
        /// <returns>字符串数组</returns>
        public static string[] Trunking(string strSource, int nLen)
        {
            ArrayList sa = new ArrayList();
            // Only '\n' splits lines, so "\r\n" input leaves a trailing '\r' on each piece, and it
            // counts toward the length.
            string[] lines = strSource.Split('\n');

            foreach (string s in lines)
            {
                // Each piece adds at least one entry, so an empty piece between two consecutive
                // '\n' survives as a "" row.
                TrunkString(s, nLen, ref sa);
            }

            if (sa != null && sa.Count > 0)
            {
                return (string[])sa.ToArray(typeof(string));
            }

            return null;
        }

        /// <summary>
        /// Image Text Trunking
        /// </summary>
        /// <param name="strSource">source string</param>
        /// <param name="maxWidth">max width</param>
        /// <param name="drawFont">font for drawing </param>
        /// <returns></returns>
        public static string[] Trunking(string strSource, int maxWidth, Font drawFont)
        {
            ArrayList sa = new ArrayList();
            foreach (string s in strSource.Split('\n'))
            {
                TrunkString(s, maxWidth, drawFont, ref sa);
            }
            if (sa != null && sa.Count > 0)
            {
                return (string[])sa.ToArray(typeof(string));
            }
            return null;
        }


        #region private methods

        /// <summary>
        ///  Recursion methods for proposing a string by nlen
        /// </summary>
        /// <param name="strSource">source string</param>
        /// <param name="nLen">max legth in a line string</param>
        /// <param name="arrResult">string array list </param>
        /// <returns>string array list</returns>
        private static int TrunkString(string strSource, int nLen, ref ArrayList arrResult)
        {
            if (arrResult == null)
            {
                arrResult = new ArrayList();
            }
            if (string.IsNullOrEmpty(strSource))
            {
                arrResult.Add("");
                return arrResult.Count;
            }
            if (strSource.Length <= nLen)
            {
                arrResult.Add(strSource);
                return arrResult.Count;
            }
            string sRet = "";
            string strLeft = strSource.Substring(0, nLen);
            // A space just past the limit means the first nLen characters end on a word boundary:
            // "abcdefgh ijk" with nLen 8 gives "abcdefgh", and the remainder " ijk" keeps its
            // leading space.
            if (strSource.Substring(nLen, 1).Equals(" "))
            {
                sRet = strLeft;
                strLeft = "";
            }
            else if (strLeft.IndexOf(' ') < 0)// no space in left
            {
                // A single word longer than nLen is cut hard: "abcdefghij" with nLen 4 yields
                // "abcd", "efgh", "ij".
                sRet = strLeft;
            }
            else
            {
                // Drops the partial last word: "hello world foo" with nLen 8 gives strLeft "hello
                // wo", split to ["hello","wo"]; the last slot is blanked and Join gives "hello "
                // with its trailing space. The full result is "hello ", "world ", "foo".
                string[] vals = strLeft.Split(' ');
                strLeft = vals[vals.Length - 1];
                vals[vals.Length - 1] = "";
                sRet = string.Join(" ", vals);
            }
            arrResult.Add(sRet);
            // The remainder is cut from the original string by the emitted line's length, not
            // taken from strLeft.
            strLeft = strSource.Substring(sRet.Length);
            if (!string.IsNullOrEmpty(strLeft))
            {
                TrunkString(strLeft, nLen, ref arrResult);
            }

            return arrResult.Count;
        }

        /// <summary>
        /// TrunkString(Recursion)
        /// </summary>
        /// <param name="strSource">source string</param>
        /// <param name="maxWidth">max width</param>
        /// <param name="drawFont">draw font</param>
        /// <param name="arrResult">string array list</param>
        /// <returns>string array list</returns>
        private static int TrunkString(string strSource, int maxWidth, Font drawFont, ref ArrayList arrResult)
        {
            if (arrResult == null)
            {
                arrResult = new ArrayList();
            }
            if (string.IsNullOrEmpty(strSource))
            {
                arrResult.Add("");
                return arrResult.Count;
            }
            string sRet = "";
            string strLeft = "";
            int length = 0;
            // The 1x1 bitmap only supplies a Graphics for MeasureString; each recursive call
            // creates and disposes its own, the early return included.
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                if (graphics.MeasureString(strSource, drawFont).Width <= maxWidth)
                {
                    arrResult.Add(strSource);
                    return arrResult.Count;
                }

                // Keeps the characters before the first prefix whose width reaches maxWidth. The
                // last iteration measures the whole string, which already failed the fit test, so
                // the loop always breaks and sets length.
                for (int i = 0, j = strSource.Length; i < j; i++)
                {
                    if (graphics.MeasureString(strSource.Substring(0, i + 1), drawFont).Width >= maxWidth)
                    {
                        strLeft = strSource.Substring(0, i);
                        length = i;
                        break;
                    }
                }
            }
            // From here the word-boundary rules match the character-count overload, with length in
            // place of nLen.
            if (strSource.Substring(length, 1).Equals(" "))
            {
                sRet = strLeft;
                strLeft = "";
            }
            else if (strLeft.IndexOf(' ') < 0)// no space in left
            {
                sRet = strLeft;
            }
            else
            {
                string[] vals = strLeft.Split(' ');
                strLeft = vals[vals.Length - 1];
                vals[vals.Length - 1] = "";
                sRet = string.Join(" ", vals);
            }
            if (sRet.Length == 0)// not even one character fits: one character a line
            {
                sRet = strSource.Substring(0, 1);
            }

            arrResult.Add(sRet);
            strLeft = strSource.Substring(sRet.Length);
            if (!string.IsNullOrEmpty(strLeft))
            {
                TrunkString(strLeft, maxWidth, drawFont, ref arrResult);
            }
            return arrResult.Count;
        }

        #endregion
    }
}
