/*
 * Audio-only variant of the single-launch call view model. The constructor fixes the call type to
 * audio, and Initialize hooks the capture and mic preview volume events. StartConference marks the
 * conference started and turns off video sending. InitDevice prepares the microphone first, then
 * the speaker.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using PlanetKitAPI;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Voip;
using Voip.Services.VOIP;
using VoipLiteUtilities;

namespace VoipLiteApp.ViewModels
{
    [RegisterWithIocAttribute(InstanceMode.Transient)]
    public class AudioSingleLaunchViewModel : SingleLaunchCommonViewModel
    {
        public AudioSingleLaunchViewModel()
        {
            // AudioSingleLaunchViewModel always audio type
            videoVoip = false;
        }

        #region common methods and events
        /// <summary>
        /// Empty override, so the mic preview volume events subscribed in Initialize are received
        /// and ignored.
        /// </summary>
        public override void OnMicPreviewVolume(float volume) { }

        public override void Initialize()
        {
            base.Initialize();
            IsMicOff = false;

            // Register mic preview & capture event for audio & video VoIP
            DeviceManager.VideoDeviceManager().OnCaptureEvent += new VideoDeviceManager.onCapture(OnCapture);
            DeviceManager.AudioDeviceManager().OnMicPreviewVolumeEvent += new AudioDeviceManager.onMicPreviewVolume(OnMicPreviewVolume);
            _initialized = true;
        }

        public override void StartConference()
        {
            ConferenceState = VoipState.Started;
            // Video send is disabled as soon as the state becomes Started, which keeps the call
            // audio-only.
            VoipService.Instance.DisableVideoSend();
        }
        #endregion

        public void InitDevice()
        {
            InitMic();
            InitSpeaker();
        }
    }
}
