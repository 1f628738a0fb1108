/*
 * Moves one upload item through zipping, uploading and a check of e-mail delivery results, and
 * sets the item's status fields as it goes. GetInstance shares one lazily created instance. Status
 * decides where work resumes: Queued starts with zipping, Zipping or Uploading resumes the upload,
 * and other states go straight to the e-mail check. The upload queue is saved after every attempt,
 * whether it succeeds or throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRia.Core;
using ElbeRia.Core.Upload;
using ElbeRia.Helpers;
using System.Threading;

public sealed partial class UploadProcessor : IUploadItemReceiver
{
    private UploadProcessor()
    {
    }

    /// <summary>
    /// By default, Lazy builds the instance once, in a thread-safe way, on first use.
    /// </summary>
    private static readonly Lazy<UploadProcessor> _instance = new Lazy<UploadProcessor>(() => new UploadProcessor());

    /// <summary>The instance of the class.</summary>
    public static UploadProcessor GetInstance()
    {
        return _instance.Value;
    }

    /// <summary>
    /// Zips and uploads the file(s), then notifies about failed e-mail deliveries
    /// </summary>
    /// <param name="item">The item to upload</param>
    public void ReceiveUploadItem(UploadItem item)
    {
        if (item == null)
            throw new ArgumentNullException("item");

        try
        {
            // ZipItemFiles sets Status to Zipping, so after a successful zip the item falls
            // through to the upload step below.
            if (item.Status == ItemUploadStatus.Queued && !UploadZipper.ZipItemFiles(item))
            {
                item.OverallStatus = ItemUploadStatus.Error;
                item.Status = ItemUploadStatus.Error;
                return;
            }

            if (item.Status == ItemUploadStatus.Zipping || item.Status == ItemUploadStatus.Uploading)
            {
                if (!UploadStateService.Upload(item, true))
                {
                    item.OverallStatus = ItemUploadStatus.Error;
                    item.Status = ItemUploadStatus.Error;
                    return;
                }
            }

            Dictionary<string, bool> result;
            // The keys of result go into mailto links, and each value tells whether the mail went
            // out. If the check returns false or leaves result null, no notice is made.
            if (ItemValidator.EmailCheckResult(item, out result) && result != null)
            {
                var errorResults = result.Where(a => !a.Value).ToDictionary(a => a.Key, a => a.Value);

                // With 3 recipients and 3 failures the notice says no mail was sent. With 1
                // failure out of 3 it lists only that address.
                var allFailed = errorResults.Count == result.Count;

                if (errorResults.Count > 0)
                {
                    var emails = string.Join(", ", errorResults.Keys.Select(a => string.Format("<a href=\"mailto:{0}\">{0}</a>", a)));

                    var body = ResFileContentStatusNotify;

                    body += allFailed ? ResMessageNoEmailSent : string.Format(ResMessageEmailSentTo, emails);
                    body += ResFileContentStatusNotifyEnd;

                    NotificationsHelper.Instance.MakeSimpleNotification(ResTitleStatusNotify, body);
                }
            }

            // ErrorSendingEmail is kept so the item still shows the mail problem while its overall
            // status reads Completed.
            if (item.Status != ItemUploadStatus.ErrorSendingEmail)
                item.Status = ItemUploadStatus.Completed;

            item.OverallStatus = ItemUploadStatus.Completed;
        }
        catch (ThreadAbortException)
        {
            // A thread abort is rethrown without touching the item's status. The finally block
            // still saves the queue.
            throw;
        }
        catch (Exception exception)
        {
            ErrorHandler.WriteError(exception);
            item.OverallStatus = ItemUploadStatus.Error;
            item.Status = ItemUploadStatus.Error;
            // The exception is logged, the item is marked as failed, and the exception then goes
            // on to the caller.
            throw;
        }
        finally
        {
            //Force notification
            Singletons.SaveSingleton<UploadQueue>();
        }
    }
}
