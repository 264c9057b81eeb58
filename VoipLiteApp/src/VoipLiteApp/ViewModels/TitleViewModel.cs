using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using NeLo2API;
using PlanetKitAPI;
using VoipAppUtilities;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.ViewModels.Media;
using VoipLiteApp.ViewModels.ScreenShare;
using VoipLiteApp.Views;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;
using Windows.Graphics.DirectX;
using WmeetAdapter;
using WmeetCallBackCode = WmeetAdapter.WmeetCallBackCodeAdt;

namespace VoipLiteApp.ViewModels;

public class TitleViewModel : MediaManagerBase
{
    /// <summary>
    ///     Action for updating the Row and Col
    /// </summary>
    private Action<int, int, int> _updateLayoutRowAndCol;

    private int _currentPage;
    private int _previousPage;
    private double _rowSpacing;
    private double _columnSpacing;
    private readonly MediaGalleryViewModel _mediaScreenContainer;

    /// <summary>
    ///     Media screen container
    /// </summary>
    public MediaGalleryViewModel MediaScreenContainer
    {
        get => _mediaScreenContainer;
    }

    /// <summary>
    ///     Id list of users
    /// </summary>
    public List<string> UserIdList { get; private set; }

    public double VoipWidth { get; set; }
    public double VoipHeight { get; set; }

    /// <summary>
    ///     Action of updating the Row And Col
    /// </summary>
    public Action<int, int, int> UpdateLayoutRowAndCol
    {
        get => _updateLayoutRowAndCol;
        set
        {
            _updateLayoutRowAndCol = value;
            MediaScreenContainer.UpdateLayoutRowAndCol = value;
        }
    }

    /// <summary>
    ///     Set the focused item of the media screen
    /// </summary>
    public int CurrentPage
    {
        get => _currentPage;
        set
        {
            // The old page is saved before the new value is set, so FocusPage can stop the peer
            // videos on the page being left after it requests the new one. Setting the same page
            // leaves no earlier page to stop.
            _previousPage = _currentPage == value ? -1 : _currentPage;
            SetProperty(ref _currentPage, value);
            MediaScreenContainer.CurrentPage = value;
            FocusPage();
        }
    }

    /// <summary>
    ///     Update the ColumnSpacing of <see cref="MediaGalleryPageModel" />
    /// </summary>
    public double ColumnSpacing
    {
        get => _columnSpacing;
        set
        {
            _columnSpacing = value;
            if (MediaScreenContainer.MediaGalleryPages.Count > 0)
            {
                // Spacing is applied only to the last page, and it is ignored when there are no
                // pages yet.
                MediaScreenContainer.MediaGalleryPages[^1].ColumnSpacing = value;
            }
        }
    }

    /// <summary>
    ///     Update the RowSpacing of <see cref="MediaGalleryPageModel" />
    /// </summary>
    public double RowSpacing
    {
        get => _rowSpacing;
        set
        {
            _rowSpacing = value;
            if (MediaScreenContainer.MediaGalleryPages.Count > 0)
            {
                MediaScreenContainer.MediaGalleryPages[^1].RowSpacing = value;
            }
        }
    }

    public TitleViewModel() : base(MediaViewType.TitleView)
    {
        _mediaScreenContainer = new MediaGalleryViewModel(0);
        UserIdList = new List<string>();
        CurrentPage = 0;
        // This runs after the CurrentPage assignment above, so that setter cannot overwrite it.
        // Setting -1 here means the first real page change has no earlier page to stop.
        _previousPage = -1;
        // The container calls back into this presenter to request videos, so its page changes use
        // the same resolution rule and active-view check.
        MediaScreenContainer.RequestVideos = RequestVideos;
    }


    public void OnNavigatedTo()
    {
        IsViewActive = true;

        //리퀘스트 비디오 해서 이미 켜져있는 스크린들 요청
        RequestVideos();
        StartRender();
        
        if (VoipShare.IsWhiteBoardMode())
        {
            // In whiteboard mode the share tile is looked for on the first page only. Any stops at
            // the first no-edit whiteboard tile, so just one web view is attached.
            var mediaGalleryPageModel = MediaScreenContainer.MediaGalleryPages[0];

            mediaGalleryPageModel?.ScreenCollection.Any(videoScreen =>
            {
                if (videoScreen.ViewType == VideoViewType.WhiteBoardShareNoEdit)
                {
                    ((ShareVideoScreenViewModel)videoScreen).AttachWhiteBoardWebView();
                    ((ShareVideoScreenViewModel)videoScreen).ChangeViewType(VideoViewType.WhiteBoardShareNoEdit, true);
                    return true;
                }

                return false;
            });
        }
    }

    public void OnNavigatedFrom()
    {
        StopRender();

        if (VoipShare.IsWhiteBoardMode())
        {
            // Whiteboard state is torn down here just as it is set up on navigation in, and
            // IsViewActive is cleared last so that StopRender still runs while the view counts as
            // active.
            var mediaGalleryPageModel = MediaScreenContainer.MediaGalleryPages[0];
            if (mediaGalleryPageModel != null)
            {
                mediaGalleryPageModel.ScreenCollection.Any(videoScreen =>
                {
                    if (videoScreen.ViewType == VideoViewType.WhiteBoardShareNoEdit)
                    {
                        ((ShareVideoScreenViewModel)videoScreen).DetachWhiteBoardWebView();
                        ((ShareVideoScreenViewModel)videoScreen).UnLoadWebView();
                        return true;
                    }

                    return false;
                });
            }
        }

        IsViewActive = false;
    }
    
    /// <summary>
    ///     Send StartVideo signal to Planetkit
    /// </summary>
    public override void StartVideo()
    {
        AddScreen(AppUtilities.GetWriterNo(), VideoViewType.VideoCall);
        base.StartVideo();
    }

    /// <summary>
    ///     Send StopVideo signal to Planetkit
    ///     Release all the resources
    /// </summary>
    public override void Release()
    {
        base.Release();

        // The container and id list are cleared on the UI thread, while the layout callback is
        // reset right away on the calling thread.
        _dispatcherQueue.RunOnUIThread(() =>
        {
            MediaScreenContainer.Release();

            UserIdList.Clear();
        });
        UpdateLayoutRowAndCol = null;
    }

    /// <summary>
    ///     Handle resize event of the rendering screen
    /// </summary>
    /// <param name="width"></param>
    /// <param name="height"></param>
    public void ContainerSizeChanged(double width, double height)
    {
        MediaScreenContainer.ResizeVoipScreen(width, height);
    }
    
    public void RefreshPageLayout()
    {
        foreach (var o in MediaScreenContainer.MediaGalleryPages)
        {
            if (MediaScreenContainer.MediaGalleryPages.Count > 1)
            {
                o.ResizeVoipScreen(true);
            }
            else
            {
                o.ResizeVoipScreen(false);
            }
        }
    }

    /// <summary>
    ///     View가 Active됐을 때, 하이퍼레이션 하도록 하기 위해 사용
    ///     SetProperty를 이용하여 MediaGalleryPage를 이용하면 Resource Leak 발생
    /// </summary>
    public override void RequestVideos()
    {

        // While the view is inactive no peer video is requested, so a page change or screen update
        // made off screen sends nothing until OnNavigatedTo calls this again.
        if (IsViewActive == false)
        {
            return;
        }
        // This returns when there are no pages or CurrentPage is out of range, so an index that is
        // not yet valid after paging or release never reaches the page list.
        if (MediaScreenContainer.MediaGalleryPages.Count < 1 ||
            MediaScreenContainer.MediaGalleryPages.Count <= CurrentPage || CurrentPage < 0)
        {
            return;
        }

        // Quality falls as the page gets busier: one tile asks for 1080p, two to eight tiles ask
        // for 720p, and nine or more tiles ask for 360p. For example, a page of 4 tiles requests
        // 720p from every peer on it.
        var resolution = EVideoResolution.PLNK_VIDEO_RESOLUTION_VGA;
        var screenCount = MediaScreenContainer.MediaGalleryPages[CurrentPage].ScreenCollection.Count;
        if (screenCount == 1)
        {
            resolution = EVideoResolution.PLNK_VIDEO_RESOLUTION_HD_FHD;
        }
        else if (screenCount <= 8)
        {
            resolution = EVideoResolution.PLNK_VIDEO_RESOLUTION_HD_FHD;
        }

        // The local participant's own tile is skipped, since only peers are asked for video; the
        // ToList snapshot keeps the loop independent of later collection edits.
        var resultIterator = MediaScreenContainer.MediaGalleryPages[CurrentPage].ScreenCollection.ToList().Where(x => !x.UserId.Contains(AppUtilities.GetWriterNo())); 
        foreach (var screen in resultIterator)
        {
            RequestPeerVideo(screen, resolution);
        }
    }

    /// <summary>
    ///     StopVideo for any other video that is not currently in focused page
    ///     Set <see cref="UserData.VideoResolution" /> to stop
    /// </summary>
    public override void StopRender()
    {
        if (MediaScreenContainer.MediaGalleryPages.Count < 1 ||
            MediaScreenContainer.MediaGalleryPages.Count <= CurrentPage || CurrentPage < 0)
        {
            return;
        }

        var resultIterator = MediaScreenContainer.MediaGalleryPages[CurrentPage].ScreenCollection.Where(x => !x.UserId.Contains(AppUtilities.GetWriterNo()));
        foreach (var screen in resultIterator)
        {
            var user = participantDataMgr.GetParticipantData(
                new Tuple<string, VoipType>(screen.UserId, participantDataMgr.GetVoipType()));
            if (user == null)
            {
                continue;
            }

            // Setting the participant's resolution to STOP marks the peers on the visible page as
            // not rendering, and it is done before base rendering stops.
            user.VideoResolution = EVideoResolution.PLNK_VIDEO_RESOLUTION_UNKNOWN;
        }

        base.StopRender();
    }

    /// <summary>
    ///     Get the list of media screen
    /// </summary>
    /// <returns>List of Media Screen</returns>
    public List<IVideoScreen> GetMediaScreenList()
    {
        return MediaScreenContainer.AdvancedCollectionView.Select(o => (IVideoScreen)o).ToList();
    }

    /// <summary>
    ///     Handle Add Media Screen
    /// </summary>
    /// <param name="userId">The user Id of the media </param>
    protected override void AddScreen(string userId, VideoViewType viewType)
    {
        _dispatcherQueue.RunOnUIThread(() =>
        {
            // View types ordered at or after ScreenShare count as shares, so the sharer is
            // recorded even when the tile already exists and the add is skipped.
            if (viewType >= VideoViewType.ScreenShare)
            {
                CurrentSShareId = userId;
            }

            // A user who already has a tile is not added again, which keeps UserIdList free of
            // duplicates from repeated events.
            if (MediaScreenContainer.ScreenDict.TryGetValue(userId, out var mediaScreen) && mediaScreen != null)
            {
                return;
            }
            
            // A whiteboard share is always shown here in the no-edit view; the same mapping is
            // used in ChangeMediaScreen.
            if (viewType == VideoViewType.WhiteBoardShare)
                MediaScreenContainer.AddScreen(userId, VideoViewType.WhiteBoardShareNoEdit);
            else
                MediaScreenContainer.AddScreen(userId, viewType);
            UserIdList.Add(userId);
        });
    }

    /// <summary>
    ///     Handle Remove Media Screen
    /// </summary>
    /// <param name="userId">The user Id of the media to be removed</param>
    protected override void RemoveScreen(string userId)
    {
        _dispatcherQueue.RunOnUIThread(() =>
        {
            MediaScreenContainer.RemoveScreen(userId);

            if (userId == CurrentSShareId)
            {
                CurrentSShareId = null;
            }
        });
    }

    /// <summary>
    ///     Handle on speaker screen update event
    /// </summary>
    /// <param name="userId">The user Id of the media to be updated</param>
    /// <param name="isSpeaking"> Flag for current speaking media screen</param>
    protected override void UpdateSpeakerScreen(string userId, bool isSpeaking)
    {
        _dispatcherQueue.RunOnUIThread(() => { MediaScreenContainer.UpdateSpeakerScreen(userId, isSpeaking); });
    }

    protected override void HandleOnVideoEvent(object recipient, SVideoFrame pVideoFrame)
    {
        if (MediaScreenContainer.CurrentPage < 0 || MediaScreenContainer.MediaGalleryPages.Count <= 0)
        {
            return;
        }

        // A frame with a null or single-space user id is taken to be the local participant's own
        // video, so it is drawn into the writer's tile.
        if (pVideoFrame.userId == " " || pVideoFrame.userId == null)
        {
            pVideoFrame.userId = AppUtilities.GetWriterNo();
        }

        // Camera frames are written as RGBA, and the frame rotation is passed through as an
        // integer.
        MediaScreenContainer?.WriteFrame(pVideoFrame.userId, pVideoFrame.pbuffer, (int)pVideoFrame.unWidth,
            (int)pVideoFrame.unHeight, (int)pVideoFrame.unDataLength,
            DirectXPixelFormat.R8G8B8A8UIntNormalized, pVideoFrame.eRotation.RotationEnumToInt());
    }

    /// <summary>
    ///     Update the current page items
    /// </summary>
    private void FocusPage()
    {
        if (MediaScreenContainer.MediaGalleryPages.Count == 0)
        {
            return;
        }

        if (CurrentPage < 0 || CurrentPage >= MediaScreenContainer.MediaGalleryPages.Count)
        {
            return;
        }

        // Video for the new page is requested before the tiles of the previous page are stopped.
        RequestVideos();

        //Get focused page, load the screen
        //On Page Small Reisize
        if (MediaScreenContainer.MediaGalleryPages.Count > 1)
        {
            MediaScreenContainer.MediaGalleryPages[CurrentPage].ResizeVoipScreen(true);
        }
        else
        {
            MediaScreenContainer.MediaGalleryPages[CurrentPage].ResizeVoipScreen(false);
        }
        
        MediaScreenContainer.MediaGalleryPages[CurrentPage].Visibility = Visibility.Visible;


        // This returns when there is no valid previous page, such as on the first focus or after
        // pages shrank, so the index below stays in range.
        if (_previousPage < 0 || _previousPage > MediaScreenContainer.MediaGalleryPages.Count - 1)
        {
            return;
        }

        //Unfocused Page, stop the screen
        var resultIterator = MediaScreenContainer.MediaGalleryPages[_previousPage].ScreenCollection.Where(x => (!x.UserId.Contains(AppUtilities.GetWriterNo())));
        foreach (var screen in resultIterator)
        {
            StopVideo(screen.UserId);
        }
    }

    /// <summary>
    ///     Handle SShare Frame CallBack
    /// </summary>
    /// <param name="frame">Sshare frame Data</param>
    protected override void SShareOnFrameCallBack(SShareFrame frame)
    {
        if (CurrentPage < 0 || MediaScreenContainer.MediaGalleryPages.Count <= 0)
        {
            return;
        }

        var hostNo = VoipShare.GetCurrentShareHostNo();
        // The share tile is keyed by the share prefix plus the current host number, not by the
        // frame itself, so frames always go to the current host's tile.
        var sShareId = $"{ShareVideoScreenViewModel.SShareIDPrefix}{hostNo}";
        MediaScreenContainer?.WriteFrame(sShareId, frame.pbuffer, (int)frame.unWidth,
            (int)frame.unHeight, (int)frame.unDataLength,
            DirectXPixelFormat.R8G8B8A8UIntNormalized, (int)frame.rotation);
    }

    protected override void SShareOnWhiteBoardFrameCallBack(Voip.Services.Messages.WhiteBoardFrame frame)
    {
        if (CurrentPage < 0 || MediaScreenContainer.MediaGalleryPages.Count <= 0)
        {
            return;
        }

        var hostNo = VoipShare.GetCurrentShareHostNo();
        var sShareId = $"{ShareVideoScreenViewModel.SShareIDPrefix}{hostNo}";
        
        IVideoScreen screen = MediaScreenContainer.GetMediaScreen(sShareId);
        if (screen?.ViewType == VideoViewType.WhiteBoardShareNoEdit)
        {
            // Whiteboard frames are drawn only when the share tile is in the no-edit whiteboard
            // view, and they use BGRA with no rotation, unlike camera and screen-share frames.
            MediaScreenContainer?.WriteFrame(sShareId, frame.Buffer, (int)frame.Width,
                (int)frame.Height, (int)frame.DataLength,
                DirectXPixelFormat.B8G8R8A8UIntNormalized, 0);
        }
    }
    
    /// <summary>
    ///     SShare 준비 event 받았을 때 처리하는 함수
    /// </summary>
    private void HandlePeerStartSShare()
    {
        LogUtil.Logger.Write(LogLevel.FATAL,
            $"HandlePeerStartSShare channel id {voipInfo.ChannelId}");
        CloseMyWhiteBoardShare();
        MessageManager.SendOnCurrentThread(new MediaSwitchViewMessage()
        {
            Type = MediaViewType.SShareView
        });
    }

    /// <summary>
    ///     Whiteboard Open 들어왔을 때 처리하는 함수
    /// </summary>
    /// <param name="message"></param>
    private void HandleWhiteBoardOpen(string message)
    {
        LogUtil.Logger.Write(LogLevel.FATAL,
            $"HandleWhiteBoardOpen channel id: {voipInfo.ChannelId} - msg: {message}");
        var hostNo = VoipShare.GetCurrentShareHostNo();
        var myUserNumber = AppUtilities.GetWriterNo();
        // The host number is compared as a string with the local writer number, so only the local
        // user acts as host. The host closes the share picker, opens the share toolbar and
        // switches to the host media view, while others close their own share and switch to the
        // share view.
        if (string.Compare(hostNo.ToString(), myUserNumber) == 0)
        {
            MessageManager.SendOnCurrentThread(new SShareSelectViewHandler("")
            {
                Type = WindowMessageHandler.WindowMessage.Close
            });
            MessageManager.SendOnCurrentThread(new MainViewMessage(MainViewActionType.CreateSShareToolBarView));
            MessageManager.SendOnCurrentThread(new VoipViewMessage()
            {
                Type = VoipViewMessage.MessageType.SwitchToShareHostMediaView
            });
            //화이트보드를 열게 합니다.
            MessageManager.SendOnCurrentThread(new MainViewMessage(MainViewActionType.CreateWhiteBoardWindow));
        }
        else
        {
            CloseMyWhiteBoardShare();
            MessageManager.SendOnCurrentThread(new MediaSwitchViewMessage
            {
                Type = MediaViewType.SShareView
            });
        }
        // Both branches finish by asking for the whiteboard web resources to be set up.
        MessageManager.SendOnCurrentThread(new Voip.Services.Messages.WhiteBoardMessage(Voip.Services.Messages.WhiteBoardMessage.MessageType.InitWebResource, ""));
    }

    /// <summary>
    ///     Whiteboard close 들어왔을 때 처리하는 함수
    /// </summary>
    /// <param name="message"></param>
    private void HandleWhiteBoardClose(string message)
    {
        LogUtil.Logger.Write(LogLevel.FATAL,
            $"HandleWhiteBoardClose channel id {voipInfo.ChannelId}");
        var myUserNumber = AppUtilities.GetWriterNo();
        MessageManager.SendOnCurrentThread(new Voip.Services.Messages.WhiteBoardMessage(Voip.Services.Messages.WhiteBoardMessage.MessageType.Release, ""));

        // The close message carries the closing user's number, and the local windows are closed
        // only when it matches this user. The release message above is sent in either case.
        if (string.Compare(message, myUserNumber) == 0)
        {
            CloseMyWhiteBoardShare();
        }
    }

    /// <summary>
    ///     Sshare 용 callback 함수
    /// </summary>
    /// <param name="errorCode"></param>
    /// <param name="message"></param>
    protected override void WmeetCallBack(WmeetAdapter.WmeetCallBackCodeAdt errorCode, string message)
    {
        // Callbacks may arrive off the UI thread, so handling is moved to the UI thread at high
        // priority, and the base handler runs before the switch.
        _dispatcherQueue.RunOnUIThread(() =>
        {
            base.WmeetCallBack(errorCode, message);

            switch (errorCode)
            {
                case WmeetCallBackCode.SShareReady:
                    HandlePeerStartSShare();
                    break;

                case WmeetCallBackCode.Stop:
                    MessageManager.SendOnCurrentThread(new MainViewMessage(MainViewActionType.CloseWhiteBoardWindow));
                    break;
                
                case WmeetCallBackCode.WhiteBoardOpen:
                    HandleWhiteBoardOpen(message);
                    break;

                case WmeetCallBackCode.WhiteboardClose:
                    HandleWhiteBoardClose(message);
                    break;
            }
        }, DispatcherQueuePriority.High);
    }

    /// <summary>
    ///     화이트보드 또는 Sshare하고 있을 때 상대방이 Sshare 시작하면 내가 하고있던 화이트보드나 Sshare는 정지해주는 경우에 사용
    /// </summary>
    private void CloseMyWhiteBoardShare()
    {
        LogUtil.Logger.Write(LogLevel.FATAL,
            $"CloseMyWhiteBoardShare channel id {voipInfo.ChannelId}");
        MessageManager.SendOnCurrentThread(new VoipViewMessage()
        {
            Type = VoipViewMessage.MessageType.SwitchToVoipView
        });
        MessageManager.SendOnCurrentThread(new MainViewMessage(MainViewActionType.CloseSShareToolBarView));
        MessageManager.SendOnCurrentThread(new MainViewMessage(MainViewActionType.CloseWhiteBoardWindow));
    }

    /// <summary>
    ///     Sshare의 주인이 바뀔때 처리하는 로직 -> 웹뷰 때문에 화이트보드 일때와 아닐때를 구분해 주어야 함.
    /// </summary>
    /// <param name="oldUserId"></param>
    /// <param name="newUserId"></param>
    /// <param name="viewType"></param>
    protected override void ChangeMediaScreen(string oldUserId, string newUserId, VideoViewType viewType)
    {
        if(viewType == VideoViewType.WhiteBoardShare)
            MediaScreenContainer.ChangeMediaScreen(oldUserId, newUserId, VideoViewType.WhiteBoardShareNoEdit);
        else
            MediaScreenContainer.ChangeMediaScreen(oldUserId, newUserId, viewType);
        CurrentSShareId = newUserId;
    }

    protected override bool? IsMediaScreenExisted(string userId)
    {
        // A null id is reported as not present rather than being passed to the dictionary lookup.
        return userId == null ? false : MediaScreenContainer.ScreenDict.ContainsKey(userId);
    }
}
