/*
 * Backs the per-participant more menu in a call: UserId identifies the participant, the visibility
 * getters decide which items to show from call type, participant data, chat room info and share
 * state, and the click handlers turn choices into app messages or direct device calls. Mic, pin
 * and video flags cascade through their setters so dependent properties stay in step, and the
 * conference-call flag fixed at construction gates mute requests and pin visibility. The instance
 * subscribes to video device changes when created and detaches in Release. State records whether
 * the flyout is open.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls.Primitives;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using static Microsoft.UI.Xaml.Controls.Orientation;
using static System.Net.Mime.MediaTypeNames;
using Voip.Services.VOIP;
using VoipAppUtilities;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Models.Participant;
using static VoipLiteApp.Models.ChatRoom.ChatRoomInfo;
using static VoipLiteUtilities.LogUtil.Logger;

namespace VoipLiteApp.ViewModels
{
    public class MoreMenuViewModel : ObservableObject
    {
        public enum EState 
        {
            Opened = 0,
            Closed
        }

        private EState _state = EState.Closed;
        public EState State
        {
            get => _state;
            set => SetProperty(ref _state, value);
        }

        private bool _isMicOn = false;
        public bool IsMicOn
        {
            get => _isMicOn;
            set 
            {
                SetProperty(ref _isMicOn, value);
                // Mute-request support follows the mic state, but the IsSupportMuteRequest setter
                // can still force it to false.
                IsSupportMuteRequest = value;
            }
        }

        private bool _isPin = false;
        public bool IsPin
        {
            get => _isPin;
            set
            {
                SetProperty(ref _isPin, value);
                // Setting IsPin cascades: IsUnpin becomes its inverse, and IsUnpin in turn
                // recomputes IsPinVisible. For example, IsPin = true gives IsUnpin false and
                // IsPinVisible false.
                IsUnpin = !_isPin;
            }
        }

        private bool _isPinVisible = false;
        public bool IsPinVisible
        {
            get => _isPinVisible;
            set
            {
                SetProperty(ref _isPinVisible, value);
            }
        }

        private bool _isUnpin = false;
        public bool IsUnpin
        {
            get => _isUnpin;
            set
            {
                SetProperty(ref _isUnpin, value);
                // The pin item shows only in a conference call while the participant is not
                // pinned.
                IsPinVisible = _isConferenceCall && _isUnpin;
            }
        }

        /// <summary>
        /// True unless the constructor sees a single video or voice call; readonly, so it stays
        /// fixed for the instance's lifetime.
        /// </summary>
        private readonly bool _isConferenceCall = true;

        private bool _isSupportMuteRequest = true;
        public bool IsSupportMuteRequest
        {
            get => _isSupportMuteRequest;
            set
            {
                 // Any requested value is replaced by false for one-to-one calls, participants
                 // matched by IsExternalDevice and note bots.
                 if (_isConferenceCall && !IsExternalDevice() && !IsCNoteBot() )
                    SetProperty(ref _isSupportMuteRequest, value);
                else
                    SetProperty(ref _isSupportMuteRequest, false);
            }
        }

        private bool _isVideoOn = false;
        public bool IsVideoOn
        {
            get => _isVideoOn;
            set
            {
                SetProperty(ref _isVideoOn, value);
                // IsLocalVideoOn and EnableSwitchCam have no setters of their own, so their change
                // notifications are raised here.
                OnPropertyChanged("IsLocalVideoOn");
                OnPropertyChanged("EnableSwitchCam");
            }
        }

        public bool EnableSwitchCam
        {
            // Switching camera is offered only for the local user's own video and only when the
            // device manager reports more than one camera.
            get =>
                IsLocalVideoOn && VoipLiteApp.Services.Voip.DeviceManager.VideoDeviceManager().HasMultiCamera();
        }

        public bool IsLocalVideoOn
        {
            // True only when this menu's UserId equals the writer number from AppUtilities and
            // video is on.
            get => UserId == AppUtilities.GetWriterNo() && IsVideoOn;
        }


        private readonly VoipLiteUtilities.Models.VoipInfo _voipInfo = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<VoipLiteUtilities.Models.VoipInfo>();
        private readonly VoipLiteApp.Models.ChatRoom.ChatRoomManager _chatRoomManager = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<VoipLiteApp.Models.ChatRoom.ChatRoomManager>();
        private readonly VoipLiteApp.Models.Participant.ParticipantDataMgr _participantDataMgr = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<VoipLiteApp.Models.Participant.ParticipantDataMgr>();
        private readonly VoipLiteApp.Services.IDispatcherQueue _dispatcherQueue = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<VoipLiteApp.Services.IDispatcherQueue>();

        #region UI 띄우기 전에 구현하기 위한 정보
        //강퇴하기
        public bool IsShowKickItem
        {
            // Checks run in order: false for oneself or an external device; false without a chat
            // room or in a single room; for an ordinary room true only when joined and the chat
            // room is visible; for a link meeting true only when this is not a guest login and the
            // meeting's tenant id, as a string, equals the local TenantId. A link meeting without
            // context returns false.
            get
            {
                if (UserId == AppUtilities.GetWriterNo())
                    return false;

                if (IsExternalDevice())
                    return false;

                ChatRoomInfo chatRoomInfo = _chatRoomManager.GetChatRoomInfo(_voipInfo.ChannelNo);
                if ( chatRoomInfo == null || chatRoomInfo.IsSingleRoom() )
                    return false;

                if (!chatRoomInfo.IsLinkMeeting())
                    return chatRoomInfo.IsJoined && _voipInfo.IsChatRoomVisible;


                // 링크 미팅인경우
                LinkMeeting linkMeeting = chatRoomInfo.LinkMeetingCtx;
                if (!_voipInfo.IsGuestLogin && linkMeeting != null )
                {
                    // 나의 테넌트와 상대방 참가자의 테넌트가 같을 때만 강퇴할 수 있다.
                    return linkMeeting.GetTenantId().ToString() == _voipInfo.TenantId;
                }

                return false;
            }
        }

        //메뉴 확대/축소
        public bool IsExpandScreen
        {
            get
            {
                // Without a share module the item is hidden and a warning with the channel id is
                // logged; otherwise expand is offered unless the writer is the share host.
                if (VoipService.Instance.GetSShareModule() == null)
                {
                    VoipLiteUtilities.LogUtil.Logger.Write(VoipLiteUtilities.LogUtil.LogLevel.WARN, "WmeetModelAdapter invalid instance - channel id: " + _voipInfo.ChannelId);
                    return false;
                }
                return !VoipService.Instance.GetSShareModule().IsShareHost(AppUtilities.GetWriterNo());
            }
        }

        //프로필 보기
        public bool IsShowSeeProfileItem
        {
            get
            {
                ProfileUserInfo userInfo = _participantDataMgr.GetProfileUserInfo(UserId);
                // Hidden for guest sessions, for users with no profile or a guest profile, for
                // external devices and for note bots.
                return !_voipInfo.IsGuestLogin && userInfo != null && !userInfo.IsGuest && !IsExternalDevice() && !IsCNoteBot();
            }
        }

        #endregion

        /// <summary>
        /// Matches the substring "sip" in either the profile's OriginalUserNo or UserId;
        /// string.Contains is case-sensitive, so "SIP" would not match.
        /// </summary>
        private bool IsExternalDevice()
        {
            ProfileUserInfo userInfo = _participantDataMgr.GetProfileUserInfo(UserId);
            if (userInfo != null && !string.IsNullOrEmpty(userInfo.OriginalUserNo) && userInfo.OriginalUserNo.Contains("sip"))
            {
                return true;
            }
            if (UserId != null && UserId.Contains("sip"))
            {
                return true;
            }

            return false;
        }

        public bool IsCNoteBot()
        {
            // The participant is looked up under the GroupCall key whatever the current call type,
            // and a missing entry counts as not a bot.
            UserData userdata = _participantDataMgr.GetParticipantData(new Tuple<string, VoipLiteApp.Models.Participant.VoipType>(UserId, Models.Participant.VoipType.GroupCall));
            if (userdata != null && userdata.IsCNoteBot)
                return true;

            return false;
        }

        /// <summary>
        /// Every visibility getter and click handler reads this at call time, so changing it
        /// changes all of them; null makes IsExternalDevice skip its UserId check.
        /// </summary>
        public string UserId { get; set; }


        public MoreMenuViewModel()
        {
            if (_voipInfo != null)
            {
                // Single calls clear both the conference flag and mute-request support before
                // IsPin runs, because IsPin's cascade reads _isConferenceCall to set IsPinVisible.
                if (_voipInfo.EType == VoipLiteUtilities.Models.VoipInfo.CallTypes.SINGLE_VIDEO || _voipInfo.EType == VoipLiteUtilities.Models.VoipInfo.CallTypes.SINGLE_VOICE)
                {
                    _isConferenceCall = false;
                    _isSupportMuteRequest = false;
                }
            }

            // Even though _isPin is already false, the setter still runs its cascade: IsUnpin
            // becomes true, and IsPinVisible becomes the conference-call flag.
            IsPin = false;

            // 웹캠 변경 이벤트
            Services.Voip.DeviceManager.VideoDeviceManager().OnVideoDeviceChangedEvent += OnVideoDeviceChange;

            VoipLiteUtilities.LogUtil.Logger.Write(VoipLiteUtilities.LogUtil.LogLevel.INFO, "MoreMenuViewModel constructor");
        }


        /// <summary>
        /// The finalizer also detaches the device-change handler through Release.
        /// </summary>
        ~MoreMenuViewModel()
        {
            Release();
        }

        public void Release()
        {
            // 웹캠 변경 이벤트 해제
            Services.Voip.DeviceManager.VideoDeviceManager().OnVideoDeviceChangedEvent -= OnVideoDeviceChange;
        }

        void OnVideoDeviceChange(PlanetKitAPI.DeviceChangeData data)
        {
            // The notification goes through the dispatcher queue so the binding for
            // EnableSwitchCam is updated on the UI thread.
            _dispatcherQueue.RunOnUIThread(() => {
                OnPropertyChanged("EnableSwitchCam");
            });
        }

        public void MoreMuteMenuLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is UIElement element)
                ResourceManager.ForceReDraw(element);
        }

        public void MuteBtnClick(object sender, RoutedEventArgs e)
        {
            VoipEventMessage msg = new VoipEventMessage();
            // Muting oneself and muting another participant are distinct events; the target id
            // travels in Message either way.
            msg.EventType = (UserId == AppUtilities.GetWriterNo()) ? VoipEventType.SendMuteMyAudio : VoipEventType.SendMuteParticipant;
            msg.Message = UserId;

            Services.MessageManager.SendOnCurrentThread(msg);
        }

        public void ParticipantViewSwitchCameraBtnClick(object sender, RoutedEventArgs e)
        {
            VoipLiteApp.Services.Voip.DeviceManager.SwitchCamera(false);
        }

        public void ParticipantViewBgEffectBtnClick(object sender, RoutedEventArgs e)
        {
            Services.MessageManager.Send(new MainViewMessage(MainViewActionType.CreateBackgroundSettingView));
            Voip.Services.VOIP.VoipWmeetUtilities.WmeetStatisticFeatureClick(WmeetAdapter.FeatureTypeAdt.VIDEO_BACKGROUND);
        }

        public void ParticipantViewPinBtnClick(Object sender, RoutedEventArgs e)
        {
            IsPin = !IsPin;
            // The toggled value is written back to participant data together with the current voip
            // type, so the pin state is kept outside this menu.
            _participantDataMgr.UpdatePinState(UserId, _participantDataMgr.GetVoipType(), IsPin);
        }

        public void ParticipantViewExpandBtnClick(object sender, RoutedEventArgs e)
        {
            // The speaker-view switch is sent with SendOnCurrentThread before the expand request,
            // which carries the user id, is sent with Send.
            Services.MessageManager.SendOnCurrentThread(new MediaSwitchViewMessage() {
                Type = MediaViewType.SpeakerView
            } );

            Services.MessageManager.Send(new MediaViewMessage() { Type = MediaViewMessage.MessageType.ExpandScreen, Message = UserId });
        }

        public void ParticipantViewProfileBtnClick(object sender, RoutedEventArgs e)
        {
            AppUtilities.ShowPersonalProfile(UserId, _voipInfo.m_HwndVoipView);
        }

        public void RemoveBtnClick(object sender, RoutedEventArgs e)
        {

            // The default alert text is for members; guests get different text plus a description
            // line sent as MessageEx.
            string strAlert = ResourceManager.GetValueByUid("meeting_link_out_able_rejoin_alert");
            string strAlertEx = "";

            ChatRoomInfo chatRoomInfo = _chatRoomManager.GetChatRoomInfo(_voipInfo.ChannelNo);
            ProfileUserInfo profileUserInfo = _participantDataMgr.GetProfileUserInfo(UserId);
            if (profileUserInfo != null && profileUserInfo.IsGuest)
            {
                strAlert = ResourceManager.GetValueByUid("meeting_link_out_alert");
                strAlertEx = ResourceManager.GetValueByUid("meeting_link_out_alert_desc");
            }

            // The display name falls back to UserId when the profile is missing or its name is
            // empty; with no profile, the raw UserId goes in place of %s.
            string name = profileUserInfo?.Name;
            if (string.IsNullOrEmpty(name))
                name = UserId;

            VoipEventMessage msg = new VoipEventMessage();
            msg.EventType = VoipEventType.RemoveParticipant;
            // Every "%s" in the alert is replaced with that name.
            msg.Message = strAlert.Replace("%s", name); ;
            msg.MessageEx = strAlertEx;
            msg.UserId = UserId;

            Services.MessageManager.SendOnCurrentThread(msg);
        }

        public void MenuFlyout_Opened(object sender, object e)
        {
            // State mirrors the flyout: Opened here, Closed as soon as closing starts.
            State = EState.Opened;
        }

        public void MenuFlyout_Closing(FlyoutBase sender, FlyoutBaseClosingEventArgs args)
        {
            State = EState.Closed;
        }
    }
}
