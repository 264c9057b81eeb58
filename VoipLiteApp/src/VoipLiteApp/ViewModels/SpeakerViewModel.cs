/*
 * Drives a two-part video layout: a main area, SpeakerView, built with one speaker slot, and a
 * strip, ListView. Adding screens fans out to both lists, as do removing, start, release and
 * speaker updates; share and whiteboard screens get a view type chosen per list, and their user id
 * is kept in CurrentSShareId. Camera, screen-share and whiteboard frames are routed to the list or
 * lists that should draw them. Index 0 of SpeakerView is the main tile, and UpdateSpeakerView
 * moves a user there on speaking events while auto-switch is on, or on an explicit expand.
 * Navigation hooks toggle IsViewActive, which gates RequestVideos.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Dispatching;
using PlanetKitAPI;
using System;
using System.Collections.Generic;
using System.Linq;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.ViewModels.Media;
using VoipLiteApp.ViewModels.ScreenShare;

namespace VoipLiteApp.ViewModels
{
    public class SpeakerViewModel : MediaManagerBase
    {
        /// <summary>
        /// Resolutions passed to RequestPeerVideo: the first for the index-0 SpeakerView screen,
        /// the second for every other ListView screen.
        /// </summary>
        private const EVideoResolution SpeakerViewResolution = (EVideoResolution)4;
        private const EVideoResolution ListViewResolution = (EVideoResolution)2;

        /// <summary>
        /// Both lists, SpeakerView first, so that add, remove, start, release and speaker updates
        /// reach each of them in one ForEach.
        /// </summary>
        private readonly List<MediaContainerBase> _mediaList;
        public MediaListViewModel SpeakerView { get; set; }
        public MediaListNoCropViewModel ListView { get; set; }

        public bool AutoSwitchChecked
        {
            get => _autoSwitchChecked;
            // The change message is sent only when the value really changes, and before
            // SetProperty stores it; its text is bool.ToString(), so "True" or "False".
            set
            {
                if (_autoSwitchChecked != value)
                {
                    MessageManager.Send(new VoipViewMessage()
                    {
                        Type = VoipViewMessage.MessageType.SpeakerAutoSwitchChanged,
                        Message = value.ToString()
                    });
                }
                
                SetProperty(ref _autoSwitchChecked, value);
            }
        }

        private readonly int numSpeaker = 1;

        private bool _autoSwitchChecked = true;

        public SpeakerViewModel() : base(MediaViewType.SpeakerView)
        {
            // The MediaListViewModel is given numSpeaker, which is 1.
            SpeakerView = new MediaListViewModel(numSpeaker);
            ListView = new MediaListNoCropViewModel
            {
                HeightItem = 135,
            };

            _mediaList = new List<MediaContainerBase>
            {
                SpeakerView,
                ListView
            };

            // Gives the strip this class's RequestVideos as its callback, so the strip can
            // re-request videos through the same speaker/list split.
            ListView.RequestVideos = RequestVideos;
        }

        public void OnNavigatedTo()
        {
            // Set first, because RequestVideos returns at once while IsViewActive is false.
            IsViewActive = true;
            if (VoipShare.IsSharing())
            {
                // While a share is running, auto-switch is turned off and the share screen is
                // promoted, so speaking events cannot move it out of the main tile.
                AutoSwitchChecked = false;
                UpdateSpeakerView(CurrentSShareId);
            }
            RequestVideos();
            StartRender();

            if( VoipShare.IsWhiteBoardMode() )
            {
                // Any stops at the first whiteboard screen, so only that one gets its web view
                // attached and its view type reapplied.
                SpeakerView.ScreenCollection.Any(videoScreen => {
                    if(videoScreen.ViewType == VideoViewType.WhiteBoardShare)
                    {
                        ((ShareVideoScreenViewModel)videoScreen).AttachWhiteBoardWebView();
                        ((ShareVideoScreenViewModel)videoScreen).ChangeViewType(VideoViewType.WhiteBoardShare, true); 
                        return true;
                    }
                    return false;
                } );
            }
        }

        public void OnNavigatedFrom()
        {
            // Rendering stops and participant resolutions are reset before the whiteboard web view
            // is unloaded; IsViewActive is cleared last.
            StopRender();

            if( VoipShare.IsWhiteBoardMode() )
            {
                SpeakerView.ScreenCollection.Any(videoScreen => {
                    if( videoScreen.ViewType == VideoViewType.WhiteBoardShare )
                    {
                        ((ShareVideoScreenViewModel)videoScreen).DetachWhiteBoardWebView();
                        ((ShareVideoScreenViewModel)videoScreen).UnLoadWebView(); 
                        return true;
                    }
                    return false;
                } );
            }
            IsViewActive = false;
        }

        protected override void AddScreen(string userId, VideoViewType viewType)
        {
            // A user who already has a non-null entry in ListView is not added again, to either
            // list.
            if (ListView.ScreenDict.TryGetValue(userId, out var video) && video != null)
            {
                return;
            }
            // Screen share uses the same view type in both lists and becomes the current share id.
            if (viewType == VideoViewType.ScreenShare)
            {
                CurrentSShareId = userId;
                SpeakerView.AddScreen(userId, viewType);
                ListView.AddScreen(userId, viewType);

            }
            else if( viewType > VideoViewType.ScreenShare )
            {
                CurrentSShareId = userId;
                SpeakerView.AddScreen(userId, VideoViewType.WhiteBoardShare);
                ListView.AddScreen(userId, VideoViewType.WhiteBoardShareSub);

            }
            else
            {
                _mediaList.ForEach(item => { item.AddScreen(userId, viewType); });
            }
        }

        /// <summary>
        /// Same routing as the string overload, but the branch is chosen by the screen's own
        /// ViewType rather than by the viewType argument.
        /// </summary>
        protected override void AddScreen(IVideoScreen video, VideoViewType viewType)
        {
            if (ListView.ScreenDict.TryGetValue(video.UserId, out var video1) && video1 != null)
            {
                return;
            }            

            if (video.ViewType == VideoViewType.ScreenShare)
            {
                CurrentSShareId = video.UserId;
                SpeakerView.AddScreen(video, video.ViewType);
                ListView.AddScreen(video, video.ViewType);
            }
            else if( video.ViewType > VideoViewType.ScreenShare )
            {
                CurrentSShareId = video.UserId;
                SpeakerView.AddScreen(video, VideoViewType.WhiteBoardShare);
                ListView.AddScreen(video, VideoViewType.WhiteBoardShareSub);
            }
            else
            {
                _mediaList.ForEach(item => { item.AddScreen(video, video.ViewType); });
            }
        }

        protected override void RemoveScreen(string userId)
        {
            _mediaList.ForEach(item => { item.RemoveScreen(userId); });
            // The share id is cleared only when the user being removed is the current sharer.
            if (userId == CurrentSShareId)
            {
                CurrentSShareId = null;
            }
        }

        public override void StartVideo()
        {
            // Both lists start before the base class does.
            _mediaList.ForEach(item => { item.StartVideo(); });
            base.StartVideo();
        }

        protected override void UpdateSpeakerScreen(string userId, bool isSpeaking)
        {
            _mediaList.ForEach(item => { item.UpdateSpeakerScreen(userId, isSpeaking); });
        }

        public override void Release()
        {
            // The reverse order of StartVideo: the base class is released before the two lists.
            base.Release();
            _mediaList.ForEach(item => { item.Release(); });
        }

        /// <summary>
        /// Requests the main-tile resolution for the index-0 SpeakerView screen, skipped when that
        /// screen's id equals GetWriterNo. Returns its user id even when no request was made, or
        /// null when the collection is empty or its first entry is null.
        /// </summary>
        private string RequestVideoSpeakerView()
        {
            if (SpeakerView.ScreenCollection.Count == 0)
                return null;

            var video = SpeakerView.ScreenCollection[0];
            if (video == null)
                return null;

            if (video.UserId != VoipAppUtilities.AppUtilities.GetWriterNo())
            {
                RequestPeerVideo(video, SpeakerViewResolution);
            }
            return video.UserId;
        }

        public override void RequestVideos()
        {
            if (!IsViewActive)
                return;

            // The main-tile user is excluded below so it is not requested a second time at the
            // list resolution.
            var excludeUserId = RequestVideoSpeakerView();

            // Screens whose id contains GetWriterNo's value are skipped. ToList iterates a copy,
            // so a change to the collection during the loop does not break the enumeration.
            foreach (var video in ListView.ScreenCollection.ToList().Where(x => !x.UserId.Contains(VoipAppUtilities.AppUtilities.GetWriterNo())))
            {
                if (video.UserId == excludeUserId)
                    continue;

                RequestPeerVideo(video, ListViewResolution);
            }
        }

        /// <summary>
        /// Resets VideoResolution to unknown for the main-tile user and for every strip user not
        /// matching GetWriterNo. Participant data is looked up by the pair of user id and current
        /// VoIP type; a missing entry is skipped.
        /// </summary>
        public override void StopRender()
        {
            if (SpeakerView.ScreenCollection.Count >= 1)
            {
                var video = SpeakerView.ScreenCollection[0];
                if (video.UserId != VoipAppUtilities.AppUtilities.GetWriterNo())
                {
                    var userData = participantDataMgr.GetParticipantData(new Tuple<string, VoipType>(video.UserId, participantDataMgr.GetVoipType()));
                    if (userData != null)
                        userData.VideoResolution = EVideoResolution.PLNK_VIDEO_RESOLUTION_UNKNOWN;
                }
            }

            foreach (var video in ListView.ScreenCollection.Where(x => !x.UserId.Contains(VoipAppUtilities.AppUtilities.GetWriterNo())))
            {
                var userData = participantDataMgr.GetParticipantData(new Tuple<string, VoipType>(video.UserId, participantDataMgr.GetVoipType()));
                if (userData != null)
                    userData.VideoResolution = EVideoResolution.PLNK_VIDEO_RESOLUTION_UNKNOWN;
            }

            base.StopRender();
        }

        /// <summary>
        /// The base handler still runs for every message after the speaker-specific cases.
        /// </summary>
        protected override void HandleMessage(object recipient, MediaViewMessage message)
        {
            switch (message.Type)
            {
                case MediaViewMessage.MessageType.SpeakingOn:
                    // A speaking event moves that user to the main tile only while auto-switch is
                    // on.
                    if (AutoSwitchChecked)
                    {
                        UpdateSpeakerView(message.Message);
                    }

                    break;
                case MediaViewMessage.MessageType.ExpandScreen:
                    // An expand is a manual choice: auto-switch is turned off on the UI thread,
                    // which also sends the change message, and the requested user is promoted.
                    _dispatcherQueue.RunOnUIThread(() =>
                    {
                        AutoSwitchChecked = false;
                    }, DispatcherQueuePriority.Normal);
                    UpdateSpeakerView(message.Message);
                    break;
            }

            base.HandleMessage(recipient, message);
        }

        protected override void HandleOnVideoEvent(object recipient, SVideoFrame pVideoFrame)
        {
            if (pVideoFrame.userId == " ")
            {
                pVideoFrame.userId = VoipAppUtilities.AppUtilities.GetWriterNo();
            }
            // Only frames for the index-0 user go to the main tile, when the main
            // collection is not empty. Every frame also goes to the list.
            if (SpeakerView.ScreenCollection.Count > 0 && pVideoFrame.userId == SpeakerView.ScreenCollection[0].UserId)
            {
                SpeakerView.WriteFrame(
                    pVideoFrame.userId,
                    pVideoFrame.pbuffer,
                    (int)pVideoFrame.unWidth,
                    (int)pVideoFrame.unHeight,
                    (int)pVideoFrame.unDataLength,
                    Windows.Graphics.DirectX.DirectXPixelFormat.R8G8B8A8UIntNormalized,
                    PlanetKitUtilities.RotationEnumToInt(pVideoFrame.eRotation));
            }
            ListView.WriteFrame(pVideoFrame.userId,
                pVideoFrame.pbuffer,
                (int)pVideoFrame.unWidth,
                (int)pVideoFrame.unHeight,
                (int)pVideoFrame.unDataLength,
                Windows.Graphics.DirectX.DirectXPixelFormat.R8G8B8A8UIntNormalized,
                PlanetKitUtilities.RotationEnumToInt(pVideoFrame.eRotation));
        }

        /// <summary>
        /// The share tile id is SShareIDPrefix followed by the current host number, e.g. prefix
        /// plus "7". The main tile is written only if its index-0 screen is a ScreenShare, with
        /// rotation 0. The strip is always written, with the frame's own rotation.
        /// </summary>
        protected override void SShareOnFrameCallBack(WmeetAdapter.SShareFrame frame)
        {
            var hostNo = VoipShare.GetCurrentShareHostNo();
            var userId = $"{ShareVideoScreenViewModel.SShareIDPrefix}{hostNo}";
            if (SpeakerView.ScreenCollection.Count > 0 && SpeakerView.ScreenCollection[0].ViewType == VideoViewType.ScreenShare)
            {
                SpeakerView.WriteFrame(
                        userId,
                        frame.pbuffer,
                        (int)frame.unWidth,
                        (int)frame.unHeight,
                        (int)frame.unDataLength,
                        Windows.Graphics.DirectX.DirectXPixelFormat.R8G8B8A8UIntNormalized,
                        0);
            }
            ListView.WriteFrame(
                    userId,
                    frame.pbuffer,
                    (int)frame.unWidth,
                    (int)frame.unHeight,
                    (int)frame.unDataLength,
                    Windows.Graphics.DirectX.DirectXPixelFormat.R8G8B8A8UIntNormalized,
                    (int)frame.rotation);
        }

        /// <summary>
        /// Whiteboard frames go only to a strip tile whose type is WhiteBoardShareSub, and they use
        /// B8G8R8A8 byte order where camera and share frames use R8G8B8A8.
        /// </summary>
        protected override void SShareOnWhiteBoardFrameCallBack(Voip.Services.Messages.WhiteBoardFrame frame)
        {
            var hostNo = VoipShare.GetCurrentShareHostNo();
            var userId = $"{ShareVideoScreenViewModel.SShareIDPrefix}{hostNo}";

            if( ListView.GetMediaScreen(userId)?.ViewType == VideoViewType.WhiteBoardShareSub )
            {
                ListView.WriteFrame(
                        userId,
                        frame.Buffer,
                        (int)frame.Width,
                        (int)frame.Height,
                        (int)frame.DataLength,
                        Windows.Graphics.DirectX.DirectXPixelFormat.B8G8R8A8UIntNormalized,
                        0);
            }
        }

        protected override void ChangeMediaScreen(string oldUserId, string newUserId, VideoViewType viewType)
        {
            SpeakerView.ChangeMediaScreen(oldUserId, newUserId, viewType);
            // As in AddScreen, a whiteboard change is mapped to its Sub type for the strip.
            if( viewType == VideoViewType.WhiteBoardShare )
            {
                ListView.ChangeMediaScreen(oldUserId, newUserId, VideoViewType.WhiteBoardShareSub);
            }
            else
            {
                ListView.ChangeMediaScreen(oldUserId, newUserId, viewType);
            }
            // The new user id becomes the current share id whatever the view type.
            CurrentSShareId = newUserId;
        }
        protected override bool? IsMediaScreenExisted(string userId)
        {
            // A null id yields false; a null ListView or ScreenDict yields null through the
            // null-conditional operators.
            if (userId == null)
                return false;
            return ListView?.ScreenDict?.ContainsKey(userId);
        }
        public void UpdateSpeakerView(string userId)
        {
            SpeakerView.GetScreenIndex(userId, out var userIdx);

            // Index 0 is already the main tile, and any index outside the collection, including a
            // negative one, leaves nothing to move.
            if (userIdx <= 0 || userIdx >= SpeakerView.ScreenCollection.Count)
                return;

            // The index is checked here but used later on the UI thread, where the item is removed
            // and reinserted at 0 to make it the main tile.
            _dispatcherQueue.RunOnUIThread(() =>
            {
                var item = SpeakerView.ScreenCollection[userIdx];

                // A whiteboard's web view is detached before the item leaves the collection and
                // reattached once it sits at index 0.
                if( item.ViewType == VideoViewType.WhiteBoardShare )
                {
                    ((ShareVideoScreenViewModel)item).DetachWhiteBoardWebView();
                }
                SpeakerView.ScreenCollection.RemoveAt(userIdx);
                SpeakerView.ScreenCollection.Insert(0, item);
                if (item.ViewType == VideoViewType.WhiteBoardShare)
                {
                    ((ShareVideoScreenViewModel)item).AttachWhiteBoardWebView();
                }
                // Re-requests video so the new main-tile user gets the main resolution and is
                // dropped from the strip requests.
                RequestVideos();
            }, DispatcherQueuePriority.Normal);
        }
    }
}
