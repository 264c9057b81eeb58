using DBAPI;
using PlanetKitAPI;
using VoipLiteApp.Models;

namespace VoipLiteUtilities.Models
{
    public enum VoipSettingType
    {
        UI,
    }

    /// <summary>The camera's background effect or filter, as the user last chose it.</summary>
    public class BackgroundSettingConfig
    {
        public enum Type
        {
            None,
            BackgroundEffect,
            ScreenFilter,
        }

        public Type SeletedType { get; set; } = Type.None;
        public BackgroundVirtualStyle BackgroundType { get; set; } = BackgroundVirtualStyle.BK_Default;
        public string BackgroundImagePath { get; set; } = "";
        public FilterStyle FilterType { get; set; } = FilterStyle.FL_Default;
        public string FilterPath { get; set; } = "";
        public bool IsNvidia { get; set; }
        public bool IsMirror { get; set; }
    }

    /// <summary>A contact's account in another service (WorksAt), as the contact API returns it.</summary>
    public class WorksAtContact
    {
        public string serviceType { get; set; }
        public string relationStatus { get; set; }
        public long privateContactNo { get; set; }
        public bool guest { get; set; }
    }

    /// <summary>
    /// The state of the program's current session: the logged-in user and domain from the host, the
    /// call or conference being set up or in progress, the selected devices and the user's VOIP
    /// settings. One instance is shared through Ioc.
    /// </summary>
    public class VoipInfo
    {
        public enum CallTypes
        {
            None,
            AudioCall,
            VideoCall,
            GroupCall,
            ScreenShare,
            SingleCall,
            LiveMedia,
            CallActionToVideoCall,
            PhoneToVideoCall,
            PeerToPeer_OneToOne_OutGoing,
            PeerToPeer_OneToOne_Audio_OutGoing,
            SINGLE_VIDEO,
            SINGLE_VOICE,
            VOICE_CALL,
            Video,
            Voice,
            c1on1_outgoing,
        }

        public enum ActionTypes
        {
            None,
            Dialing,
            Pickup,
            CareInCall,
        }

        public enum VideoAspectRatioMode
        {
            Origin,
            Adaptation,
        }

        /// <summary>Whether the admin restricts this user's access by IP, as the host last said.</summary>
        public class IPRestriction
        {
            public bool IsAccessRestricted { get; set; }
        }

        /// <summary>The meta values of no particular user are kept under user number 0.</summary>
        internal const long CommonMetaUser = 0;

        // Session and user
        public string UserId { get; set; } = "";
        public string UserIdNo { get; set; } = "";
        public string DomainId { get; set; } = "";
        public string TenantId { get; set; } = "";
        public string Email { get; set; } = "";
        public string Cookie { get; set; } = "";
        public bool IsGuestLogin { get; set; }
        public List<string> DomainPlanCode { get; set; } = new List<string>();
        public IPRestriction IPRestricted { get; } = new IPRestriction();
        public string SavePath { get; set; } = "";
        public string PlanetServiceId { get; set; } = "";
        public string PeerPlanetServiceId { get; set; } = "";

        // The call or conference
        public string ChannelId { get; set; } = "";
        public long ChannelNo { get; set; }
        public string PeerId { get; set; } = "";
        public CallTypes EType { get; set; } = CallTypes.None;
        public EMediaType MediaType { get; set; } = EMediaType.PLNK_MEDIA_TYPE_AUDIO;
        public string MeetingUrl { get; set; } = "";
        public string MeetingFullUrl { get; set; } = "";
        public string CurrentCallInfo { get; set; } = "";
        public bool IsVideo { get; set; }
        public bool InitialMicClose { get; set; }
        public bool IsChatRoomVisible { get; set; }
        public bool IsCNoteServiceAuthOn { get; set; }
        public bool IsVoipReactionEnable { get; set; }
        public bool IsVoipLiteInit { get; set; }
        public bool IsSwitchToVideoPreviewing { get; set; }
        public int VoipUpBandWidth { get; set; }
        public int VoipDownBandWidth { get; set; }
        public bool VoipQualilyLimit { get; set; }
        public IntPtr m_HwndSingleCallDialling { get; set; }
        public IntPtr m_HwndVoipView { get; set; }

        // What the host pushed ahead of a join or a call
        public string VoipInfoCached { get; set; } = "";
        public string ChannelInfoCached { get; set; } = "";
        public string MyContactInfoCached { get; set; } = "";
        public string ReactionStickerRootDir { get; set; } = "";

        // Devices and settings
        public bool IsMicOn { get; set; } = true;
        public bool IsSpeakerOn { get; set; } = true;
        public bool IsVideoOn { get; set; }
        public string SelectedCameraId { get; set; } = "";
        public string SelectedMicId { get; set; } = "";
        public string SelectedSpeakerId { get; set; } = "";
        public BackgroundSettingConfig BackgroundSetting { get; set; } = new BackgroundSettingConfig();
        public ReactionCache ReactionCache { get; set; } = new ReactionCache();
        public VideoAspectRatioMode VideoDisplayMode { get; set; } = VideoAspectRatioMode.Adaptation;

        /// <summary>The program's data folder.</summary>
        public string DataRootDir => Utilities.GetDataRootDir();

        /// <summary>The folder of this program's own files inside the data folder.</summary>
        public string VoipFolderPath => Path.Combine(DataRootDir, "voip");

        /// <summary>Whether the number is the logged-in user's.</summary>
        public bool IsHostNo(long userNo) => userNo.ToString() == UserId;

        /// <summary>Whether the domain is the logged-in user's.</summary>
        public bool IsHostDomain(long domainId) => domainId.ToString() == DomainId;

        public bool IsInVideo() => MediaType == EMediaType.PLNK_MEDIA_TYPE_VIDEO || MediaType == EMediaType.PLNK_MEDIA_TYPE_AUDIOVIDEO;

        /// <summary>Whether the user's service location (the host's login cookie) is Japan.</summary>
        public bool IsLoginJp() => Utilities.GetWorksLoc().StartsWith("jp", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Whether the domain is on a paid plan: the host sends the domain's plan codes, and a domain
        /// on the free plan, or with no plan code, is not paid.
        /// </summary>
        public bool IsPaidUser()
        {
            var codes = DomainPlanCode.Select(c => c.Trim()).Where(c => c.Length > 0).ToList();
            return codes.Count > 0 && !codes.Any(c => c.Equals("FREE", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Stores a meta value that belongs to no particular user.</summary>
        public static void SetMeta(string key, string value)
        {
            StoreHelperAdapter.SetUserMeta(CommonMetaUser, key, value);
        }

        private bool TryGetUserNo(out long userNo) => long.TryParse(UserId, out userNo);

        /// <summary>Loads the logged-in user's saved settings; values never saved keep their defaults.</summary>
        public void LoadVOIPSetting(VoipSettingType type)
        {
            if (!TryGetUserNo(out long userNo))
                return;
            string Get(string key) => StoreHelperAdapter.GetUserMeta(userNo, key);
            var setting = BackgroundSetting;
            if (Enum.TryParse(Get(DatabaseParam.VOIPBackgroundKey), out BackgroundVirtualStyle background))
            {
                setting.BackgroundType = background;
                setting.BackgroundImagePath = Get(DatabaseParam.VOIPBackgroundPath);
            }
            if (Enum.TryParse(Get(DatabaseParam.VOIPFilterKey), out FilterStyle filter))
            {
                setting.FilterType = filter;
                setting.FilterPath = Get(DatabaseParam.VOIPFilterPath);
            }
            if (bool.TryParse(Get(DatabaseParam.VOIPMirrorChecked), out bool mirror))
                setting.IsMirror = mirror;
            if (bool.TryParse(Get(DatabaseParam.VOIPNvidiaChecked), out bool nvidia))
                setting.IsNvidia = nvidia;
            setting.SeletedType = setting.FilterType != FilterStyle.FL_Default ? BackgroundSettingConfig.Type.ScreenFilter
                : setting.BackgroundType != BackgroundVirtualStyle.BK_Default ? BackgroundSettingConfig.Type.BackgroundEffect
                : BackgroundSettingConfig.Type.None;
        }

        /// <summary>Saves the logged-in user's settings.</summary>
        public void SaveVOIPSetting()
        {
            if (!TryGetUserNo(out long userNo))
                return;
            var setting = BackgroundSetting;
            StoreHelperAdapter.SetUserMeta(userNo, DatabaseParam.VOIPBackgroundKey, setting.BackgroundType.ToString());
            StoreHelperAdapter.SetUserMeta(userNo, DatabaseParam.VOIPBackgroundPath, setting.BackgroundImagePath ?? "");
            StoreHelperAdapter.SetUserMeta(userNo, DatabaseParam.VOIPFilterKey, setting.FilterType.ToString());
            StoreHelperAdapter.SetUserMeta(userNo, DatabaseParam.VOIPFilterPath, setting.FilterPath ?? "");
            StoreHelperAdapter.SetUserMeta(userNo, DatabaseParam.VOIPMirrorChecked, setting.IsMirror.ToString());
            StoreHelperAdapter.SetUserMeta(userNo, DatabaseParam.VOIPNvidiaChecked, setting.IsNvidia.ToString());
        }
    }
}
