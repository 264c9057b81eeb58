using System.Runtime.InteropServices;

namespace PlanetKitAPI;

public enum BackgroundVirtualStyle
{
  BK_Default,
  Blur,
  Img_Blur,
}

public enum EAudioDataSampleFormat
{
  PLNK_AUDIO_DATA_SAMPLE_FORMAT_FLOAT_32,
  PLNK_AUDIO_DATA_SAMPLE_FORMAT_SHORT,
}

public enum EAudioDeviceType
{
  PLNK_AUDIO_DEVICE_TYPE_UNDEFINED,
  PLNK_AUDIO_DEVICE_TYPE_MIC,
  PLNK_AUDIO_DEVICE_TYPE_SPEAKER,
}

public enum ECameraControlResult
{
  PLNK_CAMERA_CONTROL_RESULT_NONE,
  PLNK_CAMERA_CONTROL_RESULT_FAILED_TO_CREATE_CAMERA_DEVICE,
  PLNK_CAMERA_CONTROL_RESULT_SELECTED_CAMERA_IS_REMOVED,
  PLNK_CAMERA_CONTROL_RESULT_NO_CAMERA_SELECTED,
  PLNK_CAMERA_CONTROL_RESULT_CAMERA_IS_ALREADY_USED_BY_ANOTHER_APPLICATION,
  PLNK_CAMERA_CONTROL_RESULT_START_CAMERA_FAIL,
}

public enum ECameraInfoType
{
  PLNK_CAMERA_INFO_NORMAL,
  PLNK_CAMERA_INFO_ONLY_MJPEG,
  PLNK_CAMERA_INFO_NOT_USE_MJPEG,
}

public enum ECameraResolution
{
  PLNK_CAMERA_RESOLUTION_VGA,
  PLNK_CAMERA_RESOLUTION_VGA_16_9,
  PLNK_CAMERA_RESOLUTION_HD,
  PLNK_CAMERA_RESOLUTION_FHD,
}

public enum EDataSessionType
{
  PLNK_DATA_SESS_TYPE_RELIABLE_MSG,
  PLNK_DATA_SESS_TYPE_RELIABLE_BYTES,
  PLNK_DATA_SESS_TYPE_UNRELIABLE_BYTES,
  PLNK_DATA_SESS_TYPE_UNRELIABLE_MSG,
  PLNK_DATA_SESS_TYPE_UNKNOWN,
}

public enum EDisconnectReason
{
  /// <summary>
  /// Values are fixed numbers passed across the native boundary, so they must not be renumbered.
  /// Groups by hundreds: 10xx normal ends, 11xx local errors, 12xx call-flow ends, 13xx network and
  /// system, 14xx room, 15xx service.
  /// </summary>
  PLNK_DISCONNECT_REASON_NORMAL = 1001, // 0x000003E9
  PLNK_DISCONNECT_REASON_DECLINE = 1002, // 0x000003EA
  PLNK_DISCONNECT_REASON_CELL_CALL = 1003, // 0x000003EB
  PLNK_DISCONNECT_REASON_INTERNAL_ERROR = 1109, // 0x00000455
  PLNK_DISCONNECT_REASON_USER_ERROR = 1110, // 0x00000456
  PLNK_DISCONNECT_REASON_INTERNAL_KIT_ERROR = 1111, // 0x00000457
  PLNK_DISCONNECT_REASON_AUDIO_TX_NO_SRC = 1112, // 0x00000458
  PLNK_DISCONNECT_REASON_CANCEL = 1201, // 0x000004B1
  PLNK_DISCONNECT_REASON_BUSY = 1202, // 0x000004B2
  PLNK_DISCONNECT_REASON_NOANSWER = 1203, // 0x000004B3
  PLNK_DISCONNECT_REASON_ALREADY_GOT_A_CALL = 1204, // 0x000004B4
  PLNK_DISCONNECT_REASON_MULTIDEV_IN_USE = 1205, // 0x000004B5
  PLNK_DISCONNECT_REASON_MULTIDEV_ANSWER = 1206, // 0x000004B6
  PLNK_DISCONNECT_REASON_MULTIDEV_DECLINE = 1207, // 0x000004B7
  PLNK_DISCONNECT_REASON_MAX_CALL_TIME_EXCEEDED = 1208, // 0x000004B8
  PLNK_DISCONNECT_REASON_NETWORK_UNSTABLE = 1301, // 0x00000515
  PLNK_DISCONNECT_REASON_PUSH_ERROR = 1302, // 0x00000516
  PLNK_DISCONNECT_REASON_AUTH_ERROR = 1303, // 0x00000517
  PLNK_DISCONNECT_REASON_RELEASED_CALL = 1304, // 0x00000518
  PLNK_DISCONNECT_REASON_SERVER_INTERNAL_ERROR = 1305, // 0x00000519
  PLNK_DISCONNECT_REASON_UNAVAILABLE_NETWORK = 1308, // 0x0000051C
  PLNK_DISCONNECT_REASON_APP_DESTROY = 1309, // 0x0000051D
  PLNK_DISCONNECT_REASON_SYSTEM_SLEEP = 1310, // 0x0000051E
  PLNK_DISCONNECT_REASON_SYSTEM_LOGOFF = 1311, // 0x0000051F
  PLNK_DISCONNECT_REASON_MTU_EXCEEDED = 1312, // 0x00000520
  PLNK_DISCONNECT_REASON_APP_SERVER_DATA_ERROR = 1313, // 0x00000521
  PLNK_DISCONNECT_REASON_DESKTOP_SCREEN_LOCKED = 1314, // 0x00000522
  PLNK_DISCONNECT_REASON_ROOM_IS_FULL = 1401, // 0x00000579
  PLNK_DISCONNECT_REASON_ALONE_KICK_OUT = 1402, // 0x0000057A
  PLNK_DISCONNECT_REASON_ROOM_NOT_FOUND = 1404, // 0x0000057C
  PLNK_DISCONNECT_REASON_ANOTHER_INSTANCE_TRY_TO_JOIN = 1405, // 0x0000057D
  PLNK_DISCONNECT_REASON_SERVICE_ACCESS_TOKEN_ERROR = 1501, // 0x000005DD
  PLNK_DISCONNECT_REASON_SERVICE_INVALID_ID = 1502, // 0x000005DE
  PLNK_DISCONNECT_REASON_SERVICE_MAINTENANCE = 1503, // 0x000005DF
  PLNK_DISCONNECT_REASON_SERVICE_BUSY = 1504, // 0x000005E0
  PLNK_DISCONNECT_REASON_SERVICE_INTERNAL_ERROR = 1505, // 0x000005E1
  /// <summary>
  /// Declared out of numeric order: 1508 sits before 1506 and 1507. Enum order does not affect the
  /// values, so reordering lines is harmless, but each number must stay as written.
  /// </summary>
  PLNK_DISCONNECT_REASON_SERVICE_HTTP_INVALID_PEER_CERT = 1508, // 0x000005E4
  PLNK_DISCONNECT_REASON_SERVICE_HTTP_ERROR = 1506, // 0x000005E2
  PLNK_DISCONNECT_REASON_SERVICE_HTTP_CONNECTION_TIME_OUT = 1507, // 0x000005E3
  PLNK_DISCONNECT_REASON_SERVICE_HTTP_CONNECT_FAIL = 1509, // 0x000005E5
  PLNK_DISCONNECT_REASON_SERVICE_HTTP_INVALID_URL = 1510, // 0x000005E6
  PLNK_DISCONNECT_REASON_SERVICE_INCOMPATIBLE_PLANETKIT_VER = 1511, // 0x000005E7
  PLNK_DISCONNECT_REASON_SERVICE_TOO_MANY_REQUESTS = 1512, // 0x000005E8
}

public enum EDisconnectSource
{
  PLNK_DISCONNECT_SOURCE_UNDEFINED,
  PLNK_DISCONNECT_SOURCE_CALLEE,
  PLNK_DISCONNECT_SOURCE_CALLER,
  PLNK_DISCONNECT_SOURCE_PARTICIPANT,
  PLNK_DISCONNECT_SOURCE_CLOUD_SERVER,
  PLNK_DISCONNECT_SOURCE_APP_SERVER,
}

public enum EMediaDisabledReason
{
  PLNK_MEDIA_DISABLE_REASON_UNDEFINED,
  PLNK_MEDIA_DISABLE_REASON_USER,
  PLNK_MEDIA_DISABLE_REASON_DECLINE,
}

public enum EMediaType
{
  PLNK_MEDIA_TYPE_UNKNOWN,
  PLNK_MEDIA_TYPE_AUDIO,
  PLNK_MEDIA_TYPE_VIDEO,
  PLNK_MEDIA_TYPE_AUDIOVIDEO,
  /// <summary>
  /// COUNT is a sentinel equal to the number of real media types before it, 4 including UNKNOWN.
  /// </summary>
  PLNK_MEDIA_TYPE_COUNT,
}

public enum EPeerGetFailReason
{
  PLNK_PEER_GET_FAIL_REASON_NONE,
  PLNK_PEER_GET_FAIL_REASON_NOT_IN_SUBGROUP,
  PLNK_PEER_GET_FAIL_REASON_DISCONNECTED,
}

public enum EPhysicalFormFactor
{
  PLNK_PHYSICAL_FORM_FACTOR_REMOTE_NETWORK_DEVICE,
  PLNK_PHYSICAL_FORM_FACTOR_SPEAKERS,
  PLNK_PHYSICAL_FORM_FACTOR_LINE_LEVEL,
  PLNK_PHYSICAL_FORM_FACTOR_HEADPHONES,
  PLNK_PHYSICAL_FORM_FACTOR_MIC,
  PLNK_PHYSICAL_FORM_FACTOR_HEADSET,
  PLNK_PHYSICAL_FORM_FACTOR_HANDSET,
  PLNK_PHYSICAL_FORM_FACTOR_UNKNOWN_DIGITAL_PASS_THROUGH,
  PLNK_PHYSICAL_FORM_FACTOR_SPDIF,
  PLNK_PHYSICAL_FORM_FACTOR_DIGITAL_AUDIO_DISPLAY_DEVICE,
  /// <summary>
  /// Set to 10 explicitly, which is the value it would get anyway; COUNT follows as 11 and NONE as
  /// 12, so any member inserted before this one shifts COUNT and NONE but not this value.
  /// </summary>
  PLNK_PHYSICAL_FORM_FACTOR_UNKNOWN_FORM_FACTOR = 10, // 0x0000000A
  /// <summary>
  /// COUNT is a sentinel, not a form factor; NONE comes after it, so code looping up to COUNT never
  /// reaches NONE.
  /// </summary>
  PLNK_PHYSICAL_FORM_FACTOR_COUNT,
  PLNK_PHYSICAL_FORM_FACTOR_NONE,
}

public enum EScreenShareState
{
  PLNK_SCREEN_SHARE_STATE_DISABLED,
  PLNK_SCREEN_SHARE_STATE_ENABLED,
}

/// <summary>
/// A separate enum with the same two values as EScreenShareState; the two are distinct types, so
/// converting between them needs an explicit cast.
/// </summary>
public enum EScreenSharingState
{
  PLNK_SCREEN_SHARING_STATE_DISABLED,
  PLNK_SCREEN_SHARING_STATE_ENABLED,
}

public enum EStartFailReason
{
  PLNK_START_FAIL_REASON_NONE,
  PLNK_START_FAIL_REASON_INVALID_PARAM,
  PLNK_START_FAIL_REASON_ALREADY_EXIST,
  PLNK_START_FAIL_REASON_DECODE_CALL_PARAM,
  PLNK_START_FAIL_REASON_MEM_ERR,
  PLNK_START_FAIL_REASON_ID_CONFLICT,
  PLNK_START_FAIL_REASON_REUSE,
  PLNK_START_FAIL_REASON_INVALID_USER_ID,
  PLNK_START_FAIL_REASON_INVALID_SERVICE_ID,
  PLNK_START_FAIL_REASON_INVALID_API_KEY,
  PLNK_START_FAIL_REASON_INVALID_ROOM_ID,
  PLNK_START_FAIL_REASON_TOO_LONG_APP_SERVER_DATA,
  PLNK_START_FAIL_REASON_NOT_INITIALIZED,
  /// <summary>
  /// Start failures fall into two numbered ranges: 0 to 12 and 999, then 1000 and up. Values 1001
  /// to 1003 equal DISCONNECT_REASON values numerically, so a raw integer cannot tell the two enums
  /// apart.
  /// </summary>
  PLNK_START_FAIL_REASON_INTERNAL = 999, // 0x000003E7
  PLNK_KIT_START_FAIL_REASON_CORE_LIBRARY_FAILED = 1000, // 0x000003E8
  PLNK_KIT_START_FAIL_REASON_AUDIO_INPUT_DEVICE_FAIL = 1001, // 0x000003E9
  PLNK_KIT_START_FAIL_REASON_AUDIO_OUTPUT_DEVICE_FAIL = 1002, // 0x000003EA
  PLNK_KIT_START_FAIL_REASON_VIDEO_CAPTURER_FAIL = 1003, // 0x000003EB
  PLNK_KIT_START_FAIL_REASON_NOT_READY = 1004, // 0x000003EC
  PLNK_KIT_START_FAIL_REASON_INVALID_PARAM = 1005, // 0x000003ED
  PLNK_KIT_START_FAIL_REASON_OTHER_CONFERENCE_IS_ALREADY_EXIST = 1006, // 0x000003EE
  PLNK_KIT_START_FAIL_REASON_PEER_ID_IS_EMPTY = 1007, // 0x000003EF
  PLNK_KIT_START_FAIL_REASON_MAKECALL_PARAM_IS_NULL = 1008, // 0x000003F0
}

public enum ESubGroupPeerUpdateType
{
  PLNK_SUBGRP_PEER_UPDATE_TYPE_NONE,
  PLNK_SUBGRP_PEER_UPDATE_TYPE_PUBLIC,
  PLNK_SUBGRP_PEER_UPDATE_TYPE_PRIVATE,
}

/// <summary>
/// Same members and values as ESubGroupPeerUpdateType, differing only in the case of "Subgroup";
/// they are separate types and do not convert implicitly.
/// </summary>
public enum ESubgroupPeerUpdateType
{
  PLNK_SUBGRP_PEER_UPDATE_TYPE_NONE,
  PLNK_SUBGRP_PEER_UPDATE_TYPE_PUBLIC,
  PLNK_SUBGRP_PEER_UPDATE_TYPE_PRIVATE,
}

public enum EUserEquipmentType
{
  PLNK_UE_TYPE_NONE,
  PLNK_UE_TYPE_ANDROID,
  PLNK_UE_TYPE_IOS,
  PLNK_UE_TYPE_LINUX,
  PLNK_UE_TYPE_MAC,
  PLNK_UE_TYPE_WEB,
  PLNK_UE_TYPE_WINDOWS,
  /// <summary>
  /// 100 leaves a gap after WINDOWS (6), so code must not treat the values as a dense 0..N range.
  /// </summary>
  PLNK_UE_TYPE_SIP_TERMINAL = 100, // 0x00000064
}

public enum EVideoCaptureFps
{
  /// <summary>
  /// Members equal their frame rate in fps; DEFAULT is 0, not a rate.
  /// </summary>
  PLNK_VIDEO_CAPTURE_FPS_DEFAULT = 0,
  PLNK_VIDEO_CAPTURE_FPS_5 = 5,
  PLNK_VIDEO_CAPTURE_FPS_10 = 10,
  PLNK_VIDEO_CAPTURE_FPS_15 = 15,
  PLNK_VIDEO_CAPTURE_FPS_24 = 24,
  PLNK_VIDEO_CAPTURE_FPS_30 = 30,
  /// <summary>
  /// MAX shares the value 30 with FPS_30, so converting 30 back to a name may yield either, and a
  /// switch cannot have a case for both.
  /// </summary>
  PLNK_VIDEO_CAPTURE_FPS_MAX = 30,
}

public enum EVideoCapturerType
{
  PLNK_VID_CAPTURER_CAMERA,
  PLNK_VID_CAPTURER_SCREEN,
  PLNK_VID_CAPTURER_WINDOW,
  PLNK_VID_CAPTURER_NO_CAPTURER,
}

public enum EVideoPauseReason
{
  PLNK_VIDEO_PAUSE_REASON_BY_USER,
  PLNK_VIDEO_PAUSE_REASON_BY_INTERRUPT,
  PLNK_VIDEO_PAUSE_REASON_UNDEFINED,
  PLNK_VIDEO_PAUSE_REASON_INTERNAL,
  PLNK_VIDEO_PAUSE_REASON_ENABLE_VIDEO_RESPONSE,
  PLNK_VIDEO_PAUSE_REASON_CAMERA_INACTIVE,
  PLNK_VIDEO_PAUSE_REASON_HOLD,
}

public enum EVideoResolution
{
  /// <summary>
  /// UNKNOWN is -1, stored as 0xFFFFFFFF in a 32-bit int.
  /// </summary>
  PLNK_VIDEO_RESOLUTION_UNKNOWN = -1, // 0xFFFFFFFF
  PLNK_VIDEO_RESOLUTION_RECOMMENDED = 0,
  PLNK_VIDEO_RESOLUTION_THUMBNAIL = 1,
  PLNK_VIDEO_RESOLUTION_QVGA = 2,
  PLNK_VIDEO_RESOLUTION_VGA = 3,
  PLNK_VIDEO_RESOLUTION_HD_FHD = 4,
  PLNK_VIDEO_RESOLUTION_UHD = 5,
  /// <summary>
  /// MAX is 4, the same as HD_FHD, so UHD (5) lies above MAX; a range check against MAX rejects
  /// UHD.
  /// </summary>
  PLNK_VIDEO_RESOLUTION_MAX = 4,
}

public enum EVideoRotation
{
  /// <summary>
  /// Rotation steps are 0 to 3, not degrees; degrees are the value times 90, e.g. ROTATION_270 is
  /// 3.
  /// </summary>
  PLNK_VIDEO_ROTATION_0,
  PLNK_VIDEO_ROTATION_90,
  PLNK_VIDEO_ROTATION_180,
  PLNK_VIDEO_ROTATION_270,
}

public enum EVideoState
{
  PLNK_VIDEO_STATE_DISABLED,
  PLNK_VIDEO_STATE_ENABLED,
  PLNK_VIDEO_STATE_PAUSED,
}

public enum FilterStyle
{
  FL_Default,
  Original,
  Filter,
}

/// <summary>
/// Start and stop report through boolean returns and again through the result events; the return
/// and the event are separate signals.
/// </summary>
public interface IPlanetKitScreenShare
{
  /// <summary>
  /// U1 marshals the bool as a single byte, matching a native one-byte bool rather than the
  /// four-byte default.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  bool StartMyScreenShare(ScreenShareInfo pScreenShareInfo);

  [return: MarshalAs(UnmanagedType.U1)]
  bool StopMyScreenShare();

  [return: MarshalAs(UnmanagedType.U1)]
  bool SetMyScreenShareCapturer(ScreenShareInfo pScreenShareInfo);

  void StopScreenShareCapturer();

  event IPlanetKitScreenShare.onStartMyScreenShareResult OnStartMyScreenShareResultEvent;

  event IPlanetKitScreenShare.onStopMyScreenShareResult OnStopMyScreenShareResultEvent;

  event IPlanetKitScreenShare.onPeerStartScreenShare OnPeerStartScreenShareEvent;

  event IPlanetKitScreenShare.onPeerStopScreenShare OnPeerStopScreenShareEvent;

  public delegate void onPeerStartScreenShare(UserId pPeerId);

  public delegate void onPeerStopScreenShare(UserId pPeerId);

  /// <summary>
  /// The callback bool is marshaled as one byte as well, so the native side must pass a one-byte
  /// value.
  /// </summary>
  public delegate void onStartMyScreenShareResult([MarshalAs(UnmanagedType.U1)] bool result);

  public delegate void onStopMyScreenShareResult([MarshalAs(UnmanagedType.U1)] bool result);
}

public enum MMDevice
{
  None,
  Camera,
  Mic,
  Speaker,
}
