namespace ElbeRia.Core.Upload
{
    /// <summary>
    /// Takes an upload item through its upload.
    /// </summary>
    public interface IUploadItemReceiver
    {
        void ReceiveUploadItem(UploadItem item);
    }
}
