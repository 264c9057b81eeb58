/*
 * Keeps a UI-bound, sorted list of participant item view models in step with the participant data
 * manager's user dictionary, and works out which participant-panel buttons are visible. The
 * constructor seeds the list from the current dictionary and then subscribes to UserDictChanged.
 * Each change is posted to the UI thread, applied to both ParticipantItemDict and
 * ParticipantCollection, and followed by change notifications for the four visibility properties.
 * A NonParticipantsMessage triggers only those notifications. Release undoes the subscriptions and
 * releases every item view model.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.WinUI.UI;
using PlanetKitAPI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using VoipAppUtilities;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.Services.Voip;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using static Voip.Services.VOIP.VoipService;

namespace VoipLiteApp.ViewModels
{
    public class ParticipantsViewModel : ObservableObject
    {

        /// <summary>
        /// Sorted view over ParticipantCollection. The constructor sorts by IsCNoteBot ascending,
        /// so false comes before true and bots go last, then by Name.
        /// </summary>
        internal AdvancedCollectionView AdvancedParticipantView;
        internal ObservableCollection<ParticipantItemViewModel> ParticipantCollection { get; set; } = new();
        /// <summary>
        /// Keyed by the same (user id, VoipType) tuples as participantDataMgr.UserDataDict. Each
        /// value is also an entry in ParticipantCollection, so adds and removes must touch both.
        /// Its count drives the button visibility rules below.
        /// </summary>
        internal ConcurrentDictionary<Tuple<string, VoipType>, ParticipantItemViewModel> ParticipantItemDict = new();

        internal VoipInfo voipInfo = Ioc.Default.GetService<VoipInfo>();
        internal ParticipantDataMgr participantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>();

        private readonly IDispatcherQueue _dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>();
        private readonly ChatRoomManager _chatRoomMgr = Ioc.Default.GetService<ChatRoomManager>();

        public ParticipantsViewModel()
        {
            AdvancedParticipantView = new AdvancedCollectionView(this.ParticipantCollection);
            AdvancedParticipantView.SortDescriptions.Add(new SortDescription("IsCNoteBot", SortDirection.Ascending));
            AdvancedParticipantView.SortDescriptions.Add(new SortDescription("Name", SortDirection.Ascending));
            // Update participant list each time
            foreach (var item in this.participantDataMgr.UserDataDict)
            {
                // The dictionary entry is created first and then added to the collection, so both
                // hold the same instance.
                this.ParticipantItemDict[item.Key] = new ParticipantItemViewModel(item.Value);
                this.ParticipantCollection.Add(this.ParticipantItemDict[item.Key]);
            }

            // Subscribed only after seeding, so later changes arrive as Add/Remove/Reset deltas
            // against this starting set.
            this.participantDataMgr.UserDictChanged += OnUserDictChanged;

            MessageManager.Register<NonParticipantsMessage>(this, ParticipantHandleShowNonParticipant);
        }

        /// <summary>
        /// Unsubscribes first so no late change event re-adds items, then empties the bound
        /// collection and releases each item view model.
        /// </summary>
        public void Release()
        {
            this.participantDataMgr.UserDictChanged -= OnUserDictChanged;
            this.ParticipantCollection.Clear();

            foreach (var itemVM in this.ParticipantItemDict.Values)
            {
                itemVM.Release();
            }

            MessageManager.UnregisterAll(this);
        }

        /// <summary>
        /// The message content is not used; it only forces the button visibilities to be re-read.
        /// </summary>
        private void ParticipantHandleShowNonParticipant(object recipient, NonParticipantsMessage message)
        {
            UpdateProperties();
        }
        
        public void CopyMeetingInfo(bool clipboard = true)
        {
            VoipCommon.CopyMeetingInfo(this.voipInfo, clipboard);
        }

        /// <summary>
        /// Sent synchronously on the calling thread; the actual mute is done by whoever handles
        /// SendMuteAllParticipant.
        /// </summary>
        public void MuteAll()
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, "ParticipantsViewModel MuteAll: " + this.voipInfo.ChannelId);
            MessageManager.SendOnCurrentThread(new VoipEventMessage()
            {
                EventType = VoipEventType.SendMuteAllParticipant,
            });
        }

        /// <summary>
        /// Collapsed when there is no chat room info for the channel, when it is a single room, or
        /// when the dictionary holds at most one entry (only the local user). For example, a group
        /// room with 3 entries gives Visible.
        /// </summary>
        public Microsoft.UI.Xaml.Visibility MuteAllBtnVisibility
        {
            get
            {
                var chatroom = _chatRoomMgr.GetChatRoomInfo(this.voipInfo.ChannelNo);

                if (chatroom == null || chatroom.IsSingleRoom()) return Microsoft.UI.Xaml.Visibility.Collapsed;
                if (this.ParticipantItemDict.Values.Count <= 1) return Microsoft.UI.Xaml.Visibility.Collapsed; // Only one me

                return Microsoft.UI.Xaml.Visibility.Visible;
            }
        }
        /// <summary>
        /// Within a known, non-single room, this is collapsed exactly when InviteBtnVisibility is
        /// visible: not a link meeting, joined, chat room visible, and more than one entry. So
        /// exactly one of Copy and Invite shows.
        /// </summary>
        public Microsoft.UI.Xaml.Visibility CopyBtnVisibility
        {
            get
            {
                var chatroom = _chatRoomMgr.GetChatRoomInfo(this.voipInfo.ChannelNo);

                if (chatroom == null || chatroom.IsSingleRoom()) return Microsoft.UI.Xaml.Visibility.Collapsed;
                if (!chatroom.IsLinkMeeting() && chatroom.IsJoined && this.voipInfo.IsChatRoomVisible && this.ParticipantItemDict.Values.Count > 1) return Microsoft.UI.Xaml.Visibility.Collapsed;

                return Microsoft.UI.Xaml.Visibility.Visible;
            }
        }
        public Microsoft.UI.Xaml.Visibility InviteBtnVisibility
        {
            get
            {
                var chatroom = _chatRoomMgr.GetChatRoomInfo(this.voipInfo.ChannelNo);

                if (chatroom == null || chatroom.IsLinkMeeting() || chatroom.IsSingleRoom()) return Microsoft.UI.Xaml.Visibility.Collapsed;
                if (!chatroom.IsJoined || !this.voipInfo.IsChatRoomVisible || this.ParticipantItemDict.Values.Count <= 1) return Microsoft.UI.Xaml.Visibility.Collapsed; // Only one me

                return Microsoft.UI.Xaml.Visibility.Visible;
            }
        }
        /// <summary>
        /// Same rules as Invite except for the count. In a joined, visible, non-link group room,
        /// Invite shows when others are present and this shows when the dictionary has one entry or
        /// none.
        /// </summary>
        public Microsoft.UI.Xaml.Visibility NonParticipantBtnVisibility
        {
            get
            {
                var chatroom = _chatRoomMgr.GetChatRoomInfo(this.voipInfo.ChannelNo);

                if (chatroom == null || chatroom.IsLinkMeeting() || chatroom.IsSingleRoom()) return Microsoft.UI.Xaml.Visibility.Collapsed;
                if (!chatroom.IsJoined || !this.voipInfo.IsChatRoomVisible || this.ParticipantItemDict.Values.Count > 1) return Microsoft.UI.Xaml.Visibility.Collapsed;

                return Microsoft.UI.Xaml.Visibility.Visible;
            }
        }


        /// <summary>
        /// A key already in the dictionary is skipped, so duplicates are no-ops. A key that is no
        /// longer in the data manager's dictionary, such as one removed before this UI-thread
        /// callback ran, is also skipped.
        /// </summary>
        private void AddUserData(List<Tuple<string, VoipType>> listKey)
        {
            foreach (var key in listKey)
            {
                if (!this.ParticipantItemDict.TryGetValue(key, out _) && this.participantDataMgr.UserDataDict.TryGetValue(key, out var userData))
                {
                    this.ParticipantItemDict[key] = new ParticipantItemViewModel(userData);
                    this.ParticipantCollection.Add(this.ParticipantItemDict[key]);
                }
            }
        }
        /// <summary>
        /// A known key is removed from the collection and its view model released. The dictionary
        /// removal runs for every key and does nothing for unknown ones.
        /// </summary>
        private void RemoveUserData(List<Tuple<string, VoipType>> listKey)
        {
            foreach (var key in listKey)
            {
                if (this.ParticipantItemDict.TryGetValue(key, out var itemViewModel))
                {
                    this.ParticipantCollection.Remove(itemViewModel);
                    itemViewModel.Release();
                }
                this.ParticipantItemDict.Remove(key, out _);
            }
        }
        /// <summary>
        /// Removing while enumerating is allowed because ConcurrentDictionary enumeration tolerates
        /// concurrent changes. Nothing is re-added here from the data manager.
        /// </summary>
        private void ResetUserData()
        {
            foreach (var key in this.ParticipantItemDict.Select(it => it.Key))
            {
                this.ParticipantCollection.Remove(this.ParticipantItemDict[key]);
                this.ParticipantItemDict[key].Release();
                this.ParticipantItemDict.Remove(key, out _);
            }
        }
        public void ShowPersonalProfile(string UserNo, nint Hwnd)
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, $"ParticipantsViewModel ShowPersonalProfile: " + this.voipInfo.ChannelId + " " + UserNo);
            AppUtilities.ShowPersonalProfile(UserNo, Hwnd);
        }

        /// <summary>
        /// The event may be raised on any thread; the work is posted to the UI thread because
        /// ParticipantCollection is bound to the view. Other actions such as Replace or Move change
        /// nothing but still refresh the button visibilities.
        /// </summary>
        private void OnUserDictChanged(List<Tuple<string, VoipType>> listKey, NotifyCollectionChangedAction action, object sender)
        {
            this._dispatcherQueue.RunOnUIThread(() =>
            {
                switch (action)
                {
                    case NotifyCollectionChangedAction.Add:
                        this.AddUserData(listKey);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        this.RemoveUserData(listKey);
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        this.ResetUserData();
                        break;
                    default:
                        break;
                }
                this.UpdateProperties();
            });
        }
        /// <summary>
        /// Each getter recomputes from the current chat room and dictionary state. Posting through
        /// the dispatcher lets message handlers on other threads call this.
        /// </summary>
        public void UpdateProperties()
        {
            this._dispatcherQueue.RunOnUIThread(() =>
            {
                OnPropertyChanged(nameof(this.MuteAllBtnVisibility));
                OnPropertyChanged(nameof(this.CopyBtnVisibility));
                OnPropertyChanged(nameof(this.InviteBtnVisibility));
                OnPropertyChanged(nameof(this.NonParticipantBtnVisibility));
            });
        }
    }
}
