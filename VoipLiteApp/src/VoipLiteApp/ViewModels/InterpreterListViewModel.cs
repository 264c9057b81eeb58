/*
 * Keeps a list of call participants, sorted by name and filtered by a search string, built from
 * the participant manager's user dictionary. The list is filled from the users present at
 * construction, then follows UserDictChanged add and remove events, which are run through the
 * dispatcher queue's RunOnUIThread. A user is skipped if its id contains "sip", if it is a CNote
 * bot, if its id is not numeric, or if it is already in InterpreterDictTemp. _participantList
 * holds every kept user, and _participantFilteredList is rebuilt from it after each change and
 * each SearchStr change. Release removes the event handler.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.WinUI.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Microsoft.UI.Dispatching;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipLiteUtilities.LogUtil;
using NeLo2API;

namespace VoipLiteApp.ViewModels
{
    public class InterpreterListViewModel : ObservableObject
    {
        /// <summary>
        /// Every kept user, with no search applied.
        /// </summary>
        private readonly ObservableCollection<InterpreterDataViewModel> _participantList = new ();
        /// <summary>
        /// The users whose Name matches SearchStr; it is cleared and refilled, never patched in
        /// place.
        /// </summary>
        private readonly ObservableCollection<InterpreterDataViewModel> _participantFilteredList = new ();

        internal ParticipantDataMgr ParticipantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>();
        protected readonly IDispatcherQueue _dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>();
        internal AdvancedCollectionView AdvancedInterpreterView;

        public InterpreterListViewModel()
        {
            // The view wraps only the filtered list and sorts it by Name ascending, so filtering
            // and sorting stay separate.
            AdvancedInterpreterView = new AdvancedCollectionView(_participantFilteredList) { SortDescriptions = { new SortDescription("Name", SortDirection.Ascending) }};
            foreach (var userInfo in ParticipantDataMgr.UserDataDict.Select(it => it.Value))
            {
                // string.Contains here is ordinal and case-sensitive, so an id such as "12sip3" is
                // also skipped, while "SIP" is not.
                if(!(userInfo.UserId.Contains("sip") || userInfo.IsCNoteBot))
                {
                    // Only numeric ids are kept, because InterpreterDictTemp and
                    // InterpreterDataViewModel both take a long.
                    if(long.TryParse(userInfo.UserId, out var userId))
                    {
                        if (!ParticipantDataMgr.InterpreterDictTemp.TryGetValue(userId, out var ret))
                        {
                            var deskUserInfo = new InterpreterDataViewModel(userId);
                            _participantList.Add(deskUserInfo);
                            // The filtered list is rebuilt once for each added user, so the view
                            // is current after every step.
                            this.UpdateParticipantFilteredList();
                        }
                    }
                    
                }
            }
            
            ParticipantDataMgr.UserDictChanged += OnUserDictChanged;
        }

        public string SearchStr {
            get => _searchStr;
            // SetProperty's result is ignored, so setting the same text still rebuilds the
            // filtered list.
            set
            {
                SetProperty(ref _searchStr, value);
                this.UpdateParticipantFilteredList();
            }
        }

        /// <summary>
        /// Clearing the filtered list also empties AdvancedInterpreterView, which wraps it.
        /// </summary>
        public void Release()
        {
            ParticipantDataMgr.UserDictChanged -= OnUserDictChanged;
            this._participantList.Clear();
            this._participantFilteredList.Clear();
        }

        /// <summary>
        /// Uses the same filters as the constructor, but looks the bot flag up by the tuple key; a
        /// key missing from UserDataDict counts as not a bot.
        /// </summary>
        private void AddUserData(List<Tuple<string, VoipType>> listUserId)
        {
            for (var i = 0; i < listUserId.Count; ++i)
            {
                var userId = listUserId[i];
                var noStr = userId.Item1;
                if (noStr.Contains("sip")) continue;
                ParticipantDataMgr.UserDataDict.TryGetValue(userId, out var user);
                if (user?.IsCNoteBot ?? false) continue;
                if (!long.TryParse(noStr, out var no)) continue;
                if(ParticipantDataMgr.InterpreterDictTemp.TryGetValue(no, out var ret)) continue;
                var deskUserInfo = new InterpreterDataViewModel(no);
                _participantList.Add(deskUserInfo);
                this.UpdateParticipantFilteredList();
            }
        }

        /// <summary>
        /// A match compares UserNo as text with Item1 and ignores the VoipType; only the first
        /// match is removed for each key.
        /// </summary>
        private void RemoveUserData(List<Tuple<string, VoipType>> listUserId)
        {
            foreach (var userId in listUserId)
            {
                var willRemove = _participantList.FirstOrDefault(it => it.ProfileUser.Model.UserNo.ToString() == userId.Item1);
                if (willRemove == null) continue;

                this._participantList.Remove(willRemove);
                this.UpdateParticipantFilteredList();
            }
        }

        /// <summary>
        /// Runs on the UI thread because both lists feed a bound view; actions other than Add and
        /// Remove are ignored.
        /// </summary>
        private void OnUserDictChanged(List<Tuple<string, VoipType>> listUserId, NotifyCollectionChangedAction action, object sender)
        {
            this._dispatcherQueue.RunOnUIThread(() => {
                switch(action)
                {
                    case NotifyCollectionChangedAction.Add:
                        this.AddUserData(listUserId);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        this.RemoveUserData(listUserId);
                        break;
                }
            });
        }

        private void UpdateParticipantFilteredList()
        {
            // The match is a case-insensitive substring of Name, and the empty default matches
            // everyone. A null SearchStr would make Contains throw.
            var participantsToDisplay = _participantList.Where(user => user.ProfileUser.Name.Contains(SearchStr, StringComparison.OrdinalIgnoreCase));

            _participantFilteredList.Clear();

            // The lazy query reads _participantList, not the list being cleared, so enumerating it
            // here is valid.
            foreach (var user in participantsToDisplay)
                _participantFilteredList.Add(user);
        }

        private string _searchStr = "";

    }
}
