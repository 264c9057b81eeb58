/*
 * Carries one call-view event as a MessageType tag plus optional payload properties: a video
 * resolution, a disconnect reason, one user ID or a list of them, an on/off flag and a speaking
 * map. Three constructors cover an empty message, one with text content, and one that sets only
 * the type.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using PlanetKitAPI;

namespace VoipLiteApp.Services.Messages;

/// <summary>
/// Commands and updates for the call view. Only the fields relevant to Type are set.
/// </summary>
public sealed class VoipViewMessage : MessageBase
{
    public enum MessageType
    {
        None,
        StopVideo,
        RequestVideo,
        ToggleCamera,
        ToggleMic,
        ToggleSpeaker,
        RequestSpeakingParticipant,
        ShowMeetingInfo,
        CloseVoipView,
        CloseSinglePreview,
        SwitchToShareHostMediaView,
        SwitchToVoipView,
        Disconnected,
        UpdateInterpreterList,
        InterpreterStateChanged,
        SwitchListeningLanguage,
        InterpreterUseSShare,
        MuteParticipant,
        SendEndMeetingAllParticipant,
        ReceiveEndMeetingAllParticipant,
        SpeakerAutoSwitchChanged,
        OutOfMemory,
        ScreenZoomMaxMin,
        RemoveParticipant,
        AudioLevelUpdate,
        SendVoipReaction,
        ReceiveVoipReaction,
        ShowRecordMeetingPopup,
        UnknownError,
    }

    /// <summary>
    /// Defaults to None, the enum's zero value, when the parameterless or string constructor is
    /// used.
    /// </summary>
    public MessageType Type { get; set; }
    
    public EVideoResolution VideoResolution { get; set; }
    
    public EDisconnectReason DisconnectCode { get; set; }

    public string UserId { get; set; }
    
    /// <summary>
    /// Not initialized here, so it stays null until a sender assigns a list.
    /// </summary>
    public List<string> UserIdList { get; set; }

    public bool IsOn { get; set; }
    
    /// <summary>
    /// Speaking participants keyed by user ID, each with a numeric value.
    /// </summary>
    public ConcurrentDictionary<string, uint> SpeakingList { get; set; }

    public VoipViewMessage()
    {

    }

    public VoipViewMessage(string msg)
        : base(msg)
    {

    }

    /// <summary>
    /// Passes an empty string as the base content, so only the type identifies the message.
    /// </summary>
    public VoipViewMessage(MessageType msg)
        : base("")
    {
        Type = msg;
    }
}
