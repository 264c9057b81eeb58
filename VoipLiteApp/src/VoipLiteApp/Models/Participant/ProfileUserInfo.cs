/*
 * Holds the profile of one call participant as an observable model and turns it into display
 * strings. Data comes either from a JSON element through Parse or from a CProfile through
 * ParseFromProfile. The name and description getters read the parsed fields and pick per-language
 * variants from the i18n dictionaries. When their own fields are empty they fall back to the
 * profile manager, and that fallback can run ParseFromProfile, which overwrites fields as a side
 * effect. Whether a member is external (WorksAt, Line or guest) is judged against the tenant held
 * by the shared VoipInfo, and this decides whether a nickname is shown. Parse and PhotoPath
 * changes write a JSON snapshot to per-user storage.
 */
#nullable disable
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using DBAPI;
using System.Text.Json;
using VoipLiteApp.Services;
using VoipLiteUtilities;
using VoipLiteUtilities.Models;

namespace VoipLiteApp.Models.Participant;

public class ProfileUserInfo : ObservableObject
{
    private long _domainId;
    private long _tenantId;
    private string _profileUrl;
    private string _onlyName;
    private bool _isVip;
    private bool _isRetired;
    private bool _isForbidden;
    private string _i18nName;
    private string _nickName;
    private string _position;
    private string _groupName;
    private string _groupPosition;
    private string _domainName;
    private bool _isGuest;
    private bool _isBot;
    private bool _isHost;
    private long _propertyFlag = 0;

    /// <summary>
    /// Resolved from the default service container when each instance is created, so the container
    /// must be set up before any instance is built. The tenant id, the guest-login flag and the
    /// host-number check used below all come from it.
    /// </summary>
    private readonly VoipInfo _voipInfo =
        Ioc.Default.GetService<VoipInfo>();

    /// <summary>
    /// Also resolved at construction. Used to fetch a CProfile by UserNo whenever a name, position
    /// or organization field is empty.
    /// </summary>
    private readonly ProfileManagerImpl _profileManagerImpl =
        Ioc.Default.GetService<ProfileManagerImpl>();

    //preferred for new code
    public long DomainId
    {
        get => _domainId;
        set => SetProperty(ref _domainId, value);
    }

    //preferred for new code
    public long TenantId
    {
        get => _tenantId;
        set => SetProperty(ref _tenantId, value);
    }

    public string ProfileUrl
    {
        get => _profileUrl;
        set => SetProperty(ref _profileUrl, value);
    }

    public string OnlyName
    {
        get => _onlyName;
        set => SetProperty(ref _onlyName, value);
    }

    //正式会員かどうか
    public bool IsVip
    {
        get => _isVip;
        set => SetProperty(ref _isVip, value);
    }

    //退職かどうか
    public bool IsRetired
    {
        get => _isRetired;
        set => SetProperty(ref _isRetired, value);
    }

    public bool IsForbidden
    {
        get => _isForbidden;
        set => SetProperty(ref _isForbidden, value);
    }

    public string I18nName
    {
        get => _i18nName;
        set => SetProperty(ref _i18nName, value);
    }

    public string NickName
    {
        get => _nickName;
        set => SetProperty(ref _nickName, value);
    }

    public string Position
    {
        get => _position;
        set => SetProperty(ref _position, value);
    }

    public string GroupName
    {
        get => _groupName;
        set => SetProperty(ref _groupName, value);
    }

    public string GroupPosition
    {
        get => _groupPosition;
        set => SetProperty(ref _groupPosition, value);
    }

    public string DomainName
    {
        get => _domainName;
        set => SetProperty(ref _domainName, value);
    }
    
    public bool IsGuest
    {
        get => _isGuest;
        set => SetProperty(ref _isGuest, value);
    }

    public bool IsBot
    {
        get => _isBot;
        set => SetProperty(ref _isBot, value);
    }

    public bool IsHost
    {
        get => _isHost;
        set => SetProperty(ref _isHost, value);
    }

    /// <summary>
    /// Raw flags from JSON. Only bits 0x02 and 0x04 are decoded, inside Parse.
    /// </summary>
    public long PropertyFlag
    {
        get => _propertyFlag;
        set => SetProperty(ref _propertyFlag, value);
    }

    /// <summary>
    /// Maps from language code to text. Each GetI18n getter picks the entry for the current app
    /// language and falls back to the plain field.
    /// </summary>
    public Dictionary<string, string> I18nPostions
    {
        get => _i18nPostions;
        set => SetProperty(ref _i18nPostions, value);
    }

    public Dictionary<string, string> I18nGroupNames
    {
        get => _i18nGroupNames;
        set => SetProperty(ref _i18nGroupNames, value);
    }

    public Dictionary<string, string> I18nGroupPositions
    {
        get => _i18nGroupPositions;
        set => SetProperty(ref _i18nGroupPositions, value);
    }

    public Dictionary<string, string> I18nDomainNames
    {
        get => _i18nDomainNames;
        set => SetProperty(ref _i18nDomainNames, value);
    }

    public Dictionary<string, string> I18nNames
    {
        get => _i18nNames;
        set => SetProperty(ref _i18nNames, value);
    }

    /// <summary>
    /// Filled from the mappingContactNos array in Parse and from the private contact number in
    /// ParseFromProfile. Entries are appended, not replaced.
    /// </summary>
    public List<long> MappingContactNos
    {
        get => _mappingContactNos;
        set => SetProperty(ref _mappingContactNos, value);
    }

    public EChannelServiceType ServiceType
    {
        get => _serviceType;
        set => SetProperty(ref _serviceType, value);
    }

    public ERelationStatus RelationStatus
    {
        get => _relationStatus;
        set => SetProperty(ref _relationStatus, value);
    }

    //preferred for voip scope only
    public string Name { get; set; }
    //inner userNO
    public string OriginalUserNo { get; set; }
    //unique member no
    public long UserNo { get; set; }

    //profile picture url
    public string PhotoUrl { get; set; }

    //profile picture hash
    public string PhotoHash { get; set; }

    private string _photoPath;
    private Dictionary<string, string> _i18nPostions = new Dictionary<string, string>();
    private Dictionary<string, string> _i18nGroupNames = new Dictionary<string, string>();
    private Dictionary<string, string> _i18nGroupPositions = new Dictionary<string, string>();
    private Dictionary<string, string> _i18nDomainNames = new Dictionary<string, string>();
    private Dictionary<string, string> _i18nNames = new Dictionary<string, string>();
    private List<long> _mappingContactNos = new List<long>();

    private EChannelServiceType _serviceType;
    private ERelationStatus _relationStatus;
    
    public string PhotoPath
    {
        get => _photoPath;

        set
        {
            // Only a real change is stored, so setting the same path again writes nothing. Each
            // change rewrites the whole cached snapshot through CacheToLocalData.
            if (value != _photoPath)
            {
                SetProperty(ref _photoPath, value);
                CacheToLocalData();
            }
        }
    }
    
    public string FullPosition { get; set; }
    public string FullOrganize { get; set; }
    /// <summary>
    /// Computed on every read, so each access, including the JSON serialization in
    /// CacheToLocalData, may query the profile manager.
    /// </summary>
    public string Description => GetDescription4Voip();
    
    public bool IsJoin { get; set; }
    public long UpdateTime { get; set; }
    

    /// <summary>
    /// Copies a CProfile into this object. Returns false and changes nothing when the profile is
    /// null or its GetName(true) is empty. Most values are written straight to backing fields, so
    /// no change notification is raised for them. IsGuest, RelationStatus and ServiceType go
    /// through their setters and do notify.
    /// </summary>
    public bool ParseFromProfile(CProfile profile)
    {
        if (profile == null || string.IsNullOrEmpty(profile.GetName(true)))
        {
            return false;
        }

        Name = profile.GetName(true);
        UserNo = profile.GetContactNo(false);
        
        _onlyName = profile.GetName(false);
        _i18nName = profile.I18nName;
        _position = profile.JobPosition;
        _groupPosition = profile.GetJobTitle();
        _groupName = profile.Department;
        _domainName = profile.Organization;
        _domainId = profile.DomainId;
        _tenantId = profile.TenantId;
        _isVip = profile.IsVip;
        _isRetired = profile.IsRetired;
        _nickName = profile.NickName;

        // An existing PhotoHash is kept when the profile has none. Otherwise it becomes UserNo
        // plus the profile hash, for example 42 and abc give 42_abc, so UserNo must be set first.
        if (!string.IsNullOrEmpty(profile.PhotoHash))
        {
            PhotoHash = UserNo + "_" + profile.PhotoHash;
        }

        PhotoUrl = profile.PhotoUrl;
        
        WorksAtUserInfo worksAtUserInfo = profile.GetWorksAtUserInfo();
        if (worksAtUserInfo != null)
        {
            IsGuest = worksAtUserInfo.IsGuest;
            RelationStatus = worksAtUserInfo.RelationStatus;
            ServiceType = worksAtUserInfo.ChannelServiceType;

            // Zero or negative private numbers are skipped.
            if (worksAtUserInfo.PrivateContactNo > 0)
            {
                MappingContactNos.Add(worksAtUserInfo.PrivateContactNo);
            }
        }

        return true;
    }
    
    /// <summary>
    /// Reads a participant JSON object key by key, passing each read the current value along with
    /// the key. Like ParseFromProfile, it writes most backing fields directly, without
    /// notification. With isStore2DB true, the default, the result is cached through
    /// CacheToLocalData at the end.
    /// </summary>
    public void Parse(JsonElement value,bool isStore2DB=true)
    {
        IsGuest = value.GetValue(_isGuest, "guest");
        var type = 0L;
        type = value.GetValue(type, "type");
        // Only type 1 marks a bot. Any other value, including 0, clears IsBot.
        IsBot = type==1;
        UserNo = value.GetValue(UserNo, "userNo");
        _domainId = value.GetValue(_domainId, "domainId");
        _tenantId = value.GetValue(_tenantId, "tenantId");
        Name = value.GetValue(Name, "name");
        _position = value.GetValue(_position, "position");
        _groupName = value.GetValue(_groupName, "groupName");
        _domainName = value.GetValue(_domainName, "domainName");
        _groupPosition = value.GetValue(_groupPosition, "groupPosition");
        // The callback decodes propertyFlag bits: 0x02 sets retired and 0x04 sets forbidden. For
        // example 6 sets both, while 2 sets only retired. When the read does not succeed, the two
        // flags keep their earlier values.
        _propertyFlag = value.GetValue(_propertyFlag, "propertyFlag", (isSuccess, k) =>
        {
            if (isSuccess)
            {
                _isRetired = (k & 0x02) == 0x02;
                _isForbidden = (k & 0x04) == 0x04;
            }
        });
        
        IsJoin = value.GetValue(IsJoin, "join");
        UpdateTime = value.GetValue(UpdateTime, "updateTime");
        _profileUrl = value.GetValue(_profileUrl, "profileUrl");
        
        // UserNo is read above, so the prefixed hash uses the new number. An empty photoHash
        // leaves PhotoHash unchanged.
        var photoHash = value.GetValue("", "photoHash", (isSuccess, l) =>
        {
            if (isSuccess && !string.IsNullOrEmpty(l))
            {
                PhotoHash = UserNo + "_" + l;
            }
        });
        
        value.ParserI18Dictionary("i18nNames",ref _i18nNames);
        _i18nName = value.GetValue(_i18nName, "i18nName");
        // Ensures a default entry exists. When i18nNames has no default key, it takes i18nName, or
        // else Name; for example, an empty i18nName and Name N give default N. A default that came
        // in the JSON is never overwritten.
        if (!_i18nNames.TryGetValue("default",out string _))
        {
            if (!string.IsNullOrEmpty(_i18nName))
            {
                _i18nNames["default"] = _i18nName;
            }
            else if(!string.IsNullOrEmpty(Name))
            {
                _i18nNames["default"] = Name;
            }
        }
        value.ParserI18Dictionary("i18nPositions",ref _i18nPostions);
        value.ParserI18Dictionary("i18nGroupNames",ref _i18nGroupNames);
        value.ParserI18Dictionary("i18nGroupPositions",ref _i18nGroupPositions);
        value.ParserI18Dictionary("i18nDomainNames",ref _i18nDomainNames);
        string serviceType = "";
        serviceType = value.GetValue(serviceType, "serviceType");
        // serviceType and relationStatus arrive as strings, starting from an empty string, and
        // ProfileUtil maps them to enums.
        _serviceType = ProfileUtil.ParseChannelServiceType(serviceType);

        string relationStatus = "";
        relationStatus = value.GetValue(relationStatus, "relationStatus");
        RelationStatus = ProfileUtil.ParseRelationStatus(relationStatus);
        _nickName = value.GetValue(_nickName, "nickName");
        
        // Runs after UserNo and the other fields are set. Besides collecting numbers, it can mark
        // this member as host.
        CheckMappingContactNos(value);

        if (isStore2DB)
        {
            CacheToLocalData();
        }
    }
    
    /// <summary>
    /// Appends every element of the mappingContactNos array that parses as a long.
    /// JsonElement.ToString gives the raw text for numbers and the content for strings, so both 7
    /// and "7" are accepted. A missing or non-array property changes nothing. _isHost is only ever
    /// set to true here, when any number is a host number according to VoipInfo.
    /// </summary>
    private void CheckMappingContactNos(JsonElement value)
    {
        if (value.TryGetProperty("mappingContactNos", out JsonElement jValue)
            && jValue.ValueKind == JsonValueKind.Array)
        {
            var jEnum = jValue.EnumerateArray();
            foreach (var jItem in jEnum)
            {
                if (long.TryParse(jItem.ToString(),out long theValue))
                {
                    if (_voipInfo.IsHostNo(theValue))
                    {
                        _isHost = true;
                    }
                    
                    _mappingContactNos.Add(theValue);
                }
            }
        }
    }

    /// <summary>
    /// Acts only when name is empty. It loads the CProfile for UserNo and, if ParseFromProfile
    /// accepts it, replaces name with Name, or with the only-name field when onlyName is true.
    /// Because ParseFromProfile overwrites this object's fields, a display call with an empty name
    /// also refreshes position, group and other data.
    /// </summary>
    private void GetNameByProfile(ref string name,bool onlyName=false)
    {
        //当前名字为空时从profile获取
        if (string.IsNullOrEmpty(name))
        {
            CProfile profile = _profileManagerImpl.GetProfileById(UserNo);

            if (profile != null)
            {
                if (ParseFromProfile(profile))
                {
                    if (onlyName)
                    {
                        name = _onlyName;
                    }
                    else
                    {
                        name = Name;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills nickname only for external members and only when includeWorksAtNickname is true. With
    /// an empty name the bare nickname is used. Otherwise it is wrapped in parentheses, so name N
    /// and nickname K give (K). It is skipped when it is empty or equal to the name. Callers append
    /// the result to the name.
    /// </summary>
    private void GetNickname(ref string nickname,string name,bool includeWorksAtNickname=true)
    {
        if (IsExtern() && includeWorksAtNickname)
        {
            if (string.IsNullOrEmpty(name))
            {
                nickname = _nickName;
            }
            else
            {
                if (!string.IsNullOrEmpty(_nickName)
                    && name != _nickName)
                {
                    nickname = "(" + _nickName + ")";
                }
            }
        }
    }
    
    // for windows ok
    public string GetName(bool disableDecorate=false, bool includeWorksAtNickname=true,bool? is1v1Unknown=null)
    {
        // Steps: take Name, fill it from the profile if it is empty, build the nickname suffix,
        // then apply the withdrawn-user decoration and the empty-name fallback.
        string resultName = Name;
        GetNameByProfile(ref resultName);
        
        string nickname = "";
        GetNickname(ref nickname,resultName,includeWorksAtNickname);

        //退社メンバーは「脱退済みユーザー」にする
        if (!disableDecorate)
        {
            // A retired or forbidden member is shown with the withdrawn-user label,
            // replacing the real name.
            if (_isRetired || _isForbidden)
            {
                is1v1Unknown = true;
                resultName = ResourceManager.GetValueByUid("profile_linewm_withdraw_name");
            }
        }

        // The nickname suffix is appended even after the withdrawn label has replaced the name.
        if (!string.IsNullOrEmpty(nickname))
        {
            resultName += nickname;
        }

        // Final fallback: an empty result, for example no Name and no stored profile, shows the
        // withdrawn-user label.
        if (string.IsNullOrEmpty(resultName))
        {
            resultName = ResourceManager.GetValueByUid("profile_linewm_withdraw_name");
        }

        return resultName;
    }

    // for macos ok
    public string GetMentionName()
    {
        // For external members the nickname takes priority over Name. No profile lookup is made,
        // so an empty Name stays empty.
        if (IsExtern())
        {
            if (string.IsNullOrEmpty(_nickName))
            {
                return Name;
            }
            else
            {
                return _nickName;
            }
        }
        return Name;
    }

    // for windows ok
    public string GetAllNamesW(string delimiter = " ", bool includeI18nName = true)
    {
        delimiter = string.IsNullOrEmpty(delimiter) ? " " : delimiter;
        string name = GetName(true);

        if (!string.IsNullOrEmpty(name) && includeI18nName)
        {
            if (!string.IsNullOrEmpty(_i18nName))
            {
                name = name + delimiter + _i18nName;
            }
        }
        
        return name;
    }

    // for windows
    public string GetAllNamesW4Voip(bool includeI18nName = true)
    {
        // Starts from the only-name field rather than Name, then falls back to the profile and
        // then to Name. It adds the nickname in parentheses for external members and appends
        // i18nName after a space. Unlike GetName, it never applies the retired or forbidden label.
        string name = _onlyName;
        GetNameByProfile(ref name,true);

        //当前名字为空时withdraw
        if (string.IsNullOrEmpty(name))
        {
            name = Name;
        }

        if (IsWorksAt() || _isGuest || IsExtern())
        {
            if (string.IsNullOrEmpty(name))
            {
                name = _nickName;
            }
            else
            {
                if (!string.IsNullOrEmpty(_nickName)
                    && name != _nickName)
                {
                    name = name + "(" + _nickName + ")";
                }
            }
        }

        if (string.IsNullOrEmpty(name))
        {
            name = ResourceManager.GetValueByUid("profile_linewm_withdraw_name");
        }

        string retStr = "";

        if (!string.IsNullOrEmpty(name))
        {
            retStr += name;
            if (!string.IsNullOrEmpty(_i18nName) && includeI18nName)
            {
                retStr = retStr + " " + _i18nName;
            }
        }

        return retStr;
    }
    
    // for windows
    public string GetDescriptionW()
    {
        // Guests get a fixed guest-company label. For everyone else, the title and position, then
        // the group and organization, are joined with slashes.
        if (_isGuest)
        {
            return ResourceManager.GetValueByUid("meeting_link_guest_company");
        }

        string description = "";
        GetDescriptionW_TitlePosition(ref description);
        GetDescriptionW_OrgGroup(ref description);
        return description;
    }
    
    private void GetDescriptionW_TitlePosition(ref string description)
    {
        string titlePosition = GetI18nGroupPosition();
        string position = GetI18nPosition();
        // The two branches differ when only the title is present: under NCS nothing is written,
        // while elsewhere the title appears alone. So title T with no position gives empty versus
        // T. With both present, each branch gives T/P.
        if (LiteAppEnv.IsEnvNcs())
        {
            if (!string.IsNullOrEmpty(position))
            {
                if (!string.IsNullOrEmpty(titlePosition))
                {
                    description = description + titlePosition + "/";
                }

                description = description + position;
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(titlePosition))
            {
                description = description + titlePosition;
            }

            if (!string.IsNullOrEmpty(position))
            {
                if (!string.IsNullOrEmpty(description))
                {
                    description = description + "/";
                }

                description = description + position;
            }
        }
    }

    private void GetDescriptionW_OrgGroup(ref string description)
    {
        string orgName = GetI18nDomainName();
        string groupName = GetI18nGroupName();
        // isShow records whether title or position text is already present, so that a separator
        // goes before the group name.
        bool isShow = false;

        if (!string.IsNullOrEmpty(description))
        {
            isShow = true;
        }

        if (!string.IsNullOrEmpty(groupName))
        {
            if (isShow)
            {
                description = description + "/" + groupName;
            }
            else
            {
                description = description + groupName;
            }
        }

        // The organization is added only when a ProfileCard service is registered and its DomainId
        // differs from this member's domain. Members of the viewer's own domain therefore show no
        // organization.
        var profileCard = Ioc.Default.GetService<ProfileCard>();
        if (profileCard != null
            && _domainId != profileCard.DomainId
            && !string.IsNullOrEmpty(orgName))
        {
            if (!string.IsNullOrEmpty(description))
            {
                description = description + "/";
            }

            description = description + orgName;
        }
    }
    
    /// <summary>
    /// Joins the position part and the organization part with a slash, or uses whichever is
    /// non-empty alone. For example, P and G give P/G, while an empty position and G give G.
    /// </summary>
    public string GetDescription4Voip()
    {
        if (_isGuest)
        {
            return ResourceManager.GetValueByUid("meeting_link_guest_company");
        }

        string fullPos = GetFullPosition4Voip();
        string fullOrg = GetFullOrganize4Voip();

        string des;
        if (string.IsNullOrEmpty(fullPos))
        {
            des = fullOrg;
        }
        else
        {
            if (string.IsNullOrEmpty(fullOrg))
            {
                des = fullPos;
            }
            else
            {
                des = fullPos + "/" + fullOrg;
            }
        }
        return des;
    }

    /// <summary>
    /// Builds title/position from the i18n getters. Only when both are empty does it ask the stored
    /// profile.
    /// </summary>
    public string GetFullPosition4Voip()
    {
        string titlePosition = GetI18nGroupPosition();
        string realPosition = GetI18nPosition();

        string fullPos;
        if (string.IsNullOrEmpty(titlePosition))
        {
            fullPos = realPosition;
        }
        else
        {
            if (string.IsNullOrEmpty(realPosition))
            {
                fullPos = titlePosition;
            }
            else
            {
                fullPos = titlePosition + "/" + realPosition;
            }
        }
        
        if (string.IsNullOrEmpty(fullPos))
        {
            fullPos = GetProfileTitlePosition4Voip();
        }

        return fullPos;
    }
    
    public string GetFullOrganize4Voip()
    {
        string orgName = "";
        
        // The organization name is used only for guest logins or when this member's tenant differs
        // from the VoipInfo tenant. If that tenant id does not parse as a long, only the
        // guest-login test can enable it.
        if (_voipInfo.IsGuestLogin 
            || (long.TryParse(_voipInfo.TenantId, out long result) && _tenantId != result))
        {
            orgName = GetI18nDomainName();
        }

        string groupName = GetI18nGroupName();
        string fullOrg;
        if (string.IsNullOrEmpty(orgName))
        {
            fullOrg = groupName;
        }
        else
        {
            if (string.IsNullOrEmpty(groupName))
            {
                fullOrg = orgName;
            }
            else
            {
                // Here the group comes first and the organization second, as in G/O.
                fullOrg = groupName + "/" + orgName;
            }
        }

        if (string.IsNullOrEmpty(fullOrg))
        {
            fullOrg = GetProfileOrgGroup4Voip();
        }

        return fullOrg;
    }

    /// <summary>
    /// Reads the job title position from the stored profile. If that is empty and OriginalUserNo
    /// contains sip, a SIP member label is returned instead; the substring test is case-sensitive.
    /// </summary>
    private string GetProfileTitlePosition4Voip()
    {
        string fullPos = "";
        CProfile profile = _profileManagerImpl.GetProfileById(UserNo);
        if (profile != null)
        {
            fullPos = profile.GetJobTitlePosition();
        }

        if (string.IsNullOrEmpty(fullPos)
            &&!string.IsNullOrEmpty(OriginalUserNo)
            &&OriginalUserNo.Contains("sip"))
        {
            fullPos = ResourceManager.GetValueByUid("v2_voip_sip_member_info");
        }
        return fullPos;
    }

    /// <summary>
    /// Builds organization/department from the stored profile. The organization is left out for
    /// host numbers and for members in the VoipInfo tenant, with tenants compared as strings. No
    /// profile gives an empty string.
    /// </summary>
    private string GetProfileOrgGroup4Voip()
    {
        string fullOrgName = "";
        CProfile profile = _profileManagerImpl.GetProfileById(UserNo);
        bool isNoteBot = _voipInfo.IsHostNo(UserNo);

        bool isHostTenant = isNoteBot || _tenantId.ToString() == _voipInfo.TenantId;
        if (profile != null)
        {
            if (!isHostTenant)
            {
                fullOrgName = profile.Organization;
            }

            if (!string.IsNullOrEmpty(fullOrgName)
                && !string.IsNullOrEmpty(profile.Department))
            {
                fullOrgName += "/";
            }

            fullOrgName += profile.Department;
        }

        return fullOrgName;
    }
    
    /// <summary>
    /// Converts the app language to a web language code and looks it up. A missing entry falls back
    /// to the plain field, which may be null.
    /// </summary>
    public string GetI18nGroupName()
    {
        string currentLanguage = Utilities.ConvertToWebLanguage(AppLanguage.CurrentLanguage);
        var name = _groupName;
        if(_i18nGroupNames.TryGetValue(currentLanguage, out string i18nName))
        {
            name = i18nName;
        }

        return name;
    }
    
    /// <summary>
    /// Same lookup pattern, for the organization name.
    /// </summary>
    public string GetI18nDomainName()
    {
        string currentLanguage = Utilities.ConvertToWebLanguage(AppLanguage.CurrentLanguage);
        var name = _domainName;
        if(_i18nDomainNames.TryGetValue(currentLanguage, out string i18nName))
        {
            name = i18nName;
        }

        return name;
    }

    /// <summary>
    /// Same lookup pattern, for the position.
    /// </summary>
    public string GetI18nPosition()
    {
        string currentLanguage = Utilities.ConvertToWebLanguage(AppLanguage.CurrentLanguage);
        var name = _position;
        if(_i18nPostions.TryGetValue(currentLanguage, out string i18nName))
        {
            name = i18nName;
        }

        return name;
    }
    
    /// <summary>
    /// Same lookup pattern, for the group position used as the title.
    /// </summary>
    public string GetI18nGroupPosition()
    {
        string currentLanguage = Utilities.ConvertToWebLanguage(AppLanguage.CurrentLanguage);
        var name = _groupPosition;
        if(_i18nGroupPositions.TryGetValue(currentLanguage, out string i18nName))
        {
            name = i18nName;
        }

        return name;
    }
    
    /// <summary>
    /// True only for WorksAt service members whose tenant, as a string, differs from the VoipInfo
    /// tenant. A WorksAt member of the own tenant counts as internal.
    /// </summary>
    public bool IsWorksAt()
    {
        if (_serviceType == EChannelServiceType.WorksAt
            && _tenantId.ToString() != _voipInfo.TenantId)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same tenant rule as IsWorksAt, applied to the Line service type.
    /// </summary>
    public bool IsLine()
    {
        if (_serviceType == EChannelServiceType.Line
            && _tenantId.ToString() != _voipInfo.TenantId)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Any one of the three conditions makes a member external. This decides nickname display in
    /// the name getters.
    /// </summary>
    public bool IsExtern()
    {
        return IsWorksAt() 
               || IsLine() 
               || _isGuest;
    }

    /// <summary>
    /// Bots are never treated as the current user, even when their number is a host number.
    /// Otherwise, relation status Me or a host number from ProfileUtil qualifies.
    /// </summary>
    public bool IsMyself()
    {
        if (IsBot)
        {
            return false;
        }
        if(RelationStatus == ERelationStatus.Me || ProfileUtil.IsHostNo(UserNo))
        {
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Serializes the object's public properties with System.Text.Json and stores the text under
    /// the VOIP_ProfileInfo key for UserNo. Serialization reads every getter, including
    /// Description, so it can trigger profile lookups.
    /// </summary>
    public void CacheToLocalData()
    {
        string json = JsonSerializer.Serialize(this, new JsonSerializerOptions
        {
            IncludeFields = true
        });

        StoreHelperAdapter.SetUserMeta(UserNo, "VOIP_ProfileInfo", json);
    }
}
