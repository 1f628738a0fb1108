/*
 * Dialog for editing three file-transfer options: whether to use HTTPS, which TLS protocol to use,
 * and whether to send Expect: 100-continue. Values are copied from FBSettings into dependency
 * properties on open and bound through DataContext = this; the window never writes them back to
 * FBSettings, so edits live only in these properties. Test checks the values currently shown.
 * Review asks the connection tester for a working combination and can copy it into the window.
 * Both run on a worker thread with the window disabled and report back through the Dispatcher. The
 * dialog result is true only when the window is closed with OK.
 */
using ElbeRia.Helpers;
using ElbeRia.Models;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Converters
{
    /// <summary>
    /// Interaction logic for TransferSecurityWindow.xaml
    /// </summary>
    public partial class TransferSecurityWindow : Window
    {
        /// <summary>
        /// Reads from the shared settings instance; the other constructor reads from the settings
        /// object it is given.
        /// </summary>
        public TransferSecurityWindow()
        {
            InitializeComponent();

            var settings = Singletons.Instance<FBSettings>();
            UseHTTPS = settings.FileTransferHttps;
            HttpsSecurity = settings.HttpsSecurityProtocol;
            SendExpect100Continue = settings.SendExpect100Continue;

            this.DataContext = this;
        }

        public TransferSecurityWindow(FBSettings settings)
        {
            InitializeComponent();

            UseHTTPS = settings.FileTransferHttps;
            HttpsSecurity = settings.HttpsSecurityProtocol;
            SendExpect100Continue = settings.SendExpect100Continue;

            this.DataContext = this;
        }




        /// <summary>
        /// The registered defaults (HTTPS on, TLS, no 100-continue) apply only until a constructor
        /// copies in the settings values.
        /// </summary>
        public static readonly DependencyProperty UseHttpsProperty = DependencyProperty.Register("UseHTTPS", typeof(bool), typeof(TransferSecurityWindow), new PropertyMetadata(true));
        public static readonly DependencyProperty HttpsSecurityProperty = DependencyProperty.Register("HttpsSecurity", typeof(SecurityProtocolType), typeof(TransferSecurityWindow), new PropertyMetadata(SecurityProtocolType.Tls));
        public static readonly DependencyProperty SendExpect100ContinueProperty = DependencyProperty.Register("SendExpect100Continue", typeof(bool), typeof(TransferSecurityWindow), new PropertyMetadata(false));



        public bool UseHTTPS
        {
            get { return (bool)GetValue(UseHttpsProperty); }
            set { SetValue(UseHttpsProperty, value); }
        }

        public SecurityProtocolType HttpsSecurity
        {
            get { return (SecurityProtocolType)GetValue(HttpsSecurityProperty); }
            set { SetValue(HttpsSecurityProperty, value); }
        }

        public bool SendExpect100Continue
        {
            get { return (bool)GetValue(SendExpect100ContinueProperty); }
            set { SetValue(SendExpect100ContinueProperty, value); }
        }


        /// <summary>
        /// Set only by OK; Window_Closing copies it into DialogResult, so closing by any other
        /// means gives false.
        /// </summary>
        bool _closeOnlyOnOk;



        private bool CloseOnlyOnOk() { return _closeOnlyOnOk; }
        private void SetCloseOnlyOnOk(bool value) { _closeOnlyOnOk = value; }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Setting DialogResult requires the window to have been shown with ShowDialog.
            this.DialogResult = CloseOnlyOnOk();
        }

        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            // The test takes the values shown in the window, saved or not.
            var option = new ConnectionTester.ConnectionTestOption()
            {
                UseHTTPS = this.UseHTTPS,
                HttpsSecurity = this.HttpsSecurity,
                TestPostRequest = true,
                SendExpect100Continue = this.SendExpect100Continue
            };

            // Runs the test off the UI thread so the window stays responsive; the window is
            // disabled to block further clicks until CheckTransferSecurity re-enables it.
            new System.Threading.Thread(() => CheckTransferSecurity(option)).Start();
            this.IsEnabled = false;
        }

        private void btnReview_Click(object sender, RoutedEventArgs e)
        {
            // The search for a working option also runs on a worker thread, with the window
            // disabled until TestCurrentConfig reports back.
            new System.Threading.Thread(TestCurrentConfig).Start();
            this.IsEnabled = false;
        }

        /// <summary>
        /// Display labels for the two offered protocols; a new dictionary is built on every read.
        /// </summary>
        public Dictionary<SecurityProtocolType, string> ProtocolNames
        {
            get
            {
                return new Dictionary<SecurityProtocolType, string>()
                    {
                        { SecurityProtocolType.Tls, "TLS" },
                        { SecurityProtocolType.Tls12, "TLS 1.2" }
                    };
            }
        }





        private void CheckTransferSecurity(ConnectionTester.ConnectionTestOption option)
        {


            var success = ConnectionTester.Instance().TestConnection(option);

            // UI elements may only be touched on the dispatcher thread, so re-enabling the window
            // and showing the message box are marshalled there.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.IsEnabled = true;
                MessageBox.Show(this, (success
                            ? "Transfer configuration is ok."
                            : "Transfer configuration is not ok!\nCheck server configuration, you must accept https connections."
                    ), "Transfer Configuration Test", MessageBoxButton.OK, success ? MessageBoxImage.Information : MessageBoxImage.Warning);
            }));
        }



        private void TestCurrentConfig()
        {


            // A null result means that no combination worked.
            var option = ConnectionTester.Instance().GetWorkingOption();

            var success = option != null;

            // Any protocol other than Tls is labelled "TLS 1.2" in this text.
            var text = success
                ? "ElbeRia can transfer files with these security settings!\n"
                    + "HTTPS: " + (option.UseHTTPS ? "yes" : "no")
                    + "\nSecurity protocol: " + (option.HttpsSecurity == SecurityProtocolType.Tls ? "TLS" : "TLS 1.2")
                    + "\nSend Expect 100-Continue: " + (option.SendExpect100Continue ? "yes" : "no")
                    + "\n\nDo you want to apply these settings as current settings?"
                : "ElbeRia cannot transfer files with these security settings!\nDo you want to apply these settings as current settings?";

            this.Dispatcher.Invoke(new Action(() =>
            {

                this.IsEnabled = true;

                // On failure only an OK button is offered, so the answer can never be Yes and the
                // null option is never read below.
                var answer = MessageBox.Show(this, text, string.Empty, success ? MessageBoxButton.YesNo :  MessageBoxButton.OK, success ? MessageBoxImage.Question : MessageBoxImage.Warning);

                if(answer == MessageBoxResult.Yes)
                {
                    // Copies the working values only into the window's properties, like a manual
                    // edit, and not into FBSettings.
                    SendExpect100Continue = option.SendExpect100Continue;
                    HttpsSecurity = option.HttpsSecurity;
                    UseHTTPS = option.UseHTTPS;
                }

            }));
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            // The flag must be set before DialogResult, because setting DialogResult closes the
            // window and Window_Closing then reads the flag.
            SetCloseOnlyOnOk(true);
            DialogResult = true;
        }
    }
}
