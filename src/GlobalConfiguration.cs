using System;
using System.Linq;
using System.Text;
using QUABETO.ComLib.File;
using QUABETO.ComLib.XML;

namespace QUABETO.ComLib
{
    /// <summary>
    /// Page meta values. CreateXml writes them into the same Table row as SystemEx, so no property
    /// name may repeat across the two classes.
    /// </summary>
    public class MetaTags
    {
        #region Properties

        /// <summary>
        /// Mô tả ngắn gọn trang tài trợ cấp này. Google Search sẽ sử dụng thẻ này làm mô tả ngắn hiển thị trong kết quả tìm kiếm.
        /// </summary>
        public string META_DESC { get; set; }

        /// <summary>
        /// Các từ khóa liên quan đến website.
        /// </summary>
        public string META_KEY { get; set; }

        /// <summary>
        /// Tiêu đề trang.
        /// </summary>
        public string TITLE { get; set; }

        /// <summary>
        /// index,follow: Cho phép searching engines lập chỉ mục trang và theo dõi liên kết trên trang
        /// noindex,follow: Không cho phép searching engines lập chỉ mục trang nhưng có theo dõi liên kết trên trang
        /// index,nofollow: Cho phép searching engines lập chỉ mục trang nhưng không theo dõi liên kết trên trang
        /// noindex,nofollow: Không cho phép searching engines lập chỉ mục trang và không theo dõi liên kết trên trang
        /// Ví dụ: meta name="robots" content="index, follow"
        /// Bạn cũng có thể dùng:
        /// all là index, follow
        /// none là noindex, nofollow
        /// </summary>
        public string ROBOTS { get; set; }

        /// <summary>
        /// Thông tin bản quyền
        /// </summary>
        public string COPYRIGHT { get; set; }

        /// <summary>
        /// Thông tin bản quyền
        /// Tên của website
        /// </summary>
        public string AUTHOR { get; set; }

        /// <summary>
        /// Định dạng tên miền
        /// Chỉ cho phép 2 giá trị "*.com.vn" hoặc "*.vn"
        /// </summary>
        public string DOMAIN { get; set; }

        /// <summary>
        /// GENERATOR: ASP.NET 2.3.8
        /// </summary>
        public string GENERATOR { get; set; }

        /// <summary>
        /// Google Tracking ID
        /// </summary>
        public string GOOGLE_TRACKING { get; set; }

        /// <summary>
        /// Facebook App ID
        /// </summary>
        public string FB_APP_ID { get; set; }

        /// <summary>
        /// Facebook Page html.
        /// </summary>
        public string FB_PAGE { get; set; }

        /// <summary>
        /// Ảnh đại diện trang khi lên Facebook có dang ví dụ "local\Uploads\logo.png"
        /// </summary>
        public string IMAGE { get; set; }

        public string URL { get; set; }

        /// <summary>
        /// Định dạng của trang web.
        /// </summary>
        public string CONTENT_TYPE { get; set; }

        public string SCRIPT_HEADER { get; set; }

        public string SCRIPT_TOP_BODY { get; set; }
        public string SCRIPT_BOTTOM_BODY { get; set; }
        public string TWITTER_SITE { get; set; }
        public string GOOGLE_SITE_VERIFICATION { get; set; }
        /// <summary>
        /// This is the only non-string setting, so a stored value must parse as an integer.
        /// </summary>
        public int REVISIT_AFTER { get; set; }

        #endregion Properties
        public override string ToString()
        {
            return "MetaTags";
        }
    }
    /// <summary>
    /// Mail settings read by MailUtil.Send. Every value is text and is interpreted there.
    /// </summary>
    public class SystemEx
    {
        /// <summary>
        /// Dang gui mail, ex: Smtp, Gmail, Neu bo trong, Default -> Smtp
        /// </summary>
        public string MAILER { get; set; }

        public string MAIL_SERVER { get; set; }

        public string SMTP_ACCOUNT { get; set; }

        public string SMTP_ACCOUNTPASS { get; set; }

        /// <summary>
        /// Kept as text. MailUtil puts "0" in front before parsing, so an empty port still gives a
        /// number: "587" becomes "0587", which is 587.
        /// </summary>
        public string SMTP_PORT { get; set; }

        /// <summary>
        /// Only the exact value "1" turns on SMTP login. Anything else, including "true", uses
        /// default credentials.
        /// </summary>
        public string SMTP_AUTHENTICATION { get; set; }

        /// <summary>
        /// Compared to "ssl" without regard to case; a null value means no SSL.
        /// </summary>
        public string SMTP_SECURITY { get; set; }

        public string CREDENTIALS { get; set; }

        public string FROM_EMAIL { get; set; }

        public string FROM_NAME { get; set; }

        public string MENU_HOME { get; set; }

        public string MENU_DEFAULT { get; set; }
    }
    /// <summary>
    /// Site settings kept as XML in a file under the application base directory, global.config
    /// unless another name is given.
    /// </summary>
    public class GlobalConfiguration
    {
        public GlobalConfiguration()
        {
            m_strFileName = "global.config";
            this.META = new MetaTags();
            this.SYS = new SystemEx();
        }

        public GlobalConfiguration(string fileName)
        {
            m_strFileName = fileName;
            this.META = new MetaTags();
            this.SYS = new SystemEx();
        }

        private string m_strFileName;

        /// <summary>
        /// Các thông tin của trang
        /// </summary>
        public MetaTags META { get; set; }

        #region Properties
        public QUABETO.ComLib.SystemEx SYS { get; set; }

        #endregion Properties

        /// <summary>
        /// Returns a new instance and leaves this one unchanged. A missing file is first written
        /// from this instance's current values, then a blank config is returned. Any error is
        /// logged and a blank config is returned.
        /// </summary>
        public GlobalConfiguration Load()
        {
            try
            {
                string sResult = "";
                // The Trim removes the trailing backslash of BaseDirectory before Path.Combine
                // joins the name.
                string filePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory.Trim('\\'), m_strFileName);
                if (!QUABETO.ComLib.File.FileUtil.Exists(filePath))
                {
                    Save();
                    return new GlobalConfiguration(m_strFileName);
                }
                sResult = QUABETO.ComLib.File.FileUtil.Read(filePath);
                // Both objects are parsed from the same text, because CreateXml puts their fields
                // side by side in one Table row.
                return new GlobalConfiguration(m_strFileName)
                {
                    META = QUABETO.ComLib.XML.DataParse<MetaTags>.FromDataSetXml(sResult),
                    SYS = QUABETO.ComLib.XML.DataParse<SystemEx>.FromDataSetXml(sResult)
                };
            }
            catch (Exception ex)
            {
                // The file name is kept so that a later Save still targets the same file.
                QUABETO.ComLib.File.Log.Write("Load", ex.Source, ex.Message, ex.StackTrace);
                return new GlobalConfiguration(m_strFileName);
            }
        }

        /// <summary>
        /// Returns false when nothing was written or when writing failed; the failure is logged.
        /// </summary>
        public bool Save()
        {
            try
            {
                string xmlString = CreateXml();
                if (!string.IsNullOrEmpty(xmlString))
                {
                    string filePath = AppDomain.CurrentDomain.BaseDirectory.Trim('\\');
                    return QUABETO.ComLib.File.FileUtil.Write(System.Text.Encoding.UTF8.GetBytes(xmlString), System.IO.Path.Combine(filePath, m_strFileName));
                }
                return false;
            }
            catch (Exception ex)
            {
                QUABETO.ComLib.File.Log.Write("Save", ex.Source, ex.Message, ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Builds &lt;NewDataSet&gt;&lt;Table&gt;meta fields then system
        /// fields&lt;/Table&gt;&lt;/NewDataSet&gt;, the single-row layout that Load expects.
        /// </summary>
        private string CreateXml()
        {
            System.Text.StringBuilder xmlString = new System.Text.StringBuilder("<NewDataSet><Table>");
            string xmlMeta = QUABETO.ComLib.XML.DataParse<MetaTags>.ToXml(this.META, false, "");
            string xmlSys = QUABETO.ComLib.XML.DataParse<SystemEx>.ToXml(this.SYS, false, "");
            // A part that serialises to empty is left out, and its properties load with their
            // default values.
            if (!string.IsNullOrEmpty(xmlMeta))
            {
                xmlString.Append(xmlMeta);
            }
            if (!string.IsNullOrEmpty(xmlSys))
            {
                xmlString.Append(xmlSys);
            }
            xmlString.Append("</Table></NewDataSet>");
            return xmlString.ToString();
        }
    }
}
