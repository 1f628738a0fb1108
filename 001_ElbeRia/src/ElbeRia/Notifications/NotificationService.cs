using System;
using ElbeRia.Notifications.ViewModels;

namespace ElbeRia.Notifications
{
	/// <summary>
	/// the one notifications source of the program; the notifications window shows it
	/// </summary>
	static class NotificationService
	{
		private static Lazy<UINotificationsSourceViewModel> __lazy = new Lazy<UINotificationsSourceViewModel> (() => new UINotificationsSourceViewModel ());

		public static UINotificationsSourceViewModel Instance
		{
			get { return __lazy.Value; }
		}
	}
}
