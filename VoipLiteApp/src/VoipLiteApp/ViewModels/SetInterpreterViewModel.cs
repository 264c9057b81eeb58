/*
 * Backs the interpreter assignment dialog. Construction copies the committed interpreter map into
 * a working map and builds one row per entry, numbered from 1, followed by a trailing null entry
 * that every lookup and renumbering skips. Changes to the working map arrive through
 * InterpreterDictTempChanged and are mirrored into the rows on the UI thread. IsSettingChanged is
 * then recomputed by comparing the working map with the committed one. FinishInterpreterSetting
 * sends the working map as JSON, and Release discards it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using VoipLiteUtilities.Models;

namespace VoipLiteApp.ViewModels
{
    public class SetInterpreterViewModel : ObservableObject
    {
        internal ParticipantDataMgr ParticipantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>();

        private readonly IDispatcherQueue _dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>();
        private readonly VoipInfo _voipInfo = Ioc.Default.GetService<VoipInfo>();
        private readonly ChatRoomManager _chatRoomMgr = Ioc.Default.GetService<ChatRoomManager>();

        private ObservableCollection<InterpreterDataViewModel> _interpreterList = new ObservableCollection<InterpreterDataViewModel>();
        private bool _isSettingChanged;
        public SetInterpreterViewModel()
        {
            IsSettingChanged = false;

            // Clearing first keeps entries left over from an earlier dialog out of the copy.
            ParticipantDataMgr.InterpreterDictTemp.Clear();
            foreach (var data in ParticipantDataMgr.InterpreterDict)
            {
                ParticipantDataMgr.InterpreterDictTemp.TryAdd(data.Key, data.Value);
            }

            var keys = ParticipantDataMgr.InterpreterDictTemp.Select(it => it.Key);
            foreach (var userId in keys)
            {
                var viewModel = new InterpreterDataViewModel(userId);
                // UserDataDict is keyed by a tuple whose first item is the user id as a string;
                // interpreters not found there get a disabled profile.
                if (!ParticipantDataMgr.UserDataDict.Keys.Any(x => x.Item1 == userId.ToString()))
                {
                    viewModel.SetProfileUnable();
                }
                InterpreterList.Add(viewModel);
                // The row number is its 1-based position in the list.
                viewModel.InterpreterIndex = InterpreterList.IndexOf(viewModel)+1;
                viewModel.InterpretedLanguagePair = ParticipantDataMgr.InterpreterDictTemp[userId];
            }

            // The null stays last: AddInterpreter inserts before it, and DefaultTextVisibility
            // counts it.
            InterpreterList.Add(null);

            ParticipantDataMgr.InterpreterDictTempChanged += OnInterpreterDictTempChanged;
        }

        /// <summary>
        /// Detaches from the working map and empties it, so edits are dropped unless
        /// FinishInterpreterSetting ran first.
        /// </summary>
        public void Release()
        {
            ParticipantDataMgr.InterpreterDictTempChanged -= OnInterpreterDictTempChanged;
            ParticipantDataMgr.InterpreterDictTemp.Clear();
        }

        public ObservableCollection<InterpreterDataViewModel> InterpreterList { get => _interpreterList; set => SetProperty(ref _interpreterList, value); }

        public bool IsSettingChanged { get => _isSettingChanged; set => SetProperty(ref _isSettingChanged, value); }

        public Visibility DefaultTextVisibility
        {
            get
            {
                // A count of 1 means only the trailing null remains, with no interpreter rows, so
                // the placeholder text shows.
                return InterpreterList.Count == 1 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public int GetMaxInterpreterCount()
        {
            // MaxTranslators is a string; a missing channel or a value that does not parse as an
            // int falls back to 10.
            var channelInfo = _chatRoomMgr.GetChatRoomInfo(_voipInfo.ChannelNo);
            if(channelInfo != null && int.TryParse(channelInfo.MMExtraInfo.MaxTranslators, out int maxInterpreters))
            {
                return maxInterpreters;
            }
            return 10;
        }

        /// <summary>
        /// Only users already listed are updated, in this order: working map, row, then the changed
        /// flag.
        /// </summary>
        public void SelectLanguage(long userId, Tuple<string, string> languages)
        {
            if (TryGetInterpreter(userId, out InterpreterDataViewModel interpreter))
            {
                ParticipantDataMgr.ChangeInterpreterLanguage(userId, languages);

                interpreter.InterpretedLanguagePair = languages;

                IsSettingChanged = IsInterpreterSettingChanged();
            }
        }

        public bool GetLanguage(long userId, out Tuple<string, string> languages)
        {
            if(TryGetInterpreter(userId, out InterpreterDataViewModel interpreter))
            {
                languages = interpreter.InterpretedLanguagePair;
                return true;
            }
            // Unknown users get an empty pair and false.
            languages = new Tuple<string, string>("", "");
            return false;
        }

        /// <summary>
        /// Only the working map is serialized; InterpreterDict is not modified here.
        /// </summary>
        public void FinishInterpreterSetting()
        {
            var interpreterListStr = ParticipantDataMgr.ConvertInterpreterListToJsonString(ParticipantDataMgr.InterpreterDictTemp);
            MessageManager.Send(new VoipViewMessage()
            {
                Type = VoipViewMessage.MessageType.UpdateInterpreterList,
                Message = interpreterListStr,
            });
        }

        private bool TryGetInterpreter(long userId, out InterpreterDataViewModel interpreter)
        {
            // The null check skips the trailing entry; matching is on the profile's numeric
            // UserNo.
            interpreter = InterpreterList.FirstOrDefault(it => it != null && it.ProfileUser.Model.UserNo == userId);
            return interpreter != null;
        }

        /// <summary>
        /// Users already listed are ignored. Example: two rows plus the null give Count 3, so the
        /// new row gets number 3 and is inserted at position 2, just before the null.
        /// </summary>
        private void AddInterpreter(long userId, Tuple<string, string> languages)
        {
            if(TryGetInterpreter(userId, out InterpreterDataViewModel _))
            {
                return;
            }
            var interpreter = new InterpreterDataViewModel(userId);
            interpreter.InterpreterIndex = InterpreterList.Count;
            interpreter.InterpretedLanguagePair = languages;
            InterpreterList.Insert(InterpreterList.Count - 1, interpreter);
            OnPropertyChanged(nameof(DefaultTextVisibility));
        }

        /// <summary>
        /// Every remaining row is then renumbered to its position plus one, which closes the gap;
        /// this runs even when the user was not found.
        /// </summary>
        private void RemoveInterpreter(long userId)
        {
            if (TryGetInterpreter(userId, out InterpreterDataViewModel interpreter))
            {
                InterpreterList.Remove(interpreter);
                OnPropertyChanged(nameof(DefaultTextVisibility));
            }

            foreach (var interpreterData in InterpreterList.Where(it=> it != null))
            {
                interpreterData.InterpreterIndex = InterpreterList.IndexOf(interpreterData)+1;
            }
        }

        /// <summary>
        /// The new user takes the old slot and keeps its language pair and number, so no other row
        /// is renumbered.
        /// </summary>
        private void ReplaceInterpreter(long userId, long newUserId)
        {
            if (TryGetInterpreter(userId, out InterpreterDataViewModel interpreter))
            {
                var languages = interpreter.InterpretedLanguagePair;

                // 동일한 인덱스에 추가
                var index = InterpreterList.IndexOf(interpreter);
                InterpreterList.RemoveAt(index);

                var newInterpreter = new InterpreterDataViewModel(newUserId);
                newInterpreter.InterpreterIndex = index+1;
                newInterpreter.InterpretedLanguagePair = languages;
                InterpreterList.Insert(index, newInterpreter);
            }
        }

        /// <summary>
        /// msg depends on the action: a language pair for Add, the replacing user id as a long for
        /// Replace, and unused for Remove. A null Replace payload is skipped, but the changed flag
        /// is still recomputed.
        /// </summary>
        private void OnInterpreterDictTempChanged(long userId, object msg, NotifyCollectionChangedAction action)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                switch (action)
                {
                    case NotifyCollectionChangedAction.Add:
                        AddInterpreter(userId, (Tuple<string, string>)msg);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        RemoveInterpreter(userId);
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        if (msg != null)
                        {
                            ReplaceInterpreter(userId, (long)msg);
                        }
                        break;
                }

                IsSettingChanged = IsInterpreterSettingChanged();
            });
        }

        /// <summary>
        /// A size difference, a missing key, or a different source or target language each count as
        /// a change. For example, committed {7: (A,B)} against working {7: (A,C)} returns true, and
        /// identical maps return false.
        /// </summary>
        private bool IsInterpreterSettingChanged()
        {
            if (ParticipantDataMgr.InterpreterDictTemp.Count != ParticipantDataMgr.InterpreterDict.Count)
            {
                return true;
            }

            foreach (var interpreterData in ParticipantDataMgr.InterpreterDictTemp)
            {
                if (!ParticipantDataMgr.InterpreterDict.TryGetValue(interpreterData.Key, out Tuple<string, string> languages))
                {
                    return true;
                }

                if (interpreterData.Value.Item1 != languages.Item1 || interpreterData.Value.Item2 != languages.Item2)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
