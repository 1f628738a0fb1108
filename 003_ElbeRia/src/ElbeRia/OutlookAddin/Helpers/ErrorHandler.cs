/*
 * Writes each reported exception to the trace output and, when requested, passes a formatted
 * record to every subscriber of a static event. Subscribers are added and removed with a lock-free
 * compare-and-swap loop, and any failure while reporting is swallowed so that HandleException
 * itself does not throw.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace ElbeRia.OutlookAddin.Helpers
{
    internal class ErrorHandler
    {
        public delegate void LogExceptionDelegate(string logRecord, bool isUnhandled);

        private static LogExceptionDelegate _logExceptionRecord;

        public static event LogExceptionDelegate LogExceptionRecord
        {
            add
            {
                LogExceptionDelegate expectedHandler;

                LogExceptionDelegate currentHandler = _logExceptionRecord;
                // Delegate.Combine builds a new delegate, and the swap succeeds only if no other
                // thread replaced the field since it was read; otherwise the loop retries from the
                // newer value.
                do
                {
                    expectedHandler = currentHandler;
                    LogExceptionDelegate newHandler = (LogExceptionDelegate)Delegate.Combine(expectedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref _logExceptionRecord, newHandler, expectedHandler);
                } while (currentHandler != expectedHandler);
            }
            remove
            {
                LogExceptionDelegate expectedHandler;
                LogExceptionDelegate currentHandler = _logExceptionRecord;
                // The same retry loop as add, using Delegate.Remove.
                do
                {
                    expectedHandler = currentHandler;
                    LogExceptionDelegate newHandler = (LogExceptionDelegate)Delegate.Remove(expectedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref _logExceptionRecord, newHandler, expectedHandler);
                } while (currentHandler != expectedHandler);
            }
        }

        public static void HandleException(Exception ex, bool logException = true, bool isUnhandled = false)
        {
            try
            {
                if (ex == null)
                    return;

                string exceptionText = ex.ToString();
                Trace.TraceError(exceptionText);
                // When logException is false, the exception only reaches the trace output.
                if (logException && _logExceptionRecord != null)
                {
                    // For example: "Got exception of type System.InvalidOperationException: "
                    // followed by the full ToString text.
                    string msg = string.Format("Got exception of type {0}: {1}", ex.GetType(), exceptionText);
                    _logExceptionRecord(msg, isUnhandled);
                }
            }
            catch
            {
            }
        }
    }
}
