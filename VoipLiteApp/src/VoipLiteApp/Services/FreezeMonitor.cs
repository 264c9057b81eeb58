using VoipLiteUtilities.LogUtil;

#nullable enable

namespace VoipLiteApp.Services;

using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Monitor UI thread freeze.
/// </summary>
public static class FreezeMonitor
{
    /// <summary>
    /// The UI thread sets _testEvent to prove it is still running. _stopEvent ends the monitor loop
    /// and also interrupts every wait inside HandleFreeze.
    /// </summary>
    private static readonly ManualResetEvent _testEvent = new(false);
    private static readonly ManualResetEvent _stopEvent = new(false);

    /// <summary>
    /// Only the most recent task is kept, so calling Start twice leaves the first loop running but
    /// no longer waited on by Stop.
    /// </summary>
    private static Task? _monitorTask;

    /// <summary>
    /// Start monitor. Only one monitor can be run simultaneously.
    /// </summary>
    public static void Start(int interval = 30000, int testPeriod = 5000)
    {
        // Each cycle waits interval ms, then posts a probe to the UI thread. With the defaults
        // that is a 30 s pause followed by a 5 s reply window.
        _monitorTask = Task.Run(() =>
        {
            while (!_stopEvent.WaitOne(interval))
            {
                // The event is reset before the probe is posted, so a set left over from an
                // earlier cycle cannot hide a freeze.
                _testEvent.Reset();
                // Detect UI thread
                (CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<IDispatcherQueue>())?.RunOnUIThread(() =>
                {
                    _testEvent.Set();
                });

                if (!_testEvent.WaitOne(testPeriod))
                {
                    // _dispatcherQueue.RunOnUIThread() did not execute.
                    Logger.Write(LogUtil.LogLevel.ERROR, "!!! Detect UI thread freeze!");

                    // Could be a temporary UI thread freeze, recheck again.
                    if (!HandleFreeze())
                        break;  // exit monitor loop, caller will release resources.
                }
            }
        });
    }

    /// <summary>
    /// Returns false only when stop is signalled, which ends the monitor. The dump is written on a
    /// separate task so the waits below start straight away.
    /// </summary>
    private static bool HandleFreeze()
    {
        bool bFreezeDumpCreated = false;

        _ = Task.Run(() =>
        {
            // Create dump file
            DumpHelper.CreateLocalFreezeDump(Process.GetCurrentProcess());
        });

        // This keeps an additional 25 seconds to examine if it is a UI thread freeze or just a system slow down.
        // If it is a temporary UI thread freeze, we will exit here and continue this monitor.
        switch (WaitHandle.WaitAny(new[] { _stopEvent, _testEvent }, 25000))
        {
            case 0: // Exit.
                return false;
            case 1: // _dispatcherQueue.RunOnUIThread() execute.
                {
                    // Delete local dump file, because it still survives from process-killing
                    DumpHelper.DeleteLocalFreezeDump();

                    Logger.Write(LogUtil.LogLevel.INFO, "!!! UI thread back to normal!");
                    return true;
                }
            case WaitHandle.WaitTimeout:
                bFreezeDumpCreated = true;
                Logger.Write(LogUtil.LogLevel.FATAL, "!!! Detect UI thread stuck!");
                break;
            default:
                return true;
        }

        // If can't receive the Exit signal before 25 second, the UI thread is still frozen; wait until it recovers or exit is signaled.
        switch (WaitHandle.WaitAny(new[] { _stopEvent, _testEvent }))
        {
            case 0: // Exit.
                return false;
            case 1: // _dispatcherQueue.RunOnUIThread() execute.
                {
                    if (bFreezeDumpCreated)
                    {
                        // Delete local dump file, because it still survives from process-killing
                        DumpHelper.DeleteLocalFreezeDump();

                        Logger.Write(LogUtil.LogLevel.INFO, "!!! UI thread back to normal!");
                    }
                }
                break;
        }

        return true;
    }

    /// <summary>
    /// Stop the monitor, if have.
    /// </summary>
    public static void Stop()
    {
        _stopEvent.Set();
        _monitorTask?.Wait();
    }

    /// <summary>
    /// Ends the monitor without waiting for its task, for callers that must not block.
    /// </summary>
    public static void SignalStopEvent()
    {
        _stopEvent.Set();
    }
}
