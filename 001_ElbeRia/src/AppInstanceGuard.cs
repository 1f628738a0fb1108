using System;
using System.Threading;

internal sealed class AppInstanceGuard
{
    private EventWaitHandle wh;
    private bool isUnique;

    private AppInstanceGuard()
    {
        wh = new EventWaitHandle(false, EventResetMode.ManualReset, "WAIT-HANDLE-TASKBAR-UPLOADER-SINGLETON", out isUnique);            
    }

    private static Lazy<AppInstanceGuard> _instance = new Lazy<AppInstanceGuard>(() => { return new AppInstanceGuard(); });

    public static AppInstanceGuard Instance()
    {
        return _instance.Value;
    }

    public bool IsFirstInstance()
    {
        return isUnique;
    }
}
