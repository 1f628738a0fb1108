using System.Runtime.InteropServices;

namespace ElbeRia.OutlookAddin
{
    /// <summary>
    /// A big file added to a compose window: the zero-byte placeholder attachment shows
    /// DummyAttachmentName, and the content is read from OriginalFilePath.
    /// </summary>
    [ComVisible(false)]
    public class OriginalFile
    {
        public string DummyAttachmentName { get; set; }

        public string OriginalFilePath { get; set; }
    }
}
