/*
 * Mirrors the sound-effect parameters held by a MeltazoControl into checkboxes, sliders and radio
 * buttons, and writes user changes back through its SetParam calls. It also shows a floating
 * effect window while those controls are hovered or focused, and plays a demo video or one of
 * three audio clips through a media-player window obtained from CTSingleMediaPlayerMgr. The page
 * is built in two passes: the Initialize methods validate each feature group and set up slider
 * ranges, then the Update methods read the stored values into the controls. External changes
 * arrive through UpdateFeature. The bUpdateUI flag is raised around every programmatic pass so
 * slider handlers do not echo values back to MalCtrl. Whether something is playing is inferred
 * from btnDemoPlay being disabled, and the player's callbacks and the play and stop paths keep
 * that button, and so that state, in step.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Input;
using System.Windows.Threading;
using Interop;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for SBXMenuPage.xaml
    /// </summary>
    public partial class SBXMenuPage : MeltazoPage
    {
        /// <summary>
        /// Shared media-player window, or null when none is held. PlayVideo and PlayAudio fetch it
        /// on demand. Unloaded and PlayAudio(false) drop it, while PlayVideo(false) only stops it
        /// and keeps the reference.
        /// </summary>
        private CTMediaPlayerWindow winCTMPlayer = null;
        /// <summary>
        /// Backing field for the lazily created EffectWindow property; ckboxTHXSurround_Checked
        /// reads it directly so that it can tell whether the window exists yet without creating it.
        /// </summary>
        private THXEffectWindow winTHXEffect = null;

        /// <summary>
        /// Bare file names. SBXMenuPg_Initialized joins them to the application base directory: the
        /// video sits there directly, and the three audio clips sit in its "WmaFile" subfolder.
        /// </summary>
        private const string THXDemo = "Demo.wmv";
        private const string GameDemo = "Game.wma";
        private const string MovieDemo = "Movie.wma";
        private const string MusicDemo = "Music.wma";

        /// <summary>
        /// Source of every value shown on the page and target of every user change; the Update
        /// methods read from it and the click and slider handlers write to it.
        /// </summary>
        private MeltazoControl MalCtrl;
        /// <summary>
        /// Set when the audio device is removed. PlayAudio then reopens its file before playing.
        /// PlayVideo clears it because it reopens the demo on every play anyway.
        /// </summary>
        private bool bForceReopenUrl = false;
        /// <summary>
        /// Raised only around the programmatic passes (InitializeControls, UpdateControls,
        /// UpdateFeature); only the slider ValueChanged handlers test it.
        /// </summary>
        private bool bUpdateUI = false;  // to block control handler when updating UI programatically
        /// <summary>
        /// True means the next Loaded event runs InitializePage. ResetPage(false) sets it back so
        /// initialization waits for the next load.
        /// </summary>
        private bool bFirstLaunch = true;

        /// <summary>
        /// Kept in a field so that the same delegate instance that was registered with the player
        /// is the one passed to UnRegisterCTMediaPlayerCallback.
        /// </summary>
        MalCTMediaPlayerEventDelegate CTMediaPlayerCallback = null;

        private string THXDemoFilename;

        private string GameDemoFileName;
        private string MovieDemoFileName;
        private string MusicDemoFileName;

        public SBXMenuPage(MeltazoControl ACtrl, CTAudioLibrary AudioLib)
        {
            InitializeComponent();

            MalCtrl = ACtrl;
            // Created once here because registration and unregistration must use this same
            // instance.
            CTMediaPlayerCallback = new MalCTMediaPlayerEventDelegate(OnCTMediaPlayerCallback);
            // The first EffectWindow access below creates the effect window, so it exists for the
            // rest of the page's life. Every level starts at zero until UpdateControls loads the
            // stored values.
            double Value = 0; // Initialize value to 0%
            EffectWindow.SetSurroundLevel(Value);
            EffectWindow.SetCrystalizerLevel(Value);
            EffectWindow.SetXbassLevel(Value);
            EffectWindow.SetSmartVolumeLevel(Value);
            EffectWindow.SetDialogPlusLevel(Value);

            // MB5 using old THX images, repoint named instances
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
            {
                // For this product the V2 grid is shown and each named control field is pointed at
                // its V2 twin. After this, the handlers and the Update methods, including the
                // sender comparisons in ShowTHXEffect, work on the visible set.
                gridSBXMenuMainMB5.Visibility = System.Windows.Visibility.Collapsed;
                gridSBXMenuMainV2.Visibility = System.Windows.Visibility.Visible;
                btnTHXPower = btnTHXPowerV2;
                csldrSurround = csldrSurroundV2;
                ckboxTHXSurround = ckboxTHXSurroundV2;
                txtTHXSurround = txtTHXSurroundV2;
                csldrCrystallizer = csldrCrystallizerV2;
                ckboxTHXCrystallizer = ckboxTHXCrystallizerV2;
                txtTHXCrystallizer = txtTHXCrystallizerV2;
                csldrBass = csldrBassV2;
                ckboxTHXBass = ckboxTHXBassV2;
                txtTHXBass = txtTHXBassV2;
                csldrSmartVolume = csldrSmartVolumeV2;
                ckboxTHXSmartVolume = ckboxTHXSmartVolumeV2;
                txtTHXSmartVolume = txtTHXSmartVolumeV2;
                rbtnTHXSVNormal = rbtnTHXSVNormalV2;
                rbtnTHXSVLoud = rbtnTHXSVLoudV2;
                rbtnTHXSVNight = rbtnTHXSVNightV2;
                csldrDialogPlus = csldrDialogPlusV2;
                ckboxTHXDialogPlus = ckboxTHXDialogPlusV2;
                txtTHXDialogPlus = txtTHXDialogPlusV2;
            }
        }

        /// <summary>
        /// With AUpdateNow, playback is stopped and the page is rebuilt at once, and clearing
        /// bFirstLaunch stops the next Loaded from rebuilding it again. Without it, the rebuild is
        /// left to the next Loaded event.
        /// </summary>
        public override void ResetPage(bool AUpdateNow)
        {
            if (AUpdateNow)
            {
                bFirstLaunch = false;
                if (VideoIsPlaying())
                    PlayVideo(false);
                InitializePage();
            }
            else
                bFirstLaunch = true;
        }

        /// <summary>
        /// Only notices for the THXTruStudioPro group are handled; notices for any other group
        /// leave the page unchanged. Each case refreshes just the affected feature.
        /// </summary>
        public override void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow)
        {

            if (AGroupID == MeltazoGroupID.THXTruStudioPro)
            {
                // The refresh assigns slider values, which raises ValueChanged; this flag keeps
                // those handlers from writing the values straight back to MalCtrl.
                bUpdateUI = true;	// Set flag to avoid control handler to update Meltazo
                switch (AID)
                {
                    case MeltazoControlID.THXMasterOnOff:
                        // Validation runs again before the toggle is updated because the notice
                        // may change whether the master control is available.
                        InitializeMasterOnOff();
                        UpdateMasterOnOff();
                        break;
                    case MeltazoControlID.THXSurroundEnable:
                    case MeltazoControlID.THXSimpleSurroundEnable:
                    case MeltazoControlID.THXSurroundActiveType:
                        // Only the checkbox state and the enable styling change here. The slider
                        // value and the normalizer range are not reloaded.
                        UpdateSurroundEnable();
                        break;
                    case MeltazoControlID.THXSurroundValue:
                    case MeltazoControlID.THXSimpleSurroundValue:
                        // AID is passed through, but UpdateSurroundValue acts only on
                        // THXSurroundValue, so a THXSimpleSurroundValue notice changes nothing on
                        // the page.
                        UpdateSurroundValue(AID);
                        break;
                    case MeltazoControlID.THXCrystalEnable:
                    case MeltazoControlID.THXCrystalValue:
                        // The Initialize pass re-runs validation, the slider setup and the
                        // normalizer range before the values are read, as in InitializePage.
                        InitializeCrystalizer();
                        UpdateCrystalizer();
                        break;
                    case MeltazoControlID.THXBassEnable:
                    case MeltazoControlID.THXBassValue:
                    case MeltazoControlID.THXBassFreqValue:
                        InitializeBass();
                        UpdateBass();
                        break;
                    case MeltazoControlID.THXDlgPlusEnable:
                    case MeltazoControlID.THXDlgPlusValue:
                        InitializeDialogPlus();
                        UpdateDialogPlus();
                        break;
                    case MeltazoControlID.THXSmrtVolEnable:
                    case MeltazoControlID.THXSmrtVolValue:
                    case MeltazoControlID.THXSmrtVolMode:
                        InitializeSmartVolume();
                        UpdateSmartVolume();
                        break;
                }//switch(AID)
                bUpdateUI = false;	// Reset flag		
            }
        }

        private void SBXMenuPg_Initialized(object sender, EventArgs e)
        {
            // Absolute paths are built once, so later plays do not depend on the current working
            // directory. Example: BaseDirectory\WmaFile\Game.wma for the game clip.
            THXDemoFilename = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, THXDemo);
            string parent = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WmaFile");
            GameDemoFileName = System.IO.Path.Combine(parent, GameDemo);
            MovieDemoFileName = System.IO.Path.Combine(parent, MovieDemo);
            MusicDemoFileName = System.IO.Path.Combine(parent, MusicDemo);
        }

        /// <summary>
        /// We initialize UI when page is first Loaded
        /// Subsequent Load() events are ignored since UI does not need to be initialized
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SBXMenuPg_Loaded(object sender, RoutedEventArgs e)
        {
            if (bFirstLaunch)
            {
                // Cleared before InitializePage so the page is initialized only once per reset.
                bFirstLaunch = false;
                InitializePage();
            }

            // The stop buttons start disabled on every load; the PlaybackStarted callback enables
            // them once the player reports that playback began.
            btnTHXStop.IsEnabled = false;
            btnDemoStop.IsEnabled = false;        
        }

        private void SBXMenuPg_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops only when VideoIsPlaying reports playback, which covers both the video and the
            // audio clips.
            if (VideoIsPlaying())
                PlayVideo(false);

            if (winCTMPlayer != null)
            {
                // The callback is unregistered before the reference is dropped, so the player
                // stops notifying a page that is no longer loaded. The next play fetches the
                // player again and registers the callback once.
                winCTMPlayer.UnRegisterCTMediaPlayerCallback(CTMediaPlayerCallback);
                winCTMPlayer.Hide();
                winCTMPlayer = null;
            }
        }

        private void InitializePage()
        {
            // The Update methods skip any grid that is not Visible, so the Initialize pass, which
            // runs ValidateControl on each grid, has to run first.
            InitializeControls();

            UpdateControls();

            // The effect overlay starts hidden; ShowTHXEffect reveals it through its storyboards.
            gridTHXEffect.Visibility = System.Windows.Visibility.Hidden;
	    }

        #region Initialize Controls
        private void InitializeControls()
        {
            // Setting up the sliders can change their values, and the flag stops the resulting
            // ValueChanged handlers from writing to MalCtrl.
            bUpdateUI = true;

            InitializeMasterOnOff();
            InitializeSurround();
            InitializeCrystalizer();
            InitializeBass();
            InitializeDialogPlus();
            InitializeSmartVolume();

            bUpdateUI = false;
        }

        /// <summary>
        /// Update Controls
        /// </summary>
        private void UpdateControls()
        {
            // The values pushed into the sliders here come from MalCtrl, so the flag keeps the
            // handlers from writing them back to where they were just read from.
            bUpdateUI = true;

            UpdateMasterOnOff();
            UpdateSurround();
            UpdateCrystalizer();
            UpdateBass();
            UpdateDialogPlus();
            UpdateSmartVolume();

            bUpdateUI = false;
        }

        /// <summary>
        /// Initialize Controls
        /// </summary>
        private void InitializeMasterOnOff()
        {
            MeltazoUtil.ValidateControl(MeltazoControlID.THXMasterOnOff, gridTHXMaster);
        }

        /// <summary>
        /// Initialize Controls
        /// </summary>
        private void InitializeSurround()
        {
            // Full surround is tried first. Only if its grid is still not Visible is the simple
            // surround control tried on the same grid.
            MeltazoUtil.ValidateControl(MeltazoControlID.THXSurroundEnable, gridTHXSurround);
            if (gridTHXSurround.Visibility != Visibility.Visible)
                MeltazoUtil.ValidateControl(MeltazoControlID.THXSimpleSurroundEnable, gridTHXSurround);

            if (gridTHXSurround.Visibility == Visibility.Visible)
            {
                // The normalizer gets the slider's Minimum and Maximum, so the effect window
                // scales levels against the same range the user drags over.
                MeltazoUtil.InitializeSlider(MeltazoControlID.THXSurroundValue, csldrSurround);
                // Initialize Normalizer Min & Max
                EffectWindow.InitializeNormalizer(THXEffectControl.THXEffectMode.THXEffectSurround,
                    csldrSurround.Minimum, csldrSurround.Maximum);
            }
        }

        /// <summary>
        /// Initialize Controls
        /// </summary>
        private void InitializeCrystalizer()
        {
            // Same pattern as surround, without a fallback: slider and normalizer are set up only
            // when the grid survives validation.
            MeltazoUtil.ValidateControl(MeltazoControlID.THXCrystalEnable, gridTHXCrystalizer);

            if (gridTHXCrystalizer.Visibility == Visibility.Visible)
            {
                MeltazoUtil.InitializeSlider(MeltazoControlID.THXCrystalValue, csldrCrystallizer);
                // Initialize Normalizer Min & Max
                EffectWindow.InitializeNormalizer(THXEffectControl.THXEffectMode.THXEffectCrystalizer,
                    csldrCrystallizer.Minimum, csldrCrystallizer.Maximum);
            }
        }

        /// <summary>
        /// Initialize Controls
        /// </summary>
        private void InitializeBass()
        {
            MeltazoUtil.ValidateControl(MeltazoControlID.THXBassEnable, gridTHXBass);

            if (gridTHXBass.Visibility == Visibility.Visible)
            {
                MeltazoUtil.InitializeSlider(MeltazoControlID.THXBassValue, csldrBass);
                // Initialize Normalizer Min & Max
                EffectWindow.InitializeNormalizer(THXEffectControl.THXEffectMode.THXEffectBass,
                    csldrBass.Minimum, csldrBass.Maximum);
            }
        }

        /// <summary>
        /// Initialize Controls
        /// </summary>
        private void InitializeDialogPlus()
        {
            MeltazoUtil.ValidateControl(MeltazoControlID.THXDlgPlusEnable, gridTHXDialogPlus);

            if (gridTHXDialogPlus.Visibility == Visibility.Visible)
            {
                MeltazoUtil.InitializeSlider(MeltazoControlID.THXDlgPlusValue, csldrDialogPlus);
                // Initialize Normalizer Min & Max
                EffectWindow.InitializeNormalizer(THXEffectControl.THXEffectMode.THXEffectDialogPlus,
                    csldrDialogPlus.Minimum, csldrDialogPlus.Maximum);
            }
        }

        /// <summary>
        /// Initialize Controls
        /// </summary>
        private void InitializeSmartVolume()
        {
            MeltazoUtil.ValidateControl(MeltazoControlID.THXSmrtVolEnable, gridTHXSmartVolume);

            if (gridTHXSmartVolume.Visibility == Visibility.Visible)
            {
                // The mode radio group is validated separately, inside the Visible branch, so it
                // is checked only when Smart Volume itself is available.
                MeltazoUtil.ValidateControl(MeltazoControlID.THXSmrtVolMode, gridTHXSVMode);
                MeltazoUtil.InitializeSlider(MeltazoControlID.THXSmrtVolValue, csldrSmartVolume);
                // Initialize Normalizer Min & Max
                EffectWindow.InitializeNormalizer(THXEffectControl.THXEffectMode.THXEffectSmartVolume,
                    csldrSmartVolume.Minimum, csldrSmartVolume.Maximum);
            }
        }
        #endregion

        #region Update Controls
        private void UpdateMasterOnOff()
        {
            // A hidden master grid means the control failed validation, so the toggle is left
            // untouched.
            if (gridTHXMaster.Visibility == Visibility.Visible)
            {
                MeltazoUtil.UpdateToggleButtonValue(MeltazoControlID.THXMasterOnOff, btnTHXPower);
            }
        }

        private void UpdateSurround()
        {
            // Passes THXSurroundValue explicitly so the value branch in UpdateSurroundValue always
            // runs on a full refresh.
            UpdateSurroundEnable();
            UpdateSurroundValue(MeltazoControlID.THXSurroundValue);
        }

        private void UpdateSurroundEnable()
        {
            if (gridTHXSurround.Visibility == Visibility.Visible)
            {
                // The slider, value text, label and background image all follow the checkbox. A
                // null IsChecked counts as unchecked because of the "== true" tests.
                MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.THXSurroundEnable, ckboxTHXSurround);
                csldrSurround.IsEnabled = ckboxTHXSurround.IsChecked == true;
                csldrSurround.tblkValue.Foreground = (ckboxTHXSurround.IsChecked == true) ?
                    MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundBrush") : MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundDisableBrush");
                txtTHXSurround.Foreground = (ckboxTHXSurround.IsChecked == true) ?
                    MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundBrush") : MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundDisableBrush");
                imgSurroundBkg.IsEnabled = ckboxTHXSurround.IsChecked == true;
            }
        }

        private void UpdateSurroundValue(MeltazoControlID AID)
        {
            // Unlike the other Update methods, this one does not test grid visibility. It is gated
            // only by the ID.
            if (AID == MeltazoControlID.THXSurroundValue)
            {
                double ParamVal;
                if (MalCtrl.GetParamDouble(MeltazoControlID.THXSurroundValue, out ParamVal))
                {
                    // The stored value is a fraction and the slider works in whole percent.
                    // Example: 0.456 × 100 = 45.6, rounded to 46, which goes to both the slider
                    // and the effect window.
                    int Val = (int)(Math.Round(ParamVal * 100));
                    csldrSurround.Value = Val;
                    EffectWindow.SetSurroundLevel(Val);
                }
                else
                    csldrSurround.Value = 0;
            }
        }

        private void UpdateCrystalizer()
        {
            if (gridTHXCrystalizer.Visibility == Visibility.Visible)
            {
                MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.THXCrystalEnable, ckboxTHXCrystallizer);
                csldrCrystallizer.IsEnabled = ckboxTHXCrystallizer.IsChecked == true;
                csldrCrystallizer.tblkValue.Foreground = (ckboxTHXCrystallizer.IsChecked == true) ?
                    MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundBrush") : MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundDisableBrush");
                txtTHXCrystallizer.Foreground = (ckboxTHXCrystallizer.IsChecked == true) ?
                    MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundBrush") : MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundDisableBrush");
                imgCrystalizerBkg.IsEnabled = ckboxTHXCrystallizer.IsChecked == true;

                double ParamVal;
                if (MalCtrl.GetParamDouble(MeltazoControlID.THXCrystalValue, out ParamVal))
                {
                    // Same fraction-to-percent conversion as surround. Example: 0.304 becomes 30.
                    int Val = (int)(Math.Round(ParamVal * 100));
                    csldrCrystallizer.Value = Val;
                    EffectWindow.SetCrystalizerLevel(Val);
                }
                else
                    csldrCrystallizer.Value = 0;
            }
        }

        private void UpdateBass()
        {
            if (gridTHXBass.Visibility == Visibility.Visible)
            {
                MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.THXBassEnable, ckboxTHXBass);
                csldrBass.IsEnabled = ckboxTHXBass.IsChecked == true;
                csldrBass.tblkValue.Foreground = (ckboxTHXBass.IsChecked == true) ?
                    MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundBrush") : MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundDisableBrush");
                txtTHXBass.Foreground = (ckboxTHXBass.IsChecked == true) ?
                    MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundBrush") : MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundDisableBrush");
                imgBassBkg.IsEnabled = ckboxTHXBass.IsChecked == true;

                double ParamVal;
                if (MalCtrl.GetParamDouble(MeltazoControlID.THXBassValue, out ParamVal))
                {
                    // The bass value is not scaled by 100: the slider gets it truncated to a whole
                    // number and the effect window gets the raw double. Example: 12.7 puts 12 on
                    // the slider and 12.7 in the effect window.
                    csldrBass.Value = (int)ParamVal;
                    EffectWindow.SetXbassLevel(ParamVal);
                }
                else
                    csldrBass.Value = 0;
            }
        }

        private void UpdateDialogPlus()
        {
            // This feature is gated on the checkbox's Visibility rather than on its grid's.
            if (ckboxTHXDialogPlus.Visibility == Visibility.Visible)
            {
                MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.THXDlgPlusEnable, ckboxTHXDialogPlus);
                csldrDialogPlus.IsEnabled = ckboxTHXDialogPlus.IsChecked == true;
                csldrDialogPlus.tblkValue.Foreground = (ckboxTHXDialogPlus.IsChecked == true) ?
                    MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundBrush") : MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundDisableBrush");
                txtTHXDialogPlus.Foreground = (ckboxTHXDialogPlus.IsChecked == true) ?
                    MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundBrush") : MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundDisableBrush");
                imgDlgPlusBkg.IsEnabled = ckboxTHXDialogPlus.IsChecked == true;

                double ParamVal;
                if (MalCtrl.GetParamDouble(MeltazoControlID.THXDlgPlusValue, out ParamVal))
                {
                    // Stored fraction to slider percent. Example: 0.75 becomes 75.
                    int Val = (int)(Math.Round(ParamVal * 100));
                    csldrDialogPlus.Value = Val;
                    EffectWindow.SetDialogPlusLevel(Val);
                }
                else
                    csldrDialogPlus.Value = 0;
            }
        }

        private void UpdateSmartVolume()
        {
            // Gated on the checkbox being enabled rather than on grid visibility.
            if (ckboxTHXSmartVolume.IsEnabled)
            {
                MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.THXSmrtVolEnable, ckboxTHXSmartVolume);

                double Tmp;
                if (MalCtrl.GetParamDouble(MeltazoControlID.THXSmrtVolValue, out Tmp))
                {
                    int Val = (int)(Math.Round(Tmp * 100));
                    csldrSmartVolume.Value = Val;
                    EffectWindow.SetSmartVolumeLevel(Val);
                }
                else
                    csldrSmartVolume.Value = 0;

                uint ModeVal;
                // A failed mode read disables the mode radios and leaves the slider enablement and
                // text colours as they were.
                if (MalCtrl.GetParamInt(MeltazoControlID.THXSmrtVolMode, out ModeVal))
                {
                    gridTHXSVMode.IsEnabled = true;
                    // Any mode value other than Loud or Night selects Normal.
                    switch (ModeVal)
                    {
                        case (uint)THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_LOUD:
                            rbtnTHXSVLoud.IsChecked = true;
                            break;
                        case (uint)THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NIGHT:
                            rbtnTHXSVNight.IsChecked = true;
                            break;
                        case (uint)THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NORMAL:
                            rbtnTHXSVNormal.IsChecked = true;
                            break;
                        default:
                            rbtnTHXSVNormal.IsChecked = true;
                            break;
                    }
                    gridTHXSVMode.IsEnabled = ckboxTHXSmartVolume.IsChecked == true;
                    // The slider accepts input only in Normal mode. Example: with Smart Volume
                    // checked but Loud selected, the slider stays disabled.
                    csldrSmartVolume.IsEnabled = (ckboxTHXSmartVolume.IsChecked == true) && ModeVal == (uint)THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NORMAL;
                    csldrSmartVolume.tblkValue.Foreground = (ckboxTHXSmartVolume.IsChecked == true) ?
                        MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundBrush") : MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundDisableBrush");
                    txtTHXSmartVolume.Foreground = (ckboxTHXSmartVolume.IsChecked == true) ?
                        MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundBrush") : MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundDisableBrush");
                    imgSmrtVolBkg.IsEnabled = ckboxTHXSmartVolume.IsChecked == true;
                }
                else
                {
                    gridTHXSVMode.IsEnabled = false;
                }
            }
        }
        #endregion

        #region Buttons
        private void btnVideoPlayStop_Click(object sender, RoutedEventArgs e)
        {
            // Toggles using the button-derived state, so a paused clip, which re-enables
            // btnDemoPlay, counts as stopped and a click plays again.
            PlayVideo(!VideoIsPlaying());
        }

        private void btnVideoPlayStop_MouseEnter(object sender, MouseEventArgs e)
        {
            // Both branches show the same 200×100 play image.
            if (Playing == true)
            {
                imgVideoPlayStop.Visibility = Visibility.Visible;
                imgVideoPlayStop.Source = MeltazoUtil.GetResourceImageBrush("ImageBtnVideoPlay");
                imgVideoPlayStop.Width = 200;
                imgVideoPlayStop.Height = 100;
            }
            else
            {
                imgVideoPlayStop.Visibility = Visibility.Visible;
                imgVideoPlayStop.Source = MeltazoUtil.GetResourceImageBrush("ImageBtnVideoPlay");
                imgVideoPlayStop.Width = 200;
                imgVideoPlayStop.Height = 100;
            }
        }

        private void btnVideoPlayStop_MouseLeave(object sender, MouseEventArgs e)
        {
            imgVideoPlayStop.Visibility = Visibility.Hidden;
        }

        private void btnTHXPlay_Click(object sender, RoutedEventArgs e)
        {
            PlayVideo(true);
        }

        private void btnTHXStop_Click(object sender, RoutedEventArgs e)
        {
            PlayVideo(false);
        }

        /// <summary>
        /// The checkbox variant drives the same PlayVideo paths as the play and stop buttons.
        /// </summary>
        private void ckboxTHXPlayStop_Checked(object sender, RoutedEventArgs e)
        {
            PlayVideo(true);
        }

        private void ckboxTHXPlayStop_UnChecked(object sender, RoutedEventArgs e)
        {
            PlayVideo(false);
        }

        private void MediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Re-enabling btnDemoPlay is what makes VideoIsPlaying report stopped once the media
            // ends.
            btnTHXPlay.IsEnabled = true;
            btnTHXStop.IsEnabled = false;
            btnDemoPlay.IsEnabled = true;
            btnDemoStop.IsEnabled = false;
        }

        private bool Playing = false;
        /// <summary>
        /// Last slider value divided by 100, shared by the slider handlers. Example: a slider value
        /// of 37 gives 0.37.
        /// </summary>
        private double ChangedValue = 0;

        /// <summary>
        /// Starting playback disables both play buttons first, which VideoIsPlaying reads as
        /// playing. If no player is held, one is fetched, hooked to the callback, given the demo
        /// file and laid over gridTHXDemo. Stopping calls Stop but keeps the player and its
        /// callback, and re-enables the play buttons.
        /// </summary>
        private void PlayVideo(bool APlay)
        {
            if (APlay == true)
            {
                btnTHXPlay.IsEnabled = false;
                btnDemoPlay.IsEnabled = false;

                if (winCTMPlayer == null)
                {
                    try
                    {
                       winCTMPlayer = CTSingleMediaPlayerMgr.GetCTMediaPlayerWindow();
                       
                        if (winCTMPlayer != null)
                        {
                            winCTMPlayer.RegisterCTMediaPlayerCallback(CTMediaPlayerCallback);

                            winCTMPlayer.OpenURL(THXDemoFilename);
                            bForceReopenUrl = false;
                            // The player is placed one unit inside the demo grid on each side.
                            // Example: a grid at (100,50) in the main window, sized 640×360, gives
                            // a player at (101,51) sized 638×358.
                            Point screenPos = gridTHXDemo.TranslatePoint(new Point(0, 0), Application.Current.MainWindow);
                            winCTMPlayer.SetPlayerRelativePoint(screenPos.X + 1, screenPos.Y + 1);
                            winCTMPlayer.SetPlayerSize(gridTHXDemo.ActualWidth - 2, gridTHXDemo.ActualHeight - 2);
                        }
                    }
                    catch
                    {
                        // Nothing plays, so the play buttons come back.
                        btnTHXPlay.IsEnabled = true;
                        btnDemoPlay.IsEnabled = true;
                        return;
                    }
                }

                if (winCTMPlayer != null)
                {
                    try
                    {
                        // The position is refreshed before every play so the player follows the
                        // grid if the main window has moved since it was placed.
                        winCTMPlayer.UpdatePosition();
                        // After an audio device removal the current source must be reopened
                        // before Play can succeed, and the player may still hold an audio preview
                        // clip, so the demo is opened again; reopening the open file resumes it.
                        winCTMPlayer.OpenNewURL(THXDemoFilename);
                        bForceReopenUrl = false;

                        winCTMPlayer.Play();
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                if (winCTMPlayer != null)
                {
                    // The reference is kept after Stop, so a later PlayVideo skips the fetch and
                    // registration and goes straight to reopening the demo.
                    winCTMPlayer.Stop();
                }

                btnTHXPlay.IsEnabled = true;
                btnDemoPlay.IsEnabled = true;
            }

		}

        /// <summary>
        /// Drives the button states from player events. Paused re-enables the play buttons, so
        /// VideoIsPlaying reports stopped while paused. Completed runs PlayVideo(false) and then
        /// clears the stop buttons. Progress and unknown events are ignored.
        /// </summary>
        private void OnCTMediaPlayerCallback(MalCTMediaPlayerEventType eventType)
        {
            switch (eventType)
            {
                case MalCTMediaPlayerEventType.PlaybackStarted:
                    // The player window is shown only after it reports that playback started, and
                    // the stop buttons become usable at the same moment.
                    winCTMPlayer.Show();

                    btnTHXStop.IsEnabled = true;
                    btnDemoStop.IsEnabled = true;
                    break;
                case MalCTMediaPlayerEventType.PlaybackStopped:
                    btnTHXStop.IsEnabled = false;
                    btnTHXPlay.IsEnabled = true;
                    btnDemoStop.IsEnabled = false;
                    btnDemoPlay.IsEnabled = true;
                    break;
                case MalCTMediaPlayerEventType.PlaybackPaused:
                    btnTHXPlay.IsEnabled = true;
                    btnDemoPlay.IsEnabled = true;
                    break;
                case MalCTMediaPlayerEventType.PlaybackCompleted:
                    PlayVideo(false);
                    btnTHXStop.IsEnabled = false;
                    btnDemoStop.IsEnabled = false;
                    // On this product the preview checkboxes are cleared when a clip finishes, so
                    // none still appears selected.
                    if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
                    {
                        ckboxPreviewGame.IsChecked = false;
                        ckboxPreviewMovie.IsChecked = false;
                        ckboxPreviewMusic.IsChecked = false;
                    }
                    break;
                case MalCTMediaPlayerEventType.PlaybackProgress:
                    break;
                case MalCTMediaPlayerEventType.AudioSessionDeviceRemoved:
                    HandleAudioSessionDeviceRemoved();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// We are notifed of AudioSessionDeviceRemoved callback
        /// from our CTMediaPlayerWindow.  By setting our
        /// bForceReopenUrl flag, any future play commands will open
        /// the CTMediaPlayerWindow's Source URL before proceeding to play
        /// the video.
        /// </summary>
        private void HandleAudioSessionDeviceRemoved()
        {
            // Playback is stopped first so the play buttons come back. PlayVideo reopens the demo
            // regardless of the flag; the flag matters for PlayAudio, which otherwise plays
            // whatever the held player has open.
            if (VideoIsPlaying())
                PlayVideo(false);
            bForceReopenUrl = true;
        }

        private bool VideoIsPlaying()
        {
            // Playing state is inferred from btnDemoPlay being disabled. PlayVideo(true) and
            // PlayAudio(true) disable it, and PlayVideo(false), PlayAudio(false), PlaybackStopped,
            // PlaybackPaused and MediaEnded re-enable it. Any new path that starts playback has to
            // disable this button, or Unloaded and device removal will not stop the video.
            return !btnDemoPlay.IsEnabled;
        }
        #endregion

        #region EffectWindow
        private void CheckboxGotFocus(object sender, RoutedEventArgs e)
        {
            // Showing the effect window can move keyboard focus. The focused element is saved
            // first and given focus back if it was lost.
            IInputElement Temp = Keyboard.FocusedElement;
            ShowTHXEffect(sender, true);
            if (Temp != null && Temp != Keyboard.FocusedElement)
                Temp.Focus();	// Keep Focus
        }

        private void CheckboxLostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus only hides the effect; there is no focus to keep here.
            ShowTHXEffect(sender, false);
        }

        private void CheckboxMouseEnter(object sender, MouseEventArgs e)
        {
            // For Control senders the event is ignored unless the pointer lies within
            // 0..ActualWidth and 0..ActualHeight of the control. Example: on a control 120 wide, X
            // = -3 returns early. Senders that are not Controls skip this check.
            Control AsControl = sender as Control;
            if (AsControl != null)
            {
                // Mouse 的單位為 Device-Independent Unit ，這與 Window 中使用的 pixel 不同。
                Point pt = Mouse.GetPosition(AsControl);//Mouse 的單位為 Device-Independent Unit，這與 Window 中使用的 pixel 不同。
                if ((pt.X < 0 || pt.X > AsControl.ActualWidth) || (pt.Y < 0 || pt.Y > AsControl.ActualHeight))
                    return;
            }
            
            IInputElement Temp = Keyboard.FocusedElement;
            ShowTHXEffect(sender, true);
            if (Temp != null && Temp != Keyboard.FocusedElement)
                Temp.Focus();	// Keep Focus

        }

        private void CheckboxMouseLeave(object sender, MouseEventArgs e)
        {
            // Focus is restored on leave as well, since hiding the effect window can also move it.
            IInputElement Temp = Keyboard.FocusedElement;
            ShowTHXEffect(sender, false);
            if (Temp != null && Temp != Keyboard.FocusedElement)
                Temp.Focus();	// Keep Focus
        }

        /// <summary>
        /// Allocates our THX effects window if not already allocated.
        /// </summary>
        THXEffectWindow EffectWindow
        {
            // Created on first access, kept out of the taskbar and owned by the main window. It is
            // sized from gridTHXDemo's declared Width and Height rather than its ActualWidth and
            // ActualHeight.
            get
            {
                if (winTHXEffect == null)
                {
                    winTHXEffect = new THXEffectWindow();
                    winTHXEffect.ShowInTaskbar = false;
                    winTHXEffect.Owner = Application.Current.MainWindow;
                    winTHXEffect.SetWindowSize(gridTHXDemo.Width, gridTHXDemo.Height);
                }
                return winTHXEffect;
            }
        }

        /// <summary>
        /// Maps the sender to a feature by comparing it with that feature's slider, checkbox, grid,
        /// background image and label, plus the mode radios and grid for Smart Volume. A sender in
        /// none of the groups falls back to Surround.
        /// </summary>
        private void ShowTHXEffect(object sender, bool AShow)
        {
            if (AShow == true)
            {
                THXEffectControl.THXEffectMode EffectMode;
                if (sender == csldrSurround || sender == ckboxTHXSurround ||
                    sender == gridTHXSurround || sender == imgSurroundBkg || sender == txtTHXSurround)
                    EffectMode = THXEffectControl.THXEffectMode.THXEffectSurround;
                else if (sender == csldrCrystallizer || sender == ckboxTHXCrystallizer ||
                    sender == gridTHXCrystalizer || sender == imgCrystalizerBkg || sender == txtTHXCrystallizer)
                    EffectMode = THXEffectControl.THXEffectMode.THXEffectCrystalizer;
                else if (sender == csldrBass || sender == ckboxTHXBass ||
                    sender == gridTHXBass || sender == imgBassBkg || sender == txtTHXBass)
                    EffectMode = THXEffectControl.THXEffectMode.THXEffectBass;
                else if (sender == csldrDialogPlus || sender == ckboxTHXDialogPlus || sender == gridTHXDialogPlus ||
                    sender == imgDlgPlusBkg || sender == txtTHXDialogPlus)
                    EffectMode = THXEffectControl.THXEffectMode.THXEffectDialogPlus;
                else if (sender == csldrSmartVolume || sender == ckboxTHXSmartVolume || sender == gridTHXSmartVolume ||
                    sender == imgSmrtVolBkg || sender == txtTHXSmartVolume ||
                    sender == rbtnTHXSVNormal || sender == rbtnTHXSVLoud || sender == rbtnTHXSVNight ||
                    sender == gridTHXSVMode || sender == imgTHXSVModeBkgnd)
                    EffectMode = THXEffectControl.THXEffectMode.THXEffectSmartVolume;
                else
                    EffectMode = THXEffectControl.THXEffectMode.THXEffectSurround;

                // Update THX Effect position
                Point pt = gridTHXDemo.TranslatePoint(new Point(0, 0),
                    Application.Current.MainWindow);
                // TranslatePoint gives the grid's offset inside the main window, and adding the
                // window's Left and Top moves it to screen coordinates. Example: a grid at (20,80)
                // in a window at Left 300 and Top 200 is placed at (320,280).
                pt.X = pt.X + Application.Current.MainWindow.Left;
                pt.Y = pt.Y + Application.Current.MainWindow.Top;
                EffectWindow.SetWindowPosition(pt.X, pt.Y);

                // Show THX Effect
                EffectWindow.ShowWithTHXEffect(EffectMode);

                // FindResource throws if the storyboard key is missing from the page's resources.
                // The storyboard is started with this page as its container.
                Storyboard strybd = (Storyboard)this.FindResource("strybdShowTHXEffect");
                strybd.Begin(this);
            }
            else
            {
                Storyboard strybd = (Storyboard)this.FindResource("strybdHideTHXEffect");
                strybd.Begin(this);

                // The hide storyboard starts before the window's own hide animation.
                EffectWindow.HideWithAnimation();
            }
        }

        #endregion

        #region CheckBox click handler
        private void btnTHXPower_Click(object sender, RoutedEventArgs e)
        {
            // A Click handler runs on user clicks, not when the Update methods set the toggle
            // programmatically, so only user actions reach MalCtrl. A null IsChecked is written as
            // false.
            MalCtrl.SetParamBool(MeltazoControlID.THXMasterOnOff, btnTHXPower.IsChecked == true);
        }

        /// <summary>
        /// ckboxTHXSurround_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ckboxTHXSurround_Click(object sender, RoutedEventArgs e)
        {
            // Writes the user's choice; the Checked handler updates the local enablement and the
            // effect window separately.
            MalCtrl.SetParamBool(MeltazoControlID.THXSurroundEnable, ckboxTHXSurround.IsChecked == true);
        }

        /// <summary>
        /// ckboxTHXCrystallizer_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ckboxTHXCrystallizer_Click(object sender, RoutedEventArgs e)
        {
            MalCtrl.SetParamBool(MeltazoControlID.THXCrystalEnable, ckboxTHXCrystallizer.IsChecked == true);
        }

        /// <summary>
        /// ckboxTHXBass_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ckboxTHXBass_Click(object sender, RoutedEventArgs e)
        {
            MalCtrl.SetParamBool(MeltazoControlID.THXBassEnable, ckboxTHXBass.IsChecked == true);
        }

        /// <summary>
        /// ckboxTHXSmartVolume_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ckboxTHXSmartVolume_Click(object sender, RoutedEventArgs e)
        {
            MalCtrl.SetParamBool(MeltazoControlID.THXSmrtVolEnable, ckboxTHXSmartVolume.IsChecked == true);
        }

        /// <summary>
        /// ckboxTHXDialogPlus_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ckboxTHXDialogPlus_Click(object sender, RoutedEventArgs e)
        {
            MalCtrl.SetParamBool(MeltazoControlID.THXDlgPlusEnable, ckboxTHXDialogPlus.IsChecked == true);
        }
        #endregion

        #region CheckBox Checked handler
        private void ckboxTHXSurround_Checked(object sender, RoutedEventArgs e)
        {
            // winTHXEffect is null only before the constructor's first EffectWindow access. This
            // handler therefore does nothing until then, instead of creating the window.
            if (winTHXEffect == null)
                return;

            csldrSurround.IsEnabled = ckboxTHXSurround.IsChecked == true;
            imgSurroundBkg.IsEnabled = ckboxTHXSurround.IsChecked == true;
            EffectWindow.SetSurroundEnable(ckboxTHXSurround.IsChecked==true);
        }

        private void ckboxTHXCrystallizer_Checked(object sender, RoutedEventArgs e)
        {
            // Unlike the surround handler, this one goes through EffectWindow without a guard and
            // so creates the window if it does not exist yet.
            csldrCrystallizer.IsEnabled = ckboxTHXCrystallizer.IsChecked == true;
            imgCrystalizerBkg.IsEnabled = ckboxTHXCrystallizer.IsChecked == true;
            EffectWindow.SetCrystalizerEnable(ckboxTHXCrystallizer.IsChecked == true);
        }

        private void ckboxTHXBass_Checked(object sender, RoutedEventArgs e)
        {
            csldrBass.IsEnabled = ckboxTHXBass.IsChecked == true;
            imgBassBkg.IsEnabled = ckboxTHXBass.IsChecked == true;
            EffectWindow.SetXbassEnable(ckboxTHXBass.IsChecked == true);
        }

        private void ckboxTHXSmartVolume_Checked(object sender, RoutedEventArgs e)
        {
            gridTHXSVMode.IsEnabled = ckboxTHXSmartVolume.IsChecked == true;
            // Matches UpdateSmartVolume: the level slider is enabled only when Smart Volume is
            // checked and Normal mode is selected.
            csldrSmartVolume.IsEnabled = ckboxTHXSmartVolume.IsChecked == true && rbtnTHXSVNormal.IsChecked==true;
            imgSmrtVolBkg.IsEnabled = ckboxTHXSmartVolume.IsChecked == true;
            EffectWindow.SetSmartVolumeEnable(ckboxTHXSmartVolume.IsChecked == true);
            if (MeltazoUtil.IsInternalTest())
                gridTHXSVMode.IsEnabled = ckboxTHXSmartVolume.IsChecked == true;
        }

        private void ckboxTHXDialogPlus_Checked(object sender, RoutedEventArgs e)
        {
            csldrDialogPlus.IsEnabled = ckboxTHXDialogPlus.IsChecked == true;
            imgDlgPlusBkg.IsEnabled = ckboxTHXDialogPlus.IsChecked == true;
            EffectWindow.SetDialogPlusEnable(ckboxTHXDialogPlus.IsChecked == true);
        }
        #endregion

        #region Radio button
        /// <summary>
        /// Acts only if the current mode can be read. The selected radio gives the new mode (Loud,
        /// Night, otherwise Normal), and MalCtrl is written only when that differs. Example: stored
        /// Normal, user picks Loud, so the slider is disabled and Loud is written.
        /// </summary>
        private void rbtnTHXSVMode_Click(object sender, RoutedEventArgs e)
        {
            uint ParamVal;
            if (MalCtrl.GetParamInt(MeltazoControlID.THXSmrtVolMode, out ParamVal))
            {
                THX_DynamX_SVM_MODE Tmp;
                if (rbtnTHXSVLoud.IsChecked == true)
                {
                    Tmp = THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_LOUD;
                }
                else if (rbtnTHXSVNight.IsChecked == true)
                {
                    Tmp = THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NIGHT;
                }
                else
                {
                    Tmp = THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NORMAL;
                }
                csldrSmartVolume.IsEnabled = ((Tmp == THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NORMAL) &&
                    ckboxTHXSmartVolume.IsChecked == true);

                if ((uint)Tmp != ParamVal)
                {
                    MalCtrl.SetParamInt(MeltazoControlID.THXSmrtVolMode, (uint)Tmp);
                }
            }
        }
        #endregion

        #region csldr event handler
        private void csldrSurround_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            // Example: a slider value of 37 shows "37", writes 0.37 to MalCtrl unless a
            // programmatic pass is running, and sends 37 to the effect window.
            csldrSurround.ValueText = csldrSurround.Value.ToString();
            ChangedValue = (csldrSurround.Value / 100.0);
            
            if (!bUpdateUI)
                MalCtrl.SetParamDouble(MeltazoControlID.THXSurroundValue, ChangedValue);
            
            EffectWindow.SetSurroundLevel(csldrSurround.Value);
         }

        private void csldrCrystalizer_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            csldrCrystallizer.ValueText = csldrCrystallizer.Value.ToString();
            ChangedValue = (csldrCrystallizer.Value / 100.0);
            if (!bUpdateUI)
                MalCtrl.SetParamDouble(MeltazoControlID.THXCrystalValue, ChangedValue);
            EffectWindow.SetCrystalizerLevel(csldrCrystallizer.Value);
        }

        private void csldrBass_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            // Bass is written to MalCtrl unscaled, matching UpdateBass, which reads it back
            // without multiplying by 100.
            csldrBass.ValueText = csldrBass.Value.ToString();
            if (!bUpdateUI)
            {
                // On user changes the effect window gets the raw slider value.
                MalCtrl.SetParamDouble(MeltazoControlID.THXBassValue, csldrBass.Value);
                EffectWindow.SetXbassLevel(csldrBass.Value);
            }
            else
                EffectWindow.SetXbassLevel(csldrBass.Value / 100);
        }

        private void csldrDialogPlus_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            // Same pattern as surround: the text shows the percent and MalCtrl stores percent
            // divided by 100.
            csldrDialogPlus.ValueText = csldrDialogPlus.Value.ToString();
            ChangedValue = (csldrDialogPlus.Value / 100.0);
            if (!bUpdateUI)
                MalCtrl.SetParamDouble(MeltazoControlID.THXDlgPlusValue, ChangedValue);
            EffectWindow.SetDialogPlusLevel(csldrDialogPlus.Value);
        }

        private void csldrSmartVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            csldrSmartVolume.ValueText = csldrSmartVolume.Value.ToString();
            // Example: 80 on the slider stores 0.8 and sends 80 to the effect window.
            ChangedValue = (csldrSmartVolume.Value / 100.0);
            if (!bUpdateUI)
                MalCtrl.SetParamDouble(MeltazoControlID.THXSmrtVolValue, ChangedValue);
            EffectWindow.SetSmartVolumeLevel(csldrSmartVolume.Value);
        }
        #endregion

        #region Demo Grid Mouse Handlers
        private void gridTHXDemo_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering the demo area swaps the logo for the play image; leaving swaps them back.
            imgVideoPlayStop.Visibility = Visibility.Visible;
            imgTHXLogo.Visibility = Visibility.Collapsed;
        }

        private void gridTHXDemo_MouseLeave(object sender, MouseEventArgs e)
        {
            imgVideoPlayStop.Visibility = Visibility.Collapsed;
            imgTHXLogo.Visibility = Visibility.Visible;
        }

        private void gridTHXDemo_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the left button over the demo area always requests play, even if something
            // is already playing.
            PlayVideo(true);
        }

        private void ckboxPreviewGame_Checked(object sender, RoutedEventArgs e)
        {
            // An unchecked box stops the clip. A checked or null box clears the other two previews
            // first and then plays this clip.
            bool? bBtnChecked = (sender as CheckBox).IsChecked;
            if (bBtnChecked != null && bBtnChecked == false)
            {
                PlayAudio(false,GameDemoFileName);
            }
            else
            {
                // The other boxes are cleared before PlayAudio(true). If their handlers react by
                // calling PlayAudio(false), the shared player is stopped and released before this
                // clip fetches and opens it.
                ckboxPreviewMovie.IsChecked = false;
                ckboxPreviewMusic.IsChecked = false;
                PlayAudio(true, GameDemoFileName);
            }
        }

        private void ckboxPreviewMovie_Checked(object sender, RoutedEventArgs e)
        {
            bool? bBtnChecked = (sender as CheckBox).IsChecked;
            if (bBtnChecked != null && bBtnChecked == false)
            {
                PlayAudio(false, MovieDemoFileName);
            }
            else
            {
                // Same exclusive selection as the game preview: the other clips are cleared before
                // the movie clip plays.
                ckboxPreviewGame.IsChecked = false;
                ckboxPreviewMusic.IsChecked = false;
                PlayAudio(true, MovieDemoFileName);
            }
        }

        private void ckboxPreviewMusic_Checked(object sender, RoutedEventArgs e)
        {
            bool? bBtnChecked = (sender as CheckBox).IsChecked;
            if (bBtnChecked != null && bBtnChecked == false)
            {
                PlayAudio(false, MusicDemoFileName);
            }
            else
            {
                // Same exclusive selection: the other clips are cleared before the music clip
                // plays.
                ckboxPreviewGame.IsChecked = false;
                ckboxPreviewMovie.IsChecked = false;
                PlayAudio(true, MusicDemoFileName);
            }
        }

        /// <summary>
        /// Plays or stops one audio clip on the shared player. When no player is held, a fresh one
        /// is fetched and opens AudioFilePath. A player already held is reopened only after a
        /// device removal.
        /// </summary>
        private void PlayAudio(bool APlay, string AudioFilePath)
        {
            if (APlay == true)
            {
                if (winCTMPlayer == null)
                {
                    try
                    {
                        winCTMPlayer = CTSingleMediaPlayerMgr.GetCTMediaPlayerWindow();
                       
                        if (winCTMPlayer != null)
                        {

                            winCTMPlayer.RegisterCTMediaPlayerCallback(CTMediaPlayerCallback);

                            winCTMPlayer.OpenNewURL(AudioFilePath);
                            
                            bForceReopenUrl = false;

                            // A zero-sized player keeps the clip audio-only, with no video area
                            // drawn over the page.
                            winCTMPlayer.SetPlayerSize(0, 0);
                        }
                    }
                    catch
                    {
                        // A failed fetch returns before btnDemoPlay is disabled, so the page still
                        // reports nothing playing.
                        return;
                    }
                }

                if (winCTMPlayer != null)
                {
                    try
                    {
                        // After a device removal the source has to be reopened before Play can
                        // succeed.
                        if (bForceReopenUrl)
                        {
                            winCTMPlayer.OpenNewURL(AudioFilePath);
                            bForceReopenUrl = false;
                        }
                        // A clip counts as playing for VideoIsPlaying too, so unloading the page
                        // or a device removal stops it.
                        btnDemoPlay.IsEnabled = false;
                        winCTMPlayer.Play();
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                if (winCTMPlayer != null)
                {
                    winCTMPlayer.Stop();
                    // The reference is dropped on stop, so the next PlayAudio fetches the player
                    // again and opens its own file through OpenNewURL. Without this, a later clip
                    // would replay whatever the player last opened, because a held player is
                    // reopened only after device removal. The callback goes with it, as on
                    // unload, so the next PlayAudio registers it once.
                    winCTMPlayer.UnRegisterCTMediaPlayerCallback(CTMediaPlayerCallback);
                    winCTMPlayer = null;
                }
                // Re-enabling the button marks playback stopped for VideoIsPlaying.
                btnDemoPlay.IsEnabled = true;
           }
        }
        #endregion
    }
}
