// Stand-in for the device's Sound Core library: the enums and structs it declares, as the control
// panel uses them (event masks, features, contexts, list items, test-tone channels, Smart Volume modes).

namespace Meltazo
{
    public class CTSoundCore
    {
        public enum _etEventMask : uint
        {
            ETVM_PARAMETER = 0x0001,
            ETVM_PARAMETER_CHANGED = 0x0002,
            ETVM_ENUM_CHANGE = 0x0004,
            ETVM_ENUMLIST_CHANGED = 0x0008,
            ETVM_MODE = 0x0010,
            ETVM_MODE_QUERY = 0x0020,
            ETVM_CM_EXPORT_SOURCES = 0x0040,
        }

        public enum _etFeature : uint
        {
            ETFEATURETHXTEMPLATE1 = 1,
            ETFEATURETHXTEMPLATE2 = 2,
            ETFEATURETHXTEMPLATE3 = 3,
            ETFEATURETHXTEMPLATE4 = 4,
            ETFEATURETHXTEMPLATE5 = 5,
            ETFEATURETHXTEMPLATE6 = 6,
            ETFEATURETHXTEMPLATE7 = 7,
            ETFEATURETHXTEMPLATE9 = 9,
            ETFEATURETEMPLATENAME_Peak10Band = 0x100,
            ETFEATURETEMPLATENAME_EAXReverb = 0x101,
            ETFEATURETEMPLATENAME_EAX3Reverb = 0x102,
            ETFEATURETEMPLATENAME_VOICEFX = 0x103,
        }

        public enum _etContext : uint
        {
            ETCONTEXT_ENTERTAINMENT = 0,
            ETCONTEXT_GAME = 1,
            ETCONTEXT_AUDIOCREATION = 2,
        }

        public struct _stEnumMultiplexOutputsItemsData
        {
            /// <summary>0 speaker and headphone mix, 1 speaker, 2 headphone.</summary>
            public uint dwItem;
        }

        public struct _stEnumSpeakerConfigData
        {
            public uint speakerMask;
        }

        public struct _stSpeakerEnhancementPreset
        {
            public uint speakerConfig;
            public uint index;
        }

        public struct _stEnumSpeakerEnhancementPreset
        {
            public _stSpeakerEnhancementPreset SEPreset;
            /// <summary>NUL-terminated UTF-16 text.</summary>
            public char[] displayName;
            /// <summary>NUL-terminated UTF-16 path of the preset's picture.</summary>
            public char[] imageFile;
        }
    }

    public class CTSndCr
    {
        /// <summary>Test-tone channel bits.</summary>
        public enum TST_BROADCAST : uint
        {
            TESTOUTPUT_FL = 0x00080000,
            TESTOUTPUT_FR = 0x00100000,
            TESTOUTPUT_C = 0x00200000,
            TESTOUTPUT_SL = 0x00400000,
            TESTOUTPUT_SR = 0x00800000,
            TESTOUTPUT_RL = 0x01000000,
            TESTOUTPUT_RR = 0x02000000,
            TESTOUTPUT_LFE = 0x04000000,
        }
    }
}

namespace Interop
{
    /// <summary>Smart Volume modes (value of MeltazoControlID.THXSmrtVolMode).</summary>
    public enum THX_DynamX_SVM_MODE : uint
    {
        THX_DynamX_SVM_MODE_NORMAL = 0,
        THX_DynamX_SVM_MODE_LOUD = 1,
        THX_DynamX_SVM_MODE_NIGHT = 2,
    }
}
