/*
 * Formats hardware-profile effect parameters as display strings and maps profile group, sub-index
 * and avatar numbers to localized names, descriptions and images. HWProfileObject collects effect
 * items through AddHWProfileEffect. That method reads each item's raw parameter bytes through the
 * UnionBytesEffect overlay as a signed integer, unsigned integer or float, and formats the result
 * once. GetHWProfileEffectValueAsString later hands back that stored string by control ID.
 * MeltazoHWProfileUtil keeps no state: its static methods switch on the numbers passed in and fall
 * back to the unknown resource string, or the background avatar image, when nothing matches.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Collections.Generic;
using System.Globalization;

namespace Meltazo
{
    /// <summary>
    /// Overlays the same four bytes with an int and a float. Writing EffectByte1 to EffectByte4 and
    /// then reading EffectInt or EffectFloat reinterprets the bits with no arithmetic. EffectByte1
    /// sits at the lowest address, so on little-endian hardware bytes 01 00 00 00 read back as
    /// EffectInt 1.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    struct UnionBytesEffect
    {
        [FieldOffset(0)]
        public byte EffectByte1;

        [FieldOffset(1)]
        public byte EffectByte2;

        [FieldOffset(2)]
        public byte EffectByte3;

        [FieldOffset(3)]
        public byte EffectByte4;

        [FieldOffset(0)]
        public int EffectInt;

        [FieldOffset(0)]
        public float EffectFloat;
    }

    /// <summary>
    /// Holds one hardware profile's identity numbers and flags plus its formatted effect values. A
    /// new instance starts as factory default, not customizable, not auto-saved, with an empty
    /// effect list.
    /// </summary>
    public class HWProfileObject
    {
        /// <summary>
        /// Kept in insertion order and duplicate control IDs are accepted, but lookups only ever
        /// find the first item with a given ID.
        /// </summary>
        public List<HWProfileEffectItem> EffectItemList;
        public uint ProfileIndex = 0;
        public uint MainIndex = 0;
        public uint SubIndex = 0;
        public bool IsFactoryDefault = true;
        public bool IsCustomizable = false;
        public bool IsAutoSave = false; // false = User defined profile, Switch off time save
        public int AvatarID = 0;

        public bool HasInitialized = false;

        public HWProfileObject()
        {
            EffectItemList = new List<HWProfileEffectItem>();
        }

        /// <summary>
        /// Formats the parameter once, here, and stores the text with the item, so lookups never
        /// reformat. A ParamValue shorter than four bytes throws from the byte converters before
        /// anything is added to the list.
        /// </summary>
        public void AddHWProfileEffect(MeltazoControlID AID, stEffectsParamDetail AParamDetail)
        {
            // hwItem is a struct filled field by field; all three fields must be assigned before
            // the value can be copied into the list.
            HWProfileEffectItem hwItem;
            hwItem.MalCtrlID = AID;
            hwItem.ParamDetail = AParamDetail;
            hwItem.ParamDetailString = ConvertParamDetailToString(AParamDetail);
            EffectItemList.Add(hwItem);
        }

        /// <summary>
        /// Linear search by control ID in which the earliest added match wins. On a miss it returns
        /// false and leaves AEffectString exactly as the caller passed it.
        /// </summary>
        public bool GetHWProfileEffectValueAsString(MeltazoControlID AID, ref string AEffectString)
        {
            for (int i = 0; i < EffectItemList.Count; i++)
            {
                HWProfileEffectItem item = EffectItemList[i];
                if (item.MalCtrlID == AID)
                {
                    AEffectString = item.ParamDetailString;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Chooses how to read ParamValue from ParamType: 1 as a signed int, 2 as the same bits
        /// unsigned, and 0 as a float. Any other type yields "0" without reading the bytes. For
        /// type 1, bytes FF FF FF FF print "-1".
        /// </summary>
        private string ConvertParamDetailToString(stEffectsParamDetail AParamDetail)
        {
            switch (AParamDetail.ParamType)
            {
                // The case labels are raw ParamType numbers; the trailing names only tell which
                // encoding each number selects.
                case 1://MALEFFECT_BIT_INTEGER_SIGNED:
                    {
                        return ConvertBytesToInt(AParamDetail.ParamValue).ToString();
                    }
                case 2://MALEFFECT_BIT_INTEGER_UNSIGNED:
                    {
                        // The four bytes are read as unsigned, so bytes FF FF FF FF print "4294967295".
                        return ((uint)ConvertBytesToInt(AParamDetail.ParamValue)).ToString();
                    }
                case 0: // MALEFFECT_BIT_FLOAT:
                    {
                        // Invariant culture keeps the dot as decimal separator, so 1.5 prints
                        // "1.5" whatever the user's regional settings are.
                        return ConvertBytesToFloat(AParamDetail.ParamValue).ToString(CultureInfo.InvariantCulture);
                    }
                default:
                    {
                        return "0";
                    }
            }
        }

        /// <summary>
        /// Reads only the first four bytes of AByteArray. Extra bytes are ignored, and an array
        /// with fewer than four throws IndexOutOfRangeException.
        /// </summary>
        private float ConvertBytesToFloat(byte[] AByteArray)
        {
            UnionBytesEffect val;
            val = new UnionBytesEffect();

            val.EffectByte1 = AByteArray[0];
            val.EffectByte2 = AByteArray[1];
            val.EffectByte3 = AByteArray[2];
            val.EffectByte4 = AByteArray[3];
            return val.EffectFloat;
        }

        /// <summary>
        /// Performs the same byte copy as ConvertBytesToFloat but reads the result back through the
        /// int view of the overlay.
        /// </summary>
        private int ConvertBytesToInt(byte[] AByteArray)
        {
            UnionBytesEffect val;
            val = new UnionBytesEffect();

            val.EffectByte1 = AByteArray[0];
            val.EffectByte2 = AByteArray[1];
            val.EffectByte3 = AByteArray[2];
            val.EffectByte4 = AByteArray[3];
            return val.EffectInt;
        }
    }


    /// <summary>
    /// Static lookups from profile numbers to localized text and images. Nothing is cached, so
    /// every call asks MeltazoUtil for the resource again.
    /// </summary>
    public class MeltazoHWProfileUtil
    {
        /// <summary>
        /// Only the Gaming, Movies, Music and Communication groups have names here. Any other ID,
        /// ProfileGroupKaraoke included, returns the unknown string.
        /// </summary>
        public static String GetProfileGroupName(uint AGroupID)
        {
            switch (AGroupID)
            {
                case MalConst.ProfileGroupGaming:
                    return MeltazoUtil.GetResourceString("resStrProfileGroupGaming");
                case MalConst.ProfileGroupMovies:
                    return MeltazoUtil.GetResourceString("resStrProfileGroupMovies");
                case MalConst.ProfileGroupMusic:
                    return MeltazoUtil.GetResourceString("resStrProfileMusic");
                case MalConst.ProfileGroupCommunication:
                    return MeltazoUtil.GetResourceString("resStrProfileGroupCommunication");
            }

            return MeltazoUtil.GetResourceString("resStrUnknown");
        }

        /// <summary>
        /// Two-level lookup in which AMainIndex picks the group and ASubIndex the profile within
        /// it. A sub-index that exists only in another group finds no case and breaks out to the
        /// fallback, as does an unlisted group, so both return the unknown string.
        /// </summary>
        public static String GetHWProfileName(uint AMainIndex, uint ASubIndex)
        {
            // Fallback text, loaded up front and returned whenever no case returns early.
            String AName = MeltazoUtil.GetResourceString("resStrUnknown");

            switch (AMainIndex)
            {
                case MalConst.ProfileGroupGaming:
                    {
                        switch (ASubIndex)
                        {
                            // Each group's base sub-index is named after the group itself and
                            // reuses the group-name resource.
                            case MalConst.ProfileSubIndexGaming:
                                return MeltazoUtil.GetResourceString("resStrProfileGroupGaming");
                            case MalConst.ProfileSubIndexPositionalAudio:
                                return MeltazoUtil.GetResourceString("resStrProfilePositionalAudio");
                            case MalConst.ProfileSubIndexCinematicAction:
                                return MeltazoUtil.GetResourceString("resStrProfileCinematicAction");
                            case MalConst.ProfileSubIndexStadiumSurround:
                                return MeltazoUtil.GetResourceString("resStrProfileStadiumSurround");
                            case MalConst.ProfileSubIndexClearComms:
                                return MeltazoUtil.GetResourceString("resStrProfileClearComms");
                        }
                    }
                    break;

                case MalConst.ProfileGroupMovies:
                    {
                        switch (ASubIndex)
                        {
                            case MalConst.ProfileSubIndexMovies:
                                return MeltazoUtil.GetResourceString("resStrProfileGroupMovies");
                            case MalConst.ProfileSubIndexDynamicBoost:
                                return MeltazoUtil.GetResourceString("resStrProfileDynamicBoost");
                            case MalConst.ProfileSubIndexNightMode:
                                return MeltazoUtil.GetResourceString("resStrProfileNightMode");
                            case MalConst.ProfileSubIndexLoudMode:
                                return MeltazoUtil.GetResourceString("resStrProfileLoudMode");
                            case MalConst.ProfileSubIndexClearDialog:
                                return MeltazoUtil.GetResourceString("resStrProfileClearDialog");
                        }
                    }

                    break;

                // Here the base sub-index uses resStrProfileMusic, the same key
                // GetProfileGroupName returns for the Music group.
                case MalConst.ProfileGroupMusic:
                    {
                        switch (ASubIndex)
                        {
                            case MalConst.ProfileSubIndexMusic:
                                return MeltazoUtil.GetResourceString("resStrProfileMusic");
                            case MalConst.ProfileSubIndexWarmSound:
                                return MeltazoUtil.GetResourceString("resStrProfileWarmSound");
                            case MalConst.ProfileSubIndexVocalPurity:
                                return MeltazoUtil.GetResourceString("resStrProfileVocalPurity");
                            case MalConst.ProfileSubIndexSBXDefault:
                                return MeltazoUtil.GetResourceString("resStrProfileSBXDefault");
                            case MalConst.ProfileSubIndexSmartVolume:
                                return MeltazoUtil.GetResourceString("resStrProfileSmartVolume");
                        }
                    }
                    break;
                case MalConst.ProfileGroupCommunication:
                    {
                        switch (ASubIndex)
                        {
                            case MalConst.ProfileSubIndexCommunication:
                                return MeltazoUtil.GetResourceString("resStrProfileGroupCommunication");
                            case MalConst.ProfileSubIndexVoiceCall:
                                return MeltazoUtil.GetResourceString("resStrProfileVoiceCall");
                            case MalConst.ProfileSubIndexVoiceFocus:
                                return MeltazoUtil.GetResourceString("resStrProfileVoiceFocus");
                            case MalConst.ProfileSubIndexVoiceRecognition:
                                return MeltazoUtil.GetResourceString("resStrProfileVoiceRecognition");
                            case MalConst.ProfileSubIndexVoiceEffect:
                                return MeltazoUtil.GetResourceString("resStrProfileVoiceFX");
                        }
                    }
                    break;
                // Karaoke profiles get names here even though GetProfileGroupName has no Karaoke
                // case.
                case MalConst.ProfileGroupKaraoke:
                    {
                        switch (ASubIndex)
                        {
                            case MalConst.ProfileSubIndexKaraokeMain:
                                return MeltazoUtil.GetResourceString("resStrProfileGroupKaraoke");
                            case MalConst.ProfileSubIndexKaraoke:
                                return MeltazoUtil.GetResourceString("resStrProfileKaraoke");
                            case MalConst.ProfileSubIndexChat:
                                return MeltazoUtil.GetResourceString("resStrProfileChat");
                            case MalConst.ProfileSubIndexBroadcast:
                                return MeltazoUtil.GetResourceString("resStrProfileBroadcast");
                            case MalConst.ProfileSubIndexRecording:
                                return MeltazoUtil.GetResourceString("resStrProfileRecording");
                        }
                    }
                    break;
            }

            return AName;
        }

        /// <summary>
        /// Maps an avatar ID to its image resource. Any ID not listed falls through to
        /// ImageAvatarBkgnd, so every input produces some image lookup.
        /// </summary>
        public static ImageSource GetHWProfileAvatarImageSource(int AAvatarID)
        {
            switch (AAvatarID)
            {
                case MalConst.ProfileAvatarDynamicBoost:
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarDynamicBoost");
                case MalConst.ProfileAvatarVolumeEqualizer:
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarVolumeEqualizer");
                case MalConst.ProfileAvatarVolumeAmplifier:
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarVolumeAmplifier");
                case MalConst.ProfileAvatarClearDialog:
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarClearDialog");
                case MalConst.ProfileAvatarWarmSound:
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarWarmSound");
                case MalConst.ProfileAvatarVocalPurity:
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarVocalPurity");
                case MalConst.ProfileAvatarBoomingBass:
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarBoomingBass");
                case MalConst.ProfileAvatarAdaptiveVolume:
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarAdaptiveVolume");
                case MalConst.ProfileAvatarPositionalAudio:
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarPositionalAudio");
                case MalConst.ProfileAvatarCinematicAction:
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarCinematicAction");
                case MalConst.ProfileAvatarStadiumSurround:
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarStadiumSurround");
                case MalConst.ProfileAvatarClearComms:
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarClearComms");
                case MalConst.ProfileAvatarVoiceCall:
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarVoiceCall");
                case MalConst.ProfileAvatarNoiseElimination:
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarNoiseElimination");
                case MalConst.ProfileAvatarSpeechToText:
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarSpeechToText");
                case MalConst.ProfileAvatarVoiceMorph:
                    return MeltazoUtil.GetResourceImageBrush("ImageAvatarVoiceMorph");
            }

            return MeltazoUtil.GetResourceImageBrush("ImageAvatarBkgnd");
        }

        /// <summary>
        /// Follows the same two-level lookup as GetHWProfileName, with two differences. The group
        /// base sub-indexes, such as ProfileSubIndexGaming, have no description, and the Karaoke
        /// group has no case. Both therefore return the unknown string.
        /// </summary>
        public static String GetHWProfileDescription(uint AMainIndex, uint ASubIndex)
        {
            String AName = MeltazoUtil.GetResourceString("resStrUnknown");

            switch (AMainIndex)
            {
                case MalConst.ProfileGroupGaming:
                    {
                        switch (ASubIndex)
                        {
                            case MalConst.ProfileSubIndexPositionalAudio:
                                return MeltazoUtil.GetResourceString("resStrDescriptionPositionalAudio");
                            case MalConst.ProfileSubIndexCinematicAction:
                                return MeltazoUtil.GetResourceString("resStrDescriptionCinematicAction");
                            case MalConst.ProfileSubIndexStadiumSurround:
                                return MeltazoUtil.GetResourceString("resStrDescriptionStadiumSurround");
                            case MalConst.ProfileSubIndexClearComms:
                                return MeltazoUtil.GetResourceString("resStrDescriptionClearComms");
                        }
                    }
                    break;

                case MalConst.ProfileGroupMovies:
                    {
                        switch (ASubIndex)
                        {
                            case MalConst.ProfileSubIndexDynamicBoost:
                                return MeltazoUtil.GetResourceString("resStrDescriptionDynamicBoost");
                            case MalConst.ProfileSubIndexNightMode:
                                return MeltazoUtil.GetResourceString("resStrDescriptionNightMode");
                            case MalConst.ProfileSubIndexLoudMode:
                                return MeltazoUtil.GetResourceString("resStrDescriptionLoudMode");
                            case MalConst.ProfileSubIndexClearDialog:
                                return MeltazoUtil.GetResourceString("resStrDescriptionClearDialog");
                        }
                    }

                    break;

                case MalConst.ProfileGroupMusic:
                    {
                        switch (ASubIndex)
                        {
                            case MalConst.ProfileSubIndexWarmSound:
                                return MeltazoUtil.GetResourceString("resStrDescriptionWarmSound");
                            case MalConst.ProfileSubIndexVocalPurity:
                                return MeltazoUtil.GetResourceString("resStrDescriptionVocalPurity");
                            case MalConst.ProfileSubIndexSBXDefault:
                                return MeltazoUtil.GetResourceString("resStrDescriptionSBXDefault");
                            case MalConst.ProfileSubIndexSmartVolume:
                                return MeltazoUtil.GetResourceString("resStrDescriptionSmartVolume");
                        }
                    }
                    break;
                case MalConst.ProfileGroupCommunication:
                    {
                        switch (ASubIndex)
                        {
                            case MalConst.ProfileSubIndexVoiceCall:
                                return MeltazoUtil.GetResourceString("resStrDescriptionVoiceCall");
                            case MalConst.ProfileSubIndexVoiceFocus:
                                return MeltazoUtil.GetResourceString("resStrDescriptionVoiceFocus");
                            case MalConst.ProfileSubIndexVoiceRecognition:
                                return MeltazoUtil.GetResourceString("resStrDescriptionVoiceRecognition");
                            case MalConst.ProfileSubIndexVoiceEffect:
                                return MeltazoUtil.GetResourceString("resStrDescriptionVoiceFX");
                        }
                    }
                    break;
            }

            return AName;
        }



    }
}
