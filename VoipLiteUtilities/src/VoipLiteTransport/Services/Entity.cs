using System.Collections.Generic;

namespace VoipLiteTransport.Services
{
    /// <summary>
    /// Theme Color
    /// </summary>
    public struct Theme
    {
        /// <summary>
        /// Initializes the theme colors to empty values
        /// </summary>
        public Theme()
        {
            // Strings start empty rather than null, so readers of an unset theme never need a null
            // check.
            PrimaryColor = "";
            PrimarySubColor = "";
            SsTitleBarColor = "";
        }

        /// <summary>
        /// Primary Color
        /// </summary>
        public string PrimaryColor { get; set; }

        /// <summary>
        /// Primary Sub Color
        /// </summary>
        public string PrimarySubColor { get; set; }

        /// <summary>
        /// SS Title Bar Color
        /// </summary>
        public string SsTitleBarColor { get; set; }
    }

    /// <summary>
    /// Admin message policy
    /// </summary>
    public struct MessagePolicy
    {
        /// <summary>
        /// Initializes the policy with no limits
        /// </summary>
        public MessagePolicy()
        {
            // All zero and false means no quality limit and no bandwidth cap until the admin
            // config sets them.
            VoipQualilyLimit = false;
            VoipUpBandWidth = 0;
            VoipDownBandWidth = 0;
        }

        /// <summary>
        /// This domain limits quality at announcement.
        /// </summary>
        public bool VoipQualilyLimit { get; set; }

        /// <summary>
        /// Upload bandwidth
        /// </summary>
        public int VoipUpBandWidth { get; set; }

        /// <summary>
        /// Download bandwidth
        /// </summary>
        public int VoipDownBandWidth { get; set; }
    }

    /// <summary>
    /// Admin common service setting
    /// </summary>
    public struct ServiceAuthOn
    {
        /// <summary>
        /// Initializes the service setting as disabled
        /// </summary>
        public ServiceAuthOn()
        {
            // Conference Note stays off unless the admin config turns it on.
            CNote = false;
        }

        /// <summary>
        /// Whether the Conference Note service is activated in the domain.
        /// </summary>
        public bool CNote { get; set; }
    }

    /// <summary>
    /// Admin Config
    /// </summary>
    public struct AdminConfig
    {
        /// <summary>
        /// Initializes the admin config with default values
        /// </summary>
        public AdminConfig()
        {
            // Nested settings are structs, so each property holds its own copy; changing a field
            // on a read copy does not reach this config.
            Theme = new Theme();
            MessagePolicy = new MessagePolicy();
            DomainPlanCode = "";
            ServiceAuthOn = new ServiceAuthOn();
        }

        /// <summary>
        /// Theme Color
        /// </summary>
        public Theme Theme { get; set; }

        /// <summary>
        /// Admin message policy
        /// </summary>
        public MessagePolicy MessagePolicy { get; set; }

        /// <summary>
        /// Plan code assigned to this domain
        /// </summary>
        public string DomainPlanCode { get; set; }

        /// <summary>
        /// Admin common service setting
        /// </summary>
        public ServiceAuthOn ServiceAuthOn { get; set; }
    }

    /// <summary>
    /// User Preference
    /// </summary>
    public struct Preferences
    {
        /// <summary>
        /// Initializes the preferences with empty values
        /// </summary>
        public Preferences()
        {
            // Empty device IDs mean no default device has been chosen.
            DefaultSpeakerDeviceID = "";
            DefaultMicrophoneDeviceID = "";
            DefaultCameraDeviceID = "";
            TitleContainHostEnabled = false;
            SavePath = "";
        }

        /// <summary>
        /// Default SpeakerDeviceId
        /// </summary>
        public string DefaultSpeakerDeviceID { get; set; }

        /// <summary>
        /// Default MicrophoneDeviceId
        /// </summary>
        public string DefaultMicrophoneDeviceID { get; set; }

        /// <summary>
        /// Default CameraDeviceId
        /// </summary>
        public string DefaultCameraDeviceID { get; set; }

        /// <summary>
        /// Screen sharing name setting
        /// </summary>
        public bool TitleContainHostEnabled { get; set; }

        /// <summary>
        /// File save folder path
        /// </summary>
        public string SavePath { get; set; }
    }

    /// <summary>
    /// Developer
    /// </summary>
    public struct Developer
    {
        /// <summary>
        /// Initializes the developer settings as disabled
        /// </summary>
        public Developer()
        {
            // Every developer switch starts off and quality starts at zero, so a release build
            // acts normally unless these are set.
            ForceTo4Squared = false;
            ForceSSToReal = false;
            ForceToSubGroup = false;
            ElsaQAMode = false;
            DevelopPKScreenShareReceiverEnabled = false;
            DevelopPKScreenShareEnabled = false;
            ScreenShareQuality = 0;
            CanShowMonitor = false;
        }

        /// <summary>
        /// Force 1:N call media path to 4-squared
        /// </summary>
        public bool ForceTo4Squared { get; set; }

        /// <summary>
        /// Force unstable SS to real SS.
        /// </summary>
        public bool ForceSSToReal { get; set; }

        /// <summary>
        /// Use sub group call screen.
        /// </summary>
        public bool ForceToSubGroup { get; set; }

        /// <summary>
        /// ELSA mode check.
        /// </summary>
        public bool ElsaQAMode { get; set; }

        /// <summary>
        /// PK Receiver
        /// </summary>
        public bool DevelopPKScreenShareReceiverEnabled { get; set; }

        /// <summary>
        /// PK Share
        /// </summary>
        public bool DevelopPKScreenShareEnabled { get; set; }

        /// <summary>
        /// Screen sharing quality
        /// </summary>
        public int ScreenShareQuality { get; set; }

        /// <summary>
        /// Whether show Monitoring tap on preferences.
        /// </summary>
        public bool CanShowMonitor { get; set; }
    }

    /// <summary>
    /// The Configuration Data
    /// </summary>
    public struct ConfigurationData
    {
        /// <summary>
        /// Initializes the configuration data with default values
        /// </summary>
        public ConfigurationData()
        {
            // Every nested struct and list is created here so a fresh config has no null lists for
            // callers to iterate.
            UserInfo = new UserInfo();
            AppInfo = new AppInfo();
            Hosts = new Hosts();
            Theme = new Theme();
            AdminConfig = new AdminConfig();
            Preferences = new Preferences();
            Developer = new Developer();
            Translators = new List<Translator>();
            LabSettings = new List<LabSetting>();
            // IPRestricted uses default, so IsAccessRestricted stays null, which reads as "not
            // reported" rather than false.
            IPRestricted = default(IPRestricted);
            TicketId = "";
            // ProxyInfo uses default, so its strings are null, not empty, and ProxyType is HTTP.
            ProxyInfo = default(ProxyInfo);
        }

        /// <summary>
        /// The User Info
        /// </summary>
        public UserInfo UserInfo { get; set; }

        /// <summary>
        /// The App Info
        /// </summary>
        public AppInfo AppInfo { get; set; }

        /// <summary>
        /// The Hosts
        /// </summary>
        public Hosts Hosts { get; set; }

        /// <summary>
        /// Theme Color
        /// </summary>
        public Theme Theme { get; set; }

        /// <summary>
        /// Admin Setting
        /// </summary>
        public AdminConfig AdminConfig { get; set; }

        /// <summary>
        /// User Preference
        /// </summary>
        public Preferences Preferences { get; set; }

        /// <summary>
        /// Developer Setting
        /// </summary>
        public Developer Developer { get; set; }

        /// <summary>
        /// The Translators
        /// </summary>
        public List<Translator> Translators { get; set; }

        /// <summary>
        /// The LabSettings
        /// </summary>
        public List<LabSetting> LabSettings { get; set; }

        /// <summary>
        /// The access restricted by IP config
        /// </summary>
        public IPRestricted IPRestricted { get; set; }

        /// <summary>
        /// The Proxy Info
        /// </summary>
        public ProxyInfo ProxyInfo { get; set; }

        /// <summary>
        ///  Current Streaming 의 versionId
        /// </summary>
        public string TicketId { get; set; }
    }

    /// <summary>
    /// The message Data (channelId, url)
    /// </summary>
    public struct GroupCallMessageData
    {
        /// <summary>
        /// Initializes the message data with empty values
        /// </summary>
        public GroupCallMessageData()
        {
            // Zero means no channel has been set.
            ChannelId = 0L;
            ExtraJson = "";
        }

        /// <summary>
        /// The Group Call ChannelId
        /// </summary>
        public long ChannelId { get; set; }

        /// <summary>
        /// The Extra Json
        /// </summary>
        public string ExtraJson { get; set; }
    }

    /// <summary>
    /// The Caption Translator
    /// </summary>
    public struct Translator
    {
        /// <summary>
        /// Initializes the translator with an empty source and target list
        /// </summary>
        public Translator()
        {
            // Targets starts as an empty list so a translator with no targets can still be
            // enumerated.
            Source = new SourceInfo();
            Targets = new List<TargetInfo>();
        }

        /// <summary>
        /// The Source Info
        /// </summary>
        public SourceInfo Source { get; set; }

        /// <summary>
        /// The Target Info list
        /// </summary>
        public List<TargetInfo> Targets { get; set; }
    }

    /// <summary>
    /// The Source Info
    /// </summary>
    public struct SourceInfo
    {
        /// <summary>
        /// Initializes the source info with empty values
        /// </summary>
        public SourceInfo()
        {
            Name = "";
            Language = "";
        }

        /// <summary>
        /// The Source Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The Source Language
        /// </summary>
        public string Language { get; set; }
    }

    /// <summary>
    /// The Target Info
    /// </summary>
    public struct TargetInfo
    {
        /// <summary>
        /// Initializes the target info with empty values
        /// </summary>
        public TargetInfo()
        {
            TargetRawValue = "";
            SourceLanguage = "";
            DisplayName = "";
        }

        /// <summary>
        /// The Target Language
        /// </summary>
        public string TargetRawValue { get; set; }

        /// <summary>
        /// The Source Language
        /// </summary>
        public string SourceLanguage { get; set; }

        /// <summary>
        /// The Target TranslatedLanguage
        /// </summary>
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// The Setting of Beta Features
    /// </summary>
    public struct LabSetting
    {
        /// <summary>
        /// Initializes the beta feature setting with empty values
        /// </summary>
        public LabSetting()
        {
            // A beta feature counts as disabled until a setting enables it.
            Feature = "";
            IsEnable = false;
            ExtraInfo = "";
        }

        /// <summary>
        /// The Beta Feature's Name
        /// </summary>
        public string Feature { get; set; }

        /// <summary>
        /// The Beta Feature Enable
        /// </summary>
        public bool IsEnable { get; set; }

        /// <summary>
        /// 각 기능별 추가로 줄 수 있는 정보
        /// </summary>
        public string ExtraInfo { get; set; }
    }

    /// <summary>
    /// The IP restricted policy
    /// </summary>
    public struct IPRestricted
    {
        /// <summary>
        /// this user is restricted or not by IP config
        /// </summary>
        public bool? IsAccessRestricted { get; set; }
    }

    /// <summary>
    /// The Setting of Proxy Info
    /// </summary>
    public struct ProxyInfo
    {
        /// <summary>
        /// The proxy server
        /// </summary>
        public string ProxyServer { get; set; }

        /// <summary>
        /// The proxy type
        /// </summary>
        public ProxyTypeEnum ProxyType { get; set; }

        /// <summary>
        /// The user name
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// The user password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Proxy Type
        /// </summary>
        public enum ProxyTypeEnum
        {
            /// <summary>
            /// HTTP
            /// </summary>
            HTTP = 0,
            /// <summary>
            /// Values run on implicitly: HTTP_1_0 is 1 and HTTPS is 2; 3 is skipped; SOCKS5 follows
            /// SOCKS4 as 5. The numbers are part of the stored form, so inserting a member between
            /// these shifts them.
            /// </summary>
            HTTP_1_0,
            HTTPS,
            SOCKS4 = 4,
            SOCKS5,
        }
    }
}
