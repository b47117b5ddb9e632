/*
 * Checks the classes that keep settings in files in the application base directory.
 * GlobalConfiguration and AutoUpdate are saved and loaded back; the visit Counter counts up and
 * rolls over to a new month; License checks hosts; LiveChatConfig adds and replaces chat types.
 * Each test first deletes its file, and several check that a half-written file is left exactly as
 * it was.
 */
using System;
using System.IO;
using QUABETO.ComLib;
using Xunit;

namespace ComLibTests
{
    public class SettingsTests
    {
        /// <summary>
        /// File.Delete does not throw when the file is missing, so this always leaves the test
        /// starting with no file.
        /// </summary>
        private static string InBase(string name)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            System.IO.File.Delete(path);
            return path;
        }

        [Fact]
        public void GlobalConfigurationSaveThenLoadKeepsMetaAndSystemValues()
        {
            string file = InBase("global.config");
            // Loading with no file creates one holding defaults, in which META.TITLE is null.
            GlobalConfiguration defaults = new GlobalConfiguration().Load();
            Assert.True(System.IO.File.Exists(file));
            Assert.Null(defaults.META.TITLE);

            GlobalConfiguration config = new GlobalConfiguration();
            config.META.TITLE = "Cửa hàng Hà Nội";
            config.META.REVISIT_AFTER = 7;
            config.SYS.MAIL_SERVER = "mail.local";
            config.SYS.SMTP_PORT = "2525";
            Assert.True(config.Save());
            GlobalConfiguration loaded = new GlobalConfiguration().Load();
            Assert.Equal("Cửa hàng Hà Nội", loaded.META.TITLE);
            Assert.Equal(7, loaded.META.REVISIT_AFTER);
            Assert.Equal("mail.local", loaded.SYS.MAIL_SERVER);
            Assert.Equal("2525", loaded.SYS.SMTP_PORT);

            InBase("shop.config");
            // A named file is kept apart from global.config: saving it must not change the default
            // file's title.
            GlobalConfiguration shop = new GlobalConfiguration("shop.config").Load();
            shop.META.TITLE = "Shop";
            Assert.True(shop.Save());
            Assert.Equal("Shop", new GlobalConfiguration("shop.config").Load().META.TITLE);
            Assert.Equal("Cửa hàng Hà Nội", new GlobalConfiguration().Load().META.TITLE);
        }

        [Fact]
        public void CounterCountsVisitsUpAcrossCalls()
        {
            InBase("counter.xml");
            Counter counter = new Counter();
            // Counts one visit. MONDAY is stored as a yyyyMMdd number of this week's Monday, 0 to
            // 6 days back.
            counter.Save(true);
            Counter first = counter.Load();
            Assert.NotNull(first);
            DateTime monday = DateTime.ParseExact(first.MONDAY + "", "yyyyMMdd", null);
            Assert.Equal(DayOfWeek.Monday, monday.DayOfWeek);
            Assert.InRange((DateTime.Today - monday).Days, 0, 6);
            // Taken together, these two calls raise every counter by exactly one.
            counter.Save(true, "203.0.113.7");
            counter.Save(false);
            Counter second = counter.Load();
            Assert.Equal(first.TODAY + 1, second.TODAY);
            Assert.Equal(first.THISWEEK + 1, second.THISWEEK);
            Assert.Equal(first.THISMONTH + 1, second.THISMONTH);
            Assert.Equal(first.TOTAL + 1, second.TOTAL);

            // A crawler's user agent is not counted: TODAY stays as it was.
            counter.Save(true, "Mozilla/5.0 (compatible; Googlebot/2.1; +http://www.google.com/bot.html)");
            Assert.Equal(second.TODAY, counter.Load().TODAY);

            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "counter.xml");
            // Moves LASTMONTH on by one (Month % 12 + 1 turns 12 into 1) and sets THISMONTH to
            // 500. The next Save then sees a new month and restarts THISMONTH from today's count,
            // not at 501.
            string lastMonth = System.IO.File.ReadAllText(file).Replace("<LASTMONTH>" + DateTime.Today.Month + "<", "<LASTMONTH>" + (DateTime.Today.Month % 12 + 1) + "<");
            System.IO.File.WriteAllText(file, System.Text.RegularExpressions.Regex.Replace(lastMonth, "<THISMONTH>[0-9]+<", "<THISMONTH>500<"));
            counter.Save(true);
            Counter newMonth = counter.Load();
            Assert.Equal(newMonth.TODAY, newMonth.THISMONTH);

            // The first 40 characters cannot be read as the counter, and Save must leave such a
            // file untouched.
            string halfWritten = System.IO.File.ReadAllText(file).Substring(0, 40);
            System.IO.File.WriteAllText(file, halfWritten);
            counter.Save(true);
            Assert.Equal(halfWritten, System.IO.File.ReadAllText(file));
        }

        [Fact]
        public void LicenceCheckStaysInForce()
        {
            string file = InBase("System.Web.Ls.dll");
            License licence = new License();
            Assert.True(licence.Compare("localhost", "public"));
            Assert.True(licence.Compare("www.localhost", "public"));
            Assert.False(licence.Compare("", "public"));
            Assert.False(licence.Compare("shop.example.vn", "public"));
            // The Compare calls above are expected to have created the licence file.
            Assert.True(System.IO.File.Exists(file));
            try
            {
                // A file whose KEYS do not cover the host makes Compare return false.
                System.IO.File.WriteAllText(file, "<NewDataSet><Table><KEYS>some-other-key;another</KEYS></Table></NewDataSet>");
                Assert.False(licence.Compare("www.shop.example.vn", "public"));
            }
            finally
            {
                System.IO.File.Delete(file);
            }
        }

        [Fact]
        public void VersionFileSaveThenLoad()
        {
            InBase("version.config");
            AutoUpdate update = new AutoUpdate { CURRENT_VERSION = "1.2.3", FILE_RUN = "shop.exe", UPDATE_DATE = "20261210" };
            Assert.Contains("<CURRENT_VERSION>1.2.3</CURRENT_VERSION>", update.ToXML());
            Assert.True(AutoUpdate.Save(update, "version.config"));
            // Loading a file name that does not exist is expected to give what was saved to
            // version.config.
            AutoUpdate loaded = new AutoUpdate().Load("no-such.config");
            Assert.Equal("1.2.3", loaded.CURRENT_VERSION);
            Assert.Equal("shop.exe", loaded.FILE_RUN);

            loaded.CURRENT_VERSION = "1.2.4";
            // Saves back to version.config, where the default Load reads 1.2.4.
            Assert.True(loaded.Save());
            Assert.Equal("1.2.4", new AutoUpdate().Load().CURRENT_VERSION);

            InBase("shop-version.config");
            Assert.True(AutoUpdate.Save(new AutoUpdate { CURRENT_VERSION = "2.0" }, "shop-version.config"));
            AutoUpdate shop = new AutoUpdate().Load("shop-version.config");
            shop.CURRENT_VERSION = "2.1";
            // An object loaded from a named file saves back to that file and leaves version.config
            // at 1.2.4.
            Assert.True(shop.Save());
            Assert.Equal("2.1", new AutoUpdate().Load("shop-version.config").CURRENT_VERSION);
            Assert.Equal("1.2.4", new AutoUpdate().Load().CURRENT_VERSION);
        }

        [Fact]
        public void LiveChatUpdateAddsAndReplacesChatTypes()
        {
            InBase("livechat.config");
            // Entries are keyed by CHAT_TYPE: the third Update replaces type 1, so two entries
            // remain, and type 1 now has the group support.
            Assert.True(new LiveChatConfig { CHAT_TYPE = 1, CHAT_GROUP = "sales", MERCHANT_ID = "m1" }.Update());
            Assert.True(new LiveChatConfig { CHAT_TYPE = 2, CHAT_GROUP = "zalo", MERCHANT_ID = "m2" }.Update());
            Assert.True(new LiveChatConfig { CHAT_TYPE = 1, CHAT_GROUP = "support", MERCHANT_ID = "m1" }.Update());

            LiveChatConfig chat = new LiveChatConfig();
            Assert.Equal(2, chat.Load().Count);
            Assert.Equal("support", chat.Get(1).CHAT_GROUP);
            Assert.Equal("m2", chat.Get(2).MERCHANT_ID);
            // There is no entry for type 0, so Get returns null; Update with CHAT_TYPE left at 0
            // returns false and adds nothing.
            Assert.Null(chat.Get(0));
            Assert.False(new LiveChatConfig { CHAT_GROUP = "none" }.Update());
            Assert.Equal(2, chat.Load().Count);

            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "livechat.config");
            // The first 60 characters cannot be read, so Update returns false and leaves the file
            // exactly as it was.
            string halfWritten = System.IO.File.ReadAllText(file).Substring(0, 60);
            System.IO.File.WriteAllText(file, halfWritten);
            Assert.False(new LiveChatConfig { CHAT_TYPE = 3, CHAT_GROUP = "viber" }.Update());
            Assert.Equal(halfWritten, System.IO.File.ReadAllText(file));
        }
    }
}
