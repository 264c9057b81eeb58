namespace VoipLiteUtilities.Models
{
    /// <summary>
    /// The messenger's web API endpoints the program calls, on the hosts ServerConfig gives for the
    /// current brand and stage.
    /// </summary>
    public static class MessageApi
    {
        public static string GetVoipInfoApi => ServerConfig.ApiServer + "/voip/getVoipInfo";
        public static string GetChannelInfo => ServerConfig.ApiServer + "/channel/getChannelInfo";
        public static string GetChannelMembers => ServerConfig.ApiServer + "/channel/getChannelMembers";
        public static string GetMeetingLinkApi => ServerConfig.ApiServer + "/voip/getMeetingLink";
        public static string ListByIdApi => ServerConfig.ContactServer + "/listById";
        public static string MyContactInfoApi => ServerConfig.ContactServer + "/getMyContactInfo";
        public static string DownloadUserPhotoApi => ServerConfig.ContactPhotoServer + "/download";
        public static string StickerCategoryInfoAPIv7 => ServerConfig.StickerServer + "/v7/sticker/categories";

        public static string ClovaNoteRecordPermissionApi(string domainId, string userId) =>
            $"{ServerConfig.ClovaNoteServer}/domains/{Uri.EscapeDataString(domainId ?? "")}/users/{Uri.EscapeDataString(userId ?? "")}/permission";

        public static string ClovaNoteRecordRequestApi(string domainId, string userId) =>
            $"{ServerConfig.ClovaNoteServer}/domains/{Uri.EscapeDataString(domainId ?? "")}/users/{Uri.EscapeDataString(userId ?? "")}/record";
    }

    /// <summary>The program's UI language: one of the LangMessage* names of Utilities.ConvertLanguageString.</summary>
    public static class AppLanguage
    {
        public static string CurrentLanguage { get; set; } = "LangMessageEn";

        /// <summary>The full language tag of the current language, e.g. ja_JP for LangMessageJa.</summary>
        public static string GetFullNameLang()
        {
            switch (CurrentLanguage)
            {
                case "LangMessageJa": return "ja_JP";
                case "LangMessageKo": return "ko_KR";
                case "LangMessageCn": return "zh_CN";
                case "LangMessageTw": return "zh_TW";
            }
            return "en_US";
        }
    }

    public static class VoipConfig
    {
        /// <summary>The user's Downloads folder.</summary>
        public static string GetDownloadsFolderPath() =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
    }
}
