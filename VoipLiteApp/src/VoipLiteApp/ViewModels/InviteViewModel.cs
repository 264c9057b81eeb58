/*
 * Lists channel members who can be invited to the current group call, meaning joined, non-host
 * members of this channel's chat room who are not yet call participants. ProfileUserVMDict and
 * ProfileUserVMCollect are changed together, and each entry's PropertyChanged handler keeps
 * InviteDict equal to the selected users. Participant events move users out of the list when they
 * enter the call and back in when they leave it. Channel membership events add and remove members.
 * Both kinds of event run on the UI thread and then reset the visibilities. SendInvite serializes
 * the selection and posts it through the named-pipe client. Release must be called to drop the
 * event and message subscriptions.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.WinUI.UI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text.Json;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using VoipAppUtilities;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using VoipLiteTransport.Services;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using NeLo2API;

namespace VoipLiteApp.ViewModels
{
    public class InviteViewModel : ObservableObject
    {
        private readonly ParticipantDataMgr _participantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>();
        private readonly ChatRoomManager _chatRoomMgr = Ioc.Default.GetService<ChatRoomManager>();
        private readonly VoipInfo _voipInfo = Ioc.Default.GetService<VoipInfo>();
        /// <summary>
        /// The sorted view's source; each entry is the same instance stored under its user number
        /// in ProfileUserVMDict.
        /// </summary>
        internal ObservableCollection<ProfileUserInfoViewModel> ProfileUserVMCollect = new ();
        internal ConcurrentDictionary<long, ProfileUserInfoViewModel> ProfileUserVMDict = new ();
        private readonly IDispatcherQueue _dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>();
        /// <summary>
        /// The selected users keyed by UserNo; IsSendInviteEnable and InviteMemberCount are derived
        /// from it.
        /// </summary>
        internal Dictionary<long, ProfileUserInfoViewModel> InviteDict = new ();
        private readonly MeetingStateManager _meetingStateMgr = Ioc.Default.GetService<MeetingStateManager>();
        private readonly NamedPipeClient _transportClient = Ioc.Default.GetService<NamedPipeClient>();

        /// <summary>
        /// Null when GetChatRoomInfo finds no room; the list then stays empty and no channel events
        /// are subscribed.
        /// </summary>
        private readonly ChatRoomInfo _channelInfo;
        private Visibility _buttonVisibility;
        private Visibility _listViewVisibility;
        private Visibility _messageVisibility;
        internal AdvancedCollectionView AdvancedInviteView;
        public InviteViewModel()
        {
            // The view is created before the list is filled, so initial entries are sorted as
            // well.
            AdvancedInviteView = new AdvancedCollectionView(ProfileUserVMCollect) { SortDescriptions = { new SortDescription("Name", SortDirection.Ascending) }};
            _channelInfo = _chatRoomMgr.GetChatRoomInfo(_voipInfo.ChannelNo);
            InitInviteUserData();
            _participantDataMgr.UserDictChanged += OnParticipantDictChanged;
            
            if (_channelInfo != null)
            {
                _channelInfo.ProfileMembersDictChanged += OnMemberChannelChanged;
            }
            // When _channelInfo is null, InitInviteUserData returns before its own InitView call,
            // so this call is what sets the empty-state view.
            InitView(ProfileUserVMDict.Values.Count != 0);
            
            // Release undoes this through UnregisterAll.
            MessageManager.Register<NonParticipantsMessage>(this, InviteViewHandleShowNonParticipant);
        }

        /// <summary>
        /// The list stays visible in both states; a false flag hides the button and shows the
        /// message instead.
        /// </summary>
        private void InitView(bool flag = true)
        {
            if (flag)
            {
                ButtonVisibility = Visibility.Visible;
                ListViewVisibility = Visibility.Visible;
                MessageVisibility = Visibility.Collapsed;
            }
            else
            {
                ButtonVisibility = Visibility.Collapsed;
                ListViewVisibility = Visibility.Visible;
                MessageVisibility = Visibility.Visible;
            }
        }


        public void Release()
        {
            MessageManager.UnregisterAll(this);
            _participantDataMgr.UserDictChanged -= OnParticipantDictChanged;
            if (_channelInfo != null)
            {
                _channelInfo.ProfileMembersDictChanged -= OnMemberChannelChanged;
            }
        }

        public Visibility ButtonVisibility
        {
            get => _buttonVisibility;
            set => SetProperty(ref _buttonVisibility, value);
        }

        public Visibility ListViewVisibility
        {
            get => _listViewVisibility;
            set => SetProperty(ref _listViewVisibility, value);
        }

        public Visibility MessageVisibility
        {
            get => _messageVisibility;
            set => SetProperty(ref _messageVisibility, value);
        }

        /// <summary>
        /// Both are computed on each read, so OnUserPropertyChanged raises their change
        /// notifications by hand.
        /// </summary>
        public bool IsSendInviteEnable => InviteDict.Count > 0;
        public int InviteMemberCount => InviteDict.Count;

        private void InitInviteUserData()
        {
            if(_channelInfo == null)
            {
                return;
            }
            foreach (var user in this._channelInfo.ProfileMembersDict)
            {
                // Members who have not joined the channel, and the host, are never listed here.
                if (!user.Value.IsJoin || user.Value.IsHost) 
                    continue;
                // The key uses VoipType.GroupCall so that it matches the participant dictionary;
                // members already in the call are excluded.
                var key = new Tuple<string, VoipType>(user.Key.ToString(), VoipType.GroupCall);
                if(this._participantDataMgr.UserDataDict.TryGetValue(key, out _))
                    continue;
                var tempUser = new ProfileUserInfoViewModel(user.Value, false, true);
                tempUser.PropertyChanged += this.OnUserPropertyChanged;
                this.ProfileUserVMDict[user.Key] = tempUser;
                this.ProfileUserVMCollect.Add(this.ProfileUserVMDict[user.Key]);
            }

            InitView(ProfileUserVMDict.Values.Count != 0);
        }

        public void SendInvite()
        {
            // The warning is also written when nothing is selected, and in both cases nothing is
            // sent.
            if (_channelInfo == null || InviteDict.Count == 0) {
                Logger.Write(LogLevel.WARN, "SendInvite _channelInfo null!!!", ENeloErrorCode.StartApp_InitControllers);
                return;
            }
                
            var userList = new List<UserInviteData>();
            foreach (var user in this.InviteDict.Values)
            {
                userList.Add(new UserInviteData{Name = user.MentionName, UserNo = user.Model.UserNo});
            }

            // ExtraInfo is serialized to a string and stored in ExtraJson, then the whole message
            // is serialized again, so the extra data travels as JSON text inside JSON.
            // IncludeFields also writes public fields.
            var extraInfo = new ExtraInfo
            {
                Type = "invite", 
                Mode = this.GetInviteMode(),
                UserInfoList = userList
            };

            var data = new GroupCallMessageData
            {
                ChannelId = _channelInfo.ChannelNo,
                ExtraJson = JsonSerializer.Serialize(extraInfo, new JsonSerializerOptions{IncludeFields = true})
            };
            var value = JsonSerializer.Serialize(data, new JsonSerializerOptions{IncludeFields = true});
            // The second argument names the action for the receiving end of the pipe.
            this._transportClient.PostMessage(value, "send_group_call_message");
            Logger.Write(LogLevel.INFO, "SendInvite", ENeloErrorCode.StartApp_InitControllers);
        }

        /// <summary>
        /// One letter for the media type and an "s" appended while sharing. For example, video
        /// while sharing gives "vs", audio alone gives "a", another media type while sharing gives
        /// "s", and neither gives "".
        /// </summary>
        private string GetInviteMode()
        {
            var mode = "";
            if (this._meetingStateMgr.MediaType == PlanetKitAPI.EMediaType.PLNK_MEDIA_TYPE_AUDIO)
                mode = "a";
            else if (this._meetingStateMgr.MediaType == PlanetKitAPI.EMediaType.PLNK_MEDIA_TYPE_VIDEO)
                mode = "v";
            if (this._meetingStateMgr.IsSharing)
                mode += "s";
            return mode;
        }

        private void OnUserPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsSelected changes count; other property changes are ignored.
            if (sender is ProfileUserInfoViewModel profile && e.PropertyName == "IsSelected")
            {
                // TryAdd ignores a repeated selection, and Remove does nothing for a user that was
                // never added.
                if (profile.IsSelected)
                    this.InviteDict.TryAdd(profile.Model.UserNo, profile);
                else
                    this.InviteDict.Remove(profile.Model.UserNo);
                this.OnPropertyChanged(nameof(IsSendInviteEnable));
                this.OnPropertyChanged(nameof(InviteMemberCount));
            }
        }

        private void OnParticipantDictChanged(List<Tuple<string, VoipType>> listKey, NotifyCollectionChangedAction action, object sender)
        {
            // The visibility is reset after every event, including actions that are not handled,
            // because the list may have become empty or non-empty.
            this._dispatcherQueue.RunOnUIThread(() => {
                switch(action)
                {
                    case NotifyCollectionChangedAction.Add:
                        this.ParticipantsIn(listKey);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        this.ParticipantsOut(listKey);
                        break;
                }
                InitView(ProfileUserVMDict.Values.Count != 0);
            });
        }

        /// <summary>
        /// A user who enters the call is no longer invitable, so the handler is detached before the
        /// entry leaves both collections.
        /// </summary>
        private void ParticipantsIn(List<Tuple<string, VoipType>> listKey)
        {
            foreach (var i in listKey)
            {
                if (!long.TryParse(i.Item1, out var userNo))
                    continue;
                if (!this.ProfileUserVMDict.TryGetValue(userNo, out var user))
                    continue;
                
                user.PropertyChanged -= this.OnUserPropertyChanged;
                this.ProfileUserVMCollect.Remove(user);
                this.ProfileUserVMDict.Remove(userNo, out var _);
            }
        }

        /// <summary>
        /// A user who leaves the call is listed again if it is still a channel member; users
        /// already listed are skipped. Only membership in ProfileMembersDict is checked here, not
        /// IsJoin or IsHost.
        /// </summary>
        private void ParticipantsOut(List<Tuple<string, VoipType>> listKey)
        {
            foreach (var i in listKey)
            {
                if (!long.TryParse(i.Item1, out var userNo))
                    continue;
                if (this.ProfileUserVMDict.TryGetValue(userNo, out var user))
                    continue;
                if (this._channelInfo != null && this._channelInfo.ProfileMembersDict.TryGetValue(userNo, out var profile))
                {
                    var tempUser = new ProfileUserInfoViewModel(profile, false, true);
                    tempUser.PropertyChanged += this.OnUserPropertyChanged;
                    this.ProfileUserVMDict[userNo] = tempUser;
                    this.ProfileUserVMCollect.Add(this.ProfileUserVMDict[userNo]);
                }
                else
                {
                    // The user left the call but has no profile in this channel, so nothing can be
                    // listed for it.
                    Logger.Write(LogLevel.WARN, "ParticipantsOut:  User isn't exist in Channel!!!", ENeloErrorCode.StartApp_InitControllers);
                }
            }
        }

        private void OnMemberChannelChanged(List<ProfileUserInfo> profileList, NotifyCollectionChangedAction action)
        {
            this._dispatcherQueue.RunOnUIThread(() => {
                switch(action)
                {
                    case NotifyCollectionChangedAction.Add:
                        this.MembersJoin(profileList);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        this.MembersLeave(profileList);
                        break;
                }
                InitView(ProfileUserVMDict.Values.Count != 0);
            });
        }

        /// <summary>
        /// Members who are already call participants or already listed are skipped, so no member is
        /// listed twice. IsJoin and IsHost are not checked here.
        /// </summary>
        private void MembersJoin(List<ProfileUserInfo> profileList)
        {
            foreach (var profile in profileList)
            {
                var key = new Tuple<string, VoipType>(profile.UserNo.ToString(), VoipType.GroupCall);
                if(this._participantDataMgr.UserDataDict.TryGetValue(key, out _))
                    continue;
                if (this.ProfileUserVMDict.TryGetValue(profile.UserNo, out var _))
                    continue;
                var tempUser = new ProfileUserInfoViewModel(profile, false, true);
                tempUser.PropertyChanged += this.OnUserPropertyChanged;
                this.ProfileUserVMDict[profile.UserNo] = tempUser;
                this.ProfileUserVMCollect.Add(this.ProfileUserVMDict[profile.UserNo]);
            }
        }

        /// <summary>
        /// Members not in the list are skipped; the others lose their handler and leave both
        /// collections.
        /// </summary>
        private void MembersLeave(List<ProfileUserInfo> profileList)
        {
            for (var i = 0; i < profileList.Count; ++i)
            {
                var profile = profileList[i];
                if (!this.ProfileUserVMDict.TryGetValue(profile.UserNo, out var user)) 
                    continue;
                user.PropertyChanged -= this.OnUserPropertyChanged;
                this.ProfileUserVMCollect.Remove(user);
                this.ProfileUserVMDict.Remove(profile.UserNo, out var _);
            }
        }

        public void ShowPersonalProfile(string UserNo, IntPtr Hwnd)
        {
            // Logs the channel id and user number before handing off, with the window handle
            // passed through unchanged.
            Logger.Write(LogLevel.DEBUG, "ShowPersonalProfile:  " + this._voipInfo.ChannelId + " " + UserNo, ENeloErrorCode.StartApp_InitControllers);
            AppUtilities.ShowPersonalProfile(UserNo, Hwnd);
        }
        

        /// <summary>
        /// Only a Hide message acts, closing the invite window with a zero parent handle; other
        /// message types are ignored.
        /// </summary>
        private void InviteViewHandleShowNonParticipant(object recipient, NonParticipantsMessage message)
        {
            if (message.Type == NonParticipantsMessage.MessageType.Hide)
            {
                MessageManager.Send(new InviteViewHandler { Type = WindowMessageHandler.WindowMessage.Close, ParentHwnd = IntPtr.Zero });
            }
        }
        
#pragma warning disable CS0660,CS0661
        /// <summary>
        /// One invited user in the invite payload, written under the property names Name and
        /// UserNo.
        /// </summary>
        public struct UserInviteData
        {
            public string Name { get; set; }
            public long UserNo { get; set; }
        }
#pragma warning restore CS0660,CS0661

        /// <summary>
        /// The payload carried in ExtraJson: the "invite" type, the mode from GetInviteMode, and
        /// the selected users.
        /// </summary>
        public struct ExtraInfo
        {
            public string Type { get; set; }
            public string Mode { get; set; }
            public List<UserInviteData> UserInfoList { get; set; }
        }
    }
}
