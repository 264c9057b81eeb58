/*
 * Holds process-wide brand, server stage, language and client identity values as static
 * properties. InitLiteEnv fills them from an AppInfo and a Hosts object, and the IsEnv checks and
 * string helpers read them afterwards. ServerConfig's getters and several Utilities helpers read
 * SvcType and EnvType on every call, so their results change once InitLiteEnv has run. Before that
 * call, readers see the RenlarenWORKS and stage defaults.
 */
using VoipLiteTransport.Services;

namespace VoipLiteUtilities.Models
{
    public static class LiteAppEnv
    {
        /// <summary>
        /// SvcType and EnvType keep these defaults until InitLiteEnv meets a target or server type
        /// that matches one of its cases.
        /// </summary>
        public static ServiceReleaseType SvcType { get; set; } = ServiceReleaseType.ServiceTypeRenlarenWORKS;
        public static EnviromentType EnvType { get; set; } = EnviromentType.EnvTypeStage;
        public static bool DeveloperEnabled { get; set; } = false;
        private const string X_OCN_VERSION_NUMBER = "22"; // P3 정적리소스 캐시 문제로 버전 상향

        /// <summary>
        /// Starts at the constant, but InitLiteEnv overwrites it with hosts.ApiVersion
        /// unconditionally, even when that value is empty or null, unlike AppVersion.
        /// </summary>
        public static string ApiVersion { get; set; } = X_OCN_VERSION_NUMBER;
        public static string DeviceLanguage { get; set; } = "en";
        public static string AcceptLanguage { get; set; } = "en";
        public static string UserAgent { get; set; } = "";
        public static string AppVersion { get; set; } = "";
        public static ulong EvraRoProcessId { get; set; } = 0;
        public static string BuildVersion { get; set; } = "";

        public static string PrimaryColor { get; set; } = "";
        public static string PrimarySubColor { get; set; } = "";
        public static string SsTitleBarColor { get; set; } = "";

        /// <summary>
        /// One shared instance created when the type loads; assigning a new one replaces it for
        /// every reader.
        /// </summary>
        public static ConfigurationData ConfigurationData { get; set; } = new ConfigurationData();

        public static void InitLiteEnv(AppInfo appInfo, Hosts hosts)
        {
            LogUtil.Logger.Write(LogUtil.LogLevel.INFO, "InitLiteEnv svc: " + appInfo.Target + ", env: " + hosts.ServerType, NeLo2API.ENeloErrorCode.ErrCode_None);
            // The match is exact and case-sensitive. A target outside the four strings matches no
            // case and leaves SvcType at its previous value, which is the RenlarenWORKS default on
            // a first call.
            switch (appInfo.Target)
            {
                case "naverworks":
                    SvcType = ServiceReleaseType.ServiceTypeRenlarenWORKS;
                    break;
                case "works":
                    SvcType = ServiceReleaseType.ServiceTypeNCS;
                    break;
                case "evraro":
                    SvcType = ServiceReleaseType.ServiceTypeEvraRo;
                    break;
                case "gov_naverworks":
                    SvcType = ServiceReleaseType.ServiceTypePublicRenlarenWORKS;
                    break;
            }

            AcceptLanguage = appInfo.AcceptLanguage;
            DeviceLanguage = appInfo.DeviceLanguage;
            UserAgent = appInfo.UserAgent;
            // An empty or null AppVersion keeps the earlier value instead of clearing it. The
            // other appInfo fields are copied as given.
            if (!string.IsNullOrEmpty(appInfo.AppVersion)) AppVersion = appInfo.AppVersion;
            EvraRoProcessId = appInfo.ProcessId;
            BuildVersion = appInfo.BuildVersion;

            DeveloperEnabled = hosts.DeveloperEnabled;
            ApiVersion = hosts.ApiVersion;
            // Both "beta" and "cb" map to EnvTypeCB, so GetAppEnvStr later reports "cb" for a beta
            // server. An unknown server type leaves EnvType unchanged.
            switch (hosts.ServerType)
            {
                case "real":
                    EnvType = EnviromentType.EnvTypeReal;
                    break;
                case "alpha":
                    EnvType = EnviromentType.EnvTypeAlpha;
                    break;
                case "beta":
                case "cb":
                    EnvType = EnviromentType.EnvTypeCB;
                    break;
                case "stage":
                    EnvType = EnviromentType.EnvTypeStage;
                    break;
            }
        }

        public static bool IsEnvNcs()
        {
            return SvcType == ServiceReleaseType.ServiceTypeNCS;
        }

        /// <summary>
        /// Despite its name, this checks for EvraRo, not NCS.
        /// </summary>
        public static bool IsEnvWorks()
        {
            return SvcType == ServiceReleaseType.ServiceTypeEvraRo;
        }
       
        public static bool IsEnvRenlarenWorks()
        {
            return SvcType == ServiceReleaseType.ServiceTypeRenlarenWORKS;
        }

        public static bool IsEnvPublicRenlarenWorks()
        {
            return SvcType == ServiceReleaseType.ServiceTypePublicRenlarenWORKS;
        }

        public static bool IsEnvReal()
        {
            return EnvType == EnviromentType.EnvTypeReal;
        }

        public static bool IsEnvCB()
        {
            return EnvType == EnviromentType.EnvTypeCB;
        }

        public static bool IsEnvStage()
        {
            return EnvType == EnviromentType.EnvTypeStage;
        }

        public static bool IsEnvAlpha()
        {
            return EnvType == EnviromentType.EnvTypeAlpha;
        }

        /// <summary>
        /// Short brand code. For example, EvraRo gives "lw", and both RenlarenWORKS types give
        /// "nw".
        /// </summary>
        public static string GetBrandSimplify()
        {
            if (IsEnvNcs()) return "ncs";
            if (IsEnvWorks()) return "lw";
            // Both the public and the regular RenlarenWORKS share "nw". The final "works" is only
            // reached for a value outside the four known types.
            if (IsEnvRenlarenWorks() || IsEnvPublicRenlarenWorks()) return "nw";
            return "works";
        }

        public static string GetAppEnvStr()
        {
            switch (EnvType)
            {
                case EnviromentType.EnvTypeReal:
                    return "real";
                case EnviromentType.EnvTypeStage:
                    return "stage";
                case EnviromentType.EnvTypeAlpha:
                    return "alpha";
                case EnviromentType.EnvTypeCB:
                    return "cb";
            }

            // Reached only for an EnvType outside the four cases. InitLiteEnv never assigns such a
            // value, so only a direct assignment to EnvType can lead here.
            return "";
        }
    }
}
