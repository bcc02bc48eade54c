/*
 * Sends an HTML email to the given recipients over SMTP, with an optional file attachment, using
 * username both as the sender address and as the login. The host comes from the user
 * configuration, and any failure is shown as a crash report instead of being thrown.
 */
using System;
using System.Net.Mail;
using Tools.Core;
using FileSearcher;

namespace Tools.Network
{
    internal class SendEMail
    {
        public void SendMail(string attach, string subject, string body, string TO, string username, string pass)
        {
            try
            {
                // Must run before the client is built, because the SMTP host is read from
                // UserConfig.Data.
                UserConfig.Load();
                // The message (with its attachment) and the client are disposed when SendMail ends,
                // sent or not, so the attached file is not left open.
                using var mail = new MailMessage();
                // MailAddressCollection.Add accepts a comma-separated list; a malformed address
                // throws into the catch below.
                mail.To.Add(TO);
                mail.From = new MailAddress(username);
                mail.Subject = subject;
                mail.Body = body;
                mail.IsBodyHtml = true;
                // A null or empty attach sends the mail with no attachment.
                if (!string.IsNullOrEmpty(attach))
                {
                    Attachment attachment;
                    attachment = new Attachment(attach);
                    mail.Attachments.Add(attachment);
                }
                using var smtp = new SmtpClient
                {
                    Host = UserConfig.Data.smtpHost,
                    Port = 25,
                    Credentials = new System.Net.NetworkCredential(username, pass),
                    EnableSsl = true,
                    Timeout = 2000000000
                };
                smtp.Send(mail);
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error 5g1");
            }
        }
    }
}
