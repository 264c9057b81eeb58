/*
 * Holds a participant's profile and builds the strings shown for it. ParseFromListByID turns the
 * result's service names into a bit set and copies the identity, contact and organization fields.
 * It also creates a WorksAtUserInfo from the result's worksAt data. GetName, GetDescription and
 * GetEmail all depend on IsExtern, which reads the profile type and that WorksAtUserInfo, so they
 * give complete answers only after parsing. Host-domain checks go through a VoipInfo taken from
 * the default Ioc container when the object is constructed.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using System.Collections.Generic;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;

namespace VoipLiteApp.Models.Participant
{
    public class CProfile
    {
        /// <summary>
        /// Resolved once per instance from Ioc.Default when the object is built. GetDescription
        /// calls IsHostDomain on it without a null check, so VoipInfo must be registered before any
        /// profile is created.
        /// </summary>
        private readonly VoipInfo _voipInfo = Ioc.Default.GetService<VoipInfo>();

        protected string name;
        protected List<string> emails = new();
        protected string jobTitle;
        protected long contactNo;
        protected string assignmentTask;

        /// <summary>
        /// Chooses the branch taken in IsSupportEmail and GetExtern. Only PrivateProfile and
        /// MailListProfile can make a profile count as external.
        /// </summary>
        protected ProfileType profileType;

        protected long MemberCount;

        protected WorksAtUserInfo worksAtInfo;
        /// <summary>
        /// Bit set of WorksServices flags, built with OR in ParseFromListByID and tested by
        /// IsSupportSevice. It is not reset before parsing, so repeated calls add to the bits
        /// already set.
        /// </summary>
        private int _worksService;
        public void ParseFromListByID(RequestListByIdResult value)
        {
            if (value.worksServices != null)
            {
                foreach (var service in value.worksServices)
                {
                    // Matching ignores case, and unknown names are skipped. For example, ["Mail",
                    // "DRIVE"] sets Mail_Service | Drive_Service.
                    var temp = service.ToLower();
                    if(temp == "home")
                    {
                        _worksService |= (int)WorksServices.Home_Service;
                    }
                    else if (temp == "form")
                    {
                        _worksService |= (int)WorksServices.Form_Service;
                    }
                    else if (temp == "message")
                    {
                        _worksService |= (int)WorksServices.Message_Service;
                    }
                    else if (temp == "contact")
                    {
                        _worksService |= (int)WorksServices.Contact_Service;
                    }
                    else if (temp == "mail")
                    {
                        _worksService |= (int)WorksServices.Mail_Service;
                    }
                    else if (temp == "calendar")
                    {
                        _worksService |= (int)WorksServices.Calendar_Service;
                    }
                    else if (temp == "drive")
                    {
                        _worksService |= (int)WorksServices.Drive_Service;
                    }
                }
            }

            TenantId = value.tenantId;
            DomainId = value.domainId;
            contactNo = value.userId;
            name = value.name;
            I18nName = value.i18nName;
            NickName = value.nickName;
            PhotoHash = value.photoHash;
            PhotoUrl = value.photoUrl;
            // The list is cleared and then refilled with only the work address, so after parsing
            // it holds zero or one entry.
            if (emails != null)
            {
                emails.Clear();
            }
            if (value.email != null)
            {
                emails?.Add(value.email);
            }
            PrivateEmail = value.privateEmail;
            Organization = value.organizationName;
            JobPosition = value.levelName;
            jobTitle = value.positionName;
            IsVip = value.important;
            Department = value.orgUnitName;

            // A new WorksAtUserInfo is made on each parse and seeded with the name before being
            // filled from value.worksAt. GetExtern and GetContactNo read this object.
            worksAtInfo = new WorksAtUserInfo() { Name = name };
            worksAtInfo.ParseFromWorksAtContact(value.worksAt);
        }

        public string Department { get; set; }
        public string JobPosition { get; set; }
        public long ChannelNo { get; set; }
        public long TenantId { get; set; }
        public long DomainId { get; set; }
        public string PhotoUrl { get; set; }
        public string PhotoHash { get; set; }
        public string Mobile { get; set; }
        public string Telephone { get; set; }
        public string PrivateEmail { get; set; }
        public bool IsMember { get; set; }
        public bool IsAccessible { get; set; }
        public string GroupNo { get; set; }
        public string Organization { get; set; }
        public string NickName { get; set; }
        public string I18nName { get; set; }
        public bool IsVip { get; set; }
        public bool IsRetired { get; set; }
        public string GetJobTitle()
        {
            // IsLeader accepts any non-empty string, so this returns the job title or an empty
            // string.
            string title = jobTitle;
            if (!IsLeader(jobTitle))
            {
                title = string.Empty;
            }

            return title;
        }
        public string GetJobTitlePosition()
        {
            // Joins the title and JobPosition with "/". For example, "Manager" and "L3" give
            // "Manager/L3", and either value alone is returned with no separator.
            var jobTitlePosition = GetJobTitle();

            if (!string.IsNullOrEmpty(JobPosition))
            {
                if (!string.IsNullOrEmpty(jobTitlePosition))
                {
                    jobTitlePosition += @"/";
                }

                jobTitlePosition += JobPosition;
            }
            return jobTitlePosition;
        }
        public string GetDescription()
        {
            var tempResult = string.Empty;
            var isSet = false;

            // Builds "title/position/department". Organization is added when the profile is in
            // another domain and has an organization name, or when it is external. For example,
            // "Manager/L3" with Department "Sales" in a foreign domain with Organization "Org"
            // gives "Manager/L3/Sales/Org".
            if (!string.IsNullOrEmpty(GetJobTitlePosition()))
            {
                tempResult += GetJobTitlePosition();
                isSet = true;
            }

            if (!string.IsNullOrEmpty(Department))
            {
                if (isSet)
                {
                    tempResult += @"/" + Department;
                }
                else
                {
                    tempResult += Department;
                }
            }

            var isHostDomainMember = true;
            if (!_voipInfo.IsHostDomain(DomainId) && !string.IsNullOrEmpty(Organization))
            {
                isHostDomainMember = false;
            }

            if (!isHostDomainMember || IsExtern())
            {
                if (!string.IsNullOrEmpty(tempResult))
                {
                    tempResult += "/" + Organization;
                }
                else
                {
                    tempResult = Organization;
                }
            }
            return tempResult;
        }
        public WorksAtUserInfo GetWorksAtUserInfo()
        {
            return worksAtInfo;
        }
        public string GetWorksatOrganization()
        {
            return worksAtInfo != null ? worksAtInfo.Organization : string.Empty;
        }

        //外部botの表示名はnickNameを使用する
        public string GetName(bool includeExternalNick = true)
        {
            var displayName = name;
            var optionalString = "";


            // For external profiles, the nickname is added in parentheses when it differs from the
            // name, or used on its own when the name is empty. For example, name "Bot" and
            // NickName "Helper" give "Bot(Helper)". Passing false returns the plain name.
            var isExtern = IsExtern();

            if (isExtern && includeExternalNick)
            {
                if (string.IsNullOrEmpty(name))
                {
                    optionalString = NickName;
                }
                else
                {
                    if (name != NickName && !string.IsNullOrEmpty(NickName))
                    {
                        optionalString = $"({NickName})";
                    }
                }
            }
            if (!string.IsNullOrEmpty(optionalString))
            {
                displayName += optionalString;
            }

            // When both the name and the nickname are empty, the result is a localized string
            // looked up by resource uid.
            if (string.IsNullOrEmpty(displayName))
            {
                displayName = Services.ResourceManager.GetValueByUid("profile_linewm_withdraw_name");
            }
            return displayName;
        }
        public string GetEmail()
        {
            // Asks for work email only, so a private email alone never qualifies. When it passes,
            // the first entry of emails is returned, or "" if the list is empty.
            if (!IsSupportEmail(true))
                return "";

            var email = "";
            if (emails.Count > 0)
                email = emails[0];
            return email;
        }

        /// <summary>
        /// Public bots never support email. Personal profiles need the Mail service bit plus a work
        /// email, or, when onlyWorkEmail is false, a non-empty PrivateEmail. Every other profile
        /// type qualifies with any work or private email.
        /// </summary>
        private bool IsSupportEmail(bool onlyWorkEmail)
        {
            if (ProfileType.PublicBotProfile == profileType)
            {
                return false;
            }

            //internal user
            if (ProfileType.PersonnalProfile == profileType)
            {
                if (IsSupportSevice(WorksServices.Mail_Service) && emails.Count != 0)
                {
                    return true;
                }

                if (onlyWorkEmail)
                {
                    return false;
                }

                return !string.IsNullOrEmpty(PrivateEmail);
            }

            //extern
            return emails.Count != 0 || !string.IsNullOrEmpty(PrivateEmail);
        }

        public long GetContactNo(bool useWorksAt = false)
        {
            // Prefers WorksAtUserNo when useWorksAt is true and worksAtInfo exists. A value of
            // zero, or no WorksAt data, falls back to the userId stored at parse time.
            var contactNo = 0L;

            if (worksAtInfo != null & useWorksAt)
            {
                contactNo = worksAtInfo.WorksAtUserNo;
            }

            if (contactNo == 0)
            {
                contactNo = this.contactNo;
            }

            return contactNo;
        }

        public string GetExtraMatchedInfo(string matchKey)
        {
            // An empty key returns "" right away. Otherwise a case-insensitive substring search
            // runs over emails and then assignmentTask, and the matches are joined with "/". For
            // example, one matching email plus the task "Sales review" for key "sal" give
            // "email/Sales review".
            if (string.IsNullOrEmpty(matchKey))
            {
                return "";
            }

            bool includeChachter = false;
            string result = "";
            string lowecaseKey = matchKey.ToLower();

            foreach (var email in emails)
            {
                var lowerMail = email.ToLower();
                if (lowerMail.Contains(lowecaseKey))
                {
                    if (includeChachter)
                    {
                        result += "/";
                    }
                    result += email;
                    includeChachter = true;
                }
            }

            if (!string.IsNullOrEmpty(assignmentTask))
            {
                var lowerTask = assignmentTask.ToLower();
                if (lowerTask.Contains(lowecaseKey))
                {
                    if (includeChachter)
                    {
                        result += "/";
                    }
                    result += assignmentTask;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets all names.
        /// </summary>
        /// <param name="delimiter">The delimiter.</param>
        /// <returns>All names</returns>
        public string GetAllNames(string delimiter = " / ", bool includeI18nName = false)
        {
            var total = "";
            var mainName = GetName();
            // Uses GetName with the external nickname included. I18nName is appended only when
            // that main name is non-empty and includeI18nName is true.
            if (!string.IsNullOrEmpty(mainName))
            {
                total += mainName;

                if (includeI18nName && !string.IsNullOrEmpty(I18nName))
                {
                    total += delimiter + I18nName;
                }
            }
            return total;
        }

        private static bool IsLeader(string jobTitle)
        {
            // Returns true for any non-empty title.
            if (string.IsNullOrEmpty(jobTitle))
            {
                return false;
            }

            return jobTitle.Length > 0;
        }

        public bool IsExtern()
        {
            var type = GetExtern();
            // WorksAt and Line channels count as external, and every other channel type counts as
            // internal.
            return type == EChannelServiceType.WorksAt ||
                   type == EChannelServiceType.Line;
        }

        private bool IsSupportSevice(WorksServices service)
        {
            // True only when every bit of the given flag is set in _worksService.
            return (_worksService & (int)service) == ((int)service);
        }

        private EChannelServiceType GetExtern()
        {
            // Only private and mail-list profiles read the channel type from worksAtInfo. When
            // that info is missing, an error is logged and NoneType is returned, so the profile is
            // treated as internal.
            if (profileType == ProfileType.PrivateProfile ||
                profileType == ProfileType.MailListProfile)
            {
                if (worksAtInfo != null)
                {
                    return worksAtInfo.ChannelServiceType;
                }

                Logger.Write(LogLevel.ERROR, "GetExtern worksAtInfo is null!!");
                return EChannelServiceType.NoneType;
            }
            else
            {
                return EChannelServiceType.NoneType;
            }
        }

        /// <summary>
        /// No method in this class reads or writes this; callers set and read it directly.
        /// </summary>
        public Dictionary<string, AutoManualStatus> ProfileStatus { get; set; }
    }
}
