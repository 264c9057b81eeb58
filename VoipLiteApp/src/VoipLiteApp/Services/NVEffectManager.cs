using PlanetKitAPI;

namespace VoipLiteApp.Services
{
    /// <summary>
    /// The NVIDIA effects lab feature: the host turns it on or off and says where the effect
    /// libraries are. Video effects run where the wrapper's effects kit does; audio effects need
    /// the libraries in place.
    /// </summary>
    public sealed class NVEffectManager
    {
        private static readonly NVEffectManager s_instance = new NVEffectManager();
        private bool _enabled;
        private string _dependencyPath = "";

        public delegate void NvidiaEnableChanged(bool enable);
        public event NvidiaEnableChanged OnNvidiaEnableChangedEvent;

        public static NVEffectManager Ins() => s_instance;

        public bool GetEnabled() => _enabled;

        public void SetEnabled(bool enable)
        {
            if (_enabled == enable)
                return;
            _enabled = enable;
            OnNvidiaEnableChangedEvent?.Invoke(enable);
        }

        public void SetDependencyPath(string path)
        {
            _dependencyPath = path ?? "";
        }

        public bool IsVideoSupported() => _enabled && VideoDeviceManager.IsElsaKitSupported();

        public bool IsAudioSupported() => _enabled && _dependencyPath.Length > 0 && Directory.Exists(_dependencyPath);
    }
}
