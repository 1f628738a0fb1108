namespace ElbeRia.Core
{
    /// <summary>
    /// Where an upload item stands; Queued is the default value.
    /// </summary>
    public enum ItemUploadStatus
    {
        Queued = 0,
        Zipping,
        Uploading,
        Paused,
        Completed,
        Error,
        ErrorSendingEmail
    }
}
