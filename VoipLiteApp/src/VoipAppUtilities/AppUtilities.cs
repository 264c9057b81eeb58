/*
 * Shared static helpers: a List resize extension, plus methods that take services from the
 * Ioc.Default container to open a user's profile over a named pipe, choose the chat room writer's
 * number, and build a per-account device UUID. GetUUID wraps GetDeviceUUID, which caches a GUID in
 * user metadata tagged with the build version and uses CompareVersionEx to decide when the cached
 * one is stale. The remaining helpers check for WebView2 and handle files or directories, logging
 * failures instead of throwing.
 */
using System.Text.Json;
using CommunityToolkit.Mvvm.DependencyInjection;
using DBAPI;
using NeLo2API;
using VoipLiteApp.Models;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Models.Participant;
using VoipLiteTransport.Services;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;


namespace VoipAppUtilities
{
    public static class ListExtras
    {
        /// <summary>
        /// Makes the list exactly size items long: a list of 3 resized to 2 drops the last item,
        /// and resized to 5 appends two copies of element, which is default(T) unless given.
        /// </summary>
        public static void Resize<T>(this List<T> list, int size, T element = default(T))
        {
            int curSize = list.Count;

            if (size < curSize)
            {
                list.RemoveRange(size, curSize - size);
            }
            else if (size > curSize)
            {
                // Raising Capacity up front means AddRange does not have to grow the backing array
                // itself.
                if (size > list.Capacity)
                {
                    list.Capacity = size;
                }

                list.AddRange(Enumerable.Repeat(element, size - curSize));
            }
        }
    }

    public static class AppUtilities
    {
        /// <summary>
        /// Posts an open_profile request carrying UserNo and Hwnd; it returns silently if either
        /// service is unregistered, and logs then returns if UserNo is not a number.
        /// </summary>
        public static void ShowPersonalProfile(string UserNo, nint Hwnd)
        {
            ProfileManagerImpl? profileManager = Ioc.Default.GetService<ProfileManagerImpl>();

            NamedPipeClient? transportClient = Ioc.Default.GetService<NamedPipeClient>();
            if (profileManager == null || transportClient == null)
            {
                return;
            }

            long UserId = 0;
            if (!long.TryParse(UserNo, out UserId))
            {
                Logger.Write(LogLevel.ERROR, $"ShowPersonalProfile UserNo is invalid: {UserNo}", ENeloErrorCode.APP_ASSERT);
                return;
            }

            ProfileInfo profileInfo = new ProfileInfo { ContactId = UserNo, Frame = Hwnd };


            // For an extern profile, its contact number replaces UserNo as ContactId; if no
            // profile is found, UserNo is sent unchanged.
            CProfile cProfile = profileManager.GetProfileById(UserId, EChannelServiceType.NoneType);
            if (cProfile != null)
            {
                if (cProfile.IsExtern())
                {
                    long contactNo = cProfile.GetContactNo(true);
                    profileInfo.ContactId = contactNo.ToString();
                }
            }

            // IncludeFields makes the serializer also write public fields, so ProfileInfo members
            // declared as fields are not dropped from the message.
            string postJsonMsg = JsonSerializer.Serialize(profileInfo, new JsonSerializerOptions()
            {
                IncludeFields = true
            });
            transportClient.PostMessage(postJsonMsg, "open_profile");
            Logger.Write(LogLevel.DEBUG, $"Send msg Open Profile", ENeloErrorCode.APP_ASSERT);
        }

        /// <summary>
        /// Use for get user_no of a writer for chat room. if chat room not found, return current user id
        /// </summary>
        /// <returns>User_id or "0" when error</returns>
        public static string GetWriterNo()
        {
            // Starts from the current user's id and switches to the chat room's writer number only
            // when the room for the current channel exists and its writer is non-zero.
            VoipInfo _voipInfo = Ioc.Default.GetService<VoipInfo>();
            ChatRoomManager _chatRoomManager = Ioc.Default.GetService<ChatRoomManager>();
            string id = _voipInfo.UserId;
            ChatRoomInfo chat_room_info = _chatRoomManager.GetChatRoomInfo(_voipInfo.ChannelNo);
            if (chat_room_info != null)
            {
                long writer = chat_room_info.GetWriterNo();
                if (writer != 0)
                {
                    id = writer.ToString();
                }
            }
            long convertResult;
            // An id that is not a valid long, such as an empty UserId, becomes "0" and is then
            // logged again by the next check.
            if (!long.TryParse(id, out convertResult))
            {
                Logger.Write(LogLevel.WARN, $"GetWriterNo cannot convert to number.", ENeloErrorCode.APP_ASSERT);
                id = "0";
            }
            if (id == "0")
            {
                Logger.Write(LogLevel.WARN, $"GetWriterNo with userId: 0. May be some conflict happen", ENeloErrorCode.APP_ASSERT);
            }

            return id;
        }

        /// <summary>
        /// return 1 when strVer1 is newer than strVer2. (depth: level)
        /// </summary>
        public static int CompareVersionEx(string strVer1, string strVer2, int depth)
        {
            // RemoveEmptyEntries turns "2..1" into [2,1], and an empty string gives no parts, so
            // it is compared as version "0".
            List<string> vec1 = strVer1.Split('.', StringSplitOptions.RemoveEmptyEntries).ToList();
            List<string> vec2 = strVer2.Split('.', StringSplitOptions.RemoveEmptyEntries).ToList();

            if (vec1.Count == 0) vec1.Add("0");
            if (vec2.Count == 0) vec2.Add("0");

            if (depth <= 0)
            {
                Logger.Write(LogLevel.ERROR, "CompareVersionEx invalid depth: " + depth, ENeloErrorCode.APP_ASSERT);
                return 0;
            }

            // Normalize: if versions are too long, cut off the rest.
            if (vec1.Count > depth)
                vec1.Resize(depth);

            if (vec2.Count > depth)
                vec2.Resize(depth);

            // Only the shorter length is compared, and parts are compared as integers: with depth
            // 2, "2.1.5" vs "2.1.9" becomes 2.1 vs 2.1 and returns 0, while "2.3" vs "2.10"
            // returns -1.
            for (int i = 0; i < Math.Min(vec1.Count, vec2.Count); ++i)
            {
                /// (2.1.1 vs 2.2) return <0
                if (int.Parse(vec1[i]) < int.Parse(vec2[i]))
                {
                    return -1;
                }
                /// (2.1.1 vs 2.0.2) return >0
                else if (int.Parse(vec1[i]) > int.Parse(vec2[i]))
                {
                    return 1;
                }
            }
            // (2.1 vs 2.1.2) return 0
            return 0;
        }

        /// <summary>
        /// Get the UUID of device / account
        /// </summary>
        /// <param name="userId">if not empty, get uuid of a specific account</param>
        private static string GetDeviceUUID(string userId = "")
        {
            // An empty userId falls back to the current user; if that is empty too, parsing fails
            // below and a fresh GUID is returned without being stored.
            if (string.IsNullOrEmpty(userId))
            {
                VoipInfo? _voipInfo = Ioc.Default.GetService<VoipInfo>();
                if (_voipInfo != null && !string.IsNullOrEmpty(_voipInfo.UserId))
                {
                    userId = _voipInfo.UserId;
                }
            }

            long userNo;
            bool isConvertOk = long.TryParse(userId, out userNo);
            if (!isConvertOk)
            {
                Logger.Write(LogLevel.ERROR, "GetDeviceUUID: Invalid UserId = " + userId, ENeloErrorCode.APP_ASSERT);
                return Guid.NewGuid().ToString();
            }

            string? uuidInfo = StoreHelperAdapter.GetUserMeta(userNo, "uuid.v2");
            string uuid = "";

            /// UUID + "/" + App_version
            if (!string.IsNullOrEmpty(uuidInfo))
            {
                // The stored value must split on "/" into exactly uuid and version; with build
                // 3.4.7, a value saved under 3.4.1 is reused, but one saved under 3.5.0 is not.
                string[] uuidInfoSplited = uuidInfo.Trim().Split("/", StringSplitOptions.RemoveEmptyEntries);

                /// Reuse the stored UUID only while the first two version levels are unchanged
                if (uuidInfoSplited.Length == 2 && CompareVersionEx(uuidInfoSplited[1], LiteAppEnv.BuildVersion, 2) == 0)
                {
                    uuid = uuidInfoSplited[0];
                }
            }

            // A missing, malformed or outdated entry is replaced by a new GUID saved with the
            // current build version, so later calls on the same build return the same value.
            if (string.IsNullOrEmpty(uuid))
            {
                uuid = Guid.NewGuid().ToString();
                StoreHelperAdapter.SetUserMeta(userNo, "uuid.v2", uuid + "/" + LiteAppEnv.BuildVersion);
            }

            return uuid;
        }

        /// <summary>
        /// Get the UUID of device /account for register and login
        /// </summary>
        /// <param name="userId">if not empty, get uuid of a specific account</param>
        /// <returns></returns>
        public static string GetUUID(string userId = "")
        {
            Logger.Write(LogLevel.DEBUG, "GetUUID " + userId, ENeloErrorCode.APP_ASSERT);
            string uuid = GetDeviceUUID(userId);
            return $"win_{ServerConfig.AppKey}_" + uuid;
        }

        /// <summary>
        /// Whether video conferences are always on: in this version they are, so a conference is
        /// joined even without a microphone.
        /// </summary>
        public static bool IsVideoConferenceForceOn() => true;

        public static bool Webview2IsSupported()
        {
            try
            {
                // An empty version string is treated the same as an exception from the lookup:
                // WebView2 is reported as unavailable.
                var version = Microsoft.Web.WebView2.Core.CoreWebView2Environment.GetAvailableBrowserVersionString();
                if (string.IsNullOrEmpty(version))
                {
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.Write(LogLevel.DEBUG, "Webview2IsSupported " + e.Message, ENeloErrorCode.APP_ASSERT);
                return false;
            }
        }

        public static void DeleteFile(string filePath)
        {
            try
            {
                // Any exception is logged as a warning and not rethrown, so the method returns
                // normally whether or not the file was deleted.
                File.Delete(filePath);
            }
            catch (Exception e)
            {
                Logger.Write(LogLevel.WARN, $"Delete file fail: {e.Message}", ENeloErrorCode.APP_ASSERT);
            }
        }

        public static bool CreateDirectory(string path)
        {
            try
            {
                // Returns true when the directory already exists or was created; any exception is
                // logged and reported as false.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.Write(LogLevel.WARN, $"CreateDirectory failed: {e.Message}", ENeloErrorCode.APP_ASSERT);
                return false;
            }
        }
    }
}
