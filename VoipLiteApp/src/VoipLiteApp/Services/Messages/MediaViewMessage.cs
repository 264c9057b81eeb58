/*
 * Reports media view events such as start, end, speaking on or off, screen expansion and a switch
 * from audio to video; the enum constructor sets Message to an empty string.
 */
namespace VoipLiteApp.Services.Messages;

public sealed class MediaViewMessage : MessageBase
{
    public enum MessageType
    {
        None,
        Start,
        End,
        SpeakingOn,
        SpeakingOff,
        ExpandScreen,
        AudioToVideo
    }
    public MessageType Type { get; set; }

    public MediaViewMessage()
    {

    }

    public MediaViewMessage(string msg)
        : base(msg)
    {

    }

    public MediaViewMessage(MessageType msg)
        : base("")
    {
        Type = msg;
    }
}
