/*
 * Defines channel kinds, stored as long values. The regular kinds run from 0 to 10, while
 * ForwardChannel and ChannelTypeEnd sit apart at 100 and 101.
 */
namespace VoipLiteApp.Models.ChatRoom
{
    public enum ChannelType : long
    {
        UnknowChannelType = 0,
        OneVsOne = 1,
        OneVsMultiple = 2,
        DeptChannel = 3,
        GroupDlChannel = 4,
        ServiceNotiChannel = 5,
        ExternalChannel1 = 6,
        ExternalChannelN = 7,
        MePrivatChannel = 8,
        GroupExternalChannel = 9,
        LineGroupChannel = 10,
        ForwardChannel = 100,
        ChannelTypeEnd = 101,
    }
}
