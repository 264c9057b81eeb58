/*
 * Runs the screen-share page, which has two video slots, MainView and SubView. One slot holds the
 * shared screen (a screen share or a whiteboard) and the other holds a speaker taken from
 * SpeakerView. Share frames from the base callbacks go to SShareView, and peer video frames go
 * through SpeakerView only for users shown in a slot. Swapping exchanges the slots and their sizes
 * and flips isMainViewSShare, which SwitchToSpeakerScreen reads to pick the slot it overwrites.
 * Zoom keeps a scale factor between 0.5 and 3.0, and CheckZoomState turns the zoom buttons on and
 * off to match it.
 */
using System;
using System.Linq;
using Microsoft.UI.Dispatching;
using PlanetKitAPI;
using Voip.Services.Messages;
using VoipAppUtilities;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.ViewModels.ScreenShare;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;

namespace VoipLiteApp.ViewModels.Media;

public class SShareViewModel : MediaManagerBase
{
    #region Fields

    /// <summary>
    /// The two visible slots. After AddScreen one of them is normally SShareView, and the other
    /// holds a screen from SpeakerView.ScreenCollection.
    /// </summary>
    private IVideoScreen _mainView;
    private IVideoScreen _subView;

    private bool _isZoomEnabled;
    private bool _isZoomOutEnabled;
    private bool _isZoomInEnabled;
    private bool _isZoomExtraEnabled;

    /// <summary>
    /// True while the share side sits in MainView. SwapScreenClicked flips it every time, and
    /// SwitchToSpeakerScreen writes the speaker into the slot it does not name.
    /// </summary>
    private bool isMainViewSShare = true;
    /// <summary>
    /// Set by OnNavigatedTo and ChangeMediaScreen. SShareOnFrameCallBack logs the sizes of the next
    /// share frame and then clears it, so only one frame is logged each time it is set.
    /// </summary>
    private bool _logOnFrame = false;

    #endregion

    #region Properties

    public IVideoScreen MainView
    {
        get => _mainView;
        set => SetProperty(ref _mainView, value);
    }

    public IVideoScreen SubView
    {
        get => _subView;
        set => SetProperty(ref _subView, value);
    }

    public bool IsZoomEnabled
    {
        get => _isZoomEnabled;
        set => SetProperty(ref _isZoomEnabled, value);
    }

    public bool IsZoomOutEnabled
    {
        get => _isZoomOutEnabled;
        set => SetProperty(ref _isZoomOutEnabled, value);
    }

    public bool IsZoomInEnabled
    {
        get => _isZoomInEnabled;
        set => SetProperty(ref _isZoomInEnabled, value);
    }

    public bool IsZoomExtraEnabled
    {
        get => _isZoomExtraEnabled;
        set => SetProperty(ref _isZoomExtraEnabled, value);
    }

    public ShareVideoScreenViewModel SShareView { get; set; }

    public MediaListViewModel SpeakerView { get; set; }

    #endregion

    /// <summary>
    /// Zoom factor passed to MainView.Scale. It starts at 1.0 and moves in 0.5 steps, so four
    /// ZoomIn clicks give 1.5, 2.0, 2.5 and 3.0. At 3.0 CheckZoomState disables zoom in.
    /// </summary>
    private float _scaleAddIn = 1.0f;
    private readonly float _minScaleAddIn = 0.5f;
    private readonly float _maxScaleAddin = 3.0f;
    private readonly float _scaleStep = 0.5f;

    

    #region Constructor

    /// <summary>
    /// Both slots start as placeholders with empty user IDs. AddScreen later replaces MainView with
    /// the real share screen, and StartVideo fills SubView. Zoom starts disabled in whiteboard
    /// mode.
    /// </summary>
    public SShareViewModel() : base(MediaViewType.SShareView)
    {
        IsZoomEnabled = !VoipShare.IsWhiteBoardMode();
        IsZoomOutEnabled = true;
        IsZoomInEnabled = true;
        IsZoomExtraEnabled = true;

        MainView = new ShareVideoScreenViewModel("", VideoViewType.ScreenShare);
        SubView = new CallVideoScreenViewModel("", false);
        isMainViewSShare = true;

        // SpeakerView does not resize itself, and its RequestVideos callback is this class's
        // RequestVideos, so it only requests video while the view is active.
        SpeakerView = new MediaListViewModel(1);
        SpeakerView.IsAutoResize = false;
        SpeakerView.RequestVideos = RequestVideos;

    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Adds the local user's screen before switching to index 0, so the speaker slot has something
    /// to show before base.StartVideo runs.
    /// </summary>
    public override void StartVideo()
    {
        SpeakerView.AddScreen(AppUtilities.GetWriterNo(), VideoViewType.VideoCall);

        SwitchToSpeakerScreen(0);

        base.StartVideo();
    }

    /// <summary>
    /// IsViewActive must be set before RequestVideos, which returns early while the view is
    /// inactive. In whiteboard mode the web view is reattached and the current view type is applied
    /// again.
    /// </summary>
    public void OnNavigatedTo()
    {
        _logOnFrame = true;
        IsViewActive = true;
        RequestVideos();
        StartRender();

        if (VoipShare.IsWhiteBoardMode())
        {
            SShareView?.AttachWhiteBoardWebView();
            SShareView?.ChangeViewType(SShareView.ViewType, true);
        }
    }

    /// <summary>
    /// The web view is detached and unloaded before IsViewActive is cleared. Any later
    /// RequestVideos call then does nothing until OnNavigatedTo runs.
    /// </summary>
    public void OnNavigatedFrom()
    {
        StopRender();

        SShareView?.DetachWhiteBoardWebView();
        SShareView?.UnLoadWebView();

        IsViewActive = false;
    }

    public override void Release()
    {
        base.Release();

        SShareView?.Release();
        SpeakerView?.Release();
    }

    public void MainViewSizeChanged(double width, double height)
    {
        MainView.ReSize(width, height);
    }

    public void SubViewSizeChanged(double width, double height)
    {
        SubView.ReSize(width, height);
    }

    /// <summary>
    /// In whiteboard mode the web view is detached first. It is reattached below in the mode that
    /// fits the slot the share moved into: editable WhiteBoardShare in MainView,
    /// WhiteBoardShareNoEdit in SubView.
    /// </summary>
    public void SwapScreenClicked()
    {
        if (VoipShare.IsWhiteBoardMode())
        {
            SShareView?.DetachWhiteBoardWebView();
            SShareView?.UnLoadWebView();
        }

        isMainViewSShare = !isMainViewSShare;

        var tempScreen = SubView;
        (MainView, SubView) = (tempScreen, MainView);

        // 스왑 후 나머지 Size도 초기화
        (MainView.ScreenWidth, SubView.ScreenWidth) = (SubView.ScreenWidth, MainView.ScreenWidth);
        (MainView.ScreenHeight, SubView.ScreenHeight) = (SubView.ScreenHeight, MainView.ScreenHeight);

        MainView.ReSize(MainView.ScreenWidth, MainView.ScreenHeight);
        SubView.ReSize(SubView.ScreenWidth, SubView.ScreenHeight);

        // Zoom is enabled only when the share is in MainView and is not a whiteboard.
        if (MainView.Equals(SShareView))
        {
            // SShareView를 Main으로 변경
            if (VoipShare.IsWhiteBoardMode())
            {
                IsZoomEnabled = false;

                SShareView.ChangeViewType(VideoViewType.WhiteBoardShare, false);
                SShareView?.AttachWhiteBoardWebView();
            }
            else
            {
                IsZoomEnabled = true;
            }
        }
        else
        {
            // With a speaker in MainView, zoom is turned off and a SpeakerAutoSwitchChanged
            // message is sent with the text "True".
            IsZoomEnabled = false;

            MessageManager.Send(new VoipViewMessage
            {
                Type = VoipViewMessage.MessageType.SpeakerAutoSwitchChanged,
                Message = true.ToString()
            });

            if (VoipShare.IsWhiteBoardMode())
            {
                var viewType = VideoViewType.WhiteBoardShareNoEdit;

                SShareView.ChangeViewType(viewType, false);
                SShareView?.AttachWhiteBoardWebView();
            }
        }

        IsZoomExtraEnabled = true;
    }

    /// <summary>
    /// Nothing here clamps the value. The limits are kept only by CheckZoomState disabling the
    /// zoom-in button at 3.0 and the zoom-out button at 0.5.
    /// </summary>
    public void ZoomInClicked()
    {
        _scaleAddIn += _scaleStep;
        MainView.Scale(_scaleAddIn);

        IsZoomExtraEnabled = false;

        CheckZoomState();
    }

    public void ZoomOutClicked()
    {
        _scaleAddIn -= _scaleStep;
        MainView.Scale(_scaleAddIn);

        IsZoomExtraEnabled = false;

        CheckZoomState();
    }

    /// <summary>
    /// Resets the scale to 1.0 at original size and disables this button. ZoomReduceClicked fits
    /// the view and enables it again, so the two act as a toggle pair.
    /// </summary>
    public void ZoomExtraClicked()
    {
        _scaleAddIn = 1.0f;

        MainView.SetOriginalSize();
        MainView.Scale(_scaleAddIn);
        CheckZoomState();

        IsZoomExtraEnabled = false;
    }

    public void ZoomReduceClicked()
    {
        _scaleAddIn = 1.0f;

        MainView.SetFitSize();
        MainView.Scale(_scaleAddIn);
        CheckZoomState();

        IsZoomExtraEnabled = true;
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Screen-share frames are copied as RGBA with the rotation carried by the frame, then the
    /// share screen is redrawn.
    /// </summary>
    protected override void SShareOnFrameCallBack(WmeetAdapter.SShareFrame frame)
    {
        if (SShareView == null)
        {
            LogUtil.Logger.Write(LogUtil.LogLevel.ERROR, $"[SShareViewModel] SShareOnFrameCallBack: SShareView is null");
            return;
        }

        if (_logOnFrame)
        {
            LogUtil.Logger.Write(LogUtil.LogLevel.DEBUG, $"[SShareViewModel] SShareOnFrameCallBack, width: {frame.unWidth}, height: {frame.unHeight}, length: {frame.unDataLength}");
            LogUtil.Logger.Write(LogUtil.LogLevel.DEBUG, $"[SShareViewModel] SShareView, width: {SShareView?.ScreenWidth}, height: {SShareView?.ScreenHeight}");
        }
        _logOnFrame = false;

        SShareView?.SaveVideoFrame(frame.pbuffer, (int)frame.unWidth, (int)frame.unHeight, (int)frame.unDataLength, Windows.Graphics.DirectX.DirectXPixelFormat.R8G8B8A8UIntNormalized, (int)frame.rotation);
        SShareView?.Update();
    }

    /// <summary>
    /// Whiteboard pixel frames are ignored unless the share's view type is ordered above
    /// ScreenShare. They are copied, as BGRA with no rotation, only while the share screen sits in
    /// SubView.
    /// </summary>
    protected override void SShareOnWhiteBoardFrameCallBack(WhiteBoardFrame frame)
    {
        if (SShareView == null)
        {
            return;
        }

        if (SShareView.ViewType <= VideoViewType.ScreenShare)
        {
            return;
        }

        if (SubView.Equals(SShareView))
        {
            SShareView?.SaveVideoFrame(frame.Buffer, (int)frame.Width, (int)frame.Height, (int)frame.DataLength, Windows.Graphics.DirectX.DirectXPixelFormat.B8G8R8A8UIntNormalized, 0);
            SShareView?.Update();
        }
    }

    /// <summary>
    /// View types ordered below ScreenShare are speaker video and go to SpeakerView. Any other type
    /// builds a new share screen, keeping ScreenShare as is and mapping every other type to
    /// WhiteBoardShare. The share is always placed in MainView, and isMainViewSShare is not
    /// touched.
    /// </summary>
    protected override void AddScreen(string userId, VideoViewType viewType)
    {
        LogUtil.Logger.Write(LogUtil.LogLevel.DEBUG, $"[SShareViewModel] AddScreen, userID: {userId}, viewType: {viewType}");

        // Speaker
        if (viewType < VideoViewType.ScreenShare)
        {
            SpeakerView.AddScreen(userId, viewType);
            return;
        }

        // Sharing
        var svType = VideoViewType.ScreenShare;
        if(viewType != VideoViewType.ScreenShare)
            svType = VideoViewType.WhiteBoardShare;

        SShareView = new ShareVideoScreenViewModel(userId, svType);
        SShareView.IsVideoOn = true;
        SShareView.Init();

        MainView = SShareView;
        CurrentSShareId = userId;
    }

    /// <summary>
    /// Same routing as the string overload, but the share screen is built around an existing screen
    /// instead of a user ID.
    /// </summary>
    protected override void AddScreen(IVideoScreen video, VideoViewType viewType)
    {
        LogUtil.Logger.Write(LogUtil.LogLevel.DEBUG, $"[SShareViewModel] AddScreen, userID: {video.UserId}, viewType: {viewType}");

        // Speaker
        if (viewType < VideoViewType.ScreenShare)
        {
            SpeakerView.AddScreen(video, viewType);
            return;
        }

        // Sharing
        var svType = VideoViewType.ScreenShare;
        if (viewType != VideoViewType.ScreenShare)
            svType = VideoViewType.WhiteBoardShare;

        SShareView = new ShareVideoScreenViewModel(video, svType);
        SShareView.IsVideoOn = true;
        SShareView.Init();

        MainView = SShareView;
        CurrentSShareId = video.UserId;
    }

    /// <summary>
    /// When a user who is not already in SubView starts speaking, the speaker slot is switched on
    /// the UI thread. SwitchToSpeakerScreen ignores an index past the end of the list.
    /// </summary>
    protected override void HandleMessage(object recipient, MediaViewMessage message)
    {
        if (message.Type == MediaViewMessage.MessageType.SpeakingOn && message.Message != SubView.UserId)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                SpeakerView.GetScreenIndex(message.Message, out int speakerIdx);
                SwitchToSpeakerScreen(speakerIdx);
            }, DispatcherQueuePriority.Normal);
        }

        base.HandleMessage(recipient, message);
    }

    /// <summary>
    /// A user ID of a single space is rewritten to the local writer number, so the frame is treated
    /// as the local user's. Frames are dropped while SpeakerView is empty, and are written only for
    /// users shown in one of the two slots.
    /// </summary>
    protected override void HandleOnVideoEvent(object recipient, SVideoFrame pVideoFrame)
    {
        if (pVideoFrame.userId == " ")
        {
            pVideoFrame.userId = AppUtilities.GetWriterNo();
        }

        if (SpeakerView.ScreenCollection.Count == 0)
        {
            return;
        }

        if (pVideoFrame.userId == MainView?.UserId ||
            pVideoFrame.userId == SubView?.UserId)
        {
            SpeakerView.WriteFrame(pVideoFrame.userId, pVideoFrame.pbuffer, (int)pVideoFrame.unWidth, (int)pVideoFrame.unHeight, (int)pVideoFrame.unDataLength, Windows.Graphics.DirectX.DirectXPixelFormat.R8G8B8A8UIntNormalized, PlanetKitUtilities.RotationEnumToInt(pVideoFrame.eRotation));
        }
    }

    /// <summary>
    /// Runs on the UI thread. The share owner's ID is never removed here. After a removal, the
    /// first remaining speaker is put back into the speaker slot.
    /// </summary>
    protected override void RemoveScreen(string userId)
    {
        _dispatcherQueue.RunOnUIThread(() =>
        {
            if (userId != SShareView?.UserId)
            {
                SpeakerView.RemoveScreen(userId);

                if (SpeakerView.ScreenCollection.Count > 0)
                {
                    SwitchToSpeakerScreen(0);
                }
            }            
        }, DispatcherQueuePriority.Normal);
    }

    // 비디오 Request
    public override void RequestVideos()
    {
        if (!IsViewActive)
        {
            return;
        }

        var screens = SpeakerView.ScreenCollection.ToList().Where(x => !x.UserId.Contains(AppUtilities.GetWriterNo()));

        foreach (var screen in screens)
        {
            RequestPeerVideo(screen, EVideoResolution.PLNK_VIDEO_RESOLUTION_VGA);
        }
    }

    /// <summary>
    /// At or above 3.0, zoom in is disabled; at or below 0.5, zoom out is disabled. Both cases send
    /// ScreenZoomMaxMin carrying IsZoomOutEnabled, which is "True" at the maximum and "False" at
    /// the minimum. Between the limits both buttons are enabled and no message is sent.
    /// </summary>
    private void CheckZoomState()
    {
        if (_scaleAddIn >= _maxScaleAddin)
        {
            IsZoomInEnabled = false;
            IsZoomOutEnabled = true;

            MessageManager.Send(new VoipViewMessage
            {
                Type = VoipViewMessage.MessageType.ScreenZoomMaxMin,
                Message = IsZoomOutEnabled.ToString()
            });

            return;
        }

        if (_scaleAddIn <= _minScaleAddIn)
        {
            IsZoomOutEnabled = false;
            IsZoomInEnabled = true;

            MessageManager.Send(new VoipViewMessage
            {
                Type = VoipViewMessage.MessageType.ScreenZoomMaxMin,
                Message = IsZoomOutEnabled.ToString()
            });

            return;
        }

        IsZoomOutEnabled = true;
        IsZoomInEnabled = true;
    }

    /// <summary>
    /// Before base.StopRender, each remote speaker's stored VideoResolution is reset to the value
    /// -1 cast to EVideoResolution. Participants are looked up by user ID plus the current voip
    /// type, and ones not found are skipped.
    /// </summary>
    public override void StopRender()
    {
        var screens = SpeakerView.ScreenCollection.Where(x => !x.UserId.Contains(AppUtilities.GetWriterNo()));

        foreach (var screen in screens)
        {
            var participant = participantDataMgr.GetParticipantData(new Tuple<string, Models.Participant.VoipType>(screen.UserId, participantDataMgr.GetVoipType()));
            if (participant != null)
            {
                participant.VideoResolution = (EVideoResolution)(-1);
            }
        }

        base.StopRender();
    }

    /// <summary>
    /// The share owner's speaking state is shown as IsAudioShare on the share screen. All other
    /// users are updated in SpeakerView.
    /// </summary>
    protected override void UpdateSpeakerScreen(string userId, bool isSpeaking)
    {
        if (SShareView?.UserId == userId)
        {
            SShareView.IsAudioShare = isSpeaking;
        }
        else
        {
            SpeakerView.UpdateSpeakerScreen(userId, isSpeaking);
        }
    }

    /// <summary>
    /// The existing share screen is reused with the new user ID instead of being rebuilt. The zoom
    /// flag is posted to the UI thread, while the view-type change runs on the calling thread.
    /// </summary>
    protected override void ChangeMediaScreen(string oldUserId, string newUserId, VideoViewType viewType)
    {
        LogUtil.Logger.Write(LogUtil.LogLevel.DEBUG, $"[SShareViewModel] ChangeMediaScreen, oldUserId: {oldUserId}, newUserId: {newUserId}, viewType: {viewType}");

        _logOnFrame = true;
        SShareView?.ChangeUserID(newUserId);

        if (viewType == VideoViewType.WhiteBoardShare)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                IsZoomEnabled = false;
            }, DispatcherQueuePriority.Normal);
        }
        else
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                IsZoomEnabled = true;
            }, DispatcherQueuePriority.Normal);
        }

        // A whiteboard sitting in SubView gets the read-only type, and its web view is attached
        // only while the page is active.
        if (viewType == VideoViewType.WhiteBoardShare)
        {
            if (SubView != null && SubView.Equals(SShareView))
            {
                SShareView?.ChangeViewType(VideoViewType.WhiteBoardShareNoEdit, false);
            }
            else
            {
                SShareView?.ChangeViewType(viewType, false);
            }

            if (IsViewActive)
            {
                SShareView?.AttachWhiteBoardWebView();
            }
        }
        else
        {
            SShareView?.ChangeViewType(viewType, false);
        }

        CurrentSShareId = newUserId;
    }

    /// <summary>
    /// Returns false for a null ID. Otherwise the result is true only when a share screen exists
    /// and its owner matches; the comparison itself never yields null.
    /// </summary>
    protected override bool? IsMediaScreenExisted(string userId)
    {
        if (userId == null)
        {
            return false;
        }

        return SShareView?.UserId == userId;
    }

    /// <summary>
    /// After the base handles the new share, a share sitting in SubView is swapped into MainView.
    /// </summary>
    protected override void ReceiveSShareOrWhiteBoard(string message, bool isWhiteBoard)
    {
        base.ReceiveSShareOrWhiteBoard(message, isWhiteBoard);

        if (SubView.Equals(SShareView))
        {
            SwapScreenClicked();
        }
    }

    /// <summary>
    /// An index past the end of the list is ignored. The speaker replaces whichever slot is not the
    /// share and takes that slot's size. Example: with the share in main and SubView at 320x180,
    /// the chosen speaker screen is resized to 320x180.
    /// </summary>
    private void SwitchToSpeakerScreen(int screenIdx)
    {
        if (screenIdx >= SpeakerView.ScreenCollection.Count)
        {
            return;
        }

        double w, h;
        if (isMainViewSShare)
        {
            w = SubView.ScreenWidth;
            h = SubView.ScreenHeight;
            SubView = SpeakerView.ScreenCollection[screenIdx];
            SubView.ReSize(w, h);
        }
        else
        {
            w = MainView.ScreenWidth;
            h = MainView.ScreenHeight;
            MainView = SpeakerView.ScreenCollection[screenIdx];
            MainView.ReSize(w, h);
        }
    }
    #endregion
}
