/*
 * Toolbar message that names camera, mic or speaker being turned off, or None; the enum
 * constructor sets Message to an empty string, and the string constructor sets only Message.
 */
using VoipLiteApp.Services.Messages;

namespace VoipLiteApp.Services.Messages;

public sealed class PreviewToolbarMessage : MessageBase
{
    public enum MessageType
    {
        None,
        CameraOff,
        MicroOff,
        SpeakerOff
    }

    public MessageType Type { get; set; }

    public PreviewToolbarMessage()
    {

    }

    public PreviewToolbarMessage(string msg)
        : base(msg)
    {

    }

    public PreviewToolbarMessage(MessageType msg)
        : base("")
    {
        Type = msg;
    }
}
