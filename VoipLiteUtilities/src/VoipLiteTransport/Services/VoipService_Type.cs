/*
 * Declares plain value types that hold message, conference, call, device, notification, user, app
 * and host fields, with no behaviour beyond their constructors. Every struct except
 * VoipReactionCommand has a parameterless constructor that sets strings to empty text, ids and
 * counters to -1 or 0, and most flags to false. So new T() gives those values, while default(T),
 * array slots and unassigned struct fields still hold null strings and zeros. Assigning any of
 * these structs copies its fields, but list members stay shared between the copies.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Text.Json;
using System;

namespace VoipLiteTransport.Services
{
    /// <summary>
    /// new VoipMessage() sets MsgId to -1, while default(VoipMessage) leaves it at 0 and its
    /// strings null, so a check for -1 only catches instances built with new.
    /// </summary>
    public struct VoipMessage
    {
        public VoipMessage()
        {
            MsgId = -1;
            Data = "";
            Timestamp = "";
            Action = "";
        }
        public int MsgId { get; set; }
        public string Data { get; set; }
        public string Timestamp { get; set; }
        public string Action { get; set; }
    }
    // Json Struct 정의
    public struct MemberCountInfo
    {
        /// <summary>
        /// These ids are long here, but ChannelId is a string in the conference and call types and
        /// an int in VoipNotification, so moving a channel id between them needs an explicit
        /// conversion.
        /// </summary>
        public MemberCountInfo()
        {
            UserNo = -1;
            ChannelId = -1;
            MemberCount = -1;
        }
        public long UserNo { get; set; }
        public long ChannelId { get; set; }
        public long MemberCount { get; set; }
    }

    /// <summary>
    /// All three flags start false, so only explicitly set options take effect.
    /// </summary>
    public struct ConferenceInfo
    {
        public ConferenceInfo()
        {
            MeetingUrl = "";
            ChannelId = "";
            IsVideo = false;
            InitialMicClose = false;
            IsChatRoomVisible = false;
        }
        public string MeetingUrl { get; set; }
        public string ChannelId { get; set; }
        public bool IsVideo { get; set; }
        public bool InitialMicClose { get; set; }
        public bool IsChatRoomVisible { get; set; }
    }

    /// <summary>
    /// IsSuccess starts false, so a result that is never filled in reads as a failure.
    /// </summary>
    public struct JoinConferenceResult
    {
        public JoinConferenceResult()
        {
            ChannelId = "";
            IsSuccess = false;
        }
        public string ChannelId { get; set; }
        public bool IsSuccess { get; set; }
    }
    /// <summary>
    /// IsKick starts false, so an unfilled result reads as not kicked.
    /// </summary>
    public struct KickConferenceResult
    {
        public KickConferenceResult()
        {
            ChannelId = "";
            FullUrl = "";
            IsKick = false;
        }
        public string ChannelId { get; set; }
        public string FullUrl { get; set; }
        public bool IsKick { get; set; }
    }

    public struct ConferenceExternalInterface
    {
        public ConferenceExternalInterface()
        {
            Protocol = "";
            GwIp = "";
            MeetingId = "";
            MeetingPw = "";
        }
        public string Protocol { get; set; }
        public string GwIp { get; set; }
        public string MeetingId { get; set; }
        public string MeetingPw { get; set; }
    }

    /// <summary>
    /// IsReceived and IsVideo both start false, and CcParam is carried as an opaque string that
    /// nothing here parses.
    /// </summary>
    public struct SingleCallInfo
    {
        public SingleCallInfo()
        {
            ChannelId = "";
            PeerId = "";
            IsReceived = false;
            IsVideo = false;
            CcParam = "";
        }
        public string ChannelId { get; set; }
        public string PeerId { get; set; }
        public bool IsReceived { get; set; }
        public bool IsVideo { get; set; }
        public string CcParam { get; set; }
    }

    public struct DeviceInfo
    {
        public DeviceInfo()
        {
            DeviceType = "";
            DeviceId = "";
        }
        public string DeviceType { get; set; }
        public string DeviceId { get; set; }
    }
    public struct VoipLiteInfo
    {
        public VoipLiteInfo()
        {
            Version = "";
        }
        public string Version { get; set; }
    }
    public struct ProfileInfo
    {
        public ProfileInfo()
        {
            ContactId = "";
            DomainId = "";
            Frame = -1;
            Type = "";
        }
        public string ContactId { get; set; }
        public string DomainId { get; set; }
        public long Frame { get; set; }
        public string Type { get; set; }
    }
    /// <summary>
    /// Copying this struct copies the VideoDevices reference, so both copies share one list.
    /// Because CameraChangedType and VoipAlert are struct properties, writing something like
    /// n.VoipAlert.Message = "x" does not compile; build a new VoipAlert and assign the whole value
    /// instead.
    /// </summary>
    public struct VoipNotification
    {
        public VoipNotification()
        {
            Name = "";
            ChannelId = -1;
            IsInput = false;
            // An instance built with new gets an empty list that callers can Add to directly,
            // while default(VoipNotification) leaves VideoDevices null.
            VideoDevices = new List<VideoDevice>();
            CameraChangedType = new CameraChangedType();
            VoipAlert = new VoipAlert();
        }
        public string Name { get; set; }
        public int ChannelId { get; set; }
        public bool IsInput { get; set; }
        public List<VideoDevice> VideoDevices { get; set; }
        public CameraChangedType CameraChangedType { get; set; }
        public VoipAlert VoipAlert { get; set; }
    }

    /// <summary>
    /// VolumeValue starts at 0, which is also a valid volume, so it cannot mark an unset value.
    /// </summary>
    public struct OneAppNotification
    {
        public OneAppNotification()
        {
            Name = "";
            IsInput = false;
            VolumeValue = 0;
        }
        public string Name { get; set; }
        public bool IsInput { get; set; }
        public float VolumeValue { get; set; }
    }

    public struct VideoDevice
    {
        public VideoDevice() {
            UniqueID = "";
            Name = "";
        }
        public string UniqueID { get; set; }
        public string Name { get; set; }
    }
    public struct CameraChangedType
    {
        public CameraChangedType() { PlugIn = ""; PlugOut = ""; Changed = ""; }

        public string PlugIn { get; set; }
        public string PlugOut { get; set; }
        public string Changed { get; set; }
    }

    public struct VoipAlert
    {
        /// <summary>
        /// ShowAlertIcon is the only flag in these types that the constructor sets to true. For
        /// example, new VoipAlert() gives ShowAlertIcon true and DismissTime 0.0f, but
        /// default(VoipAlert) gives ShowAlertIcon false.
        /// </summary>
        public VoipAlert() { Message = ""; AutoDismiss = false; DismissTime = 0.0f; ShowAlertIcon = true; }
        public string Message { get; set; }
        public bool AutoDismiss { get; set; }
        public float DismissTime { get; set; }
        public bool ShowAlertIcon { get; set; }
    }

    public struct ShowChatRoomInfo
    {
        public ShowChatRoomInfo()
        {
            ChannelId = "";
            Frame = -1;
        }
        public string ChannelId { get; set; }
        public long Frame { get; set; }
    }
    /// <summary>
    /// All three codes start at -1. Nothing here defines what the numeric values mean, so they are
    /// passed through as plain ints.
    /// </summary>
    public struct MeetingState
    {
        public MeetingState()
        {
            ChannelId = "";
            StateType = -1;
            ActionType = -1;
            MediaType = -1;
        }
        public string ChannelId { get; set; }
        public int StateType { get; set; }
        public int ActionType { get; set; }
        public int MediaType { get; set; }
    }

    /// <summary>
    /// The property names are lowercase, so with default System.Text.Json options they serialize as
    /// "code" and "userIds". A renaming naming policy in the options would change them.
    /// </summary>
    public struct VoipCommand
    {
        public VoipCommand()
        {
            code = "";
            userIds = new List<string>();
        }
        public string code { get; set; }
        public List<string> userIds { get; set; }
    }
    /// <summary>
    /// There is no constructor here, so new VoipReactionCommand() leaves every string and
    /// TargetUserIds null and IsOn false. The JsonPropertyName attributes pin the JSON names
    /// whatever naming policy the options use.
    /// </summary>
    public struct VoipReactionCommand
    {
        // C++에서의 필드 매핑
        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("userId")]
        public string UserId { get; set; }

        /// <summary>
        /// When the JSON omits this property, System.Text.Json leaves it null rather than an empty
        /// list, so readers must check for null before iterating.
        /// </summary>
        [JsonPropertyName("targetUserIds")]
        public List<string> TargetUserIds { get; set; }

        [JsonPropertyName("reactionType")]
        public string ReactionType { get; set; }

        [JsonPropertyName("packageId")]
        public string PackageId { get; set; }

        [JsonPropertyName("packageVersion")]
        public string PackageVersion { get; set; }

        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("isOn")]
        public bool IsOn { get; set; }

    }

    public struct LanguageInfo
    {
        public LanguageInfo()
        {
            Language = "";
        }
        public string Language { get; set; } // 설정한 언어 ex) ko , en, jp, zh_CN, vi
    }
    /// <summary>
    /// UnReadMsg is a string, not a count, so any arithmetic needs parsing first.
    /// </summary>
    public struct UpdateUnReadMsg
    {
        public UpdateUnReadMsg()
        {
            UnReadMsg = "";
        }
        public string UnReadMsg { get; set; }

    }
    /// <summary>
    /// Both values start at 0 rather than -1, so a new instance cannot be told apart from one that
    /// really carries reason 0.
    /// </summary>
    public struct SingleCallDisconnectedReason
    {
        public SingleCallDisconnectedReason()
        {
            Reason = 0;
            Frame = 0;
        }
        public int Reason { get; set; }
        public long Frame { get; set; }
    }
    /// <summary>
    /// DomainId is an int here but a string in ProfileInfo, and UserNo is a string here but a long
    /// in MemberCountInfo.
    /// </summary>
    public struct UserInfo
    {
        public UserInfo()
        {
            IsGuestLogin = false;
            UserNo = "";
            DomainId = 0;
            TentId = "";
            Email = "";
            Cookies = "";
            TimeZoneIdentifier = "";
        }
        public bool IsGuestLogin { get; set; } //"guest login > 게스트일경우")
        public string UserNo { get; set; } //"my user number")
        public int DomainId { get; set; } //"my domain ID")
        public string TentId { get; set; } //"Tent ID for the domain")
        public string Email { get; set; } //"Email return nil if not available")
        public string Cookies { get; set; }
        public string TimeZoneIdentifier { get; set; } // 사용자의 Timezone id 정보 (ex. Asia/Seoul)")
    }
    /// <summary>
    /// IPAddress and Netmask are uints starting at 0, kept alongside the string fields
    /// NetworkSegment and SingleIP. Nothing here fixes their byte order or keeps the numeric and
    /// string forms in step.
    /// </summary>
    public struct DomainAc
    {
        public DomainAc()
        {
            NetworkSegment = "";
            IPAddress = 0;
            Netmask = 0;
            SingleIP = "";
        }
        public string NetworkSegment { get; set; }
        public uint IPAddress { get; set; }
        public uint Netmask { get; set; }
        public string SingleIP { get; set; }
    }
    /// <summary>
    /// Every string starts empty, ProcessId starts at 0 and IsJupiterLog starts false.
    /// </summary>
    public struct AppInfo
    {
        public AppInfo()
        {
            Target = "";
            UserAgent = "";
            AppVersion = "";
            DeviceLanguage = "";
            AcceptLanguage = "";
            SmartTranslate = "";
            ProcessId = 0;
            BuildVersion = "";
            IsJupiterLog = false;
            ProxyServer = "";
        }
        public string Target { get; set; }
        public string UserAgent { get; set; }
        public string AppVersion { get; set; }
        public string DeviceLanguage { get; set; }
        public string AcceptLanguage { get; set; }
        public string SmartTranslate { get; set; }
        /// <summary>
        /// ProcessId is UInt64, so it can hold any 64-bit id without a sign, and 0 stands as the
        /// unset value.
        /// </summary>
        public UInt64 ProcessId { get; set; }
        public string BuildVersion { get; set; } // git hash 정보
        public bool IsJupiterLog { get; set; }
        public string ProxyServer { get; set; } //proxy 서버 설정 값
    }
    public struct Hosts
    {
        /// <summary>
        /// ServerType and ApiVersion start empty and DeveloperEnabled starts false, so a new Hosts
        /// carries no server selection until its fields are set.
        /// </summary>
        public Hosts()
        {
            ServerType = "";
            DeveloperEnabled = false; //"실제 메시지 업로드하는 주소를 변경시킬 때 사용합니다. 기본적인 변경으로는 처리되지 않아 DEVELOPER_ENABLE 컴파일 옵션이 적용된 빌드의 msgServerUrl 파일에 입력된 값으로 교체됩니다")
            ApiVersion = "";
        }
        public string ServerType { get; set; }
        public bool DeveloperEnabled { get; set; }
        public string ApiVersion { get; set; }
    }
}
