/*
 * Shared base for the media views of a call. It reacts to app messages and VoIP events by adding,
 * removing, replacing or highlighting screens through abstract members that subclasses implement.
 * The constructor registers for MediaViewMessage and VoipEventMessage and for the share module's
 * Wmeet callback. StartRender and StopRender add and remove the frame and whiteboard
 * subscriptions, and Release drops the message registrations and share callbacks. Screen and
 * whiteboard shares become a screen whose id is ShareVideoScreenViewModel.SShareIDPrefix plus the
 * id in the callback message, checked against CurrentSShareId.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using NeLo2API;
using PlanetKitAPI;
using Voip.Services.Messages;
using Voip.Services.VOIP;
using Voip.Services.VOIP.SShare;
using WmeetAdapter;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.ViewModels.Media;
using VoipLiteApp.ViewModels.ScreenShare;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using VoipAppUtilities;
using VoipLiteApp.Models.Participant;

namespace VoipLiteApp.ViewModels
{
    public abstract class MediaManagerBase : ObservableObject
    {
        /// <summary>
        /// No code in this class assigns it. While it is null, StopReceiveCurrentSShareOrWhiteBoard
        /// removes nothing and UpdateSpeakerOfSShare only logs.
        /// </summary>
        protected string CurrentSShareId;

        protected VoipInfo voipInfo = Ioc.Default.GetService<VoipInfo>();
        protected readonly IDispatcherQueue _dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>();
        protected readonly ParticipantDataMgr participantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>();
        protected Voip.Services.VOIP.SShare.IVoipShare VoipShare { get; }
        public MediaViewType ViewType { get; private set; }
        /// <summary>
        /// Read only by CloseSShareOrWhiteBoard, to decide whether to switch back to the title
        /// view.
        /// </summary>
        protected bool IsViewActive { get; set; } = false;
        protected MediaManagerBase(MediaViewType viewType)
        {
            ViewType = viewType;
            // The share module is fetched once. The Wmeet callback stays attached until Release,
            // while the frame callback follows StartRender and StopRender.
            VoipShare = VoipService.Instance.GetSShareModule();
            MessageManager.Register<MediaViewMessage>(this, HandleMessage);
            MessageManager.Register<VoipEventMessage>(this, HandleVoipEvent);
            VoipShare.WmeetCallBackEvent += WmeetCallBack;
        }

        public virtual void StartVideo()
        {
            StartRender();
        }

        public virtual void InitMediaScreenList(List<IVideoScreen> mediaScreenList)
        {
            if(mediaScreenList == null)
            {
                return;
            }
            foreach (var vid in mediaScreenList)
            {
                // The id from AppUtilities.GetWriterNo is skipped, so the local user gets no
                // screen from this list.
                if (vid.UserId == AppUtilities.GetWriterNo())
                {
                    continue;
                }
                AddScreen(vid, vid.ViewType);
            }
        }

        protected abstract void AddScreen(string userId, VideoViewType viewType);

        protected virtual void AddScreen(IVideoScreen video, VideoViewType viewType)
        {
            AddScreen(video.UserId, viewType);
        }

        protected void RequestPeerVideo(IVideoScreen peerVideoScreen, EVideoResolution videoResolution)
        {
            // Peers are looked up by user id together with the current VoipType; an unknown peer
            // leaves the screen untouched.
            UserData peer = participantDataMgr.GetParticipantData(new Tuple<string, VoipType>(peerVideoScreen.UserId, participantDataMgr.GetVoipType()));
            if (peer == null)
                return;

            // The screen's current state is the default. It is kept when no branch below decides
            // otherwise, for example in a single call where the peer has video on but the local
            // user is not in video.
            bool isVideoUIOn = peerVideoScreen.IsVideoOn;
            //비디오가 켜있고 내가 비디오 보는 중일 때 비디오 요청
            if (peer.IsVideoOn && voipInfo.IsInVideo())
            {
                // A request is sent again only when none is pending or a different resolution is
                // wanted; sending it turns the screen's video on.
                if (!peer.IsRequestingVideo || videoResolution != peer.VideoResolution)
                {
                    RequestVideo(peerVideoScreen.UserId, videoResolution);
                    isVideoUIOn = true;
                }
            }
            //내가 보압통에 있으면 음성으로 받지만 멀티 보압이나 그룹에서는 SDK가 자동으로 비디오를 보내주기 때문에 일단 끄지 않음.
            if(peer.IsVideoOn && !voipInfo.IsInVideo() && participantDataMgr.GetVoipType() != VoipType.SingleCall)
            {
                // After this reset, a later request for any known resolution no longer matches the
                // stored one and is sent again.
                peer.VideoResolution = EVideoResolution.PLNK_VIDEO_RESOLUTION_UNKNOWN;
                isVideoUIOn = false;
            }
            //비디오가 꺼있고 비디오를 요청하고있을 때 비디오 중지
            else if (!peer.IsVideoOn && peer.IsRequestingVideo )
            {
                 StopVideo(peerVideoScreen.UserId);
                 isVideoUIOn = false;
             }
            // 비디오가 UI에서만 켜지지 않았을 때
            else if (peer.IsVideoOn && voipInfo.IsInVideo())
            {
                isVideoUIOn = true;
            }
             // The screen's IsVideoOn is written on the UI thread.
             _dispatcherQueue.RunOnUIThread(() =>
             {
                 peerVideoScreen.IsVideoOn = isVideoUIOn;
             });
        }

        public virtual void Release()
        {
            MessageManager.UnregisterAll(this);
            // The frame callback is detached here as well, so it is also removed when StopRender
            // was not called first.
            VoipShare.WmeetCallBackEvent -= WmeetCallBack;
            VoipShare.WmeetOnFrameCallBackEvent -= SShareOnFrameCallBack;
        }

        public virtual void StopRender()
        {
            MessageManager.Unregister<SVideoFrame>(this);
            VoipShare.WmeetOnFrameCallBackEvent -= SShareOnFrameCallBack;
            MessageManager.Unregister<WhiteBoardMessage>(this);
        }
        
        public virtual void StartRender()
        {
            MessageManager.Register<SVideoFrame>(this, HandleOnVideoEvent);
            // Detaching before attaching keeps a repeated StartRender from adding
            // SShareOnFrameCallBack twice.
            VoipShare.WmeetOnFrameCallBackEvent -= SShareOnFrameCallBack;
            VoipShare.WmeetOnFrameCallBackEvent += SShareOnFrameCallBack;
            MessageManager.Register<WhiteBoardMessage>(this, HandleWhiteBoardMessage);
        }
        
        
        public static void StopVideo(string userId)
        {
            MessageManager.Send(new VoipViewMessage()
            {
                Type = VoipViewMessage.MessageType.StopVideo,
                Message = userId
            });
        }

        public void RequestVideo(string userId, EVideoResolution videoResolution)
        {
            // A null or empty id is only logged; the request message is sent regardless.
            if (string.IsNullOrEmpty(userId))
            {
                Logger.Write(LogLevel.ERROR, "RequestVideo invalid userId - channel id: " + voipInfo.ChannelId, ENeloErrorCode.ERR);
            }
            MessageManager.Send(new VoipViewMessage()
            {
                Type = VoipViewMessage.MessageType.RequestVideo,
                Message = userId,
                VideoResolution = videoResolution
            });
        }

        protected abstract void RemoveScreen(string userId);

        protected abstract void ChangeMediaScreen(string oldUserId, string newUserId, VideoViewType viewType);

        protected abstract void UpdateSpeakerScreen(string userId, bool isSpeaking);

        protected abstract bool? IsMediaScreenExisted(string userId);

        public abstract void RequestVideos();

        protected abstract void HandleOnVideoEvent(object recipient, SVideoFrame pVideoFrame);
        
        /// <summary>
        /// Start calls StartVideo, SpeakingOn and SpeakingOff update the speaker state of the user
        /// in Message, AudioToVideo re-requests videos and End releases the manager; other types
        /// are ignored.
        /// </summary>
        protected virtual void HandleMessage(object recipient, MediaViewMessage message)
        {
            switch (message.Type)
            {
                case MediaViewMessage.MessageType.Start:
                    StartVideo();
                    break;
                case MediaViewMessage.MessageType.SpeakingOn:
                    UpdateSpeakerScreen(message.Message, true);
                    break;
                case MediaViewMessage.MessageType.SpeakingOff:
                    UpdateSpeakerScreen(message.Message, false);
                    break;
                case MediaViewMessage.MessageType.AudioToVideo:
                    RequestVideos();
                    break;
                case MediaViewMessage.MessageType.End:
                    Release();
                    break;
            }
        }

        protected virtual void HandleVoipEvent(object recipient, VoipEventMessage msg)
        {
            VoipEventType eventType = msg.EventType;
            switch (eventType)
            {
                case VoipEventType.PeerConnect:
                {
                    // PeerId holds comma-separated ids, and an entry of exactly one space is
                    // replaced by the id from AppUtilities.GetWriterNo, so "a, ,b" adds screens
                    // for a, the local user and b.
                    string[] peerIds = msg.PeerId.Split(",");
                    if (peerIds.Length == 0)
                        break;

                    foreach (var peerId in peerIds)
                    {
                        string userId = peerId == " " ? AppUtilities.GetWriterNo() : peerId;
                        AddScreen(userId, VideoViewType.VideoCall);
                    }
                }
                    break;
                case VoipEventType.PeerDisconnect:
                {
                    string[] peerIds = msg.PeerId.Split(",");
                    if (peerIds.Length == 0)
                        break;

                    foreach (var peerId in peerIds)
                    {
                        string userId = peerId == " " ? AppUtilities.GetWriterNo() : peerId;
                        RemoveScreen(userId);
                    }
                }
                    break;
                case VoipEventType.End:
                    Release();
                    break;
            }
        }
        
        protected virtual void ReceiveSShareOrWhiteBoard(string message, bool isWhiteBoard)
        {
            string sshareId = message;
            string newId = ShareVideoScreenViewModel.SShareIDPrefix + sshareId;
            // A null result counts as no screen. An existing share screen is switched to the new
            // id and type in place; otherwise a new screen is added.
            if(IsMediaScreenExisted(CurrentSShareId).GetValueOrDefault())
            {
                ChangeMediaScreen(CurrentSShareId, newId, isWhiteBoard ? VideoViewType.WhiteBoardShare : VideoViewType.ScreenShare);
            }
            else
            {
                if(isWhiteBoard)
                {
                    AddScreen(newId, VideoViewType.WhiteBoardShare);
                }
                else
                {
                    AddScreen(newId, VideoViewType.ScreenShare);
                }
            }
        }

        private void StopReceiveCurrentSShareOrWhiteBoard()
        {
            if (CurrentSShareId != null)
            {
                RemoveScreen(CurrentSShareId);
            }
        }
        
        private void CloseSShareOrWhiteBoard()
        {
            StopReceiveCurrentSShareOrWhiteBoard();
            // This depends on MediaViewType ordering: only view types at or after ListLayout, and
            // only while the view is active, send the switch to the title view.
            if(ViewType >= MediaViewType.ListLayout && IsViewActive)
            {
                MessageManager.Send(new MediaSwitchViewMessage{Type = MediaViewType.TitleView});
            }
        }
        private void UpdateSpeakerOfSShare()
        {
            if (CurrentSShareId != null)
            {
                // The share screen's speaker state is whether the share module reports audio being
                // shared.
                var payloadSSTalking = VoipShare.IsAudioSharing();
                UpdateSpeakerScreen(CurrentSShareId, payloadSSTalking);
            }
            else
            {
                Logger.Write(LogLevel.WARN, "WmeetCallBack Invalid id $" + CurrentSShareId, ENeloErrorCode.ERR);
            }
        }

        protected virtual void WmeetCallBack(WmeetCallBackCodeAdt errorCode, string message)
        {
            // All handling is queued onto the UI thread with high priority.
            _dispatcherQueue.RunOnUIThread(() =>
            {
                string userId = AppUtilities.GetWriterNo();
                switch (errorCode)
                {
                    case WmeetCallBackCodeAdt.WMEET_CBC_CONTENTS_SHARING_STOPPED:
                        StopReceiveCurrentSShareOrWhiteBoard();
                        break;
                    case WmeetCallBackCodeAdt.WMEET_CBC_CONTENTS_SHARING_STARTED:
                        // A contents share started by the local user (message equal to its own id)
                        // removes the current share screen instead of adding one.
                        if (string.Compare(userId, message) == 0)
                        {
                            StopReceiveCurrentSShareOrWhiteBoard();
                            break;
                        }
                        // In this case the flag is always true, so the share is shown as a
                        // whiteboard.
                        ReceiveSShareOrWhiteBoard(message, errorCode is not WmeetCallBackCodeAdt.WMEET_CBC_SCREEN_SHARING_STARTED);
                        break;

                    case WmeetCallBackCodeAdt.WMEET_CBC_SCREEN_SHARING_STARTED:
                        // Here the flag is always false, so the share is shown as a screen share.
                        ReceiveSShareOrWhiteBoard(message, errorCode is not WmeetCallBackCodeAdt.WMEET_CBC_SCREEN_SHARING_STARTED);
                        break;
                    // These stops may also leave a list-type view, while a contents-sharing stop
                    // only removes the screen.
                    case WmeetCallBackCodeAdt.WMEET_CBC_SCREEN_SHARING_STOPPED:
                    case WmeetCallBackCodeAdt.WMEET_CBC_WHITEBOARD_SHARING_STOPPED:
                    case WmeetCallBackCodeAdt.WMEET_CBC_CONTENTS_SHARING_TIMED_OUT:
                    case WmeetCallBackCodeAdt.WMEET_CBC_CONTENTS_SHARING_ERROR:
                        CloseSShareOrWhiteBoard();
                        break;
                    case WmeetCallBackCodeAdt.WMEET_CBC_CONTENTS_SHARING_USER_AUDIO_CHANGED:
                        UpdateSpeakerOfSShare();
                        break;
                    case WmeetCallBackCodeAdt.WMEET_CBC_NOTIFY_PRESENTERS_CHANGED:
                    case WmeetCallBackCodeAdt.WMEET_CBC_NOTIFY_PRESENTER_SNAPSHOT_STATE_CHANGED:
                    case WmeetCallBackCodeAdt.WMEET_CBC_NOTIFY_PRESENTER_SNAPSHOT_CHANGED:
                    default:
                        break;
                }
            }, DispatcherQueuePriority.High);
        }

        private void HandleWhiteBoardMessage(object recipient, WhiteBoardMessage msg)
        {
            if (msg.Type == WhiteBoardMessage.MessageType.Snapshot)
            {
                // Only snapshot messages reach the whiteboard frame handler; other whiteboard
                // message types are ignored.
                SShareOnWhiteBoardFrameCallBack(msg.SnapshotFrame);
            }
        }

        protected abstract void SShareOnFrameCallBack(SShareFrame frame);
        protected abstract void SShareOnWhiteBoardFrameCallBack(WhiteBoardFrame frame);
    }
}
