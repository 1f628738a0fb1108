/*
 * Lets a PasswordBox's password take part in data binding through an attached Password property,
 * since the box's own Password is not a dependency property. Setting Attach to true subscribes
 * HandlePasswordChanged, which copies each typed password into the attached property. A binding
 * that writes the attached property flows back into the box through OnPasswordPropertyChanged. The
 * private IsUpdating flag is set only around the copy from the box, and it tells that callback not
 * to write the same value back.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElbeRia.Helpers
{
	public static class PasswordHelper
	{
		public static readonly DependencyProperty PasswordProperty =
				DependencyProperty.RegisterAttached(
				"Password",
				typeof(string),
				typeof(PasswordHelper),
				new FrameworkPropertyMetadata(string.Empty, OnPasswordPropertyChanged));



		public static readonly DependencyProperty AttachProperty =
				DependencyProperty.RegisterAttached(
				"Attach",
				typeof(bool),
				typeof(PasswordHelper),
				new PropertyMetadata(false, OnAttachChanged));

		/// <summary>
		/// Per-box guard flag that is true only while HandlePasswordChanged is pushing the box's
		/// text into Password.
		/// </summary>
		private static readonly DependencyProperty IsUpdatingProperty =
				DependencyProperty.RegisterAttached(
				"IsUpdating",
				typeof(bool),
				typeof(PasswordHelper));

		public static void SetAttach(DependencyObject dp, bool value)
		{
			dp.SetValue(AttachProperty, value);
		}

		public static bool GetAttach(DependencyObject dp)
		{
			return (bool)dp.GetValue(AttachProperty);
		}

		public static string GetPassword(DependencyObject dp)
		{
			return (string)dp.GetValue(PasswordProperty);
		}

		public static void SetPassword(DependencyObject dp, string value)
		{
			dp.SetValue(PasswordProperty, value);
		}

		private static bool GetIsUpdating(DependencyObject dp)
		{
			return (bool)dp.GetValue(IsUpdatingProperty);
		}

		private static void SetIsUpdating(DependencyObject dp, bool value)
		{
			dp.SetValue(IsUpdatingProperty, value);
		}

		private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			PasswordBox passwordBox = sender as PasswordBox;
			// The handler is removed so that assigning Password below cannot re-enter
			// HandlePasswordChanged, then added again; this also subscribes it after any Password
			// change, even when Attach was never set.
			passwordBox.PasswordChanged -= HandlePasswordChanged;
			if (!GetIsUpdating(passwordBox))
			{
				passwordBox.Password = (string)e.NewValue;
			}
			passwordBox.PasswordChanged += HandlePasswordChanged;
		}

		private static void OnAttachChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var passwordBox = sender as PasswordBox;

			if (passwordBox == null)
			{
				return;
			}

			// Only the transition counts: true to false unsubscribes and false to true subscribes,
			// while targets that are not a PasswordBox were ignored above.
			if ((bool)e.OldValue)
			{
				passwordBox.PasswordChanged -= HandlePasswordChanged;
			}
			if ((bool)e.NewValue)
			{
				passwordBox.PasswordChanged += HandlePasswordChanged;
			}
		}

		private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
		{
			PasswordBox passwordBox = sender as PasswordBox;

			SetIsUpdating(passwordBox, true);
			SetPassword(passwordBox, passwordBox.Password);
			SetIsUpdating(passwordBox, false);
		}
	}
}
