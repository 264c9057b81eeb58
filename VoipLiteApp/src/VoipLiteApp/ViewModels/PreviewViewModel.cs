/*
 * Backs the preview window shown before a call. It owns one local video screen, fed by camera
 * capture frames and mic-level events, and mirrors the camera, mic and speaker toggles from
 * toolbar messages. Init builds that screen and hooks the device events. OnClosedPreviewView is
 * the teardown path: it unhooks messages and events, releases the screens, and uses
 * ConferenceState to decide whether the camera is released and what join result a guest passes on.
 * CloseDueToVoipStarted copies the preview toggles back into VoipInfo and marks the conference
 * started before invoking CloseAction.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using PlanetKitAPI;
using System;
using System.Collections.ObjectModel;
using Windows.Graphics.DirectX;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Voip;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.ViewModels.Media;
using VoipLiteApp.Models.Participant;
using VoipLiteUtilities.Models;
using VoipLiteUtilities;
using VoipLiteApp.Services.EventCenter;
using CommunityToolkit.Mvvm.DependencyInjection;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Views.Main;

using NeLo2API;

namespace VoipLiteApp.ViewModels
{
    [RegisterWithIoc(InstanceMode.Transient)]
    public class PreviewViewModel : PreviewCommon
    {
        internal VoipInfo voipInfo = Ioc.Default.GetService<VoipInfo>();
        private readonly ChatRoomManager _chatRoomMgr = Ioc.Default.GetService<ChatRoomManager>();

        /// <summary>
        /// Index 0 is the local preview screen. Every method that touches it checks Count first,
        /// because the list is empty before Init and after close.
        /// </summary>
        private readonly ObservableCollection<IVideoScreen> _screenCollection = new();
        public override ObservableCollection<IVideoScreen> ScreenCollection => _screenCollection;

        /// <summary>
        /// CloseDueToVoipStarted sets this to Started. OnClosedPreviewView then keeps the camera
        /// for the call and reports the join as started.
        /// </summary>
        public VoipState ConferenceState { get; set; }

        public Action CloseAction { get; set; }

        public PreviewViewModel()
        {
            ChannelNo = voipInfo.ChannelNo;
            IsMicOff = voipInfo.InitialMicClose;
            IsSpeakerOff = false;
            ConferenceState = VoipState.None;

            // These registrations are removed only by UnregisterAll in OnClosedPreviewView.
            MessageManager.Register<PreviewToolbarMessage>(this, HandlePreviewToolbarMessage);
            MessageManager.Register<BackgroundImageUpdate>(this, HandleBackgroundImageUpdate);
            MessageManager.Register<FilterUpdate>(this, HandleFilterUpdate);
        }

        public void Init()
        {
            CallVideoScreenViewModel vm = new(VoipAppUtilities.AppUtilities.GetWriterNo(), true)
            {
                VideoAspectRatio = voipInfo.VideoDisplayMode,
                IsVideoOn = voipInfo.IsVideoOn,
                IsMicOn = voipInfo.IsMicOn,
            };
            // The screen is initialised before it is added, so bindings never see an uninitialised
            // screen.
            vm.Init();

            ScreenCollection.Add(vm);
            // Example: for an audio call (IsVideo false) the preview shows video off even when
            // IsVideoOn is true.
            IsVideoOff = !voipInfo.IsVideo || !voipInfo.IsVideoOn;
            VoipLiteApp.Services.Voip.DeviceManager.VideoDeviceManager().OnCaptureEvent += OnCapture;
            VoipLiteApp.Services.Voip.DeviceManager.AudioDeviceManager().OnMicPreviewVolumeEvent += OnMicPreviewVolume;

            _chatRoomMgr.LoadTranslatePairs();
        }

        public void InitDevice()
        {
            InitCamera();
            InitMic();
            InitSpeaker();
        }

        /// <summary>
        /// An audio-only call needs no preview, so the VoIP view is requested at once and true is
        /// returned. For video calls, false is returned and the caller keeps the preview.
        /// </summary>
        public bool CheckStartConference()
        {
            if (voipInfo.IsVideo)
            {
                return false;
            }

            // Create VoIP window
            MessageManager.SendOnCurrentThread(new EventCenterMessage(EventMessageType.CreateVoipView));

            return true;
        }

        public void ResizeVideoScreen(double width, double height)
        {
            if (_screenCollection.Count > 0)
            {
                _screenCollection[0].ReSize(width, height);
            }
        }

        public void SwitchToVideo()
        {
            IsVideoOff = false;
            IsMicOff = !voipInfo.IsMicOn;
            voipInfo.IsSwitchToVideoPreviewing = true;
        }

        public void OnClosedPreviewView(bool isSwitchToVideo = false)
        {
            // Messages are unregistered first so that no toolbar or effect message lands while the
            // screens are being released.
            MessageManager.UnregisterAll(this);

            VoipLiteApp.Services.Voip.DeviceManager.VideoDeviceManager().OnCaptureEvent -= OnCapture;
            VoipLiteApp.Services.Voip.DeviceManager.AudioDeviceManager().OnMicPreviewVolumeEvent -= OnMicPreviewVolume;

            if (_screenCollection.Count > 0)
            {
                foreach (IVideoScreen screen in _screenCollection)
                {
                    screen.Release();
                }
            }
            _screenCollection.Clear();
            CloseAction = null;

            base.Release();

            // The camera is released only when no conference started. Otherwise the running call
            // keeps using it.
            if (ConferenceState != VoipState.Started)
            {
                VoipLiteApp.Services.Voip.DeviceManager.VideoDeviceManager().ReleaseCamera();
            }

            // Check guest waiting case and talk with server
            if (voipInfo.IsGuestLogin)
            {
                // For guests, passes whether the conference actually started.
                JoinConferenceResult(ConferenceState == VoipState.Started);
            }

            if (isSwitchToVideo)
            {
                voipInfo.IsSwitchToVideoPreviewing = false;
            }

            // The close messages go out last, after all local state is released. Info
            // "SwitchToVideo" tells the receiver which kind of close this is.
            MessageManager.Send(new MainViewMessage(MainViewActionType.CloseBackgroundSettingView));
            MessageManager.Send(new MainViewMessage(MainViewActionType.ClosePreviewView)
            {
                Info = isSwitchToVideo ? "SwitchToVideo" : ""
            });
        }

        /// <summary>
        /// Marks the call as video before closing, so the values copied in CloseDueToVoipStarted
        /// apply to a video conference.
        /// </summary>
        public void EnableVideoInConference()
        {
            voipInfo.IsVideo = true;
            CloseDueToVoipStarted();
        }

        public bool IsVideoInConference()
        {
            return voipInfo.IsVideo;
        }

        public void CloseDueToVoipStarted()
        {
            // Each preview "off" flag is stored inverted. For example, IsMicOff true becomes
            // IsMicOn false for the call.
            voipInfo.IsVideoOn = !IsVideoOff;
            voipInfo.IsMicOn = !IsMicOff;
            voipInfo.IsSpeakerOn = !IsSpeakerOff;
            ConferenceState = VoipState.Started;
            LogUtil.Logger.Write(LogUtil.LogLevel.DEBUG, $"CloseDueToVoipStarted {voipInfo.ChannelId} {voipInfo.IsVideoOn} {voipInfo.IsMicOn} {voipInfo.IsSpeakerOn}", ENeloErrorCode.NELO_ERROR_FILE_UPLOAD_NO_SSID);
            if (CloseAction != null)
            {
                CloseAction.Invoke();
            }
        }

        /// <summary>
        /// Each captured frame is copied into screen 0 as RGBA with its rotation converted to an
        /// integer, then redrawn. Exceptions are logged rather than rethrown into the capture
        /// callback.
        /// </summary>
        public void OnCapture(SVideoFrame pVideoFrame)
        {
            try
            {
                if (_screenCollection.Count > 0)
                {
                    _screenCollection[0].SaveVideoFrame(pVideoFrame.pbuffer,
                        (int)pVideoFrame.unWidth, (int)pVideoFrame.unHeight, (int)pVideoFrame.unDataLength,
                        DirectXPixelFormat.R8G8B8A8UIntNormalized, PlanetKitUtilities.RotationEnumToInt(pVideoFrame.eRotation));
                    _screenCollection[0].Update();
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Write(LogUtil.LogLevel.ERROR, "Exception occurred in OnCapture: " + e.Message + " - channel id: " + voipInfo.ChannelId, NeLo2API.ENeloErrorCode.NELO_ERROR_FILE_UPLOAD_NO_SSID);
            }
        }

        public void OnMicPreviewVolume(float volume)
        {
            // Any level above 0.13 counts as speaking. For example, 0.2 lights the indicator and
            // 0.1 clears it.
            bool isSpeaking = volume > 0.13;
            if (_screenCollection.Count > 0)
            {
                _screenCollection[0].SetSpeaking(isSpeaking);
            }
        }

        private void HandlePreviewToolbarMessage(object recipient, PreviewToolbarMessage message)
        {
            switch (message.Type)
            {
                case PreviewToolbarMessage.MessageType.CameraOff:
                    dispatcherQueue.RunOnUIThread(() =>
                    {
                        IsVideoOff = (bool)message.ObjectMessage;

                        // Turning the camera off also closes the background setting view, since
                        // effects have no video to apply to.
                        if (IsVideoOff)
                        {
                            MessageManager.Send(new MainViewMessage(MainViewActionType.CloseBackgroundSettingView));
                        }
                    });
                    break;

                case PreviewToolbarMessage.MessageType.MicroOff:
                    // The payload is cast outside the dispatched lambda. The speaking indicator is
                    // cleared right away, without waiting for the UI update of IsMicOff.
                    bool isMicOff = (bool)message.ObjectMessage;
                    dispatcherQueue.RunOnUIThread(() =>
                    {
                        IsMicOff = isMicOff;
                    });
                    if (isMicOff && _screenCollection.Count > 0)
                    {
                        _screenCollection[0].SetSpeaking(false);
                    }
                    break;

                case PreviewToolbarMessage.MessageType.SpeakerOff:
                    dispatcherQueue.RunOnUIThread(() =>
                    {
                        IsSpeakerOff = (bool)message.ObjectMessage;
                    });
                    break;
            }
        }

        private void HandleBackgroundImageUpdate(object recipient, BackgroundImageUpdate message)
        {
            // The device-manager Nvidia flag is set before the effect is applied, so the effect
            // uses the matching setting.
            VoipLiteApp.Services.Voip.DeviceManager.SetEnableNvidiaVideo(message.IsNvidia);
            VoipLiteApp.Services.Voip.DeviceManager.VideoDeviceManager().SetBackgroundHideEffect(message.Type, message.Message, false);
        }

        private void HandleFilterUpdate(object recipient, FilterUpdate message)
        {
            VoipLiteApp.Services.Voip.DeviceManager.SetEnableNvidiaVideo(message.IsNvidia);
            VoipLiteApp.Services.Voip.DeviceManager.VideoDeviceManager().SetFilter(message.Type, message.Message);
        }
    }
}
