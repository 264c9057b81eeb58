/*
 * Declares an abstraction for posting work to a UI dispatcher queue, with or without an explicit
 * priority.
 */
using Microsoft.UI.Dispatching;

namespace VoipLiteApp.Services
{
    public interface IDispatcherQueue
    {
        void TryEnqueue(DispatcherQueueHandler callback);
        void TryEnqueue(DispatcherQueuePriority priority, DispatcherQueueHandler callback);
        /// <summary>
        /// Priority defaults to Normal when the caller omits it.
        /// </summary>
        void RunOnUIThread(DispatcherQueueHandler callback, DispatcherQueuePriority priority = DispatcherQueuePriority.Normal);
    }
}
