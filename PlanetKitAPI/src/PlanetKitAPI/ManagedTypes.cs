/*
 * Plain data holders that carry values between the app and the call and conference wrappers:
 * camera and screen descriptions, user and peer identities, event parameter objects, statistics,
 * and the start parameters of a call or a conference. Many types keep their values in readonly
 * fields set once by a constructor and read through Get methods. Others, such as VideoStatus, the
 * statistics classes and DeviceChangeData, are open fields that the producer fills in.
 * Statistics.Fill copies one SDK session snapshot into its nested objects. The two parameter
 * classes answer who is the local user and who is the peer from the ids given to their
 * constructors.
 */
using System.Collections.Generic;

namespace PlanetKitAPI
{
    /// <summary>One video frame handed to the app: RGBA pixels in unmanaged memory.</summary>
    public class SVideoFrame
    {
        /// <summary>
        /// Points into unmanaged memory. The class has no finalizer or Dispose, so it never frees
        /// this buffer itself.
        /// </summary>
        public IntPtr pbuffer;
        public uint unWidth;
        public uint unHeight;
        public uint unDataLength;
        public EVideoRotation eRotation;
        public string userId;
    }

    /// <summary>
    /// Describes one camera by a uid and a name that are fixed at construction. It also holds two
    /// settings the app may change later: rotation, which starts at the default (zero) value of
    /// EVideoRotation, and the preferred capture resolution, which starts at VGA 16:9.
    /// </summary>
    public class CameraInfo
    {
        private readonly string m_deviceUid;
        private readonly string m_deviceName;
        private EVideoRotation m_rotation;
        private ECameraResolution m_preferredResolution = ECameraResolution.PLNK_CAMERA_RESOLUTION_VGA_16_9;

        public CameraInfo(string deviceUid, string deviceName)
        {
            m_deviceUid = deviceUid;
            m_deviceName = deviceName;
        }

        public string GetDeviceUid() => m_deviceUid;
        public string GetDeviceName() => m_deviceName;
        public void SetRotation(EVideoRotation rotation) => m_rotation = rotation;
        public EVideoRotation GetRotation() => m_rotation;
        public void SetPreferredResolution(ECameraResolution resolution) => m_preferredResolution = resolution;
        public ECameraResolution GetPreferredResolution() => m_preferredResolution;
    }

    /// <summary>A screen or a window that can be shared; the id is the monitor or window handle.</summary>
    public class ScreenShareInfo
    {
        private readonly nint m_id;
        private readonly string m_name;

        public ScreenShareInfo(nint id, string name)
        {
            m_id = id;
            m_name = name;
        }

        public nint GetID() => m_id;
        public string GetName() => m_name;
    }

    /// <summary>
    /// An identity is an id paired with a service id. Instances come only from Create, since the
    /// constructor is private, and neither part can change afterwards.
    /// </summary>
    public class UserId
    {
        private readonly string m_id;
        private readonly string m_serviceId;

        private UserId(string id, string serviceId)
        {
            m_id = id;
            m_serviceId = serviceId;
        }

        public static UserId Create(string id, string serviceId) => new UserId(id, serviceId);
        public string GetID() => m_id;
        public string GetServiceID() => m_serviceId;
    }

    /// <summary>
    /// Starts as disabled with an unknown resolution, so a peer whose video was never reported
    /// reads as having no video.
    /// </summary>
    public class VideoStatus
    {
        public EVideoState eVideoState = EVideoState.PLNK_VIDEO_STATE_DISABLED;
        public EVideoResolution eResolution = EVideoResolution.PLNK_VIDEO_RESOLUTION_UNKNOWN;
    }

    /// <summary>
    /// The wrapped VideoStatus is created together with the wrapper, so a new instance never holds
    /// a null videoStatus.
    /// </summary>
    public class VideoStatusResult
    {
        public VideoStatus videoStatus = new VideoStatus();
    }

    /// <summary>
    /// The values are fixed at construction. Only videoStatusResult is a public field, and its
    /// status may be changed afterwards.
    /// </summary>
    public class Peer
    {
        private readonly UserId m_userId;
        private readonly string m_displayName;
        private readonly EMediaType m_mediaType;
        private readonly EUserEquipmentType m_equipmentType;
        private readonly string m_sipLocalIP;
        private readonly bool m_isAudioMuted;
        private readonly uint m_customUserType;
        private readonly string m_planetKitUserType;

        public VideoStatusResult videoStatusResult = new VideoStatusResult();

        /// <summary>
        /// Fills in the defaults: empty display name, audio only, Windows equipment, empty SIP
        /// address, not muted, custom type 0 and an empty user type.
        /// </summary>
        public Peer(UserId userId)
            : this(userId, "", EMediaType.PLNK_MEDIA_TYPE_AUDIO, EUserEquipmentType.PLNK_UE_TYPE_WINDOWS, "", false, 0, "")
        {
        }

        public Peer(UserId userId, string displayName, EMediaType mediaType, EUserEquipmentType equipmentType,
            string sipLocalIP, bool isAudioMuted, uint customUserType, string planetKitUserType)
        {
            m_userId = userId;
            m_displayName = displayName;
            m_mediaType = mediaType;
            m_equipmentType = equipmentType;
            m_sipLocalIP = sipLocalIP;
            m_isAudioMuted = isAudioMuted;
            m_customUserType = customUserType;
            m_planetKitUserType = planetKitUserType;
        }

        public UserId GetUserID() => m_userId;
        public string GetDisplayName() => m_displayName;
        public EMediaType GetMediaType() => m_mediaType;
        public EUserEquipmentType GetUserEquipmentType() => m_equipmentType;
        public string GetSipLocalIP() => m_sipLocalIP;
        public bool IsAudioMuted() => m_isAudioMuted;
        public uint CustomUserType() => m_customUserType;
        public string PlanetKitUserType() => m_planetKitUserType;
    }

    /// <summary>
    /// Pairs a peer with one video status. Both references are stored as given and are not checked
    /// for null.
    /// </summary>
    public class PeerVideoStatus
    {
        private readonly Peer m_peer;
        private readonly VideoStatus m_videoStatus;

        public PeerVideoStatus(Peer peer, VideoStatus videoStatus)
        {
            m_peer = peer;
            m_videoStatus = videoStatus;
        }

        public Peer GetPeer() => m_peer;
        public VideoStatus GetVideoStatus() => m_videoStatus;
    }

    public class Subgroup
    {
        private readonly string m_name;

        public Subgroup(string name)
        {
            m_name = name;
        }

        public string GetSubgroupName() => m_name;
    }

    /// <summary>
    /// Event record for a device change. Every field keeps its default until the producer sets it,
    /// so a record may carry the camera field, the audio device field, or neither.
    /// </summary>
    public class DeviceChangeData
    {
        public enum Event
        {
            DeviceAdded,
            DeviceRemoved,
            DeviceSwitched,
        }

        public Event m_changeEvent;
        public MMDevice m_deviceType;
        public CameraInfo m_camInfo;
        public bool m_isUsingRemove;
    }

    /// <summary>
    /// Carries no data. The event itself is the whole message, and the same holds for
    /// CallVerifiedParam.
    /// </summary>
    public class CallConnectedParam
    {
    }

    public class CallVerifiedParam
    {
    }

    /// <summary>
    /// The call wrapper builds this from the SDK's integer reason, casting it to EDisconnectReason.
    /// </summary>
    public class CallDisconnectedParam
    {
        private readonly EDisconnectReason m_reason;

        public CallDisconnectedParam(EDisconnectReason reason)
        {
            m_reason = reason;
        }

        public EDisconnectReason GetReason() => m_reason;
    }

    public class ConferenceDisconnectedParam
    {
        private readonly EDisconnectReason m_reason;

        public ConferenceDisconnectedParam(EDisconnectReason reason)
        {
            m_reason = reason;
        }

        public EDisconnectReason GetReason() => m_reason;
    }

    /// <summary>
    /// The conference wrapper's peer update handler builds this with fresh lists of added and
    /// removed peers and a subgroup whose name is empty.
    /// </summary>
    public class ConferencePeerUpdateParam
    {
        private readonly List<Peer> m_added;
        private readonly List<Peer> m_removed;
        private readonly Subgroup m_subgroup;

        public ConferencePeerUpdateParam(List<Peer> added, List<Peer> removed, Subgroup subgroup)
        {
            m_added = added;
            m_removed = removed;
            m_subgroup = subgroup;
        }

        public List<Peer> GetAddedPeer() => m_added;
        public List<Peer> GetRemovedPeer() => m_removed;
        public Subgroup GetSubgroup() => m_subgroup;
    }

    public class ConferenceVideoUpdateParam
    {
        private readonly List<PeerVideoStatus> m_peerVideoStatus;

        public ConferenceVideoUpdateParam(List<PeerVideoStatus> peerVideoStatus)
        {
            m_peerVideoStatus = peerVideoStatus;
        }

        public List<PeerVideoStatus> GetPeerVideoStatus() => m_peerVideoStatus;
    }

    public class ShortDataParam
    {
        private readonly UserId m_peerId;
        private readonly string m_type;
        private readonly string m_data;

        public ShortDataParam(UserId peerId, string type, string data)
        {
            m_peerId = peerId;
            m_type = type;
            m_data = data;
        }

        public UserId GetPeerID() => m_peerId;
        /// <summary>
        /// The new modifier hides object.GetType. Through a ShortDataParam reference this returns
        /// the type string, but through an object reference the call still returns the runtime
        /// System.Type.
        /// </summary>
        public new string GetType() => m_type;
        public string GetData() => m_data;
    }

    public class SAudioDeviceInfo
    {
        public string wszID;
        public string wszName;
    }

    public class VOIPDeviceOption
    {
        public bool isVideoVOIP;
        public bool isUseVideoDevice;
        public bool isVideoDeviceOn;
        public bool isUseAudioInputDevice;
        public bool isAudioInputDeviceOn;
        public bool isUseAudioOutputDevice;
        public bool isAudioOutputDeviceOn;
    }

    /// <summary>
    /// NONE is declared first, so it is the zero value and the default of a fresh field of this
    /// type.
    /// </summary>
    public enum ESubgroupSubscribeFailReason
    {
        PLNK_SUBGRP_SUBSCRIBE_FAIL_REASON_NONE,
        PLNK_SUBGRP_SUBSCRIBE_FAIL_REASON_INVALID_SUBGROUP_NAME,
        PLNK_SUBGRP_SUBSCRIBE_FAIL_REASON_ALREADY_SUBSCRIBED,
        PLNK_SUBGRP_SUBSCRIBE_FAIL_REASON_NOT_CONNECTED,
    }

    public enum ESubgroupUnsubscribeFailReason
    {
        PLNK_SUBGRP_UNSUBSCRIBE_FAIL_REASON_NONE,
        PLNK_SUBGRP_UNSUBSCRIBE_FAIL_REASON_INVALID_SUBGROUP_NAME,
        PLNK_SUBGRP_UNSUBSCRIBE_FAIL_REASON_NOT_SUBSCRIBED,
        PLNK_SUBGRP_UNSUBSCRIBE_FAIL_REASON_NOT_CONNECTED,
    }
}

namespace PlanetKitAPI
{
    /// <summary>
    /// Fill copies the same session-wide values into every instance of this it builds.
    /// </summary>
    public class StatisticsNetwork
    {
        public uint BPS;
        public uint LatencyMS;
        public uint JitterMS;
        public float LossRate;
    }

    /// <summary>
    /// Fill never sets these fields, so every Video block it builds keeps FPS, Width and Height at
    /// 0.
    /// </summary>
    public class StatisticsVideo
    {
        public uint FPS;
        public uint Width;
        public uint Height;
    }

    public class StatisticsAudioSend
    {
        public StatisticsNetwork Network = new StatisticsNetwork();
    }

    public class StatisticsAudioRecv
    {
        public StatisticsNetwork Network = new StatisticsNetwork();
    }

    public class StatisticsVideoSend
    {
        public StatisticsNetwork Network = new StatisticsNetwork();
        public StatisticsVideo Video = new StatisticsVideo();
    }

    public class StatisticsVideoRecv
    {
        public string PeerId;
        public StatisticsNetwork Network = new StatisticsNetwork();
        public StatisticsVideo Video = new StatisticsVideo();
    }

    /// <summary>
    /// HasVideoSend is whatever the caller of Fill passed in. VideoSend is filled either way. After
    /// Fill, VideoRecvCount equals the number of entries in VideosRecv.
    /// </summary>
    public class Statistics
    {
        public StatisticsAudioSend AudioSend;
        public StatisticsAudioRecv AudioRecv;
        public StatisticsVideoSend VideoSend;
        public bool HasVideoSend;
        public uint VideoRecvCount;
        public List<StatisticsVideoRecv> VideosRecv = new List<StatisticsVideoRecv>();

        /// <summary>
        /// Replaces every part of this object from one session snapshot, so nothing from an earlier
        /// Fill survives.
        /// </summary>
        internal void Fill(PlanetKit.Sdk.SessionStatistics session, bool hasVideoSend)
        {
            // Builds a new object on each call. The sections therefore carry equal numbers but
            // never share one instance, and changing one section's values leaves the others
            // untouched.
            StatisticsNetwork Network() => new StatisticsNetwork
            {
                BPS = session.Bps, LatencyMS = session.LatencyMs, JitterMS = session.JitterMs, LossRate = session.LossRate
            };
            AudioSend = new StatisticsAudioSend { Network = Network() };
            AudioRecv = new StatisticsAudioRecv { Network = Network() };
            VideoSend = new StatisticsVideoSend { Network = Network() };
            HasVideoSend = hasVideoSend;
            VideoRecvCount = session.VideoReceivers;
            // A new list replaces the old one and gets one entry per video receiver, each with a
            // null PeerId and zeroed video numbers. With VideoReceivers at 3, the list holds three
            // entries with identical network values. At 0 the list is empty.
            VideosRecv = new List<StatisticsVideoRecv>();
            for (uint i = 0; i < session.VideoReceivers; i++)
                VideosRecv.Add(new StatisticsVideoRecv { Network = Network() });
        }
    }

    /// <summary>
    /// Parameters of a 1:1 call. The first user is the caller: for a dialled call that is the local
    /// user (isCaller true), for a verified incoming call it is the peer.
    /// </summary>
    public class PlanetKitAPICallInitParam : IDisposable
    {
        /// <summary>
        /// Both sides are stored as caller and callee. Which of them is the local user is decided
        /// by m_isCaller when the getters are called.
        /// </summary>
        private readonly string m_callerId;
        private readonly string m_callerServiceId;
        private readonly string m_callerCountry;
        private readonly string m_calleeId;
        private readonly string m_calleeServiceId;
        private readonly string m_calleeCountry;
        private readonly string m_accessKey;
        private readonly bool m_isCaller;

        public PlanetKitAPICallInitParam(string callerId, string callerServiceId, string callerCountry,
            string calleeId, string calleeServiceId, string calleeCountry, string accessKey, bool isCaller)
        {
            m_callerId = callerId;
            m_callerServiceId = callerServiceId;
            m_callerCountry = callerCountry;
            m_calleeId = calleeId;
            m_calleeServiceId = calleeServiceId;
            m_calleeCountry = calleeCountry;
            m_accessKey = accessKey;
            m_isCaller = isCaller;
        }

        public string AppServerData { get; private set; } = "";
        public bool IsVideoCall { get; private set; }
        public bool EnableStatistics { get; private set; }
        public bool AllowCallWithoutMic { get; private set; }
        public bool AudioDescriptionEnabled { get; private set; }
        public int AudioDescriptionIntervalMs { get; private set; }

        public bool IsCaller() => m_isCaller;
        public string GetAccessKey() => m_accessKey;
        /// <summary>
        /// Picks by role. With caller A, callee B and isCaller false, GetUserId returns B and
        /// GetPeerUserId returns A. With isCaller true the two swap, and the service id getters
        /// follow the same rule.
        /// </summary>
        public string GetUserId() => m_isCaller ? m_callerId : m_calleeId;
        public string GetUserServiceId() => m_isCaller ? m_callerServiceId : m_calleeServiceId;
        public string GetPeerUserId() => m_isCaller ? m_calleeId : m_callerId;
        public string GetPeerServiceId() => m_isCaller ? m_calleeServiceId : m_callerServiceId;

        /// <summary>
        /// A null argument becomes an empty string, so AppServerData is never null.
        /// </summary>
        public void SetAppServerData(string data) => AppServerData = data ?? "";
        public void SetIsVideoCall(bool isVideoCall) => IsVideoCall = isVideoCall;
        public void SetEnableStatistics(bool enable) => EnableStatistics = enable;
        public void SetAllowCallWithoutMic(bool allow) => AllowCallWithoutMic = allow;

        /// <summary>
        /// Both values are set together. intervalMs is stored as given, with no range check.
        /// </summary>
        public void SetAudioDescriptionInfo(bool enable, int intervalMs)
        {
            AudioDescriptionEnabled = enable;
            AudioDescriptionIntervalMs = intervalMs;
        }

        /// <summary>
        /// The object holds only managed strings and flags, so this method has nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>Parameters of joining a conference room.</summary>
    public class PlanetKitConferenceJoinParam : IDisposable
    {
        /// <summary>
        /// User, service, country, access key and user data are fixed at construction. The room ids
        /// and the video flag can change through setters afterwards.
        /// </summary>
        private readonly string m_userId;
        private readonly string m_userServiceId;
        private readonly string m_country;
        private readonly string m_accessKey;
        private readonly IntPtr m_userData;
        private string m_roomId;
        private string m_roomServiceId;
        private bool m_isVideoCall;

        public PlanetKitConferenceJoinParam(string userId, string userServiceId, string country,
            string roomId, string roomServiceId, string accessKey, IntPtr userData)
        {
            m_userId = userId;
            m_userServiceId = userServiceId;
            m_country = country;
            m_roomId = roomId;
            m_roomServiceId = roomServiceId;
            m_accessKey = accessKey;
            m_userData = userData;
        }

        public string AppServerData { get; private set; } = "";
        public string DisplayName { get; private set; } = "";
        public bool EnableStatistics { get; private set; }
        public bool AllowConferenceWithoutMic { get; private set; }
        public bool InitVideoState { get; private set; }
        public bool AudioDescriptionEnabled { get; private set; }
        public int AudioDescriptionIntervalMs { get; private set; }
        public uint MaxSendLinkBandwidth { get; private set; }
        public uint MaxReceiveLinkBandwidth { get; private set; }

        public string GetUserId() => m_userId;
        public string GetUserServiceId() => m_userServiceId;
        public string GetRoomId() => m_roomId;
        public string GetRoomServiceId() => m_roomServiceId;
        public string GetAccessKey() => m_accessKey;
        /// <summary>
        /// Reads m_isVideoCall, which starts false and changes only through SetIsVideoCall. The
        /// conference wrapper reads it to describe the local peer and to fill HasVideoSend.
        /// </summary>
        public bool IsVideoCall() => m_isVideoCall;

        public void SetRoomId(string roomId) => m_roomId = roomId;
        public void SetRoomServiceId(string roomServiceId) => m_roomServiceId = roomServiceId;
        public void SetAppServerData(string data) => AppServerData = data ?? "";
        public void SetIsVideoCall(bool isVideoCall) => m_isVideoCall = isVideoCall;
        public void SetEnableStatistics(bool enable) => EnableStatistics = enable;
        public void SetAllowConferenceWithoutMic(bool allow) => AllowConferenceWithoutMic = allow;
        /// <summary>
        /// A null argument becomes an empty string, so CreatePeer never gets a null display name
        /// for the local user.
        /// </summary>
        public void SetDisplayName(string displayName) => DisplayName = displayName ?? "";
        public void SetInitVideoState(bool isVideoOn) => InitVideoState = isVideoOn;
        /// <summary>
        /// Both bandwidth limits stay 0 until set, and the values are stored as given.
        /// </summary>
        public void SetMaxSendLinkBandwidth(uint bandwidth) => MaxSendLinkBandwidth = bandwidth;
        public void SetMaxReceiveLinkBandwidth(uint bandwidth) => MaxReceiveLinkBandwidth = bandwidth;

        public void SetAudioDescriptionInfo(bool enable, int intervalMs)
        {
            AudioDescriptionEnabled = enable;
            AudioDescriptionIntervalMs = intervalMs;
        }

        public void Dispose()
        {
        }
    }
}
