/*
 * Holds an exception's type name and message in a serializable record.
 */
using System;

namespace ElbeRia.Helpers.BugReporting
{
    [Serializable]
    class BugReport
    {
        public BugReport()
        {
        }

        public string ExceptionType { get; set; }

        public string Message { get; set; }
    }
}
