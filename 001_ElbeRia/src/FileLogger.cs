/*
 * Provides the application's single, lazily created file logger. The static constructor registers
 * factories for FileLogger and IBugQueue with SingletonContext before first use. IsInstanceCreated
 * reports whether the logger exists without forcing its creation.
 */
using System;

using ElbeRia.Common.Logging;
using ElbeRia.Common.Helpers;
using ElbeRia.Common.Helpers.BugReporting;
using ElbeRia.Helpers.BugReporting;

internal sealed class FileLogger : LoggerBase
{
    #region Singleton

    static FileLogger()
    {
        SingletonContext<FileLogger>.SetSingletonInstance(() => { return Instance(); });
        SingletonContext<IBugQueue>.SetSingletonInstance(() => { return BugQueue.Instance; });
    }

    /// <summary>
    /// Log files go under CommonConstants.LogsDirectoryPath, and LogTarget.Both selects both output
    /// targets.
    /// </summary>
    private FileLogger(): base(StringResolver.GetString(-71981226), CommonConstants.LogsDirectoryPath, StringResolver.GetString(-71981260), LogTarget.Both, "TaskBarApplication") 
    { }

    private static Lazy<FileLogger> instance = new Lazy<FileLogger>(() => { return new FileLogger(); });
    public static FileLogger Instance()
    {
        return instance.Value;
    }

    public static bool IsInstanceCreated()
    {
        return instance.IsValueCreated;
    }

    #endregion
}
