/*
 * Resolves the host names and base URLs the client talks to. The properties read
 * LiteAppEnv.SvcType (brand) and LiteAppEnv.EnvType (stage) on every get, so they reflect whatever
 * InitLiteEnv or a later assignment set. The const fields stay fixed whatever the brand or stage.
 * Most service endpoints are AliceServerApi plus a path suffix, and AliceServerApi joins a stage
 * prefix to the brand's ServerHost, so a change to either mapping moves all of them at once.
 * Several getters single out only EnvTypeCB, so real and alpha get the same host as stage there.
 */
namespace VoipLiteUtilities.Models
{
    public static class ServerConfig
    {
        /// <summary>
        /// Fixed host; unlike StickerServer and StickerFileServer, it does not follow brand or
        /// stage.
        /// </summary>
        public const string StickerServerV3 = "https://static.cloudoffice-cdn.example";

        public static string NeloServer
        {
            get
            {
                // Only EvraRo uses the JP collector.
                return (LiteAppEnv.SvcType == ServiceReleaseType.ServiceTypeEvraRo) ? "jp-col-ext.nelo.intranet.example" : "nelo2-col.intranet.example";
            }
        }

        public static string WebTalkServer
        {
            get
            {
                // Only CB is singled out here; real, alpha and stage all return the stage host.
                // TeamNoteWebServer below returns the same two values.
                return (LiteAppEnv.EnvType == EnviromentType.EnvTypeCB) ? "https://talk-cb.intranet.example" : "https://stage-talk.intranet.example";
            }
        }

        public static string TeamNoteWebServer
        {
            get
            {
                return (LiteAppEnv.EnvType == EnviromentType.EnvTypeCB) ? "https://talk-cb.intranet.example" : "https://stage-talk.intranet.example";
            }
        }

        public static string ContactWebServer
        {
            get
            {
                // Same CB-versus-everything-else split as WebTalkServer, but on the contact hosts.
                return (LiteAppEnv.EnvType == EnviromentType.EnvTypeCB) ? "https://cb.contact.intranet.example" : "https://stage.contact.intranet.example";
            }
        }

        // template message
        public static string TemplateMessageServer
        {
            get
            {
                return (LiteAppEnv.EnvType == EnviromentType.EnvTypeCB) ? "https://cb-template.intranet.example" : "https://stage-template.intranet.example";
            }
        }

        public static string AppKey
        {
            get
            {
                // It differs from LiteAppEnv.GetBrandSimplify for NCS ("w" against "ncs") and for
                // public RenlarenWORKS ("pnw" against "nw"), so the two cannot replace each other.
                // A type outside the four falls back to "nw", the same as RenlarenWORKS.
                switch (LiteAppEnv.SvcType)
                {
                    case ServiceReleaseType.ServiceTypeEvraRo:
                        return "lw";
                    case ServiceReleaseType.ServiceTypeNCS:
                        return "w";
                    case ServiceReleaseType.ServiceTypeRenlarenWORKS:
                        return "nw";
                    case ServiceReleaseType.ServiceTypePublicRenlarenWORKS:
                        return "pnw";
                }
                return "nw";
            }
        }

        /// <summary>
        /// PublicRenlarenWORKS and any unknown type fall to the default. LoginServerDomain below
        /// must be kept in step with this mapping.
        /// </summary>
        public static string ServerHost
        {
            get
            {
                // Public RenlarenWORKS reaches the fallback and so gets NCS's host, not the
                // regular RenlarenWORKS host. EvraRo and RenlarenWORKS share the other host.
                switch (LiteAppEnv.SvcType)
                {
                    case ServiceReleaseType.ServiceTypeEvraRo:
                        return "cloudoffice.example";
                    case ServiceReleaseType.ServiceTypeNCS:
                        return "intranet.example";
                    case ServiceReleaseType.ServiceTypeRenlarenWORKS:
                        return "cloudoffice.example";
                }
                return "intranet.example";
            }
        }

        public static string LoginServerDomain
        {
            get 
            {
                switch (LiteAppEnv.SvcType)
                {
                    case ServiceReleaseType.ServiceTypeEvraRo:
                        return "cloudoffice.example";
                    case ServiceReleaseType.ServiceTypeNCS:
                        return "intranet.example";
                    case ServiceReleaseType.ServiceTypeRenlarenWORKS:
                        return "cloudoffice.example";
                }
                return "intranet.example";
            }
        }

        public static string AliceServerApi
        {
            get
            {
                switch (LiteAppEnv.EnvType)
                {
                    case EnviromentType.EnvTypeReal:
                    case EnviromentType.EnvTypeCB:
                        return "https://alice." + ServerConfig.ServerHost;
                    case EnviromentType.EnvTypeAlpha:
                        return "https://alpha-alice." + ServerConfig.ServerHost;
                    case EnviromentType.EnvTypeStage:
                        return "https://stage-alice." + ServerConfig.ServerHost;
                }
                return "https://alice.intranet.example";
            }
        }

        public static string ToDoTaskApi
        {
            get
            {
                // As in the other CB-only switches, real and alpha fall into default and get the
                // stage host.
                switch (LiteAppEnv.EnvType)
                {
                    case EnviromentType.EnvTypeCB:
                        return "https://task-cb.intranet.example";
                    default:
                        return "https://stage-task.intranet.example";
                }
            }
        }

        /// <summary>
        /// Alias; both names return the same URL for any brand and stage.
        /// </summary>
        public static string ToDoTaskGnbApi => ToDoTaskApi;

        public static string AdminLnbServer
        {
            get
            {
                switch (LiteAppEnv.EnvType)
                {
                    case EnviromentType.EnvTypeCB:
                        return "https://cb-works-admin.intranet.example/";
                    default:
                        return "https://stage-works-admin.intranet.example/";
                }
            }
        }

        public static string LoginServer
        {
            get
            {
                // This host varies by stage only, while LoginServerDomain varies by brand only.
                // The two are chosen independently.
                switch (LiteAppEnv.EnvType)
                {
                    case EnviromentType.EnvTypeCB:
                        return "https://cb-works-auth.intranet.example";
                    default:
                        return "https://stage-enterprise-auth.intranet.example";
                }
            }
        }

        /// <summary>
        /// The const URLs from here down are compiled in and do not vary with SvcType or EnvType.
        /// Many of them point at stage or CB hosts whatever stage the client runs in.
        /// </summary>
        public const string NDRIVE_UPLOAD_API = "https://stage.ndrive.intranet.example/selectFile";
        public const string MailHomeServer = "https://mail.intranet.example";

        public static string Mqtt_Server
        {
            get
            {
                // Returns a bare host without a scheme. NCS gets one broker host and every other
                // brand gets the other. Alpha then prepends "alpha-", so NCS on alpha gives
                // "alpha-" plus NCS's broker host, while real, stage and CB use the unprefixed
                // name.
                var svrURL = (LiteAppEnv.SvcType == ServiceReleaseType.ServiceTypeNCS) ? "ncsone-mq.intranet.example" : "oneapp-mq.cloudoffice.example";

                if (LiteAppEnv.EnvType == EnviromentType.EnvTypeAlpha)     /// Alia Alpha Server
                {
                    svrURL = "alpha-" + svrURL;
                }

                return svrURL;
            }
        }

        public const string Mail_Server = "https://mail.intranet.example";
        public const string Home_Server = "https://home.intranet.example";
        /// <summary>
        /// Uses plain http with an explicit port, unlike most of the https constants around it.
        /// </summary>
        public const string Notice_Server = "http://notice.cloudoffice.example:58080";
        public const string Stats_Server = "https://stage-works-statsrcv.intranet.example";
        public const string NDRIVE_SAVE_API = "https://stage.ndrive.intranet.example/saveFile";
        public const string Drive_Server = "https://stage.ndrive.intranet.example";
        public const string NoticeApi_Server = "https://stg-kr1-notiapi.intranet.example";
        /// <summary>
        /// ShareServerHost and ShareServerSignal are bare host names with no scheme, unlike the URL
        /// constants beside them.
        /// </summary>
        public const string ShareServerHost = "stg-ss-api.intranet.example";
        public const string ShareServerSignal = "stg-ss-sig.intranet.example";
        public const string GetNotices_Server = "https://notiapi.intranet.example/v3/oneapp/api/notices";
        public const string NoticeApi_CDN = "http://download.cloudoffice.example/k/wmnotice/";
        public const string NoticeApi_storage_CDN = "http://storage.cloudoffice.example/k/wmnotice/";

        /// <summary>
        /// Both calendar constants hold the same CB URL whatever EnvType is.
        /// </summary>
        public const string Calendar_Server = "https://cb.calendar.intranet.example";      // 캘린더
        public const string CalendarHomeServer = "https://cb.calendar.intranet.example";   //캘린더 홈화면 오픈

        /// <summary>
        /// Both form constants hold the same URL.
        /// </summary>
        public const string SurveyForm_Server = "https://stage-form.intranet.example";     // Form - 설문 홈 화면 웹뷰 링크
        public const string SurveyForm_GNBServer = "https://stage-form.intranet.example";  // Form - 설문 홈 화면 GNB 웹뷰 링크

        // oneapp version info - aboud
        public const string Aboud_News_Server_Kr = "https://stage-kr.cloudoffice.example/wp-json/news/v2/check/";
        /// <summary>
        /// The KR and JP variants are all fixed stage URLs, and no getter in this class chooses
        /// between them by brand.
        /// </summary>
        public const string Aboud_News_Server_Jp = "https://jp1-stage-jp.cloudoffice.example/jp/wp-json/news/v2/check/";
        public const string Aboud_News_Link_Kr = "https://stage-kr.cloudoffice.example/news/";
        public const string Aboud_News_Link_Jp = "https://jp1-stage-jp.cloudoffice.example/jp/news/";
        public const string Upload_Server = "https://storage.intranet.example";
        public const string Storage_Server = "https://storage.intranet.example";

        public static string TranslateServer
        {
            get
            {
                // Built on AliceServerApi, so it follows both brand and stage.
                return AliceServerApi + "/translation";
            }
        }

        #region The same URL
        /// <summary>
        /// Most getters in this region are AliceServerApi plus a fixed path. StickerServer,
        /// OneAppInfoServer, CommonServer and IptServer all append "/api" and so return identical
        /// strings.
        /// </summary>
        public static string AuthApiServer 
        { 
            get
            {
                return AliceServerApi + "/authapi";
            }
        }
        public static string ApiServer
        {
            get
            {
                return AliceServerApi + "/talk";
            }
        }
        // bot server
        public static string BotServer
        {
            get
            {
                return AliceServerApi + "/bot";
            }
        }
        public static string ContactServer
        {
            get
            {
                return AliceServerApi + "/contact";
            }
        }
        public static string TeamNoteServer
        {
            get
            {
                return AliceServerApi + "/note";
            }
        }
        public static string ContactPhotoServer
        {
            get
            {
                return AliceServerApi + "/photo";
            }
        }
        public static string DriveApiServer
        {
            get
            {
                return AliceServerApi + "/drive";
            }
        }
        public static string StickerServer
        {
            get
            {
                return AliceServerApi + "/api";
            }
        }
        public static string OneAppInfoServer
        {
            get
            {
                return AliceServerApi + "/api";
            }
        }
        public static string CommonServer// common api url
        {
            get
            {
                return AliceServerApi + "/api";
            }
        }
        public static string IptServer // get state api url
        {
            get
            {
                return AliceServerApi + "/api";
            }
        }
        public static string StickerFileServer
        {
            get
            {
                return AliceServerApi + "/static";
            }
        }
        public static string CalenderApiServer
        {
            get
            {
                return AliceServerApi + "/calapi";
            }
        }
        public static string AdminServer
        {
            get
            {
                // Differs from AuthApiServer only by the "/admin" segment before "/authapi".
                return AliceServerApi + "/admin/authapi";
            }
        }
        public static string AdminApiServer
        {
            get
            {
                return AliceServerApi + "/admin/api";
            }
        }
        public static string CloverServer
        {
            get
            {
                return AliceServerApi + "/clover";
            }
        }
        public static string PhoneLoginVertifyServer
        {
            get
            {
                return AliceServerApi + "/auth";
            }
        }
        public static string PlanetServer
        {
            get
            {
                // Public RenlarenWORKS always uses the Alice path. Every other brand uses the
                // partner host, except for an unknown stage.
                switch (LiteAppEnv.SvcType)
                {
                    case ServiceReleaseType.ServiceTypePublicRenlarenWORKS:
                        return AliceServerApi + "/planet";
                    default:
                        // Real, stage and CB share one partner host, and only alpha gets the
                        // separate one. An EnvType outside the four falls back to the Alice path.
                        switch (LiteAppEnv.EnvType)
                        {
                            case EnviromentType.EnvTypeReal:
                            case EnviromentType.EnvTypeStage:
                            case EnviromentType.EnvTypeCB:
                                return "https://voipnx-saturn.voip-partner.example";
                            case EnviromentType.EnvTypeAlpha:
                                return "https://voipnx-saturn.voip-partner-rc.example";
                            default:
                                return AliceServerApi + "/planet";
                        }
                }
            }
        }
        public static string NacoServer
        {
            get
            {
                return AliceServerApi + "/talkwmeet";
            }
        }
        public static string IptInfoAPI // get ipt info api url
        {
            get
            {
                // IptServer already ends in "/api", so for NCS the result is AliceServerApi
                // followed by "/api/api/domain/ipt/api/get/". Every other brand gets the
                // "/internal/admin/domain/ipt/api/get/" path instead. Both results end with a
                // slash.
                return ((LiteAppEnv.SvcType == ServiceReleaseType.ServiceTypeNCS) ? IptServer + "/api/domain/ipt/api/get/"
                                                                                : IptServer + "/internal/admin/domain/ipt/api/get/");
            }
        }

        public static string LineStickerCloverServer
        {
            get
            {
                // The URL already carries a query string, so any further parameter must be joined
                // with '&', not '?'.
                return AliceServerApi + "/photo/v2/photos?photoPath=/clover/static";
            }
        }
        public static string BrandHomeServer
        {
            get
            {
                // NCS and EvraRo both go to the JP home. Everything else, including public
                // RenlarenWORKS, goes to KR.
                if (LiteAppEnv.SvcType == ServiceReleaseType.ServiceTypeNCS ||
                   LiteAppEnv.SvcType == ServiceReleaseType.ServiceTypeEvraRo)
                    return "https://jp.cloudoffice.example";
                else
                    return "https://kr.cloudoffice.example";
            }
        }

        public static string TermsLink
        {
            get
            {
                // Only RenlarenWORKS uses the fixed policy site. The other brands build the link
                // from BrandHomeServer, whose /jp path may sit under the KR host.
                if (LiteAppEnv.SvcType == ServiceReleaseType.ServiceTypeRenlarenWORKS)
                    return "https://www.cloudpolicy.example/policy/terms/works";//static value
                else
                    return BrandHomeServer + "/jp/terms/";
            }
        }

        public static string PrivacyLink
        {
            get
            {
                // Same brand split as TermsLink: fixed for RenlarenWORKS, built from
                // BrandHomeServer for the others.
                if (LiteAppEnv.SvcType == ServiceReleaseType.ServiceTypeRenlarenWORKS)
                    return "https://www.cloudpolicy.example/policy/infou/infou";//static value
                else
                    return BrandHomeServer + "/jp/terms/privacy/";
            }
        }

        public static string FreeTermsLink
        {
            get
            {
                // Unlike TermsLink and PrivacyLink, RenlarenWORKS also builds this link from
                // BrandHomeServer, which for that brand is the KR host, with an "/app" path. The
                // other brands get "/jp/terms/free" with no trailing slash.
                if (LiteAppEnv.SvcType == ServiceReleaseType.ServiceTypeRenlarenWORKS)
                    return BrandHomeServer + "/app/terms/free/";
                else
                    return BrandHomeServer + "/jp/terms/free";
            }
        }

        #endregion

        public static string ClovaNoteServer
        {
            get
            {
                return AliceServerApi + "/clovanote";
            }
        }

        public static string MeetingOnBoardingServer
        {
            get
            {
                // NCS, public RenlarenWORKS and unknown types get an empty string, and callers must
                // treat that as no onboarding link. For the two listed brands, real and CB fall to
                // the default production host.
                switch (LiteAppEnv.SvcType)
                {
                    case ServiceReleaseType.ServiceTypeNCS:
                    default:
                        return "";                        
                    case ServiceReleaseType.ServiceTypeEvraRo:
                        switch (LiteAppEnv.EnvType)
                        {
                            // In the EvraRo and RenlarenWORKS branches, stage uses the same host
                            // for both brands and differs only by the /jp or /kr path. Alpha uses
                            // a brand-specific host.
                            case EnviromentType.EnvTypeStage:
                                return "https://stg-join.cloudoffice.example/jp";
                            case EnviromentType.EnvTypeAlpha:
                                return "https://alpha-jp1-join.cloudoffice.example/jp";
                            default:
                                return "https://join.cloudoffice.example/jp";
                        }
                    case ServiceReleaseType.ServiceTypeRenlarenWORKS:
                        switch (LiteAppEnv.EnvType)
                        {
                            case EnviromentType.EnvTypeStage:
                                return "https://stg-join.cloudoffice.example/kr";
                            case EnviromentType.EnvTypeAlpha:
                                return "https://alpha-kr1-join.cloudoffice.example/kr";
                            default:
                                return "https://join.cloudoffice.example/kr";
                        }
                }
            }
        }
        
        public static string NdsAppHost
        {
            get
            {
                // Plain http. Only alpha gets a prefixed host, and CB joins stage and real in the
                // default branch.
                switch (LiteAppEnv.EnvType)
                {
                    case EnviromentType.EnvTypeAlpha:
                        return "http://alpha-ace.cloudoffice.example/m";
                    default:
                        // STG/REAL
                        return "http://ace.cloudoffice.example/m";
                }
            }
        }
    }
}
