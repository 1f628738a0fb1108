using System.Collections.Generic;
using ElbeRia.Helpers;
using ElbeRia.Templates;

namespace ElbeRia.Core.Upload
{
    /// <summary>
    /// Mails the download link of an uploaded item to its recipients.
    /// </summary>
    public static class ItemValidator
    {
        /// <summary>
        /// Sends one mail per recipient and gives the result per address; a failed one marks the
        /// item ErrorSendingEmail. Outlook items send their own mail: result is null then. Returns
        /// whether mails were sent.
        /// </summary>
        public static bool EmailCheckResult(UploadItem item, out Dictionary<string, bool> result)
        {
            result = null;
            if (item.IsOutlookItem)
                return false;

            var html = new EmailNotification(item).TransformText();
            result = new Dictionary<string, bool>();
            foreach (var recipient in item.Recipients)
                result[recipient] = EmailHelper.SendEmail(recipient, item.Subject, html);

            if (result.ContainsValue(false))
                item.Status = ItemUploadStatus.ErrorSendingEmail;
            return true;
        }
    }
}
