using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ElbeRia.Notifications.ViewModels;

namespace Converters
{
    /// <summary>
    /// Interaction logic for GroupVisibilityWindow.xaml
    /// </summary>
    internal partial class GroupVisibilityWindow : Window
    {
        UINotificationsSourceViewModel _o_ViewModel;

        public GroupVisibilityWindow()
        {
            InitializeComponent();

            this.SetViewModel(new UINotificationsSourceViewModel());
        }

        public UINotificationsSourceViewModel GetViewModel()
        {
            return _o_ViewModel;
        }

        public void SetViewModel(UINotificationsSourceViewModel value)
        {
            _o_ViewModel = value;
            this.DataContext = value;
        }

        private void LicenseControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var _g_Sender = sender;
            if (e.NewSize.Height != 0)
                return;

            var _o_SizedItem = this.GetViewModel().Notifications.Where(o => o.Id == (Guid)(_g_Sender as Grid).Tag).FirstOrDefault();

            if (_o_SizedItem == null)
                return;

            _o_SizedItem.Visible = false;
        }
    }
}
