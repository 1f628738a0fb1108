/*
 * Process-wide logger for the add-in that writes to a file under the logs directory and to the
 * debugger. It is created lazily on the first read of Instance. The static constructor also
 * registers that getter with SingletonContext, so code that resolves the logger there gets the
 * same object.
 */
namespace ElbeRia.OutlookAddin.Helpers
{
    using System;

    using ElbeRia.Common.Helpers;
    using ElbeRia.Common.Logging;

    internal class AddinLogger : LoggerBase
    {
        private const string __logAppName = "ValbeTor Outlook Addin";
        private static Lazy<AddinLogger> __lazyInstance;

        public static AddinLogger Instance { get { return __lazyInstance.Value; } }
        /// <summary>
        /// Lets callers check whether the logger exists without creating it, since reading Value
        /// would create it.
        /// </summary>
        public static bool IsInstanceInitialized { get { return __lazyInstance.IsValueCreated; } }

        static AddinLogger()
        {
            __lazyInstance = new Lazy<AddinLogger>(() => new AddinLogger());
            SingletonContext<AddinLogger>.SetSingletonInstance(() => AddinLogger.Instance);
        }

        private AddinLogger()
            : base(__logAppName, CommonConstants.LogsDirectoryPath, "Addin.log", LogTarget.File | LogTarget.Debugger, "${date}\t| ${level}\t| TID:#${threadid}> ${message}")
        {
        }
    }
}
