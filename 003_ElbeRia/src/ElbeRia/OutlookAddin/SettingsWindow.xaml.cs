/*
 * Edits a Config object supplied by the caller, binding the attachment options group to it. OK
 * passes it to Config.Instance.Apply and then saves, while Cancel calls neither. Both buttons
 * close the window. When shown modally they do so through DialogResult, otherwise through Close,
 * because setting DialogResult on a window not opened with ShowDialog throws. On load, the title
 * gets the assembly version.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Runtime.InteropServices;
using System.Resources;
using System.Reflection;

namespace ElbeRia.OutlookAddin
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    [ComVisible(false)]
    internal partial class SettingsWindow : Window
    {
        #region Members
        private Config _config = null;
        #endregion

        #region Construction
        public SettingsWindow(Config config)
        {
            if (config == null) throw new ArgumentNullException("config");
            InitializeComponent();
            _config = config;
            gbAttachOptions.DataContext = _config;
        }
        #endregion

        private bool IsModal()
        {
            // True while the thread is in a modal loop, such as the one ShowDialog starts.
            return ComponentDispatcher.IsThreadModal;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (IsModal())
            {
                DialogResult = false;
            }
            else
            {
                this.Close();
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Config.Instance.Apply(_config);
            Config.Instance.Save();
            if (IsModal())
            {
                DialogResult = true;
            }
            else
            {
                this.Close();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var ver = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
            {
                ver = Assembly.GetExecutingAssembly().GetName().Version.ToString(4);
            }
            this.Title = this.Title + " " + ver;
        }
    }
}
