// Stand-in for the device's Sound Core library: the identity of the simulated audio device
// (its driver CLSID, endpoint IDs and names), shared with the vendor endpoint library's stand-in.

namespace Meltazo
{
    /// <summary>
    /// Identity of the simulated audio device.
    /// </summary>
    public static class CTSoundCoreDevice
    {
        public const string CLSID = "{5C1D8F2A-0000-4D6E-9A10-000000000000}";
        public const string PlaybackEndpointID = "{0.0.0.00000000}.{5c1d8f2a-0001-4d6e-9a10-000000000001}";
        public const string RecordingEndpointID = "{0.0.1.00000000}.{5c1d8f2a-0002-4d6e-9a10-000000000002}";
        public const string AdapterName = "Simulated Audio Device";
        public const string PlaybackEndpointName = "Speakers";
        public const string RecordingEndpointName = "Microphone";
    }
}
