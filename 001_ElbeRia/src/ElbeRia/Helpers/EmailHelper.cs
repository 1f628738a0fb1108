/*
 * Sends an HTML email through SMTP, taking the host, port, SSL flag, credentials and sender from
 * the FBSettings singleton, and embeds the configured local logo file when the HTML refers to it
 * by content ID. SendEmail does the work synchronously and turns every failure into a logged error
 * and a false result. SendEmailAsync runs it on a new thread and drops the result.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Net.Mail;
using System.Threading;
using ElbeRia.Models;

namespace ElbeRia.Helpers
{
    public class EmailHelper
    {
        /// <summary>
        /// Returns true once SmtpClient.Send returns. Any exception, from a malformed address to a
        /// network failure, is logged and yields false, and a failure while logging is swallowed
        /// too, so callers never see an exception.
        /// </summary>
        public static bool SendEmail(string to, string subject, string html)
        {
            try
            {
                // The client and the message, with the logo streams, are released after the send.
                using (SmtpClient smtpClient = new SmtpClient(Singletons.Instance<FBSettings>().Host, Singletons.Instance<FBSettings>().Port))
                using (MailMessage mail = new MailMessage())
                {
                    smtpClient.EnableSsl = Singletons.Instance<FBSettings>().SmtpUseSSL;
                    smtpClient.Credentials = new NetworkCredential(Singletons.Instance<FBSettings>().SmtpUser, Singletons.Instance<FBSettings>().SmtpPassword);

                    // The body goes out only as this text/html alternate view; mail.Body is never
                    // set.
                    AlternateView view = AlternateView.CreateAlternateViewFromString(html, null, "text/html");

					// Both logo checks read the same CompanyLogoLocal file, so HTML that
					// references both cid:companylogo and cid:logo embeds that file twice under
					// two content IDs. With no local path set, neither is embedded.
					if (html.IndexOf("cid:companylogo") != -1)
					    if (!string.IsNullOrWhiteSpace(Singletons.Instance<FBSettings>().CompanyLogoLocal))
					    {
                            LinkedResource companyLogoResource = new LinkedResource(Singletons.Instance<FBSettings>().CompanyLogoLocal, "image/jpeg");
                            companyLogoResource.ContentId = "companylogo";
                            view.LinkedResources.Add(companyLogoResource);
					    }

					if (html.IndexOf("cid:logo") != -1)
					    if (!string.IsNullOrWhiteSpace(Singletons.Instance<FBSettings>().CompanyLogoLocal))
					    {
                            LinkedResource logoResource = new LinkedResource(Singletons.Instance<FBSettings>().CompanyLogoLocal, "image/jpeg");
                            logoResource.ContentId = "logo";
                            view.LinkedResources.Add(logoResource);
					    }
                
                    mail.AlternateViews.Add(view);
                    mail.To.Add(new System.Net.Mail.MailAddress(to));
                    mail.From = new System.Net.Mail.MailAddress(Singletons.Instance<FBSettings>().SmtpSendFrom);
                    mail.Subject = subject;

                    smtpClient.Send(mail);
                }
                return true;
            }
            catch (Exception ex)
            {
                try
                {
                    Logger.LogError(ErrorHandler.GetExceptionMessage(ex));
                }
                catch { }
                return false;
            }
        }

        /// <summary>
        /// Returns as soon as the new thread starts; the success flag and any exception are
        /// discarded.
        /// </summary>
        public static void SendEmailAsync(string to, string subject, string html)
        {
            ThreadStart threadStart = CreateSendEmailThreadStart(to, subject, html);
            new Thread(threadStart).Start();
        }

        static ThreadStart CreateSendEmailThreadStart(string to, string subject, string html)
        {
            return () =>
            {
                try
                {
                    SendEmail(to, subject, html);
                }
                catch { }
            };
        }
    }
}
