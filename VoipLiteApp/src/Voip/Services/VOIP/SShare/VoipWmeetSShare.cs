/*
 * Wraps the Wmeet adapter obtained from WmeetModelAdapter.GetInstance. Initialize hooks the
 * adapter's callback and frame events and then initializes the SDK with parameters built from the
 * current chat room, the app's service and environment types and the peer id; Release only
 * unhooks. Every other public member forwards one call to the adapter unchanged, and adapter
 * events are re-raised through this class's own events.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Services;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using WmeetAdapter;
using Process = System.Diagnostics.Process;

namespace Voip.Services.VOIP.SShare
{
    public class VoipWmeetSShare: IWmeetScreenShare
    {
        public event IWmeetScreenShare.WmeetOnFrameDelegate WmeetOnFrameCallBackEvent;
        public event IWmeetScreenShare.WmeetCBDelegate WmeetCallBackEvent;
        protected IDispatcherQueue _dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>();
        protected VoipInfo voipInfo = Ioc.Default.GetService<VoipInfo>();

        /// <summary>
        /// Fetched once when the object is built and used by every call.
        /// </summary>
        private readonly WmeetModelAdapter _wmeetIns = WmeetModelAdapter.GetInstance();

        public VoipWmeetSShare()
        {

        }

        /// <summary>
        /// Events are hooked before the SDK is initialized, so callbacks raised during
        /// initialization are forwarded.
        /// </summary>
        public void Initialize()
        {
            _wmeetIns.WmeetCallBackEvent += CallBack;
            _wmeetIns.WmeetOnFrameCallBackEvent += FrameCallBack;
            InitWmeetSdk();
        }

        /// <summary>
        /// Only unhooks; the SDK is not stopped or quit here, and VoipSShare.Release calls
        /// QuitWmeetSDK before this.
        /// </summary>
        public void Release()
        {
            _wmeetIns.WmeetCallBackEvent -= CallBack;
            _wmeetIns.WmeetOnFrameCallBackEvent -= FrameCallBack;
        }

        public void StartWhiteBoard()
        {
            _wmeetIns.StartWhiteBoard();
        }

        /// <summary>
        /// Capture source, audio flag and quality pass straight to the adapter; the start result
        /// arrives later as a callback code.
        /// </summary>
        public void StartShareScreen(CaptureSourceAdt capture, bool audioShare, SSQualityAdt quality)
        {
            _wmeetIns.StartShareScreen(capture, audioShare, quality);
        }

        public void StopShareScreen()
        {
            _wmeetIns.StopShareScreen();
        }

        public void StopWhiteBoard()
        {
            _wmeetIns.StopWhiteBoard();
        }

        /// <summary>
        /// Any exception from the adapter propagates; VoipSShare catches it.
        /// </summary>
        public List<CaptureSourceAdt>? GetAllShareList()
        {
            return _wmeetIns.GetAllShareList();
        }

        public string GetShareWindowName()
        {
            return _wmeetIns.GetShareWindowName();
        }

        public long GetCurrentShareHostNo()
        {
            return _wmeetIns.GetCurrentShareHostNo();
        }

        public bool IsScreenShareMode()
        {
            return _wmeetIns.IsScreenShareMode();
        }

        public bool IsSharing()
        {
            return _wmeetIns.IsSharing();
        }

        public bool IsWhiteBoardMode()
        {
            return _wmeetIns.IsWhiteBoardMode();
        }

        public void SetAudioShareSpeaker(string deviceName)
        {
            _wmeetIns.SetAudioShareSpeaker(deviceName);
        }

        public void PausePeerAudioShare(bool pause)
        {
            _wmeetIns.PausePeerAudioShare(pause);
        }

        public bool HasStartShareResult()
        {
            return _wmeetIns.HasStartShareResult();
        }

        public bool IsStartShareSuccess()
        {
            return _wmeetIns.IsStartShareSuccess();
        }

        public bool IsAudioSharing()
        {
            return _wmeetIns.IsAudioSharing();
        }

        public bool IsShareHost(string userID)
        {
            return _wmeetIns.IsShareHost(userID);
        }

        public bool IsShareHost(long userID)
        {
            return _wmeetIns.IsShareHost(userID);
        }

        public bool IsFluencyModeSharing()
        {
            return _wmeetIns.IsFluencyModeSharing();
        }

        public void SetExcludedWindowByProcess(List<ulong> lstProcess)
        {
            _wmeetIns.SetExcludedWindowByProcess(lstProcess);
        }

        public void ToggleShareAudio()
        {
            _wmeetIns.ToggleShareAudio();
        }

        public void ToggleShareQuality()
        {
            _wmeetIns.ToggleShareQuality();
        }

        public bool IsAnnotationStart()
        {
            return _wmeetIns.IsAnnotationStart();
        }

        public void StartAnnotation()
        {
            _wmeetIns.StartAnnotation();
        }

        public void StopAnnotation()
        {
            _wmeetIns.StopAnnotation();
        }

        public void SetAnnotationParentWnd(IntPtr wnd)
        {
            _wmeetIns.SetAnnotationParentWnd(wnd);
        }

        /// <summary>
        /// Stop and quit are separate adapter calls; VoipSShare uses StopWmeetSDK to end a share
        /// and QuitWmeetSDK on release.
        /// </summary>
        public void StopWmeetSDK()
        {
            _wmeetIns.StopWmeetSDK();
        }

        public void QuitWmeetSDK()
        {
            _wmeetIns.QuitWmeetSDK();
        }

        /// <summary>
        /// Builds the init parameters from the current room; if the room is unknown, it logs and
        /// returns, so the SDK is not initialized and no windows are excluded.
        /// </summary>
        private void InitWmeetSdk()
        {
            ChatRoomManager roomManager = Ioc.Default.GetService<ChatRoomManager>();
            ChatRoomInfo? channelInfo = roomManager.GetChatRoomInfo(voipInfo.ChannelNo);
            if (channelInfo == null)
            {
                Logger.Write(LogLevel.ERROR, "InitWmeetSdk channelInfo is null");
                return;
            }
            // Multi-peer rooms and link meetings count as channels; for them no peer number is
            // parsed and it stays 0.
            bool isChannelType = channelInfo.IsMultiPeerRoom() || channelInfo.IsLinkMeeting();

            SeverAdt server;
            // Service types not listed map to SERVER_NONE.
            switch (LiteAppEnv.SvcType)
            {
                case ServiceReleaseType.ServiceTypeRenlarenWORKS:
                    server = SeverAdt.SERVER_LIVE;
                    break;
                case ServiceReleaseType.ServiceTypeNCS:
                    server = SeverAdt.SERVER_DEMO;
                    break;
                case ServiceReleaseType.ServiceTypeEvraRo:
                    server = SeverAdt.SERVER_MAKER;
                    break;
                default:
                    server = SeverAdt.SERVER_NONE;
                    break;
            }
            ServerEnvAdt serverEnv;
            // Unlisted environments fall back to production, the same as EnvTypeReal; alpha maps
            // to the site environment.
            switch (LiteAppEnv.EnvType)
            {
                case EnviromentType.EnvTypeReal:
                    serverEnv = ServerEnvAdt.SERVER_ENV_PROD;
                    break;
                case EnviromentType.EnvTypeAlpha:
                    serverEnv = ServerEnvAdt.SERVER_ENV_SITE;
                    break;
                case EnviromentType.EnvTypeStage:
                    serverEnv = ServerEnvAdt.SERVER_ENV_STAG;
                    break;
                default:
                    serverEnv = ServerEnvAdt.SERVER_ENV_PROD;
                    break;
            }
            // External channels switch the room type; every other room is normal.
            RoomTypeAdt roomType = RoomTypeAdt.ROOM_NORMAL;
            if (channelInfo.IsExternalChannel())
            {
                roomType = RoomTypeAdt.ROOM_EXTERNAL;
            }

            // For one-to-one rooms PeerId must parse as a number: "12345" gives 12345, while a
            // non-number logs an error and leaves peerNo at 0, since TryParse writes 0 on failure,
            // and initialization continues.
            long peerNo = 0;
            if (!isChannelType && !long.TryParse(voipInfo.PeerId, out peerNo))
            {
                Logger.Write(LogLevel.ERROR, $"InitWmeetSdk PeerId invalid: {voipInfo.PeerId}");
            }

            // The room's writer number is passed as the local user id.
            InitParamAdt param = new()
            {
                myUserIdNo = channelInfo.GetWriterNo(),
                peerUserIdNo = peerNo,
                server = server,
                serverEnv = serverEnv,
                roomType = roomType,
                channelId = channelInfo.ChannelId,
                cookie = voipInfo.Cookie,
            };
            // The channel flag goes to the SDK separately from the parameters.
            _wmeetIns.InitWmeetSDK(param, isChannelType);

            // Windows of this process, and of the EvraRo process when its id is positive, are
            // excluded by process id. Example: own id 4120 with EvraRoProcessId 0 gives the list
            // [4120].
            Process currentProcess = Process.GetCurrentProcess();
            List<ulong> lstProcess = new List<ulong>();
            lstProcess.Add((ulong)currentProcess.Id);
            if (LiteAppEnv.EvraRoProcessId > 0)
            {
                lstProcess.Add(LiteAppEnv.EvraRoProcessId);
            }
            // Applied only after InitWmeetSDK has run.
            SetExcludedWindowByProcess(lstProcess);
        }

        /// <summary>
        /// Re-raises adapter callbacks unchanged; VoipSShare subscribes here to coordinate with
        /// PlanetKit.
        /// </summary>
        private void CallBack(WmeetCallBackCodeAdt returnedCode, string message)
        {
            WmeetCallBackEvent?.Invoke(returnedCode, message);
        }

        /// <summary>
        /// Frames are forwarded the same way, with no processing here.
        /// </summary>
        private void FrameCallBack(WmeetAdapter.SShareFrame frame)
        {
            WmeetOnFrameCallBackEvent?.Invoke(frame);
        }
    }
}
