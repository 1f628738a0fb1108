/*
 * Modal window for three connection options: HTTPS on or off, the TLS protocol, and whether to
 * send Expect: 100-continue. They are held in dependency properties, with the window as its own
 * data context, and are loaded from FBSettings at construction. OK closes with DialogResult true,
 * and any other close yields false. Test and Find best each run ConnectionTester on a new thread,
 * disable the window meanwhile, and report back through the dispatcher. Find best can copy the
 * combination it found into the window.
 */
using ElbeRia.Core;
using ElbeRia.Helpers;
using ElbeRia.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Windows;

namespace ElbeRia.Windows
{
    /// <summary>
    /// Interaction logic for ConnectionSettingsWindow.xaml
    /// </summary>
    public partial class ConnectionSettingsWindow : Window
    {
        #region Dependancy Properties

        /// <summary>
        /// These are dependency properties so the XAML bindings see changes. The defaults are HTTPS
        /// on, Tls and no Expect: 100-continue, but both constructors overwrite them from settings.
        /// </summary>
        public static readonly DependencyProperty UseHTTPSProperty =
            DependencyProperty.Register("UseHTTPS", typeof(bool), typeof(ConnectionSettingsWindow), new PropertyMetadata(true));

        public static readonly DependencyProperty HttpsSecurityProperty =
            DependencyProperty.Register("HttpsSecurity", typeof(SecurityProtocolType), typeof(ConnectionSettingsWindow), new PropertyMetadata(SecurityProtocolType.Tls));

        public static readonly DependencyProperty SendExpect100ContinueProperty =
            DependencyProperty.Register("SendExpect100Continue", typeof(bool), typeof(ConnectionSettingsWindow), new PropertyMetadata(false));
        #endregion

        #region Public Properties

        public bool UseHTTPS
        {
            set { SetValue(UseHTTPSProperty, value); }
            get { return (bool)GetValue(UseHTTPSProperty); }
        }

        public SecurityProtocolType HttpsSecurity
        {
            set { SetValue(HttpsSecurityProperty, value); }
            get { return (SecurityProtocolType)GetValue(HttpsSecurityProperty); }
        }

        public bool SendExpect100Continue
        {
            set { SetValue(SendExpect100ContinueProperty, value); }
            get { return (bool)GetValue(SendExpect100ContinueProperty); }
        }

        /// <summary>
        /// Only OK sets this. Window_Closing copies it into DialogResult, so a dialog closed any
        /// other way returns false.
        /// </summary>
        private bool SaveSettings { get; set; }
        #endregion

        public ConnectionSettingsWindow()
        {
            // embeded in WPF xaml
            InitializeComponent();
            // This constructor reads the shared FBSettings instance, while the other takes one as
            // an argument. Neither constructor writes anything back to the settings object.
            var settings = Singletons.Instance<FBSettings>();
            // adjust global values to controls
            this.UseHTTPS = settings.FileTransferHttps;
            this.HttpsSecurity = settings.HttpsSecurityProtocol;
            this.SendExpect100Continue = settings.SendExpect100Continue;
            // data-bind controls with parameters
            this.DataContext = this;
        }

        public ConnectionSettingsWindow(FBSettings settings)
        {
            // embeded in WPF xaml
            InitializeComponent();
            // adjust global values to controls
            this.UseHTTPS = settings.FileTransferHttps;
            this.HttpsSecurity = settings.HttpsSecurityProtocol;
            this.SendExpect100Continue = settings.SendExpect100Continue;
            // data-bind controls with parameters
            this.DataContext = this;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // This must be set before DialogResult, because assigning DialogResult closes the
            // window and Window_Closing then reassigns DialogResult from SaveSettings.
            SaveSettings = true;
            DialogResult = true;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DialogResult = SaveSettings;
        }

        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            // The test takes the values shown in the window, saved or not.
            var testCase = new ConnectionTester.ConnectionTestOption()
            {
                UseHTTPS = this.UseHTTPS,
                HttpsSecurity = this.HttpsSecurity,
                TestPostRequest = true,
                SendExpect100Continue = this.SendExpect100Continue
            };

            // The test runs off the UI thread so the window stays responsive. The result goes back
            // through Dispatcher.Invoke because the window may only be touched on its own thread.
            new Thread(new ThreadStart(() =>
            {
                var result = ConnectionTester.Instance().TestConnection(testCase);
                Dispatcher.Invoke(new Action(() =>
                {
                    this.IsEnabled = true;
                    MessageBox.Show(this, result ? "Test successfully passed" : "Test has been failed", 
                        "Connection settings test result", MessageBoxButton.OK, result ? MessageBoxImage.Information : MessageBoxImage.Warning);
                }));
            })).Start();

            // This runs after Start, yet the callback that re-enables the window cannot run first,
            // since it needs the UI thread this handler still holds.
            this.IsEnabled = false;
        }

        private void btnFindBest_Click(object sender, RoutedEventArgs e)
        {
            new Thread(new ThreadStart(() =>
            {
                // GetWorkingOption returns null when no combination works. testCase is then read
                // only in branches guarded by success.
                var testCase = ConnectionTester.Instance().GetWorkingOption();
                var success = testCase != null;

                // Any protocol other than Tls is labelled "TLS 1.2" here.
                var msg = success ? "Found following successfull settings combination:" +
                    "\nProtocol: " + (testCase.UseHTTPS ? "HTTPS" : "HTTP") +
                    "\nHTTPS Security: " + (testCase.HttpsSecurity == SecurityProtocolType.Tls ? "TLS" : "TLS 1.2") +
                    "\nSend 'Excpect: 100-continue' header: " + (testCase.SendExpect100Continue ? "yes" : "no") +
                    "\n\nWould you like to apply these settings?" : "Failed to find any usable settings combination";

                Dispatcher.Invoke(new Action(() =>
                {
                    this.IsEnabled = true;
                    // Only a successful search offers Yes. Applying changes just the window's
                    // properties, not FBSettings; the values leave the window only through OK.
                    if (MessageBox.Show(this, msg, "", 
                        success ? MessageBoxButton.YesNo : MessageBoxButton.OK, 
                        success ? MessageBoxImage.Question : MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {
                        this.SendExpect100Continue = testCase.SendExpect100Continue;
                        this.HttpsSecurity = testCase.HttpsSecurity;
                        this.UseHTTPS = testCase.UseHTTPS;
                    };
                }));
            })).Start();

            this.IsEnabled = false;
        }

        /// <summary>
        /// A new dictionary is built on every read, giving display text for the two offered
        /// choices, Tls and Tls12.
        /// </summary>
        public Dictionary<SecurityProtocolType, string> HttpsProtocolDescription { get
            {
                var result = new Dictionary<SecurityProtocolType, string>();
                result.Add(SecurityProtocolType.Tls, "TLS Security Protocol");
                result.Add(SecurityProtocolType.Tls12, "TLS 1.2 Security Protocol");
                return result;
            }
        }
    }
}
