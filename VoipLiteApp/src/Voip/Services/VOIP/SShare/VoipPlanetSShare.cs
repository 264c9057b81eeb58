/*
 * Wraps a PlanetKit screen-share object and keeps the local share state: whether anyone is
 * sharing, which user number is the host, and whether this user is in screen or whiteboard mode.
 * Initialize attaches handlers to the PlanetKit start, stop and peer events, and Release detaches
 * the same four. Starting a screen share looks up the capture id in the list that
 * InitAllCaptureList builds, so that list must be filled first. PlanetKit reports results through
 * the handlers, which run on the UI thread and update state before raising the outward event.
 * Whiteboard calls make no PlanetKit call; they only change local state.
 */
using Microsoft.UI.Dispatching;

using NeLo2API;

using PlanetKitAPI;

using System;
using System.Collections.Generic;

using VoipAppUtilities;
using VoipLiteApp.Models;
using VoipLiteApp.Services;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace Voip.Services.VOIP.SShare
{
    public class VoipPlanetSShare:IPlanetKitScreenShare
    {
        /// <summary>
        /// Raised with true or false when a whiteboard start completes; StartWhiteBoard raises it
        /// synchronously because no remote call is involved.
        /// </summary>
        public event IPlanetKitScreenShare.OnStartWhiteBoardResultDelegate OnStartWhiteBoardResultEvent;
        /// <summary>
        /// Raised on the UI thread after OnStartShareScreenSuccess or OnStartShareScreenFail has
        /// run, so subscribers already see the updated host and mode.
        /// </summary>
        public event IPlanetKitScreenShare.OnStartMyScreenShareResultDelegate OnStartMyScreenShareResultEvent;
        public PlanetKitAPI.IPlanetKitScreenShare PlanetSShare { get;private set; }


        /// <summary>
        /// Reset to false when a start or stop attempt begins and set to true once a start result
        /// has been handled; HasStartShareResult exposes it so callers can tell whether an answer
        /// has arrived.
        /// </summary>
        protected bool _hasStartShareResult = false;
        /// <summary>
        /// Tracks only this user's own share mode; a peer's share changes _isSharing and _hostNo
        /// but leaves this value as it is.
        /// </summary>
        protected PKShareMode _currentShareMode = PKShareMode.None;

        /// <summary>
        /// Resolved from the Ioc container when the object is created; every PlanetKit event
        /// handler below posts its work through it.
        /// </summary>
        protected IDispatcherQueue _dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>();
        protected VoipInfo voipInfo = Ioc.Default.GetService<VoipInfo>();

        
        //share status info
        private bool _isSharing = false;
        //share host user no
        private long _hostNo = 0L;
        //capture:display, window
        private readonly List<PKCaptureInfo> _captureInfoList = new List<PKCaptureInfo>();

        /// <summary>
        /// Only stores the PlanetKit object; no events are received until Initialize is called.
        /// </summary>
        public VoipPlanetSShare(PlanetKitAPI.IPlanetKitScreenShare planetSShare) {
            PlanetSShare = planetSShare;
        }
        /// <summary>
        /// Each call adds the handlers again, so each Initialize should be matched by one Release
        /// or the handlers fire more than once.
        /// </summary>
        public void Initialize()
        {
            PlanetSShare.OnStartMyScreenShareResultEvent += OnStartMyScreenShareResult;
            PlanetSShare.OnStopMyScreenShareResultEvent += OnStopMyScreenShareResult;
            PlanetSShare.OnPeerStartScreenShareEvent += OnPeerStartScreenShare;
            PlanetSShare.OnPeerStopScreenShareEvent += OnPeerStopScreenShare;
        }   
        public void Release()
        {
            PlanetSShare.OnStartMyScreenShareResultEvent -= OnStartMyScreenShareResult;
            PlanetSShare.OnStopMyScreenShareResultEvent -= OnStopMyScreenShareResult;
            PlanetSShare.OnPeerStartScreenShareEvent -= OnPeerStartScreenShare;
            PlanetSShare.OnPeerStopScreenShareEvent -= OnPeerStopScreenShare;
        }

        #region screen share
        /// <summary>
        /// Check before start share sceen
        /// </summary>
        protected bool CheckStartShareScreen(out PKCaptureSource captureSource, long captureId)
        {
            LogUtil.Logger.Write(LogLevel.DEBUG, "[planetkitSS]Try to start share screen");

            // Clears any earlier result so HasStartShareResult stays false until this attempt is
            // answered.
            _hasStartShareResult = false;

            // Whiteboard mode is left here before the lookup, so the mode changes even if the
            // capture source is then not found.
            if (_currentShareMode == PKShareMode.WhiteBoardSharing)
            {
                StopWhiteBoard();
            }

            // The lookup also selects the source on the video device manager as a side effect.
            if (!ProcessCaptureInfoListWhenStartSS(out captureSource, captureId))
            {
                LogUtil.Logger.Write(LogLevel.WARN, $"[planetkitSS]Capture source is not found, captureId={captureId}");
                return false;
            }

            // A found entry can still yield no capturer; starting without one would give PlanetKit
            // nothing to capture.
            if (captureSource.VideoCapturer == null)
            {
                LogUtil.Logger.Write(LogLevel.WARN, $"[planetkitSS]Could not get capturer from selected capture source, captureId={captureId}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Find and select the capture source when start sharing capture
        /// </summary>
        /// <returns>Is capture source found</returns>
        protected bool ProcessCaptureInfoListWhenStartSS(out PKCaptureSource captureSource, long captureId)
        {
            // Walks the cached capture list and stops at the first entry whose screen or window id
            // equals captureId. Every entry that is not a Screen is read as a window. For example,
            // if captureId matches a window entry, that window is selected and captureSource gets
            // type Window, its title and the capturer read back from the device manager. If
            // nothing matches, captureSource stays default and the method returns false.
            bool isFound = false;
            captureSource = default;

            foreach (PKCaptureInfo captureInfo in GetAllCaptureList())
            {
                if (captureInfo.CaptureType == PKCaptureType.Screen)
                {
                    if ((IntPtr)captureInfo.ScreenInfo.GetID() != captureId)
                    {
                        continue;
                    }
                    captureSource.CaptureId = (IntPtr)captureInfo.ScreenInfo.GetID();
                    captureSource.CaptureTitle = captureInfo.ScreenInfo.GetName();
                    captureSource.CaptureType = PKCaptureType.Screen;
                    VoipLiteApp.Services.Voip.DeviceManager.VideoDeviceManager().SelectScreen(captureInfo.ScreenInfo);
                    captureSource.VideoCapturer = VoipLiteApp.Services.Voip.DeviceManager.VideoDeviceManager().GetSelectedScreen();
                    isFound = true;
                    break;
                }
                else
                {
                    if ((IntPtr)captureInfo.WindowInfo.GetID() != captureId)
                    {
                        continue;
                    }
                    captureSource.CaptureId = (IntPtr)captureInfo.WindowInfo.GetID();
                    captureSource.CaptureTitle = captureInfo.WindowInfo.GetName();
                    captureSource.CaptureType = PKCaptureType.Window;
                    VoipLiteApp.Services.Voip.DeviceManager.VideoDeviceManager().SelectWindow(captureInfo.WindowInfo);
                    captureSource.VideoCapturer = VoipLiteApp.Services.Voip.DeviceManager.VideoDeviceManager().GetSelectedWindow();
                    isFound = true;
                    break;
                }
            }

            return isFound;
        }

        /// <summary>
        /// The boolean returns of these calls are only logged; whether the share actually started
        /// is reported later through OnStartMyScreenShareResult.
        /// </summary>
        public void StartShareScreen(long captureId)
        {
            if (PlanetSShare is null)
            {
                return;
            }
            if (!CheckStartShareScreen(out PKCaptureSource captureSource, captureId))
            {
                return;
            }

            // The capturer is set before the share is started with the same capturer.
            bool success = PlanetSShare?.SetMyScreenShareCapturer(captureSource.VideoCapturer) ?? false;
            LogUtil.Logger.Write(LogLevel.DEBUG, $"[planetkitSS]SetScreenShareCapturer return {success}");

            success = PlanetSShare?.StartMyScreenShare(captureSource.VideoCapturer) ?? false;
            LogUtil.Logger.Write(LogLevel.DEBUG, $"[planetkitSS]StartMyScreenShare return {success}");
        }
        /// <summary>
        /// Marks this user as the screen-share host by parsing the writer number; long.Parse needs
        /// that value to be numeric text.
        /// </summary>
        public void OnStartShareScreenSuccess()
        {
            LogUtil.Logger.Write(LogLevel.DEBUG, "[planetkitSS]Success to StartMyScreenShare.");

            _hasStartShareResult = true;
            _isSharing = true;
            _currentShareMode = PKShareMode.ScreenSharing;
            _hostNo = long.Parse(AppUtilities.GetWriterNo());
        }

        public void OnStartShareScreenFail()
        {
            LogUtil.Logger.Write(LogLevel.WARN, "[planetkitSS]Failed to StartMyScreenShare");
            // Only the result flag changes, so the mode and host from before the attempt stay in
            // place.
            _hasStartShareResult = true;
        }

        public void StopShareScreen()
        {
            if (PlanetSShare is null)
            {
                return;
            }

            LogUtil.Logger.Write(LogLevel.DEBUG, "[planetkitSS]Try to stop share screen");

            // The flag is reset even when the method returns early below.
            _hasStartShareResult = false;

            // Only the host in screen mode sends a stop, so calling this while a peer shares, or
            // in whiteboard mode, changes nothing but the flag.
            if (!IsShareHost() || !IsScreenShareMode())
            {
                return;
            }

            bool success = PlanetSShare?.StopMyScreenShare() ?? false;
            LogUtil.Logger.Write(LogLevel.DEBUG, $"[planetkitSS]StopMyScreenShare return {success}");
        }

        /// <summary>
        /// The mode and host are cleared only if the mode is still screen sharing, but the capture
        /// list is always emptied, so InitAllCaptureList must run again before the next
        /// StartShareScreen can find a source.
        /// </summary>
        public virtual void OnStopShareScreenSuccess()
        {
            if (_currentShareMode == PKShareMode.ScreenSharing)
            {
                _currentShareMode = PKShareMode.None;

                ClearHostInfo();
            }

            _captureInfoList.Clear();
        }
        public void OnStopShareScreenFail()
        {
            LogUtil.Logger.Write(LogLevel.WARN, "[planetkitSS]Failed to StopMyScreenShare");

            // Local capturing is stopped directly even though the share itself did not stop.
            if (PlanetSShare is not null)
            {
                //stop to capture
                PlanetSShare.StopScreenShareCapturer();
                LogUtil.Logger.Write(LogLevel.DEBUG, "[planetkitSS]StopScreenShareCapturer");
            }
        }
        #endregion

        #region whiteboard
        //whiteboard api is not exposed yet
        public void StartWhiteBoard()
        {
            // Leaving screen mode first sends an asynchronous stop, then reports success at once.
            // When that stop result later arrives, OnStopShareScreenSuccess sees whiteboard mode,
            // so it keeps the whiteboard host and only empties the capture list.
            LogUtil.Logger.Write(LogLevel.DEBUG, "[planetkitSS]Try to start whiteboard(not supported yet)");

            _hasStartShareResult = false;

            if (_currentShareMode == PKShareMode.ScreenSharing)
            {
                StopShareScreen();
            }

            OnStartWhiteBoardSuccess();
        }

        public void OnStartWhiteBoardSuccess()
        {
            LogUtil.Logger.Write(LogLevel.DEBUG, "[planetkitSS]Success to start whiteboard(not supported yet)");
            _hasStartShareResult = true;
            _currentShareMode = PKShareMode.WhiteBoardSharing;

            _isSharing = true;
            // The whiteboard host is this user's own writer number, as in screen sharing.
            _hostNo = long.Parse(AppUtilities.GetWriterNo());

            OnStartWhiteBoardResultEvent?.Invoke(true);
        }

        public void OnStartWhiteBoardFail() {
            LogUtil.Logger.Write(LogLevel.DEBUG, "[planetkitSS]Failed to start whiteboard(not supported yet)");
            _hasStartShareResult = true;
            OnStartWhiteBoardResultEvent?.Invoke(false);
        }

        public void StopWhiteBoard()
        {
            // Only the host in whiteboard mode is switched off, and since there is no remote call,
            // success is applied synchronously.
            LogUtil.Logger.Write(LogLevel.DEBUG, "[planetkitSS]Try to stop whiteboard(not supported yet)");

            _hasStartShareResult = false;
            if (IsShareHost() && IsWhiteBoardMode())
            {
                OnStopWhiteBoardSuccess();
            }
        }

        public void OnStopWhiteBoardSuccess()
        {
            LogUtil.Logger.Write(LogLevel.DEBUG, "[planetkitSS]Success to stop whiteboard(not supported yet)");

            // The mode check means a stop has no effect once the mode has already moved to screen
            // sharing or None.
            if (_currentShareMode == PKShareMode.WhiteBoardSharing)
            {
                _currentShareMode = PKShareMode.None;

                ClearHostInfo();
            }
        }

        public void OnStopWhiteBoardFail()
        {
            LogUtil.Logger.Write(LogLevel.WARN, "[planetkitSS]Failed to stop whiteboard(not supported yet) " + voipInfo.ChannelId);
        }

        #endregion

        /// <summary>
        /// Does nothing when another user is the host, so a peer's share is never stopped from
        /// here.
        /// </summary>
        public void StopPlanetKitShare()
        {
            if (IsShareHost())
            {
                LogUtil.Logger.Write(LogLevel.DEBUG, "[planetkitSS]Stop planetkit share, stop share screen or whiteboard");

                if (IsScreenShareMode())
                {
                    StopShareScreen();
                }
                else if (IsWhiteBoardMode())
                {
                    StopWhiteBoard();
                }
            }
        }

        public void InitAllCaptureList()
        {
            // The list is rebuilt from scratch, with screens first and then windows, and the
            // lookup takes the first match in that order.
            _captureInfoList.Clear();

            //display
            VoipLiteApp.Services.Voip.DeviceManager.VideoDeviceManager().GetScreenList(out List<ScreenShareInfo> screenInfoList, out int result);
            foreach (ScreenShareInfo screenShareInfo in screenInfoList)
            {
                PKCaptureInfo captureInfo = default;
                captureInfo.ScreenInfo = screenShareInfo;
                captureInfo.CaptureType = PKCaptureType.Screen;
                _captureInfoList.Add(captureInfo);
            }

            //window, except windows owned by this thread
            List<ScreenShareInfo> windowInfoList = null;
            // The result code from the screen query is reused as the ref argument for the window
            // query.
            VoipLiteApp.Services.Voip.DeviceManager.VideoDeviceManager().GetWindowList(ref windowInfoList, ref result);

            uint currentThreadId = NativeHelper.GetCurrentThreadIdW();
            foreach (ScreenShareInfo window in windowInfoList)
            {
                // A window is left out when the thread that owns it is the thread running this
                // method.
                uint threadId = NativeHelper.GetWindowThreadProcessIdW(window.GetID(), out uint processId);
                if (threadId == currentThreadId)
                {
                    continue;
                }

                PKCaptureInfo captureInfo = default;
                captureInfo.WindowInfo = window;
                captureInfo.CaptureType = PKCaptureType.Window;
                _captureInfoList.Add(captureInfo);
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so changes made by callers change what the
        /// start lookup can find.
        /// </summary>
        public List<PKCaptureInfo> GetAllCaptureList()
        {
            return _captureInfoList;
        }

        public bool IsShareHost()
        {
            // While a share is active, a writer number of 0 never counts as host. With no share,
            // _hostNo is 0, so a writer number of 0 returns true and a nonzero one returns false;
            // for example, writer 42 while peer 7 shares gives false.
            long writerNo = long.Parse(AppUtilities.GetWriterNo());
            if (_isSharing && writerNo == 0L)
            {
                return false;
            }
            return writerNo == _hostNo;
        }

        public bool IsShareHost(long userNo)
        {
            // Same rule as the parameterless overload, applied to the given number.
            if (_isSharing && userNo == 0L)
            {
                return false;
            }
            return userNo == _hostNo;
        }

        public bool IsShareHost(string userId)
        {
            // A failed parse leaves peerNo at 0, which while sharing always yields false.
            long.TryParse(userId, out long peerNo);
            return IsShareHost(peerNo);
        }

        public bool IsSharing()
        {
            return _isSharing;
        }

        public bool IsWhiteBoardMode()
        {
            return _currentShareMode == PKShareMode.WhiteBoardSharing;
        }

        public bool IsScreenShareMode()
        {
            return _currentShareMode == PKShareMode.ScreenSharing;
        }

        public bool HasStartShareResult()
        {
            return _hasStartShareResult;
        }

        public bool IsStartShareSuccess()
        {
            // Derived from the current host and mode rather than from the result flag, so it stays
            // true for as long as this user shares.
            return IsShareHost() && (IsScreenShareMode() || IsWhiteBoardMode());
        }

        #region Event handler
        protected void OnStartMyScreenShareResult(bool result)
        {
            // The state change and the outward event run together on the UI thread, state first,
            // so handlers of the event read consistent state.
            _dispatcherQueue.RunOnUIThread(() =>
            {
                if (result)
                {
                    OnStartShareScreenSuccess();
                }
                else
                {
                    OnStartShareScreenFail();
                }

                OnStartMyScreenShareResultEvent?.Invoke(result);
            });
        }

        protected void OnStopMyScreenShareResult(bool result)
        {
            // A failed stop keeps the mode and host, and only the local capturer is stopped.
            _dispatcherQueue.RunOnUIThread(() =>
            {
                if (result)
                {
                    OnStopShareScreenSuccess();
                }
                else
                {
                    OnStopShareScreenFail();
                }
            });
        }

        protected void OnPeerStartScreenShare(UserId peerId)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                LogUtil.Logger.Write(LogLevel.DEBUG, "[planetkitSS]OnPeerStartScreenShare, peerId:" + peerId.GetID() + ", peerServiceId:" + peerId.GetServiceID());
                // When any share is active, this asks to stop this user's own screen share;
                // StopShareScreen acts only if this user is the screen-share host.
                if (IsSharing())
                {
                    LogUtil.Logger.Write(LogLevel.DEBUG, "[planetkitSS]Peer switch to sharinng!, peerId:" + peerId.GetID() + ", peerServiceId:" + peerId.GetServiceID());
                    StopShareScreen();
                }

                // A peer id that is not numeric is recorded as host number 0.
                if (!long.TryParse(peerId.GetID(), out long peerNo))
                {
                    peerNo = 0L;
                }

                // The peer becomes host right away, before any stop result for this user's own
                // share arrives.
                UpdateHostInfo(peerNo);
            });
        }

        protected void OnPeerStopScreenShare(UserId peerId)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                LogUtil.Logger.Write(LogLevel.DEBUG, "[planetkitSS]OnPeerStopScreenShare, peerId:" + peerId.GetID() + ", peerServiceId:" + peerId.GetServiceID());

                // Clears host info only when the peer that stopped is the recorded host, so a stop
                // from some other peer leaves the current host in place.
                if (IsShareHost(peerId.GetID()))
                {
                    ClearHostInfo();
                }
            });
        }

        #endregion

        /// <summary>
        /// Sets the host and the sharing flag together; the share mode is not touched.
        /// </summary>
        private void UpdateHostInfo(long hostNo)
        {
            _hostNo = hostNo;
            _isSharing = true;
        }

        /// <summary>
        /// Returns to the idle state in which host number 0 means nobody is sharing.
        /// </summary>
        private void ClearHostInfo()
        {
            _hostNo = 0L;
            _isSharing = false;
        }
    }
}
