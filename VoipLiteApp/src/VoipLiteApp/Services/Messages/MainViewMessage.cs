/*
 * Request message for the main view whose reply is a bool. ActionType says what to do, and each
 * constructor fills only the fields that action needs: a peer id with a call parameter, info text,
 * a start-fail code, or a disconnect code. Fields a constructor skips keep their defaults, which
 * are null, 0 or the enum's zero value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using PlanetKitAPI;
using VoipLiteUtilities.Models;

namespace VoipLiteApp.Services.Messages;

internal class MainViewMessage : AsyncRequestMessage<bool>
{
    public MainViewActionType ActionType { get; set; }
    public string PeerId { get; set; }
    public long ChannelNo { get; set; }
    public string CcParam { get; set; }
    public string Info { get; set; }
    public EStartFailReason PlanetFailedReasonCode { get; set; }
    public EDisconnectReason PlanetDisconnectCode { get; set; }
    public VoipInfo.CallTypes CallType { get; set; }

    public MainViewMessage(MainViewActionType action)
    {
        ActionType = action;
    }
    public MainViewMessage(MainViewActionType action, VoipInfo.CallTypes _type)
    {
        ActionType = action;
        CallType = _type;
    }

    public MainViewMessage(MainViewActionType action, string peerId, string ccParam)
    {
        ActionType = action;
        PeerId = peerId;
        CcParam = ccParam;
    }
    public MainViewMessage(MainViewActionType action, string info)
    {
        ActionType = action;
        Info = info;
    }
    /// <summary>
    /// The readable reason text goes into Info, the same property the info-only constructor fills.
    /// </summary>
    public MainViewMessage(MainViewActionType action, EStartFailReason failReason, string failReasonText)
    {
        ActionType = action;
        PlanetFailedReasonCode = failReason;
        Info = failReasonText;
    }
    public MainViewMessage(MainViewActionType action, EDisconnectReason disconnectReason, string disconnectReasonText)
    {
        ActionType = action;
        PlanetDisconnectCode = disconnectReason;
        Info = disconnectReasonText;
    }
    /// <summary>
    /// Unlike the overload above, this one leaves Info null.
    /// </summary>
    public MainViewMessage(MainViewActionType action, EDisconnectReason disconnectReason)
    {
        ActionType = action;
        PlanetDisconnectCode = disconnectReason;
    }
}
