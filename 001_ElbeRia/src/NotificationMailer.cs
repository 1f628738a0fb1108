/*
 * Sends HTML mail through the SMTP settings held in DataStore and embeds the company logo when the
 * body refers to a logo content id. SendMail returns success as a bool and hands any exception to
 * ErrorHandler. SendMailInBackground runs SendMail on a new thread and gives its caller no result.
 */
using System;
using ElbeRia.Common.Helpers;
using System.Net;
using System.Net.Mail;
using System.Threading;
using ElbeRia.Core;
using ElbeRia.Models;

public sealed class NotificationMailer
{
    public NotificationMailer()
    {
    }

    public static bool SendMail(string email, string subject, string body)
    {
        try
        {
            // SMTP settings are read from DataStore on each call, so changes apply to the next
            // mail. The client and the message, with the logo streams, are released after the send.
            using (var client = new SmtpClient(DataStore.Get<FBSettings>().Host, DataStore.Get<FBSettings>().Port))
            using (var message = new MailMessage())
            {
                client.EnableSsl = DataStore.Get<FBSettings>().SmtpUseSSL;

                client.Credentials = new NetworkCredential(
                    DataStore.Get<FBSettings>().SmtpUser,
                    DataStore.Get<FBSettings>().SmtpPassword);

                // The body is sent only as an HTML alternate view, so inline images must be
                // attached to this view rather than to the message.
                var view = AlternateView.CreateAlternateViewFromString(body, null, "text/html");

                // A logo is embedded only if the body contains the content id and a local logo
                // path is set. The HTML must refer to it as cid:<id> to show it inline.
                if (body.IndexOf(Constants.MAIL_LOGO_CID) != -1 && !string.IsNullOrWhiteSpace(DataStore.Get<FBSettings>().CompanyLogoLocal))
                {
                    var logo = new LinkedResource(DataStore.Get<FBSettings>().CompanyLogoLocal, "image/png");

                    logo.ContentId = Constants.MAIL_LOGO_CID;

                    view.LinkedResources.Add(logo);
                }

                // The second content id gets its own resource built from the same local file, so a
                // body that uses both ids carries the image twice.
                if (body.IndexOf(Constants.MAIL_LOGO_MW_CID) != -1 && !string.IsNullOrWhiteSpace(DataStore.Get<FBSettings>().CompanyLogoLocal))
                {
                    var logo_mw = new LinkedResource(DataStore.Get<FBSettings>().CompanyLogoLocal, "image/png");

                    logo_mw.ContentId = Constants.MAIL_LOGO_MW_CID;

                    view.LinkedResources.Add(logo_mw);
                }

                message.AlternateViews.Add(view);

                // An invalid recipient or sender address throws here, ends in the catch and makes
                // SendMail return false.
                message.To.Add(new MailAddress(email));
                message.From = new MailAddress(DataStore.Get<FBSettings>().SmtpSendFrom);
                message.Subject = subject;
                client.Send(message);
            }

            return true;
        }
        catch (Exception exception)
        {
            ErrorHandler.HandleException(exception);
            return false;
        }
    }

    public static void SendMailInBackground(string email, string subject, string body)
    {
        var emailAsync = email;
        var subjectAsync = subject;
        var bodyAsync = body;

        // A new Thread is a foreground thread by default, so a pending send can keep the process
        // running until it ends. SendMail already catches its own exceptions, and the empty catch
        // discards anything else that escapes.
        var thread = new Thread(
            () =>
            {
                try
                {
                    SendMail(emailAsync, subjectAsync, bodyAsync);
                }
                catch
                {
                }
            });

        thread.Start();
    }
}
