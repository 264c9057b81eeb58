using Microsoft.UI.Dispatching;
using VoipLiteApp.Services;

namespace VoipLite.Tests
{
    /// <summary>Configures Ioc.Default once per test run through the program's own registration.</summary>
    public static class TestIoc
    {
        private static readonly Lazy<bool> _configured = new(() =>
        {
            IocRegistration.Configure(new InlineDispatcherQueue());
            return true;
        });

        public static void Ensure() => _ = _configured.Value;

        /// <summary>
        /// The UI thread's queue, run at once on the calling thread; one callback at a time, as on
        /// the one UI thread.
        /// </summary>
        private sealed class InlineDispatcherQueue : IDispatcherQueue
        {
            private readonly object _uiThread = new();

            public void TryEnqueue(DispatcherQueueHandler callback) => RunOnUIThread(callback);
            public void TryEnqueue(DispatcherQueuePriority priority, DispatcherQueueHandler callback) => RunOnUIThread(callback);
            public void RunOnUIThread(DispatcherQueueHandler callback, DispatcherQueuePriority priority = DispatcherQueuePriority.Normal)
            {
                lock (_uiThread)
                    callback();
            }
        }
    }
}
