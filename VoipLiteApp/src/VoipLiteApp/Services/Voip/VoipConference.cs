/*
 * Runs one group voice and video conference on the PlanetKit conference API and keeps the app's
 * participant data and views in step with it. Initialize creates the conference object once and
 * wires its callbacks, StartConference builds the join parameters and joins, and later SDK
 * callbacks update participantMap, ParticipantDataMgr and the posted view and event messages.
 * Interpreter subgroups work as a chain of requests and result callbacks that share _subGroupName,
 * and ClovaNote recording state follows whether bot peers are present. OnConferenceDisconnect
 * unhooks, disposes and nulls the conference object, so nearly every public call becomes a no-op
 * or returns false until Initialize runs again.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using VoipLiteApp.Services.EventCenter;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Models.ChatRoom;
using NeLo2API;
using VoipLiteApp.Models.ClovaNote;
using VoipLiteApp.Models.Sticker;
using PlanetKitAPI;
using CommunityToolkit.Mvvm.DependencyInjection;
using VoipAppUtilities;
using Voip.Services.VOIP.SShare;
using VoipLiteTransport.Services;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using Logger = VoipLiteUtilities.LogUtil.Logger;
using LogLevel = VoipLiteUtilities.LogUtil.LogLevel;

namespace VoipLiteApp.Services.Voip;

using VoipLiteApp.Models.Participant;

/// <summary>
/// Conference-mode VoIP session built on VoipCommon. The shared fields it reads, such as voipInfo,
/// participantMap, state and the join flags, come from the base class; this class fills them from
/// conference join parameters and SDK callbacks.
/// </summary>
public sealed class VoipConference : VoipCommon
{
    /// <summary>
    /// Resolved from the Ioc container when the object is built; GetService returns null for an
    /// unregistered type, which is why GetMyDisplayName checks _myProfile before use.
    /// </summary>
    private readonly ProfileCard _myProfile = Ioc.Default.GetService<ProfileCard>();
    /// <summary>
    /// Gives InitTranslateMode the chat room info that decides whether the interpreter interface is
    /// registered.
    /// </summary>
    private readonly ChatRoomManager _chatRoomMgr = Ioc.Default.GetService<ChatRoomManager>();
    /// <summary>
    /// Join parameters for the current attempt; StartConference disposes and replaces them each
    /// time, and OnConferenceDisconnect disposes and clears them.
    /// </summary>
    private PlanetKitConferenceJoinParam _conferenceParam;
    /// <summary>
    /// Null until Initialize and null again after OnConferenceDisconnect; the null checks
    /// throughout the class rely on this to turn calls into no-ops between sessions.
    /// </summary>
    private PlanetKitConferenceAPI _planetKitConference;

    /// <summary>
    /// the subgroup name that the user subscribing to
    /// </summary>
    private string _subGroupName;

    /// <summary>
    /// Peers whose CustomUserType equals this value are flagged IsCNoteBot in
    /// ParsePeerInfoToUserData and tracked in _cNoteBotIds.
    /// </summary>
    private const uint CustomUserTypeCNoteBot = 1;

    /// <summary>
    /// Created once in the constructor and kept for the object's lifetime, across conference
    /// sessions.
    /// </summary>
    private readonly ClovaNoteAPI _clovaNoteApi;
    /// <summary>
    /// IDs of bot peers now in the main room; _isCNoteRecording turns true when this set is
    /// non-empty after a join batch and false once a leave batch empties it.
    /// </summary>
    private readonly HashSet<string> _cNoteBotIds = new HashSet<string>();
    /// <summary>
    /// Derived only from bot presence in OnParticipantIn and OnParticipantOut; starting a record
    /// request does not set it.
    /// </summary>
    private bool _isCNoteRecording = false;

    /// <summary>
    /// Filled by the permission callback; InitClovaNote restores all three defaults before each
    /// check.
    /// </summary>
    private bool _isCNoteRecordPermited = false;
    private string _cNotePreferenceLanguage = "en";
    private List<RecognitionLanguage> _cNoteRecordSupportLanguages = new List<RecognitionLanguage>();

    /// <summary>
    /// Receives the interpreter map parsed from room shared contents each time a peer changes them;
    /// a null handler is skipped.
    /// </summary>
    public Action<ConcurrentDictionary<long, Tuple<string, string>>> OnUpdateInterpreterList { get; set; }

    /// <summary>
    /// The conference object is left null here, so Initialize creates it lazily and StartConference
    /// always goes through Initialize first.
    /// </summary>
    public VoipConference()
    {
        _planetKitConference = null;
        _conferenceParam     = null;
        _clovaNoteApi        = new ClovaNoteAPI(voipInfo);
    }

    /// <summary>
    /// Sets the state to Initial on every call, but builds and wires the SDK object only while it
    /// is null, so calling it again within a session does not attach the handlers twice. ClovaNote
    /// state is reset on every call, clearing bot IDs and the recording flag.
    /// </summary>
    public override void Initialize()
    {
        // Voip State - Initial
        state = VoipStates.Initial;

        if (_planetKitConference == null)
        {
            _planetKitConference = new PlanetKitConferenceAPI();

            // The server URL must be set before any join is attempted on the new object.
            _planetKitConference.UpdateServerUrl(ServerConfig.PlanetServer);

            // The saved background and filter settings are applied to the fresh object so video
            // starts out with the user's chosen effects.
            _planetKitConference.SetBackgroundHideEffect(voipInfo.BackgroundSetting.BackgroundType,
                voipInfo.BackgroundSetting.BackgroundImagePath,
                false);
            _planetKitConference.SetFilter(voipInfo.BackgroundSetting.FilterType, voipInfo.BackgroundSetting.FilterPath);

            // Each handler added in this block is removed by the matching list in ReleaseDelegate;
            // adding one here without removing it there would leave it attached to a disposed
            // object.
            _planetKitConference.OnVideoEvent                     += OnVideo;
            _planetKitConference.OnConferenceConnectEvent         += OnConferenceConnect;
            _planetKitConference.OnConferenceDisconnectEvent      += OnConferenceDisconnect;
            _planetKitConference.OnPeerListUpdateEvent            += OnPeerListUpdate;
            _planetKitConference.OnPeerVideoUpdateEvent           += OnPeerVideoUpdate;
            _planetKitConference.OnPeersMicMutedEvent             += OnPeersMicMuted;
            _planetKitConference.OnPeersMicUnmutedEvent           += OnPeersMicUnmuted;
            _planetKitConference.OnMuteRequestEvent               += OnMuteRequest;
            _planetKitConference.OnShortDataReceivedEvent         += OnShortDataReceived;
            _planetKitConference.OnEnableVideoResultEvent         += OnEnableVideoResult;
            _planetKitConference.OnPauseMyVideoResultEvent        += OnPauseMyVideoResult;
            _planetKitConference.OnResumeMyVideoResultEvent       += OnResumeMyVideoResult;
            _planetKitConference.OnAudioDescriptionUpdateEvent    += OnAudioDescriptionUpdate;
            _planetKitConference.OnPeerSetRoomSharedContentsEvent += OnPeerSetRoomSharedContents;
            _planetKitConference.OnSubscribeSubGroupResultEvent   += OnSubscribeSubGroupResult;
            _planetKitConference.OnUnSubscribeSubGroupResultEvent += OnUnSubscribeSubGroupResult;
            _planetKitConference.OnAudioTagSubGroupResultEvent    += OnAudioTagSubGroupResult;
            _planetKitConference.OnAudioSendChangeSubGroupResultEvent +=
                OnAudioSendChangeSubGroupResult;
            _planetKitConference.OnAudioSendChangeMainRoomResultEvent +=
                OnAudioSendChangeMainRoomResult;
            _planetKitConference.OnEnableSubGroupAutoVolumeControlEvent +=
                OnEnableSubGroupAutoVolumeControl;
            _planetKitConference.OnDisableSubGroupAutoVolumeControlEvent +=
                OnDisableSubGroupAutoVolumeControl;
            _planetKitConference.OnSetRoomSharedContentsResultEvent +=
                OnSetRoomSharedContentsResult;

            // The screen share module is bound to this particular conference instance, so it is
            // re-bound whenever a new instance is created and released in ReleaseDelegate.
            VoipSShare.SetPlanetSShareModule(new VoipPlanetSShare(_planetKitConference));
            VoipSShare.Initialize();

            InitDeviceDelegate();
        }

        // Runs even when the conference object already existed, so every Initialize re-checks
        // record permission.
        InitClovaNote();
    }

    public bool IsInitialized()
    {
        // True from Initialize until OnConferenceDisconnect disposes and nulls the object.
        return _planetKitConference != null;
    }

    /// <summary>
    /// Mirrors the subscription list in Initialize and also releases screen share and device
    /// handlers; it leaves the object itself alive, so OnConferenceDisconnect disposes it
    /// afterwards.
    /// </summary>
    public override void ReleaseDelegate()
    {
        if (_planetKitConference != null)
        {
            _planetKitConference.OnVideoEvent                     -= OnVideo;
            _planetKitConference.OnConferenceConnectEvent         -= OnConferenceConnect;
            _planetKitConference.OnConferenceDisconnectEvent      -= OnConferenceDisconnect;
            _planetKitConference.OnPeerListUpdateEvent            -= OnPeerListUpdate;
            _planetKitConference.OnPeerVideoUpdateEvent           -= OnPeerVideoUpdate;
            _planetKitConference.OnPeersMicMutedEvent             -= OnPeersMicMuted;
            _planetKitConference.OnPeersMicUnmutedEvent           -= OnPeersMicUnmuted;
            _planetKitConference.OnMuteRequestEvent               -= OnMuteRequest;
            _planetKitConference.OnShortDataReceivedEvent         -= OnShortDataReceived;
            _planetKitConference.OnEnableVideoResultEvent         -= OnEnableVideoResult;
            _planetKitConference.OnPauseMyVideoResultEvent        -= OnPauseMyVideoResult;
            _planetKitConference.OnResumeMyVideoResultEvent       -= OnResumeMyVideoResult;
            _planetKitConference.OnAudioDescriptionUpdateEvent    -= OnAudioDescriptionUpdate;
            _planetKitConference.OnPeerSetRoomSharedContentsEvent -= OnPeerSetRoomSharedContents;
            _planetKitConference.OnSubscribeSubGroupResultEvent   -= OnSubscribeSubGroupResult;
            _planetKitConference.OnUnSubscribeSubGroupResultEvent -= OnUnSubscribeSubGroupResult;
            _planetKitConference.OnAudioTagSubGroupResultEvent    -= OnAudioTagSubGroupResult;
            _planetKitConference.OnAudioSendChangeSubGroupResultEvent -=
                OnAudioSendChangeSubGroupResult;
            _planetKitConference.OnAudioSendChangeMainRoomResultEvent -=
                OnAudioSendChangeMainRoomResult;
            _planetKitConference.OnEnableSubGroupAutoVolumeControlEvent -=
                OnEnableSubGroupAutoVolumeControl;
            _planetKitConference.OnDisableSubGroupAutoVolumeControlEvent -=
                OnDisableSubGroupAutoVolumeControl;
            _planetKitConference.OnSetRoomSharedContentsResultEvent -=
                OnSetRoomSharedContentsResult;

            VoipSShare.Release();
            DeInitDeviceDelegate();
        }
    }

    /// <summary>
    /// Returns false when the SDK refuses the join; true only means the join request was accepted,
    /// and the media session is set up later in OnConferenceConnect using the flags recorded at the
    /// end of this method.
    /// </summary>
    public bool StartConference(VOIPDeviceOption deviceOption)
    {
        // After a previous disconnect the object is null, so this call creates and wires a new one
        // before the join.
        Initialize();

        // Disposes parameters left from an earlier attempt so they are not leaked when replaced.
        if (_conferenceParam != null)
        {
            _conferenceParam.Dispose();
            _conferenceParam = null;
        }

        // initialize conference params
        string serviceId;

        // A service ID carried in voipInfo wins; the configured one is the fallback, and the
        // chosen value serves as both user and room service ID below.
        if (!string.IsNullOrEmpty(voipInfo.PlanetServiceId))
        {
            serviceId = voipInfo.PlanetServiceId;
        }
        else
        {
            serviceId = ConfigEnv.PlanetServiceId;
        }

        // The user is identified by the writer number and the room by voipInfo.ChannelId.
        _conferenceParam = new PlanetKitConferenceJoinParam(
            AppUtilities.GetWriterNo(),
            serviceId,
            "KR",
            voipInfo.ChannelId,
            serviceId,
            ConfigEnv.SlaKey,
            IntPtr.Zero);

        _conferenceParam.SetRoomId(voipInfo.ChannelId);
        _conferenceParam.SetRoomServiceId(serviceId);
        _conferenceParam.SetAppServerData(ConfigEnv.DefaultStid);
        _conferenceParam.SetAudioDescriptionInfo(true, 500);
        _conferenceParam.SetIsVideoCall(deviceOption.isVideoVOIP);
        _conferenceParam.SetEnableStatistics(true);

        // When video conferences are forced on, joining is allowed even without a microphone.
        if (AppUtilities.IsVideoConferenceForceOn())
        {
            _conferenceParam.SetAllowConferenceWithoutMic(true);
        }

        // MediaType is derived from the join parameters and then read by IsCameraOn,
        // OnConferenceConnect and OnEnableVideoResult.
        voipInfo.MediaType = _conferenceParam.IsVideoCall()
            ? EMediaType.PLNK_MEDIA_TYPE_AUDIOVIDEO
            : EMediaType.PLNK_MEDIA_TYPE_AUDIO;

        // APIOS-965 add for Polycom device
        string displayName = GetMyDisplayName();
        // The name comes from GetMyDisplayName's fallback chain and is sent with the join so other
        // devices can show it.
        _conferenceParam.SetDisplayName(displayName);

        // APIOS-983
        DeviceManager.AudioDeviceManager().SelectMic(voipInfo.SelectedMicId);
        // The chosen microphone and speaker are applied before joining so the session opens on
        // them.
        DeviceManager.AudioDeviceManager().SelectSpeaker(voipInfo.SelectedSpeakerId);
        CameraInfo cameraInfo = null;
        // A missing camera is only logged: the join goes on with cameraInfo null, SetUsingCamera
        // receives null, and OnConferenceConnect later turns video off because no camera is in
        // use.
        if (voipInfo.IsVideoOn)
        {
            cameraInfo = DeviceManager.VideoDeviceManager().GetSelectedCamera();
            if (cameraInfo == null)
            {
                Logger.Write(LogLevel.FATAL,
                    "Lack of camera. Still could join a existing voip conference.",
                    ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);

                // NOTE:
                // No need to return, still could join a exist conference
            }
        }

        _conferenceParam.SetInitVideoState(voipInfo.IsVideoOn);
        _conferenceParam.SetMaxSendLinkBandwidth((uint) voipInfo.VoipUpBandWidth);
        _conferenceParam.SetMaxReceiveLinkBandwidth((uint) voipInfo.VoipDownBandWidth);

        // Hardware video codecs are requested globally before the join, not per conference.
        PlanetKitUtilities.SetUseVideoHWCodecIfSupport(true);


        // Passed by ref so the SDK can fill in the reason when the join fails; it stays NONE on
        // success.
        EStartFailReason startFailReason = EStartFailReason.PLNK_START_FAIL_REASON_NONE;

        // On failure End clears peer and participant data and ends the SDK session, the result
        // event carries the fail reason to listeners on this thread, and the state stays as
        // Initialize left it.
        if (!_planetKitConference.JoinConference(_conferenceParam, ref startFailReason))
        {
            End();
            MessageManager.SendOnCurrentThread(new VoipEventMessage(
                VoipEventType.VOIPStartConferenceResult,
                startFailReason));
            Logger.Write(LogLevel.ERROR, $"Join conference failed:: {startFailReason.ToString()}", ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
            return false;
        }
        else
        {
            // Voip State - InProgress
            state = VoipStates.InProgress;
            Logger.Write(LogLevel.DEBUG, "join conference successfully", ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
        }

        // Runs only after a successful join; the interpreter interface is registered only when the
        // channel's chat room is an interpreter room.
        InitTranslateMode();

        SetUsingCamera(cameraInfo);

        // record vedio/audio IO status when join conference
        _isJoinWithCameraOn = deviceOption.isVideoDeviceOn;
        _isJoinWithMicOn = deviceOption.isAudioInputDeviceOn;
        _isJoinWithSpeakerOn = deviceOption.isAudioOutputDeviceOn;
        // Joining with the mic off arms the mic-off toast straight away.
        IsShowMicOffToast = !_isJoinWithMicOn;

        // A new session starts with no subgroup recorded, so interpreter logic does not see one
        // from the last session.
        _subGroupName = "";

        return true;
    }

    /// <summary>
    /// Skips a duplicate request: if the peer is already requesting video at the same resolution,
    /// it returns false without calling the SDK. For example, two calls for one peer at the same
    /// resolution send one request, while a later call at another resolution goes through and
    /// overwrites the stored one. A peer with no participant data is still requested, but nothing
    /// is recorded for it.
    /// </summary>
    public override bool RequestPeerVideo(string peerId, EVideoResolution videoResolution)
    {
        if (_planetKitConference == null)
            return false;

        var participantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>();
        UserData participantData = participantDataMgr.GetParticipantData(new Tuple<string, VoipType>(peerId, participantDataMgr.GetVoipType())); 
        if (participantData != null && participantData.IsRequestingVideo && participantData.VideoResolution == videoResolution)
        {
            return false;
        }
        Logger.Write(LogLevel.DEBUG, $"RequestPeerVideo, peerId={peerId}, videoResolution={videoResolution}",
            ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
        var ret = _planetKitConference.RequestPeerVideo(peerId, videoResolution);
        // Participant data is updated only after the SDK accepts the request, so a failed request
        // can be retried with the same arguments.
        if (ret)
        {
            if (participantData != null)
            {
                participantData.VideoResolution = videoResolution;
                participantData.IsRequestingVideo = true;
            }
        }
        else
        {
            Logger.Write(LogLevel.FATAL, $"RequestPeerVideo failed, peerId={peerId}, videoResolution={videoResolution}",
                ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
        }

        return ret;
    }

    /// <summary>
    /// Returns false without calling the SDK when the peer's data shows no active request; a peer
    /// with no participant data is still stopped.
    /// </summary>
    public override bool StopPeerVideo(string peerId)
    {
        if (_planetKitConference == null)
            return false;

        var participantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>();
        UserData participantData = participantDataMgr.GetParticipantData(new Tuple<string, VoipType>(peerId, participantDataMgr.GetVoipType())); 
        if (participantData != null && participantData.IsRequestingVideo == false)
        {
            return false;
        }
        Logger.Write(LogLevel.DEBUG, $"StopPeerVideo, peerId={peerId}", ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
        var ret = _planetKitConference.StopPeerVideo(peerId);
        if (ret)
        {
            if (participantData != null)
            {
                // The -1 cast marks no requested resolution, and with the flag cleared the next
                // RequestPeerVideo for this peer is not seen as a duplicate.
                participantData.VideoResolution = (EVideoResolution)(-1);
                participantData.IsRequestingVideo = false;
            }
        }
        else
        {
            Logger.Write(LogLevel.FATAL, $"StopPeerVideo failed, peerId={peerId}",
                ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
        }

        return ret;
    }

    public override bool ToggleCamera(bool isOn)
    {
        // The camera is switched by pausing and resuming my video, not by enabling or disabling
        // video send.
        return isOn ? ResumeMyVideo() : PauseMyVideo();
    }

    public override bool ToggleMic(bool isOn)
    {
        if (_planetKitConference == null)
            return false;

        bool ret;

        // Muting also arms the mic-off toast; unmuting leaves the flag as it was.
        if (!isOn)
        {
            ret = _planetKitConference.MuteMyAudio();
            IsShowMicOffToast = true;
        }
        else
        {
            ret = _planetKitConference.UnmuteMyAudio();
        }

        string msg = "Toggle Mic: " + (isOn ? "ON" : "OFF");
        msg += ", Result: " + ret.ToString();
        Logger.Write(LogLevel.DEBUG, msg, ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);

        return ret;
    }

    public override bool ToggleSpeaker(bool isOn)
    {
        if (_planetKitConference == null)
            return false;

        // The speaker is switched by silencing all peer audio, so isOn false maps to silence true.
        var ret = _planetKitConference.SilencePeerAudio(!isOn);

        string msg = "Toggle Speaker: " + (isOn ? "ON" : "OFF");
        msg += ", Result: " + ret.ToString();
        Logger.Write(LogLevel.DEBUG, msg, ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);

        return ret;
    }

    public override bool IsCameraOn()
    {
        if (_planetKitConference == null)
            return false;

        // An audio-only session reports the camera off whatever the pause state is.
        if (voipInfo.MediaType == EMediaType.PLNK_MEDIA_TYPE_AUDIO)
            return false;

        return !_planetKitConference.IsMyVideoPaused();
    }

    public override bool IsMicOn()
    {
        // False when no conference exists, otherwise the inverse of the SDK's mute state.
        return _planetKitConference != null && !_planetKitConference.IsMyAudioMuted();
    }

    public override bool IsSpeakerOn()
    {
        // False when no conference exists, otherwise the inverse of the SDK's peer silence state.
        return _planetKitConference != null && !_planetKitConference.IsPeerAudioSilenced();
    }

    public override bool EnableVideoSend()
    {
        if (_planetKitConference == null)
            return false;
        return _planetKitConference.EnableVideoSend();
    }

    public override bool DisableVideoSend()
    {
        if (_planetKitConference == null)
            return false;
        return _planetKitConference.DisableVideoSend();
    }

    public override bool PauseMyVideo()
    {
        if (_planetKitConference == null)
            return false;
        return _planetKitConference.PauseMyVideo();
    }

    /// <summary>
    /// The camera rotation is reset after every resume attempt, whether or not the resume
    /// succeeded.
    /// </summary>
    public override bool ResumeMyVideo()
    {
        if (_planetKitConference == null)
            return false;
        var ret = _planetKitConference.ResumeMyVideo();
        DeviceManager.InitCameraRotation();
        return ret;
    }

    /// <summary>
    /// Does nothing when no conference exists; otherwise it hands the camera, possibly null, to the
    /// SDK and resets rotation.
    /// </summary>
    public override void SetUsingCamera(CameraInfo cameraInfo)
    {
        if (_planetKitConference != null)
        {
            _planetKitConference.SetUsingCamera(cameraInfo);
            DeviceManager.InitCameraRotation();
        }
    }

    public override void SetBackgroundHideEffect(BackgroundVirtualStyle type, string imagePath, bool isMirror)
    {
        if (_planetKitConference != null)
        {
            _planetKitConference.SetBackgroundHideEffect(type, imagePath, isMirror);
        }
    }

    public override void SetFilter(FilterStyle type, string imagePath)
    {
        if (_planetKitConference != null)
        {
            _planetKitConference.SetFilter(type, imagePath);
        }
    }

    public override void SetNoiseSuppressor(bool isEnable)
    {
        if (_planetKitConference != null)
        {
            _planetKitConference.SetNoiseSuppressor(isEnable);
        }
    }

    /// <summary>
    /// A speaker change is passed to the screen share module's audio share speaker, a camera change
    /// goes to ChangeCamera, and other device types are ignored; nothing happens without a
    /// conference.
    /// </summary>
    public override void ChangeDevice(Models.Participant.MultiDevice deviceType)
    {
        if (_planetKitConference != null)
        {
            if (deviceType == Models.Participant.MultiDevice.Speaker)
            {
                GetSShareModule().SetAudioShareSpeaker(voipInfo.SelectedSpeakerId);
            }
            else if (deviceType == Models.Participant.MultiDevice.Camera)
            {
                ChangeCamera();
            }
        }
    }

    /// <summary>
    /// Only reached from ChangeDevice, which has already checked that the conference exists.
    /// </summary>
    private void ChangeCamera()
    {
        // While switching to video preview the camera is left alone, and the method returns before
        // touching the SDK.
        if (voipInfo.IsSwitchToVideoPreviewing)
        {
            // WS-1851 update no need to setUsingCamera when preview is still alive
            // NOTE: move preview start/stop so the issue wasn't raised
            return;
        }

        _planetKitConference.SetUsingCamera(DeviceManager.VideoDeviceManager().GetSelectedCamera());

        // The SDK is asked what camera it is using after the switch, instead of trusting the
        // selection; if none is in use, video is paused, and my camera is marked off in
        // participant data only when the pause succeeded.
        if (_planetKitConference.GetUsingCamera() == null)
        {
            if (ToggleCamera(false))
            {
                var participantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>();
                participantDataMgr.UpdateUserDevice(AppUtilities.GetWriterNo(),
                    participantDataMgr.GetVoipType(),
                    Models.Participant.MultiDevice.Camera,
                    false);
            }
            Logger.Write(LogLevel.FATAL,
                "ChangeDevice: Failed to get new selected video device.",
                ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
        }
        else
        {
            DeviceManager.InitCameraRotation();
        }
    }

    /// <summary>
    /// Fills the caller's statistics through the ref argument; returns false without touching it
    /// when no conference exists.
    /// </summary>
    public override bool GetStatisticsInfo(ref Statistics statistics)
    {
        if (_planetKitConference == null)
            return false;
        return _planetKitConference.GetStatisticsInfo(ref statistics);
    }

    /// <summary>
    /// Starts from a resource string and replaces it in order: a guest login uses the profile info
    /// found by voipInfo.UserIdNo; otherwise the profile card name is used unless the card is null
    /// or its name equals that same resource string, in which case the profile info is tried. If no
    /// source gives a name, the resource string is returned.
    /// </summary>
    private string GetMyDisplayName()
    {
        // fleet member is 'Guest' for Polycom
        string nickName = ResourceManager.GetValueByUid("profile_linewm_withdraw_name");

        if (voipInfo.IsGuestLogin)
        {
            var myProfileInfo = Ioc.Default.GetService<ParticipantDataMgr>()
                .GetProfileUserInfo(voipInfo.UserIdNo);
            if (myProfileInfo != null)
            {
                nickName = myProfileInfo.GetName();
            }
        }
        else
        {
            if (_myProfile != null &&
                _myProfile.GetName(true) !=
                ResourceManager.GetValueByUid("profile_linewm_withdraw_name"))
            {
                nickName = _myProfile.GetName(true);
            }
            else
            {
                var myProfileInfo = Ioc.Default.GetService<ParticipantDataMgr>()
                    .GetProfileUserInfo(voipInfo.UserIdNo);
                if (myProfileInfo != null)
                {
                    nickName = myProfileInfo.GetName();
                }
            }
        }

        Logger.Write(LogLevel.DEBUG,
            $"[Polycom] Set display name to Polycom device via param: {nickName}",
            ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);

        return nickName;
    }

    private void InitTranslateMode()
    {
        // Looks up the chat room by channel number; an unknown room registers nothing.
        var chatRoom = _chatRoomMgr.GetChatRoomInfo(voipInfo.ChannelNo);
        if (chatRoom != null && chatRoom.IsInterpreterRoom())
        {
            _planetKitConference.RegisterInterpreterInterface();
        }
    }

    /// <summary>
    /// Stops video for each peer whose video is not paused, then clears the peer map, bot IDs and
    /// participant data, and finally ends the SDK session. StopPeerVideo reads participant data to
    /// skip peers without a request, so it must run before ClearAllParticipantData.
    /// </summary>
    public void End()
    {
        foreach (var peer in participantMap.Values)
        {
            // A peer with no video status gives null here, which is not PAUSED, so it is included;
            // StopPeerVideo returns false without calling the SDK once the conference is null.
            if (peer?.videoStatusResult?.videoStatus?.eVideoState != EVideoState.PLNK_VIDEO_STATE_PAUSED)
                StopPeerVideo(peer?.GetUserID()?.GetID());
        }
        participantMap.Clear();
        _cNoteBotIds.Clear();
        Ioc.Default.GetService<ParticipantDataMgr>()?.ClearAllParticipantData();
        _planetKitConference?.End();
    }

    /// <summary>
    /// Each frame is forwarded to MessageManager; an exception is logged here so it does not
    /// propagate back into the SDK callback.
    /// </summary>
    public void OnVideo(SVideoFrame pVideoFrame, UserId userId)
    {
        try
        {
            MessageManager.SendVideoFrame(pVideoFrame);
        }
        catch (Exception ex)
        {
            Logger.Write(LogLevel.ERROR, $"Exception occurred in OnVideo: {ex.Message} - local user: {_myProfile.ContactNo}",
                ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
        }
    }

    /// <summary>
    /// The JSON is passed through as given; peers receive it in OnPeerSetRoomSharedContents and the
    /// outcome arrives in OnSetRoomSharedContentsResult.
    /// </summary>
    public void SetShareContents(string sharedContents)
    {
        if (_planetKitConference != null)
        {
            Logger.Write(LogLevel.DEBUG, "Set share contents, the contents JSON is " + sharedContents,
                ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
            _planetKitConference.SetRoomSharedContents(sharedContents);
        }
    }

    /// <summary>
    /// Null is stored as an empty string, so callers comparing against the current name never see
    /// null.
    /// </summary>
    public void SetCurrentSubGroupName(string name)
    {
        if (name != null)
        {
            _subGroupName = name;
            Logger.Write(LogLevel.DEBUG,
                "Record the last SubGroup name, the name is \"" + _subGroupName +
                "\", it will be unsubscribe.",
                ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
        }
        else
        {
            _subGroupName = "";
            Logger.Write(LogLevel.DEBUG,
                "Record the last subgroup name, the name is empty, means it didn't subscribe any SubGroup",
                ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
        }
    }

    public string GetCurrentSubGroupName()
    {
        return _subGroupName;
    }

    public void SetMeAsInterpreter(string language, bool wasInterpreter)
    {
        if (_planetKitConference == null)
            return;

        // An empty language cannot name a subgroup, so the call is ignored.
        if (string.IsNullOrEmpty(language))
            return;

        Logger.Write(LogLevel.DEBUG,
            $"Set me as an interpreter, the translate language is \"{language}\"," +
            $"i used to be an interpreter is {wasInterpreter}",
            ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);

        if (wasInterpreter)
        {
            if (language == GetCurrentSubGroupName())
            {
                Logger.Write(LogLevel.DEBUG,
                    "The interpreter language has no change, return.",
                    ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
                return;
            }
        }
        else
        {
            if (language == GetCurrentSubGroupName())
            {
                Logger.Write(LogLevel.DEBUG,
                    "Subscribe to SubGroup name is \"" + language + "\".",
                    ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
                _planetKitConference.SubscribeSubGroup(language);
                return;
            }
        }

        Logger.Write(LogLevel.DEBUG, "Set my audio to MainRoom.",
            ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
        _planetKitConference.SetAudioSendMainRoom();

        Logger.Write(LogLevel.DEBUG,
            "Subscribe to SubGroup name is \"" + language + "\".",
            ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
        _planetKitConference.SubscribeSubGroup(language);
    }

    public void SetMeAsNormalUser(string language, bool wasInterpreter)
    {
        if (_planetKitConference == null)
            return;

        Logger.Write(LogLevel.DEBUG,
            $"Set me as a normal use, the listen language is \"{language}\", " +
            $"i used to be a interpreter is {wasInterpreter}",
            ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);

        if (!wasInterpreter && language == GetCurrentSubGroupName())
        {
            Logger.Write(LogLevel.DEBUG,
                "The listen language has no change, return.",
                ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
            return;
        }

        // Its result callback unsubscribes the recorded subgroup, which takes a former interpreter
        // out of the group they were speaking into.
        _planetKitConference.SetAudioSendMainRoom();

        if (!string.IsNullOrEmpty(language))
        {
            Logger.Write(LogLevel.DEBUG,
                "Subscribe to SubGroup name is \"" + language + "\".",
                ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
            _planetKitConference.SubscribeSubGroup(language);
        }
        else
        {
            Logger.Write(LogLevel.DEBUG,
                "Tag audio send subgroup of main room, the SubGroup name is \"" +
                language + "\".",
                ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
            _planetKitConference.AudioTagSubGroup(language);
        }
    }

    /// <summary>
    /// Runs once media is connected and applies the off states recorded in StartConference, because
    /// the join does not apply them. Video is also turned off when no camera is in use, as when the
    /// camera was missing at join time. Then the local user is added to participant data as a group
    /// call member.
    /// </summary>
    private void OnConferenceConnect()
    {
        // Disable audio if it's off before starting the media stream
        if (_isJoinWithMicOn == false)
        {
            ToggleMic(false);
            voipInfo.IsMicOn = false;
        }

        if (_isJoinWithSpeakerOn == false)
        {
            ToggleSpeaker(false);
            voipInfo.IsSpeakerOn = false;
        }

        // Disable video if it's off before starting the media stream
        if (voipInfo.MediaType == EMediaType.PLNK_MEDIA_TYPE_AUDIOVIDEO)
        {
            // Only audio-video sessions are checked; an audio-only session has no video to pause.
            if (_isJoinWithCameraOn == false ||
                _planetKitConference?.GetUsingCamera() == null)
            {
                ToggleCamera(false);
                voipInfo.IsVideoOn = false;
            }
        }

        // The local user is added here rather than through OnParticipantIn, using the writer
        // number as ID and the mic and video states just settled.
        UserData participantData = new UserData();
        participantData.UserId = AppUtilities.GetWriterNo();
        voipInfo.EType = VoipInfo.CallTypes.GroupCall;
        participantData.VoipType = VoipType.GroupCall;
        participantData.MediaType = voipInfo.MediaType;
        participantData.IsVideoOn = voipInfo.IsVideoOn;
        participantData.IsMicOn = voipInfo.IsMicOn;
        Ioc.Default.GetService<ParticipantDataMgr>().AddParticipantData(participantData);
    }

    /// <summary>
    /// Tears the session down in order: unhook handlers, release the camera, dispose join
    /// parameters, announce End, mark the state Closed, then dispose and null the conference so
    /// IsInitialized turns false and the next Initialize builds a new one. Peer and bot state is
    /// cleared, and the view gets the disconnect reason.
    /// </summary>
    private void OnConferenceDisconnect(ConferenceDisconnectedParam param)
    {
        Logger.Write(LogLevel.DEBUG, $"Plannet conference disconnected, reason: {param.GetReason()}",
            ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
        ReleaseDelegate();
        DeviceManager.VideoDeviceManager().ReleaseCamera();
        _conferenceParam?.Dispose();
        _conferenceParam = null;

        MessageManager.Send(new VoipEventMessage(VoipEventType.End));

        // Voip State - Closed
        state = VoipStates.Closed;

        Logger.Write(LogLevel.DEBUG, "end conference", ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);

        _planetKitConference?.Dispose();
        _planetKitConference = null;

        participantMap?.Clear();
        _cNoteBotIds.Clear();
        MessageManager.Send(new VoipViewMessage(){Type=VoipViewMessage.MessageType.Disconnected,DisconnectCode=param.GetReason()});
    }

    /// <summary>
    /// Updates without a subgroup object are ignored entirely, and updates for a named subgroup are
    /// only logged. Only main-room changes, whose subgroup name is null or empty, add or remove
    /// participants.
    /// </summary>
    private void OnPeerListUpdate(ConferencePeerUpdateParam pParam)
    {
        if (pParam.GetSubgroup() == null)
            return;

        List<Peer> addedParticipants = pParam.GetAddedPeer();
        List<Peer> removedParticipants = pParam.GetRemovedPeer();
        string affectSubGroupName = pParam.GetSubgroup().GetSubgroupName();
        Logger.Write(LogLevel.DEBUG, 
            $"OnConferencePeerUpdate added: {addedParticipants.Count}, removed: {removedParticipants.Count} " +
            $"(SubGroupName:{affectSubGroupName})", ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);

        // Just add/del the peer of MainRoom
        if (!string.IsNullOrEmpty(affectSubGroupName))
            return;
            
        if (addedParticipants.Count > 0)
            OnParticipantIn(addedParticipants);
        if (removedParticipants.Count > 0)
            OnParticipantOut(removedParticipants);
    }

    private void OnPeerVideoUpdate(ConferenceVideoUpdateParam param)
    {
        OnParticipantUpdate(param);
    }

    /// <summary>
    /// Maps an SDK peer to participant data. Bot peers are always shown with mic on and video off.
    /// For others the mic follows the mute state and video is on unless paused, then forced off
    /// unless the media type is AUDIOVIDEO or VIDEO. For example, an audio-only peer with no video
    /// status starts as video on, because null is not PAUSED, and the media check turns it off.
    /// </summary>
    private static UserData ParsePeerInfoToUserData(Peer peerInfo)
    {
        UserData participantData = new UserData();
        participantData.UserId = peerInfo.GetUserID()?.GetID();
        participantData.UserName = peerInfo.GetDisplayName() == null ? "" : peerInfo.GetDisplayName();
        participantData.UserIP = peerInfo.GetSipLocalIP() == null ? "" : peerInfo.GetSipLocalIP();

        participantData.VoipType = VoipType.GroupCall;
        participantData.MediaType = peerInfo.GetMediaType();
        participantData.IsCNoteBot = peerInfo.CustomUserType() == CustomUserTypeCNoteBot;
        if (participantData.IsCNoteBot)
        {
            participantData.IsMicOn = true;
            participantData.IsVideoOn = false;
        }
        else
        {
            participantData.IsMicOn = !peerInfo.IsAudioMuted();
            participantData.IsVideoOn = !(peerInfo.videoStatusResult?.videoStatus?.eVideoState ==
                                          EVideoState.PLNK_VIDEO_STATE_PAUSED);

            bool voipMedia = (participantData.MediaType != EMediaType.PLNK_MEDIA_TYPE_AUDIOVIDEO &&
                              participantData.MediaType != EMediaType.PLNK_MEDIA_TYPE_VIDEO);
            if (voipMedia)
            {
                participantData.IsVideoOn = false;
            }
        }

        return participantData;
    }

    /// <summary>
    /// For each peer with an ID it adds a video receiver, builds participant data, records bots and
    /// stores the peer in participantMap if new. The PeerConnect event lists only newly added IDs,
    /// joined with commas and possibly empty, while ParticipantDataMgr receives every parsed peer,
    /// duplicates included. For example, new peer A with already known peer B gives the event "A"
    /// but passes both to the manager.
    /// </summary>
    private void OnParticipantIn(List<Peer> peerInfoList)
    {
        List<UserData> participants = new List<UserData>();
        var addedParticipantIds = new List<string>();
        foreach (var peer in peerInfoList)
        {
            string peerId = peer?.GetUserID()?.GetID();
            if (!string.IsNullOrEmpty(peerId))
            {
                _planetKitConference.AddPeerVideoReceiver(peer.GetUserID());

                string msg =
                    $"New peerId: {peerId}, " +
                    $"displayName: {peer.GetDisplayName()}" +
                    $"serviceId: {peer.GetUserID().GetServiceID()}, " +
                    $"equimentType: {peer.GetUserEquipmentType()}, " +
                    $"planetKitUserType: {peer.PlanetKitUserType()}, " +
                    $"customUserType: {peer.CustomUserType()} " +
                    $"isAudioMuted: {peer.IsAudioMuted()}";
                Logger.Write(LogLevel.DEBUG, msg, ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);

                UserData participantData = ParsePeerInfoToUserData(peer);
                participants.Add(participantData);
                if (participantData.IsCNoteBot)
                {
                    _cNoteBotIds.Add(peerId);
                }

                // A peer already in the map is logged and not re-added, but its parsed data and
                // bot status above are still kept.
                if (participantMap.ContainsKey(peerId))
                {
                    Logger.Write(LogLevel.FATAL,
                        "Ignore add participant peerId: " + peerId +
                        ", already exists!",
                        ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
                }
                else
                {
                    participantMap.TryAdd(peerId, peer);
                    addedParticipantIds.Add(peerId);
                    
                    // EdgeCase || * : Get participantInfo via API per 1/2 seconds.
                    // If the 'PeerVideoUpdate' func called before the 'videoStatusResult' created, this case will happen.
                    // This issue will occur only the new participant.
                    if (peer.videoStatusResult?.videoStatus != null)
                    {
                        participantMap[peerId].videoStatusResult.videoStatus.eVideoState = peer.videoStatusResult.videoStatus.eVideoState;
                    }
                }
            }
        }
        MessageManager.SendOnCurrentThread(new VoipEventMessage(VoipEventType.PeerConnect, string.Join(",", addedParticipantIds), ""));

        var participantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>();
        participantDataMgr.AddParticipantDataList(participants);

        // The recording-started event goes out only on the change from not recording to recording,
        // so later joining bots do not repeat it.
        if (_cNoteBotIds.Count > 0 && !_isCNoteRecording)
        {
            _isCNoteRecording = true;
            MessageManager.SendOnCurrentThread(new VoipEventMessage(VoipEventType.CNoteRecordStarted));
            Logger.Write(LogLevel.DEBUG, "ClovaNote record started.", ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
        }

        // Call for the NoSelfSticker
        Sticker stickerData = participantDataMgr.GetCurrentStickerReaction(voipInfo.UserId, participantDataMgr.GetVoipType());

        if (stickerData != null)
        {
            List<string> userIdList = new List<string>();

            foreach (UserData newbie in participants)
            {
                userIdList.Add(newbie.UserId);
            }

            MessageManager.Send(new VoipViewMessage()
            {
                Type = VoipViewMessage.MessageType.SendVoipReaction, Message = "sticker",
                ObjectMessage = stickerData, UserIdList = userIdList,
                IsOn = true
            });
        }
    }

    /// <summary>
    /// Removes each peer with an ID from participant data, the bot set and participantMap, then
    /// sends one PeerDisconnect event with the comma-joined IDs. Once the last bot has left,
    /// recording is marked ended and announced once.
    /// </summary>
    private void OnParticipantOut(List<Peer> peerInfoList)
    {
        List<string> removeParticipantIds = new List<string>();
        foreach (var peer in peerInfoList)
        {
            string peerId = peer?.GetUserID()?.GetID();
            
            if (!string.IsNullOrEmpty(peerId))
            {
                removeParticipantIds.Add(peerId);
                
                string msg = $"Disconnected peerId: {peerId}, " +
                    $"displayName: {peer.GetDisplayName()}" +
                    $"serviceId: {peer.GetUserID().GetServiceID()}, " +
                    $"equimentType: {peer.GetUserEquipmentType()}, " +
                    $"planetKitUserType: {peer.PlanetKitUserType()}, " +
                    $"customUserType: {peer.CustomUserType()}";
                Logger.Write(LogLevel.DEBUG, msg, ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
                var participantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>();
                participantDataMgr.DelUserData(peerId, VoipType.GroupCall);
                _cNoteBotIds.Remove(peerId);

                participantMap.TryRemove(peerId, out var x);
            }
        }
        MessageManager.SendOnCurrentThread(new VoipEventMessage(VoipEventType.PeerDisconnect, string.Join(",", removeParticipantIds), ""));

        if (_cNoteBotIds.Count == 0 && _isCNoteRecording)
        {
            _isCNoteRecording = false;
            MessageManager.SendOnCurrentThread(new VoipEventMessage(VoipEventType.CNoteRecordEnded));
            Logger.Write(LogLevel.DEBUG, "ClovaNote record ended.", ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
        }
    }

    /// <summary>
    /// Applies video state changes to participant data. Entries without a status are skipped, and
    /// peers not in participantMap are logged and ignored. A peer counts as paused unless its state
    /// is ENABLED and its media type is AUDIOVIDEO or VIDEO. For example, an ENABLED state from an
    /// AUDIO peer still sets the camera off.
    /// </summary>
    private void OnParticipantUpdate(ConferenceVideoUpdateParam param)
    {
        if (param.GetPeerVideoStatus() == null)
        {
            return;
        }

        var logLevel = LogLevel.DEBUG;
        Logger.Write(logLevel,
            $"OnPeerVideoUpdate: VideoStatus array count={param.GetPeerVideoStatus().Count}",
            ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);

        foreach (PeerVideoStatus peerVideoStatus in param.GetPeerVideoStatus())
        {
            if (peerVideoStatus != null && peerVideoStatus.GetVideoStatus() != null)
            {
                string peerId = peerVideoStatus.GetPeer()?.GetUserID()?.GetID();
                if (!participantMap.ContainsKey(peerId))
                {
                    Logger.Write(LogLevel.FATAL,
                        "Ignore update participant peerId: " + peerId + ", not exists!",
                        ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
                    continue;
                }
                EVideoState eVideoState = peerVideoStatus.GetVideoStatus().eVideoState;
                // APIOS-174 the video resolution or state may update
                if (participantMap[peerId]?.videoStatusResult?.videoStatus != null)
                {
                    participantMap[peerId].videoStatusResult.videoStatus.eVideoState = eVideoState;
                }
                // APIOS-174 use eVideoState and mediaType
                var isVideoPaused = eVideoState != EVideoState.PLNK_VIDEO_STATE_ENABLED;
                if (peerVideoStatus.GetPeer()?.GetMediaType() != EMediaType.PLNK_MEDIA_TYPE_AUDIOVIDEO &&
                    peerVideoStatus.GetPeer()?.GetMediaType() != EMediaType.PLNK_MEDIA_TYPE_VIDEO)
                    isVideoPaused = true;
                // APIOS-174 update video info
                string msg =
                    $"OnPeerVideoUpdate peerId: {peerId}, " +
                    $"displayName: {peerVideoStatus.GetPeer()?.GetDisplayName()}" +
                    $"isVideoPaused: {isVideoPaused}";
                Logger.Write(LogLevel.DEBUG, msg, ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
                var participantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>();
                participantDataMgr.UpdateUserDevice(peerId, VoipType.GroupCall, Models.Participant.MultiDevice.Camera, !isVideoPaused);
            }
        }
    }

    /// <summary>
    /// Used by both mute callbacks: muted sets the Mic device off and unmuted sets it on, for each
    /// peer with an ID.
    /// </summary>
    private void OnPeerMicStatusUpdate(List<Peer> peerInfos, bool bMuted)
    {
        foreach (var peer in peerInfos)
        {
            string peerID = peer?.GetUserID()?.GetID();
            if (!string.IsNullOrEmpty(peerID))
            {
                var participantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>();
                participantDataMgr.UpdateUserDevice(peerID, VoipType.GroupCall, Models.Participant.MultiDevice.Mic,
                    !bMuted);
            }
        }
    }

    private void OnPeersMicMuted(List<Peer> peerInfos)
    {
        // Each peer appears in the log line as ID(display name), and a null peer gives empty parts
        // instead of an exception.
        string peerIdList = string.Join(", ", peerInfos.Select(p => p?.GetUserID()?.GetID() + "(" + p?.GetDisplayName() + ")"));
        Logger.Write(LogLevel.DEBUG, "OnPeersMicMuted, peers: " + peerIdList, ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
        
        OnPeerMicStatusUpdate(peerInfos, true);
    }

    private void OnPeersMicUnmuted(List<Peer> peerInfos)
    {
        string peerIdList = string.Join(", ", peerInfos.Select(p => p?.GetUserID()?.GetID() + "(" + p?.GetDisplayName() + ")"));
        Logger.Write(LogLevel.DEBUG, "OnPeersMicUnmuted, peers: " + peerIdList, ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
        
        OnPeerMicStatusUpdate(peerInfos, false);
    }

    /// <summary>
    /// Only mute requests are handled, and only while my mic is on; unmute requests are ignored.
    /// MuteMyAudio posts an event instead of muting directly, and the view is told who asked.
    /// </summary>
    private void OnMuteRequest(Peer peerInfo, bool bEnableMute)
    {
        if (bEnableMute)
        {
            if (voipInfo.IsMicOn)
            {
                MuteMyAudio();
                MessageManager.Send(
                    new VoipEventMessage()
                    {
                        EventType = VoipEventType.ReceiveMuteParticipant,
                        PeerId = peerInfo.GetUserID()?.GetID(),
                        Message = peerInfo.GetUserID()?.GetID()
                    });
            }
        }
    }

    /// <summary>
    /// Shows who ended the call. A sender ID that parses as a number and matches a profile fills
    /// the first "%s" of the alert string with a name cut to 20 characters plus "..."; otherwise a
    /// generic string is shown and added to history. In both cases the VoIP view is asked to close.
    /// </summary>
    protected override void OnVOIPConfEndedByOther(string senderID)
    {
        // 相手が通話を終了しました
        string tmpMessage = ResourceManager.GetValueByUid("v2_group_call_end_member_alert");
        var profile = long.TryParse(senderID, out var senderIdNum)
            ? Ioc.Default.GetService<ParticipantDataMgr>().FindProfileUserInfo(senderIdNum)
            : null;
        if (profile != null)
        {
            var callerDisplayName = Utilities.TruncateIfTooLong(
                profile.GetAllNamesW4Voip(true), 20, "...");
            // Regex.Escape makes "%s" match literally, and the count of 1 replaces only its first
            // occurrence.
            Regex rx = new Regex(Regex.Escape("%s"));
            tmpMessage = rx.Replace(tmpMessage, callerDisplayName, 1);
            // NOTE: should use custom string rather than the uid, 
            // otherwise the string maybe messed when language changed.
            NotificationTransport.Send(tmpMessage, 
                false);
        }
        else
        {
            tmpMessage = ResourceManager.GetValueByUid("v2_groupcall_end_unknown_user");
            // NOTE: should use custom string rather than the uid, 
            // otherwise the string maybe messed when language changed.
            NotificationTransport.Send(tmpMessage, 
                false, addToHistory: true);
        }

        MessageManager.SendOnCurrentThread(
            new VoipViewMessage() { Type=VoipViewMessage.MessageType.CloseVoipView, Message = senderID });
    }

    private void OnPeerSetRoomSharedContents(string data)
    {
        Logger.Write(LogLevel.DEBUG, "OnPeerSetRoomSharedContents the contents JSON is: " + data,
            ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);

        // The JSON is parsed into the interpreter map by ParticipantDataMgr; this class keeps no
        // copy of it.
        var dictionaryTmp = Ioc.Default.GetService<ParticipantDataMgr>()
            .ConvertJsonStringToInterpreterList(data);

        // 데이터 업데이트가 필요한 경우
        if (OnUpdateInterpreterList != null) {
            OnUpdateInterpreterList(dictionaryTmp);
        }
    }

    /// <summary>
    /// Completes a subscribe started by SetMeAsInterpreter or SetMeAsNormalUser. The name is
    /// recorded only on success, but the steps below run whatever the result is. An interpreter
    /// sends audio into the subgroup and turns off its auto volume control; a listener tags
    /// main-room audio with the subgroup and turns auto volume control on for it.
    /// </summary>
    private void OnSubscribeSubGroupResult(bool result, string userData)
    {
        string subGroupName = userData;
        Logger.Write(LogLevel.DEBUG,
            $"[OnResult] Subscribe \"{subGroupName}\" SubGroup result:{result}",
            ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);

        if (result)
            SetCurrentSubGroupName(subGroupName);

        // The conference may have been disposed by a disconnect before this result arrived.
        if (_planetKitConference == null)
            return;

        long myUserID = long.Parse(AppUtilities.GetWriterNo());
        var participantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>();

        if (participantDataMgr.IsInterpreter(myUserID))
        {
            Logger.Write(LogLevel.DEBUG,
                "Change audio send SubGroup, the SubGroup name is \"" + subGroupName + "\".",
                ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
            _planetKitConference.SetAudioSendSubGroup(subGroupName);

            Logger.Write(LogLevel.DEBUG, "Disable auto volume control of subgroup.",
                ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
            _planetKitConference.DisableSubGroupAutoVolumeControl();
        }
        else
        {
            Logger.Write(LogLevel.DEBUG,
                "Tag audio send subgroup of main room, the SubGroup name is \"" + subGroupName +
                "\".",
                ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
            _planetKitConference.AudioTagSubGroup(subGroupName);

            Logger.Write(LogLevel.DEBUG,
                "Enable auto volume control for subgroup, the SubGroup name is \"" +
                subGroupName + "\".",
                ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
            _planetKitConference.EnableSubGroupAutoVolumeControl(subGroupName, 1);
        }
    }

    /// <summary>
    /// Clears the recorded name only when it is the one just left, so a newer subscription recorded
    /// in the meantime is kept; the view is told on every successful unsubscribe.
    /// </summary>
    private void OnUnSubscribeSubGroupResult(bool result, string userData)
    {
        string subGroupName = userData;
        Logger.Write(LogLevel.DEBUG,
            $"[OnResult] UnSubscribe \"{subGroupName}\" SubGroup result:{result}",
            ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);

        if (result)
        {
            if (GetCurrentSubGroupName() == userData)
            {
                SetCurrentSubGroupName("");
            }

            MessageManager.Send(new VoipViewMessage(VoipViewMessage.MessageType
                .InterpreterStateChanged));
        }
    }

    private void OnAudioTagSubGroupResult(bool result)
    {
        Logger.Write(LogLevel.DEBUG, $"[OnResult] Tag audio to Subgroup of MainRoom result:{result}",
            ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
    }

    private void OnAudioSendChangeSubGroupResult(bool result)
    {
        Logger.Write(LogLevel.DEBUG,
            $"[OnResult] Change audio send to Subgroup result:{result}",
            ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);

        // The view is told even when the change failed, so it can read the current state again.
        MessageManager.Send(new VoipViewMessage(VoipViewMessage.MessageType
            .InterpreterStateChanged));
    }

    /// <summary>
    /// Second step of a role or language switch: once audio goes to the main room, the recorded
    /// subgroup, if any, is left, and OnUnSubscribeSubGroupResult then clears the name.
    /// </summary>
    private void OnAudioSendChangeMainRoomResult(bool result)
    {
        Logger.Write(LogLevel.DEBUG,
            $"[OnResult] Change audio send to MainRoom result:{result}",
            ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);

        if (result)
        {
            string subGroupName = GetCurrentSubGroupName();
            if (!string.IsNullOrEmpty(subGroupName))
            {
                Logger.Write(LogLevel.DEBUG,
                    "Unsubscribe my current SubGroup, the SubGroup name is:\"" +
                    subGroupName + "\"",
                    ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
                _planetKitConference.UnSubscribeSubGroup(subGroupName);
            }
        }
    }

    private void OnEnableSubGroupAutoVolumeControl(bool result)
    {
        Logger.Write(LogLevel.DEBUG,
            $"[OnResult] Enable SubGroup auto volume control result:{result}",
            ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
        // The view is told only on success, unlike the audio send change result above.
        if (result)
        {
            MessageManager.Send(new VoipViewMessage(VoipViewMessage.MessageType
                .InterpreterStateChanged));
        }
    }

    private void OnDisableSubGroupAutoVolumeControl(bool result)
    {
        Logger.Write(LogLevel.DEBUG,
            $"[OnResult] Disable SubGroup auto volume control result:{result}",
            ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
    }

    private void OnSetRoomSharedContentsResult(bool result)
    {
        Logger.Write(LogLevel.DEBUG, $"[OnResult] Set room shared contents result:{result}",
            ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
    }

    /// <summary>
    /// Does not mute through the SDK; it posts an event message for another handler, and only while
    /// a conference exists.
    /// </summary>
    public void MuteMyAudio()
    {
        if (_planetKitConference != null)
        {
            MessageManager.Send(
                new EventCenterMessage(EventMessageType.MuteMyAudio));
        }
    }

    public void MuteParticipant(string _userID)
    {
        if (_planetKitConference != null)
        {
            // Asks the SDK to mute the given peer's audio send; whether the peer mutes is reported
            // back through the mic mute callbacks.
            _planetKitConference.RequestMutePeerAudioSend(_userID, true);
        }
    }

    public void MuteAllParticipants()
    {
        if (_planetKitConference != null)
        {
            _planetKitConference.RequestMuteAllPeerAudioSend(true);
        }
    }

    /// <summary>
    /// Broadcasts an EndAllUser command to every peer, then closes my own VoIP view straight away
    /// without waiting for a reply.
    /// </summary>
    public void EndMeetingAllParticipants()
    {
        if (_planetKitConference != null)
        {
            var command = new VoipCommand { code = "EndAllUser" };
            // IncludeFields makes System.Text.Json serialize public fields as well as properties;
            // without it public fields are left out of the JSON.
            string jsonCommand = JsonSerializer.Serialize(
                command,
                new JsonSerializerOptions { IncludeFields = true });
        
            // Send to all
            _planetKitConference.SendShortDataToAllPeers(jsonCommand);
            MessageManager.Send(new VoipViewMessage() { Type = VoipViewMessage.MessageType.CloseVoipView });
        }
    }

    /// <summary>
    /// The command goes to every peer, not only the target; the single target ID travels inside
    /// userIds in the payload.
    /// </summary>
    public void KickParticipants(string userId)
    {
        Logger.Write(LogLevel.DEBUG, "KickParticipants " + userId, ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
        if (_planetKitConference != null)
        {
            var command = new VoipCommand();
            command.code = "KickUsers";
            command.userIds = new List<string>();
            command.userIds.Add(userId);
            string jsonCommand = JsonSerializer.Serialize(
                command,
                new JsonSerializerOptions { IncludeFields = true });
        
            // Send to all
            _planetKitConference.SendShortDataToAllPeers(jsonCommand);
        }
    }

    public override void SendVoipReaction(string reactionType, Sticker sticker, 
        List<string> targetUserIds, bool isOn)
    {
        // The datagram is built even when no conference exists, but it is sent only when one does;
        // the send result is only logged.
        string datagram = CreateReactionCommand(reactionType, sticker, targetUserIds, isOn);

        if (_planetKitConference != null)
        {
            bool result = _planetKitConference.SendShortDataToAllPeers(datagram); // 전체 전송
            Logger.Write(LogLevel.DEBUG, $"SendShortDataToAllPeers msg={datagram} ret={result}",
                ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
        }
    }

    /// <summary>
    /// A successful enable turns an audio-only session into audio-video and tells the media view to
    /// switch. A failure only marks my video off. In both cases the view gets a ToggleCamera
    /// message with the current IsVideoOn value.
    /// </summary>
    private void OnEnableVideoResult(bool enableVideoResult)
    {
        if (enableVideoResult)
        {
            if (voipInfo.MediaType == EMediaType.PLNK_MEDIA_TYPE_AUDIO)
                voipInfo.MediaType = EMediaType.PLNK_MEDIA_TYPE_AUDIOVIDEO;
            MessageManager.Send(new MediaViewMessage(MediaViewMessage.MessageType.AudioToVideo));
        }
        else
        {
            voipInfo.IsVideoOn = false;
        }

        MessageManager.SendOnCurrentThread(
            new VoipViewMessage() { Type=VoipViewMessage.MessageType.ToggleCamera, Message = voipInfo.IsVideoOn.ToString() });
    }

    private void OnAudioDescriptionUpdate(ConcurrentDictionary<string, uint> speakingList)
    {
        // The speaking map is passed on to the view unchanged as the audio level update.
        MessageManager.Send(
            new VoipViewMessage()
            {
                Type = VoipViewMessage.MessageType.AudioLevelUpdate,
                SpeakingList = speakingList
            });
    }

    public override void ToggleNvidiaAudioEnable()
    {
        // Passes straight to the SDK; does nothing when no conference exists.
        _planetKitConference?.ToggleNvidiaAudioEnable();
    }
    
    public override bool GetNvidiaAudioEnable()
    {
        // False when no conference exists.
        return _planetKitConference != null && _planetKitConference.GetNvidiaAudioEnable();
    }

    /// <summary>
    /// Restores the recording and permission defaults, clears bot IDs, then asks again for
    /// permission; called from every Initialize.
    /// </summary>
    private void InitClovaNote()
    {
        _isCNoteRecording = false;
        _isCNoteRecordPermited = false;
        _cNotePreferenceLanguage = "en";
        _cNoteRecordSupportLanguages.Clear();
        _cNoteBotIds.Clear();

        CheckCNoteRecordPermission();
    }

    /// <summary>
    /// 음성인식 사용권한 여부를 반환한다.
    /// </summary>
    /// <returns>사용권한 여부</returns>
    public bool HasCNoteRecordPermission()
    {
        // Stays false until the permission callback reports otherwise, and stays false when the
        // service auth flag is off.
        return _isCNoteRecordPermited;
    }

    /// <summary>
    /// 기본 음성인식 언어를 반환한다.
    /// </summary>
    /// <returns>기본 음성인식 언어</returns>
    public string GetCNotePreferenceLanguage()
    {
        return _cNotePreferenceLanguage;
    }

    /// <summary>
    /// 음성인식 대상 언어들을 반환한다.
    /// </summary>
    /// <returns>음성인식 가능한 언어들</returns>
    public List<RecognitionLanguage> GetSupportRecordLanguages()
    {
        // Returns the field's list itself, which the permission callback may replace with a new
        // list.
        return _cNoteRecordSupportLanguages;
    }

    /// <summary>
    /// 음성인식 사용권한 정보를 요청하고 기다린다.
    /// </summary>
    private void CheckCNoteRecordPermission()
    {
        // With service auth off no request is made, so the defaults set by InitClovaNote stay.
        if (!voipInfo.IsCNoteServiceAuthOn)
            return;

        // The callback may come later; a null language list or an empty preference keeps the
        // current value instead of overwriting it.
        _clovaNoteApi?.CheckRecordPermission((isPermited, languages, preferenceLanguage) =>
        {
            _isCNoteRecordPermited = isPermited;
            if (languages != null)
            {
                _cNoteRecordSupportLanguages = languages;
            }

            if (!string.IsNullOrEmpty(preferenceLanguage))
            {
                _cNotePreferenceLanguage = preferenceLanguage;
            }
        });
    }

    /// <summary>
    /// 음성 인식을 요청한다.
    /// </summary>
    /// <param name="language">음성인식 언어</param>
    public void StartCNoteRecord(string language, Action<int> onResult)
    {
        // Only forwards the request and its result callback; _isCNoteRecording changes only when
        // bot peers join or leave.
        _clovaNoteApi?.RequestRecord(language, onResult);
    }

    /// <summary>
    /// ClovaNote 녹음 중인 지 여부를 반환한다.
    /// </summary>
    /// <returns>ClovaNote 녹음 중인지 여부</returns>
    public bool IsCNoteRecording()
    {
        // Reflects bot presence in the main room, not whether a record request was made from this
        // client.
        return _isCNoteRecording;
    }
}
