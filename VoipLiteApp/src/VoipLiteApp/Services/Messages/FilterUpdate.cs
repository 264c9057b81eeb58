/*
 * Carries a filter style and an IsNvidia flag; the style constructor sets Message to an empty
 * string, and the string constructor sets only Message.
 */
using PlanetKitAPI;

namespace VoipLiteApp.Services.Messages;

public class FilterUpdate : MessageBase
{
    public FilterStyle Type { get; set; }
    public bool IsNvidia { get; set; }
    public FilterUpdate()
    {

    }

    public FilterUpdate(string msg)
        : base(msg)
    {

    }

    public FilterUpdate(FilterStyle msg, bool nvidia)
        : base("")
    {
        Type = msg;
        IsNvidia = nvidia;
    }
}
