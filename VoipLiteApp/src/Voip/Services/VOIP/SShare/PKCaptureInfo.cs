/*
 * Holds a screen and a window capture descriptor, plus which capture type applies.
 */
using PlanetKitAPI;

namespace Voip.Services.VOIP.SShare;
public struct PKCaptureInfo
{
    public ScreenShareInfo ScreenInfo { get; set; }
    public ScreenShareInfo WindowInfo { get; set; }

    public PKCaptureType CaptureType { get; set; }
}
