// Stands in for the vendor's product library (Ctgp.CTGetPdtLibrary): the supported-software flags,
// one distinct bit per control panel.

using System;

namespace Ctgp
{
    /// <summary>
    /// Supported-software flags; a product's flag set is an OR of these.
    /// </summary>
    public static class CTGetPdtLibrary
    {
        public const UInt64 CTSSF_None = 0;
        public const UInt64 CTSSF_SBACESeriesControlPanel = 1UL << 0;
        public const UInt64 CTSSF_SBAudigyFXControlPanel = 1UL << 1;
        public const UInt64 CTSSF_SBAxxControlPanel = 1UL << 2;
        public const UInt64 CTSSF_SBC4ControlPanel = 1UL << 3;
        public const UInt64 CTSSF_SBESeriesControlPanel = 1UL << 4;
        public const UInt64 CTSSF_SBHunterAnalogControlPanel = 1UL << 5;
        public const UInt64 CTSSF_SBHunterUSBControlPanel = 1UL << 6;
        public const UInt64 CTSSF_SBMORBControlPanel = 1UL << 7;
        public const UInt64 CTSSF_SBRSeriesControlPanel = 1UL << 8;
        public const UInt64 CTSSF_SBRecon3DControlPanel = 1UL << 9;
        public const UInt64 CTSSF_SBRecon3DPCIeControlPanel = 1UL << 10;
        public const UInt64 CTSSF_SBRecon3DPCIeSBXControlPanel = 1UL << 11;
        public const UInt64 CTSSF_SBRecon3DSBXControlPanel = 1UL << 12;
        public const UInt64 CTSSF_SBRecon3DiControlPanel = 1UL << 13;
        public const UInt64 CTSSF_SBRecon3DiSBXControlPanel = 1UL << 14;
        public const UInt64 CTSSF_SBU2ControlPanel = 1UL << 15;
        public const UInt64 CTSSF_SBUoKeControlPanel = 1UL << 16;
        public const UInt64 CTSSF_SBVortexControlPanel = 1UL << 17;
        public const UInt64 CTSSF_SBX50ControlPanel = 1UL << 18;
        public const UInt64 CTSSF_SBX7ControlPanel = 1UL << 19;
        public const UInt64 CTSSF_SBXFiMB3ControlPanel = 1UL << 20;
        public const UInt64 CTSSF_SBXFiMB5ControlPanel = 1UL << 21;
        public const UInt64 CTSSF_SBZSeriesControlPanel = 1UL << 22;
        public const UInt64 CTSSF_SBZetaSeriesControlPanel = 1UL << 23;
        public const UInt64 CTSSF_SBZxRiControlPanel = 1UL << 24;
        public const UInt64 CTSSF_THXTruStudioControlPanel = 1UL << 25;
        public const UInt64 CTSSF_THXTruStudioProControlPanel = 1UL << 26;
        public const UInt64 CTSSF_All = (1UL << 27) - 1;
    }
}
