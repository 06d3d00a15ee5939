using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Microsoft.Win32;

namespace Meltazo
{
    /// <summary>
    /// Helpers shared by the windows and pages: resources and colour themes, the program's registry
    /// values, device controls bound to the MeltazoControl set by SetMeltazoControl, preset and
    /// speaker-configuration names, dialogs and launchers.
    /// </summary>
    public static class MeltazoUtil
    {
        // Theme names are the file names of the theme dictionaries in Skins.
        public const string MalThemeBlue = "Blue";
        public const string MalThemeRed = "Red";
        public const string MalThemeGamma = "Gamma";
        public const string MalThemeEpsilon = "Epsilon";
        public const string MalThemeDigamma = "Digamma";
        public const string MalThemeEtaX = "EtaX";
        public const string MalThemeZetaRed = "ZetaRed";
        public const string MalThemeZetaCyan = "ZetaCyan";
        public const string MalThemeZetaBlue = "ZetaBlue";
        public const string MalThemeZetaGreen = "ZetaGreen";
        public const string MalThemeZetaYellow = "ZetaYellow";
        public const string MalThemeZetaPurple = "ZetaPurple";

        /// <summary>
        /// Characters a preset name may not contain.
        /// </summary>
        public static char[] InvalidNameChars = new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        private const string ThemeFolder = "/src/Skins/";
        private const string RegValueTheme = "Theme";
        private const string RegValueShowJackConfigDlg = "ShowJackConfigDlg";
        private const string ActivationMgrFileName = "PelriZo.exe";
        private const string DemoAppFileName = "Demo.exe";

        private static readonly string[] EqualizerPresetKeys = new string[] { "resStrEqPresetAcoustic", "resStrEqPresetClassical",
            "resStrEqPresetCountry", "resStrEqPresetDance", "resStrEqPresetJazz", "resStrEqPresetPop", "resStrEqPresetRock",
            "resStrEqPresetVocal", "resStrEqPresetBassBoost", "resStrEqPresetTrebleBoost" };
        private static readonly string[] VoiceFXPresetKeys = new string[] { "resStrVoiceFXPresetMale", "resStrVoiceFXPresetFemale",
            "resStrVoiceFXPresetChild", "resStrVoiceFXPresetRobot", "resStrVoiceFXPresetMonster", "resStrVoiceFXPresetEcho" };

        /// <summary>
        /// Callers tell custom presets from standard ones by comparing an item's Foreground with
        /// this instance, so it is created once and never replaced.
        /// </summary>
        private static readonly SolidColorBrush CustomPresetTextBrush = CreateFrozenBrush(Color.FromRgb(0xFF, 0xA5, 0x00));
        private static readonly SolidColorBrush AlertTextBrush = CreateFrozenBrush(Colors.Red);

        private static MeltazoControl MalCtrl = null;
        private static readonly HashSet<FrameworkElement> CollapsedByValidation = new HashSet<FrameworkElement>();
        private static StDeviceInfo CurrentDevice;
        private static bool InternalTest = false;
        private static bool ThemeTest = false;

        public static ResourceDictionary CurrentColorTheme { get; private set; }

        private static SolidColorBrush CreateFrozenBrush(Color AColor)
        {
            SolidColorBrush Brush = new SolidColorBrush(AColor);
            Brush.Freeze();
            return Brush;
        }

        #region Resources and themes

        /// <summary>
        /// "" when the application resources hold no such string.
        /// </summary>
        public static string GetResourceString(string AKey)
        {
            return Application.Current.TryFindResource(AKey) as string ?? "";
        }

        /// <summary>
        /// The image of AKey, null when there is none.
        /// </summary>
        public static ImageSource GetResourceImageBrush(string AKey)
        {
            return Application.Current.TryFindResource(AKey) as ImageSource;
        }

        public static SolidColorBrush GetResourceSolidColorBrush(string AKey)
        {
            return Application.Current.TryFindResource(AKey) as SolidColorBrush;
        }

        public static Style GetResourceStyle(string AKey)
        {
            return Application.Current.TryFindResource(AKey) as Style;
        }

        /// <summary>
        /// 0 when the resource is missing or no double.
        /// </summary>
        public static double GetResourceDouble(string AKey)
        {
            object Value = Application.Current.TryFindResource(AKey);
            return Value is double ? (double)Value : 0.0;
        }

        public static SolidColorBrush GetAlertTextColor()
        {
            return AlertTextBrush;
        }

        public static object GetComboboxTextColor()
        {
            return GetResourceSolidColorBrush("MainFontBrush");
        }

        public static Brush GetCustomPresetTextColor()
        {
            return CustomPresetTextBrush;
        }

        public static Brush GetStandardPresetTextColor()
        {
            return GetResourceSolidColorBrush("MainFontBrush");
        }

        /// <summary>
        /// Replaces the current colour theme with Skins/&lt;AThemeName&gt;.xaml, merged after the
        /// other application dictionaries so its brushes win. False when there is no such theme.
        /// </summary>
        public static bool LoadTheme(string AThemeName)
        {
            if (string.IsNullOrEmpty(AThemeName)) return false;
            ResourceDictionary Theme = new ResourceDictionary();
            try
            {
                Theme.Source = new Uri(ThemeFolder + AThemeName + ".xaml", UriKind.Relative);
            }
            catch (Exception ex)
            {
                Util.PrintDebug("Cannot load theme " + AThemeName + ": " + ex.Message);
                return false;
            }
            if (CurrentColorTheme != null) Application.Current.Resources.MergedDictionaries.Remove(CurrentColorTheme);
            Application.Current.Resources.MergedDictionaries.Add(Theme);
            CurrentColorTheme = Theme;
            return true;
        }

        public static void LoadDefaultTheme()
        {
            LoadTheme(ProductInfo.GetDefaultTheme());
        }

        /// <summary>
        /// The five-letter code profiles store for the current theme, e.g. "ZetaC" for ZetaCyan:
        /// the theme name's first five letters, which follow the theme folder in the Source URI.
        /// </summary>
        public static string GetCurrentColorThemeStr()
        {
            if (CurrentColorTheme == null) return "";
            return CurrentColorTheme.Source.ToString().Substring(ThemeFolder.Length, 5);
        }

        /// <summary>
        /// In theme test mode the theme named by the registry value "Theme"; otherwise "", which
        /// leaves the product's default theme.
        /// </summary>
        public static string GetRegTheme()
        {
            return ThemeTest ? GetCurrentUserRegistryKey("", RegValueTheme, "") : "";
        }

        /// <summary>
        /// Theme test mode is on when the program was started with /themetest.
        /// </summary>
        public static void SetThemeTest()
        {
            ThemeTest = HasCommandLineArg("/themetest");
        }

        /// <summary>
        /// Internal test mode is on when the program was started with /internaltest; the pages then
        /// fill their lists with sample entries when the device gives none.
        /// </summary>
        public static void SetInternalTest()
        {
            InternalTest = HasCommandLineArg("/internaltest");
        }

        public static bool IsInternalTest()
        {
            return InternalTest;
        }

        private static bool HasCommandLineArg(string AArg)
        {
            return Array.FindIndex(Environment.GetCommandLineArgs(), x => string.Equals(x, AArg, StringComparison.OrdinalIgnoreCase)) > 0;
        }

        /// <summary>
        /// This build chooses the user-interface generation by product only (ProductInfo).
        /// </summary>
        public static bool SupportUIGeneration2()
        {
            return false;
        }

        /// <summary>
        /// This build adds no second control panel to the product's software flags.
        /// </summary>
        public static bool AddMeltazoMORBCard()
        {
            return false;
        }

        #endregion

        #region Registry

        /// <summary>
        /// The program's own key, "Software\&lt;application data folder name&gt;", or a sub-key of it.
        /// </summary>
        private static string GetAppRegistryPath(string ASubKey)
        {
            string Path = "Software\\" + ProductInfo.GetAppDataFolderName();
            return ASubKey == "" ? Path : Path + "\\" + ASubKey;
        }

        public static string GetCurrentUserRegistryKey(string ASubKey, string AValueName, string ADefault)
        {
            using (RegistryKey Key = Registry.CurrentUser.OpenSubKey(GetAppRegistryPath(ASubKey)))
            {
                return Key == null ? ADefault : Key.GetValue(AValueName, ADefault) as string ?? ADefault;
            }
        }

        public static void SetCurrentUserRegistryKey(string ASubKey, string AValueName, string AValue)
        {
            using (RegistryKey Key = Registry.CurrentUser.CreateSubKey(GetAppRegistryPath(ASubKey)))
            {
                Key.SetValue(AValueName, AValue);
            }
        }

        /// <summary>
        /// The machine-wide value under the program's key, "" when there is none.
        /// </summary>
        public static string GetHKLMAppRegistryKey(string AValueName)
        {
            return Util.GetHKLMRegistryKey(GetAppRegistryPath(""), AValueName) ?? "";
        }

        /// <summary>
        /// Lets the jack configuration dialog show again.
        /// </summary>
        public static void RestoreShowJackConfigDlg()
        {
            SetCurrentUserRegistryKey("", RegValueShowJackConfigDlg, "1");
        }

        #endregion

        #region Device controls

        public static void SetMeltazoControl(MeltazoControl ACtrl)
        {
            MalCtrl = ACtrl;
        }

        /// <summary>
        /// The control set by SetMeltazoControl, for objects made before it.
        /// </summary>
        public static MeltazoControl GetMeltazoControl()
        {
            return MalCtrl;
        }

        /// <summary>
        /// True when the bound device has the control.
        /// </summary>
        public static bool ValidateFeature(MeltazoControlID AID)
        {
            return MalCtrl != null && MalCtrl.HasMeltazoControlID(AID);
        }

        /// <summary>
        /// Enables AControl when the device has the control, else collapses and disables it. Only
        /// what a validation collapsed is shown again: an element its page hid stays hidden.
        /// </summary>
        public static void ValidateControl(MeltazoControlID AID, FrameworkElement AControl)
        {
            bool HasControl = ValidateFeature(AID);
            if (!HasControl && AControl.Visibility != Visibility.Collapsed)
            {
                CollapsedByValidation.Add(AControl);
                AControl.Visibility = Visibility.Collapsed;
            }
            else if (HasControl && CollapsedByValidation.Remove(AControl))
                AControl.Visibility = Visibility.Visible;
            AControl.IsEnabled = HasControl;
        }

        /// <summary>
        /// The slider's range and step become the control's.
        /// </summary>
        public static void InitializeSlider(MeltazoControlID AID, CTHSlider ASlider)
        {
            double Default, Min, Max, Step;
            uint Attribute;
            if (MalCtrl != null && MalCtrl.GetParamInfoRange(AID, out Default, out Min, out Max, out Step, out Attribute))
            {
                ASlider.MinValue = Min;
                ASlider.MaxValue = Max;
                ASlider.StepSize = Step;
            }
        }

        /// <summary>
        /// The circular sliders show whole numbers: a control ranging within 0..1 becomes 0..100
        /// (the pages scale its value by 100), a wider range is kept as it is.
        /// </summary>
        public static void InitializeSlider(MeltazoControlID AID, CircularSliderControl ASlider)
        {
            double Default, Min, Max, Step;
            uint Attribute;
            if (MalCtrl != null && MalCtrl.GetParamInfoRange(AID, out Default, out Min, out Max, out Step, out Attribute))
            {
                double Scale = Max <= 1 ? 100 : 1;
                ASlider.Minimum = (int)Math.Round(Min * Scale);
                ASlider.Maximum = (int)Math.Round(Max * Scale);
            }
        }

        public static void InitializeToggleBtn(MeltazoControlID AID, ToggleButton AButton)
        {
            ValidateControl(AID, AButton);
        }

        /// <summary>
        /// Checks the box as the device's value is; a value that cannot be read leaves the box
        /// unchecked and disabled.
        /// </summary>
        public static void UpdateCheckboxValue(MeltazoControlID AID, ToggleButton AButton)
        {
            bool Value = false;
            bool CanRead = MalCtrl != null && MalCtrl.GetParamBool(AID, out Value);
            AButton.IsChecked = Value;
            AButton.IsEnabled = CanRead;
        }

        public static void UpdateToggleButtonValue(MeltazoControlID AID, ToggleButton AButton)
        {
            bool Value;
            if (MalCtrl != null && MalCtrl.GetParamBool(AID, out Value)) AButton.IsChecked = Value;
        }

        /// <summary>
        /// The slider is usable only while the switch AID is on.
        /// </summary>
        public static void UpdateFeatureValue(MeltazoControlID AID, CTHSlider ASlider)
        {
            bool Value;
            if (MalCtrl != null && MalCtrl.GetParamBool(AID, out Value)) ASlider.IsEnabled = Value;
        }

        /// <summary>
        /// The device's controls include no switch of its own for hearing the microphone, so this
        /// is always false and AID is Invalid.
        /// </summary>
        public static bool CheckIfSoundcoreProprietaryInputMonitoringSupported(string ARecordingEndpointID, ref MeltazoControlID AID)
        {
            AID = MeltazoControlID.Invalid;
            return false;
        }

        public static bool HasBatterySupport()
        {
            return ValidateFeature(MeltazoControlID.BatteryLevel);
        }

        /// <summary>
        /// Whether the page has something to show: the product's own pages by ProductInfo, the
        /// device pages by the controls the device has. The device keeps no hardware profiles and
        /// the demo and karaoke pages do not exist in this build.
        /// </summary>
        public static bool HasFeaturesPage(MeltazoFeaturesID AID)
        {
            switch (AID)
            {
                case MeltazoFeaturesID.Profile:
                    return ProductInfo.SupportAppProfile();
                case MeltazoFeaturesID.ProductPage:
                    return ProductInfo.ShowProductPage();
                case MeltazoFeaturesID.THXTruStudioPro:
                    return ValidateFeature(MeltazoControlID.THXMasterOnOff);
                case MeltazoFeaturesID.AdvanceFeatures:
                    return ValidateFeature(MeltazoControlID.SpkConfig);
                case MeltazoFeaturesID.MicLineIn:
                    return ValidateFeature(MeltazoControlID.MicVoiceFXEnable);
                default:
                    return false;
            }
        }

        /// <summary>
        /// The supported adapter the device library finds (AOnlySupported: only supported ones,
        /// the only kind it reports). False when there is none.
        /// </summary>
        public static bool GetSupportedDeviceList(List<StDeviceInfo> AList, bool AOnlySupported)
        {
            string AdapterName, PlaybackID, ActivePlaybackID, RecordingID;
            if (!MalLgcyLib.GetSupportedAdapterInfo(out AdapterName, out PlaybackID, out ActivePlaybackID, out RecordingID)) return false;
            AList.Add(new StDeviceInfo { DeviceID = AdapterName, DisplayName = AdapterName });
            return true;
        }

        public static StDeviceInfo GetCurrentDevice()
        {
            return CurrentDevice;
        }

        public static void InitializeCurrentDevice(StDeviceInfo ADevice)
        {
            CurrentDevice = ADevice;
        }

        #endregion

        #region Names and presets

        public static string GetMenuTextRunAtStartup()
        {
            return GetResourceString("resStrRunAtStartup");
        }

        /// <summary>
        /// The name shown when the values match no preset.
        /// </summary>
        public static string GetCustomPresetName()
        {
            return GetResourceString("resStrCustom");
        }

        /// <summary>
        /// "" for an ID outside the factory presets 1..10.
        /// </summary>
        public static string GetEqualizerFactoryPresetName(int APresetID)
        {
            if (APresetID < 1 || APresetID > EqualizerPresetKeys.Length) return "";
            return GetResourceString(EqualizerPresetKeys[APresetID - 1]);
        }

        /// <summary>
        /// The name of a speaker configuration (MeltazoConst masks), "" for one that is not offered.
        /// </summary>
        public static string GetSpeakerConfigStr(uint ASpeakerMask)
        {
            switch (ASpeakerMask)
            {
                case MeltazoConst.CONFIG_BUILDIN:
                    return GetResourceString("resStrBuildInSpeakers");
                case MeltazoConst.CONFIG_HEADPHONE:
                    return GetResourceString("resStrHeadphones");
                case MeltazoConst.CONFIG_STEREO:
                    return GetResourceString("resStrStereo");
                case MeltazoConst.CONFIG_QUADRAPHONIC:
                    return GetResourceString("resStrQuadraphonic");
                case MeltazoConst.CONFIG_5POINT1:
                    return GetResourceString("resStr51Surround");
                case MeltazoConst.CONFIG_7POINT1:
                    return GetResourceString("resStr71Surround");
                case MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL:
                    return GetResourceString("resStrVirtual71Surround");
                default:
                    return "";
            }
        }

        public static bool IsBuildInSpeakers(uint ASpeakerConfig)
        {
            return ASpeakerConfig == MeltazoConst.CONFIG_BUILDIN;
        }

        /// <summary>
        /// Asks for a preset name in the save dialog, placed at AX, AY on the screen. False when
        /// the user cancels.
        /// </summary>
        public static bool GetPresetSaveName(double AX, double AY, int AMaxChars, char[] AInvalidChars, ref string AName)
        {
            SavePresetDialog Dialog = new SavePresetDialog();
            Dialog.WindowStartupLocation = WindowStartupLocation.Manual;
            Dialog.Left = AX;
            Dialog.Top = AY;
            Dialog.Owner = Application.Current.MainWindow;
            return Dialog.ShowAsSaveDialog(AMaxChars, AInvalidChars, ref AName);
        }

        /// <summary>
        /// Orders preset items by preset ID (their Tag), so the standard presets (1..n) come
        /// before the custom ones.
        /// </summary>
        public static int PresetComboBoxComparisonFunction(ComboBoxItem A, ComboBoxItem B)
        {
            return ((int)A.Tag).CompareTo((int)B.Tag);
        }

        /// <summary>
        /// Fills ACombo with the voice presets of the enumeration control AID: standard presets by
        /// their resource names, custom ones by their own names in the custom colour; each item's
        /// Tag is the preset ID. False when the list cannot be read or is empty.
        /// </summary>
        public static bool InitializeVoiceFXPresetComboBox(ComboBox ACombo, MeltazoControlID AID)
        {
            ACombo.Items.Clear();
            List<stEnumPresetData> Presets = new List<stEnumPresetData>();
            if (MalCtrl == null || !MalCtrl.GetPresetList(AID, Presets)) return false;

            List<ComboBoxItem> Items = new List<ComboBoxItem>();
            foreach (stEnumPresetData Preset in Presets)
            {
                ComboBoxItem Item = new ComboBoxItem();
                Item.Tag = Preset.presetInfo.presetId;
                if (Preset.presetInfo.presetType == etPresetType.ePresetType_Standard)
                {
                    int Index = Preset.presetInfo.presetId - 1;
                    if (Index < 0 || Index >= VoiceFXPresetKeys.Length) continue;
                    Item.Content = GetResourceString(VoiceFXPresetKeys[Index]);
                    Item.Foreground = GetStandardPresetTextColor();
                }
                else
                {
                    Item.Content = Util.ConvertToUnicodeString(Preset.presetInfo.presetName);
                    Item.Foreground = GetCustomPresetTextColor();
                }
                Items.Add(Item);
            }
            Items.Sort(PresetComboBoxComparisonFunction);
            foreach (ComboBoxItem Item in Items) ACombo.Items.Add(Item);
            return ACombo.Items.Count > 0;
        }

        /// <summary>
        /// Selects the active preset of control AID in ACombo; when the values match no preset,
        /// nothing is selected and the custom name is shown.
        /// </summary>
        public static void GetCurrentVoiceFXPreset(ComboBox ACombo, MeltazoControlID AID)
        {
            uint Active;
            if (MalCtrl == null || !MalCtrl.GetActivePreset(AID, out Active)) return;
            ACombo.SelectedIndex = -1;
            for (int i = 0; i < ACombo.Items.Count; i++)
            {
                if ((int)((ComboBoxItem)ACombo.Items[i]).Tag == (int)Active)
                {
                    ACombo.SelectedIndex = i;
                    return;
                }
            }
            ACombo.Text = GetCustomPresetName();
        }

        #endregion

        #region Dialogs and launchers

        /// <summary>
        /// The program's own message box, centred on the main window when that is shown.
        /// </summary>
        public static MessageBoxResult ShowMessageBox(string AText, string ACaption, MessageBoxButton AButton)
        {
            CustomMessageBox Box = new CustomMessageBox();
            Window Main = Application.Current.MainWindow;
            if (Main != null && Main != Box && Main.IsVisible) Box.Owner = Main;
            else Box.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            return Box.ShowDialogWith(AText, ACaption, AButton);
        }

        /// <summary>
        /// Opens a web address in the user's browser.
        /// </summary>
        public static void ProcessStart(string ATarget)
        {
            Util.LaunchProcess(ATarget, "");
        }

        /// <summary>
        /// Runs the activation wizard from the program's folder and waits until it closes.
        /// </summary>
        public static void RunActivationMgrDialog()
        {
            Process Wizard = StartFromAppFolder(ActivationMgrFileName, "resStrErrActivationMgrNotFound");
            if (Wizard != null) Wizard.WaitForExit();
        }

        /// <summary>
        /// Starts the demo program from the program's folder.
        /// </summary>
        public static void RunDemoAppDialog()
        {
            StartFromAppFolder(DemoAppFileName, "resStrErrDemoAppNotFound");
        }

        /// <summary>
        /// Starts AFileName from the program's folder; when it is not there, says so with the
        /// message AMissingKey ({0} = the file name) and returns null.
        /// </summary>
        internal static Process StartFromAppFolder(string AFileName, string AMissingKey)
        {
            string FullName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AFileName);
            if (!File.Exists(FullName))
            {
                ShowMessageBox(string.Format(GetResourceString(AMissingKey), AFileName), App.AppTitle, MessageBoxButton.OK);
                return null;
            }
            return Process.Start(FullName);
        }

        #endregion
    }
}
