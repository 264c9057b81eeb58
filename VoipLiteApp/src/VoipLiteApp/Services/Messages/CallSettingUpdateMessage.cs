/*
 * Names the device category that changed (camera, mic or speaker) or None; its only constructor
 * leaves the base Message text null.
 */
using VoipLiteApp.Services.Messages;

namespace VoipLiteApp.Services.Messages;

public sealed class CallSettingUpdateMessage : MessageBase
{
    public enum DeviceType
    {
        None,
        Camera,
        Mic,
        Speaker
    }
    public DeviceType Type { get; set; }

    public CallSettingUpdateMessage(DeviceType type)
    {
        Type = type;
    }
}
