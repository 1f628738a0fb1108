using System.IO;

namespace ElbeRia.Data
{
    /// <summary>
    /// One file of an upload item. FolderName is the dropped folder the file came from, or "".
    /// </summary>
    public class UploadFile
    {
        public UploadFile()
        {
            FolderName = string.Empty;
        }

        public string LocalFileName { get; set; }

        public string FolderName { get; set; }

        /// <summary>
        /// The length of the local file, 0 while it doesn't exist.
        /// </summary>
        public long FileSize
        {
            get { return File.Exists(LocalFileName) ? new FileInfo(LocalFileName).Length : 0; }
        }
    }

    /// <summary>
    /// What the handler gave for the upload: the FileId its upload and download calls use.
    /// </summary>
    public class BaseUploadInfo
    {
        public string UploadId { get; set; }
    }
}
