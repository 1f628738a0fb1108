using ElbeRia.Notifications.Models;

namespace ElbeRia.Notifications.ViewModels
{
	/// <summary>
	/// view model over a progress notification
	/// </summary>
	class UIProgressNotificationViewModel : UINotificationViewModel
	{
		public UIProgressNotificationViewModel (UIProgressNotification notification, UINotificationsSourceViewModel sourceVM) :
			base (notification, sourceVM) { }
	}
}
