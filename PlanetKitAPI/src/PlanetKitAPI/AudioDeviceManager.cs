/*
 * Tracks which microphone and speaker are selected, checking each choice against device lists
 * built from PlanetKit.Sdk.Devices. GetInstance hands out one shared manager, and Init picks the
 * saved devices or the defaults. The Select methods and the GetSelected lookups rebuild the list
 * on every call, so they always see the devices present now. Selected ids are read and written
 * only under m_lock.
 */
using System.Collections.Generic;
using System.Linq;

namespace PlanetKitAPI
{
    /// <summary>
    /// Microphones and speakers of the media SDK. Each list starts with the system default entry
    /// (MIC_DEFAULT_ID / SPEAKER_DEFAULT_ID), which follows whatever device the system uses.
    /// </summary>
    public class AudioDeviceManager
    {
        public const string MIC_DEFAULT_ID = "default_mic";
        public const string SPEAKER_DEFAULT_ID = "default_speaker";

        public delegate void onAudioDeviceChanged(DeviceChangeData deviceChangeData);
        public event onAudioDeviceChanged OnAudioDeviceChangedEvent;

        public delegate void onMicPreviewVolume(float volume);
        public event onMicPreviewVolume OnMicPreviewVolumeEvent;

        private static AudioDeviceManager m_instance;
        private static readonly object m_instanceLock = new object();

        private readonly object m_lock = new object();
        /// <summary>
        /// Selection starts at the default entry, so a lookup finds something once any device
        /// exists, even if Init never succeeds.
        /// </summary>
        private string m_selectedMicId = MIC_DEFAULT_ID;
        private string m_selectedSpeakerId = SPEAKER_DEFAULT_ID;
        private bool m_isMicPreview;

        public static AudioDeviceManager GetInstance()
        {
            lock (m_instanceLock)
            {
                // The first call creates the instance under m_instanceLock, so concurrent callers
                // all get the same object.
                return m_instance ??= new AudioDeviceManager();
            }
        }

        /// <summary>Selects the saved devices, or the system defaults where none is saved or it is gone.</summary>
        public void Init(string micId, string speakerId)
        {
            // If no microphone exists, the fallback SelectMic also returns false, and the earlier
            // selection is kept.
            if (string.IsNullOrEmpty(micId) || !SelectMic(micId))
                SelectMic(MIC_DEFAULT_ID);
            if (string.IsNullOrEmpty(speakerId) || !SelectSpeaker(speakerId))
                SelectSpeaker(SPEAKER_DEFAULT_ID);
        }

        private static List<SAudioDeviceInfo> DeviceList(IReadOnlyList<PlanetKit.Sdk.Device> devices, string defaultId)
        {
            var list = new List<SAudioDeviceInfo>();
            // The default entry borrows the name of the first SDK device. For mics "a" (Mic A) and
            // "b" (Mic B), the list is [default_mic/Mic A, a/Mic A, b/Mic B], three entries. With
            // no devices the list is empty, not a lone default entry.
            if (devices.Count > 0)
                list.Add(new SAudioDeviceInfo { wszID = defaultId, wszName = devices[0].Name });
            list.AddRange(devices.Select(d => new SAudioDeviceInfo { wszID = d.Id, wszName = d.Name }));
            return list;
        }

        public bool GetMicList(out List<SAudioDeviceInfo> micList)
        {
            micList = DeviceList(PlanetKit.Sdk.Devices.Mics, MIC_DEFAULT_ID);
            // True only when at least one real device exists, because the default entry is added
            // only then.
            return micList.Count > 0;
        }

        public bool GetSpeakerList(out List<SAudioDeviceInfo> speakerList)
        {
            speakerList = DeviceList(PlanetKit.Sdk.Devices.Speakers, SPEAKER_DEFAULT_ID);
            return speakerList.Count > 0;
        }

        public bool IsHasMic() => PlanetKit.Sdk.Devices.Mics.Count > 0;

        public bool IsHasSpeaker() => PlanetKit.Sdk.Devices.Speakers.Count > 0;

        /// <summary>The device the system uses as its default microphone.</summary>
        public SAudioDeviceInfo GetDefaultMicInfo()
        {
            GetMicList(out var list);
            // Skip(1) passes over the default entry and returns the first real device. With no
            // devices it returns FirstOrDefault's default.
            return list.Skip(1).FirstOrDefault();
        }

        public SAudioDeviceInfo GetDefaultSpeakerInfo()
        {
            GetSpeakerList(out var list);
            return list.Skip(1).FirstOrDefault();
        }

        public SAudioDeviceInfo GetSelectedMicInfo()
        {
            GetMicList(out var list);
            // If the selected device has since been unplugged, no entry matches and the default
            // value is returned.
            lock (m_lock)
                return list.FirstOrDefault(d => d.wszID == m_selectedMicId);
        }

        public SAudioDeviceInfo GetSelectedSpeakerInfo()
        {
            GetSpeakerList(out var list);
            lock (m_lock)
                return list.FirstOrDefault(d => d.wszID == m_selectedSpeakerId);
        }

        /// <summary>Selects a microphone of the list; an unknown id leaves the selection as it was.</summary>
        public bool SelectMic(string deviceId)
        {
            GetMicList(out var list);
            // Ids are compared exactly against the fresh list, so the default id is accepted only
            // while a device exists.
            if (!list.Any(d => d.wszID == deviceId))
                return false;
            lock (m_lock)
                m_selectedMicId = deviceId;
            return true;
        }

        public bool SelectSpeaker(string deviceId)
        {
            GetSpeakerList(out var list);
            if (!list.Any(d => d.wszID == deviceId))
                return false;
            lock (m_lock)
                m_selectedSpeakerId = deviceId;
            return true;
        }

        /// <summary>Peak level of the selected microphone, 0 to 1.</summary>
        public float GetPeakValueCurrentMic() => PlanetKit.Sdk.Devices.MicPeak;

        /// <summary>Starts metering the selected microphone; the level is reported through OnMicPreviewVolumeEvent.</summary>
        public void StartMicPreview()
        {
            lock (m_lock)
                m_isMicPreview = true;
            // The peak level is reported once, when metering starts.
            OnMicPreviewVolumeEvent?.Invoke(GetPeakValueCurrentMic());
        }

        public void StopMicPreview()
        {
            lock (m_lock)
                m_isMicPreview = false;
        }
    }
}
