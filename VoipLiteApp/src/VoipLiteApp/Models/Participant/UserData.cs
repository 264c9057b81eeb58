/*
 * Defines the state of each call participant. ReactionData is a small value describing a
 * participant's reaction. UserData is an observable model keyed by UserId that carries media, mic,
 * speaker, pin, sharing and speaking flags, plus a ProfileUserInfo for display. Most flags raise
 * change notifications through SetProperty, but plain properties such as IsRequestingVideo,
 * IsHasVideoData and VoipType do not, so bindings will not see them change.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using PlanetKitAPI;
using VoipLiteApp.Models;
using VoipLiteUtilities;

namespace VoipLiteApp.Models.Participant
{
    /// <summary>
    /// A value type, so each assignment copies it. The explicit constructor sets all three values.
    /// </summary>
    public struct ReactionData
    {
        public ReactionType Type { get; set; } = ReactionType.Emoticon;
        public string PhotoPath { get; set; } = "";
        public bool IsOn { get; set; } = true;

        public ReactionData(ReactionType type, string photoPath, bool isOn)
        {
            this.Type = type;
            this.PhotoPath = photoPath;
            this.IsOn = isOn;
        }
    }
    
    public class UserData: ObservableObject
    {
        private string _userId;

        private string _userName;

        private string _userIP;
        
        private ProfileUserInfo _profileUserInfo;

        // 參與中叫叫的media type
        private EMediaType _mediaType;

        //  參與者的 video 影格大小，缺省是 EMediaTypeAny
        public EVideoResolution VideoResolution { get; set; } = EVideoResolution.PLNK_VIDEO_RESOLUTION_RECOMMENDED;

        // 參與中叫叫的開關視訊狀態
        private bool _isVideoOn;

        // 參與中叫叫的開關麥克風狀態
        private bool _isMicOn;

        // 參與中叫叫的 pin 狀態
        private bool _isPin;

        // 參與中叫叫的開關擴音器狀態
        private bool _isSpeakerOn;

        // 參與中叫叫的發言狀態
        // SampleApp 中存兩種不同層次的 bool variable 
        // 一個很單純的參與中叫叫是否正在發言 => _speakingStateSet、另一個奇怪地跟 Video 功能有些關連的 => _myStateSet_MyData.Speaking 
        private bool _isSpeaking;

        // PlanetKit 離開房間屬性原因
        private string _leaveReason;

        // 是否分享螢幕
        private bool _isSharing;

        // calling node bot
        public bool IsCNoteBot { get; set; }

        //profile info
        public ProfileUserInfo ProfileUserInfo
        {
            get => _profileUserInfo;
            set => SetProperty(ref _profileUserInfo, value);
        }

        public UserData(string userId)
        {
            // Goes through the property, so a change notification is raised for UserId.
            this.UserId = userId;
        }

        public UserData()
        {
        }

        public string UserId
        {
            get => _userId;
            set => SetProperty(ref _userId, value);
        }

        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        public string UserIP
        {
            get => _userIP;
            set => SetProperty(ref _userIP, value);
        }

        public long GetUserNo()
        {
            // Derives the number from UserId through Utilities, not from ProfileUserInfo.UserNo.
            return Utilities.ConvertToUserNo(_userId);
        }

        public string GetUserDisplayName()
        {
            //hide Nobody name
            if (UserName == "nobody")
            {
                return "";
            }

            return UserName;
        }

        public Tuple<string, VoipType> RenderKey()
        {
            // Pairs UserId with VoipType. Tuple compares by value, so two entries with the same id
            // but different VoipType get different render keys.
            return new Tuple<string, VoipType>(UserId, VoipType);
        }

        public VoipType VoipType { get; set; }

        // 參與中叫叫的media type
        public EMediaType MediaType
        {
            get => _mediaType;
            set => SetProperty(ref _mediaType, value);
        }

        public bool IsRequestingVideo { get; set; }

        // 參與中叫叫的開關視訊狀態
        public bool IsVideoOn
        {
            get => _isVideoOn;
            set => SetProperty(ref _isVideoOn, value);
        }

        // 遠端Video data 狀態，SDK提供事件GhostVideoWarning會在這個值為真，並且IsVideoOn為真時觸發
        // 這只是個狀態值，並不直接影響顯示動作，顯示動作請使用 IsVideoOn
        public bool IsHasVideoData { get; set; }

        // 參與中叫叫的開關麥克風狀態
        public bool IsMicOn
        {
            get => _isMicOn;
            set => SetProperty(ref _isMicOn, value);
        }

        // sample apps 中 使用者影片預設 show 出來若重疊超過指定數量則自動隱藏
        public bool IsPin
        {
            get => _isPin;
            set => SetProperty(ref _isPin, value);
        }

        // 是否分享螢幕
        public bool IsSharing
        {
            get => _isSharing;
            set => SetProperty(ref _isSharing, value);
        }

        // Windows 的參與中叫叫說話時出現的黃框
        public bool IsSpeaking
        {
            get => _isSpeaking;
            set => SetProperty(ref _isSpeaking, value);
        }

        // 參與中叫叫的開關擴音器狀態
        public bool IsSpeakerOn
        {
            get => _isSpeakerOn;
            set => SetProperty(ref _isSpeakerOn, value);
        }

        private ReactionData _reactionData;
        public ReactionData ReactionData
        {
            get => _reactionData;
            set
            {
                // Assigns and notifies on every set, even when the new value equals the old one,
                // so sending the same reaction again still refreshes bindings.
                _reactionData = value;
                OnPropertyChanged(nameof(ReactionData));
            }
        }

        // 呼叫者是不是只有音訊
        public bool IsAudio()
        {
            // Exact media type comparisons. Any media type other than audio or audio-video makes
            // both IsAudio and IsVideo false.
            return MediaType == EMediaType.PLNK_MEDIA_TYPE_AUDIO;
        }

        // 呼叫者是不是有開視訊
        public bool IsVideo()
        {
            return MediaType == EMediaType.PLNK_MEDIA_TYPE_AUDIOVIDEO;
        }

        public void SetLeaveReason(string reason)
        {
            // Plain storage without change notification. It is null until set.
            _leaveReason = reason;
        }

        public string GetLeaveReason()
        {
            return _leaveReason;
        }
    }
}
