using System;
using QUABETO.ComLib.File;
using QUABETO.ComLib.Security;
using QUABETO.ComLib.XML;

namespace QUABETO.ComLib
{
    public class License
    {
        public License()
        {
            m_strFileName = "System.Web.Ls.dll";
        }

        private string m_strFileName;
        private string m_strKey;
        public string FILENAME
        {
            get { return m_strFileName; }
            set { m_strFileName = value; }
        }

        public string KEYS
        {
            get { return m_strKey; }
            set { m_strKey = value; }
        }

        /// <summary>
        /// Looks for FILENAME in bin, then for the default name in bin, then for the default name
        /// in the application base directory; taking a fallback resets FILENAME to the default. A
        /// new instance with null KEYS comes back when no file exists, when parsing yields null or
        /// when anything throws, so callers always get a non-null License.
        /// </summary>
        public License Load()
        {
            try
            {
                string filePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory.ToString().Trim('\\'), "bin", m_strFileName);
                if (!QUABETO.ComLib.File.FileUtil.Exists(filePath))
                {
                    m_strFileName = "System.Web.Ls.dll";
                    filePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory.ToString().Trim('\\'), "bin", m_strFileName);
                    if (!QUABETO.ComLib.File.FileUtil.Exists(filePath))
                    {
                        filePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory.ToString().Trim('\\'), m_strFileName);
                    }
                }


                if (!QUABETO.ComLib.File.FileUtil.Exists(filePath))
                {
                    // Save writes to the base directory, not bin, so a later Load finds that file
                    // by the third path.
                    Save();
                    return new License();
                }
                string sdata = QUABETO.ComLib.File.FileUtil.Read(filePath);
                License result = QUABETO.ComLib.XML.DataParse<License>.FromDataSetXml(sdata);
                if (result == null)
                {
                    return new License();
                }
                return result;
            }
            catch (Exception ex)
            {
                QUABETO.ComLib.File.Log.Write("Load", ex.Source, ex.Message, ex.StackTrace);
                return new License();
            }
        }

        public bool Compare(string val, string publicKey)
        {
            if (string.IsNullOrEmpty(val))
            {
                return false;
            }
            val = val.Replace("www.", "");
            if (val.ToLower().Equals("localhost"))
            {
                return true;
            }
            License _lic = Load();
            bool bValid = GetReturn(val, publicKey, _lic.KEYS);
            if (!bValid)
            {
                string[] aParts = val.Split('.');
                if (aParts.Length > 1)
                {
                    aParts[0] = "";
                    bValid = GetReturn(string.Join(".", aParts).Trim('.'), publicKey, _lic.KEYS);
                }
            }
            return bValid;
        }

        private bool GetReturn(string val, string publicKey, string strKeys)
        {
            if (string.IsNullOrEmpty(strKeys))
            {
                return false;
            }

            string[] keys = strKeys.Split(';');
            if (keys == null || keys.Length < 1)
            {
                return false;
            }
            // Keys are compared whole and with case. With a 40-character hash, the characters at
            // indexes 20 and 21 are added at the front and back, giving a 42-character string to
            // match.
            string encryptVal = QUABETO.ComLib.Security.Cryptography.CalcHMACSHA1(val, publicKey);
            string c_1 = encryptVal.Substring(encryptVal.Length / 2, 1);
            string c_2 = encryptVal.Substring(encryptVal.Length / 2 + 1, 1);
            encryptVal = c_1 + encryptVal + c_2;
            foreach (string key in keys)
            {
                if (encryptVal.Equals(key))
                {
                    return true;
                }
            }
            return false;

        }

        public bool Save()
        {
            try
            {
                // CreateXml is passed an empty string, so the written file always holds an empty
                // KEYS element whatever the KEYS property holds.
                string xmlString = CreateXml("");
                string filePath = AppDomain.CurrentDomain.BaseDirectory.ToString().Trim('\\');
                return QUABETO.ComLib.File.FileUtil.Write(System.Text.Encoding.UTF8.GetBytes(xmlString), System.IO.Path.Combine(filePath, m_strFileName));
            }
            catch (Exception ex)
            {
                QUABETO.ComLib.File.Log.Write("Save", ex.Source, ex.Message, ex.StackTrace);
                return false;
            }
        }

        private string CreateXml(string key)
        {
            System.Text.StringBuilder xmlString = new System.Text.StringBuilder("<NewDataSet>");
            xmlString.Append("<Table>");
            xmlString.Append("<KEYS>" + key + "</KEYS>");
            xmlString.Append("</Table></NewDataSet>");
            return xmlString.ToString();
        }
    }
}
