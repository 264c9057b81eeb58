/*
 * Coordinates two screen-share backends, a PlanetKit module and a Wmeet module, either of which
 * may be absent. The modules are handed in through the two setters, then Initialize starts them
 * and subscribes to their result and callback events, and Release undoes this. Start and stop
 * calls go to both modules, while state queries are answered by Wmeet alone, with a fixed default
 * when it is missing. When either side reports a start result, the handlers read the other side's
 * recorded result, and a success on one side against a recorded failure on the other stops the
 * succeeding side. Wmeet callbacks and frames are then re-raised through this class's own events.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Dispatching;
using System;
using System.Collections.Generic;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Services;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using WmeetAdapter;

namespace Voip.Services.VOIP.SShare
{
    public class VoipSShare : IVoipShare
    {
        /// <summary>
        /// Both stay null until the setters run; every member checks for null, so either backend
        /// can be left out.
        /// </summary>
        private IPlanetKitScreenShare _voipPlanetSShare = null;
        private IWmeetScreenShare _voipWmeetSShare = null;
        public event IVoipShare.WmmetCBDelegate WmeetCallBackEvent;
        public event IVoipShare.wmeetOnFrameDelegate WmeetOnFrameCallBackEvent;
        /// <summary>
        /// Resolved from the service container when the object is built; the share start, the
        /// peer-share handler and the status log read channel and speaker state from it.
        /// </summary>
        protected VoipInfo voipInfo = Ioc.Default.GetService<VoipInfo>();
        /// <summary>
        /// Used to move backend result handling onto the UI thread.
        /// </summary>
        protected IDispatcherQueue _dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>();
        public VoipSShare()
        {

        }

        /// <summary>
        /// Setters must run before Initialize: a module set afterwards is neither initialized nor
        /// subscribed to.
        /// </summary>
        public void SetPlanetSShareModule(IPlanetKitScreenShare planetSShare)
        {
            _voipPlanetSShare = planetSShare;
        }

        public void SetWmeetSShareModule(IWmeetScreenShare wmeetSShare)
        {
            _voipWmeetSShare = wmeetSShare;
        }

        /// <summary>
        /// Each module is initialized before its events are hooked. Calling this twice without
        /// Release subscribes the handlers twice, so each callback would be handled and re-raised
        /// twice.
        /// </summary>
        public void Initialize()
        {
            if (_voipPlanetSShare != null)
            {
                _voipPlanetSShare.Initialize();
                _voipPlanetSShare.OnStartMyScreenShareResultEvent += PlanetOnStartMyScreenShareResult;
                _voipPlanetSShare.OnStartWhiteBoardResultEvent += PlanetOnStartWhiteBoardResult;
            }
            if (_voipWmeetSShare != null)
            {
                _voipWmeetSShare.Initialize();
                _voipWmeetSShare.WmeetCallBackEvent += WmeetCallBack;
                _voipWmeetSShare.WmeetOnFrameCallBackEvent += FrameCallBack;
            }

        }

        /// <summary>
        /// PlanetKit handlers are removed before that module is released; Wmeet is quit first, then
        /// unhooked and released. The module fields are kept, so Initialize can run again on the
        /// same modules.
        /// </summary>
        public void Release()
        {
            if (_voipPlanetSShare != null)
            {
                _voipPlanetSShare.OnStartMyScreenShareResultEvent -= PlanetOnStartMyScreenShareResult;
                _voipPlanetSShare.OnStartWhiteBoardResultEvent -= PlanetOnStartWhiteBoardResult;
                _voipPlanetSShare.Release();
            }

            if (_voipWmeetSShare != null)
            {
                _voipWmeetSShare.QuitWmeetSDK();
                _voipWmeetSShare.WmeetCallBackEvent -= WmeetCallBack;
                _voipWmeetSShare.WmeetOnFrameCallBackEvent -= FrameCallBack;
                _voipWmeetSShare.Release();
            }

            // Clearing the events drops every outside subscriber, who must subscribe again after a
            // new Initialize.
            WmeetCallBackEvent = null;
            WmeetOnFrameCallBackEvent = null;
        }

        /// <summary>
        /// Wmeet starts whenever present. PlanetKit starts only in a SIP room, and only with the
        /// capture id, not the audio or quality settings.
        /// </summary>
        public void StartShareScreen(CaptureSourceAdt capture, bool audioShare, SSQualityAdt quality)
        {
            _voipWmeetSShare?.StartShareScreen(capture, audioShare, quality);
            ChatRoomManager roomManager = Ioc.Default.GetService<ChatRoomManager>();
            ChatRoomInfo? chatRoomInfo = roomManager.GetChatRoomInfo(voipInfo.ChannelNo);
            // If the room is unknown, Wmeet has already been asked to start but PlanetKit is not.
            if (chatRoomInfo == null)
            {
                return;
            }
            if (chatRoomInfo.IsSipRoom())
            {
                _voipPlanetSShare?.StartShareScreen(capture.capId);
            }
        }

        /// <summary>
        /// Returns Wmeet's list only; PlanetKit's capture list is refreshed as a side effect. If
        /// PlanetKit throws after Wmeet returned, the exception is logged and Wmeet's list is still
        /// returned; if Wmeet throws, the result is null.
        /// </summary>
        public List<CaptureSourceAdt>? GetAllShareList()
        {
            List<CaptureSourceAdt>? list = null;
            try
            {
                list = _voipWmeetSShare?.GetAllShareList();
                _voipPlanetSShare?.InitAllCaptureList();
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.ERROR, $"GetAllShareList exception: {ex.Message}");
            }
            return list;
        }

        /// <summary>
        /// Both backends start; their results come back through PlanetOnStartWhiteBoardResult and
        /// the Wmeet whiteboard callback codes.
        /// </summary>
        public void StartWhiteBoard()
        {
            _voipWmeetSShare?.StartWhiteBoard();
            _voipPlanetSShare?.StartWhiteBoard();
        }

        public void StopShare()
        {
            // Wmeet is stopped before PlanetKit.
            _voipWmeetSShare?.StopWmeetSDK();
            _voipPlanetSShare?.StopPlanetKitShare();
        }

        /// <summary>
        /// This and the queries below read Wmeet state only; without a Wmeet module they return an
        /// empty string, 0 or false, never a PlanetKit value.
        /// </summary>
        public string GetShareWindowName()
        {
            if (_voipWmeetSShare == null) return "";
            return _voipWmeetSShare.GetShareWindowName();
        }

        public long GetCurrentShareHostNo()
        {
            if (_voipWmeetSShare == null) return 0;
            return _voipWmeetSShare.GetCurrentShareHostNo();
        }

        public bool IsScreenShareMode()
        {
            if (_voipWmeetSShare == null) return false;
            return _voipWmeetSShare.IsScreenShareMode();
        }

        public bool IsSharing()
        {
            if (_voipWmeetSShare == null) return false;
            return _voipWmeetSShare.IsSharing();
        }

        public bool IsWhiteBoardMode()
        {
            if (_voipWmeetSShare == null) return false;
            return _voipWmeetSShare.IsWhiteBoardMode();
        }

        public void SetAudioShareSpeaker(string deviceName)
        {
            _voipWmeetSShare?.SetAudioShareSpeaker(deviceName);
        }

        public void PausePeerAudioShare(bool pause)
        {
            _voipWmeetSShare?.PausePeerAudioShare(pause);
        }

        public bool HasStartShareResult()
        {
            if (_voipWmeetSShare == null) return false;
            return _voipWmeetSShare.HasStartShareResult();
        }

        public bool IsStartShareSuccess()
        {
            if (_voipWmeetSShare == null) return false;
            return _voipWmeetSShare.IsStartShareSuccess();
        }

        public bool IsAudioSharing()
        {
            if (_voipWmeetSShare == null) return false;
            return _voipWmeetSShare.IsAudioSharing();
        }

        /// <summary>
        /// Overloads for a string or numeric user id, both passed to Wmeet unchanged.
        /// </summary>
        public bool IsShareHost(string userID)
        {
            if (_voipWmeetSShare == null) return false;
            return _voipWmeetSShare.IsShareHost(userID);
        }

        public bool IsShareHost(long userID)
        {
            if (_voipWmeetSShare == null) return false;
            return _voipWmeetSShare.IsShareHost(userID);
        }

        public bool IsFluencyModeSharing()
        {
            if (_voipWmeetSShare == null) return false;
            return _voipWmeetSShare.IsFluencyModeSharing();
        }

        public void SetExcludedWindowByProcess(List<ulong> lstProcess)
        {
            _voipWmeetSShare?.SetExcludedWindowByProcess(lstProcess);
        }

        public void ToggleShareAudio()
        {
            _voipWmeetSShare?.ToggleShareAudio();    
        }

        public void ToggleShareQuality()
        {
            _voipWmeetSShare?.ToggleShareQuality();
        }

        public bool IsAnnotationStart()
        {
            if (_voipWmeetSShare == null) return false;
            return _voipWmeetSShare.IsAnnotationStart();
        }

        public void StartAnnotation()
        {
            _voipWmeetSShare?.StartAnnotation();
        }

        public void StopAnnotation()
        {
            _voipWmeetSShare?.StopAnnotation();
        }

        public void SetAnnotationParentWnd(IntPtr wnd)
        {
            _voipWmeetSShare?.SetAnnotationParentWnd(wnd);
        }

        /// <summary>
        /// Logs Wmeet's recorded start state before a PlanetKit result handler decides; the prefix
        /// names the side whose callback triggered it.
        /// </summary>
        private void LogWmeetShareStatus()
        {
            if (_voipWmeetSShare == null) return;
            Logger.Write(LogLevel.FATAL, "LogWmeetShareStatus " + voipInfo.ChannelId);
            Logger.Write(LogLevel.DEBUG, $"[planetkitSS]Check wmeet status: HasStartShareResult:{(_voipWmeetSShare.HasStartShareResult() ? "true" : "false")}, IsSharing:{(_voipWmeetSShare.IsSharing() ? "true" : "false")}, IsScreenShareMode:{(_voipWmeetSShare.IsScreenShareMode() ? "true" : "false")}, IsWhiteBoardMode:{(_voipWmeetSShare.IsWhiteBoardMode() ? "true" : "false")}");
        }

        /// <summary>
        /// Counterpart used by the Wmeet handlers, logging PlanetKit's recorded start state.
        /// </summary>
        private void LogPlanetKitShareStatus()
        {
            if (_voipPlanetSShare == null) return;
            Logger.Write(LogLevel.DEBUG, $"[wmeet]Check planetkitSS status: HasStartShareResult:{(_voipPlanetSShare.HasStartShareResult() ? "true" : "false")}, IsSharing:{(_voipPlanetSShare.IsSharing() ? "true" : "false")} IsScreenShareMode:{(_voipPlanetSShare.IsScreenShareMode() ? "true" : "false")}, IsWhiteBoardMode:{(_voipPlanetSShare.IsWhiteBoardMode() ? "true" : "false")}");
        }

        /// <summary>
        /// Runs on the UI thread. Success with Wmeet's recorded result a failure stops PlanetKit;
        /// failure with Wmeet's recorded result a success stops Wmeet. If Wmeet has no result yet
        /// nothing is stopped here, and the Wmeet success or fail handler makes the same check once
        /// its result arrives, so whichever side reports second reconciles.
        /// </summary>
        private void PlanetOnStartMyScreenShareResult(bool result)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                if (result)
                {
                    LogWmeetShareStatus();
                    if (_voipWmeetSShare != null && _voipWmeetSShare.HasStartShareResult() && !_voipWmeetSShare.IsStartShareSuccess())
                    {
                        Logger.Write(LogLevel.WARN, $"[planetkitSS]planetkit start share screen success, but wmeet start share fail");
                        _voipPlanetSShare?.StopPlanetKitShare();
                        return;
                    }
                }
                else
                {
                    LogWmeetShareStatus();
                    if (_voipWmeetSShare != null && _voipWmeetSShare.HasStartShareResult() && _voipWmeetSShare.IsStartShareSuccess())
                    {
                        Logger.Write(LogLevel.WARN, $"[planetkitSS]planetkit start share screen fail, but wmeet start share success");
                        _voipWmeetSShare.StopWmeetSDK();
                    }
                }

            });
        }

        /// <summary>
        /// Same decision as the screen-share handler, but it runs on the thread that raised the
        /// PlanetKit event, with no UI-thread hop.
        /// </summary>
        private void PlanetOnStartWhiteBoardResult(bool result)
        {
            if (result)
            {
                LogWmeetShareStatus();
                if (_voipWmeetSShare != null && _voipWmeetSShare.HasStartShareResult() && !_voipWmeetSShare.IsStartShareSuccess())
                {
                    Logger.Write(LogLevel.WARN, $"[planetkitSS]planetkit start whiteboard success, but wmeet start share fail");
                    _voipPlanetSShare?.StopPlanetKitShare();
                    return;
                }
            }
            else
            {
                LogWmeetShareStatus();
                if (_voipWmeetSShare != null && _voipWmeetSShare.HasStartShareResult() && _voipWmeetSShare.IsStartShareSuccess())
                {
                    Logger.Write(LogLevel.WARN, $"[planetkitSS]planetkit start whiteboard fail, but wmeet start share success");
                    _voipWmeetSShare.StopWmeetSDK();
                }
            }
        }

        /// <summary>
        /// A peer started sharing: peer share audio is paused while the speaker is off (speaker on
        /// gives pause false), noise suppression is turned on, and any own PlanetKit share is
        /// stopped on the UI thread.
        /// </summary>
        private void HandlePeerStartSShare()
        {
            _voipWmeetSShare?.PausePeerAudioShare(!voipInfo.IsSpeakerOn);
            VoipService.Instance.SetNoiseSuppressor(true);
            _dispatcherQueue.RunOnUIThread(() =>
            {
                _voipPlanetSShare?.StopPlanetKitShare();
            });
        }

        /// <summary>
        /// An opened whiteboard ends any PlanetKit share.
        /// </summary>
        private void HandleWhiteBoardOpen()
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                _voipPlanetSShare?.StopPlanetKitShare();
            });
        }

        /// <summary>
        /// Decides from PlanetKit's recorded start result, not from the callback code: Wmeet is
        /// stopped only when that recorded result is a failure.
        /// </summary>
        private void HandleStartSShareSuccess()
        {
            // Mirror of the PlanetKit success branch: if PlanetKit has no result yet, nothing
            // happens here and PlanetKit's own result handler does the check later.
            _dispatcherQueue.RunOnUIThread(() =>
            {
                LogPlanetKitShareStatus();
                if (_voipPlanetSShare != null && _voipPlanetSShare.HasStartShareResult() && !_voipPlanetSShare.IsStartShareSuccess())
                {
                    Logger.Write(LogLevel.WARN, $"[wmeet]wmeet start share screen success, but planetkit-ss start share fail");
                    _voipWmeetSShare?.StopWmeetSDK();
                }
            });
        }

        /// <summary>
        /// Stops PlanetKit only when its recorded start result is success, whatever the
        /// callback code says.
        /// </summary>
        private void HandleStartSShareFail()
        {
            // Also runs on the UI thread; with no PlanetKit result recorded yet, the decision is
            // left to PlanetKit's result handler.
            _dispatcherQueue.RunOnUIThread(() =>
            {
                LogPlanetKitShareStatus();
                if (_voipPlanetSShare != null && _voipPlanetSShare.HasStartShareResult() && _voipPlanetSShare.IsStartShareSuccess())
                {
                    Logger.Write(LogLevel.WARN, $"[wmeet]wmeet start share screen fail, but planetkit-ss start share success");
                    _voipPlanetSShare?.StopPlanetKitShare();
                }
            });
        }

        /// <summary>
        /// Whiteboard counterpart of the share success check, on the UI thread.
        /// </summary>
        private void HandleWhiteboardStartSuccess()
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                LogPlanetKitShareStatus();
                if (_voipPlanetSShare != null && _voipPlanetSShare.HasStartShareResult() && !_voipPlanetSShare.IsStartShareSuccess())
                {
                    Logger.Write(LogLevel.WARN, $"[wmeet]wmeet start whiteboard success, but planetkit-ss start share fail");
                    _voipWmeetSShare?.StopWmeetSDK();
                }
            });
        }

        /// <summary>
        /// Unlike the other Wmeet result handlers, this runs directly on the callback thread.
        /// </summary>
        private void HandleWhiteboardStartFail()
        {
            LogPlanetKitShareStatus();
            if (_voipPlanetSShare != null && _voipPlanetSShare.HasStartShareResult() && _voipPlanetSShare.IsStartShareSuccess())
            {
                Logger.Write(LogLevel.WARN, $"[wmeet]wmeet start whiteboard fail, but planetkit-ss start share success");
                _voipPlanetSShare?.StopPlanetKitShare();
            }
        }

        /// <summary>
        /// Keeps PlanetKit from sharing on after Wmeet has stopped.
        /// </summary>
        private void HandleWmeetIsStopped()
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                _voipPlanetSShare?.StopPlanetKitShare();
            });
        }

        /// <summary>
        /// Local handling comes first, then every code, including the listed no-op ones and unknown
        /// codes, is re-raised to this class's subscribers with the original message.
        /// </summary>
        private void WmeetCallBack(WmeetCallBackCodeAdt errorCode, string message)
        {
            switch (errorCode)
            {
                case WmeetCallBackCodeAdt.PEER_START_SCREEN_SHARE:
                    HandlePeerStartSShare();
                    break;
                case WmeetCallBackCodeAdt.WHITE_BOARD_IS_OPENED:
                    HandleWhiteBoardOpen();
                    break;
                case WmeetCallBackCodeAdt.CALLBACK_CODE_SHARE_RESULT_SUCCESS:
                    HandleStartSShareSuccess();
                    break;
                case WmeetCallBackCodeAdt.CALLBACK_CODE_SHARE_RESULT_FAIL:
                    HandleStartSShareFail();
                    break;
                case WmeetCallBackCodeAdt.CALLBACK_CODE_WHITEBOARD_RESULT_SUCCESS:
                    HandleWhiteboardStartSuccess();
                    break;
                case WmeetCallBackCodeAdt.CALLBACK_CODE_WHITEBOARD_RESULT_FAIL:
                    HandleWhiteboardStartFail();
                    break;
                case WmeetCallBackCodeAdt.WMEET_IS_STOPPED:
                    HandleWmeetIsStopped();
                    break;
                // These codes need no coordination between the backends and fall through to the
                // re-raise.
                case WmeetCallBackCodeAdt.CALLBACK_CODE_SHARE_OTHER_PC_SEE_BLACK_SCREEN:
                case WmeetCallBackCodeAdt.MANAGE_APPLICATION_OPENED:
                case WmeetCallBackCodeAdt.MANAGE_TASKBAR_OPENED:
                case WmeetCallBackCodeAdt.MANAGE_APPLICATION_CLOSED:
                case WmeetCallBackCodeAdt.CALLBACK_CODE_SHARE_SET_NO_TARGET_RESULT_FAIL:
                default:
                    break;
            }

            WmeetCallBackEvent?.Invoke(errorCode, message);
        }

        /// <summary>
        /// Frames are passed on untouched; nothing here inspects them.
        /// </summary>
        private void FrameCallBack(SShareFrame frame)
        {
            WmeetOnFrameCallBackEvent?.Invoke(frame);
        }
    }
}
