/*
 * Payload for EventCenter: an event type that selects the subscriber table, plus optional text
 * that the one-argument constructor leaves null; because it is an AsyncRequestMessage, a handler
 * can supply a reply.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace VoipLiteApp.Services.EventCenter;

public class EventCenterMessage : AsyncRequestMessage<object>
{
    public EventMessageType Type { get; set; }

    public string Message { get; set; }

    public EventCenterMessage(EventMessageType type)
    {
        Type = type;
        Message = null;
    }

    public EventCenterMessage(EventMessageType type, string message)
    {
        Type = type;
        Message = message;
    }
}
