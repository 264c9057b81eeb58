using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.WinUI.UI;
using Voip.Services.VOIP;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipAppUtilities;
using VoipLiteApp.ViewModels.Media;
using VoipLiteApp.ViewModels.ScreenShare;
using VoipLiteUtilities.Models;
using WmeetAdapter;

namespace VoipLiteApp.ViewModels;

/// <summary>
/// Base class for media container (video screen container and shared screen view in voip call).
/// </summary>
public abstract class MediaContainerBase : CommunityToolkit.Mvvm.ComponentModel.ObservableObject, IMediaContainer
{
    // The width and height of video screens 
    private double _width;
    private double _height;

    /// <summary>
    /// Used only to check whether a speaking user is an interpreter.
    /// </summary>
    private readonly ParticipantDataMgr? _participantDataMgr;
    internal VoipInfo voipInfo;
    /// <summary>
    /// The next queue object for UI thread.
    /// </summary>
    protected readonly IDispatcherQueue dispatcherQueue;

    /// <summary>
    /// Create a media screen container.
    /// </summary>
    protected MediaContainerBase()
    {
        // Live shaping is off, so changes to SortValue do not reorder the view by themselves. Each
        // screen's SortRenderChanged triggers RefreshSorting instead.
        AdvancedCollectionView = new AdvancedCollectionView(ScreenCollection, isLiveShaping: false);
        AdvancedCollectionView.SortDescriptions.Add(new SortDescription(nameof(IVideoScreen.SortValue), SortDirection.Ascending));

        _participantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>()!;
        dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>()!;
        voipInfo = Ioc.Default.GetService<VoipInfo>()!;
        // subscribe callbacks for screen share
        VoipService.Instance.GetSShareModule().WmeetCallBackEvent += WmeetCallBack;
    }

    /// <summary>
    /// Share callbacks arrive from the screen-share module and are handled on the UI thread, since
    /// they change bound IsUserSharing flags. The start and stop codes each share one handler.
    /// </summary>
    private void WmeetCallBack(WmeetCallBackCodeAdt errorCode, string? userID)
    {
        dispatcherQueue.RunOnUIThread(() =>
        {
            switch (errorCode)
            {
                case WmeetCallBackCodeAdt.WMEET_CALLBACK_WMMET_TRACK_START_NOTI:
                case WmeetCallBackCodeAdt.WMEET_CALLBACK_SHAREE_SHARE_START_NOTI:
                case WmeetCallBackCodeAdt.WMEET_CALLBACK_SHAREE_TRACK_START_NOTI:
                    OnShareStarted(userID!);
                    break;
                case WmeetCallBackCodeAdt.WMEET_CALLBACK_SHAREE_TRACK_STOP_NOTI:
                case WmeetCallBackCodeAdt.WMEET_CALLBACK_SHAREE_SHARE_STOP_NOTI:
                case WmeetCallBackCodeAdt.WMEET_CALLBACK_WMMET_TRACK_STOP_NOTI:  // handle sharing stop by sharer
                    OnShareFinished(userID!);
                    break;
            }
        });
    }

    /// <summary>
    /// Remembers the last user marked as sharing, so that a new share can clear the old flag. Only
    /// one tile is marked as sharing at a time. An empty string means nobody is recorded.
    /// </summary>
    private string _prevUserIdSharingNo = "";
    private void OnShareStarted(string userId)
    {
        if (string.IsNullOrEmpty(userId) || !ScreenDict.TryGetValue(userId, out var videoScreen))
        {
            return;
        }

        // The previous sharer is cleared only when it is a different user who is still flagged. A
        // repeated start notice from the same user therefore keeps its flag.
        if (ScreenDict.TryGetValue(_prevUserIdSharingNo, out var prevScreen) && prevScreen.UserId != userId && prevScreen.IsUserSharing)
        {
            // hide prev user screen
            prevScreen.IsUserSharing = false;
        }

        videoScreen.IsUserSharing = true;
        _prevUserIdSharingNo = userId;

    }

    private void OnShareFinished(string userId)
    {
        if (string.IsNullOrEmpty(userId) || !ScreenDict.TryGetValue(userId, out var videoScreen))
        {
            return;
        }
        videoScreen.IsUserSharing = false;
        // Any stop notice clears the record, even when the stopping user was not the recorded
        // sharer.
        _prevUserIdSharingNo = "";
    }

    private void OnSortRenderChanged()
    {
        AdvancedCollectionView.RefreshSorting();
    }

    /// <summary>
    /// Setup to start video for self and other users
    /// </summary>
    public virtual void StartVideo()
    {
        AddScreen(AppUtilities.GetWriterNo(), VideoViewType.VideoCall);
    }

    /// <summary>
    /// Adds a screen of media to the view.
    /// </summary>
    /// <param name="video">Video information item.</param>
    /// <param name="viewType">The type of media viewer.</param>
    /// <returns>True if it succeeded; False if it failed.</returns>
	public bool AddScreen(IVideoScreen video, VideoViewType viewType)
    {
        // The check runs now, but the screen is created later on the UI thread. The returned true
        // only means the add was queued, and calls made back to back are all measured against the
        // same count.
        if (IsFull())
        {
            return false;
        }
        dispatcherQueue?.RunOnUIThread(() =>
        {
            IVideoScreen videoScreen;
            if (viewType == VideoViewType.VideoCall)
            {
                videoScreen = new CallVideoScreenViewModel(video) { VideoAspectRatio = voipInfo.VideoDisplayMode };
            }
            else if (viewType >= VideoViewType.ScreenShare)
            {
                videoScreen = new ShareVideoScreenViewModel(video, viewType) { VideoAspectRatio = voipInfo.VideoDisplayMode, IsVideoOn = true, IsPin = false };
            }
            else
            {
                videoScreen = new VideoScreenViewModel(video) { VideoAspectRatio = voipInfo.VideoDisplayMode, IsVideoOn = true, IsPin = false };
            }

            videoScreen.Init();
            ScreenCollection.Add(videoScreen);
            // Indexing overwrites an existing entry for the same user. The earlier screen then
            // stays in ScreenCollection but is no longer reachable by userId.
            ScreenDict[video.UserId] = videoScreen;
            ResizeVoipScreen(Width, Height);

            videoScreen.SortRenderChanged += OnSortRenderChanged;

        });
        return true;
    }

    /// <summary>
    /// Adds a screen of media to the view.
    /// </summary>
    /// <param name="userId">User id information item.</param>
    /// <param name="viewType">The type of media viewer.</param>
    /// <returns>True if it succeeded; False if it failed.</returns>
    public virtual bool AddScreen(string userId, VideoViewType viewType)
    {
        if (IsFull())
        {
            return false;
        }
        dispatcherQueue?.RunOnUIThread(() =>
        {
            IVideoScreen videoScreen;
            if (viewType == VideoViewType.VideoCall)
            {
                videoScreen = new CallVideoScreenViewModel(userId) { VideoAspectRatio = voipInfo.VideoDisplayMode };
            }
            else if (viewType >= VideoViewType.ScreenShare)
            {
                videoScreen = new ShareVideoScreenViewModel(userId, viewType) { VideoAspectRatio = voipInfo.VideoDisplayMode, IsVideoOn = true, IsPin = false };
            }
            else
            {
                videoScreen = new VideoScreenViewModel(userId) { VideoAspectRatio = voipInfo.VideoDisplayMode, IsVideoOn = true, IsPin = false };
            }

            videoScreen.Init();
            ScreenCollection.Add(videoScreen);
            ScreenDict[userId] = videoScreen;
            ResizeVoipScreen(Width, Height);

            videoScreen.SortRenderChanged += OnSortRenderChanged;
        });
        return true;
    }

    /// <summary>
    /// Change userId of the media screen (for case of ID change such as obtained from logon)
    /// </summary>
    /// <param name="oldUserId">User id.</param>
    /// <param name="newUserId">User id.</param>
    public virtual void ChangeUserID(string oldUserId, string newUserId)
    {
        ChangeMediaScreen(oldUserId, newUserId, VideoViewType.None);
    }

    /// <summary>
    /// Change (or change id) of the media screen.
    /// </summary>
    /// <param name="oldUserId">User id.</param>
    /// <param name="newUserId">User id.</param>
    /// <param name="type">The type of new media viewer.</param>
    public virtual void ChangeMediaScreen(string oldUserId, string newUserId, VideoViewType type)
    {
        // Returns early only when neither the id nor the type changes. Only share screens are
        // renamed or retyped; call tiles are left as they are.
        if (string.Compare(oldUserId, newUserId) == 0 && type == VideoViewType.None)
        {
            return;
        }

        if (ScreenDict.TryGetValue(oldUserId, out var videoScreen) && videoScreen.ViewType >= VideoViewType.ScreenShare)
        {
            if (string.Compare(oldUserId, newUserId) != 0)
            {
                // Change only userId
                ((ShareVideoScreenViewModel)videoScreen).ChangeUserID(newUserId);

                // Change key for screen dict
                ScreenDict[newUserId] = videoScreen;
                ScreenDict.Remove(oldUserId, out var oldScreen);
            }

            if (type != VideoViewType.None)
            {
                // Change type
                ((ShareVideoScreenViewModel)videoScreen).ChangeViewType(type);
            }
        }
    }

    /// <summary>
    /// Update the information indicating that the other party is speaking.
    /// </summary>
    /// <param name="userId">User id.</param>
    /// <param name="isSpeaking">Flag indicating that the user is speaking.</param>
    public virtual void UpdateSpeakerScreen(string userId, bool isSpeaking)
    {
        if (ScreenDict.TryGetValue(userId, out var mediaScreen))
        {
            if (mediaScreen.ViewType < VideoViewType.ScreenShare)
            {
                // A non-numeric userId leaves no at 0, and that value is passed to IsInterpreter.
                // Interpreters are never shown as speaking.
                _ = long.TryParse(userId, out long no);
                var isInterpreter = _participantDataMgr.IsInterpreter(no);
                mediaScreen.SetSpeaking(isSpeaking && !isInterpreter);
            }
            else
            {
                // For share screens, the speaking flag is shown as shared audio instead.
                dispatcherQueue.RunOnUIThread(() => { ((ShareVideoScreenViewModel)mediaScreen).IsAudioShare = isSpeaking; });
            }
        }
    }

    /// <summary>
    /// userIdx is the position in ScreenCollection, which is insertion order rather than the sorted
    /// view order. It is -1 when the user has no screen.
    /// </summary>
    public virtual void GetScreenIndex(string userId, out int userIdx)
    {
        List<IVideoScreen> array = ScreenCollection.ToList();
        userIdx = array!.FindIndex(0, s => s.UserId == userId);
    }

    /// <summary>
    /// Returns whether it is full of video screens in the container.
    /// </summary>
    /// <returns>True if it is full; False otherwise.</returns>
    public virtual bool IsFull()
    {
        return false;
    }

    /// <summary>
    /// Release the resource.
    /// </summary>
    public void Release()
    {
        // Screens are released through both the collection and the dictionary. A screen held in
        // both is therefore released twice, so Release on screens must tolerate repeat calls.
        dispatcherQueue.RunOnUIThread(() =>
        {
            foreach (var videoScreen in ScreenCollection)
            {
                videoScreen.SortRenderChanged -= OnSortRenderChanged;
                videoScreen.Release();
            }
            foreach (var videoScreen in ScreenDict.Values)
            {
                videoScreen.SortRenderChanged -= OnSortRenderChanged;
                videoScreen.Release();
            }

            ScreenCollection.Clear();
            ScreenDict.Clear();
        });
    }

    /// <summary>
    /// Removes a media screen for the specified user from the container.
    /// </summary>
    /// <param name="userId">User id.</param>
    public virtual void RemoveScreen(string userId)
    {
        dispatcherQueue.RunOnUIThread(() =>
        {
            if (ScreenDict.TryGetValue(userId, out var mediaScreen))
            {
                // The sort handler is detached before release so a late SortRenderChanged cannot
                // refresh a view that no longer holds this screen.
                mediaScreen.SortRenderChanged -= OnSortRenderChanged;
                ScreenCollection.Remove(mediaScreen);
                ScreenDict.Remove(userId, out var videoScreen);

                mediaScreen.Release();

                ResizeVoipScreen(Width, Height);
            }
        });
    }

    /// <summary>
    /// Get the media screen for the specified user.
    /// </summary>
    /// <param name="userId">User id.</param>
    /// <returns>The media screen of the specified user.</returns>
    public IVideoScreen? GetMediaScreen(string userId)
    {
        if (ScreenDict.TryGetValue(userId, out var wrapper))
        {
            return wrapper;
        }
        return default;
    }

    /// <summary>
    /// Store a video frame and update the media screen for the userid.
    /// </summary>
    /// <param name="userId">User id.</param>
    /// <param name="frame">A video frame.</param>
    /// <param name="width">Video frame width.</param>
    /// <param name="height">Video frame height.</param>
    /// <param name="length">Video frame length.</param>
    /// <param name="format">Video frame format.</param>
    /// <param name="rotation">Video frame rotation.</param>
    /// <returns>True if it succeeded; False if it failed.</returns>
    public bool WriteFrame(string userId, nint frame, int width, int height, int length, Windows.Graphics.DirectX.DirectXPixelFormat format = Windows.Graphics.DirectX.DirectXPixelFormat.R8G8B8A8UIntNormalized, int rotation = 0)
    {
        // Frames are written on the caller's thread. The screen's SaveVideoFrame and Update handle
        // any marshalling. False is returned when no screen exists yet for the user, for example
        // while AddScreen is still queued.
        if (userId == null)
        {
            return false;
        }

        if (ScreenDict.TryGetValue(userId, out var videoScreen) && videoScreen != null)
        {
            videoScreen.SaveVideoFrame(frame, width, height, length, format, rotation);
            videoScreen.Update();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Store a video frame and update the media screen for the userid.
    /// </summary>
    /// <param name="userId">User id.</param>
    /// <param name="frame">A video frame.</param>
    /// <param name="width">Video frame width.</param>
    /// <param name="height">Video frame height.</param>
    /// <param name="length">Video frame length.</param>
    /// <param name="format">Video frame format.</param>
    /// <param name="rotation">Video frame rotation.</param>
    /// <returns>True if it succeeded; False if it failed.</returns>
    public bool WriteFrame(string userId, byte[] frame, int width, int height, int length, Windows.Graphics.DirectX.DirectXPixelFormat format = Windows.Graphics.DirectX.DirectXPixelFormat.R8G8B8A8UIntNormalized, int rotation = 0)
    {
        if (userId == null)
        {
            return false;
        }
        if (ScreenDict.TryGetValue(userId, out var videoScreen) && videoScreen != null)
        {
            videoScreen.SaveVideoFrame(frame, width, height, length, format, rotation);
            videoScreen.Update();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Resize the screens to fit the display size.
    /// </summary>
    /// <param name="width">Display width.</param>
    /// <param name="height">Display height.</param>
    public abstract void ResizeVoipScreen(double width, double height);

    /// <summary>
    /// Get/Set the width of the display area.
    /// </summary>
    public double Width
    {
        get => _width;
        set => SetProperty(ref _width, value);
    }

    /// <summary>
    /// Get/Set the height of the display area.
    /// </summary>
    public double Height
    {
        get => _height;
        set => SetProperty(ref _height, value);
    }
    /// <summary>
    /// The dictionary of MediaScreen.
    /// </summary>
    public ConcurrentDictionary<string, IVideoScreen> ScreenDict
    {
        get => _screenDict;
    }
    private readonly ConcurrentDictionary<string, IVideoScreen> _screenDict = new ConcurrentDictionary<string, IVideoScreen>();

    /// <summary>
    /// The collection of IVideoScreen.
    /// </summary>
    public ObservableCollection<IVideoScreen> ScreenCollection
    {
        get => _screenCollection;
        set => SetProperty(ref _screenCollection, value);
    }

    /// <summary>
    /// Get the number of screens.
    /// </summary>
    public int NumScreen => ScreenCollection.Count;

    public AdvancedCollectionView AdvancedCollectionView { get; set; }
    private ObservableCollection<IVideoScreen> _screenCollection = new ObservableCollection<IVideoScreen>();

}
