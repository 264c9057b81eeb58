/*
 * Defines identifiers for messages passed through the event center, from view creation to
 * annotation and reaction toggles.
 */
namespace VoipLiteApp.Services.EventCenter
{
    public enum EventMessageType
    {
        /// <summary>
        /// All is 0 and is therefore the default value.
        /// </summary>
        All = 0,
        CreateVoipView = 1,
        DisplayLanguageChanged = 2,
        ReleaseMediaScreenView = 3,
        ReceivedChatRoomMessage = 4,
        SShareConfirm = 5,
        EndVoipCall = 6,
        ShowParticipantList = 7,
        UpdateUnreadMsgCount = 8,
        UpdateMemberCount = 9,
        MuteMyAudio = 10,
        ShowGuestWaiting = 11,
        CloseWhiteBoardWindow = 12,
        WhiteBoardUpdateTime = 13,
        EnableVideoInConference = 14,
        AnnotationEnableChanged = 15,
        VoipReactionEnableChanged = 16,
        ToggleAnnotation = 17,
    }
}
