/*
 * Text-only message whose single constructor stores the given string in Message.
 */
using VoipLiteApp.Services.Messages;

namespace VoipLiteApp.Services.Messages;

public class SaveBackgoundSetting : MessageBase
{
    public SaveBackgoundSetting(string msg) : base(msg)
    {
    }
}
