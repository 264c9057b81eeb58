/*
 * Declares the contract for the share service the app calls. It takes a PlanetKit module and a
 * Wmeet module through two setters. It starts whiteboard or screen sharing with a capture source,
 * an audio flag and a quality, stops sharing, and reports mode, host, fluency and audio state. It
 * also toggles audio and quality, excludes windows by process, and runs annotation on a parent
 * window. It raises events for Wmeet callback codes and for shared frames.
 */
using System.Collections.Generic;
using WmeetAdapter;

namespace Voip.Services.VOIP.SShare
{
    public interface IVoipShare
    {
        void Initialize();
        void Release();

        void SetPlanetSShareModule(IPlanetKitScreenShare planetSShare);
        void SetWmeetSShareModule(IWmeetScreenShare wmeetSShare);

        void StartWhiteBoard();
        void StartShareScreen(CaptureSourceAdt capture, bool audioShare, SSQualityAdt quality);
        void StopShare();

        List<CaptureSourceAdt> GetAllShareList();
        string GetShareWindowName();

        long GetCurrentShareHostNo();

        bool IsScreenShareMode();
        bool IsSharing();
        bool IsWhiteBoardMode();

        void SetAudioShareSpeaker(string deviceName);
        void PausePeerAudioShare(bool pause);
        bool HasStartShareResult();
        bool IsStartShareSuccess();
        bool IsAudioSharing();
        bool IsShareHost(string userID);
        bool IsShareHost(long userID);
        bool IsFluencyModeSharing();

        void SetExcludedWindowByProcess(List<ulong> lstProcess);

        void ToggleShareAudio();
        void ToggleShareQuality();

        delegate void WmmetCBDelegate(WmeetCallBackCodeAdt errCode, string msg);
        event WmmetCBDelegate WmeetCallBackEvent;

        delegate void wmeetOnFrameDelegate(SShareFrame frame);
        event wmeetOnFrameDelegate WmeetOnFrameCallBackEvent;

        bool IsAnnotationStart();
        void StartAnnotation();
        void StopAnnotation();
        /// <summary>
        /// The parent window is passed as a native handle.
        /// </summary>
        void SetAnnotationParentWnd(nint wnd);
    }
}
