/*
 * Defines enumerations for participant profiles, contact details, devices, service membership,
 * reactions and call state. Several of them carry begin and end members around their real values.
 * Most start with a zero member that a new field takes by default.
 */
namespace VoipLiteApp.Models.Participant
{
    public enum AutoManualStatus
    {
        StatusNone = 0,
        StatusAuto = 1,
        StatusManual = 2,
    }

    public enum CustomFieldType
    {
        NONE = 0,
        STRING = 1,
        LINK = 2,
    }

    public enum EChannelServiceType
    {
        /// <summary>
        /// ServiceType_Begin and ServiceType_End bound the range, and NoneType and Works share the
        /// value 1.
        /// </summary>
        ServiceType_Begin = 0,
        NoneType = 1,
        Works = 1,
        WorksAt = 2,
        Line = 3,
        ServiceType_End = 4,
    }

    public enum ERelationStatus
    {
        /// <summary>
        /// RelationStatus_Begin and RelationStatus_End bracket the real statuses, which run from 1
        /// to 4.
        /// </summary>
        RelationStatus_Begin = 0,
        NoneStatus = 1,
        Block = 2,
        Buddy = 3,
        Me = 4,
        RelationStatus_End = 5,
    }

    public enum EmailTypeCode
    {
        NONE = 0,
        WORK = 1,
        ALIAS = 2,
        OTHER = 3,
        CUSTOM = 4,
        MOBILE = 5,
        HOME = 6,
    }

    public enum I18nNamesLanguage
    {
        /// <summary>
        /// ko_KR is 0 and is therefore the default, while NONE is the last member at 5.
        /// </summary>
        ko_KR = 0,
        en_US = 1,
        ja_JP = 2,
        zh_CN = 3,
        zh_TW = 4,
        NONE = 5,
    }

    public enum MessengerProtocol
    {
        NONE = 0,
        LINE = 1,
        FACEBOOK = 2,
        TWITTER = 3,
        OTHER = 4,
        CUSTOM = 5,
    }

    /// <summary>
    /// Numbering starts at 1, so the default value 0 has no named member. SShare appears here but
    /// not in the MultiDevice declared beside IVoipCommon.
    /// </summary>
    public enum MultiDevice
    {
        Camera = 1,
        Mic = 2,
        Speaker = 3,
        SShare = 4,
    }

    public enum PhotoTypeCode
    {
        NONE = 0,
        UPLOAD = 1,
        NORMAL = 2,
        BLOG = 3,
        RECEIVE = 4,
        ME2DAY = 5,
        NAMECARD = 6,
        DEFAULT1 = 7,
        DEFAULT2 = 8,
        DEFAULT3 = 9,
        DEFAULT4 = 10,
        DEFAULT5 = 11,
        DEFAULT6 = 12,
    }

    public enum ProfileCardWorksService
    {
        none = 0,
        home = 1,
        message = 2,
        mail = 3,
        calendar = 4,
        contact = 5,
        drive = 6,
        form = 7,
        audit = 8,
        task = 9,
    }

    public enum ProfileScheduleType
    {
        NONE = 0,
        PRESENT = 1,
        RESERVED = 2,
    }

    public enum ProfileStatus
    {
        NONE = 0,
        LEAVE_OF_ABSENCE = 1,
        STANDBY = 2,
        CALENDAR_EVENT = 3,
        BUSY = 4,
        AWAY = 5,
        LEAVE_OFFICE = 6,
        ABSENCE = 7,
        /// <summary>
        /// The custom statuses run from 8 to 19, with each CUSTOMnn equal to nn plus 7.
        /// </summary>
        CUSTOM01 = 8,
        CUSTOM02 = 9,
        CUSTOM03 = 10,
        CUSTOM04 = 11,
        CUSTOM05 = 12,
        CUSTOM06 = 13,
        CUSTOM07 = 14,
        CUSTOM08 = 15,
        CUSTOM09 = 16,
        CUSTOM10 = 17,
        CUSTOM11 = 18,
        CUSTOM12 = 19,
    }

    public enum ProfileType
    {
        /// <summary>
        /// EndProfileType marks the end of the range.
        /// </summary>
        UnknownProfile = 0,
        PersonnalProfile = 1,
        GroupProfile = 2,
        MailListProfile = 3,
        PrivateProfile = 4,
        PublicMailProfile = 5,
        PublicBotProfile = 6,
        EndProfileType = 7,
    }

    public enum ReactionType
    {
        Emoticon = 0,
        Sticker = 1,
    }

    public enum TelephoneTypeCode
    {
        NONE = 0,
        WORK = 1,
        MOBILE = 2,
        CUSTOM = 3,
    }

    public enum UserServiceType
    {
        /// <summary>
        /// all is 3, which equals worksat OR line.
        /// </summary>
        none = 0,
        worksat = 1,
        line = 2,
        all = 3,
    }

    public enum VoipState
    {
        None = 0,
        Started = 1,
        Ended = 2,
    }

    public enum VoipType
    {
        None = 0,
        SingleCall = 1,
        GroupCall = 2,
        ScreenShare = 3,
    }

    /// <summary>
    /// Each member is a distinct power of two, so a set of services fits in one integer by OR-ing
    /// them. For example, Home and Mail give 17.
    /// </summary>
    public enum WorksServices
    {
        Home_Service = 1,
        Form_Service = 2,
        Message_Service = 4,
        Contact_Service = 8,
        Mail_Service = 16,
        Calendar_Service = 32,
        Drive_Service = 64,
    }
}
