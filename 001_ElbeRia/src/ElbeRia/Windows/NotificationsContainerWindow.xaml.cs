/*
 * Window that shows the notifications of a UINotificationsSourceViewModel and marks a notification
 * invisible once its element has shrunk to zero height.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ElbeRia.Notifications.ViewModels;

namespace ElbeRia.Windows
{
    /// <summary>
    /// Interaction logic for NotificationsContainerWindow.xaml
    /// </summary>
    internal partial class NotificationsContainerWindow : Window
    {

        UINotificationsSourceViewModel _notificationsSourceVM;

        public UINotificationsSourceViewModel NotificationsSourceVM
        {
            get { return _notificationsSourceVM; }
            // Setting the view model also makes it the DataContext, so the XAML bindings follow a
            // replaced view model.
            set
            {
                _notificationsSourceVM = value;
                this.DataContext = value;
            }
        }

        public NotificationsContainerWindow()
        {
            this.InitializeComponent();
            this.NotificationsSourceVM = new UINotificationsSourceViewModel();
        }

        private void NotificationWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A height of 0 is taken as the end of a notification's collapse. The sender Grid's
            // Tag must hold the notification's Guid Id, and a Tag with no matching notification is
            // ignored.
            if (e.NewSize.Height == 0)
            {
                var notification = (from n in NotificationsSourceVM.Notifications
                                    where n.Id == (Guid)(sender as Grid).Tag
                                    select n).FirstOrDefault();
                if (notification != null)
                    notification.Visible = false;
            }
        }
    }
}
