/*
 * A WPF page that lists supported audio devices and shows the Windows playback volume and mute
 * state. It also pushes user changes to volume and mute back through the audio library. Setup runs
 * once, on the first Loaded event, unless ResetPage asks for it at once. The bUpdateUI flag is
 * raised while code sets controls itself, so the change handlers skip writing those values back to
 * Windows.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Media3D;

namespace Meltazo
{
    #region ProductMenuPage

    public partial class ProductMenuPage : MeltazoPage
    {
        private CTAudioLibrary AudioLibrary = null;
        private MeltazoControl MalCtrl      = null;

        /// <summary>
        /// While true, the selection, volume and mute handlers return early, so values set from
        /// code are not sent to the audio library.
        /// </summary>
        private Boolean bUpdateUI = false;
        /// <summary>
        /// True means page setup is deferred until the next Loaded event.
        /// </summary>
        private Boolean bFirstLaunch = true;


        public ProductMenuPage(CTAudioLibrary AudioLib, MeltazoControl ACtrl)
        {
            InitializeComponent();
            this.AudioLibrary   = AudioLib;
            this.MalCtrl        = ACtrl;
        }

        /// <summary>
        /// Passing true sets up the page now and clears the flag so Loaded does not repeat it;
        /// passing false defers setup to the next Loaded event.
        /// </summary>
        public override void ResetPage(Boolean AUpdateNow)
        {
            if (AUpdateNow)
            {
                bFirstLaunch = false;
                InitializePage();
            }
            else
                bFirstLaunch = true;
        }

        private void InitializePage()
        {
            InitializeControls();
            UpdateControls();
        }

        private void InitializeControls()
        {
            InitializeDeviceList();

            UpdateBXMasterVolumeControls(true);
        }

        private void UpdateControls()
        {
        }

	    private void ProductPg_Loaded(object sender, RoutedEventArgs e)
	    {
	        if (bFirstLaunch)
	        {
	            bFirstLaunch = false;
	            InitializePage();
	        }
	    }

	    private void cmbDeviceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
	    {
	        if (bUpdateUI)
	        {
	            return;
	        }

            if (cmbDeviceList.SelectedIndex >= 0)
            {
                try
                {
                    ComboBoxItem Item   = (ComboBoxItem)cmbDeviceList.SelectedItem;

                    if (Item != null)
                    {
                    }
                }
                catch
                {
                    // No item in list yet, ignore
                }
            }
	    }

	    private void InitializeDeviceList()
	    {
	        // The previous flag value is kept and restored at the end, so a caller that already
	        // raised the guard keeps it raised.
	        Boolean bUpdate = bUpdateUI;
	        bUpdateUI       = true;
	        Cursor OldCursor = this.Cursor;
	        Mouse.OverrideCursor = Cursors.Wait;

	        cmbDeviceList.Items.Clear();

            List<StDeviceInfo> List = new List<StDeviceInfo>();

            // The combo box is filled only when the call returns true; otherwise it stays empty
            // after the Clear above.
            if (MeltazoUtil.GetSupportedDeviceList(List, true))
            {
                StDeviceInfo CDev = MeltazoUtil.GetCurrentDevice();
                int idx = -1;

                for (int i = 0; i < List.Count; i++)
                {
                    ComboBoxItem Item = new ComboBoxItem();
                    Item.Content = List[i].DisplayName;
                    Item.Tag = List[i];
                    cmbDeviceList.Items.Add(Item);

                    // If several entries share the current device ID, idx ends on the last one;
                    // with no match nothing is selected.
                    if (CDev.DeviceID == List[i].DeviceID ) idx = i;
                }

	            // Selecting here fires SelectionChanged, which returns early because bUpdateUI is
	            // still true.
	            if ( idx >=0 ) 	cmbDeviceList.SelectedIndex = idx;
            }

            Mouse.OverrideCursor = OldCursor;
            bUpdateUI = bUpdate;
        }

	    private void txtBlock_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
	    {
            if ((sender as TextBlock).IsEnabled)
            {
                (sender as TextBlock).Foreground = MeltazoUtil.GetResourceSolidColorBrush("MainFontBrush");
            }
            else
            {
                (sender as TextBlock).Foreground = MeltazoUtil.GetResourceSolidColorBrush("MainFontDisableBrush");
            }
        }

        private void csldrVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Int32> e)
        {
            // The text is refreshed before the guard, so it follows both user drags and values set
            // from code.
            csldrVolume.ValueText = csldrVolume.Value.ToString();

            if (bUpdateUI)
            {
                return;
            }

            if (sender is CircularSliderControl)
            {
                // The slider's 0 to 100 value is scaled to a fraction, e.g. 45 becomes 0.45.
                AudioLibrary.SetWindowsPlaybackVolume(((CircularSliderControl)sender).Value / 100.0);
            }
        }

        private void ckboxMute_Click(object sender, RoutedEventArgs e)
        {
            if (bUpdateUI)
            {
                return;
            }

            if (sender is ToggleButton)
            {
                // IsChecked is nullable; only true mutes, while false or an indeterminate null
                // unmutes.
                AudioLibrary.SetWindowsPlaybackMute((((ToggleButton)sender).IsChecked == true));
            }
        }

	    /// <summary>
	    /// True loads the current Windows volume and mute into the controls; false hides the volume
	    /// grid unless MeltazoUtil.IsInternalTest returns true.
	    /// </summary>
	    public void UpdateBXMasterVolumeControls(Boolean AEnable)
	    {
	        if (AEnable)
	        {
                // Guarded like HandleAudLibVolumeCallback, so the values read from Windows are not
                // written back.
                bUpdateUI = true;
                // Set volume
	            csldrVolume.Value = (int)( AudioLibrary.GetWindowsPlaybackVolume() * 100 );
                // Set mute
                ckboxMute.IsChecked = AudioLibrary.GetWindowsPlaybackMute();
                bUpdateUI = false;
            }
            else
            {
                if (!MeltazoUtil.IsInternalTest())
                {
                    gridVolume.Visibility = Visibility.Hidden;
                }
	        }
	    }

        /// <summary>
        /// The volume fraction is scaled to 0 to 100 and truncated by the int cast, e.g. 0.379
        /// becomes 37.
        /// </summary>
        public void HandleAudLibVolumeCallback(Double AVolume, Boolean AMute)
        {
            bUpdateUI = true;
            // Update value
            csldrVolume.Value = (int)(AVolume * 100);
            // Update mute
            ckboxMute.IsChecked = AMute;
            bUpdateUI = false;
	    }

        private void btnPlayDemo_Click(object sender, RoutedEventArgs e)
        {
            MeltazoUtil.RunDemoAppDialog();
        }
    }
    #endregion
}
