/// <summary>
/// The texts of the notification UploadProcessor shows when mails to recipients failed.
/// </summary>
public sealed partial class UploadProcessor
{
    private const string ResTitleStatusNotify = "Upload status";

    private const string ResFileContentStatusNotify = "Your files have been uploaded. ";

    private const string ResMessageNoEmailSent = "No e-mail could be sent to the recipients. ";

    private const string ResMessageEmailSentTo = "The e-mail could not be sent to {0}. ";

    private const string ResFileContentStatusNotifyEnd = "Please check your mail settings and send the download link yourself.";
}
