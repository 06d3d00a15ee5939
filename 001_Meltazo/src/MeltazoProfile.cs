/*
 * Manages named sets of audio-device settings kept as XML files: it finds factory and per-user
 * profile files, reads each into a flat key table, turns its settings keys into control IDs,
 * compares them with live values read through MeltazoControl, writes them back to the device, and
 * saves the device's current state as a new file. The instance shares state across calls:
 * MalXMLList holds the current profile's table, CurrentValueList caches live values, HasModified
 * tracks drift from the profile, and MeltazoProfileList is built lazily by GetProfileList.
 * LoadLastProfile must run first, since it sets the hardware ID and both folders. SetProfileIndex,
 * SaveAsProfile, DeleteProfileIndex, ImportProfile and ExportProfile return early until the list
 * has been built. Changes are announced through the status event, and the current profile path and
 * avatar are also kept in per-user registry values.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.IO;
using CTAudio2.MalLgcyApp2;
using System.Globalization;
using System.Windows;
using System.Text;

namespace Meltazo
{
    /// <summary>
    /// Values passed to MeltazoProfileStatusChanged. ProfileChanged reports a change of current
    /// profile, of its modified flag or a full clear; ProfileListChanged is raised by
    /// SaveAsProfile, ImportProfile and DeleteProfileIndex when the list's contents change.
    /// </summary>
    public enum MeltazoProfileStatusID
    {
        ProfileChanged,
        ProfileListChanged,
    }

    /// <summary>
    /// Generic one-argument handler shape; this class only uses it with MeltazoProfileStatusID as
    /// the argument.
    /// </summary>
    public delegate void MeltazoProfileStatusChangedEventHandler<ParameterType>(ParameterType Param);

    /// <summary>
    /// One instance follows one device at a time; LoadLastProfile switches to a device and
    /// ClearAllProfiles drops it, each resetting the per-device fields.
    /// </summary>
    public class MeltazoProfile
    {
        /// <summary>
        /// Raised synchronously by CallMeltazoProfileStatusChanged, on whichever thread made the
        /// change, and only when a handler is attached.
        /// </summary>
        public event MeltazoProfileStatusChangedEventHandler<MeltazoProfileStatusID> MeltazoProfileStatusChanged = null;
        private MeltazoControl MalCtrl = null;
        private CTAudioLibrary AudioLibrary = null;
        /// <summary>
        /// Empty when no device is loaded or when ProductInfo.SupportAppProfile rejects the
        /// device's ID. While it is empty, registry writes are skipped, SaveProfileToXML refuses to
        /// write, and GetProfileDisplayName returns an empty name for a modified state.
        /// </summary>
        private string CurrentHardwareID = "";
        private string CurrentEndpointID = "";
        /// <summary>
        /// Per-user folder under LocalApplicationData that receives saved and imported profiles;
        /// set by SetProfileSaveFolder.
        /// </summary>
        private string ProfileSaveFolder = "";
        /// <summary>
        /// Read-only folder under the application's base directory holding the factory profiles and
        /// Profile.ini; set by SetProfileFactoryFolder.
        /// </summary>
        private string ProfileFactoryFolder = "";
        /// <summary>
        /// Factory entries come before custom ones, each group by display name, except for the one
        /// product that skips sorting in InitializeProfileList. Positions here are what
        /// GetProfileIndex and SetProfileIndex expose, plus one.
        /// </summary>
        private List<MeltazoProfileInfo> MeltazoProfileList = null;
        /// <summary>
        /// True once GetProfileList has filled MeltazoProfileList. LoadLastProfile and
        /// ClearAllProfiles reset it, so the next GetProfileList rebuilds the list for the new
        /// device.
        /// </summary>
        private bool HasInitialized = false;
        /// <summary>
        /// True when the device settings have drifted from the loaded profile, or when no profile
        /// matched at load time. While it is true, IsProfileCurrent is false and the display name
        /// falls back to the custom preset name.
        /// </summary>
        private bool HasModified = false;
        /// <summary>
        /// Read from ProductInfo per hardware ID. When false, LoadLastProfile never searches the
        /// list for a matching profile and RevertProfileModified never clears the modified flag.
        /// LoadProfileList also passes it as the flag that converts list entries to control IDs.
        /// </summary>
        private bool SupportProfileSync = false;
        /// <summary>
        /// Table of the current profile. Info entries keep string keys such as "info_avatar",
        /// converted settings use MeltazoControlID keys, and unmapped settings such as
        /// "settings_color_mode" stay as strings. CompareMeltazoSettings, ApplyMeltazoSettings and
        /// CheckModified all read from it.
        /// </summary>
        private Hashtable MalXMLList = new Hashtable();
        /// <summary>
        /// Cache of live device values as strings, keyed by MeltazoControlID. It is filled by
        /// GetCurrentValue, pruned per ID by CheckModified, and emptied by LoadLastProfile.
        /// </summary>
        private Hashtable CurrentValueList = new Hashtable();
        /// <summary>
        /// Resolved avatar path of the loaded profile, used as the baseline in CheckAvatarModified.
        /// Avatar holds the avatar in use, which the user can change away from this one.
        /// </summary>
        private string CurrentProfileAvatar = "";
        /// <summary>
        /// Sub-folder name appended to both profile folders. It also selects which registry value
        /// name stores the current profile path.
        /// </summary>
        private string strCustomizeProfile = "";
        /// <summary>
        /// Cleared through PauseUpdateForTHXSurround(false); while it is false, CheckModified
        /// ignores the surround enable and level controls.
        /// </summary>
        private bool UpdateCallbackForTHXSurround = true;
        /// <summary>
        /// When true, equalizer preamp and band values are written only if the device's current
        /// string differs from the stored one; see CheckAndSetMeltazoValueAsFloat.
        /// </summary>
        private bool CheckPresetValueBeforeApply = false;

        public bool ProfileSupported { 
            get 
            {
                // A profile can be used when a supported hardware ID is loaded, or in any case
                // when MeltazoUtil reports an internal test run.
                return (CurrentHardwareID != "" || MeltazoUtil.IsInternalTest());
            }
        }

        private string _CurrentProfileFullName = "";
        /// <summary>
        /// Assigning through the property also stores the path in the per-user registry under the
        /// device's settings key, whenever a hardware ID is loaded. ClearAllProfiles and one branch
        /// of LoadLastProfile write _CurrentProfileFullName directly, which changes the name
        /// without that registry write.
        /// </summary>
        private string CurrentProfileFullName
        {
            get
            {
                return _CurrentProfileFullName;
            }
            set
            {
                _CurrentProfileFullName = value;
                if (CurrentHardwareID != "")
                {
                    // One particular customize-folder value stores its path under its own registry
                    // value name, so it does not overwrite the ordinary "Profile" entry.
                    // LoadLastProfile reads with the same rule.
                    if (strCustomizeProfile.CompareTo("KratosS3") ==0) {
                        MeltazoUtil.SetCurrentUserRegistryKey(GetRegistryProfileKey(), "KratosS3Profile", _CurrentProfileFullName);
                    } else {
                        MeltazoUtil.SetCurrentUserRegistryKey(GetRegistryProfileKey(), "Profile", _CurrentProfileFullName);
                    }
                }
            }
        }

        private uint _ID = 0;
        /// <summary>
        /// Profile ID and sub-ID of the current profile, taken from its info section by
        /// SetProfileIndex or from the matching list entry. RestoreDefault assigns fixed values
        /// instead.
        /// </summary>
        private uint ID
        {
        	get { return _ID; }
            set { _ID = value; }
        }

        private uint _SubID = 0;
        private uint SubID
        {
            get { return _SubID; }
            set { _SubID = value; }
        }

        private string _Avatar = "";
        /// <summary>
        /// Avatar in use; the setter does nothing when the same string is assigned again. A
        /// different value is resolved and saved by SetAvatar and then compared with the profile's
        /// own avatar.
        /// </summary>
        public string Avatar
        {
            get
            {
                return _Avatar;
            }
            set
            {
                if (value != _Avatar)
                {
                    SetAvatar(value);
                    // The avatar on its own can mark the profile modified. Setting it back to the
                    // profile's avatar goes through RevertProfileModified, which clears the flag
                    // only if every device setting also matches.
                    if (CheckAvatarModified())
                        SetProfileModified(true);
                    else 
                        RevertProfileModified();
                }
            }
        }

        /// <summary>
        /// Stores a resolved avatar path, or an empty string when the file cannot be found, and
        /// mirrors the result into the registry "Avatar" value so LoadLastProfile can restore it
        /// for an unmatched state.
        /// </summary>
        private void SetAvatar(string ANewAvatar)
        {
            if (ANewAvatar != "")
            {
                // A bare file name, such as the one saved in a profile's info section, is resolved
                // into the avatar folder, which is created first if needed. A value that already
                // has a directory part is used as given.
                if (Path.GetDirectoryName(ANewAvatar) == "")
                {
                    AvatarDialog.CheckAndCreateAvatarFolder();
                    ANewAvatar = AvatarDialog.GetAvatarFullname(ANewAvatar);
                }
                // A path to a missing file is turned into an empty avatar rather than kept.
                if (File.Exists(ANewAvatar))
                {
                    _Avatar = ANewAvatar;
                }
                else _Avatar = "";
            }
            else _Avatar = "";
            if (CurrentHardwareID != "")
                MeltazoUtil.SetCurrentUserRegistryKey(GetRegistryProfileKey(), "Avatar", _Avatar);
        }

        /// <summary>
        /// Written into every saved file's info section and used as the upper bound when an import
        /// checks a file's version. A file marked "1.0" is read with the older element names.
        /// </summary>
        private string CurrentXMLVersion = "2.0";
        /// <summary>
        /// Element and attribute names of the profile XML. The loader flattens them into keys such
        /// as "settings_graphic_eq_enable", which is "settings", the element and the attribute
        /// joined by underscores; GetSettingsKey and the Replace helpers depend on that exact form.
        /// </summary>
        private string strXMLHeader = "profile";
        private string strXMLInfo = "info";
        private string strXMLAvatar = "avatar";
        private string strXMLDeviceID = "device_id";
        private string strXMLProfileID = "profile_id";
        private string strXMLProfileSubID = "profile_sub_id";
        private string strXMLProfileName = "profile_name";
        private string strXMLVersion = "version";
        private string strXMLSettings = "settings";
        private string strXMLEnable = "enable";
        private string strXMLLevel = "level";
        private string strXMLCrossoverFreq = "cross_freq";
        private string strXMLMode = "mode";
        private string strXMLPreset = "preset";
        /// <summary>
        /// The band element names count from zero, so EqualizerBand1 is stored as "band0" and
        /// EqualizerBand10 as "band9".
        /// </summary>
        private string strXMLBand1 = "band0";
        private string strXMLBand2 = "band1";
        private string strXMLBand3 = "band2";
        private string strXMLBand4 = "band3";
        private string strXMLBand5 = "band4";
        private string strXMLBand6 = "band5";
        private string strXMLBand7 = "band6";
        private string strXMLBand8 = "band7";
        private string strXMLBand9 = "band8";
        private string strXMLBand10 = "band9";
        private string strXMLGain = "gain";
        private string strXMLPhySpkCfg = "phy_spk";
        private string strXMLSpkSize = "spk_sz";
        private string strXMLPreamp = "preamp";
        /// <summary>
        /// Booleans are written as these exact lowercase words; StringToBool treats any other text
        /// as false.
        /// </summary>
        private string strXMLTrue = "true";
        private string strXMLFalse = "false";
        private string strXMLTHXSurround = "thx_surround";
        private string strXMLTHXCrystalizer = "thx_crystalizer";
        private string strXMLTHXBass = "thx_bass";
        private string strXMLTHXSmartVolume = "thx_svm";
        private string strXMLTHXDialogPlus = "thx_dlgplus";
        private string strXMLSurround = "surround";
        private string strXMLCrystalizer = "crystalizer";
        private string strXMLBass = "bass";
        private string strXMLSmartVolume = "svm";
        private string strXMLDialogPlus = "dlgplus";
        private string strXMLSimpleSurround = "stereo_surround";
        private string strXMLVoiceFX = "voicefx";
        private string strXMLPitch = "pitch";
        private string strXMLFormants = "formants";
        private string strXMLF1 = "f1";
        private string strXMLF2 = "f2";
        private string strXMLF3 = "f3";
        private string strXMLQuiver = "quiver";
        private string strXMLModulation = "modulation";
        private string strXMLVariability = "variability";
        /// <summary>
        /// Colour element and mode attribute combine into the "settings_color_mode" key that
        /// CheckColorThemeModified and ApplyColorThemeSettings look up as a string.
        /// </summary>
        private string strXMLColorTheme = "color";
        private string strXMLScoutMode = "scout_mode";
        private string strXMLSpkCfg = "spkcfg";
        private string strXMLSwfMgt = "swf_mgt";
        private string strXMLEqualizer = "graphic_eq";
        private string strXMLEAXEnv = "eax_effects";

        /// <summary>
        /// Only stores the collaborators and creates an empty list; folders, the hardware ID and
        /// the profile table stay empty until LoadLastProfile runs.
        /// </summary>
        public MeltazoProfile(MeltazoControl ACtrl, CTAudioLibrary AudioLib, EncoderManager AEncoderMgr)
        {
            CheckPresetValueBeforeApply = ProductInfo.IsMeltazoCardProduct();
            MalCtrl = ACtrl;
            AudioLibrary = AudioLib;
            MeltazoProfileList = new List<MeltazoProfileInfo>();
        }

        /// <summary>
        /// Passing false makes CheckModified skip the surround enable and level controls until this
        /// is called again with true.
        /// </summary>
        public void PauseUpdateForTHXSurround(bool AEnable)
        {
            UpdateCallbackForTHXSurround = AEnable;
        }

        /// <summary>
        /// Picks the factory folder under the application's base directory: "profile\{host GUID}"
        /// in host-profile mode, "profile\&lt;hardware ID&gt;" when factory profiles are kept per
        /// device, otherwise plain "profile".
        /// </summary>
        private void SetProfileFactoryFolder(string AHardwareID)
        {
            string SubFolder;

            if (ProductInfo.SaveHostProfile())
            {
                SubFolder = @"profile\{" + MalLgcyLib.HostGuid.ToString() + "}";
            }
            else if (ProductInfo.LoadFactoryProfileByHardwareID())
                SubFolder = @"profile\" + AHardwareID;
            else SubFolder = @"profile";

            ProfileFactoryFolder = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, SubFolder);
        }

        /// <summary>
        /// The per-user folder always sits under LocalApplicationData. Its last part is "{host
        /// GUID}" in host-profile mode, otherwise the raw hardware ID passed in.
        /// </summary>
        private void SetProfileSaveFolder(string AHardwareID)
        {
            string SubFolder;

            if (ProductInfo.SaveHostProfile())
            {
                SubFolder = @"ExampleAudioVendor\" + ProductInfo.GetAppDataFolderName() + @"\profile\{" + MalLgcyLib.HostGuid.ToString() + "}";
            }
            else SubFolder = @"ExampleAudioVendor\" + ProductInfo.GetAppDataFolderName() + @"\profile\" + AHardwareID;

            ProfileSaveFolder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), SubFolder);
        }

        /// <summary>
        /// Should be set before the list is built. InitializeProfileList appends this value
        /// directly to both folder paths, with no separator added, and the registry value name is
        /// also picked from it.
        /// </summary>
        public void SetCustomizeProfileFolder(string custFolder)
        {
            strCustomizeProfile = custFolder;
        }

        /// <summary>
        /// Per-device registry sub-key, for example "Settings\{host GUID}" in host-profile mode, or
        /// "Settings\" followed by the current hardware ID otherwise.
        /// </summary>
        public string GetRegistryProfileKey()
        {
            if (ProductInfo.SaveHostProfile())
                return @"Settings\{" + MalLgcyLib.HostGuid.ToString() + "}";
            else return @"Settings\" + CurrentHardwareID;
        }

        /// <summary>
        /// Drops the device: it resets the ID, name and list state through the backing fields, so
        /// no registry value is rewritten. MalXMLList and the avatar are left as they are.
        /// Listeners get ProfileChanged.
        /// </summary>
        public void ClearAllProfiles()
        {
            HasInitialized = false;
            MeltazoProfileList.Clear();
            CurrentHardwareID = "";
            CurrentEndpointID = "";
            _CurrentProfileFullName = "";
            _ID = 0;
            _SubID = 0;

            CallMeltazoProfileStatusChanged(MeltazoProfileStatusID.ProfileChanged);
        }

        /// <summary>
        /// Called per control change to keep HasModified in step with the device. It reacts only
        /// while a profile is loaded and only for controls the profile stores. Controls absent from
        /// MalXMLList cannot change the flag here.
        /// </summary>
        public void CheckModified(MeltazoControlID AID)
        {
            if (CurrentProfileFullName != "")
            {
                // While surround updates are paused, changes to the surround enable and level are
                // not counted against the profile.
                if (!UpdateCallbackForTHXSurround && (AID == MeltazoControlID.THXSurroundEnable
                    || AID == MeltazoControlID.THXSurroundValue)) return;
                if (MalXMLList.ContainsKey(AID))
                {
                    // Drops the cached value so that CheckIDModified reads the control again
                    // instead of comparing a value read before this change.
                    RemoveCurrentValue(AID);
                    if (CheckIDModified(MalXMLList, AID))
                    {
                        // A changed equalizer or voice-effect active preset is not, on its own,
                        // enough to set the modified flag; only other controls mark the profile
                        // modified here.
                        if (AID != MeltazoControlID.EqualizerActivePreset
                            && AID != MeltazoControlID.MicVoiceFXActivePreset)
                            SetProfileModified(true);
                    }
                    else RevertProfileModified();
                }
            }
        }

        /// <summary>
        /// Clears HasModified only when sync is supported, the avatar equals the profile's, and a
        /// full CompareMeltazoSettings pass finds no difference. Otherwise the flag stays as it is.
        /// </summary>
        private void RevertProfileModified()
        {
            if (HasModified && SupportProfileSync && !CheckAvatarModified())
            {
                if (CompareMeltazoSettings(MalXMLList))
                {
                    SetProfileModified(false);
                }
            }
        }

        /// <summary>
        /// Case-insensitive path comparison, so "C:\A.png" and "c:\a.png" count as the same avatar;
        /// two empty strings also match.
        /// </summary>
        private bool CheckAvatarModified()
        {
            if (CurrentProfileAvatar.ToLower() == this.Avatar.ToLower()) return false;
            else
            {
                Util.PrintDebug("Profile settings mismatch: Avatar P: " + CurrentProfileAvatar + " C: " + this.Avatar);
                return true;
            }
        }

        /// <summary>
        /// Compares the profile's stored colour code with five characters cut from the current
        /// theme's source string, starting at index 11. A profile without a colour entry never
        /// counts as different.
        /// </summary>
        private bool CheckColorThemeModified(Hashtable AHashList) {
            if (AHashList.ContainsKey("settings_color_mode")) {
                string themeStr = MeltazoUtil.CurrentColorTheme.Source.ToString();
                if (themeStr != null) {
                	themeStr = themeStr.Substring(11, 5);
                    if ((string)AHashList["settings_color_mode"] != themeStr) return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Reports a difference only when the table stores this ID and the live value can be read
        /// and differs as a string. A missing key or a failed read counts as a match, which is why
        /// CompareMeltazoSettings can check every ID unconditionally.
        /// </summary>
        private bool CheckIDModified(Hashtable AHashList, MeltazoControlID AID)
        {
            if (AHashList.ContainsKey(AID))
            {
                string CurrentStrValue;
                if (GetCurrentValue(AID, out CurrentStrValue))
                {
                    if ((string)AHashList[AID] != CurrentStrValue)
                    {
                        Util.PrintDebug("Profile settings mismatch: " + AID + " P: " + (string)AHashList[AID] + " C: " + CurrentStrValue);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Values are read from the device once and cached until RemoveCurrentValue or
        /// ClearCurrentValueList runs. This keeps a full CompareMeltazoSettings pass from querying
        /// each control repeatedly.
        /// </summary>
        private bool GetCurrentValue(MeltazoControlID AID, out string AStrValue)
        {
            if (!CurrentValueList.ContainsKey(AID))
            {
                string CurrentStrValue;
                // A failed read is not cached, so the next call asks the control again.
                if (MalCtrl.GetParamAsString(AID, out CurrentStrValue))
                {
                    CurrentValueList.Add(AID, CurrentStrValue);
                }
                else
                {
                    AStrValue = "";
                    return false;
                }
            }

            AStrValue = (string)CurrentValueList[AID];
            return true;
        }

        /// <summary>
        /// Returns whether a cached value existed; CheckModified ignores the result.
        /// </summary>
        private bool RemoveCurrentValue(MeltazoControlID AID)
        {
            if (CurrentValueList.ContainsKey(AID))
            {
                CurrentValueList.Remove(AID);
                return true;
            }
            else return false;
        }

        /// <summary>
        /// True when a profile is loaded and the settings have not drifted from it.
        /// </summary>
        public bool IsProfileCurrent()
        {
            return !HasModified && CurrentProfileFullName != "";
        }

        /// <summary>
        /// After a temporary change (the speaker test's effects), the profile is current again when
        /// every setting matches it.
        /// </summary>
        public void RestoreProfileCurrent()
        {
            if (HasModified && CurrentProfileFullName != "" && CompareMeltazoSettings(MalXMLList)) SetProfileModified(false);
        }

        /// <summary>
        /// Always raises ProfileChanged, even when the flag already had the requested value.
        /// </summary>
        public void SetProfileModified(bool AModified)
        {
            HasModified = AModified;
            CallMeltazoProfileStatusChanged(MeltazoProfileStatusID.ProfileChanged);
        }

        /// <summary>
        /// Reads DefaultProfile from the [Settings] section of Profile.ini in the factory folder.
        /// For a value such as "x.xml" the result is that file's full path in the factory folder; a
        /// missing ini or empty entry gives "".
        /// </summary>
        private string GetFactoryDefaultProfileName()
        {
            string DefaultProfileName = "";
            string DefaultProfileIni = Path.Combine(ProfileFactoryFolder, "Profile.ini");
            if (File.Exists(DefaultProfileIni))
            {
                string Filename = Util.GetIniFileString(DefaultProfileIni, "Settings", "DefaultProfile", DefaultProfileName);
                if (Filename != "")
                {
                    return Path.Combine(ProfileFactoryFolder, Filename);
                }
                else return DefaultProfileName;
            }
            else return DefaultProfileName;
        }

        /// <summary>
        /// Hardware IDs rejected here leave CurrentHardwareID empty, which turns off registry use
        /// and saving for that device.
        /// </summary>
        private bool CheckHardwareIDSupported(string AHardwareID)
        {
            return ProductInfo.SupportAppProfile(AHardwareID);
        }

        /// <summary>
        /// Selects the device and works out which profile it is currently on. It tries the path
        /// saved in the registry, or else the factory default, and keeps it only if every stored
        /// setting equals the device. Failing that, with sync support it takes the first list entry
        /// that matches. If nothing matches, the state is marked modified and the last avatar is
        /// restored from the registry. It ends by raising ProfileChanged.
        /// </summary>
        public void LoadLastProfile(string AHardwareID, string AEndpointID)
		{
            // Resetting HasInitialized makes the next GetProfileList rebuild the list from the new
            // device's folders.
            HasInitialized = false;
            if (CheckHardwareIDSupported(AHardwareID))
                CurrentHardwareID = AHardwareID;
            else CurrentHardwareID = "";
            CurrentEndpointID = AEndpointID;

            // Both folders use the hardware ID as passed in, even when it was not accepted as
            // CurrentHardwareID.
            SetProfileFactoryFolder(AHardwareID);
            SetProfileSaveFolder(AHardwareID);
            bool bFound = false;
            _CurrentProfileFullName = "";
            _ID = 0;
            _SubID = 0;
            // Cached live values belong to the previous device or state, so they are dropped
            // before any comparison.
            ClearCurrentValueList();

            SupportProfileSync = ProductInfo.SupportAppProfileSync(AHardwareID);
            if (AHardwareID != "")
            {
                string TmpFile = "";
                // The registry read falls back to the factory default path when no profile was
                // saved for this device.
                if (strCustomizeProfile.CompareTo("KratosS3") == 0)
                    TmpFile = MeltazoUtil.GetCurrentUserRegistryKey(GetRegistryProfileKey(), "KratosS3Profile", GetFactoryDefaultProfileName());
                else
                    TmpFile = MeltazoUtil.GetCurrentUserRegistryKey(GetRegistryProfileKey(), "Profile", GetFactoryDefaultProfileName());

                if (TmpFile != "" && File.Exists(TmpFile))
                {
                    // The hardware check is off here because the file was chosen earlier for this
                    // device; keys are converted so the comparison can use control IDs.
                    if (LoadProfileFromXML(TmpFile, MalXMLList, false, false, true))
                    {
                        // Set through the backing field, so the registry entry that produced this
                        // path is not rewritten.
                        _CurrentProfileFullName = TmpFile;
                        SetCurrentProfileAvatar();
                        // If the device no longer matches, the path and table stay loaded but
                        // bFound stays false, so the state ends up marked modified unless the
                        // search below finds a match.
                        if (CompareMeltazoSettings(MalXMLList))
                        {
                            HasModified = false;
                            bFound = true;
                        }
                    }
                }
                if (!bFound && SupportProfileSync)
                {
                    // GetProfileList runs here, so with sync support the list is built as part of
                    // loading.
                    MeltazoProfileInfo ProfileInfo = SearchMatchingProfile();
                    // A default MeltazoProfileInfo stands for "no match" and is what
                    // SearchMatchingProfile returns when nothing fits.
                    if (!ProfileInfo.Equals(new MeltazoProfileInfo()))
                    {
                        // Set through the property, so the registry now points at the matching
                        // profile.
                        CurrentProfileFullName = ProfileInfo.ProfileFileName;
                        ID = ProfileInfo.ID;
                        SubID = ProfileInfo.SubID;
                        // A copy, so later changes to MalXMLList leave the list entry's table
                        // untouched; a reference taken earlier from GetCurrentProfileInfoList
                        // still points at the old table.
                        MalXMLList = new Hashtable(ProfileInfo.ContentXMLList);
                        SetCurrentProfileAvatar();
                        HasModified = false;
                        bFound = true;
                    }
                }
            }

            // No profile fits the device, so the state counts as modified and the avatar comes
            // back from the registry instead of a profile.
            if (!bFound)
            {
                HasModified = true;
                string StrAvatar = "";
                if (CurrentHardwareID != "")
                    StrAvatar = MeltazoUtil.GetCurrentUserRegistryKey(GetRegistryProfileKey(), "Avatar", "");
                SetAvatar(StrAvatar);
            }

            CallMeltazoProfileStatusChanged(MeltazoProfileStatusID.ProfileChanged);
		}

        private void ClearCurrentValueList()
        {
            CurrentValueList.Clear();
        }

        /// <summary>
        /// Linear scan in list order that returns the first entry whose stored settings all equal
        /// the device, so with two matching profiles the one sorted earlier wins. With no match it
        /// returns a default MeltazoProfileInfo.
        /// </summary>
        private MeltazoProfileInfo SearchMatchingProfile()
        {
            int MatchIndex = -1;
            Util.PrintDebug("Searching for matching profile");
            List<MeltazoProfileInfo> List = GetProfileList();
            for (int i = 0; i < List.Count; i++)
            {
                MeltazoProfileInfo TmpInfo = List[i];
                if (CompareMeltazoSettings(TmpInfo.ContentXMLList))
                {
                    MatchIndex = i;
                    break;
                }
            }
            Util.PrintDebug("Searching profile completed");
            if (MatchIndex >= 0) return List[MatchIndex];
            else return new MeltazoProfileInfo();
        }

        /// <summary>
        /// Makes the factory default profile current without writing any settings to the device,
        /// and records its path in the registry through the property. The modified flag is cleared
        /// without comparing, and ProfileChanged is raised.
        /// </summary>
        public void RestoreDefault()
        {
            CurrentProfileFullName = GetFactoryDefaultProfileName();
            ID = 4;
            SubID = 0;
            LoadProfileFromXML(CurrentProfileFullName, MalXMLList, false, false, true);
            SetCurrentProfileAvatar();
            HasModified = false;

            CallMeltazoProfileStatusChanged(MeltazoProfileStatusID.ProfileChanged);
        }

        /// <summary>
        /// Takes the avatar named in the loaded profile's info section, switching "jpg" to "png"
        /// when the product uses PNG avatars. It then resolves it through SetAvatar. Any failure
        /// while reading the entry leaves the avatar empty.
        /// </summary>
        private void SetCurrentProfileAvatar()
        {
            string CurrentAvatar = "";
            string Key = GetInfoKey(strXMLAvatar);
            if (MalXMLList.ContainsKey(Key))
            {
                try
                {
                    CurrentAvatar = (string)MalXMLList[Key];
                    if (ProductInfo.IsUsePngForProfileAvatar())
                        CurrentAvatar = CurrentAvatar.Replace("jpg", "png");
                }
                catch { }
            }
            SetAvatar(CurrentAvatar);
            // Taken after SetAvatar so that the baseline is the resolved full path, the same form
            // the Avatar property holds; CheckAvatarModified then compares like with like.
            CurrentProfileAvatar = this.Avatar;
        }

        /// <summary>
        /// While a profile is current, returns its name; otherwise returns the custom preset name,
        /// or "" when no hardware ID is loaded.
        /// </summary>
        public string GetProfileDisplayName()
        {
            string Displayname = MeltazoUtil.GetCustomPresetName();
            if (!HasModified && CurrentProfileFullName != "")
            {
                if (!HasInitialized)
                {
                    // Before the list exists, the name comes straight from the loaded table
                    // through GetProfileName.
                    Displayname = GetProfileName(MalXMLList);
                }
                else
                {
                    // Paths are compared case-insensitively and the loop does not stop early, so
                    // if two entries share a path the later one's name is used.
                    string CurrentName = CurrentProfileFullName.ToLower();
                    for (int i = 0; i < MeltazoProfileList.Count; i++)
                    {
                        if (MeltazoProfileList[i].ProfileFileName.ToLower() == CurrentName)
                            Displayname = MeltazoProfileList[i].DisplayName;
                    }
                }
            }
            else if (CurrentHardwareID == "") Displayname = "";
            return Displayname;
        }

        /// <summary>
        /// Sort order for the list. Two profiles of the same type compare by display name;
        /// otherwise the standard one comes first. For example, a standard "Zed" sorts before a
        /// custom "Alpha".
        /// </summary>
        private int ProfileComparisonFunction(MeltazoProfileInfo p1, MeltazoProfileInfo p2)
        {
            if (p1.ProfileType == p2.ProfileType) return p1.DisplayName.CompareTo(p2.DisplayName);
            else if (p1.ProfileType == MeltazoProfileType.ProfileTypeStandard) return -1;
            else return 1;
        }
        /// <summary>
        /// Orders two list entries by their info_profile_id values parsed as integers, smaller
        /// first.
        /// </summary>
        private int ProfileIDComparisonFunction(MeltazoProfileInfo p1, MeltazoProfileInfo p2)
        {
            if (int.Parse(p1.ContentXMLList["info_profile_id"].ToString()) > int.Parse(p2.ContentXMLList["info_profile_id"].ToString())) return 1;
            else return -1;
        }

        /// <summary>
        /// Inserts before the first entry that sorts after the new one, or at the end, which keeps
        /// a sorted list sorted. A custom "Beta" lands after all standard entries and between the
        /// custom entries "Alpha" and "Gamma".
        /// </summary>
        private void InsertProfileToProfileList(List<MeltazoProfileInfo> AProfileList, MeltazoProfileInfo AProfileInfo)
        {
            int index = AProfileList.Count;
            for (int i = 0; i < AProfileList.Count; i++)
            {
                if (ProfileComparisonFunction(AProfileList[i], AProfileInfo) > 0)
                {
                    index = i;
                    break;
                }
            }
            AProfileList.Insert(index, AProfileInfo);
        }

        /// <summary>
        /// Rebuilds the list from disk: factory files first, marked standard, then saved files,
        /// marked custom. Every entry's content is loaded and validated in the process.
        /// </summary>
        private void InitializeProfileList()
        {
            MeltazoProfileList.Clear();
            // The customize name is appended to the folder string as it is, with no separator
            // added between them.
            if (!string.IsNullOrEmpty(strCustomizeProfile))
                LoadProfileList(ProfileFactoryFolder + strCustomizeProfile, MeltazoProfileList, true);
            else
                LoadProfileList(ProfileFactoryFolder, MeltazoProfileList, true);

            if (!string.IsNullOrEmpty(strCustomizeProfile))
                LoadProfileList(ProfileSaveFolder + strCustomizeProfile, MeltazoProfileList, false);
            else
                LoadProfileList(ProfileSaveFolder, MeltazoProfileList, false);

            // For this one product the list is not sorted, so entries stay in load order: factory
            // files then saved files, each in the order Directory.GetFiles returns them.
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog)
            {
                if (MeltazoProfileList.Count <= 0) return;
            }
            else
                MeltazoProfileList.Sort(ProfileComparisonFunction);
        }

        /// <summary>
        /// Builds the list on the first call after a reset and returns the same list object
        /// afterwards. Callers receive the live list, not a copy.
        /// </summary>
        public List<MeltazoProfileInfo> GetProfileList()
        {
            if (!HasInitialized)
            {
                // Set before building, so a nested GetProfileList during the build returns the
                // partly filled list rather than starting again.
                HasInitialized = true;
                InitializeProfileList();
            }
            return MeltazoProfileList;
        }

        /// <summary>
        /// Adds one entry per .xml file in the folder whose content loads and yields a display
        /// name; other files are skipped. A missing folder adds nothing.
        /// </summary>
        private void LoadProfileList(string AProfileFolder, List<MeltazoProfileInfo> AList, bool AFactory)
        {
            if (!Directory.Exists(AProfileFolder)) return;

            // Any exception ends the scan without a message, and entries added before it stay in
            // the list.
            try
            {
                string[] arr = Directory.GetFiles(AProfileFolder);
                for (int i = 0; i < arr.Length; i++)
                {
                    string Ext = Path.GetExtension(arr[i]);
                    // The extension test is case-insensitive, so ".XML" files are included too.
                    if (Ext.ToLower() == ".xml")
                    {
                        string DisplayName = "";
                        string AvatarFileName = "";
                        uint ID = 0;
                        uint SubID = 0;
                        Hashtable ContentXMLList = new Hashtable();
                        // Each file gets its own table, which becomes the entry's ContentXMLList
                        // for later comparisons by SearchMatchingProfile.
                        if (CheckValidProfileXML(arr[i], ContentXMLList, AFactory, false, ref DisplayName, ref AvatarFileName, ref ID,ref SubID))
                        {
                            MeltazoProfileInfo NewItem = new MeltazoProfileInfo();
                            NewItem.ProfileFileName = arr[i];
                            NewItem.DisplayName = DisplayName;
                            NewItem.ID = ID;
                            NewItem.SubID = SubID;
                            NewItem.ContentXMLList = ContentXMLList;
                            NewItem.AvatarFileName = AvatarFileName;
                            if (AFactory) NewItem.ProfileType = MeltazoProfileType.ProfileTypeStandard;
                            else NewItem.ProfileType = MeltazoProfileType.ProfileTypeCustom;
                            AList.Add(NewItem);
                        }
                    }
                }
            }
            catch { }

        }

        /// <summary>
        /// Loads and checks one profile file, reporting its display name and resolved avatar. It
        /// succeeds only when the file parses, passes the hardware check for non-factory files, and
        /// yields a non-empty name. Errors go to a message box when APromptError is set, otherwise
        /// to the debug log.
        /// </summary>
        private bool CheckValidProfileXML(string AFilename, Hashtable AHashList, bool AFactory, bool APromptError, ref string ADisplayName, ref string AAvatarFileName)
        {
            // Factory files skip the hardware-ID check; the key conversion runs only when profile
            // sync is supported.
            if (LoadProfileFromXML(AFilename, AHashList, !AFactory, APromptError, SupportProfileSync) )
            {
                AAvatarFileName = "";
                string Key = GetInfoKey(strXMLAvatar);
                if (AHashList.ContainsKey(Key))
                {
                    AAvatarFileName = (string)AHashList[Key];
                    if (ProductInfo.IsUsePngForProfileAvatar())
                    {
                        // With PNG avatars enabled, an avatar named "a.jpg" in the file is looked
                        // up as "a.png".
                        AAvatarFileName = AAvatarFileName.Replace(".jpg", ".png");
                    }
                    if (Path.GetDirectoryName(AAvatarFileName) == "")
                    {
                        AvatarDialog.CheckAndCreateAvatarFolder();
                        AAvatarFileName = AvatarDialog.GetAvatarFullname(AAvatarFileName);
                    }
                    if (!File.Exists(AAvatarFileName))
                    {
                        AAvatarFileName = "";
                    }
                }
                ADisplayName = GetProfileName(AHashList);
                // A file without a usable name counts as corrupted even though it parsed.
                if (ADisplayName != "") return true;
                else if (APromptError) MessageBox.Show(MeltazoUtil.GetResourceString("resStrErrProfileCorrupted"), App.AppTitle);
                else Util.PrintDebug(MeltazoUtil.GetResourceString("resStrErrProfileCorrupted") + ": " + AFilename);
            }
            return false;
        }

        /// <summary>
        /// Same checks as the overload above, but it also returns the profile ID and sub-ID;
        /// LoadProfileList uses this one to fill list entries.
        /// </summary>
        private bool CheckValidProfileXML(string AFilename, Hashtable AHashList, bool AFactory, bool APromptError, ref string ADisplayName, ref string AAvatarFileName, ref uint AnID, ref uint ASubID)
        {
            if (LoadProfileFromXML(AFilename, AHashList, !AFactory, APromptError, SupportProfileSync))
            {
                AAvatarFileName = "";
                string Key = GetInfoKey(strXMLAvatar);
                if (AHashList.ContainsKey(Key))
                {
                    AAvatarFileName = (string)AHashList[Key];
                    if (ProductInfo.IsUsePngForProfileAvatar())
                    {
                        AAvatarFileName = AAvatarFileName.Replace(".jpg", ".png");
                    }
                    if (Path.GetDirectoryName(AAvatarFileName) == "")
                    {
                        AvatarDialog.CheckAndCreateAvatarFolder();
                        AAvatarFileName = AvatarDialog.GetAvatarFullname(AAvatarFileName);
                    }
                    if (!File.Exists(AAvatarFileName))
                    {
                        AAvatarFileName = "";
                    }
                }
                // Missing or non-numeric IDs come back as 0.
                AnID = GetProfileID(AHashList);
                ASubID = GetProfileSubID(AHashList);
                ADisplayName = GetProfileName(AHashList);
                if (ADisplayName != "") return true;
                else if (APromptError) MessageBox.Show(MeltazoUtil.GetResourceString("resStrErrProfileCorrupted"), App.AppTitle);
                else Util.PrintDebug(MeltazoUtil.GetResourceString("resStrErrProfileCorrupted") + ": " + AFilename);
            }
            return false;
        }

        /// <summary>
        /// Maps the numeric profile ID, and for some IDs the sub-ID, to a localized resource name.
        /// For example "12" with "1" gives the stadium name, while "4" with any sub-ID but "0"
        /// gives "". An empty result lets GetProfileName fall back to the name stored in the file.
        /// </summary>
        private string GetFactoryProfileName(string AProfileID, string ASubProfileID) {
            switch (AProfileID) {
                case "1":
                    return MeltazoUtil.GetResourceString("resStrProfileMusic");
                case "2":
                    return MeltazoUtil.GetResourceString("resStrProfileMovie");
                case "3":
                    return MeltazoUtil.GetResourceString("resStrProfileGame");
                case "4":
                    switch (ASubProfileID) {
                        case "0":
                            return MeltazoUtil.GetResourceString("resStrProfileAdventureAndAction");
                    }
                    break;
                case "5":
                    switch (ASubProfileID) {
                        case "0":
                            return MeltazoUtil.GetResourceString("resStrProfileDrivingSimulation");
                    }
                    break;
                case "6":
                    return MeltazoUtil.GetResourceString("resStrProfileProGamer");
                case "7":
                    switch (ASubProfileID) {
                        case "0":
                            return MeltazoUtil.GetResourceString("resStrProfileFirstPersonShooter");
                    }
                    break;
                case "8":
                    switch (ASubProfileID) {
                        case "0":
                            return MeltazoUtil.GetResourceString("resStrProfileRealTimeStrategy");
                    }
                    break;
                case "9":
                    return MeltazoUtil.GetResourceString("resStrPresetDefault");
                case "10":
                    return MeltazoUtil.GetResourceString("resStrProfileVoice");
                case "11":
                    return MeltazoUtil.GetResourceString("resStrProfileEffectsOff");
                case "12":
                    switch (ASubProfileID) {
                        case "0":
                            return MeltazoUtil.GetResourceString("resStrProfileSports");
                        case "1":
                            return MeltazoUtil.GetResourceString("resStrProfileStadium");
                    }
                    break;
            }
            return "";
        }

        /// <summary>
        /// Reads info_profile_id as an unsigned number; a missing key or a failed conversion
        /// returns 0. GetProfileSubID below works the same way for the sub-ID.
        /// </summary>
        private uint GetProfileID(Hashtable AContentList)
        {
            string Key = GetInfoKey(strXMLProfileID);
            if (AContentList.ContainsKey(Key))
            {
                try
                {
                    return Convert.ToUInt32(AContentList[Key]);
                }
                catch { }
            }
            return 0;
        }
        private uint GetProfileSubID(Hashtable AContentList)
        {
            string Key = GetInfoKey(strXMLProfileSubID);
            if (AContentList.ContainsKey(Key))
            {
                try
                {
                    return Convert.ToUInt32(AContentList[Key]);
                }
                catch { }
            }
            return 0;
        }
        /// <summary>
        /// The factory name wins when the profile ID maps to one; otherwise the stored profile_name
        /// is used. A file with neither gives "", which CheckValidProfileXML treats as corrupted.
        /// </summary>
        private string GetProfileName(Hashtable AContentList)
        {
            string strProfName = "";
            string keyID = GetInfoKey(strXMLProfileID);
            string keySubID = GetInfoKey(strXMLProfileSubID);
            if (AContentList.ContainsKey(keyID)) {
                try {
                    string id = (string)AContentList[keyID];
                    // A missing sub-ID key reads as null, which matches no sub-ID case, so only
                    // IDs that ignore the sub-ID still yield a factory name.
                    string subId = (string)AContentList[keySubID];
                    strProfName = GetFactoryProfileName(id, subId);
                }
                catch { }
            }
            if (string.IsNullOrEmpty(strProfName)) {
                string key = GetInfoKey(strXMLProfileName);
                if (AContentList.ContainsKey(key)) {
                    try {
                        strProfName = (string)AContentList[key];
                    }
                    catch { }
                }
            }
            return strProfName;
        }

        /// <summary>
        /// For example GetInfoKey("avatar") gives "info_avatar", the key the XML loader produces
        /// for the avatar element inside info.
        /// </summary>
        private string GetInfoKey(string AKey)
        {
            return strXMLInfo + "_" + AKey;
        }

        /// <summary>
        /// For example GetSettingsKey("graphic_eq_enable") gives "settings_graphic_eq_enable".
        /// </summary>
        private string GetSettingsKey(string AKey)
        {
            return strXMLSettings + "_" + AKey;
        }

        /// <summary>
        /// One-based position of the current profile in the list, for example 3 for the third
        /// entry. It gives 0 when the list is not built, no profile is loaded, the state is
        /// modified, or the path is not in the list.
        /// </summary>
        public int GetProfileIndex()
        {
            int Value = 0; //0 = Unspecified / Disabled
            if (!HasInitialized) return Value;
            if (!HasModified && CurrentProfileFullName != "")
            {
                string CurrentName = CurrentProfileFullName.ToLower();
                for (int i = 0; i < MeltazoProfileList.Count; i++)
                {
                    if (MeltazoProfileList[i].ProfileFileName.ToLower() == CurrentName)
                    {
                        Value = i + 1;
                        break;
                    }
                }
                return Value;
            }
            else return Value;
        }

        /// <summary>
        /// Converts a one-based index to the file path; 0 or anything past the end gives "".
        /// </summary>
        private string GetProfileFullName(int AIndex)
        {
            AIndex--;
            if (AIndex < 0 || AIndex >= MeltazoProfileList.Count) return "";

            else return MeltazoProfileList[AIndex].ProfileFileName;
        }

        /// <summary>
        /// Makes the entry at the one-based index current: it reloads its file, writes every stored
        /// setting to the device, then records the path, IDs and avatar. An unknown index or a
        /// failed load changes nothing, but ProfileChanged is still raised.
        /// </summary>
        public void SetProfileIndex(int AIndex)
        {
            if (!HasInitialized) return;
            string NewProfileFullName = GetProfileFullName(AIndex);
            if (NewProfileFullName != "")
            {
                // The file is re-read instead of taking the list entry's table, so MalXMLList
                // reflects the file as it is on disk now.
                if (LoadProfileFromXML(NewProfileFullName, MalXMLList, false, false, true))
                {
                    // Held true while values are written and cleared only once the new name, IDs
                    // and avatar are in place, so IsProfileCurrent stays false until the switch is
                    // complete.
                    HasModified = true;
                    ApplyMeltazoSettings(MalXMLList);
                    // The property setter also stores this path in the registry.
                    CurrentProfileFullName = NewProfileFullName;
                    ID = GetProfileID(MalXMLList);
                    SubID = GetProfileSubID(MalXMLList);
                    SetCurrentProfileAvatar();
                    HasModified = false;
                }
            }
            CallMeltazoProfileStatusChanged(MeltazoProfileStatusID.ProfileChanged);
        }

        /// <summary>
        /// Returns the live table, not a copy; it changes whenever another profile is loaded, and
        /// LoadLastProfile can swap it for a new table.
        /// </summary>
        public Hashtable GetCurrentProfileInfoList()
        {
            return MalXMLList;
        }

        /// <summary>
        /// Writes the device's current state to a new file in the save folder and makes it the
        /// current profile, inserting it into the sorted list. It returns false if the list is not
        /// built, the user declines to overwrite a same-named custom profile, or the file cannot be
        /// written.
        /// </summary>
        public bool SaveAsProfile(string AName)
        {
            bool Result = false;
            if (!HasInitialized) return Result;
            // A same-named custom profile is deleted here only after the user agrees; declining
            // ends the save.
            if (CheckDuplicatedProfileName(AName))
            {
                if (!Directory.Exists(ProfileSaveFolder))
                    Directory.CreateDirectory(ProfileSaveFolder);
                string FullName = Util.GetSaveGuidFullName(ProfileSaveFolder, ".xml");
                if (SaveProfileToXML(FullName, AName, false))
                {
                    // The saved file is read back so MalXMLList holds exactly what was written,
                    // with keys converted, as the baseline for later comparisons.
                    LoadProfileFromXML(FullName, MalXMLList, false, false, true);
                    MeltazoProfileInfo NewProfile = new MeltazoProfileInfo();
                    NewProfile.ProfileFileName = FullName;
                    NewProfile.DisplayName = AName;
                    NewProfile.AvatarFileName = Avatar;
                    NewProfile.ProfileType = MeltazoProfileType.ProfileTypeCustom;
                    // The entry gets its own copy of the table, so later changes to MalXMLList
                    // leave the saved entry's content untouched.
                    NewProfile.ContentXMLList = new Hashtable(MalXMLList);
                    InsertProfileToProfileList(MeltazoProfileList, NewProfile);
                    CurrentProfileFullName = FullName;
                    // The current avatar becomes the baseline, so the avatar no longer counts as a
                    // change.
                    CurrentProfileAvatar = this.Avatar;
                    HasModified = false;
                    Result = true;
                    CallMeltazoProfileStatusChanged(MeltazoProfileStatusID.ProfileListChanged);
                }
            }
            return Result;
        }

        /// <summary>
        /// Deletes a custom profile's file by one-based index; standard entries are left alone. The
        /// entry leaves the list only when the file is really gone, and if it was current the
        /// current path and avatars are cleared.
        /// </summary>
        public void DeleteProfileIndex(int AIndex)
        {
            if (!HasInitialized) return;
            AIndex--;
            if (AIndex < MeltazoProfileList.Count)
            {
                if (MeltazoProfileList[AIndex].ProfileType == MeltazoProfileType.ProfileTypeStandard) return;
                string FullName = MeltazoProfileList[AIndex].ProfileFileName;
                if (FullName != "")
                {
                    File.Delete(FullName);
                    // If the delete left the file in place, the list is not changed and no event
                    // is raised.
                    if (!File.Exists(FullName))
                    {
                        MeltazoProfileList.RemoveAt(AIndex);
                        // Clearing through the properties also clears the registry path and avatar
                        // values for the device.
                        if (CurrentProfileFullName.ToLower() == FullName.ToLower())
                        {
                            CurrentProfileFullName = "";
                            CurrentProfileAvatar = "";
                            this.Avatar = "";
                        }
                        CallMeltazoProfileStatusChanged(MeltazoProfileStatusID.ProfileListChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Every status change passes through here; with no handler attached it does nothing.
        /// </summary>
        public void CallMeltazoProfileStatusChanged(MeltazoProfileStatusID AID)
        {
            if (MeltazoProfileStatusChanged != null) MeltazoProfileStatusChanged(AID);
        }

        /// <summary>
        /// Draws a GUID, writes its 32 hex digits in lowercase without dashes, and joins it to the
        /// save folder with ".xml". It draws again while a file of that name exists.
        /// </summary>
        private string GetProfileSaveFullName()
        {
            string Tmp = System.Guid.NewGuid().ToString().ToLower().Replace("-", "");
            string Result = ProfileSaveFolder + Tmp + ".xml";
            while (File.Exists(Result))
            {
                Tmp = System.Guid.NewGuid().ToString().ToLower().Replace("-", "");
                Result = ProfileSaveFolder + Tmp + ".xml";
            }
            return Result;
        }

        /// <summary>
        /// Copies an external profile file into the save folder and adds it to the list, without
        /// making it current or applying it. Invalid, incompatible or corrupted files are reported
        /// in a message box.
        /// </summary>
        public void ImportProfile(string AFilename)
        {
            if (!HasInitialized) return;
            string DisplayName = "";
            string AvatarFileName = "";
            Hashtable ContentXMLList = new Hashtable();
            // Passing AFactory false turns on the hardware-ID check, and passing true for
            // APromptError shows errors to the user.
            if (CheckValidProfileXML(AFilename, ContentXMLList, false, true, ref DisplayName, ref AvatarFileName))
            {
                // The name comes from inside the file, not from its file name, so an existing
                // custom profile with that name triggers the overwrite prompt.
                if (CheckDuplicatedProfileName(DisplayName))
                {
                    if (!Directory.Exists(ProfileSaveFolder))
                        Directory.CreateDirectory(ProfileSaveFolder);
                    string FullName = Util.GetSaveGuidFullName(ProfileSaveFolder, ".xml");
                    // The file is copied as it is; the new entry uses the table parsed during
                    // validation and the copy's new path.
                    File.Copy(AFilename, FullName, true);
                    if (File.Exists(FullName))
                    {
                        MeltazoProfileInfo NewProfile = new MeltazoProfileInfo();
                        NewProfile.ProfileFileName = FullName;
                        NewProfile.DisplayName = DisplayName;
                        NewProfile.ProfileType = MeltazoProfileType.ProfileTypeCustom;
                        NewProfile.ContentXMLList = ContentXMLList;
                        NewProfile.AvatarFileName = AvatarFileName;
                        InsertProfileToProfileList(MeltazoProfileList, NewProfile);
                        CallMeltazoProfileStatusChanged(MeltazoProfileStatusID.ProfileListChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when saving under ANewName may go ahead. The name is compared
        /// case-insensitively against custom profiles only, so a standard profile with the same
        /// name never blocks. On a match the user is asked; Yes deletes the old custom profile, No
        /// returns false.
        /// </summary>
        private bool CheckDuplicatedProfileName(string ANewName)
        {
            int DupIndex = -1;
            for(int i = 0;i<MeltazoProfileList.Count;i++)
            {
                if (MeltazoProfileList[i].DisplayName.ToLower() == ANewName.ToLower()
                    && MeltazoProfileList[i].ProfileType == MeltazoProfileType.ProfileTypeCustom)
                {
                    DupIndex = i;
                    break;
                }
            }
            if (DupIndex >= 0)
            {
                if (MessageBox.Show(MeltazoUtil.GetResourceString("resStrConfirmOverwriteProfile"),
                    App.AppTitle, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // DeleteProfileIndex takes a one-based index, hence the +1.
                    DeleteProfileIndex(DupIndex + 1);
                    return true;
                }
                else return false;
            }
            return true;
        }

        /// <summary>
        /// The file's name without its extension becomes the profile name inside the file; for
        /// example "Night Mode.xml" is saved as "Night Mode". No avatar is written on export.
        /// </summary>
        public void ExportProfile(string AFilename)
        {
            if (!HasInitialized) return;
            SaveProfileToXML(AFilename, Path.GetFileNameWithoutExtension(AFilename), true);
        }

        /// <summary>
        /// Builds an element whose only child is a text node holding AValue, such as a profile_name
        /// element containing the name.
        /// </summary>
        static XmlElement CreateChildTextNode(XmlDocument AxmlDoc, string ATitle, string AValue)
        {
            XmlElement MyElement = AxmlDoc.CreateElement(ATitle);
            XmlText MyText = AxmlDoc.CreateTextNode("");
            MyText.Value = AValue;
            MyElement.AppendChild(MyText);

            return MyElement;
        }

        /// <summary>
        /// Writes info and settings sections from the live device state into a new file. It returns
        /// false without writing when no hardware ID is loaded, and false after logging when
        /// anything throws.
        /// </summary>
        private bool SaveProfileToXML(string AFilename, string AProfileName, bool AExport)
        {
            if (CurrentHardwareID == "") return false;
            bool Result = false;
            try
            {
                // The old file is removed first, so the load below always fails and a fresh
                // document is built.
                if (File.Exists(AFilename)) File.Delete(AFilename);
                XmlDocument xmlDoc = new XmlDocument();
                try
                {
                    // With the file gone, this throws FileNotFoundException, and the handler
                    // writes a skeleton containing only the root element, then loads it.
                    xmlDoc.Load(AFilename);
                }
                catch (System.IO.FileNotFoundException)
                {
                    // An XML declaration plus the open root element; Close ends the open element,
                    // so the skeleton is a well-formed empty root.
                    XmlTextWriter xtw = new XmlTextWriter(AFilename, System.Text.Encoding.UTF8);
                    xtw.Formatting = Formatting.Indented;
                    xtw.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
                    xtw.WriteStartElement(strXMLHeader);
                    xtw.Close();
                    xmlDoc.Load(AFilename);
                }

                XmlNode root = xmlDoc.DocumentElement;

                XmlElement eleInfo = xmlDoc.CreateElement(strXMLInfo);
                root.AppendChild(eleInfo);

                // Exports leave out the avatar; saved profiles store only the avatar's file name,
                // which SetAvatar and CheckValidProfileXML later resolve into the avatar folder.
                if (!AExport)
                    eleInfo.AppendChild(CreateChildTextNode(xmlDoc, strXMLAvatar, Path.GetFileName(this.Avatar)));
                eleInfo.AppendChild(CreateChildTextNode(xmlDoc, strXMLDeviceID, CurrentHardwareID));
                eleInfo.AppendChild(CreateChildTextNode(xmlDoc, strXMLProfileName, AProfileName));
                eleInfo.AppendChild(CreateChildTextNode(xmlDoc, strXMLVersion, CurrentXMLVersion));

                XmlElement eleSettings = xmlDoc.CreateElement(strXMLSettings);
                root.AppendChild(eleSettings);
                // Each settings group reads the device directly at this point, so the file
                // reflects the device state at save time, not MalXMLList.
                InsertMeltazoSettings(xmlDoc, eleSettings);

                xmlDoc.Save(AFilename);
                Result = true;
            }
            catch
            {
                Util.PrintDebug("Error in saving profile name: " + AFilename);
            }
            return Result;
        }

        /// <summary>
        /// Parses a profile file into AHashList and, when asked, checks it belongs to this device
        /// and is not newer than CurrentXMLVersion, then optionally converts keys to control IDs.
        /// Parse and compatibility failures return false, with a message box or a debug line
        /// depending on APromptError.
        /// </summary>
        private bool LoadProfileFromXML(string AFilename, Hashtable AHashList, bool ACheckHardwareID, bool APromptError, bool AConvertToMeltazoID)
        {
            if (XmlParserUtil.LoadXmlFile(AFilename, AHashList))
            {
                // In host-profile mode files are not tied to a device, so the device check is
                // skipped.
                if (ACheckHardwareID && !ProductInfo.SaveHostProfile())
                {
                    string KeyHardwareID = GetInfoKey(strXMLDeviceID);
                    string KeyVersion = GetInfoKey(strXMLVersion);
                    // A file with no device ID is always rejected here. The version is checked
                    // only in the prompting path, so list scanning accepts any version while an
                    // import of a version "2.1" file is refused.
                    if (!AHashList.Contains(KeyHardwareID) || !CheckCompatibility((string)AHashList[KeyHardwareID])
                        || (APromptError && AHashList.Contains(KeyVersion) && !CheckVersionCompatibility((string)AHashList[KeyVersion])))
                    {
                        if (APromptError) MessageBox.Show(MeltazoUtil.GetResourceString("resStrErrProfileIncompatible"), App.AppTitle);
                        else Util.PrintDebug(MeltazoUtil.GetResourceString("resStrErrProfileIncompatible") + ": " + AFilename);
                        return false;
                    }
                }
                // Conversion runs only after the checks pass, so a rejected file is left with its
                // raw string keys.
                if (AConvertToMeltazoID) UpdateXMLListToMeltazoID(AHashList);
                return true;
            }
            else
            {
                if (APromptError) MessageBox.Show(MeltazoUtil.GetResourceString("resStrErrProfileCorrupted"), App.AppTitle);
                else Util.PrintDebug(MeltazoUtil.GetResourceString("resStrErrProfileCorrupted") + ": " + AFilename);
                return false;
            }
        }

        /// <summary>
        /// USB IDs must match the current ID exactly, ignoring case. HDAUDIO and PCI IDs are
        /// compared only up to their last "SUBSYS_", so "PCI\VEN_X&amp;DEV_Y&amp;SUBSYS_1" and
        /// "PCI\VEN_X&amp;DEV_Y&amp;SUBSYS_2" both reduce to "PCI\VEN_X&amp;DEV_Y&amp;" and match.
        /// Any other prefix is accepted. The prefix test is case-sensitive.
        /// </summary>
        private bool CheckCompatibility(string ADeviceID)
        {
            if (ADeviceID.StartsWith("USB")) return ADeviceID.ToUpper() == CurrentHardwareID.ToUpper();
            else if (ADeviceID.StartsWith("HDAUDIO") || ADeviceID.StartsWith("PCI"))
            {
                string Tmp1 = ADeviceID.Remove(ADeviceID.LastIndexOf("SUBSYS_"));
                string Tmp2 = CurrentHardwareID.Remove(CurrentHardwareID.LastIndexOf("SUBSYS_"));
                return Tmp1.ToUpper() == Tmp2.ToUpper();
            }
            return true;
        }

        /// <summary>
        /// Compares as System.Version, so "1.0" and "2.0" pass against "2.0" while "2.1" fails.
        /// </summary>
        private bool CheckVersionCompatibility(string AVersion)
        {
            Version TestedProfile = new Version(AVersion);
            Version LatestProfile = new Version(CurrentXMLVersion);
            return LatestProfile >= TestedProfile;
        }

        /// <summary>
        /// Moves one raw settings value to its control-ID key, parsing it with
        /// Util.ConvertStringToFloat and writing the float back with the invariant culture. A value
        /// that parses to 3.5 is held as "3.5" whatever its original spelling. A missing key leaves
        /// the table unchanged.
        /// </summary>
        private void ReplaceHashListKeyWithDecimalCheck(Hashtable AHashList, string AOriginalKey, MeltazoControlID ANewKey)
        {
            AOriginalKey = GetSettingsKey(AOriginalKey);
            if (AHashList.ContainsKey(AOriginalKey))
            {
                string OriginalValue = (string)AHashList[AOriginalKey];
                float DecimalValue = Util.ConvertStringToFloat(OriginalValue);
                AHashList.Add(ANewKey, DecimalValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                AHashList.Remove(AOriginalKey);
            }
        }

        /// <summary>
        /// Like the decimal variant, but a value above 1 is read as a percentage and divided by
        /// 100, so "75" becomes "0.75" while "0.5" and "1" stay as they are. The stored result is
        /// the fraction that SetMeltazoValueAsPercentage expects.
        /// </summary>
        private void ReplaceHashListKeyWithPercentageCheck(Hashtable AHashList, string AOriginalKey, MeltazoControlID ANewKey)
        {
            AOriginalKey = GetSettingsKey(AOriginalKey);
            if (AHashList.ContainsKey(AOriginalKey))
            {
                string OriginalValue = (string)AHashList[AOriginalKey];
                float DecimalValue = Util.ConvertStringToFloat(OriginalValue);
                if (DecimalValue > 1) DecimalValue /= 100;
                AHashList.Add(ANewKey, DecimalValue.ToString(CultureInfo.InvariantCulture));
                AHashList.Remove(AOriginalKey);
            }
        }

        /// <summary>
        /// Moves a raw value to its control-ID key unchanged; used for booleans, modes and presets,
        /// whose text is compared and parsed as it is.
        /// </summary>
        private void ReplaceHashListKey(Hashtable AHashList, string AOriginalKey, MeltazoControlID ANewKey)
        {
            AOriginalKey = GetSettingsKey(AOriginalKey);
            if (AHashList.ContainsKey(AOriginalKey))
            {
                AHashList.Add(ANewKey, (string)AHashList[AOriginalKey]);
                AHashList.Remove(AOriginalKey);
            }
        }

        /// <summary>
        /// String-to-string variant; both names get the "settings_" prefix, so the new key stays a
        /// string key.
        /// </summary>
        private void ReplaceHashListKey(Hashtable AHashList, string AOriginalKey, string ANewKey)
        {
            AOriginalKey = GetSettingsKey(AOriginalKey);
            ANewKey = GetSettingsKey(ANewKey);
            if (AHashList.ContainsKey(AOriginalKey))
            {
                AHashList.Add(ANewKey, (string)AHashList[AOriginalKey]);
                AHashList.Remove(AOriginalKey);
            }
        }

        /// <summary>
        /// Rewrites the flat "settings_&lt;element&gt;_&lt;attribute&gt;" keys produced by the XML
        /// loader into MeltazoControlID keys. Info keys and unmapped settings, such as the colour
        /// mode, keep their string keys, so the same table holds both kinds of key.
        /// CompareMeltazoSettings and the Apply methods look up only the converted IDs, so a
        /// profile must pass through this before it is compared or applied.
        /// </summary>
        private void UpdateXMLListToMeltazoID(Hashtable AHashList)
        {
            // Version 1.0 files name their effect elements with a thx_ prefix, and later files
            // drop it. Both spellings map to the same control IDs, so the compare and apply code
            // only ever sees MeltazoControlID keys. Bass level is read as a plain decimal from 1.0
            // files but as a percentage from newer ones.
            if (AHashList.Contains(GetInfoKey(strXMLVersion))
                && ((string)AHashList[GetInfoKey(strXMLVersion)] == "1.0"))
            {
                ReplaceHashListKey(AHashList, strXMLTHXSurround + "_" + strXMLEnable, MeltazoControlID.THXSurroundEnable);
                ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLTHXSurround + "_" + strXMLLevel, MeltazoControlID.THXSurroundValue);

                ReplaceHashListKey(AHashList, strXMLTHXCrystalizer + "_" + strXMLEnable, MeltazoControlID.THXCrystalEnable);
                ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLTHXCrystalizer + "_" + strXMLLevel, MeltazoControlID.THXCrystalValue);

                ReplaceHashListKey(AHashList, strXMLTHXBass + "_" + strXMLEnable, MeltazoControlID.THXBassEnable);
                ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLTHXBass + "_" + strXMLLevel, MeltazoControlID.THXBassValue);
                ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLTHXBass + "_" + strXMLCrossoverFreq, MeltazoControlID.THXBassFreqValue);

                ReplaceHashListKey(AHashList, strXMLTHXSmartVolume + "_" + strXMLEnable, MeltazoControlID.THXSmrtVolEnable);
                ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLTHXSmartVolume + "_" + strXMLLevel, MeltazoControlID.THXSmrtVolValue);
                ReplaceHashListKey(AHashList, strXMLTHXSmartVolume + "_" + strXMLMode, MeltazoControlID.THXSmrtVolMode);

                ReplaceHashListKey(AHashList, strXMLTHXDialogPlus + "_" + strXMLEnable, MeltazoControlID.THXDlgPlusEnable);
                ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLTHXDialogPlus + "_" + strXMLLevel, MeltazoControlID.THXDlgPlusValue);
            }
            else
            {
                ReplaceHashListKey(AHashList, strXMLSurround + "_" + strXMLEnable, MeltazoControlID.THXSurroundEnable);
                ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLSurround + "_" + strXMLLevel, MeltazoControlID.THXSurroundValue);

                ReplaceHashListKey(AHashList, strXMLCrystalizer + "_" + strXMLEnable, MeltazoControlID.THXCrystalEnable);
                ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLCrystalizer + "_" + strXMLLevel, MeltazoControlID.THXCrystalValue);

                ReplaceHashListKey(AHashList, strXMLBass + "_" + strXMLEnable, MeltazoControlID.THXBassEnable);
                ReplaceHashListKeyWithPercentageCheck(AHashList, strXMLBass + "_" + strXMLLevel, MeltazoControlID.THXBassValue);
                ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLBass + "_" + strXMLCrossoverFreq, MeltazoControlID.THXBassFreqValue);

                ReplaceHashListKey(AHashList, strXMLSmartVolume + "_" + strXMLEnable, MeltazoControlID.THXSmrtVolEnable);
                ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLSmartVolume + "_" + strXMLLevel, MeltazoControlID.THXSmrtVolValue);
                ReplaceHashListKey(AHashList, strXMLSmartVolume + "_" + strXMLMode, MeltazoControlID.THXSmrtVolMode);

                ReplaceHashListKey(AHashList, strXMLDialogPlus + "_" + strXMLEnable, MeltazoControlID.THXDlgPlusEnable);
                ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLDialogPlus + "_" + strXMLLevel, MeltazoControlID.THXDlgPlusValue);
            }
            
            // From here on the element names are the same in every file version.
            ReplaceHashListKey(AHashList, strXMLVoiceFX + "_" + strXMLEnable, MeltazoControlID.MicVoiceFXEnable);
            ReplaceHashListKey(AHashList, strXMLVoiceFX + "_" + strXMLPreset, MeltazoControlID.MicVoiceFXActivePreset);

            ReplaceHashListKey(AHashList, strXMLEqualizer + "_" + strXMLEnable, MeltazoControlID.EqualizerEnable);
            ReplaceHashListKey(AHashList, strXMLEqualizer + "_" + strXMLPreset, MeltazoControlID.EqualizerActivePreset);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEqualizer + "_" + strXMLPreamp, MeltazoControlID.EqualizerPreamp);

            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEqualizer + "_" + strXMLBand1, MeltazoControlID.EqualizerBand1);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEqualizer + "_" + strXMLBand2, MeltazoControlID.EqualizerBand2);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEqualizer + "_" + strXMLBand3, MeltazoControlID.EqualizerBand3);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEqualizer + "_" + strXMLBand4, MeltazoControlID.EqualizerBand4);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEqualizer + "_" + strXMLBand5, MeltazoControlID.EqualizerBand5);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEqualizer + "_" + strXMLBand6, MeltazoControlID.EqualizerBand6);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEqualizer + "_" + strXMLBand7, MeltazoControlID.EqualizerBand7);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEqualizer + "_" + strXMLBand8, MeltazoControlID.EqualizerBand8);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEqualizer + "_" + strXMLBand9, MeltazoControlID.EqualizerBand9);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEqualizer + "_" + strXMLBand10, MeltazoControlID.EqualizerBand10);

            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLVoiceFX + "_" + strXMLPitch, MeltazoControlID.MicVoiceFXPitch);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLVoiceFX + "_" + strXMLFormants, MeltazoControlID.MicVoiceFXFormats);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLVoiceFX + "_" + strXMLF1, MeltazoControlID.MicVoiceFXF1);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLVoiceFX + "_" + strXMLF2, MeltazoControlID.MicVoiceFXF2);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLVoiceFX + "_" + strXMLF3, MeltazoControlID.MicVoiceFXF3);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLVoiceFX + "_" + strXMLQuiver, MeltazoControlID.MicVoiceFXQuiver);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLVoiceFX + "_" + strXMLModulation, MeltazoControlID.MicVoiceFXModulation);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLVoiceFX + "_" + strXMLVariability, MeltazoControlID.MicVoiceFXVariability);

            // Scout mode and speaker configuration keys appear only when the saving device had
            // them, which is why CompareMeltazoSettings checks their presence.
            ReplaceHashListKey(AHashList, strXMLScoutMode + "_" + strXMLEnable, MeltazoControlID.ScoutModeOnOff);

            ReplaceHashListKey(AHashList, strXMLSpkCfg + "_" + strXMLMode, MeltazoControlID.SpkConfig);
            ReplaceHashListKey(AHashList, strXMLSwfMgt + "_" + strXMLEnable, MeltazoControlID.SpkSwfMgtEnable);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLSwfMgt + "_" + strXMLCrossoverFreq, MeltazoControlID.SpkSwfMgtFreqValue);
            ReplaceHashListKey(AHashList, strXMLSwfMgt + "_" + strXMLGain, MeltazoControlID.SpkSwfBoostEnable);

            ReplaceHashListKey(AHashList, strXMLEAXEnv + "_" + strXMLEnable, MeltazoControlID.EAXEnvEnable);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEAXEnv + "_" + strXMLLevel, MeltazoControlID.EAXEnvValue);
            ReplaceHashListKey(AHashList, strXMLEAXEnv + "_" + strXMLPreset, MeltazoControlID.EAX3ActivePreset);
        }

        /// <summary>
        /// True when every stored setting equals the device's current value, read once per ID
        /// through the GetCurrentValue cache; it stops at the first difference. IDs absent from the
        /// table or unreadable on the device are not counted as differences. The equalizer and
        /// voice-effect active presets are not in this list, but the reverb preset is.
        /// </summary>
        private bool CompareMeltazoSettings(Hashtable AHashList)
        {
            if (CheckIDModified(AHashList, MeltazoControlID.THXSurroundEnable)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.THXSurroundValue)) return false;

            if (CheckIDModified(AHashList, MeltazoControlID.THXCrystalEnable)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.THXCrystalValue)) return false;

            if (CheckIDModified(AHashList, MeltazoControlID.THXBassEnable)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.THXBassValue)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.THXBassFreqValue)) return false;

            if (CheckIDModified(AHashList, MeltazoControlID.THXSmrtVolEnable)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.THXSmrtVolValue)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.THXSmrtVolMode)) return false;

            if (CheckIDModified(AHashList, MeltazoControlID.THXDlgPlusEnable)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.THXDlgPlusValue)) return false;

            if (CheckIDModified(AHashList, MeltazoControlID.MicVoiceFXEnable)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.MicVoiceFXPitch)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.MicVoiceFXFormats)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.MicVoiceFXF1)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.MicVoiceFXF2)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.MicVoiceFXF3)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.MicVoiceFXQuiver)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.MicVoiceFXModulation)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.MicVoiceFXVariability)) return false;

            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerEnable)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerPreamp)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerBand1)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerBand2)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerBand3)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerBand4)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerBand5)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerBand6)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerBand7)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerBand8)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerBand9)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerBand10)) return false;

            // The colour code is the one string-keyed setting compared here.
            if (CheckColorThemeModified(AHashList)) return false;

            if (AHashList.ContainsKey(MeltazoControlID.ScoutModeOnOff))
            {
                if (CheckIDModified(AHashList, MeltazoControlID.ScoutModeOnOff)) return false;
            }

            if (AHashList.ContainsKey(MeltazoControlID.SpkConfig))
            {
                if (CheckIDModified(AHashList, MeltazoControlID.SpkConfig)) return false;
            }

            if (CheckIDModified(AHashList, MeltazoControlID.SpkSwfMgtEnable)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.SpkSwfMgtFreqValue)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.SpkSwfBoostEnable)) return false;

            if (CheckIDModified(AHashList, MeltazoControlID.EAXEnvEnable)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EAXEnvValue)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EAX3ActivePreset)) return false;

            return true;
        }

        /// <summary>
        /// Case-insensitive, so "True" and "TRUE" give true; any other text, including "1", gives
        /// false.
        /// </summary>
        private bool StringToBool(string AValue)
        {
            return (AValue.ToLower() == strXMLTrue ? true : false);
        }

        /// <summary>
        /// Text that does not convert to an unsigned 32-bit number, such as "-1" or "abc", gives 0.
        /// </summary>
        private uint StringToUInt(string AValue)
        {
            try
            {
                return Convert.ToUInt32(AValue);
            }
            catch { return 0; }
        }

        /// <summary>
        /// This family of helpers writes one stored value to the device when the table has the ID
        /// and does nothing otherwise, so a profile saved without a feature leaves that control
        /// untouched.
        /// </summary>
        private void SetMeltazoValueAsBool(Hashtable AHashList, MeltazoControlID AID)
        {
            if (AHashList.ContainsKey(AID))
            {
                string Svalue = (string)AHashList[AID];
                bool BValue = StringToBool(Svalue);
                MalCtrl.SetParamBool(AID, BValue);
            }
        }
        private void SetMeltazoValueAsInt(Hashtable AHashList, MeltazoControlID AID)
        {
            if (AHashList.ContainsKey(AID))
            {
                string Svalue = (string)AHashList[AID];
                uint IValue = StringToUInt(Svalue);
                MalCtrl.SetParamInt(AID, IValue);
            }
        }
        private void SetMeltazoValueAsPreset(Hashtable AHashList, MeltazoControlID AID)
        {
            if (AHashList.ContainsKey(AID))
            {
                string Svalue = (string)AHashList[AID];
                uint IValue = StringToUInt(Svalue);
                MalCtrl.SetActivePreset(AID, IValue);
            }
        }
        private void SetMeltazoValueAsFloat(Hashtable AHashList, MeltazoControlID AID)
        {
            if (AHashList.ContainsKey(AID))
            {
                string Svalue = (string)AHashList[AID];
                float FValue = Util.ConvertStringToFloat(Svalue);
                MalCtrl.SetParamFloat(AID, FValue);
            }
        }
        /// <summary>
        /// Stored bass levels are fractions of the control's range width. With a range of 0 to 100,
        /// a stored 0.25 is written as 25. If the range cannot be read, nothing is written.
        /// </summary>
        private void SetMeltazoValueAsPercentage(Hashtable AHashList, MeltazoControlID AID)
        {
            if (AHashList.ContainsKey(AID))
            {
                string Svalue = (string)AHashList[AID];
                float FValue = Util.ConvertStringToFloat(Svalue);
                double MinValue, StepSize, DefaultValue, MaxValue;
                uint DecPlaces;
                if (MalCtrl.GetParamInfoRange(AID,
                    out DefaultValue, out MinValue, out MaxValue, out StepSize, out DecPlaces))
                {
                    MalCtrl.SetParamFloat(AID, FValue * (float)(MaxValue - MinValue));
                }
            }
        }
        /// <summary>
        /// Writes only when the device's current string differs from the stored one, and writes
        /// nothing when the current value cannot be read.
        /// </summary>
        private void CheckAndSetMeltazoValueAsFloat(Hashtable AHashList, MeltazoControlID AID)
        {
            if (AHashList.ContainsKey(AID))
            {
                string Svalue = (string)AHashList[AID];
                string SvalueControl;
                if (MalCtrl.GetParamAsString(AID, out SvalueControl))
                {
                    if (SvalueControl != Svalue)
                    {
                        float FValue = Util.ConvertStringToFloat(Svalue);
                        MalCtrl.SetParamFloat(AID, FValue);
                    }
                }
            } 
        }

        /// <summary>
        /// Writes a whole profile to the device group by group; each group writes only the IDs the
        /// table holds.
        /// </summary>
        private void ApplyMeltazoSettings(Hashtable AHashList)
        {
            ApplyTHXTruStudioSettings(AHashList);
            ApplyVIPSettings(AHashList);
            ApplyEqualizerSettings(AHashList);
            ApplyColorThemeSettings(AHashList);
            ApplyScoutModeSettings(AHashList);
            ApplyEAXReverbSettings(AHashList);
            ApplySpeakerSettings(AHashList);
        }

        /// <summary>
        /// Only the six fixed codes below select a theme; any other code, or a missing entry,
        /// leaves the current theme unchanged.
        /// </summary>
        private void ApplyColorThemeSettings(Hashtable AHashList) {
            if (AHashList.ContainsKey("settings_color_mode")) {
                string themeName = "";
                string profileThemeStr = (string)AHashList["settings_color_mode"];
                if (profileThemeStr == "ZetaC") themeName = MeltazoUtil.MalThemeZetaCyan;
                else if (profileThemeStr == "ZetaB") themeName = MeltazoUtil.MalThemeZetaBlue;
                else if (profileThemeStr == "ZetaG") themeName = MeltazoUtil.MalThemeZetaGreen;
                else if (profileThemeStr == "ZetaR") themeName = MeltazoUtil.MalThemeZetaRed;
                else if (profileThemeStr == "ZetaY") themeName = MeltazoUtil.MalThemeZetaYellow;
                else if (profileThemeStr == "ZetaP") themeName = MeltazoUtil.MalThemeZetaPurple;
                if (themeName != "") {
                    MeltazoUtil.LoadTheme(themeName);
                }
            }
        }
        
        /// <summary>
        /// Bass level goes through the percentage path, while the other levels are written as plain
        /// floats.
        /// </summary>
        private void ApplyTHXTruStudioSettings(Hashtable AHashList)
        {
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.THXSurroundEnable);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.THXSurroundValue);
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.THXCrystalEnable);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.THXCrystalValue);
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.THXBassEnable);
            // The stored fraction is scaled by the control's range width before writing; see
            // SetMeltazoValueAsPercentage.
            SetMeltazoValueAsPercentage(AHashList, MeltazoControlID.THXBassValue);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.THXBassFreqValue);
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.THXSmrtVolEnable);
            SetMeltazoValueAsInt(AHashList, MeltazoControlID.THXSmrtVolMode);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.THXSmrtVolValue);
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.THXDlgPlusEnable);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.THXDlgPlusValue);
        }

        /// <summary>
        /// The preset is selected before the individual voice parameters are written, so the stored
        /// parameter values are the last ones written.
        /// </summary>
        private void ApplyVIPSettings(Hashtable AHashList)
        {
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.MicVoiceFXEnable);
            SetMeltazoValueAsPreset(AHashList, MeltazoControlID.MicVoiceFXActivePreset);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.MicVoiceFXPitch);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.MicVoiceFXFormats);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.MicVoiceFXF1);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.MicVoiceFXF2);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.MicVoiceFXF3);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.MicVoiceFXQuiver);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.MicVoiceFXModulation);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.MicVoiceFXVariability);
        }

        private void ApplyScoutModeSettings(Hashtable AHashList)
        {
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.ScoutModeOnOff);
        }

        private void ApplySpeakerSettings(Hashtable AHashList)
        {
            SetMeltazoValueAsInt(AHashList, MeltazoControlID.SpkConfig);
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.SpkSwfMgtEnable);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.SpkSwfMgtFreqValue);
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.SpkSwfBoostEnable);
        }

        /// <summary>
        /// Enable and preset come first so that the stored preamp and band values are written after
        /// any preset selection.
        /// </summary>
        private void ApplyEqualizerSettings(Hashtable AHashList)
        {
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.EqualizerEnable);
            SetMeltazoValueAsPreset(AHashList, MeltazoControlID.EqualizerActivePreset);
            // This product flag, fixed in the constructor, decides whether each band is compared
            // with the device before writing or always written.
            if (CheckPresetValueBeforeApply)
            {
                CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerPreamp);
                CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand1);
                CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand2);
                CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand3);
                CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand4);
                CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand5);
                CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand6);
                CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand7);
                CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand8);
                CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand9);
                CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand10);
            }
            else
            {
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerPreamp);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand1);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand2);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand3);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand4);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand5);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand6);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand7);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand8);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand9);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand10);
            }
        }

        /// <summary>
        /// The reverb preset is written last, after the enable and level.
        /// </summary>
        private void ApplyEAXReverbSettings(Hashtable AHashList)
        {
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.EAXEnvEnable);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EAXEnvValue);
            SetMeltazoValueAsPreset(AHashList, MeltazoControlID.EAX3ActivePreset);
        }

        /// <summary>
        /// Each group adds its element only when the device reports the matching feature, except
        /// the colour element, which is always written.
        /// </summary>
        private void InsertMeltazoSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            InsertTHXTruStudioSettings(xmlDoc, xmlEle);
            InsertVIPSettings(xmlDoc, xmlEle);
            InsertEqualizerSettings(xmlDoc, xmlEle);
            InsertColorThemeSettings(xmlDoc, xmlEle);
            InsertScoutModeSettings(xmlDoc, xmlEle);
            InsertSpeakerSettings(xmlDoc, xmlEle);
            InsertEAXReverbSettings(xmlDoc, xmlEle);
        }

        private bool GetParamPercentage(MeltazoControlID AID, out float AValue)
        {
            AValue = 0;
            float CurValue;
            if (MalCtrl.GetParamFloat(AID, out CurValue))
            {
                double MinValue, StepSize, DefaultValue, MaxValue;
                uint DecPlaces;
                if (MalCtrl.GetParamInfoRange(AID,
                    out DefaultValue, out MinValue, out MaxValue, out StepSize, out DecPlaces))
                {
                    // This is the inverse of SetMeltazoValueAsPercentage. With a range of 0 to
                    // 100, a current value of 50 is stored as 0.5, which makes the saved file
                    // independent of the device's range width.
                    AValue = CurValue / (float)(MaxValue - MinValue);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The colour element is written for every device; its mode attribute becomes the
        /// "settings_color_mode" key on reload.
        /// </summary>
        private void InsertColorThemeSettings(XmlDocument xmlDoc, XmlElement xmlEle) {
            XmlElement eleColorTheme = xmlDoc.CreateElement(strXMLColorTheme);
            string ColorThemeStr = MeltazoUtil.GetCurrentColorThemeStr();
            eleColorTheme.SetAttribute(strXMLMode, ColorThemeStr);
            xmlEle.AppendChild(eleColorTheme);
        }

        /// <summary>
        /// Each effect gets an element only when its feature flag is present. An attribute is added
        /// only when its value can be read, so an element can be written with no attributes.
        /// Elements use the newer names without the older prefix, matching the non-"1.0" branch of
        /// UpdateXMLListToMeltazoID.
        /// </summary>
        private void InsertTHXTruStudioSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            bool BValue;
            float FValue;
            uint IValue;
            XmlElement eleTmp;

            // Each feature flag decides whether one effect's element is written at all,
            // independent of the others.
            if (MalCtrl.HasFeatureID(CTSoundCore._etFeature.ETFEATURETHXTEMPLATE1))
            {
                eleTmp = xmlDoc.CreateElement(strXMLSurround);
                if(MalCtrl.GetParamBool(MeltazoControlID.THXSurroundEnable, out BValue))
                    eleTmp.SetAttribute(strXMLEnable, BValue ? strXMLTrue : strXMLFalse);
                if(MalCtrl.GetParamFloat(MeltazoControlID.THXSurroundValue, out FValue))
                    eleTmp.SetAttribute(strXMLLevel, FValue.ToString(CultureInfo.InvariantCulture));
                xmlEle.AppendChild(eleTmp);
            }

            if (MalCtrl.HasFeatureID(CTSoundCore._etFeature.ETFEATURETHXTEMPLATE2))
            {
                eleTmp = xmlDoc.CreateElement(strXMLSimpleSurround);
                if (MalCtrl.GetParamBool(MeltazoControlID.THXSimpleSurroundEnable, out BValue))
                    eleTmp.SetAttribute(strXMLEnable, BValue ? strXMLTrue : strXMLFalse);
                if (MalCtrl.GetParamFloat(MeltazoControlID.THXSimpleSurroundValue, out FValue))
                    eleTmp.SetAttribute(strXMLLevel, FValue.ToString(CultureInfo.InvariantCulture));
                xmlEle.AppendChild(eleTmp);
            }

            if (MalCtrl.HasFeatureID(CTSoundCore._etFeature.ETFEATURETHXTEMPLATE5))
            {
                eleTmp = xmlDoc.CreateElement(strXMLCrystalizer);
                if (MalCtrl.GetParamBool(MeltazoControlID.THXCrystalEnable, out BValue))
                    eleTmp.SetAttribute(strXMLEnable, BValue ? strXMLTrue : strXMLFalse);
                if (MalCtrl.GetParamFloat(MeltazoControlID.THXCrystalValue, out FValue))
                    eleTmp.SetAttribute(strXMLLevel, FValue.ToString(CultureInfo.InvariantCulture));
                xmlEle.AppendChild(eleTmp);
            }

            if (MalCtrl.HasFeatureID(CTSoundCore._etFeature.ETFEATURETHXTEMPLATE6))
            {
                eleTmp = xmlDoc.CreateElement(strXMLBass);
                if (MalCtrl.GetParamBool(MeltazoControlID.THXBassEnable, out BValue))
                    eleTmp.SetAttribute(strXMLEnable, BValue ? strXMLTrue : strXMLFalse);
                // Bass level is saved as a fraction of its range width through GetParamPercentage,
                // unlike the other levels, which are saved as raw floats.
                if (GetParamPercentage(MeltazoControlID.THXBassValue, out FValue))
                    eleTmp.SetAttribute(strXMLLevel, FValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.THXBassFreqValue, out FValue))
                    eleTmp.SetAttribute(strXMLCrossoverFreq, FValue.ToString(CultureInfo.InvariantCulture));
                xmlEle.AppendChild(eleTmp);
            }

            if (MalCtrl.HasFeatureID(CTSoundCore._etFeature.ETFEATURETHXTEMPLATE3))
            {
                eleTmp = xmlDoc.CreateElement(strXMLSmartVolume);
                if (MalCtrl.GetParamBool(MeltazoControlID.THXSmrtVolEnable, out BValue))
                    eleTmp.SetAttribute(strXMLEnable, BValue ? strXMLTrue : strXMLFalse);
                if (MalCtrl.GetParamFloat(MeltazoControlID.THXSmrtVolValue, out FValue))
                    eleTmp.SetAttribute(strXMLLevel, FValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamInt(MeltazoControlID.THXSmrtVolMode, out IValue))
                    eleTmp.SetAttribute(strXMLMode, IValue.ToString());
                xmlEle.AppendChild(eleTmp);
            }

            if (MalCtrl.HasFeatureID(CTSoundCore._etFeature.ETFEATURETHXTEMPLATE4))
            {
                eleTmp = xmlDoc.CreateElement(strXMLDialogPlus);
                if (MalCtrl.GetParamBool(MeltazoControlID.THXDlgPlusEnable, out BValue))
                    eleTmp.SetAttribute(strXMLEnable, BValue ? strXMLTrue : strXMLFalse);
                if (MalCtrl.GetParamFloat(MeltazoControlID.THXDlgPlusValue, out FValue))
                    eleTmp.SetAttribute(strXMLLevel, FValue.ToString(CultureInfo.InvariantCulture));
                xmlEle.AppendChild(eleTmp);
            }
        }

        /// <summary>
        /// Written only when the voice-effect feature exists: enable, active preset and the
        /// individual voice parameters, each as far as it can be read.
        /// </summary>
        private void InsertVIPSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            if (MalCtrl.HasFeatureID(CTSoundCore._etFeature.ETFEATURETEMPLATENAME_VOICEFX))
            {
                bool BValue;
                float FValue;
                uint IValue;
                XmlElement eleVIP = xmlDoc.CreateElement(strXMLVoiceFX);

                if (MalCtrl.GetParamBool(MeltazoControlID.MicVoiceFXEnable, out BValue))
                    eleVIP.SetAttribute(strXMLEnable, BValue ? strXMLTrue : strXMLFalse);
                if (MalCtrl.GetActivePreset(MeltazoControlID.MicVoiceFXActivePreset, out IValue))
                    eleVIP.SetAttribute(strXMLPreset, IValue.ToString());

                if (MalCtrl.GetParamFloat(MeltazoControlID.MicVoiceFXPitch, out FValue))
                    eleVIP.SetAttribute(strXMLPitch, FValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.MicVoiceFXFormats, out FValue))
                    eleVIP.SetAttribute(strXMLFormants, FValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.MicVoiceFXF1, out FValue))
                    eleVIP.SetAttribute(strXMLF1, FValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.MicVoiceFXF2, out FValue))
                    eleVIP.SetAttribute(strXMLF2, FValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.MicVoiceFXF3, out FValue))
                    eleVIP.SetAttribute(strXMLF3, FValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.MicVoiceFXQuiver, out FValue))
                    eleVIP.SetAttribute(strXMLQuiver, FValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.MicVoiceFXModulation, out FValue))
                    eleVIP.SetAttribute(strXMLModulation, FValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.MicVoiceFXVariability, out FValue))
                    eleVIP.SetAttribute(strXMLVariability, FValue.ToString(CultureInfo.InvariantCulture));

                xmlEle.AppendChild(eleVIP);
            }
        }

        /// <summary>
        /// Unlike the other groups, scout mode checks for the control ID itself, and the element is
        /// added only when its value can be read, so a failed read leaves no element.
        /// </summary>
        private void InsertScoutModeSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            if(MalCtrl.HasMeltazoControlID(MeltazoControlID.ScoutModeOnOff))
            {
                bool BValue;
                if (MalCtrl.GetParamBool(MeltazoControlID.ScoutModeOnOff, out BValue))
                {
                    XmlElement eleScoutMode = xmlDoc.CreateElement(strXMLScoutMode);
                    eleScoutMode.SetAttribute(strXMLEnable, BValue ? strXMLTrue : strXMLFalse);
                    xmlEle.AppendChild(eleScoutMode);
                }
            }
        }

        /// <summary>
        /// Speaker configuration and subwoofer settings each depend on their own feature flag; the
        /// subwoofer boost flag is stored under the "gain" attribute.
        /// </summary>
        private void InsertSpeakerSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            bool BValue;
            float FValue;
            uint IValue;
            XmlElement eleTmp;

            if (MalCtrl.HasFeatureID(CTSoundCore._etFeature.ETFEATURETHXTEMPLATE9))
            {
                eleTmp = xmlDoc.CreateElement(strXMLSpkCfg);
                if (MalCtrl.GetParamInt(MeltazoControlID.SpkConfig, out IValue))
                    eleTmp.SetAttribute(strXMLMode, IValue.ToString());
                xmlEle.AppendChild(eleTmp);
            }
            if (MalCtrl.HasFeatureID(CTSoundCore._etFeature.ETFEATURETHXTEMPLATE7))
            {
                eleTmp = xmlDoc.CreateElement(strXMLSwfMgt);
                if (MalCtrl.GetParamBool(MeltazoControlID.SpkSwfMgtEnable, out BValue))
                    eleTmp.SetAttribute(strXMLEnable, BValue ? strXMLTrue : strXMLFalse);
                if (MalCtrl.GetParamFloat(MeltazoControlID.SpkSwfMgtFreqValue, out FValue))
                    eleTmp.SetAttribute(strXMLCrossoverFreq, FValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamBool(MeltazoControlID.SpkSwfBoostEnable, out BValue))
                    eleTmp.SetAttribute(strXMLGain, BValue ? strXMLTrue : strXMLFalse);
                xmlEle.AppendChild(eleTmp);
            }
        }

        private void InsertCinematicSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
        }

        /// <summary>
        /// Written only when the ten-band equalizer feature exists; bands go to "band0" through
        /// "band9" in order.
        /// </summary>
        private void InsertEqualizerSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            if (MalCtrl.HasFeatureID(CTSoundCore._etFeature.ETFEATURETEMPLATENAME_Peak10Band))
            {
                bool BValue;
                float FValue;
                uint IValue;
                XmlElement eleEQ = xmlDoc.CreateElement(strXMLEqualizer);

                if (MalCtrl.GetParamBool(MeltazoControlID.EqualizerEnable, out BValue))
                    eleEQ.SetAttribute(strXMLEnable, BValue ? strXMLTrue : strXMLFalse);
                if (MalCtrl.GetActivePreset(MeltazoControlID.EqualizerActivePreset, out IValue))
                    eleEQ.SetAttribute(strXMLPreset, IValue.ToString());

                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerPreamp, out FValue))
                    eleEQ.SetAttribute(strXMLPreamp, FValue.ToString(CultureInfo.InvariantCulture));

                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand1, out FValue))
                    eleEQ.SetAttribute(strXMLBand1, FValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand2, out FValue))
                    eleEQ.SetAttribute(strXMLBand2, FValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand3, out FValue))
                    eleEQ.SetAttribute(strXMLBand3, FValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand4, out FValue))
                    eleEQ.SetAttribute(strXMLBand4, FValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand5, out FValue))
                    eleEQ.SetAttribute(strXMLBand5, FValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand6, out FValue))
                    eleEQ.SetAttribute(strXMLBand6, FValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand7, out FValue))
                    eleEQ.SetAttribute(strXMLBand7, FValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand8, out FValue))
                    eleEQ.SetAttribute(strXMLBand8, FValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand9, out FValue))
                    eleEQ.SetAttribute(strXMLBand9, FValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand10, out FValue))
                    eleEQ.SetAttribute(strXMLBand10, FValue.ToString(CultureInfo.InvariantCulture));

                xmlEle.AppendChild(eleEQ);
            }
        }

        /// <summary>
        /// The reverb element holds enable and level when the reverb feature exists.
        /// </summary>
        private void InsertEAXReverbSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            if (MalCtrl.HasFeatureID(CTSoundCore._etFeature.ETFEATURETEMPLATENAME_EAXReverb))
            {
                bool BValue;
                float FValue;
                uint IValue;
                XmlElement eleTmp = xmlDoc.CreateElement(strXMLEAXEnv);
                if (MalCtrl.GetParamBool(MeltazoControlID.EAXEnvEnable, out BValue))
                    eleTmp.SetAttribute(strXMLEnable, BValue ? strXMLTrue : strXMLFalse);
                if (MalCtrl.GetParamFloat(MeltazoControlID.EAXEnvValue, out FValue))
                    eleTmp.SetAttribute(strXMLLevel, FValue.ToString(CultureInfo.InvariantCulture));
                // The preset attribute is added only when the extended reverb feature is present
                // as well.
                if (MalCtrl.HasFeatureID(CTSoundCore._etFeature.ETFEATURETEMPLATENAME_EAX3Reverb))
                {
                    if (MalCtrl.GetActivePreset(MeltazoControlID.EAX3ActivePreset, out IValue))
                        eleTmp.SetAttribute(strXMLPreset, IValue.ToString());
                }
                xmlEle.AppendChild(eleTmp);
            }
        }

        public string GetCurrentHardwareID()
        {
            return CurrentHardwareID;
        }

        /// <summary>
        /// Reloads the profile for the audio library's current device and endpoint. It then calls
        /// GetProfileList, which rebuilds the list because LoadLastProfile has reset
        /// HasInitialized.
        /// </summary>
        public void ReloadProfile()
        {
			LoadLastProfile(AudioLibrary.HardwareID,AudioLibrary.PlaybackEndpointID);
            GetProfileList();
        }
 
    }
}
