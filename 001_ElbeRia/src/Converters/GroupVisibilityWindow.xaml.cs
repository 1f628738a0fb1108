using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Converters
{
    /// <summary>
    /// Interaction logic for GroupVisibilityWindow.xaml
    /// </summary>
    internal partial class GroupVisibilityWindow : Window
    {
        NotificationCenter _o_ViewModel;

        public GroupVisibilityWindow()
        {
            InitializeComponent();

            this.SetViewModel(new NotificationCenter());
        }

        public NotificationCenter GetViewModel()
        {
            return _o_ViewModel;
        }

        public void SetViewModel(NotificationCenter value)
        {
            _o_ViewModel = value;
            this.DataContext = value;
        }

        private void LicenseControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var _g_Sender = sender;
            if (e.NewSize.Height != 0)
                return;

            var _o_SizedItem = this.GetViewModel().Licenses.Where(o => o.Id == (Guid)(_g_Sender as Grid).Tag).FirstOrDefault();

            if (_o_SizedItem == null)
                return;

            _o_SizedItem.Visible = false;
        }
    }
}
