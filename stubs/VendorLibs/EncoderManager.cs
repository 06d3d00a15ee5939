// Stands in for the device's encoder manager (EncoderManager): records what it is told.

namespace Meltazo
{
    /// <summary>
    /// Encoder of the adapter in use. The simulated device has no encoder to drive, so the
    /// requests are recorded.
    /// </summary>
    public class EncoderManager
    {
        public string AdapterName { get; private set; } = "";
        public string HardwareID { get; private set; } = "";
        public bool IsEncoderStopped { get; private set; }
        public bool IsChangeCallbackRegistered { get; private set; }

        public void InitializeEncoder(string AAdapterName, string AHardwareID)
        {
            AdapterName = AAdapterName;
            HardwareID = AHardwareID;
            IsEncoderStopped = false;
            IsChangeCallbackRegistered = true;
        }

        /// <summary>
        /// ACtrl is the program's MeltazoControl (typed object: that class lives in the program).
        /// </summary>
        public void StopEncoder(object ACtrl)
        {
            IsEncoderStopped = true;
        }

        public void UnregisterEncoderChangeCallback()
        {
            IsChangeCallbackRegistered = false;
        }
    }
}
