using System;
using System.Threading;

internal sealed class AppInstanceGuard
{
    private EventWaitHandle wh;
    private bool isUnique;

    private AppInstanceGuard()
    {
        // The named handle is shared across processes; isUnique is true only in the process that
        // created it, so every later start sees false.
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

    /// <summary>
    /// A later start calls this to tell the first instance it was started again.
    /// </summary>
    public void SignalFirstInstance()
    {
        wh.Set();
    }

    /// <summary>
    /// The first instance calls this once; onSignal then runs on a background thread each time a
    /// later start signals.
    /// </summary>
    public void WaitForSignals(Action onSignal)
    {
        var thread = new Thread(() =>
        {
            while (wh.WaitOne())
            {
                // Manual-reset stays signaled until reset; without this WaitOne returns at once
                // and onSignal runs in a tight loop.
                wh.Reset();
                onSignal();
            }
        });
        // Background, so this waiting thread never keeps the process alive.
        thread.IsBackground = true;
        thread.Start();
    }
}
