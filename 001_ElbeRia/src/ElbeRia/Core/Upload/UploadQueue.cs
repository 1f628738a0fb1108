using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using ElbeRia.Helpers;
using ElbeRia.Helpers.Collections;

namespace ElbeRia.Core.Upload
{
    /// <summary>
    /// The shares waiting or done, persisted by Singletons. One background worker hands the
    /// unfinished items, oldest first, to UploadProcessor.
    /// </summary>
    public class UploadQueue : NotifyObject, ISingletonEventsHandler
    {
        private readonly object sync = new object();
        private Thread worker;

        public UploadQueue()
        {
            Items = new ObservableCollectionEx<UploadItem>();
        }

        public ObservableCollectionEx<UploadItem> Items { get; private set; }

        public void AddItem(UploadItem item)
        {
            lock (sync)
                Items.Add(item);
            Singletons.SaveSingleton<UploadQueue>();
            Resume();
        }

        /// <summary>
        /// Starts the worker unless one runs.
        /// </summary>
        public void Resume()
        {
            lock (sync)
            {
                if (worker != null)
                    return;
                worker = new Thread(WorkerProc) { IsBackground = true, Name = "Upload queue" };
                worker.Start();
            }
        }

        /// <summary>
        /// Aborts the worker; the item it held keeps its status and is taken up again by Resume.
        /// </summary>
        public void Stop()
        {
            Thread running;
            lock (sync)
            {
                running = worker;
                worker = null;
            }
            if (running != null && running != Thread.CurrentThread)
            {
                running.Abort();
                running.Join();
            }
        }

        public void SingletonLoaded()
        {
            Resume();
        }

        private void WorkerProc()
        {
            while (true)
            {
                UploadItem item;
                lock (sync)
                {
                    if (worker != Thread.CurrentThread)
                        return;
                    item = Items.FirstOrDefault(x => x.Status == ItemUploadStatus.Queued ||
                                                     x.Status == ItemUploadStatus.Zipping ||
                                                     x.Status == ItemUploadStatus.Uploading);
                    if (item == null)
                    {
                        worker = null;
                        return;
                    }
                }
                try
                {
                    UploadProcessor.GetInstance().ReceiveUploadItem(item);
                }
                catch (ThreadAbortException)
                {
                    // UploadProcessor zips only Queued items: one stopped while zipping is zipped
                    // again on resume (a finished zip is reused).
                    if (item.Status == ItemUploadStatus.Zipping)
                        item.Status = ItemUploadStatus.Queued;
                    throw;
                }
                catch (Exception)
                {
                    // UploadProcessor has marked the item Error already.
                }
            }
        }
    }
}
