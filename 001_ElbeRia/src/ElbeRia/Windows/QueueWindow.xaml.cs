/*
 * Shows the shared upload queue and lets the user pause or resume uploads, with the single
 * UploadQueue instance bound as the window's data context. The constructor subscribes to the
 * pinger's lost and restored connection events, which flip the NoConnection dependency property so
 * bindings can react. Per-row buttons toggle one item by its status, while the pause-all and
 * resume-all buttons act on the whole queue.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ElbeRia.Core;
using ElbeRia.Core.Upload;
using ElbeRia.Helpers;
using ElbeRia.UI;
using ElbeRia.Controls;

namespace ElbeRia.Windows
{
    /// <summary>
    /// Interaction logic for QueueWindow.xaml
    /// </summary>
    public partial class QueueWindow : UnclosableWindow
    {
        /// <summary>
        /// Defaults to false, so the window assumes a connection until the pinger reports a loss.
        /// </summary>
        public static readonly DependencyProperty NoConnectionProperty = DependencyProperty.Register("NoConnection", typeof(bool), typeof(QueueWindow), new PropertyMetadata(false));
        public bool NoConnection
        {
            get { return (bool)GetValue(NoConnectionProperty); }
            set { SetValue(NoConnectionProperty, value); }
        }

        public QueueWindow()
        {
            InitializeComponent();
            DataContext = Singletons.Instance<UploadQueue>();

            Pinger.Instance.LostConnection += Pinger_LostConnection;
            Pinger.Instance.RestoredConnection += Pinger_RestoredConnection;
        }

        void Pinger_LostConnection()
        {
            // Dependency properties must be set on the window's owning thread, so the change is
            // marshaled there whichever thread raised the event.
            UIContext.Instance.ExecuteOnUiThread(new Action(() =>
            {
                NoConnection = true;
            }));
        }

        void Pinger_RestoredConnection()
        {
            UIContext.Instance.ExecuteOnUiThread(new Action(() =>
            {
                NoConnection = false;
            }));
        }

        void dgUploadsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {

        }

        void PauseResume_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the row's UploadItem; items in any status other than
            // Uploading or Paused are left unchanged.
            var item = (sender as Button).Tag as UploadItem;
            switch (item.Status)
            {
                case ItemUploadStatus.Uploading:
                    item.StopUpload();
                    break;
                case ItemUploadStatus.Paused:
                    item.StartUpload();
                    break;
            }
        }

        void PauseAll_Click(object sender, RoutedEventArgs e)
        {
            // Stops the same shared queue instance that the constructor bound as DataContext.
            Singletons.Instance<UploadQueue>().Stop();
        }

        void ResumeAll_Click(object sender, RoutedEventArgs e)
        {
            Singletons.Instance<UploadQueue>().Resume();
        }
    }
}
