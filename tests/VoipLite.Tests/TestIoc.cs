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

        /// <summary>The UI thread's queue, run at once on the calling thread.</summary>
        private sealed class InlineDispatcherQueue : IDispatcherQueue
        {
            public void TryEnqueue(DispatcherQueueHandler callback) => callback();
            public void TryEnqueue(DispatcherQueuePriority priority, DispatcherQueueHandler callback) => callback();
            public void RunOnUIThread(DispatcherQueueHandler callback, DispatcherQueuePriority priority = DispatcherQueuePriority.Normal) => callback();
        }
    }
}
