// Stands in for the vendor's endpoint library (CTAudio2.MalLgcyApp2): enumerates the simulated
// device's endpoints (CTSoundCoreDevice) and remembers the endpoints last chosen per app ID.

using System;
using System.Collections.Generic;
using CTAudio2.MalLgcyApp2;

namespace CTAudio2.MalLgcyApp2
{
    /// <summary>
    /// The endpoints last chosen per app ID, kept for the life of the process: playback, active
    /// playback, recording endpoint ID and adapter name.
    /// </summary>
    public static class MalLgcyAppEndpoints
    {
        internal static Dictionary<string, string[]> LastChosen = new Dictionary<string, string[]>();
    }
}

namespace Meltazo
{
    /// <summary>
    /// Endpoint queries and selection for the simulated device, the only audio device present.
    /// </summary>
    public static class MalLgcyLib
    {
        /// <summary>
        /// Identifies the host-based processing; host-based products keep their profiles and
        /// settings under {HostGuid}.
        /// </summary>
        public static readonly Guid HostGuid = new Guid("339f1544-dbd3-4b5c-8e17-60f3597e31e2");

        /// <summary>
        /// Hardware ID of the simulated device. The product table is in the program, out of reach
        /// here, so this is a neutral ID the program may replace.
        /// </summary>
        public static string DeviceHardwareID = "HDAUDIO_VEN_0000_DEV_0000_SUBSYS_00000000";

        private static bool IsDeviceEndpoint(string AEndpointID)
        {
            return AEndpointID == CTSoundCoreDevice.PlaybackEndpointID || AEndpointID == CTSoundCoreDevice.RecordingEndpointID;
        }

        public static string GetMeltazoCLSID(string AEndpointID)
        {
            return IsDeviceEndpoint(AEndpointID) ? CTSoundCoreDevice.CLSID : "";
        }

        public static string GetHardwareID(string AEndpointID)
        {
            return IsDeviceEndpoint(AEndpointID) ? DeviceHardwareID : "";
        }

        /// <summary>
        /// The GUID an endpoint ID ends with, e.g. "{0.0.0.00000000}.{guid}" gives "{guid}".
        /// </summary>
        public static string GetCurrentEndpointGUID(string AEndpointID)
        {
            return IsDeviceEndpoint(AEndpointID) ? AEndpointID.Substring(AEndpointID.LastIndexOf('{')) : "";
        }

        public static string GetEndpointName(string AEndpointID)
        {
            if (AEndpointID == CTSoundCoreDevice.PlaybackEndpointID) return CTSoundCoreDevice.PlaybackEndpointName;
            if (AEndpointID == CTSoundCoreDevice.RecordingEndpointID) return CTSoundCoreDevice.RecordingEndpointName;
            return "";
        }

        public static string GetEndpointAdapterName(string AEndpointID)
        {
            return IsDeviceEndpoint(AEndpointID) ? CTSoundCoreDevice.AdapterName : "";
        }

        /// <summary>
        /// The simulated device has no S/PDIF output.
        /// </summary>
        public static string GetSpdifOutEndpointID(string AAdapterName)
        {
            return "";
        }

        public static string GetActiveSpeakerEndpointID(MeltazoLegacy.CTAUDADAPTER AAdapter)
        {
            return AAdapter.lpwszFriendlyName == CTSoundCoreDevice.AdapterName ? CTSoundCoreDevice.PlaybackEndpointID : "";
        }

        /// <summary>
        /// The endpoints last chosen for the app, or the simulated device's (the Windows defaults)
        /// when none were chosen yet.
        /// </summary>
        private static string[] GetLastChosen(string AAppID)
        {
            string[] Endpoints;
            if (!MalLgcyAppEndpoints.LastChosen.TryGetValue(AAppID, out Endpoints))
            {
                Endpoints = new string[4];
                GetSupportedAdapterInfo(out Endpoints[3], out Endpoints[0], out Endpoints[1], out Endpoints[2]);
            }
            return (string[])Endpoints.Clone();
        }

        public static bool GetLastAdapterEndpointID(string AAppID, ref string APlaybackEndptID, ref string AActivePlaybackID, ref string ARecordingEndptID, ref string AAdapterName)
        {
            string[] Endpoints = GetLastChosen(AAppID);
            APlaybackEndptID = Endpoints[0];
            AActivePlaybackID = Endpoints[1];
            ARecordingEndptID = Endpoints[2];
            AAdapterName = Endpoints[3];
            return APlaybackEndptID != "";
        }

        public static bool GetLastEndpointID(string AAppID, ref string APlaybackEndptID, ref string ARecordingEndptID, ref string AAdapterName)
        {
            string ActivePlaybackID = "";
            return GetLastAdapterEndpointID(AAppID, ref APlaybackEndptID, ref ActivePlaybackID, ref ARecordingEndptID, ref AAdapterName);
        }

        /// <summary>
        /// The simulated device is always present.
        /// </summary>
        public static bool GetSupportedAdapterInfo(out string AAdapterName, out string AEndpointID, out string AActivePlaybackID, out string ARecordingEndptID)
        {
            AAdapterName = CTSoundCoreDevice.AdapterName;
            AEndpointID = CTSoundCoreDevice.PlaybackEndpointID;
            AActivePlaybackID = CTSoundCoreDevice.PlaybackEndpointID;
            ARecordingEndptID = CTSoundCoreDevice.RecordingEndpointID;
            return true;
        }

        public static bool GetSupportedEndpointID(out string AEndpointID, out string AAdapterName)
        {
            string ActivePlaybackID, RecordingEndptID;
            return GetSupportedAdapterInfo(out AAdapterName, out AEndpointID, out ActivePlaybackID, out RecordingEndptID);
        }

        public static bool IsEndpointActive(string AEndpointID)
        {
            return IsDeviceEndpoint(AEndpointID);
        }

        public static bool IsEndpointInfo(string AEndpointID, string AAdapterName, MeltazoLegacy.CTAUDENDPOINTDATAFLOW AFlow)
        {
            string FlowEndpointID = AFlow == MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render ?
                CTSoundCoreDevice.PlaybackEndpointID : CTSoundCoreDevice.RecordingEndpointID;
            return AAdapterName == CTSoundCoreDevice.AdapterName && AEndpointID == FlowEndpointID;
        }

        public static bool IsEndpointInfo(string AEndpointID, string AAdapterName, MeltazoLegacy.CTAUDENDPOINTTYPE AType)
        {
            return AType == MeltazoLegacy.CTAUDENDPOINTTYPE.CTAUDENDPOINTTYPE_Speaker &&
                AAdapterName == CTSoundCoreDevice.AdapterName && AEndpointID == CTSoundCoreDevice.PlaybackEndpointID;
        }

        /// <summary>
        /// The selection dialogs choose the simulated device (1), or report that there is no
        /// supported device (0).
        /// </summary>
        private static int ChooseEndpoints(string AAppID, bool APlayback, bool ARecording)
        {
            string[] Endpoints = GetLastChosen(AAppID);
            string AdapterName, PlaybackID, ActivePlaybackID, RecordingID;
            if (!GetSupportedAdapterInfo(out AdapterName, out PlaybackID, out ActivePlaybackID, out RecordingID)) return 0;
            if (APlayback)
            {
                Endpoints[0] = PlaybackID;
                Endpoints[1] = ActivePlaybackID;
            }
            if (ARecording) Endpoints[2] = RecordingID;
            Endpoints[3] = AdapterName;
            MalLgcyAppEndpoints.LastChosen[AAppID] = Endpoints;
            return 1;
        }

        public static int ShowAdapterSelection(string AAppID, string ATitle, string AMsg)
        {
            return ChooseEndpoints(AAppID, true, true);
        }

        public static int ShowEndpointSelection(string AAppID, string ATitle, string AMsg)
        {
            return ChooseEndpoints(AAppID, true, false);
        }

        public static int ShowRecordingEndpointSelection(string AAppID, string ATitle, string AMsg)
        {
            return ChooseEndpoints(AAppID, false, true);
        }

        /// <summary>
        /// This library starts no global monitoring on the simulated device, so there is none to
        /// stop.
        /// </summary>
        public static void StopAllOutputEndpointGlobalMonitorAudioInputEndpoint(string APlaybackEndpointID, string AAdapterName)
        {
        }
    }
}
