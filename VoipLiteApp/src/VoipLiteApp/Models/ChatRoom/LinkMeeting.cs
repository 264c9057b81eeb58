/*
 * Holds the identifying values of a linked meeting and derives a kick-out key and an external-user
 * flag from them. Setters store values that the matching getters return, and every numeric field
 * reads -1 until it is set. Those values are combined with login state from the shared VoipInfo,
 * which is resolved when the object is created.
 */
using VoipLiteUtilities.Models;
using VoipLiteUtilities.LogUtil;
using CommunityToolkit.Mvvm.DependencyInjection;
using NeLo2API;

namespace VoipLiteApp.Models.ChatRoom
{
    public class LinkMeeting
    {
        public enum LinkCategory
        {
            Internal = 0,
            External = 1,
            InternalChatRoom = 2,
            ExternalChatRoom = 3,
        }

        private string _resourceId;
        private string _url;     
        private readonly VoipInfo _voipInfo = Ioc.Default.GetService<VoipInfo>();
        private long _tenantid = -1;
        private long _category = -1;
        private long _domainId = -1;
        private long _instancecode = -1;
        private long _translatorMode = -1;

        /// <summary>
        /// Guest logins store nothing. Other logins save the flag as "1" or "0" under the key from
        /// GetKickOutKey.
        /// </summary>
        public void SetIsKickOut(bool isKickOut)
        {
            if (_voipInfo.IsGuestLogin) return;

            var key = GetKickOutKey();
            var value = isKickOut ? "1" : "0";

            VoipInfo.SetMeta(key, value);
        }

        /// <summary>
        /// Guests and sessions with an empty cookie get a key holding only the resource id, while
        /// others also get the writer number. For example, resource id abc with writer number 42
        /// gives VideoMeetingKickOutabc/42. An unset resource id is replaced by nothing.
        /// </summary>
        public string GetKickOutKey()
        {
            if (_voipInfo.IsGuestLogin || string.IsNullOrEmpty(_voipInfo.Cookie))
                return "VideoMeetingKickOut%1".Replace("%1", ResourceId());
            else
                return "VideoMeetingKickOut%1/%2".Replace("%1", ResourceId()).Replace("%2", VoipAppUtilities.AppUtilities.GetWriterNo());
        }

        public void SetResourceId(string resourceId)
        {
            _resourceId = resourceId;
        }

        public void SetTenantid(long tenantid)
        {
            _tenantid = tenantid;
        }

        public void SetCategory(long category)
        {
            _category = category;
        }

        public void SetDomainid(long domainId)
        {
            _domainId = domainId;
        }

        public void SetInstancecode(long instancecode)
        {
            _instancecode = instancecode;
        }

        public void SetUrl(string url)
        {
            _url = url;
        }

        public void SetTranslatorMode(long translatorMode)
        {
            _translatorMode = translatorMode;
        }

        public string ResourceId()
        {
            return _resourceId;
        }
        public long Tenantid()
        {
            return _tenantid;
        }

        public long Category()
        {
            return _category;
        }

        public long Domainid()
        {
            return _domainId;
        }
        public long Instancecode()
        {
            return _instancecode;
        }
        /// <summary>
        /// An unset URL formats as a pair of empty quotes.
        /// </summary>
        public string GetLoginParams()
        {
            return string.Format("-scheme \"{0}\"", _url);
        }

        public long GetTenantId()
        {
            return Tenantid();
        }

        public long GetTranslatorMode()
        {
            return _translatorMode;
        }

        /// <summary>
        /// long.TryParse sets the value to 0 when the local tenant id fails to parse, so the
        /// comparison then uses 0 rather than -1.
        /// </summary>
        public bool IsExternUser()
        {
            long tenantId = -1;
            if (!long.TryParse(_voipInfo.TenantId, out tenantId))
            {
                Logger.Write(LogLevel.INFO, "Invalid TenantId: " + _voipInfo.TenantId);
            }

            // The user counts as external only when the meeting is in the External category and
            // its tenant differs from the local tenant.
            return GetLinkCategory() == LinkCategory.External && tenantId != GetTenantId();
        }

        /// <summary>
        /// An unset category of -1 casts to a value with no named member.
        /// </summary>
        public LinkCategory GetLinkCategory()
        {
            return (LinkCategory)Category();
        }

        /// <summary>
        /// Only Internal (0) and External (1) count here; the two chat-room categories and the
        /// unset -1 do not.
        /// </summary>
        public bool IsLinkMeeting() { return _category == 0 || _category == 1; }
    }
}
