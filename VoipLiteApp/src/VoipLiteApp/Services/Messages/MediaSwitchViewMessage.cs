/*
 * Asks for a change of media view layout, held in Type as a MediaViewType; the string constructor
 * sets only Message, and the view-type constructor sets Message to an empty string.
 */
using VoipLiteApp.ViewModels;

namespace VoipLiteApp.Services.Messages;

public class MediaSwitchViewMessage : MessageBase
{
    public enum MessageType
    {
        TitleView = 0,
        SpeakerView,
        ListLayout,
        SpeakerLayout,
        MiniLayout,
        FullScreen
    }

    public MediaViewType Type { get; set; }

    public MediaSwitchViewMessage()
    {

    }

    public MediaSwitchViewMessage(string msg)
        : base(msg)
    {

    }

    public MediaSwitchViewMessage(MediaViewType msg)
        : base("")
    {
        Type = msg;
    }
}
