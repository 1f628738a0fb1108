/*
 * Drives the shared NotificationService through the notification helper and checks visibility,
 * hiding, attached actions and progress arithmetic. Each title is a fresh GUID, so Shown finds
 * only this test's notifications among any that other tests leave in the shared list.
 */
using System;
using System.Linq;
using ElbeRia.Helpers;
using ElbeRia.Notifications;
using ElbeRia.Notifications.Models;
using ElbeRia.Notifications.ViewModels;
using Xunit;

namespace ElbeRia.Tests
{
	public class NotificationTests
	{
		static UINotificationViewModel[] Shown(string title)
		{
			return NotificationService.Instance.Notifications.Where(n => n.Title == title).ToArray();
		}

		[Fact]
		public void SimpleNotificationShowsHidesAndRunsItsAction()
		{
			string title = Guid.NewGuid().ToString();
			NotificationsHelper.Instance.MakeSimpleNotification(title, "message");
			var shown = Assert.Single(Shown(title));
			Assert.True(shown.Visible);
			Assert.Equal("message", shown.Message);
			// Hiding removes the notification from the service's list, not just its visibility.
			shown.HideCommand.Execute(null);
			Assert.Empty(Shown(title));

			bool ran = false;
			NotificationsHelper.Instance.MakeSimpleNotification(title, "with action", "Open", () => ran = true);
			// A notification made with an action carries exactly one command hyperlink, showing
			// the given text.
			var link = (UINotificationCommandControlViewModel)Assert.Single(Assert.Single(Shown(title)).CommandHyperlinks);
			Assert.Equal("Open", link.Text);
			link.Command.Execute(null);
			Assert.True(ran);

			string other = Guid.NewGuid().ToString();
			// A null action throws ArgumentNullException, and no notification is left behind.
			Assert.Throws<ArgumentNullException>(() => NotificationsHelper.Instance.MakeSimpleNotification(other, "m", "Open", null));
			Assert.Empty(Shown(other));
		}

		[Fact]
		public void ProgressNotificationFollowsMaximumAndValue()
		{
			var viewModel = Assert.IsType<UIProgressNotificationViewModel>(NotificationService.Instance.MakeNotification(UINotificationKind.ProgressNotification));
			var progress = Assert.IsType<UIProgressNotification>(viewModel.Notification);
			progress.Maximum = 200;
			progress.Value = 50;
			// With Maximum 200 and Value 50, 200 − 50 leaves 150, and 50 / 200 gives 25 percent.
			Assert.Equal(150, progress.ProgressLeft);
			Assert.Equal(25, progress.ProgressPercentage);
			// A kind value with no matching member yields null instead of throwing.
			Assert.Null(NotificationService.Instance.MakeNotification((UINotificationKind)99));
		}
	}
}
