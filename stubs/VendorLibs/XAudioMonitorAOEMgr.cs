// Stands in for the device's output monitor manager (XAudioMonitorAOEMgr): records what it is told.

namespace Meltazo
{
    /// <summary>
    /// Global monitoring of the playback output. The simulated device has no such monitoring, so
    /// the requests are recorded.
    /// </summary>
    public static class XAudioMonitorAOEMgr
    {
        public static string HardwareID { get; private set; } = "";
        public static string PlaybackEndpointID { get; private set; } = "";
        public static string SpdifOutEndpointID { get; private set; } = "";
        public static bool IsGlobalMonitorStopped { get; private set; }

        public static void InitializeMonitorInfo(string AHardwareID, string APlaybackEndpointID, string ASpdifOutEndpointID)
        {
            HardwareID = AHardwareID;
            PlaybackEndpointID = APlaybackEndpointID;
            SpdifOutEndpointID = ASpdifOutEndpointID;
            IsGlobalMonitorStopped = false;
        }

        /// <summary>
        /// ACtrl is the program's MeltazoControl (typed object: that class lives in the program).
        /// </summary>
        public static void StopGlobalMonitorAudioOutputEndpoint(object ACtrl)
        {
            IsGlobalMonitorStopped = true;
        }
    }
}
