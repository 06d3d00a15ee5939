/*
 * Defines the numbering that MeltazoControl routes by. The hundreds part of each control ID names
 * its group, and the member's name doubles as the device parameter name. So renaming a member
 * changes which parameter it reaches, and moving it to another hundred can change its endpoint.
 * Alongside these are the result, callback and preset types that the control layer fills, fixed
 * profile and avatar indexes, speaker-layout bit masks and hotkey modifier flags.
 */
using System;

namespace Meltazo
{
    /// <summary>
    /// Feature groups of the device controls. A control ID belongs to the group (int)ID / 100.
    /// </summary>
    public enum MeltazoGroupID
    {
        /// <summary>
        /// These values have to match the hundreds of the control IDs, because GetSession divides
        /// by 100 and compares the result with MicrophoneLineIn (5).
        /// </summary>
        DeviceFeature = 1,
        THXTruStudioPro = 2,
        EAXReverb = 3,
        Equalizer = 4,
        MicrophoneLineIn = 5,
        SpeakerHeadphone = 6,
        SpeakerCalibrator = 7,
        Lighting = 8,
    }

    /// <summary>
    /// Device controls, numbered (int)MeltazoGroupID * 100 + index. MicrophoneLineIn controls live on
    /// the recording endpoint, all others on the playback endpoint.
    /// </summary>
    public enum MeltazoControlID
    {
        /// <summary>
        /// OnSoundCoreNotify reports unknown parameter names as Invalid. Its group 0 makes
        /// GetSession route it to the playback endpoint.
        /// </summary>
        Invalid = 0,

        DeviceControlPermissionState = 100,
        BatteryInfo = 101,
        BatteryLevel = 102,
        BatteryStatus = 103,
        ScoutModeOnOff = 104,

        THXMasterOnOff = 200,
        THXSurroundEnable = 201,
        THXSurroundValue = 202,
        THXSurroundActiveType = 203,
        THXSimpleSurroundEnable = 204,
        THXSimpleSurroundValue = 205,
        THXCrystalEnable = 206,
        THXCrystalValue = 207,
        THXBassEnable = 208,
        THXBassValue = 209,
        THXBassFreqValue = 210,
        THXSmrtVolEnable = 211,
        THXSmrtVolValue = 212,
        THXSmrtVolMode = 213,
        THXDlgPlusEnable = 214,
        THXDlgPlusValue = 215,

        EAXEnvEnable = 300,
        EAXEnvValue = 301,
        EAX3ActivePreset = 302,
        EAX3EnumPreset = 303,

        EqualizerEnable = 400,
        EqualizerPreamp = 401,
        EqualizerBand1 = 402,
        EqualizerBand2 = 403,
        EqualizerBand3 = 404,
        EqualizerBand4 = 405,
        EqualizerBand5 = 406,
        EqualizerBand6 = 407,
        EqualizerBand7 = 408,
        EqualizerBand8 = 409,
        EqualizerBand9 = 410,
        EqualizerBand10 = 411,
        EqualizerActivePreset = 412,
        EqualizerEnumPreset = 413,
        EqualizerSavePreset = 414,
        EqualizerRemovePreset = 415,

        /// <summary>
        /// IDs 500 to 599 route to the recording endpoint, so a microphone control numbered outside
        /// that span would be sent to playback.
        /// </summary>
        MicWindowsDefault = 500,
        MicVIPSourceSelect = 501,
        MicVoiceFXEnable = 502,
        MicVoiceFXActivePreset = 503,
        MicVoiceFXEnumPreset = 504,
        MicVoiceFXSavePreset = 505,
        MicVoiceFXRemovePreset = 506,
        MicVoiceFXPitch = 507,
        MicVoiceFXFormats = 508,
        MicVoiceFXF1 = 509,
        MicVoiceFXF2 = 510,
        MicVoiceFXF3 = 511,
        MicVoiceFXQuiver = 512,
        MicVoiceFXModulation = 513,
        MicVoiceFXVariability = 514,

        SpkConfig = 600,
        SpkEnumSpkConfig = 601,
        SpkEnhancementPreset = 602,
        SpkEnumSpkEnhancementPreset = 603,
        SpkMultiplexOutput = 604,
        SpkEnumMultiplexOutputs = 605,
        SpkSwfMgtEnable = 606,
        SpkSwfMgtFreqValue = 607,
        SpkSwfBoostEnable = 608,

        SpkCalibratorFrontLeftLevel = 700,
        SpkCalibratorFrontRightLevel = 701,
        SpkCalibratorFrontCenterLevel = 702,
        SpkCalibratorLFELevel = 703,
        SpkCalibratorSurroundLeftLevel = 704,
        SpkCalibratorSurroundRightLevel = 705,
        SpkCalibratorRearLeftLevel = 706,
        SpkCalibratorRearRightLevel = 707,
        SpkCalibratorFrontLeftDelay = 708,
        SpkCalibratorFrontRightDelay = 709,
        SpkCalibratorFrontCenterDelay = 710,
        SpkCalibratorLFEDelay = 711,
        SpkCalibratorSurroundLeftDelay = 712,
        SpkCalibratorSurroundRightDelay = 713,
        SpkCalibratorRearLeftDelay = 714,
        SpkCalibratorRearRightDelay = 715,
        SpkCalibratorFrontLeftInvert = 716,
        SpkCalibratorFrontRightInvert = 717,
        SpkCalibratorFrontCenterInvert = 718,
        SpkCalibratorLFEInvert = 719,
        SpkCalibratorSurroundLeftInvert = 720,
        SpkCalibratorSurroundRightInvert = 721,
        SpkCalibratorRearLeftInvert = 722,
        SpkCalibratorRearRightInvert = 723,

        LightingAutoPulsate = 800,
        LightingIntensity = 801,
        LightingPulsation = 802,
    }

    public enum MalCtrlInitResult
    {
        /// <summary>
        /// Bind returns Unknown when the new device object fails to initialize, and Success once
        /// the object is stored.
        /// </summary>
        Unknown,
        Success,
        GetContextFail,
    }

    /// <summary>
    /// A change reported by the device: AID is the mapped control (Invalid when it maps to none),
    /// AParam the control's new value as 32 bits (bool 0/1, integer, or the float's bit pattern),
    /// AEndpointID the endpoint that reported it.
    /// </summary>
    public delegate void MeltazoCallbackHandler(CTSoundCore._etEventMask AEventMask, MeltazoControlID AID, UInt32 AParam, string AEndpointID);

    /// <summary>
    /// Filled by GetBatteryInfo from BatteryLevel's range, with each bound truncated to int.
    /// </summary>
    public struct stBatteryInfo
    {
        public int MaxLevel;
        public int MinLevel;
        public int StepSize;
    }

    public enum etPresetType
    {
        /// <summary>
        /// GetPresetList marks the presets that the session flags as custom with
        /// ePresetType_Custom, and all others as standard.
        /// </summary>
        ePresetType_Standard,
        ePresetType_Custom,
    }

    public struct stPresetInfo
    {
        public int presetId;
        public etPresetType presetType;
        /// <summary>NUL-terminated name (custom presets).</summary>
        public char[] presetName;
    }

    public struct stEnumPresetData
    {
        public stPresetInfo presetInfo;
    }

    public static class MalConst
    {
        /// <summary>
        /// The standard COM HRESULT success codes.
        /// </summary>
        public const int S_OK = 0;
        public const int S_FALSE = 1;

        /// <summary>
        /// Groups are numbered from 1, unlike the sub indexes, which start at 0.
        /// </summary>
        public const uint ProfileGroupGaming = 1;
        public const uint ProfileGroupMovies = 2;
        public const uint ProfileGroupMusic = 3;
        public const uint ProfileGroupCommunication = 4;
        public const uint ProfileGroupKaraoke = 5;

        // Sub indexes count within their group.
        public const uint ProfileSubIndexGaming = 0;
        public const uint ProfileSubIndexPositionalAudio = 1;
        public const uint ProfileSubIndexCinematicAction = 2;
        public const uint ProfileSubIndexStadiumSurround = 3;
        public const uint ProfileSubIndexClearComms = 4;

        /// <summary>
        /// Each group's block repeats 0..4, so a sub index means something only together with its
        /// group: ProfileSubIndexMovies and ProfileSubIndexMusic are both 0.
        /// </summary>
        public const uint ProfileSubIndexMovies = 0;
        public const uint ProfileSubIndexDynamicBoost = 1;
        public const uint ProfileSubIndexNightMode = 2;
        public const uint ProfileSubIndexLoudMode = 3;
        public const uint ProfileSubIndexClearDialog = 4;

        public const uint ProfileSubIndexMusic = 0;
        public const uint ProfileSubIndexWarmSound = 1;
        public const uint ProfileSubIndexVocalPurity = 2;
        public const uint ProfileSubIndexSBXDefault = 3;
        public const uint ProfileSubIndexSmartVolume = 4;

        public const uint ProfileSubIndexCommunication = 0;
        public const uint ProfileSubIndexVoiceCall = 1;
        public const uint ProfileSubIndexVoiceFocus = 2;
        public const uint ProfileSubIndexVoiceRecognition = 3;
        public const uint ProfileSubIndexVoiceEffect = 4;

        public const uint ProfileSubIndexKaraokeMain = 0;
        public const uint ProfileSubIndexKaraoke = 1;
        public const uint ProfileSubIndexChat = 2;
        public const uint ProfileSubIndexBroadcast = 3;
        public const uint ProfileSubIndexRecording = 4;

        /// <summary>
        /// Avatar numbers run 1..16 as one sequence, independent of the groups and sub indexes.
        /// </summary>
        public const int ProfileAvatarDynamicBoost = 1;
        public const int ProfileAvatarVolumeEqualizer = 2;
        public const int ProfileAvatarVolumeAmplifier = 3;
        public const int ProfileAvatarClearDialog = 4;
        public const int ProfileAvatarWarmSound = 5;
        public const int ProfileAvatarVocalPurity = 6;
        public const int ProfileAvatarBoomingBass = 7;
        public const int ProfileAvatarAdaptiveVolume = 8;
        public const int ProfileAvatarPositionalAudio = 9;
        public const int ProfileAvatarCinematicAction = 10;
        public const int ProfileAvatarStadiumSurround = 11;
        public const int ProfileAvatarClearComms = 12;
        public const int ProfileAvatarVoiceCall = 13;
        public const int ProfileAvatarNoiseElimination = 14;
        public const int ProfileAvatarSpeechToText = 15;
        public const int ProfileAvatarVoiceMorph = 16;
    }

    /// <summary>
    /// Speaker configuration masks: one bit per channel, plus the headphone and built-in speaker
    /// modes in the top bits. A layout holds its channel bits twice, in the low 12 bits and again
    /// from bit 12, as the device reports it (stereo 0x3003; the calibrator compares such values).
    /// </summary>
    public static class MeltazoConst
    {
        public const uint CONFIG_NULL = 0;
        /// <summary>
        /// Single-channel bits. Bits 6 to 8 carry no channel, and SL and SR sit at bits 9 and 10.
        /// </summary>
        public const uint CONFIG_FL = 0x00000001;
        public const uint CONFIG_FR = 0x00000002;
        public const uint CONFIG_FC = 0x00000004;
        public const uint CONFIG_SUBWOOFER = 0x00000008;
        public const uint CONFIG_RL = 0x00000010;
        public const uint CONFIG_RR = 0x00000020;
        public const uint CONFIG_SL = 0x00000200;
        public const uint CONFIG_SR = 0x00000400;
        /// <summary>
        /// Multiplying by 0x1001 adds a copy shifted left by 12 bits. The copy stays clean only
        /// because every layout mask is below 0x1000, so no carry mixes the two halves;
        /// quadraphonic, 0x33, becomes 0x33033.
        /// </summary>
        public const uint CONFIG_STEREO = (CONFIG_FL | CONFIG_FR) * 0x1001;
        public const uint CONFIG_QUADRAPHONIC = (CONFIG_FL | CONFIG_FR | CONFIG_RL | CONFIG_RR) * 0x1001;
        /// <summary>
        /// FL|FR|FC|SUBWOOFER|SL|SR is 0x60F, so 5.1 is 0x60F60F; 7.1 adds RL and RR and gives
        /// 0x63F63F.
        /// </summary>
        public const uint CONFIG_5POINT1 = (CONFIG_FL | CONFIG_FR | CONFIG_FC | CONFIG_SUBWOOFER | CONFIG_SL | CONFIG_SR) * 0x1001;
        public const uint CONFIG_7POINT1 = (CONFIG_FL | CONFIG_FR | CONFIG_RL | CONFIG_RR | CONFIG_FC | CONFIG_SUBWOOFER | CONFIG_SL | CONFIG_SR) * 0x1001;
        /// <summary>
        /// Bit 29 on top of the 7.1 layout gives 0x2063F63F, which compares unequal to
        /// CONFIG_7POINT1.
        /// </summary>
        public const uint CONFIG_7POINT1_PHYS_VIRTUAL = 0x20000000 | CONFIG_7POINT1;
        /// <summary>
        /// The mode flags in bits 30 and 31 lie outside both 12-bit channel copies.
        /// </summary>
        public const uint CONFIG_BUILDIN = 0x40000000;
        public const uint CONFIG_HEADPHONE = 0x80000000;
    }

    public static class HotKeyConst
    {
        /// <summary>
        /// Windows hotkey modifier flags, combined with OR: Ctrl+Shift is 0x0006.
        /// </summary>
        public const uint MOD_ALT = 0x0001;
        public const uint MOD_CONTROL = 0x0002;
        public const uint MOD_SHIFT = 0x0004;
    }
}
