namespace ElbeRia.OutlookAddin
{
    /// <summary>
    /// Plain texts of the add-in. The message-box texts are worded for the Yes/No that each call
    /// site acts on.
    /// </summary>
    internal static class Strings
    {
        public const string MBytes = " MB";

        public const string LBracket = " (";

        public const string RBracket = ")";

        /// <summary>
        /// Joins the recipients handed to the service, which splits them on the same character.
        /// </summary>
        public const string Semicolon = ";";

        /// <summary>
        /// The file list is one file per line; the HTML body turns each line break into "&lt;br /&gt;".
        /// </summary>
        public const string HTMLTableStart = "\n";

        public const string HTMLTableSep = "\n";

        public const string HTMLTableEnd = "\n";

        public const string AddEmailFirst = "Add at least one recipient before requesting files.";

        /// <summary>
        /// Request files: Yes cancels the send, No sends the mail without a request link.
        /// </summary>
        public const string MessageBox_CantConnectToServiceCancel_text = "Cannot connect to the ElbeRia service, so no file request link can be added.\n\nCancel sending? (No sends the message without the link.)";

        /// <summary>
        /// Upload: Yes sends the mail with its attachments, No cancels the send.
        /// </summary>
        public const string MessageBox_CantConnectToService_text = "Cannot connect to the ElbeRia service, so the files cannot be uploaded.\n\nSend the message with the files attached?";

        /// <summary>
        /// No link came back: Yes cancels the send, No sends the mail with its files attached.
        /// </summary>
        public const string MessageBox_ElbeRiaFailureWantToSendUncompressed_text = "ElbeRia could not upload the files.\n\nCancel sending? (No sends the message with the files attached.)";

        /// <summary>
        /// Yes sends the mail as it stands, No cancels the send.
        /// </summary>
        public const string MessageBox_CantSendAttachments_text = "The attachments could not be prepared for upload.\n\nSend the message as it is?";

        public const string MessageBox_ElbeRiaFailure_caption = "ElbeRia";
    }
}
