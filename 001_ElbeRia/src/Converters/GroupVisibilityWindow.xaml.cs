/*
 * Hosts a notification list bound to a view model that the window creates itself, and marks a
 * notification as not visible once its row has shrunk to zero height. SetViewModel keeps the field
 * and DataContext pointing at the same object, so a replacement view model is seen by both the
 * bindings and the size handler.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ElbeRia.Notifications.ViewModels;

namespace Converters
{
    /// <summary>
    /// Interaction logic for GroupVisibilityWindow.xaml
    /// </summary>
    internal partial class GroupVisibilityWindow : Window
    {
        UINotificationsSourceViewModel viewModel;

        public GroupVisibilityWindow()
        {
            InitializeComponent();

            this.SetViewModel(new UINotificationsSourceViewModel());
        }

        public UINotificationsSourceViewModel GetViewModel()
        {
            return viewModel;
        }

        public void SetViewModel(UINotificationsSourceViewModel value)
        {
            viewModel = value;
            this.DataContext = value;
        }

        private void NotificationControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only a collapse to zero height counts; any other resize is ignored.
            if (e.NewSize.Height != 0)
                return;

            // The Grid's Tag must hold the notification's Id as a Guid; if no notification
            // matches, nothing changes.
            var notification = this.GetViewModel().Notifications.Where(o => o.Id == (Guid)(sender as Grid).Tag).FirstOrDefault();

            if (notification == null)
                return;

            notification.Visible = false;
        }
    }
}
