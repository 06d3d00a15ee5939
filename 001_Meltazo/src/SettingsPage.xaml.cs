/*
 * Code-behind for a WPF speaker-setup page. It lets the user pick a speaker layout, shows one
 * image per channel, runs channel tests and edits bass management and the crossover frequency
 * through MeltazoCtrl parameters. Page_Loaded stops any test and fills the layout list, and
 * selecting a layout writes SpkConfig, refreshes the slider and redraws through the Call* methods
 * and DisplaySelectedSpeaker. Tests run in ctSpeakers while background threads poll it and send
 * image updates back through each control's Dispatcher. The Play* flags and isTestEnable gate the
 * mouse handlers, and IsCrossoverFreqUpdating stops slider writes while the code itself sets the
 * slider.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Threading;
using System.Collections;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Interop;

namespace Meltazo
{
    public partial class SettingsPage : MeltazoPage
    {
        /// <summary>
        /// Frees the GDI bitmap handle that GetSource gets from Bitmap.GetHbitmap. The handle is
        /// released in a finally block so it does not leak when the conversion throws.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Parameter store that every handler reads and writes by MeltazoControlID. It is set once
        /// in the constructor and used from both the UI thread and the polling threads.
        /// </summary>
        private MeltazoControl MeltazoCtrl = null;
        /// <summary>
        /// Runs the speaker tests and owns the per-channel buttons that DisplaySelectedSpeaker
        /// shows or hides. Its CurrentSpkIndex is the value the polling threads watch.
        /// </summary>
        private CTSpeakers ctSpeakers = null;
		/// <summary>
		/// Passed with MeltazoCtrl to TurnOffAllPlaybackEffect and TurnOnAllPlaybackEffect, which
		/// bracket every test run.
		/// </summary>
		private MainWindow mainWin = null;
        /// <summary>
        /// Set to true for the whole non-HunterUSB branch of UpdateCrossoverFreq, so the slider
        /// values assigned there do not reach sliderFreq_ValueChanged's writes. Slider values set
        /// anywhere else are written back as usual.
        /// </summary>
        private bool IsCrossoverFreqUpdating = false;
        /// <summary>
        /// Started by MouseDown for a single-channel test. It waits until ctSpeakers stops testing
        /// and then restores the idle UI through updateImage.
        /// </summary>
        private Thread StopMusicThread;
        /// <summary>
        /// Started by btnTest_Click for the full round test. It follows CurrentSpkIndex and lights
        /// the channel being tested.
        /// </summary>
        private Thread TestRoundSpeakerThread;
        /// <summary>
        /// One flag per channel image, set when that channel is shown as playing. While any flag is
        /// true, MouseDown, ImageMouseEnter and ImageMouseLeave return at once, so hover art cannot
        /// replace the playing art. AllSpeakerStoppedTested clears all eight flags.
        /// </summary>
        private bool PlayFL = false, PlayFR = false, PlayFCtr = false, PlaySL = false, PlaySR = false, PlayRL = false, PlayRR = false, PlaySubWoofer = false;
        /// <summary>
        /// Holds the bass-redirection checkbox state from just before a test unchecks and disables
        /// it. updateImage or the end branch of TestRoundUpdateImage checks the box again from this
        /// value, which turns SpkSwfMgtEnable back on through the Checked handler.
        /// </summary>
        private bool BassRedirectionOnOff = false;
        public bool SubwooferGainOnOff = false;
        /// <summary>
        /// True while a test runs and btnTest shows the stop text. MouseDown and both hover
        /// handlers do nothing while it is set, and btnTest_Click uses it to choose between
        /// starting and stopping.
        /// </summary>
        public bool isTestEnable = false;
        /// <summary>
        /// Loaded once by GetSource and reused on later frames, so a change of
        /// cboxSelectionInInteger after the first load does not reload the file.
        /// </summary>
        private Bitmap _bitmap;
        /// <summary>
        /// Result of the last GetSource call. FrameUpdatedCallBack freezes it before it is replaced
        /// and returns it unchanged when a conversion fails.
        /// </summary>
        private BitmapSource _source;
        /// <summary>
        /// Cleared on every layout change together with arrayHeadphonesImage.
        /// </summary>
        ArrayList arrayFileName = new ArrayList();
        /// <summary>
        /// File names that GetSource indexes with cboxSelectionInInteger under the HeadphonesImages
        /// folder. The index must be within the list, or the exception is caught and shown in a
        /// message box.
        /// </summary>
        ArrayList arrayHeadphonesImage = new ArrayList();
        /// <summary>
        /// Enhancement presets for the current headphone or stereo layout, filled by
        /// GetSpkEnhancementList. Items are added to cboxPick in list order, so a cboxPick index is
        /// also an index into this list, which cboxPick_SelectionChanged relies on.
        /// </summary>
        List<CTSoundCore._stEnumSpeakerEnhancementPreset> mSpkEnhancementList = new List<CTSoundCore._stEnumSpeakerEnhancementPreset>();
        /// <summary>
        /// When true, cboxPick_SelectionChanged leaves the image and the stored preset as they are
        /// for both headphone and stereo layouts.
        /// </summary>
        private bool isFirstTimePickOver = false;
        /// <summary>
        /// The last cboxPick index applied by cboxPick_SelectionChanged. It indexes
        /// mSpkEnhancementList there and arrayHeadphonesImage in GetSource.
        /// </summary>
        private int cboxSelectionInInteger = 0;

        /// <summary>
        /// Only stores the three collaborators after building the XAML tree. Hardware state is read
        /// later, in Page_Loaded.
        /// </summary>
        public SettingsPage(MeltazoControl malCtrl, CTSpeakers ctSpeakersTemp,MainWindow mainWinTemp)
        {
            InitializeComponent();
            MeltazoCtrl = malCtrl;
            ctSpeakers = ctSpeakersTemp;
			mainWin = mainWinTemp;
        }

        /// <summary>
        /// If the page is left while a test still runs, it resets the flags and images, sets the
        /// index to 0 and stops the test. It then turns the playback effects back on, because the
        /// test turned them off and would otherwise leave them off.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (ctSpeakers.SpeakerTesting())
            {
                AllSpeakerStoppedTested();
                ctSpeakers.CurrentSpkIndex = 0;
                ctSpeakers.StopSpeakersTest();
				ctSpeakers.TurnOnAllPlaybackEffect(MeltazoCtrl, mainWin);
            }
        }

        /// <summary>
        /// Refreshes controls when a parameter changes elsewhere. Notifications from groups other
        /// than SpeakerHeadphone and THXTruStudioPro are dropped. Bass-management switches refresh
        /// the checkboxes, frequency changes refresh the slider, and a layout change reselects the
        /// matching combo item.
        /// </summary>
        public override void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow)
        {
            if ((AGroupID != MeltazoGroupID.SpeakerHeadphone) && (AGroupID != MeltazoGroupID.THXTruStudioPro))
                return;

            switch (AID)
            {
                case MeltazoControlID.SpkSwfMgtEnable:
                case MeltazoControlID.SpkSwfBoostEnable:
                    GetBassManagement();
                    break;
                case MeltazoControlID.THXBassFreqValue:
                case MeltazoControlID.SpkSwfMgtFreqValue:
                    UpdateCrossoverFreq();
                    break;
                case MeltazoControlID.SpkConfig:
                {
                    uint speakerConfig;
                    // If SpkConfig cannot be read, or no item carries that mask, the selection
                    // stays where it was. A new selection raises
                    // cboxSelectSpeaker_SelectionChanged, which redraws the page for the layout.
                    if (MeltazoCtrl.GetParamInt(MeltazoControlID.SpkConfig, out speakerConfig))
                    {
                        for (int i = 0; i < cboxSelectSpeaker.Items.Count; i++)
                        {
                            // Tag holds the boxed uint that AddComboBoxItem stored, so this
                            // unboxing works only for items built there. If two items share a
                            // mask, the first one wins.
                            if ((uint)(cboxSelectSpeaker.Items[i] as ComboBoxItem).Tag == speakerConfig)
                            {
                                cboxSelectSpeaker.SelectedIndex = i;
                                break;
                            }
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Runs in order: it clears the test state so no channel art or flag survives a reload,
        /// rebuilds the layout list (which selects the current config and raises a selection
        /// change), attaches the image handlers, syncs the bass checkboxes and finally falls back
        /// to the first layout.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Uses the selection left from the previous visit, if any, to choose the art. The list
            // has not been rebuilt yet at this point.
            AllSpeakerStoppedTested();
            ctSpeakers.StopSpeakersTest();
            InitDialogSetting();

            // Every Image in the canvas gets handlers, including the highlights and imgHuman. Only
            // the speaker images react in the handlers. Handlers are removed before they are added
            // on every Loaded, so reloading the page keeps one of each.
            foreach (System.Windows.Controls.Image image in CanvasSpeakerMoving.Children)
            {
                image.PreviewMouseDown -= new MouseButtonEventHandler(MouseDown);
                image.MouseEnter -= new MouseEventHandler(ImageMouseEnter);
                image.MouseLeave -= new MouseEventHandler(ImageMouseLeave);
                image.PreviewMouseDown += new MouseButtonEventHandler(MouseDown);
                image.MouseEnter += new MouseEventHandler(ImageMouseEnter);
                image.MouseLeave += new MouseEventHandler(ImageMouseLeave);
                image.Cursor = Cursors.Arrow;
            }
           

            // Update Bass Management Features
            GetBassManagement();

            // Reached with no selection when SelectCurrentSpkConfig found no match or SpkConfig
            // could not be read. Selecting index 0 raises SelectionChanged, which writes that
            // item's mask to SpkConfig unless it is CONFIG_NULL.
            ComboBoxItem selectedItem = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
            if (selectedItem == null)
            {
                cboxSelectSpeaker.SelectedIndex = 0;
            }
          

        }

        /// <summary>
        /// Plays a single channel when its image is clicked, only while no test or channel is
        /// active. It turns the playback effects off, switches btnTest to stop, saves the
        /// bass-redirection state, shows the pressed art, asks ctSpeakers to test that channel and
        /// then starts StopMusicThread to restore the page when playback ends.
        /// </summary>
        private void MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (isTestEnable == false)
            {
                if ((PlayFL == true) || (PlayFR == true) || (PlayFCtr == true) || (PlaySL == true) || (PlaySR == true) || (PlayRL == true) || (PlayRR == true) || (PlaySubWoofer == true))
                {
                    return;
                }

                ctSpeakers.TurnOffAllPlaybackEffect(MeltazoCtrl,mainWin);
                btnTest.Content = MeltazoUtil.GetResourceString("resStrStop");
                isTestEnable = true;
                if (ckBassRedirection.IsChecked == true)
                    BassRedirectionOnOff = true;
                else
                    BassRedirectionOnOff = false;

                ComboBoxItem selectedItem = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
                if (sender == imgSpeakerFrontLeft)
                {
                    PlayFL = true;
                    // Headphone and virtual 7.1 layouts draw the front pair as headphone cups;
                    // every other layout uses speaker art.
                    if (((uint)selectedItem.Tag == MeltazoConst.CONFIG_HEADPHONE) || ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL))
                        imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLHeadphoneOffDown");
                    else
                        imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffDown");
                    ctSpeakers.TestOneSpeaker(MeltazoConst.CONFIG_FL);
                }
                if (sender == imgSpeakerFrontRight)
                {
                    PlayFR = true;
                    if (((uint)selectedItem.Tag == MeltazoConst.CONFIG_HEADPHONE) || ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL))
                        imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRHeadphoneOffDown");
                    else
                        imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffDown");
                    ctSpeakers.TestOneSpeaker(MeltazoConst.CONFIG_FR);
                }
                if (sender == imgSpeakerFrontCenter)
                {
                    PlayFCtr = true;
                    if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
                        imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDown");
                    else
                        imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDown");
                    ctSpeakers.TestOneSpeaker(MeltazoConst.CONFIG_FC);
                }
                if (sender == imgSpeakerMiddleLeft)
                {
                    PlaySL = true;
                    if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
                        imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDown");
                    else
                        imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDown");
                    ctSpeakers.TestOneSpeaker(MeltazoConst.CONFIG_SL);
                }
                if (sender == imgSpeakerMiddleRight)
                {
                    PlaySR = true;
                    if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
                        imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDown");
                    else
                        imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDown");
                    ctSpeakers.TestOneSpeaker(MeltazoConst.CONFIG_SR);
                }
                if (sender == imgSpeakerBackLeft)
                {
                    PlayRL = true;
                    if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
                        imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDown");
                    else
                        imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDown");
                    ctSpeakers.TestOneSpeaker(MeltazoConst.CONFIG_RL);
                }
                if (sender == imgSpeakerBackRight)
                {
                    PlayRR = true;
                    if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
                        imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDown");
                    else
                        imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDown");
                    ctSpeakers.TestOneSpeaker(MeltazoConst.CONFIG_RR);
                }
                if (sender == imgWoofer)
                {
                    PlaySubWoofer = true;
                    if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
                        imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffDown");
                    else
                        imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffDown");
                    ctSpeakers.TestOneSpeaker(MeltazoConst.CONFIG_SUBWOOFER);
                }
                
                // Unchecking raises ckBassRedirection_Unchecked, which writes SpkSwfMgtEnable
                // false to MeltazoCtrl and disables the slider. Bass management is therefore
                // actually off during the test, not only greyed out.
                ckBassRedirection.IsChecked = false;
                ckBassRedirection.IsEnabled = false;
                // Set to a nonzero value for the duration of the single-channel test.
                // StopMusicThreadRun puts it back to 0 once SpeakerTesting reports false.
                ctSpeakers.CurrentSpkIndex = 9999;
                // Runs on a separate thread so the UI thread is not blocked while SpeakerTesting
                // is polled. UI work from that thread goes through updateImage's Dispatcher path.
                StopMusicThread = new Thread(new ThreadStart(StopMusicThreadRun));
                StopMusicThread.Start();

            }
        }

        /// <summary>
        /// Polls ctSpeakers.SpeakerTesting until it turns false, then resets CurrentSpkIndex to 0
        /// and calls updateImage. Because this runs off the UI thread, updateImage takes its
        /// Dispatcher branch.
        /// </summary>
        private void StopMusicThreadRun()
        {
            while (ctSpeakers.SpeakerTesting())
            {
            }

            ctSpeakers.CurrentSpkIndex = 0;
            updateImage();
            StopMusicThread.Abort();
        }

        private delegate void changeImageDelegate();

        /// <summary>
        /// Returns the page to its idle state after a single-channel test: plain art, the test
        /// label on btnTest, playback effects back on and the bass-redirection checkbox enabled
        /// with its saved state. Called from a worker thread, it re-enters itself on each control's
        /// Dispatcher.
        /// </summary>
        public void updateImage()
        {
            if (imgSpeakerFrontLeft.Dispatcher.Thread == System.Threading.Thread.CurrentThread && imgSpeakerFrontRight.Dispatcher.Thread == System.Threading.Thread.CurrentThread
                && imgSpeakerFrontCenter.Dispatcher.Thread == System.Threading.Thread.CurrentThread
                && imgSpeakerMiddleLeft.Dispatcher.Thread == System.Threading.Thread.CurrentThread
                && imgSpeakerMiddleRight.Dispatcher.Thread == System.Threading.Thread.CurrentThread
                && imgSpeakerBackLeft.Dispatcher.Thread == System.Threading.Thread.CurrentThread
                && imgSpeakerBackRight.Dispatcher.Thread == System.Threading.Thread.CurrentThread
                && imgWoofer.Dispatcher.Thread == System.Threading.Thread.CurrentThread)
            {
                AllSpeakerStoppedTested();
                btnTest.Content = MeltazoUtil.GetResourceString("resStrTest");
                isTestEnable = false;
				ctSpeakers.TurnOnAllPlaybackEffect(MeltazoCtrl,mainWin);
                ckBassRedirection.IsEnabled = true;
                // Checking the box raises ckBassRedirection_Checked, which writes SpkSwfMgtEnable
                // true, enables the gain checkbox and slider and reloads the stored frequency into
                // the slider.
                if (BassRedirectionOnOff == true)
                    ckBassRedirection.IsChecked = true;
                else
                    ckBassRedirection.IsChecked = false;

            }
            else
            {
                // Each Invoke blocks until the delegate finishes, and each one runs the whole
                // UI-thread branch again, so the reset and TurnOnAllPlaybackEffect run once per
                // listed control.
                changeImageDelegate gui = new changeImageDelegate(updateImage);
                imgSpeakerFrontLeft.Dispatcher.Invoke(gui);
                imgSpeakerFrontRight.Dispatcher.Invoke(gui);
                imgSpeakerFrontCenter.Dispatcher.Invoke(gui);
                imgSpeakerMiddleLeft.Dispatcher.Invoke(gui);
                imgSpeakerMiddleRight.Dispatcher.Invoke(gui);
                imgSpeakerBackLeft.Dispatcher.Invoke(gui);
                imgSpeakerBackRight.Dispatcher.Invoke(gui);
                imgWoofer.Dispatcher.Invoke(gui);
                ckBassRedirection.Dispatcher.Invoke(gui);
            }
        }

        /// <summary>
        /// Swaps a channel image to its hover art while the page is idle. The inner Play* checks
        /// are always false at this point, because the guard above has already returned when any
        /// flag was set.
        /// </summary>
        private void ImageMouseEnter(object sender, MouseEventArgs e)
        {
            if (isTestEnable == false)
            {
                if ((PlayFL == true) || (PlayFR == true) || (PlayFCtr == true) || (PlaySL == true) || (PlaySR == true) || (PlayRL == true) || (PlayRR == true) || (PlaySubWoofer == true))
                {
                    return;
                }
           
                ComboBoxItem selectedItem = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
				if (sender == imgSpeakerFrontLeft)
				{
					if (PlayFL == false)
					{
						// Same headphone-versus-speaker rule as in MouseDown, so the hover art
						// matches the idle art for the layout.
						if (((uint)selectedItem.Tag == MeltazoConst.CONFIG_HEADPHONE) || ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL))
							imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLHeadphoneOffOver");
						else
							imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffOver");
					}
				}
				if (sender == imgSpeakerFrontRight)
				{
					if (PlayFR == false)
					{
						if (((uint)selectedItem.Tag == MeltazoConst.CONFIG_HEADPHONE) || ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL))
							imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRHeadphoneOffOver");
						else
							imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffOver");
					}
				}
				if (sender == imgSpeakerFrontCenter)
				{
					if (PlayFCtr == false)
					{
						if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
							imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffOver");
						else
							imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffOver");
					}
				}
				if (sender == imgSpeakerMiddleLeft)
				{
					if (PlaySL == false)
					{
						if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
							imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffOver");
						else
							imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffOver");
					}
				}
				if (sender == imgSpeakerMiddleRight)
				{
					if (PlaySR == false)
					{
						if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
							imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffOver");
						else
							imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffOver");
					}
				}
				if (sender == imgSpeakerBackLeft)
				{
					if (PlayRL == false)
					{
						if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
							imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffOver");
						else
							imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffOver");
					}
				}
				if (sender == imgSpeakerBackRight)
				{
					if (PlayRR == false)
					{
						if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
							imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffOver");
						else
							imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffOver");
					}
				}
				if (sender == imgWoofer)
				{
					if (PlaySubWoofer == false)
					{
						if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
							imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffOver");
						else
							imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffOver");
					}
				}
            }
        }

        /// <summary>
        /// Puts a channel image back to its idle art when the pointer leaves. For the virtual 7.1
        /// layout, the centre, side, back and subwoofer images go back to the disabled art,
        /// matching AllSpeakerStoppedTested and DisplaySelectedSpeaker. Otherwise every channel
        /// returns to the normal art.
        /// </summary>
        private void ImageMouseLeave(object sender, MouseEventArgs e)
        {
            if (isTestEnable == false)
            {
                if ((PlayFL == true) || (PlayFR == true) || (PlayFCtr == true) || (PlaySL == true) || (PlaySR == true) || (PlayRL == true) || (PlayRR == true) || (PlaySubWoofer == true))
                {
                    return;
                }

                ComboBoxItem selectedItem = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
				if (sender == imgSpeakerFrontLeft)
				{
					if (PlayFL == false)
					{
						if (((uint)selectedItem.Tag == MeltazoConst.CONFIG_HEADPHONE) || ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL))
							imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLHeadphoneOffNormal");
						else
							imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffNormal");
					}
				}
				if (sender == imgSpeakerFrontRight)
				{
					if (PlayFR == false)
					{
						if (((uint)selectedItem.Tag == MeltazoConst.CONFIG_HEADPHONE) || ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL))
							imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRHeadphoneOffNormal");
						else
							imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffNormal");
					}
				}
				if (sender == imgSpeakerFrontCenter)
				{
					if (PlayFCtr == false)
					{
						// Virtual 7.1 shows only the front pair as active, so the other channels
						// return to the disabled art here.
						if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
							imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDisable");
						else
							imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffNormal");
					}
				}
				if (sender == imgSpeakerMiddleLeft)
				{
					if (PlaySL == false)
					{
						if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
							imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDisable");
						else
							imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffNormal");
					}
				}
				if (sender == imgSpeakerMiddleRight)
				{
					if (PlaySR == false)
					{
						if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
							imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDisable");
						else
							imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffNormal");
					}
				}
				if (sender == imgSpeakerBackLeft)
				{
					if (PlayRL == false)
					{
						if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
							imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDisable");
						else
							imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffNormal");
					}
				}
				if (sender == imgSpeakerBackRight)
				{
					if (PlayRR == false)
					{
						if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
							imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDisable");
						else
							imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffNormal");
					}
				}
				if (sender == imgWoofer)
				{
					if (PlaySubWoofer == false)
					{
						if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
							imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffDisable");
						else
							imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffNormal");
					}
				}
            }
            
        }

        /// <summary>
        /// Clears every Play* flag and redraws all eight channel images in idle art for the
        /// selected layout. With no selection, for example while the list is empty, it uses speaker
        /// art. Called before a test starts or stops, on layout changes and at load, so the images
        /// never keep a stale pressed state.
        /// </summary>
        public void AllSpeakerStoppedTested()
        {
            PlayFL = false;
            PlayFR = false;
            PlayFCtr = false;
            PlaySL = false;
            PlaySR = false;
            PlayRL = false;
            PlayRR = false;
            PlaySubWoofer = false;

            ComboBoxItem selectedItem = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
            if (selectedItem != null)
            {
                // The front pair uses headphone art for both the headphone and the virtual 7.1
                // layouts. The second check below decides the art for the remaining six images
                // separately.
                if (((uint)selectedItem.Tag == MeltazoConst.CONFIG_HEADPHONE) || ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL))
                {
                    imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLHeadphoneOffNormal");
                    imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRHeadphoneOffNormal");
                }
                else
                {
                    imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffNormal");
                    imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffNormal");
                }
            }
            else
            {
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffNormal");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffNormal");
            }
            
			// Only the virtual 7.1 layout greys out the non-front channels. The null check is
			// repeated because this test stands apart from the branch above.
			if ((selectedItem != null) && (uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
			{
				imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDisable");
				imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDisable");
				imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDisable");
				imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDisable");
				imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDisable");
				imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffDisable");
			}
			else
			{
				imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffNormal");
				imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffNormal");
				imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffNormal");
				imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffNormal");
				imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffNormal");
				imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffNormal");
			}
            
        }

        /// <summary>
        /// Builds the layout list before the slider refresh, so UpdateCrossoverFreq can see the
        /// selected item when it checks for built-in speakers.
        /// </summary>
        private void InitDialogSetting()
        {
            UpdateSpkConfigList();
            UpdateCrossoverFreq();
        }

        /// <summary>
        /// Rebuilds the layout combo from the masks MeltazoCtrl reports. Setting SelectedIndex to
        /// -1 first makes the resulting SelectionChanged return early, so clearing the list does
        /// not write SpkConfig or redraw for a vanished item.
        /// </summary>
        private void UpdateSpkConfigList()
        {
            cboxSelectSpeaker.SelectedIndex = -1;
            cboxSelectSpeaker.Items.Clear();
            List<CTSoundCore._stEnumSpeakerConfigData> AList = new List<CTSoundCore._stEnumSpeakerConfigData>();
            if (MeltazoCtrl.GetSpkConfigList(MeltazoControlID.SpkEnumSpkConfig, AList))
            {
                for (int i = 0; i < AList.Count; i++)
                {
                    // Masks for which GetSpeakerConfigStr returns an empty label are left out, so
                    // the list can be shorter than AList.
                    string AContent = MeltazoUtil.GetSpeakerConfigStr(AList[i].speakerMask);
                    if (AContent != "")
                    {
                        AddComboBoxItem(cboxSelectSpeaker, AList[i].speakerMask, AContent);
                    }
                }
            }
            else if (MeltazoUtil.IsInternalTest())
            {
                AddComboBoxItem(cboxSelectSpeaker, MeltazoConst.CONFIG_NULL, MeltazoUtil.GetResourceString("resStrBuildInSpeakers"));
                AddComboBoxItem(cboxSelectSpeaker, MeltazoConst.CONFIG_NULL, MeltazoUtil.GetResourceString("resStrHeadphones"));
                AddComboBoxItem(cboxSelectSpeaker, MeltazoConst.CONFIG_NULL, MeltazoUtil.GetResourceString("resStrSpeakers"));
                AddComboBoxItem(cboxSelectSpeaker, MeltazoConst.CONFIG_NULL, MeltazoUtil.GetResourceString("resStrStereo"));
                AddComboBoxItem(cboxSelectSpeaker, MeltazoConst.CONFIG_NULL, MeltazoUtil.GetResourceString("resStrQuadraphonic"));
                AddComboBoxItem(cboxSelectSpeaker, MeltazoConst.CONFIG_NULL, MeltazoUtil.GetResourceString("resStr51Surround"));
                AddComboBoxItem(cboxSelectSpeaker, MeltazoConst.CONFIG_NULL, MeltazoUtil.GetResourceString("resStr71Surround"));
            }

            // An empty list disables the selector and hides the test grid and preset picker, so
            // the test and mouse paths are not offered without a layout.
            if (cboxSelectSpeaker.Items.Count > 0)
            {
                cboxSelectSpeaker.IsEnabled = true;
                SelectCurrentSpkConfig();
                GridTest.Visibility = Visibility.Visible;
            }
            else
            {
                cboxSelectSpeaker.IsEnabled = false;
                cboxPick.Visibility = Visibility.Collapsed;
                GridTest.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Tag stores the config as a boxed uint. Every reader unboxes it with (uint), so the type
        /// must stay uint; unboxing to another type throws InvalidCastException.
        /// </summary>
        private void AddComboBoxItem(ComboBox AComboBox, uint ASpkConfigID, string AContent)
        {
            ComboBoxItem comboBoxItem = new ComboBoxItem();
            comboBoxItem.Foreground = (System.Windows.Media.Brush)MeltazoUtil.GetComboboxTextColor();
            comboBoxItem.Content = AContent;
            comboBoxItem.Tag = ASpkConfigID;
            AComboBox.Items.Add(comboBoxItem);
        }
        
        /// <summary>
        /// Linear search for the item whose Tag equals the stored SpkConfig. A failed read or no
        /// match leaves the selection unchanged, and Page_Loaded then falls back to index 0.
        /// </summary>
        private void SelectCurrentSpkConfig()
        {
            uint speakerConfig;
            if (MeltazoCtrl.GetParamInt(MeltazoControlID.SpkConfig, out speakerConfig))
            {
                for (int i = 0; i < cboxSelectSpeaker.Items.Count; i++)
                {
                    if ((uint)(cboxSelectSpeaker.Items[i] as ComboBoxItem).Tag == speakerConfig)
                    {
                        cboxSelectSpeaker.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes sliderFreq from the device; on HunterUSB the slider is only hidden. Otherwise
        /// the THX bass section runs first and the bass-management section second, so when both
        /// features report, the latter's range, value and enable state win. A built-in speaker
        /// layout then disables the slider whatever was set before.
        /// </summary>
        private void UpdateCrossoverFreq()
        {
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
            {
                txtFreqSetting.Visibility = Visibility.Collapsed;
                sliderFreq.Visibility = Visibility.Collapsed;
            }
            else
            {
                IsCrossoverFreqUpdating = true;

                // Refresh Crossover Frequency of SBX Pro Studio
                bool isSBXProStudioEnable;
                double dSBXProStudioValue;
                if (MeltazoCtrl.GetParamBool(MeltazoControlID.THXBassEnable, out isSBXProStudioEnable))
                {
                    // InitializeSlider is called before Value is assigned, so the value is taken
                    // against this feature's range and not clamped by the previous one.
                    MeltazoUtil.ValidateFeature(MeltazoControlID.THXBassEnable);
                    MeltazoUtil.InitializeSlider(MeltazoControlID.THXBassFreqValue, sliderFreq);

                    if (MeltazoCtrl.GetParamDouble(MeltazoControlID.THXBassFreqValue, out dSBXProStudioValue))
                    {
                        sliderFreq.IsHitTestVisible = true;
                        sliderFreq.IsEnabled = true;
                        sliderFreq.Value = dSBXProStudioValue;
                    }
                    else
                    {
                        sliderFreq.Value = dSBXProStudioValue;
                        sliderFreq.IsHitTestVisible = false;
                        sliderFreq.IsEnabled = false;
                    }
                    MeltazoUtil.UpdateFeatureValue(MeltazoControlID.THXBassEnable, sliderFreq);
                }

                // Refresh Crossover Frequency of Bass Management
                bool isBassManagementEnable;
                // Whether bass management is on decides whether the slider can be moved. The
                // frequency is shown either way.
                if (MeltazoCtrl.GetParamBool(MeltazoControlID.SpkSwfMgtEnable, out isBassManagementEnable))
                {
                    if (isBassManagementEnable)
                    {
                        sliderFreq.IsHitTestVisible = true;
                        sliderFreq.IsEnabled = true;
                    }
                    else
                    {
                        sliderFreq.IsHitTestVisible = false;
                        sliderFreq.IsEnabled = false;
                    }

                    MeltazoUtil.ValidateFeature(MeltazoControlID.SpkSwfMgtEnable);
                    MeltazoUtil.InitializeSlider(MeltazoControlID.SpkSwfMgtFreqValue, sliderFreq);

                    // GetBassManagementFrequency returns 0.0 when the read fails. WPF then coerces
                    // the slider to its Minimum, so a failed read shows the lowest frequency
                    // rather than an error.
                    double dBassManagementValue = GetBassManagementFrequency();
                    sliderFreq.Value = dBassManagementValue;
                }

                // Checked only when an item is selected, because the cast below needs one. For
                // built-in speakers the slider stays visible but cannot be moved.
                if (cboxSelectSpeaker.Items.Count > 0 && cboxSelectSpeaker.SelectedIndex >= 0)
                {
                    ComboBoxItem selectedItem = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
                    if (MeltazoUtil.IsBuildInSpeakers((uint)selectedItem.Tag) == true)
                    {
                        sliderFreq.IsHitTestVisible = false;
                        sliderFreq.IsEnabled = false;
                    }
                }
                IsCrossoverFreqUpdating = false;
            }
        }

        /// <summary>
        /// Returns the stored bass-management crossover, or 0.0 when GetParamDouble fails.
        /// </summary>
        private double GetBassManagementFrequency()
        {
            double dValue = 0.0f;
            if (MeltazoCtrl.GetParamDouble(MeltazoControlID.SpkSwfMgtFreqValue, out dValue) == false)
            {
                dValue = 0.0f;
            }
            return dValue;
        }

        /// <summary>
        /// Mirrors SpkSwfMgtEnable and SpkSwfBoostEnable into the two checkboxes. WPF raises
        /// Checked or Unchecked only when IsChecked actually changes, and those handlers write the
        /// same value back and adjust the slider. When the enable flag cannot be read, the gain
        /// checkbox keeps its current IsEnabled.
        /// </summary>
        public void GetBassManagement()
        {
            bool isEnable;
            if (MeltazoCtrl.GetParamBool(MeltazoControlID.SpkSwfMgtEnable, out isEnable))
            {
                if (isEnable)
                {
                    ckBassRedirection.IsChecked = true;
                    ckSubwooferGain.IsEnabled = true;
                }
                else
                {
                    ckBassRedirection.IsChecked = false;
                    ckSubwooferGain.IsEnabled = false;
                }
            }
            else
                ckBassRedirection.IsChecked = false;

            if (MeltazoCtrl.GetParamBool(MeltazoControlID.SpkSwfBoostEnable, out isEnable))
            {
                if (isEnable)
                {
                    ckSubwooferGain.IsChecked = true;
                }
                else
                {
                    ckSubwooferGain.IsChecked = false;
                }
            }
            else
                ckSubwooferGain.IsChecked = false;
        }

        /// <summary>
        /// Runs both for user clicks and for code that sets IsChecked. It enables bass management
        /// in MeltazoCtrl, unlocks the gain checkbox and slider, and loads the stored frequency.
        /// That slider assignment is not guarded by IsCrossoverFreqUpdating, so
        /// sliderFreq_ValueChanged sees it.
        /// </summary>
        private void ckBassRedirection_Checked(object sender, RoutedEventArgs e)
        { 
            MeltazoCtrl.SetParamBool(MeltazoControlID.SpkSwfMgtEnable, true);
            ckSubwooferGain.IsEnabled = true;
            sliderFreq.IsHitTestVisible = true;
            sliderFreq.IsEnabled = true;
            double dFrequency;
            if (MeltazoCtrl.GetParamDouble(MeltazoControlID.SpkSwfMgtFreqValue, out dFrequency))
            {
                sliderFreq.Value = dFrequency;
            }
        }

        /// <summary>
        /// Turns bass management off and locks the gain checkbox and slider. The stored frequency
        /// is left untouched, so re-checking restores it.
        /// </summary>
        private void ckBassRedirection_Unchecked(object sender, RoutedEventArgs e)
        {
            MeltazoCtrl.SetParamBool(MeltazoControlID.SpkSwfMgtEnable, false);
            ckSubwooferGain.IsEnabled = false;
            sliderFreq.IsHitTestVisible = false;
            sliderFreq.IsEnabled = false;
        }

        /// <summary>
        /// Writes the subwoofer boost switch directly, with no other UI changes.
        /// </summary>
        private void ckSubwooferGain_Checked(object sender, RoutedEventArgs e)
        {
            MeltazoCtrl.SetParamBool(MeltazoControlID.SpkSwfBoostEnable, true);
        }

        private void ckSubwooferGain_Unchecked(object sender, RoutedEventArgs e)
        {
            MeltazoCtrl.SetParamBool(MeltazoControlID.SpkSwfBoostEnable, false);
        }

        /// <summary>
        /// Applies a new layout in order: it ignores the -1 raised while the list is rebuilt,
        /// writes SpkConfig, refreshes the slider, clears the preset picker, stops any running
        /// test, runs the layout-specific setup and finally shows or hides the channel images.
        /// </summary>
        private void cboxSelectSpeaker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboxSelectSpeaker.SelectedIndex == -1) return;
            uint speakerConfig = GetCurrentSpeakerConfig();
            if (speakerConfig != MeltazoConst.CONFIG_NULL)
            {
                // The config is written before UpdateCrossoverFreq so that the slider enable state
                // reflects the new layout.
                MeltazoCtrl.SetParamInt(MeltazoControlID.SpkConfig, speakerConfig);
            }

            UpdateCrossoverFreq();

            ComboBoxItem selectedItem = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
            cboxPick.Items.Clear();
            cboxPick.SelectedIndex = 0;
            arrayFileName.Clear();
            arrayHeadphonesImage.Clear();
            btnTest.Content = MeltazoUtil.GetResourceString("resStrTest");
            isTestEnable = false;
            AllSpeakerStoppedTested();
            ctSpeakers.CurrentSpkIndex = 0;
            // A running test is stopped on every layout change, so the channel art and flags match
            // the new layout before it is drawn.
            ctSpeakers.StopSpeakersTest();
            if (selectedItem != null)
            {
                // Call7Point1VirtualHeadphone hides the crossover; every other layout shows it
                // again where UpdateCrossoverFreq does not hide it.
                if (ProductInfo.GetMeltazoProductID() != MeltazoProductID.HunterUSB)
                {
                    txtFreqSetting.Visibility = Visibility.Visible;
                    sliderFreq.Visibility = Visibility.Visible;
                }
                // Only built-in, headphone, virtual 7.1, quadraphonic and stereo have their own
                // setup. Every other mask, including the surround layouts, goes to
                // CallSurroundSpeaker.
                if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_BUILDIN)
                {
                    CallBuiltInSpeaker();
                }
                else if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_HEADPHONE)
                {
                    CallHeadphone();
                }
                else if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
                {
                    Call7Point1VirtualHeadphone();
                }
                else if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_QUADRAPHONIC)
                {
                    CallQuadraphonicSpeaker();
                }
                else if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_STEREO)
                {
                    CallStereoSpeaker();
                    // Only the stereo branch updates ctSpeakers.SpeakerConfig here. Other layouts
                    // leave whatever value it already had.
                    ctSpeakers.SpeakerConfig = MeltazoConst.CONFIG_STEREO;
                }
                else
                {
                    CallSurroundSpeaker();
                }
                DisplaySelectedSpeaker();
            }
        }

        /// <summary>
        /// Hides every channel image and ctSpeakers button, then shows those the layout uses.
        /// Headphone and built-in layouts always get the front pair, and every layout also gets
        /// each channel whose bit HasSpeakerConfig reports in the mask. For example, a mask
        /// reported as holding FL, FR and the subwoofer shows three images and three buttons.
        /// </summary>
        private void DisplaySelectedSpeaker()
        {
            imgSpeakerFrontLeft.Visibility = Visibility.Collapsed;
            imgSpeakerFrontRight.Visibility = Visibility.Collapsed;
            imgSpeakerFrontCenter.Visibility = Visibility.Collapsed;
            imgSpeakerMiddleLeft.Visibility = Visibility.Collapsed;
            imgSpeakerMiddleRight.Visibility = Visibility.Collapsed;
            imgSpeakerBackLeft.Visibility = Visibility.Collapsed;
            imgSpeakerBackRight.Visibility = Visibility.Collapsed;
            imgWoofer.Visibility = Visibility.Collapsed;

            ctSpeakers.btnSpkFL.Visibility = Visibility.Collapsed;
            ctSpeakers.btnSpkFR.Visibility = Visibility.Collapsed;
            ctSpeakers.btnSpkCtr.Visibility = Visibility.Collapsed;
            ctSpeakers.btnSpkSL.Visibility = Visibility.Collapsed;
            ctSpeakers.btnSpkSR.Visibility = Visibility.Collapsed;
            ctSpeakers.btnSpkRL.Visibility = Visibility.Collapsed;
            ctSpeakers.btnSpkRR.Visibility = Visibility.Collapsed;
            ctSpeakers.btnSpkBC.Visibility = Visibility.Collapsed;
            ctSpeakers.btnSpkSub.Visibility = Visibility.Collapsed;
            // The caller has already checked that an item is selected, so the casts below assume a
            // non-null selection.
            ComboBoxItem selectedItem = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
            
            if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_HEADPHONE)
            {
                ctSpeakers.btnSpkFL.Visibility = Visibility.Visible;
                ctSpeakers.btnSpkFR.Visibility = Visibility.Visible;
                imgSpeakerFrontLeft.Visibility = Visibility.Visible;
                imgSpeakerFrontRight.Visibility = Visibility.Visible;

                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLHeadphoneOffNormal");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRHeadphoneOffNormal");
            }

            if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_BUILDIN)
            {
                ctSpeakers.btnSpkFL.Visibility = Visibility.Visible;
                ctSpeakers.btnSpkFR.Visibility = Visibility.Visible;
                imgSpeakerFrontLeft.Visibility = Visibility.Visible;
                imgSpeakerFrontRight.Visibility = Visibility.Visible;
            }

            if (ctSpeakers.HasSpeakerConfig((uint)selectedItem.Tag, MeltazoConst.CONFIG_FL))
            {
                ctSpeakers.btnSpkFL.Visibility = Visibility.Visible;
                imgSpeakerFrontLeft.Visibility = Visibility.Visible;
            }
            if (ctSpeakers.HasSpeakerConfig((uint)selectedItem.Tag, MeltazoConst.CONFIG_FR))
            {
                ctSpeakers.btnSpkFR.Visibility = Visibility.Visible;
                imgSpeakerFrontRight.Visibility = Visibility.Visible;
            }
            if (ctSpeakers.HasSpeakerConfig((uint)selectedItem.Tag, MeltazoConst.CONFIG_FC))
            {
                ctSpeakers.btnSpkCtr.Visibility = Visibility.Visible;
                imgSpeakerFrontCenter.Visibility = Visibility.Visible;
            }
            if (ctSpeakers.HasSpeakerConfig((uint)selectedItem.Tag, MeltazoConst.CONFIG_SL))
            {
                ctSpeakers.btnSpkSL.Visibility = Visibility.Visible;
                imgSpeakerMiddleLeft.Visibility = Visibility.Visible;
            }
            if (ctSpeakers.HasSpeakerConfig((uint)selectedItem.Tag, MeltazoConst.CONFIG_SR))
            {
                ctSpeakers.btnSpkSR.Visibility = Visibility.Visible;
                imgSpeakerMiddleRight.Visibility = Visibility.Visible;
            }
            if (ctSpeakers.HasSpeakerConfig((uint)selectedItem.Tag, MeltazoConst.CONFIG_RL))
            {
                ctSpeakers.btnSpkRL.Visibility = Visibility.Visible;
                imgSpeakerBackLeft.Visibility = Visibility.Visible;
            }
            if (ctSpeakers.HasSpeakerConfig((uint)selectedItem.Tag, MeltazoConst.CONFIG_RR))
            {
                ctSpeakers.btnSpkRR.Visibility = Visibility.Visible;
                imgSpeakerBackRight.Visibility = Visibility.Visible;
            }
            if (ctSpeakers.HasSpeakerConfig((uint)selectedItem.Tag, MeltazoConst.CONFIG_SUBWOOFER))
            {
                ctSpeakers.btnSpkSub.Visibility = Visibility.Visible;
                imgWoofer.Visibility = Visibility.Visible;
            }
            // Art is assigned after visibility so virtual 7.1 ends with headphone cups in front
            // and the disabled art on the other channels.
            if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
            {
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLHeadphoneOffNormal");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRHeadphoneOffNormal");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDisable");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDisable");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDisable");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDisable");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDisable");
                imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffDisable");
            }
        }

        /// <summary>
        /// Plain speaker background with the preset picker hidden; rows 5 and 6 put the hidden
        /// picker back in its non-headphone position. Bass controls are shown only if the device
        /// reports the feature.
        /// </summary>
        private void CallBuiltInSpeaker()
        {
            imgHeadphones.Visibility = Visibility.Collapsed;

            imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHuman");
            Grid.SetRow(txtPick, 5);
            Grid.SetRow(cboxPick, 6);
            txtPick.Visibility = Visibility.Collapsed;
            cboxPick.Visibility = Visibility.Collapsed;
            DetermineToOrNotToDisplayBassManagement();
        }

        /// <summary>
        /// Same steps as CallBuiltInSpeaker. The two layouts differ only in which channels
        /// DisplaySelectedSpeaker later shows.
        /// </summary>
        private void CallQuadraphonicSpeaker()
        {
            imgHeadphones.Visibility = Visibility.Collapsed;
            
            imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHuman");
            Grid.SetRow(txtPick, 5);
            Grid.SetRow(cboxPick, 6);
            txtPick.Visibility = Visibility.Collapsed;
            cboxPick.Visibility = Visibility.Collapsed;
            DetermineToOrNotToDisplayBassManagement();
        }

        /// <summary>
        /// Shows the bass-management controls only when SpkSwfMgtEnable can be read. The value read
        /// is ignored, because success alone decides visibility. HunterUSB always hides them.
        /// </summary>
        private void DetermineToOrNotToDisplayBassManagement()
        {
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
            {
                txtBassManagement.Visibility = Visibility.Collapsed;
                ckBassRedirection.Visibility = Visibility.Collapsed;
                ckSubwooferGain.Visibility = Visibility.Collapsed;
            }
            else
            {
                bool bMgtEnable;
                if (MeltazoCtrl.GetParamBool(MeltazoControlID.SpkSwfMgtEnable, out bMgtEnable))
                {
                    txtBassManagement.Visibility = Visibility.Visible;
                    ckBassRedirection.Visibility = Visibility.Visible;
                    ckSubwooferGain.Visibility = Visibility.Visible;
                }
                else
                {
                    txtBassManagement.Visibility = Visibility.Collapsed;
                    ckBassRedirection.Visibility = Visibility.Collapsed;
                    ckSubwooferGain.Visibility = Visibility.Collapsed;
                }
            }
        }
 
        /// <summary>
        /// Sets up the headphone layout. It shows the picker, loads the headphone presets into
        /// cboxPick with their decoded names, then selects the stored preset and loads its image.
        /// With no stored preset it stores preset 0. An empty preset list hides the picker and
        /// image; HunterUSB stops after setting the background.
        /// </summary>
        private void CallHeadphone()
        {
            imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHeadphone");
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
                return;
            imgHeadphones.Visibility = Visibility.Visible;
            Grid.SetRow(txtPick, 6);
            Grid.SetRow(cboxPick, 11);
            txtPick.Visibility = Visibility.Visible;
            cboxPick.Visibility = Visibility.Visible;
            DetermineToOrNotToDisplayBassManagement(); 
            if (MeltazoCtrl.GetSpkEnhancementList(MeltazoControlID.SpkEnumSpkEnhancementPreset, mSpkEnhancementList, MeltazoConst.CONFIG_HEADPHONE))
            {
                if (mSpkEnhancementList.Count == 0)
                {
                    cboxPick.Visibility = Visibility.Collapsed;
                    imgHeadphones.Visibility = Visibility.Collapsed;
                    txtPick.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Fill combobox and image for speaker configurations list 
                    int i = 0;
                    byte[] myBytes;
                    string sDisplayName;
                    int nIndex;
                    for (i = 0; i < mSpkEnhancementList.Count; i++)
                    {
                        // displayName is copied as UTF-16 at two bytes per element and cut at the
                        // first '\0'. For example, the elements 'H','D','\0','\0' give 8 bytes and
                        // the string "HD". The buffer is expected to hold a '\0'.
                        myBytes = new byte[mSpkEnhancementList[i].displayName.Length * 2];
                        Buffer.BlockCopy(mSpkEnhancementList[i].displayName, 0, myBytes, 0, myBytes.Length);
                        sDisplayName = Encoding.Unicode.GetString(myBytes);
                        nIndex = sDisplayName.IndexOf('\0');
                        sDisplayName = sDisplayName.Substring(0, nIndex);
                        // The item Tag is the preset's speakerConfig, not its index.
                        // cboxPick_SelectionChanged uses the combo index into mSpkEnhancementList
                        // and writes SEPreset.index instead.
                        AddComboBoxItem(cboxPick, mSpkEnhancementList[i].SEPreset.speakerConfig, sDisplayName);
                    }

                    uint nSpkEnhancementPreset;
                    double dPickValue;
                    // The stored preset number is used both as a list index and as the cboxPick
                    // index, so it must be below mSpkEnhancementList.Count.
                    if (MeltazoCtrl.GetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, MeltazoConst.CONFIG_HEADPHONE, out nSpkEnhancementPreset))
                    {
                        myBytes = new byte[mSpkEnhancementList[Convert.ToInt32(nSpkEnhancementPreset)].imageFile.Length * 2];
                        Buffer.BlockCopy(mSpkEnhancementList[Convert.ToInt32(nSpkEnhancementPreset)].imageFile, 0, myBytes, 0, myBytes.Length);
                        string sFileName = Encoding.Unicode.GetString(myBytes);
                        sDisplayName = sFileName.Trim('\0');
                        // Only the success of the read matters: it decides whether the slider can
                        // be moved. The value read is not shown.
                        if (MeltazoCtrl.GetParamDouble(MeltazoControlID.THXBassFreqValue, out dPickValue))
                        {
                            sliderFreq.IsHitTestVisible = true;
                            sliderFreq.IsEnabled = true;
                        }
                        else
                        {
                            sliderFreq.IsHitTestVisible = false;
                            sliderFreq.IsEnabled = false;
                        }
                        try
                        {
                            // new Uri needs an absolute path; a relative name throws
                            // UriFormatException. Any failure to parse or load is caught and
                            // leaves the headphone image empty.
                            imgHeadphones.Source = new BitmapImage(new System.Uri(sDisplayName));
                        }
                        catch
                        {
                            imgHeadphones.Source = null;
                        }
                        // Selecting the stored preset's item raises cboxPick_SelectionChanged,
                        // which can write the same preset back and reload the image.
                        cboxPick.SelectedIndex = Convert.ToInt32(nSpkEnhancementPreset);
                    }
                    else
                    {
                        // No stored preset yet, so preset 0 is written for the headphone layout
                        // and the first entry's image and item are shown.
                        MeltazoCtrl.SetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 0, MeltazoConst.CONFIG_HEADPHONE);
                        myBytes = new byte[mSpkEnhancementList[0].imageFile.Length * 2];
                        Buffer.BlockCopy(mSpkEnhancementList[0].imageFile, 0, myBytes, 0, myBytes.Length);
                        string sFileName = Encoding.Unicode.GetString(myBytes);
                        sDisplayName = sFileName.Trim('\0');
                        try
                        {
                            imgHeadphones.Source = new BitmapImage(new System.Uri(sDisplayName));
                        }
                        catch
                        {
                            imgHeadphones.Source = null;
                        }
                        cboxPick.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// The virtual 7.1 headphone layout hides the crossover slider and presets. Choosing another
        /// layout shows the slider again.
        /// </summary>
        private void Call7Point1VirtualHeadphone()
        {
            imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHeadphone");
            Grid.SetRow(txtPick, 6);
            Grid.SetRow(cboxPick, 11);
            txtFreqSetting.Visibility = Visibility.Collapsed;
            sliderFreq.Visibility = Visibility.Collapsed;
            imgHeadphones.Visibility = Visibility.Collapsed;
            txtPick.Visibility = Visibility.Collapsed;
            cboxPick.Visibility = Visibility.Collapsed;
            DetermineToOrNotToDisplayBassManagement(); 
        }
        
        /// <summary>
        /// Returns the selected item's mask, or CONFIG_NULL when nothing is selected or the Tag
        /// does not unbox to uint. The caller therefore never writes a broken value to SpkConfig.
        /// </summary>
        private uint GetCurrentSpeakerConfig()
        {
            if (cboxSelectSpeaker.SelectedIndex < 0)
                return MeltazoConst.CONFIG_NULL;
            try
            {
                ComboBoxItem selectedItem = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
                if (selectedItem != null)
                {
                    return (uint)selectedItem.Tag;
                }
                else
                {
                    return MeltazoConst.CONFIG_NULL;
                }
            }
            catch
            {
                Util.PrintDebug("Error: Speaker Configuration Selection Changed");
                return MeltazoConst.CONFIG_NULL;
            }
        }

        /// <summary>
        /// Surround layouts show the bass-management controls without the HunterUSB or readability
        /// check used by the other layouts. GetBassManagement then syncs both checkboxes from the
        /// device.
        /// </summary>
        private void CallSurroundSpeaker()
        {
            imgHeadphones.Visibility = Visibility.Collapsed;
           
            imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHuman");
            Grid.SetRow(txtPick, 5);
            Grid.SetRow(cboxPick, 6);
            txtPick.Visibility = Visibility.Collapsed;
            cboxPick.Visibility = Visibility.Collapsed;
            txtBassManagement.Visibility = Visibility.Visible;
            ckBassRedirection.Visibility = Visibility.Visible;
            ckSubwooferGain.Visibility = Visibility.Visible;
            GetBassManagement(); 
        }

        /// <summary>
        /// Stereo counterpart of CallHeadphone. It uses the CONFIG_STEREO presets, trims the '\0'
        /// padding from names instead of cutting at the first '\0', and leaves the slider's enable
        /// state as it is. HunterUSB stops after setting the background.
        /// </summary>
        private void CallStereoSpeaker()
        {
            imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHuman");
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
                return;
            cboxPick.Items.Clear();
            cboxPick.SelectedIndex = 0;
            imgHeadphones.Visibility = Visibility.Visible;
            Grid.SetRow(txtPick, 6);
            Grid.SetRow(cboxPick, 11);
            txtPick.Visibility = Visibility.Visible;
            cboxPick.Visibility = Visibility.Visible;
            DetermineToOrNotToDisplayBassManagement(); 
            if (MeltazoCtrl.GetSpkEnhancementList(MeltazoControlID.SpkEnumSpkEnhancementPreset, mSpkEnhancementList, MeltazoConst.CONFIG_STEREO))
            {
                if (mSpkEnhancementList.Count == 0)
                {
                    cboxPick.Visibility = Visibility.Collapsed;
                    imgHeadphones.Visibility = Visibility.Collapsed;
                    txtPick.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Fill combobox and image for speaker configurations list 
                    int i = 0;
                    byte[] myBytes;
                    string sDisplayName;
                    uint nSpkEnhancementPreset;
                    for (i = 0; i < mSpkEnhancementList.Count; i++)
                    {
                        myBytes = new byte[mSpkEnhancementList[i].displayName.Length * 2];
                        Buffer.BlockCopy(mSpkEnhancementList[i].displayName, 0, myBytes, 0, myBytes.Length);
                        string sNotTrimmedFileName = Encoding.Unicode.GetString(myBytes);
                        sDisplayName = sNotTrimmedFileName.Trim('\0');
                        AddComboBoxItem(cboxPick, mSpkEnhancementList[i].SEPreset.speakerConfig, sDisplayName);
                    }
                    // As in CallHeadphone, the stored preset number is used directly as the list
                    // and combo index, so it must be below mSpkEnhancementList.Count.
                    if (MeltazoCtrl.GetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, MeltazoConst.CONFIG_STEREO, out nSpkEnhancementPreset))
                    {
                        myBytes = new byte[mSpkEnhancementList[Convert.ToInt32(nSpkEnhancementPreset)].imageFile.Length * 2];
                        Buffer.BlockCopy(mSpkEnhancementList[Convert.ToInt32(nSpkEnhancementPreset)].imageFile, 0, myBytes, 0, myBytes.Length);
                        string sFileName = Encoding.Unicode.GetString(myBytes);
                        sDisplayName = sFileName.Trim('\0');
                        try
                        {
                            imgHeadphones.Source = new BitmapImage(new System.Uri(sDisplayName));
                        }
                        catch
                        {
                            imgHeadphones.Source = null;
                        }
                        cboxPick.SelectedIndex = Convert.ToInt32(nSpkEnhancementPreset);
                    }
                    else
                    {
                        // No stored stereo preset, so preset 0 is written and the first entry is
                        // shown.
                        MeltazoCtrl.SetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 0, MeltazoConst.CONFIG_STEREO);
                        myBytes = new byte[mSpkEnhancementList[0].imageFile.Length * 2];
                        Buffer.BlockCopy(mSpkEnhancementList[0].imageFile, 0, myBytes, 0, myBytes.Length);
                        string sFileName = Encoding.Unicode.GetString(myBytes);
                        sDisplayName = sFileName.Trim('\0');
                        try
                        {
                            imgHeadphones.Source = new BitmapImage(new System.Uri(sDisplayName));
                        }
                        catch
                        {
                            imgHeadphones.Source = null;
                        }
                        cboxPick.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the slider value as the THX bass crossover frequency.
        /// </summary>
        private void SetFrequency(double dFrequency)
        {
            MeltazoCtrl.SetParamDouble(MeltazoControlID.THXBassFreqValue, dFrequency);
        }

        /// <summary>
        /// Writes the slider value as the bass-management crossover frequency.
        /// </summary>
        void SetBassManagementFrequency(double dFrequency)
        {
            MeltazoCtrl.SetParamDouble(MeltazoControlID.SpkSwfMgtFreqValue, dFrequency);
        }

        /// <summary>
        /// Skipped while UpdateCrossoverFreq sets the slider. Otherwise the value goes to each
        /// feature that ValidateFeature reports. For example, a drag to 120 with both features
        /// present writes 120 to both THXBassFreqValue and SpkSwfMgtFreqValue.
        /// </summary>
        private void sliderFreq_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsCrossoverFreqUpdating == false)
            {
                bool isSBXProStudioAttach = MeltazoUtil.ValidateFeature(MeltazoControlID.THXBassEnable);
                bool isBassManagementAttach = MeltazoUtil.ValidateFeature(MeltazoControlID.SpkSwfMgtEnable);
                if (isSBXProStudioAttach) SetFrequency(sliderFreq.Value);
                if (isBassManagementAttach) SetBassManagementFrequency(sliderFreq.Value);
            }
        }

        /// <summary>
        /// Starts or stops the round test. Starting turns the effects off, begins the test in
        /// ctSpeakers, saves and unchecks bass redirection (which writes it off) and starts the
        /// polling thread. Stopping resets the images and sets CurrentSpkIndex to 0, which ends the
        /// polling loop.
        /// </summary>
        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            if (isTestEnable == false)
            {
                ctSpeakers.TurnOffAllPlaybackEffect(MeltazoCtrl,mainWin);
                ctSpeakers.StartSpeakersTest(); 
                btnTest.Content = MeltazoUtil.GetResourceString("resStrStop");
                isTestEnable = true;
                if (ckBassRedirection.IsChecked == true)
                    BassRedirectionOnOff = true;
                else
                    BassRedirectionOnOff = false;
                // As in MouseDown, unchecking goes through ckBassRedirection_Unchecked, so bass
                // management is really disabled for the duration of the test.
                ckBassRedirection.IsChecked = false;
                ckBassRedirection.IsEnabled = false;
                TestRoundSpeakerThread = new Thread(new ThreadStart(TestRoundSpeakerthreadRun));
                TestRoundSpeakerThread.Start();

            }
            else
            {
                btnTest.Content = MeltazoUtil.GetResourceString("resStrTest");
                isTestEnable = false;
                AllSpeakerStoppedTested();
                // Setting the index to 0 is what makes TestRoundSpeakerthreadRun leave its loop
                // and call TestRoundUpdateImage(0). An index that matches no channel constant
                // takes the branch there that restores the button, checkbox and effects.
                ctSpeakers.CurrentSpkIndex = 0;
                ctSpeakers.StopSpeakersTest();
            }
        }

        /// <summary>
        /// Polls CurrentSpkIndex every 100 ms and redraws only when it changes, so each channel
        /// lights once as the test reaches it. It relies on StartSpeakersTest having made the index
        /// nonzero before the thread starts, because an index of 0 ends the loop on the first
        /// check.
        /// </summary>
        private void TestRoundSpeakerthreadRun()
        {
            uint OldCurrentSpeakerIndex = 0x999999;//Some value which won't cross current Speaker index's value
            while (ctSpeakers.CurrentSpkIndex != 0)
            {
                if (OldCurrentSpeakerIndex != ctSpeakers.CurrentSpkIndex)
                {
                    TestRoundUpdateImage(ctSpeakers.CurrentSpkIndex);
                    OldCurrentSpeakerIndex = ctSpeakers.CurrentSpkIndex;
                }
                Thread.Sleep(100);
            }
            // Final redraw with index 0 after the loop, which clears the highlight and, when 0
            // matches no channel constant, restores the idle controls.
            TestRoundUpdateImage(0);
            TestRoundSpeakerThread.Abort();
        }

        private delegate void TestRoundUpdateImageDelegate(uint SpeakerIndex);

        /// <summary>
        /// Shows which channel the round test is on. On the UI thread it clears all art and flags,
        /// then presses the image for SpeakerIndex. An index matching no channel ends the test UI
        /// and turns the effects back on. Off the UI thread it re-enters itself through the
        /// Dispatcher.
        /// </summary>
        private void TestRoundUpdateImage(uint SpeakerIndex)
        {
            if (imgSpeakerFrontLeft.Dispatcher.Thread == System.Threading.Thread.CurrentThread
                 && imgSpeakerFrontRight.Dispatcher.Thread == System.Threading.Thread.CurrentThread
                && imgSpeakerFrontCenter.Dispatcher.Thread == System.Threading.Thread.CurrentThread
                && imgSpeakerMiddleLeft.Dispatcher.Thread == System.Threading.Thread.CurrentThread
                && imgSpeakerMiddleRight.Dispatcher.Thread == System.Threading.Thread.CurrentThread
                && imgSpeakerBackLeft.Dispatcher.Thread == System.Threading.Thread.CurrentThread
                && imgSpeakerBackRight.Dispatcher.Thread == System.Threading.Thread.CurrentThread
                && imgWoofer.Dispatcher.Thread == System.Threading.Thread.CurrentThread)
            {
                AllSpeakerStoppedTested();
                // The cast assumes a layout is selected, which holds while a test can run, because
                // the test grid is hidden when the list is empty.
                ComboBoxItem selectedItem = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
                if (SpeakerIndex == MeltazoConst.CONFIG_FL)
                {
                    PlayFL = true;
                    if (((uint)selectedItem.Tag == MeltazoConst.CONFIG_HEADPHONE) || ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL))
                        imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLHeadphoneOffDown");
                    else
                        imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffDown");
                }
                else if (SpeakerIndex == MeltazoConst.CONFIG_FR)
                {
                    PlayFR = true;
                    if (((uint)selectedItem.Tag == MeltazoConst.CONFIG_HEADPHONE) || ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL))
                        imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRHeadphoneOffDown");
                    else
                        imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffDown");
                }
                else if (SpeakerIndex == MeltazoConst.CONFIG_FC)
                {
                    PlayFCtr = true;
                    if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
                        imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDown");
                    else
                        imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDown");
                }
                else if (SpeakerIndex == MeltazoConst.CONFIG_SL)
                {
                    PlaySL = true;
                    if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
                        imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDown");
                    else
                        imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDown");
                }
                else if (SpeakerIndex == MeltazoConst.CONFIG_SR)
                {
                    PlaySR = true;
                    if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
                        imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDown");
                    else
                        imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDown");
                }
                else if (SpeakerIndex == MeltazoConst.CONFIG_RL)
                {
                    PlayRL = true;
                    if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
                        imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDown");
                    else
                        imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDown");
                }
                else if (SpeakerIndex == MeltazoConst.CONFIG_RR)
                {
                    PlayRR = true;
                    if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
                        imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDown");
                    else
                        imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDown");
                }
                else if (SpeakerIndex == MeltazoConst.CONFIG_SUBWOOFER)
                {
                    PlaySubWoofer = true;
                    if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL)
                        imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffDown");
                    else
                        imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffDown");
                }
                else
                {
                    // Stop Test
                    btnTest.Content = MeltazoUtil.GetResourceString("resStrTest");
                    isTestEnable = false;
                    ckBassRedirection.IsEnabled = true;
                    if (BassRedirectionOnOff == true)
                        ckBassRedirection.IsChecked = true;
                    else
                        ckBassRedirection.IsChecked = false;
					ctSpeakers.TurnOnAllPlaybackEffect(MeltazoCtrl,mainWin);
                }
            }
            else
            {
                // Each Invoke blocks and runs the UI-thread branch again with the same index.
                // Pressing the same channel repeats harmlessly because flags and art are reset
                // first, but the end branch turns effects on once per call.
                TestRoundUpdateImageDelegate gui = new TestRoundUpdateImageDelegate(TestRoundUpdateImage);
                imgSpeakerFrontLeft.Dispatcher.Invoke(gui, SpeakerIndex);
                imgSpeakerFrontRight.Dispatcher.Invoke(gui, SpeakerIndex);
                imgSpeakerFrontCenter.Dispatcher.Invoke(gui, SpeakerIndex);
                imgSpeakerMiddleLeft.Dispatcher.Invoke(gui, SpeakerIndex);
                imgSpeakerMiddleRight.Dispatcher.Invoke(gui, SpeakerIndex);
                imgSpeakerBackLeft.Dispatcher.Invoke(gui, SpeakerIndex);
                imgSpeakerBackRight.Dispatcher.Invoke(gui, SpeakerIndex);
                imgWoofer.Dispatcher.Invoke(gui, SpeakerIndex);
                btnTest.Dispatcher.Invoke(gui, SpeakerIndex);
            }
        }

        /// <summary>
        /// Applies a preset picked in cboxPick for the headphone or stereo layout: it loads the
        /// preset image and writes SEPreset.index to MeltazoCtrl. An empty Text skips it, which
        /// covers the clearing done on layout changes. An index outside mSpkEnhancementList, such
        /// as -1, throws inside the try and is swallowed, leaving the image and stored preset
        /// unchanged.
        /// </summary>
        private void cboxPick_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Needs a selected layout; the cast below has no null check.
            ComboBoxItem selectedItem = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;

            if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_HEADPHONE)
            {
                if ((cboxPick.Text != ""))
                {
                    if (isFirstTimePickOver == true)
                    {
                    }
                    else
                    {
                        cboxSelectionInInteger = cboxPick.SelectedIndex;

                        byte[] myBytes;
                        string sDisplayName;
                        try
                        {
                        myBytes = new byte[mSpkEnhancementList[cboxSelectionInInteger].imageFile.Length * 2];
                        Buffer.BlockCopy(mSpkEnhancementList[cboxSelectionInInteger].imageFile, 0, myBytes, 0, myBytes.Length);
                        string sFileName = Encoding.Unicode.GetString(myBytes);
                        sDisplayName = sFileName.Trim('\0');

                        try
                        {
                            imgHeadphones.Source = new BitmapImage(new System.Uri(sDisplayName));
                        }
                        catch
                        {
                            imgHeadphones.Source = null;
                        }
                        // The device gets the preset's own index from the list entry, not the
                        // combo index, so list order and preset numbering may differ.
                        MeltazoCtrl.SetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, mSpkEnhancementList[cboxSelectionInInteger].SEPreset.index, MeltazoConst.CONFIG_HEADPHONE);
                        
                        double dPickValue;
                        // The first read only tests whether THX bass frequency is available; the
                        // second supplies the value. The slider assignment is not guarded by
                        // IsCrossoverFreqUpdating, so sliderFreq_ValueChanged writes it back to
                        // the attached features.
                        if (MeltazoCtrl.GetParamDouble(MeltazoControlID.THXBassFreqValue, out dPickValue))
                        {
                            double ReturnValue;
                            if (MeltazoCtrl.GetParamDouble(MeltazoControlID.THXBassFreqValue, out ReturnValue))
                            {
                                sliderFreq.Value = ReturnValue;
                            }
                            sliderFreq.IsHitTestVisible = true;
                            sliderFreq.IsEnabled = true;
                        }
                        else
                        {
                            // With no THX frequency the slider is set to 0, which WPF coerces to
                            // its Minimum, and then locked. This assignment also reaches
                            // sliderFreq_ValueChanged.
                            sliderFreq.Value = 0;
                            sliderFreq.IsHitTestVisible = false;
                            sliderFreq.IsEnabled = false;
                        }
                        }
                        catch
                        { 
                        }
                    }
                }
            }

            if ((uint)selectedItem.Tag == MeltazoConst.CONFIG_STEREO)
            {
                if ((cboxPick.Text != ""))
                {
                    if (isFirstTimePickOver == true)
                    {
                    }
                    else
                    {
                        cboxSelectionInInteger = cboxPick.SelectedIndex;

                        byte[] myBytes;
                        string sDisplayName;
                        try
                        {
                        myBytes = new byte[mSpkEnhancementList[cboxSelectionInInteger].imageFile.Length * 2];
                        Buffer.BlockCopy(mSpkEnhancementList[cboxSelectionInInteger].imageFile, 0, myBytes, 0, myBytes.Length);
                        string sNotTrimmedFileName = Encoding.Unicode.GetString(myBytes);
                        sDisplayName = sNotTrimmedFileName.Trim('\0');

                        try
                        {
                            imgHeadphones.Source = new BitmapImage(new System.Uri(sDisplayName));
                        }
                        catch
                        {
                            imgHeadphones.Source = null;
                        }
                        // Stereo presets only update the image and stored preset. The slider is
                        // left as it is.
                        MeltazoCtrl.SetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, mSpkEnhancementList[cboxSelectionInInteger].SEPreset.index, MeltazoConst.CONFIG_STEREO);
                        }
                        catch
                        { 
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a WPF BitmapSource from the GDI bitmap named by
        /// arrayHeadphonesImage[cboxSelectionInInteger] in the HeadphonesImages folder under the
        /// application base directory. The bitmap is loaded on the first call only. Any exception
        /// is shown in a message box and the previous _source is returned.
        /// </summary>
        private BitmapSource GetSource()
        {
            try
            {
                IntPtr handle = IntPtr.Zero;
                try
                {
                    if (_bitmap == null)
                    {
                        _bitmap = new Bitmap(AppDomain.CurrentDomain.BaseDirectory + @"//HeadphonesImages//" + System.Convert.ToString(arrayHeadphonesImage[cboxSelectionInInteger]));
                    }
                    // Each call creates a new HBITMAP. The finally block deletes it once the
                    // BitmapSource has been made, and also when CreateBitmapSourceFromHBitmap
                    // throws.
                    handle = _bitmap.GetHbitmap();
                    _source = Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    if (handle != IntPtr.Zero)
                        DeleteObject(handle);
                }
            }
            catch (Exception gex)
            {
                MessageBox.Show(gex.ToString());
            }
            return _source;
        }

        public delegate void FrameUpdatedEventHandler();

        /// <summary>
        /// Posts the frame update to the page's Dispatcher with BeginInvoke, which queues the work
        /// without blocking the calling thread and runs FrameUpdatedCallBack on the UI thread.
        /// </summary>
        private void OnFrameChanged(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new FrameUpdatedEventHandler(FrameUpdatedCallBack));
        }

        /// <summary>
        /// Advances GDI+ animation frames, then rebuilds the BitmapSource and shows it in
        /// imgHeadphones, forcing a redraw.
        /// </summary>
        private void FrameUpdatedCallBack()
        {
            System.Drawing.ImageAnimator.UpdateFrames();

            // The outgoing source is frozen before being replaced. A frozen Freezable is read-only
            // and can be used from any thread.
            if (_source != null)
                _source.Freeze();

            _source = GetSource();

            imgHeadphones.Source = _source;

            this.InvalidateVisual();
        }
    }
}
