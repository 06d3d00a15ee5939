/*
 * Shows and edits the EAX and equalizer settings held by a MeltazoControl: an EAX environment
 * toggle and level slider, an EAX reverb preset list, and a ten-band equalizer with preamp, enable
 * toggle and a preset list that can be saved to and deleted from. Values flow both ways.
 * InitializePage and UpdateFeature read ranges, preset lists and current values from the control
 * into the widgets, and the event handlers write user edits back through SetParam*,
 * SetActivePreset, SavePreset and RemovePreset. The shared bUpdateUI flag is raised while the page
 * sets widget values itself, so the handlers that check it do not send those values straight back.
 * The EAX range fields must be filled by InitializeEAXEnviron before the slider's percentage
 * conversions use them, and the page is built once on first Loaded unless ResetPage forces or
 * re-arms it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for EQMenuPage.xaml
    /// </summary>
    public partial class EQMenuPage : MeltazoPage
    {
        /// <summary>
        /// Raised while the page itself writes values into widgets. sldrEAXEffects_ValueChanged,
        /// cboxEAXPresets_SelectionChanged, sldrEq_ValueChanged and cboxEqualizer_SelectionChanged
        /// skip writing while it is true, so programmatic updates are not echoed to MalCtrl.
        /// </summary>
        private bool bUpdateUI = false;

        /// <summary>
        /// True means the next Loaded event must build the page. ResetPage(false) sets it again,
        /// and ResetPage(true) or the first Loaded clears it, so the page is built once per reset.
        /// </summary>
        private bool bFirstLaunch = true;

        /// <summary>
        /// Range of EAXEnvValue from GetParamInfoRange, stored by InitializeEAXEnviron. AMinValue
        /// and AMaxValue are read by the percentage conversions in UpdateEAXEnviron and
        /// sldrEAXEffects_ValueChanged, so InitializeEAXEnviron must have run first.
        /// </summary>
        private Double ADefValue, AMinValue, AMaxValue, AStepSize;
        private UInt32 AParamAttribute;

        /// <summary>
        /// Every parameter read and write on this page goes through this control.
        /// </summary>
        private MeltazoControl MalCtrl;
        
        public EQMenuPage(MeltazoControl ACtrl)
        {
            this.InitializeComponent();

            MalCtrl = ACtrl;
			// On the HunterUSB product the EAX grid starts collapsed; UpdateControls and
			// InitializeEAXEnviron test this grid's visibility before touching EAX values.
			if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
			{
				gridEAXControls.Visibility = System.Windows.Visibility.Collapsed;
			}
        }

        /// <summary>
        /// With AUpdateNow the page is rebuilt at once and the flag is cleared, so the next Loaded
        /// does not rebuild it again; otherwise the rebuild waits for the next Loaded event.
        /// </summary>
        public override void ResetPage(bool AUpdateNow)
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
        /// Refreshes only the widgets tied to one changed control ID and ignores groups other than
        /// EAXReverb and Equalizer. bUpdateUI is held true throughout, so the widget changes made
        /// here are not written back to MalCtrl.
        /// </summary>
        public override void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow)
        {
            if (AGroupID != MeltazoGroupID.EAXReverb && AGroupID != MeltazoGroupID.Equalizer)
                return;

            bUpdateUI = true;
            if (AGroupID == MeltazoGroupID.EAXReverb)
            {
                switch (AID)
                {
                    // Environment changes re-read the range first, because UpdateEAXEnviron
                    // converts with AMinValue and AMaxValue.
                    case MeltazoControlID.EAXEnvEnable:
                    case MeltazoControlID.EAXEnvValue:
                        InitializeEAXEnviron();
                        UpdateEAXEnviron();
                        break;

                    case MeltazoControlID.EAX3ActivePreset:
                        GetCurrentEAXPreset();
                        break;

                    // A changed EAX preset list rebuilds the combo box, which also reselects the
                    // active preset.
                    case MeltazoControlID.EAX3EnumPreset:
                        InitializeEAX3();
                        UpdateEAX3();
                        break;
                }
            }
            else if (AGroupID == MeltazoGroupID.Equalizer)
            {
                double tmpValue;
                switch (AID)
                {
                    // Save and Delete availability depends on the toggle state, so both are
                    // recomputed after the toggle is read.
                    case MeltazoControlID.EqualizerEnable:
                        MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.EqualizerEnable, btnEqualizer);
                        EnableEQSaveButton();
                        EnableEQDeleteButton();
                        break;

                    case MeltazoControlID.EqualizerActivePreset:
                        GetCurrentEqualizerPreset();
                        EnableEQSaveButton();
                        EnableEQDeleteButton();
                        break;

                    // Any change to the set of equalizer presets, including a save or a remove,
                    // rebuilds the whole list and reselects the active preset.
                    case MeltazoControlID.EqualizerEnumPreset:
                    case MeltazoControlID.EqualizerSavePreset:
                    case MeltazoControlID.EqualizerRemovePreset:
                        InitializeEqualizer();
                        EnableEQSaveButton();
                        EnableEQDeleteButton();
                        break;

                    // Each level case refreshes one slider; a failed read leaves that slider at
                    // its current value.
                    case MeltazoControlID.EqualizerPreamp:
                        if (MalCtrl.GetParamDouble(MeltazoControlID.EqualizerPreamp, out tmpValue))
                            sldrEqMaster.Value = tmpValue;
                        break;

                    case MeltazoControlID.EqualizerBand1:
                        if (MalCtrl.GetParamDouble(MeltazoControlID.EqualizerBand1, out tmpValue))
                            sldrEq1.Value = tmpValue;
                        break;

                    case MeltazoControlID.EqualizerBand2:
                        if (MalCtrl.GetParamDouble(MeltazoControlID.EqualizerBand2, out tmpValue))
                            sldrEq2.Value = tmpValue;
                        break;

                    case MeltazoControlID.EqualizerBand3:
                        if (MalCtrl.GetParamDouble(MeltazoControlID.EqualizerBand3, out tmpValue))
                            sldrEq3.Value = tmpValue;
                        break;

                    case MeltazoControlID.EqualizerBand4:
                        if (MalCtrl.GetParamDouble(MeltazoControlID.EqualizerBand4, out tmpValue))
                            sldrEq4.Value = tmpValue;
                        break;

                    case MeltazoControlID.EqualizerBand5:
                        if (MalCtrl.GetParamDouble(MeltazoControlID.EqualizerBand5, out tmpValue))
                            sldrEq5.Value = tmpValue;
                        break;

                    case MeltazoControlID.EqualizerBand6:
                        if (MalCtrl.GetParamDouble(MeltazoControlID.EqualizerBand6, out tmpValue))
                            sldrEq6.Value = tmpValue;
                        break;

                    case MeltazoControlID.EqualizerBand7:
                        if (MalCtrl.GetParamDouble(MeltazoControlID.EqualizerBand7, out tmpValue))
                            sldrEq7.Value = tmpValue;
                        break;

                    case MeltazoControlID.EqualizerBand8:
                        if (MalCtrl.GetParamDouble(MeltazoControlID.EqualizerBand8, out tmpValue))
                            sldrEq8.Value = tmpValue;
                        break;

                    case MeltazoControlID.EqualizerBand9:
                        if (MalCtrl.GetParamDouble(MeltazoControlID.EqualizerBand9, out tmpValue))
                            sldrEq9.Value = tmpValue;
                        break;

                    case MeltazoControlID.EqualizerBand10:
                        if (MalCtrl.GetParamDouble(MeltazoControlID.EqualizerBand10, out tmpValue))
                            sldrEq10.Value = tmpValue;
                        break;
                }
            }
            bUpdateUI = false;
        }

        /// <summary>
        /// Building on Loaded lets InitializeControls use the sliders' rendered ActualHeight when
        /// it positions the scale labels.
        /// </summary>
        private void EQMenuPg_Loaded(object sender, RoutedEventArgs e)
        {
            if (bFirstLaunch)
            {
                bFirstLaunch = false;
                InitializePage();
            }
        }
        /// <summary>
        /// Ranges and lists must exist before values are pushed into them, hence this order.
        /// </summary>
        private void InitializePage()
        {
            // 初始化组件
            InitializeControls();
            // 更新组件
            UpdateControls();
        }
        /// <summary>
        /// Sets up ranges, toggles and preset lists, then places the dB scale labels from the
        /// slider ranges.
        /// </summary>
        private void InitializeControls()
        {
            bUpdateUI = true;

 
            InitializeEAXEnviron();
            InitializeEAX3();

            MeltazoUtil.InitializeToggleBtn(MeltazoControlID.EqualizerEnable, btnEqualizer);

                        
            
			MeltazoUtil.InitializeSlider(MeltazoControlID.EqualizerPreamp, sldrEqMaster);
			MeltazoUtil.InitializeSlider(MeltazoControlID.EqualizerBand1, sldrEq1);
			MeltazoUtil.InitializeSlider(MeltazoControlID.EqualizerBand2, sldrEq2);
			MeltazoUtil.InitializeSlider(MeltazoControlID.EqualizerBand3, sldrEq3);
			MeltazoUtil.InitializeSlider(MeltazoControlID.EqualizerBand4, sldrEq4);
			MeltazoUtil.InitializeSlider(MeltazoControlID.EqualizerBand5, sldrEq5);
			MeltazoUtil.InitializeSlider(MeltazoControlID.EqualizerBand6, sldrEq6);
			MeltazoUtil.InitializeSlider(MeltazoControlID.EqualizerBand7, sldrEq7);
			MeltazoUtil.InitializeSlider(MeltazoControlID.EqualizerBand8, sldrEq8);
			MeltazoUtil.InitializeSlider(MeltazoControlID.EqualizerBand9, sldrEq9);
			MeltazoUtil.InitializeSlider(MeltazoControlID.EqualizerBand10, sldrEq10);

            // Maximum value label on Left
            lblEqDBLT.Content = sldrEq1.MaxValue.ToString() + "dB";

			// Moves the middle left label down to where zero falls on the band slider. The track
			// height less the label height is multiplied by the share of the range above zero, and
			// a fixed 12 is subtracted. Example: a slider 200 high, a label 20 high and a range of
			// -12 to 12 give 180 * 12 / 24 - 12 = 78.
			double bufferspace = (sldrEq1.ActualHeight - lblEqDBLC.ActualHeight) * sldrEq1.MaxValue / (sldrEq1.MaxValue - sldrEq1.MinValue) - 12;
            lblEqDBLC.Margin = new Thickness(0, bufferspace, 0, 0);
            // The left scale reads only sldrEq1's range, so it matches bands 2 to 10 only when
            // they have the same range.
            lblEqDBLB.Content = sldrEq1.MinValue.ToString() + "dB";
            
            // Max and min values on Right
            lblEqDBRT.Content = sldrEqMaster.MaxValue.ToString() + "dB";
            lblEqDBRB.Content = sldrEqMaster.MinValue.ToString() + "dB";

            bUpdateUI = false;
        }

        private void UpdateControls()
        {
            bUpdateUI = true;

            // EAXReverb
            if (gridEAXControls.Visibility == System.Windows.Visibility.Visible)
            {
                // EAX values are read only when the EAX grid is visible.
                UpdateEAXEnviron();
                UpdateEAX3();
            }

            // Equalizer
            if (btnEqualizer.Visibility == System.Windows.Visibility.Visible)
            {
                MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.EqualizerEnable, btnEqualizer);
                // Presets and band levels are loaded only when the equalizer toggle is enabled.
                if (btnEqualizer.IsEnabled)
                {
                    InitializeEqualizer();
                    UpdateEqualizerValue();
                    EnableEQSaveButton();
                }
            }

            bUpdateUI = false;
        }

        private void InitializeEAXEnviron()
        {
            MeltazoUtil.ValidateControl(MeltazoControlID.EAXEnvEnable, gridEAXControls);
            if (gridEAXControls.Visibility == System.Windows.Visibility.Visible)
            {
                // The slider always spans 0 to 100 as a percentage of the reported range; only the
                // step size is taken from the control. If the range query fails, the fields keep
                // their earlier values.
                if (MalCtrl.GetParamInfoRange(MeltazoControlID.EAXEnvValue, out ADefValue, out AMinValue, out AMaxValue, out AStepSize, out AParamAttribute))
                {
                    sldrEAXEffects.MaxValue = 100.0;
                    sldrEAXEffects.MinValue = 0.0;
                    sldrEAXEffects.StepSize = AStepSize;
                }
            }
        }
        /// <summary>
        /// Rebuilds the EAX preset combo box in four steps: it clears the text, selection and
        /// items, adds an item for each standard preset the control lists, sorts the items, and
        /// reselects the active one.
        /// </summary>
        private void InitializeEAX3()
        {
            cboxEAXPresets.Text = "";
            cboxEAXPresets.SelectedIndex = -1;
            cboxEAXPresets.Items.Clear();

            List<ComboBoxItem> ls = new List<ComboBoxItem>();
            List<stEnumPresetData> ls1 = new List<stEnumPresetData>();
            if (MalCtrl.GetPresetList(MeltazoControlID.EAX3EnumPreset, ls1))
            {
                for (int i = 0; i < ls1.Count; i ++)
                {
                    // Only standard presets are listed for EAX; other preset types are skipped.
                    if (ls1[i].presetInfo.presetType == etPresetType.ePresetType_Standard)
                        AddStandardEAXComboBoxItem(ls, ls1[i].presetInfo.presetId);
                }
            }
            else if (MeltazoUtil.IsInternalTest())
            {
                // When the control cannot list presets, internal test builds fill in the eight
                // built-in ids instead.
                GetEAXPresetDummy(ls);
            }

            // The active preset is looked up only when there is at least one item to select.
            if (ls.Count > 0)
            {
                ls.Sort(new Comparison<ComboBoxItem>(MeltazoUtil.PresetComboBoxComparisonFunction));
                for (int i = 0; i < ls.Count; i++)
                    cboxEAXPresets.Items.Add(ls[i]);
                GetCurrentEAXPreset();
            }

        }

        private void GetEAXPresetDummy(List<ComboBoxItem> ACmbItemList)
        {
            for (int i = 1; i <= 8; i++)
            {
                AddStandardEAXComboBoxItem(ACmbItemList, i);
            }
        }
        /// <summary>
        /// Shows the active EAX preset. Id 0 puts the custom-preset name in the text and selects
        /// nothing. Any other id selects the item whose Tag equals it, and an id with no matching
        /// item leaves the selection as it was. A failed read changes nothing.
        /// </summary>
        private void GetCurrentEAXPreset()
        {
            uint tmpValue;
            if (MalCtrl.GetActivePreset(MeltazoControlID.EAX3ActivePreset, out tmpValue))
            {
                if (tmpValue == 0)
                {
                    cboxEAXPresets.Text = MeltazoUtil.GetCustomPresetName();
                }
                else
                {
                    for (int i = 0; i < cboxEAXPresets.Items.Count; i++)
                    {
                        // Tag holds a boxed int set when the item was built, so it is unboxed and
                        // compared as an int. For example, active id 3 selects the item tagged 3
                        // wherever sorting placed it.
                        if ((int)((cboxEAXPresets.Items[i] as ComboBoxItem).Tag)== (int)tmpValue)
                        {
                            cboxEAXPresets.SelectedIndex = i;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps ids 1 to 8 to localized names; any other id gives an empty name and adds no item.
        /// The Tag keeps the id so that a selection can send it back to the control.
        /// </summary>
        private void AddStandardEAXComboBoxItem(List<ComboBoxItem> AComboBoxItemList, int APresetID)
        {
            string tmpStr = "";
            switch (APresetID)
            {
                case 1:
                    tmpStr = MeltazoUtil.GetResourceString("resStrPresetAmphitheater");
                    break;
                case 2:
                    tmpStr = MeltazoUtil.GetResourceString("resStrPresetJazzClub");
                    break;
                case 3:
                    tmpStr = MeltazoUtil.GetResourceString("resStrPresetOperaHall");
                    break;
                case 4:
                    tmpStr = MeltazoUtil.GetResourceString("resStrPresetOrchestraPit");
                    break;
                case 5:
                    tmpStr = MeltazoUtil.GetResourceString("resStrPresetRecitalHall");
                    break;
                case 6:
                    tmpStr = MeltazoUtil.GetResourceString("resStrPresetRoyalHall");
                    break;
                case 7:
                    tmpStr = MeltazoUtil.GetResourceString("resStrPresetStoneHall");
                    break;
                case 8:
                    tmpStr = MeltazoUtil.GetResourceString("resStrPresetTheater");
                    break;
                default:
                    tmpStr = "";
                    break;
            }
            if (tmpStr != "")
            {
                ComboBoxItem tmpItem = new ComboBoxItem();
                tmpItem.Foreground = MeltazoUtil.GetStandardPresetTextColor();
                tmpItem.Content = tmpStr;
                tmpItem.Tag = APresetID;
                AComboBoxItemList.Add(tmpItem);
            }
        }
        /// <summary>
        /// Sets range and steps on a standard Slider. LargeChange is ten steps when a hundred steps
        /// fit under Maximum, otherwise one step. With Maximum 100, a step of 0.5 gives 5 and a
        /// step of 2 gives 2.
        /// </summary>
        private void InitializeSliderbar(Slider ASlider, float AMaxValue, float AMinValue, float AStepSize)
        {
            ASlider.Maximum = AMaxValue;
            ASlider.Minimum = AMinValue;
            ASlider.SmallChange = AStepSize;
            ASlider.TickFrequency = AStepSize;
            if (ASlider.TickFrequency * 100 <= ASlider.Maximum) 
                ASlider.LargeChange = ASlider.TickFrequency * 10;
            else 
                ASlider.LargeChange = ASlider.TickFrequency;
        }

        /// <summary>
        /// Rebuilds the list the same way as InitializeEAX3, but custom presets are listed too.
        /// Their stored name is converted to a string, and they get the custom text colour that the
        /// Delete and duplicate checks look for. Delete stays disabled until a selection recomputes
        /// it.
        /// </summary>
        private void InitializeEqualizer()
        {
            cboxEqualizer.Text = "";
            cboxEqualizer.SelectedIndex = -1;
            cboxEqualizer.Items.Clear();
            btnEqDelete.IsEnabled = false;

            List<ComboBoxItem> ls = new List<ComboBoxItem>();
            List<stEnumPresetData> ls1 = new List<stEnumPresetData>();
            if (MalCtrl.GetPresetList(MeltazoControlID.EqualizerEnumPreset, ls1))
            {
                for (int i = 0; i < ls1.Count; i++)
                {
                    if (ls1[i].presetInfo.presetType == etPresetType.ePresetType_Standard)
                        AddStandardEQComboBoxItem(ls, ls1[i].presetInfo.presetId);
                    else
						AddCustomComboBoxItem(ls, ls1[i].presetInfo.presetId, Util.ConvertToUnicodeString(ls1[i].presetInfo.presetName));       
                }
            }
            else if (MeltazoUtil.IsInternalTest())
            {
                // Test fallback: ten standard ids plus one custom entry.
                GetEqualizerPresetDummy(ls);
            }

            if (ls.Count > 0)
            {
                ls.Sort(new Comparison<ComboBoxItem>(MeltazoUtil.PresetComboBoxComparisonFunction));
                for (int i = 0; i < ls.Count; i++)
                    cboxEqualizer.Items.Add(ls[i]);
                // Outside an update, as after a delete, this reselection raises
                // cboxEqualizer_SelectionChanged with bUpdateUI false. That handler sends the
                // preset to MalCtrl and reloads the band values.
                GetCurrentEqualizerPreset();
            }

        }
        /// <summary>
        /// Reads the toggle, then converts the device value to the slider's percentage as (value -
        /// min) * 100 / (max - min). With a range of -10 to 10, a value of 5 shows as 75. A failed
        /// read puts the slider at 0.
        /// </summary>
        private void UpdateEAXEnviron()
        {
            MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.EAXEnvEnable, btnEAXEffects);
            if (btnEAXEffects.IsEnabled)
            {
                double eaxValue;
                if (MalCtrl.GetParamDouble(MeltazoControlID.EAXEnvValue, out eaxValue))
                {
                    sldrEAXEffects.Value = (eaxValue - AMinValue) * 100 / (AMaxValue - AMinValue);
                }
                else
                    sldrEAXEffects.Value = 0.0;
            }
        }
        private void UpdateEAX3()
        {
        }
        /// <summary>
        /// Saves and restores the caller's bUpdateUI instead of clearing it. It can then run inside
        /// UpdateControls (flag already true) or from cboxEqualizer_SelectionChanged (flag false)
        /// without changing the caller's state. Each slider whose read fails keeps its value.
        /// </summary>
        private void UpdateEqualizerValue()
        {
            bool bUpdate = bUpdateUI;
            bUpdateUI = true;

            double tmpValue;
            if (MalCtrl.GetParamDouble(MeltazoControlID.EqualizerPreamp, out tmpValue))
                sldrEqMaster.Value = tmpValue;

            if (MalCtrl.GetParamDouble(MeltazoControlID.EqualizerBand1, out tmpValue))
                sldrEq1.Value = tmpValue;

            if (MalCtrl.GetParamDouble(MeltazoControlID.EqualizerBand2, out tmpValue))
                sldrEq2.Value = tmpValue;

            if (MalCtrl.GetParamDouble(MeltazoControlID.EqualizerBand3, out tmpValue))
                sldrEq3.Value = tmpValue;

            if (MalCtrl.GetParamDouble(MeltazoControlID.EqualizerBand4, out tmpValue))
                sldrEq4.Value = tmpValue;

            if (MalCtrl.GetParamDouble(MeltazoControlID.EqualizerBand5, out tmpValue))
                sldrEq5.Value = tmpValue;

            if (MalCtrl.GetParamDouble(MeltazoControlID.EqualizerBand6, out tmpValue))
                sldrEq6.Value = tmpValue;

            if (MalCtrl.GetParamDouble(MeltazoControlID.EqualizerBand7, out tmpValue))
                sldrEq7.Value = tmpValue;

            if (MalCtrl.GetParamDouble(MeltazoControlID.EqualizerBand8, out tmpValue))
                sldrEq8.Value = tmpValue;

            if (MalCtrl.GetParamDouble(MeltazoControlID.EqualizerBand9, out tmpValue))
                sldrEq9.Value = tmpValue;

            if (MalCtrl.GetParamDouble(MeltazoControlID.EqualizerBand10, out tmpValue))
                sldrEq10.Value = tmpValue;

            bUpdateUI = bUpdate;
        }

        #region General event handlers

        private void ckboxEAXEffects_Click(object sender, RoutedEventArgs e)
        {
            // A null IsChecked is sent as false.
            MalCtrl.SetParamBool(MeltazoControlID.EAXEnvEnable, btnEAXEffects.IsChecked ?? false);            
        }
        /// <summary>
        /// Inverse of the mapping in UpdateEAXEnviron: percent * (max - min) / 100 + min. With a
        /// range of -10 to 10, 75 sends 5.
        /// </summary>
        private void sldrEAXEffects_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
        {
            if (!bUpdateUI)
            {
                Double eaxValue = sldrEAXEffects.Value * (AMaxValue - AMinValue) / 100 + AMinValue;
                MalCtrl.SetParamDouble(MeltazoControlID.EAXEnvValue, eaxValue);
            }
        }

        /// <summary>
        /// The clicked radio button's Tag must hold the preset id as an int; any other Tag makes
        /// the cast throw, and the click is ignored.
        /// </summary>
        private void rbtnEAXPreset_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton)
            {
                try
                {
                    int i = (int)(sender as RadioButton).Tag;
                    MalCtrl.SetActivePreset(MeltazoControlID.EAX3ActivePreset, (uint)i);
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Sends the chosen preset id from the item's Tag. Nothing is sent during programmatic
        /// updates or when nothing is selected, such as after Items.Clear.
        /// </summary>
        private void cboxEAXPresets_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (bUpdateUI)
                return;
            if (cboxEAXPresets.SelectedIndex >= 0)
            {
                try
                {
                    ComboBoxItem cb = (ComboBoxItem)cboxEAXPresets.SelectedItem;
                    if (cb != null)
                    {
                        int i = (int)(cb.Tag);
                        MalCtrl.SetActivePreset(MeltazoControlID.EAX3ActivePreset, (uint)i);
                    }
                }
                catch
                {
                }
            }
        }

        #endregion General event handlers

        #region Equalizer event handler
        /// <summary>
        /// Save is offered only when the equalizer is on and no list item is selected.
        /// </summary>
        private void EnableEQSaveButton()
        {
            btnEqSave.IsEnabled = (cboxEqualizer.SelectedIndex == -1) && (btnEqualizer.IsChecked ?? false);
        }

        /// <summary>
        /// Delete is offered only when the equalizer is on and the selected item carries the
        /// custom-preset colour given by AddCustomComboBoxItem, so standard presets cannot be
        /// deleted here.
        /// </summary>
        private void EnableEQDeleteButton()
        {
            if (btnEqualizer.IsChecked ?? false)
            {
                if (cboxEqualizer.SelectedIndex >= 0 && (cboxEqualizer.SelectedItem is ComboBoxItem))
                {
                    btnEqDelete.IsEnabled = ((cboxEqualizer.SelectedItem as ComboBoxItem).Foreground == MeltazoUtil.GetCustomPresetTextColor());
                }
                else
                    btnEqDelete.IsEnabled = false;
            }
            else
                btnEqDelete.IsEnabled = false;
        }
        /// <summary>
        /// An empty factory name adds no item, so an id without a name does not appear in the list.
        /// </summary>
        private void AddStandardEQComboBoxItem(List<ComboBoxItem> AComboBoxItemList, int APresetID)
        {
            string PresetName = MeltazoUtil.GetEqualizerFactoryPresetName(APresetID);
            if (PresetName != "")
            {
                ComboBoxItem tmpItem = new ComboBoxItem();
                tmpItem.Foreground = MeltazoUtil.GetStandardPresetTextColor();
                tmpItem.Content = PresetName;
                tmpItem.Tag = APresetID;
                AComboBoxItemList.Add(tmpItem);
            }
        }
        private void AddCustomComboBoxItem(List<ComboBoxItem> AComboBoxItemList, int APresetID, string AContent)
        {
            ComboBoxItem tmpItem = new ComboBoxItem();
            tmpItem.Foreground = MeltazoUtil.GetCustomPresetTextColor();
            tmpItem.Content = AContent;
            tmpItem.Tag = APresetID;
            AComboBoxItemList.Add(tmpItem);
        }
        /// <summary>
        /// Same lookup as GetCurrentEAXPreset, on the equalizer list: id 0 shows the custom name,
        /// and any other id selects the item with that Tag.
        /// </summary>
        private void GetCurrentEqualizerPreset()
        {
            uint tmpValue;
            if (MalCtrl.GetActivePreset(MeltazoControlID.EqualizerActivePreset, out tmpValue))
            {
                if (tmpValue == 0)
                {
                    cboxEqualizer.Text = MeltazoUtil.GetCustomPresetName();
                }
                else
                {
                    for (int i = 0; i < cboxEqualizer.Items.Count; i++)
                    {
                        if ((int)((cboxEqualizer.Items[i] as ComboBoxItem).Tag) == (int)tmpValue)
                        {
                            cboxEqualizer.SelectedIndex = i;
                            break;
                        }
                    }
                }
            }
        }

        private void GetEqualizerPresetDummy(List<ComboBoxItem> ACmbItemList)
        {
            for (int i = 1; i <= 10; i++)
            {
                AddStandardEQComboBoxItem(ACmbItemList, i);
            }
            AddCustomComboBoxItem(ACmbItemList, 101, "Custom 1");
        }

        /// <summary>
        /// After the new state is sent, Save and Delete are recomputed because both require the
        /// equalizer to be on.
        /// </summary>
        private void btnEqualizer_Click(object sender, RoutedEventArgs e)
        {
            MalCtrl.SetParamBool(MeltazoControlID.EqualizerEnable, btnEqualizer.IsChecked ?? false);
            EnableEQSaveButton();
            EnableEQDeleteButton();
        }

        /// <summary>
        /// Maps the sending slider to its control ID and writes its value; the preamp uses
        /// sldrEqMaster. Nothing is written while bUpdateUI is set.
        /// </summary>
        private void sldrEq_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
        {
            if (bUpdateUI)
                return;
            if (sender == sldrEq1)
                MalCtrl.SetParamDouble(MeltazoControlID.EqualizerBand1, sldrEq1.Value);
            else if (sender == sldrEq2)
                MalCtrl.SetParamDouble(MeltazoControlID.EqualizerBand2, sldrEq2.Value);
            else if (sender == sldrEq3)
                MalCtrl.SetParamDouble(MeltazoControlID.EqualizerBand3, sldrEq3.Value);
            else if (sender == sldrEq4)
                MalCtrl.SetParamDouble(MeltazoControlID.EqualizerBand4, sldrEq4.Value);
            else if (sender == sldrEq5)
                MalCtrl.SetParamDouble(MeltazoControlID.EqualizerBand5, sldrEq5.Value);
            else if (sender == sldrEq6)
                MalCtrl.SetParamDouble(MeltazoControlID.EqualizerBand6, sldrEq6.Value);
            else if (sender == sldrEq7)
                MalCtrl.SetParamDouble(MeltazoControlID.EqualizerBand7, sldrEq7.Value);
            else if (sender == sldrEq8)
                MalCtrl.SetParamDouble(MeltazoControlID.EqualizerBand8, sldrEq8.Value);
            else if (sender == sldrEq9)
                MalCtrl.SetParamDouble(MeltazoControlID.EqualizerBand9, sldrEq9.Value);
            else if (sender == sldrEq10)
                MalCtrl.SetParamDouble(MeltazoControlID.EqualizerBand10, sldrEq10.Value);
            else if (sender == sldrEqMaster)
                MalCtrl.SetParamDouble(MeltazoControlID.EqualizerPreamp, sldrEqMaster.Value);
        }

        /// <summary>
        /// Button states are recomputed before the bUpdateUI check, so they also follow selections
        /// made by the page itself.
        /// </summary>
        private void cboxEqualizer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EnableEQDeleteButton();
            EnableEQSaveButton();
            if (bUpdateUI)
                return;
            if (cboxEqualizer.SelectedIndex >= 0)
            {
                try
                {
                    ComboBoxItem cb = (ComboBoxItem)cboxEqualizer.SelectedItem;
                    if (cb != null)
                    {
                        int i = (int)(cb.Tag);
                        MalCtrl.SetActivePreset(MeltazoControlID.EqualizerActivePreset, (uint)i);
                        // Reloads the band sliders with the values of the newly active preset.
                        // UpdateEqualizerValue raises bUpdateUI, so those slider changes are not
                        // written back.
                        UpdateEqualizerValue();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Asks for confirmation showing the preset name, removes the preset by the id in its Tag,
        /// and rebuilds the list on success. A failed cast or call is swallowed, and the list is
        /// left as it was.
        /// </summary>
        private void btnEqDelete_Click(object sender, RoutedEventArgs e)
        {
            if (cboxEqualizer.SelectedIndex < 0)
                return;
            try
            {
                ComboBoxItem cb = (ComboBoxItem)cboxEqualizer.SelectedItem;
                string name = (string)(cb.Content);
                int i = (int)(cb.Tag);

                if (MessageBox.Show(string.Format(MeltazoUtil.GetResourceString("resStrAreYouSure"), name), App.AppTitle, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    if (DeleteEQPresetIndex(i))
                    {
                        InitializeEqualizer();
                    }
                }
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Both callers pass the preset id taken from an item's Tag, not its position in the list;
        /// the control's result is returned.
        /// </summary>
        private bool DeleteEQPresetIndex(int AIndex)
        {
            return MalCtrl.RemovePreset(MeltazoControlID.EqualizerRemovePreset, AIndex);
        }

        /// <summary>
        /// Opens the name dialog centred over gridEqBars, checks for a custom preset with the same
        /// name, then saves. The list itself is rebuilt later, when UpdateFeature receives
        /// EqualizerSavePreset.
        /// </summary>
        private void btnEqSave_Click(object sender, RoutedEventArgs e)
        {
            string strName = "";

            // The grid's top-left is translated into the main window, then the window's Left and
            // Top are added to place it on screen. The point is then shifted by half the size
            // difference to centre the dialog; for example, a 600-wide grid and a 300-wide dialog
            // add 150.
            Point eqLocation = gridEqBars.TranslatePoint(new Point(0, 0), Application.Current.MainWindow);
            eqLocation.X += Application.Current.MainWindow.Left + (gridEqBars.ActualWidth - MeltazoUtil.GetResourceDouble("SavePresetDialogWidth")) / 2;
            eqLocation.Y += Application.Current.MainWindow.Top + (gridEqBars.ActualHeight - MeltazoUtil.GetResourceDouble("SavePresetDialogHeight")) / 2;

            // Continues only when the dialog returns true; strName then holds the entered name,
            // bounded by the MaxPresetChars and InvalidNameChars passed to the dialog.
            if (MeltazoUtil.GetPresetSaveName(eqLocation.X, eqLocation.Y,
                                                MeltazoControl.MaxPresetChars,
                                                MeltazoUtil.InvalidNameChars, ref strName))
            {
                if (CheckDuplicatedEQPresetName(strName))
                {
                    if (MalCtrl.SavePreset(MeltazoControlID.EqualizerSavePreset, strName))
                    {
                        // 暂时不做事情，在收到通知时更新。即 MessageID 为 MSGID_DEVICE_PARAM_CHANGE
                    }
                }
            }
        }


        /// <summary>
        /// Returns true when saving may go ahead. Only items with the custom colour are compared,
        /// so a name equal to a standard preset's does not prompt. On Yes the old preset is removed
        /// by its Tag id before the save, without checking the result; on No the save is cancelled.
        /// </summary>
        private bool CheckDuplicatedEQPresetName(string ANewName)
        {
            // 当存在重名的预设时，则提出询问，是否删除。检查比较时不考虑大小写。
            int sameIndex = -1;
            for (int j = 0; j < cboxEqualizer.Items.Count; j ++)
            {
                ComboBoxItem item = (ComboBoxItem)cboxEqualizer.Items[j];
                try
                {
                    // An item whose Content is not a string makes ToLower throw on null, and the
                    // catch skips it. Because both sides are lowered, a new name "Rock" matches a
                    // custom item "rock".
                    if ((item.Content as string).ToLower() == ANewName.ToLower() && 
                        (item.Foreground == MeltazoUtil.GetCustomPresetTextColor()))
                    {
                        sameIndex = (int)item.Tag;
                        break;
                    }
                }
                catch
                {
                }
            }
            if (sameIndex >= 0)
            {
                if (MessageBox.Show(MeltazoUtil.GetResourceString("resStrConfirmOverwritePreset"), App.AppTitle, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    DeleteEQPresetIndex(sameIndex);
                    return true;
                }
                else 
                    return false;
            }
            // No custom preset with this name exists, so the save may go ahead.
            return true;
        }

        #endregion Equalizer
    }
}
