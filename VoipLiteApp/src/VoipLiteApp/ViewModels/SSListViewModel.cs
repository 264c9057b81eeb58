/*
 * Shows participant camera tiles in one list by forwarding add, remove, start, speaker-state and
 * release calls to a MediaListNoCropViewModel. Navigation sets and clears IsViewActive, which
 * gates RequestVideos, so peer video quality is requested only while the view is shown. Incoming
 * camera frames are written into the list by user id. StopRender resets each remote participant's
 * stored resolution before the base class stops rendering.
 */
using PlanetKitAPI;
using System;
using System.Linq;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.ViewModels.Media;
using VoipLiteApp.ViewModels.ScreenShare;

namespace VoipLiteApp.ViewModels
{
    /// <summary>
    /// Participant list without a main tile. It takes only camera feeds, and share and whiteboard
    /// callbacks are deliberately no-ops.
    /// </summary>
    public class SSListViewModel : MediaManagerBase
    {
        /// <summary>
        /// Same list tile resolution as SpeakerViewModel.ListViewResolution. Keep the two in step.
        /// </summary>
        private const EVideoResolution ListViewResolution = (EVideoResolution)2;

        public MediaListNoCropViewModel ListView { get; set; }

        public SSListViewModel() : base(MediaViewType.ListLayout)
        {
            ListView = new MediaListNoCropViewModel();
            // The list can call back into RequestVideos, so changes on its side re-request peer
            // quality through this view model.
            ListView.RequestVideos = RequestVideos;
        }

        public void OnNavigatedTo()
        {
            // IsViewActive must be set before RequestVideos, which returns early while it is
            // false.
            IsViewActive = true;
            RequestVideos();
            StartRender();
        }

        public void OnNavigatedFrom()
        {
            StopRender();
            IsViewActive = false;
        }

        protected override void AddScreen(string userId, VideoViewType viewType)
        {
            // Only VideoCall screens enter this list. Shares and whiteboards are dropped here.
            if (viewType == VideoViewType.VideoCall)
                ListView.AddScreen(userId, viewType);
        }

        protected override void AddScreen(IVideoScreen video, VideoViewType viewType)
        {
            if (viewType == VideoViewType.VideoCall)
                ListView.AddScreen(video, viewType);
        }

        protected override void RemoveScreen(string userId)
        {
            ListView.RemoveScreen(userId);
        }

        public override void StartVideo()
        {
            ListView.StartVideo();
            base.StartVideo();
        }

        protected override void UpdateSpeakerScreen(string userId, bool isSpeaking)
        {
            ListView.UpdateSpeakerScreen(userId, isSpeaking);
        }

        public override void RequestVideos()
        {
            if (!IsViewActive)
                return;

            // ToList snapshots the list, and ids that contain the local id are skipped, so no
            // request goes out for the local feed.
            foreach (var video in ListView.ScreenCollection.ToList().Where(x => !x.UserId.Contains(VoipAppUtilities.AppUtilities.GetWriterNo())))
            {
                // With no main tile here, every remote tile gets the same list resolution and no
                // user is excluded.
                RequestPeerVideo(video, ListViewResolution);
            }
        }

        public override void StopRender()
        {
            // Uses the same local-id filter as RequestVideos, so only tiles that could have been
            // requested are reset.
            foreach (var video in ListView.ScreenCollection.Where(x => !x.UserId.Contains(VoipAppUtilities.AppUtilities.GetWriterNo())))
            {
                // Participant data is keyed by user id plus the current VoIP type. A missing entry
                // yields null and is skipped.
                var userData = participantDataMgr.GetParticipantData(new Tuple<string, VoipType>(video.UserId, participantDataMgr.GetVoipType()));
                if (userData != null)
                    userData.VideoResolution = EVideoResolution.PLNK_VIDEO_RESOLUTION_UNKNOWN;
            }
            base.StopRender();
        }

        public override void Release()
        {
            base.Release();

            ListView.Release();
        }

        protected override void HandleOnVideoEvent(object recipient, SVideoFrame pVideoFrame)
        {
            // A single-space user id stands for the local camera and is mapped to the local id, so
            // it matches the local tile.
            if (pVideoFrame.userId == " ")
            {
                pVideoFrame.userId = VoipAppUtilities.AppUtilities.GetWriterNo();
            }
            // Every camera frame goes to the list. The SDK rotation enum is converted to an
            // integer for the renderer.
            ListView.WriteFrame(pVideoFrame.userId,
                pVideoFrame.pbuffer,
                (int)pVideoFrame.unWidth,
                (int)pVideoFrame.unHeight,
                (int)pVideoFrame.unDataLength,
                Windows.Graphics.DirectX.DirectXPixelFormat.R8G8B8A8UIntNormalized,
                PlanetKitUtilities.RotationEnumToInt(pVideoFrame.eRotation));
        }

        protected override void SShareOnFrameCallBack(WmeetAdapter.SShareFrame frame)
        {

        }

        protected override void SShareOnWhiteBoardFrameCallBack(Voip.Services.Messages.WhiteBoardFrame frame)
        {

        }

        /// <summary>
        /// Shares never enter this list, so there is no screen to swap.
        /// </summary>
        protected override void ChangeMediaScreen(string oldUserId, string newUserId, VideoViewType viewType)
        {

        }
        protected override bool? IsMediaScreenExisted(string userId)
        {
            // This view never reports a screen as existing, whatever the id.
            return false;
        }
    }
}
