/*
 * Outlook COM add-in that serves the ribbon callbacks and moves mail attachments out of the
 * message when it is sent. Per-window choices (the attach option, request-files mode, placeholder
 * files) live in the InspectorWrapper found through SharedOutlookAddin.Instance.WrappedObjects for
 * the current Inspector. Ribbon callbacks write those choices and Application_ItemSend reads them.
 * "Big" files are attached as zero-byte placeholders whose original paths are recorded, so the
 * message stays small while it is edited. At send time the attachments are listed and either
 * uploaded through a named-pipe WCF proxy, with a download-link block written into the body, or
 * put back as the real files. The channelFactory/proxy pair is built by CreateCommunicationProxy
 * and must be released by CloseCommunicationProxy after each service call.
 */
using Actonica.Outlook.Shared;
using Extensibility;
using ElbeRia.OutlookAddin.Helpers;
using ElbeRia.Integration;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Forms;
using OutlookApplication = Microsoft.Office.Interop.Outlook.Application;
using MessageBox = System.Windows.Forms.MessageBox;
using Exception = System.Exception;
using SharedOutlookAddin = Actonica.Outlook.Shared.OutlookAddin;

namespace ElbeRia.OutlookAddin
{
    [ProgId("ElbeRia.OutlookAddin")]
    [ComVisible(true)]
    [Guid("264AF30A-6CA9-4E6C-82F4-AD43AFF904D2")]
    public partial class Addin : IDTExtensibility2, IRibbonExtensibility
    {
        #region IRibbonExtensibility Members

        public string GetMenuElbeRiaAttachFilesLabel(IRibbonControl control)
        {
            // The current option is the open window's SendFileAction, or the configured default
            // when the window has none or the control sits in the explorer.
            string tag = GetRibbonControlOptionByTag(control);
            // The comparison is ordinal and case-sensitive against the enum member name. When it
            // matches, the whole tag becomes the size text: with AttachMinimalSize 10 it turns
            // into " 10" followed by Strings.MBytes.
            if (tag.Equals(ElbeRiaProcessOption.AboveX.ToString()))
            {
                tag = tag.Replace(ElbeRiaProcessOption.AboveX.ToString(), string.Concat(" ", Config.Instance.AttachMinimalSize, Strings.MBytes));
            }
            // The label is the localized text keyed by the control Id plus the current option in
            // Strings.LBracket/RBracket, so the menu header shows which option is active.
            return LocalStrings.ResourceManager.GetString(control.Id) + Strings.LBracket + tag + Strings.RBracket;
        }

        public bool MenuElbeRiaAttachFiles_GetPressed(IRibbonControl control)
        {
            // The value compared here is the current option of the window, not anything taken from
            // the control itself.
            string tagValue = GetRibbonControlOptionByTag(control);
            // A menu button shows as pressed only when its own Tag equals the current option text,
            // so the pressed state follows whatever ChangeAttachFilesOption last stored.
            return control.Tag == tagValue;
        }

        public void MenuElbeRiaAttachFiles_OnAction(IRibbonControl control, bool pressed)
        {
            // The pressed argument is not read. The selection is taken from control.Tag and stored
            // on the window's wrapper.
            ChangeAttachFilesOption(control);
            // Invalidate makes Outlook call every ribbon callback again, so the menu header label
            // and all pressed states are refreshed together.
            Ribbon.Invalidate();
        }

        public string MenuElbeRiaAttachFiles_GetLabel(IRibbonControl control)
        {
            // Each button's label is its Tag text. Only the AboveX button is rewritten to show the
            // configured size in megabytes.
            string tag = control.Tag;
            if (tag.Equals(ElbeRiaProcessOption.AboveX.ToString()))
            {
                tag = tag.Replace(ElbeRiaProcessOption.AboveX.ToString(), string.Concat(" ", Config.Instance.AttachMinimalSize, Strings.MBytes));
            }
            return tag;
        }

        public void AddBigFile_OnAction(IRibbonControl control)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = true;
            // When the dialog is cancelled nothing is attached.
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // In the explorer the context is not an Inspector, the cast gives null, and AddFiles
            // returns without doing anything.
            Inspector inspector = control.Context as Inspector;
            AddFiles(inspector, dialog.FileNames);
        }

        public void AddFolder_OnAction(IRibbonControl control)
        {
            var dialog = new FolderBrowserDialog();
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            var files = new List<string>();
            // Every file under the chosen folder, including files in subfolders, is collected into
            // one flat list. Folder structure is not kept.
            GetFilesList(dialog.SelectedPath, ref files);
            Inspector inspector = control.Context as Inspector;
            AddFiles(inspector, files.ToArray());
        }

        public void Settings_OnAction(IRibbonControl control)
        {
            try
            {
                Logger.Instance.Log("Open Settings Form from Outlook");
                // The window gets Config.Instance.Clone() rather than the shared Config.Instance.
                SettingsWindow settingsForm = new SettingsWindow(Config.Instance.Clone());
                // Inside a compose window the settings open modally. The ribbon is refreshed only
                // when the dialog returns true, because the option labels depend on the
                // configuration.
                if (control.Context is Inspector)
                {
                    bool? result = settingsForm.ShowDialog();
                    if (result == true)
                    {
                        Ribbon.Invalidate();
                    }
                }
                else
                {
                    // From the explorer the window opens modelessly and this method does not
                    // refresh the ribbon.
                    settingsForm.Show();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleException(ex);
            }
        }

        public bool RequestFiles_GetPressed(IRibbonControl control)
        {
            Inspector inspector = control.Context as Inspector;
            // Request-files mode is per window. In the explorer there is no Inspector, so the
            // button always shows as not pressed.
            return inspector != null && ((InspectorWrapper)SharedOutlookAddin.Instance.WrappedObjects[inspector]).IsRequestFiles;
        }

        /// <summary>
        /// Stores the toggle state on the window's wrapper. Application_ItemSend reads
        /// IsRequestFiles later to decide whether to add the request block.
        /// </summary>
        public void RequestFiles_OnAction(IRibbonControl control, bool pressed)
        {
            Inspector inspector = control.Context as Inspector;
            if (inspector == null)
            {
                return;
            }

            if (inspector != null)
            {
                ((InspectorWrapper)SharedOutlookAddin.Instance.WrappedObjects[inspector]).IsRequestFiles = pressed;
            }
        }

        /// <summary>
        /// Create files in Temp folder with same names as attached.
        /// </summary>
        private void AddFiles(Inspector inspector, string[] filenames)
        {
            if (inspector == null)
            {
                return;
            }

            string fileName;
            InspectorWrapper wrappedInspector = inspector != null ? ((InspectorWrapper)SharedOutlookAddin.Instance.WrappedObjects[inspector]) : null;
            if (wrappedInspector == null)
            {
                return;
            }

            // The names are sorted with the default string comparer before attaching, so
            // placeholders are added in sorted order rather than in selection order.
            filenames = filenames.ToList().OrderBy(f => f).ToArray();

            // attachPath is resolved to the system temp folder on first use and kept for the rest
            // of the add-in's lifetime.
            if (string.IsNullOrEmpty(attachPath))
            {
                attachPath = Path.GetTempPath();
                if (!Directory.Exists(attachPath))
                {
                    Directory.CreateDirectory(attachPath);
                }
            }

            foreach (string fn in filenames)
            {
                // The wrapper produces the attachment name for each original path. That name is
                // used both for the placeholder file on disk and as the attachment display name.
                string displayName = wrappedInspector.IncreaseCounterAndGetFilename(fn);
                fileName = Path.Combine(attachPath, displayName);
                // A leftover file with the same name is deleted first, so File.Create below always
                // starts a zero-length file.
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }

                // The handle from File.Create is closed right away, so Attachments.Add can read
                // the empty file.
                File.Create(fileName).Close();
                Attachment attach = (inspector.CurrentItem as MailItem).Attachments.Add(fileName);
                attach.DisplayName = displayName;
                // The link from placeholder name to original path is what GetAttachListInfo later
                // uses, through GetOriginalFilePath, to mark an attachment as a big file and read
                // its real size.
                wrappedInspector.OriginalFiles.Add(new OriginalFile() { DummyAttachmentName = displayName, OriginalFilePath = fn });
            }
        }

        /// <summary>
        /// Walks the tree depth-first and appends the files of every subfolder before the folder's
        /// own files. Any IO exception, such as an unreadable folder, is passed on to the caller.
        /// </summary>
        public void GetFilesList(string folderPath, ref List<string> files)
        {
            DirectoryInfo di = new DirectoryInfo(folderPath);

            foreach (DirectoryInfo myDir in di.GetDirectories())
            {
                GetFilesList(myDir.FullName, ref files);
            }

            foreach (var file in di.GetFiles())
            {
                files.Add(file.FullName);
            }
        }

        /// <summary>
        /// Returns true when the send may go on and false when Application_ItemSend should cancel
        /// it. The body is changed only after the service returns a download link.
        /// </summary>
        private bool AddRequestFilesToEmail(object mailItemObj)
        {
            bool result;
            try
            {
                MailItem mail = (MailItem)mailItemObj;
                
                string senderName = string.Empty; 
                string senderEmailAddress = string.Empty;
                string recipientFirstName = string.Empty;
                string recipientLastName = string.Empty;

                FillSenderInformation(mail, ref senderName, ref senderEmailAddress);
                // The list has one entry per recipient, resolved or not, so its count equals the
                // number of recipients.
                List<string> recipientEmailAddressList = FillAllRecipientsInformation(mail, ref recipientFirstName, ref recipientLastName);

                // if mail has no recipient
                if (recipientEmailAddressList.Count < 1)
                {
                    System.Windows.MessageBox.Show(Strings.AddEmailFirst, string.Empty, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                    // Returning false makes the caller set Cancel, so the user can add recipients
                    // and send again.
                    return false;
                }

                string downloadLink = string.Empty;
                try
                {
                    // A new channel is set up for this single call. The finally block always tears
                    // it down, so the next call starts fresh.
                    var proxy = CreateCommunicationProxy();
                    downloadLink = proxy.RequestFiles(mail.Subject, senderEmailAddress, recipientEmailAddressList);
                    // A null link cancels the send without any message.
                    if (downloadLink == null)
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    ErrorHandler.HandleException(ex);
                    // The user is asked whether to cancel. Yes returns false and the send is
                    // cancelled; No returns true and the mail goes out without the request block.
                    return System.Windows.MessageBox.Show(Strings.MessageBox_CantConnectToServiceCancel_text, string.Empty, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Exclamation) != System.Windows.MessageBoxResult.Yes;
                }
                finally
                {
                    CloseCommunicationProxy();
                }

                // Files stays empty because a request names no files. Only the sender and the link
                // fill the template.
                MailTemplate requestTemplate = new MailTemplate() { SenderName = senderName, SenderAddress = senderEmailAddress, DownloadLink = downloadLink, Files = string.Empty };
                requestTemplate.BuildRequestFilesEmail();
                if (mail.BodyFormat == OlBodyFormat.olFormatPlain)
                {
                    // Plain-text mails get the text version appended at the end of the body.
                    mail.Body += requestTemplate.TextProcessed;
                }
                else
                {
                    // ToLower keeps the string length, so positions found in the lower-case copy
                    // are also valid in HTMLBody.
                    var safeBodyComparable = mail.HTMLBody.ToLower();
                    // Example: in "<html><body class=x>Hi", "<body" is found at 6 and the closing
                    // '>' at 19, so the block is inserted at 20, just before "Hi".
                    int index = safeBodyComparable.IndexOf("<body");
                    int endIndex = index + 5;
                    if (index != -1)
                    {
                        index = safeBodyComparable.IndexOf(MailConstants.Greater, index) + 1;
                    }
                    else
                    {
                        // With no body tag the block goes after the '>' of the "<html" tag. With
                        // neither tag, or with no '>' after "<html", the index stays -1 and is
                        // then set to 0, the very start.
                        index = safeBodyComparable.IndexOf("<html");
                        if (index != -1)
                        {
                            index = safeBodyComparable.IndexOf(MailConstants.Greater, index);
                        }

                        if (index != -1)
                        {
                            index++;
                        }
                    }

                    if (index == -1)
                    {
                        index = 0;
                    }

                    // The result of Insert has to be assigned back, because strings are immutable
                    // and HTMLBody is only changed through the setter.
                    mail.HTMLBody = mail.HTMLBody.Insert(index, requestTemplate.HtmlProcessed);
                    mail.HTMLBody.Insert(endIndex, MailConstants.EndBodyComment);
                }

                result = true;
            }
            catch (Exception e)
            {
                ErrorHandler.HandleException(e);
                // Any other failure, such as a body that cannot be read, returns false, so the
                // send is cancelled.
                result = false;
            }

            return result;
        }

        public string GetRibbonControlLabel(IRibbonControl control)
        {
            // ResourceManager.GetString returns null for an Id that has no resource entry.
            return LocalStrings.ResourceManager.GetString(control.Id);
        }

        public string GetRibbonControlScreentip(IRibbonControl control)
        {
            // The tooltip prefers a resource named after the control Id with "Tip" appended, and
            // falls back to the label text when that entry is missing or empty.
            string screentip = LocalStrings.ResourceManager.GetString(control.Id + "Tip");
            if (string.IsNullOrEmpty(screentip))
            {
                screentip = LocalStrings.ResourceManager.GetString(control.Id);
            }
            return screentip;
        }

        /// <summary>
        /// Outlook asks for ribbon XML once per ribbon type. Only the explorer and the mail compose
        /// window get XML, loaded from embedded resources under the class namespace plus
        /// ".RibbonCustomization.". Every other ribbon gets an empty string, which means no
        /// customization.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
            try
            {
                string xml = string.Empty;
                string embeddedResourcesPath = GetType().Namespace + ".RibbonCustomization.";
                switch (ribbonID)
                {
                    case "Microsoft.Outlook.Explorer":
                        xml = GetResourceText(embeddedResourcesPath + "Microsoft.Outlook.Explorer.xml");
                        break;
                    case "Microsoft.Outlook.Mail.Compose":
                        xml = GetResourceText(embeddedResourcesPath + "Microsoft.Outlook.Mail.Compose.xml");
                        break;
                }

                return xml;
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleException(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Путь к временной папке 
        /// </summary>
        private string attachPath;

        #region fields
        /// <summary>Ribbon的实例对象</summary>
        private IRibbonUI ribbon;

        /// <summary>
        /// Outlook Application
        /// </summary>
        private OutlookApplication outlookApplication;

        /// <summary>
        /// Endpoint address of the named pipe that CreateCommunicationProxy gives to every
        /// ChannelFactory it builds.
        /// </summary>
        private string outlookIntegrationPipeName = StringLookup.cv(783321806);

        private string attachOption = StringLookup.cv(783321739);
        #endregion
        #endregion

        /// <summary>
        /// Ribbon
        /// </summary>
        public IRibbonUI Ribbon
        {
            // Stays null until Outlook calls Ribbon_Load, so any Invalidate through this property
            // before that point throws.
            get { return ribbon; }
        }

        public void Ribbon_Load(IRibbonUI ribbonUI)
        {
            // Outlook calls this load callback once with the ribbon object, which is kept for
            // later Invalidate calls.
            this.ribbon = ribbonUI;
        }
        
        public Bitmap Ribbon_LoadImage(string imageName)
        {
            try
            {
                // Returns null when the lookup fails or the object is not a Bitmap, and Outlook
                // then shows no image.
                return ImageResources.bg().GetObject(imageName) as Bitmap;
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleException(ex);
                return null;
            }
        }

        /// <summary>
        /// 返回指定资源的文本内容
        /// </summary>
        public static string GetResourceText(string resourceName)
        {
            // The manifest resource names are compared case-insensitively and the first match is
            // read as text. The method returns an empty string when no name matches.
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Addin()
        {
            // These handlers only log. They do not mark exceptions as handled.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            UIContext.Instance.Init();
            // Application.Current is null when no WPF Application exists in the process. In that
            // case only the AppDomain handler is attached.
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.DispatcherUnhandledException += Application_DispatcherUnhandledException;
                System.Windows.Application.Current.Dispatcher.UnhandledException += Application_DispatcherUnhandledException;
            }
        }
        
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.Instance.Log("CurrentDomain.UnhandledException {0}", e.ExceptionObject);
        }

        void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.Instance.Log("Application.DispatcherUnhandledException {0}", e.Exception);
        }

        private ElbeRiaProcessOption GetAttachProcessOption(Inspector inspector)
        {
            // The configured default applies unless the window's wrapper holds its own choice.
            ElbeRiaProcessOption result = Config.Instance.AttachProcessOption;
            if (inspector != null)
            {
                InspectorWrapper inspectorWrapper = SharedOutlookAddin.Instance.WrappedObjects[inspector] as InspectorWrapper;
                if (inspectorWrapper != null && !string.IsNullOrEmpty(inspectorWrapper.SendFileAction))
                {
                    try
                    {
                        // The per-window text is parsed case-insensitively, so "always" gives
                        // Always. Text that is not a member name throws, the exception is ignored,
                        // and the default stays.
                        result = (ElbeRiaProcessOption)Enum.Parse(typeof(ElbeRiaProcessOption), inspectorWrapper.SendFileAction, true);
                    }
                    catch
                    {
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// ItemSend handler. Setting Cancel to true stops the send. Any exception not caught inside
        /// is handled at the end, and the mail still goes out unless it holds big-file placeholders.
        /// </summary>
        void Application_ItemSend(object item, ref bool Cancel)
        {
            try
            {
                // Meeting requests, tasks and other non-mail items are sent without any changes.
                if (!(item is MailItem))
                {
                    return;
                }

                // The helper process is started before any pipe call, so the service that
                // CreateCommunicationProxy connects to is there.
                StartClientIfNotRunning();

                MailItem mail = item as MailItem;
                
                // check if we are in Request Files mode
                Inspector inspector = mail.GetInspector;
                if (inspector != null)
                {
                    InspectorWrapper inspectorWrapper = ((InspectorWrapper)SharedOutlookAddin.Instance.WrappedObjects[inspector]);
                    // In request-files mode the request block is added first. The attachments are
                    // still processed below afterwards.
                    if (inspectorWrapper.IsRequestFiles)
                    {
                        if (!AddRequestFilesToEmail(mail))
                        {
                            Cancel = true;
                            return;
                        }
                    }
                }
                
                List<AttachInfo> attachInfoList = GetAttachListInfo(mail);
                int attachmentsMinimalCountToProcess = 1;
                // With a minimum of one, a mail without listable attachments leaves here
                // unchanged.
                bool hasAnyAttachments = attachInfoList.Count >= attachmentsMinimalCountToProcess;
                if (!hasAnyAttachments)
                {
                    return;
                }

                ElbeRiaProcessOption attachFilesOption = GetAttachProcessOption(mail.GetInspector);
                // In Ask mode the dialog decides. ModalResult true continues, false returns and
                // sends the mail unchanged, and null (the dialog closed without a choice) cancels
                // the send.
                if (attachFilesOption == ElbeRiaProcessOption.Ask)
                {
                    ConfirmationWindow form = new ConfirmationWindow(attachInfoList);
                    form.ShowDialog();
                    bool? result = form.ModalResult;
                    if (result.HasValue && result.Value)
                    {
                        // With RememberChoice the dialog's settings are applied and saved, and the
                        // option is then read back from the configuration.
                        if (form.RememberChoice)
                        {
                            Config.Instance.Apply(form.Settings);
                            Config.Instance.Save();
                            attachFilesOption = Config.Instance.AttachProcessOption;
                        }

                        // When the option is still Ask (no remembered choice, or Ask was saved
                        // again), this send is treated as Always. Any option other than Always or
                        // AboveX skips the block below, and the mail goes out as it is.
                        if (attachFilesOption == ElbeRiaProcessOption.Ask)
                        {
                            attachFilesOption = ElbeRiaProcessOption.Always;
                        }
                    }
                    else
                    {
                        if (!result.HasValue)
                        {
                            Cancel = true;
                        }

                        return;
                    }
                }

                if (attachFilesOption == ElbeRiaProcessOption.Always || attachFilesOption == ElbeRiaProcessOption.AboveX)
                {
                    // The threshold is converted from megabytes to bytes. For example, 10 becomes
                    // 10 * 1024 * 1024 = 10,485,760.
                    long minimalSizeInBytes = Config.Instance.AttachMinimalSize * 1024 * 1024;
                    
                    long totalSize = 0;
                    // Walking backwards lets RemoveAt drop unselected entries without skipping
                    // any. The total counts only the files that are kept. IsFileSelected starts
                    // true in GetAttachListInfo, and in Ask mode the list was handed to
                    // ConfirmationWindow.
                    for (int i = attachInfoList.Count - 1; i >= 0; i--)
                    {
                        if (attachInfoList[i].IsFileSelected)
                        {
                            totalSize += attachInfoList[i].FileSize;
                        }
                        else
                        {
                            attachInfoList.RemoveAt(i);
                        }
                    }

                    if (attachInfoList.Count > 0)
                    {
                        // AboveX uploads only when the total strictly exceeds the threshold. With
                        // 10 MB, a total of 10,485,760 bytes is sent as a normal attachment and
                        // 10,485,761 bytes is uploaded.
                        bool shouldUpload = attachFilesOption == ElbeRiaProcessOption.Always || totalSize > minimalSizeInBytes;
                        if (shouldUpload)
                        {
                            try
                            {
                                string senderName = string.Empty;
                                string senderEmailAddress = string.Empty;
                                string recipientFirstName = string.Empty;
                                string recipientLastName = string.Empty;

                                FillSenderInformation(mail, ref senderName, ref senderEmailAddress);
                                List<string> recipientEmailAddressList = FillAllRecipientsInformation(mail, ref recipientFirstName, ref recipientLastName);
                                // Regular attachments are written to a subfolder of the system
                                // temp folder, so the service gets file paths for them too.
                                var tempFolder = Path.Combine(Path.GetTempPath(), StringLookup.cv(783321717));
                                if (!Directory.Exists(tempFolder))
                                {
                                    Directory.CreateDirectory(tempFolder);
                                }

                                // Only regular attachments need saving, because their content
                                // exists only inside the mail. Big files are uploaded from their
                                // original paths. Outlook's Attachments collection is 1-based, so
                                // the index runs from Count down to 1, and the loop is skipped
                                // when there is nothing to save.
                                List<string> filesToUpload = attachInfoList.FindAll(ai => !ai.IsBigFile).ConvertAll(ai => ai.FileName);
                                for (int i = mail.Attachments.Count; filesToUpload.Count > 0 && i > 0; i--)
                                {
                                    Attachment attachment = mail.Attachments[i];
                                    if (filesToUpload.Contains(attachment.FileName))
                                    {
                                        attachment.SaveAsFile(Path.Combine(tempFolder, attachment.FileName));
                                    }
                                }

                                string result = string.Empty;
                                try
                                {
                                    // The service gets the subject, the sender, the recipients
                                    // joined with Strings.Semicolon, and one path per kept file:
                                    // the original path for big files and the temp copy for the
                                    // others. The call returns the download link.
                                    result = CreateCommunicationProxy().AddUploadItem(
                                        mail.Subject,
                                        senderEmailAddress,
                                        string.Join(Strings.Semicolon, recipientEmailAddressList.ToArray()),
                                        attachInfoList.ConvertAll(ai => ai.IsBigFile ? ai.FullName : Path.Combine(tempFolder, ai.FileName)));
                                    // On a null link, Yes cancels the send and No sends the mail
                                    // with its files attached.
                                    if (result == null)
                                    {
                                        if (MessageBox.Show(
                                            Strings.MessageBox_ElbeRiaFailureWantToSendUncompressed_text,
                                            string.Empty,
                                            MessageBoxButtons.YesNo,
                                            MessageBoxIcon.Exclamation) == DialogResult.Yes)
                                        {
                                            Cancel = true;
                                            return;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger.Instance.Log("Exception while trying to send a request to upload files {0}", ex);
                                    // A connection failure asks the user with No as the default
                                    // button. No cancels the send. Yes returns and lets the mail
                                    // go out as it is.
                                    if (MessageBox.Show(
                                        Strings.MessageBox_CantConnectToService_text,
                                        Strings.MessageBox_ElbeRiaFailure_caption,
                                        MessageBoxButtons.YesNo,
                                        MessageBoxIcon.Question,
                                        MessageBoxDefaultButton.Button2) == DialogResult.No)
                                    {
                                        Cancel = true;
                                    }
                                    return;
                                }
                                finally
                                {
                                    // Runs on every path out of the try, including the early
                                    // returns, so the channel is never left open between sends.
                                    CloseCommunicationProxy();
                                }

                                // A null link means the upload failed and the user chose to send
                                // anyway: the mail is left as it is and goes on below.
                                if (result != null)
                                {
                                    // The Files table lists each uploaded file as its name
                                    // followed by its formatted size in brackets, with the entries
                                    // joined by Strings.HTMLTableSep.
                                    var template = new MailTemplate
                                                       {
                                            SenderName = senderName,
                                            SenderAddress = senderEmailAddress,
                                            DownloadLink = result,
                                            Files = Strings.HTMLTableStart + string.Join(Strings.HTMLTableSep, attachInfoList.ConvertAll<string>(a => a.FileName + Strings.LBracket + Formatter.FormatDataSize(a.FileSize, null) + Strings.RBracket).ToArray()) + Strings.HTMLTableEnd
                                        };

                                    template.BuildSendFilesEmail();
                                    // HTMLBody is read for every format, but the edited copy is
                                    // only written back for HTML mails.
                                    string safeBody = mail.HTMLBody;
                                    if (mail.BodyFormat != OlBodyFormat.olFormatPlain)
                                    {
                                        // The block goes right after the '>' that closes the body
                                        // tag, attributes or not. Without a body tag it goes after the
                                        // '>' of the "<html" tag, and with neither tag at the very
                                        // start.
                                        int index = safeBody.IndexOf("<body", StringComparison.InvariantCultureIgnoreCase);
                                        int endIndex = index + 5;
                                        if (index != -1)
                                        {
                                            index = safeBody.IndexOf(MailConstants.Greater, index, StringComparison.InvariantCultureIgnoreCase) + 1;
                                        }
                                        else
                                        {
                                            index = safeBody.IndexOf("<html", StringComparison.InvariantCultureIgnoreCase);
                                            if (index != -1)
                                            {
                                                index = safeBody.IndexOf(MailConstants.Greater, index, StringComparison.InvariantCultureIgnoreCase);
                                            }

                                            if (index != -1)
                                            {
                                                index++;
                                            }
                                        }

                                        if (index == -1)
                                        {
                                            index = 0;
                                        }

                                        safeBody = safeBody.Insert(index, template.HtmlProcessed);
                                        safeBody.Insert(endIndex, MailConstants.EndBodyComment);
                                    }
                               
                                    // Every attachment whose file name matches an uploaded entry
                                    // is removed. The backward walk over the 1-based collection
                                    // keeps the indexes of attachments not yet visited valid.
                                    for (int i = mail.Attachments.Count; i > 0; i--)
                                    {
                                        Attachment attachment = mail.Attachments[i];
                                        if (attachInfoList.Exists(a => a.FileName == attachment.FileName))
                                        {
                                            mail.Attachments.Remove(i);
                                        }
                                    }
                                
                                    // Plain mails get the text block appended. Other formats get
                                    // the HTML body prepared above, which already holds the link
                                    // block.
                                    if (mail.BodyFormat == OlBodyFormat.olFormatPlain)
                                    {
                                        mail.Body += template.TextProcessed;
                                    }
                                    else
                                    {
                                        mail.HTMLBody = safeBody;
                                    }

                                    // The mail is sent with the link block and without the
                                    // uploaded files.
                                    return;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Failures while preparing the upload, such as saving attachments
                                // to the temp folder, end here. No cancels the send, and Yes
                                // returns and lets the mail go out as it is.
                                Logger.Instance.Log("Exception while trying to send a request to upload files {0}", ex);
                                if (MessageBox.Show(
                                    Strings.MessageBox_CantSendAttachments_text,
                                    Strings.MessageBox_ElbeRiaFailure_caption,
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Exclamation,
                                    MessageBoxDefaultButton.Button2) == DialogResult.No)
                                {
                                    Cancel = true;
                                }

                                return;
                            }
                        }
                    }

                    // Reached when nothing was uploaded, for instance AboveX below the threshold
                    // or a failed upload sent anyway.
                    // Placeholder attachments are swapped for the original files so recipients get
                    // real content instead of zero-byte files.
                    if (attachInfoList.Count > 0)
                    {
                        // Only entries with a recorded original path are swapped. Regular
                        // attachments stay as they are.
                        List<AttachInfo> bigFileInfos = attachInfoList.FindAll(a => a.IsBigFile);
                        for (int i = mail.Attachments.Count; i > 0; i--)
                        {
                            Microsoft.Office.Interop.Outlook.Attachment attach = mail.Attachments[i];
                            // Placeholders are matched by file name, so every attachment with a
                            // listed name is removed.
                            if (bigFileInfos.Exists(f => f.FileName == attach.FileName))
                            {
                                mail.Attachments.Remove(i);
                            }
                        }

                        foreach (AttachInfo info in bigFileInfos)
                        {
                            // The originals are added from their full paths at the end of the
                            // collection, under their own file names.
                            mail.Attachments.Add(info.FullName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleException(ex);
                // A mail that still holds big-file placeholders is held back, so they don't go out
                // as empty files.
                try
                {
                    // The attachment list is read again from the mail, because the failure may
                    // have happened before or after some attachments were changed.
                    if (GetAttachListInfo((MailItem)item).Exists(a => a.IsBigFile))
                    {
                        Cancel = true;
                    }
                }
                catch (Exception placeholderEx)
                {
                    ErrorHandler.HandleException(placeholderEx);
                }
            }
        }

        private void StartClientIfNotRunning()
        {
            // The helper process is looked up by name. If at least one instance is running,
            // nothing is started.
            if (System.Diagnostics.Process.GetProcessesByName(StringLookup.cv(783321551)).Length != 0)
            {
                return;
            }

            string codeBase = Assembly.GetExecutingAssembly().CodeBase;
            if (string.IsNullOrWhiteSpace(codeBase))
            {
                return;
            }

            // CodeBase is a URI, and LocalPath turns it into a file system path, so the helper is
            // looked for next to the add-in assembly.
            string assemblyFolder = Path.GetDirectoryName(new Uri(codeBase).LocalPath);
            string encodedAddresses = null;
            var addresses = new List<string>();
            CollectAccountAddresses(addresses);
            if (addresses.Count > 0)
            {
                // The account addresses are joined with a separator, turned into UTF-8 bytes and
                // Base64-encoded, so they travel as one command-line token. Without any addresses
                // that argument is left out.
                encodedAddresses = Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Join(StringLookup.cv(783321534), addresses.ToArray())));
            }

            string clientPath = Path.Combine(assemblyFolder, StringLookup.cv(783321510));
            string arguments = StringLookup.cv(783321501) + (encodedAddresses == null ? string.Empty : StringLookup.cv(783321478) + encodedAddresses);
            // The process is started without waiting, so the first pipe calls may run before the
            // helper is listening. CreateCommunicationProxy retries three times.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(clientPath, arguments));
        }

        private void CollectAccountAddresses(List<string> addresses)
        {
            // Reads the outlookApplication field. Addresses are gathered per account type, and
            // accounts of other types add nothing.
            foreach (Account account in outlookApplication.Session.Accounts)
            {
                switch (account.AccountType)
                {
                    case OlAccountType.olImap:
                    case OlAccountType.olPop3:
                        if (!string.IsNullOrWhiteSpace(account.SmtpAddress))
                        {
                            addresses.Add(account.SmtpAddress);
                        }
                        break;
                    case OlAccountType.olExchange:
                        // For an Exchange account, every address list is scanned for an Exchange
                        // user whose alias equals the account user name or whose primary SMTP
                        // address equals the account's.
                        foreach (AddressList addressList in outlookApplication.Session.AddressLists)
                        {
                            if (addressList != null && addressList.AddressEntries != null)
                            {
                                foreach (AddressEntry entry in addressList.AddressEntries)
                                {
                                    if (entry != null && entry.AddressEntryUserType == OlAddressEntryUserType.olExchangeUserAddressEntry)
                                    {
                                        ExchangeUser exchangeUser = entry.GetExchangeUser();
                                        if (exchangeUser.Alias == account.UserName || exchangeUser.PrimarySmtpAddress == account.SmtpAddress)
                                        {
                                            addresses.Add(exchangeUser.PrimarySmtpAddress);
                                            // The break leaves only the current address list, so
                                            // the same user can be added again when found in
                                            // another list.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case OlAccountType.olOtherAccount:
                        // For other accounts the display name is split on spaces, and every part
                        // matching the looked-up pattern is kept as an address.
                        account.DisplayName.Split(" ".ToCharArray()).ToList().ForEach(part =>
                        {
                            if (Regex.IsMatch(part, StringLookup.cv(783321828)))
                            {
                                addresses.Add(part);
                            }
                        });
                        break;
                }
            }
        }

        private List<string> FillAllRecipientsInformation(MailItem mail, ref string firstName, ref string lastName)
        {
            List<string> addresses = new List<string>();
            // Each recipient is tried in turn: the entry's SMTP address, then its Exchange user,
            // then the raw Recipient.Address.
            foreach (Recipient recipient in mail.Recipients)
            {
                // firstName and lastName are overwritten by every recipient that resolves through
                // Exchange, so after the loop they hold the names of the last such recipient.
                string address = GetSmtpAddress(recipient.AddressEntry, ref firstName, ref lastName);
                if (string.IsNullOrEmpty(address))
                {
                    address = GetExchangeUserSmtpAddress(recipient.AddressEntry, ref firstName, ref lastName);
                }
                if (string.IsNullOrEmpty(address) && !string.IsNullOrEmpty(recipient.Address))
                {
                    address = recipient.Address;
                }
                // Even an empty or null address is added, so the list keeps one entry per
                // recipient.
                addresses.Add(address);
            }
            return addresses;
        }

        private void FillSenderInformation(MailItem item, ref string senderName, ref string senderEmailAddress)
        {
            string firstName = string.Empty;
            string lastName = string.Empty;
            // The sender address is taken from the first source that yields one: the transport
            // address, then GetSenderAddress, then the mail's own sender fields or its sending
            // account.
            senderEmailAddress = GetDeliveryTransportAddress(item, ref firstName, ref lastName);
            if (string.IsNullOrEmpty(senderEmailAddress))
            {
                senderEmailAddress = GetSenderAddress(item, ref firstName, ref lastName);
            }
            if (string.IsNullOrEmpty(senderEmailAddress))
            {
                if (!string.IsNullOrEmpty(item.SenderEmailAddress) || item.SendUsingAccount != null)
                {
                    // An empty sender address, or one starting with "/", is not used as an SMTP
                    // address. The sending account's SMTP address is taken instead.
                    if (string.IsNullOrEmpty(item.SenderEmailAddress) || item.SenderEmailAddress.StartsWith("/"))
                    {
                        senderEmailAddress = item.SendUsingAccount.SmtpAddress;
                        firstName = item.SendUsingAccount.DisplayName;
                        // For an Exchange account whose display name is empty or just repeats the
                        // address, the address is resolved in the session to fetch first and last
                        // names.
                        if (!string.IsNullOrEmpty(senderEmailAddress) && (string.IsNullOrEmpty(firstName) || firstName == senderEmailAddress) && item.SendUsingAccount.AccountType == OlAccountType.olExchange)
                        {
                            Recipient recipient = outlookApplication.GetNamespace("MAPI").CreateRecipient(senderEmailAddress);
                            if (recipient.Resolve())
                            {
                                GetExchangeUserSmtpAddress(outlookApplication.Session.GetAddressEntryFromID(recipient.EntryID), ref firstName, ref lastName);
                            }
                        }
                    }
                    else
                    {
                        senderEmailAddress = item.SenderEmailAddress;
                        firstName = item.SenderName;
                    }
                }

            }
            // Last fallback: an address is parsed from the name text. The MailAddress constructor
            // throws on null or malformed input, that exception is ignored, and mailAddress stays
            // null.
            if (string.IsNullOrWhiteSpace(senderEmailAddress))
            {
                string exchangeAddressPrefixes = @"exch:/cn\=|ex:/cn\=|sip:";
                string addressText = null;
                if (firstName != null && firstName.StartsWith(exchangeAddressPrefixes, StringComparison.InvariantCultureIgnoreCase))
                {
                    addressText = new Regex(@"\b\w+\b", RegexOptions.IgnoreCase).Replace(firstName, string.Empty);
                }
                if (lastName != null && lastName.StartsWith(exchangeAddressPrefixes, StringComparison.InvariantCultureIgnoreCase))
                {
                    addressText = new Regex(@"\b\w+\b", RegexOptions.IgnoreCase).Replace(lastName, string.Empty);
                }
                System.Net.Mail.MailAddress mailAddress = null;
                try
                {
                    mailAddress = new System.Net.Mail.MailAddress(addressText);
                }
                catch
                {
                }
                if (mailAddress != null)
                {
                    senderName = string.IsNullOrWhiteSpace(mailAddress.DisplayName) ? mailAddress.User : mailAddress.User;
                    senderEmailAddress = mailAddress.Address;
                }
            }
            // The sender name is always set from the names found on the way: firstName "A" with
            // lastName "B" gives "A B", and a blank lastName gives just "A".
            senderName = firstName + (string.IsNullOrWhiteSpace(lastName) ? string.Empty : " " + lastName);
        }

        private NetNamedPipeBinding GetCommunicationBinding()
        {
            // Sends and receives taking longer than two minutes fail with a timeout, which reaches
            // the callers' catch blocks.
            return new NetNamedPipeBinding
                                   {
                                       SendTimeout = TimeSpan.FromMinutes(2),
                                       ReceiveTimeout = TimeSpan.FromMinutes(2)
                                   };
        }

        /// <summary>
        /// Shared by CreateCommunicationProxy, EnsureChannel and CloseCommunicationProxy. The
        /// factory is built lazily and both fields are cleared after each service call.
        /// </summary>
        private ChannelFactory<IOutlookIntegration> channelFactory;
        private IOutlookIntegration proxy;

        /// <summary>
        /// Communication
        /// </summary>
        private IOutlookIntegration CreateCommunicationProxy()
        {
            // A new factory is built on first use or after CloseCommunicationProxy. The proxy is
            // cleared with it, so EnsureChannel then creates a channel.
            if (channelFactory == null)
            {
                channelFactory = new ChannelFactory<IOutlookIntegration>(GetCommunicationBinding(), new EndpointAddress(outlookIntegrationPipeName));
                proxy = null;
            }

            EnsureChannel();

            // Up to three CheckConnection attempts. A faulted channel rebuilds the whole factory,
            // any other error asks EnsureChannel for a channel, and the first success leaves the
            // loop.
            for (int i = 0; i < 3; ++i)
            {
                try
                {
                    proxy.CheckConnection();
                }
                catch (CommunicationObjectFaultedException e)
                {
                    ErrorHandler.HandleException(e);
                    channelFactory = new ChannelFactory<IOutlookIntegration>(GetCommunicationBinding(), new EndpointAddress(outlookIntegrationPipeName));
                    proxy = null;
                    EnsureChannel();
                    continue;
                }
                catch (Exception ex)
                {
                    ErrorHandler.HandleException(ex);
                    EnsureChannel();
                    continue;
                }
                break;
            }

            // After three failed checks the last proxy is still returned, and the caller's own
            // service call then fails inside the caller's try block.
            return proxy;
        }

        private void CloseCommunicationProxy()
        {
            proxy = null;
            if (channelFactory != null)
            {
                // Close is called only on a factory that is open or opening. In every case both
                // fields are cleared, so the next CreateCommunicationProxy starts over.
                if (channelFactory.State == CommunicationState.Opened || channelFactory.State == CommunicationState.Opening)
                {
                    channelFactory.Close();
                }
            }

            channelFactory = null;
        }

        /// <summary>
        /// Создает канал
        /// </summary>
        private void EnsureChannel()
        {
            // The test is on the factory's state, not the channel's. A new channel is made when
            // there is none or the factory is not Opened.
            if (proxy == null || channelFactory.State != CommunicationState.Opened)
            {
                proxy = channelFactory.CreateChannel();
            }
        }

        /// <summary>
        /// 获取邮件的附件目录
        /// </summary>
        /// <returns>附件目录信息</returns>
        private static List<AttachInfo> GetAttachListInfo(MailItem item)
        {
            // Reads the wrapper of the mail's window to match attachments to recorded original
            // paths.
            Inspector inspector = item.GetInspector;
            InspectorWrapper wrappedObject = SharedOutlookAddin.Instance.WrappedObjects[inspector] as InspectorWrapper;
            List<AttachInfo> list = new List<AttachInfo>();
            // For HTML mails, an attachment whose lower-case file name appears in the body right
            // after a space or '>' is treated as part of the body and left out. For example, a
            // body containing ">logo.png" drops logo.png from the list. The name is escaped, so
            // dots match only dots.
            if (item.BodyFormat == OlBodyFormat.olFormatHTML && !string.IsNullOrEmpty(item.HTMLBody))
            {
                var comparableBody = item.HTMLBody.ToLower();
                foreach (Attachment attachment in item.Attachments)
                {
                    if (!(string.IsNullOrEmpty(attachment.FileName) || Regex.IsMatch(comparableBody, @"( |>)" + Regex.Escape(attachment.FileName.ToLower()))))
                    {
                        long size = attachment.Size;
                        // A non-empty original path marks a placeholder. Its real size is read
                        // from the original file, since the attachment itself is zero bytes.
                        var originalFilePath = wrappedObject.GetOriginalFilePath(attachment);
                        try
                        {
                            if (!string.IsNullOrEmpty(originalFilePath))
                            {
                                FileStream stream = new FileStream(originalFilePath, FileMode.Open, FileAccess.Read);
                                size = stream.Length;
                                stream.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            // If the original file can't be opened, the error is logged and the
                            // size stays at the placeholder's attachment size.
                            ErrorHandler.HandleException(ex);
                        }

                        // An attachment counts as a big file whenever an original path is
                        // recorded, even when reading its size failed.
                        var isBigFile = !string.IsNullOrEmpty(originalFilePath);
                        list.Add(new AttachInfo() { IsFileSelected = true, FileName = attachment.FileName, FileSize = isBigFile ? size : attachment.Size, IsBigFile = isBigFile, FullName = originalFilePath });
                    }
                }
            }
            else
            {
                // For plain and other formats, every attachment with a file name is listed, with
                // no check against the body.
                foreach (Attachment attachment in item.Attachments)
                {
                    if (!string.IsNullOrEmpty(attachment.FileName))
                    {
                        long size = attachment.Size;
                        var originalFilePath = wrappedObject.GetOriginalFilePath(attachment);
                        try
                        {
                            if (!string.IsNullOrEmpty(originalFilePath))
                            {
                                FileStream stream = new FileStream(originalFilePath, FileMode.Open, FileAccess.Read);
                                size = stream.Length;
                                stream.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            ErrorHandler.HandleException(ex);
                        }

                        var isBigFile = !string.IsNullOrEmpty(originalFilePath);
                        list.Add(new AttachInfo() { IsFileSelected = true, FileName = attachment.FileName, FileSize = isBigFile ? size: attachment.Size, IsBigFile = isBigFile, FullName = originalFilePath });
                    }
                }
            }

            return list;
        }

        private string GetDeliveryTransportAddress(MailItem sourceMailItem, ref string firstName, ref string lastName)
        {
            if (sourceMailItem == null)
            {
                return null;
            }
            // The sender's entry id, a binary property, read as the hex text GetAddressEntryFromID takes.
            string senderEntryIdProperty = "http://schemas.microsoft.com/mapi/proptag/0x0C190102";
            // Only Exchange senders ("EX") go through the entry id. Any other type returns
            // SenderEmailAddress directly, which may be empty for a mail being composed and makes
            // the caller try the next source.
            if (sourceMailItem.SenderEmailType == "EX")
            {
                AddressEntry addressEntryFromID = null;
                try
                {
                    dynamic propertyValue = sourceMailItem.PropertyAccessor.GetProperty(senderEntryIdProperty);
                    string senderEntryId = sourceMailItem.PropertyAccessor.BinaryToString(propertyValue);
                    // A failure to read the property or to look up the entry is logged, and the
                    // method then returns null.
                    addressEntryFromID = outlookApplication.Session.GetAddressEntryFromID(senderEntryId);
                }
                catch (Exception ex)
                {
                    ErrorHandler.HandleException(ex);
                }
                if (addressEntryFromID != null)
                {
                    return this.GetSmtpAddress(addressEntryFromID, ref firstName, ref lastName);
                }
                return null;
            }
            return sourceMailItem.SenderEmailAddress;
        }

        private string GetSmtpAddress(AddressEntry addrEntry, ref string firstName, ref string lastName)
        {
            if (addrEntry == null)
            {
                return null;
            }
            try
            {
                string smtpAddressProperty = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";
                // Exchange users give their primary SMTP address and set first and last names.
                // Every other entry reads the property named by smtpAddressProperty, and its names
                // are left as they were.
                if ((addrEntry.AddressEntryUserType == OlAddressEntryUserType.olExchangeUserAddressEntry) || (addrEntry.AddressEntryUserType == OlAddressEntryUserType.olExchangeRemoteUserAddressEntry))
                {
                    ExchangeUser exchangeUser = addrEntry.GetExchangeUser();
                    if (exchangeUser != null)
                    {
                        firstName = exchangeUser.FirstName;
                        lastName = exchangeUser.LastName;
                        return exchangeUser.PrimarySmtpAddress;
                    }
                }
                return (addrEntry.PropertyAccessor.GetProperty(smtpAddressProperty) as string);
            }
            catch (COMException exception)
            {
                // For this one COM error code the entry's plain Address is returned. Any other COM
                // error is logged and gives null.
                if (exception.ErrorCode == -2147221233)
                {
                    return addrEntry.Address;
                }
                ErrorHandler.HandleException(exception);
                return null;
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleException(ex);
                return null;
            }
        }

        private string GetSenderAddress(MailItem item, ref string firstName, ref string lastName)
        {
            string address = null;
            try
            {
                if (!String.IsNullOrEmpty(item.SenderEmailType))
                {
                    // For an "smtp" sender type, the address is resolved in the session and looked
                    // up as an Exchange user, which gives null when the entry is not one.
                    if (item.SenderEmailType.ToLower() == "smtp")
                    {
                        Recipient recipient = outlookApplication.GetNamespace("MAPI").CreateRecipient(item.SenderEmailAddress);
                        if (recipient.Resolve())
                        {
                            address = GetExchangeUserSmtpAddress(outlookApplication.Session.GetAddressEntryFromID(recipient.EntryID), ref firstName, ref lastName);
                        }
                    }
                    else
                    {
                        // Should be formatted like "SMTP:name@domain.com"
                        address = item.SenderEmailAddress.Replace("SMTP:", string.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleException(ex);
            }
            return address;
        }

        /// <summary>
        /// Returns null and leaves the names untouched when the entry is null or is not an Exchange
        /// user.
        /// </summary>
        private static string GetExchangeUserSmtpAddress(AddressEntry addrEntry, ref string firstName, ref string lastName)
        {
            string address = null;
            if (addrEntry != null)
            {
                ExchangeUser exchangeUser = addrEntry.GetExchangeUser();
                if (exchangeUser != null)
                {
                    address = exchangeUser.PrimarySmtpAddress;
                    firstName = exchangeUser.FirstName;
                    lastName = exchangeUser.LastName;
                }
            }
            return address;
        }

        private string GetRibbonControlOptionByTag(IRibbonControl control)
        {
            // Both branches below overwrite this initial value. The result is the window's
            // SendFileAction when it has one, otherwise the configured option as text, and the
            // control's own Tag is not read.
            string result = attachOption;
            Inspector inspector = control.Context as Inspector;
            InspectorWrapper inspectorWrapper = inspector != null ? ((InspectorWrapper)SharedOutlookAddin.Instance.WrappedObjects[inspector]) : null;
            if (inspectorWrapper != null && !string.IsNullOrEmpty(inspectorWrapper.SendFileAction))
            {
                result = inspectorWrapper.SendFileAction;
            }
            else
            {
                result = Config.Instance.AttachProcessOption.ToString();
            }

            return result;
        }

        private void ChangeAttachFilesOption(IRibbonControl control)
        {
            // Only a compose window records the choice, per window. In the explorer nothing is
            // stored and the configured default is not changed here.
            Inspector inspector = control.Context as Inspector;
            if (inspector != null)
            {
                (SharedOutlookAddin.Instance.WrappedObjects[inspector] as InspectorWrapper).SendFileAction = control.Tag;
            }
        }

        private void OnWrappingSuccess(InspectorWrapper wrapper)
        {
            // Invalidating the whole ribbon makes Outlook query the pressed and label callbacks
            // again, so they read the newly wrapped window's state.
            Ribbon.Invalidate();
        }

        #region IDTExtensibility2 Members

        void IDTExtensibility2.OnAddInsUpdate(ref Array custom)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Called when Outlook Application is fully inited.
        /// </summary>
        void IDTExtensibility2.OnStartupComplete(ref Array custom)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleException(ex);
            }
        }

        void IDTExtensibility2.OnBeginShutdown(ref Array custom)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleException(ex);
            }
        }

        #endregion
    }
}
