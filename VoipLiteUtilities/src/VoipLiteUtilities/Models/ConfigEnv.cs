namespace VoipLiteUtilities.Models
{
    /// <summary>
    /// Service identifiers the program hands to the log SDK, the media SDK and the messenger API.
    /// They are set by the build for each brand; these are the values of a local build.
    /// </summary>
    public static class ConfigEnv
    {
        public static string NeloToken { get; set; } = "voiplite-local";
        public static string PlanetServiceId { get; set; } = "voiplite";
        public static string ServiceId { get; set; } = "voiplite";
        public static string SlaKey { get; set; } = "";
        public static string DefaultStid { get; set; } = "";
    }
}
