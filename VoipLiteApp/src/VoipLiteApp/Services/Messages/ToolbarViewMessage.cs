/*
 * Toolbar message that names a camera toggle, the result of a camera, mic or speaker toggle, a mic
 * indicator change, or a shortcut launch, with fixed numbers for the enum values.
 */
using VoipLiteApp.Services.Messages;

namespace VoipLiteApp.Services.Messages;

public sealed class ToolbarViewMessage : MessageBase
{
    public enum MessageType
    {
        ToggleCamera = 0,
        ToggleCameraReturn = 1,
        ToggleMicReturn = 2,
        ToggleSpeakerReturn = 3,
        MicActivatedVisibility = 4,
        OnShortcutLaunch = 5
    }

    public MessageType Type { get; set; }
    
    public object ValueMessage { get; set; }

    public ToolbarViewMessage()
    {

    }

    public ToolbarViewMessage(string msg)
        : base(msg)
    {

    }

    public ToolbarViewMessage(MessageType msg)
        : base("")
    {
        Type = msg;
    }
    
    /// <summary>
    /// Stores the payload in ObjectMessage, not ValueMessage, and uses the base parameterless
    /// constructor, so Message stays null here while the enum-only constructor sets it to an empty
    /// string.
    /// </summary>
    public ToolbarViewMessage(MessageType type, object msg)
    {
        Type = type;
        ObjectMessage = msg;
    }
}
