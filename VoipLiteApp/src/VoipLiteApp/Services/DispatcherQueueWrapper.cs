using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.UI.Dispatching;

namespace VoipLiteApp.Services;

/// <summary>
/// Let QueueDispatcher can run on other threads
/// </summary>
public class DispatcherQueueWrapper : IDispatcherQueue
{
    private readonly DispatcherQueue _dispatcherQueue;

    /// <summary>
    /// Constructor
    /// </summary>
    public DispatcherQueueWrapper()
    {
        // The queue belongs to the thread that constructs this wrapper, so it must be built on the
        // UI thread; on a thread without a queue this is null and every call becomes a no-op.
        _dispatcherQueue = DispatcherQueue.GetForCurrentThread();
    }

    public void TryEnqueue(DispatcherQueueHandler callback)
    {
        _dispatcherQueue?.TryEnqueue(callback);
    }
    public void TryEnqueue(DispatcherQueuePriority priority, DispatcherQueueHandler callback)
    {
        _dispatcherQueue?.TryEnqueue(priority, callback);
    }

    /// <summary>
    /// Ensure to run on UI thread
    /// </summary>
    /// <param name="callback">Callback</param>
    /// <param name="priority">Priority</param>
    public void RunOnUIThread(DispatcherQueueHandler callback, DispatcherQueuePriority priority = DispatcherQueuePriority.Normal)
    {
        if (_dispatcherQueue == null)
        {
            return;
        }
        // Running inline when already on the UI thread keeps the callback synchronous and avoids
        // reordering it behind queued work.
        if (_dispatcherQueue.HasThreadAccess)
        {
            callback();
        }
        else
        {
            // Enqueue failures are ignored, so the callback may silently never run.
            TryEnqueue(priority, callback);
        }
    }
}
