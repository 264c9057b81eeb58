/*
 * Keeps the participant roster of the current call, along with the profile, sticker-reaction and
 * interpreter data attached to it. Participants are stored under a (userId, VoipType) key. Adding
 * one first stores and announces the entry, then fills its ProfileUserInfo either from the shared
 * userNo-keyed profile cache or, after QueryUserInfo fetches missing profiles through
 * ProfileManagerImpl, in a follow-up action run on the UI thread. Device, pin, reaction and
 * screen-share flags are written on the UI thread through the dispatcher queue, and the
 * screen-share flags follow the share module's callback events. Interpreters live in two
 * dictionaries, a working copy edited one entry at a time and an applied list replaced wholesale,
 * with JSON helpers to exchange the list.
 */
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text.Json;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.UI.Dispatching;
using PlanetKitAPI;
using VoipLiteApp.Services;
using VoipLiteApp.Models.Sticker;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using Voip.Services.VOIP;
using Voip.Services.VOIP.SShare;
using VoipAppUtilities;
using WmeetAdapter;

namespace VoipLiteApp.Models.Participant;
/// <summary>
/// 參與者的資料管理器
/// 已知使用此 manager 的頁面：
/// 1.礦工模式下的 LeftPanel 或是 SpokesMan 模式下的 SpeakerList (ui 上稱做 participants)
/// 2.group call conversation(VoipGroupCallDemo.xaml) 頁面下的 call group members list
/// 3.single call conversation(VoipSingleCallDemo.xaml) 頁面下的 call history list
/// </summary>
public class ParticipantDataMgr
{
    public delegate void NotifyProfileUsersUpdateEventHandler(List<ProfileUserInfo> profileList);
    /// <summary>
    /// For Reset, listKey is null; for Remove, sender carries the UserData that was removed, or
    /// null when the key was absent.
    /// </summary>
    public delegate void NotifyUserDictChangedEventHandler(List<Tuple<string, VoipType>> listKey, NotifyCollectionChangedAction action, object? sender);
    public delegate void NotifyInterpreterDictChanged();
    /// <summary>
    /// msg is the language tuple on Add, null on Remove, and the new user number (a long) on
    /// Replace, where userId is the old one.
    /// </summary>
    public delegate void NotifyInterpreterDictTempChanged(long userId, object? msg, NotifyCollectionChangedAction action);
    public event NotifyUserDictChangedEventHandler? UserDictChanged;
    public event NotifyProfileUsersUpdateEventHandler? ProfileUsersUpdate;
    public event NotifyInterpreterDictChanged? InterpreterDictChanged;
    public event NotifyInterpreterDictTempChanged? InterpreterDictTempChanged;

    /// <summary>
    /// Captured when the manager is built, so roster, profile and working-copy interpreter events
    /// are posted to that context rather than run on the thread that changed the data.
    /// </summary>
    private readonly SynchronizationContext? _context;

    // Tuple<userId, voipType>
    private readonly ConcurrentDictionary<Tuple<string, VoipType>, UserData> _userDataDict = new();
    // userNo
    private readonly ConcurrentDictionary<long, ProfileUserInfo> _profileUserDict = new();
    // key: userNo, value: (originLang, interpreterLang)
    private readonly ConcurrentDictionary<long, Tuple<string, string>> _interpreterDict = new();
    /// <summary>
    /// Working copy edited by AddInterpreter, RemoveInterpreter, ReplaceInterpreter and
    /// ChangeInterpreterLanguage; _interpreterDict only changes through UpdateInterpreterList or
    /// ClearAllParticipantData.
    /// </summary>
    private readonly ConcurrentDictionary<long, Tuple<string, string>> _interpreterDictTemp = new();

    private readonly VoipInfo _voipInfo = Ioc.Default.GetService<VoipInfo>()!;
    private readonly ProfileManagerImpl _profileManagerImpl = Ioc.Default.GetService<ProfileManagerImpl>()!;

    /// <summary>
    /// Plain Dictionary written only inside UpdateReactionData's UI-thread callback; holds the
    /// sticker shown for each participant key while its sticker reaction is on.
    /// </summary>
    private readonly Dictionary<Tuple<string, VoipType>, Sticker.Sticker> _currentStickerReactions = new();
    private readonly IDispatcherQueue _dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>()!;
    /// <summary>
    /// Number last marked as sharing by a share callback, kept so the next start or takeover can
    /// clear that flag before setting the new sharer.
    /// </summary>
    private string _preShareHostNo = "";
    public string? DataCachePath { get; set; }

    public ConcurrentDictionary<Tuple<string, VoipType>, UserData> UserDataDict => _userDataDict;
    public ConcurrentDictionary<long, Tuple<string, string>> InterpreterDict => _interpreterDict;
    public ConcurrentDictionary<long, Tuple<string, string>> InterpreterDictTemp => _interpreterDictTemp;

    public ParticipantDataMgr()
    {
        _context = AsyncOperationManager.SynchronizationContext;
        // Cache folder under the data root, created if absent and handed to ProfileManagerImpl so
        // both use the same location.
        DataCachePath = Path.Combine(_voipInfo.DataRootDir, "cache");
        if (!Directory.Exists(DataCachePath))
        {
            Directory.CreateDirectory(DataCachePath);
        }

        _profileManagerImpl.DataCachePath = DataCachePath;

        // Removing before adding keeps this instance's handler from being attached twice to the
        // share module's event.
        VoipService.Instance.GetSShareModule().WmeetCallBackEvent -= WmeetCallBack;
        VoipService.Instance.GetSShareModule().WmeetCallBackEvent += WmeetCallBack;
    }


    public int GetPartipantsSize()
    {
        return _userDataDict.Count;
    }
    /// <summary>
    /// The message text is used as a user number, and all flag changes run on the UI thread. On
    /// SHARE_START the previous sharer is cleared and the GetWriterNo() number is marked; on a
    /// screen request or takeover, both that number and the previous sharer are cleared before the
    /// message's number is marked.
    /// </summary>
    private void WmeetCallBack(WmeetCallBackCodeAdt errorCode, string message) {
        _dispatcherQueue.RunOnUIThread(() =>
        {
            var hostNo = message;
            var preHostNo = AppUtilities.GetWriterNo();
            switch (errorCode)
            {
                case WmeetCallBackCodeAdt.WMEET_CBC_SHARE_START:
                    UpdateUserDevice(_preShareHostNo, GetVoipType(), MultiDevice.SShare, false);
                    UpdateUserDevice(preHostNo, GetVoipType(), MultiDevice.SShare, true);
                    _preShareHostNo = preHostNo;
                    break;
                case WmeetCallBackCodeAdt.WMEET_CBC_SHARE_REQ_SCREEN:
                case WmeetCallBackCodeAdt.WMEET_CBC_SHARE_TAKEOVER:
                    UpdateUserDevice(preHostNo, GetVoipType(), MultiDevice.SShare, false);
                    UpdateUserDevice(_preShareHostNo, GetVoipType(), MultiDevice.SShare, false);
                    UpdateUserDevice(hostNo, GetVoipType(), MultiDevice.SShare, true);
                    _preShareHostNo = hostNo;
                    break;
                // These codes only clear the flag of the number in message; _preShareHostNo stays
                // as it was.
                case WmeetCallBackCodeAdt.WMEET_CBC_SHARE_CAN_RESTART_SCREEN:
                case WmeetCallBackCodeAdt.WMEET_CBC_SHARE_CAN_TAKEOVER:
                    UpdateUserDevice(hostNo, GetVoipType(), MultiDevice.SShare, false);
                    break;
                // Clears only the GetWriterNo() number; _preShareHostNo is left unchanged.
                case WmeetCallBackCodeAdt.WMEET_CBC_SHARE_END:
                    UpdateUserDevice(preHostNo, GetVoipType(), MultiDevice.SShare, false);
                    break;
            };
        });
    }

    /// <summary>
    /// VideoCall is folded into SingleCall, so video and voice one-to-one calls share keys; any
    /// call type not listed gives None.
    /// </summary>
    public VoipType GetVoipType()
    {
        if (_voipInfo.EType == VoipInfo.CallTypes.SingleCall || _voipInfo.EType == VoipInfo.CallTypes.VideoCall)
        {
            return VoipType.SingleCall;
        }else if (_voipInfo.EType == VoipInfo.CallTypes.GroupCall)
        {
            return VoipType.GroupCall;
        }else if (_voipInfo.EType == VoipInfo.CallTypes.ScreenShare)
        {
            return VoipType.ScreenShare;
        }
        return VoipType.None;
    }
    #region Participant List

    /// <summary>
    /// Nothing is posted when there are no subscribers or no captured context; handlers run later
    /// on the context, not before this method returns.
    /// </summary>
    private void NotifyUsersObserversOfChanged(List<Tuple<string, VoipType>>? listKey, NotifyCollectionChangedAction action, object? sender = null)
    {
        var handler = UserDictChanged;
        if (handler == null) return;

        _context?.Post(_ => handler?.Invoke(listKey, action, sender), null);
    }

    private void NotifyProfileUsersUpdate(List<ProfileUserInfo> profileList)
    {
        var handler = ProfileUsersUpdate;
        if (handler == null) return;
        _context?.Post(_=> handler?.Invoke(profileList), null);
    }

    /// <summary>
    /// Duplicate keys and entries whose userNo is 0 are ignored with a warning. The entry is stored
    /// and announced before its profile is known; the profile is then set at once when cached, or
    /// after QueryUserInfo's response has been processed.
    /// </summary>
    public void AddParticipantData(UserData oUserData)
    {
        var renderKey = new Tuple<string, VoipType>(oUserData.UserId!, oUserData.VoipType);

        if (GetParticipantData(renderKey) != null)
        {
            Logger.Write(LogLevel.WARN,
                $"Already added participant, ignored userId: {renderKey.Item1}");
            return;
        }

        var userNo = oUserData.GetUserNo();
        if (userNo == 0)
        {
            Logger.Write(LogLevel.WARN,
                $"Invalid userNo ({userNo}) of new participant userId: {renderKey.Item1}");
            return;
        }

        _userDataDict[renderKey] = oUserData;
        NotifyUsersObserversOfChanged(new List<Tuple<string, VoipType>> { renderKey },
            NotifyCollectionChangedAction.Add);

        // Looks the entry up again by key because it may have been removed while the profile
        // request was pending.
        Action task = () =>
        {
            var userData = GetParticipantData(renderKey);

            if (userData == null)
            {
                Logger.Write(LogLevel.WARN, $"Not update profile info (userId: {renderKey.Item1}), userData is null!");
                return;
            }

            userData.ProfileUserInfo = FindProfileUserInfo(userNo);
        };

        // FindProfileUserInfo returns null only for an uncached userNo whose converted user ID
        // parses as a nonzero number; other unknown numbers get a default profile and skip the
        // query.
        if (FindProfileUserInfo(userNo) == null)
        {
            QueryUserInfo(new List<long> { userNo }, task);
        }
        else
        {
            task();
        }
    }

    /// <summary>
    /// Gives a bot participant a profile built from its own data, reusing the cached instance for
    /// userNo when present and overwriting its name; the name falls back to the localized unknown
    /// text when UserName is empty.
    /// </summary>
    private void TryAddCNoteBotProfileInfo(long userNo, UserData? userData)
    {
        if (userData == null) return;
        var name = userData.UserName;
        var originalUser = userData.UserId;
        if (string.IsNullOrEmpty(name))
        {
            name = ResourceManager.GetValueByUid("chat_voip_unknown");
        }

        if (!_profileUserDict.TryGetValue(userNo, out var profile) || profile == null)
        {
            profile = new ProfileUserInfo();
            _profileUserDict.TryAdd(userNo, profile);
        }

        profile.UserNo = userNo;
        profile.Name = name;
        profile.OriginalUserNo = originalUser;

        userData.ProfileUserInfo = profile;
    }

    /// <summary>
    /// Renames the participant's existing profile, falling back from the display name to UserIP and
    /// then to the localized unknown text. Since the profile is the cached instance, the new name
    /// shows wherever that userNo is used. Does nothing without a profile.
    /// </summary>
    private void UpdateExternalDeviceProfileInfo(UserData? userData)
    {
        if (userData == null || userData.ProfileUserInfo == null) return;
        var name = userData.GetUserDisplayName();
        if (string.IsNullOrEmpty(name))
        {
            name = string.IsNullOrEmpty(userData.UserIP)
                ? ResourceManager.GetValueByUid("chat_voip_unknown")
                : userData.UserIP;
        }

        userData.ProfileUserInfo.Name = name;
        userData.ProfileUserInfo.OriginalUserNo = userData.UserId;
    }

    /// <summary>
    /// Batch form of AddParticipantData. It skips the same duplicates and zero userNos and sends a
    /// single Add notification with every stored key, even when that list is empty. All missing
    /// profiles are gathered into one query.
    /// </summary>
    public void AddParticipantDataList(List<UserData> userDataList)
    {
        var unknownUserInfo = new List<Tuple<string, VoipType>>();
        var addedKey = new List<Tuple<string, VoipType>>();
        var needQuery = new List<long>();
        for (var i = 0; i < userDataList.Count; ++i)
        {
            var userData = userDataList[i];
            var renderKey = new Tuple<string, VoipType>(userData.UserId!, userData.VoipType);

            if (GetParticipantData(renderKey) != null)
            {
                Logger.Write(LogLevel.WARN,
                    $"Already added participant, ignored userId: {renderKey.Item1}");
                continue;
            }

            var userNo = userData.GetUserNo();
            if (userNo == 0)
            {
                Logger.Write(LogLevel.WARN,
                    $"Invalid userNo ({userNo}) of new participant userId: {renderKey.Item1}");
                continue;
            }

            _userDataDict[renderKey] = userData;
            addedKey.Add(renderKey);

            // Bot entries get a synthesized profile and are never queried.
            if (userData.IsCNoteBot)
            {
                TryAddCNoteBotProfileInfo(userNo, userData);
                continue;
            }

            userData.ProfileUserInfo = FindProfileUserInfo(userNo);

            if (userData.ProfileUserInfo == null)
            {
                unknownUserInfo.Add(renderKey);
                needQuery.Add(userNo);
            }
            else
            {
                // IDs containing "sip" are renamed only when a profile was found here; entries
                // sent to the query keep the fetched profile as is.
                if (!string.IsNullOrEmpty(userData.UserId) && userData.UserId.Contains("sip"))
                {
                    UpdateExternalDeviceProfileInfo(userData);
                }
            }
        }

        NotifyUsersObserversOfChanged(addedKey, NotifyCollectionChangedAction.Add);

        QueryUserInfoList(needQuery, unknownUserInfo);
    }

    /// <summary>
    /// The entry is read before removal so the Remove notification can pass it as sender; the
    /// notification is sent even when no entry existed.
    /// </summary>
    public void DelUserData(string userId, VoipType voipType)
    {
        var renderKey = new Tuple<string, VoipType>(userId, voipType);
        var userData = GetParticipantData(renderKey);
        _userDataDict.TryRemove(renderKey, out _);

        NotifyUsersObserversOfChanged(new List<Tuple<string, VoipType>> { renderKey },
            NotifyCollectionChangedAction.Remove, userData);
    }

    /// <summary>
    /// Profiles and participants are cleared before Reset is posted with a null key list. Then both
    /// interpreter dictionaries and the manager's profile list are cleared. InterpreterDictChanged
    /// is raised on the calling thread, while clearing the working copy raises no
    /// InterpreterDictTempChanged.
    /// </summary>
    public void ClearAllParticipantData()
    {
        _profileUserDict.Clear();
        _userDataDict.Clear();

        NotifyUsersObserversOfChanged(null, NotifyCollectionChangedAction.Reset);

        _interpreterDict.Clear();
        _interpreterDictTemp.Clear();
        _profileManagerImpl.ClearProfileList();
        InterpreterDictChanged?.Invoke();
    }

    /// <summary>
    /// Queued to the UI thread, so the flag changes after this returns; device values other than
    /// camera, mic, speaker and screen share are ignored.
    /// </summary>
    public void UpdateUserDevice(string userID, VoipType type, MultiDevice device, bool isOn)
    {
        _dispatcherQueue.RunOnUIThread(() =>
        {
            var userData = GetParticipantData(new Tuple<string, VoipType>(userID, type));

            if (userData == null)
            {
                Logger.Write(LogLevel.WARN, $"Cannot update user device (userId: {userID}), userData is null!");
                return;
            }

            if (device == MultiDevice.Camera)
            {
                userData.IsVideoOn = isOn;
            }
            else if (device == MultiDevice.Mic)
            {
                userData.IsMicOn = isOn;
            }
            else if (device == MultiDevice.Speaker)
            {
                userData.IsSpeakerOn = isOn;
            }
            else if (device == MultiDevice.SShare)
            {
                userData.IsSharing = isOn;
            }
        });
    }

    public void UpdatePinState(string userID, VoipType type, bool isOn)
    {
        _dispatcherQueue.RunOnUIThread(() =>
        {
            var userData = GetParticipantData(new Tuple<string, VoipType>(userID, type));
            if (userData == null)
            {
                Logger.Write(LogLevel.WARN, $"Cannot update pin state (userId: {userID}), userData is null!");
                return;
            }

            userData.IsPin = isOn;
        });
    }

    /// <summary>
    /// Always stores the reaction on the participant. The sticker map only changes for sticker
    /// reactions: an "on" reaction adds or replaces the entry, an "off" reaction removes it.
    /// Reactions of other types leave any stored sticker in place.
    /// </summary>
    public void UpdateReactionData(string userId, VoipType type, ReactionData reactionData, Sticker.Sticker sticker)
    {
        _dispatcherQueue.RunOnUIThread(() =>
        {
            var key = new Tuple<string, VoipType>(userId, type);
            var userData = GetParticipantData(key);
            if (userData == null)
            {
                Logger.Write(LogLevel.WARN, $"Cannot update reaction data (userId: {userId}), userData is null!");
                return;
            }

            userData.ReactionData = reactionData;
            if (reactionData.Type == ReactionType.Sticker)
            {
                if (reactionData.IsOn)
                {
                    if (!_currentStickerReactions.ContainsKey(key))
                    {
                        _currentStickerReactions.Add(key, sticker);
                    }
                    else
                    {
                        _currentStickerReactions[key] = sticker;
                    }
                }
                else
                {
                    _currentStickerReactions.Remove(key);
                }
            }
        });
    }

    /// <summary>
    /// Reads the map directly on the calling thread; returns null when no sticker is on for the
    /// key.
    /// </summary>
    public Sticker.Sticker? GetCurrentStickerReaction(string userId, VoipType type)
    {
        var key = new Tuple<string, VoipType>(userId, type);
        if (_currentStickerReactions.TryGetValue(key, out var sticker))
            return sticker;
        else
            return null;
    }

    /// <summary>
    /// Unlike the other updaters, writes on the calling thread without going through the
    /// dispatcher.
    /// </summary>
    public void UpdateUserMediaType(string userID, VoipType type, EMediaType mediaType)
    {
        var userData = GetParticipantData(new Tuple<string, VoipType>(userID, type));

        if (userData == null)
        {
            Logger.Write(LogLevel.WARN, $"Cannot update user media type (userId: {userID}), userData is null!");
            return;
        }

        userData.MediaType = mediaType;
    }

    /// <summary>
    /// Only entries of the given type change, and a user counts as speaking when listed with a
    /// volume at or above the threshold. With thresHoldVol 30, volume 30 sets true and 29 sets
    /// false; a user missing from speakingList is set false.
    /// </summary>
    public void UpdateSpeakingUsers(VoipType type, ConcurrentDictionary<string, uint> speakingList, uint thresHoldVol)
    {
        foreach (var u in _userDataDict)
        {
            if (u.Key.Item2 == type)
            {
                if (speakingList.TryGetValue(u.Value.UserId!, out var vol))
                    u.Value.IsSpeaking = vol >= thresHoldVol;
                else
                    u.Value.IsSpeaking = false;
            }
        }
    }

    public UserData? GetParticipantData(Tuple<string, VoipType> renderKey)
    {
        if (_userDataDict.TryGetValue(renderKey, out var userData))
        {
            return userData;
        }

        return null;
    }

    #endregion


    #region Profile Info
    /// <summary>
    /// Returns the cached profile when present. For an unknown userNo, a nonzero numeric result of
    /// ConvertToUserID yields null so the caller can query; otherwise a profile holding only UserNo
    /// is cached and returned, and later lookups for that number get the same instance.
    /// </summary>
    public ProfileUserInfo? FindProfileUserInfo(long userNo)
    {
        if (!_profileUserDict.TryGetValue(userNo, out var profile))
        {
            // For CNoteBot or external deivce, no profile card in DB.
            if (long.TryParse(Utilities.ConvertToUserID(userNo), out var userId) && userId != 0)
            {
                return null;
            }

            var defaultProfile = new ProfileUserInfo { UserNo = userNo };
            _profileUserDict.TryAdd(userNo, defaultProfile);
            return defaultProfile;
        }

        return profile;
    }

    /// <summary>
    /// Runs one profile query for all numbers and afterwards reassigns each listed entry's profile
    /// from the cache; empty lists do nothing because QueryUserInfo returns early.
    /// </summary>
    private void QueryUserInfoList(List<long> userList, List<Tuple<string, VoipType>> keyUserInfoEmptyList)
    {
        Action task = () =>
        {
            foreach (var renderKey in keyUserInfoEmptyList)
            {
                var userData = GetParticipantData(renderKey);

                if (userData == null)
                {
                    Logger.Write(LogLevel.WARN, $"Cannot update profile info (userId: {renderKey.Item1}), userData is null!");
                    continue;
                }

                userData.ProfileUserInfo = FindProfileUserInfo(userData.GetUserNo());
            }
        };

        QueryUserInfo(userList, task);
    }

    /// <summary>
    /// Null or empty lists return without running task. The response is processed on the UI thread:
    /// each result goes into the manager's profile store and becomes a ProfileUserInfo, which is
    /// cached and written to local data only when its userNo was not cached yet. Then task runs,
    /// before ProfileUsersUpdate is posted with just the newly cached profiles.
    /// </summary>
    public void QueryUserInfo(List<long>? userList, Action? task)
    {
        if (userList == null || !userList.Any()) return;

        _profileManagerImpl.RequestProfileListById(userList,
            (listByIdResult) =>
            {
                _dispatcherQueue.RunOnUIThread(() =>
                {
                    var profileList = new List<ProfileUserInfo>();
                    foreach (var result in listByIdResult)
                    {
                        var cProfile = new CProfile();
                        cProfile.ParseFromListByID(result);
                        _profileManagerImpl.AddProfile(cProfile);

                        var profileUserInfo = new ProfileUserInfo();
                        profileUserInfo.ParseFromProfile(cProfile);
                        if (_profileUserDict.TryAdd(profileUserInfo.UserNo, profileUserInfo))
                        {
                            profileList.Add(profileUserInfo);
                            profileUserInfo.CacheToLocalData();
                        }
                    }
                    task?.Invoke();
                    NotifyProfileUsersUpdate(profileList);
                });
            });
    }

    /// <summary>
    /// Returns null when the ID converts to userNo 0. Otherwise it tries the cache, then the
    /// manager's local profile, then a default profile. Because FindProfileUserInfo itself creates
    /// defaults for some numbers, the later fallbacks are reached only when it returns null.
    /// </summary>
    public ProfileUserInfo? GetProfileUserInfo(string userId)
    {
        ProfileUserInfo? result = null;
        var userNo = Utilities.ConvertToUserNo(userId);

        if (userNo != 0)
        {
            var profileFromDict = FindProfileUserInfo(userNo);
            if (profileFromDict != null)
            {
                result = profileFromDict;
            }
            else
            {
                var profileFromManager = _profileManagerImpl.LoadProfileLocal(userNo);
                if (profileFromManager != null)
                {
                    result = profileFromManager;
                }
                else
                {
                    result = ProfileManagerImpl.CreateDefaultProfile(userNo);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// True when some entry has an ID containing "sip" and a profile; an external entry still
    /// waiting for its profile does not count.
    /// </summary>
    public bool IsExternalDeviceInParticipantsList()
    {
        foreach (var userInfo in _userDataDict.Values)
        {
            if (userInfo != null
                && !string.IsNullOrEmpty(userInfo.UserId)
                && userInfo.UserId.Contains("sip")
                && userInfo.ProfileUserInfo != null)
            {
                return true;
            }
        }
        return false;
    }

    #endregion

    #region Interpreter

    /// <summary>
    /// JSON shape of one interpreter: its user number and a language array, which is read back only
    /// when it holds exactly two items.
    /// </summary>
    public struct InterpreterInfo
    {
        [JsonPropertyName("userId")]
        public long UserId { get; set; }
        
        [JsonPropertyName("lang")]
        public string[]? Languages { get; set; }
    }

    public struct InterpreterShareContent
    {
        [JsonPropertyName("interpreters")]
        public List<InterpreterInfo>? Interpreters { get; set; }
    }

    private void NotifyInterpretersObserversOfChanged(long userId, object? msg, NotifyCollectionChangedAction action)
    {
        var handler = InterpreterDictTempChanged;
        if (handler == null) return;

        _context!.Post(_ =>
        {
            handler?.Invoke(userId, msg, action);
        }, null);
    }

    /// <summary>
    /// Adds to the working copy only; an existing userId is left unchanged and no event is raised.
    /// </summary>
    public void AddInterpreter(long userId, Tuple<string, string> languages)
    {
        if (_interpreterDictTemp.TryAdd(userId, languages!))
        {
            NotifyInterpretersObserversOfChanged(userId, languages, NotifyCollectionChangedAction.Add);
        }
    }

    public void RemoveInterpreter(long userId)
    {
        if (_interpreterDictTemp.TryRemove(userId, out _))
        {
            NotifyInterpretersObserversOfChanged(userId, null, NotifyCollectionChangedAction.Remove);
        }
    }

    /// <summary>
    /// Moves the language pair to newUserId; the event passes the old id as userId and the new id
    /// as msg. If newUserId is already present, the old entry is still removed and no event is
    /// raised.
    /// </summary>
    public void ReplaceInterpreter(long userId, long newUserId)
    {
        if (_interpreterDictTemp.TryRemove(userId, out var languages) &&
            _interpreterDictTemp.TryAdd(newUserId, languages))
        {
            NotifyInterpretersObserversOfChanged(userId, newUserId, NotifyCollectionChangedAction.Replace);
        }
    }

    /// <summary>
    /// Changes only an existing entry and raises no event; unknown ids are not added.
    /// </summary>
    public void ChangeInterpreterLanguage(long userId, Tuple<string, string> newLang)
    {
        if (_interpreterDictTemp.TryGetValue(userId, out var language))
        {
            _interpreterDictTemp[userId] = newLang;
        }
    }

    /// <summary>
    /// Checks the applied list, not the working copy.
    /// </summary>
    public bool IsInterpreter(long userId)
    {
        return _interpreterDict.ContainsKey(userId);
    }

    // 回傳 tuple<userLang, interpreterLang>
    public Tuple<string, string>? GetTranslateLanguage(long userId)
    {
        // Returns a new tuple copied from the applied list, or null when userId is not an
        // interpreter.
        Tuple<string, string>? singleLangs = null;

        if (_interpreterDict.TryGetValue(userId, out var bothLangs))
        {
            singleLangs = new Tuple<string, string>(bothLangs.Item1, bothLangs.Item2);
        }

        return singleLangs;
    }

    /// <summary>
    /// Distinct languages on either side of all applied pairs; with {1: (en, ja), 2: (ja, zh)} the
    /// result holds en, ja and zh, in no guaranteed order.
    /// </summary>
    public List<string> GetSubGroupList()
    {
        var groups = new HashSet<string>();

        foreach (var pair in _interpreterDict.Values)
        {
            groups.Add(pair.Item1);
            groups.Add(pair.Item2);
        }

        return groups.ToList();
    }

    /// <summary>
    /// Replaces the applied list with the given entries and raises InterpreterDictChanged on the
    /// calling thread. Readers on other threads may briefly see it empty between Clear and the
    /// adds.
    /// </summary>
    public void UpdateInterpreterList(ConcurrentDictionary<long, Tuple<string, string>> interpreterList)
    {
        _interpreterDict.Clear();

        foreach (var pair in interpreterList)
        {
            _interpreterDict.TryAdd(pair.Key, pair.Value);
        }

        InterpreterDictChanged?.Invoke();
    }

    /// <summary>
    /// Writes the given list; for example, key 7 with (en, ja) becomes
    /// {"interpreters":[{"userId":7,"lang":["en","ja"]}]}, and an empty list gives an empty array.
    /// </summary>
    public string ConvertInterpreterListToJsonString(ConcurrentDictionary<long, Tuple<string, string>> interpreterList)
    {
        Logger.Write(VoipLiteUtilities.LogUtil.LogLevel.INFO,
            "ConvertInterpreterListToJsonString channel id " + _voipInfo.ChannelId);
        var interpreterShareContent = new InterpreterShareContent {Interpreters = new List<InterpreterInfo>()};

        foreach (var pair in interpreterList)
        {
            var interpreters = new InterpreterInfo
            {
                UserId = pair.Key,
                Languages = new[] { pair.Value.Item1, pair.Value.Item2 }
            };

            interpreterShareContent.Interpreters!.Add(interpreters);
        }

        var jsonMsg = JsonSerializer.Serialize(interpreterShareContent, new JsonSerializerOptions { IncludeFields = true });

        return jsonMsg;
    }

    /// <summary>
    /// Inverse of the JSON writer. Entries whose lang is missing or not exactly two items are
    /// skipped, and a repeated userId keeps its first pair. Exceptions are logged and whatever was
    /// read so far is returned, so bad input gives a partial or empty dictionary.
    /// </summary>
    public ConcurrentDictionary<long, Tuple<string, string>> ConvertJsonStringToInterpreterList(string jsonStr)
    {
        Logger.Write(VoipLiteUtilities.LogUtil.LogLevel.INFO,
            "ConvertJsonStringToInterpreterList channel id " + _voipInfo.ChannelId);

        var interpreterList = new ConcurrentDictionary<long, Tuple<string, string>>();

        try
        {
            if (JsonUtil.TryParseJson(jsonStr, out InterpreterShareContent interpreterShareContent) &&
                interpreterShareContent.Interpreters != null &&
                interpreterShareContent.Interpreters.Count > 0)
            {
                foreach (var interpreter in interpreterShareContent.Interpreters.Where(x =>
                             x.Languages is {Length: 2}))
                {
                    interpreterList.TryAdd(interpreter.UserId,
                        new Tuple<string, string>(interpreter.Languages![0], interpreter.Languages![1]));
                }
            }
        }
        catch (Exception e)
        {
            Logger.Write(VoipLiteUtilities.LogUtil.LogLevel.ERROR, e.ToString());
        }

        return interpreterList;
    }

    #endregion
}
