/*
 * Describes a VoIP event with optional user and peer ids, error text, extra text and a start-fail
 * reason; each constructor fills only its own subset of these.
 */
using PlanetKitAPI;

namespace VoipLiteApp.Services.Messages;

public sealed class VoipEventMessage : MessageBase
{
    public VoipEventType EventType { get; set; }
    public string UserId { get; set; }
    public string PeerId { get; set; }
    public string Error { get; set; }
    public string MessageEx { get; set; }
    public EStartFailReason Reason { get; set; }

    public VoipEventMessage()
    {
        
    }

    public VoipEventMessage(VoipEventType eventType) : base("")
    {
        EventType = eventType;
    }

    /// <summary>
    /// Skips the base string constructor, so Message stays null here while the other typed
    /// constructors set it to an empty string; error defaults to an empty string.
    /// </summary>
    public VoipEventMessage(VoipEventType eventType, string peerId, string error = "")
    {
        EventType = eventType;
        PeerId = peerId;
        Error = error;
    }

    public VoipEventMessage(VoipEventType eventType, EStartFailReason reason) : base("")
    {
        EventType = eventType;
        Reason = reason;
    }
}
