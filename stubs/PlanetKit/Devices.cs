// Stand-in for the native media SDK's device layer (not rebuilt): one camera, one microphone and
// one speaker, one screen and no windows to share. No device is opened.
namespace PlanetKit.Sdk
{
    public sealed record Device(string Id, string Name);

    public static class Devices
    {
        public const string Version = "0.0.0-standin";

        public static IReadOnlyList<Device> Cameras { get; } = new[] { new Device("standin-camera-0", "Stand-in Camera") };
        public static IReadOnlyList<Device> Mics { get; } = new[] { new Device("standin-mic-0", "Stand-in Microphone") };
        public static IReadOnlyList<Device> Speakers { get; } = new[] { new Device("standin-speaker-0", "Stand-in Speaker") };
        public static IReadOnlyList<(nint Id, string Name)> Screens { get; } = new[] { ((nint)1, "Screen 1") };
        public static IReadOnlyList<(nint Id, string Name)> Windows { get; } = Array.Empty<(nint, string)>();

        /// <summary>Peak level of the microphone: silence.</summary>
        public static float MicPeak => 0f;
    }
}
