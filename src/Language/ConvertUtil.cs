using System;
using System.Text;

namespace QUABETO.ComLib.Language
{
    /// <summary>
    /// Converts text to and from a "UTF-8 string": text whose characters are the UTF-8 bytes of the real text, one character a byte.
    /// </summary>
    public class ConvertUtil
    {
        /// <summary>
        /// Code page 28591 is ISO-8859-1, which maps each byte 0 to 255 to the character of the
        /// same value and back.
        /// </summary>
        private static readonly Encoding m_objBytes = Encoding.GetEncoding(28591);
        /// <summary>
        /// throwOnInvalidBytes makes bad UTF-8 raise an ArgumentException, and UTF8ToUnicode relies
        /// on that to detect text that is not a byte string.
        /// </summary>
        private static readonly Encoding m_objUTF8 = new UTF8Encoding(false, true);

        public static string UnicodeToUTF8(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            // For example, "é" becomes the bytes C3 A9, which become "Ã©".
            return m_objBytes.GetString(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// Reads a UTF-8 string back; text that is no such byte string comes back unchanged.
        /// </summary>
        public static string UTF8ToUnicode(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            foreach (char c in text)
            {
                // A character above 0xFF cannot stand for a single byte.
                if (c > 0xFF)
                    return text;
            }
            try
            {
                return m_objUTF8.GetString(m_objBytes.GetBytes(text));
            }
            catch (ArgumentException)
            {
                return text;
            }
        }
    }
}
