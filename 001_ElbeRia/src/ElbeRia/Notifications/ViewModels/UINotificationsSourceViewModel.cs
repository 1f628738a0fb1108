using System;
using ElbeRia.Notifications.Models;
using ElbeRia.Helpers;

namespace ElbeRia.Notifications.ViewModels
{
	class UINotificationsSourceViewModel
	{
		private UINotificationViewModels uiNotifications;
		public UINotificationViewModels Notifications
		{
			get { return uiNotifications; }
			private set { uiNotifications = value; }
		}

		/// <summary>
		/// init
		/// </summary>
		public UINotificationsSourceViewModel ()
		{
			this.Notifications = new UINotificationViewModels ();
		}

		#region notify

		/// <summary>
		/// create new instance of IUINotification
		/// </summary>
		/// <param name="title">notification title</param>
		/// <param name="message">notification message</param>
		/// <param name="notificationKind">notification kind - simple notification or progress notification</param>
		public IUINotification MakeNotification (string title, string message, UINotificationKind notificationKind)
		{
			// Returns null for an unknown kind, so the Title assignment below would then throw
			// NullReferenceException.
			var notification = this.MakeNotification (notificationKind);
			notification.Title = title;
			notification.Message = message;
			return notification;
		}

		/// <summary>
		/// create new instance of IUINotification with reference image source (notification ico)
		/// </summary>
		/// <param name="notificationKind">notification kind</param>
		public IUINotification MakeNotification (UINotificationKind notificationKind)
		{
			UINotificationViewModel viewModel = null;

			// Every created notification gets the shared helper image; a new view model is never
			// added to Notifications here, it only appears once Visible becomes true.
			switch (notificationKind)
			{
				case UINotificationKind.CommonNotification:
					viewModel = new UINotificationViewModel (
						new UINotification ()
						{
							ImageUrl = NotificationsHelper.NotificationImageUri
						},
						this);
					break;

				case UINotificationKind.ProgressNotification:
					// The progress view model wraps a UIProgressNotification, so callers may cast
					// the result to the progress interface only for this kind.
					viewModel = new UIProgressNotificationViewModel (
						new UIProgressNotification ()
						{
							ImageUrl = NotificationsHelper.NotificationImageUri
						},
						this);
					break;

				default:
					// Unknown kinds yield null rather than throwing; callers must check.
					return null;
			}

			return viewModel;
		}

		/// <summary>
		/// create new instance of IUINotification
		/// </summary>
		/// <param name="id">notification id</param>
		/// <param name="notificationKind">notification kind</param>
		public IUINotification MakeNotification (Guid id, UINotificationKind notificationKind)
		{
			// Same as the parameterless overload but keeps the caller's id, so a notification can
			// be recreated under a known Guid.
			UINotificationViewModel viewModel = null;

			switch (notificationKind)
			{
				case UINotificationKind.CommonNotification:
					viewModel = new UINotificationViewModel (
						new UINotification (id)
						{
							ImageUrl = NotificationsHelper.NotificationImageUri
						},
						this);
					break;

				case UINotificationKind.ProgressNotification:
					viewModel = new UIProgressNotificationViewModel (
						new UIProgressNotification (id)
						{
							ImageUrl = NotificationsHelper.NotificationImageUri
						},
						this);
					break;

				default:
					return null;
			}

			return viewModel;
		}

		/// <summary>
		/// create new instance of IUINotification with reference image source (notification ico)
		/// </summary>
		/// <param name="id">notification id</param>
		/// <param name="title">notification title</param>
		/// <param name="message">notification message</param>
		/// <param name="notificationKind">notification kind</param>
		public IUINotification MakeNotification (Guid id, string title, string message, UINotificationKind notificationKind)
		{
			// Null for an unknown kind here also makes the next line throw.
			var notification = this.MakeNotification (id, notificationKind);
			notification.Title = title;
			notification.Message = message;
			return notification;
		}

		#endregion
	}
}
