using System;
using ElbeRia.Helpers.Collections;

namespace ElbeRia.Notifications
{
	/// <summary>
	/// notification as its makers fill it
	/// </summary>
	interface IUINotification
	{
		string Title { get; set; }
		string Message { get; set; }
		Uri ImageUrl { get; set; }
		bool Visible { get; set; }
		ObservableCollectionEx<IUINotificationCommandControl> CommandHyperlinks { get; }
	}

	/// <summary>
	/// notification with a progress
	/// </summary>
	interface IUIProgressNotification
	{
		double Maximum { get; set; }
		double Value { get; set; }
		double ProgressLeft { get; }
		double ProgressPercentage { get; }
	}

	/// <summary>
	/// button or hyperlink shown on a notification
	/// </summary>
	interface IUINotificationCommandControl
	{
		string Text { get; set; }
		bool IsVisible { get; set; }
	}
}
