using VoipLiteUtilities.Models;

namespace VoipLiteApp.Models
{
    /// <summary>Body of the request for a link meeting's VOIP info (MessageApi.GetVoipInfoApi).</summary>
    public struct RequestMeetingIDParam
    {
        public string resourceId;
        public int category;
        public int instanceCode;
    }

    /// <summary>Body of the request for a channel's info (MessageApi.GetChannelInfo).</summary>
    public struct RequestCallChannelInfoParam
    {
        public string serviceId;
        public long channelNo;
        public long messageNo;
        public long readUpdateTime;
        public int recentMessageCount;
        public bool ack;
    }

    /// <summary>One user asked for in MessageApi.ListByIdApi.</summary>
    public struct RequestProfileInfoParam
    {
        public long userId;
    }

    /// <summary>Body of the request for a channel's members (MessageApi.GetChannelMembers).</summary>
    public struct RequestChannelMembersParam
    {
        public string serviceId;
        public long channelNo;
        public List<long> targetUserNos;
    }

    /// <summary>Body of the request for a channel's meeting link (MessageApi.GetMeetingLinkApi).</summary>
    public struct RequestGetMeetingLinkParam
    {
        public long channelNo;
        public bool reset;
    }

    /// <summary>One user's profile as MessageApi.ListByIdApi returns it.</summary>
    public class RequestListByIdResult
    {
        public long userId { get; set; }
        public long tenantId { get; set; }
        public long domainId { get; set; }
        public string name { get; set; }
        public string i18nName { get; set; }
        public string nickName { get; set; }
        public string email { get; set; }
        public string privateEmail { get; set; }
        public string photoHash { get; set; }
        public string photoUrl { get; set; }
        public string organizationName { get; set; }
        public string orgUnitName { get; set; }
        public string levelName { get; set; }
        public string positionName { get; set; }
        public bool important { get; set; }
        public List<string> worksServices { get; set; }
        public WorksAtContact worksAt { get; set; } = new WorksAtContact();
    }
}
