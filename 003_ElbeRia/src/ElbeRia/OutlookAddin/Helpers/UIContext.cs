/*
 * Holds the thread used for WPF work and lets other code reach it. The parameterless Init must run
 * on that thread first. It installs a dispatcher synchronization context if none exists, captures
 * a TaskScheduler from it, ensures a WPF Application exists, and creates a hidden window.
 * ExecuteOnUiThread and IsMainThread use that window's Dispatcher. Before Init, _resolverWindow is
 * null, so those two methods throw.
 */
namespace ElbeRia.OutlookAddin.Helpers
{
    using System;
    using System.Windows;
    using System.Windows.Threading;
    using System.Threading;
    using System.Threading.Tasks;

    using System.Windows.Media;

    internal class UIContext
    {
        private Window _resolverWindow;
        private static Lazy<UIContext> __lazy = new Lazy<UIContext>(() => new UIContext());

        #region API
        public static UIContext Instance { get { return __lazy.Value; } }

        public TaskScheduler UIScheduler { get; private set; }

        public System.Windows.Application WpfApplication { get; private set; }

        private UIContext()
        {
        }

        public void Init()
        {
            // FromCurrentSynchronizationContext throws when Current is null, so this thread's
            // dispatcher context is installed first; UIScheduler then runs its tasks on this thread.
            if (System.Threading.SynchronizationContext.Current == null) SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));
            UIScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            this.Init(this.UIScheduler);

            // A transparent, borderless, non-activated window kept out of the taskbar, so showing
            // it briefly is not visible to the user.
            _resolverWindow = new Window
            {
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                WindowStyle = WindowStyle.None,
                ShowActivated = false,
                ShowInTaskbar = false
            };

            this._resolverWindow.Show();
            this._resolverWindow.Hide();
        }

        public void ExecuteOnUiThread(Delegate method, params object[] parameters)
        {
            // Dispatcher.Invoke is synchronous, so the caller blocks until the method has run on
            // the UI thread. When the caller is already on that thread, the method runs directly.
            _resolverWindow.Dispatcher.Invoke(method, parameters);
        }

        public bool IsMainThread(Thread thread)
        {
            return _resolverWindow.Dispatcher.Thread == thread;
        }

        /// <summary>
        /// The parameterless Init passes its captured scheduler here. Reusing Application.Current
        /// avoids creating a second Application in the AppDomain, which WPF rejects.
        /// </summary>
        public void Init(TaskScheduler uiScheduler)
        {
            if (uiScheduler == null) throw new ArgumentNullException("uiScheduler");
            WpfApplication = System.Windows.Application.Current ?? new System.Windows.Application();

            // keeps the application running when its windows are closed
            WpfApplication.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            this.UIScheduler = uiScheduler;
        }
        #endregion
    }
}
