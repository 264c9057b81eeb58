/*
 * Handles JSON command messages delivered to OnVoipMessage and turns them into shared application
 * state, HTTP lookups and main-view messages for a VoIP client window; the named-pipe server is
 * created with this instance as its handler, and replies go out through the named-pipe client.
 * Configuration commands write LiteAppEnv, the shared VoipInfo and HttpRequest settings, while
 * join and call commands run GetVOIPInfo, which fills a ChatRoomInfo from cached payloads or
 * server requests and then asks the main view to open a preview or call screen. The "my_contact",
 * "channel_info" and "voip_info" payloads are only stored, and the next GetVOIPInfo run consumes
 * and clears them. The IVoipEvent callbacks pass call-state changes on to MeetingStateManager.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.UI.Dispatching;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using System.Threading.Tasks;
using VoipLiteApp.Models;
using VoipLiteTransport.Services;
using VoipLiteUtilities;
using VoipLiteUtilities.Models;
using VoipLiteUtilities.LogUtil;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.Services.Voip;
using PlanetKitAPI;
using VoipAppUtilities;
using WmeetAdapter;
using VoipLiteUtilities.Models.Network;
using static VoipLiteUtilities.Models.VoipInfo;
using VoipLiteApp.Services;
using NeLo2API;
using Voip.Services.VOIP;
using VoipLiteApp.Services.EventCenter;
using VoipLiteApp.Models.Participant;
using System.Web;

namespace VoipLiteApp.ViewModels
{
    /// <summary>
    /// View model that owns the process-level wiring between incoming command messages, the shared
    /// VoipInfo state and the main view. All of its collaborators come from Ioc.Default in field
    /// initializers, so they are resolved before the constructor body runs and must already be
    /// registered at that point.
    /// </summary>
    [RegisterWithIoc(InstanceMode.Transient)]
    public class MainViewModel : ObservableObject, IVoipEvent
    {
        /// <summary>
        /// Raised at the end of UpdateConfigData, whether or not the configuration was applied, so
        /// subscribers can start the calling engine only after configuration and pipes are in
        /// place.
        /// </summary>
        public event Action InitPlanetKitEvent;

        /// <summary>
        /// Shared call state read and written by nearly every handler here. It is not null-checked
        /// anywhere in this class, so the container must supply it.
        /// </summary>
        private readonly VoipInfo _voipInfo =
            Ioc.Default.GetService<VoipInfo>();

        private readonly VoipLiteMonitor _voipLiteMonitor =
            Ioc.Default.GetService<VoipLiteMonitor>();

        private readonly NamedPipeClient _transportClientVoipApp =
            Ioc.Default.GetService<NamedPipeClient>();

        /// <summary>
        /// Created lazily by InitNamedPipe on its first call and left null until then, which is why
        /// Release stops it through a null-conditional call.
        /// </summary>
        private VoipLiteTransport.Services.NamedPipeServer _transportServerVoipApp;

        private readonly ChatRoomManager _chatRoomMgr =
            Ioc.Default.GetService<ChatRoomManager>();

        private readonly Services.MeetingStateManager _meetingStateMgr =
            Ioc.Default.GetService<Services.MeetingStateManager>();

        private readonly VoipLiteApp.Models.Participant.ProfileCard _myProfile =
            Ioc.Default.GetService<VoipLiteApp.Models.Participant.ProfileCard>();

        private readonly ParticipantDataMgr _participantDataMgr =
            Ioc.Default.GetService<ParticipantDataMgr>();

        /// <summary>
        /// True after a make_call or receive_call command and false after join_conference.
        /// SetChannelInfo uses it to skip fetching a meeting link, and HandleOneAppNotification
        /// uses it to ignore refresh requests during a one-to-one call.
        /// </summary>
        private bool _isSingleCall;

        private readonly IDispatcherQueue _dispatcherQueue =
            Ioc.Default.GetService<IDispatcherQueue>();

        /// <summary>
        /// Fixes the video aspect mode, starts network monitoring and initializes statistics before
        /// any configuration has arrived, so these steps see the LiteAppEnv values that exist at
        /// construction time.
        /// </summary>
        public MainViewModel()
        {
            Logger.Write(LogLevel.DEBUG, "MainViewModel init");
            _voipInfo.VideoDisplayMode = VideoAspectRatioMode.Origin;
            Logger.Write(LogLevel.DEBUG, "MainViewModel start monitor network");
            _voipLiteMonitor.StartNetworkEvent();

            //Wmeet init

            Logger.Write(LogLevel.DEBUG, "MainViewModel wmeet init");
            // Maps the service release type to a statistics brand. Only the four listed types have
            // entries, so the lookup below throws KeyNotFoundException if LiteAppEnv.SvcType holds
            // any other value when the constructor runs.
            Dictionary<ServiceReleaseType, Wmeet_Statistics_Brand_Adt> stasticSvcTypes =
            new Dictionary<ServiceReleaseType, Wmeet_Statistics_Brand_Adt>()
            {
                { ServiceReleaseType.ServiceTypeNCS, Wmeet_Statistics_Brand_Adt.WMEET_ST_BRAND_WORKS },
                { ServiceReleaseType.ServiceTypeEvraRo, Wmeet_Statistics_Brand_Adt.WMEET_ST_BRAND_LW },
                { ServiceReleaseType.ServiceTypeRenlarenWORKS, Wmeet_Statistics_Brand_Adt.WMEET_ST_BRAND_NW },
                { ServiceReleaseType.ServiceTypePublicRenlarenWORKS, Wmeet_Statistics_Brand_Adt.WMEET_ST_BRAND_GOVWORKS },
            };
            // An empty or null build version is replaced by a fixed placeholder, so the statistics
            // call always gets a non-empty version string.
            string buildVersion = !string.IsNullOrEmpty(LiteAppEnv.BuildVersion) ? LiteAppEnv.BuildVersion : "0.0.0.0000";
            // Statistics are not initialized for the public service type, which leaves three
            // reachable dictionary keys. SetPathAnnotation still runs for every service type.
            if (LiteAppEnv.SvcType != ServiceReleaseType.ServiceTypePublicRenlarenWORKS)
            {
                VoipWmeetUtilities.WmeetStatisticInitialize(stasticSvcTypes[LiteAppEnv.SvcType], buildVersion, LiteAppEnv.IsEnvAlpha(), LiteAppEnv.IsEnvWorks());
            }
            VoipWmeetUtilities.SetPathAnnotation(VoipConfig.GetDownloadsFolderPath());

            Logger.Write(LogLevel.DEBUG, "MainViewModel init Done");
        }

        /// <summary>
        /// Tears down in the reverse order of setup: network monitoring, then the client join
        /// thread, then the server pipe (null if InitNamedPipe never ran), then statistics.
        /// </summary>
        public void Release()
        {
            _voipLiteMonitor.StopNetworkEvent();
            _transportClientVoipApp?.CancelJoinTransportThread();
            _transportServerVoipApp?.Stop();
            VoipWmeetUtilities.WmeetStatisticUnInitialize();
        }

        /// <summary>
        /// Uses SendOnCurrentThread, which the other hang-up path (HandleMessageHangupAllCommand)
        /// does not; the hang-up-all request is handed over on the calling thread.
        /// </summary>
        public void HangupByParentProcessExit()
        {
            Logger.Write(LogLevel.INFO, "Hangup all by parent process exit - channel ID: " + _voipInfo.ChannelId);
            MessageManager.SendOnCurrentThread(new MainViewMessage(MainViewActionType.HangUpAllVoip));
        }

        /// <summary>
        /// Posts the JSON built by VoipLiteInfo with the "voiplite_ready" tag. It is sent after
        /// each configuration pass, and nothing is sent if the client pipe could not be resolved.
        /// </summary>
        public void NotifyVoipLiteReady()
        {
            _transportClientVoipApp?.PostMessage(VoipLiteInfo(), "voiplite_ready");
        }

        public void NotifyVoipLiteDebug()
        {
            _transportClientVoipApp?.PostMessage(VoipLiteInfo(), "voiplite_debug");
        }

        /// <summary>
        /// Turns video on and moves the meeting state to video dialing before asking the main view
        /// to show the dialing screen for the current peer and channel.
        /// </summary>
        private void VideoDialing()
        {
            _voipInfo.IsVideoOn = true;
            _meetingStateMgr.DialingVideoSingleCall();
            Logger.Write(LogLevel.INFO, $"VideoDialing peer ID: {_voipInfo.PeerId}");
            MessageManager.Send(new MainViewMessage(MainViewActionType.CreateVideoDialingLaunchView) { PeerId = _voipInfo.PeerId, ChannelNo = _voipInfo.ChannelNo });
        }

        private void AudioDialing()
        {
            _voipInfo.IsVideoOn = false;
            Logger.Write(LogLevel.INFO, $"AudioDialing peer ID: {_voipInfo.PeerId}");
            MessageManager.Send(new MainViewMessage(MainViewActionType.CreateAudioDialingLaunchView) { PeerId = _voipInfo.PeerId, ChannelNo = _voipInfo.ChannelNo });
        }

        /// <summary>
        /// Stores the caller as the peer and picks the view type from isVideoCall. For example,
        /// isVideoCall false sets IsVideoOn to false and sends CreateAudioReceivingLaunchView. The
        /// initial value is always overwritten by one of the two branches.
        /// </summary>
        private void ReceivingIncommingCall(bool isVideoCall, string peerUserId, string ccParam)
        {
            _voipInfo.PeerId = peerUserId;
            MainViewActionType callType = MainViewActionType.CreateVideoReceivingLaunchView;
            if (isVideoCall)
            {
                _voipInfo.IsVideoOn = true;
                Logger.Write(LogLevel.INFO, $"ReceivingIncommingCall (video) peer ID: {peerUserId}");
                callType = MainViewActionType.CreateVideoReceivingLaunchView;
            }
            else
            {
                _voipInfo.IsVideoOn = false;
                Logger.Write(LogLevel.INFO, $"ReceivingIncommingCall (audio) peer ID: {peerUserId}");
                callType = MainViewActionType.CreateAudioReceivingLaunchView;
            }

            // The view message is sent from the UI thread because this method runs inside the
            // GetVOIPInfo success callback, which may execute on a non-UI thread.
            _dispatcherQueue.RunOnUIThread(() =>
            {
                MessageManager.Send(new MainViewMessage(callType, peerUserId, ccParam) { ChannelNo = _voipInfo.ChannelNo });
            });
        }

        /// <summary>
        /// Copies the quality limit and both bandwidth caps from the policy JSON. If parsing fails,
        /// the earlier limits stay in place.
        /// </summary>
        private void HandleMessagePolicyCommand(VoipMessage msg)
        {
            Logger.Write(LogLevel.INFO, "Handle config data: " + msg.Data);
            if (JsonUtil.TryParseJson<MessagePolicy>(msg.Data, out var policy))
            {
                _voipInfo.VoipQualilyLimit = policy.VoipQualilyLimit;
                _voipInfo.VoipUpBandWidth = policy.VoipUpBandWidth;
                _voipInfo.VoipDownBandWidth = policy.VoipDownBandWidth;
            }
        }

        /// <summary>
        /// Handles the "hangup_all" action by broadcasting HangUpAllVoip through the ordinary
        /// MessageManager.Send path.
        /// </summary>
        private void HandleMessageHangupAllCommand()
        {
            Logger.Write(LogLevel.DEBUG, "HandleMessageHangupAllCommand " + _voipInfo.ChannelId);
            MessageManager.Send(new MainViewMessage(MainViewActionType.HangUpAllVoip));
        }

        /// <summary>
        /// A payload that does not parse as ConfigurationData is dropped after the length log. In
        /// that case no configuration is applied and no ready notification is sent.
        /// </summary>
        private void HandleConfigDataCommandMsg(string msg)
        {
            Logger.Write(LogLevel.DEBUG, "HandleConfigDataCommandMsg length: " + (msg?.Length ?? 0));
            if (JsonUtil.TryParseJson<ConfigurationData>(msg, out var tempConfigData))
            {
                HandleConfigDataCommand(tempConfigData);
            }
        }

        /// <summary>
        /// Applies a full configuration in a fixed order: app info (service type, language), hosts
        /// (environment), theme, admin settings, preferences, translators, lab features, IP
        /// restriction and proxy. The named pipes are then opened, user info is set, and readiness
        /// is reported last, so the host only hears "voiplite_ready" after all state has been
        /// written.
        /// </summary>
        private void HandleConfigDataCommand(ConfigurationData configData)
        {
            Logger.Write(LogLevel.DEBUG, "Handle config data");
            UpdateAppInfo(configData.AppInfo);
            UpdateHosts(configData.Hosts);
            UpdateTheme(configData.AdminConfig.Theme);
            UpdateAdminConfig(configData.AdminConfig);
            UpdatePreferences(configData.Preferences);
            UpdateTranslators(configData.Translators);
            // Each lab setting is applied on its own, in list order. If a feature key appears
            // twice, the later entry wins.
            for (int i = 0; i < configData.LabSettings.Count; i++)
            {
                UpdateLabSetting(configData.LabSettings[i]);
            }
            UpdateIpRestricted(configData.IPRestricted);
            UpdateProxyData(configData.ProxyInfo);
            // Pipe names are built from LiteAppEnv values, and this step runs after UpdateAppInfo
            // and UpdateHosts have written LiteAppEnv in this pass.
            InitNamedPipe();
            UpdateUserInfo(configData.UserInfo);

            // The literal app version "VoipLiteInit" sets the init flag. Any other version leaves
            // the flag as it was rather than clearing it.
            if (configData.AppInfo.AppVersion == "VoipLiteInit")
            {
                _voipInfo.IsVoipLiteInit = true;
            }
            NotifyVoipLiteReady();
        }

        /// <summary>
        /// Creates, connects and starts the server pipe only once per instance. The client pipe, in
        /// contrast, reconnects on every call, so a repeated configuration pass reconnects to the
        /// host but never creates a second server.
        /// </summary>
        private void InitNamedPipe()
        {
            if (_transportServerVoipApp == null)
            {
                _transportServerVoipApp = new VoipLiteTransport.Services.NamedPipeServer(this);

                // Pipe names follow the pattern prefix, brand, underscore, environment string, for
                // example "VoipLiteClient_" + GetBrandSimplify() + "_" + GetAppEnvStr(). The
                // client pipe below uses the same pattern with the "OneAppHost_" prefix, so both
                // ends agree as long as LiteAppEnv is the same.
                var voipLiteNamedPipe = "VoipLiteClient_" + LiteAppEnv.GetBrandSimplify() + "_" + LiteAppEnv.GetAppEnvStr();
                Logger.Write(LogLevel.INFO, $"InitNamedPipe voipLiteNamedPipe {voipLiteNamedPipe}");

                _transportServerVoipApp.Connect(voipLiteNamedPipe);
                _transportServerVoipApp.Start();
            }

            var oneAppNamedPipe = "OneAppHost_" + LiteAppEnv.GetBrandSimplify() + "_" + LiteAppEnv.GetAppEnvStr();
            Logger.Write(LogLevel.INFO, $"InitNamedPipe oneAppNamedPipe {oneAppNamedPipe}");

            _transportClientVoipApp?.Connect(oneAppNamedPipe);
        }

        private string VoipLiteInfo()
        {
            // Set version
            Version versionInfo = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            VoipLiteInfo voipLiteInfo = new VoipLiteInfo()
            {
                Version = $"v{versionInfo.Major}.{versionInfo.Minor}.{versionInfo.Build}.{versionInfo.Revision}"
            };
            // IncludeFields makes System.Text.Json serialize public fields as well as properties,
            // so a Version stored as a field still appears in the output.
            string jsonString = JsonSerializer.Serialize(voipLiteInfo, new JsonSerializerOptions() { IncludeFields = true });
            Logger.Write(LogLevel.DEBUG, $"VoipLiteInfo: {jsonString} " + _voipInfo.ChannelId);

            return jsonString;
        }

        /// <summary>
        /// Starts a group conference. The payload must parse and a user id must already be set (by
        /// config_data or login); otherwise the command is logged and dropped, and no view is
        /// opened.
        /// </summary>
        private void HandleJoinCommand(VoipMessage msg)
        {
            Logger.Write(LogLevel.INFO, "handle join command");

            if (!JsonUtil.TryParseJson<ConferenceInfo>(msg.Data, out ConferenceInfo conference))
            {
                Logger.Write(LogLevel.ERROR, "HandleJoinCommand parse fail");
                return;
            }

            // The single-call flag is cleared before the user-id check, so even a rejected join
            // takes the instance out of single-call mode.
            _isSingleCall = false;
            _voipInfo.PlanetServiceId = ConfigEnv.PlanetServiceId;
            if (string.IsNullOrEmpty(_voipInfo.UserId))
            {
                Logger.Write(LogLevel.ERROR, "Join command cant handle with invalid User id. Pls login first");
                return;
            }

            // The conference fields are copied into VoipInfo before GetVOIPInfo runs, because that
            // method and its callbacks read ChannelId, ChannelNo and IsChatRoomVisible from
            // VoipInfo.
            _voipInfo.UserIdNo = _voipInfo.UserId;
            _voipInfo.ChannelId = conference.ChannelId;

            _voipInfo.MeetingFullUrl = conference.MeetingUrl;
            _voipInfo.InitialMicClose = conference.InitialMicClose;
            _voipInfo.IsChatRoomVisible = conference.IsChatRoomVisible;
            _voipInfo.IsVideo = conference.IsVideo;
            // The preview callback only runs when the meeting URL is empty. With a URL,
            // GetVOIPInfo drops the callback and SetVOIPInfo opens the preview instead.
            GetVOIPInfo(_voipInfo.ChannelId, _voipInfo.MeetingFullUrl, () =>
            {
                MessageManager.SendOnCurrentThread(new MainViewMessage(MainViewActionType.CreatePreviewView));
            });
        }

        /// <summary>
        /// Builds a LinkMeeting from a meeting URL's query string. It returns null for an empty URL
        /// or when no resourceId is found, and callers then keep any context they already had.
        /// </summary>
        private LinkMeeting GetMeetingLinkCtx(string meetingUrl)
        {
            if (string.IsNullOrEmpty(meetingUrl))
            {
                Logger.Write(LogLevel.WARN, $"GetMeetingLinkCtx meetingUrl is null or empty! (channelId={_voipInfo.ChannelId})");
                return null;
            }

            LinkMeeting linkCtx = new LinkMeeting();
            linkCtx.SetUrl(meetingUrl);

            // The Uri constructor needs an absolute URI, and ParseQueryString decodes the query
            // into name/value pairs.
            Uri uri = new Uri(meetingUrl);
            NameValueCollection query = HttpUtility.ParseQueryString(uri.Query);
            string link = query["link"];
            // A URL that wraps another link in its "link" parameter is unwrapped one level. All
            // later keys are read from the inner URL's query, and the outer query's other keys are
            // ignored.
            if (!string.IsNullOrEmpty(link))
            {
                // Get original joinlink from URL "link" parameter
                Uri origginalUri = new Uri(link);
                query = HttpUtility.ParseQueryString(origginalUri.Query);
            }

            string resourceId = query["resourceId"];
            if (string.IsNullOrEmpty(resourceId))
            {
                Logger.Write(LogLevel.WARN, $"GetMeetingLinkCtx resourceId is null or empty! (channelId={_voipInfo.ChannelId})");
                return null;
            }

            linkCtx.SetResourceId(resourceId);
            // The optional numeric keys are applied only when they parse. For example,
            // "category=abc" leaves the category unset instead of failing the whole context.
            if (int.TryParse(query["translatorMode"], out int translatorMode))
            {
                linkCtx.SetTranslatorMode(translatorMode);
            }
            if (long.TryParse(query["category"], out long category))
            {
                linkCtx.SetCategory(category);
            }
            if (long.TryParse(query["tenantId"], out long tenantId))
            {
                linkCtx.SetTenantid(tenantId);
            }
            if (long.TryParse(query["instanceCode"], out long instanceCode))
            {
                linkCtx.SetInstancecode(instanceCode);
            }

            return linkCtx;
        }

        /// <summary>
        /// Resolves channel and VoIP details for a channel id and then opens the right view. A
        /// channel id that is not a long aborts before any chat room is cached. A non-empty
        /// meetingUrl selects the link-meeting path, where SetVOIPInfo creates the preview and
        /// actionWhenSuccess is discarded. Under IP restriction the callback runs immediately with
        /// no channel lookup. Otherwise channel info comes from the cached "channel_info" payload
        /// or from the server.
        /// </summary>
        private void GetVOIPInfo(string channelId, string meetingUrl, Action actionWhenSuccess)
        {
            // Applies the cached "my_contact" payload and clears it. If nothing was cached, the
            // empty text fails to parse and SetMyContactInfo fetches the profile card from the
            // server with a synchronous request.
            SetMyContactInfo(_voipInfo.MyContactInfoCached);
            _voipInfo.MyContactInfoCached = "";

            Logger.Write(LogLevel.DEBUG, $"GetChannelInfo channelId: {channelId}, meetingUrl: {meetingUrl}");

            if (!long.TryParse(channelId, out var channelNo))
            {
                Logger.Write(LogLevel.ERROR, $"GetChannelInfo invalid channelId: {channelId}");
                return;
            }

            ChatRoomInfo channelInfo = new ChatRoomInfo();
            channelInfo.ChannelNo = channelNo;
            channelInfo.ChannelId = channelId;
            // The chat room is registered under its number first, so that the later asynchronous
            // callbacks (SetVOIPInfo, GetMeetingLink) can look it up with GetChatRoomInfo.
            _chatRoomMgr.InsertChatRoom(channelNo, channelInfo);

            if (!string.IsNullOrEmpty(meetingUrl))
            {
                LinkMeeting linkCtx = GetMeetingLinkCtx(meetingUrl);
                if (linkCtx != null)
                {
                    channelInfo.LinkMeetingCtx = linkCtx;
                }

                if (!string.IsNullOrEmpty(_voipInfo.VoipInfoCached))
                {
                    SetVOIPInfo(_voipInfo.VoipInfoCached, channelNo);
                    _voipInfo.VoipInfoCached = "";
                }
                else
                {
                    RequestVOIPInfo(channelNo);
                }
                // Setting the callback to null here means that on the link path the IP-restricted
                // branch and SetChannelInfo run without a success action.
                actionWhenSuccess = null;
            }

            if (_voipInfo.IPRestricted.IsAccessRestricted)
            {
                actionWhenSuccess?.Invoke();
                return;
            }

            // A cached channel payload is used once and then cleared, so the next call goes to the
            // server. SetChannelInfo is started without being awaited, so this method returns at
            // its first await.
            if (!string.IsNullOrEmpty(_voipInfo.ChannelInfoCached))
            {
                SetChannelInfo(channelInfo, _voipInfo.ChannelInfoCached, meetingUrl, actionWhenSuccess);
                _voipInfo.ChannelInfoCached = "";
                return;
            }

            RequestChannelInfo(channelInfo, meetingUrl, actionWhenSuccess);
        }

        /// <summary>
        /// Parses channel JSON into the chat room, sets the meeting URL, and queues the success
        /// callback on the UI thread before any link resolution. The view therefore opens without
        /// waiting for the HTTP lookups below.
        /// </summary>
        private async Task SetChannelInfo(ChatRoomInfo channelInfo, string jsonInfo, string meetingUrl, Action actionWhenSuccess)
        {
            Logger.Write(LogLevel.DEBUG, "SetChannelInfo result " + jsonInfo);
            ChatRoomInfo.Parse(jsonInfo, ref channelInfo, false);
            SetVoipMeetingUrl(channelInfo);
            _dispatcherQueue.RunOnUIThread(() => actionWhenSuccess?.Invoke());

            // The link context source is chosen in order: the voip link when no meeting URL was
            // given, then the short meeting link, and otherwise the given meeting URL. Both links
            // are resolved through an HTTP GET, and the resulting URI is parsed.
            if (string.IsNullOrEmpty(meetingUrl) && !string.IsNullOrEmpty(channelInfo.VoipLink))
            {
                var voipLink = await HttpRequest.RequestGetUri(channelInfo.VoipLink);
                SetLinkMeetingContext(ref channelInfo, voipLink);
            }
            else if (string.IsNullOrEmpty(meetingUrl) && !string.IsNullOrEmpty(channelInfo.ShortMeetingLink))
            {
                var shortLink = await HttpRequest.RequestGetUri(channelInfo.ShortMeetingLink);
                SetLinkMeetingContext(ref channelInfo, shortLink);
            }
            else
            {
                LinkMeeting linkCtx = GetMeetingLinkCtx(meetingUrl);
                if (linkCtx != null)
                {
                    channelInfo.LinkMeetingCtx = linkCtx;
                }
            }

            // If neither link filled VoipInfo.MeetingUrl and this is a conference, a meeting link
            // is requested from the server. That request then refreshes the VoIP info in update
            // mode.
            if (string.IsNullOrEmpty(_voipInfo.MeetingUrl) && !_isSingleCall)
            {
                GetMeetingLink(_voipInfo.ChannelNo);
            }
        }

        /// <summary>
        /// Wraps SetChannelInfo as the success handler for the channel lookup. Errors are only
        /// logged, so on failure the success callback never runs and no view is opened.
        /// </summary>
        private void RequestChannelInfo(ChatRoomInfo channelInfo, string meetingUrl, Action actionWhenSuccess)
        {
            Action<string> successDelegate = (result) =>
            {
                SetChannelInfo(channelInfo, result, meetingUrl, actionWhenSuccess);
            };
            Action<HttpHead.RequestStatus, string> errorDelegate = (HttpHead.RequestStatus status, string result) =>
            {
                Logger.Write(LogLevel.ERROR, "GetChannelInfo request error: " + result);
            };

            _chatRoomMgr.GetChannelInfo(channelInfo.ChannelId, successDelegate, errorDelegate);
        }

        /// <summary>
        /// A null URI, for example when link resolution fails, leaves the chat room with an empty
        /// LinkMeeting rather than null. A non-null URI that yields no context leaves the existing
        /// context unchanged.
        /// </summary>
        private void SetLinkMeetingContext(ref ChatRoomInfo channelInfo, Uri fullMeetingUri)
        {
            if (fullMeetingUri != null)
            {
                LinkMeeting linkCtx = GetMeetingLinkCtx(fullMeetingUri.ToString());
                if (linkCtx != null)
                {
                    channelInfo.LinkMeetingCtx = linkCtx;
                }
                return;
            }

            Logger.Write(LogLevel.WARN, "LinkMeetingCtx meetingUrl null!!! " + _voipInfo.ChannelId);
            channelInfo.LinkMeetingCtx = new LinkMeeting();
        }

        /// <summary>
        /// Prefers the short meeting link and falls back to the voip link, which may itself be
        /// empty. An empty result makes SetChannelInfo request a meeting link.
        /// </summary>
        private void SetVoipMeetingUrl(ChatRoomInfo channelInfo)
        {
            if (channelInfo != null)
            {
                if (!string.IsNullOrEmpty(channelInfo.ShortMeetingLink))
                {
                    _voipInfo.MeetingUrl = channelInfo.ShortMeetingLink;
                }
                else
                {
                    _voipInfo.MeetingUrl = channelInfo.VoipLink;
                }
            }
        }

        /// <summary>
        /// Calls the meeting-link API with the channel number and reset flag as the GET payload. A
        /// URI that cannot be built stops the request, and neither callback runs.
        /// </summary>
        private void GetMeetingLink(long channelNo, bool reset = false)
        {
            var param = new RequestGetMeetingLinkParam
            {
                channelNo = channelNo,
                reset = reset,
            };

            // This async lambda is an Action, so the caller does not await it. It parses into the
            // cached chat room, resolves the short link into a link context, and then refreshes
            // the VoIP info in update mode even when the chat room was not found.
            Action<string> successDelegate = async (string result) =>
            {
                Logger.Write(LogLevel.DEBUG, "GetMeetingLink result: " + result);
                var channelInfo = _chatRoomMgr.GetChatRoomInfo(channelNo);
                if (channelInfo != null)
                {
                    ChatRoomInfo.Parse(result, ref channelInfo, true);
                    var shortLink = await HttpRequest.RequestGetUri(channelInfo.ShortMeetingLink);
                    SetLinkMeetingContext(ref channelInfo, shortLink);
                }
                RequestVOIPInfo(channelNo, true);
            };

            Action<HttpHead.RequestStatus, string> errorDelegate = (HttpHead.RequestStatus status, string result) =>
            {
                Logger.Write(LogLevel.ERROR, "GetMeetingLink request error: " + channelNo.ToString());
            };

            HttpHead head = new HttpHead();
            if (!head.TryCreateUri(MessageApi.GetMeetingLinkApi))
            {
                Logger.Write(LogLevel.ERROR, $"GetMeetingLink: invalid uri {MessageApi.GetMeetingLinkApi}");
                return;
            }

            head.VerbType = HttpHead.VerbTypes.VERB_TYPE_GET;
            head.PayLoad = param;
            HttpRequest.SendApiRequestAsync(head, new MessageApiHandler(successDelegate, errorDelegate));
        }

        /// <summary>
        /// The non-participant panel is shown only for a joined room that is neither a single-peer
        /// room nor a link meeting, while the chat room is visible. Every other combination hides
        /// it.
        /// </summary>
        private void UpdateNonParticipantState(ChatRoomInfo channelInfo)
        {
            if (!channelInfo.IsSinglePeerRoom(true) && !channelInfo.IsLinkMeeting() && channelInfo.IsJoined && _voipInfo.IsChatRoomVisible)
            {
                MessageManager.Send(new NonParticipantsMessage() { Type = NonParticipantsMessage.MessageType.Show });
                return;
            }
            MessageManager.Send(new NonParticipantsMessage() { Type = NonParticipantsMessage.MessageType.Hide });
        }

        /// <summary>
        /// Applies VoIP info JSON on the UI thread to the chat room that GetVOIPInfo cached.
        /// Without that cached entry, the data is discarded with a warning.
        /// </summary>
        private void SetVOIPInfo(string voipInfo, long channelNo, bool isUpdate = false)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                Logger.Write(LogLevel.DEBUG, "VoipChatRoomInfor result: " + voipInfo);
                ChatRoomInfo channelInfo = _chatRoomMgr.GetChatRoomInfo(channelNo);
                if (channelInfo == null)
                {
                    Logger.Write(LogLevel.WARN, $"GetMeetingChatRoomInfo channelInfo should be cached first, channelNo: {channelNo}");
                    return;
                }
                ChatRoomInfo.Parse(voipInfo, ref channelInfo, true);
                InitChatRoom(ref channelInfo);
                SetVoipMeetingUrl(channelInfo);
                // The first application (isUpdate false) opens the preview. A refresh instead
                // hides the chat room when the user has not joined it, before the panel state is
                // recomputed.
                if (!isUpdate)
                {
                    MessageManager.SendOnCurrentThread(new MainViewMessage(MainViewActionType.CreatePreviewView));
                }
                else if (!channelInfo.IsJoined)
                {
                    _voipInfo.IsChatRoomVisible = false;
                }
                UpdateNonParticipantState(channelInfo);
            });
        }

        /// <summary>
        /// Sets the channel service type from the link category: internal categories map to
        /// NoneType and external ones to WorksAt. With no link context, or an unknown category, the
        /// existing service type is kept.
        /// </summary>
        private void InitChatRoom(ref ChatRoomInfo chatRoom)
        {
            Logger.Write(LogLevel.DEBUG, "InitChatRoom Title " + chatRoom.RealTitle + " " + _voipInfo.ChannelId);
            Logger.Write(LogLevel.DEBUG, $"InitChatRoom ChannelType {chatRoom.ChannelType}");
            Logger.Write(LogLevel.DEBUG, $"InitChatRoom extraInfo {chatRoom.MMExtraInfo}");
            Logger.Write(LogLevel.DEBUG, $"InitChatRoom bigChannel {chatRoom.LargeRoom}");

            LinkMeeting linkCtx = chatRoom.LinkMeetingCtx;
            if (linkCtx != null)
            {
                switch (linkCtx.GetLinkCategory())
                {
                    case LinkMeeting.LinkCategory.Internal:
                    case LinkMeeting.LinkCategory.InternalChatRoom:
                        chatRoom.ChannelService = ChatRoomInfo.ChannelServiceType.NoneType;
                        break;
                    case LinkMeeting.LinkCategory.External:
                    case LinkMeeting.LinkCategory.ExternalChatRoom:
                        chatRoom.ChannelService = ChatRoomInfo.ChannelServiceType.WorksAt;
                        break;
                    default:
                        Logger.Write(LogLevel.ERROR, $"InitChatRoom invalid LinkCategory {linkCtx.GetLinkCategory()}");
                        break;
                }
            }
        }

        /// <summary>
        /// Fetches VoIP info for a channel and passes isUpdate through to SetVOIPInfo, so a refresh
        /// does not reopen the preview. Errors are only logged.
        /// </summary>
        private void RequestVOIPInfo(long channelNo, bool isUpdate = false)
        {
            Action<string> successDelegate = (string result) =>
            {
                SetVOIPInfo(result, channelNo, isUpdate);
            };
            Action<HttpHead.RequestStatus, string> errorDelegate = (HttpHead.RequestStatus status, string result) =>
            {
                Logger.Write(LogLevel.ERROR, "VoipChatRoomInfor request error: " + result);
            };

            _chatRoomMgr.GetVOIPInfo(channelNo, successDelegate, errorDelegate);
        }

        /// <summary>
        /// Handles the "update_device" action. Payloads that do not parse are ignored.
        /// </summary>
        private void HandleSettingCommand(VoipMessage msg)
        {
            Logger.Write(LogLevel.INFO, "Handle call setting update: " + msg.Data);
            if (JsonUtil.TryParseJson<DeviceInfo>(msg.Data, out var deviceInfo))
            {
                UpdateDeviceSetting(deviceInfo);
            }
        }

        /// <summary>
        /// Runs on the UI thread and accepts only the device types "camera", "micro" and "speaker".
        /// A change message is sent only when the matching update actually switched devices.
        /// Unknown or null types, and updates that return false, send nothing.
        /// </summary>
        private void UpdateDeviceSetting(DeviceInfo deviceInfo)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                string deviceId = deviceInfo.DeviceId;
                string type = deviceInfo.DeviceType;
                VoipLiteApp.Services.Messages.CallSettingUpdateMessage.DeviceType updateType;
                if (type != null && type == "camera")
                {
                    if (!UpdateCameraSetting(deviceId))
                        return;
                    updateType = VoipLiteApp.Services.Messages.CallSettingUpdateMessage.DeviceType.Camera;
                }
                else if (type != null && type == "micro")
                {
                    if (!UpdateMicSetting(deviceId))
                        return;
                    updateType = VoipLiteApp.Services.Messages.CallSettingUpdateMessage.DeviceType.Mic;
                }
                else if (type != null && type == "speaker")
                {
                    if (!UpdateSpeakerSetting(deviceId))
                        return;
                    updateType = VoipLiteApp.Services.Messages.CallSettingUpdateMessage.DeviceType.Speaker;
                }
                else
                {
                    return;
                }
                MessageManager.Send(new VoipLiteApp.Services.Messages.CallSettingUpdateMessage(updateType));
            });
        }

        /// <summary>
        /// Returns false without changing anything when no camera is currently selected, when the
        /// requested id is already selected, or when selection fails. The id is stored in VoipInfo
        /// only after the device manager accepts it.
        /// </summary>
        private bool UpdateCameraSetting(string deviceId)
        {
            var selectedDevice = DeviceManager.VideoDeviceManager().GetSelectCameraInfo();
            if (selectedDevice == null || selectedDevice.GetDeviceUid() == deviceId)
                return false;

            if (!DeviceManager.VideoDeviceManager().SelectCamera(deviceId))
                return false;

            _voipInfo.SelectedCameraId = deviceId;
            return true;
        }

        /// <summary>
        /// Follows the same rules as the camera update, comparing against the selected microphone's
        /// wszID.
        /// </summary>
        private bool UpdateMicSetting(string deviceId)
        {
            var selectedMic = DeviceManager.AudioDeviceManager().GetSelectedMicInfo();
            if (selectedMic == null || selectedMic.wszID == deviceId)
                return false;

            if (!DeviceManager.AudioDeviceManager().SelectMic(deviceId))
                return false;

            _voipInfo.SelectedMicId = deviceId;
            return true;
        }

        /// <summary>
        /// Follows the same rules as the camera update, comparing against the selected speaker's
        /// wszID.
        /// </summary>
        private bool UpdateSpeakerSetting(string deviceId)
        {
            var selectedSpeaker = DeviceManager.AudioDeviceManager().GetSelectedSpeakerInfo();
            if (selectedSpeaker == null || selectedSpeaker.wszID == deviceId)
                return false;

            if (!DeviceManager.AudioDeviceManager().SelectSpeaker(deviceId))
                return false;

            _voipInfo.SelectedSpeakerId = deviceId;
            return true;
        }

        /// <summary>
        /// Stores the user identity and cookies both in VoipInfo and in HttpRequest, so later API
        /// calls carry the session cookies.
        /// </summary>
        private void UpdateUserInfo(UserInfo userInfo)
        {
            Logger.Write(LogLevel.DEBUG, $"UpdateUserInfo UserNo:{userInfo.UserNo} IsGuestLogin:{userInfo.IsGuestLogin} TentId:{userInfo.TentId} DomainId:{userInfo.DomainId}");
            _voipInfo.UserId = userInfo.UserNo;
            _voipInfo.Cookie = userInfo.Cookies;
            _voipInfo.IsGuestLogin = userInfo.IsGuestLogin;
            _voipInfo.TenantId = userInfo.TentId;
            _voipInfo.DomainId = userInfo.DomainId.ToString();
            _voipInfo.Email = userInfo.Email;
            Logger.Write(LogLevel.DEBUG, "UpdateUserInfo HttpRequest Cookie");
            HttpRequest.Cookie = userInfo.Cookies;
            Logger.Write(LogLevel.DEBUG, "UpdateUserInfo done");

            // For guest logins, the profile card's contact and domain numbers are filled from the
            // user id and domain id, and the user's own info is queried by number. A user number
            // that is not a long skips that query and the setting load below.
            if (_voipInfo.IsGuestLogin)
            {
                if (_myProfile != null)
                {
                    if (ulong.TryParse(_voipInfo.UserId, out var contactNo))
                    {
                        _myProfile.ContactNo = contactNo;
                    }
                    else
                    {
                        Logger.Write(LogLevel.ERROR, "UpdateUserInfo UserId is invalid: " + _voipInfo.UserId);
                    }

                    if (int.TryParse(_voipInfo.DomainId, out var domainId))
                    {
                        _myProfile.DomainId = domainId;
                    }
                    else
                    {
                        Logger.Write(LogLevel.ERROR, "UpdateUserInfo DomainId is invalid: " + _voipInfo.DomainId);
                    }
                }

                if (!long.TryParse(userInfo.UserNo, out var userNo))
                {
                    Logger.Write(LogLevel.ERROR, "UpdateUserInfo invalid userNo: " + userInfo.UserNo);
                    return;
                }
                List<long> queryNos = new List<long>();
                queryNos.Add(userNo);
                _participantDataMgr.QueryUserInfo(queryNos, null);
            }

            // The settings load runs after the identity fields are set. It is skipped only by the
            // invalid guest user number return above.
            _voipInfo.UserIdNo = _voipInfo.UserId;
            _voipInfo.LoadVOIPSetting(VoipSettingType.UI);
        }

        /// <summary>
        /// Maps the target string to a service type. For example, "works" selects ServiceTypeNCS,
        /// and an unlisted target leaves SvcType unchanged. It then applies the language to the
        /// app, the statistics utilities and the resource manager, and stores the remaining app
        /// fields in LiteAppEnv.
        /// </summary>
        private void UpdateAppInfo(AppInfo appInfo)
        {
            Logger.Write(LogLevel.DEBUG, "UpdateAppInfo " + appInfo.DeviceLanguage + " - Channel id: " + _voipInfo.ChannelId);
            switch (appInfo.Target)
            {
                case "naverworks":
                    LiteAppEnv.SvcType = ServiceReleaseType.ServiceTypeRenlarenWORKS;
                    break;
                case "works":
                    LiteAppEnv.SvcType = ServiceReleaseType.ServiceTypeNCS;
                    break;
                case "lineworks":
                    LiteAppEnv.SvcType = ServiceReleaseType.ServiceTypeEvraRo;
                    break;
                case "gov_naverworks":
                    LiteAppEnv.SvcType = ServiceReleaseType.ServiceTypePublicRenlarenWORKS;
                    break;
            }
            LiteAppEnv.AcceptLanguage = appInfo.AcceptLanguage;
            LiteAppEnv.DeviceLanguage = appInfo.DeviceLanguage;
            AppLanguage.CurrentLanguage = VoipLiteUtilities.Utilities.ConvertLanguageString(LiteAppEnv.DeviceLanguage);
            VoipWmeetUtilities.SetLanguage(AppLanguage.GetFullNameLang());
            PlanetKitUtilities.SetInitConfig(Logger.LogPath, appInfo.IsJupiterLog);
            VoipLiteApp.Services.ResourceManager.OnLanguageChanged(AppLanguage.CurrentLanguage);
            LiteAppEnv.UserAgent = appInfo.UserAgent;
            LiteAppEnv.AppVersion = appInfo.AppVersion;
            LiteAppEnv.EvraRoProcessId = appInfo.ProcessId;
            LiteAppEnv.BuildVersion = appInfo.BuildVersion;
        }

        private void UpdateTheme(Theme theme)
        {
            Logger.Write(LogLevel.DEBUG, "UpdateTheme " + _voipInfo.ChannelId);
            LiteAppEnv.PrimaryColor = theme.PrimaryColor;
            LiteAppEnv.PrimarySubColor = theme.PrimarySubColor;
            LiteAppEnv.SsTitleBarColor = theme.SsTitleBarColor;
        }

        /// <summary>
        /// Maps the server type to an environment: "beta" and "cb" both give EnvTypeCB, and an
        /// unrecognised value keeps the previous EnvType.
        /// </summary>
        private void UpdateHosts(Hosts hosts)
        {
            LiteAppEnv.DeveloperEnabled = hosts.DeveloperEnabled;
            LiteAppEnv.ApiVersion = hosts.ApiVersion;
            Logger.Write(LogLevel.DEBUG, "UpdateHosts: " + hosts.ServerType + " " + _voipInfo.ChannelId);
            switch (hosts.ServerType)
            {
                case "real":
                    LiteAppEnv.EnvType = EnviromentType.EnvTypeReal;
                    break;
                case "alpha":
                    LiteAppEnv.EnvType = EnviromentType.EnvTypeAlpha;
                    break;
                case "beta":
                case "cb":
                    LiteAppEnv.EnvType = EnviromentType.EnvTypeCB;
                    break;
                case "stage":
                    LiteAppEnv.EnvType = EnviromentType.EnvTypeStage;
                    break;
            }
        }

        /// <summary>
        /// Passes the user info, this device's UUID and the ticket id to the logger's
        /// remote-logging settings.
        /// </summary>
        private void UpdateNelo(UserInfo userInfo, string ticketId)
        {
            Logger.Write(LogLevel.DEBUG, "UpdateNelo " + _voipInfo.ChannelId);
            Logger.UpdateNelo(userInfo, AppUtilities.GetUUID(), ticketId);
        }

        private void UpdateAdminConfig(AdminConfig adminConfig)
        {
            // The plan codes are split on commas with no trimming. For example, "A,B" gives
            // ["A","B"], and an empty string gives one empty entry.
            _voipInfo.DomainPlanCode = new List<string>(adminConfig.DomainPlanCode.Split(','));
            _voipInfo.IsCNoteServiceAuthOn = adminConfig.ServiceAuthOn.CNote;
            Logger.Write(LogLevel.DEBUG, $"UpdateAdminConfig DomainPlanCode:{adminConfig.DomainPlanCode}, " +
                $"ServiceAuthOn.CNote:{adminConfig.ServiceAuthOn.CNote}");
        }

        /// <summary>
        /// Only records the default device ids in VoipInfo. Unlike an update_device command,
        /// nothing is selected on the device managers here.
        /// </summary>
        private void UpdatePreferences(Preferences preferences)
        {
            Logger.Write(LogLevel.DEBUG, "UpdatePreferences");
            _voipInfo.SelectedSpeakerId = preferences.DefaultSpeakerDeviceID;
            _voipInfo.SelectedMicId = preferences.DefaultMicrophoneDeviceID;
            _voipInfo.SelectedCameraId = preferences.DefaultCameraDeviceID;
            _voipInfo.SavePath = preferences.SavePath;
        }

        private void UpdateTranslators(List<Translator> translators)
        {
            _chatRoomMgr.UpdateTranslatorConfigData(translators);
        }

        /// <summary>
        /// Handles the "login" action with the same ConfigurationData shape as config_data, but
        /// applies only the user, init-flag, logging and statistics parts. It opens no pipes and
        /// sends no ready notification.
        /// </summary>
        private void HandleLoginCommand(VoipMessage msg)
        {
            Logger.Write(LogLevel.INFO, "HandleLoginCommand");
            Logger.Write(LogLevel.DEBUG, "msg.Data length=" + (msg.Data?.Length ?? 0));
            if (JsonUtil.TryParseJson<ConfigurationData>(msg.Data, out var tempConfigData))
            {
                UpdateUserInfo(tempConfigData.UserInfo);
                if (tempConfigData.AppInfo.AppVersion == "VoipLiteInit")
                {
                    _voipInfo.IsVoipLiteInit = true;
                }

                UpdateNelo(tempConfigData.UserInfo, tempConfigData.TicketId);
                UpdateWmeetStatisticUserLogin(tempConfigData.UserInfo);
            }
        }

        /// <summary>
        /// Statistics login is reported only when an email is present. The account key is the
        /// SHA-256 of the email, and the domain is the text after the first '@'; with no '@',
        /// IndexOf returns -1 and the whole email is used.
        /// </summary>
        private void UpdateWmeetStatisticUserLogin(UserInfo userInfo)
        {
            Logger.Write(LogLevel.INFO, "UpdateWmeetStatisticUserLogin " + _voipInfo.ChannelId);
            if (!string.IsNullOrEmpty(userInfo.Email))
            {
                string worksLoc = VoipLiteUtilities.Utilities.GetWorksLoc(true);
                string domain_id = userInfo.DomainId.ToString();
                string domain = userInfo.Email.Substring(userInfo.Email.IndexOf('@') + 1);
                string account_id = userInfo.UserNo;
                string user_key = VoipLiteUtilities.Utilities.Sha256(userInfo.Email);

                VoipWmeetUtilities.WmeetStatisticUserLogin(worksLoc, domain_id, domain, account_id, user_key);
            }
        }

        /// <summary>
        /// A card that does not parse is requested from the server, unless it is the server's own
        /// answer (requestWhenUnparsed false), which is only logged.
        /// </summary>
        private void SetMyContactInfo(string msg, bool requestWhenUnparsed = true)
        {
            Logger.Write(LogLevel.DEBUG, "My contact info: " + msg);
            if (JsonUtil.TryParseJson<VoipLiteApp.Models.Participant.ProfileCard>(msg, out var profile))
            {
                _myProfile?.CopyData(profile);
                return;
            }

            // Passing false from the server response handler prevents a fetch loop when the
            // server's own answer does not parse.
            if (requestWhenUnparsed)
                RequestMyProfileCard();
            else
                Logger.Write(LogLevel.ERROR, "RequestMyProfileCard parse fail");
        }

        /// <summary>
        /// Requests the user's own profile card with a POST and waits for the response, so
        /// GetVOIPInfo continues only after this request completes.
        /// </summary>
        private void RequestMyProfileCard()
        {
            HttpHead head = new HttpHead();
            if (!head.TryCreateUri(MessageApi.MyContactInfoApi))
            {
                Logger.Write(LogLevel.ERROR, $"RequestMyProfileCard: invalid uri {MessageApi.MyContactInfoApi}");
                return;
            }

            Action<string> successDelegate = (string result) =>
            {
                SetMyContactInfo(result, requestWhenUnparsed: false);
            };

            // The error body is parsed as JSON so that its "message" value can be logged. Text
            // that is not a JSON object leaves the exception text as the logged error.
            Action<HttpHead.RequestStatus, string> errorDelegate = (HttpHead.RequestStatus status, string result) =>
            {
                if (string.IsNullOrEmpty(result))
                {
                    Logger.Write(LogLevel.DEBUG, "RequestMyProfileCard errorDelegate empty result");
                    return;
                }
                Logger.Write(LogLevel.DEBUG, "RequestMyProfileCard errorDelegate result: " + result);
                JsonObject jsonObj = null;
                string errorMessage = "";
                try
                {
                    jsonObj = JsonNode.Parse(result).AsObject();
                }
                catch (Exception e)
                {
                    errorMessage = "Exception: " + e.ToString();
                }
                if (jsonObj != null && jsonObj.ContainsKey("message"))
                {
                    errorMessage = jsonObj["message"].ToString();
                }
                Logger.Write(LogLevel.ERROR, "RequestMyProfileCard error: " + errorMessage);
            };

            head.VerbType = HttpHead.VerbTypes.VERB_TYPE_POST;
            HttpRequest.SendApiRequestSync(head, new MessageApiHandler(successDelegate, errorDelegate));
        }

        /// <summary>
        /// Handles both "make_call" and "receive_call". Each one sets single-call mode, stores the
        /// peer and channel, marks the chat room visible, and resolves channel info with no meeting
        /// URL, so the callback below runs after channel info has been applied.
        /// </summary>
        private void HandleSingleCallCommand(VoipMessage msg)
        {
            Logger.Write(LogLevel.INFO, "Handle single call: " + msg.Data);
            if (!JsonUtil.TryParseJson<SingleCallInfo>(msg.Data, out var singleCallInfo))
            {
                Logger.Write(LogLevel.INFO, "HandleSingleCallCommand parse json fail");
                return;
            }

            _isSingleCall = true;
            _voipInfo.PeerId = singleCallInfo.PeerId;
            _voipInfo.ChannelId = singleCallInfo.ChannelId;
            _voipInfo.IsChatRoomVisible = true;
            // Outgoing calls ask the view to validate the peer, and the view's answer comes back
            // through HandleSingleCallCommandResult. Incoming calls go straight to
            // ReceivingIncommingCall.
            GetVOIPInfo(singleCallInfo.ChannelId.ToString(), "", () =>
            {
                if (!singleCallInfo.IsReceived)
                {
                    _dispatcherQueue.RunOnUIThread(() =>
                    {
                        List<long> queryNos = new List<long>();
                        // The validation request is sent only when the peer id parses as a long.
                        // Otherwise the outgoing call stops here with no message.
                        if (long.TryParse(singleCallInfo.PeerId, out var peerId))
                        {
                            queryNos.Add(peerId);
                            CallTypes callType = singleCallInfo.IsVideo ? CallTypes.Video : CallTypes.Voice;
                            MessageManager.SendOnCurrentThread(new MainViewMessage(MainViewActionType.CallValidUserID, callType));
                        }
                    });
                }
                else
                {
                    ReceivingIncommingCall(singleCallInfo.IsVideo, singleCallInfo.PeerId, singleCallInfo.CcParam);
                }
            });
        }

        /// <summary>
        /// Continues an outgoing call after the view has validated the peer. Voice and Video start
        /// the matching dialing screen, and any other value does nothing.
        /// </summary>
        public void HandleSingleCallCommandResult(CallTypes _type)
        {
            switch (_type)
            {
                case CallTypes.Voice:
                    AudioDialing();
                    break;
                case CallTypes.Video:
                    VideoDialing();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Forwards the raw member-count payload unparsed to event-center listeners.
        /// </summary>
        private void HandleUpdateMemberCount(VoipMessage msg)
        {
            Logger.Write(LogLevel.DEBUG, "HandleUpdateMemberCount " + msg.Data + " " + _voipInfo.ChannelId);
            MessageManager.Send(new EventCenterMessage(EventMessageType.UpdateMemberCount, msg.Data));
        }

        private void HandleActiveConference()
        {
            Logger.Write(LogLevel.DEBUG, "HandleActiveConference " + _voipInfo.ChannelId);
            MessageManager.Send(new MainViewMessage(MainViewActionType.ActiveConference, ""));
        }

        /// <summary>
        /// Acts only on a notification named "refresh_voip_info". It is ignored in single-call
        /// mode; otherwise the chat-room visibility is taken from IsInput and the VoIP info is
        /// refreshed in update mode.
        /// </summary>
        private void HandleOneAppNotification(VoipMessage msg)
        {
            if (JsonUtil.TryParseJson<OneAppNotification>(msg.Data, out var oanData) && oanData.Name == "refresh_voip_info")
            {
                if (_isSingleCall)
                {
                    return;
                }
                _voipInfo.IsChatRoomVisible = oanData.IsInput;
                RequestVOIPInfo(_voipInfo.ChannelNo, true);
            }
        }

        private void HandleUpdateUnReadMsg(VoipMessage msg)
        {
            if (JsonUtil.TryParseJson<UpdateUnReadMsg>(msg.Data, out var updateUnReadMsg))
            {
                // A positive unread count makes the chat room visible and recomputes the panel. A
                // zero, negative or non-numeric count leaves visibility alone, but the raw count
                // string is still broadcast below.
                if (int.TryParse(updateUnReadMsg.UnReadMsg, out var unReadCount) && unReadCount > 0)
                {
                    _voipInfo.IsChatRoomVisible = true;
                    var channelInfo = _chatRoomMgr.GetChatRoomInfo(_voipInfo.ChannelNo);
                    if (channelInfo != null)
                    {
                        UpdateNonParticipantState(channelInfo);
                    }
                }
                MessageManager.Send(new EventCenterMessage(EventMessageType.UpdateUnreadMsgCount, updateUnReadMsg.UnReadMsg));
            }
        }

        private void UpdateLabSettingMessage(string msg)
        {
            if (JsonUtil.TryParseJson<LabSetting>(msg, out var setting))
            {
                UpdateLabSetting(setting);
            }
        }

        /// <summary>
        /// Three feature keys are recognised, and an unknown key is only logged. The reaction
        /// feature uses ExtraInfo as the sticker root folder, and the last feature passes it as a
        /// dependency path.
        /// </summary>
        private void UpdateLabSetting(LabSetting setting)
        {
            string feature = setting.Feature;
            bool isEnable = setting.IsEnable;
            string extraInfo = setting.ExtraInfo;
            Logger.Write(LogLevel.INFO, $"Update lab setting: {feature}, isEnable:{isEnable}, extraInfo:\"{extraInfo}\"");
            switch (feature)
            {
                case "LabFeature/AnnotationFeature":
                    VoipWmeetUtilities.SetAnnotationEnable(isEnable);
                    MessageManager.Send(new EventCenterMessage(EventMessageType.AnnotationEnableChanged));
                    break;
                case "LabFeature/VoipReactionFeature":
                    _voipInfo.IsVoipReactionEnable = isEnable;
                    _voipInfo.ReactionStickerRootDir = extraInfo;
                    MessageManager.Send(new EventCenterMessage(EventMessageType.VoipReactionEnableChanged));
                    break;
                case "LabFeature/NvidiaFeature":
                    {
                        NVEffectManager.Ins().SetEnabled(setting.IsEnable);
                        NVEffectManager.Ins().SetDependencyPath(setting.ExtraInfo);
                        break;
                    }
                default:
                    break;
            }
        }

        private void UpdateIpRestrictedMsg(string msg)
        {
            if (JsonUtil.TryParseJson<IPRestricted>(msg, out var ipRestricted))
            {
                UpdateIpRestricted(ipRestricted);
            }
        }

        /// <summary>
        /// A null IsAccessRestricted keeps the previous restriction state, so a partial payload
        /// cannot clear it.
        /// </summary>
        private void UpdateIpRestricted(IPRestricted ipRestricted)
        {
            if (ipRestricted.IsAccessRestricted != null)
            {
                _voipInfo.IPRestricted.IsAccessRestricted = ipRestricted.IsAccessRestricted.Value;
            }
        }

        private void UpdateProxyData(ProxyInfo proxyInfo)
        {
            HttpRequest.ProxyInfomation = proxyInfo;
        }

        /// <summary>
        /// Public configuration entry point. With ignore set, only the named pipes are opened and
        /// no configuration is applied or reported. InitPlanetKitEvent fires in both cases.
        /// </summary>
        public void UpdateConfigData(ConfigurationData configData, bool ignore = false)
        {
            if (!ignore)
            {
                HandleConfigDataCommand(configData);
            }
            else
            {
                InitNamedPipe();
            }

            InitPlanetKitEvent?.Invoke();
        }

        /// <summary>
        /// Central dispatcher for transport messages. The envelope must parse as VoipMessage, and
        /// unknown actions are ignored. Most handlers parse msg.Data again into their own type.
        /// </summary>
        public void OnVoipMessage(string message)
        {
            Logger.Write(LogLevel.DEBUG, "OnVoipMessage: message length=" + (message?.Length ?? 0));
            if (!JsonUtil.TryParseJson<VoipMessage>(message, out VoipMessage msg))
            {
                Logger.Write(LogLevel.ERROR, "OnVoipMessage parse fail");
                return;
            }
            Logger.Write(LogLevel.INFO, "VoipLite transport OnMessage: msg.Action=" + msg.Action);
            switch (msg.Action)
            {
                case "hangup_all":
                    HandleMessageHangupAllCommand();
                    break;
                case "message_policy":
                    HandleMessagePolicyCommand(msg);
                    break;
                case "config_data":
                    HandleConfigDataCommandMsg(msg.Data);
                    break;
                case "join_conference":
                    HandleJoinCommand(msg);
                    break;
                case "update_device":
                    HandleSettingCommand(msg);
                    break;
                case "login":
                    HandleLoginCommand(msg);
                    break;
                case "update_unread_msg":
                    HandleUpdateUnReadMsg(msg);
                    break;
                case "update_member_count":
                    HandleUpdateMemberCount(msg);
                    break;
                case "active_conference":
                    HandleActiveConference();
                    break;
                case "nofitication":
                    HandleOneAppNotification(msg);
                    break;
                case "make_call":
                case "receive_call":
                    HandleSingleCallCommand(msg);
                    break;
                // These three cached payloads take effect only when a later join or call runs
                // GetVOIPInfo, so they must arrive before that command.
                case "my_contact":
                    _voipInfo.MyContactInfoCached = msg.Data;
                    break;
                case "channel_info":
                    _voipInfo.ChannelInfoCached = msg.Data;
                    break;
                // Merges fresh channel data into the current chat room in place. If the current
                // channel has no cached room, the data is dropped.
                case "sync_channel_info":
                    var channelInfo = _chatRoomMgr.GetChatRoomInfo(_voipInfo.ChannelNo);
                    if (channelInfo != null)
                    {
                        ChatRoomInfo.Parse(msg.Data, ref channelInfo, true);
                    }
                    break;
                case "voip_info":
                    _voipInfo.VoipInfoCached = msg.Data;
                    break;
                case "lab_setting":
                    UpdateLabSettingMessage(msg.Data);
                    break;
                case "ip_restricted":
                    UpdateIpRestrictedMsg(msg.Data);
                    break;
                case "proxy_info":
                    if (JsonUtil.TryParseJson<ProxyInfo>(msg.Data, out var proxyInfo))
                    {
                        UpdateProxyData(proxyInfo);
                    }
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// Transport errors are logged only, and the error code is not examined.
        /// </summary>
        public void OnVoipMessageError(VoipErrorCode code, string message)
        {
            Logger.Write(LogLevel.ERROR, "VoipLite transport OnError: " + message);
        }

        /// <summary>
        /// The IVoipEvent callbacks below forward each call-state change unchanged to the shared
        /// MeetingStateManager.
        /// </summary>
        public void JoiningConference()
        {
            _meetingStateMgr.JoiningConference();
        }

        public void CancelConference()
        {
            // Guest sessions never report a conference cancel to the state manager.
            if (!_voipInfo.IsGuestLogin)
            {
                _meetingStateMgr.CancelConference();
            }
        }

        public void RunningConference()
        {
            _meetingStateMgr.RunningConference();
        }

        public void ExitConference()
        {
            _meetingStateMgr.ExitConference();
        }

        public void DialingVideoSingleCall()
        {
            _meetingStateMgr.DialingVideoSingleCall();
        }

        public void RunningVideoSingleCall()
        {
            _meetingStateMgr.RunningVideoSingleCall();
        }

        public void DialingAudioSingleCall()
        {
            _meetingStateMgr.DialingAudioSingleCall();
        }

        public void RunningAudioSingleCall()
        {
            _meetingStateMgr.RunningAudioSingleCall();
        }

        public void ReceivingVideoSingleCall()
        {
            _meetingStateMgr.ReceivingVideoSingleCall();
        }

        public void ReceivingAudioSingleCall()
        {
            _meetingStateMgr.ReceivingAudioSingleCall();
        }

        public void ExitSingleCall()
        {
            _meetingStateMgr.ExitSingleCall();
        }

        public void CancelSingleCall()
        {
            _meetingStateMgr.CancelSingleCall();
        }

    }
}
