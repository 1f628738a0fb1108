using ElbeRia.Commands;

namespace ElbeRia.Notifications.ViewModels
{
	/// <summary>
	/// button or hyperlink of a notification running a command
	/// </summary>
	class UINotificationCommandControlViewModel : IUINotificationCommandControl
	{
		public DelegateCommand Command { get; private set; }
		public string Text { get; set; }
		public bool IsVisible { get; set; }

		public UINotificationCommandControlViewModel (DelegateCommand command)
		{
			Command = command;
		}
	}
}
