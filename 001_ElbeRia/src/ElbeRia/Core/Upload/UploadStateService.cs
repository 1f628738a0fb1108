using System;
using System.IO;
using System.Threading;
using ElbeRia.Data;
using ElbeRia.Helpers;
using ElbeRia.Models;
using ElbeRia.Properties;

namespace ElbeRia.Core.Upload
{
    /// <summary>
    /// Sends an item's zip to the handler: reserves the server name, builds the (short) download
    /// link and posts the zip in pieces.
    /// </summary>
    public static class UploadStateService
    {
        /// <summary>
        /// Size of each posted piece; a pause takes effect between pieces.
        /// </summary>
        const int ChunkSize = 256 * 1024;

        /// <summary>
        /// False on any failure. saveQueue stores the queue once the link is known, so the link
        /// survives a restart.
        /// </summary>
        public static bool Upload(UploadItem item, bool saveQueue)
        {
            try
            {
                item.Status = ItemUploadStatus.Uploading;
                FBSettings settings = Singletons.Instance<FBSettings>();

                // The Outlook path reserved the name and the link before queueing the item.
                if (item.UploadInfo == null || item.RemoteFileUrl == null)
                {
                    var response = HandlerHelper.GetUploadFileName(item);
                    if (response == null || !string.IsNullOrEmpty(response.Error))
                        return false;

                    item.UploadInfo = new BaseUploadInfo { UploadId = response.FileId };

                    var sender = string.IsNullOrEmpty(item.Sender) ? settings.SmtpSendFrom ?? string.Empty : item.Sender;
                    var downloadUrl = HandlerHelper.GetDownloadUrl(response.FileName, sender, string.Join(";", item.Recipients),
                        response.FileId, item.Subject ?? string.Empty, settings.NotifyAboutDownloads, settings.ExpireAndDeleteAfterFirstDownload);
                    if (downloadUrl == null)
                        return false;

                    item.RemoteFileUrl = HandlerHelper.ShortenUrl(downloadUrl);
                    if (item.RemoteFileUrl == null)
                        return false;

                    if (saveQueue)
                        Singletons.SaveSingleton<UploadQueue>();
                }

                using (var zip = new FileStream(item.ZipFileName, FileMode.Open, FileAccess.Read))
                using (var client = new WebClientWithTimeout(Settings.Default.HandlerWebTimout))
                {
                    var buffer = new byte[ChunkSize];
                    var serverFileName = item.GenerateZipFileName();
                    long position = 0;
                    do
                    {
                        while (item.Status == ItemUploadStatus.Paused)
                            Thread.Sleep(200);

                        int read = zip.Read(buffer, 0, buffer.Length);
                        var piece = new byte[read];
                        Array.Copy(buffer, piece, read);

                        var url = HandlerHelper.GetUploadHandlerUrl(serverFileName, item.UploadInfo.UploadId, position, zip.Length);
                        client.UploadData(url, "POST", piece);
                        position += read;
                    }
                    while (position < zip.Length);
                }
                return true;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorHandler.WriteError(ex);
                return false;
            }
        }
    }
}
