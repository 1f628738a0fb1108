using System;
using System.ServiceModel;
using Converters;
using ElbeRia.Controls;
using ElbeRia.Core.Upload;
using ElbeRia.Helpers;
using ElbeRia.Integration;
using ElbeRia.Notifications;
using ElbeRia.UI;
using ElbeRia.Windows;

namespace ElbeRia
{
    /// <summary>
    /// Start of the program: one instance, its windows, the upload queue, the connection monitor
    /// and the service the Outlook add-in calls.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Address of the program's Outlook-integration service.
        /// </summary>
        const string OutlookIntegrationAddress = "net.pipe://localhost/ElbeRia/OutlookIntegration";

        [STAThread]
        static void Main()
        {
            if (!AppInstanceGuard.Instance().IsFirstInstance())
            {
                AppInstanceGuard.Instance().SignalFirstInstance();
                return;
            }

            Logger.InitLog();
            UIContext.Instance.Init();

            var notificationsWindow = new NotificationsContainerWindow();
            notificationsWindow.NotificationsSourceVM = NotificationService.Instance;
            notificationsWindow.Show();

            Action showUploadWindow = () => UIContext.Instance.ExecuteOnUiThread(new Action(() => UnclosableWindow.Instance<UploadWindow>().ShowWindow()));
            showUploadWindow();
            // A second start signals this instance to show the upload window again.
            AppInstanceGuard.Instance().WaitForSignals(showUploadWindow);

            Singletons.Instance<UploadQueue>();
            Pinger.Instance.Start();

            // Same timeouts as the add-in's client.
            var binding = new NetNamedPipeBinding
            {
                SendTimeout = TimeSpan.FromMinutes(2),
                ReceiveTimeout = TimeSpan.FromMinutes(2)
            };
            var host = new ServiceHost(typeof(OutlookIntegration));
            host.AddServiceEndpoint(typeof(IOutlookIntegration), binding, OutlookIntegrationAddress);
            host.Open();

            try
            {
                UIContext.Instance.WpfApplication.Run();
            }
            finally
            {
                Pinger.Instance.Stop();
                Singletons.Instance<UploadQueue>().Stop();
                host.Close();
            }
        }
    }
}
