/*
 * Holds the client-side state of one chat or meeting room and fills it from server JSON. The
 * static Parse reads a channelInfo object into a ChatRoomInfo passed by ref, setting counts,
 * message numbers, titles, flags and the user list. It finishes with GetChannelExtras, which
 * decodes a nested JSON string and media-call data into MMExtraInfo and ChannelService. Member
 * lists arrive separately through OnGetChannelMembersResponse, which merges them into
 * ProfileMembersDict by user number and update time, then posts joined and left members to
 * ProfileMembersDictChanged on the context captured at construction. The Is* predicates classify
 * the room from ChannelType, ChannelService, UserCount, the link-meeting context and MMExtraInfo,
 * and GetTitle and GetWriterNo build on them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Text.Json;
using VoipLiteApp.Models.Participant;
using VoipLiteUtilities;
using VoipLiteUtilities.Models;
using VoipLiteUtilities.LogUtil;

namespace VoipLiteApp.Models.ChatRoom
{
    public class ChatRoomInfo
    {
        public static readonly string CloverServer = "https://photo-server.example:8080";
        /// <summary>
        /// Base for rewritten photo URLs: the query ends with an empty parameter, so
        /// RefinePhotoPath appends the rest of a "/clover/" path directly after it as that
        /// parameter's value.
        /// </summary>
        public static readonly string CloverAPIV3 = string.Format("{0}/profile_v3?mixer=", CloverServer);

        /// <summary>
        /// Captured once in the constructor; NotifyProfileMembersUpdate posts every member-change
        /// event here, so handlers run on the context of the thread that created the room rather
        /// than the thread that parsed the response.
        /// </summary>
        private readonly SynchronizationContext _context;

        /// <summary>
        /// Resolved from the default service container when the object is built; GetWriterNo checks
        /// it for null before use.
        /// </summary>
        private readonly ProfileCard _myProfile = Ioc.Default.GetService<ProfileCard>();
        /// <summary>
        /// Values between ServiceType_Begin and ServiceType_End are the real service types.
        /// GetChannelExtras and GetWriterNo treat a value of 0 (ServiceType_Begin) as "not yet
        /// known".
        /// </summary>
        public enum ChannelServiceType : long
        {
            ServiceType_Begin = 0,

            NoneType = 1, // none
            Works = 1,
            WorksAt = 2,
            Line = 3,

            ServiceType_End = 4,
        }

        /// <summary>
        /// Single-bit values, so several flags can be combined in one int with bitwise OR and
        /// tested with AND.
        /// </summary>
        public enum UserPropertyFlag : int
        {
            UserVip = 0x01,
            UserRetired = 0x02,
            UserForbidden = 0x04,
        }
 

        public enum RelationStatus : long
        {
            RelationStatus_Begin = 0,
            NoneStatus = 1, // none
            Block = 2,
            Buddy = 3,
            Me = 4,

            RelationStatus_End = 5,
        }

        /// <summary>
        /// Notification mode for the room; Parse accepts a server value only if it is declared in
        /// this enum and otherwise keeps the previous mode.
        /// </summary>
        public enum ESilentType : long
        {
            Mode_Begin = 0,

            Accept_All = 0,
            Reject_All = 1,
            Accept_Only_Mention = 2,

            Mode_End = 3,
        }

        /// <summary>
        /// Compared against LinkMeeting.Category(): IsLinkMeeting matches Internal and External,
        /// and IsChatRoom matches the two ChatRoom values.
        /// </summary>
        public enum LinkCategory : long
        {
            Internal = 0,

            External = 1,

            InternalChatRoom = 2,

            ExternalChatRoom = 3,
        }

        public delegate void NotifyProfileMembersUpdateEventHandler(List<ProfileUserInfo> profileList, NotifyCollectionChangedAction action);

        public ChatRoomInfo()
        {
            // Called on the creating thread so the captured context belongs to that thread.
            _context = AsyncOperationManager.SynchronizationContext;
        }

        #region for chat room

        public bool IsJoined { get; set; }
        public bool JoinedUser { get; set; }

        public long Orgid { get; set; }
        public string PhotoPath { get; set; }
        public ChannelServiceType ChannelService { get; set; }

        public long WriterNo  {  get; set; }

        public long ChannelNo { get; set; }

        public string ChannelId { get; set; }

        public string RealChannelId { get; set; }

        public ChannelType ChannelType { get; set; }
        public long UserCount { get; set; }
        public long BotCount { get; set; }

        /// <summary>
        /// Server-side message range of the channel; LatestServerMessageNo may be overwritten by
        /// three different keys in Parse.
        /// </summary>
        public long FirstServerMessageNo { get; set; }
        public long LatestServerMessageNo { get; set; }
        public long LastMessageNo { get; set; }

        /// <summary>
        /// Per-user message range, read from userFirstMsgNo and userLastMsgNo.
        /// </summary>
        public long FirstUserMessageNo { get; set; }
       
        public long LatestUserMessageNo { get; set; }
        
        /// <summary>
        /// Parse only ever raises this value: a response with an older messageTime does not move it
        /// back.
        /// </summary>
        public long MessageTime { get; set; }

        public long ListUpdateTime { get; set; }
        public long DataUpdateTime { get; set; }
        public long ReadUpdateTime { get; set; }
        public long MemberUpdateTime { get; set; }
        public long BotUpdateTime { get; set; }

        public bool IsVisible { get; set; }
        public string Title { get; set; }

        public string RealTitle { get; set; }

        public bool IsHidden { get; set; }

        public bool HistoryMode { get; set; }
        public long LastReadMsgNo { get; set; }

        //방안 알림 설정
        public ESilentType ESilentMode { get; set; }

        public long UnreadCount { get; set; }

        /// <summary>
        /// Accepts "updatedMsgNoList" either as an object, where only property values are used, or
        /// as an array. Entries that are not numbers are stored as -1. The SortedSet is not cleared
        /// first, so numbers accumulate across parses and duplicates collapse; e.g. [7, "x", 3,
        /// "y"] adds {-1, 3, 7}.
        /// </summary>
        private static void GetUpdatedMsgNoList(JsonElement root, ref ChatRoomInfo ret)
        {
            if (root.TryGetProperty("updatedMsgNoList", out var listElement))
            {
                if (listElement.ValueKind == JsonValueKind.Object)
                {
                    foreach (var e in listElement.EnumerateObject().Select(updatedMsg => updatedMsg.Value))
                    {
                        ret.UpdatedMsgNoList.Add(e.ValueKind == JsonValueKind.Number ? e.GetInt64() : -1);
                    }
                }
                else if (listElement.ValueKind == JsonValueKind.Array)
                {
                    foreach (var e in listElement.EnumerateArray())
                    {
                        ret.UpdatedMsgNoList.Add(e.ValueKind == JsonValueKind.Number ? e.GetInt64() : -1);
                    }
                }
            }
        }

        public string MeetingChannelId { get; set; }

        /// <summary>
        /// Must run after ChannelType has been parsed, because both the WorksAt default and the
        /// final IsExternalChannel check depend on it.
        /// </summary>
        private static void GetChannelExtras(JsonElement root, ref ChatRoomInfo ret)
        {
            // 미팅 추가정보
            ParseMediaCall(root, ref ret);
            // channelExtras holds JSON text inside a string, so it is parsed as a second document;
            // a non-string value makes GetString throw, which the try/catch in Parse logs.
            if (root.TryGetProperty("channelExtras", out JsonElement channelExtras))
            {
                if (!string.IsNullOrEmpty(channelExtras.GetString()))
                {
                    JsonDocument jsonDocument = JsonDocument.Parse(channelExtras.GetString());
                    JsonElement extrasRoot = jsonDocument.RootElement;
                    ret.UnreadCount = JsonUtil.GetValue(ret.UnreadCount, ref extrasRoot, "unreadMentionCount");
                    // A non-empty serviceType string wins; only when it is absent or empty does a
                    // GroupExternalChannel fall back to WorksAt.
                    var serviceTypeJsonValue = JsonUtil.GetValue("", ref extrasRoot, "serviceType");
                    if (!String.IsNullOrEmpty(serviceTypeJsonValue))
                    {
                        ret.ChannelService = (ChannelServiceType)ProfileUtil.ParseChannelServiceType(serviceTypeJsonValue);
                    }
                    else if (ret.ChannelType == ChannelType.GroupExternalChannel)
                    {
                        ret.ChannelService = ChannelServiceType.WorksAt;
                    }
                    ret.ShortMeetingLink = JsonUtil.GetValue(ret.ShortMeetingLink, ref extrasRoot, "link");
                    // -1 marks a missing "bigChannel" key, so any value of 0 or more, including 0,
                    // makes the room large.
                    long bigRoom = -1;
                    bigRoom = JsonUtil.GetValue(bigRoom, ref extrasRoot, "bigChannel");
                    ret.LargeRoom = bigRoom >= 0;
                    ret.VoipLink = JsonUtil.GetValue(ret.VoipLink, ref extrasRoot, "voipLink");
                    ret.Orgid = JsonUtil.GetValue(ret.Orgid, ref extrasRoot, "orgId");
                    // Both RealChannelId and MeetingChannelId are taken from the same "channelId"
                    // key of the extras.
                    ret.RealChannelId = JsonUtil.GetValue(ret.RealChannelId, ref extrasRoot, "channelId");
                    ret.MeetingChannelId = JsonUtil.GetValue(ret.MeetingChannelId, ref extrasRoot, "channelId");
                    // 미팅 추가정보
                    ParseMediaCall(extrasRoot, ref ret);
                }
            }

            // Still 0 here means neither serviceType nor the GroupExternalChannel default applied.
            // Internal rooms become NoneType, while external rooms keep 0 and are only logged,
            // which also stops GetWriterNo from resolving a writer number for them.
            if ((long)ret.ChannelService == 0)
            {
                if (ret.IsExternalChannel() == false)
                {
                    ret.ChannelService = ChannelServiceType.NoneType;
                }
                else
                {
                    LogUtil.Logger.Write(LogUtil.LogLevel.WARN, $"External channel {ret.ChannelNo} has no serviceType.");
                }
            }
        }

        /// <summary>
        /// "mediaCall" may be JSON null (nothing changes), a string holding JSON text (parsed
        /// first), or an inline object. Each field is read with its current value passed in first,
        /// so one call can refresh only part of MMExtraInfo.
        /// </summary>
        internal static void ParseMediaCall(JsonElement root, ref ChatRoomInfo ret)
        {
            if (root.TryGetProperty("mediaCall", out var mediaCall))
            {
                if (mediaCall.ValueKind == JsonValueKind.Null)
                {
                    return;
                }
                else if (mediaCall.ValueKind == JsonValueKind.String)
                {
                    mediaCall = JsonDocument.Parse(mediaCall.GetString()).RootElement;
                }
                ret.MMExtraInfo.GcMemberCount = JsonUtil.GetValue(ret.MMExtraInfo.GcMemberCount, ref mediaCall, "gcMemberCount");
                ret.MMExtraInfo.GcStartMode = JsonUtil.GetValue(ret.MMExtraInfo.GcStartMode, ref mediaCall, "gcStartMode");
                ret.MMExtraInfo.GcStartUserNo = JsonUtil.GetValue(ret.MMExtraInfo.GcStartUserNo, ref mediaCall, "gcStartUserNo");
                ret.MMExtraInfo.RdStartUserNo = JsonUtil.GetValue(ret.MMExtraInfo.RdStartUserNo, ref mediaCall, "rdStartUserNo");
                ret.MMExtraInfo.RdVersion = JsonUtil.GetValue(ret.MMExtraInfo.RdVersion, ref mediaCall, "rdVersion");
                ret.MMExtraInfo.Sid = JsonUtil.GetValue(ret.MMExtraInfo.Sid, ref mediaCall, "sid");
                ret.MMExtraInfo.TotalMemberCount = JsonUtil.GetValue(ret.MMExtraInfo.TotalMemberCount, ref mediaCall, "totalMemberCount");
                ret.MMExtraInfo.GcVersion = JsonUtil.GetValue(ret.MMExtraInfo.GcVersion, ref mediaCall, "gcVersion");
                ret.MMExtraInfo.GcStartTime = JsonUtil.GetValue(ret.MMExtraInfo.GcStartTime, ref mediaCall, "gcStartTime");
                ret.MMExtraInfo.AlertMinutes = JsonUtil.GetValue(ret.MMExtraInfo.AlertMinutes, ref mediaCall, "alertMinutes");
                // Turns a comma-separated minute list into seconds, dropping items that do not
                // parse: "5,10,x" gives {300, 600}. The set is replaced only when the text is
                // non-empty, so an empty value keeps the previous alerts.
                if (!string.IsNullOrEmpty(ret.MMExtraInfo.AlertMinutes))
                {
                    ret.AlertMinSet = new HashSet<long>(ret.MMExtraInfo.AlertMinutes.Split(',')
                        .Select(x => long.TryParse(x, out var st) ? st * 60 : -1)
                        .Where(x => x != -1));
                }
                ret.MMExtraInfo.LimitMin = JsonUtil.GetValue(ret.MMExtraInfo.LimitMin, ref mediaCall, "limitMin");
                ret.MMExtraInfo.MaxMembers = JsonUtil.GetValue(ret.MMExtraInfo.MaxMembers, ref mediaCall, "maxMembers");
                ret.MMExtraInfo.MaxTranslators = JsonUtil.GetValue(ret.MMExtraInfo.MaxTranslators, ref mediaCall, "maxTranslators");
                ret.MMExtraInfo.TranslatorMode = JsonUtil.GetValue(ret.MMExtraInfo.TranslatorMode, ref mediaCall, "translatorMode");
                ret.MMExtraInfo.MeetingId = JsonUtil.GetValue(ret.MMExtraInfo.MeetingId, ref mediaCall, "meetingId");
                ret.MMExtraInfo.MeetingPw = JsonUtil.GetValue(ret.MMExtraInfo.MeetingPw, ref mediaCall, "meetingPw");
                ret.MMExtraInfo.GwIp = JsonUtil.GetValue(ret.MMExtraInfo.GwIp, ref mediaCall, "sipGwIp");

            }
        }

        /// <summary>
        /// Of its properties, only GwIp, MeetingId and MeetingPw go through SetProperty and raise
        /// change notifications; the rest are plain auto-properties.
        /// </summary>
        public class MultiMediaExtraInfo : ObservableObject
        {
            public string GcStartUserNo { get; set; }
            public string GcVersion { get; set; }
            public string GcStartTime { get; set; }
            public string AlertMinutes { get; set; }
            public string LimitMin { get; set; }
            public string MaxMembers { get; set; }
            public string MaxTranslators { get; set; }
            public long TranslatorMode { get; set; }
            public string GcMemberCount { get; set; }
            public string GcStartMode { get; set; }
            public string RdStartUserNo { get; set; }
            public string RdVersion { get; set; }
            public string Sid { get; set; }
            public string Sidexpired { get; set; }

            private string _gwIp = "";
            public string GwIp
            {
                get => _gwIp;
                set
                {
                    var hostElements = value?.Trim().Split(":", StringSplitOptions.RemoveEmptyEntries);
                    if (hostElements != null && hostElements.Length > 0)
                    {
                        SetProperty(ref _gwIp, hostElements[0]);
                    }
                }
            }

            private string _meetingId = "";
            public string MeetingId
            {
                get => _meetingId;
                set
                {
                    // Null is ignored so a missing value never clears an id already stored;
                    // IsSipRoom depends on this id being non-empty.
                    if (value != null)
                    {
                        SetProperty(ref _meetingId, value);
                    }
                }
            }

            private string _meetingPw = "";
            public string MeetingPw
            {
                get => _meetingPw;
                set
                {
                    if (value != null)
                    {
                        SetProperty(ref _meetingPw, value);
                    }
                }
            }

            public string TotalMemberCount { get; set; } = "0";
        }

        /// <summary>
        /// Created eagerly so ParseMediaCall can write into it without a null check.
        /// </summary>
        public MultiMediaExtraInfo MMExtraInfo { get; set; } = new MultiMediaExtraInfo();
        #region Led
        public string ShortMeetingLink { get; set; } = "";
        public string VoipLink { get; set; } = "";
        public bool LargeRoom { get; set; }
        #endregion

        public bool Pined { get; set; }

        public bool ShowGreeting { get; set; }

        /// <summary>
        /// Raised through NotifyProfileMembersUpdate, once for joined members and once for left
        /// members per response, and only when the matching list is non-empty.
        /// </summary>
        public event NotifyProfileMembersUpdateEventHandler ProfileMembersDictChanged;
        private void NotifyProfileMembersUpdate(List<ProfileUserInfo> profileList, NotifyCollectionChangedAction action)
        {
            // The handler is copied to a local before the null check so the same delegate is
            // checked and later invoked inside the posted callback. Because the call is posted,
            // handlers run asynchronously and receive the list objects built for that response.
            var profileMembersDictChanged = this.ProfileMembersDictChanged;
            if (profileMembersDictChanged == null)
            {
                return;
            }
            _context?.Post(_ => profileMembersDictChanged?.Invoke(profileList, action), null);
        }

        /// <summary>
        /// Keyed by user number; OnGetChannelMembersResponse adds entries here and updates existing
        /// ones in place, and the code here never removes entries, so members who left stay in the
        /// dictionary with IsJoin false.
        /// </summary>
        public Dictionary<long, ProfileUserInfo> ProfileMembersDict { get; set; } = new Dictionary<long, ProfileUserInfo>();

        public HashSet<long> AlertMinSet { get; private set; } = new HashSet<long>();
        
        public List<UserInfo> UserList { get; set; } = new List<UserInfo>();

        public LinkMeeting LinkMeetingCtx { get; set; } = new LinkMeeting();

        /// <summary>
        /// Kept sorted and duplicate-free; -1 stands for an entry that was not a number.
        /// </summary>
        public SortedSet<long> UpdatedMsgNoList { get; set; } = new SortedSet<long>();

        private readonly ProfileManagerImpl _profileManagerImpl = Ioc.Default.GetService<ProfileManagerImpl>();
        private readonly VoipInfo _voipInfo = Ioc.Default.GetService<VoipInfo>();
        /// <summary>
        /// The listed group-style channel types count as multi-peer regardless of size; any other
        /// type does only when more than two users are present, e.g. UserCount 3 gives true and 2
        /// gives false.
        /// </summary>
        public bool IsMultiPeerRoom()
        {
            if (ChannelType == ChannelType.OneVsMultiple
                || ChannelType == ChannelType.DeptChannel
                || ChannelType == ChannelType.GroupDlChannel
                || ChannelType == ChannelType.GroupExternalChannel
                || ChannelType == ChannelType.ExternalChannelN
                || ChannelType == ChannelType.LineGroupChannel)
            {
                return true;
            }
            return UserCount > 2L;
        }

        /// <summary>
        /// Passes this room's ChannelNo together with the given user numbers to the profile
        /// manager.
        /// </summary>
        public void QueryChannelMember(List<long> userNoList)
        {
            _profileManagerImpl.RequestGetChannelMembers(ChannelNo, userNoList);
        }

        public void RefreshChannelMember()
        {
            List<long> tmpUserNoList = new List<long>(); // Query All
            QueryChannelMember(tmpUserNoList);

        }

        /// <summary>
        /// Applies a member record only when it is strictly newer than the cached profile; an equal
        /// or older updateTime is skipped and reported in neither list. The updated profile is then
        /// sorted into joined or left by its IsJoin flag.
        /// </summary>
        private void UpdateExistMemberProfile(ref List<ProfileUserInfo> newJoinMembers, ref List<ProfileUserInfo> leaveMembers, ref ProfileUserInfo profile, JsonElement member, long memberUpdateTime, bool isStore2Db)
        {
            LogUtil.Logger.Write(LogUtil.LogLevel.DEBUG, "UpdateExistMemberProfile chat room: " + ChannelId);
            if (profile.UpdateTime < memberUpdateTime)
            {
                profile.Parse(member, true);
                if (profile.IsJoin)
                {
                    newJoinMembers.Add(profile);
                }
                else
                {
                    leaveMembers.Add(profile);
                }

                if (isStore2Db)
                {
                    profile.CacheToLocalData();
                }
            }
        }
        /// <summary>
        /// Builds the profile from the record and inserts it under its own parsed UserNo. If that
        /// key already exists, TryAdd fails and the record is neither reported nor cached.
        /// </summary>
        private void AddNewMemberProfile(ref List<ProfileUserInfo> newJoinMembers, ref List<ProfileUserInfo> leaveMembers, ref ProfileUserInfo profile, JsonElement member, bool isStore2Db)
        {
            var tempProfile = new ProfileUserInfo();
            tempProfile.Parse(member, true);
            if (ProfileMembersDict.TryAdd(tempProfile.UserNo, tempProfile))
            {
                if (tempProfile.IsJoin)
                {
                    newJoinMembers.Add(tempProfile);
                }
                else
                {
                    leaveMembers.Add(tempProfile);
                }

                if (isStore2Db)
                {
                    tempProfile.CacheToLocalData();
                }
            }
        }

        /// <summary>
        /// Both userNo and updateTime start at -1 so a missing or unreadable key can be detected;
        /// such a record is logged and skipped. Otherwise the record goes to the update path if the
        /// user is known, or the add path if not.
        /// </summary>
        private void GetMemberInfo(ref List<ProfileUserInfo> newJoinMembers, ref List<ProfileUserInfo> leaveMembers, JsonElement member, bool isStore2Db)
        {
            long userNo = -1;
            long memberUpdateTime = -1;
            userNo = JsonUtil.GetValue(userNo, ref member, "userNo");
            memberUpdateTime = JsonUtil.GetValue(memberUpdateTime, ref member, "updateTime");
            if (userNo == -1 || memberUpdateTime == -1)
            {
                LogUtil.Logger.Write(LogUtil.LogLevel.WARN, "OnGetChannelMembersResponse error: userNo = " + userNo + "updateTime = " + memberUpdateTime);
                return;
            }
            if (ProfileMembersDict.TryGetValue(userNo, out var profile))
            {
                UpdateExistMemberProfile(ref newJoinMembers, ref leaveMembers, ref profile, member, memberUpdateTime, isStore2Db);
            }
            else
            {
                AddNewMemberProfile(ref newJoinMembers, ref leaveMembers, ref profile, member, isStore2Db);
            }
        }

        /// <summary>
        /// Only an array is processed; any other JSON kind leaves the dictionary unchanged and
        /// raises nothing. Joined members are notified before left members. channelUpdateTime is
        /// not read here.
        /// </summary>
        public void OnGetChannelMembersResponse(JsonElement members, long channelUpdateTime, bool isStore2Db)
        {

            if (members.ValueKind == JsonValueKind.Array)
            {
                var newJoinMembers = new List<ProfileUserInfo>();
                var leaveMembers = new List<ProfileUserInfo>();
                foreach (var member in members.EnumerateArray())
                {
                    GetMemberInfo(ref newJoinMembers, ref leaveMembers, member, isStore2Db);
                }
                if (newJoinMembers.Count > 0)
                {
                    NotifyProfileMembersUpdate(newJoinMembers, NotifyCollectionChangedAction.Add);
                }
                if (leaveMembers.Count > 0)
                {
                    NotifyProfileMembersUpdate(leaveMembers, NotifyCollectionChangedAction.Remove);
                }

            }
        }

        /// <summary>
        /// Reads either the "channelInfo" child of the document or, when isFromChannelInfo is true,
        /// the root itself. A missing child returns with ret untouched. Any exception is caught and
        /// logged, so fields assigned before the failure keep their new values.
        /// </summary>
        public static void Parse(string indoc, ref ChatRoomInfo ret, bool isFromChannelInfo = false)
        {
            try
            {
                JsonDocument jsonDocument = JsonDocument.Parse(indoc);
                JsonElement root = jsonDocument.RootElement;
                JsonElement channelInfo;
                if (!isFromChannelInfo)
                {
                    if (!root.TryGetProperty("channelInfo", out channelInfo))
                    {
                        return;
                    }
                }
                else
                {
                    channelInfo = root;
                }
                // The channel number is taken from JSON only once, while ret has none, and
                // ChannelId is then derived from it as text.
                if (ret.ChannelNo == 0)
                {
                    ret.ChannelNo = JsonUtil.GetValue(ret.ChannelNo, ref channelInfo, "channelNo");
                    ret.ChannelId = ret.ChannelNo.ToString();
                }
                ret.Pined = JsonUtil.GetValue(ret.Pined, ref channelInfo, "pin");
                // The type changes only for a numeric value declared in ChannelType; anything else
                // keeps the previous type.
                if (channelInfo.TryGetProperty("channelType", out JsonElement channelTypeElement))
                {
                    if (channelTypeElement.ValueKind == JsonValueKind.Number
                        && channelTypeElement.TryGetInt64(out long channelType)
                        && Enum.IsDefined(typeof(ChannelType), channelType))
                    {
                        ret.ChannelType = (ChannelType)channelType;
                    }
                }
                ret.UserCount = JsonUtil.GetValue(ret.UserCount, ref channelInfo, "userCount");

                // Replaces UserList on every parse, even when the response has no userList.
                UpdateUserList(channelInfo, ref ret);

                ret.BotCount = JsonUtil.GetValue(ret.BotCount, ref channelInfo, "botCount");
                ret.UnreadCount = JsonUtil.GetValue(ret.UnreadCount, ref channelInfo, "unreadCount");
                ret.IsVisible = JsonUtil.GetValue(ret.IsVisible, ref channelInfo, "visible");

                // Meeting 제목 우선 파싱
                ret.RealTitle = JsonUtil.GetValue(ret.RealTitle, ref channelInfo, "title")?.Normalize();
                // channelTitle is read after title, with the result of the title read passed into
                // it, so this second read supplies the value that is kept.
                ret.RealTitle = JsonUtil.GetValue(ret.RealTitle, ref channelInfo, "channelTitle")?.Normalize();

                ret.ShortMeetingLink = JsonUtil.GetValue(ret.ShortMeetingLink, ref channelInfo, "link");

                ret.FirstServerMessageNo = JsonUtil.GetValue(ret.FirstServerMessageNo, ref channelInfo, "firstMessageNo");
                ret.LatestServerMessageNo = JsonUtil.GetValue(ret.LatestServerMessageNo, ref channelInfo, "lastMessageNo");
                ret.LastMessageNo = JsonUtil.GetValue(ret.LastMessageNo, ref channelInfo, "lastMessageNo");
                ret.FirstUserMessageNo = JsonUtil.GetValue(ret.FirstUserMessageNo, ref channelInfo, "userFirstMsgNo");
                ret.LatestUserMessageNo = JsonUtil.GetValue(ret.LatestUserMessageNo, ref channelInfo, "userLastMsgNo");
                // LatestServerMessageNo is filled from lastMessageNo, then from messageNo only
                // while it is still 0, and finally from latestMessageNo.
                if (ret.LatestServerMessageNo == 0)
                {
                    ret.LatestServerMessageNo = JsonUtil.GetValue(ret.LatestServerMessageNo, ref channelInfo, "messageNo");
                }
                ret.LatestServerMessageNo = JsonUtil.GetValue(ret.LatestServerMessageNo, ref channelInfo, "latestMessageNo");
                ret.MessageTime = Math.Max(ret.MessageTime, JsonUtil.GetValue(ret.MessageTime, ref channelInfo, "messageTime"));

                ret.ShowGreeting = JsonUtil.GetValue(ret.ShowGreeting, ref channelInfo, "showGreeting");

                // The current mode is passed in as the starting value, so the cast back to
                // ESilentType happens only after IsDefined accepts the number.
                long silentMode = JsonUtil.GetValue((long)ret.ESilentMode, ref channelInfo, "silentMode");
                if (Enum.IsDefined(typeof(ChatRoomInfo.ESilentType), silentMode))
                {
                    ret.ESilentMode = (ChatRoomInfo.ESilentType)silentMode;
                }

                GetUpdatedMsgNoList(channelInfo, ref ret);
                // IsJoined is read from "joined" and then from "joinedUser", with the first result
                // passed into the second read.
                ret.IsJoined = JsonUtil.GetValue(ret.IsJoined, ref channelInfo, "joined");
                ret.IsJoined = JsonUtil.GetValue(ret.IsJoined, ref channelInfo, "joinedUser");
                ret.JoinedUser = JsonUtil.GetValue(ret.JoinedUser, ref channelInfo, "joinedUser");

                string photoPath = JsonUtil.GetValue("", ref channelInfo, "photoPath");

                ret.PhotoPath = RefinePhotoPath(photoPath);
                GetChannelExtras(channelInfo, ref ret);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Write(LogUtil.LogLevel.ERROR, "ChatRoom Parse error: " + e.ToString());
            }
        }

        /// <summary>
        /// Maps a server photo path to a URL. "/clover/a/b.jpg" becomes CloverAPIV3 followed by
        /// "a/b.jpg", and http and https URLs are returned as given. Null, empty or any other form
        /// yields an empty string.
        /// </summary>
        public static string RefinePhotoPath(string photoPath)
        {
            if (!string.IsNullOrEmpty(photoPath))
            {
                string str = "/clover/";

                if (photoPath.StartsWith(str))
                {
                    return string.Format("{0}{1}", CloverAPIV3, photoPath.Substring(str.Length));
                }
                else if (photoPath.StartsWith("http://") || photoPath.StartsWith("https://"))
                {
                    return photoPath;
                }

            }
            return "";
        }


        /// <summary>
        /// Each array item becomes a UserInfo. An item without a numeric userNo is still added,
        /// with UserID left at 0, so the list length matches the array length.
        /// </summary>
        private static void UpdateUserList(JsonElement root, ref ChatRoomInfo ret)
        {
            ret.UserList = new List<UserInfo>();

            if (root.TryGetProperty("userList", out JsonElement userList))
            {
                if (userList.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement item in userList.EnumerateArray())
                    {
                        var userInfo = new UserInfo();

                        if (item.TryGetProperty("userNo", out JsonElement userNo))
                        {
                            if (userNo.ValueKind == JsonValueKind.Number)
                            {
                                userInfo.UserID = userNo.GetInt64();
                            }
                        }
                        ret.UserList.Add(userInfo);
                    }
                }
            }
        }

        public class UserInfo
        {
            public long UserID { get; set; }
            public UserInfo()
            {
                UserID = 0;
            }
        }

        /// <summary>
        /// Resolves the writer number lazily from the user's own profile and caches it in WriterNo.
        /// Nothing is resolved while ChannelService is still 0, and a resolved value of 0 leaves
        /// the lookup to be tried again on the next call.
        /// </summary>
        public long GetWriterNo()
        {
            if ((this.WriterNo == 0) && ((long)ChannelService != (long)ChannelServiceType.ServiceType_Begin))
            {
                if(_myProfile != null)
                {
                    this.WriterNo = (long)_myProfile.GetContactNo(IsExternalChannel(), ChannelService);
                }
                else
                {
                    LogUtil.Logger.Write(LogUtil.LogLevel.ERROR, "GetWriterNo _myProfile is null");
                }
            }
            return this.WriterNo;
        }
        
        public bool IsLinkMeeting()
        {
            return LinkMeetingCtx != null && (LinkMeetingCtx.Category() == (Int64)LinkCategory.Internal || LinkMeetingCtx.Category() == (Int64)LinkCategory.External);
        }

        public bool IsChatRoom()
        {
            return LinkMeetingCtx != null && (LinkMeetingCtx.Category() == (Int64)LinkCategory.InternalChatRoom || LinkMeetingCtx.Category() == (Int64)LinkCategory.ExternalChatRoom);
        }
        /// <summary>
        /// True for every room that is neither multi-peer nor a link meeting, which includes
        /// one-to-one and private channel types.
        /// </summary>
        public bool IsSingleRoom()
        {
            if (IsMultiPeerRoom() || IsLinkMeeting())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when either the link-meeting context or the media-call data reports translator mode
        /// 1.
        /// </summary>
        public bool IsInterpreterRoom()
        {
            return (LinkMeetingCtx != null && LinkMeetingCtx.GetTranslatorMode() == 1)
                || MMExtraInfo.TranslatorMode == 1;
        }

        public bool IsSipRoom()
        {
            return MMExtraInfo != null && !string.IsNullOrEmpty(MMExtraInfo.MeetingId);
        }

        /// <summary>
        /// Only the two one-to-one channel types count; the private channel counts as well when
        /// includeMe is true.
        /// </summary>
        public bool IsSinglePeerRoom(bool includeMe)
        {
            if (ChannelType.OneVsOne == this.ChannelType
                || ChannelType.ExternalChannel1 == this.ChannelType)
            {
                return true;
            }
            if (includeMe && ChannelType.MePrivatChannel == this.ChannelType)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false for a null room or an unknown channel type before the set lookup. The
        /// debug log uses this instance's ChannelId, not the argument's.
        /// </summary>
        private bool IsContainChannelType(HashSet<ChannelType> channelTypes, ChatRoomInfo chatRoom)
        {
            LogUtil.Logger.Write(LogUtil.LogLevel.DEBUG, "IsContainChannelType chat room: " + ChannelId);
            if (chatRoom == null || (long)chatRoom.ChannelType == (long)ChannelType.UnknowChannelType)
            {

                return false;
            }
            var channelType = chatRoom.ChannelType;

            return channelTypes.Contains(channelType);
        }
        

        public bool IsLineRoom()
        {
            return IsExternalChannel() && ChannelServiceType.Line == ChannelService;
        }

        public bool IsWorksAtRoom()
        {
            return IsExternalChannel() && ChannelServiceType.WorksAt == ChannelService;
        }

        /// <summary>
        /// The set is built anew on each call; membership decides IsLineRoom, IsWorksAtRoom and the
        /// service fallback in GetChannelExtras.
        /// </summary>
        public bool IsExternalChannel()
        {
            var externalChannelTypeSet = new HashSet<ChannelType>()
            {
                ChannelType.ExternalChannel1,
                ChannelType.ExternalChannelN,
                ChannelType.GroupExternalChannel,
                ChannelType.LineGroupChannel,
            };
            return IsContainChannelType(externalChannelTypeSet, this);
        }

        /// <summary>
        /// Tests one bit of the service mask chosen by room kind: Line rooms use 0x02, WorksAt
        /// rooms 0x04, and every other room 0x08. For example, a mask of 6 is supported in a Line
        /// room (6 &amp; 2 = 2) but not in an internal room (6 &amp; 8 = 0).
        /// </summary>
        public bool IsSupportService(int service)
        {
            if (IsLineRoom())
            {
                return (service & 0x00000002) == 0x00000002; // LINE
            }
            else if (IsWorksAtRoom())
            {
                return (service & 0x00000004) == 0x00000004;
            }
            else
            {
                return (service & 0x00000008) == 0x00000008;
            }
        }
        #endregion

        /// <summary>
        /// For a single room, the peer's profile name wins when VoipInfo.PeerId parses as a number
        /// and a profile is found; otherwise it falls through to the stored titles.
        /// </summary>
        public string GetTitle(bool reCreate = false, int sizeLimit = 0)
        {
            if (IsSingleRoom())
            {
                // Single Room
                long peerId = 0;
                if (long.TryParse(_voipInfo.PeerId, out peerId))
                {
                    var peerProfile = _profileManagerImpl.GetProfileById(peerId, EChannelServiceType.NoneType);
                    if (peerProfile != null)
                    {
                        return peerProfile.GetName(true);
                    }
                }
                else
                {
                    LogUtil.Logger.Write(LogUtil.LogLevel.ERROR, "GetTitle invalid peer id: " + _voipInfo.PeerId);
                }
            }

            // An empty title on a link meeting is filled in permanently on this object, so later
            // calls return it from RealTitle.
            if (string.IsNullOrEmpty(this.RealTitle) && IsLinkMeeting())
            {
                this.RealTitle = "Video Meeting";
            }
            if (!string.IsNullOrEmpty(this.RealTitle))
            {
                return this.RealTitle;
            }
            // Title is returned only when reCreate is false and sizeLimit is non-zero; sizeLimit
            // is checked only for being non-zero and is not used to shorten the text.
            if (!reCreate && !string.IsNullOrEmpty(this.Title) && sizeLimit != 0)
            {
                return this.Title;
            }
            return "Video Meeting"; // 그룹명이 없는 경우 임시으로 호출
        }
    }
}
