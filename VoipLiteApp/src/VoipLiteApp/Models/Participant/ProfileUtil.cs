/*
 * Static helpers that map text values to relation and channel-service enums and decide whether a
 * user number counts as a host number.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using VoipLiteUtilities.Models;

namespace VoipLiteApp.Models.Participant;

public static class ProfileUtil
{
    /// <summary>
    /// Case-insensitive; empty and unrecognized values give NoneStatus.
    /// </summary>
    public static ERelationStatus ParseRelationStatus(string status)
    {
        if (string.IsNullOrEmpty(status)) return ERelationStatus.NoneStatus;
        var statusLower = status.ToLower();

        return statusLower switch
        {
            "none" => ERelationStatus.NoneStatus,
            "block" => ERelationStatus.Block,
            "buddy" => ERelationStatus.Buddy,
            "me" => ERelationStatus.Me,
            _ => ERelationStatus.NoneStatus,
        };
    }

    /// <summary>
    /// "works" maps to NoneType, just like empty or unknown text.
    /// </summary>
    public static EChannelServiceType ParseChannelServiceType(string type)
    {
        if (string.IsNullOrEmpty(type)) return EChannelServiceType.NoneType;
        var typeLower = type.ToLower();

        return typeLower switch
        {
            "works" => EChannelServiceType.NoneType,
            "worksat" => EChannelServiceType.WorksAt,
            "line" => EChannelServiceType.Line,
            _ => EChannelServiceType.NoneType
        };
    }

    /// <summary>
    /// True when VoipInfo reports the number as a host number or it matches a WorksAt contact
    /// number on the registered ProfileCard; false when neither service is registered.
    /// </summary>
    public static bool IsHostNo(long userNo)
    {
        var info = Ioc.Default.GetService<VoipInfo>();
        if (info is not null && info.IsHostNo(userNo))
        {
            return true;
        }

        var cachedPC = Ioc.Default.GetService<ProfileCard>();
        if (cachedPC is not null)
        {
            foreach (var user in cachedPC.WorksAt.Users)
            {
                if (user.WorksAtContactNo == userNo) return true;
            }
        }

        return false;
    }
}
