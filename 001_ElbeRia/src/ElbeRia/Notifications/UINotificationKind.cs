namespace ElbeRia.Notifications
{
	/// <summary>
	/// kind of notification the source view model makes
	/// </summary>
	enum UINotificationKind
	{
		CommonNotification,
		ProgressNotification
	}
}
