/*
 * Shared base for the one-to-one call launch screens, created fresh on each IoC request.
 * InitCallInfo writes the call type and usable camera, microphone and speaker into the shared
 * VoipInfo and registers self and peer participants. MakeCall, VerifyCall and AcceptCall then copy
 * those flags into a VOIPDeviceOption for the VoipService singleton, so InitCallInfo must run
 * first. Initialize sets preview defaults and subscribes to background and filter messages.
 * Release undoes the subscriptions, releases each video screen and clears CloseAction.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.UI.Dispatching;
using NeLo2API;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VoipAppUtilities;
using VoipLiteApp.Models;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.Services.Voip;
using VoipLiteApp.ViewModels.Media;
using VoipLiteApp.Views.Main;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using VoipLiteTransport.Services;
using Voip.Services.VOIP;
using PlanetKitAPI;

namespace VoipLiteApp.ViewModels
{
    [RegisterWithIoc(mode: InstanceMode.Transient)]
    public class SingleLaunchCommonViewModel : PreviewCommon
    {
        private readonly VoipInfo _voipInfo = Ioc.Default.GetService<VoipInfo>();
        private readonly ParticipantDataMgr _participantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>();

        /// <summary>
        /// Set to None by Initialize and to Ended by EndCall; OnClosed reads it to decide whether a
        /// call still needs ending.
        /// </summary>
        public VoipState ConferenceState { get; set; }
        public VoipInfo VoipInfo => _voipInfo;
        /// <summary>
        /// Both permissions start granted; the ...Disabled methods clear them, and they only matter
        /// if called before InitCallInfo reads them.
        /// </summary>
        public bool MicroPermission { get; set; } = true;
        public bool CameraPermission { get; set; } = true;

        internal UserDataViewModel _peerData;
        public UserDataViewModel PeerData { get => _peerData; set => SetProperty(ref _peerData, value); }
        protected ObservableCollection<IVideoScreen> _screenCollection = new ObservableCollection<IVideoScreen>();

        public override ObservableCollection<IVideoScreen> ScreenCollection { get => _screenCollection; set { _screenCollection = value; OnPropertyChanged("ScreenCollection"); } }
        public bool IsReceiving { get; set; }
        /// <summary>
        /// Feeds isVideoVOIP and the peer's initial video flag; false unless a derived class sets
        /// it.
        /// </summary>
        protected bool videoVoip;
        protected bool _initialized = false;
        public System.Action CloseAction { get; set; }

        public SingleLaunchCommonViewModel()
        {
        }

        /// <summary>
        /// The Nvidia flag is set first, then the background-hide effect is applied with the
        /// message's type and payload.
        /// </summary>
        private void HandleBackgroundImageUpdate(object recipient, BackgroundImageUpdate message)
        {            
            DeviceManager.SetEnableNvidiaVideo(message.IsNvidia);
            DeviceManager.VideoDeviceManager().SetBackgroundHideEffect(message.Type, message.Message);
        }

        private void HandleFilterUpdate(object recipient, FilterUpdate message)
        {
            DeviceManager.SetEnableNvidiaVideo(message.IsNvidia);
            DeviceManager.VideoDeviceManager().SetFilter(message.Type, message.Message);
        }

        /// <summary>
        /// The preview starts with the camera on and the microphone muted; these Off flags later
        /// feed InitCallInfo.
        /// </summary>
        public virtual void Initialize()
        {
            IsVideoOff = false;
            IsMicOff = true;
            IsSpeakerOff = false;
            ConferenceState = VoipState.None;

            MessageManager.Register<BackgroundImageUpdate>(this, HandleBackgroundImageUpdate);
            MessageManager.Register<FilterUpdate>(this, HandleFilterUpdate);
        }

        public void MakeCall()
        {
            VOIPDeviceOption voipDeviceOption = new VOIPDeviceOption();
            InitializeSingleCall(ref voipDeviceOption);
            VoipService.Instance.MakeCall(voipDeviceOption);
        }

        /// <summary>
        /// A null or empty peerId sends a VOIPSingleCallError message instead of verifying.
        /// </summary>
        public void VerifyCall(string ccParam, string peerId)
        {
            if (!string.IsNullOrEmpty(peerId))
            {
                VOIPDeviceOption voipDeviceOption = new VOIPDeviceOption();
                InitializeSingleCall(ref voipDeviceOption);
                VoipService.Instance.VerifyCall(voipDeviceOption, ccParam, peerId);
            }
            else
            {
                MessageManager.Send(new VoipEventMessage(VoipEventType.VOIPSingleCallError, peerId, "Invalid CallerID!"));
            }
        }

        public void AcceptCall()
        {
            // Under an IP access restriction no call is accepted; the call setting view opens and
            // an open_setting message is posted through the transport client.
            if (_voipInfo.IPRestricted.IsAccessRestricted)
            {
                MessageManager.Send(new MainViewMessage(MainViewActionType.OpenCallSettingView));
                ((TransportClient)_transportClient).PostMessage("", "open_setting");
            }
            else
            {
                VOIPDeviceOption voipDeviceOption = new VOIPDeviceOption();
                InitializeSingleCall(ref voipDeviceOption);
                VoipService.Instance.AcceptCall(voipDeviceOption);
            }
        }

        public void InitCallInfo(bool isVideoCall)
        {
            if (isVideoCall)
            {
                _voipInfo.EType = VoipInfo.CallTypes.PeerToPeer_OneToOne_OutGoing;
                // The callback can clear IsVideoOn, and the next line also turns video off unless
                // the camera is supported, permitted and not switched off. Example: supported,
                // permitted and IsVideoOff false give video on; any one failing gives off.
                bool isSupported = DeviceManager.VideoDeviceManager().IsCurrentCameraSupported(() =>
                {
                    _voipInfo.IsVideoOn = false;
                });
                _voipInfo.IsVideoOn = isSupported && CameraPermission && !IsVideoOff;
            }
            else
            {
                _voipInfo.EType = VoipInfo.CallTypes.PeerToPeer_OneToOne_Audio_OutGoing;
                _voipInfo.IsVideoOn = false;
            }
            // The microphone needs a device, permission and an unmuted preview; the speaker only
            // needs a device.
            _voipInfo.IsMicOn = DeviceManager.AudioDeviceManager().IsHasMic() && MicroPermission && !IsMicOff;
            _voipInfo.IsSpeakerOn = DeviceManager.AudioDeviceManager().IsHasSpeaker();
            InitUserInfo();
        }

        /// <summary>
        /// Each device's on and use flags take the same VoipInfo value, so a device that is off is
        /// also not used.
        /// </summary>
        public void InitializeSingleCall(ref VOIPDeviceOption deviceOption)
        {
            deviceOption.isVideoVOIP = videoVoip;
            deviceOption.isVideoDeviceOn = _voipInfo.IsVideoOn;
            deviceOption.isUseVideoDevice = _voipInfo.IsVideoOn;
            deviceOption.isAudioInputDeviceOn = _voipInfo.IsMicOn;
            deviceOption.isUseAudioInputDevice = _voipInfo.IsMicOn;
            deviceOption.isAudioOutputDeviceOn = _voipInfo.IsSpeakerOn;
            deviceOption.isUseAudioOutputDevice = _voipInfo.IsSpeakerOn;
        }

        public string ChannelId()
        {
            return _voipInfo.ChannelId;
        }

        public void EndCall()
        {
            VoipService.Instance.EndCall();
            ConferenceState = VoipState.Ended;
        }

        public void OnClosed()
        {
            // Ends the call on close in any state except Started or Ended; EndCall sets Ended, so
            // a second close does nothing more.
            if (ConferenceState != VoipState.Started && ConferenceState != VoipState.Ended)
            {
                EndCall();
            }
        }

        /// <summary>
        /// Returns at once unless _initialized is true, and resets it at the end. UnregisterAll
        /// also drops the background and filter handlers registered in Initialize.
        /// </summary>
        public override void Release()
        {
            if (!_initialized)
            {
                return;
            }
            MessageManager.UnregisterAll(this);
            DeviceManager.VideoDeviceManager().OnCaptureEvent -= OnCapture;
            DeviceManager.AudioDeviceManager().OnMicPreviewVolumeEvent -= OnMicPreviewVolume;

            foreach (IVideoScreen screen in this._screenCollection)
            {
                screen.Release();
            }
            base.Release();

            CloseAction = null;
            _initialized = false;
        }

        public virtual void StartConference()
        {

        }

        /// <summary>
        /// Any exception while forwarding a frame is logged with the channel id and not rethrown to
        /// the capture event's caller.
        /// </summary>
        public void OnCapture(SVideoFrame pVideoFrame)
        {
            try
            {
                MessageManager.SendVideoFrame(pVideoFrame);
            }
            catch (System.Exception e)
            {
                Logger.Write(LogLevel.ERROR, "Exception occurred in OnCapture: " + e.Message + " - channel id: " + _voipInfo.ChannelId);
            }
        }

        public virtual void OnMicPreviewVolume(float volume)
        {
        }

        private void InitUserInfo()
        {
            AddUserData();

            // Looks up the (PeerId, SingleCall) key that AddUserData just added; if it is missing,
            // the error is logged and PeerData keeps its old value.
            var userData = _participantDataMgr.GetParticipantData(new System.Tuple<string, VoipType>(_voipInfo.PeerId, VoipType.SingleCall));
            if (userData == null)
            {
                Logger.Write(LogLevel.ERROR, "Peer Data null!!!");
                return;
            }

            // PeerData is bound to the view, so it is assigned on the UI thread.
            dispatcherQueue.RunOnUIThread(() =>
            {
                PeerData = new UserDataViewModel(userData);
            });
        }

        /// <summary>
        /// Self uses the writer number as its id along with the local device flags; the peer starts
        /// with the microphone on and video matching videoVoip.
        /// </summary>
        private void AddUserData()
        {
            var selfData = new UserData()
            {
                UserId = AppUtilities.GetWriterNo(),
                VoipType = VoipType.SingleCall,
                MediaType = _voipInfo.MediaType,
                IsVideoOn = _voipInfo.IsVideoOn,
                IsMicOn = _voipInfo.IsMicOn,
            };

            var peerData = new UserData()
            {
                UserId = _voipInfo.PeerId,
                VoipType = VoipType.SingleCall,
                MediaType = _voipInfo.MediaType,
                IsVideoOn = videoVoip,
                IsMicOn = true,
            };
            _participantDataMgr.AddParticipantDataList(new List<UserData>() { selfData, peerData });
        }

        public void MicroPermissionDisabled()
        {
            MicroPermission = false;
        }

        public void CameraPermissionDisabled()
        {
            CameraPermission = false;
        }
    }
}
