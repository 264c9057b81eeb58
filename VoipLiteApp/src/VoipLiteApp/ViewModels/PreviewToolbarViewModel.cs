/*
 * Drives the pre-join preview toolbar and decides, when the user presses join, whether to enter
 * the conference now or hold the user on a waiting screen. Init seeds the toggle states from the
 * shared VoipInfo and subscribes to member-count events and call-setting messages; Release removes
 * both before the base release. Member-count updates are written into the chat room's multimedia
 * extra info. When a held user then sees a positive count, the pending join is completed by
 * requesting the VoIP view on the UI thread. The guestWaiting flag links JoinClick to those later
 * updates.
 */
using VoipLiteApp.Services;
using VoipLiteUtilities.Models;
using VoipLiteUtilities;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.ViewModels.Media;
using CommunityToolkit.Mvvm.DependencyInjection;
using VoipLiteApp.Services.EventCenter;
using VoipLiteApp.Models.ChatRoom;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.UI.Windowing;
using VoipLiteTransport.Services;
using static VoipLiteUtilities.Utilities;
using NeLo2API;

namespace VoipLiteApp.ViewModels
{
    public class PreviewToolbarViewModel : ToolBarCommon
    {
        /// <summary>
        /// Set when JoinClick holds the user on the waiting screen; cleared once UpdateMemberCount
        /// sees a positive count and requests the VoIP view.
        /// </summary>
        private bool guestWaiting = false;
        private readonly ChatRoomManager _chatRoomMgr = Ioc.Default.GetService<ChatRoomManager>();
        private readonly MeetingStateManager _meetingStateMgr = Ioc.Default.GetService<MeetingStateManager>();

        public PreviewToolbarViewModel() : base(true)
        {
        }

        public override void Init()
        {
            base.Init();
            IsVideoOn = voipInfo.IsVideo;
            IsMicOn = voipInfo.IsMicOn;
            // The speaker always starts on here, whatever VoipInfo holds.
            IsSpeakerOn = true;

            // These registrations must stay paired with the unregister calls in Release.
            EventCenter.Register(this, HandleMessage, EventMessageType.UpdateMemberCount);
            MessageManager.Register<CallSettingUpdateMessage>(this, HandleCallSettingUpdateMessage);
        }

        public override void Release()
        {
            EventCenter.Unregister(this, EventMessageType.UpdateMemberCount);
            MessageManager.Unregister<CallSettingUpdateMessage>(this);

            base.Release();
        }

        private void HandleMessage(object recipient, EventCenterMessage message)
        {
            switch (message.Type)
            {
                case EventMessageType.UpdateMemberCount:
                    HandleNewMemberCount(message.Message);
                    break;
            }
        }

        /// <summary>
        /// Malformed JSON is dropped silently. A count for a channel other than the current one is
        /// logged and ignored, so it never touches this room's info.
        /// </summary>
        private void HandleNewMemberCount(string data)
        {
            if (JsonUtil.TryParseJson(data, out MemberCountInfo memInfo))
            {
                if (memInfo.ChannelId != voipInfo.ChannelNo)
                {
                    LogUtil.Logger.Write(LogUtil.LogLevel.WARN, "Receive invalid channel id: " + memInfo.ChannelId, ENeloErrorCode.NELO_ERROR_FILE_UPLOAD_NO_SSID);
                    return;
                }

                UpdateMemberCount(memInfo.MemberCount.ToString());
            }
        }

        /// <summary>
        /// Example: "0" stores the count and clears GcStartMode, so a later guest JoinClick sees
        /// the meeting as not started and holds. "3" with guestWaiting set launches the VoIP view
        /// and clears the flag. A non-numeric string is still stored in both count fields, but no
        /// further action follows.
        /// </summary>
        private void UpdateMemberCount(string memCount)
        {
            if (string.IsNullOrEmpty(memCount))
            {
                return;
            }

            // Without a cached room for this channel there is nowhere to store the count, so the
            // update is skipped.
            ChatRoomInfo roomInfo = _chatRoomMgr.GetChatRoomInfo(voipInfo.ChannelNo);
            if (roomInfo == null)
            {
                return;
            }
            ChatRoomInfo.MultiMediaExtraInfo mmInfo = roomInfo.MMExtraInfo;
            mmInfo.GcMemberCount = memCount;
            mmInfo.TotalMemberCount = memCount;

            long num = 0;
            if (long.TryParse(memCount, out num))
            {
                if (num == 0)
                {
                    mmInfo.GcStartMode = "";
                }

                if (guestWaiting && (num > 0))
                {  // This is the case where we were holding guest user at guest login page
                    // The view request is sent from the UI thread through the dispatcher queue.
                    // The flag is cleared right after scheduling, so a second positive count does
                    // not send another request.
                    _dispatcherQueue.RunOnUIThread(() =>
                    {
                        MessageManager.SendOnCurrentThread(new EventCenterMessage(EventMessageType.CreateVoipView));
                    });
                    guestWaiting = false;
                }
            }
        }

        /// <summary>
        /// Background effects are saved and then reset to none before joining. Users without a
        /// link-meeting context join directly. Guests are held unless the count is positive and a
        /// start mode is set. External users are held only while no start mode is set. All other
        /// users join at once.
        /// </summary>
        public void JoinClick()
        {
            LogUtil.Logger.Write(LogUtil.LogLevel.DEBUG, "JoinClick channel id " + voipInfo.ChannelId, ENeloErrorCode.NELO_ERROR_FILE_UPLOAD_NO_SSID);
            MessageManager.Send(new SaveBackgoundSetting("join"));

            // Use none for background setting
            voipInfo.BackgroundSetting.SeletedType = BackgroundSettingConfig.Type.None;

            ChatRoomInfo roomInfo = _chatRoomMgr.GetChatRoomInfo(voipInfo.ChannelNo);
            if (roomInfo == null)
            {
                return;
            }

            // No link-meeting context means none of the guest or external waiting rules apply.
            if (roomInfo.LinkMeetingCtx == null)
            {
                OnJoinMetting();
                return;
            }

            if (voipInfo.IsGuestLogin)
            {   // guest user just login
                ChatRoomInfo.MultiMediaExtraInfo mmInfo = roomInfo.MMExtraInfo;
                // All three conditions must hold. For example, TotalMemberCount "2" with an empty
                // GcStartMode still holds the guest, and so does an unparsable count.
                if (int.TryParse(mmInfo.TotalMemberCount, out int count) && !string.IsNullOrEmpty(mmInfo.GcStartMode) && count > 0)
                {   // conference has been created already
                    OnJoinMetting();
                }
                else
                {   // conference has not created yet, holding guest
                    guestWaiting = true;
                    MessageManager.SendOnCurrentThread(new EventCenterMessage(EventMessageType.ShowGuestWaiting));
                }
            }
            else
            {   // external user already login
              // only external user can be held at the pre-join screen
                if (roomInfo.LinkMeetingCtx.IsExternUser())
                {
                    // check if the meeting has started
                    if (string.IsNullOrEmpty(roomInfo.MMExtraInfo.GcStartMode))
                    {
                        // HOLD external user at landing page
                        guestWaiting = true;
                        MessageManager.SendOnCurrentThread(new EventCenterMessage(EventMessageType.ShowGuestWaiting));
                    }
                    else
                    {
                        // conference has been created already, go to the conference
                        OnJoinMetting();
                    }
                }
                else
                {
                    // internal user just join the conference
                    OnJoinMetting();
                }

            }
        }

        /// <summary>
        /// Guards OnJoinMetting so repeated clicks act only once per instance.
        /// </summary>
        private bool _joined = false;

        private void OnJoinMetting()
        {
            if (_joined)
            {
                return;
            }
            _joined = true;

            // When a conference is already open, video is only turned on inside it instead of
            // creating a new VoIP view.
            if (_meetingStateMgr.IsAmpkitOpen())
            {
                EnableVideoInConference();
            }
            else
            {
                Launch();
            }
        }

        private void EnableVideoInConference()
        {
            LogUtil.Logger.Write(LogUtil.LogLevel.DEBUG, "EnableVideoInConference " + voipInfo.ChannelId, ENeloErrorCode.NELO_ERROR_FILE_UPLOAD_NO_SSID);
            MessageManager.SendOnCurrentThread(new EventCenterMessage(EventMessageType.EnableVideoInConference));
        }

        private void Launch()
        {
            LogUtil.Logger.Write(LogUtil.LogLevel.DEBUG, "Launch video conference with channel id: " + voipInfo.ChannelId, ENeloErrorCode.NELO_ERROR_FILE_UPLOAD_NO_SSID);
            MessageManager.SendOnCurrentThread(new EventCenterMessage(EventMessageType.CreateVoipView));
        }

        public void SwitchToVideo()
        {
            StartCamera(false);
        }

        /// <summary>
        /// Forwards the new camera state to the preview as a CameraOff message whose payload is the
        /// inverse of IsVideoOn.
        /// </summary>
        protected override void UpdateCameraToggleStatus(bool isToggleSuccess, bool isOn)
        {
            IsVideoOn = isOn;
            MessageManager.Send(new PreviewToolbarMessage()
            {
                Type = PreviewToolbarMessage.MessageType.CameraOff,
                ObjectMessage = !this.IsVideoOn
            });
        }

        protected override void UpdateMicToggleStatus(bool isToggleSuccess, bool isOn)
        {
        }

        protected override void UpdateSpeakerToggleStatus(bool isSuccess, bool isOn)
        {
        }
    }
}
