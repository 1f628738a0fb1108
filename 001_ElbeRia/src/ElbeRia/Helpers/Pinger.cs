/*
 * Polls a status page on a background thread and raises LostConnection or RestoredConnection when
 * the result changes. The ping thread runs CheckConnection, which keeps the _hasConnection flag.
 * On a loss it starts a second thread that waits 20 s before notifying, and a recovery within that
 * wait aborts the notifier so neither event fires. No polling happens until Start is called, and
 * both events are raised on these background threads.
 */
using System;
using System.Net;
using System.Threading;
using ElbeRia.Models;

namespace ElbeRia.Helpers
{
    class Pinger
    {
        static object objInstanceLock = new object();
        static object objStatusLock = new object();
        /// <summary>
        /// Sleep between checks, so checks run 3000 ms apart plus however long each request takes.
        /// </summary>
        const int CheckIntervalMS = 3000;
        const int __noConnectionMessageDelay = 20000;

        static Pinger __instance;

        Thread pingThread;
        Thread lostConThread;
        public static Pinger Instance
        {
            get
            {
                lock (objInstanceLock)
                    if (__instance == null)
                        __instance = new Pinger();

                return __instance;
            }
            set
            {
                __instance = value;
            }
        }
        bool ShownLostConnection;
        public bool HasConnection
        {
            get
            {
                lock (objStatusLock)
                    return _hasConnection;
            }
            set
            {
                _hasConnection = value;
            }
        }

        bool _hasConnection = true;

        public event Action LostConnection;
        public event Action RestoredConnection;

        private Pinger()
        {
            pingThread = new Thread(PingThreadProc);
            pingThread.Name = "Ping Thread";
        }

        /// <summary>
        /// Starts the thread created in the constructor. A Thread can be started only once, so a
        /// second Start throws.
        /// </summary>
        public void Start()
        {
            pingThread.Start();
        }
        public void Stop()
        {
            pingThread.Abort();
        }

        void PingThreadProc()
        {
            try
            {
                while (true)
                {
                    Thread.BeginCriticalRegion();
                    CheckConnection();
                    Thread.EndCriticalRegion();
                    Thread.Sleep(CheckIntervalMS);

                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                // Any other exception is logged without a message box and ends the polling loop
                // for good.
                ErrorHandler.WriteError(ex, true);
            }
        }

        public void LostConnectionProc()
        {
            // A set flag is consumed here: it is cleared, and this call returns without waiting or
            // raising LostConnection.
            bool wasNotified = ShownLostConnection;
            ShownLostConnection = false;
            if (wasNotified)
                return;
            try
            {
                Thread.Sleep(__noConnectionMessageDelay);
                if (LostConnection != null)
                    LostConnection();

                ShownLostConnection = true;
            }
            catch (ThreadAbortException) { }
        }

        public void CheckConnection()
        {
            try
            {
                bool con = false;
                try
                {
                    var _settings = Singletons.Instance<FBSettings>();
                    string url = string.Format("{0}status.php", _settings.HttpHandler);
                    ServicePointManager.SecurityProtocol = _settings.HttpsSecurityProtocol;

                    using (var client = new WebClientWithTimeout(2000))
                    {
                        // Only a body exactly equal to "OK", compared ordinally, counts as
                        // connected. Any other text or a WebException means no connection, while
                        // other exceptions skip the state update entirely.
                        con = client.DownloadString(url).Equals("OK", StringComparison.Ordinal);
                    }
                }
                catch (WebException)
                {
                }
                if (_hasConnection && !con)
                {
                    _hasConnection = false;

                    if (lostConThread != null && lostConThread.IsAlive)
                        return;

                    lostConThread = new Thread(LostConnectionProc);
                    lostConThread.Name = "Lost connection notify thread";
                    lostConThread.Start();
                }
                else if (!_hasConnection && con)
                {
                    _hasConnection = true;

                    // Example: a check fails at t=0 and the notifier starts sleeping 20000 ms. A
                    // success at t=9 s aborts it, so neither event fires. A success after t=20 s
                    // finds the notifier finished and the flag set, so RestoredConnection is
                    // raised.
                    if (lostConThread != null && lostConThread.IsAlive)
                    {
                        lostConThread.Abort();
                    }
                    else if (this.ShownLostConnection)
                    {
                        ShownLostConnection = false;
                        if (RestoredConnection != null)
                            RestoredConnection();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.WriteError(ex, true, true);
            }
        }
    }
}
