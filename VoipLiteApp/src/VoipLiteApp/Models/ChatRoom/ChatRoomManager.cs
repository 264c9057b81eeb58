/*
 * Keeps chat room records keyed by channel number and builds call-window titles and HTTP requests
 * from them. InsertChatRoom stores a room and then starts a member query on it. GetVOIPInfo and
 * GetChannelInfo post requests through HttpRequest, using a MessageApiHandler built from the
 * caller's two callbacks. The title methods read a room's title, start time and limit, and
 * GetCallDuration writes a start time back when none can be parsed. Translation calls pass
 * straight through to one TranslatePairs instance.
 */
using VoipLiteApp.Models.Translate;
using VoipLiteApp.Services;
using System;
using System.Collections.Generic;
using System.Text.Json;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using VoipLiteUtilities.Models.Network;
using NeLo2API;
using VoipLiteTransport.Services;

namespace VoipLiteApp.Models.ChatRoom
{
    /// <summary>
    /// Manage chat room information(room title etc)
    /// </summary>
    public class ChatRoomManager
    {
        /// <summary>
        /// Sorted by channel number; a later insert for the same channel replaces the earlier
        /// record.
        /// </summary>
        private readonly SortedDictionary<long, ChatRoomInfo> _chatRoomInfo = new();

        private readonly TranslatePairs _translatePairs = new();
        public TranslatePairs TranslatePairs => _translatePairs;

        public bool isChannelExist(long channel)
        {
            return _chatRoomInfo.ContainsKey(channel);
        }

        /// <summary>
        /// Returns null for an unknown channel instead of throwing.
        /// </summary>
        public ChatRoomInfo GetChatRoomInfo(long channel)
        {
            if (isChannelExist(channel))
                return _chatRoomInfo[channel];
            else
                return null;
        }

        /// <summary>
        /// The room is stored before its member query is started with an empty list, so it can
        /// already be looked up while that query runs.
        /// </summary>
        public void InsertChatRoom(long channel, ChatRoomInfo chatRoom)
        {
            _chatRoomInfo[channel] = chatRoom;

            var emptyList = new List<long>();
            chatRoom.QueryChannelMember(emptyList);
        }

        /// <summary>
        /// Returns false when the channel was not stored, so callers can tell whether anything was
        /// removed.
        /// </summary>
        public bool EraseChatRoom(long channel)
        {
            if (isChannelExist(channel))
            {
                _chatRoomInfo.Remove(channel);
                return true;
            }

            return false;
        }    

        /// <summary>
        /// Every early return below logs and then returns without calling either callback. A caller
        /// waiting on one therefore hears nothing for an unknown channel, a missing resource id or
        /// a bad URL.
        /// </summary>
        public void GetVOIPInfo(long channelNo, 
                      Action<string> responseDelegateInfo, Action< HttpHead.RequestStatus, string> errorDelegateInfo)
        {
            if (!isChannelExist(channelNo))
            {
                Logger.Write(LogUtil.LogLevel.ERROR, $"GetVOIPInfo: Channel doesn't exist {channelNo}", ENeloErrorCode.ERR_MEDIA);
                return;
            }

            var chatRoomInfo = GetChatRoomInfo(channelNo);
            if (chatRoomInfo == null)
            {
                Logger.Write(LogUtil.LogLevel.INFO, $"GetVOIPInfo: chatRoomInfo({channelNo}) is null, it should be init and insert!", ENeloErrorCode.ERR_MEDIA);
                return;
            }

            RequestMeetingIDParam request;
            request = default(RequestMeetingIDParam);

            // The meeting context's category and instance code are narrowed to int; a context
            // whose setters were never called reports -1 for both.
            request.resourceId = chatRoomInfo.LinkMeetingCtx.ResourceId();
            request.category = (int)chatRoomInfo.LinkMeetingCtx.Category();
            request.instanceCode = (int)chatRoomInfo.LinkMeetingCtx.Instancecode();

            // The request is not sent when the meeting has no resource id.
            if (string.IsNullOrEmpty(request.resourceId))
            {
                Logger.Write(LogUtil.LogLevel.INFO, "GetVOIPInfo: request.resourceId is null or empty.", ENeloErrorCode.ERR_MEDIA);
                return;
            }

            var urlString = MessageApi.GetVoipInfoApi;
            var httpHead = new HttpHead();
            if (!httpHead.TryCreateUri(urlString))
            {
                Logger.Write(LogUtil.LogLevel.INFO, "GetVOIPInfo: invalid uri " + urlString, ENeloErrorCode.ERR_MEDIA);
                return;
            }

            httpHead.VerbType = HttpHead.VerbTypes.VERB_TYPE_POST;
            httpHead.PayLoad = request;

            // Both callbacks are wrapped in one handler that the request call reports to.
            HttpRequest.SendApiRequestSync(httpHead, new MessageApiHandler(responseDelegateInfo, errorDelegateInfo));
        }

        public void GetChannelInfo(string channelId,
                      Action<string> responseDelegateInfo, Action<HttpHead.RequestStatus, string> errorDelegateInfo)
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, $"GetChannelInfo channelId {channelId} in {_chatRoomInfo.Count} room");

            RequestCallChannelInfoParam request;
            request = default(RequestCallChannelInfoParam);

            // The id arrives as text and must parse as a 64-bit number. For example, "12345"
            // becomes 12345, while "abc" is logged and the method returns without calling either
            // callback.
            if (!Int64.TryParse(channelId, out var nChannelId))
            {
                Logger.Write(LogUtil.LogLevel.INFO, "GetChannelInfo invalid channelId - " + channelId);
                return;
            }

            request.channelNo = nChannelId;
            request.serviceId = ConfigEnv.ServiceId;
            // Asks for an acknowledgement and no recent messages, with read time and message
            // number left at zero.
            request.ack = true;
            request.recentMessageCount = 0;
            request.readUpdateTime = 0;
            request.messageNo = 0;

            var urlString = MessageApi.GetChannelInfo;
            var httpHead = new HttpHead();
            if (!httpHead.TryCreateUri(urlString))
            {
                Logger.Write(LogUtil.LogLevel.INFO, "GetChannelInfo: invalid uri " + urlString);
                return;
            }

            httpHead.VerbType = HttpHead.VerbTypes.VERB_TYPE_POST;
            httpHead.PayLoad = request;

            HttpRequest.SendApiRequestSync(httpHead, new MessageApiHandler(responseDelegateInfo, errorDelegateInfo));
        }

        /// <summary>
        /// Starts from the localized meeting-link label, and a non-null custom title replaces it.
        /// Otherwise chat rooms, single rooms and link meetings supply their own title, and any
        /// other room keeps the label. An empty result is logged but still returned.
        /// </summary>
        public string GetStringForTitle(ref ChatRoomInfo chatRoomInfo, string customTitle = null)
        {            
            string meetingTitle = ResourceManager.GetValueByUid("meeting_link_menu");

            if (customTitle != null)
            {
                meetingTitle = customTitle;
            }
            else if (chatRoomInfo.IsChatRoom() || chatRoomInfo.IsSingleRoom() || chatRoomInfo.IsLinkMeeting())
            {
                meetingTitle = chatRoomInfo.GetTitle(false, 0);                
            }

            if (string.IsNullOrEmpty(meetingTitle)) 
            {
                Logger.Write(LogUtil.LogLevel.ERROR, $"GetStringForTitle Title is empty, number of room: {_chatRoomInfo.Count}");
            }

            return meetingTitle;
        }

        /// <summary>
        /// GcStartTime holds milliseconds since the Unix epoch, while the result is in whole
        /// seconds. For example, a stored start of 1,000,000 ms with the clock at 1,125 s gives
        /// 1,125 - 1,000 = 125.
        /// </summary>
        public long GetCallDuration(ref ChatRoomInfo chatRoomInfo)
        {
            string timeCallStarted = chatRoomInfo.MMExtraInfo.GcStartTime;
            long currentTime = (long)(DateTime.UtcNow.Subtract(DateTime.UnixEpoch).TotalSeconds);

            // A missing or unparsable start is replaced by the current time and written back to
            // the room. This call then returns 0, and later calls count from this moment.
            if (string.IsNullOrEmpty(timeCallStarted) || !long.TryParse(timeCallStarted, out long timeStart))
            {
                timeStart = currentTime * 1000;
                chatRoomInfo.MMExtraInfo.GcStartTime = timeStart.ToString();
            }

            currentTime -= (timeStart / 1000);

            return currentTime;
        }

        public string GetTimeStringForTitle(ref ChatRoomInfo chatRoomInfo, string customTitle = null)
        {
            string meetingTitle = GetStringForTitle(ref chatRoomInfo, customTitle);
            // A title longer than 50 characters keeps its first 48 and gains "...", so a
            // 60-character title becomes 51 characters.
            if (meetingTitle != null && meetingTitle.Length > 50)
            {
                meetingTitle = meetingTitle.Substring(0, 48);
                meetingTitle += "...";
            }

            // Runs after the length check above, which skips a null title.
            if (string.IsNullOrEmpty(meetingTitle))
            {
                Logger.Write(LogUtil.LogLevel.ERROR, $"GetTimeStringForTitle meetingTitle is empty, number of room: {_chatRoomInfo.Count}");
            }

            long currentTime = GetCallDuration(ref chatRoomInfo);
            string timeString = "";
  
            TimeSpan diff = TimeSpan.FromSeconds(currentTime);
            // For example, 3,725 seconds has an hours part of 1 and shows as 01:02:05, while 125
            // seconds shows as 02:05.
            if (diff.Hours > 0)
            {
                timeString = diff.ToString(@"hh\:mm\:ss");
            }
            else
            {
                timeString = diff.ToString(@"mm\:ss");
            }

            string callLimitMin = chatRoomInfo.MMExtraInfo.LimitMin;

            // A non-empty LimitMin replaces %ld in the localized remaining-time text, which is
            // added after the duration. Without it the title is only the name and the duration.
            if (!string.IsNullOrEmpty(callLimitMin))
            {
                //translation
                string remaining = ResourceManager.GetValueByUid("v2_free_group_call_remaining_title").Replace("%ld", callLimitMin);
                return string.Format("{0} ({1}) - {2}", meetingTitle, timeString, remaining);
            }

            return string.Format("{0} ({1})", meetingTitle, timeString);
        }

        public void LoadTranslatePairs()
        {
            _translatePairs.Load();
        }

        public List<TranslateLanguage> GetTranslatePairs()
        {
            return _translatePairs.Get();
        }
        public string GetAutoTranslateName(string key)
        {
            return _translatePairs.GetAutoTranslateName(key);
        }

        public string GetAutoTranslateKey(string value)
        {
            return _translatePairs.GetAutoTranslateKey(value);
        }

        /// <summary>
        /// TranslatePairs always receives a fresh empty list, so the out list holds only what this
        /// load adds.
        /// </summary>
        public bool LoadAutoTranslateList(out List<string> translateList)
        {
            translateList = new List<string>();

            return _translatePairs.LoadAutoTranslateList(ref translateList);
        }

        public void UpdateTranslatorConfigData(List<Translator> translators)
        {
            _translatePairs.UpdateTranslatorConfigData(translators);
        }
    }
}
