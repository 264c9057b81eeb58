/*
 * Bridges Windows network-list COM notifications to an IConnectionMonitor. The constructor creates
 * the COM manager, and SubscribeListenNlmEvent registers this object on the manager's event
 * connection point and keeps the returned cookie. COM then calls ConnectivityChanged, which
 * reports working or error to the monitor. CheckNetworkStatus polls the manager on demand and
 * notifies the monitor only when the poll disagrees with a status the caller supplies.
 * UnsubscribeListenNlmEvent, which also runs from the finalizer, drops the registration using the
 * stored cookie.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using NETWORKLIST;
using VoipLiteUtilities.LogUtil;

namespace VoipLiteUtilities.Models.NetWorkEvent;

public class AppNetworkListManagerEvent : INetworkListManagerEvents
{
    /// <summary>
    /// Registration token returned by Advise; Unadvise needs this same value to remove this sink.
    /// </summary>
    private int _cookie;
    private IConnectionPoint _connectionPoint;

    private readonly INetworkListManager _networkListManger;
    private IConnectionMonitor _connectionMonitor;

    public AppNetworkListManagerEvent(IConnectionMonitor monitor)
    {
        _connectionMonitor = monitor;
        // Creates the COM object from the fixed class id; the same object later serves as the
        // connection point container when subscribing.
        _networkListManger = (INetworkListManager)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("DCB00C01-570F-4A9B-8D69-199FDBA5723B")));
    }

    ~AppNetworkListManagerEvent()
    {
        UnsubscribeListenNlmEvent();
    }

    public void SetMonitor(IConnectionMonitor monitor)
    {
        _connectionMonitor = monitor;
    }

    public void ConnectivityChanged(NLM_CONNECTIVITY newConnectivity)
    {
        // Only an IPv4 or IPv6 internet flag counts as working, so connectivity limited to the
        // local network reports NetworkError.
        if ((newConnectivity & NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV4_INTERNET) != 0 ||
            (newConnectivity & NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV6_INTERNET) != 0)
        {
            Logger.Write(LogLevel.INFO, "Internet connection exists.");
            _connectionMonitor?.NetworkWorking();
        }
        else
        {
            Logger.Write(LogLevel.WARN, "No internet connection.");
            _connectionMonitor?.NetworkError();
        }
    }

    public bool GetCurrentNetworkStatusEx()
    {
        var status = true;
        try
        {
            if (_networkListManger != null)
            {
                // Any nonzero connectivity flags count as online, which is looser than
                // ConnectivityChanged, where an internet flag is required.
                status = _networkListManger.GetConnectivity() != 0;
            }
            else
            {
                status = false;
            }
        }
        catch (COMException comEx)
        {
            Logger.Write(LogLevel.WARN, "GetCurrentNetworkStatusEx ComException!!!!: " + comEx.Message);
            // A failing query is reported as online rather than offline.
            status = true;
        }
        catch (Exception ex)
        {
            Logger.Write(LogLevel.WARN, "GetCurrentNetworkStatusEx Exception!!!!: " + ex.Message);
            status = true;
        }

        return status;
    }

    public void CheckNetworkStatus(bool isNetworkWorking = false)
    {
        var onlineNetworkStatus = GetCurrentNetworkStatusEx();

        // Notifies only when the two values disagree. With the default false, only an online poll
        // notifies (NetworkWorking); an offline poll matches and is ignored.
        if (isNetworkWorking != onlineNetworkStatus)
        {
            Logger.Write(LogLevel.DEBUG, "Network exception : network status is not ok but maybe it's online, reset it");

            if (onlineNetworkStatus)
            {
                _connectionMonitor?.NetworkWorking();
            }
            else
            {
                _connectionMonitor?.NetworkError();
            }
        }
    }

    public void SubscribeListenNlmEvent()
    {
        try
        {
            Logger.Write(LogLevel.DEBUG, "Subscribing the INetworkListManagerEvents");

            var nlmInst = (IConnectionPointContainer)_networkListManger;
            Guid _iidNetworkListManagerEvents = typeof(INetworkListManagerEvents).GUID;
            nlmInst.FindConnectionPoint(ref _iidNetworkListManagerEvents, out _connectionPoint);

            if (_connectionPoint != null)
            {
                // Registers this object as the event sink; from here COM calls
                // ConnectivityChanged.
                _connectionPoint.Advise(this, out _cookie);
            }
            else
            {
                Logger.Write(LogLevel.WARN, "_connectionPoint Null !!!!");
            }
        }
        catch (COMException comEx)
        {
            Logger.Write(LogLevel.WARN, "SubscribeListenNlmEvent ComException!!!!: " + comEx.Message);
        }
        catch (Exception ex)
        {
            Logger.Write(LogLevel.WARN, "SubscribeListenNlmEvent Exception!!!!: " + ex.Message);
        }
    }


    public void UnsubscribeListenNlmEvent()
    {
        try
        {
            Logger.Write(LogLevel.INFO, "Unsubscribing the INetworkListManagerEvents");

            if (_connectionPoint != null)
            {
                // Uses the cookie from the last Advise. Any failure is logged rather than thrown,
                // which matters because this also runs from the finalizer.
                _connectionPoint.Unadvise(_cookie);
            }
            else
            {
                Logger.Write(LogLevel.WARN, "_connectionPoint Null !!!!");
            }
        }
        catch
        {
            Logger.Write(LogLevel.ERROR, "Exception while unsubscribing");
        }
    }
}
