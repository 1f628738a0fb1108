/*
 * Decides whether a set of files may be uploaded under the user's subscription. The current time
 * must fall within the subscription period, each file must be below the per-file limit, and the
 * sum of the files must not exceed the total limit. In debug mode the figures and each check's
 * outcome are also shown in a message box.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Xml.XPath;
using ICSharpCode.SharpZipLib.Zip;
using ElbeRia.Models;
using ElbeRia.Common.Commands;
using ElbeRia.Common.Helpers;
using ElbeRia.Common.Helpers.BugReporting;
using ElbeRia.Common.Operations;
using ElbeRia.Helpers.Licensing;
using Converters;

public static class LicenseChecker
{
    public static bool IsWithinLimits(List<long> filesSizes, string username)
    {
        try
        {
            // IsLicenseCheckDisabled always returns false, so this first lookup is always replaced
            // by the per-user lookup below.
            SubscriptionInfo info = LicenseManager.Instance().GetCurrentSubscriptionInfo();

            if (!IsLicenseCheckDisabled())
            {
                info = LicenseManager.Instance().GetCurrentSubscriptionInfo(username);
            }

            // The start is inclusive and the end is exclusive.
            bool subscriptionTimeGood = DateTime.UtcNow >= info.SubscriptionStart && DateTime.UtcNow < info.SubscriptionEnd;

            long filesTotalSize = 0;

            // Stays true only while every file is strictly below FileSizeLimit. With an empty list
            // it stays true and the total is 0. For example, sizes 10 and 20 with a per-file limit
            // of 20 and a total limit of 40 fail on the 20-byte file, not on the total of 30.
            bool overLimits = true;
            filesSizes.ForEach(delegate(long fileSize)
            {
                filesTotalSize += fileSize;
                overLimits &= fileSize < info.FileSizeLimit;
            });

            bool totalSizeOk = filesTotalSize <= info.EmailSizeLimit;

            bool allOK = subscriptionTimeGood && totalSizeOk && overLimits;                            

            var emailLimit = new ByteSizeConverter().Convert(info.EmailSizeLimit, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture);
            var fileLimit = new ByteSizeConverter().Convert(info.FileSizeLimit, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture);

            if (MainWindow.Instance().IsDebugModeOn())
            {
                MessageBox.Show(
                 String.Concat(new object[]
                 {
                     "username: ", username,
                     "\nSubscriptionStart: ", info.SubscriptionStart,
                     "\nsubscriptionEnd: ", info.SubscriptionEnd,
                     StringResolver.GetString(-71982174), subscriptionTimeGood ? "OK" : "No",
                     "\nemailLimit: ", info.EmailSizeLimit,
                     StringResolver.GetString(-71982993), emailLimit,
                     StringResolver.GetString(-71983009), totalSizeOk ? "OK" : "No",
                     "\nfileSizeLimit: ", info.FileSizeLimit,
                     StringResolver.GetString(-71982993), fileLimit,
                     StringResolver.GetString(-71983009), overLimits ? "OK" : "No"
                 }),
             "Upload limits", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            return allOK;
        }
        catch (Exception)
        {
            return false;
        }

    }
    public static bool IsLicenseCheckDisabled()
    {
      return false;
    }
}
