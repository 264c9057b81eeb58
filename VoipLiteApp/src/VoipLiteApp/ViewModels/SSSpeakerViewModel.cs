/*
 * Replaces the frame handling of the speaker view model and is registered with the IoC container
 * as transient. Every frame passed to HandleOnVideoEvent is written to the SpeakerView tile and
 * none to ListView. A frame whose userId is a single space is first relabelled with GetWriterNo's
 * value.
 */
using PlanetKitAPI;
using VoipLiteApp.Services;

namespace VoipLiteApp.ViewModels
{
    [RegisterWithIoc(mode: InstanceMode.Transient)]
    public class SSSpeakerViewModel : SpeakerViewModel
    {
        public SSSpeakerViewModel() : base()
        {

        }

        protected override void HandleOnVideoEvent(object recipient, SVideoFrame pVideoFrame)
        {
            if (pVideoFrame.userId == " ")
            {
                pVideoFrame.userId = VoipAppUtilities.AppUtilities.GetWriterNo();
            }
            SpeakerView.WriteFrame(
                    pVideoFrame.userId,
                    pVideoFrame.pbuffer,
                    (int)pVideoFrame.unWidth,
                    (int)pVideoFrame.unHeight,
                    (int)pVideoFrame.unDataLength,
                    Windows.Graphics.DirectX.DirectXPixelFormat.R8G8B8A8UIntNormalized,
                    PlanetKitUtilities.RotationEnumToInt(pVideoFrame.eRotation));
        }
    }
}
