/*
 * Tests the library's helpers, one area per test. File reading, writing, copying and renaming run
 * in a temporary folder made for each run. Other tests cover date string conversion, number
 * formatting and parsing in vi and en styles, and text wrapping by length and by drawn width. The
 * rest cover EAN check digits, .resources lookups, reflection over model properties, and paging
 * read from a web request. The paging request runs in a separate AppDomain through PagingProbe,
 * and the culture change is undone in finally, so both stay inside their own test.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Resources;
using System.Web;
using QUABETO.ComLib;
using QUABETO.ComLib.Barcode;
using QUABETO.ComLib.DateTime;
using QUABETO.ComLib.File;
using QUABETO.ComLib.Resource;
using Xunit;

namespace ComLibTests
{
    using DateTime = System.DateTime;

    public class UtilTests
    {
        [Fact]
        public void FilesAreWrittenReadCopiedRenamedAndDeleted()
        {
            // A Guid in the folder name keeps each run's files apart.
            string dir = Path.Combine(Path.GetTempPath(), "comlib-files-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string a = Path.Combine(dir, "a.txt"), b = Path.Combine(dir, "b.txt"), c = Path.Combine(dir, "c.txt");
            Assert.True(FileUtil.Write(System.Text.Encoding.UTF8.GetBytes("Xin chào"), a));
            // Writing zero bytes reports failure.
            Assert.False(FileUtil.Write(new byte[0], b));
            Assert.Equal("Xin chào", FileUtil.Read(a));
            Assert.Equal("Xin chào", FileUtil.ReadAllText(a));
            Assert.Equal(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("Xin chào")), FileUtil.Read2Base64(a));
            // 'Xin chào' is 8 characters but 9 UTF-8 bytes, since 'à' takes two.
            Assert.Equal(9, FileUtil.ReadEx(a).Length);
            Assert.Equal(9L, FileUtil.GetFileSize(a));

            // Given two paths, Write copies one file to the other; a source that does not exist
            // gives false.
            Assert.True(FileUtil.Write(a, b));
            Assert.False(FileUtil.Write(Path.Combine(dir, "missing.txt"), b));
            Assert.True(FileUtil.Copy(a, c));
            Assert.True(FileUtil.Copy(b, c, true));
            // With overwrite false, an existing target makes the copy fail.
            Assert.False(FileUtil.Copy(a, c, false));
            Assert.False(FileUtil.Copy(Path.Combine(dir, "missing.txt"), c));
            Assert.True(FileUtil.Exists(c));
            // For an existing file, GetFileName returns the next free name, with [1] put before
            // the extension; a name not in use comes back unchanged.
            Assert.Equal(Path.Combine(dir, "a[1].txt"), FileUtil.GetFileName(a));
            Assert.Equal(Path.Combine(dir, "new.txt"), FileUtil.GetFileName(Path.Combine(dir, "new.txt")));
            string readme = Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "v1.2")).FullName, "README");
            System.IO.File.WriteAllText(readme, "x");
            // The dot in the folder name is not treated as an extension: a file without one gets
            // [1] at the end.
            Assert.Equal(readme + "[1]", FileUtil.GetFileName(readme));
            // The first three bytes are the UTF-8 byte order mark, and Read leaves it out of the
            // text.
            System.IO.File.WriteAllBytes(b, new byte[] { 0xEF, 0xBB, 0xBF, (byte)'<', (byte)'a', (byte)'>' });
            Assert.Equal("<a>", FileUtil.Read(b));
            Assert.True(FileUtil.RenameFile(c, Path.Combine(dir, "d.txt")));
            Assert.False(FileUtil.Exists(c));
            // Renaming a file that no longer exists returns false.
            Assert.False(FileUtil.RenameFile(c, a));

            Assert.True(FileUtil.AppendText("dòng 2", a));
            // Empty text is not appended and returns false.
            Assert.False(FileUtil.AppendText("", a));
            // Appended text follows the old content directly and is followed by a line break.
            Assert.Equal("Xin chàodòng 2" + Environment.NewLine, FileUtil.ReadAllText(a));
            Assert.True(FileUtil.Delete(a));
            Assert.False(FileUtil.Exists(a));
            // A file that does not exist reports size 0.
            Assert.Equal(0L, FileUtil.GetFileSize(a));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void DatesConvertBothWaysAndSplitIntoParts()
        {
            DateTime when = new DateTime(2026, 12, 10, 14, 30, 5);
            // With no format, yyyyMMdd input is written as dd/MM/yyyy.
            Assert.Equal("10/12/2026", DateTimeConvert.GetDate("20261210"));
            // A four-character string is too short for a date and gives an empty string.
            Assert.Equal("", DateTimeConvert.GetDate("2026"));
            Assert.Equal("10/12/2026 14:30:05", DateTimeConvert.GetDate("20261210143005", "dd/MM/yyyy HH:mm:ss"));
            Assert.Equal("12/2026", DateTimeConvert.GetDate("20261210", "MM/yyyy"));
            // Input already in dd/MM/yyyy is also read and converted the other way.
            Assert.Equal("20261210", DateTimeConvert.GetDate("10/12/2026", "yyyyMMdd"));
            // Dashes are accepted as date separators.
            Assert.Equal("20261210143005", DateTimeConvert.GetDate("10-12-2026 14:30:05", "yyyyMMddHHmmss"));
            Assert.Equal("10/12/2026", DateTimeConvert.GetDate(when));
            Assert.Equal("20261210143005", DateTimeConvert.GetDate(when, "yyyyMMddHHmmss"));
            Assert.Equal("261210", DateTimeConvert.GetDate(when, "yyMMdd"));
            Assert.Equal(new DateTime(2026, 12, 10), DateTimeConvert.GetDateEx("10/12/2026"));
            Assert.Equal(when, DateTimeConvert.GetDateEx("20261210143005"));
            Assert.Equal(when, DateTimeConvert.GetDateEx("10/12/2026 14:30:05"));
            // Unreadable input gives DateTime's default value, not an exception.
            Assert.Equal(new DateTime(), DateTimeConvert.GetDateEx("2026"));
            Assert.Equal(2026, DateTimeConvert.GetYear("2026/12/10"));
            Assert.Equal(12, DateTimeConvert.GetMonth("2026-12-10"));
            Assert.Equal(10, DateTimeConvert.GetDay("20261210"));
            Assert.Equal(14, DateTimeConvert.GetHour("20261210143005"));
            Assert.Equal(30, DateTimeConvert.GetMinute("20261210143005"));
            Assert.Equal(5, DateTimeConvert.GetSesscond("20261210143005"));
            // A date with no time part reads as hour 0.
            Assert.Equal(0, DateTimeConvert.GetHour("20261210"));

            // A six-digit year-month string with a day-and-month format comes back unchanged.
            Assert.Equal("202612", DateTimeConvert.GetDate("202612", "MMdd"));
            Assert.Equal("202612", DateTimeConvert.GetDate("202612", "dd/MM"));
            // A date-only input written with a time format reads as midnight.
            Assert.Equal("00:00:00", DateTimeConvert.GetDate("10/12/2026", "HH:mm:ss"));
            Assert.Equal("10/12/2026 00:00:00", DateTimeConvert.GetDate("20261210", "dd/MM/yyyy HH:mm:ss"));
            // Unpadded day and month are not read here, so the day comes back as 0.
            Assert.Equal(0, DateTimeConvert.GetDay("2026/1/2"));
            // A time without seconds is still read, with seconds set to 0.
            Assert.Equal(new DateTime(2026, 12, 10, 14, 30, 0), DateTimeConvert.GetDateEx("10/12/2026 14:30"));
        }

        [Fact]
        public void NumbersInViAndEnFormats()
        {
            // 'vi' uses dots for thousands and a comma for decimals; .891 rounds to .89 at two
            // places.
            Assert.Equal("1.234.567,89", NumberUtil.ToString(1234567.891m, "vi", 2));
            Assert.Equal("1,234,567.89", NumberUtil.ToString(1234567.891m, "en", 2));
            // The defaults give the 'vi' style with no decimals, so the value rounds up to
            // 1.234.568.
            Assert.Equal("1.234.568", NumberUtil.ToString(1234567.891m));
            Assert.Equal("12,50", NumberUtil.ToString(12.5m, "vi", 2, true));
            Assert.Equal(1234567.89m, NumberUtil.ToNumber("1.234.567,89"));
            Assert.Equal(1234567.89m, NumberUtil.ToNumber("1,234,567.89", "en"));
            // With an empty culture, dots alone count as thousands separators, while in '1,234.5'
            // the comma is thousands and the dot decimal.
            Assert.Equal(1234567m, NumberUtil.ToNumber("1.234.567", ""));
            Assert.Equal(1234.5m, NumberUtil.ToNumber("1,234.5", ""));
            Assert.Equal(0m, NumberUtil.ToNumber(""));

            Assert.Equal(5, NumberUtil.TryParseInt("abc", 5));
            // When a default is given, a negative number also yields the default; without one, -3
            // is returned as parsed.
            Assert.Equal(5, NumberUtil.TryParseInt("-3", 5));
            Assert.Equal(-3, NumberUtil.TryParseInt("-3"));
            Assert.Equal(7, NumberUtil.TryParseInt(null, 7));
            Assert.Equal(9L, NumberUtil.TryParseLong("x", 9));
            Assert.Equal(2.5m, NumberUtil.TryParseDecimal("2.5", 1m));
            Assert.Equal(1m, NumberUtil.TryParseDecimal("x", 1m));
            Assert.Equal(1.5f, NumberUtil.TryParseFloat("x", 1.5f));
            Assert.Equal(-2.5, NumberUtil.TryParseDouble("-2.5"));
            Assert.True(NumberUtil.TryParseBool("True"));
            // Only text that bool parsing accepts counts, so '1' gives false.
            Assert.False(NumberUtil.TryParseBool("1"));
        }

        [Fact]
        public void TrunkingWrapsByLengthAndByDrawnWidth()
        {
            // The text is cut into pieces of at most 8 characters. The space stays at the start of
            // the second piece, and the trailing newline leaves an empty last piece.
            Assert.Equal(new[] { "xin chao", " cac ban", "" }, StringUtil.Trunking("xin chao cac ban\n", 8));
            Assert.Equal(new[] { "abcd", "efgh", "ij" }, StringUtil.Trunking("abcdefghij", 4));

            using (Font font = new Font(FontFamily.GenericSansSerif, 10))
            using (Graphics graphics = Graphics.FromImage(new Bitmap(1, 1)))
            {
                string text = "Cộng hòa xã hội chủ nghĩa Việt Nam";
                string[] lines = StringUtil.Trunking(text, 80, font);
                Assert.True(lines.Length > 1);
                // Joining the lines gives the text back, so nothing is dropped at the breaks.
                Assert.Equal(text, string.Concat(lines));
                Assert.All(lines, line => Assert.True(graphics.MeasureString(line, font).Width < 80));
                // A width narrower than any character still makes progress, one character per
                // line.
                Assert.Equal(new[] { "C", "ộ", "n", "g" }, StringUtil.Trunking("Cộng", 1, font));
            }
        }

        [Fact]
        public void CheckDigitNeedsTwelveDigits()
        {
            // Twelve digits give the EAN-13 check digit.
            Assert.Equal(1, BarcodUtil.CalcCheckDigit("400638133393"));
            Assert.Equal(4, BarcodUtil.CalcCheckDigit("4006381333931"));
            Assert.Equal(4, BarcodUtil.CalcCheckDigit("40063813339319"));
            // Longer input still gives a digit, but fewer than twelve digits give 0.
            Assert.Equal(0, BarcodUtil.CalcCheckDigit("12345"));
            // An empty argument yields no barcode text.
            Assert.Equal("", BarcodUtil.GenBarcode("400", "63813", "3393", "", TYPE.EAN8));
        }

        [Fact]
        public void LocalizedStringsComeFromResourcesFiles()
        {
            foreach (string folder in new[] { "Resources", "Texts" })
            {
                // GlobalResources reads .resources files from folders under the application base
                // directory, so the test writes them there.
                Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder));
            }
            string global = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Global.vi.resources");
            using (ResourceWriter writer = new ResourceWriter(global))
            {
                writer.AddResource("Hello", "Xin chào");
            }
            using (ResourceWriter writer = new ResourceWriter(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Texts", "Mail.en.resources")))
            {
                writer.AddResource("Subject", "Your order");
            }
            // Without a folder argument, the Resources folder is used.
            Assert.Equal("Xin chào", GlobalResources.GetGlobalResource("vi", "Hello"));
            Assert.Equal("Xin chào", GlobalResources.GetGlobalResource("vi", "Hello", "Resources"));
            // A key that is not in the file gives null.
            Assert.Null(GlobalResources.GetResource("Global", "vi", "Missing"));
            // The folder may be given with a trailing slash.
            Assert.Equal("Your order", GlobalResources.GetResource("Mail", "en", "Subject", "Texts/"));
            using (ResourceWriter writer = new ResourceWriter(global))
            {
                writer.AddResource("Hello", "Chào bạn");
            }
            // After the file is overwritten, the new text is returned, so each lookup reflects the
            // file as it now stands.
            Assert.Equal("Chào bạn", GlobalResources.GetGlobalResource("vi", "Hello"));
        }

        [Fact]
        public void ModelReflectionHelpers()
        {
            Product item = new Product { ID = 3, NAME = "Bút", PRICE = 12m };
            // Names come in declaration order.
            Assert.Equal(new[] { "ID", "NAME", "PRICE", "ACTIVE", "CREATE_DATE" }, ModelUtil.GetPropertiesNames(item));
            Assert.Equal("NAME", ModelUtil.GetPropertiesName(item, "Bút"));
            // The int 12 matches the decimal PRICE of 12m, so values are matched across types.
            Assert.Equal("PRICE", ModelUtil.GetPropertiesName(item, 12));
            // With 'PR' as the third argument, the matching ID is not returned.
            Assert.Equal("", ModelUtil.GetPropertiesName(item, 3, "PR"));
            // Names match regardless of case, and the int ID comes back as the decimal 3m.
            Assert.Equal(3m, ModelUtil.GetValueAt(item, "id"));
            Assert.Equal("Bút", ModelUtil.GetValueAt(item, "NAME"));
            Assert.Null(ModelUtil.GetValueAt(item, "NOPE"));
            // Setting also matches the name regardless of case.
            ModelUtil.SetValueAt(item, "name", "Vở");
            Assert.Equal("Vở", item.NAME);
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                item.PRICE = 1.5m;
                Assert.Equal(1.5m, ModelUtil.GetValueAt(item, "PRICE"));
                // Under en-US, both the text '1,5' and the decimal 1.5m match PRICE.
                Assert.Equal("PRICE", ModelUtil.GetPropertiesName(item, "1,5"));
                Assert.Equal("PRICE", ModelUtil.GetPropertiesName(item, 1.5m));
            }
            finally
            {
                // Restoring the saved culture keeps the change out of the other tests.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal(new[] { "FIELDS", "EXCLUDE", "CONDITIONFIELDS", "CONDITIONVALUES" }, new FieldsCondition("NAME", true).ListProperty());
            ProductCondition condition = CommonCondition<ProductCondition>.Init();
            // Init sets unset numbers to -1 and text to empty.
            Assert.Equal(-1, condition.ID);
            Assert.Equal(-1m, condition.PRICE);
            Assert.Equal("", condition.NAME);
            Assert.Equal("", condition.OPERATOR);
        }

        /// <summary>
        /// Builds a web request in its own AppDomain: on Mono a HttpContext switches the domain's configuration to web.config.
        /// </summary>
        public class PagingProbe : MarshalByRefObject
        {
            /// <summary>
            /// Puts a request with the given query string into HttpContext.Current. With two names,
            /// those query keys are read in place of the default ones.
            /// </summary>
            public int[] Read(string query, params string[] names)
            {
                // TextWriter.Null discards any response output.
                HttpContext.Current = new HttpContext(new HttpRequest("list.aspx", "http://localhost/list.aspx", query), new HttpResponse(TextWriter.Null));
                Paging paging = names.Length == 2 ? Paging.GetPaging(names[0], names[1]) : Paging.GetPaging();
                return new[] { paging.CURRENT_PAGE, paging.ITEM_PER_PAGE };
            }
        }

        [Fact]
        public void PagingComesFromTheWebRequest()
        {
            // Outside a web request, the current page is 1.
            Assert.Equal(1, Paging.GetPaging().CURRENT_PAGE);
            // The new domain copies this one's setup, so it finds the same assemblies and base
            // directory.
            AppDomain domain = AppDomain.CreateDomain("paging", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // PagingProbe derives from MarshalByRefObject, so this is a proxy and Read runs
                // inside the new domain.
                PagingProbe probe = (PagingProbe)domain.CreateInstanceAndUnwrap(typeof(PagingProbe).Assembly.FullName, typeof(PagingProbe).FullName);
                // The default query keys are curent_page and items_per_page, spelled as the code
                // reads them.
                Assert.Equal(new[] { 3, 20 }, probe.Read("curent_page=3&items_per_page=20"));
                // A non-numeric size falls back to 10 items per page.
                Assert.Equal(new[] { 2, 10 }, probe.Read("p=2&size=abc", "p", "size"));
                // An empty query gives page 1 with 10 items.
                Assert.Equal(new[] { 1, 10 }, probe.Read(""));
            }
            finally
            {
                // Unloading discards the domain whose configuration the HttpContext switched.
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void OleDbIsNotImplementedOnMono()
        {
            // Mono 6.8's System.Data has no OLE DB: OleDbConnection's constructor throws, and OLEDBBase makes one as it is created.
            NotImplementedException ex = Assert.Throws<NotImplementedException>(() => new QUABETO.ComLib.DB.OLEDBBase("NoSuchConnection"));
            Assert.Contains("OleDb", ex.Message);
        }
    }
}
