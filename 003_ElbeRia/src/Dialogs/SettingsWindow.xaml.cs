/*
 * Edits the Config it is given, bound to OptionsGroup. OK applies that object onto Config.Instance
 * and saves it, while Cancel does neither. Each button ends the dialog in a way that suits how the
 * window was shown. On load, the assembly version is appended to the title.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using ElbeRia.OutlookAddin;

namespace Dialogs
{
	/// <summary>
	/// Interaction logic for SettingsWindow.xaml
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	sealed internal partial class SettingsWindow : Window
	{
		private Config config;

		public SettingsWindow(Config config)
		{
			if(config == null)
			{
				throw new ArgumentNullException(S._("config"));
			}

			InitializeComponent();

			this.config = config;
			this.OptionsGroup.DataContext = config;
		}

		private bool IsThreadModal()
		{
			// Setting DialogResult on a window not shown by ShowDialog throws, so modeless windows
			// fall back to Close.
			return System.Windows.Interop.ComponentDispatcher.IsThreadModal;
		}

		private void OnOkClick(object sender, RoutedEventArgs e)
		{
			Config.Instance.Apply(this.config);
			Config.Instance.Save();

			if (this.IsThreadModal())
			{
				this.DialogResult = true;
			}
			else
			{
				this.Close();
			}
		}

		private void OnCancelClick(object sender, RoutedEventArgs e)
		{
			if (this.IsThreadModal())
			{
				this.DialogResult = false;
			}
			else
			{
				this.Close();
			}
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// ToString(3) gives three fields, e.g. 1.2.3; holding Ctrl and Shift as the window
			// loads switches to four, 1.2.3.4.
			String version = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

			if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
			{
				if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
				{
					version = Assembly.GetExecutingAssembly().GetName().Version.ToString(4);
				}
			}

			this.Title += S._(" version ") + version;
		}
	}
}
