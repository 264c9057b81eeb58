/*
 * Declares the contract for in-call media controls: peer video requests, camera, microphone and
 * speaker toggles, and sending or pausing one's own video. It also covers background and filter
 * effects, noise suppression, device changes, statistics and access to the screen-share module.
 * Alongside it sit a device enum and a call-state enum.
 */
using PlanetKitAPI;
using Voip.Services.VOIP.SShare;

namespace VoipLiteApp.Services.Voip
{
    public interface IVoipCommon
    {
        void Initialize();
        void ReleaseDelegate();

        bool RequestPeerVideo(string peerId, EVideoResolution videoResolution);
        bool StopPeerVideo(string peerId);

        bool ToggleCamera(bool isOn);
        bool ToggleMic(bool isOn);
        bool ToggleSpeaker(bool isOn);

        bool IsCameraOn();
        bool IsMicOn();
        bool IsSpeakerOn();

        bool EnableVideoSend();
        bool DisableVideoSend();
        bool PauseMyVideo();
        bool ResumeMyVideo();

        void SetBackgroundHideEffect(BackgroundVirtualStyle type, string imagePath, bool isMirror);
        void SetFilter(FilterStyle type, string imagePath);
        void SetNoiseSuppressor(bool isEnable);

        /// <summary>
        /// Takes the participant-model MultiDevice, which includes SShare, rather than the
        /// three-member enum declared below in this namespace.
        /// </summary>
        void ChangeDevice(Models.Participant.MultiDevice deviceType);

        /// <summary>
        /// The caller's Statistics value is passed by reference so that the implementation can
        /// write into it.
        /// </summary>
        bool GetStatisticsInfo(ref Statistics statistics);

        void ToggleNvidiaAudioEnable();
        bool GetNvidiaAudioEnable();

        IVoipShare GetSShareModule();
    }

    public enum MultiDevice
    {
        Camera = 1,
        Mic = 2,
        Speaker = 3,
    }

    public enum VoipStates
    {
        /// <summary>
        /// States count up from Initial at 0 to Closed at 3.
        /// </summary>
        Initial = 0,
        InProgress = 1,
        Closing = 2,
        Closed = 3,
    }
}
