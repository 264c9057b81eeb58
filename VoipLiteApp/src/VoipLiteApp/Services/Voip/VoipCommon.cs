/*
 * Provides the shared base for call implementations. Subclasses supply the camera, mic, speaker,
 * video and effect controls as abstract members. This class handles device hot-plug and camera
 * error events, decodes command messages that peers send over the call's short-data channel,
 * builds reaction commands to send out, and formats meeting join text for the clipboard. Device
 * events are marshalled to the UI thread before they touch call state; InitDeviceDelegate must run
 * before any are delivered, and DeInitDeviceDelegate detaches them. Whenever a device is forced
 * off, the local user's entry in ParticipantDataMgr is updated only after the toggle reports
 * success, so the shown state follows the real device.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Windows.ApplicationModel.DataTransfer;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.UI.Dispatching;
using NeLo2API;
using PlanetKitAPI;
using VoipAppUtilities;
using VoipLiteApp.Models;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Models.Sticker;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.Views.Main;
using VoipLiteTransport.Services;
using VoipLiteUtilities;
using VoipLiteUtilities.Models;
using Voip.Services.VOIP.SShare;



namespace VoipLiteApp.Services.Voip;

public abstract class VoipCommon : IVoipCommon
{
    /// <summary>
    /// The code here only reads this through GetCallState; it is internal, so it can be assigned
    /// from elsewhere in the assembly.
    /// </summary>
    internal VoipStates state;
    /// <summary>
    /// Resolved from the container when an instance is built, using the null-forgiving operator. If
    /// the service is not registered, the field stays null and the first use throws a
    /// NullReferenceException instead of failing at construction; the other container-backed fields
    /// below behave the same way.
    /// </summary>
    protected VoipInfo voipInfo = Ioc.Default.GetService<VoipInfo>()!;
    protected ConcurrentDictionary<string, Peer> participantMap = new();

    /// <summary>
    /// Show mic off toast when user speaking, if is enabled.
    /// </summary>
    protected bool IsShowMicOffToast;
    protected readonly NamedPipeClient _transportClient = Ioc.Default.GetService<NamedPipeClient>()!;
    private readonly StickerManager _stickerManager = Ioc.Default.GetService<StickerManager>()!;
    protected IDispatcherQueue _dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>()!;

    protected VoipCommon()
    {
        // The share module is created once here and cannot be replaced because its setter is
        // private, so GetSShareModule always hands out this instance.
        this.VoipSShare = new VoipSShare();
        // The second share implementation is attached before any caller can obtain the module.
        this.VoipSShare.SetWmeetSShareModule(new VoipWmeetSShare());
    }

    /// <summary>
    /// Save user device state when leave the call.
    /// This is only for SDK.
    /// The device for toggling camera & mic & speaker at teams call is
    /// different with Desktop!!!
    /// </summary>
    protected bool _isJoinWithCameraOn = false;

    protected bool _isJoinWithMicOn = false;
    protected bool _isJoinWithSpeakerOn = false;

    /// <summary>
    /// Set toggle result, will set show policy by result. 
    /// </summary>
    protected bool _hasStartShareResult = false;

    protected IVoipShare VoipSShare { get; private set; }

    #region IVoipCommon

    /// <summary>
    /// C# events keep duplicate subscriptions, so calling this twice without DeInitDeviceDelegate
    /// in between makes every device event run its handler twice. Both change events share one
    /// handler, which tells camera from audio by the device type in the event data.
    /// </summary>
    public void InitDeviceDelegate()
    {
        DeviceManager.VideoDeviceManager().OnVideoDeviceChangedEvent += OnDeviceChanged;
        DeviceManager.AudioDeviceManager().OnAudioDeviceChangedEvent += OnDeviceChanged;
        DeviceManager.VideoDeviceManager().OnCameraErrorEvent += OnCameraError;
    }

    /// <summary>
    /// Removes exactly the handlers added in InitDeviceDelegate; removing a handler that was never
    /// added has no effect, so calling this first does nothing.
    /// </summary>
    public void DeInitDeviceDelegate()
    {
        DeviceManager.VideoDeviceManager().OnVideoDeviceChangedEvent -= OnDeviceChanged;
        DeviceManager.AudioDeviceManager().OnAudioDeviceChangedEvent -= OnDeviceChanged;
        DeviceManager.VideoDeviceManager().OnCameraErrorEvent -= OnCameraError;
    }


    /// <summary>
    /// Initialize ShareContent.
    /// This is only for SDK.
    /// </summary>
    public abstract void Initialize();

    /// <summary>
    /// Release ShareContent.
    /// This is only for SDK.
    /// </summary>
    public abstract void ReleaseDelegate();

    public VoipStates GetCallState() => state;

    /// <param name="clipboard">是否是复制到粘贴板</param>
    public static void CopyMeetingInfo(VoipInfo voipInfo, bool clipboard = true)
    {
        // Looks up the room for the call's channel; if no room info exists, nothing is copied and
        // CurrentCallInfo is left unchanged. Otherwise the text is stored in CurrentCallInfo
        // whether or not it also goes to the clipboard.
        var chatroomManager = Ioc.Default.GetService<ChatRoomManager>();
        var chatroomInfo = chatroomManager.GetChatRoomInfo(voipInfo.ChannelNo);
        if (chatroomInfo != null)
        {
            var dataPackage = new DataPackage();
            // The third flag counts a room as SIP when it has a gateway address and is not an
            // interpreter room. For a plain, non-link meeting that gives the two-slot format
            // %s\n%s; without a gateway it gives the single slot %s.
            var copyFmt = GetMeetingLinkCopyFormat(chatroomInfo.IsLinkMeeting(), chatroomInfo.LinkMeetingCtx.Category() == (long)LinkMeeting.LinkCategory.Internal, !String.IsNullOrEmpty(chatroomInfo.MMExtraInfo.GwIp) && !chatroomInfo.IsInterpreterRoom());
            if (chatroomInfo.IsSipRoom() && !chatroomInfo.IsInterpreterRoom())
            {
                // The regex replace with count 1 fills only the first %s with the meeting URL and
                // leaves any second %s for the SIP block. For example, %s\n%s becomes URL\n%s, and
                // then the second slot takes three lines: gateway IP, meeting id and passcode,
                // each written as a localized label, a colon and the value.
                var r = new Regex(Regex.Escape("%s"));
                copyFmt = r.Replace(copyFmt, voipInfo.MeetingUrl, 1);
                var access_ip = ResourceManager.GetValueByUid("v2_voip_sip_join_callip") + ": " + chatroomInfo.MMExtraInfo.GwIp;
                var meeting_id = ResourceManager.GetValueByUid("v2_voip_sip_join_meetingid") + ": " + chatroomInfo.MMExtraInfo.MeetingId;
                var pass_code = ResourceManager.GetValueByUid("v2_voip_sip_join_passcode") + ": " + chatroomInfo.MMExtraInfo.MeetingPw;
                copyFmt = copyFmt.Replace("%s", access_ip + "\n" + meeting_id + "\n" + pass_code);

            }
            else
            {
                // String.Replace fills every remaining %s with the meeting URL.
                copyFmt = copyFmt.Replace("%s", voipInfo.MeetingUrl);
            }
            dataPackage.SetText(copyFmt);
            voipInfo.CurrentCallInfo = copyFmt;
            if (clipboard)
            {
                Clipboard.SetContent(dataPackage);
            }
        }
    }

    /// <summary>
    /// Link meetings use a localized template chosen by GetMeetingLinkCopyKey. Other meetings fall
    /// back to literal slot patterns, which CopyMeetingInfo then fills.
    /// </summary>
    public static string GetMeetingLinkCopyFormat(bool bIsLinkMeeting, bool bInternalMeeting, bool bSIPMeeting)
    {
        if (bIsLinkMeeting)
        {
            return GetMeetingLinkCopyKey(bInternalMeeting, bSIPMeeting);
        }
        if (bSIPMeeting)
        {
            return "%s\n%s";
        }
        return "%s";
    }


    public static string GetMeetingLinkCopyKey(bool isInternalMeeting, bool isSipMeeting)
    {
        // Starts from the external template, with a SIP or non-SIP variant, and replaces it only
        // for internal meetings. There the environment check picks between two internal variants,
        // so the result is one of six localized strings.
        string copyKey = isSipMeeting ? ResourceManager.GetValueByUid("v2_voip_sip_join_copy_info_lw_nw_external") : ResourceManager.GetValueByUid("meeting_link_copy_info_external");

        if (isInternalMeeting)
        {
            if (LiteAppEnv.IsEnvNcs())
            {
                copyKey = isSipMeeting ? ResourceManager.GetValueByUid("v2_voip_sip_join_copy_info_ncs") : ResourceManager.GetValueByUid("meeting_link_copy_info_ncs");
            }
            else
            {
                copyKey = isSipMeeting ? ResourceManager.GetValueByUid("v2_voip_sip_join_copy_info_lw_nw") : ResourceManager.GetValueByUid("meeting_link_copy_info_lw_nw");
            }
        }

        return copyKey;
    }

    public abstract bool RequestPeerVideo(string peerId, EVideoResolution videoResolution);
    public abstract bool StopPeerVideo(string peerId);
    public abstract bool ToggleCamera(bool isOn);
    public abstract bool ToggleMic(bool isOn);
    public abstract bool ToggleSpeaker(bool isOn);
    public abstract bool IsCameraOn();
    public abstract bool IsMicOn();
    public abstract bool IsSpeakerOn();
    public abstract bool EnableVideoSend();
    public abstract bool DisableVideoSend();

    public abstract bool PauseMyVideo();

    public abstract bool ResumeMyVideo();

    public abstract void SetUsingCamera(CameraInfo cameraInfo);
    public abstract void SetBackgroundHideEffect(BackgroundVirtualStyle type, string imagePath, bool isMirror);
    public abstract void SetFilter(FilterStyle type, string imagePath);
    public abstract void SetNoiseSuppressor(bool isEnable);

    public bool QuerySpeakingWhenMicMute()
    {
        // Returns true at most once for each time IsShowMicOffToast is set. The mic peak is
        // sampled only while the mic is off and the flag is set, and a hit clears the flag, so
        // later polls return false.
        if (!IsMicOn() && IsShowMicOffToast)
        {
            float peakValue = DeviceManager.AudioDeviceManager().GetPeakValueCurrentMic();
            // The peak is scaled by 100 and must exceed 13. A peak of 0.10 gives 10 and returns
            // false; a peak of 0.20 gives 20, logs the level and returns true.
            if (peakValue * 100 > 13)
            {
                LogUtil.Logger.Write(LogUtil.LogLevel.INFO, $"Speaking when mic is mute, the audio volume is {peakValue * 100}", ENeloErrorCode.ErrCode_None);
                IsShowMicOffToast = false; // Show the toast only once per call.
                return true;
            }
        }

        return false;
    }

    public abstract void ChangeDevice(Models.Participant.MultiDevice deviceType);
    public abstract void SendVoipReaction(string reactionType, Sticker sticker, List<string> targetUserIds, bool isOn);

    #endregion

    #region Camera & Mic & Speaker

    /// <summary>
    /// Runs on the UI thread after the camera in use is removed. With no cameras left, it turns the
    /// camera off, clears the selection by passing null, and stops. Otherwise it stores the id of
    /// the first camera in the list as the selection and lets ChangeDevice switch to it.
    /// </summary>
    private void OnUsingCameraRemoved(CameraInfo? pInfo)
    {
        _dispatcherQueue.RunOnUIThread(() =>
        {
            if (!DeviceManager.VideoDeviceManager().IsHasCamera())
            {
                if (IsCameraOn())
                {
                    if (ToggleCamera(false))
                    {
                        var participantMgr = Ioc.Default.GetService<ParticipantDataMgr>()!;
                        participantMgr.UpdateUserDevice(AppUtilities.GetWriterNo(),
                            participantMgr.GetVoipType(), Models.Participant.MultiDevice.Camera, false);
                    }
                }

                SetUsingCamera(null!);
                return;
            }
            else
            {
                DeviceManager.VideoDeviceManager().GetCameraList(out var cameraList, out var mainCamIndex);
                voipInfo!.SelectedCameraId = cameraList[0].GetDeviceUid();
                ChangeDevice(Models.Participant.MultiDevice.Camera);
            }
        });
        // The rotation reset works on the removed camera's info, passed by reference, and is
        // skipped when the event carried no camera info.
        if (pInfo != null)
        {
            DeviceManager.ResetCameraRotation(ref pInfo);
        }
    }

    // Set event handler for device change( remove/add ) events
    /// <summary>
    /// On device changed.
    /// 1. On default using device changed, change the device CollectionView.  
    /// 2. On device changed, on device removed, set toggle state.
    /// </summary>
    private void OnDeviceChanged(PlanetKitAPI.DeviceChangeData data)
    {
        // we must dispatch the event on the UI thread
        _dispatcherQueue.RunOnUIThread(() =>
        {
            // Only switch and removal events are handled; any other event kind is ignored. A
            // switch goes straight to ChangeDevice, while a removal is routed by device type.
            switch (data.m_changeEvent)
            {
                // Device changed ( Using Device or not in using device)
                case DeviceChangeData.Event.DeviceSwitched:
                    ChangeDevice(data.m_deviceType);
                    break;
                // Device removed
                case DeviceChangeData.Event.DeviceRemoved:
                    switch (data.m_deviceType)
                    {
                        case MMDevice.Camera:
                            // A camera removal is acted on only when it was the camera in use. The
                            // mic and speaker handlers instead receive that flag and decide for
                            // themselves.
                            if (data.m_isUsingRemove == true)
                            {
                                OnUsingCameraRemoved(data.m_camInfo);
                            }
                            break;
                        case MMDevice.Mic:
                            OnMicRemoved(data.m_isUsingRemove);
                            break;
                        case MMDevice.Speaker:
                            OnSpeakerRemoved(data.m_isUsingRemove);
                            break;
                    }

                    break;
            }
        });
    }

    /// <summary>
    /// Maps the device-event type onto the participant model's device type for the abstract
    /// ChangeDevice overload; any type other than camera, mic or speaker is dropped.
    /// </summary>
    private void ChangeDevice(MMDevice mmDeviceType)
    {
        switch (mmDeviceType)
        {
            case MMDevice.Camera:
                ChangeDevice(Models.Participant.MultiDevice.Camera);
                break;
            case MMDevice.Mic:
                ChangeDevice(Models.Participant.MultiDevice.Mic);
                break;
            case MMDevice.Speaker:
                ChangeDevice(Models.Participant.MultiDevice.Speaker);
                break;
        }
    }

    private void OnMicRemoved(bool isUsingRemoved)
    {
        // If other mics remain, only removal of the active mic triggers a switch. If none remain,
        // the mic is turned off when it was on, and the error alert is sent even when the mic was
        // already off.
        bool hasMic = DeviceManager.AudioDeviceManager().IsHasMic();
        
        if (hasMic)
        {
            // 현재 사용중인 Mic이 삭제되었을 때, 다른 기기에서 사용
            if (isUsingRemoved)
            {
                ChangeDevice(Models.Participant.MultiDevice.Mic);
            }
        }
        else
        {
            // Mic off 처리
            if (IsMicOn())
            {
                if (ToggleMic(false))
                {
                    var participantMgr = Ioc.Default.GetService<ParticipantDataMgr>()!;
                    participantMgr.UpdateUserDevice(AppUtilities.GetWriterNo(),
                        participantMgr.GetVoipType(), Models.Participant.MultiDevice.Mic, false);
                }
            }

            // 삭제됨 Alert
            MessageManager.Send(new ShowAlert(ResourceManager.GetValueByUid("call_error_audio_device_error"))
            {
                Style = DialogBox.Style.ConfirmOnly,
                Asyn = true // OnDeviceChanged 에서 OpenAlertDialog 호출 시 call 이 강제 종료되는 이슈로 비동기 처리
            });
        }
    }

    private void OnSpeakerRemoved(bool isUsingRemoved)
    {
        // Follows the same rules as OnMicRemoved, applied to speakers.
        bool hasSpeaker = DeviceManager.AudioDeviceManager().IsHasSpeaker();
        
        if (hasSpeaker)
        {
            // 현재 사용중인 Speaker이 삭제되었을 때, 다른 기기에서 사용
            if (isUsingRemoved)
            {
                ChangeDevice(Models.Participant.MultiDevice.Speaker);
            }
        }
        else
        {
            // Speaker off 처리
            if (IsSpeakerOn())
            {
                if (ToggleSpeaker(false))
                {
                    var participantMgr = Ioc.Default.GetService<ParticipantDataMgr>()!;
                    participantMgr.UpdateUserDevice(AppUtilities.GetWriterNo(),
                        participantMgr.GetVoipType(), Models.Participant.MultiDevice.Speaker, false);
                }
            }

            // 삭제됨 Alert
            MessageManager.Send(new ShowAlert(ResourceManager.GetValueByUid("call_error_audio_device_error"))
            {
                Style = DialogBox.Style.ConfirmOnly, 
                Asyn = true  // OnDeviceChanged 에서 OpenAlertDialog 호출 시 call 이 강제 종료되는 이슈로 비동기 처리
            });
        }
    }

    // 카메라 에러 발생시 call back
    private void OnCameraError(PlanetKitAPI.ECameraControlResult eResult)
    {
        // NONE means no error. Every other result turns the camera off and, when that succeeds,
        // marks the local user's camera as off.
        switch (eResult)
        {
            case ECameraControlResult.PLNK_CAMERA_CONTROL_RESULT_NONE:
                {
                    break;
                }
            default:
                {
                    if (ToggleCamera(false))
                    {
                        var participantMgr = Ioc.Default.GetService<ParticipantDataMgr>()!;
                        participantMgr.UpdateUserDevice(AppUtilities.GetWriterNo(),
                            participantMgr.GetVoipType(), Models.Participant.MultiDevice.Camera, false);
                    }

                    break;
                }
        }
    }

    #endregion

    #region events

    // 비디오 송출 일시중지 call back
    protected void OnPauseMyVideoResult(bool result)
    {
    }

    protected void OnResumeMyVideoResult(bool result)
    {
        // A failed resume means no video is being sent, so the local user's camera is marked off.
        // A successful resume changes nothing here.
        if (false == result)
        {
            var participantMgr = Ioc.Default.GetService<ParticipantDataMgr>()!;
            participantMgr.UpdateUserDevice(AppUtilities.GetWriterNo(),
                participantMgr.GetVoipType(), Models.Participant.MultiDevice.Camera, false);
        }
    }

    protected void OnShortDataReceived(ShortDataParam pShortDataParam)
    {
        // Only messages typed WMCommand are decoded. The payload is trimmed to its JSON part,
        // parsed as an object and dispatched on its code field. Malformed JSON, a root that is not
        // an object, or a missing code is logged and dropped, and unrecognized codes are ignored
        // without a log.
        LogUtil.Logger.Write(LogUtil.LogLevel.INFO,"OnShortDataReceived event.", ENeloErrorCode.ErrCode_None);
        if (null == pShortDataParam)
        {
            LogUtil.Logger.Write(LogUtil.LogLevel.WARN, "OnShortDataReceived: pShortDataParam.sData is null!",
                ENeloErrorCode.ErrCode_None);
            return;
        }

        string dataType = pShortDataParam.GetType();
        // The sender id is handed to the end-all and kick handlers so they know which peer issued
        // the command.
        string senderId = pShortDataParam.GetPeerID().GetID();
        if (dataType == "WMCommand")
        {
            if (pShortDataParam.GetData() == null)
            {
                LogUtil.Logger.Write(LogUtil.LogLevel.WARN,
                    "OnShortDataReceived: pShortDataParam.sData.pData is null!", ENeloErrorCode.ErrCode_None);
                return;
            }
            string receivedDatacommand = pShortDataParam.GetData();
            LogUtil.Logger.Write(LogUtil.LogLevel.INFO, "OnShortDataReceived: data=" + receivedDatacommand,
                ENeloErrorCode.ErrCode_None);
            // When trimming finds no JSON, it returns an empty string; the parse below then throws
            // and the message ends in the catch.
            receivedDatacommand = TrimEndJsonStr(receivedDatacommand);
            JsonObject dataObject;
            try
            {
                dataObject = JsonNode.Parse(receivedDatacommand)!.AsObject();
            }
            catch (Exception e)
            {
                LogUtil.Logger.Write(LogUtil.LogLevel.ERROR, $"OnShortDataReceived exception: {e}",
                    ENeloErrorCode.ErrCode_None);
                return;
            }
            if (null == dataObject || !dataObject.ContainsKey("code")) //有可能传上来的是跟命令无关的字符串导致解析失败
            {
                LogUtil.Logger.Write(LogUtil.LogLevel.WARN, "OnShortDataReceived: Invalid command!",
                    ENeloErrorCode.ErrCode_None);
                return;
            }

            string cmdcode = dataObject["code"].ToString();
            if (cmdcode == "EndAllUser")
            {
                OnVOIPConfEndedByOther(senderId);
            } else if (cmdcode == "KickUsers")
            {
                // Kick commands are not decoded here. The trimmed JSON text and the sender id are
                // forwarded as a RemoveParticipant message.
                MessageManager.Send(new VoipViewMessage
                {
                    Type = VoipViewMessage.MessageType.RemoveParticipant,
                    Message = receivedDatacommand,
                    UserId = senderId
                });
            } else if (cmdcode == "VoipReaction")
            {
                OnReceivedVoipReaction(dataObject);
            }
        }
        else
        {
            LogUtil.Logger.Write(LogUtil.LogLevel.WARN, "OnShortDataReceived: type != \"WMCommand\"!",
                ENeloErrorCode.ErrCode_None);
        }
    }
    // 截断JSON字符串中的非JSON部分的字符串
    private static string TrimEndJsonStr(string str)
    {
        // Drops trailing characters after the last closing brace or bracket that matches the first
        // character; for example, {"code":"EndAllUser"}xx becomes {"code":"EndAllUser"}. Null or
        // empty input, input starting with any other character (including whitespace), or input
        // with no closing character yields an empty string and a warning.
        if (!string.IsNullOrEmpty(str))
        {
            if (str.StartsWith('{'))
            {
                int lastBraceIndex = str.LastIndexOf('}');
                if (lastBraceIndex != -1)
                {
                    return str.Substring(0, lastBraceIndex + 1);
                }
            }
            else if (str.StartsWith('['))
            {
                int lastCurlIndex = str.LastIndexOf(']');
                if (lastCurlIndex != -1)
                {
                    return str.Substring(0, lastCurlIndex + 1);
                }
            }
        }
        LogUtil.Logger.Write(LogUtil.LogLevel.WARN, "TrimEndJsonString return empty, input str=" + str,
            ENeloErrorCode.ErrCode_None);
        return "";
    }

    /// <summary>
    /// Overridable hook for an end-all command from a peer; the base version does nothing.
    /// </summary>
    protected virtual void OnVOIPConfEndedByOther(string senderID)
    {
    }

    private void OnReceivedVoipReaction(JsonObject dataObject)
    {
        // A non-empty targetUserIds list limits the reaction to the listed users, so it is dropped
        // when this user is not among them. A missing or empty list means the reaction is for
        // everyone.
        if (dataObject.ContainsKey("targetUserIds") && dataObject["targetUserIds"].AsArray().Count > 0 && !IsContainMyUserId(dataObject["targetUserIds"].AsArray())) { return; }
        string userId = dataObject.ContainsKey("userId") ? dataObject["userId"].ToString() : "";
        string reactionType = dataObject.ContainsKey("reactionType") ? dataObject["reactionType"].ToString() : "";
        string packageId = dataObject.ContainsKey("packageId") ? dataObject["packageId"].ToString() : "";
        string packageVersion = dataObject.ContainsKey("packageVersion") ? dataObject["packageVersion"].ToString() : "";
        string id = dataObject.ContainsKey("id") ? dataObject["id"].ToString() : "";
        // isOn defaults to true when the key is missing or its text does not parse as a boolean,
        // so a sender that omits it is read as turning the reaction on.
        bool isOn = (dataObject.ContainsKey("isOn") && bool.TryParse(dataObject["isOn"].ToString(), out var isOnVal)) ? isOnVal : true;

        // Received reactions are shown only when IsEnvNcs is true; otherwise they are discarded. A
        // sticker that cannot be resolved from its package id, sticker id and version is dropped
        // as well.
        if (LiteAppEnv.IsEnvNcs())
        {
            var sticker = new Sticker(StickerPackageType.Emoji_Package);
            if (_stickerManager.GetCategorySticker(packageId, id, StickerPackageType.Emoji_Package, packageVersion, ref sticker))
            {
                // Any reactionType other than emoticon is treated as a sticker.
                var type = reactionType == "emoticon" ? ReactionType.Emoticon : ReactionType.Sticker;
                var photoPath = _stickerManager.GetStickerPhotoPath(sticker);
                var reactionData = new ReactionData(
                    type,
                    photoPath,
                    isOn
                );
             
                // Stores the reaction on the sender's participant entry, then sends the same
                // ReactionData to the view.
                var participantMgr = Ioc.Default.GetService<ParticipantDataMgr>()!;
                participantMgr.UpdateReactionData(
                    userId,
                    participantMgr.GetVoipType(),
                    reactionData,
                    sticker);
                MessageManager.Send(new VoipViewMessage
                {
                    Type = VoipViewMessage.MessageType.ReceiveVoipReaction,
                    UserId = userId,
                    ObjectMessage = reactionData,
                });
            }
        }
    }

    private bool IsContainMyUserId(JsonArray jsonArray)
    {
        // Compares each element's text with the local user id and stops at the first match; an
        // empty array returns false.
        bool isContainsUserId = false;
        foreach (JsonNode value in jsonArray)
        {
            if (value.ToString() == voipInfo!.UserId)
            {
                isContainsUserId = true;
                break;
            }
        }
        return isContainsUserId;
    }

    protected string CreateReactionCommand(string reactionType, Sticker sticker, List<string> targetUserIds, bool isOn)
    {
        // Code is set to VoipReaction, the value that OnShortDataReceived routes to the reaction
        // handler. A null target list becomes an empty list, which receivers treat as a reaction
        // for everyone. The sticker ids are read with the unknown package type.
        var command = new VoipReactionCommand
        {
            Code = "VoipReaction",
            UserId = voipInfo!.UserId,
            TargetUserIds = targetUserIds ?? new List<string>(),
            ReactionType = reactionType,
            PackageId = sticker.GetPkgId(StickerPackageType.Unknown_Package),
            PackageVersion = sticker.GetPkgVersion(StickerPackageType.Unknown_Package),
            Id = sticker.GetStickerId(StickerPackageType.Unknown_Package),
            IsOn = isOn,
        };
        // IncludeFields lets the serializer write public fields of the command as well as its
        // properties.
        return JsonSerializer.Serialize(command, new JsonSerializerOptions() { IncludeFields = true });
    }
    #endregion

    #region VoipShare

    public abstract void ToggleNvidiaAudioEnable();
    public abstract bool GetNvidiaAudioEnable();
    public abstract bool GetStatisticsInfo(ref Statistics statistics);

    /// <summary>
    /// Returns the module built in the constructor, so all callers share one instance.
    /// </summary>
    public IVoipShare GetSShareModule()
    {
        return VoipSShare;
    }
    #endregion
}
