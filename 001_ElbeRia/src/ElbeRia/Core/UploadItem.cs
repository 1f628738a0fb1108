using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ElbeRia.Core.Upload;
using ElbeRia.Data;
using ElbeRia.Helpers;

namespace ElbeRia.Core
{
    /// <summary>
    /// One share: the files, the recipients and the message, and how far its upload has come. Kept
    /// in the XML-persisted upload queue.
    /// </summary>
    public class UploadItem : NotifyObject
    {
        private ItemUploadStatus status;
        private ItemUploadStatus overallStatus;

        public UploadItem()
        {
            Sender = string.Empty;
            MessageBody = string.Empty;
            Recipients = new List<string>();
            FilesToUpload = new ObservableCollection<UploadFile>();
        }

        public string Subject { get; set; }

        public string MessageBody { get; set; }

        public string Sender { get; set; }

        public List<string> Recipients { get; set; }

        public ObservableCollection<UploadFile> FilesToUpload { get; private set; }

        public ItemUploadStatus Status
        {
            get { return status; }
            set
            {
                status = value;
                NotifyPropertyChanged("Status");
            }
        }

        public ItemUploadStatus OverallStatus
        {
            get { return overallStatus; }
            set
            {
                overallStatus = value;
                NotifyPropertyChanged("OverallStatus");
            }
        }

        public string ZipFileName { get; set; }

        public long ZipFileSize { get; set; }

        public BaseUploadInfo UploadInfo { get; set; }

        public bool IsOutlookItem { get; set; }

        [XmlIgnore]
        public Uri RemoteFileUrl { get; set; }

        /// <summary>
        /// RemoteFileUrl in the form the queue file stores.
        /// </summary>
        [XmlElement("RemoteFileUrl")]
        public string RemoteFileUrlString
        {
            get { return RemoteFileUrl == null ? null : RemoteFileUrl.AbsoluteUri; }
            set { RemoteFileUrl = string.IsNullOrEmpty(value) ? null : new Uri(value); }
        }

        /// <summary>
        /// The subject with the characters a file name can't hold replaced, plus ".zip".
        /// </summary>
        public string GenerateZipFileName()
        {
            var invalid = Path.GetInvalidFileNameChars();
            return new string((Subject ?? string.Empty).Select(c => invalid.Contains(c) ? '_' : c).ToArray()) + ".zip";
        }

        public void AddFileToUpload(UploadFile file)
        {
            FilesToUpload.Add(file);
        }

        public void RemoveFileItem(UploadFile file)
        {
            FilesToUpload.Remove(file);
        }

        /// <summary>
        /// Pauses the upload; the upload waits between pieces until StartUpload.
        /// </summary>
        public void StopUpload()
        {
            Status = ItemUploadStatus.Paused;
        }

        public void StartUpload()
        {
            Status = ItemUploadStatus.Uploading;
            Singletons.Instance<UploadQueue>().Resume();
        }
    }
}
