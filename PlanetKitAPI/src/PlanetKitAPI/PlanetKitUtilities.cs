/*
 * Static settings holder whose three properties can change only through the two setters below, so
 * other code reads them as process-wide state; it also passes through the SDK version and converts
 * rotation enums to degrees.
 */
namespace PlanetKitAPI
{
    public static class PlanetKitUtilities
    {
        public static string LogPath { get; private set; } = "";
        public static bool IsJupiterLog { get; private set; }
        public static bool UseVideoHWCodec { get; private set; }

        public static string PlanetKitVersion() => PlanetKit.Sdk.Devices.Version;

        /// <summary>
        /// Only the 90, 180 and 270 members map to degrees; every other value falls through the
        /// switch to 0.
        /// </summary>
        public static int RotationEnumToInt(this EVideoRotation rotation)
        {
            switch (rotation)
            {
                case EVideoRotation.PLNK_VIDEO_ROTATION_90:
                    return 90;
                case EVideoRotation.PLNK_VIDEO_ROTATION_180:
                    return 180;
                case EVideoRotation.PLNK_VIDEO_ROTATION_270:
                    return 270;
            }
            return 0;
        }

        /// <summary>Where the SDK writes its log, and whether it writes the detailed one.</summary>
        public static void SetInitConfig(string logPath, bool isJupiterLog)
        {
            LogPath = logPath ?? "";
            IsJupiterLog = isJupiterLog;
        }

        public static void SetUseVideoHWCodecIfSupport(bool use)
        {
            UseVideoHWCodec = use;
        }
    }
}
