/*
 * Sends mail through MailUtil to an SMTP receiver on a local port and checks the envelope and raw
 * message data. It also checks that attachments are released, that templates are read from XML and
 * that break points are inserted. MailUtil.SetSystemEx must come before Send, since the server,
 * port, credentials and sender are taken from that object. The tests work on temporary files and
 * delete them afterwards.
 */
using System;
using System.IO;
using System.Linq;
using QUABETO.ComLib;
using QUABETO.ComLib.File;
using QUABETO.ComLib.Mail;
using Xunit;

namespace ComLibTests
{
    public class MailTests
    {
        [Fact]
        public void SendsEachFormToTheSmtpServer()
        {
            string dir = Path.Combine(Path.GetTempPath(), "comlib-mail-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string invoice = Path.Combine(dir, "hoa-don.txt");
            string logo = Path.Combine(dir, "logo.png");
            System.IO.File.WriteAllText(invoice, "Tổng: 100.000");
            // Writes FileUtil.DefaultImg decoded from base64 as the image to embed.
            System.IO.File.WriteAllBytes(logo, Convert.FromBase64String(FileUtil.DefaultImg));
            SystemEx sys = new SystemEx { MAIL_SERVER = "localhost", SMTP_PORT = "", SMTP_AUTHENTICATION = "1", SMTP_ACCOUNT = "shop", SMTP_ACCOUNTPASS = "secret", FROM_EMAIL = "shop@example.vn", FROM_NAME = "Shop" };
            using (SmtpReceiver smtp = new SmtpReceiver())
            {
                // The port is only known once the receiver is listening, so it is filled in after
                // the object is built.
                sys.SMTP_PORT = smtp.Port.ToString();
                MailUtil.SetSystemEx(sys);
                Assert.Same(sys, MailUtil.GetSystemEx());
                // An empty sender makes the mail go out from FROM_EMAIL with FROM_NAME as display
                // name. The comma-separated list with a trailing comma yields exactly two
                // recipients.
                Assert.True(MailUtil.Send("", "lan@example.vn,minh@example.vn,", "Chào bạn", "<p>Xin chào</p>"));
                Assert.True(MailUtil.Send("shop@example.vn", "lan@example.vn", "Hóa đơn", "<p>Đính kèm</p>", invoice));
                Assert.True(MailUtil.Send("shop@example.vn", "lan@example.vn", "Bản sao", "<p>cc</p>", "cc@example.vn", "bcc@example.vn"));
                Assert.True(MailUtil.Send("shop@example.vn", "lan@example.vn", "Tất cả", "<img src=\"{0}\" />", "cc@example.vn", "bcc@example.vn", invoice, new[] { logo }));
                // An empty recipient list returns false and sends nothing, which is why four
                // messages are counted and not five.
                Assert.False(MailUtil.Send("shop@example.vn", "", "Không ai", "<p>?</p>"));

                Assert.Equal(4, smtp.Messages.Count);
                Assert.Equal("shop@example.vn", smtp.Messages[0].From);
                Assert.Equal(new[] { "lan@example.vn", "minh@example.vn" }, smtp.Messages[0].Recipients);
                Assert.Contains("From: \"Shop\" <shop@example.vn>", smtp.Messages[0].Data);
                // The HTML body is expected base64-encoded from its UTF-8 bytes.
                Assert.Contains(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("<p>Xin chào</p>")), smtp.Messages[0].Data);
                Assert.Contains("filename=hoa-don.txt", smtp.Messages[1].Data);
                Assert.Contains(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("Tổng: 100.000")), smtp.Messages[1].Data);
                // Cc and Bcc both receive the mail, but only Cc shows in the message headers.
                Assert.Equal(new[] { "lan@example.vn", "cc@example.vn", "bcc@example.vn" }, smtp.Messages[2].Recipients);
                Assert.Contains("Cc: cc@example.vn", smtp.Messages[2].Data);
                Assert.DoesNotContain("bcc@example.vn", smtp.Messages[2].Data);
                // The {0} placeholder in the body becomes cid:img_0, the content ID of the first
                // embedded image.
                Assert.Contains("cid:img_0", smtp.Messages[3].Data);
                Assert.Contains("content-ID: <img_0>", smtp.Messages[3].Data);
                Assert.Contains("filename=hoa-don.txt", smtp.Messages[3].Data);
            }
            foreach (string sent in new[] { invoice, logo })
            {
                // Opening each file with FileShare.None throws if Send still holds a handle on it,
                // so this proves the attachments were released.
                using (new FileStream(sent, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
            }
            Directory.Delete(dir, true);
        }

        [Fact]
        public void TemplatePicksTheLanguageAndReplacesKeys()
        {
            string file = Path.Combine(Path.GetTempPath(), "comlib-mail-" + Guid.NewGuid().ToString("N") + ".xml");
            System.IO.File.WriteAllText(file, "<NewDataSet>"
                + "<Table><LANGUAGE>vi</LANGUAGE><TITLE>Chào {NAME}</TITLE><SUBJECT>Đơn {ORDER}</SUBJECT><BODY>Cảm ơn {NAME}</BODY></Table>"
                + "<Table><LANGUAGE>en</LANGUAGE><TITLE>Hi {NAME}</TITLE><SUBJECT>Order {ORDER}</SUBJECT><BODY>Thanks {NAME}</BODY></Table></NewDataSet>");
            // The language code EN matches the en row, so case does not matter. Every key is
            // replaced in the title, subject and body.
            EMAIL_TEMPLATE en = MailUtil.GetEmailContentFromXml(file, "EN", new[] { "{NAME}", "{ORDER}" }, new[] { "Lan", "42" });
            Assert.Equal("Hi Lan", en.TITLE);
            Assert.Equal("Order 42", en.SUBJECT);
            Assert.Equal("Thanks Lan", en.BODY);
            // An empty language gives the first row, and null keys leave the text as it is.
            Assert.Equal("Chào {NAME}", MailUtil.GetEmailContentFromXml(file, "", null, null).TITLE);
            // An unknown language also falls back to the first row, with the keys still replaced.
            Assert.Equal("Chào Lan", MailUtil.GetEmailContentFromXml(file, "fr", new[] { "{NAME}" }, new[] { "Lan" }).TITLE);
            // An empty path gives null rather than an exception.
            Assert.Null(MailUtil.GetEmailContentFromXml("", "vi", null, null));
            System.IO.File.Delete(file);

            // The expected output has a single &#8203; (zero-width space) after the first three
            // characters. A three-character input comes back unchanged.
            Assert.Equal("lan&#8203;@example.vn", MailUtil.InsertBreakWord(3, "lan@example.vn"));
            Assert.Equal("a@b", MailUtil.InsertBreakWord(3, "a@b"));
        }
    }
}
