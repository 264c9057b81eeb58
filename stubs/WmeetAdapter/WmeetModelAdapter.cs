// Stand-in for the WmeetAdapter engine (screen share, whiteboard, annotation) and its usage
// statistics service (not rebuilt): no capture, no network. It keeps the engine's state and
// reports through its own events as an engine with one screen and no peers would: a share or a
// whiteboard started by the local user succeeds and is stopped on request; statistics are those
// of an idle share; usage statistics go nowhere.
namespace WmeetAdapter
{
    public enum WmeetCallBackCodeAdt
    {
        WmeetCallBack_Success,
        CALLBACK_CODE_SHARE_RESULT_SUCCESS,
        CALLBACK_CODE_SHARE_RESULT_FAIL,
        CALLBACK_CODE_SHARE_SET_NO_TARGET_RESULT_FAIL,
        CALLBACK_CODE_SHARE_OTHER_PC_SEE_BLACK_SCREEN,
        CALLBACK_CODE_WHITEBOARD_RESULT_SUCCESS,
        CALLBACK_CODE_WHITEBOARD_RESULT_FAIL,
        ECHO_DETECTION,
        FAIL_REMOTE_CONTROL_SSHARE,
        HEADSET_STATE_CHANGE,
        MANAGE_APPLICATION_CLOSED,
        MANAGE_APPLICATION_OPENED,
        MANAGE_TASKBAR_OPENED,
        OK_START_RECV_SSHARE,
        OK_START_RECV_WHITEBOARD,
        OK_START_REMOTE_CONTROL_SSHARE,
        OK_START_SSHARE_ALL,
        OK_STOP_REMOTE_CONTROL_SSHARE,
        OK_STOP_SCREEN_SHARIG_BY_HOST,
        PEER_START_SCREEN_SHARE,
        ShareChange,
        ShareStarted,
        ShareStopped,
        ShareTypeChange,
        StartShareFailed,
        StartShareHost,
        WHITE_BOARD_IS_OPENED,
        WMEET_CALLBACK_SHAREE_SHARE_START_NOTI,
        WMEET_CALLBACK_SHAREE_SHARE_STOP_NOTI,
        WMEET_CALLBACK_SHAREE_TRACK_START_NOTI,
        WMEET_CALLBACK_SHAREE_TRACK_STOP_NOTI,
        WMEET_CALLBACK_WMMET_TRACK_START_NOTI,
        WMEET_CALLBACK_WMMET_TRACK_STOP_NOTI,
        WMEET_CBC_CONTENTS_SHARING_ERROR,
        WMEET_CBC_CONTENTS_SHARING_STARTED,
        WMEET_CBC_CONTENTS_SHARING_STOPPED,
        WMEET_CBC_CONTENTS_SHARING_TIMED_OUT,
        WMEET_CBC_CONTENTS_SHARING_USER_AUDIO_CHANGED,
        WMEET_CBC_NOTIFY_PRESENTERS_CHANGED,
        WMEET_CBC_NOTIFY_PRESENTER_SNAPSHOT_CHANGED,
        WMEET_CBC_NOTIFY_PRESENTER_SNAPSHOT_STATE_CHANGED,
        WMEET_CBC_SCREEN_SHARING_STARTED,
        WMEET_CBC_SCREEN_SHARING_STOPPED,
        WMEET_CBC_SHARE_CAN_RESTART_SCREEN,
        WMEET_CBC_SHARE_CAN_TAKEOVER,
        WMEET_CBC_SHARE_END,
        WMEET_CBC_SHARE_REQ_SCREEN,
        WMEET_CBC_SHARE_START,
        WMEET_CBC_SHARE_TAKEOVER,
        WMEET_CBC_WHITEBOARD_SHARING_STOPPED,
        WMEET_IS_STOPPED,
        WatchSharing,
        WmeetCallBackCodeAdtStartShareSucceeded,
        WmeetCallBackCodeAdtStopSharing,
        SShareReady,
        Stop,
        WhiteBoardOpen,
        WhiteboardClose,
    }

    public enum FeatureTypeAdt
    {
        FEATURE_TYPE_HELP,
        FEATURE_TYPE_SECTING,
        FeatureTypeAdtNvidia,
        FeatureTypeAdtReaction,
        Invite,
        NvidiaSuperResolution,
        PARTICIPANT,
        SetUp,
        Setting,
        StatisticHelpTooltipClick,
        SwitchViewBtn,
        VIDEO_BACKGROUND,
        WmeetFeatureTypeParticipants,
        WmeetFeatureTypeVirtualBackground,
    }

    public enum Wmeet_Statistics_Brand_Adt
    {
        WMEET_ST_BRAND_WORKS,
        WMEET_ST_BRAND_LW,
        WMEET_ST_BRAND_NW,
        WMEET_ST_BRAND_GOVWORKS,
    }

    public enum SSQualityAdt
    {
        SSQualityHigh,
        SSQualityMedium,
    }

    public enum CaptureTypeAdt
    {
        CaptureType_Screen,
        CaptureType_Window,
    }

    public enum SeverAdt
    {
        SERVER_NONE,
        SERVER_LIVE,
        SERVER_DEMO,
        SERVER_MAKER,
    }

    public enum ServerEnvAdt
    {
        SERVER_ENV_PROD,
        SERVER_ENV_SITE,
        SERVER_ENV_STAG,
    }

    public enum RoomTypeAdt
    {
        ROOM_NORMAL,
        ROOM_EXTERNAL,
    }

    /// <summary>A screen or window that can be shared.</summary>
    public class CaptureSourceAdt
    {
        public IntPtr capId;
        public CaptureTypeAdt cap_type;
        public int screenId;
        public string capTitle { get; set; }
    }

    /// <summary>One frame of a received share.</summary>
    public class SShareFrame
    {
        public IntPtr pbuffer;
        public uint unWidth;
        public uint unHeight;
        public uint unDataLength;
        public int rotation;
    }

    public struct ScreenSharingStatsAdt
    {
        public double bps;
        public int rtt;
        public double jitter;
        public double packets_lost;
        public int fps;
        public int width;
        public int height;
    }

    public class InitParamAdt
    {
        public long myUserIdNo;
        public long peerUserIdNo;
        public SeverAdt server;
        public ServerEnvAdt serverEnv;
        public RoomTypeAdt roomType;
        public string channelId;
        public string cookie;
    }

    public class WmeetModelAdapter
    {
        public delegate void WmeetCallBackDelegate(WmeetCallBackCodeAdt code, string message);
        public delegate void WmeetOnFrameCallBackDelegate(SShareFrame frame);

        public const string Version = "0.0.0-standin";

        private static readonly WmeetModelAdapter s_instance = new WmeetModelAdapter();
        private readonly object _lock = new object();
        private InitParamAdt _param;
        private CaptureSourceAdt _capture;
        private bool _sharing, _whiteBoard, _hasStartResult, _startSucceeded, _audioSharing, _fluency, _annotation, _annotationEnabled = true;

        public static WmeetModelAdapter GetInstance() => s_instance;

        public event WmeetCallBackDelegate WmeetCallBackEvent;
        public event WmeetOnFrameCallBackDelegate WmeetOnFrameCallBackEvent;

        private void Raise(WmeetCallBackCodeAdt code, string message = "") => WmeetCallBackEvent?.Invoke(code, message);

        public void InitWmeetSDK(InitParamAdt param, bool isChannelType)
        {
            lock (_lock)
                _param = param;
        }

        /// <summary>The one screen of this machine; no windows are listed.</summary>
        public List<CaptureSourceAdt> GetAllShareList()
        {
            return new List<CaptureSourceAdt>
            {
                new CaptureSourceAdt { capId = (IntPtr)1, cap_type = CaptureTypeAdt.CaptureType_Screen, screenId = 0, capTitle = "Screen 1" },
            };
        }

        public void StartShareScreen(CaptureSourceAdt capture, bool audioShare, SSQualityAdt quality)
        {
            bool ok;
            lock (_lock)
            {
                ok = _param != null && capture != null && !_whiteBoard;
                _hasStartResult = true;
                _startSucceeded = ok;
                if (ok)
                {
                    _capture = capture;
                    _sharing = true;
                    _audioSharing = audioShare;
                    _fluency = quality == SSQualityAdt.SSQualityMedium;
                }
            }
            Raise(ok ? WmeetCallBackCodeAdt.CALLBACK_CODE_SHARE_RESULT_SUCCESS : WmeetCallBackCodeAdt.CALLBACK_CODE_SHARE_RESULT_FAIL);
        }

        public void StopShareScreen()
        {
            lock (_lock)
            {
                if (!_sharing)
                    return;
                _sharing = false;
                _capture = null;
                _audioSharing = false;
                _annotation = false;
            }
            Raise(WmeetCallBackCodeAdt.WMEET_CBC_SCREEN_SHARING_STOPPED);
        }

        public void StartWhiteBoard()
        {
            bool ok;
            lock (_lock)
            {
                ok = _param != null && !_sharing;
                _whiteBoard |= ok;
            }
            Raise(ok ? WmeetCallBackCodeAdt.CALLBACK_CODE_WHITEBOARD_RESULT_SUCCESS : WmeetCallBackCodeAdt.CALLBACK_CODE_WHITEBOARD_RESULT_FAIL);
        }

        public void StopWhiteBoard()
        {
            lock (_lock)
            {
                if (!_whiteBoard)
                    return;
                _whiteBoard = false;
            }
            Raise(WmeetCallBackCodeAdt.WMEET_CBC_WHITEBOARD_SHARING_STOPPED);
        }

        public void StopWmeetSDK()
        {
            StopShareScreen();
            StopWhiteBoard();
            Raise(WmeetCallBackCodeAdt.WMEET_IS_STOPPED);
        }

        public void QuitWmeetSDK()
        {
            lock (_lock)
            {
                _sharing = _whiteBoard = _hasStartResult = _startSucceeded = false;
                _param = null;
            }
        }

        public string GetShareWindowName() { lock (_lock) return _capture?.capTitle ?? ""; }
        public long GetCurrentShareHostNo() { lock (_lock) return _sharing ? _param.myUserIdNo : 0; }
        public bool IsScreenShareMode() { lock (_lock) return _sharing; }
        public bool IsSharing() { lock (_lock) return _sharing || _whiteBoard; }
        public bool IsWhiteBoardMode() { lock (_lock) return _whiteBoard; }
        public bool HasStartShareResult() { lock (_lock) return _hasStartResult; }
        public bool IsStartShareSuccess() { lock (_lock) return _startSucceeded; }
        public bool IsAudioSharing() { lock (_lock) return _audioSharing; }
        public bool IsFluencyModeSharing() { lock (_lock) return _fluency; }
        public bool IsShareHost(long userNo) { lock (_lock) return _sharing && _param?.myUserIdNo == userNo; }
        public bool IsShareHost(string userId) => long.TryParse(userId, out long userNo) && IsShareHost(userNo);

        public void SetAudioShareSpeaker(string deviceName)
        {
        }

        public void PausePeerAudioShare(bool pause)
        {
        }

        public void SetExcludedWindowByProcess(List<ulong> processIds)
        {
        }

        public void ToggleShareAudio() { lock (_lock) _audioSharing = _sharing && !_audioSharing; }
        public void ToggleShareQuality() { lock (_lock) _fluency = !_fluency; }
        public bool IsAnnotationStart() { lock (_lock) return _annotation; }
        public void StartAnnotation() { lock (_lock) _annotation = _sharing && _annotationEnabled; }
        public void StopAnnotation() { lock (_lock) _annotation = false; }
        public void SetAnnotationParentWnd(IntPtr hwnd)
        {
        }

        public void SetAnnotationEnable(bool enable) { lock (_lock) _annotationEnabled = enable; }
        public bool IsAnnotationEnable() { lock (_lock) return _annotationEnabled; }
        public void SetLanguage(string language)
        {
        }

        public void SetPathAnnotation(string path)
        {
        }

        public string GetWmeetVersion() => Version;

        /// <summary>Statistics of the share in progress: nothing is sent on this machine.</summary>
        public bool GetScreenSharingStats(ref ScreenSharingStatsAdt stats)
        {
            lock (_lock)
            {
                if (!_sharing)
                    return false;
                stats = new ScreenSharingStatsAdt();
                return true;
            }
        }

        public void WmeetStatisticInitialize(Wmeet_Statistics_Brand_Adt brand, string version, bool isEnvAlpha, bool isEnvWorks)
        {
        }

        public void WmeetStatisticUserLogin(string serviceLoc, string domainId, string domain, string userId, string userName)
        {
        }

        public void WmeetStatisticVoipDeviceOpen(string device, string deviceType)
        {
        }

        public void WmeetStatisticFeatureClick(FeatureTypeAdt type)
        {
        }

        public void WmeetStatisticUnInitialize()
        {
        }
    }
}
