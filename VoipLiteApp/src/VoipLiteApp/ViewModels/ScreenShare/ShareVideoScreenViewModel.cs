/*
 * Holds the state of one screen-share or whiteboard tile: the id with its "sshare_" prefix
 * removed, the sharer's profile, the audio-share status and the current view type. The profile is
 * looked up by numeric id in participant data, then in the local profile store, and otherwise a
 * default is created. ChangeViewType switches whiteboard editability or requests a detach. Attach
 * and detach wait up to _timeOutWB milliseconds for IsViewLoaded, then call their callbacks only
 * for the editable or no-edit whiteboard types. UnLoadWebView replaces IsViewLoaded so that later
 * calls wait for a new load signal.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.UI.Dispatching;
using System;
using System.Threading.Tasks;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipLiteApp.ViewModels.Media;
using Voip.Services.Messages;
using Voip.Services.VOIP;

namespace VoipLiteApp.ViewModels.ScreenShare
{
    public class ShareVideoScreenViewModel : VideoScreenViewModel
    {
        public static readonly string SShareIDPrefix = "sshare_";

        /// <summary>
        /// Milliseconds that attach and detach wait for IsViewLoaded; on timeout they return
        /// without calling their callback.
        /// </summary>
        private readonly int _timeOutWB = 1000;
        private readonly ProfileManagerImpl _profileManagerImpl = Ioc.Default.GetService<ProfileManagerImpl>();
        private readonly ParticipantDataMgr _participantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>();

        private bool _isAudioShare;
        private ProfileUserInfoViewModel _profileUser;

        public ProfileUserInfoViewModel ProfileUser
        {
            get => _profileUser;
            set => SetProperty(ref _profileUser, value);
        }

        public bool IsAudioShare
        {
            get
            {
                return _isAudioShare;
            }
            set
            {
                SetProperty(ref _isAudioShare, value);
            }
        }

        /// <summary>
        /// The whiteboard view gets a quarter of the base width. The setter raises the change
        /// itself because the returned value is derived.
        /// </summary>
        public override double UserNameMaxWidth
        {
            get
            {
                var userNameMaxWidth = base.UserNameMaxWidth;
                return (ViewType == VideoViewType.WhiteBoardShare) ? userNameMaxWidth / 4 : userNameMaxWidth;
            }
            set
            {
                base.UserNameMaxWidth = value;
                OnPropertyChanged(nameof(UserNameMaxWidth));
            }
        }

        public Action<object> AttachWhiteBoard { get; set; }

        public Action<object> DetachWhiteBoard { get; set; }

        public Action<object> ViewModelReleased { get; set; }

        public string RealUserId { get; private set; }

        public TaskCompletionSource<bool> IsViewLoaded { get; set; } = new TaskCompletionSource<bool>();
        public ShareVideoScreenViewModel(string userId, VideoViewType viewType = VideoViewType.ScreenShare) : base(userId)
        {
            Init(userId, viewType);
        }

        public ShareVideoScreenViewModel(IVideoScreen video, VideoViewType viewType) : base(video)
        {
            Init(video.UserId, viewType);
        }

        /// <summary>
        /// Returns true without doing anything when the type is unchanged and not forced. Returns
        /// false, leaving ViewType untouched, for types numerically below WhiteBoardShare.
        /// </summary>
        public bool ChangeViewType(VideoViewType viewType, bool forceUpdate = false)
        {
            if (!forceUpdate && ViewType == viewType)
            {
                return true;
            }

            if ((int)viewType < (int)VideoViewType.WhiteBoardShare)
            {
                return false;
            }
            
            // Detach is requested before ViewType is assigned. If IsViewLoaded is already
            // complete, the awaited WhenAny has already finished, so the type check runs
            // synchronously and still sees the previous type.
            switch (viewType)
            {
                case VideoViewType.ScreenShare:
                    DetachWhiteBoardWebView();
                    break;
                case VideoViewType.WhiteBoardShare:
                    MessageManager.SendOnCurrentThread(new WhiteBoardMessage(WhiteBoardMessage.MessageType.SetEditable, "") { IsEditable = true });
                    break;
                case VideoViewType.WhiteBoardShareSub:
                    DetachWhiteBoardWebView();
                    break;
                case VideoViewType.WhiteBoardShareNoEdit:
                    MessageManager.SendOnCurrentThread(new WhiteBoardMessage(WhiteBoardMessage.MessageType.SetEditable, "") { IsEditable = false });
                    break;
            }

            ViewType = viewType;
            // The name width depends on ViewType, so its change is raised here.
            OnPropertyChanged(nameof(UserNameMaxWidth));
            return true;
        }

        /// <summary>
        /// The detach request and the released callback come after the base release.
        /// </summary>
        public override void Release()
        {
            base.Release();

            DetachWhiteBoardWebView();
            ViewModelReleased?.Invoke(this);
        }

        /// <summary>
        /// Does nothing for an equal id. A new numeric id updates the profile only when participant
        /// data has it; otherwise the previous ProfileUser stays.
        /// </summary>
        public void ChangeUserID(string newUserId)
        {
            if (string.Compare(UserId, newUserId) == 0)
            {
                return;
            }

            UserId = newUserId;
            RealUserId = newUserId.Replace(SShareIDPrefix, "");
            long userId;
            if (long.TryParse(RealUserId, out userId))
            {
                var profileInfo = _participantDataMgr.FindProfileUserInfo(userId);
                if (profileInfo is not null)
                {
                    UpdateProfileUser(profileInfo);
                }
            }
        }

        public void UpdateProfileUser(ProfileUserInfo profileUserModel)
        {
            // Updates the existing view model in place, or creates one when Init left it unset
            // for a non-numeric id.
            if (ProfileUser is null)
            {
                ProfileUser = new ProfileUserInfoViewModel(profileUserModel);
                return;
            }
            ProfileUser.ChangeModelData(profileUserModel);
        }

        private void Init(string userId, VideoViewType viewType)
        {
            // The audio-share status is read once, during construction.
            IsAudioShare = VoipService.Instance.GetSShareModule().IsAudioSharing();
            RealUserId = userId.Replace(SShareIDPrefix, "");
            ViewType = viewType;

            InitProfileUserViewModel();
        }

        private void InitProfileUserViewModel()
        {
            long userId;
            if (long.TryParse(RealUserId, out userId))
            {
                var profileInfo = _participantDataMgr.FindProfileUserInfo(userId);
                if (profileInfo is not null)
                {
                    ProfileUser = new ProfileUserInfoViewModel(profileInfo);
                    return;
                }

                var userFromLocal = _profileManagerImpl.LoadProfileLocal(userId);
                if (userFromLocal is not null)
                {
                    ProfileUser = new ProfileUserInfoViewModel(userFromLocal);
                    return;
                }
                ProfileUser = new ProfileUserInfoViewModel(ProfileManagerImpl.CreateDefaultProfile(userId));
            }
        }

        public void AttachWhiteBoardWebView()
        {
            // Runs at low priority on the dispatcher. If the view does not report loaded within
            // the timeout, nothing is attached.
            _dispatcherQueue.TryEnqueue(DispatcherQueuePriority.Low, async () =>
            {
                var delayTask = Task.Delay(_timeOutWB);
                if (await Task.WhenAny(IsViewLoaded.Task, delayTask) == delayTask)
                {
                    return;
                }

                if (ViewType != VideoViewType.WhiteBoardShare && ViewType != VideoViewType.WhiteBoardShareNoEdit)
                {
                    return;
                }

                AttachWhiteBoard?.Invoke(this);
            });
        }

        public void DetachWhiteBoardWebView()
        {
            // Fire-and-forget, so the caller does not wait for the delay or the callback.
            _ = DetachWhiteBoardWebViewAsync();
        }

        private async Task DetachWhiteBoardWebViewAsync()
        {
            var delayTask = Task.Delay(_timeOutWB);
            if (await Task.WhenAny(IsViewLoaded.Task, delayTask) == delayTask)
            {
                return;
            }

            if (ViewType != VideoViewType.WhiteBoardShare && ViewType != VideoViewType.WhiteBoardShareNoEdit)
            {
                return;
            }

            DetachWhiteBoard?.Invoke(this);
        }

        /// <summary>
        /// A fresh TaskCompletionSource makes the next attach or detach wait again, and time out
        /// unless the new one completes.
        /// </summary>
        public void UnLoadWebView()
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                IsViewLoaded = new TaskCompletionSource<bool>();
            });
        }
    }
}
