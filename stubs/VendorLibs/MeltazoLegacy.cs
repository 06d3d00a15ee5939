// Stands in for the vendor's native audio-endpoint library wrapper (MeltazoLegacy): its result
// codes, enums and structs, and the CSCT* calls, kept in memory for the simulated device.

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Meltazo
{
    /// <summary>
    /// Types and calls of the audio-endpoint library. The Windows default endpoint per data flow
    /// and the output mute per monitoring handle are kept in memory.
    /// </summary>
    public class MeltazoLegacy
    {
        public const int S_FALSE = 1;

        public enum CTAUDENDPOINTDATAFLOW
        {
            CTAUDENDPOINTDATAFLOW_Render,
            CTAUDENDPOINTDATAFLOW_Capture
        }

        public enum CTAUDENDPOINTSTATE
        {
            CTAUDENDPOINTSTATE_Active = 1,
            CTAUDENDPOINTSTATE_NotPresent = 4
        }

        public enum CTAUDENDPOINTROLE
        {
            CTAUDENDPOINTROLE_Console
        }

        public enum CTAUDENDPOINTRESULT
        {
            CTAUDENDPOINTRESULT_Success
        }

        public enum CTAUDENDPOINTTYPE
        {
            CTAUDENDPOINTTYPE_Speaker
        }

        public enum CTREGISTERNOTIFYPROCMSG
        {
            CTREGISTERNOTIFYPROCMSG_Unknown,
            CTREGISTERNOTIFYPROCMSG_DeviceStateChanged,
            CTREGISTERNOTIFYPROCMSG_DeviceAdded,
            CTREGISTERNOTIFYPROCMSG_DeviceRemoved,
            CTREGISTERNOTIFYPROCMSG_DefaultDeviceChanged,
            CTREGISTERNOTIFYPROCMSG_PropertyValueChanged
        }

        public enum CTPARTSUBTYPE
        {
        }

        /// <summary>
        /// What a device notification is about: the endpoint, its data flow, role and new state.
        /// </summary>
        public struct CTREGISTERNOTIFYPROC_DATA
        {
            public string lpcwszAudEndpointID;
            public CTAUDENDPOINTDATAFLOW dataflowAudEndpoint;
            public CTAUDENDPOINTROLE roleAudEndpoint;
            public CTAUDENDPOINTSTATE stateAudEndpoint;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CTAUDADAPTER
        {
            public uint dwSize;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpwszFriendlyName;
        }

        /// <summary>
        /// Windows default endpoint per data flow (index = CTAUDENDPOINTDATAFLOW); the simulated
        /// device is the default at start.
        /// </summary>
        private static string[] DefaultEndpointIDs = { CTSoundCoreDevice.PlaybackEndpointID, CTSoundCoreDevice.RecordingEndpointID };
        private static Dictionary<IntPtr, bool> OutputMutes = new Dictionary<IntPtr, bool>();

        /// <summary>
        /// Makes the endpoint the Windows default for its data flow.
        /// </summary>
        public static CTAUDENDPOINTRESULT CSCTSetAudioEndpoint(string AEndpointID, CTAUDENDPOINTDATAFLOW AFlow, string AAppID)
        {
            DefaultEndpointIDs[(int)AFlow] = AEndpointID;
            return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        public static void CSCTReleaseAudioAdapter(ref CTAUDADAPTER AAdapter)
        {
            AAdapter = new CTAUDADAPTER();
        }

        /// <summary>
        /// A handle never set reads as not muted.
        /// </summary>
        public static CTAUDENDPOINTRESULT CSCTGetMuteForTheOutputVolumeOfAudioInputEndpoint(IntPtr AHandle, ref bool AMute)
        {
            bool Mute;
            OutputMutes.TryGetValue(AHandle, out Mute);
            AMute = Mute;
            return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        public static CTAUDENDPOINTRESULT CSCTSetMuteForTheOutputVolumeOfAudioInputEndpoint(IntPtr AHandle, bool AMute, ref Guid AEventContext)
        {
            OutputMutes[AHandle] = AMute;
            return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }
    }
}
