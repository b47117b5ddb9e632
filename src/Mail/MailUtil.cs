/*
 * Builds and sends HTML mail over SMTP and fills localized email templates read from an XML file.
 * Each Send overload takes the server, port, sender, login and SSL settings from an injected
 * SystemEx, or loads them when none is set. It then normalizes the recipient lists, resolves a
 * default sender, embeds numbered inline images as linked resources, optionally attaches a file,
 * and sends synchronously. It reports the result as a bool, logging and returning false on any
 * exception. Release runs in the finally block of every overload so attachment and view streams
 * are closed on both success and failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Web.Security;
using System.Net.Mail;
using System.Net;
using QUABETO.ComLib.File;
using QUABETO.ComLib.XML;

namespace QUABETO.ComLib.Mail
{
    /// <summary>
    /// Every member shown is static, and the only state the members share is the m_sysEx field.
    /// </summary>
    public class MailUtil
    {
        /// <summary>
        /// Configuration shared by GetSystemEx and all Send overloads. It stays null until
        /// SetSystemEx or GetSystemEx assigns it, and the Send overloads read it but never store
        /// what they load.
        /// </summary>
        private static SystemEx m_sysEx;
        /// <summary>
        /// Replaces the cached configuration. Passing null makes the next GetSystemEx reload it and
        /// makes each Send load its own copy.
        /// </summary>
        public static void SetSystemEx(SystemEx sysEx)
        {
            m_sysEx = sysEx;
        }
        /// <summary>
        /// Loads the configuration on first use and keeps it in m_sysEx, so later calls return the
        /// same object until SetSystemEx replaces it.
        /// </summary>
        public static SystemEx GetSystemEx()
        {
            if (m_sysEx == null)
            {
                m_sysEx = (new GlobalConfiguration()).Load().SYS;
            }
            return m_sysEx;
        }
        /// <summary>
        /// Adds a zero-width-space HTML entity at startIndex, removing any existing entity first so
        /// repeated calls do not stack them. The length check is made on the string as passed in.
        /// For example, startIndex 3 with "abcdefgh" (8 &gt; 5) gives "abc&amp;#8203;defgh", while
        /// startIndex 6 (8 &gt; 8 fails) returns the input unchanged. Null or empty input is
        /// returned as is.
        /// </summary>
        public static string InsertBreakWord(int startIndex, string strEmail)
        {
            if (!string.IsNullOrEmpty(strEmail) && strEmail.Length > (startIndex + 2))
            {
                strEmail = strEmail.Replace("&#8203;", "");
                return strEmail.Insert(startIndex, "&#8203;");
            }
            return strEmail;
        }
        #region send
        /// <summary>
        /// Sends to To recipients only, with optional inline images, no CC, BCC or attachment.
        /// </summary>
        public static bool Send(string strFrom, string strTo, string strSubject, string strBody, string[] imgs = null)
        {
            MailMessage msgMail = null;
            try
            {
                strTo = (strTo ?? "").Replace(",", ";");
                // Uses the injected configuration when set; otherwise it loads a fresh one for
                // this call only, without caching it.
                SystemEx sys = (MailUtil.m_sysEx == null ? (new GlobalConfiguration()).Load().SYS : MailUtil.m_sysEx);
                string strMailServer = sys.MAIL_SERVER;
                string strFromMail = sys.FROM_EMAIL;
                string strSMTPAcc = sys.SMTP_ACCOUNT;
                string strSMTPPass = sys.SMTP_ACCOUNTPASS;
                // Login is required only when the setting is exactly "1"; any other value,
                // including null, means no login.
                bool blnSMTPRequireLogin = sys.SMTP_AUTHENTICATION == "1";
                // The leading "0" lets a null or empty port parse as 0 and leaves "587" as 587
                // (from "0587"). Text that fails to parse also falls back to 0.
                int intPort = NumberUtil.TryParseInt("0" + sys.SMTP_PORT, 0);
                // Appending "" turns a null setting into "" so ToLower cannot throw. SSL is on
                // only for "ssl" in any letter case.
                bool enableSSL = (sys.SMTP_SECURITY + "").ToLower() == "ssl";
                // Default sender is "Name<address>", preferring FROM_EMAIL and falling back to the
                // SMTP account. For example, FROM_NAME "Shop", FROM_EMAIL empty and account
                // "mail@x" give "Shop<mail@x>".
                if (string.IsNullOrEmpty(strFrom))
                    strFrom = sys.FROM_NAME + "<" + (!string.IsNullOrEmpty(strFromMail) ? strFromMail : strSMTPAcc) + ">";
                // The default above always contains "<>", so strFrom is never empty here and this
                // check in practice rejects a missing recipient.
                if (string.IsNullOrEmpty(strFrom) || string.IsNullOrEmpty(strTo))
                    return false;
                MailAddress from = new MailAddress(strFrom);

                // Trailing semicolons are trimmed so "a@x;b@y;" yields two entries. The first
                // entry becomes the required To of the MailMessage constructor and the rest are
                // appended. An empty middle entry such as "a@x;;b@y" makes To.Add throw, which the
                // catch turns into false.
                string[] toList = strTo.TrimEnd(';').Split(";".ToCharArray());
                int numTos = toList.Length;
                MailAddress to = new MailAddress(toList[0]);
                msgMail = new MailMessage(from, to);

                for (int i = 1; i < numTos; i++)
                {
                    msgMail.To.Add(toList[i]);
                }

                // Embeds each non-empty image path inline. Image i gets content id "img_i", and
                // every "{i}" in the body becomes "cid:img_i", so imgs[1] turns src="{1}" into
                // src="cid:img_1". The number follows the array position, so null entries do not
                // shift later images. Every image is typed image/jpeg whatever its file holds.
                if (imgs != null && imgs.Length > 0)
                {
                    List<LinkedResource> lstLinkResources = new List<LinkedResource>();
                    for (int i = 0; i < imgs.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(imgs[i]))
                        {
                            LinkedResource lr = new LinkedResource(imgs[i]);
                            lr.ContentId = "img_" + i;
                            lr.ContentType = new System.Net.Mime.ContentType("image/jpeg");

                            lstLinkResources.Add(lr);

                            strBody = strBody.Replace("{" + i + "}", "cid:" + lr.ContentId);
                        }
                    }

                    // The HTML view is built only when at least one image was embedded, using the
                    // body after its placeholders were rewritten. Body is still set below as well.
                    if (lstLinkResources.Count > 0)
                    {
                        AlternateView av = AlternateView.CreateAlternateViewFromString(strBody, null, "text/html");
                        foreach (LinkedResource lr in lstLinkResources)
                        {
                            av.LinkedResources.Add(lr);
                        }

                        msgMail.AlternateViews.Add(av);
                    }
                }
                // UTF-8 for subject and body keeps non-ASCII text, such as Vietnamese, intact.
                msgMail.SubjectEncoding = Encoding.UTF8;
                msgMail.Subject = strSubject;
                msgMail.IsBodyHtml = true;
                msgMail.BodyEncoding = Encoding.UTF8;
                msgMail.Body = strBody;

                // A new client is created for every call, with server and port from the
                // configuration.
                SmtpClient smtpMail = new SmtpClient(strMailServer, intPort);//Create SMTP client
                smtpMail.EnableSsl = enableSSL;
                smtpMail.DeliveryMethod = SmtpDeliveryMethod.Network;
                // Without login, the client uses the process's default credentials; with login, it
                // uses the configured account and password.
                smtpMail.UseDefaultCredentials = !blnSMTPRequireLogin;
                if (blnSMTPRequireLogin)
                    smtpMail.Credentials = new NetworkCredential(strSMTPAcc, strSMTPPass);
                // Sends synchronously; connection, authentication or recipient errors throw here
                // and end in the catch.
                smtpMail.Send(msgMail);

                return true;
            }
            catch (Exception ex)
            {
                Log.Write("Send", ex);
                return false;
            }
            finally
            {
                // Runs after success, failure or the early return. In the early-return case
                // msgMail is still null and Release does nothing.
                Release(msgMail);
            }
        }

        /// <summary>
        /// Works like the first overload and can also attach one file given by path; an empty path
        /// sends without an attachment.
        /// </summary>
        public static bool Send(string strFrom, string strTo, string strSubject, string strBody, string fileAttachment, string[] imgs = null)
        {
            MailMessage msgMail = null;
            try
            {
                strTo = (strTo ?? "").Replace(",", ";");
                SystemEx sys = (MailUtil.m_sysEx == null ? (new GlobalConfiguration()).Load().SYS : MailUtil.m_sysEx);
                string strMailServer = sys.MAIL_SERVER;
                string strFromMail = sys.FROM_EMAIL;
                string strSMTPAcc = sys.SMTP_ACCOUNT;
                string strSMTPPass = sys.SMTP_ACCOUNTPASS;
                bool blnSMTPRequireLogin = sys.SMTP_AUTHENTICATION == "1";
                int intPort = NumberUtil.TryParseInt("0" + sys.SMTP_PORT, 0);
                bool enableSSL = (sys.SMTP_SECURITY + "").ToLower() == "ssl";
                if (string.IsNullOrEmpty(strFrom))
                    strFrom = sys.FROM_NAME + "<" + (!string.IsNullOrEmpty(strFromMail) ? strFromMail : strSMTPAcc) + ">";
                if (string.IsNullOrEmpty(strFrom) || string.IsNullOrEmpty(strTo))
                    return false;
                MailAddress from = new MailAddress(strFrom);

                string[] toList = strTo.TrimEnd(';').Split(";".ToCharArray());
                int numTos = toList.Length;
                MailAddress to = new MailAddress(toList[0]);
                msgMail = new MailMessage(from, to);

                for (int i = 1; i < numTos; i++)
                {
                    msgMail.To.Add(toList[i]);
                }

                if (imgs != null && imgs.Length > 0)
                {
                    List<LinkedResource> lstLinkResources = new List<LinkedResource>();
                    for (int i = 0; i < imgs.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(imgs[i]))
                        {
                            LinkedResource lr = new LinkedResource(imgs[i]);
                            lr.ContentId = "img_" + i;
                            lr.ContentType = new System.Net.Mime.ContentType("image/jpeg");

                            lstLinkResources.Add(lr);

                            strBody = strBody.Replace("{" + i + "}", "cid:" + lr.ContentId);
                        }
                    }

                    if (lstLinkResources.Count > 0)
                    {
                        AlternateView av = AlternateView.CreateAlternateViewFromString(strBody, null, "text/html");
                        foreach (LinkedResource lr in lstLinkResources)
                        {
                            av.LinkedResources.Add(lr);
                        }

                        msgMail.AlternateViews.Add(av);
                    }
                }
                msgMail.SubjectEncoding = Encoding.UTF8;
                msgMail.Subject = strSubject;
                msgMail.IsBodyHtml = true;
                msgMail.BodyEncoding = Encoding.UTF8;
                msgMail.Body = strBody;


                // The attachment is added after the body is set. Attachment opens the file, so a
                // missing path throws and the method returns false; Release closes the file
                // afterwards.
                if (!string.IsNullOrEmpty(fileAttachment))
                {
                    msgMail.Attachments.Add(new Attachment(fileAttachment));
                }

                SmtpClient smtpMail = new SmtpClient(strMailServer, intPort);//Create SMTP client
                smtpMail.EnableSsl = enableSSL;
                smtpMail.DeliveryMethod = SmtpDeliveryMethod.Network;
                smtpMail.UseDefaultCredentials = !blnSMTPRequireLogin;
                if (blnSMTPRequireLogin)
                    smtpMail.Credentials = new NetworkCredential(strSMTPAcc, strSMTPPass);
                smtpMail.Send(msgMail);

                return true;
            }
            catch (Exception ex)
            {
                Log.Write("Send", ex);
                return false;
            }
            finally
            {
                Release(msgMail);
            }
        }

        /// <summary>
        /// method send mail
        /// </summary>
        public static bool Send(string strFrom, string strTo, string strSubject, string strBody, string strCC, string strBCC, string[] imgs = null)
        {
            MailMessage msgMail = null;
            try
            {
                // CC and BCC get the same comma normalization. Null becomes empty, which skips
                // their blocks below.
                strTo = (strTo ?? "").Replace(",", ";");
                strCC = (strCC ?? "").Replace(",", ";");
                strBCC = (strBCC ?? "").Replace(",", ";");
                SystemEx sys = (MailUtil.m_sysEx == null ? (new GlobalConfiguration()).Load().SYS : MailUtil.m_sysEx);
                string strMailServer = sys.MAIL_SERVER;
                string strFromMail = sys.FROM_EMAIL;
                string strSMTPAcc = sys.SMTP_ACCOUNT;
                string strSMTPPass = sys.SMTP_ACCOUNTPASS;
                bool blnSMTPRequireLogin = sys.SMTP_AUTHENTICATION == "1";
                int intPort = NumberUtil.TryParseInt("0" + sys.SMTP_PORT, 0);
                string strFromName = sys.FROM_NAME;
                bool enableSSL = (sys.SMTP_SECURITY + "").ToLower() == "ssl";
                if (string.IsNullOrEmpty(strFrom))
                    strFrom = strFromName + "<" + (!string.IsNullOrEmpty(strFromMail) ? strFromMail : strSMTPAcc) + ">";
                if (string.IsNullOrEmpty(strFrom) || string.IsNullOrEmpty(strTo))
                    return false;
                MailAddress from = new MailAddress(strFrom);
                string[] toList = strTo.TrimEnd(';').Split(';');
                MailAddress to = new MailAddress(toList[0]);
                msgMail = new MailMessage(from, to);

                for (int i = 1; i < toList.Length; i++)
                {
                    msgMail.To.Add(toList[i]);
                }
                // Unlike To, there is no required first address, so every CC entry goes through
                // CC.Add after trailing semicolons are trimmed.
                if (!String.IsNullOrEmpty(strCC))
                {
                    strCC = strCC.TrimEnd(';');
                    string[] ccList = strCC.Split(';');
                    for (int i = 0; i < ccList.Length; i++)
                    {
                        msgMail.CC.Add(ccList[i]);
                    }
                }
                // BCC entries are added the same way; they reach the server as recipients but are
                // not listed in the visible headers.
                if (!String.IsNullOrEmpty(strBCC))
                {
                    strBCC = strBCC.TrimEnd(';');
                    string[] bccList = strBCC.Split(';');
                    foreach (string b in bccList)
                    {
                        msgMail.Bcc.Add(b);
                    }
                }

                if (imgs != null && imgs.Length > 0)
                {
                    List<LinkedResource> lstLinkResources = new List<LinkedResource>();
                    for (int i = 0; i < imgs.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(imgs[i]))
                        {
                            LinkedResource lr = new LinkedResource(imgs[i]);
                            lr.ContentId = "img_" + i;
                            lr.ContentType = new System.Net.Mime.ContentType("image/jpeg");

                            lstLinkResources.Add(lr);

                            strBody = strBody.Replace("{" + i + "}", "cid:" + lr.ContentId);
                        }
                    }

                    if (lstLinkResources.Count > 0)
                    {
                        AlternateView av = AlternateView.CreateAlternateViewFromString(strBody, null, "text/html");
                        foreach (LinkedResource lr in lstLinkResources)
                        {
                            av.LinkedResources.Add(lr);
                        }

                        msgMail.AlternateViews.Add(av);
                    }
                }
                msgMail.SubjectEncoding = Encoding.UTF8;
                msgMail.Subject = strSubject;
                msgMail.IsBodyHtml = true;
                msgMail.BodyEncoding = Encoding.UTF8;
                msgMail.Body = strBody;
                // Delivery settings match the other overloads: network delivery, SSL only for
                // "ssl", and credentials only when login is "1".
                SmtpClient smtpMail = new SmtpClient(strMailServer, intPort);//Create SMTP client
                smtpMail.EnableSsl = enableSSL;
                smtpMail.DeliveryMethod = SmtpDeliveryMethod.Network;

                smtpMail.UseDefaultCredentials = !blnSMTPRequireLogin;
                if (blnSMTPRequireLogin)
                    smtpMail.Credentials = new NetworkCredential(strSMTPAcc, strSMTPPass);
                smtpMail.Send(msgMail);

                return true;
            }
            catch (Exception ex)
            {
                Log.Write("Send", ex);
                return false;
            }
            finally
            {
                Release(msgMail);
            }
        }
        #endregion


        /// <summary>
        /// Combines CC, BCC, one file attachment and inline images. imgs has no default here, so
        /// callers pass it explicitly, and null skips embedding.
        /// </summary>
        public static bool Send(string strFrom, string strTo, string strSubject, string strBody, string strCC, string strBCC, string fileAttachment, string[] imgs)
        {
            MailMessage msgMail = null;
            try
            {
                strTo = (strTo ?? "").Replace(",", ";");
                strCC = (strCC ?? "").Replace(",", ";");
                strBCC = (strBCC ?? "").Replace(",", ";");
                SystemEx sys = (MailUtil.m_sysEx == null ? (new GlobalConfiguration()).Load().SYS : MailUtil.m_sysEx);
                string strMailServer = sys.MAIL_SERVER;
                string strFromMail = sys.FROM_EMAIL;
                string strSMTPAcc = sys.SMTP_ACCOUNT;
                string strSMTPPass = sys.SMTP_ACCOUNTPASS;
                bool blnSMTPRequireLogin = sys.SMTP_AUTHENTICATION == "1";
                int intPort = NumberUtil.TryParseInt("0" + sys.SMTP_PORT, 0);
                string strFromName = sys.FROM_NAME;
                bool enableSSL = (sys.SMTP_SECURITY + "").ToLower() == "ssl";
                if (string.IsNullOrEmpty(strFrom))
                    strFrom = strFromName + "<" + (!string.IsNullOrEmpty(strFromMail) ? strFromMail : strSMTPAcc) + ">";
                if (string.IsNullOrEmpty(strFrom) || string.IsNullOrEmpty(strTo))
                    return false;
                MailAddress from = new MailAddress(strFrom);
                string[] toList = strTo.TrimEnd(';').Split(';');
                MailAddress to = new MailAddress(toList[0]);
                msgMail = new MailMessage(from, to);

                for (int i = 1; i < toList.Length; i++)
                {
                    msgMail.To.Add(toList[i]);
                }
                if (!String.IsNullOrEmpty(strCC))
                {
                    strCC = strCC.TrimEnd(';');
                    string[] ccList = strCC.Split(';');
                    for (int i = 0; i < ccList.Length; i++)
                    {
                        msgMail.CC.Add(ccList[i]);
                    }
                }
                if (!String.IsNullOrEmpty(strBCC))
                {
                    strBCC = strBCC.TrimEnd(';');
                    string[] bccList = strBCC.Split(';');
                    for (int i = 0; i < bccList.Length; i++)
                    {
                        msgMail.Bcc.Add(bccList[i]);
                    }
                }

                // Image embedding matches the other overloads: "{i}" placeholders map to
                // "cid:img_i" by array position.
                if (imgs != null && imgs.Length > 0)
                {
                    List<LinkedResource> lstLinkResources = new List<LinkedResource>();
                    for (int i = 0; i < imgs.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(imgs[i]))
                        {
                            LinkedResource lr = new LinkedResource(imgs[i]);
                            lr.ContentId = "img_" + i;
                            lr.ContentType = new System.Net.Mime.ContentType("image/jpeg");

                            lstLinkResources.Add(lr);

                            strBody = strBody.Replace("{" + i + "}", "cid:" + lr.ContentId);
                        }
                    }

                    if (lstLinkResources.Count > 0)
                    {
                        AlternateView av = AlternateView.CreateAlternateViewFromString(strBody, null, "text/html");
                        foreach (LinkedResource lr in lstLinkResources)
                        {
                            av.LinkedResources.Add(lr);
                        }

                        msgMail.AlternateViews.Add(av);
                    }
                }

                msgMail.SubjectEncoding = Encoding.UTF8;
                msgMail.Subject = strSubject;
                msgMail.IsBodyHtml = true;
                msgMail.BodyEncoding = Encoding.UTF8;
                msgMail.Body = strBody;


                // The attachment is optional; a null or empty path leaves the message without
                // attachments.
                if (!string.IsNullOrEmpty(fileAttachment))
                {
                    msgMail.Attachments.Add(new Attachment(fileAttachment));
                }

                SmtpClient smtpMail = new SmtpClient(strMailServer, intPort);//Create SMTP client
                smtpMail.EnableSsl = enableSSL;
                smtpMail.DeliveryMethod = SmtpDeliveryMethod.Network;

                smtpMail.UseDefaultCredentials = !blnSMTPRequireLogin;
                if (blnSMTPRequireLogin)
                    smtpMail.Credentials = new NetworkCredential(strSMTPAcc, strSMTPPass);
                smtpMail.Send(msgMail);

                return true;
            }
            catch (Exception ex)
            {
                Log.Write("Send", ex);
                return false;
            }
            finally
            {
                Release(msgMail);
            }
        }

        /// <summary>
        /// closes the files that the attachments and embedded images opened
        /// (on Mono, MailMessage.Dispose leaves them open)
        /// </summary>
        private static void Release(MailMessage msgMail)
        {
            // msgMail is null when an exception or early return happened before the message was
            // built.
            if (msgMail == null)
                return;
            // Attachments are disposed first, then each alternate view, which also disposes its
            // linked image resources, and the message last.
            msgMail.Attachments.Dispose();
            foreach (AlternateView view in msgMail.AlternateViews)
                view.Dispose();
            msgMail.Dispose();
        }

        /// <summary>
        /// Reads the XML file and parses it as dataset rows of EMAIL_TEMPLATE. It picks the row
        /// whose LANGUAGE matches strLanguage, ignoring case, and fills placeholders in that row.
        /// It returns null for an empty path, an empty file, no rows, or any exception. The
        /// returned object is the list item itself, not a Copy.
        /// </summary>
        public static EMAIL_TEMPLATE GetEmailContentFromXml(string strPathNFileName, string strLanguage, string[] keysReplace, string[] valsReplace)
        {
            try
            {
                if (string.IsNullOrEmpty(strPathNFileName))
                    return null;
                string strDataEmail = FileUtil.Read(strPathNFileName);
                if (string.IsNullOrEmpty(strDataEmail))
                    return null;
                // A missing language means "vi".
                if (string.IsNullOrEmpty(strLanguage))
                    strLanguage = "vi";
                List<EMAIL_TEMPLATE> lstData = DataParse<EMAIL_TEMPLATE>.FromDataSetXml2List(strDataEmail);
                if (lstData != null && lstData.Count > 0)
                {
                    // Finds the first matching row. For rows [en, vi], "EN" gives index 0. "fr"
                    // runs the loop to 2, which is reset to 0, so the first row is the fallback.
                    int intIndex = 0;
                    foreach (EMAIL_TEMPLATE item in lstData)
                    {
                        if (item.LANGUAGE.ToUpper().Equals(strLanguage.ToUpper()))
                            break;
                        intIndex++;
                    }
                    if (intIndex >= lstData.Count)
                        intIndex = 0;
                    if (keysReplace != null && keysReplace.Length > 0)
                    {
                        // Null fields become "" so Replace cannot throw. This happens only when
                        // keys are supplied; otherwise the fields are returned as stored.
                        lstData[intIndex].TITLE = lstData[intIndex].TITLE ?? "";
                        lstData[intIndex].SUBJECT = lstData[intIndex].SUBJECT ?? "";
                        lstData[intIndex].BODY = lstData[intIndex].BODY ?? "";
                        // Pairs are applied in order up to the shorter array. For example, keys
                        // ["{NAME}","{CODE}","{X}"] with values ["An","42"] replace two keys and
                        // leave "{X}" in the text. A value that contains a later key is replaced
                        // again by that later pair.
                        int numEmailtemplateCount = Math.Min(keysReplace.Length, valsReplace.Length);
                        for (int i = 0; i < numEmailtemplateCount; i++)
                        {
                            lstData[intIndex].TITLE = lstData[intIndex].TITLE.Replace(keysReplace[i], valsReplace[i]);
                            lstData[intIndex].SUBJECT = lstData[intIndex].SUBJECT.Replace(keysReplace[i], valsReplace[i]);
                            lstData[intIndex].BODY = lstData[intIndex].BODY.Replace(keysReplace[i], valsReplace[i]);
                        }
                    }
                    return lstData[intIndex];
                }
            }
            catch (Exception ex)
            {
                // Logs the failure and falls through to return null.
                Log.Write("GetEmailContentFromXml", ex.Source, ex.Message, ex.StackTrace);
            }
            return null;
        }
    }
}
