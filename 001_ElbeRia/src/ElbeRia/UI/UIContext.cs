/*
 * Keeps one shared holder for the WPF UI thread. Init must be called on the thread meant to be the
 * UI thread: it captures a task scheduler for that thread, makes sure a WPF Application exists,
 * and creates a hidden window. ExecuteOnUiThread later uses that window's dispatcher to run
 * delegates.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace ElbeRia.UI
{
    public class UIContext
    {
        /// <summary>
        /// Lazy in its default mode builds the single instance on the first read of Instance, and
        /// only once even if threads race.
        /// </summary>
        static Lazy<UIContext> __lazy = new Lazy<UIContext>(() => new UIContext());
        public static UIContext Instance { get { return __lazy.Value; } }

        Window _resolverWindow;


        private UIContext() 
        {
        }


        public TaskScheduler UIScheduler { get; private set; }
        public Application WpfApplication { get; private set; }

        public void Init()
        {
            // The thread's dispatcher context, so UIScheduler runs its tasks on this thread.
            if (SynchronizationContext.Current == null)
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));

            this.UIScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            // The overload only checks this scheduler for null and stores it again, then makes
            // sure an Application exists.
            Init(this.UIScheduler);

            // This window's dispatcher belongs to the thread calling Init. Show followed by Hide
            // creates the window without leaving it on screen.
            _resolverWindow = new Window();
            _resolverWindow.AllowsTransparency = true;
            _resolverWindow.Background = Brushes.Transparent;
            _resolverWindow.WindowStyle = WindowStyle.None;
            _resolverWindow.ShowActivated = false;
            _resolverWindow.ShowInTaskbar = false;
            _resolverWindow.Show();
            _resolverWindow.Hide();
        }

        public void ExecuteOnUiThread(Delegate method, params object[] parameters)
        {
            // Requires Init first, because _resolverWindow stays null until then. Invoke blocks
            // the caller until the delegate has run.
            _resolverWindow.Dispatcher.Invoke(method, parameters);
        }

        public void Init(TaskScheduler uiScheduler)
        {
            if (uiScheduler == null)
                throw new ArgumentNullException("uiScheduler");

            if ((this.WpfApplication = Application.Current) == null)
            {
                this.WpfApplication = new Application();
                // With explicit shutdown, the Application keeps running after its last window
                // closes, until Shutdown is called.
                this.WpfApplication.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            }

            this.UIScheduler = uiScheduler;
        }
    }
}
