/*
 * Maps profile-card JSON onto typed objects and picks the contact number and display name for a
 * card. ProfileCard and its WorksAt users are filled by the JSON deserializer, but each user's
 * ServiceType and RelationStatusString stay raw strings until ParseChannelServiceType or
 * ParseRelationStatus turns them into enums. GetWorksAtInfo and GetExtern run that parse before
 * they read the enum. A card counts as external when its first WorksAt user has a zero
 * WorksAtUserNo, and that choice steers both GetContactNo and GetName. WorksAtUserInfo is a
 * separate holder filled from a WorksAtContact through ProfileUtil.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using VoipLiteUtilities.Models;

namespace VoipLiteApp.Models.Participant
{
    /// <summary>
    /// Channel type, relation and private contact number of an external account, taken from a
    /// WorksAtContact.
    /// </summary>
    public class WorksAtUserInfo
    {
        /// <summary>
        /// Sets only four properties. WorksAtId, WorksAtInviteUrl, WorksAtUserNo, Organization and
        /// Name keep whatever they held, so a fresh instance keeps WorksAtUserNo at 0 and
        /// CProfile.GetContactNo falls back to its own userId. value is dereferenced with no null
        /// check.
        /// </summary>
        public void ParseFromWorksAtContact(VoipLiteUtilities.Models.WorksAtContact value)
        {
            ChannelServiceType = ProfileUtil.ParseChannelServiceType(value.serviceType);
            RelationStatus = ProfileUtil.ParseRelationStatus(value.relationStatus);

            // WorksAtでは自分のuserno != worksatアカウントのuserno になるため、チャンネル作成時に必要
            PrivateContactNo = value.privateContactNo;
            IsGuest = value.guest;
        }

        public string WorksAtId { get; set; }
        public string WorksAtInviteUrl { get; set; }
        /// <summary>
        /// This is EChannelServiceType, not the ChatRoom.ChatRoomInfo.ChannelServiceType that
        /// WorksAtUser uses, so values cannot be compared across the two classes without converting
        /// them.
        /// </summary>
        public EChannelServiceType ChannelServiceType { get; set; }
        public long WorksAtUserNo { get; set; }
        public long PrivateContactNo { get; set; }
        public ERelationStatus RelationStatus { get; set; }
        public string Organization { get; set; }
        public string Name { get; set; }
        public bool IsGuest { get; set; }

    }
    /// <summary>
    /// Profileカードを取得する基本情報
    /// </summary>
    public class WorksAtUserBase
    {
        [JsonPropertyName("serviceType")]
        public string ServiceType { get; set; }
        [JsonPropertyName("worksAtUserNo")]
        public ulong WorksAtUserNo { get; set; }
        [JsonPropertyName("worksAtContactNo")]
        public long WorksAtContactNo { get; set; }
        [JsonPropertyName("name")]
        public string Name { get; set; }
        [JsonPropertyName("id")]
        public string Id { get; set; }
        [JsonPropertyName("inviteUrl")]
        public string InviteUrl { get; set; }
        [JsonPropertyName("privateContactNo")]
        public long PrivateContactNo { get; set; }
        /// <summary>
        /// Raw relation text from the JSON. RelationStatusEnum reflects it only after
        /// ParseRelationStatus has run.
        /// </summary>
        [JsonPropertyName("relationStatus")]
        public string RelationStatusString { get; set; }
        [JsonPropertyName("organizationName")]
        public string Organization { get; set; }
        [JsonPropertyName("guest")]
        public bool Guest { get; set; }

        /// <summary>
        /// Neither property has a JSON name attribute. Both hold the enum's default value until the
        /// matching parse method sets them.
        /// </summary>
        public ChatRoom.ChatRoomInfo.ChannelServiceType ChannelServiceType { get; set; }
        public ChatRoom.ChatRoomInfo.RelationStatus RelationStatusEnum { get; set; }
    }
    public class WorksAtUser : WorksAtUserBase
    {
        /// <summary>
        /// Matching is ordinal and ignores case, so "LINE" gives Line and "WorksAt" gives WorksAt.
        /// "works", any other text and a null ServiceType all give NoneType, because string.Equals
        /// with a null first argument returns false.
        /// </summary>
        public void ParseChannelServiceType()
        {
            if (string.Equals(ServiceType, "works", System.StringComparison.OrdinalIgnoreCase))
            {
                ChannelServiceType = ChatRoom.ChatRoomInfo.ChannelServiceType.NoneType;
            }
            else if (string.Equals(ServiceType, "worksat", System.StringComparison.OrdinalIgnoreCase))
            {
                ChannelServiceType = ChatRoom.ChatRoomInfo.ChannelServiceType.WorksAt;
            }
            else if (string.Equals(ServiceType, "line", System.StringComparison.OrdinalIgnoreCase))
            {
                ChannelServiceType = ChatRoom.ChatRoomInfo.ChannelServiceType.Line;
            }
            else
            {
                ChannelServiceType = ChatRoom.ChatRoomInfo.ChannelServiceType.NoneType;
            }
        }
        /// <summary>
        /// Same matching rule as above, so "Buddy" gives Buddy. "none", any unknown text and null
        /// all map to NoneStatus.
        /// </summary>
        public void ParseRelationStatus()
        {
            if (string.Equals(RelationStatusString, "none", System.StringComparison.OrdinalIgnoreCase))
            {
                RelationStatusEnum = ChatRoom.ChatRoomInfo.RelationStatus.NoneStatus;
            }
            else if (string.Equals(RelationStatusString, "block", System.StringComparison.OrdinalIgnoreCase))
            {
                RelationStatusEnum = ChatRoom.ChatRoomInfo.RelationStatus.Block;
            }
            else if (string.Equals(RelationStatusString, "buddy", System.StringComparison.OrdinalIgnoreCase))
            {
                RelationStatusEnum = ChatRoom.ChatRoomInfo.RelationStatus.Buddy;
            }
            else if (string.Equals(RelationStatusString, "me", System.StringComparison.OrdinalIgnoreCase))
            {
                RelationStatusEnum = ChatRoom.ChatRoomInfo.RelationStatus.Me;
            }
            else
            {
                RelationStatusEnum = ChatRoom.ChatRoomInfo.RelationStatus.NoneStatus;
            }
        }
    }
    public class WorksAtAccount
    {
        [JsonPropertyName("id")]
        public string Id { get; set; }
        [JsonPropertyName("inviteUrl")]
        public string InviteUrl { get; set; }
        [JsonPropertyName("worksAtCount")]
        public long WorksAtCount { get; set; }
        /// <summary>
        /// Starts as an empty list, but a JSON null can still replace it, so GetWorksAtInfo checks
        /// Users for null as well as for an empty count.
        /// </summary>
        [JsonPropertyName("users")]
        public List<WorksAtUser> Users { get; set; } = new();
        [JsonPropertyName("idSearchBlock")]
        public bool IdSearchBlock { get; set; }
    }

    /// <summary>
    /// Struct, so copies taken from Groups are independent values. Editing an element requires
    /// writing it back.
    /// </summary>
    public struct ContactGroup
    {
        [JsonPropertyName("domainId")]
        public int DomainId { get; set; }
        /// <summary>
        /// The JSON orgUnitId and orgUnitName fill GroupNo and GroupName, and positionName fills
        /// Title.
        /// </summary>
        [JsonPropertyName("orgUnitId")]
        public long GroupNo { get; set; }
        [JsonPropertyName("orgUnitName")]
        public string GroupName { get; set; }
        [JsonPropertyName("positionName")]
        public string Title { get; set; }
        [JsonPropertyName("accessible")]
        public bool Accessible { get; set; }
    }

    //ステータス
    public struct ProfileCardStatus
    {
        [JsonPropertyName("status")]
        public string Status { get; set; }
        [JsonPropertyName("displayName")]
        public string DisplayName { get; set; }
        [JsonPropertyName("iconUrl")]
        public string IconUrl { get; set; }
        [JsonPropertyName("scheduleType")]
        public string ScheduleType { get; set; }
        [JsonPropertyName("statusMessage")]
        public string StatusMessage { get; set; }
        [JsonPropertyName("startTime")]
        public long StartTime { get; set; }
        [JsonPropertyName("endTime")]
        public long EndTime { get; set; }
        [JsonPropertyName("manual")]
        public bool Manual { get; set; }
    }

    public class UserOrganization
    {
        [JsonPropertyName("domainId")]
        public int DomainId { get; set; }
        [JsonPropertyName("organizationName")]
        public string Organization { get; set; }
        [JsonPropertyName("orgUnits")]
        public List<ContactGroup> Groups { get; set; } = new();
    }

    //profilecard api get Rmsg.についての構造体
    public class ProfileCardBase
    {
        [JsonPropertyName("tenantId")]
        public int TenantId { get; set; }
        [JsonPropertyName("domainId")]
        public int DomainId { get; set; }
        /// <summary>
        /// Unsigned here, while CProfile stores userId in a long. It is the last fallback in
        /// GetContactNo.
        /// </summary>
        [JsonPropertyName("userId")]
        public ulong ContactNo { get; set; }
        [JsonPropertyName("readOnly")]
        public bool ReadOnly { get; set; }
        [JsonPropertyName("tempId")]
        public bool TempId { get; set; }
        /// <summary>
        /// An object, not a string. GetName reads Name.DisplayName.
        /// </summary>
        [JsonPropertyName("name")]
        public ProfileCardName Name { get; set; }
        [JsonPropertyName("i18nName")]
        public string I18nName { get; set; }
        [JsonPropertyName("i18nNames")]
        public List<ProfileCardI18NName> I18nNames { get; set; } = new();
        [JsonPropertyName("nickName")]
        public string NickName { get; set; }
        [JsonPropertyName("photos")]
        public List<ProfileCardPhoto> Photos { get; set; } = new();
        [JsonPropertyName("organizations")]
        public List<UserOrganization> Organizations { get; set; } = new();
        [JsonPropertyName("emails")]
        public List<ProfileCardEmail> Emails { get; set; } = new();
        [JsonPropertyName("telephones")]
        public List<ProfileCardTelephone> Telephones { get; set; } = new();
        [JsonPropertyName("messengers")]
        public List<ProfileCardMessenger> Messengers { get; set; } = new();
        [JsonPropertyName("levelName")]
        public string Position { get; set; }
        [JsonPropertyName("department")]
        public string Department { get; set; }
        [JsonPropertyName("location")]
        public string Location { get; set; }
        [JsonPropertyName("task")]
        public string Task { get; set; }
        [JsonPropertyName("calendar")]
        public ProfileCardCalendar Calendar { get; set; }
        [JsonPropertyName("important")]
        public bool Important { get; set; }
        [JsonPropertyName("executive")]
        public bool Executive { get; set; }
        [JsonPropertyName("photoHash")]
        public string PhotoHash { get; set; }
        [JsonPropertyName("originalPhotoUrl")]
        public string OriginalPhotoUrl { get; set; }
        [JsonPropertyName("photoUrl")]
        public string PhotoUrl { get; set; }
        /// <summary>
        /// GetWorksAtInfo reads WorksAt.Users without checking WorksAt, so a JSON null for worksAt
        /// makes that call throw.
        /// </summary>
        [JsonPropertyName("worksAt")]
        public WorksAtAccount WorksAt { get; set; } = new();
        [JsonPropertyName("accessLimit")]
        public bool AccessLimit { get; set; }
        [JsonPropertyName("userPhotoModify")]
        public bool UserPhotoModify { get; set; }
        [JsonPropertyName("userAbsenceModify")]
        public bool UserAbsenceModify { get; set; }
        [JsonPropertyName("orgUnits")]
        public List<ContactGroup> Groups { get; set; } = new();
        [JsonPropertyName("organizationName")]
        public string Organization { get; set; }
        /// <summary>
        /// Unlike the other lists it has no initializer, so it stays null when the JSON has no
        /// worksServices key.
        /// </summary>
        [JsonPropertyName("worksServices")]
        public List<ProfileCardWorksService> WorksServices { get; set; }
        [JsonPropertyName("customFields")]
        public List<CustomField> CustomFields { get; set; } = new();
        [JsonPropertyName("instance")]
        public int Instance { get; set; }
        [JsonPropertyName("profileStatusesV2")]
        public List<ProfileCardStatus> ProfileStatusesV2 { get; set; } = new();
    }

    public class ProfileCard : ProfileCardBase
    {
        /// <summary>
        /// Shallow copy: lists, Name, Calendar and WorksAt end up shared with data, not cloned. A
        /// null data leaves this card unchanged.
        /// </summary>
        public void CopyData(ProfileCard data)
        {
            // Returning early keeps every current value, instead of clearing the card.
            if (data == null)
            {
                return;
            }

            // Every property declared on ProfileCardBase is overwritten, so a null member in data
            // replaces a non-null one here. _voipInfo is not touched.
            TenantId = data.TenantId;
            DomainId = data.DomainId;
            ContactNo = data.ContactNo;
            ReadOnly = data.ReadOnly;
            TempId = data.TempId;
            Name = data.Name;
            I18nName = data.I18nName;
            I18nNames = data.I18nNames;
            NickName = data.NickName;
            Photos = data.Photos;
            Organizations = data.Organizations;
            Emails = data.Emails;
            Telephones = data.Telephones;
            Messengers = data.Messengers;
            Position = data.Position;
            Department = data.Department;
            Location = data.Location;
            Task = data.Task;
            Calendar = data.Calendar;
            Important = data.Important;
            Executive = data.Executive;
            PhotoHash = data.PhotoHash;
            OriginalPhotoUrl = data.OriginalPhotoUrl;
            PhotoUrl = data.PhotoUrl;
            WorksAt = data.WorksAt;
            AccessLimit = data.AccessLimit;
            UserPhotoModify = data.UserPhotoModify;
            UserAbsenceModify = data.UserAbsenceModify;
            Organization = data.Organization;
            Groups = data.Groups;
            WorksServices = data.WorksServices;
            CustomFields = data.CustomFields;
            ProfileStatusesV2 = data.ProfileStatusesV2;
            Instance = data.Instance;
        }
        /// <summary>
        /// With NoneType, or with no users, returns the first user or null, and
        /// ParseChannelServiceType is not run on that user. Otherwise returns the first user whose
        /// parsed type matches, or null.
        /// </summary>
        public WorksAtUser GetWorksAtInfo(ChatRoom.ChatRoomInfo.ChannelServiceType type = ChatRoom.ChatRoomInfo.ChannelServiceType.NoneType)
        {
            if (WorksAt.Users == null || WorksAt.Users.Count <= 0 || type == ChatRoom.ChatRoomInfo.ChannelServiceType.NoneType)
                return (WorksAt.Users == null || WorksAt.Users.Count <= 0) ? null : WorksAt.Users[0];

            // The loop writes ChannelServiceType on each user it visits, up to and including the
            // match. Later reads of those users then see parsed values.
            for (int i = 0; i < WorksAt.Users.Count; i++)
            {
                WorksAtUser workat = WorksAt.Users[i];
                // Parsed on demand because deserialization fills only ServiceType.
                // ChannelServiceType stays NoneType until this call.
                workat.ParseChannelServiceType();
                if (workat.ChannelServiceType == type)
                    return workat;
            }
            return null;
        }
        /// <summary>
        /// Treated as external only when the first user has WorksAtUserNo 0. That user's
        /// ChannelServiceType is parsed here before it is read.
        /// </summary>
        private ChatRoom.ChatRoomInfo.ChannelServiceType GetExtern()
        {
            // 外部送受信テーブル復元にてソートされているので１件目の情報で表示を判断する
            WorksAtUser worksAt = GetWorksAtInfo();
            // The null-conditional call covers the null that GetWorksAtInfo returns when there are
            // no users. This parse is needed because the NoneType lookup skipped it.
            worksAt?.ParseChannelServiceType();
            // For example, a first user with WorksAtUserNo 0 and ServiceType "line" gives Line.
            // The same user with WorksAtUserNo 12 gives NoneType whatever its service type is.
            return (worksAt != null &&
                0 == worksAt.WorksAtUserNo)
                ? worksAt.ChannelServiceType
                : ChatRoom.ChatRoomInfo.ChannelServiceType.NoneType;
        }
        private bool IsExtern()
        {
            // GetExtern runs twice here, and each run parses the first user again. Both runs
            // return the same value, so the result does not change.
            return GetExtern() == ChatRoom.ChatRoomInfo.ChannelServiceType.WorksAt ||
                GetExtern() == ChatRoom.ChatRoomInfo.ChannelServiceType.Line;
        }

        /// <summary>
        /// Resolved from the shared Ioc container each time a ProfileCard is built, including when
        /// the JSON deserializer creates one.
        /// </summary>
        private readonly VoipInfo _voipInfo = Ioc.Default.GetService<VoipInfo>();

        /// <summary>
        /// Guest logins never use WorksAt numbers. External cards use PrivateContactNo and others
        /// use WorksAtUserNo. A result of 0 falls back to the card's userId.
        /// </summary>
        public ulong GetContactNo(bool useWorksAt = false,
            ChatRoom.ChatRoomInfo.ChannelServiceType type = ChatRoom.ChatRoomInfo.ChannelServiceType.NoneType)
        {
            ulong contactno = 0;

            // A guest login skips the WorksAt lookup, so contactno stays 0 and the card's own
            // ContactNo is returned.
            if (!_voipInfo.IsGuestLogin)
            {
                // type picks which user supplies the number, but IsExtern always looks at the
                // first user. The external decision and the number can therefore come from
                // different users.
                WorksAtUser worksAtInfo = GetWorksAtInfo(type);

                if (useWorksAt && worksAtInfo != null)
                {
                    if (IsExtern())
                    {
                        // A negative PrivateContactNo wraps to a huge ulong in this unchecked
                        // cast, instead of falling back to ContactNo.
                        contactno = (ulong)worksAtInfo.PrivateContactNo;
                    }
                    else
                    {
                        // Already a ulong, so it is used as is. A zero value falls back below.
                        contactno = worksAtInfo.WorksAtUserNo;
                    }
                }
            }

            // For example, useWorksAt false leaves contactno at 0, so ContactNo is returned. The
            // same happens when the chosen user's number is 0.
            if (contactno == 0)
            {
                contactno = ContactNo;
            }

            return contactno;
        }

        //外部botの表示名はnickNameを使用する
        public string GetName(bool includeExternalNick = true)
        {
            // Name is not null-checked, so a card without a name object throws here.
            var displayName = Name.DisplayName;
            // Stays empty unless the card is external and includeExternalNick is true.
            var optionalString = "";


            var isExtern = IsExtern();

            if (isExtern && includeExternalNick)
            {
                // With no display name, the bare nickname is used, the same rule as
                // CProfile.GetName.
                if (string.IsNullOrEmpty(displayName))
                {
                    optionalString = NickName;
                }
                else
                {
                    // For example, DisplayName "Support" with NickName "Help" becomes
                    // "Support(Help)". A NickName equal to the display name adds nothing.
                    if (displayName != NickName && !string.IsNullOrEmpty(NickName))
                    {
                        optionalString = $"({NickName})";
                    }
                }
            }
            if (!string.IsNullOrEmpty(optionalString))
            {
                displayName += optionalString;
            }

            // Reached when both the display name and the nickname are empty. The text then comes
            // from the string resource with that uid instead.
            if (string.IsNullOrEmpty(displayName))
            {
                displayName = Services.ResourceManager.GetValueByUid("profile_linewm_withdraw_name");
            }
            return displayName;
        }
    }
}
