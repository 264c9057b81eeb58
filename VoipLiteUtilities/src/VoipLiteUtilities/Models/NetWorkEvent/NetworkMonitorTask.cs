/*
 * Runs network monitoring for one IConnectionMonitor on a dedicated background thread.
 * Construction immediately subscribes to network-list events, compares a wininet check against the
 * network-list view once, and starts the worker. The worker executes queued actions in order until
 * StopTask cancels the token. CheckNetworkStatus queues a re-check onto that worker, and the
 * worker unsubscribes from events as it exits.
 */
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading;
using VoipLiteUtilities.LogUtil;

namespace VoipLiteUtilities.Models.NetWorkEvent;

public class NetworkMonitorTask
{
    private readonly IConnectionMonitor _connectionMonitor;

    private readonly CancellationTokenSource _tokenSource;
    private readonly BlockingCollection<Action> _queueAction;

    private AppNetworkListManagerEvent _networkListManagerEvent;

    private readonly Thread _networkThread;

    [DllImport("wininet.dll")]
    private static extern bool InternetGetConnectedState(out int lpdwFlags, int dwReserved);

    public NetworkMonitorTask(IConnectionMonitor monitor)
    {
        _connectionMonitor = monitor;
        _tokenSource = new CancellationTokenSource();
        _queueAction = new BlockingCollection<Action>();
        // A background thread, so a loop that is still running does not keep the process alive.
        _networkThread = new Thread(o => { NetworkProcess(o); }) { IsBackground = true };

        Run();
    }

    public void StopTask()
    {
        _tokenSource?.Cancel();

        if (_networkThread.IsAlive)
        {
            // Waits at most one second for the worker to unsubscribe and exit.
            _networkThread.Join(1000);
        }
    }

    private void NetworkProcess(object o)
    {
        if (o is CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // Blocks until an action arrives. Cancellation makes Take throw
                    // OperationCanceledException, which is logged below before the loop condition
                    // ends the loop.
                    var action = _queueAction.Take(token);
                    action?.Invoke();
                }
                catch (Exception e)
                {
                    Logger.Write(LogLevel.DEBUG, $"Exception: NetworkMonitorTask; Content: {e.Message}");
                }
            }

            _networkListManagerEvent?.UnsubscribeListenNlmEvent();
            Logger.Write(LogLevel.DEBUG, "Network Monitor quit");
        }
    }

    private void Run()
    {
        if (_connectionMonitor == null)
        {
            Logger.Write(LogLevel.ERROR, "_connectionMonitor null !!!");
            // Without a monitor nothing is subscribed and the worker never starts, so queued
            // actions are never run.
            return;
        }

        _networkListManagerEvent = new AppNetworkListManagerEvent(_connectionMonitor);

        // Subscribing before the initial check lets a change that happens during the check still
        // arrive as an event.
        _networkListManagerEvent.SubscribeListenNlmEvent();

        bool network = GetNetworkStatus();

        // Example: wininet reports false while the network list shows connectivity, so the monitor
        // receives NetworkWorking.
        _networkListManagerEvent.CheckNetworkStatus(network);

        _networkThread.Start(_tokenSource.Token);
    }

    public void CheckNetworkStatus()
    {
        _queueAction?.Add(() =>
        {
            _networkListManagerEvent?.CheckNetworkStatus();
        }
        );
    }

    public static bool GetNetworkStatus()
    {
        var status = false;
        try
        {
            int description;
            status = InternetGetConnectedState(out description, 0);
        }
        catch (Exception ex)
        {
            Logger.Write(LogLevel.ERROR, $"GetNetworkStatus failed: { ex.Message }!!!!");
        }

        return status;
    }
}
