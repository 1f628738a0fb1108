namespace Converters
{
    using System.Linq;
    using ElbeRia.Helpers;
    using ElbeRia.Windows;

    /// <summary>
    /// Interaction logic for UploadWindow.xaml
    /// </summary>
    public sealed partial class UploadWindow : ElbeRia.Controls.UnclosableWindow
    {
        public UploadWindow()
        {
            this.InitializeComponent();

            // Starting with an empty item means GetItem returns an UploadItem before the user does
            // anything.
            SetItem(new ElbeRia.Core.UploadItem());
        }

        /// <summary>
        /// Shared queue window instance.
        /// </summary>
        public static QueueWindow SharedInstance = new QueueWindow();

        /// <summary>
        /// Gets the data item from the DataContext in a strongly-typed manner.
        /// </summary>
        public ElbeRia.Core.UploadItem GetItem()
        {
            // This cast throws if DataContext holds any other type.
            return (ElbeRia.Core.UploadItem)DataContext;
        }

        /// <summary>
        /// Sets the data item in the DataContext in a strongly-typed manner.
        /// </summary>
        public void SetItem(ElbeRia.Core.UploadItem item)
        {
            DataContext = item;
        }

        /// <summary>
        /// Opens the options of the current upload.
        /// </summary>
        private void OptionsButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The modal dialog receives the item currently bound to this window.
            new RecipientPickerWindow(GetItem()) {
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
            }.ShowDialog();
        }
        
        /// <summary>
        /// CANCEL command upon clicking.
        /// </summary>
        private void CancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            base.HideWindow();
        }

        /// <summary>
        /// Restricts whether or not the user can click on the Share button (adding to the queue) based
        /// on whether or not there are files to upload and valid addresses are provided.
        /// </summary>
        void UpdateShareButton()
        {
            bool isValidAddressList = EmailListValidator.IsValidAddressList(pathBox.Text);
            // The button is enabled only with at least one file and a valid address list. Both
            // operands of the non-short-circuit & are always evaluated.
            shareButton.IsEnabled = fileList.Items.Count > 0 & isValidAddressList;
        }

        /// <summary>
        /// Browses for files to upload.
        /// </summary>
        void AddFilesButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Title = StringResolver.GetString(-71977546);
            dialog.Multiselect = true;
            bool? result = dialog.ShowDialog();
            // Both false and null, a closed dialog, abort without adding files.
            if (result != true)
                return;
            foreach (string fileName in dialog.FileNames)
                GetItem().AddFileToUpload(new ElbeRia.Data.UploadFile {
                    LocalFileName = fileName
                });
            UpdateShareButton();
        }

        /// <summary>
        /// Lets you remove selected files from the queue.
        /// </summary>
        void RemoveSelectedButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (fileList.SelectedItems.Count == 0)
                return;
            // The selection is copied to a list first, because removing files changes
            // SelectedItems while it is being enumerated.
            fileList.SelectedItems.Cast<ElbeRia.Data.UploadFile>().ToList().ForEach(file => GetItem().RemoveFileItem(file));
            UpdateShareButton();
        }

        private void PathBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            UpdateShareButton();
        }

        private void FileList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            removeSelectedButton.IsEnabled = fileList.SelectedItems.Count > 0;
            // The plural caption is used only when more than one file is selected.
            removeSelectedButton.Content = fileList.SelectedItems.Count > 1 ? StringResolver.GetString(-71977598) : StringResolver.GetString(-71977577);
        }

        /// <summary>
        /// Adds dropped files and the files of dropped directories.
        /// </summary>
        private void FileList_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // Only file drops are handled; other data adds nothing, though the Share button is
            // still re-evaluated.
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
                ((string[])e.Data.GetData(System.Windows.DataFormats.FileDrop)).ToList().ForEach(path =>
                {
                    // Each path is tried as a folder first; a plain file makes AddFolder return
                    // false and is added on its own.
                    if (!AddFolder(path))
                        GetItem().AddFileToUpload(new ElbeRia.Data.UploadFile {
                            LocalFileName = path
                        });
                });
            UpdateShareButton();
        }

        /// <summary>
        /// Adds the current upload to the queue and starts a new one.
        /// </summary>
        private void ShareButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The current item must be enqueued before SetItem replaces it. Otherwise the fresh
            // empty item would be queued.
            Singletons.Instance<ElbeRia.Core.Upload.UploadQueue>().AddItem(GetItem());
            SetItem(new ElbeRia.Core.UploadItem());
            if (Singletons.Instance<ElbeRia.Models.FBSettings>().OpenQueueAfterSharing)
                ElbeRia.Controls.UnclosableWindow.Instance<QueueWindow>().ShowWindow();
            base.HideWindow();
        }

        private void ClearButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SetItem(new ElbeRia.Core.UploadItem());
        }

        /// <summary>
        /// Adds the files of the specified directory.
        /// </summary>
        /// <param name="path">Path to the directory containing the files to add.</param>
        private bool AddFolder(string path)
        {
            string folder = path;
            // Returns false only for an existing file that is not a directory.
            if (!System.IO.Directory.Exists(folder) & System.IO.File.Exists(folder))
                return false;
            // Only files directly in the folder are added; subfolders are not descended. Each file
            // is tagged with the folder's last name segment, so C:\a\photos gives "photos".
            System.IO.Directory.GetFiles(folder).ToList().ForEach(file =>
            {
                GetItem().AddFileToUpload(new ElbeRia.Data.UploadFile {
                    LocalFileName = file,
                    FolderName = System.IO.Path.GetFileName(folder)
                });
            });
            return true;
        }
    }
}
