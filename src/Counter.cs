using System;
using QUABETO.ComLib.DateTime;
using QUABETO.ComLib.File;
using QUABETO.ComLib.XML;

namespace QUABETO.ComLib
{
    public class Counter
    {
        public Counter()
        {
            CURRENT = 1;
            TODAY = decimal.One;
            THISWEEK = decimal.One;
            THISMONTH = decimal.One;
            TOTAL = decimal.One;
            System.DateTime MondayDate = System.DateTime.Now;
            MondayDate = MondayDate.AddDays(((int)System.DateTime.Now.DayOfWeek + 6) % 7 * -1);
            MONDAY = decimal.Parse(DateTimeConvert.GetDate(MondayDate.Date, "yyyyMMdd"));
            LASTDATE = decimal.Parse(DateTimeConvert.GetDate(System.DateTime.Today, "yyyyMMdd"));
            LASTMONTH = System.DateTime.Today.Month;
            FILENAME = "counter.xml";
            ROBOTSDATABASE = ROBOTS_DATABASE;
            IGNORELINK = IGNORE_LINK;
        }

        private const string ROBOTS_DATABASE = "googlebot,bingbot,yandexbot,ahrefsbot,msnbot,linkedinbot,exabot,compspybot,yesupbot,paperlibot,tweetmemebot,semrushbot,gigabot,voilabot,adsbot-google,botlink,alkalinebot,araybot,undrip bot,borg-bot,boxseabot,yodaobot,admedia bot,ezooms.bot,confuzzledbot,coolbot,internet cruiser robot,yolinkbot,diibot,musobot,dragonbot,elfinbot,wikiobot,twitterbot,contextad bot,hambot,iajabot,news bot,irobot,socialradarbot,ko_yappo_robot,skimbot,psbot,rixbot,seznambot,careerbot,simbot,solbot,mail.ru_bot,spiderbot,blekkobot,bitlybot,techbot,void-bot,vwbot_k,diffbot,friendfeedbot,archive.org_bot,woriobot,crystalsemanticsbot,wepbot,spbot,tweetedtimes bot,mj12bot,who.is bot,psbot,robot,jbot,bbot,bot,NetHelper70,SkypeUriPreview,facebookexternalhit,zgrab,IRIX64";
        private const string IGNORE_LINK = "administrator,media,image,content,script,help,fonts,.js,.css,.aspx,.php,.jpg,.gif,.png,.doc,.docx,.pdf,.xls,.xlsx,.txt";

        #region Properties
        public long CURRENT { get; set; }

        public decimal TODAY { get; set; }

        public decimal THISWEEK { get; set; }

        public decimal THISMONTH { get; set; }

        public decimal TOTAL { get; set; }

        public decimal LASTDATE { get; set; }

        public int LASTMONTH { get; set; }

        /// <summary>
        /// Ngay thu hai dau tien cua tuan
        /// </summary>
        public decimal MONDAY { get; set; }

        /// <summary>
        /// File name
        /// </summary>
        public string FILENAME { get; set; }

        /// <overlook_robots>
        /// Co chuoi overlook_robots=googlebot,bingbot,yandexbot,ahrefsbot
        /// </overlook_robots>
        public string ROBOTSDATABASE { get; set; }

        /// <summary>
        /// administrator,manager,user,media,image,content
        /// </summary>
        public string IGNORELINK { get; set; }

        #endregion Properties

        public Counter Load()
        {
            try
            {
                string filePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory.Trim('\\'), FILENAME);
                if (!QUABETO.ComLib.File.FileUtil.Exists(filePath))
                {
                    return null;
                }
                return QUABETO.ComLib.XML.DataParse<Counter>.FromDataSetXml(QUABETO.ComLib.File.FileUtil.Read(filePath));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void Save(bool bUpdateAll)
        {
            SaveAll(bUpdateAll);
        }

        public void Save(bool bUpdateAll, string userAgent)
        {
            SaveAll(bUpdateAll, userAgent, true);
        }

        private void SaveAll(bool bUpdateAll, string userAgent = "", bool bRequired = false)
        {
            try
            {
                Counter ct = Load();

                if (ct == null)
                {
                    if (QUABETO.ComLib.File.FileUtil.Exists(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory.Trim('\\'), FILENAME)))
                    {
                        return;
                    }
                    ct = CreateNew();
                }

                if (bUpdateAll)
                {
                    if (bRequired && !CanUpdate(userAgent))
                    {
                        return;
                    }
                    ct.TODAY++;
                    ct.THISWEEK++;
                    ct.THISMONTH++;
                    ct.TOTAL++;
                }
                ct.CURRENT = CURRENT;
                if (ct.CURRENT == 0)
                {
                    ct.CURRENT = 1;
                }
                if (ct.TODAY < ct.CURRENT)
                {
                    ct.TODAY = ct.CURRENT + 1;
                }
                if (ct.THISWEEK < ct.TODAY)
                {
                    ct.THISWEEK = ct.TODAY;
                }
                if (ct.THISMONTH < ct.THISWEEK)
                {
                    ct.THISMONTH = ct.THISWEEK;
                }
                if (ct.TOTAL < ct.THISMONTH)
                {
                    ct.TOTAL = ct.THISMONTH;
                }
                decimal _lastDate = decimal.Parse(DateTimeConvert.GetDate(System.DateTime.Today, "yyyyMMdd"));
                if (ct.LASTDATE != _lastDate)
                {
                    ct.CURRENT = 1;
                    ct.TODAY = ct.CURRENT + 1;
                    ct.LASTDATE = _lastDate;
                }
                System.DateTime MondayDate = System.DateTime.Now;
                MondayDate = MondayDate.AddDays(((int)System.DateTime.Now.DayOfWeek + 6) % 7 * -1);
                decimal _monday = decimal.Parse(DateTimeConvert.GetDate(MondayDate.Date, "yyyyMMdd"));
                if (_monday != ct.MONDAY)
                {
                    ct.MONDAY = _monday;
                    ct.THISWEEK = ct.TODAY;
                }
                if (System.DateTime.Today.Month != ct.LASTMONTH)
                {
                    ct.THISMONTH = ct.TODAY;
                    ct.LASTMONTH = System.DateTime.Today.Month;
                }

                string xmlString = CreateXml(ct);
                string filePath = AppDomain.CurrentDomain.BaseDirectory.Trim('\\');
                QUABETO.ComLib.File.FileUtil.Write(System.Text.Encoding.UTF8.GetBytes(xmlString), System.IO.Path.Combine(filePath, FILENAME));
            }
            catch (Exception ex)
            {
                QUABETO.ComLib.File.Log.Write("SaveAll", ex.Source, ex.Message, ex.StackTrace);
            }
        }

        private Counter CreateNew()
        {
            Counter ct = new Counter();
            string xmlString = CreateXml(ct);
            string filePath = AppDomain.CurrentDomain.BaseDirectory.Trim('\\');
            QUABETO.ComLib.File.FileUtil.Write(System.Text.Encoding.UTF8.GetBytes(xmlString), System.IO.Path.Combine(filePath, FILENAME));
            return ct;
        }

        private string CreateXml(Counter ct)
        {
            System.Text.StringBuilder xmlString = new System.Text.StringBuilder("<NewDataSet>");
            xmlString.Append("<Table>");
            xmlString.Append("<CURRENT>" + ct.CURRENT + "</CURRENT>");
            xmlString.Append("<TODAY>" + ct.TODAY + "</TODAY>");
            xmlString.Append("<THISWEEK>" + ct.THISWEEK + "</THISWEEK>");
            xmlString.Append("<THISMONTH>" + ct.THISMONTH + "</THISMONTH>");
            xmlString.Append("<TOTAL>" + ct.TOTAL + "</TOTAL>");
            xmlString.Append("<LASTDATE>" + ct.LASTDATE + "</LASTDATE>");
            xmlString.Append("<LASTMONTH>" + ct.LASTMONTH + "</LASTMONTH>");
            xmlString.Append("<MONDAY>" + ct.MONDAY + "</MONDAY>");
            xmlString.Append("<IGNORELINK>" + ct.IGNORELINK + "</IGNORELINK>");
            xmlString.Append("<ROBOTSDATABASE>" + ct.ROBOTSDATABASE + "</ROBOTSDATABASE>");
            xmlString.Append("</Table></NewDataSet>");
            return xmlString.ToString();
        }

        private bool CanUpdate(string userAgent)
        {
            if (string.IsNullOrEmpty(userAgent))
            {
                return false;
            }
            string lstHostNotUpdate = QUABETO.ComLib.Config.ConfigReader.ReadString("overlook_robots");
            if (!string.IsNullOrEmpty(lstHostNotUpdate) && Array.Exists(lstHostNotUpdate.ToLower().Split(','), robot => robot.Trim().Length > 0 && userAgent.ToLower().IndexOf(robot.Trim()) > -1))
            {
                return false;
            }
            return true;
        }
    }
}
