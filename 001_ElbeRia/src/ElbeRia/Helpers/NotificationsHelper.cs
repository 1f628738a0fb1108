/*
 * Builds visible common notifications through NotificationService with this app's image, a title
 * and a message. One overload also adds a single clickable command link that runs a given action.
 * The single instance is reached through Instance.
 */
using System;
using System.Windows;
using ElbeRia.Commands;
using ElbeRia.Notifications;
using ElbeRia.Notifications.Models;
using ElbeRia.Notifications.ViewModels;

namespace ElbeRia.Helpers
{
    class NotificationsHelper
    {
        /// <summary>
        /// Relative pack URI to an image resource in the ElbeRia assembly.
        /// </summary>
        public static readonly Uri NotificationImageUri = new Uri("/ElbeRia;component/Images/elberia_48.png", UriKind.Relative);

        private NotificationsHelper()
        {
        }

        /// <summary>
        /// Each call asks the service for a new notification; nothing is cached or reused here.
        /// </summary>
        public IUINotification MakeSimpleNotification(string title, string message)
        {
            var notification = NotificationService.Instance.MakeNotification(UINotificationKind.CommonNotification);
            notification.ImageUrl = NotificationImageUri;
            notification.Title = title;
            notification.Message = message;
            notification.Visible = true;
            return notification;
        }
        public IUINotification MakeSimpleNotification(string title, string message, string actionText, Action action)
        {
            // A null action is rejected before any notification is created.
            if (action == null)
                throw new ArgumentNullException("action");

            var notification = NotificationService.Instance.MakeNotification(UINotificationKind.CommonNotification);
            notification.ImageUrl = NotificationImageUri;
            notification.Title = title;
            notification.Message = message;
            notification.Visible = true;
            notification.CommandHyperlinks.Add(new UINotificationCommandControlViewModel(new DelegateCommand(action)) { Text = actionText, IsVisible = true });
            return notification;
        }

        public static NotificationsHelper Instance { get { return __lazy.Value; } }
        /// <summary>
        /// Lazy's default mode runs the factory once, even under concurrent first access, and the
        /// private constructor makes this the only way to get an instance.
        /// </summary>
        private static Lazy<NotificationsHelper> __lazy = new Lazy<NotificationsHelper>(() => new NotificationsHelper());
    }
}
