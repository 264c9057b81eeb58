/*
 * Defines service lifetime options named after the usual singleton and transient patterns, with
 * None as the default.
 */
namespace VoipLiteApp.Services
{
    public enum InstanceMode
    {
        None = 0,
        Singleton = 1,
        Transient = 2,
    }
}
