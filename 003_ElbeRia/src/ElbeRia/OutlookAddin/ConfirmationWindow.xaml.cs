/*
 * Shows a yes/no/cancel choice about a list of attachments, with a remember checkbox and an
 * expander of settings. The constructor binds the window to the list and the expander to a clone
 * of Config.Instance. After the dialog closes, callers read ModalResult, RememberChoice, Settings
 * and AttachFile.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ElbeRia.OutlookAddin
{
    /// <summary>
    /// Interaction logic for ConfirmationWindow.xaml
    /// </summary>
    internal partial class ConfirmationWindow : Window
    {
        public ConfirmationWindow(List<AttachInfo> attachList)
        {
            var enumConverter = new EnumConverter();
            // Added before InitializeComponent, because a StaticResource lookup made while the
            // markup loads finds only keys already in the dictionary.
            this.Resources.Add("EnumConverter", enumConverter);

            InitializeComponent();

            this.cbRemember.IsChecked = false;
            this.DataContext = attachList;
            this.expSettings.DataContext = Config.Instance.Clone();
        }

        public Config Settings { get { return (Config)expSettings.DataContext; } }
        public bool RememberChoice { get { return cbRemember.IsChecked.HasValue && cbRemember.IsChecked.Value; } }
        public List<AttachInfo> AttachFile { get { return (List<AttachInfo>)DataContext; } }
        /// <summary>
        /// True for Yes, false for No, null for Cancel.
        /// </summary>
        public bool? ModalResult { get; private set; }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            ModalResult = false;
            // Setting DialogResult on a window opened with ShowDialog also closes it.
            DialogResult = false;
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            ModalResult = true;
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ModalResult = null;
            // A null DialogResult doesn't close the window, so it is closed here.
            DialogResult = null;
            Close();
        }
    }
}
