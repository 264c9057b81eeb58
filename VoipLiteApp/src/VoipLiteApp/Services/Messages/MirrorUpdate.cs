/*
 * Carries a mirror flag; the bool constructor sets Message to an empty string.
 */
namespace VoipLiteApp.Services.Messages;

public class MirrorUpdate : MessageBase
{
    public bool IsMirror { get; set; }

    public MirrorUpdate()
    {

    }

    public MirrorUpdate(string msg)
        : base(msg)
    {

    }

    public MirrorUpdate(bool mirror)
        : base("")
    {
        IsMirror = mirror;
    }
}
