/*
 * Declares the contract for a screen share and whiteboard engine: calls to start and stop screen
 * sharing, the whiteboard and annotation, engine lifecycle calls, and many state queries. The
 * interface itself holds no state, so implementations decide what each query reports and when the
 * two events fire. Callers must subscribe to those events before starting work whose outcome they
 * need.
 */
using System.Collections.Generic;
using WmeetAdapter;

namespace Voip.Services.VOIP.SShare
{
    /// <summary>
    /// The screen share and whiteboard engine (WmeetAdapter) as VoipSShare drives it; the sibling of
    /// IPlanetKitScreenShare. Results and frames come back through the two events.
    /// </summary>
    public interface IWmeetScreenShare
    {
        /// <summary>
        /// Nested in the interface, so callers name it IWmeetScreenShare.WmeetCBDelegate; it pairs
        /// an engine code with a text message.
        /// </summary>
        delegate void WmeetCBDelegate(WmeetCallBackCodeAdt code, string message);
        delegate void WmeetOnFrameDelegate(SShareFrame frame);

        event WmeetCBDelegate WmeetCallBackEvent;
        event WmeetOnFrameDelegate WmeetOnFrameCallBackEvent;

        void Initialize();
        void Release();

        void StartShareScreen(CaptureSourceAdt capture, bool audioShare, SSQualityAdt quality);
        void StopShareScreen();
        void StartWhiteBoard();
        void StopWhiteBoard();
        void StopWmeetSDK();
        void QuitWmeetSDK();

        List<CaptureSourceAdt> GetAllShareList();
        string GetShareWindowName();
        long GetCurrentShareHostNo();
        bool IsScreenShareMode();
        bool IsSharing();
        bool IsWhiteBoardMode();
        bool HasStartShareResult();
        bool IsStartShareSuccess();
        bool IsAudioSharing();
        bool IsShareHost(string userID);
        bool IsShareHost(long userID);
        bool IsFluencyModeSharing();

        void SetAudioShareSpeaker(string deviceName);
        void PausePeerAudioShare(bool pause);
        void SetExcludedWindowByProcess(List<ulong> lstProcess);
        void ToggleShareAudio();
        void ToggleShareQuality();

        bool IsAnnotationStart();
        void StartAnnotation();
        void StopAnnotation();
        void SetAnnotationParentWnd(IntPtr wnd);
    }
}
