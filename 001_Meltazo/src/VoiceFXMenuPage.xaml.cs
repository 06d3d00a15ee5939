/*
 * Drives a WPF page for the microphone voice effect: eight effect parameters appear as 0–100
 * sliders, presets are picked, saved and deleted through a combo box, and a Test button plays the
 * recording endpoint back through a playback endpoint. The first Loaded event, or ResetPage(true),
 * runs InitializeControls and then UpdateControls, and UpdateFeature refreshes the same views when
 * device values change. The bUpdateUI flag is shared by all of these: it is raised while code sets
 * control values, so the selection and slider handlers do not write those values back to the
 * device. Starting a mic test first switches off hardware and proprietary input monitoring, and
 * stopping the test turns on again only what it switched off.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for VoiceFXMenuPage.xaml
    /// </summary>
    public partial class VoiceFXMenuPage : MeltazoPage
    {
        //
        // Reference members
        //
        private MeltazoControl MalCtrl;
        /// <summary>
        /// Source of the playback endpoint IDs and the start and stop calls for input monitoring
        /// used by the mic test.
        /// </summary>
        private CTAudioLibrary AudioLibrary;

        //
        // Class members
        //
        private Boolean bUpdateUI = false;
        /// <summary>
        /// True until the page has been initialized. While it is true, UpdateFeature skips
        /// refreshing. ResetPage(false) sets it again so that the next Loaded event rebuilds the
        /// page.
        /// </summary>
        private Boolean bFirstLaunch = true;
        /// <summary>
        /// Set only after monitoring has actually started. Unloaded and StopActivities use it so
        /// they stop only a running test.
        /// </summary>
        private Boolean bIsInputMonitoring = false;
        /// <summary>
        /// Read once in InitializeControls. An empty ID keeps the Test button disabled and stops
        /// btnMicTest_Click from starting monitoring.
        /// </summary>
        private String CurrentRecordingEndptID = "";
        private Boolean IsSBXEnable = false;
        private Boolean IsAECEnable = false;
        private Boolean IsHWInputMonitoringEnable = false;
        private Boolean IsSWInputMonitoringEnable = false;
        private Boolean IsProprietaryInputMonitoringEnable = false;
        private Guid guidHWInputMonitoring = Guid.NewGuid();
        /// <summary>
        /// While this handle is zero, hardware input monitoring is treated as off and is neither
        /// muted nor restored.
        /// </summary>
        private IntPtr HWInputMonitoringMuteHandle = IntPtr.Zero;
        private IntPtr HWInputMonitoringVolumeHandle = IntPtr.Zero;
        private IntPtr OutputVolumeOfAudioInputEndpointChangeHandle = IntPtr.Zero;
        private IntPtr OutputMuteOfAudioInputEndpointChangeHandle = IntPtr.Zero;
        private String SWInputMonitoringEncoderGuidStr = "";
        /// <summary>
        /// Filled in by the support check each time a test starts. It stays Invalid if no
        /// proprietary control was found.
        /// </summary>
        private MeltazoControlID ProprietaryInputMonitorID = MeltazoControlID.Invalid;


        /// <summary>
        /// Parallel arrays indexed 0–7: slider i shows control CID[i], whose default, minimum and
        /// maximum are stored at the same index by InitializeVoiceFX.
        /// </summary>
        private CTVSlider[] VSlider = new CTVSlider[8];
        private MeltazoControlID[] CID = new MeltazoControlID[8];
        private Double[] ADefValue = new Double[8];
        private Double[] AMinValue = new Double[8];
        private Double[] AMaxValue = new Double[8];

        private delegate void OutputVolumeOfAudioInputEndpointControlChangeCallbackFunction(MeltazoLegacy.CTPARTSUBTYPE APARTSUBTYPE);


        /// <summary>
        /// Only stores the references; no device values are read until the page is first loaded.
        /// </summary>
        public VoiceFXMenuPage(MeltazoControl ACtrl, CTAudioLibrary AudioLib)
        {
            InitializeComponent();

            MalCtrl = ACtrl;
            AudioLibrary = AudioLib;
        }

        /// <summary>
        /// Loaded can fire many times as the page is shown again, so full initialization runs only
        /// on the first load or after a deferred reset.
        /// </summary>
        private void VoiceFXMenuPg_Loaded(object sender, RoutedEventArgs e)
        {
            if (bFirstLaunch)
            {
                bFirstLaunch = false;
                InitializePage();
            }
        }

        /// <summary>
        /// Stops a running mic test when the page leaves the visual tree, so the microphone is not
        /// left routed to playback.
        /// </summary>
        private void VoiceFXMenuPg_Unloaded(object sender, RoutedEventArgs e)
        {
            if (bIsInputMonitoring)
            {
                StartStopInputMonitoring(false);
            }
        }

        public override void UnloadPage()
        {
            StopActivities();
        }

        public override void StopActivities()
        {
            if (bIsInputMonitoring)
            {
                StartStopInputMonitoring(false);
            }
        }

        /// <summary>
        /// Passing true rebuilds the page at once. Passing false defers the rebuild to the next
        /// Loaded event by marking the page as not yet launched.
        /// </summary>
        public override void ResetPage(Boolean AUpdateNow /*= true*/)
        {
            if (AUpdateNow)
            {
                bFirstLaunch = false;
                InitializePage();
            }
            else
                bFirstLaunch = true;
        }

        /// <summary>
        /// Only the MicrophoneLineIn and DeviceFeature groups matter here. Before the first launch
        /// nothing is refreshed, because the initial load reads every value anyway.
        /// </summary>
        public override void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, Boolean AUpdateNow /*= true*/)
        {
            if (AGroupID != MeltazoGroupID.MicrophoneLineIn && AGroupID != MeltazoGroupID.DeviceFeature)
                return;

            if (bFirstLaunch)
                Util.PrintDebug("MicLineInPage: Do not need to update");
            else
            {
                bUpdateUI = true;

                switch (AID)
                {
                    // A source change can alter which controls exist and their ranges, so the
                    // toggle is cleared and the grid and range arrays are built again before
                    // values are read back.
                    case MeltazoControlID.MicVIPSourceSelect:
                        btnMicVoiceFX.IsChecked = false;
                        InitializeVoiceFX();
                        UpdateVoiceFX();
                        UpdateVoiceFXBands();
                        break;
                    case MeltazoControlID.MicVoiceFXEnable:
                    case MeltazoControlID.MicVoiceFXActivePreset:
                    case MeltazoControlID.MicVoiceFXEnumPreset:
                    case MeltazoControlID.MicVoiceFXSavePreset:
                    case MeltazoControlID.MicVoiceFXRemovePreset:
                    case MeltazoControlID.MicVoiceFXPitch:
                    case MeltazoControlID.MicVoiceFXFormats:
                    case MeltazoControlID.MicVoiceFXF1:
                    case MeltazoControlID.MicVoiceFXF2:
                    case MeltazoControlID.MicVoiceFXF3:
                    case MeltazoControlID.MicVoiceFXQuiver:
                    case MeltazoControlID.MicVoiceFXModulation:
                    case MeltazoControlID.MicVoiceFXVariability:
                        UpdateVoiceFX();
                        UpdateVoiceFXBands();
                        break;
                }
                bUpdateUI = false;
            }
        }


        /// <summary>
        /// InitializeControls must run first, because it fills the slider, control ID and range
        /// arrays that UpdateVoiceFXBands reads.
        /// </summary>
        private void InitializePage()
        {
            InitializeControls();
            UpdateControls();
        }

        private void InitializeControls()
        {
            bUpdateUI = true;
            InitializeVoiceFX();
            CurrentRecordingEndptID = MalCtrl.GetCurrentRecordingEndpointID();
            bUpdateUI = false;
        }

        private void UpdateControls()
        {
            bUpdateUI = true;
            UpdateVoiceFX();
            UpdateVoiceFXBands();
            bUpdateUI = false;
        }

        private void InitializeVoiceFX()
        {
            // ValidateControl decides gridMicVoiceFX.IsEnabled. When the grid is disabled the
            // arrays stay unfilled, and the later update methods skip their work by checking the
            // same flag.
            MeltazoUtil.ValidateControl(MeltazoControlID.MicVoiceFXEnable, gridMicVoiceFX);
            if (gridMicVoiceFX.IsEnabled)
            {
                // Save and Delete start disabled; EnableVoiceFXSaveButton and
                // EnableVoiceFXDeleteButton decide their state later.
                btnMicVoiceFXSave.IsEnabled = false;
                btnMicVoiceFXDelete.IsEnabled = false;

                // GUI
                VSlider[0] = sldrPitch;
                VSlider[1] = sldrFormants;
                VSlider[2] = sldrF1;
                VSlider[3] = sldrF2;
                VSlider[4] = sldrF3;
                VSlider[5] = sldrQuiver;
                VSlider[6] = sldrModulation;
                VSlider[7] = sldrVariability;

                // Meltazo control
                CID[0] = MeltazoControlID.MicVoiceFXPitch;
                CID[1] = MeltazoControlID.MicVoiceFXFormats;
                CID[2] = MeltazoControlID.MicVoiceFXF1;
                CID[3] = MeltazoControlID.MicVoiceFXF2;
                CID[4] = MeltazoControlID.MicVoiceFXF3;
                CID[5] = MeltazoControlID.MicVoiceFXQuiver;
                CID[6] = MeltazoControlID.MicVoiceFXModulation;
                CID[7] = MeltazoControlID.MicVoiceFXVariability;

                // The device range is kept in AMinValue and AMaxValue, while every slider is fixed
                // to a 0–100 percent scale; the step and attribute values are read but not used.
                for (int i = 0; i < CID.Length; i++)
                {
                    Double AStepValue;
                    UInt32 AAttribute;
                    MalCtrl.GetParamInfoRange(CID[i], out ADefValue[i], out AMinValue[i], out AMaxValue[i], out AStepValue, out AAttribute);
                    VSlider[i].MinValue = 0.0;
                    VSlider[i].MaxValue = 100.0;
                }
            }
        }

        private void UpdateVoiceFX()
        {
            if (gridMicVoiceFX.IsEnabled)
            {
                MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.MicVoiceFXEnable, btnMicVoiceFX);
                if (btnMicVoiceFX.IsEnabled)
                {
                    // The active preset is selected only if the preset list was loaded into the
                    // combo box.
                    if (MeltazoUtil.InitializeVoiceFXPresetComboBox(cboxMicVoiceFX, MeltazoControlID.MicVoiceFXEnumPreset))
                    {
                        MeltazoUtil.GetCurrentVoiceFXPreset(cboxMicVoiceFX, MeltazoControlID.MicVoiceFXActivePreset);
                    }
                    EnableVoiceFXSaveButton();
                    // A test needs a known recording endpoint.
                    btnMicTest.IsEnabled = (CurrentRecordingEndptID != "");
                }
            }
        }

        private void UpdateVoiceFXBands()
        {
            // Saves the caller's flag and restores it afterwards, so a call from inside
            // UpdateControls or UpdateFeature does not clear the flag early. Setting Value raises
            // ValueChanged, and the flag stops that handler from writing the value back.
            Boolean bUpdate = bUpdateUI;
            bUpdateUI = true;
            if (gridMicVoiceFX.IsEnabled)
            {
                Double ACurValue;
                for (int i = 0; i < CID.Length; i++)
                {
                    MalCtrl.GetParamDouble(CID[i], out ACurValue);
                    // Maps the device value to a percent of its range. Example: min -12, max 12,
                    // current 6 gives (6 + 12) * 100 / 24 = 75.
                    VSlider[i].Value = (ACurValue - AMinValue[i]) * 100.0 / (AMaxValue[i] - AMinValue[i]);
                }
            }
            bUpdateUI = bUpdate;
        }

        private void btnMicVoiceFX_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, so a null state counts as off.
            MalCtrl.SetParamBool(MeltazoControlID.MicVoiceFXEnable, btnMicVoiceFX.IsChecked == true);
            EnableVoiceFXSaveButton();
            EnableVoiceFXDeleteButton();
        }

        private void EnableVoiceFXSaveButton()
        {
            // Save is enabled only when no preset is selected (index -1, meaning the sliders hold
            // unsaved values) and the effect is switched on.
            btnMicVoiceFXSave.IsEnabled = (cboxMicVoiceFX.SelectedIndex == -1) && (btnMicVoiceFX.IsChecked == true);
        }

        private void EnableVoiceFXDeleteButton()
        {
            if (btnMicVoiceFX.IsChecked == true)
            {
                if (cboxMicVoiceFX.SelectedIndex >= 0 && cboxMicVoiceFX.SelectedItem is ComboBoxItem)
                {
                    // An item counts as a custom preset, which is the only kind that can be
                    // deleted, when its Foreground is the brush returned by
                    // GetCustomPresetTextColor.
                    btnMicVoiceFXDelete.IsEnabled = ((cboxMicVoiceFX.SelectedItem as ComboBoxItem).Foreground == MeltazoUtil.GetCustomPresetTextColor());
                }
                else
                    btnMicVoiceFXDelete.IsEnabled = false;
            }
            else
                btnMicVoiceFXDelete.IsEnabled = false;
        }

        private void btnMicVoiceFXSave_Click(object sender, RoutedEventArgs e)
        {
            String sNewName = "";

            // Centers the save dialog over gridMicEQBars in screen coordinates. The grid origin is
            // translated into the main window, the window's Left and Top are added, and half the
            // size difference is added on top. Example: a grid 400 wide and a dialog 300 wide
            // gives an offset of 50.
            Point p1 = gridMicEQBars.TranslatePoint(new Point(0, 0) , App.Current.MainWindow);
            p1.X = p1.X + App.Current.MainWindow.Left + (gridMicEQBars.ActualWidth - MeltazoUtil.GetResourceDouble("SavePresetDialogWidth")) / 2;
            p1.Y = p1.Y + App.Current.MainWindow.Top + (gridMicEQBars.ActualHeight - MeltazoUtil.GetResourceDouble("SavePresetDialogHeight")) / 2;

            // Returns true only when the user confirms a name, which is then written into
            // sNewName.
            if (MeltazoUtil.GetPresetSaveName(p1.X, p1.Y, MeltazoControl.MaxPresetChars, MeltazoUtil.InvalidNameChars, ref sNewName))
            {
                // This may delete an existing custom preset with the same name before saving. If
                // the user declines the overwrite, nothing is saved.
                if (CheckDuplicatedVoiceFXPresetName(sNewName))
                {
                    if (MalCtrl.SavePreset(MeltazoControlID.MicVoiceFXSavePreset, sNewName))
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when saving may go ahead. Names are matched without regard to case, and
        /// only custom presets count. The matching item's Tag holds the device preset index. Items
        /// whose content is not a string or whose Tag is not an int throw, and those items are
        /// skipped.
        /// </summary>
        private Boolean CheckDuplicatedVoiceFXPresetName(String ANewName)
        {
            int AIndex = -1;
            for (var i = 0; i < cboxMicVoiceFX.Items.Count; i++)
            {
                ComboBoxItem ACBoxItem = (ComboBoxItem)cboxMicVoiceFX.Items[i];
                try
                {
                    if ((ACBoxItem.Content as String).ToLower() == ANewName.ToLower() &&
                        (ACBoxItem.Foreground == MeltazoUtil.GetCustomPresetTextColor()))
                    {
                        AIndex = (int)ACBoxItem.Tag;
                        break;
                    }
                }
                catch
                {
                }
            }

            if (AIndex >= 0)
            {
                // If the user confirms, the old preset is removed and saving goes ahead whatever
                // that removal returned.
                if (MessageBox.Show(MeltazoUtil.GetResourceString("resStrConfirmOverwritePreset"), App.AppTitle, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    DeleteVoiceFXPresetIndex(AIndex);
                    return true;
                }
                else
                    return false;
            }
            else
                return true;
        }

        private void btnMicVoiceFXDelete_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no preset is selected.
            if (cboxMicVoiceFX.SelectedIndex < 0)
                return;

            try
            {
                ComboBoxItem AItem = (ComboBoxItem)(cboxMicVoiceFX.SelectedItem);
                String AName = (String)(AItem).Content;
                // The item Tag carries the device preset index passed to RemovePreset.
                int AIndex = (int)AItem.Tag;

                if (MessageBox.Show(String.Format(MeltazoUtil.GetResourceString("resStrAreYouSure"), AName), App.AppTitle, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // The combo box is refreshed only if the removal succeeded. Cast failures are
                    // swallowed by the catch below.
                    if (DeleteVoiceFXPresetIndex(AIndex))
                    {
                        UpdateVoiceFX();
                    }
                }
            }
            catch
            { 
            }
        }

        private Boolean DeleteVoiceFXPresetIndex(int AIndex)
        {
            return MalCtrl.RemovePreset(MeltazoControlID.MicVoiceFXRemovePreset, AIndex);
        }

        private void cboxMicVoiceFX_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The buttons are re-evaluated on every selection change, including changes made by
            // code, so this runs before the bUpdateUI check.
            EnableVoiceFXSaveButton();
            EnableVoiceFXDeleteButton();

            if (bUpdateUI)
                return;
            try
            {
                ComboBoxItem SelectedItem = (ComboBoxItem)(cboxMicVoiceFX.SelectedItem);
                // A null selection, such as a cleared list, throws here and is caught, so no
                // preset is applied.
                int index = (int)SelectedItem.Tag;
                MalCtrl.SetActivePreset(MeltazoControlID.MicVoiceFXActivePreset, (UInt32)index);

                // Applying a preset changes the device values, so the sliders are reloaded with
                // the flag raised to keep them from writing back.
                bUpdateUI = true;
                Double ACurValue;
                for (int i = 0; i < CID.Length; i++)
                {
                    MalCtrl.GetParamDouble(CID[i], out ACurValue);
                    VSlider[i].Value = (ACurValue - AMinValue[i]) * 100.0 / (AMaxValue[i] - AMinValue[i]);
                }
                bUpdateUI = false;
            }
            catch
            { 
            }
        }

        private void btnMicTest_Click(object sender, RoutedEventArgs e)
        {
            // The button toggles: it stops a running test, or otherwise starts one if a recording
            // endpoint is known.
            if (bIsInputMonitoring)
            {
                StartStopInputMonitoring(false);
            }
            else if (CurrentRecordingEndptID != "")
            {
                StartStopInputMonitoring(true);
            }
        }

        private void StartStopInputMonitoring(Boolean AStart)
        {
            if (AStart)
            {
                // Products that support dual endpoints play back through the currently active
                // endpoint. Headset products monitor at gain 0.5 and others at 1.0.
                String APlaybackEndptID = ProductInfo.SupportDualEndpoint() ? AudioLibrary.ActivePlaybackEndpointID : AudioLibrary.PlaybackEndpointID;
                // Other input monitoring is switched off before the test starts. If starting
                // fails, it is restored at once and the flag stays false.
                TurnOffEffectForMicrophoneTest(true);
                if (AudioLibrary.StartMonitorAudioInputEndpoint(APlaybackEndptID, CurrentRecordingEndptID, ProductInfo.IsHeadsetProduct() ? 0.5f : 1.0f))
                {
                    bIsInputMonitoring = true;
                    btnMicTest.Content = MeltazoUtil.GetResourceString("resStrStop");
                }
                else
                    TurnOffEffectForMicrophoneTest(false);
            }
            else
            {
                // The flag is cleared first. Monitoring is then stopped and the monitoring paths
                // switched off at start are restored.
                bIsInputMonitoring = false;
                AudioLibrary.StopMonitorAudioInputEndpoint();
                btnMicTest.Content = MeltazoUtil.GetResourceString("resStrTest");
                TurnOffEffectForMicrophoneTest(false);
            }
        }

        private void TurnOffEffectForMicrophoneTest(Boolean AMicTestStart)
        {
            TempTurnOffInputMonitoring(AMicTestStart);
        }

        private void TempTurnOffInputMonitoring(Boolean AMicTestStart)
        {
            TurnOffHardwareInputMonitoring(AMicTestStart);
            TurnOffProprietaryInputMonitoring(AMicTestStart);
        }

        /// <summary>
        /// On start, an unmuted hardware monitor counts as enabled and is muted, and that fact is
        /// recorded. On stop, it is unmuted only if this code muted it. A failed read records it as
        /// off, so nothing is restored. Each call uses a fresh event-context GUID.
        /// </summary>
        private void TurnOffHardwareInputMonitoring(Boolean AMicTestStart)
        {
            Guid AEventContext = Guid.NewGuid();
            if (AMicTestStart)
            {
                if (HWInputMonitoringMuteHandle != IntPtr.Zero)
                {
                    Util.PrintDebug("Check hardware input monitoring");
                    Boolean monState = false;
                    if (MeltazoLegacy.CSCTGetMuteForTheOutputVolumeOfAudioInputEndpoint(HWInputMonitoringMuteHandle, ref monState) ==
                        MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                    {
                        IsHWInputMonitoringEnable = !monState;
                        if (IsHWInputMonitoringEnable)
                            MeltazoLegacy.CSCTSetMuteForTheOutputVolumeOfAudioInputEndpoint(HWInputMonitoringMuteHandle, true, ref AEventContext);
                    }
                    else
                        IsHWInputMonitoringEnable = false;
                }
                else
                    IsHWInputMonitoringEnable = false;
            }
            else
            {
                if (HWInputMonitoringMuteHandle != IntPtr.Zero)
                {
                    if (IsHWInputMonitoringEnable)
                    {
                        IsHWInputMonitoringEnable = false;
                        MeltazoLegacy.CSCTSetMuteForTheOutputVolumeOfAudioInputEndpoint(HWInputMonitoringMuteHandle, false, ref AEventContext);
                    }
                }
            }
        }

        private void TurnOffProprietaryInputMonitoring(Boolean AMicTestStart)
        {
            if (AMicTestStart)
            {
                // The support check also fills ProprietaryInputMonitorID for the current recording
                // endpoint.
                if (MeltazoUtil.CheckIfSoundcoreProprietaryInputMonitoringSupported(CurrentRecordingEndptID, ref ProprietaryInputMonitorID))
                {
                    Util.PrintDebug("Check proprietry input monitoring");
                    UInt32 enable;
                    if (MalCtrl.GetParamInt(ProprietaryInputMonitorID, out enable))
                    {
                        // A value of 1 means enabled; any other value counts as off, so the
                        // control is neither changed nor restored.
                        IsProprietaryInputMonitoringEnable = (enable == 1);
                        if (IsProprietaryInputMonitoringEnable)
                        {
                            MalCtrl.SetParamInt(ProprietaryInputMonitorID, 0 /*disable*/);
                        }
                    }
                    else
                        IsProprietaryInputMonitoringEnable = false;
                }
                else
                    IsProprietaryInputMonitoringEnable = false;
            }
            else
            {
                if (IsProprietaryInputMonitoringEnable)
                {
                    IsProprietaryInputMonitoringEnable = false;
                    // ProprietaryInputMonitorID is filled in by the support check when the test
                    // starts. If that check never found one, the ID stays Invalid and nothing is
                    // restored.
                    if (ProprietaryInputMonitorID != MeltazoControlID.Invalid)
                        MalCtrl.SetParamInt(ProprietaryInputMonitorID, 1 /*enable*/);
                }
            }
        }

        private void sldrVoiceFX_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
        {
            // Values set by code during updates are ignored, so only user drags reach the device.
            if (bUpdateUI)
                return;
            for (int i = 0; i < VSlider.Length; i++)
            {
                if (sender == VSlider[i])
                {
                    // Converts the percent back to device units. Example: 75 with a range of
                    // -12..12 gives 75 * 24 / 100 - 12 = 6.
                    Double value = (VSlider[i].Value) * (AMaxValue[i] - AMinValue[i]) / 100.0 + AMinValue[i];
                    MalCtrl.SetParamDouble(CID[i], value);
                    break;
                }
            }
        }
    }
}
