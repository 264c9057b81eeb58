/*
 * Describes one capture source: its capturer descriptor, display title, numeric id and capture
 * type.
 */
using PlanetKitAPI;

namespace Voip.Services.VOIP.SShare;

public struct PKCaptureSource
{ 
    public ScreenShareInfo VideoCapturer { get; set; }
    public string CaptureTitle { get; set; }
    public long CaptureId { get; set; }
    public PKCaptureType CaptureType { get; set; }
}
