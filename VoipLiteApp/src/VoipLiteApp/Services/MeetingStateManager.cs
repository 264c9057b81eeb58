/*
 * Tracks the current call's kind, action phase and media type, and posts them as a JSON
 * "meeting_state" message over the named-pipe transport whenever they change. Each public
 * transition method overwrites all three fields and then calls SendMeetingState, so every message
 * carries a full set of values plus the channel id read from the shared VoipInfo. Conference
 * methods take the media type from VoipInfo.IsVideo, while one-to-one call methods set it
 * themselves. Cancel and exit paths go through ResetMeetingState, which still sends a message.
 * IsAmpkitOpen reads the same fields to tell whether a call is in progress.
 */
using System.Text.Json;
using VoipLiteTransport.Services;
using VoipLiteUtilities.Models;
using CommunityToolkit.Mvvm.DependencyInjection;
using Voip.Services.VOIP;
using VoipLiteUtilities.LogUtil;
using NeLo2API;
using PlanetKitAPI;

namespace VoipLiteApp.Services
{
    public class MeetingStateManager
    {
        public EMediaType MediaType => _mediaType;

        /// <summary>
        /// Both services are resolved from the Ioc container when the instance is built; the !
        /// operator skips the null check, so an unregistered service raises no error here.
        /// </summary>
        private readonly NamedPipeClient _transportClient = Ioc.Default.GetService<NamedPipeClient>()!;
        private readonly VoipInfo _voipInfo = Ioc.Default.GetService<VoipInfo>()!;

        private VoipInfo.CallTypes _stateType;
        private VoipInfo.ActionTypes _actionVoip;
        private EMediaType _mediaType;

        public bool IsSharing
        {
            // Asks the share module of the VoipService singleton directly; the result does not
            // depend on the state fields of this class.
            get
            {
                Logger.Write(LogLevel.DEBUG, "IsSharing " + _voipInfo.ChannelId);
                var isSharing = VoipService.Instance.GetSShareModule().IsSharing();
                return isSharing;
            }
        }

        public MeetingStateManager()
        { }

        /// <summary>
        /// Called only on the conference paths, where the media type follows VoipInfo.IsVideo at
        /// the time of the call.
        /// </summary>
        private void SetMediaType()
        {
            if (_voipInfo.IsVideo)
            {
                _mediaType = EMediaType.PLNK_MEDIA_TYPE_VIDEO;
            }
            else
            {
                _mediaType = EMediaType.PLNK_MEDIA_TYPE_AUDIO;
            }
        }

        /// <summary>
        /// Reports a group call in the Dialing phase; IsAmpkitOpen stays false until
        /// RunningConference moves the action to CareInCall.
        /// </summary>
        public void JoiningConference()
        {
            _stateType = VoipInfo.CallTypes.GroupCall;
            _actionVoip = VoipInfo.ActionTypes.Dialing;
            SetMediaType();

            SendMeetingState();
        }

        public void CancelConference()
        {
            // join시 에러날때 state 상태를 변경한다.
            ResetMeetingState();
        }

        public void RunningConference()
        {
            _stateType = VoipInfo.CallTypes.GroupCall;
            _actionVoip = VoipInfo.ActionTypes.CareInCall;
            SetMediaType();

            SendMeetingState();
        }

        public void ExitConference()
        {
            ResetMeetingState();
        }


        public void DialingVideoSingleCall()
        {
            _stateType = VoipInfo.CallTypes.VideoCall;
            _actionVoip = VoipInfo.ActionTypes.Dialing;
            _mediaType = EMediaType.PLNK_MEDIA_TYPE_VIDEO;

            SendMeetingState();
        }

        public void RunningVideoSingleCall()
        {
            _stateType = VoipInfo.CallTypes.VideoCall;
            _actionVoip = VoipInfo.ActionTypes.CareInCall;
            _mediaType = EMediaType.PLNK_MEDIA_TYPE_VIDEO;

            SendMeetingState();
        }

        public void DialingAudioSingleCall()
        {
            _stateType = VoipInfo.CallTypes.AudioCall;
            _actionVoip = VoipInfo.ActionTypes.Dialing;
            _mediaType = EMediaType.PLNK_MEDIA_TYPE_AUDIO;

            SendMeetingState();
        }

        public void RunningAudioSingleCall()
        {
            _stateType = VoipInfo.CallTypes.AudioCall;
            _actionVoip = VoipInfo.ActionTypes.CareInCall;
            _mediaType = EMediaType.PLNK_MEDIA_TYPE_AUDIO;

            SendMeetingState();
        }

        /// <summary>
        /// Pickup, like Dialing, does not count as open for IsAmpkitOpen.
        /// </summary>
        public void ReceivingVideoSingleCall()
        {
            _stateType = VoipInfo.CallTypes.VideoCall;
            _actionVoip = VoipInfo.ActionTypes.Pickup;
            _mediaType = EMediaType.PLNK_MEDIA_TYPE_VIDEO;

            SendMeetingState();
        }

        public void ReceivingAudioSingleCall()
        {
            _stateType = VoipInfo.CallTypes.AudioCall;
            _actionVoip = VoipInfo.ActionTypes.Pickup;
            _mediaType = EMediaType.PLNK_MEDIA_TYPE_AUDIO;

            SendMeetingState();
        }

        public void ExitSingleCall()
        {
            ResetMeetingState();
        }

        public void CancelSingleCall()
        {
            ResetMeetingState();
        }

        /// <summary>
        /// Clears all three fields and still sends, so the receiver gets an explicit
        /// None/None/UNKNOWN state rather than no update.
        /// </summary>
        public void ResetMeetingState()
        {
            _stateType = VoipInfo.CallTypes.None;
            _actionVoip = VoipInfo.ActionTypes.None;
            _mediaType = EMediaType.PLNK_MEDIA_TYPE_UNKNOWN;

            SendMeetingState();
        }

        /// <summary>
        /// Builds the payload from the fields as they are now, so each caller must set all three
        /// before calling it. Enum values go out as integer codes, so the receiver must use the
        /// same numbering.
        /// </summary>
        private void SendMeetingState()
        {
            //info를 json형태로 serialize
            var state = new MeetingState
            {
                ChannelId = _voipInfo.ChannelId,
                StateType = (int)_stateType,
                ActionType = (int)_actionVoip,
                MediaType = (int)_mediaType
            };
            // IncludeFields makes the serializer write public fields of MeetingState as well as
            // its properties.
            var stateJson = JsonSerializer.Serialize(state, new JsonSerializerOptions
            {
                IncludeFields = true
            });

            ((TransportClient)_transportClient).PostMessage(stateJson, "meeting_state");
            // Logged only after PostMessage returns, so an exception from posting skips this line.
            Logger.Write(LogLevel.INFO, "MeetingStateManager SendMeetingState: msg=" + stateJson + ", action=meeting_state");
        }

        /// <summary>
        /// True only while a one-to-one or group call is in the CareInCall phase. Example: after
        /// DialingVideoSingleCall it returns false, after RunningVideoSingleCall true, after
        /// ResetMeetingState false again.
        /// </summary>
        public bool IsAmpkitOpen()
        {
            return IsVoipOpen() || IsGroupCallOpen();
        }

        private bool IsVoipOpen()
        {
            return (_stateType == VoipInfo.CallTypes.VideoCall ||
                    _stateType == VoipInfo.CallTypes.AudioCall) &&
                _actionVoip == VoipInfo.ActionTypes.CareInCall;
        }

        private bool IsGroupCallOpen()
        {
            return _stateType == VoipInfo.CallTypes.GroupCall &&
                _actionVoip == VoipInfo.ActionTypes.CareInCall;
        }
    }
}
