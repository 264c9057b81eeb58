/*
 * Wraps one PlanetKit one-to-one call and relays its SDK events to the rest of the app through
 * MessageManager, ParticipantDataMgr and the shared voipInfo. MakeCall starts an outgoing call,
 * VerifyCall prepares an incoming one and AcceptCall answers it. All three first run Initialize,
 * which lazily creates the SDK call object and subscribes the handlers, so the object exists
 * before any call parameters are used. On success each of them records the join-time mic, speaker
 * and camera flags, which OnCallConnect later applies by muting, silencing or pausing to match.
 * OnCallDisconnect tears everything down (handlers, call param, camera, SDK object, participant
 * data), so the next call starts again from a fresh Initialize.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using CommunityToolkit.Mvvm.DependencyInjection;
using VoipAppUtilities;
using NeLo2API;
using PlanetKitAPI;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Models.Sticker;
using VoipLiteApp.Services.Messages;
using VoipLiteTransport.Services;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using Voip.Services.VOIP.SShare;
using LogLevel = VoipLiteUtilities.LogUtil.LogLevel;

namespace VoipLiteApp.Services.Voip
{
    /// <summary>
    /// Single Call
    /// </summary>
    public sealed class VoipCall : VoipCommon
    {
        /// <summary>
        /// SDK call object. It is null before Initialize and again after OnCallDisconnect disposes
        /// it, and most public methods return false or do nothing while it is null.
        /// </summary>
        private PlanetKitCallAPI _planetKitCall;
        /// <summary>
        /// Init parameters for the current call. MakeCall and VerifyCall dispose the previous
        /// instance and build a new one, OnCallDisconnect disposes it, and OnVideo reads the peer
        /// user id from it only for logging.
        /// </summary>
        private PlanetKitAPICallInitParam _callParam;

        /// <summary>
        /// Set on a successful MakeCall, VerifyCall or AcceptCall. Start reads it to choose the
        /// peer's initial video state.
        /// </summary>
        private bool _isVideoVOIP;
        /// <summary>
        /// Captured only in MakeCall and written into the disconnect payload as Frame. After
        /// VerifyCall or AcceptCall it keeps whatever value it already held.
        /// </summary>
        private long m_Hwnd;

        public VoipCall()
        {
            // Both stay null until Initialize and MakeCall or VerifyCall create them.
            _planetKitCall = null;
            _callParam = null;
        }

        /// <summary>
        /// TestCall은 ShortData수신만을 Test하므로 Initialized체크 필요
        /// </summary>
        /// <returns></returns>
        public bool IsInitialized()
        {
            // Reports only whether the SDK object exists, not whether a call is connected.
            if (_planetKitCall == null)
                return false;

            return true;
        }

        public override void Initialize()
        {
            // The state resets to Initial on every call. The creation and subscription block below
            // runs only when no SDK object exists, so the repeated Initialize calls from MakeCall,
            // VerifyCall and AcceptCall never subscribe a handler twice.
            state = VoipStates.Initial;
            // Register delegates.
            if (_planetKitCall == null)
            {
                _planetKitCall = new PlanetKitCallAPI();
                // Saved background and filter settings are applied before any call starts.
                // Mirroring is off here, while SetBackgroundHideEffect lets callers choose it
                // later.
                _planetKitCall.SetBackgroundHideEffect(voipInfo.BackgroundSetting.BackgroundType, voipInfo.BackgroundSetting.BackgroundImagePath, false);
                _planetKitCall.SetFilter(voipInfo.BackgroundSetting.FilterType, voipInfo.BackgroundSetting.FilterPath);
                // Each subscription here has a matching removal in ReleaseDelegate, so an event
                // added here must also be removed there.
                _planetKitCall.OnCallConnectEvent += OnCallConnect;
                _planetKitCall.OnCallWaitAnswerEvent += OnCallWaitAnswer;  
                _planetKitCall.OnCallVerifiedEvent += OnCallVerified;
                _planetKitCall.OnCallPreperationFinishedEvent += OnCallPreparationFinished;
                _planetKitCall.OnCallDisconnectEvent += OnCallDisconnect;

                _planetKitCall.OnPeerVideoPausedEvent += OnPeerVideoPaused;
                _planetKitCall.OnPeerVideoResumedEvent += OnPeerVideoResumed;
                _planetKitCall.OnShortDataReceivedEvent += OnShortDataReceived;
                _planetKitCall.OnEnableVideoResultEvent += OnEnableVideoResult;
                _planetKitCall.OnVideoEnabledByPeerAndMyVideoPausedEvent += OnVideoEnabledByPeerAndMyVideoPaused;
                _planetKitCall.OnVideoDisabledByPeerEvent += OnVideoDisabledByPeer;
                _planetKitCall.OnPauseMyVideoResultEvent += OnPauseMyVideoResult;
                _planetKitCall.OnResumeMyVideoResultEvent += OnResumeMyVideoResult;
                _planetKitCall.OnPeerHoldEvent += OnPeerHold;
                _planetKitCall.OnPeerUnholdEvent += OnPeerUnhold;
                _planetKitCall.OnNetworkUnavailableEvent += OnNetworkUnavailable;
                _planetKitCall.OnNetworkReavailableEvent += OnNetworkReavailable;
                _planetKitCall.OnPeerMicMutedEvent += OnPeerMicMuted;
                _planetKitCall.OnPeerMicUnmutedEvent += OnPeerMicUnmuted;
                _planetKitCall.OnMuteRequestEvent += OnMuteRequest;
                _planetKitCall.OnDataSessionIncomingEvent += OnDataSessionIncoming;
                // OnVideo receives remote frames from the SDK and, through the capture
                // subscription below, local camera frames. Both kinds go to
                // MessageManager.SendVideoFrame in the same way.
                _planetKitCall.OnVideoEvent += OnVideo;
                _planetKitCall.OnAudioDescriptionUpdateEvent += OnAudioDescriptionUpdate;

                // The screen-share module wraps this SDK call object, so it can only be set up
                // after _planetKitCall exists. ReleaseDelegate releases it.
                VoipSShare.SetPlanetSShareModule(new VoipPlanetSShare(_planetKitCall));
                VoipSShare.Initialize();

                DeviceManager.VideoDeviceManager().OnCaptureEvent += OnVideo;

                // Device delegates from the base class, paired with DeInitDeviceDelegate in
                // ReleaseDelegate.
                InitDeviceDelegate();
            }
        }

        public override void ReleaseDelegate()
        {
            // Message registrations are removed even when no SDK object exists. SDK handlers,
            // screen share and the capture handler are removed only when it does. OnCallDisconnect
            // calls this before disposing the SDK object, so no SDK event reaches this instance
            // afterwards.
            MessageManager.UnregisterAll(this);

            if (_planetKitCall != null)
            {
                _planetKitCall.OnCallConnectEvent -= OnCallConnect;
                _planetKitCall.OnCallWaitAnswerEvent -= OnCallWaitAnswer;
                _planetKitCall.OnCallVerifiedEvent -= OnCallVerified;
                _planetKitCall.OnCallPreperationFinishedEvent -= OnCallPreparationFinished;
                _planetKitCall.OnCallDisconnectEvent -= OnCallDisconnect;

                _planetKitCall.OnPeerVideoPausedEvent -= OnPeerVideoPaused;
                _planetKitCall.OnPeerVideoResumedEvent -= OnPeerVideoResumed;
                _planetKitCall.OnShortDataReceivedEvent -= OnShortDataReceived;
                _planetKitCall.OnVideoEnabledByPeerAndMyVideoPausedEvent -= OnVideoEnabledByPeerAndMyVideoPaused;
                _planetKitCall.OnVideoDisabledByPeerEvent -= OnVideoDisabledByPeer;
                _planetKitCall.OnEnableVideoResultEvent -= OnEnableVideoResult;
                _planetKitCall.OnPauseMyVideoResultEvent -= OnPauseMyVideoResult;
                _planetKitCall.OnResumeMyVideoResultEvent -= OnResumeMyVideoResult;
                _planetKitCall.OnPeerHoldEvent -= OnPeerHold;
                _planetKitCall.OnPeerUnholdEvent -= OnPeerUnhold;
                _planetKitCall.OnNetworkUnavailableEvent -= OnNetworkUnavailable;
                _planetKitCall.OnNetworkReavailableEvent -= OnNetworkReavailable;
                _planetKitCall.OnPeerMicMutedEvent -= OnPeerMicMuted;
                _planetKitCall.OnPeerMicUnmutedEvent -= OnPeerMicUnmuted;
                _planetKitCall.OnMuteRequestEvent -= OnMuteRequest;
                _planetKitCall.OnDataSessionIncomingEvent -= OnDataSessionIncoming;
                _planetKitCall.OnVideoEvent -= OnVideo;
                _planetKitCall.OnAudioDescriptionUpdateEvent -= OnAudioDescriptionUpdate;

                VoipSShare.Release();

                DeviceManager.VideoDeviceManager().OnCaptureEvent -= OnVideo;

                DeInitDeviceDelegate();
            }
        }

        /// <summary>
        /// A one-to-one call has no per-peer video request path here, so this always reports
        /// failure.
        /// </summary>
        public override bool RequestPeerVideo(string peerId, EVideoResolution videoResolution)
        {
            // N/A
            return false;
        }

        /// <summary>
        /// Always reports failure for the same reason as RequestPeerVideo.
        /// </summary>
        public override bool StopPeerVideo(string peerId)
        {
            // N/A
            return false;
        }

        public override bool ToggleCamera(bool isOn)
        {
            bool ret;

            // Camera on and off map to resuming and pausing my video, not to EnableVideoSend or
            // DisableVideoSend. The result is the SDK's answer, or false when the SDK object is
            // missing.
            if (isOn)
                ret = ResumeMyVideo();
            else
                ret = PauseMyVideo();

            return ret;
        }

        public override bool ToggleMic(bool isOn)
        {
            if (_planetKitCall == null)
                return false;

            bool ret;
            // Muting sets IsShowMicOffToast even if MuteMyAudio fails. Unmuting leaves the flag as
            // it is.
            if (isOn == false)
            {
                ret = _planetKitCall.MuteMyAudio();
                IsShowMicOffToast = true;
            }
            else
            {
                ret = _planetKitCall.UnmuteMyAudio();
            }

            // For example, turning the mic off successfully logs "Toggle Mic: OFF, Result: True".
            string msg = $"Toggle Mic: " + (isOn ? "ON" : "OFF");
            msg += $", Result: " + ret;
            Logger.Write(LogLevel.INFO, msg);

            return ret;
        }

        public override bool ToggleSpeaker(bool isOn)
        {
            if (_planetKitCall == null)
                return false;

            bool ret;
            // The speaker is controlled by silencing peer audio, so the flag is inverted: isOn
            // false calls SilencePeerAudio(true).
            ret = _planetKitCall.SilencePeerAudio(!isOn);

            string msg = $"Toggle Speaker: " + (isOn ? "ON" : "OFF");
            msg += $", Result: " + ret;
            Logger.Write(LogLevel.INFO, msg);

            return ret;
        }

        public override bool IsCameraOn()
        {
            if (_planetKitCall == null)
                return false;

            // An audio-only call reports the camera off without asking the SDK. Otherwise the
            // camera counts as on whenever my video is not paused.
            if (voipInfo.MediaType == EMediaType.PLNK_MEDIA_TYPE_AUDIO)
                return false;
            else
                return !_planetKitCall.IsMyVideoPaused();
        }

        public override bool IsMicOn()
        {
            if (_planetKitCall == null)
                return false;

            // Returns false when the SDK object is missing, otherwise the inverse of the SDK's
            // muted flag.
            return !_planetKitCall.IsMyAudioMuted();
        }

        public override bool IsSpeakerOn()
        {
            if (_planetKitCall == null)
                return false;

            // Speaker on means peer audio is not silenced, the inverse of ToggleSpeaker's mapping.
            return !_planetKitCall.IsPeerAudioSilenced();
        }

        public override bool EnableVideoSend()
        {
            if (_planetKitCall == null)
                return false;

            // When the call already carries video, the SDK is not called. The toolbar camera
            // toggle and the AudioToVideo view switch are sent directly, and the method reports
            // success.
            if (voipInfo.MediaType == EMediaType.PLNK_MEDIA_TYPE_AUDIOVIDEO)
            {
                Logger.Write(LogLevel.INFO, "Already enable my video send in a voip call.");
                MessageManager.Send(new ToolbarViewMessage() { Type = ToolbarViewMessage.MessageType.ToggleCamera });
                MessageManager.Send(new MediaViewMessage(MediaViewMessage.MessageType.AudioToVideo));
                return true;
            }

            // For an audio call the SDK result is returned. OnEnableVideoResult, subscribed to the
            // SDK's enable-video result event, then switches MediaType.
            return _planetKitCall.EnableVideoSend();
        }

        public override bool DisableVideoSend()
        {
            if (_planetKitCall == null)
                return false;

            return _planetKitCall.DisableVideoSend();
        }

        public override bool PauseMyVideo()
        {
            if (_planetKitCall == null)
                return false;

            // Returns the SDK result, or false when the SDK object is missing.
            return _planetKitCall.PauseMyVideo();
        }

        public override bool ResumeMyVideo()
        {
            if (_planetKitCall == null)
                return false;

            var result = _planetKitCall.ResumeMyVideo();
            // Camera rotation is reinitialised after every resume attempt, whether it succeeded or
            // not.
            DeviceManager.InitCameraRotation();

            return result;
        }

        public override void SetUsingCamera(CameraInfo cameraInfo)
        {
            // Ignored without an SDK object. MakeCall and VerifyCall may pass a null camera here
            // when none was selected.
            if (_planetKitCall != null)
            {
                _planetKitCall.SetUsingCamera(cameraInfo);
                // Rotation is reset after every camera switch, matching ResumeMyVideo and
                // ChangeDevice.
                DeviceManager.InitCameraRotation();
            }
        }

        public override void SetBackgroundHideEffect(BackgroundVirtualStyle type, string imagePath, bool isMirror = false)
        {
            if (_planetKitCall != null)
            {
                // Does nothing without an SDK object. Initialize applies the saved setting once,
                // and this applies later changes.
                _planetKitCall.SetBackgroundHideEffect(type, imagePath, isMirror);
            }
        }

        public override void SetFilter(FilterStyle type, string imagePath)
        {
            if (_planetKitCall != null)
            {
                // Same rule as the background effect: ignored until the SDK object exists.
                _planetKitCall.SetFilter(type, imagePath);
            }
        }

        public override void SetNoiseSuppressor(bool isEnable)
        {
            if (_planetKitCall != null)
            {
                // Does nothing when no SDK object exists.
                _planetKitCall.SetNoiseSuppressor(isEnable);
            }
        }

        /// <summary>
        /// device change
        /// </summary>
        /// <param name="deviceType"></param>
        public override void ChangeDevice(Models.Participant.MultiDevice deviceType)
        {
            // Without an SDK object no device change happens. Device types other than Speaker and
            // Camera are ignored.
            if (_planetKitCall != null)
            {
                switch (deviceType)
                {
                    case Models.Participant.MultiDevice.Speaker:
                        // For the speaker, only the screen-share module's audio output is pointed
                        // at the selected speaker id.
                        GetSShareModule().SetAudioShareSpeaker(voipInfo.SelectedSpeakerId);
                        break;
                    case Models.Participant.MultiDevice.Camera:
                        _planetKitCall.SetUsingCamera(DeviceManager.VideoDeviceManager().GetSelectedCamera());
                        // If the SDK still reports no camera in use after the switch, my video is
                        // paused. Only when that pause succeeds is the local user's camera marked
                        // off in participant data. The method then returns early and skips the
                        // rotation reset.
                        if (_planetKitCall.GetUsingCamera() == null)
                        {
                            if (ToggleCamera(false) == true)
                            {
                                Ioc.Default.GetService<ParticipantDataMgr>().UpdateUserDevice(AppUtilities.GetWriterNo(), Ioc.Default.GetService<ParticipantDataMgr>().GetVoipType(), Models.Participant.MultiDevice.Camera, false);
                            }
                            Logger.Write(LogLevel.WARN, $"ChangeDevice: Failed to get new selected video device.");
                            return;
                        }

                        DeviceManager.InitCameraRotation();
                        break;
                }
            }
        }

        public override bool GetStatisticsInfo(ref Statistics statistics)
        {
            if (_planetKitCall == null)
                return false;
            // The SDK fills the caller's Statistics through the ref parameter. Without an SDK
            // object the struct is left untouched and false is returned.
            return _planetKitCall.GetStatisticsInfo(ref statistics);
        }

        private void SetCallParam(VOIPDeviceOption deviceOption, out CameraInfo usingCamera)
        {
            // Precondition: _callParam must already exist. MakeCall and VerifyCall create it just
            // before calling this.
            _callParam.SetAppServerData(ConfigEnv.DefaultStid);
            _callParam.SetIsVideoCall(deviceOption.isVideoVOIP);
            // Statistics are always enabled, which is what makes GetStatisticsInfo usable during
            // the call.
            _callParam.SetEnableStatistics(true);
            _callParam.SetAllowCallWithoutMic(true);
            _callParam.SetAudioDescriptionInfo(true, 500);

            // This is a process-wide utility setting, not a field of _callParam, so it affects
            // every later call too.
            PlanetKitUtilities.SetUseVideoHWCodecIfSupport(false);

            CameraInfo selectedCamera = null;
            // A camera is looked up only when the video device option is on. A missing camera is
            // only logged, and the call still proceeds without one.
            if (deviceOption.isVideoDeviceOn == true)
            {
                selectedCamera = DeviceManager.VideoDeviceManager().GetSelectedCamera();
                if (selectedCamera == null)
                {
                    Logger.Write(LogLevel.WARN, "There is no usable camera. Make video call without camera.");                    
                }
            }

            // The mic and speaker are selected from voipInfo only when their options are on.
            // Otherwise the device managers keep their current selection.
            if (deviceOption.isAudioInputDeviceOn == true)
            {
                DeviceManager.AudioDeviceManager().SelectMic(voipInfo.SelectedMicId);
            }

            if (deviceOption.isAudioOutputDeviceOn == true)
            {
                DeviceManager.AudioDeviceManager().SelectSpeaker(voipInfo.SelectedSpeakerId);
            }
            // This is null when the video option was off or no camera was found. Callers pass it
            // to SetUsingCamera after the call starts.
            usingCamera = selectedCamera;
        }

        public bool MakeCall(VOIPDeviceOption deviceOption)
        {
            Initialize();            
            // The server URL is refreshed before each call. The null-conditional covers the case
            // where Initialize left no SDK object.
            _planetKitCall?.UpdateServerUrl(ServerConfig.PlanetServer);
            // The previous call's parameters are disposed before new ones replace them.
            if (_callParam != null)
            {
                _callParam.Dispose();
                _callParam = null;
            }

            // An empty or null voipInfo id falls back to the configured id. For example, an empty
            // PeerPlanetServiceId makes the peer use ConfigEnv.PlanetServiceId.
            string serviceId = !string.IsNullOrEmpty(voipInfo.PlanetServiceId) ? voipInfo.PlanetServiceId : ConfigEnv.PlanetServiceId;
            string peerServiceId = !string.IsNullOrEmpty(voipInfo.PeerPlanetServiceId) ? voipInfo.PeerPlanetServiceId : ConfigEnv.PlanetServiceId;

            // For an outgoing call the local user is the caller and the peer the callee, and the
            // SLA key fills the slot that VerifyCall fills with CcParam. The final flag is true
            // here and false in VerifyCall.
            _callParam = new PlanetKitAPICallInitParam(
                AppUtilities.GetWriterNo(),
                serviceId,
                "KR",
                voipInfo.PeerId,
                peerServiceId,
                "KR",
                ConfigEnv.SlaKey, true);
            // AllowCallWithoutMic는 항상 true로 설정. V1.3.2의 옵션은 장비의 mic가 잘못 인식될 경우 통화 연결 불가. V2에서는 on/off를 사용하지 않으므로 장비가 없어도 통화 연결해야 함
            CameraInfo usingCamera;
            SetCallParam(deviceOption, out usingCamera);

            // Saved so that OnCallDisconnect can include it in the disconnect payload.
            m_Hwnd = (long)voipInfo.m_HwndSingleCallDialling;

            EStartFailReason reason = EStartFailReason.PLNK_START_FAIL_REASON_NONE;
            // A missing SDK object counts as failure. In that case reason stays NONE, and the
            // result message carries NONE.
            if (_planetKitCall == null || _planetKitCall.MakeCall(_callParam, deviceOption, ref reason) == false)
            {
                Logger.Write(LogLevel.ERROR, "Make single call Failed");
                MessageManager.Send(new VoipEventMessage(VoipEventType.VOIPSingleCallResult, reason));

                return false;
            }

            // The state, media type, camera and join flags change only after the SDK accepts the
            // call.
            state = VoipStates.InProgress;

            Logger.Write(LogLevel.INFO, "Make single call successfully");

            // MediaType follows the requested call type, not whether a camera was found.
            voipInfo.MediaType = deviceOption.isVideoVOIP == false ? EMediaType.PLNK_MEDIA_TYPE_AUDIO : EMediaType.PLNK_MEDIA_TYPE_AUDIOVIDEO;
            SetUsingCamera(usingCamera);

            // These flags are applied in OnCallConnect, which mutes, silences or pauses to match
            // whatever is false.
            _isJoinWithMicOn = deviceOption.isAudioInputDeviceOn;
            _isJoinWithSpeakerOn = deviceOption.isAudioOutputDeviceOn;
            _isJoinWithCameraOn = deviceOption.isVideoDeviceOn;
            _isVideoVOIP = deviceOption.isVideoVOIP;
            // When joining with the mic off, the mic-off toast flag starts true.
            IsShowMicOffToast = !_isJoinWithMicOn;

            return true;
        }

        public bool VerifyCall(VOIPDeviceOption deviceOption, string CcParam, string peerId)
        {
            Initialize();
            _planetKitCall?.UpdateServerUrl(ServerConfig.PlanetServer);

            if (_callParam != null)
            {
                _callParam.Dispose();
                _callParam = null;
            }

            string serviceId = !string.IsNullOrEmpty(voipInfo.PlanetServiceId) ? voipInfo.PlanetServiceId : ConfigEnv.PlanetServiceId;
            string peerServiceId = !string.IsNullOrEmpty(voipInfo.PeerPlanetServiceId) ? voipInfo.PeerPlanetServiceId : ConfigEnv.PlanetServiceId;

            // The roles are reversed from MakeCall: the peer is the caller, the local user the
            // callee, and CcParam takes the place of the SLA key.
            _callParam = new PlanetKitAPICallInitParam(
                peerId,
                peerServiceId,
                "KR",
                AppUtilities.GetWriterNo(),
                serviceId,
                "KR",
                CcParam, false);

            CameraInfo usingCamera;
            SetCallParam(deviceOption, out usingCamera);

            EStartFailReason reason = EStartFailReason.PLNK_START_FAIL_REASON_NONE;
            // Failure is logged at INFO, unlike MakeCall's ERROR, and reports the reason the SDK
            // returned.
            if (_planetKitCall == null || _planetKitCall.VerifyCall(_callParam, deviceOption, ref reason) == false)
            {
                Logger.Write(LogLevel.INFO, "Verify single call Failed");
                MessageManager.Send(new VoipEventMessage(VoipEventType.VOIPSingleCallResult, reason));
                return false;
            }

            state = VoipStates.InProgress;

            Logger.Write(LogLevel.INFO, "Verify single call successfully");

            // Unlike MakeCall, this path sets neither MediaType, m_Hwnd nor IsShowMicOffToast.
            SetUsingCamera(usingCamera);

            _isJoinWithMicOn = deviceOption.isAudioInputDeviceOn;
            _isJoinWithSpeakerOn = deviceOption.isAudioOutputDeviceOn;
            _isJoinWithCameraOn = deviceOption.isVideoDeviceOn;
            _isVideoVOIP = deviceOption.isVideoVOIP;
            return true;
        }

        public bool AcceptCall(VOIPDeviceOption deviceOption)
        {
            // AcceptCall reuses the SDK object and parameters from VerifyCall. It neither rebuilds
            // _callParam nor runs SetCallParam.
            Initialize();

            // No result message is sent in this case, unlike an SDK rejection below.
            if (_planetKitCall == null)
            {
                Logger.Write(LogLevel.INFO, "Accept single call Failed");
                return false;
            }

            EMediaType mediaType = deviceOption.isVideoVOIP ? EMediaType.PLNK_MEDIA_TYPE_AUDIOVIDEO : EMediaType.PLNK_MEDIA_TYPE_AUDIO;
            EStartFailReason reason = EStartFailReason.PLNK_START_FAIL_REASON_NONE;
            if (_planetKitCall.AcceptCall(mediaType, ref reason) == false)
            {
                Logger.Write(LogLevel.INFO, $"The result of accepting incoming voip call is failed with code is {reason}");
                MessageManager.Send(new VoipEventMessage(VoipEventType.VOIPSingleCallResult, reason));
                return false;
            }

            // A video call answered with the camera option off has its video paused at once rather
            // than left sending.
            if (mediaType == EMediaType.PLNK_MEDIA_TYPE_AUDIOVIDEO &&
                deviceOption.isVideoDeviceOn != true)
            {
                ToggleCamera(false);
                Logger.Write(LogLevel.INFO, "Pause video when accept with camera off");
            }

            state = VoipStates.InProgress;

            Logger.Write(LogLevel.INFO, "Accept single call successfully");

            // MediaType is recorded only after a successful accept.
            voipInfo.MediaType = deviceOption.isVideoVOIP ? EMediaType.PLNK_MEDIA_TYPE_AUDIOVIDEO : EMediaType.PLNK_MEDIA_TYPE_AUDIO;

            _isJoinWithMicOn = deviceOption.isAudioInputDeviceOn;
            _isJoinWithSpeakerOn = deviceOption.isAudioOutputDeviceOn;
            _isJoinWithCameraOn = deviceOption.isVideoDeviceOn;
            _isVideoVOIP = deviceOption.isVideoVOIP;
            return true;
        }

        public void Start()
        {
            // The peer starts with video enabled for a video call and paused otherwise.
            Peer peer = new Peer(UserId.Create(voipInfo.PeerId, ""));
            peer.videoStatusResult.videoStatus.eVideoState = _isVideoVOIP ? EVideoState.PLNK_VIDEO_STATE_ENABLED : EVideoState.PLNK_VIDEO_STATE_PAUSED;

            // TryAdd keeps any existing entry, so calling Start twice leaves the first Peer in
            // place. OnPeerVideoStatusUpdated only acts once the peer is in this map.
            participantMap.TryAdd(voipInfo.PeerId, peer);
            // Sent on the current thread rather than through MessageManager.Send.
            MessageManager.SendOnCurrentThread(new VoipEventMessage(VoipEventType.PeerConnect, voipInfo.PeerId, ""));
        }

        public void EndCall()
        {
            // Participant data is cleared before asking the SDK to end. Disposal of the SDK object
            // happens later, in OnCallDisconnect.
            Ioc.Default.GetService<ParticipantDataMgr>().ClearAllParticipantData();
            _planetKitCall?.End();
        }

        public void OnVideo(SVideoFrame pVideoFrame)
        {
            // Exceptions from forwarding a frame are logged and swallowed, so they never propagate
            // back into the SDK or capture callback.
            try
            {
                MessageManager.SendVideoFrame(pVideoFrame);
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.ERROR, $"Exception occurred in OnVideo: {ex.Message} - userId: {_callParam?.GetPeerUserId()}");
            }
        }

        private void OnCallConnect(CallConnectedParam pConnectedParam)
        {
            string userId = AppUtilities.GetWriterNo();
            // Both users get the media type decided when the call started. Device flags are
            // written only for the local user.
            Ioc.Default.GetService<ParticipantDataMgr>().UpdateUserMediaType(userId, VoipType.SingleCall, voipInfo.MediaType);
            Ioc.Default.GetService<ParticipantDataMgr>().UpdateUserMediaType(voipInfo.PeerId, VoipType.SingleCall, voipInfo.MediaType);

            Ioc.Default.GetService<ParticipantDataMgr>().UpdateUserDevice(userId, VoipType.SingleCall, Models.Participant.MultiDevice.Camera, _isJoinWithCameraOn);
            Ioc.Default.GetService<ParticipantDataMgr>().UpdateUserDevice(userId, VoipType.SingleCall, Models.Participant.MultiDevice.Mic, _isJoinWithMicOn);
            Ioc.Default.GetService<ParticipantDataMgr>().UpdateUserDevice(userId, VoipType.SingleCall, Models.Participant.MultiDevice.Speaker, _isJoinWithSpeakerOn);

            // ToggleMic(false) also sets IsShowMicOffToast, and voipInfo mirrors the off state for
            // the UI.
            if (_isJoinWithMicOn == false)
            {
                ToggleMic(false);
                voipInfo.IsMicOn = false;
            }

            // Speaker off silences peer audio through ToggleSpeaker.
            if (_isJoinWithSpeakerOn == false)
            {
                ToggleSpeaker(false);
                voipInfo.IsSpeakerOn = false;
            }

            // In a video call my video is paused if the camera was off at join time or the SDK has
            // no camera in use.
            if (voipInfo.MediaType == EMediaType.PLNK_MEDIA_TYPE_AUDIOVIDEO)
            {
                if (_isJoinWithCameraOn == false || _planetKitCall?.GetUsingCamera() == null)
                {
                    ToggleCamera(false);
                    voipInfo.IsVideoOn = false;
                }
            }

            // The connect parameters are forwarded only after the device states above are applied.
            MessageManager.Send<CallConnectedParam>(pConnectedParam);
        }

        private void OnCallWaitAnswer()
        {
            // Outgoing dial accepted by the server. No state changes here.
            Logger.Write(LogLevel.DEBUG, "Succeed to dial, waiting for accept");
        }

        private void OnCallVerified(CallVerifiedParam pVerifiedParam)
        {
            // Only logged. VerifyCall has already set the state.
            Logger.Write(LogLevel.DEBUG, "VOIP call verified");
        }

        private void OnCallPreparationFinished()
        {
            // Only logged.
            Logger.Write(LogLevel.DEBUG, "VOIP call preparation finished");
        }

        private void OnCallDisconnect(CallDisconnectedParam pParam)
        {
            // Teardown order matters. Handlers are unsubscribed first, the Closed state and End
            // message follow, then the call param, camera and SDK object are released, and
            // participant state is cleared last.
            Logger.Write(LogLevel.INFO, $"Planet single call disconnected, reason: {pParam.GetReason()}");

            SingleCallDisconnectedReason reasonInfo = new SingleCallDisconnectedReason() { Reason = (int)pParam.GetReason(), Frame = m_Hwnd };
            // System.Text.Json skips public fields by default. IncludeFields makes them serialize.
            string msgFrame = JsonSerializer.Serialize(reasonInfo, new JsonSerializerOptions { IncludeFields = true });

            // Unsubscribing before disposal means no further SDK event reaches this object during
            // teardown.
            ReleaseDelegate();
            MessageManager.Send(new VoipEventMessage(VoipEventType.End));
            state = VoipStates.Closed;

            Logger.Write(LogLevel.INFO, "End single call");

            _callParam?.Dispose();
            _callParam = null;
            Logger.Write(LogLevel.DEBUG, "Release _callParam");

            // The camera preview is stopped and the camera released for every disconnect reason.
            DeviceManager.VideoDeviceManager().StopCameraPreview();
            DeviceManager.VideoDeviceManager().ReleaseCamera();
            Logger.Write(LogLevel.DEBUG, "Release VideoDeviceManager AudioDeviceManager");

            // With _planetKitCall null, the next MakeCall, VerifyCall or AcceptCall builds a new
            // SDK object through Initialize.
            _planetKitCall?.Dispose();
            _planetKitCall = null;
            Logger.Write(LogLevel.DEBUG, "Dispose _planetKitCall");

            participantMap?.Clear();

            // The view receives the SDK's disconnect reason as DisconnectCode.
            MessageManager.Send(new VoipViewMessage() { Type = VoipViewMessage.MessageType.Disconnected, DisconnectCode = pParam.GetReason() });

            Ioc.Default.GetService<ParticipantDataMgr>().ClearAllParticipantData();
            Logger.Write(LogLevel.DEBUG, "Release ClearAllParticipantData");
        }

        private void OnEnableVideoResult(bool enableVideoResult)
        {
            // A failed result is ignored. On success an audio call is upgraded to audio+video and
            // the toolbar camera is toggled on the current thread. Any success also sends the
            // AudioToVideo view switch.
            if (enableVideoResult == true)
            {
                if (voipInfo.MediaType == EMediaType.PLNK_MEDIA_TYPE_AUDIO)
                {
                    voipInfo.MediaType = EMediaType.PLNK_MEDIA_TYPE_AUDIOVIDEO;
                    MessageManager.SendOnCurrentThread(new ToolbarViewMessage() { Type = ToolbarViewMessage.MessageType.ToggleCamera });
                }

                MessageManager.Send(new MediaViewMessage(MediaViewMessage.MessageType.AudioToVideo));
            }
        }

        private void OnVideoEnabledByPeerAndMyVideoPaused()
        {
            Peer peer = new Peer(UserId.Create(voipInfo.PeerId, ""));
            peer.videoStatusResult.videoStatus.eVideoState = EVideoState.PLNK_VIDEO_STATE_ENABLED;

            // The upgrade applies only to voice calls not already carrying video, so the
            // CallEnabledVideo event is sent at most once per upgrade.
            if (voipInfo.EType == VoipInfo.CallTypes.VOICE_CALL && voipInfo.MediaType != EMediaType.PLNK_MEDIA_TYPE_AUDIOVIDEO) /* Audio to Video upgrade */
            {
                voipInfo.MediaType = EMediaType.PLNK_MEDIA_TYPE_AUDIOVIDEO;
                MessageManager.Send(new VoipEventMessage(VoipEventType.CallEnabledVideo));
            }

            // The peer's camera is marked on whether or not the upgrade branch ran.
            Ioc.Default.GetService<ParticipantDataMgr>().UpdateUserDevice(voipInfo.PeerId, VoipType.SingleCall, Models.Participant.MultiDevice.Camera, true);
        }

        private void OnPeerVideoStatusUpdated(EVideoPauseReason videoPauseReason, bool isVideoPaused)
        {
            Logger.Write(LogLevel.INFO,
                $"OnPeerVideoStatusUpdated, userId:{voipInfo.PeerId}, " +
                $"video paused:{isVideoPaused}(reason:{videoPauseReason})");

            // Events are ignored while the peer id is null or the peer is not yet in
            // participantMap, which Start fills.
            if (voipInfo.PeerId == null || participantMap.ContainsKey(voipInfo.PeerId) == false)
                return;

            // The map entry and the participant data are both updated, so the peer's camera flag
            // is the inverse of paused.
            participantMap[voipInfo.PeerId].videoStatusResult.videoStatus.eVideoState = isVideoPaused == true ? EVideoState.PLNK_VIDEO_STATE_PAUSED : EVideoState.PLNK_VIDEO_STATE_ENABLED;
            Ioc.Default.GetService<ParticipantDataMgr>().UpdateUserDevice(voipInfo.PeerId, VoipType.SingleCall , Models.Participant.MultiDevice.Camera, !isVideoPaused);
        }

        private void OnPeerVideoPaused(EVideoPauseReason videoPauseReason)
        {
            // The SDK's pause reason is passed through for logging.
            OnPeerVideoStatusUpdated(videoPauseReason, true);
        }

        private void OnPeerVideoResumed()
        {
            // A resume carries no reason, so UNDEFINED is logged.
            OnPeerVideoStatusUpdated(EVideoPauseReason.PLNK_VIDEO_PAUSE_REASON_UNDEFINED, false);
        }

        /// <summary>
        /// Subscribed in Initialize, but the peer disabling video changes no state here.
        /// </summary>
        private void OnVideoDisabledByPeer(EMediaDisabledReason eReason)
        {
        }

        /// <summary>
        /// A peer hold is received and ignored.
        /// </summary>
        private void OnPeerHold(string szHoldReason)
        {
        }

        /// <summary>
        /// A peer unhold is received and ignored.
        /// </summary>
        private void OnPeerUnhold()
        {
        }

        /// <summary>
        /// Network loss for either side is received and ignored here. The countdown value is not
        /// used.
        /// </summary>
        private void OnNetworkUnavailable(bool bIsPeer, int nDisconnectAfterSec)
        {
        }

        /// <summary>
        /// Network recovery is received and ignored.
        /// </summary>
        private void OnNetworkReavailable(bool bIsPeer)
        {
        }

        private void OnPeerMicStatusUpdate(bool bMuted)
        {
            // The flag is inverted: a muted peer is recorded with the mic device off.
            Ioc.Default.GetService<ParticipantDataMgr>().UpdateUserDevice(voipInfo.PeerId, VoipType.SingleCall, Models.Participant.MultiDevice.Mic, !bMuted);
        }

        private void OnPeerMicMuted()
        {
            // Marks the peer's mic off.
            OnPeerMicStatusUpdate(true);
        }

        private void OnPeerMicUnmuted()
        {
            // Marks the peer's mic on.
            OnPeerMicStatusUpdate(false);
        }

        /// <summary>
        /// Mute requests from the peer are not acted on.
        /// </summary>
        private void OnMuteRequest(bool bEnableMute)
        {
        }

        /// <summary>
        /// Incoming data sessions are not opened.
        /// </summary>
        private void OnDataSessionIncoming(uint nStreamId, EDataSessionType eType)
        {
        }

        private void OnAudioDescriptionUpdate(System.Collections.Concurrent.ConcurrentDictionary<string, uint> speakingList)
        {
            // The SDK's speaking list is forwarded as-is to the view for audio-level display.
            MessageManager.Send(new VoipViewMessage
            {
                Type = VoipViewMessage.MessageType.AudioLevelUpdate,
                SpeakingList = speakingList,
            });
        }

        /// <summary>
        /// No Nvidia audio processing is offered in single calls, so toggling does nothing.
        /// </summary>
        public override void ToggleNvidiaAudioEnable()
        {
        }

        public override bool GetNvidiaAudioEnable()
        {
            // Always reports off, consistent with the empty toggle.
            return false;
        }

        /*
         *  이모지, 스티커 및 이모지 리액션 전송
        */
        public override void SendVoipReaction(string reactionType, Sticker sticker, List<string> targetUserIds, bool isOn)
        {
            // The reaction command is built even without an SDK object but sent only when one
            // exists. It travels as short data, and the send result is only logged.
            string voipOptions = CreateReactionCommand(reactionType, sticker, targetUserIds, isOn);
            if (_planetKitCall != null)
            {
                bool res = _planetKitCall.SendShortData(voipOptions);
                Logger.Write(LogLevel.INFO, $"SendShortData msg={voipOptions} ret={res}");
            }
        }
    }
}
