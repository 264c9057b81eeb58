/*
 * Defines the kinds of capture source and the share mode, where None is the default mode.
 */
namespace Voip.Services.VOIP.SShare
{
    public enum PKCaptureType
    {
        Window = 0,
        Screen = 1,
    }

    public enum PKShareMode
    {
        None = 0,
        ScreenSharing,
        WhiteBoardSharing,
    }
}
