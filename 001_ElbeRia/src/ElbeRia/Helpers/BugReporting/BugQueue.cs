using System;
using System.Collections.Generic;

namespace ElbeRia.Helpers.BugReporting
{
    /// <summary>
    /// Keeps a report of each exception ErrorHandler passes on, oldest first.
    /// </summary>
    class BugQueue
    {
        private static readonly Lazy<BugQueue> __lazy = new Lazy<BugQueue>(() => new BugQueue());

        private readonly Queue<BugReport> reports = new Queue<BugReport>();

        public static BugQueue Instance { get { return __lazy.Value; } }

        public void EnqueueException(Exception ex)
        {
            lock (reports)
                reports.Enqueue(new BugReport { ExceptionType = ex.GetType().FullName, Message = ex.Message });
        }
    }
}
