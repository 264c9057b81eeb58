/*
 * Keeps profiles in memory by contact number, loads a user's stored profile JSON, and sends HTTP
 * requests for profile lists, channel members and profile photos. Network results for profile
 * lists and photos are handed to callers on the UI thread through the shared dispatcher queue.
 * Channel member results go straight to the chat room object. Photo downloads run on a background
 * task and save files into the folder named by DataCachePath, which must be set before
 * downloading.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using DBAPI;
using Microsoft.UI.Dispatching;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Services;
using System.Net.Http;
using System.Text.Json;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using VoipLiteUtilities.Models.Network;
using VoipLiteUtilities;

namespace VoipLiteApp.Models.Participant
{
    public class ProfileManagerImpl
    {
        #region Property

        /// <summary>
        /// Folder that holds downloaded photos, each saved under its photo hash as the file name.
        /// </summary>
        public string DataCachePath { get; set; }

        /// <summary>
        /// Keyed by GetContactNo(true) and filled only when that number is positive; a later
        /// profile with the same key replaces the earlier one.
        /// </summary>
        private readonly Dictionary<long, CProfile> _worksAtProfiles = new();
        /// <summary>
        /// Keyed by GetContactNo(false); the first profile added for a key is kept.
        /// </summary>
        private readonly Dictionary<long, CProfile> _profiles = new();

        /// <summary>
        /// These services are looked up from the default Ioc container once, when the instance is
        /// constructed.
        /// </summary>
        private readonly ChatRoomManager _chatRoomMgr = Ioc.Default.GetService<ChatRoomManager>();
        private readonly VoipInfo _voipInfo = Ioc.Default.GetService<VoipInfo>();
        private readonly ProfileCard _myProfile = Ioc.Default.GetService<ProfileCard>();
        private readonly IDispatcherQueue _dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>();
        #endregion

        public ProfileManagerImpl() { }

        /// <summary>
        /// Returns null when the stored "VOIP_ProfileInfo" value can't be parsed as
        /// ProfileUserInfo. The channel id is only logged.
        /// </summary>
        public ProfileUserInfo LoadProfileLocal(long userNo)
        {
            Logger.Write(LogLevel.INFO, "LoadProfileLocal " + _voipInfo.ChannelId);
            string jsonString = StoreHelperAdapter.GetUserMeta(userNo, "VOIP_ProfileInfo");
            if (JsonUtil.TryParseJson<ProfileUserInfo>(jsonString, out ProfileUserInfo profileUser))
            {
                return profileUser;
            }

            return null;
        }

        public static ProfileUserInfo CreateDefaultProfile(long userNo)
        {
            // The name comes from the localized "chat_voip_unknown" resource.
            return new ProfileUserInfo { UserNo = userNo, Name = Services.ResourceManager.GetValueByUid("chat_voip_unknown") };
        }

        #region ProfileList Management

        public void AddProfile(CProfile profile)
        {
            // A duplicate add leaves _profiles unchanged but still overwrites _worksAtProfiles.
            // For example, adding B after A with the same plain and works numbers keeps A in
            // _profiles and B in _worksAtProfiles.
            if (!_profiles.TryGetValue(profile.GetContactNo(false), out CProfile _))
            {
                _profiles[profile.GetContactNo(false)] = profile;
            }

            if (profile.GetContactNo(true) > 0)
            {
                _worksAtProfiles[profile.GetContactNo(true)] = profile;
            }
        }

        public void ClearProfileList()
        {
            _profiles.Clear();
            _worksAtProfiles.Clear();
        }

        /// <summary>
        /// Any type above NoneType checks the works table first and falls back to the plain table.
        /// For example, a contactNo present only in _profiles is returned whatever type is given.
        /// </summary>
        public CProfile GetProfileById(long contactNo, EChannelServiceType type = EChannelServiceType.NoneType)
        {
            if (type > EChannelServiceType.NoneType)
            {
                if (_worksAtProfiles.TryGetValue(contactNo, out CProfile worksProfie))
                {
                    return worksProfie;
                }
            }

            if (_profiles.TryGetValue(contactNo, out CProfile profile))
            {
                return profile;
            }

            return null;
        }

        #endregion

        #region Request

        /// <summary>
        /// 프로필 목록 요청(다건)
        /// </summary>
        /// <param name="userIdList">요청할 사용자 ID 목록</param>
        /// <param name="onResult">결과처리함수 파라미터는 테넌트 정보 목록</param>
        public void RequestProfileListById(List<long> userIdList, Action<List<RequestListByIdResult>> onResult = null)
        {
            // Builds one parameter entry per id, in the order of the input list, and sends them as
            // the POST body.
            RequestProfileInfoParam[] userList = new RequestProfileInfoParam[userIdList.Count];
            for (int i = 0; i < userIdList.Count; i++)
            {
                userList[i].userId = userIdList[i];
                Logger.Write(LogLevel.INFO, "RequestProfileListById: userId " + userIdList[i].ToString());
            }

            HttpHead reqHead = new HttpHead();
            // On a bad URI the method returns without invoking onResult.
            if (!reqHead.TryCreateUri(MessageApi.ListByIdApi))
            {
                Logger.Write(LogLevel.ERROR, "RequestProfileListById: invalid uri " + MessageApi.ListByIdApi);
                return;
            }

            reqHead.VerbType = HttpHead.VerbTypes.VERB_TYPE_POST;
            reqHead.PayLoad = userList;

            Action<string> onResponseSuccess = (result) =>
            {
                // Parsing and both follow-up calls run on the UI thread. If the JSON doesn't
                // parse, neither UpdateGuestInfo nor onResult runs.
                _dispatcherQueue.RunOnUIThread(() =>
                {
                    if (JsonUtil.TryParseJson<List<RequestListByIdResult>>(result, out var listByIdResult))
                    {
                        UpdateGuestInfo(listByIdResult);
                        onResult?.Invoke(listByIdResult);
                    }
                });
            };
            HttpRequest.SendApiRequestAsync(reqHead, new MessageApiHandler(onResponseSuccess), 5, 10000);
        }

        /// <summary>
        /// Acts only for a guest login. It checks the first result alone, comparing its userId as a
        /// string with the stored UserId. On a match it copies the id and domainId into the local
        /// profile card.
        /// </summary>
        private void UpdateGuestInfo(List<RequestListByIdResult> listByIdResult)
        {
            if (_voipInfo.IsGuestLogin && _myProfile != null && listByIdResult != null && listByIdResult.Count > 0)
            {
                if (_voipInfo.UserId == listByIdResult[0].userId.ToString())
                {
                    _myProfile.ContactNo = (ulong)listByIdResult[0].userId;
                    _myProfile.DomainId = (int)listByIdResult[0].domainId;
                }
            }
        }

        public void RequestGetChannelMembers(long channelNo, List<long> userNoList)
        {
            // The chat room must already be known locally; otherwise nothing is sent.
            var chatRoom = _chatRoomMgr.GetChatRoomInfo(channelNo);
            if (chatRoom == null)
            {
                Logger.Write(LogLevel.ERROR, "RequestGetChannelMembers: chatRoom null!!! ");
                return;
            }

            RequestChannelMembersParam param = new RequestChannelMembersParam
            {
                serviceId = ConfigEnv.ServiceId,
                channelNo = channelNo,
                targetUserNos = userNoList
            };

            HttpHead reqHead = new HttpHead();
            if (!reqHead.TryCreateUri(MessageApi.GetChannelMembers))
            {
                Logger.Write(LogLevel.ERROR, "RequestGetChannelMembers: invalid uri " + MessageApi.GetChannelMembers);
                return;
            }

            reqHead.VerbType = HttpHead.VerbTypes.VERB_TYPE_POST;
            reqHead.PayLoad = param;

            Action<string> onResponseSuccess = (result) =>
            {
                try
                {
                    // A response without a "members" property is ignored. Parse exceptions are
                    // caught and logged so they don't escape the callback.
                    JsonElement jsonElements = JsonDocument.Parse(result).RootElement;
                    if (jsonElements.TryGetProperty("members", out var members))
                    {
                        chatRoom.OnGetChannelMembersResponse(members, 0, true);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.ERROR, "RequestGetChannelMembers Parse error: " + ex.ToString());
                }
            };

            // A failed request has no effect here; the chat room is not notified.
            Action<HttpHead.RequestStatus, string> onResponseFail = (status, result) =>
            {
            };

            HttpRequest.SendApiRequestAsync(reqHead, new MessageApiHandler(onResponseSuccess, onResponseFail), 5, 10000);
        }

        #endregion

        #region Download

        /// <summary>
        /// All work runs on a thread pool task, while onResult is always invoked on the UI thread.
        /// When the photo isn't cached, onResult can fire twice: first (false, "") so a default
        /// image is shown, then (true, path) once the download succeeds.
        /// </summary>
        public void DownloadProfilePhoto(ProfileUserInfo profileUser, Action<bool, string> onResult = null)
        {
            Task.Run(() =>
            {
                if (profileUser == null)
                {
                    return;
                }

                var photoUrl = profileUser.PhotoUrl;
                var photoHash = profileUser.PhotoHash;
                // A null profile, a UserNo of 0 or an empty hash returns with no callback at all.
                if (profileUser.UserNo == 0 || string.IsNullOrEmpty(photoHash))
                {
                    return;
                }

                string photoPath = Path.Combine(DataCachePath, photoHash);
                // Rejects hashes that would resolve outside the cache folder, such as one
                // containing "..\" segments.
                if (!IsInsideFolder(DataCachePath, photoPath))
                {
                    Logger.Write(LogLevel.WARN, "DownloadProfilePhoto: invalid photo file name");
                    return;
                }

                // A cached file is reported at once and no request is made.
                if (File.Exists(photoPath))
                {
                    _dispatcherQueue.RunOnUIThread(() =>
                    {
                        onResult?.Invoke(true, photoPath);
                    });

                    return;
                }

                // set default image
                _dispatcherQueue.RunOnUIThread(() =>
                {
                    onResult?.Invoke(false, "");
                });

                if (!Directory.Exists(DataCachePath))
                {
                    Directory.CreateDirectory(DataCachePath);
                }

                // With no URL, the default user-photo API is used with the user number. A value
                // that doesn't start with "http" (compared in lower case) is treated as a server
                // path and URL-encoded into the contact server's photos query. Any other value is
                // used as is.
                if (string.IsNullOrEmpty(photoUrl))
                {
                    photoUrl = MessageApi.DownloadUserPhotoApi + "?contactType=CONTACT&photoSize=ff210&uuid=" + profileUser.UserNo;
                }
                else if (!photoUrl.ToLower().StartsWith("http"))
                {
                    photoUrl = ServerConfig.ContactServer + "/v2/photos?photoPath=" + HttpHead.UrlEncode(photoUrl);
                }

                Action<string> onDownloadSuccess = (saveFilePath) =>
                {
                    _dispatcherQueue.RunOnUIThread(() =>
                    {
                        onResult?.Invoke(true, saveFilePath);
                    });
                };
                // A failed download is only logged, so the caller keeps the default image from the
                // earlier callback.
                Action<HttpHead.RequestStatus, string> onDownloadFail = (status, result) =>
                {
                    Logger.Write(LogLevel.WARN, "DownloadProfilePhoto: download photo failed !!!");
                };

                HttpHead reqHead = new HttpHead();
                if (!reqHead.TryCreateUri(photoUrl))
                {
                    Logger.Write(LogLevel.ERROR, "DownloadProfilePhoto: invalid uri " + photoUrl);
                    return;
                }

                reqHead.VerbType = HttpHead.VerbTypes.VERB_TYPE_GET;
                reqHead.SaveFilePath = photoPath;
                // Sent synchronously, since this code already runs off the UI thread; the handler
                // writes the body to photoPath.
                HttpRequest.SendApiRequestSync(reqHead, new DownloadHandler(onDownloadSuccess, onDownloadFail), 5, 10000);
            });
        }

        /// <summary>
        /// Both paths are made absolute, and a trailing separator is added to the base, so
        /// "C:\cache" doesn't match "C:\cache2\x". The prefix check ignores case. An empty base
        /// folder means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar))
            {
                fullBase += Path.DirectorySeparatorChar;
            }

            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }
        #endregion
    }
}
