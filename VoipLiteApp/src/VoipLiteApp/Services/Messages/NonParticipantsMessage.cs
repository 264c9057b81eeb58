/*
 * Carries a Show or Hide type, which stays Show (the enum's zero value) until the sender sets it.
 */
namespace VoipLiteApp.Services.Messages;

public sealed class NonParticipantsMessage : MessageBase
{
    public enum MessageType
    {
        Show,
        Hide
    }
    public MessageType Type { get; set; }

    public NonParticipantsMessage()
    {

    }
}
