// Stands in for the Windows endpoint volume and monitoring library (CTAudioLibrary): keeps the
// simulated playback endpoint's volume and mute and records input monitoring start and stop.

namespace Meltazo
{
    public delegate void AudioLibMasterVolumeCallbackHandle(double AVolume, bool AMute);
    public delegate void AudioLibDeviceNotifyCallbackHandle(MeltazoLegacy.CTREGISTERNOTIFYPROCMSG ADeviceNotify, MeltazoLegacy.CTREGISTERNOTIFYPROC_DATA AData);
    public delegate void ActivePlaybackEndpointChangedNotify();

    /// <summary>
    /// The endpoints the program works with, the Windows master volume and mute of the simulated
    /// playback endpoint, and input monitoring.
    /// </summary>
    public class CTAudioLibrary
    {
        public string PlaybackEndpointID { get; set; } = "";
        public string ActivePlaybackEndpointID { get; set; } = "";
        public string RecordingEndpointID { get; set; } = "";
        public string AdapterName { get; set; } = "";
        public string HardwareID { get; set; } = "";

        /// <summary>
        /// Endpoints and volume of the input monitoring that is running; empty when none is.
        /// </summary>
        public string MonitorPlaybackEndpointID { get; private set; } = "";
        public string MonitorRecordingEndpointID { get; private set; } = "";
        public float MonitorVolume { get; private set; }

        private double PlaybackVolume = 0.5;
        private bool PlaybackMute = false;
        private AudioLibMasterVolumeCallbackHandle MasterVolumeCallback;

        /// <summary>
        /// The simulated device is never added, removed or changed, so no device notification is
        /// ever sent and the callback need not be kept.
        /// </summary>
        public bool RegisterDeviceNotifyCallback(AudioLibDeviceNotifyCallbackHandle ACallback)
        {
            return ACallback != null;
        }

        public bool RegisterPlaybackMasterVolumeCallback(AudioLibMasterVolumeCallbackHandle ACallback)
        {
            MasterVolumeCallback = ACallback;
            return true;
        }

        /// <summary>
        /// Volume from 0 to 1.
        /// </summary>
        public double GetWindowsPlaybackVolume()
        {
            return PlaybackVolume;
        }

        public bool GetWindowsPlaybackMute()
        {
            return PlaybackMute;
        }

        public void SetWindowsPlaybackVolume(double AVolume)
        {
            if (AVolume == PlaybackVolume) return;
            PlaybackVolume = AVolume;
            MasterVolumeChanged();
        }

        public void SetWindowsPlaybackMute(bool AMute)
        {
            if (AMute == PlaybackMute) return;
            PlaybackMute = AMute;
            MasterVolumeChanged();
        }

        /// <summary>
        /// As Windows does, every change is reported, including those made through this library.
        /// </summary>
        private void MasterVolumeChanged()
        {
            if (MasterVolumeCallback != null) MasterVolumeCallback(PlaybackVolume, PlaybackMute);
        }

        /// <summary>
        /// The master volume follows the new Windows default playback endpoint; true, with its
        /// mute, when that is the simulated one.
        /// </summary>
        public bool UpdateWindowsPlaybackEndptID(string AEndpointID, ref bool AMute)
        {
            if (AEndpointID != CTSoundCoreDevice.PlaybackEndpointID) return false;
            AMute = PlaybackMute;
            return true;
        }

        public bool UpdateWindowsRecordingEndptID(string AEndpointID, MeltazoLegacy.CTAUDENDPOINTROLE ARole)
        {
            return AEndpointID == CTSoundCoreDevice.RecordingEndpointID;
        }

        /// <summary>
        /// Monitoring works between the simulated device's endpoints only.
        /// </summary>
        public bool StartMonitorAudioInputEndpoint(string APlaybackEndpointID, string ARecordingEndpointID, float AVolume)
        {
            if (APlaybackEndpointID != CTSoundCoreDevice.PlaybackEndpointID || ARecordingEndpointID != CTSoundCoreDevice.RecordingEndpointID)
                return false;
            MonitorPlaybackEndpointID = APlaybackEndpointID;
            MonitorRecordingEndpointID = ARecordingEndpointID;
            MonitorVolume = AVolume;
            return true;
        }

        public void StopMonitorAudioInputEndpoint()
        {
            MonitorPlaybackEndpointID = "";
            MonitorRecordingEndpointID = "";
            MonitorVolume = 0;
        }

        public void ShutDown()
        {
            StopMonitorAudioInputEndpoint();
            MasterVolumeCallback = null;
        }
    }
}
