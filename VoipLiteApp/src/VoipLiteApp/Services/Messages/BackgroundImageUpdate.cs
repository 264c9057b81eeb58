/*
 * Carries a background style and an IsNvidia flag; the style constructor sets Message to an empty
 * string, the string constructor sets only Message, and the parameterless one leaves every value
 * at its default.
 */
using PlanetKitAPI;

namespace VoipLiteApp.Services.Messages;

public class BackgroundImageUpdate : MessageBase
{
    public BackgroundVirtualStyle Type { get; set; }
    public bool IsNvidia { get; set; }

    public BackgroundImageUpdate()
    {

    }

    public BackgroundImageUpdate(string msg)
        : base(msg)
    {

    }

    public BackgroundImageUpdate(BackgroundVirtualStyle msg, bool nvidia)
        : base("")
    {
        Type = msg;
        IsNvidia = nvidia;
    }
}
