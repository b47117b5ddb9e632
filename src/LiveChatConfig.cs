/*
 * Keeps live chat settings, one entry per CHAT_TYPE, in an XML file under the application base
 * directory. Load reads every entry through DataParse, and Get picks one entry by type. Update
 * loads the list, inserts or overwrites the entry matching this instance's type and rewrites the
 * whole file, so entries of other types are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;


using QUABETO.ComLib.XML;
using QUABETO.ComLib.File;

namespace QUABETO.ComLib
{
    public class LiveChatConfig
    {
        /// <summary>
        /// The file name is relative to the base directory; it is livechat.config unless the
        /// constructor is given another name.
        /// </summary>
        private string m_strFileName = "";

        public LiveChatConfig() {
            m_strFileName = "livechat.config";
        }

        public LiveChatConfig(string fileName) {
            m_strFileName = fileName;
        }

        public int CHAT_TYPE { get; set; }

        public string CHAT_SERVER_URL { get; set; }

        public string CHAT_GROUP { get; set; }

        public string MERCHANT_ID { get; set; }


        public List<LiveChatConfig> Load() {
            try {
                // Backslashes are trimmed from both ends of the base directory before combining. A
                // missing file gives an empty list, while an exception gives null, which Update
                // treats as a failure.
                string strFileFullName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory.Trim(new char[] { '\\' }), m_strFileName);
                if (!FileUtil.Exists(strFileFullName)) {
                    return new List<LiveChatConfig>();
                }

                return DataParse<LiveChatConfig>.FromDataSetXml2List(FileUtil.Read(strFileFullName));

            }
            catch (Exception ex) {
                Log.Write("Load", ex.Source, ex.Message, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// A type below 1 gives null, and a null or empty list triggers a fresh Load.
        /// SingleOrDefault returns null when no entry matches and throws when two entries share the
        /// type.
        /// </summary>
        public LiveChatConfig Get(int chatType,List<LiveChatConfig> lstLiveChatConfig = null) {
            if (chatType < 1) {
                return null;
            }
            if (lstLiveChatConfig == null || lstLiveChatConfig.Count == 0) {
                lstLiveChatConfig = Load();
            }

            if (lstLiveChatConfig != null && lstLiveChatConfig.Count > 0) {
                return lstLiveChatConfig.Where(x => x.CHAT_TYPE == chatType).SingleOrDefault();
            }

            return null;
        }

        public bool Update() {
        
            try {
                if (this.CHAT_TYPE < 1) {
                    return false;
                }

                // A null list means the read failed, so nothing is written rather than replacing
                // the file with only this entry.
                List<LiveChatConfig> lstLiveChatConfig = Load();
                if (lstLiveChatConfig == null) {
                    return false;
                }

                LiveChatConfig lvObj = Get(CHAT_TYPE,lstLiveChatConfig);

                if (lvObj == null) {
                    lvObj = new LiveChatConfig();
                    lstLiveChatConfig.Add(lvObj);
                }
                lvObj.CHAT_TYPE = this.CHAT_TYPE;
                lvObj.CHAT_SERVER_URL = this.CHAT_SERVER_URL;
                lvObj.CHAT_GROUP = this.CHAT_GROUP;
                lvObj.MERCHANT_ID = this.MERCHANT_ID;

                // Writes the NewDataSet/Table layout that DataSet.GetXml produces, with each entry
                // built by CreateXml, and saves it as UTF-8.
                StringBuilder sbXml = new StringBuilder("<NewDataSet>");

                foreach (LiveChatConfig c in lstLiveChatConfig) {
                    sbXml.Append(CreateXml(c));
                }

                sbXml.Append("</NewDataSet>");

                string strFolderPath = AppDomain.CurrentDomain.BaseDirectory.Trim(new char[] { '\\' });

                return FileUtil.Write(Encoding.UTF8.GetBytes(sbXml.ToString()), System.IO.Path.Combine(strFolderPath, m_strFileName));
            }
            catch (Exception ex) {
                Log.Write("Save", ex.Source, ex.Message, ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Builds one Table element for an entry, wrapping each value in CDATA so characters such
        /// as &lt; and &amp; need no escaping.
        /// </summary>
        private string CreateXml(LiveChatConfig lv) {
            StringBuilder sbXml = new StringBuilder();
            sbXml.Append("<Table>");
            sbXml.Append("<CHAT_TYPE><![CDATA[" + lv.CHAT_TYPE + "]]></CHAT_TYPE>");
            sbXml.Append("<CHAT_SERVER_URL><![CDATA[" + lv.CHAT_SERVER_URL + "]]></CHAT_SERVER_URL>");
            sbXml.Append("<CHAT_GROUP><![CDATA[" + lv.CHAT_GROUP + "]]></CHAT_GROUP>");
            sbXml.Append("<MERCHANT_ID><![CDATA[" + lv.MERCHANT_ID + "]]></MERCHANT_ID>");
            sbXml.Append("</Table>");

            return sbXml.ToString();
        }
    }
}
