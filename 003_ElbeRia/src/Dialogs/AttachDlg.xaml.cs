/*
 * Shows the attachment list passed in as the window's data context, with a details section bound
 * to the object returned by Config.Instance.Clone(). Each of the three buttons records a nullable
 * outcome in the result field: true, false, or null. After the dialog closes, the caller reads
 * everything back through GetDialogResult, GetAttachments, GetConfig and IsCheckBoxChecked.
 */
using System.Collections.Generic;
using System.Windows;
using ElbeRia.OutlookAddin;

namespace Dialogs
{
	/// <summary>
	/// Interaction logic for AttachDlg.xaml
	/// </summary>
	sealed internal partial class AttachDlg : Window
	{
		public AttachDlg(List<AttachInfo> list)
		{
			// The converter is added to Resources before InitializeComponent so that static
			// lookups of its key in the XAML can resolve while the markup loads.
			EnumConverter converter = new EnumConverter();
			this.Resources.Add(S._("EnumConverter"), converter);
			InitializeComponent();

			RememberCheckBox.IsChecked = false;
			this.DataContext = list;
			// GetConfig returns this object, not Config.Instance itself.
			this.DetailsExpander.DataContext = Config.Instance.Clone();
		}

		public Config GetConfig()
		{
			return (Config)this.DetailsExpander.DataContext;
		}

		public bool IsCheckBoxChecked()
		{
			bool? isChecked = this.RememberCheckBox.IsChecked;

			// An indeterminate (null) check state counts as unchecked.
			if(isChecked.HasValue)
			{
				return this.RememberCheckBox.IsChecked.Value;
			}
			else
			{
				return false;
			}
		}

		public List<AttachInfo> GetAttachments()
		{
			return (List<AttachInfo>)this.DataContext;
		}

		public bool? GetDialogResult()
		{
			return this.result;
		}

		private void OnSaveNroll(object sender, RoutedEventArgs  e)
		{
			this.SetResult(true);
			this.DialogResult = true;
		}

		private void OnCancel(object sender, RoutedEventArgs e)
		{
			this.SetResult(false);
			this.DialogResult = false;
		}

		private void OnSaveOnly(object sender, RoutedEventArgs e)
		{
			// A null DialogResult does not close the window, so it is closed here; the choice is
			// recorded for GetDialogResult.
			this.SetResult(null);
			this.DialogResult = null;
			this.Close();
		}

		private void SetResult(bool? result)
		{
			this.result = result;
		}

		// private fields
		private bool? result = null;
	}
}
