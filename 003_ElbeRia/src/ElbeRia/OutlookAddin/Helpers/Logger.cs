/*
 * Collects log lines from any thread into a concurrent queue and writes them to a per-user file
 * from one background thread. Log builds a LogRecord, stamped with the time and the calling
 * thread, and enqueues it. It returns false once the logger is disposed or when the text is blank.
 * The worker thread is started by the private constructor through the lazy singleton, and it polls
 * the queue while a manual-reset event stays signalled. Dispose resets that event, waits for the
 * worker to drain the remaining records and close the file, then marks the logger disposed.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Security.AccessControl;
using System.Text;
using System.Threading;

namespace ElbeRia.OutlookAddin.Helpers
{
    /// <summary>
    /// Writes the log in background thread
    /// </summary>
    internal class Logger : IDisposable
    {
        private const string __appDataFolderName = "ElbeRia";
        private const string __addinLogFileName = "Addin.log";

        /// <summary>
        /// Computed once, when the type is initialized; every instance writes to this same file.
        /// </summary>
        private static readonly string __logPath = GetLogPath();

        // Lazy<T> is the canonical and thread-safe way to implement the Singleton pattern:
        private static Lazy<Logger> __lazy = new Lazy<Logger>(() => new Logger());
        public static Logger Instance { get { return __lazy.Value; } }
        private static string GetLogPath()
        {
            string localAppData = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // Gives <LocalApplicationData>\ElbeRia\Logs\Addin.log.
            return Path.Combine(localAppData, __appDataFolderName, @"Logs", __addinLogFileName);
        }

        private Logger()
        {
            _pendingRecords = new ConcurrentQueue<LogRecord>();
            // This call works before the worker exists because the queue is already created; the
            // record waits in the queue until the worker opens the file.
            this.Log("Log session opened");
            // Created signalled; the worker keeps polling only while the event stays signalled.
            _workerActive = new EventWaitHandle(true, EventResetMode.ManualReset);
            _workerThread = new Thread(WorkerProc);
            _workerThread.Name = "Logger worker thread";
            _workerThread.Start();
        }

        public void KillSingleton()
        {
            Dispose();
        }

        public bool IsDisposed { get; private set; }

        #region ____________________________ WORKING THREAD ________________________________________

        private readonly Thread _workerThread;
        private readonly EventWaitHandle _workerActive;
        private readonly ConcurrentQueue<LogRecord> _pendingRecords;
        private FileStream _logFileStream;

        ~Logger()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (IsDisposed)
                return;

            if (disposing)
            {
                // Unsignalling the event ends the worker's polling loop. Join then blocks until
                // the queued records are written and the stream is closed, so the event is
                // disposed only after the worker has stopped reading it.
                _workerActive.Reset();
                _workerThread.Join();
                _workerActive.Dispose();
            }

            IsDisposed = true;
        }

        private void WorkerProc()
        {
            try
            {
                string logDir = Path.GetDirectoryName(__logPath);
                if (!Directory.Exists(logDir))
                {
                    Directory.CreateDirectory(logDir);
                }

                // Append keeps the lines of earlier sessions, and FileShare.Read lets other
                // processes read the log while it is open. WriteThrough, together with the Flush
                // after each record, pushes every line to disk as it is written.
                using (_logFileStream = new FileStream(__logPath, FileMode.Append, FileSystemRights.Write, FileShare.Read, 1024, FileOptions.WriteThrough))
                {
                    LogRecord record = null;

                    // WaitOne(0) tests the event without blocking.
                    while ((_workerActive != null) && _workerActive.WaitOne(0))
                    {
                        if (_pendingRecords.TryDequeue(out record) && record != null)
                        {
                            WriteLogRecord(record, _logFileStream);
                        }
                        else
                        {
                            // When the queue is empty the worker sleeps 10 ms before checking
                            // again, so a new record can wait up to about that long before it is
                            // written.
                            Thread.Sleep(10);
                        }
                    }

                    // in case the log strings were posted before the close call:
                    while (_pendingRecords.TryDequeue(out record) && record != null)
                    {
                        WriteLogRecord(record, _logFileStream);
                    }
                }//using
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleException(ex, false, false);
                // Nothing more can be written, so Log refuses further records.
                IsDisposed = true;
            }
        }

        private void WriteLogRecord(LogRecord record, Stream outputStream)
        {
            if (record == null)
                throw new ArgumentNullException("record");
            if (outputStream == null)
                throw new ArgumentNullException("outputStream");

            // Produces one line per record, e.g. "<time> [Main thread]: Log session opened", with
            // the time in the current culture's default format. A thread with no name leaves the
            // brackets empty.
            string resultText = String.Format("{0} [{1}]: {2}\n", record.RecordTime, record.ThreadName, record.RecordText);
            byte[] toWrite = Encoding.UTF8.GetBytes(resultText);
            outputStream.Write(toWrite, 0, toWrite.Length);
            outputStream.Flush();
        }
        #endregion ____________________________ WORKING THREAD _____________________________________

        public bool Log(string recordTextFormat, params object[] parameters)
        {
            // The formatted text then goes through the same blank-text check as plain text.
            string text = String.Format(recordTextFormat, parameters);
            return Log(text);
        }

        public bool Log(string recordText)
        {
            if (IsDisposed)
                return false;

            try
            {
                // LogRecord throws ArgumentException for null, empty or whitespace text, which the
                // catch turns into a false return.
                LogRecord record = new LogRecord(recordText);
                _pendingRecords.Enqueue(record);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        private class LogRecord
        {
            public DateTime RecordTime { get; private set; }
            public string ThreadName { get; private set; }
            public string RecordText { get; private set; }

            public LogRecord(string recordText)
            {
                if (String.IsNullOrWhiteSpace(recordText))
                    throw new ArgumentException("recordText argument cannot be null, empty or whitespace", "recordText");

                RecordText = recordText;

                // Local time is taken on the caller's thread when the record is enqueued, not when
                // the worker writes it.
                RecordTime = DateTime.Now;

                bool isMainThread = UIContext.Instance.IsMainThread(Thread.CurrentThread);
                // Threads that UIContext reports as the main thread are labelled "Main thread";
                // any other thread is labelled with its own Name.
                ThreadName = isMainThread ? "Main thread" : Thread.CurrentThread.Name;
            }
        } //class LogRecord

    }//class Logger
}
