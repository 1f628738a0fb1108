using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;

namespace ElbeRia.OutlookAddin
{
    /// <summary>
    /// State of one compose window, kept by the base library's WrappedObjects for its Inspector
    /// from NewInspector until Close.
    /// </summary>
    [ComVisible(false)]
    public class InspectorWrapper
    {
        private readonly HashSet<string> displayNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private int counter;

        public InspectorWrapper()
        {
            OriginalFiles = new List<OriginalFile>();
        }

        /// <summary>
        /// Set by the Request Files button; the request link is added when the mail is sent.
        /// </summary>
        public bool IsRequestFiles { get; set; }

        /// <summary>
        /// This window's attach option (an ElbeRiaProcessOption name); empty means Config's.
        /// </summary>
        public string SendFileAction { get; set; }

        public List<OriginalFile> OriginalFiles { get; private set; }

        /// <summary>
        /// The display name for a big file's placeholder: its file name, or, when this window
        /// already gave that name, the name with the next counter value, e.g. "a(1).txt".
        /// </summary>
        public string IncreaseCounterAndGetFilename(string path)
        {
            string fileName = Path.GetFileName(path);
            string displayName = fileName;
            while (!displayNames.Add(displayName))
            {
                counter++;
                displayName = Path.GetFileNameWithoutExtension(fileName) + "(" + counter + ")" + Path.GetExtension(fileName);
            }

            return displayName;
        }

        /// <summary>
        /// The original path of a placeholder attachment, found by its display name; null for an
        /// ordinary attachment.
        /// </summary>
        public string GetOriginalFilePath(Attachment attachment)
        {
            string displayName = attachment.DisplayName;
            OriginalFile file = OriginalFiles.Find(f => f.DummyAttachmentName == displayName);
            return file == null ? null : file.OriginalFilePath;
        }
    }
}
