/*
 * Reads and writes version and update-file settings as dataset XML in a config file under the
 * application's base directory. Load resolves the file, falling back to version.config, and
 * returns a fresh instance (empty on any failure) that remembers which file it came from. The
 * parameterless Save writes that instance back to the remembered name through the static Save,
 * which serializes with ToXML.
 */
using System;
using System.Data;
using QUABETO.ComLib.XML;
using System.Web;
using System.Web.UI.WebControls;
using QUABETO.ComLib.File;

namespace QUABETO.ComLib
{
    public class AutoUpdate
    {
        public AutoUpdate()
        {
            m_strFileName = "";
        }

        public string CURRENT_VERSION { get; set; }
        public string FILE_2_CHECK { get; set; }
        public string FILE_RUN { get; set; }
        public string FILE_2_DOWNLOAD { get; set; }
        public string FILES_UPDATE { get; set; }
        public string UPDATE_DATE { get; set; }

        public override string ToString()
        {
            return "AutoUpdate";
        }
        public string ToXML()
        {
            return DataParse<AutoUpdate>.ToXmlDataSet(this);
        }
        /// <summary>
        /// Relative name of the config file this instance came from; Save uses it, and uses
        /// version.config when it is empty.
        /// </summary>
        private string m_strFileName;

        public AutoUpdate Load(string fileName = "version.config")
        {
            try
            {
                // Trimming backslashes and then combining turns a base such as C:\app\ into
                // C:\app\version.config.
                string _fileName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory.Trim(new char[] { '\\' }), fileName);
                // If the requested file is absent, the default version.config is tried instead.
                if (!FileUtil.Exists(_fileName))
                {
                    fileName = "version.config";
                    _fileName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory.Trim(new char[] { '\\' }), fileName);
                }
                m_strFileName = fileName;
                if (!FileUtil.Exists(_fileName))
                { return new AutoUpdate(); }
                // Parsed values land on a new instance, not on this one, so callers must use the
                // returned object.
                var _fv = DataParse<AutoUpdate>.FromDataSetXml(FileUtil.Read(_fileName));
                if (_fv == null) { _fv = new AutoUpdate(); }
                _fv.m_strFileName = fileName;
                return _fv;
            }
            catch (Exception ex)
            {
                Log.Write("Load", ex.Source, ex.Message, ex.StackTrace);
                return new AutoUpdate();
            }
        }
        public bool Save()
        {
            if (string.IsNullOrEmpty(m_strFileName))
            { m_strFileName = "version.config"; }
            return Save(this, m_strFileName);
        }
        public static bool Save(AutoUpdate au, string file2Save)
        {
            if (au == null) { return false; }
            try
            {
                var strAu = au.ToXML();
                if (string.IsNullOrEmpty(strAu)) { return false; }
                var strLocations = AppDomain.CurrentDomain.BaseDirectory.Trim(new char[] { '\\' });
                // Null input, empty XML or an exception give false; otherwise the result of the
                // write is returned.
                return FileUtil.Write(System.Text.Encoding.UTF8.GetBytes(strAu), System.IO.Path.Combine(strLocations, file2Save));

            }
            catch (Exception ex)
            {
                Log.Write("Save", ex.Source, ex.Message, ex.StackTrace);
                return false;
            }
        }
    }
}
