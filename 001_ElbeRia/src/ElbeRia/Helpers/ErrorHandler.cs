using System;
using System.Windows;
using ElbeRia.Helpers.BugReporting;
using System.Diagnostics;

namespace ElbeRia.Helpers
{
    public static class ErrorHandler
    {
        /// <summary>
        /// With a null argument, GetType throws and the catch returns "null". The type name starts
        /// the text, so the first exception always follows a blank line.
        /// </summary>
        public static string GetExceptionMessage(Exception exIncoming)
        {
            try
            {
                string message = exIncoming.GetType() + "";
                Exception ex = exIncoming;
                int exLevel = 0;
                while (ex != null)
                {
                    if (!string.IsNullOrEmpty(message))
                        message += "\n\n";
                    string tabs = "\n";
                    for (int i = 0; i < exLevel; i++)
                        tabs += "\t";
                    // Each exception's own lines are indented by its nesting level.
                    message += (ex.Message + "\n" + ex.StackTrace).Replace("\n", tabs);
                    ex = ex.InnerException;
                    exLevel++;
                }

                return message;
            }
            catch
            {
                return exIncoming == null ? "null" : exIncoming.Message;
            }
        }

        /// <summary>
        /// silent skips the message box. noBugReport skips the bug report queue. The error is always
        /// passed to the log.
        /// </summary>
        public static void WriteError(Exception ex, bool silent = false, bool noBugReport = false)
        {
            string message = GetExceptionMessage(ex);

            if (!silent)
            {
                ShowMessage(message, "Exception: " + ex.GetType());
            }


            try
            {
                Logger.LogError(message);
            }
            catch { }
            if (!noBugReport)
                BugQueue.Instance.EnqueueException(ex);
        }

        /// <summary>
        /// Shows a warning box. Where no WPF can be loaded (no UI), the box is skipped and the error
        /// path goes on.
        /// </summary>
        public static void ShowMessage(string message, string caption = "")
        {
            try
            {
                ShowMessageBox(message, caption);
            }
            catch { }
        }

        static void ShowMessageBox(string message, string caption)
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
