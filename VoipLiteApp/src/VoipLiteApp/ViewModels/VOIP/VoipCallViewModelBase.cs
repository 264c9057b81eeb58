/*
 * Drives the shared state of a call window. It resolves call, chat-room, participant and transport
 * services from the IoC container. It listens for view messages and events and turns them into
 * call-service requests, participant-data updates and toolbar reply messages. Two one-second
 * timers run for the life of the call: one refreshes the elapsed-time titles and enforces the
 * room's time limit, the other polls whether the user speaks while muted. Mic toggles,
 * push-to-talk, speaking updates and teardown all serialize on _timerLock, and EndVOIP must run at
 * the end to stop the timers and drop the registrations.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media.Animation;
using VoipAppUtilities;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Models.Participant;
using MultiDevice = VoipLiteApp.Models.Participant.MultiDevice;
using VoipLiteApp.Models.Sticker;
using VoipLiteApp.Services;
using VoipLiteApp.Services.EventCenter;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.Services.Voip;
using VoipLiteApp.Views.Main;
using VoipLiteTransport.Services;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using WmeetAdapter;
using static System.Net.Mime.MediaTypeNames;
using Voip.Services.VOIP;
using PlanetKitAPI;
using Windows.Media.Devices;
using static System.Formats.Asn1.AsnWriter;

namespace VoipLiteApp.ViewModels.VOIP
{
    /// <summary>
    /// Subclasses only add StartVOIP. The constructor already registers handlers and starts both
    /// timers, so every instance must reach EndVOIP, directly or through OnClosed, for them to
    /// stop.
    /// </summary>
    public abstract class VoipCallViewModelBase: ObservableObject
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the channel number and sticker
        /// directory read there come from this instance.
        /// </summary>
        public readonly VoipInfo voipInfo = Ioc.Default.GetService<VoipInfo>();

        public abstract void StartVOIP();

        /// <summary>
        /// Rewritten on the UI thread by every TitleUpdate tick with the elapsed-time string, and
        /// copied into VoipViewModelTaskBar each time.
        /// </summary>
        public string VoipViewModelTitleBar
        {
            get => _voipViewModelTitleBar;
            set => SetProperty(ref _voipViewModelTitleBar, value);
        }

        public string VoipViewModelTitle
        {
            get => _voipViewModelTitle;
            set => SetProperty(ref _voipViewModelTitle, value);
        }

        public string VoipViewModelTaskBar
        {
            get => _voipViewModelTaskBar;
            set => SetProperty(ref _voipViewModelTaskBar, value);
        }

        /// <summary>
        /// Visible only while at least one speaker that is not an interpreter and has a known
        /// profile is above the speaking threshold.
        /// </summary>
        public Visibility SpeakingNamesVisibility
        {
            get => _speakingNamesVisibility;
            set => SetProperty(ref _speakingNamesVisibility, value);
        }

        public string SpeakingNames
        {
            get => _speakingNames;
            set => SetProperty(ref _speakingNames, value);
        }
        
        public double SpeakingNamesMaxWidth
        {
            get => _speakingNamesMaxWidth;
            set => SetProperty(ref _speakingNamesMaxWidth, value);
        }

        /// <summary>
        /// Rebuilt on each audio-level update with the ids whose level is at least 10. EndVOIP sets
        /// it to null, and the UI callbacks read null as "call ended" and stop.
        /// </summary>
        public List<string> SpeakingParticipantIdList { get; set; } = new List<string>();

        /// <summary>
        /// Handed to ShowReactionToast so the view can add items to it, and cleared when reactions
        /// are switched off.
        /// </summary>
        public ObservableCollection<ReactionToastItem> ReactionToasts { get; set; } =
            new ObservableCollection<ReactionToastItem>();

        /// <summary>
        /// EndVOIP sets this to null, so a close that was queued before teardown finds nothing to
        /// run.
        /// </summary>
        public Action CloseAction { get; set; }

        public Action SwitchToShareHostMediaViewAction { get; set; }

        public Action SwitchToVoipViewAction { get; set; }

        public Action ShowToastSpeakingWhenMute { get; set; }

        public Action<bool> ShowSpeakerAutoSwitchToast { get; set; }

        public Action ShowOutOfMemoryToast { get; set; }

        public Action<bool> ShowScreenMaxMinimizeToast { get; set; }

        public Action<string, ReactionData, ObservableCollection<ReactionToastItem>> ShowReactionToast { get; set; }

        public Action<long> ShowTimeRemainingToast { get; set; }

        /// <summary>
        /// Invoked straight from HandleMessage on the thread that delivered the Disconnected
        /// message, with no marshalling to the UI thread.
        /// </summary>
        public Action<EDisconnectReason> OnDisconnectedCallAction { get; set; }

        protected readonly ParticipantDataMgr participantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>();
        /// <summary>
        /// Cancelled in EndVOIP together with the title timer.
        /// </summary>
        protected readonly CancellationTokenSource TitleTaskCancelToken = new CancellationTokenSource();
        protected readonly ChatRoomManager chatRoomManager = Ioc.Default.GetService<ChatRoomManager>();
        /// <summary>
        /// Starts as an empty instance and is replaced in the constructor when the manager knows
        /// the channel. It is passed by ref to the manager's time helpers, which may replace it
        /// again.
        /// </summary>
        internal ChatRoomInfo chatRoomInfo = new ChatRoomInfo();
        protected readonly IDispatcherQueue dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>();
        protected readonly ViewModelManager vmManager = Ioc.Default.GetService<ViewModelManager>();
        protected readonly NamedPipeClient transportClient = Ioc.Default.GetService<NamedPipeClient>();
        private readonly StickerManager _stickerManager = Ioc.Default.GetService<StickerManager>();

        private double _speakingNamesMaxWidth;
        /// <summary>
        /// Fires TitleUpdate every 1000 ms from the thread pool.
        /// </summary>
        private readonly Timer TitleTimer;
        /// <summary>
        /// Fires UpdateSpeakingWhenMute every 1000 ms from the thread pool.
        /// </summary>
        private readonly Timer _checkSpeakingWhenMuteTimer;
        private Visibility _speakingNamesVisibility = Visibility.Collapsed;
        private string _speakingNames = "";
        /// <summary>
        /// True from the first spacebar press until its release, so key-repeat presses are ignored.
        /// </summary>
        private bool _flagSpaceKey;
        /// <summary>
        /// True only when the spacebar press itself unmuted the mic. This tells ReleaseSpacebar
        /// whether it should mute again.
        /// </summary>
        private bool _inSpaceTalking;
        private string _voipViewModelTitleBar = "Meeting Video";
        private string _voipViewModelTaskBar = "Meeting Video";
        private string _voipViewModelTitle = "Meeting Video";
        /// <summary>
        /// Shared by teardown, mic toggles, push-to-talk, the mute poll and speaking updates, so
        /// that none of them interleave.
        /// </summary>
        private readonly object _timerLock = new object();

        protected VoipCallViewModelBase()
        {
            // find chatRoomInfo by channel no.
            ChatRoomInfo temp = chatRoomManager.GetChatRoomInfo(voipInfo.ChannelNo);

            // When the manager has no room for this channel, the empty default instance stays in
            // place.
            if (temp != null)
            {
                chatRoomInfo = temp;
            }

            // The three message registrations are dropped by UnregisterAll in EndVOIP, and the
            // event registration by EventCenter.Unregister.
            MessageManager.Register<VoipViewMessage>(this, HandleMessage);
            MessageManager.Register<BackgroundImageUpdate>(this, HandleBackgroundImageUpdate);
            MessageManager.Register<FilterUpdate>(this, HandleFilterUpdate);
            EventCenter.Register(this, OnVoipReactionEnableChanged, EventMessageType.VoipReactionEnableChanged);

            // 软件打字框当前时间时间每s更新消息-线程
            TitleTimer = new Timer(new TimerCallback(TitleUpdate), null, 0, 1000);
            // The timer's due time is 0, so it also fires at once on a pool thread. Together with
            // this direct call, TitleUpdate can run twice at startup.
            TitleUpdate(null);

            // Speaking when mute提醒每秒轮询
            _checkSpeakingWhenMuteTimer = new Timer(new TimerCallback(UpdateSpeakingWhenMute),
                null,
                0,
                1000);

            // Reaction stickers are set up only in the NCS environment. An empty configured root
            // falls back to the process's current directory, and Init runs on the thread pool so
            // the constructor does not wait for it.
            if (LiteAppEnv.IsEnvNcs())
            {
                string dataPath = voipInfo.ReactionStickerRootDir;
                if (string.IsNullOrEmpty(dataPath))
                {
                    dataPath = System.IO.Directory.GetCurrentDirectory();
                    Logger.Write(LogLevel.WARN, "ReactionStickerRootDir is null or empty! Use current directory instead: " + dataPath); 
                }
                _stickerManager.SetDataPath(dataPath);
                Task.Run(() => _stickerManager.Init());
            }
        }

        /// <summary>
        /// 结束通话需要做的资源释放工作
        /// </summary>
        public virtual void EndVOIP()
        {
            // Disposed before the lock is taken, so no new mute polls are scheduled. A poll
            // already waiting on the lock can still run once.
            _checkSpeakingWhenMuteTimer?.Dispose();
            // The remaining teardown holds the same lock as the mic and speaking paths, so none of
            // them can run halfway through it.
            lock (_timerLock)
            {
                // Sent on the current thread, so the event's handlers run before the toolbar view
                // model and the chat room are released.
                MessageManager.SendOnCurrentThread(new EventCenterMessage(EventMessageType.EndVoipCall, ""));
                vmManager.GetViewModel<VoipToolBarViewModel>().Release();
                vmManager.UnCacheViewModel<VoipToolBarViewModel>();
                chatRoomManager.EraseChatRoom(chatRoomInfo.ChannelNo);
                TitleTimer.Dispose();
                TitleTaskCancelToken.Cancel();
                // 结束voip通话也应该将当前人名字也清理掉
                SpeakingParticipantIdList?.Clear();
                // Null, not just empty, so the queued speaking-update callbacks can tell that the
                // call is over.
                SpeakingParticipantIdList = null;

                DeviceManager.VideoDeviceManager().ReleaseCamera();
                CloseAction = null;

                // After this point no view message, background update or filter update reaches
                // this instance.
                MessageManager.UnregisterAll(this);

                EventCenter.Unregister(this, EventMessageType.VoipReactionEnableChanged);
            }
        }

        public void OpenCallSetting()
        {
            // Asks the other process, over the named pipe, to open settings, sending an empty
            // payload, and then records the feature click.
            transportClient.PostMessage("", "open_setting");
            VoipWmeetUtilities.WmeetStatisticFeatureClick(FeatureTypeAdt.FEATURE_TYPE_SECTING);
        }

        public void HelpBtn_Click()
        {
            // Only logs the channel and records the feature click. No help content is opened here.
            Logger.Write(LogLevel.INFO, "HelpBtn_Click channel id: " + voipInfo.ChannelId);
            VoipWmeetUtilities.WmeetStatisticFeatureClick(FeatureTypeAdt.FEATURE_TYPE_HELP);
        }

        public virtual void OnClosed()
        {
            // The full call teardown runs first, and the static media view helpers are cleared
            // after it.
            EndVOIP();
            // 关闭VoIP窗口的时候清理掉static保存的MediaView管理器
            SSMediaViewUtils.Clear();
        }

        /// <summary>
        /// 处理VoipView发送过来的消息 注意协议流程
        /// </summary>
        /// <param name="recipient"></param>
        /// <param name="message"></param>
        protected virtual void HandleMessage(object recipient, VoipViewMessage message)
        {
            // Runs on the sender's thread. The camera, close, audio-level and reaction handlers
            // marshal their work to the UI thread themselves.
            switch (message.Type)
            {
                case VoipViewMessage.MessageType.RequestVideo:
                {
                    VoipService.Instance.RequestPeerVideo(message.Message, message.VideoResolution);
                    break;
                }
                case VoipViewMessage.MessageType.StopVideo:
                {
                    VoipService.Instance.StopPeerVideo(message.Message);
                    break;
                }
                case VoipViewMessage.MessageType.ToggleCamera:
                {
                    HandleToggleCamera(message.Message);
                    break;
                }
                case VoipViewMessage.MessageType.ToggleMic:
                {
                    HandleToggleMic(message.Message);
                    break;
                }
                case VoipViewMessage.MessageType.ToggleSpeaker:
                {
                    HandleToggleSpeaker(message.Message);
                    break;
                }
                case VoipViewMessage.MessageType.SwitchToShareHostMediaView:
                {
                    HandleSwitchToShareHostMediaView();
                    break;
                }
                case VoipViewMessage.MessageType.SwitchToVoipView:
                {
                    HandleSwitchToVoipView();
                    break;
                }
                case VoipViewMessage.MessageType.CloseVoipView:
                {
                    HandleCloseVoipView();
                    break;
                }
                case VoipViewMessage.MessageType.RemoveParticipant:
                {
                    HandleRemoveParticipant(message.UserId, message.Message);
                    break;
                }
                case VoipViewMessage.MessageType.SpeakerAutoSwitchChanged:
                {
                    // The payload must be bool text such as "True" or "false". Any other text is
                    // ignored and no toast is shown.
                    if (!bool.TryParse(message.Message, out bool isOn))
                    {
                        break;
                    }

                    ShowSpeakerAutoSwitchToast?.Invoke(isOn);

                    break;
                }
                case VoipViewMessage.MessageType.OutOfMemory:
                {
                    ShowOutOfMemoryToast?.Invoke();
                    break;
                }
                case VoipViewMessage.MessageType.ScreenZoomMaxMin:
                {
                    if (!bool.TryParse(message.Message, out bool isOn))
                    {
                        break;
                    }

                    ShowScreenMaxMinimizeToast?.Invoke(isOn);
                    break;
                }
                case VoipViewMessage.MessageType.AudioLevelUpdate:
                {
                    // The speaking list maps participant ids to audio levels. It is filtered and
                    // forwarded under _timerLock.
                    UpdateSpeakingParticipant(message.SpeakingList);
                    break;
                }
                case VoipViewMessage.MessageType.SendVoipReaction:
                {
                    HandleSendVoipReaction(message.Message, message.ObjectMessage, message.UserIdList, message.IsOn);
                    break;
                }
                case VoipViewMessage.MessageType.ReceiveVoipReaction:
                {
                    // ObjectMessage must be a ReactionData, or the cast throws before the toast is
                    // shown.
                    ShowReactionToast?.Invoke(message.UserId, (ReactionData)message.ObjectMessage, ReactionToasts);
                    break;
                }
                case VoipViewMessage.MessageType.Disconnected:
                    OnDisconnectedCallAction?.Invoke(message.DisconnectCode);
                    break;
                // These types do nothing in the base class. Subclasses can override HandleMessage
                // to handle them.
                case VoipViewMessage.MessageType.UnknownError:
                case VoipViewMessage.MessageType.RequestSpeakingParticipant:
                case VoipViewMessage.MessageType.ShowMeetingInfo:
                case VoipViewMessage.MessageType.CloseSinglePreview:
                case VoipViewMessage.MessageType.UpdateInterpreterList:
                case VoipViewMessage.MessageType.InterpreterStateChanged:
                case VoipViewMessage.MessageType.SwitchListeningLanguage:
                case VoipViewMessage.MessageType.InterpreterUseSShare:
                case VoipViewMessage.MessageType.MuteParticipant:
                case VoipViewMessage.MessageType.SendEndMeetingAllParticipant:
                case VoipViewMessage.MessageType.ReceiveEndMeetingAllParticipant:
                default:
                {
                    break;
                }
            }
        }

        private void HandleToggleCamera(string message)
        {
            // The whole toggle runs on the UI thread. bool.Parse accepts only "True" or "False" in
            // any case, and other text throws inside the callback.
            dispatcherQueue.RunOnUIThread(() =>
            {
                bool isCameraOn = bool.Parse(message);
                Logger.Write(LogLevel.INFO, "HandleToggleCamera isCameraOn " + isCameraOn);
                bool isToggleCameraSuccess = VoipService.Instance.ToggleCamera(isCameraOn);
                if (isToggleCameraSuccess)
                {
                    // The participant's device record is updated only when the call service
                    // confirms the change.
                    participantDataMgr.UpdateUserDevice(AppUtilities.GetWriterNo(), participantDataMgr.GetVoipType(),
                        MultiDevice.Camera, isCameraOn);
                }
                else
                {
                    Logger.Write(LogLevel.INFO, "VoipCallViewModelBase toggle camera to " + isCameraOn + " failed");
                }

                // The reply is always sent, carrying both the success flag and the requested
                // state, so the toolbar can show or revert the button.
                MessageManager.SendOnCurrentThread(new ToolbarViewMessage
                {
                    Type = ToolbarViewMessage.MessageType.ToggleCameraReturn,
                    ObjectMessage = isToggleCameraSuccess,
                    ValueMessage = isCameraOn
                });
            }, DispatcherQueuePriority.Normal);
        }

        private void HandleToggleMic(string message)
        {
            // Holds _timerLock so that push-to-talk and speaking updates never see the mic state
            // change partway through.
            lock (_timerLock)
            {
                bool isMicOn = bool.Parse(message);
                bool isToggleMicSuccess = VoipService.Instance.ToggleMic(isMicOn);
                if (isToggleMicSuccess)
                {
                    participantDataMgr.UpdateUserDevice(AppUtilities.GetWriterNo(), participantDataMgr.GetVoipType(),
                        MultiDevice.Mic, isMicOn);
                }

                // The toggle itself runs on the calling thread. Only the toolbar reply is moved to
                // the UI thread.
                dispatcherQueue.RunOnUIThread(() =>
                {
                    MessageManager.SendOnCurrentThread(new ToolbarViewMessage
                    {
                        Type = ToolbarViewMessage.MessageType.ToggleMicReturn,
                        ObjectMessage = isToggleMicSuccess,
                        ValueMessage = isMicOn
                    });
                }, DispatcherQueuePriority.Normal);
            }
        }

        private void HandleToggleSpeaker(string message)
        {
            // Unlike the camera and mic handlers, this runs entirely on the calling thread without
            // the lock, and replies with Send rather than SendOnCurrentThread.
            bool isSpeakerOn = bool.Parse(message);
            bool isToggleSpeakerSuccess = VoipService.Instance.ToggleSpeaker(isSpeakerOn);
            if (isToggleSpeakerSuccess)
            {
                participantDataMgr.UpdateUserDevice(AppUtilities.GetWriterNo(), participantDataMgr.GetVoipType(),
                    MultiDevice.Speaker, isSpeakerOn);
            }

            MessageManager.Send(new ToolbarViewMessage
            {
                Type = ToolbarViewMessage.MessageType.ToggleSpeakerReturn,
                ObjectMessage = isToggleSpeakerSuccess,
                ValueMessage = isSpeakerOn
            });
        }

        private void HandleSwitchToShareHostMediaView()
        {
            // Switches only when not already in that view, so repeated requests do nothing.
            // HandleSwitchToVoipView mirrors this.
            if (!SSMediaViewUtils.IsShareHostMediaView())
            {
                SwitchToShareHostMediaViewAction?.Invoke();
            }
        }

        private void HandleSwitchToVoipView()
        {
            if (SSMediaViewUtils.IsShareHostMediaView())
            {
                SwitchToVoipViewAction?.Invoke();
            }
        }

        private void HandleCloseVoipView()
        {
            // Checked now and again inside the callback, because EndVOIP can set CloseAction to
            // null before the queued close runs.
            if (CloseAction != null)
            {
                dispatcherQueue.RunOnUIThread(() => { CloseAction?.Invoke(); }, DispatcherQueuePriority.High);
            }
        }

        private void HandleRemoveParticipant(string sender, string command)
        {
            JsonObject commandObject;
            try
            {
                // Expects an object such as {"userIds":["1001","1002"]}. Any parse failure,
                // including JSON that is not an object, is logged and the command is dropped.
                commandObject = JsonNode.Parse(command).AsObject();
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.ERROR, $"HandleRemoveParticipant exception: {ex}");
                return;
            }

            if (!commandObject.ContainsKey("userIds"))
            {
                return;
            }

            JsonArray userIds = commandObject["userIds"].AsArray();
            if (userIds == null)
            {
                return;
            }

            foreach (JsonNode node in userIds)
            {
                // Each element is turned into text, empty ids are skipped, and each remaining id
                // goes to KickUser with the same sender.
                string userId = node.AsValue().ToString();
                if (!string.IsNullOrEmpty(userId))
                {
                    KickUser(sender, userId);
                }
            }
        }

        private void LocalUserIsKicked(string sender)
        {
            string alertText;
            // A failed parse leaves senderNo at 0. A non-numeric sender is therefore handled like
            // sender "0".
            if (!long.TryParse(sender, out long senderNo))
            {
                Logger.Write(LogLevel.ERROR, "KickUser invalid sender: " + sender);
            }

            // Sender 0 selects the popup_groupcall_exceed_number text. Any other sender marks the
            // room's link-meeting context as kicked out and uses the self-removal text.
            if (senderNo == 0)
            {
                alertText = ResourceManager.GetValueByUid("popup_groupcall_exceed_number");
            }
            else
            {
                ChatRoomInfo roomInfo = chatRoomManager.GetChatRoomInfo(voipInfo.ChannelNo);
                if (roomInfo != null)
                {
                    roomInfo.LinkMeetingCtx.SetIsKickOut(true);
                }

                alertText = ResourceManager.GetValueByUid("meeting_link_out_alert_self");
            }

            if (string.IsNullOrEmpty(alertText))
            {
                // A missing alert text is only logged. The kick report, close and notification
                // still go ahead.
                Logger.Write(LogLevel.ERROR, "KickUser invalid alertText: " + alertText);
            }

            // IncludeFields makes System.Text.Json serialize public fields, which it skips by
            // default.
            KickConferenceResult kickResult = new KickConferenceResult
            {
                ChannelId = voipInfo.ChannelId,
                IsKick = true,
                FullUrl = ""
            };
            transportClient.PostMessage(
                JsonSerializer.Serialize(kickResult, new JsonSerializerOptions { IncludeFields = true }), "kick");
            // The window is closed first, and the alert is then sent as a notification.
            HandleCloseVoipView();
            NotificationTransport.Send(alertText, false, 5f, true);
        }

        private void KickUser(string sender, string userId)
        {
            // Removing the local user takes the full close path. For anyone else, only a leave
            // reason is recorded.
            if (userId == AppUtilities.GetWriterNo())
            {
                LocalUserIsKicked(sender);
                return;
            }

            // A user with no known profile gets no leave reason.
            ProfileUserInfo kickedUser = participantDataMgr.GetProfileUserInfo(userId);
            if (kickedUser is null)
            {
                return;
            }

            // Every %s in the template becomes the kicked user's name, cut to 20 characters with
            // "..." when longer.
            string leaveReason = ResourceManager.GetValueByUid("meeting_link_out_toast1");
            string kickedName = Utilities.TruncateIfTooLong(kickedUser.Name, 20, "...");
            leaveReason = leaveReason.Replace("%s", kickedName);
            if (userId != AppUtilities.GetWriterNo())
            {
                // When the sender has a non-empty profile name, the two-placeholder template is
                // used. The regex with count 1 fills only the first %s with the kicked user's
                // GetAllNamesW4Voip(true), truncated, and the remaining %s get the trimmed kicked
                // name.
                if (!string.IsNullOrEmpty(participantDataMgr.GetProfileUserInfo(sender)?.Name))
                {
                    leaveReason = ResourceManager.GetValueByUid("meeting_link_out_toast2");
                    string allNames = Utilities.TruncateIfTooLong(kickedUser.GetAllNamesW4Voip(true), 20, "...");
                    Regex firstPlaceholder = new Regex(Regex.Escape("%s"));
                    leaveReason = firstPlaceholder.Replace(leaveReason, allNames, 1);
                    leaveReason = leaveReason.Replace("%s", kickedName.Trim());
                }
            }

            // Stored on the participant entry keyed by the user id and the current voip type. A
            // missing entry is skipped through the null-conditional call.
            participantDataMgr.GetParticipantData(new Tuple<string, VoipType>(userId, participantDataMgr.GetVoipType()))
                ?.SetLeaveReason(leaveReason);
        }

        private void HandleBackgroundImageUpdate(object recipient, BackgroundImageUpdate message)
        {
            // The Nvidia flag is set before the effect is applied. HandleFilterUpdate keeps the
            // same order.
            DeviceManager.SetEnableNvidiaVideo(message.IsNvidia);
            VoipService.Instance.SetBackgroundHideEffect(message.Type, message.Message, false);
        }

        private void HandleFilterUpdate(object recipient, FilterUpdate message)
        {
            DeviceManager.SetEnableNvidiaVideo(message.IsNvidia);
            VoipService.Instance.SetFilter(message.Type, message.Message);
        }

        private void OnVoipReactionEnableChanged(object recipient, EventCenterMessage msg)
        {
            dispatcherQueue.RunOnUIThread(() =>
            {
                // Only disabling clears the toasts. Re-enabling leaves the collection as it is.
                if (!voipInfo.IsVoipReactionEnable)
                {
                    ReactionToasts.Clear();
                }
            }, DispatcherQueuePriority.Normal);
        }

        private void UpdateSpeakingParticipantIdList(ConcurrentDictionary<string, uint> speakingParticipants)
        {
            // A null map leaves the id list untouched. An empty map is only warned about, then
            // clears the list, so no one stays marked as speaking.
            if (speakingParticipants == null)
            {
                Logger.Write(LogLevel.WARN, "UpdateSpeakingParticipantIdList: speakingParticipants param is null.");
                return;
            }

            if (speakingParticipants.Count < 1)
            {
                Logger.Write(LogLevel.WARN, "UpdateSpeakingParticipantIdList: speakingParticipants param is empty.");
            }

            SpeakingParticipantIdList?.Clear();
            ChatRoomInfo roomInfo = chatRoomManager.GetChatRoomInfo(voipInfo.ChannelNo);
            foreach (KeyValuePair<string, uint> participant in speakingParticipants)
            {
                ProfileUserInfo userInfo = participantDataMgr.GetProfileUserInfo(participant.Key);
                // The interpreter test applies only in interpreter rooms and needs a known
                // profile. Unknown users are never treated as interpreters.
                bool isInterpreter = roomInfo != null && roomInfo.IsInterpreterRoom() && !(userInfo is null) &&
                                     participantDataMgr.IsInterpreter(userInfo.UserNo);
                MediaViewMessage.MessageType messageType = MediaViewMessage.MessageType.SpeakingOff;
                // Level 10 is the same threshold that UpdateSpeakingUsers and the mic indicator
                // use.
                if (participant.Value >= 10u)
                {
                    SpeakingParticipantIdList?.Add(participant.Key);
                    if (!isInterpreter)
                    {
                        messageType = MediaViewMessage.MessageType.SpeakingOn;
                    }
                }

                // A message goes out for every entry. For example, with {"A":12,"B":3} the list
                // becomes [A], A gets SpeakingOn (or SpeakingOff if A is an interpreter), and B
                // gets SpeakingOff.
                MessageManager.Send(new MediaViewMessage { Type = messageType, Message = participant.Key });
            }
        }

        private void UpdateSpeakingParticipantNameOnUI()
        {
            if (SpeakingParticipantIdList == null)
            {
                return;
            }

            List<string> names = new List<string>();
            ChatRoomInfo roomInfo = chatRoomManager.GetChatRoomInfo(voipInfo.ChannelNo);
            foreach (string participantId in SpeakingParticipantIdList)
            {
                ProfileUserInfo userInfo = participantDataMgr.GetProfileUserInfo(participantId);
                bool isInterpreter = roomInfo != null && roomInfo.IsInterpreterRoom() && !(userInfo is null) &&
                                     participantDataMgr.IsInterpreter(userInfo.UserNo);
                // Interpreters and users without a profile can sit in the id list but never appear
                // in the names text.
                if (!isInterpreter && !(userInfo is null))
                {
                    names.Add(userInfo.Name);
                }
            }

            if (names.Count > 0)
            {
                SpeakingNames = string.Join(", ", names);
                SpeakingNamesVisibility = Visibility.Visible;
                return;
            }

            // SpeakingNames keeps its last text while it is hidden.
            SpeakingNamesVisibility = Visibility.Collapsed;
        }

        private void UpdateSpeakingWhenMute(object state)
        {
            // Runs on a pool thread every second under the shared lock. The toast callback fires
            // on every tick for which the query returns true.
            lock (_timerLock)
            {
                if (VoipService.Instance.QuerySpeakingWhenMicMute())
                {
                    ShowToastSpeakingWhenMute?.Invoke();
                }
            }
        }

        private void UpdateSpeakingParticipant(ConcurrentDictionary<string, uint> speakingList)
        {
            lock (_timerLock)
            {
                if (speakingList == null)
                {
                    Logger.Write(LogLevel.WARN, "UpdateSpeakingParticipant: Failed to get audio active participant list.");
                    return;
                }

                // While muted, the local user's level is set to 0 in the passed dictionary itself.
                // The participant data, the id list and the mic indicator then all treat the local
                // user as silent.
                if (!VoipService.Instance.IsMicOn())
                {
                    string writerNo = AppUtilities.GetWriterNo();
                    if (speakingList.ContainsKey(writerNo))
                    {
                        speakingList[writerNo] = 0u;
                    }
                }

                dispatcherQueue.RunOnUIThread(() =>
                {
                    // The callback takes the lock itself because it may run after the outer block
                    // has exited. A null list means EndVOIP has already run.
                    lock (_timerLock)
                    {
                        if (SpeakingParticipantIdList == null)
                        {
                            Logger.Write(LogLevel.WARN, "UpdateSpeakingParticipant: SpeakingParticipantIdList is null.");
                            return;
                        }

                        // The order matters: participant data first, then the id list, then the
                        // names, which are read from that list.
                        participantDataMgr.UpdateSpeakingUsers(participantDataMgr.GetVoipType(), speakingList, 10u);
                        UpdateSpeakingParticipantIdList(speakingList);
                        UpdateSpeakingParticipantNameOnUI();

                        string selfNo = AppUtilities.GetWriterNo();
                        // Visible only when the local user's level is at least 10. After the mute
                        // zeroing above, a muted user's level of 0 gives Collapsed.
                        Visibility micActivatedVisibility =
                            speakingList.ContainsKey(selfNo) && speakingList[selfNo] >= 10u
                                ? Visibility.Visible
                                : Visibility.Collapsed;
                        MessageManager.Send(new ToolbarViewMessage
                        {
                            Type = ToolbarViewMessage.MessageType.MicActivatedVisibility,
                            ObjectMessage = micActivatedVisibility
                        });
                    }
                }, DispatcherQueuePriority.Normal);
            }
        }

        private void HandleSendVoipReaction(string msg, object objMsg, List<string> targetUserIds, bool isOn)
        {
            // Only Sticker payloads are sent, from the UI thread. Any other object is dropped
            // without a log.
            if (objMsg is Sticker sticker)
            {
                dispatcherQueue.RunOnUIThread(() =>
                {
                    VoipService.Instance.SendVoipReaction(msg, sticker, targetUserIds, isOn);
                }, DispatcherQueuePriority.Normal);
            }
        }

        private void TitleUpdate(object state)
        {
            // The time-limit check runs on the calling timer thread, and only the title strings
            // are set on the UI thread.
            CheckLimitTime();
            dispatcherQueue.RunOnUIThread(() =>
            {
                // The same elapsed-time string goes to the title bar and the taskbar. The
                // whiteboard gets a second string built with the v2_ss_whiteboard_title resource.
                VoipViewModelTitleBar = chatRoomManager.GetTimeStringForTitle(ref chatRoomInfo, null);
                VoipViewModelTaskBar = VoipViewModelTitleBar;
                MessageManager.SendOnCurrentThread(new EventCenterMessage(EventMessageType.WhiteBoardUpdateTime,
                    chatRoomManager.GetTimeStringForTitle(ref chatRoomInfo,
                        ResourceManager.GetValueByUid("v2_ss_whiteboard_title"))));
            }, DispatcherQueuePriority.Normal);
        }

        private void CheckLimitTime()
        {
            string limitMin = chatRoomInfo.MMExtraInfo.LimitMin;
            // A LimitMin that is non-numeric, zero or negative means there is no time limit.
            if (long.TryParse(limitMin, out long limitMinutes) && limitMinutes > 0)
            {
                // For example, "30" gives 1800 seconds. At a duration of 1801 the end notification
                // is sent and the window is closed, and this repeats on each tick until EndVOIP
                // disposes the timer.
                long limitSeconds = limitMinutes * 60;
                long duration = chatRoomManager.GetCallDuration(ref chatRoomInfo);
                if (duration > limitSeconds)
                {
                    NotificationTransport.Send(
                        ResourceManager.GetValueByUid("v2_free_group_call_end_member_alert").Replace("%ld", limitMin),
                        true, 5f, true);
                    HandleCloseVoipView();
                }

                // Remaining-time alerts are checked on every tick of a limited room, including
                // ticks past the limit.
                CheckAlertRemainingTime(duration, limitSeconds);
            }
        }

        private void CheckAlertRemainingTime(long duration, long limitTime)
        {
            // An empty alert set means the room has no remaining-time alerts.
            if (chatRoomInfo.AlertMinSet.Count <= 0)
            {
                return;
            }

            // Set entries are compared against the remaining seconds exactly, so an entry fires
            // only on a tick where the difference equals it. For example, with a limit of 1800 and
            // a duration of 1500, the remaining 300 fires if present and the toast gets 300/60 =
            // 5.
            long remaining = limitTime - duration;
            if (chatRoomInfo.AlertMinSet.Contains(remaining))
            {
                ShowTimeRemainingToast?.Invoke(remaining / 60);
            }
        }

        public void PressSpacebar()
        {
            lock (_timerLock)
            {
                // Key repeat while the spacebar is held returns here, so the mic is toggled at
                // most once per press.
                if (_flagSpaceKey)
                {
                    return;
                }

                // Only a muted mic is turned on. If it was already on, the flag is set but
                // _inSpaceTalking stays false, so releasing the key will not mute.
                if (!VoipService.Instance.IsMicOn())
                {
                    bool isMicOn = true;
                    bool isToggleMicSuccess = VoipService.Instance.ToggleMic(isMicOn);
                    if (isToggleMicSuccess)
                    {
                        participantDataMgr.UpdateUserDevice(AppUtilities.GetWriterNo(),
                            participantDataMgr.GetVoipType(), MultiDevice.Mic, isMicOn);
                    }

                    dispatcherQueue.RunOnUIThread(() =>
                    {
                        MessageManager.SendOnCurrentThread(new ToolbarViewMessage
                        {
                            Type = ToolbarViewMessage.MessageType.ToggleMicReturn,
                            ObjectMessage = isToggleMicSuccess,
                            ValueMessage = isMicOn
                        });
                    }, DispatcherQueuePriority.Normal);
                    // Set even when the toggle failed. ReleaseSpacebar checks IsMicOn before
                    // muting.
                    _inSpaceTalking = true;
                }

                _flagSpaceKey = true;
            }
        }

        public void ReleaseSpacebar()
        {
            lock (_timerLock)
            {
                if (!_flagSpaceKey)
                {
                    return;
                }

                // Mutes only if this press unmuted the mic and it is still on. If the user muted
                // manually while holding the key, nothing is toggled.
                if (VoipService.Instance.IsMicOn() && _inSpaceTalking)
                {
                    bool isMicOn = false;
                    bool isToggleMicSuccess = VoipService.Instance.ToggleMic(isMicOn);
                    if (isToggleMicSuccess)
                    {
                        participantDataMgr.UpdateUserDevice(AppUtilities.GetWriterNo(),
                            participantDataMgr.GetVoipType(), MultiDevice.Mic, isMicOn);
                    }

                    dispatcherQueue.RunOnUIThread(() =>
                    {
                        MessageManager.SendOnCurrentThread(new ToolbarViewMessage
                        {
                            Type = ToolbarViewMessage.MessageType.ToggleMicReturn,
                            ObjectMessage = isToggleMicSuccess,
                            ValueMessage = isMicOn
                        });
                    }, DispatcherQueuePriority.Normal);
                }

                // Both flags are reset on every release, so the next press starts fresh.
                _inSpaceTalking = false;
                _flagSpaceKey = false;
            }
        }
    }
}
