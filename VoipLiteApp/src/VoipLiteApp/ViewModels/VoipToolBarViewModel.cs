/*
 * Backs the in-call toolbar. It exposes bindable visibility and checked flags, and it turns button
 * clicks and shortcut keys into messages sent through MessageManager, which toggle devices, switch
 * the media layout or open windows. It then updates its own flags from several sources: the base
 * class's Update*ToggleStatus overrides, participant dictionary changes, screen-share callbacks
 * from the share module and MediaSwitchViewMessage. Device toggles do not set IsVideoOn, IsMicOn
 * or IsSpeakerOn directly. They send the requested state (the negation of the current value), and
 * the property is assigned only when the matching Update*ToggleStatus override reports the
 * outcome. Handlers for external events apply their changes through
 * _dispatcherQueue.RunOnUIThread. Release drops the message registrations and the participant and
 * share subscriptions made by the constructor.
 */
#nullable enable

using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using Windows.Graphics.Display;
using Windows.System;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Models.Participant;
using MultiDevice = VoipLiteApp.Models.Participant.MultiDevice;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.Services.Voip;
using VoipLiteApp.ViewModels.Media;
using static VoipLiteApp.Services.Messages.WindowMessageHandler;
using System.Threading.Tasks;
using VoipLiteApp.Views.Main;
using VoipLiteApp.Services.EventCenter;
using System.Text.Json;
using VoipLiteTransport.Services;
using PlanetKitAPI;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using static VoipLiteUtilities.Models.VoipInfo;
using VoipAppUtilities;
using static VoipLiteUtilities.Models.LiteAppEnv;
using static VoipLiteApp.Models.ChatRoom.ChatRoomInfo;
using static VoipLiteUtilities.LogUtil.Logger;
using Voip.Services.VOIP;
using static VoipLiteApp.Services.Messages.VoipEventType;
using Voip.Services.VOIP.SShare;
using WmeetAdapter;
using static VoipLiteApp.Services.Messages.MainViewActionType;
using static VoipLiteApp.Services.Messages.MainViewMessage;
using static VoipLiteApp.Services.Messages.VoipViewMessage;

namespace VoipLiteApp.ViewModels
{
    /// <summary>
    /// Toolbar view model for a live call, built on ToolBarCommon with isPreview set to false. It
    /// relies on voipInfo, _dispatcherQueue, IsPreview and the device properties inherited from
    /// that base.
    /// </summary>
    public class VoipToolBarViewModel : ToolBarCommon
    {
        /// <summary>
        /// Share module obtained from VoipService in the constructor. It drives audio/quality share
        /// toggles, annotation, the share host checks, and the WmeetCallBackEvent that feeds
        /// WmeetCallBack.
        /// </summary>
        private readonly IVoipShare _voipShare;
        private int _userCount = 0;
        private bool _userCountVisibility = false;
        /// <summary>
        /// Setting the count also derives its badge visibility before storing it. For example, 0 or
        /// a negative value hides the badge and 3 shows it, and the visibility is reassigned even
        /// when the count itself is unchanged.
        /// </summary>
        public int UserCount
        {
            get { return _userCount; }
            set
            {
                if (value <= 0)
                {
                    UserCountVisibility = false;
                }
                else
                {
                    UserCountVisibility = true;
                }
                SetProperty(ref _userCount, value);
            }
        }
        public bool UserCountVisibility
        {
            get { return _userCountVisibility; }
            set { SetProperty(ref _userCountVisibility, value); }
        }
        private bool _seeSShareVisibility;
        public bool SeeSShareVisibility
        {
            get { return _seeSShareVisibility; }
            set { SetProperty(ref _seeSShareVisibility, value); }
        }
        private bool _seeSpeakerVisibility;
        public bool SeeSpeakerVisibility
        {
            get { return _seeSpeakerVisibility; }
            set { SetProperty(ref _seeSpeakerVisibility, value); }
        }
        private bool _isTitleViewChecked;
        public bool IsTitleViewChecked
        {
            get { return _isTitleViewChecked; }
            set { SetProperty(ref _isTitleViewChecked, value); }
        }
        private bool _isSpeakerViewChecked;
        public bool IsSpeakerViewChecked
        {
            get { return _isSpeakerViewChecked; }
            set { SetProperty(ref _isSpeakerViewChecked, value); }
        }
        private bool _isSShareViewChecked;
        public bool IsSShareViewChecked
        {
            get { return _isSShareViewChecked; }
            set { SetProperty(ref _isSShareViewChecked, value); }
        }
        private bool _isAudioShare;
        public bool IsAudioShare
        {
            get { return _isAudioShare; }
            set { SetProperty(ref _isAudioShare, value); }
        }
        private bool _isOptimizedShare;
        public bool IsOptimizedShare
        {
            get { return _isOptimizedShare; }
            set { SetProperty(ref _isOptimizedShare, value); }
        }

        private bool _isAnnotationStart;
        public bool IsAnnotationStart
        {
            get { return _isAnnotationStart; }
            set { SetProperty(ref _isAnnotationStart, value); }
        }
        private bool _fullScreenVisibility;
        public bool FullScreenVisibility
        {
            get { return _fullScreenVisibility; }
            set { SetProperty(ref _fullScreenVisibility, value); }
        }
        private bool _recordMeetingVisible;
        public bool RecordMeetingVisible
        {
            get { return _recordMeetingVisible; }
            set { SetProperty(ref _recordMeetingVisible, value); }
        }
        private bool _inviteVisibity;
        public bool InviteVisibity
        {
            get { return _inviteVisibity; }
            set { SetProperty(ref _inviteVisibity, value); }
        }
        private bool _networkStatusVisibity;
        public bool NetworkStatusVisibity
        {
            get { return _networkStatusVisibity; }
            set { SetProperty(ref _networkStatusVisibity, value); }
        }
        private bool _meetingInfoVisibity;
        public bool MeetingInfoVisibity
        {
            get { return _meetingInfoVisibity; }
            set { SetProperty(ref _meetingInfoVisibity, value); }
        }
        /// <summary>
        /// Plain auto-property, so assigning it raises no PropertyChanged. It is refreshed from
        /// VoipService by OnNvidiaEnableChanged and ToggleNvidiaAudio.
        /// </summary>
        public bool Nvidia { get; set; }

        /// <summary>
        /// These services are resolved from Ioc.Default while the fields are initialized, before
        /// the constructor body runs. The null-forgiving operator only silences the compiler, so a
        /// service that is not registered leaves its field null until first use.
        /// </summary>
        private readonly VoipLiteTransport.Services.NamedPipeClient _transportClient = Ioc.Default.GetService<VoipLiteTransport.Services.NamedPipeClient>()!;
        private readonly ParticipantDataMgr _participantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>()!;
        private readonly ChatRoomManager _chatRoomMgr = Ioc.Default.GetService<ChatRoomManager>()!;
        private readonly WindowManager _windowMng = Ioc.Default.GetService<WindowManager>()!;

        public VoipToolBarViewModel() : base(isPreview: false)
        {
            // Init from the base class runs before the share module is fetched and before any
            // voipInfo value is read below.
            Init();
            _voipShare = VoipService.Instance.GetSShareModule();

            // camera
            IsVideoOn = voipInfo.IsVideoOn;

            // mic
            if (voipInfo.IsVideo)
            {
                // Video calls copy the mic state straight from voipInfo; every other call type
                // goes through the base InitMic instead.
                IsMicOn = voipInfo.IsMicOn;
            }
            else
            {
                InitMic();
            }

            // speaker
            IsSpeakerOn = voipInfo.IsSpeakerOn;

            // Decides meeting info and invite visibility. With no chat room, meeting info shows
            // only when MeetingUrl is non-empty. A room for which IsSinglePeerRoom(true) is true
            // keeps both hidden. Any other room shows meeting info, and shows invite only for a
            // non-link meeting that is joined and has its chat room visible.
            var chatRoomInfo = _chatRoomMgr.GetChatRoomInfo(voipInfo.ChannelNo);
            MeetingInfoVisibity = false;
            InviteVisibity = false;
            if (chatRoomInfo is not null)
            {
                if (!chatRoomInfo.IsSinglePeerRoom(true))
                {
                    if (!chatRoomInfo.IsLinkMeeting() && chatRoomInfo.IsJoined && voipInfo.IsChatRoomVisible)
                    {
                        InviteVisibity = true;
                    }

                    MeetingInfoVisibity = true;
                }
            }
            else
            {
                MeetingInfoVisibity = !string.IsNullOrEmpty(voipInfo.MeetingUrl);
            }
            // The network status button is turned on only in the environment where IsEnvNcs is
            // true; elsewhere it keeps its default false.
            if (IsEnvNcs())
            {
                NetworkStatusVisibity = true;
            }

            // The layout starts in tile view, and the three checked flags are kept mutually
            // exclusive later by HandleMessage.
            IsTitleViewChecked = true;
            IsSShareViewChecked = false;
            IsSpeakerViewChecked = false;

            SeeSShareVisibility = false;
            SeeSpeakerVisibility = false;
            // Initially the speaker-view option is offered only for a single call.
            // OnUserDictChanged later recomputes it from the participant count.
            if (_participantDataMgr.GetVoipType() == VoipType.SingleCall)
            {
                SeeSpeakerVisibility = true;
            }
            FullScreenVisibility = true;

            // Layout changes made anywhere, including by this toolbar's own buttons, reach
            // HandleMessage. Non-participant show/hide requests reach HandleShowNonParticipant.
            MessageManager.Register<MediaSwitchViewMessage>(this, HandleMessage);
            MessageManager.Register<NonParticipantsMessage>(this, HandleShowNonParticipant);

            // The count is seeded before subscribing, so each later dictionary change recomputes
            // it in OnUserDictChanged.
            UserCount = _participantDataMgr.UserDataDict.Count;
            _participantDataMgr.UserDictChanged += OnUserDictChanged;
            NVEffectManager.Ins().OnNvidiaEnableChangedEvent += OnNvidiaEnableChanged;
            _voipShare.WmeetCallBackEvent += WmeetCallBack;
        }

        /// <summary>
        /// Ignores the changed keys and the action and recomputes everything on the UI thread. The
        /// speaker-view option needs more than one participant. For example, dropping from 2 to 1
        /// participant while speaker view is checked hides the option and sends a switch back to
        /// tile view through TileViewClicked.
        /// </summary>
        private void OnUserDictChanged(List<Tuple<string, VoipType>> listKey, NotifyCollectionChangedAction action, object sender)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                UserCount = _participantDataMgr.GetPartipantsSize();
                if (UserCount > 1)
                {
                    SeeSpeakerVisibility = true;
                }
                else
                {
                    SeeSpeakerVisibility = false;
                    if(IsSpeakerViewChecked)
                    {
                        TileViewClicked();
                    }
                }
            });
        }

        /// <summary>
        /// Opens the chat room beside the call window. It is blocked with a confirm-only alert when
        /// there is no room, the user has not joined it, or the room is neither a link meeting nor
        /// marked visible in voipInfo.
        /// </summary>
        public void ShowChatRoom()
        {
            var chatRoomInfo = _chatRoomMgr.GetChatRoomInfo(voipInfo.ChannelNo);
            if (chatRoomInfo is null || !chatRoomInfo.IsJoined || !(chatRoomInfo.LinkMeetingCtx.IsLinkMeeting()|| voipInfo.IsChatRoomVisible))
            {
                var msg = new ShowAlert(ResourceManager.GetValueByUid("meeting_msgroom_nonparticipant_block_function_alert"));
                msg.Style = DialogBox.Style.ConfirmOnly;
                MessageManager.Send(msg);
                return;
            }

            var showChatRoomInfo = new ShowChatRoomInfo();
            showChatRoomInfo.ChannelId = voipInfo.ChannelId;
            showChatRoomInfo.Frame = (IntPtr)voipInfo.m_HwndVoipView;
            // IncludeFields makes System.Text.Json write public fields as well as properties. The
            // JSON, with the channel id and the call view window handle, is then posted over the
            // transport pipe under the "open_chat" action.
            var messageData = JsonSerializer.Serialize(showChatRoomInfo, new JsonSerializerOptions { IncludeFields = true });
            ((VoipLiteTransport.Services.TransportClient)_transportClient).PostMessage(messageData, "open_chat");
        }

        /// <summary>
        /// Guards every camera toggle: with no camera present it shows an asynchronous confirm-only
        /// alert and returns false.
        /// </summary>
        private bool IsCamerasAreAvailable()
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, "CamerasAreAvailable " + voipInfo.ChannelId);
            if (!DeviceManager.VideoDeviceManager().IsHasCamera())
            {
                MessageManager.Send(new ShowAlert(ResourceManager.GetValueByUid("call_error_video_no_available_camera"))
                { Style = DialogBox.Style.ConfirmOnly, Asyn = true });
                return false;
            }
            return true;
        }

        /// <summary>
        /// Records device-open statistics only while the camera is still off, that is, when the
        /// pending toggle is meant to turn it on. A missing selected camera is only logged.
        /// </summary>
        private void UpdateStatisticVoipCameraDevice()
        {
            if (!IsVideoOn)
            {
                var selectedCameraInfo = DeviceManager.VideoDeviceManager().GetSelectCameraInfo();
                if (selectedCameraInfo != null) { 
                    VoipWmeetUtilities.WmeetStatisticVoipDeviceOpen(selectedCameraInfo.GetDeviceName(), "Camera");
                }
                else
                {
                    Logger.Write(LogUtil.LogLevel.ERROR, "[wmeetstatis] fail to find cameraInfo");
                }
            }
        }

        /// <summary>
        /// Checks run in this order: camera presence, call-type classification, OS permission (only
        /// when DeviceManager says it must be checked), then camera support. Only after all of them
        /// does it send the toggle request.
        /// </summary>
        public override void ToggleCamera()
        {
            if (!IsCamerasAreAvailable())
            {
                return;
            }
            // A call counts as "not yet video" when it came from a phone-to-video or
            // call-action-to-video flow but still lacks PLNK_MEDIA_TYPE_AUDIOVIDEO. For example,
            // PhoneToVideoCall with audio-only media gives true here.
            bool isCallFromPhoneToVideoCall = voipInfo.EType == CallTypes.PhoneToVideoCall && voipInfo.MediaType != EMediaType.PLNK_MEDIA_TYPE_AUDIOVIDEO;
            bool isCallFromCallActionToVideoCall = voipInfo.EType == CallTypes.CallActionToVideoCall && voipInfo.MediaType != EMediaType.PLNK_MEDIA_TYPE_AUDIOVIDEO;
            bool isYetVideoConferenceCall = isCallFromPhoneToVideoCall || isCallFromCallActionToVideoCall;
            if (DeviceManager.IsNeedCheckDevicePermission() && !CheckCameraPermission())
            {
                return;
            }
            // Turning the camera on in such a call upgrades the call instead of toggling the
            // camera. Whether the call-action flow applied is passed on, and CheckCameraSupported
            // uses it as its alert flag.
            if (!IsVideoOn && isYetVideoConferenceCall)
            {
                SwitchToVideoCall(isCallFromCallActionToVideoCall);
                return;
            }
            else if (!IsVideoOn && !CheckCameraSupported(false))
            {
                return;
            }

            // Statistics are taken before the request is sent, while IsVideoOn still holds the old
            // value that UpdateStatisticVoipCameraDevice tests.
            UpdateStatisticVoipCameraDevice();

            // Requests the opposite of the current state. IsVideoOn itself changes only when
            // UpdateCameraToggleStatus receives the result.
            MessageManager.SendOnCurrentThread(new VoipViewMessage()
            {
                Type = MessageType.ToggleCamera,
                Message = (!IsVideoOn).ToString()
            });
        }

        /// <summary>
        /// Only a supported camera upgrades the call. The PropertyChanged for the unchanged
        /// IsVideoOn makes bound controls re-read its current value before the SwitchToVideoCall
        /// event is raised.
        /// </summary>
        private void SwitchToVideoCall(bool isAudioConferenceCall)
        {
            if (CheckCameraSupported(isAudioConferenceCall))
            {
                OnPropertyChanged(nameof(IsVideoOn));
                MessageManager.SendOnCurrentThread(new VoipEventMessage(VoipEventType.SwitchToVideoCall));
            }
        }

        /// <summary>
        /// On missing permission it forces the UI back to a consistent state and then shows the
        /// permission alert. A camera that is off only gets its binding refreshed, while a camera
        /// that is on is sent a toggle request to turn it off.
        /// </summary>
        private bool CheckCameraPermission()
        {
            bool isDevicePermission = DeviceManager.CheckCameraPermission();
            if (!isDevicePermission)
            {
                // 关闭状态，点击打开摄像头，做 toggle
                if (!IsVideoOn)
                {
                    OnPropertyChanged(nameof(IsVideoOn));
                }
                // 打开状态，关闭摄像头，做 toggle
                else
                {
                    MessageManager.SendOnCurrentThread(new VoipViewMessage()
                    {
                        Type = MessageType.ToggleCamera,
                        Message = (!IsVideoOn).ToString()
                    });
                }
                DeviceManager.ShowNoDevicePermissionAlert("Camera", IsPreview);
            }
            return isDevicePermission;
        }

        /// <summary>
        /// Builds one error handler and both registers it as the camera error delegate and hands it
        /// to IsCurrentCameraSupported. The handler alerts and, on the UI thread, turns a running
        /// camera off by clearing IsVideoOn and sending a toggle request with false.
        /// </summary>
        private bool CheckCameraSupported(bool isAlertOnPreview)
        {
            Action<bool> cameraErrorHandler = (isAlertOnPreview) =>
            {
                DeviceManager.ShowCameraNotSupportAlert(isAlertOnPreview);
                _dispatcherQueue.RunOnUIThread(() =>
                {
                    if (IsVideoOn)
                    {
                        IsVideoOn = false;
                        MessageManager.Send(new VoipViewMessage()
                        {
                            Type = MessageType.ToggleCamera,
                            Message = false.ToString()
                        });
                    }
                });
            };
            DeviceManager.VideoDeviceManager().SetCameraErrorDelegate(() =>
            {
                cameraErrorHandler(isAlertOnPreview);
            });
            if (!DeviceManager.VideoDeviceManager().IsCurrentCameraSupported(() =>
            {
                cameraErrorHandler(isAlertOnPreview);
            }))
            {
                // When the check fails immediately, bindings re-read IsVideoOn and the alert uses
                // the view model's IsPreview rather than the parameter before returning false.
                OnPropertyChanged(nameof(IsVideoOn));
                DeviceManager.ShowCameraNotSupportAlert(IsPreview);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only asks the share module to flip audio sharing. IsAudioShare is refreshed when a
        /// ShareTypeChange callback arrives in WmeetCallBack.
        /// </summary>
        public void ToggleAudioShare()
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, "ToggleAudioShare " + voipInfo.ChannelId);
            _voipShare.ToggleShareAudio();
        }

        /// <summary>
        /// Only asks the share module to flip share quality. IsOptimizedShare is refreshed on a
        /// ShareTypeChange callback.
        /// </summary>
        public void ToggleOptimizedShare()
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, "ToggleOptimizedShare " + voipInfo.ChannelId);
            _voipShare.ToggleShareQuality();
        }

        /// <summary>
        /// Applies the outcome of a camera toggle. On success it stores the state and records it
        /// for the local writer number in the participant data. Turning off also releases the
        /// camera and closes the background setting view. A failed attempt to turn on forces
        /// IsVideoOn to false, while a failed attempt to turn off leaves it unchanged.
        /// </summary>
        protected override void UpdateCameraToggleStatus(bool isToggleSuccess, bool isOn)
        {
            if (isToggleSuccess)
            {
                IsVideoOn = isOn;
                _participantDataMgr.UpdateUserDevice((AppUtilities.GetWriterNo()), _participantDataMgr.GetVoipType(), MultiDevice.Camera, IsVideoOn);
                if (!IsVideoOn)
                {
                    DeviceManager.VideoDeviceManager().ReleaseCamera();
                    MessageManager.SendOnCurrentThread(new MainViewMessage(CloseBackgroundSettingView));
                }
            }
            else if (isOn)
            { 
                IsVideoOn = !isOn; 
            }
        }

        /// <summary>
        /// Mic toggle with the same shape as ToggleCamera. It checks for a mic, records statistics
        /// only when turning on, then either sends the request or handles a denied permission.
        /// </summary>
        public void ToggleMic()
        {
            if (!DeviceManager.AudioDeviceManager().IsHasMic())
            {
                // 没有找到麦克风设备时弹框提示
                MessageManager.Send(new ShowAlert(ResourceManager.GetValueByUid("setting_call_no_mic"))
                { Style = DialogBox.Style.ConfirmOnly, Asyn = true });
                return;
            }
            if(!IsMicOn)
            {
                var selectedMicInfo = DeviceManager.AudioDeviceManager().GetSelectedMicInfo();
                if (selectedMicInfo != null)
                {
                    VoipWmeetUtilities.WmeetStatisticVoipDeviceOpen(selectedMicInfo.wszName, "Mic");
                }
                else
                {
                    Logger.Write(LogUtil.LogLevel.ERROR, "[wmeetstatis] fail to find micInfo");
                }
            }
            if (DeviceManager.IsNeedCheckDevicePermission() && !DeviceManager.CheckMicPermission())
            {
                // A denied permission is handled on the UI thread. A mic that is off only gets its
                // binding refreshed, a mic that is on is sent a request to turn off, and the
                // permission alert follows in both cases.
                _dispatcherQueue.RunOnUIThread(() =>
                {
                    if (!IsMicOn)
                    {
                        OnPropertyChanged(nameof(IsMicOn));
                    }
                    else
                    {
                        MessageManager.Send(new VoipViewMessage()
                        {
                            Type = MessageType.ToggleMic,
                            Message = (!IsMicOn).ToString()
                        });
                    }
                    DeviceManager.ShowNoDevicePermissionAlert("Mic", IsPreview);
                });
            }
            else
            {
                // Requests the opposite of the current mic state; IsMicOn is assigned later in
                // UpdateMicToggleStatus.
                MessageManager.Send(new VoipViewMessage()
                {
                    Type = MessageType.ToggleMic,
                    Message = (!IsMicOn).ToString()
                });
            }
        }

        /// <summary>
        /// Same outcome rules as the camera. Success stores the state and updates the participant
        /// device record, a failed attempt to turn on forces false, and a failed attempt to turn
        /// off changes nothing.
        /// </summary>
        protected override void UpdateMicToggleStatus(bool isToggleSuccess, bool isOn)
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, "UpdateMicToggleStatus " + isToggleSuccess.ToString()  + " " + IsMicOn.ToString());
            if (isToggleSuccess)
            {
                IsMicOn = isOn;
                _participantDataMgr.UpdateUserDevice((AppUtilities.GetWriterNo()), _participantDataMgr.GetVoipType(), MultiDevice.Mic, IsMicOn);
            }
            else if (isOn)
            {
                IsMicOn = !isOn;
            }
        }

        /// <summary>
        /// Speaker toggle: it alerts and returns when no speaker exists, records statistics only
        /// when turning on, and sends the request.
        /// </summary>
        public void ToggleSpeaker()
        {
            if (!DeviceManager.AudioDeviceManager().IsHasSpeaker())
            {
                // 没有找到扬声器设备时弹框提示
                MessageManager.Send(new ShowAlert(ResourceManager.GetValueByUid("setting_call_no_sound"))
                { Style = DialogBox.Style.ConfirmOnly, Asyn = true });
                return;
            }
            if ((!IsSpeakerOn))
            {
                var speakerInfo = DeviceManager.AudioDeviceManager().GetSelectedSpeakerInfo();
                if (speakerInfo != null)
                {
                    VoipWmeetUtilities.WmeetStatisticVoipDeviceOpen(speakerInfo.wszName, "Speaker");
                }
                else
                {
                    Logger.Write(LogUtil.LogLevel.ERROR, "[wmeetstatis] fail to find speakerInfo");
                }
            }
            if (DeviceManager.AudioDeviceManager().IsHasSpeaker())
            {
                MessageManager.Send(new VoipViewMessage()
                {
                    Type = MessageType.ToggleSpeaker,
                    Message = (!IsSpeakerOn).ToString()
                });
            }
            // IsSpeakerOn is read here after the request has been sent. It is assigned only in
            // UpdateSpeakerToggleStatus, and its value decides whether peer audio share is paused.
            _voipShare.PausePeerAudioShare(IsSpeakerOn);
        }

        /// <summary>
        /// Unlike the camera and mic overrides, this one applies its result through the dispatcher.
        /// The rules are the same: success stores the state and a failed attempt to turn on forces
        /// false.
        /// </summary>
        protected override void UpdateSpeakerToggleStatus(bool isSuccess, bool isOn)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                if (isSuccess)
                {
                    IsSpeakerOn = isOn;
                }
                else if (isOn)
                {
                    IsSpeakerOn = !isOn;
                }
            });
        }
        /// <summary>
        /// Returns the name of the system default mic, not the selected one, or an empty string
        /// when none is reported.
        /// </summary>
        public string GetDefaultInputDeviceInfo()
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, "GetDefaultInputDeviceInfo channel id " + voipInfo.ChannelId);
            var selectedAudioDeviceInfo = DeviceManager.AudioDeviceManager().GetDefaultMicInfo();
            if (selectedAudioDeviceInfo != null) 
            {
                return selectedAudioDeviceInfo.wszName;
            }
            return "";
        }
        /// <summary>
        /// Returns the name of the system default speaker, or an empty string when none is
        /// reported.
        /// </summary>
        public string GetDefaultOutputDeviceInfo()
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, "GetDefaultOutputDeviceInfo channel id " + voipInfo.ChannelId);
            var selectedAudioDeviceInfo = DeviceManager.AudioDeviceManager().GetDefaultSpeakerInfo();
            if(selectedAudioDeviceInfo != null)
            {
                return selectedAudioDeviceInfo.wszName;
            }
            return "";
        }

        /// <summary>
        /// Maps each sub-group from the participant data to its display name through the chat room
        /// manager, keeping that order. It returns an empty list when there are no sub-groups.
        /// </summary>
        public List<string> GetListeningLanguages()
        {
            var groupList = new List<string>();
            var subGroupList = _participantDataMgr.GetSubGroupList();
            foreach (var subGroup in subGroupList)
            {
                groupList.Add(_chatRoomMgr.GetAutoTranslateName(subGroup));
            }

            return groupList;
        }

        /// <summary>
        /// Reverses the mapping from GetListeningLanguages, turning a display name back into its
        /// key before sending the switch request.
        /// </summary>
        public void SwitchListeningLanguage(string langStr)
        {
            var langKey = _chatRoomMgr.GetAutoTranslateKey(langStr);
            MessageManager.Send(new VoipViewMessage()
            {
                Type = MessageType.SwitchListeningLanguage,
                Message = langKey
            });
        }
        /// <summary>
        /// Uses the same message type as SwitchListeningLanguage but with an empty key.
        /// </summary>
        public void ChangeListeningToMainRoom()
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, "ChangeListeningToMainRoom channel id " + voipInfo.ChannelId);
            MessageManager.Send(new VoipViewMessage()
            {
                Type = MessageType.SwitchListeningLanguage,
                Message = ""
            });
        }

        /// <summary>
        /// Converts the service's current sub-group name to the display name used in the language
        /// list.
        /// </summary>
        public string GetListeningLangStr()
        {
            var listeningLang = VoipService.Instance.GetCurrentSubGroupName();

            return _chatRoomMgr.GetAutoTranslateName(listeningLang);
        }

        /// <summary>
        /// Returns false outside an interpreter room and true for a paid user in one. Otherwise it
        /// is true only when at least one sub-group exists and the writer number from
        /// chatRoomInfo.GetWriterNo() is not an interpreter. For example, two sub-groups and a
        /// non-interpreter give true.
        /// </summary>
        public bool InterpreterIsUsable()
        {
            ChatRoomInfo? chatRoomInfo = _chatRoomMgr.GetChatRoomInfo(voipInfo.ChannelNo);
            if (chatRoomInfo != null && chatRoomInfo.IsInterpreterRoom())
            {
                if (voipInfo.IsPaidUser())
                {
                    return true;
                }

                var isInterpreter = _participantDataMgr.IsInterpreter(chatRoomInfo.GetWriterNo());
                return _participantDataMgr.GetSubGroupList().Count > 0 && !isInterpreter;
            }

            return false;
        }

        private bool _nBadgeVisible;
        public bool NBadgeVisible
        {
            get { return _nBadgeVisible; }
            set { SetProperty(ref _nBadgeVisible, value); }
        }

        private bool _moreFirstSeparatorVisible;
        public bool MoreFirstSeparatorVisible
        {
            get { return _moreFirstSeparatorVisible; }
            set { SetProperty(ref _moreFirstSeparatorVisible, value); }
        }

        private bool _interpreterMeetingVisible;
        public bool InterpreterMeetingVisible
        {
            get { return _interpreterMeetingVisible; }
            set { SetProperty(ref _interpreterMeetingVisible, value); }
        }    

        /// <summary>
        /// Computed on each read with no backing field or change notification. long.Parse throws
        /// FormatException if the writer number is not numeric. It is visible only for a
        /// non-interpreter when sub-groups exist.
        /// </summary>
        public Microsoft.UI.Xaml.Visibility LanguageListVisibility
        {
            get
            {
                long writerNo = long.Parse(AppUtilities.GetWriterNo());
                if (!_participantDataMgr.IsInterpreter(writerNo) && _participantDataMgr.GetSubGroupList().Count > 0)
                {
                    return Microsoft.UI.Xaml.Visibility.Visible;
                }

                return Microsoft.UI.Xaml.Visibility.Collapsed;
            }
        }
        public void ShowMeetingInfo()
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, "ShowMeetingInfo " + voipInfo.ChannelId);
            MessageManager.Send(new VoipViewMessage()
            {
                Type = MessageType.ShowMeetingInfo
            });
        }

        /// <summary>
        /// Chooses start or stop from the share module's own annotation state rather than from
        /// IsAnnotationStart.
        /// </summary>
        public void ToggleAnnotation()
        {
            if(!_voipShare.IsAnnotationStart())
            {
                Logger.Write(LogUtil.LogLevel.DEBUG, "VoipToolBarViewModel StartAnnotation " + voipInfo.ChannelId);
                _voipShare.StartAnnotation();
            }
            else
            {
                Logger.Write(LogUtil.LogLevel.DEBUG, "VoipToolBarViewModel StopAnnotation " + voipInfo.ChannelId);
                _voipShare.StopAnnotation();
            }
        }

        /// <summary>
        /// Recomputes the More menu entries each time it opens. Recording needs both CNote
        /// authorization in voipInfo and record permission from the service. The N badge follows
        /// interpreter availability, and the first separator shows when either entry is visible.
        /// For example, recording available but no interpreter shows the separator and hides the
        /// badge.
        /// </summary>
        public void MoreClicked()
        {
            var isUseCNoteService = voipInfo.IsCNoteServiceAuthOn && VoipService.Instance.HasCNoteRecordPermission();
            bool interpreterIsUsable = InterpreterIsUsable();
            RecordMeetingVisible = isUseCNoteService;
            InterpreterMeetingVisible = interpreterIsUsable;
            NBadgeVisible = interpreterIsUsable;
            MoreFirstSeparatorVisible = InterpreterMeetingVisible || RecordMeetingVisible;
        }
        public void ShowRecordMeetingPopup()
        {
            Logger.Write(LogUtil.LogLevel.INFO, "VoipToolBar record meeting clicked, show popup.");
            MessageManager.Send(new VoipViewMessage(VoipViewMessage.MessageType.ShowRecordMeetingPopup));
        }

        /// <summary>
        /// Opens the invite window with no parent window handle and records an invite feature
        /// click.
        /// </summary>
        public void ShowInviteWindow()
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, "ShowInviteWindow " + voipInfo.ChannelId);
            MessageManager.Send(new InviteViewHandler() { Type = WindowMessage.Open, ParentHwnd = IntPtr.Zero });
            VoipWmeetUtilities.WmeetStatisticFeatureClick(FeatureTypeAdt.Invite);
        }

        public void ShowNetworkStatusWindow()
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, "ShowNetworkStatusWindow " + voipInfo.ChannelId);
            MessageManager.Send(new VoipMonitorViewHandler() { Type = WindowMessage.Open });
        }

        /// <summary>
        /// Sent on the current thread, so HandleMessage and any other registered recipient see the
        /// switch before this call returns, per SendOnCurrentThread.
        /// </summary>
        public void TileViewClicked()
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, "TileViewClicked " + voipInfo.ChannelId);
            MessageManager.SendOnCurrentThread(new MediaSwitchViewMessage()
            {
                Type = MediaViewType.TitleView
            });
        }

        /// <summary>
        /// Hides the full-screen button. HandleMessage shows it again only when an ExitFullScreen
        /// switch message arrives.
        /// </summary>
        public void FullScreenClicked()
        {
            FullScreenVisibility = false;
            MessageManager.Send(new MediaSwitchViewMessage()
            {
                Type = MediaViewType.FullScreen
            });
        }

        public void SpeakerViewClicked()
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, "SpeakerViewClicked " + voipInfo.ChannelId);
            MessageManager.Send(new MediaSwitchViewMessage()
            {
                Type = MediaViewType.SpeakerView
            });
        }

        public void SShareViewClicked()
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, "SShareViewClicked " + voipInfo.ChannelId);
            MessageManager.SendOnCurrentThread(new MediaSwitchViewMessage()
            {
                Type = MediaViewType.SShareView
            });
        }

        /// <summary>
        /// Base release runs first, then this instance's message registrations and the participant
        /// and share event subscriptions are removed.
        /// </summary>
        public override void Release()
        {
            base.Release();
            MessageManager.UnregisterAll(this);
            _participantDataMgr.UserDictChanged -= OnUserDictChanged;
            _voipShare.WmeetCallBackEvent -= WmeetCallBack;
        }

        /// <summary>
        /// A group call with more than one participant raises EndMeetingAllParticipant on the
        /// current thread, leaving the choice to its handler. Anything else, such as a single call
        /// or a group call with only this user, closes the call view directly.
        /// </summary>
        public void LeaveClicked()
        {
            Logger.Write(LogUtil.LogLevel.INFO, "VoipViewModel leave button clicked");
            if (_participantDataMgr != null && _participantDataMgr.GetPartipantsSize() > 1 && _participantDataMgr.GetVoipType() == VoipType.GroupCall)
            {
                MessageManager.SendOnCurrentThread(new VoipEventMessage(VoipEventType.EndMeetingAllParticipant));
            }
            else
            {
                MessageManager.Send(new VoipViewMessage(VoipViewMessage.MessageType.CloseVoipView));
            }
        }

        /// <summary>
        /// Screen-share entry point. long.Parse throws FormatException on a non-numeric writer
        /// number. An interpreter is refused with an InterpreterUseSShare message before any dialog
        /// appears.
        /// </summary>
        public async Task SShareClicked()
        {
            long writerNo = long.Parse(AppUtilities.GetWriterNo());
            if (_participantDataMgr.IsInterpreter(writerNo))
            {
                MessageManager.Send(new VoipViewMessage()
                {
                    Type = MessageType.InterpreterUseSShare,
                });
                return;
            }
            // When someone else is sharing, the user must confirm taking over, and the whiteboard
            // wording is used when the current share is a whiteboard. Any result other than
            // Confirm aborts.
            if (_voipShare.IsSharing() && !_voipShare.IsShareHost(writerNo))
            {
                string confirmMsg = _voipShare.IsWhiteBoardMode() ? ResourceManager.GetValueByUid("ss_whiteboard_sharing_noti2") : ResourceManager.GetValueByUid("ss_warn_host_switch_v2");
                var dialogResult = await MessageManager.SendOnCurrentThread(new EventCenterMessage(EventMessageType.SShareConfirm)
                {
                    Message = confirmMsg
                });
                if (dialogResult is not DialogResult.Confirm)
                {
                    return;
                }
            }
            ChatRoomInfo? chatRoomInfo = _chatRoomMgr.GetChatRoomInfo(voipInfo.ChannelNo);
            // This second confirmation can follow the takeover one, so a user in such a room may
            // see two dialogs in a row.
            if (chatRoomInfo != null && chatRoomInfo.IsWorksAtRoom())
            {
                
                // IsWorksAtRoom이라면 다른 매개 변수를 sshareConfirm의 다른 Message로 전달하여 캡처 방지 확인 팝업을 띄워준다.
                var dialogResult = await MessageManager.SendOnCurrentThread(new EventCenterMessage(EventMessageType.SShareConfirm)
                {
                    Message = ResourceManager.GetValueByUid("ss_security_caution_alert")
                });
                if (dialogResult is not DialogResult.Confirm)
                {
                    return;
                }
            }
            // Only after every confirmation has passed does the share selection window open.
            MessageManager.Send(new SShareSelectViewHandler(string.Empty) { Type = WindowMessage.Open });
        }

        public void DetailedOptionsClicked()
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, "DetailedOptionsClicked channel id: " + voipInfo.ChannelId);
            MessageManager.Send(new SetInterpreterViewHandler() { Type = WindowMessage.Open });
        }

        /// <summary>
        /// Posts the "open_setting" action with an empty payload over the transport pipe and
        /// records a setting feature click.
        /// </summary>
        public void OpenCallSetting()
        {
            ((VoipLiteTransport.Services.TransportClient)_transportClient).PostMessage("", "open_setting");
            VoipWmeetUtilities.WmeetStatisticFeatureClick(FeatureTypeAdt.Setting);
        }

        /// <summary>
        /// When the effect feature becomes unavailable while the audio effect is on, the effect is
        /// toggled off first. Nvidia is refreshed from the service in every case.
        /// </summary>
        private void OnNvidiaEnableChanged(bool enable)
        {
            if (!enable && GetNvidiaAudioEnable())
            {
                VoipService.Instance.ToggleNvidiaAudioEnable();
            }
            Nvidia = GetNvidiaAudioEnable();
        }

        /// <summary>
        /// Unsupported hardware only gets an alert and no toggle. Nvidia is re-read afterward
        /// either way, so it reflects the service rather than the click.
        /// </summary>
        public void ToggleNvidiaAudio(object sender, RoutedEventArgs e)
        {
            if (!NVEffectManager.Ins().IsAudioSupported())
            {
                MessageManager.Send(new ShowAlert(ResourceManager.GetValueByUid("lab_nvidia_error_device_not_supported")) { Style = DialogBox.Style.ConfirmOnly });
            }
            else
            {
                VoipService.Instance.ToggleNvidiaAudioEnable();
            }
            Nvidia = GetNvidiaAudioEnable();
        }
        public bool GetNvidiaAudioEnable()
        {
            return VoipService.Instance.GetNvidiaAudioEnable();
        }
        public void SwitchViewBtn_Click()
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, "SwitchViewBtn_Click channel id: " + voipInfo.ChannelId);
            VoipWmeetUtilities.WmeetStatisticFeatureClick(FeatureTypeAdt.SwitchViewBtn);
        }

        /// <summary>
        /// Maps share callbacks to SeeSShareVisibility. ShareStarted shows the option. ShareChange
        /// shows it only when the message differs from the local writer number; for example, writer
        /// "100" with message "100" hides it. Stopped, host-start, failed and watching codes hide
        /// it.
        /// </summary>
        private void WmeetCallBack(WmeetCallBackCodeAdt errorCode, String message)
        {
            string writerNo = AppUtilities.GetWriterNo();
            bool changeState = false;
            bool seeSShare = false;
            switch(errorCode)
            {
                case WmeetCallBackCodeAdt.ShareStarted:
                    changeState = true;
                    seeSShare = true;
                    break;
                case WmeetCallBackCodeAdt.ShareChange:
                    changeState = true;
                    seeSShare = (string.Compare(writerNo, message) != 0);
                    break;
                case WmeetCallBackCodeAdt.ShareStopped:
                case WmeetCallBackCodeAdt.StartShareHost:
                case WmeetCallBackCodeAdt.StartShareFailed:
                case WmeetCallBackCodeAdt.WatchSharing:
                    changeState = true;
                    seeSShare = false;
                    break;
                // A share type change updates only the audio and quality flags and leaves
                // SeeSShareVisibility as it was.
                case WmeetCallBackCodeAdt.ShareTypeChange:
                    _dispatcherQueue.RunOnUIThread(() =>
                    {
                        IsAudioShare = _voipShare.IsAudioSharing();
                        IsOptimizedShare = _voipShare.IsFluencyModeSharing();

                    });
                    break;
                default:
                    break;
            }

            // Visibility is applied through the dispatcher, and only for codes that set
            // changeState.
            if (changeState)
            {
                _dispatcherQueue.RunOnUIThread(() =>
                {
                    SeeSShareVisibility = seeSShare;
                });
            }

        }

        /// <summary>
        /// Keeps the three layout flags mutually exclusive. FullScreen leaves them untouched,
        /// ExitFullScreen only re-shows the full-screen button, and any unlisted type clears all
        /// three.
        /// </summary>
        private void HandleMessage(object recipient, MediaSwitchViewMessage message)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                switch (message.Type)
                {
                    case MediaViewType.TitleView:
                        IsTitleViewChecked = true;
                        IsSpeakerViewChecked = false;
                        IsSShareViewChecked = false;
                        break;
                    case MediaViewType.SpeakerView:
                        IsTitleViewChecked = false;
                        IsSpeakerViewChecked = true;
                        IsSShareViewChecked = false;
                        break;
                    case MediaViewType.SShareView:
                        IsTitleViewChecked = false;
                        IsSpeakerViewChecked = false;
                        IsSShareViewChecked = true;
                        break;
                    case MediaViewType.ExitFullScreen:
                        FullScreenVisibility = true;
                        break;
                    case MediaViewType.FullScreen:
                        break;
                    default:
                        IsTitleViewChecked = false;
                        IsSpeakerViewChecked = false;
                        IsSShareViewChecked = false;
                        break;
                }
            });
        }

        /// <summary>
        /// Keyboard shortcuts handled on the UI thread: A toggles the mic, S the speaker, V the
        /// camera, and M opens or closes the participant list. Any other key is ignored.
        /// </summary>
        protected override void OnShortcutLaunch(VirtualKey key)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                switch (key)
                {
                    case VirtualKey.A:
                        ToggleMic();
                        break;
                    case VirtualKey.S:
                        ToggleSpeaker();
                        break;
                    case VirtualKey.M:
                        _dispatcherQueue.RunOnUIThread(() =>
                        {
                            // The participant list is opened through the event center when no
                            // window exists, and closed through the window manager when it does.
                            if (_windowMng.GetWindow<ParticipantsView>() is null)
                            {
                                MessageManager.Send(new EventCenterMessage(EventMessageType.ShowParticipantList));
                            }
                            else
                            {
                                _windowMng.Close<ParticipantsView>();
                            }
                        });
                        break;
                    case VirtualKey.V:
                        ToggleCamera();
                        break;
                }
            });
        }

        /// <summary>
        /// Show and Hide override the invite visibility computed in the constructor, applied on the
        /// UI thread; any other message type is ignored.
        /// </summary>
        private void HandleShowNonParticipant(object recipient, NonParticipantsMessage message)
        {
            if (message.Type == NonParticipantsMessage.MessageType.Show)
            {
                _dispatcherQueue.RunOnUIThread(() =>
                {
                    InviteVisibity = true;
                });
            }
            else if (message.Type == NonParticipantsMessage.MessageType.Hide)
            {
                _dispatcherQueue.RunOnUIThread(() =>
                {
                    InviteVisibity = false;
                });
            }
        }
    }
}
