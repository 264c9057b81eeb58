/*
 * Presents one call participant's UserData for display. It copies the model's state into bindable
 * properties and keeps them in step through the model's PropertyChanged event. It also derives
 * display-only flags: which mic icon or speaking indicator to show, the description line (a
 * language pair for interpreters, otherwise the profile description), and whether a reaction is
 * visible. The constructor resolves a profile in three steps: the model's own, then a locally
 * stored one, then a default that is replaced later once the chat room reports the member. Release
 * detaches the handlers the constructor attaches.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml.Media;
using PlanetKitAPI;
using System;
using System.Collections.Generic;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipLiteApp.Services.EventCenter;
using VoipLiteUtilities.Models;

namespace VoipLiteApp.ViewModels
{
    public class UserDataViewModel : ObservableObject
    {
        private readonly UserData _model;

        private string                   _userId;
        private ProfileUserInfoViewModel _profileUserInfo;
        private MoreMenuViewModel        _moreMenuViewModel;

        private EMediaType       _mediaType;
        private bool             _isVideoOn;
        private bool             _isMicOn;
        /// <summary>
        /// Starts unpinned until the constructor copies the model's value.
        /// </summary>
        private bool             _isPin = false;
        private bool             _isSpeakerOn;
        private bool             _isSpeaking;
        private bool             _isShowSpeaking;
        private bool             _isShowMicOff;
        private bool             _isSharing;
        private bool             _isShowMicOn;
        private bool             _isShowDescription;
        private string           _description;
        private bool             _isShowReaction;
        /// <summary>
        /// These two flags record whether an emoticon or a sticker is currently active. They decide
        /// whether re-enabling reactions shows anything again.
        /// </summary>
        private bool             _isShowingEmoticon;
        private bool             _isShowingSticker;
        private ReactionData     _reactionData;
        private MoreMenuViewModel.EState _moreMenuState = MoreMenuViewModel.EState.Closed;
        private readonly ProfileManagerImpl   _profileManagerImpl   = Ioc.Default.GetService<ProfileManagerImpl>();
        private readonly ParticipantDataMgr   _participantDataMgr   = Ioc.Default.GetService<ParticipantDataMgr>();
        private readonly ChatRoomManager      _chatRoomMgr          = Ioc.Default.GetService<ChatRoomManager>();
        private readonly IDispatcherQueue     _dispatcherQueue      = Ioc.Default.GetService<IDispatcherQueue>();
        private readonly VoipInfo             _voipInfo             = Ioc.Default.GetService<VoipInfo>();
        /// <summary>
        /// A one-shot 5-second timer that hides an emoticon. It is restarted on each new emoticon.
        /// </summary>
        private readonly System.Timers.Timer  _emoticonTimer        = new System.Timers.Timer { AutoReset = false, Interval = 5000 };

        public UserDataViewModel(UserData model)
        {
            _model = model ?? throw new ArgumentNullException(nameof(model));
            // The menu is created before the state setters below run, because IsVideoOn, IsMicOn
            // and IsPin forward their values to it.
            MoreMenuViewModel = new MoreMenuViewModel { UserId = _model.UserId };

            if (_model.ProfileUserInfo != null)
            {
                ProfileUserInfo = new ProfileUserInfoViewModel(_model.ProfileUserInfo, true, true);
            }
            else
            {
                var profileUser = _profileManagerImpl.LoadProfileLocal(_model.GetUserNo());
                if ( profileUser != null && profileUser is ProfileUserInfo profile ) 
                {
                    ProfileUserInfo = new ProfileUserInfoViewModel(profile, true, true);
                }
                else
                {
                    // With no profile anywhere, a default one is shown. The handler then swaps in
                    // the real profile when the chat room adds this member.
                    ProfileUserInfo = new ProfileUserInfoViewModel(ProfileManagerImpl.CreateDefaultProfile(_model.GetUserNo()), true, true);
                    ChatRoomInfo chatRoomInfo = _chatRoomMgr.GetChatRoomInfo(_voipInfo.ChannelNo);
                    if (chatRoomInfo != null)
                    {
                        chatRoomInfo.ProfileMembersDictChanged += Chatroom_ProfileMembersDictChanged;
                    }
                }                
            }

            // IsCNoteBot is set before IsMicOn so the mic icon setters already suppress icons for
            // the bot. ProfileUserInfo must be set before IsSpeaking and UpdateDescription, which
            // read its user number.
            IsCNoteBot = _model.IsCNoteBot;
            UserId = _model.UserId;
            MediaType = _model.MediaType;
            IsVideoOn = _model.IsVideoOn;
            IsMicOn = _model.IsMicOn;            
            IsPin = _model.IsPin;
            IsSpeaking = _model.IsSpeaking;
            IsSpeakerOn = _model.IsSpeakerOn;
            IsSharing = _model.IsSharing;
            UpdateDescription();

            MoreMenuViewModel.PropertyChanged += MoreMenu_PropertyChanged;
            ProfileUserInfo.PropertyChanged += ProfileUser_PropertyChanged;
            _model.PropertyChanged += OnUserPropertyChanged;
            _participantDataMgr.InterpreterDictChanged += InterpreterDictChanged;

            // The ReactionData setter reads PhotoPath from the value, so a null reaction on the
            // model throws here.
            ReactionData = _model.ReactionData;
            _emoticonTimer.Elapsed += ReactionTimer_Elapsed;

            EventCenter.Register(this, new MessageHandler<object, EventCenterMessage>(OnVoipReactionEnableChanged), EventMessageType.VoipReactionEnableChanged);
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the bound properties are
        /// changed through the dispatcher.
        /// </summary>
        private void ReactionTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                // The reaction is cleared only if it is still an emoticon, so a sticker that
                // replaced it stays visible. The null-path value goes through the setter's empty
                // branch, which hides the reaction and clears both active flags.
                if (ReactionData.Type == ReactionType.Emoticon)
                {
                    IsShowReaction = false;
                    ReactionData = new ReactionData(ReactionType.Emoticon, null, false);
                }

                _emoticonTimer.Stop();
            });
        }

        /// <summary>
        /// When reactions are re-enabled, only an emoticon or sticker that is still active is shown
        /// again. Disabling hides whatever is showing.
        /// </summary>
        public void OnVoipReactionEnableChanged(object _, EventCenterMessage msg)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                if (_voipInfo.IsVoipReactionEnable)
                {
                    if (_isShowingEmoticon || _isShowingSticker)
                    {
                        IsShowReaction = true;
                    }
                }
                else
                {
                    IsShowReaction = false;
                }
            });
        }

        // Called when ChatRoomInfo has been updated.
        // While chatroom info dict is changed, get proper participant chatRoom info for current ProfileUserInfo.
        private void Chatroom_ProfileMembersDictChanged(List<ProfileUserInfo> profileList, System.Collections.Specialized.NotifyCollectionChangedAction action)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                // Only additions can bring in this member's profile.
                if (action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                {
                    var chatRoomInfo = _chatRoomMgr.GetChatRoomInfo(_voipInfo.ChannelNo);

                    for (int i = 0; i < profileList.Count; i++)
                    {
                        var info = profileList[i];
                        // A match needs the added profile to carry this user's number and to be
                        // present in the room's dictionary. The dictionary entry, not the list
                        // item, becomes the model data.
                        if (ProfileUserInfo.Model.UserNo == info.UserNo && chatRoomInfo.ProfileMembersDict.TryGetValue(info.UserNo, out var profileInfo))
                        {

                            ProfileUserInfo.ChangeModelData(profileInfo);
                            // The handler unsubscribes after its first match, so the profile is
                            // replaced at most once.
                            chatRoomInfo.ProfileMembersDictChanged -= Chatroom_ProfileMembersDictChanged;

                            return;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Detaches the model, interpreter, profile, menu, chat room and reaction-toggle handlers,
        /// releases the menu and closes the timer. After this call the view model no longer follows
        /// the model.
        /// </summary>
        public void Release()
        {
            _model.PropertyChanged                         -= OnUserPropertyChanged;
            _participantDataMgr.InterpreterDictChanged     -= InterpreterDictChanged;
            ProfileUserInfo.PropertyChanged                -= ProfileUser_PropertyChanged;
            MoreMenuViewModel.PropertyChanged              -= MoreMenu_PropertyChanged;
            MoreMenuViewModel.Release();
            ChatRoomInfo chatRoomInfo = _chatRoomMgr.GetChatRoomInfo(_voipInfo.ChannelNo);

            if (chatRoomInfo != null)
            {
                chatRoomInfo.ProfileMembersDictChanged -= Chatroom_ProfileMembersDictChanged;
            }
            _emoticonTimer.Close();

            EventCenter.Unregister(this, EventMessageType.VoipReactionEnableChanged);
        }

        /// <summary>
        /// Maps each changed model property to the view-model property of the same name, so the
        /// derived flags recompute through the setters.
        /// </summary>
        private void OnUserPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is UserData user)
            {
                if (e.PropertyName == nameof(UserData.UserId))
                {
                    UserId = user.UserId;
                }
                else if (e.PropertyName == nameof(UserData.ProfileUserInfo) && user.ProfileUserInfo != null)
                {
                    // The existing profile view model is updated in place instead of being
                    // replaced, which keeps the PropertyChanged subscription made in the
                    // constructor attached. A null profile on the model is ignored.
                    ProfileUserInfo.ChangeModelData(user.ProfileUserInfo);
                }
                else if (e.PropertyName == nameof(UserData.MediaType))
                {
                    MediaType = user.MediaType;
                }
                else if (e.PropertyName == nameof(UserData.IsVideoOn))
                {
                    IsVideoOn = user.IsVideoOn;
                }
                else if (e.PropertyName == nameof(UserData.IsMicOn))
                {
                    IsMicOn = user.IsMicOn;                    
                }
                else if (e.PropertyName == nameof(UserData.IsSpeaking))
                {
                    IsSpeaking = user.IsSpeaking;        
                }
                else if (e.PropertyName == nameof(UserData.IsSpeakerOn))
                {
                    IsSpeakerOn = user.IsSpeakerOn;
                }
                else if (e.PropertyName == nameof(UserData.IsPin))
                {
                    IsPin = user.IsPin;
                }
                else if (e.PropertyName == nameof(UserData.IsSharing))
                {
                    IsSharing = user.IsSharing;
                }
                else if (e.PropertyName == nameof(UserData.ReactionData))
                {
                    ReactionData = user.ReactionData;
                }
            }
        }

        private void MoreMenu_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is MoreMenuViewModel moreMenu && e.PropertyName == nameof(MoreMenuViewModel.State))
            {
                MoreMenuState = moreMenu.State;
            }
        }

        private void ProfileUser_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a Description change matters, since the interpreter label or profile
            // description built from it is the only derived text.
            if (sender is ProfileUserInfoViewModel && e.PropertyName == nameof(ProfileUserInfoViewModel.Description))
            {
                UpdateDescription();
            }
        }

        public Brush BrushAvatar { get; set; }
        public bool IsCNoteBot { get; set; }
        public string UserId
        {
            get => _userId;
            set => SetProperty(ref _userId, value);
        }

        public ProfileUserInfoViewModel ProfileUserInfo
        {
            get => _profileUserInfo;
            set => SetProperty(ref _profileUserInfo, value);
        }

        public MoreMenuViewModel MoreMenuViewModel
        {
            get => _moreMenuViewModel;
            set => SetProperty(ref _moreMenuViewModel, value);
        }

        public EMediaType MediaType
        {
            get => _mediaType;
            set => SetProperty(ref _mediaType, value);
        }

        public MoreMenuViewModel.EState MoreMenuState
        {
            get => _moreMenuState;
            set => SetProperty(ref _moreMenuState, value);
        }

        public bool IsShowReaction
        {
            get => _isShowReaction;
            set => SetProperty(ref _isShowReaction, value);
        }

        public ReactionData ReactionData
        {
            get => _reactionData;
            set
            {
                // An empty photo path means no reaction. It stores a blank-path placeholder, hides
                // the reaction and clears both active flags.
                if (string.IsNullOrEmpty(value.PhotoPath))
                {
                    IsShowReaction = false;
                    _reactionData = new ReactionData(value.Type, " ", false);
                    _isShowingEmoticon = false;
                    _isShowingSticker = false;
                }
                else
                {
                    if (value.Type == ReactionType.Emoticon)
                    {
                        // A sticker that is being shown blocks new emoticons until it is turned
                        // off.
                        if (_isShowingSticker)
                            return;
                        SetProperty(ref _reactionData, value);
                        IsShowReaction = _voipInfo.IsVoipReactionEnable;
                        // Stopping before starting restarts the full 5-second countdown, so a
                        // second emoticon after 3 seconds stays visible for another 5 seconds.
                        _emoticonTimer.Stop();
                        _emoticonTimer.Start();

                        _isShowingEmoticon = true;
                        _isShowingSticker = false;
                    }
                    else if (value.Type == ReactionType.Sticker)
                    {
                        SetProperty(ref _reactionData, value);
                        // A sticker stays visible while IsOn is true and reactions are enabled; it
                        // does not use the timer.
                        IsShowReaction = value.IsOn && _voipInfo.IsVoipReactionEnable;
                        _isShowingSticker = value.IsOn;
                        _isShowingEmoticon = false;
                    }
                }
            }
        }

        public bool IsVideoOn
        {
            get => _isVideoOn;
            set {
                _isVideoOn = value;
                // Raised on every assignment, not only on change, and always forwarded to the
                // menu.
                OnPropertyChanged(nameof(IsVideoOn));

                if (MoreMenuViewModel != null)
                {
                    MoreMenuViewModel.IsVideoOn = value;
                }
            }
        }

        public bool IsMicOn
        {
            get => _isMicOn;
            set
            {
                _isMicOn = value;
                OnPropertyChanged(nameof(IsMicOn));

                if (MoreMenuViewModel != null)
                {
                    MoreMenuViewModel.IsMicOn = value;
                }

                // The mic icons give way to the speaking indicator. With the mic on and no
                // indicator, IsShowMicOn is true and IsShowMicOff is false; while the indicator
                // shows, both are false.
                IsShowMicOff = (value == false && _isShowSpeaking == false);
                IsShowMicOn = (value == true && _isShowSpeaking == false);
            }
        }

        public bool IsPin
        {
            get => _isPin;
            set
            {
                _isPin = value;
                OnPropertyChanged(nameof(IsPin));

                if (MoreMenuViewModel != null)
                {
                    MoreMenuViewModel.IsPin = value;
                }
            }
        }

        public bool IsSharing
        {
            get => _isSharing;
            set => SetProperty(ref _isSharing, value);
        }

        public bool IsSpeaking
        {
            get => _isSpeaking;
            set
            {
                _isSpeaking = value;
                OnPropertyChanged(nameof(IsSpeaking));
                // The writer check compares the user id with the writer number.
                bool isWriter = _userId == VoipAppUtilities.AppUtilities.GetWriterNo() ? true : false;
                bool isInterpreter = _participantDataMgr.IsInterpreter(ProfileUserInfo.Model.UserNo);
                // An interpreter's speaking indicator is hidden unless they are the writer. A
                // speaking interpreter who is not the writer shows nothing, while a speaking
                // non-interpreter or the writer shows it. The non-short-circuit | gives the same
                // result as ||.
                IsShowSpeaking = _isSpeaking && (isInterpreter == false | isWriter);
            }
        }

        public bool IsShowSpeaking
        {
            get => _isShowSpeaking;
            set
            {
                _isShowSpeaking = value;
                OnPropertyChanged(nameof(IsShowSpeaking));
                // Each change recomputes both mic icons against the current mic state, keeping
                // them consistent with the IsMicOn setter.
                IsShowMicOff = (_isShowSpeaking == false) && (_isMicOn == false);
                IsShowMicOn = (_isShowSpeaking == false) && (_isMicOn == true);                
            }
        }

        public bool IsShowMicOff
        {
            get => _isShowMicOff;
            set
            {
                // The bot never shows a mic icon, whatever value is assigned.
                if(IsCNoteBot)
                {
                    value = false;
                }

                SetProperty(ref _isShowMicOff, value);
            }
        }

        public bool IsShowMicOn
        {
            get => _isShowMicOn;
            set
            {
                if (IsCNoteBot)
                {
                    value = false;
                }

                SetProperty(ref _isShowMicOn, value);
            }
        }

        public bool IsSpeakerOn
        {
            get => _isSpeakerOn;
            set => SetProperty(ref _isSpeakerOn, value);
        }

        public bool IsShowDescription
        {
            get => _isShowDescription;
            set => SetProperty(ref _isShowDescription, value);
        }

        public string Description
        {
            get => _description;
            set
            {
                SetProperty(ref _description, value);
                // The description row is shown only for a non-empty text.
                IsShowDescription = !string.IsNullOrEmpty(value);
            }
        }

        private void UpdateDescription()
        {
            string newDescription = Description;
            long userNo = ProfileUserInfo.Model.UserNo;

            if (_participantDataMgr.IsInterpreter(userNo))
            {
                Tuple<string, string> translateLanguage = _participantDataMgr.GetTranslateLanguage(userNo);
                // For interpreters, the text is both translation language names joined by a
                // two-way arrow, followed by the localized interpreter label.
                newDescription =
                    _chatRoomMgr.GetAutoTranslateName(translateLanguage.Item1) + "↔" +
                    _chatRoomMgr.GetAutoTranslateName(translateLanguage.Item2) +
                    " " + ResourceManager.GetValueByUid("interpreter_participant_list");
            }
            else
            {
                newDescription = ProfileUserInfo.Description;
            }

            // The dispatcher is used only when the text actually changes, and the assignment
            // happens on the UI thread.
            if (newDescription != Description)
            {
                _dispatcherQueue.RunOnUIThread(() =>
                {
                    Description = newDescription;
                });
            }
        }

        private void InterpreterDictChanged()
        {
            // Interpreter membership decides which description is built, so the description is
            // recomputed whenever the interpreter set changes.
            UpdateDescription();
        }
    }
}
