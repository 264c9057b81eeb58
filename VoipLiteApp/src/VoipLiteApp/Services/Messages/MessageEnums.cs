/*
 * Defines the actions the main view carries out, follow-up permission tasks, and call events.
 * Every member has an explicit number, so its value stays fixed even if members are reordered.
 */
namespace VoipLiteApp.Services.Messages
{
    public enum MainViewActionType
    {
        /// <summary>
        /// Unitialized is 0 and is therefore the value of an unassigned field.
        /// </summary>
        Unitialized = 0,
        CreatePreviewView = 1,
        SwitchToVideoCall = 2,
        ClosePreviewView = 3,
        CreateVideoSingleCallView = 4,
        CreateAudioSingleCallView = 5,
        CreateVideoDialingLaunchView = 6,
        CreateVideoReceivingLaunchView = 7,
        CreateAudioDialingLaunchView = 8,
        CreateAudioReceivingLaunchView = 9,
        DeleteVoipView = 10,
        DeleteSingleCallView = 11,
        CreateBackgroundSettingView = 12,
        CloseBackgroundSettingView = 13,
        OpenCallSettingView = 14,
        OpenCallGuideView = 15,
        CreateReactionView = 16,
        CloseReactionView = 17,
        CreateSShareToolBarView = 18,
        CloseSShareToolBarView = 19,
        /// <summary>
        /// Values 20 to 25 cover failures, disconnects and errors for single calls, each split into
        /// an audio form and a video form.
        /// </summary>
        ReceivePlanetKitAudioSingleCallFailed = 20,
        ReceivePlanetKitVideoSingleCallFailed = 21,
        ReceivePlanetKitAudioSingleCallDisconnected = 22,
        ReceivePlanetKitVideoSingleCallDisconnected = 23,
        ReceiveAudioSingleCallError = 24,
        ReceiveVideoSingleCallError = 25,
        JoinInvalidRoom = 26,
        CallInvalidUserID = 27,
        CallValidUserID = 28,
        EndSingleCall = 29,
        ReceiveNetworkWorking = 30,
        ReceiveNetworkError = 31,
        HangUpAllVoip = 32,
        ActiveConference = 33,
        CreateWhiteBoardWindow = 34,
        CloseWhiteBoardWindow = 35,
    }

    public enum SubTask
    {
        /// <summary>
        /// DoNothing is the default; the other two name microphone and camera permission requests.
        /// </summary>
        DoNothing = 0,
        AskMicPermisson = 1,
        AskCamPermisson = 2,
    }

    public enum VoipEventType
    {
        /// <summary>
        /// PeerConnect is 0, so an unassigned VoipEventType reads as PeerConnect.
        /// </summary>
        PeerConnect = 0,
        PeerDisconnect = 1,
        End = 2,
        SendMuteMyAudio = 3,
        ReceiveMuteParticipant = 4,
        SendMuteParticipant = 5,
        ReceiveMuteAllParticipant = 6,
        SendMuteAllParticipant = 7,
        EndMeetingAllParticipant = 8,
        RemoveParticipant = 9,
        SwitchToVideoCall = 10,
        VOIPStartConferenceResult = 11,
        VOIPSingleCallResult = 12,
        VOIPSingleCallError = 13,
        CallWaitAnswer = 14,
        CallEnabledVideo = 15,
        CallEnd = 16,
        SpacebarPressing = 17,
        CNoteRecordStarted = 18,
        CNoteRecordEnded = 19,
    }
}
