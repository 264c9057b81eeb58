/*
 * Tracks whether the network is up and announces each change once. StartNetworkEvent creates a
 * NetworkMonitorTask, passing this monitor to it, and seeds the status from
 * NetworkMonitorTask.GetNetworkStatus. NetworkWorking and NetworkError send a main-view message
 * and log only when the stored status actually flips. StopNetworkEvent, which the finalizer also
 * runs, stops the task and drops it.
 */
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models.NetWorkEvent;

namespace VoipLiteApp.Models;

public class VoipLiteMonitor : IConnectionMonitor
{
    private         NetworkMonitorTask? _networkMonitorTask;
    private         bool                _isLastNetworkStatus;

    public VoipLiteMonitor()
    {
    }

    ~VoipLiteMonitor()
    {
        StopNetworkEvent();
    }

    public void StartNetworkEvent()
    {
        _networkMonitorTask = new NetworkMonitorTask(this);
        _isLastNetworkStatus = NetworkMonitorTask.GetNetworkStatus();
    }

    public void StopNetworkEvent()
    {
        _networkMonitorTask?.StopTask();
        _networkMonitorTask = null;
    }

    /// <summary>
    /// Asks the task to recheck only while the last known status is down. Before StartNetworkEvent
    /// or after StopNetworkEvent the task is null, so nothing happens.
    /// </summary>
    public void CheckNetworkEvent()
    {
        if (_isLastNetworkStatus) return;
        _networkMonitorTask?.CheckNetworkStatus();
    }

    public void NetworkWorking()
    {
        if (_isLastNetworkStatus) return;
        {
            _isLastNetworkStatus = true;

            MessageManager.Send(new MainViewMessage(MainViewActionType.ReceiveNetworkWorking));
            Logger.Write(LogLevel.INFO, "VoipLiteMonitor: Network resume", NeLo2API.ENeloErrorCode.ErrCode_None);
        }
    }

    public void NetworkError()
    {
        if (!_isLastNetworkStatus) return;
        {
            _isLastNetworkStatus = false;

            MessageManager.Send(new MainViewMessage(MainViewActionType.ReceiveNetworkError));
            Logger.Write(LogLevel.INFO, "VoipLiteMonitor: Network is broken", NeLo2API.ENeloErrorCode.ErrCode_None);
        }
    }

    public bool GetNetworkStatus()
    {
        return _isLastNetworkStatus;
    }
}
