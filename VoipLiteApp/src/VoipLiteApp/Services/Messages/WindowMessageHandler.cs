/*
 * Messages that ask for a window to be opened, closed, deleted or otherwise handled. A base class
 * carries a WindowMessage action and text, and each sealed subclass stands for one window. Some
 * subclasses add data such as a user number, a screen position or a parent window handle.
 */
namespace VoipLiteApp.Services.Messages;

public class WindowMessageHandler : MessageBase
{
    /// <summary>
    /// No constructor sets Type, so it stays Open (the enum's zero value) until the sender assigns
    /// it.
    /// </summary>
    public WindowMessage Type { get; set; }
    
    public WindowMessageHandler(string msg) : base(msg) { }

    public enum WindowMessage
    {
        Open = 0,
        Close,
        Delete,
        Other,
    }
}

public sealed class BackgroundSettingViewHandler : WindowMessageHandler
{
    public BackgroundSettingViewHandler(string msg) : base(msg)
    {
    }
}

public sealed class SShareSelectViewHandler : WindowMessageHandler
{
    public SShareSelectViewHandler(string msg) : base(msg)
    {
    }
}

public sealed class SetInterpreterViewHandler : WindowMessageHandler
{
    public SetInterpreterViewHandler() : base("")
    {
    }

}

public sealed class InterpreterListViewHandler : WindowMessageHandler
{
    /// <summary>
    /// Starts at -1 until the sender assigns a user number.
    /// </summary>
    public long UserNo { get; set; } = -1;
    public Windows.Graphics.PointInt32 Position { get; set; }
    public InterpreterListViewHandler() : base("")
    {
    }

}

public sealed class VoipMonitorViewHandler : WindowMessageHandler
{
    public VoipMonitorViewHandler() : base("") { }
}

public sealed class InviteViewHandler : WindowMessageHandler
{
    public InviteViewHandler() : base("") { }
    public nint ParentHwnd { get;  set; }
    /// <summary>Whether the invite is opened from the screen-share view.</summary>
    public bool SS { get; set; }
}
