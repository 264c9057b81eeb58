/*
 * Wraps a ProfileUserInfo for display, turning it into name, mention name, description, photo and
 * avatar fields plus a color picked from the user number. A model-based instance subscribes to the
 * model's PropertyChanged and re-reads the changed field on the UI thread; ChangeModelData moves
 * that subscription to another model and Release drops it. The photo path comes back through a
 * callback from ProfileManagerImpl, except for note bots, which get a bundled icon. An instance
 * built from a user number alone has no subscription and no parsed data, so its fields hold
 * defaults until set directly.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using Color = Windows.UI.Color;
using static VoipLiteApp.Models.ChatRoom.ChatRoomManager;
using static VoipLiteUtilities.LogUtil.Logger;

namespace VoipLiteApp.ViewModels
{
    public class ProfileUserInfoViewModel : ObservableObject
    {
        //멤버변수
        private VoipLiteApp.Models.Participant.ProfileUserInfo _model = null;
        public VoipLiteApp.Models.Participant.ProfileUserInfo Model { get => _model; }
        private bool _isCNoteBot = false;
        private readonly bool _isName4Voip = true; // Voip 한줄로 보일때와 일반 상황의 이름을 다르게 보여주기 위한 구분자
        private readonly bool _isDescription4Voip = true; // Voip 한줄로 보일때와 일반 상황의 명함을 다르게 보여주기 위한 구분자
        private string _name = null;
        private string _description = null;
        /// <summary>
        /// Both start at the bundled default picture; PhotoPathUri is replaced only when PhotoPath
        /// accepts a new existing file.
        /// </summary>
        private System.Uri _photoPathUri = new System.Uri(Path.GetFullPath("Assets/profile_50_friend.png"));
        private string _photoPath = @"/Assets/profile_50_friend.png";
        private Color _brushAvatar;
        /// <summary>
        /// Stays '\0' until a model with a non-empty Name is parsed.
        /// </summary>
        private char _avatarLetter = '\0';
        private Visibility _avatarLetterVisibility = Visibility.Visible;
        private Visibility _avatarPhotoVisibility = Visibility.Collapsed;
        private Visibility _lineLogoVisibility = Visibility.Collapsed;
        private bool _isSelected = false;

        private readonly VoipLiteApp.Services.IDispatcherQueue _dispatcherQueue = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<VoipLiteApp.Services.IDispatcherQueue>();
        private readonly VoipLiteApp.Models.Participant.ProfileManagerImpl _profileManagerImpl = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<VoipLiteApp.Models.Participant.ProfileManagerImpl>();
        /// <summary>
        /// Avatar color palette of nine entries indexed from the user number; the constructor
        /// derives the index.
        /// </summary>
        private readonly Color[] _defaultColorList = new Color[]
        {
            Color.FromArgb(255, 44, 163, 119),
            Color.FromArgb(255, 20, 154, 161),
            Color.FromArgb(255, 55, 160, 190),
            Color.FromArgb(255, 93, 126, 191),
            Color.FromArgb(255, 92, 130, 255),
            Color.FromArgb(255, 63, 102, 255),
            Color.FromArgb(255, 91, 106, 255),
            Color.FromArgb(255, 122, 115, 255),
            Color.FromArgb(255, 113, 87, 255),
        };

        public ProfileUserInfoViewModel(long userNo, bool isName4Voip = true, bool isDescription4Voip = true)
        {
            _isName4Voip = isName4Voip;
            _isDescription4Voip = isDescription4Voip;
            // This constructor neither subscribes to nor parses the model, and BrushAvatar keeps
            // its default color.
            _model = new ProfileUserInfo() { UserNo = userNo };
        }

        public ProfileUserInfoViewModel(ProfileUserInfo model, bool isName4Voip = true, bool isDescription4Voip = true)
        {
            _isName4Voip = isName4Voip;
            _isDescription4Voip = isDescription4Voip;
            // A null model is logged and leaves _model null, so every field stays at its initial
            // value and Release has nothing to detach.
            if ( model == null)
            {
                VoipLiteUtilities.LogUtil.Logger.Write(VoipLiteUtilities.LogUtil.LogLevel.ERROR, "ProfileUserInfoViewModel init with model is null!");
                return;
            }

            this._model = model;
            this._model.PropertyChanged += OnUserPropertyChanged;

            ParseDataFromModel(model);
            // The index is |(UserNo / 131) % 9| with integer division: for UserNo 1000, 1000 / 131
            // = 7 and 7 % 9 = 7, giving the eighth color. Math.Abs keeps negative numbers in
            // range, e.g. -1000 gives -7, then 7.
            BrushAvatar = _defaultColorList[Math.Abs((_model.UserNo / 131) % _defaultColorList.Length)];

            // Runs after ParseDataFromModel because it reads _isCNoteBot, which parsing sets.
            CheckLineLogoVisibility(model);
        }

        private void CheckLineLogoVisibility(ProfileUserInfo model)
        {
            if (model == null)
                return;

            // Order of checks: oneself or a note bot hides the logo; in a guest login session
            // everyone else shows it; otherwise it shows only for models flagged by IsWorksAt,
            // IsGuest or IsExtern.
            if (model.IsMyself() || _isCNoteBot)
            {
                LineLogoVisibility = Visibility.Collapsed;
            }
            else
            {
                VoipLiteUtilities.Models.VoipInfo voipInfo = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<VoipLiteUtilities.Models.VoipInfo>();
                if (voipInfo != null && voipInfo.IsGuestLogin)
                {
                    LineLogoVisibility = Visibility.Visible;
                }
                else if (model.IsWorksAt() || model.IsGuest || model.IsExtern())
                {
                    LineLogoVisibility = Visibility.Visible;
                }
                else
                {
                    LineLogoVisibility = Visibility.Collapsed;
                }
            }
        }

        public void ChangeModelData(ProfileUserInfo model)
        {
            // Unlike the constructor, which logs and returns on null, a null model throws here.
            if (model == null)
                throw new ArgumentNullException("model");

            if (this._model != null)
            {
                // Detaching first keeps the previous model from pushing its updates into this view
                // model.
                this._model.PropertyChanged -= OnUserPropertyChanged;
            }

            this._model = model;
            this._model.PropertyChanged += OnUserPropertyChanged;

            // BrushAvatar is not recomputed, so it keeps the color chosen for the first model.
            ParseDataFromModel(model);
            CheckLineLogoVisibility(model);
        }

        private void ParseDataFromModel(ProfileUserInfo model)
        {
            Name = _isName4Voip ? model.GetAllNamesW4Voip() : model.GetAllNamesW();
            MentionName = model.GetMentionName();
            Description = _isDescription4Voip ? model.GetDescription4Voip() : model.GetDescriptionW();

            // An empty name leaves AvatarLetter as it was.
            if (!string.IsNullOrEmpty(model.Name))
                AvatarLetter = char.ToUpper(model.Name[0]);

            PhotoPath = model.PhotoPath;

            string userId = VoipLiteUtilities.Utilities.ConvertToUserID(model.UserNo);
            // The bot check looks up the participant under the GroupCall key using the id
            // converted from the user number; a missing ParticipantDataMgr or entry means not a
            // bot.
            UserData userdata = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<VoipLiteApp.Models.Participant.ParticipantDataMgr>()?.GetParticipantData(new Tuple < string, Models.Participant.VoipType>(userId, Models.Participant.VoipType.GroupCall));
            _isCNoteBot = (userdata != null && userdata.IsCNoteBot);

            if(_isCNoteBot)
            {
                PhotoPath = Path.GetFullPath("Assets/recording/ico_clovanote.png");
            }
            else
            {
                // The callback may arrive after ChangeModelData has swapped models; the
                // ReferenceEquals check drops a result that belongs to a replaced model, and on
                // success the path is stored on both this view model and the model.
                _profileManagerImpl.DownloadProfilePhoto(model, (isSuccess, filePath) =>
                {
                    if (isSuccess && ReferenceEquals(_model, model))
                    {
                        PhotoPath = filePath;
                        _model.PhotoPath = filePath;
                    }
                });
            }
        }

        ~ProfileUserInfoViewModel()
        {
            Release();
        }

        public void Release()
        {
            if (this._model != null)
            {
                this._model.PropertyChanged -= OnUserPropertyChanged;
            }
        }

        /// <summary>
        /// Changes are applied through the dispatcher so bound properties update on the UI thread.
        /// Only Name, Description and PhotoPath are re-read, but the line-logo check runs for every
        /// property change.
        /// </summary>
        private void OnUserPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is ProfileUserInfo data)
            {
                _dispatcherQueue.RunOnUIThread(() =>
                {
                    if (e.PropertyName == "Name")
                    {
                        Name = _isName4Voip ? data.GetAllNamesW4Voip() : data.GetAllNamesW();
                        MentionName = data.GetMentionName();
                    }
                    else if (e.PropertyName == "Description")
                    {
                        Description = _isDescription4Voip ? data.GetDescription4Voip() : data.GetDescriptionW();
                    }
                    else if (e.PropertyName == "PhotoPath")
                    {
                        PhotoPath = data.PhotoPath;
                    }

                    CheckLineLogoVisibility(data);
                });
            }
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        /// <summary>
        /// Updated alongside Name but raises no change notification of its own.
        /// </summary>
        public string MentionName
        {
            get;
            private set;
        }

        public Uri PhotoPathUri
        {
            get => _photoPathUri;
            set => SetProperty(ref _photoPathUri, value);
        }

        public string PhotoPath
        {
            get => _photoPath;
            set
            {
                // A path to a missing file, or a null or empty one, is not stored: the avatar
                // letter is shown instead, and PhotoPath and PhotoPathUri keep their previous
                // values.
                if (!File.Exists(value))
                {
                    AvatarLetterVisibility = Visibility.Visible;
                    AvatarPhotoVisibility = Visibility.Collapsed;
                    return;
                }

                // PhotoPathUri is rebuilt only when the path actually changes.
                if (_photoPath != value)
                {
                    SetProperty(ref _photoPath, value);
                    PhotoPathUri = new Uri(_photoPath);
                }

                // Only the exact default asset string shows the letter; any other existing file
                // shows the photo.
                if (value == "/Assets/profile_50_friend.png")
                {
                    AvatarLetterVisibility = Visibility.Visible;
                    AvatarPhotoVisibility = Visibility.Collapsed;
                }
                else
                {
                    AvatarLetterVisibility = Visibility.Collapsed;
                    AvatarPhotoVisibility = Visibility.Visible;
                }
            }
        }

        public Color BrushAvatar
        {
            get => _brushAvatar;
            set => SetProperty(ref _brushAvatar, value);
        }

        public char AvatarLetter
        {
            get => _avatarLetter;
            set => SetProperty(ref _avatarLetter, value);
        }

        public Visibility AvatarLetterVisibility
        {
            get => _avatarLetterVisibility;
            set => SetProperty(ref _avatarLetterVisibility, value);
        }

        public Visibility AvatarPhotoVisibility
        {
            get => _avatarPhotoVisibility;
            set => SetProperty(ref _avatarPhotoVisibility, value);
        }

        public Visibility LineLogoVisibility
        {
            get => _lineLogoVisibility;
            set => SetProperty(ref _lineLogoVisibility, value);
        }

        public string Description
        {
            // The getter prefers the member entry of the current chat room, found by ChannelNo and
            // the user number, and returns its GetDescriptionW; the stored value is returned only
            // when there is no model, no room or no matching member. A value that was set may
            // therefore differ from what a read returns.
            get
            {
                ChatRoomManager manager = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<VoipLiteApp.Models.ChatRoom.ChatRoomManager>();
                VoipLiteUtilities.Models.VoipInfo voipInfo = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<VoipLiteUtilities.Models.VoipInfo>();

                ChatRoomInfo currentChatRoomInfo = manager.GetChatRoomInfo(voipInfo.ChannelNo);
                if (_model != null && currentChatRoomInfo != null)
                {
                    if (currentChatRoomInfo.ProfileMembersDict.TryGetValue(_model.UserNo, out ProfileUserInfo chatRoomInfo))
                    {
                        return chatRoomInfo.GetDescriptionW();
                    }
                }

                return _description;
            }
            set => SetProperty(ref _description, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
