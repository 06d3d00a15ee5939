/*
 * Drives a WPF page that shows speaker icons on a canvas and lets the user calibrate each
 * speaker's level and distance through a MeltazoControl. The constructor stores the control, the
 * CTSpeakers tester and the main window. Page_Loaded does a one-time setup guarded by
 * isPageLoaded: it stops any speaker test, places the icons at the default distance, reads the
 * current levels and distances, and wires mouse handlers to the canvas and control images. After
 * that, UpdateFeature responds to control-change notifications by rereading levels or distances or
 * by refreshing the speaker display. Page_Unloaded stops a test that is still running.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for CalibratorPage.xaml
    /// </summary>
    ///
    public partial class CalibratorPage : MeltazoPage
    {
        #region Constructor
        /// <summary>
        /// InitializeComponent runs first so the named XAML elements exist before anything touches
        /// them. The three references are kept for the page's lifetime, and later handlers use them
        /// without null checks.
        /// </summary>
        public CalibratorPage(MeltazoControl malCtrl, CTSpeakers ctSpeakersTemp, MainWindow mainWinTemp)
        {
            InitializeComponent();
            MeltazoCtrl = malCtrl;
            ctSpeakers = ctSpeakersTemp;
            mainWin = mainWinTemp;
        }
        #endregion


        #region Declaration
        private const string RegKeyLongestDistance = "LongestDistance";
        private const string RegKeyFrontLeftDistance = "FLDistance";
        private const string RegKeyFrontRightDistance = "FRDistance";
        private const string RegKeyFrontCenterDistance = "FCtrDistance";
        private const string RegKeySideLeftDistance = "SLDistance";
        private const string RegKeySideRightDistance = "SRDistance";
        private const string RegKeyRearLeftDistance = "RLDistance";
        private const string RegKeyRearRightDistance = "RRDistance";

        private System.Windows.Media.BrushConverter bc = new System.Windows.Media.BrushConverter();
        private MeltazoControl MeltazoCtrl;

        /// <summary>
        /// Guards the one-time setup in Page_Loaded. Only the end of GoToSpeakerCalibrationPage
        /// sets it true, and Page_Unloaded does not clear it, so the event handlers are attached
        /// once per page instance.
        /// </summary>
        private bool isPageLoaded = false; // when page unload or loaded, off all feature
        /// <summary>
        /// Per-channel test-playback flags. AllSpeakerStoppedTested clears all eight together and
        /// also resets the icons to their off images.
        /// </summary>
        private bool PlayFL = false;
        private bool PlayFR = false;
        private bool PlayFCtr = false;
        private bool PlaySL = false;
        private bool PlaySR = false;
        private bool PlayRL = false;
        private bool PlayRR = false;
        private bool PlaySubWoofer = false;

        /// <summary>
        /// Per-channel reveal flags. Page_Loaded clears all eight, and GoToSpeakerCalibrationPage
        /// then sets only RevealFL, which matches the front-left panel it shows.
        /// </summary>
        private bool RevealFL = false;
        private bool RevealFR = false;
        private bool RevealFCtr = false;
        private bool RevealSL = false;
        private bool RevealSR = false;
        private bool RevealRL = false;
        private bool RevealRR = false;
        private bool RevealSubWoofer = false;

        private double canvasLeft = 0;
        private double canvasTop = 0;

        private System.Windows.Point mouseClick;

        // --> Distance for loudspeaker - used for max and min size
        //For the Top and Left Distance of loudspeaker - used for max and min size   

        //FL
        private double FLMinTop = 72;
        /// <summary>
        /// Each Min pair is a speaker's canvas position at the minimum distance, and each Max pair
        /// its position at the far end. FL moves from (top 72, left 80) to (21, 46), which is 51
        /// pixels up and 34 left.
        /// </summary>
        private double FLMinLeft = 80;
        private double FLMaxTop = 21;
        private double FLMaxLeft = 46;

        //FR
        private double FRMinTop = 72;
        private double FRMinLeft = 200;
        private double FRMaxTop = 21;
        private double FRMaxLeft = 234;

        //FCtr
        private double FCtrMinTop = 56;
        /// <summary>
        /// The centre speaker keeps left at 140 at both ends, so it only moves vertically. SL and
        /// SR below keep top at 120 and only move sideways.
        /// </summary>
        private double FCtrMinLeft = 140;
        private double FCtrMaxTop = 5;
        private double FCtrMaxLeft = 140;

        //SL
        private double SLMinTop = 120;
        private double SLMinLeft = 48;
        private double SLMaxTop = 120;
        /// <summary>
        /// A negative left value is allowed and places the icon past the canvas's left edge at the
        /// far end of the SL range.
        /// </summary>
        private double SLMaxLeft = -37;

        //SR
        private double SRMinTop = 120;
        private double SRMinLeft = 224;
        private double SRMaxTop = 120;
        private double SRMaxLeft = 309;

        //RL
        private double RLMinTop = 176;
        private double RLMinLeft = 80;
        /// <summary>
        /// Rear speakers move down as distance grows (top goes from 176 to 227), the vertical
        /// mirror of the front pair.
        /// </summary>
        private double RLMaxTop = 227;
        private double RLMaxLeft = 46;

        //RR
        private double RRMinTop = 176;
        private double RRMinLeft = 184;
        private double RRMaxTop = 227;
        private double RRMaxLeft = 218;

        //<-- Distance for loudspeaker


        public Thread DistanceCallBackThread;
        public Thread LevelCallBackThread;


        private System.Windows.Controls.Image SpeakerToMove;

        private bool isPlayPause = false;
        private bool isBtnContinuouslyPressed = false;
        private double topValue;
        private double leftValue;
        private float highestDistance;
        private Thread ThreadMouseDownIncreaseDistance;
        private string FeetValue = "";
        private double Left, Top;
        private int timer = 0;
        private bool isMouseUp = true;


        private CTSpeakers ctSpeakers;

        public bool isTestEnable = false;

        private MainWindow mainWin;

        private bool isPlayDemoFile = false;

        public bool isBtnTestSpeakerCalibration = false;

        #endregion 



        #region Event

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Playback is stopped only when the tester reports a test in progress. Because
            // isPageLoaded stays set, a later reload skips Page_Loaded's setup.
            if (ctSpeakers.SpeakerTesting())
            {
                StopTest();
            }
        }

		// to update meltazo control
		public override void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow)
		{
			// Notifications from any other group are ignored. IDs in these two groups that are not
			// listed below fall through the switch with no effect.
			if (AGroupID != MeltazoGroupID.SpeakerCalibrator && AGroupID != MeltazoGroupID.SpeakerHeadphone)
				return;

			switch (AID)
			{
				case MeltazoControlID.SpkCalibratorFrontLeftLevel:
				case MeltazoControlID.SpkCalibratorFrontRightLevel:
				case MeltazoControlID.SpkCalibratorFrontCenterLevel:
				case MeltazoControlID.SpkCalibratorLFELevel:
				case MeltazoControlID.SpkCalibratorRearLeftLevel:
				case MeltazoControlID.SpkCalibratorRearRightLevel:
				case MeltazoControlID.SpkCalibratorSurroundLeftLevel:
				case MeltazoControlID.SpkCalibratorSurroundRightLevel:
					{
						// A change to any single level rereads all eight levels rather than just
						// the one that changed.
						this.GetAllSpeakerLevel();
						break;
					}
				case MeltazoControlID.SpkCalibratorFrontLeftDelay:
				case MeltazoControlID.SpkCalibratorFrontRightDelay:
				case MeltazoControlID.SpkCalibratorFrontCenterDelay:
				case MeltazoControlID.SpkCalibratorLFEDelay:
				case MeltazoControlID.SpkCalibratorRearLeftDelay:
				case MeltazoControlID.SpkCalibratorRearRightDelay:
				case MeltazoControlID.SpkCalibratorSurroundLeftDelay:
				case MeltazoControlID.SpkCalibratorSurroundRightDelay:
					{
						// Likewise, a change to any single delay rereads every speaker distance.
						this.GetAllSpeakerDistance();
						break;
					}
				case MeltazoControlID.SpkConfig:
					{
						UInt32 SpkConfig;
						if (MeltazoCtrl.GetParamInt(MeltazoControlID.SpkConfig, out SpkConfig))
						{
							// The speaker display is refreshed only when SpkConfig differs from
							// CONFIG_HEADPHONE; if GetParamInt fails, nothing is refreshed.
							if (SpkConfig != MeltazoConst.CONFIG_HEADPHONE)
							{
								DisplaySelectedSpeaker();
							}
						}
						break;
					}
				// Invert changes are accepted for every channel but cause no update on this page.
				case MeltazoControlID.SpkCalibratorFrontLeftInvert:
					{
						break;
					}
				case MeltazoControlID.SpkCalibratorFrontRightInvert:
					{
						break;
					}
				case MeltazoControlID.SpkCalibratorFrontCenterInvert:
					{
						break;
					}
				case MeltazoControlID.SpkCalibratorLFEInvert:
					{
						break;
					}
				case MeltazoControlID.SpkCalibratorRearLeftInvert:
					{
						break;
					}
				case MeltazoControlID.SpkCalibratorRearRightInvert:
					{
						break;
					}
				case MeltazoControlID.SpkCalibratorSurroundLeftInvert:
					{
						break;
					}
				case MeltazoControlID.SpkCalibratorSurroundRightInvert:
					{
						break;
					}
			}
		}

		

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // This call runs on every load, including reloads after the one-time setup is already
            // done.
            DisplaySelectedSpeaker();

            if (!isPageLoaded)
            {
                // Icons and Play flags are reset and the tester is stopped before the reveal flags
                // are cleared and the positions reset, so setup starts from an idle state.
                AllSpeakerStoppedTested();

                ctSpeakers.StopSpeakersTest();

                isPageLoaded = false;

                RevealFL = false;
                RevealFR = false;
                RevealFCtr = false;
                RevealSL = false;
                RevealSR = false;
                RevealRL = false;
                RevealRR = false;
                RevealSubWoofer = false;

                // Set default speaker distance
                SetDefaultSpeakerDistance();

                // reveal ctrl bxae + prt speakers
                GoToSpeakerCalibrationPage();

                // Called again after the reset and GoToSpeakerCalibrationPage so the display is
                // refreshed against the new state.
                DisplaySelectedSpeaker();

                // mouse events for speaker canvasMoving children - main speaker image control (circles 7, sub1)
                foreach (System.Windows.Controls.Image img in this.CanvasSpeakerMoving.Children)
                {
                    // Preview events tunnel, so these handlers see presses, moves and releases
                    // before any bubbling handlers on the image. The foreach casts every canvas
                    // child to Image, so a non-Image child there would throw InvalidCastException.
                    img.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(MouseDown);
                    img.PreviewMouseMove += new System.Windows.Input.MouseEventHandler(MouseMove);
                    img.PreviewMouseUp += new System.Windows.Input.MouseButtonEventHandler(MouseUp);
                    img.LostMouseCapture += new System.Windows.Input.MouseEventHandler(LostMouseCapture);
                    img.MouseEnter += new System.Windows.Input.MouseEventHandler(this.ImageMouseEnter);
                    img.MouseLeave += new System.Windows.Input.MouseEventHandler(this.ImageMouseLeave);
                    img.Cursor = System.Windows.Input.Cursors.Arrow;
                }

                // mouse events for speaker calibration controls (right: controls, lvl, dist + buttons)
                foreach (Object obj in this.GridSpeakerCalibrationData.Children) // GridSpeakerCalibrationData
                {
                    // Only Image children get handlers; this type test skips any other element in
                    // the grid.
                    if (obj is System.Windows.Controls.Image)
                    {
                        // Do NOT use .TextBox Control; it can break focus and keyboard on some systems!!!
                        System.Windows.Controls.Image img = (System.Windows.Controls.Image)obj;
                        img.MouseDown += new System.Windows.Input.MouseButtonEventHandler(ControlMouseDown);
                        img.MouseUp += new System.Windows.Input.MouseButtonEventHandler(ControlMouseUp);
                        img.MouseEnter += new System.Windows.Input.MouseEventHandler(this.ControlMouseEnter);
                        img.MouseLeave += new System.Windows.Input.MouseEventHandler(this.ControlMouseLeave);
                    }
                }

            }
        }

        // only for Calibration no head/cruve test, change to Spk setup page to enable others
        private void GoToSpeakerCalibrationPage()
        {
            // Both test flags are cleared, which leaves the page in calibration-only mode.
            isBtnTestSpeakerCalibration = false;
            isTestEnable = false;

            // get current values
            GetAllSpeakerDistance();// distance
            GetAllSpeakerLevel();// level


            // show
            this.GridSpeakerCalibrationData.Visibility = Visibility.Visible;// center controls
            this.GridPlayPauseForSpeakerCalibration.Visibility = Visibility.Visible;// play/pause button
            this.rdbAllSpeaker.Visibility = Visibility.Visible;// group-1
            this.rdbSelectedSpeaker.Visibility = Visibility.Visible;// group-2

            // reveal add/sub buttons
            RevealAddSubstractButtons(this.imgSpeakerFrontLeft, true);
            // Front-left is the speaker focused at start: its add/subtract buttons, glow and panel
            // are shown, and RevealFL is set to match.
            imgSpeakerHighlightFL.Visibility = Visibility.Visible;// glow ball FL


            gridFL.Visibility = Visibility.Visible;// focus on 'front left'
            RevealFL = true;
            rdbAllSpeaker.IsChecked = true;// group ;
            cboxDistanceType.Visibility = Visibility.Visible;
            txtDistanceUnit.Visibility = Visibility.Visible;
            // Index 0 selects meters and index 1 feet, and the other unit's values are hidden. Any
            // other index leaves the label and both value sets unchanged.
            if (cboxDistanceType.SelectedIndex == 0)
            {
                lblDistance.Content = MeltazoUtil.GetResourceString("resStrDistanceInMeter");
                hideAllDisplayedFeetValue();
            }
            else if (cboxDistanceType.SelectedIndex == 1)
            {
                lblDistance.Content = MeltazoUtil.GetResourceString("resStrDistanceInFeet");
                hideAllDisplayedMeterValue();
            }

            // Setting this last marks the setup as done, so later Page_Loaded calls skip the reset
            // and the handler wiring.
            isPageLoaded = true;
        }

        public void AllSpeakerStoppedTested()
        {
            // Resets flags and icons only and does not stop audio; Page_Loaded calls
            // StopSpeakersTest separately right after it.
            PlayFL = false;
            PlayFR = false;
            PlayFCtr = false;
            PlaySL = false;
            PlaySR = false;
            PlayRL = false;
            PlayRR = false;
            PlaySubWoofer = false;

            imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffNormal");
            imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffNormal");
            imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffNormal");
            imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffNormal");
            imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffNormal");
            imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffNormal");
            imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffNormal");
            imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffNormal");
        }

        // places the speaker images at the default distance
        public void SetDefaultSpeakerDistance()
        {
            // FLSpeaker Position
            double calculateValue = (m_dDefaultDistanceValue - m_dMinDistance) / m_dDistanceLargeChange;
            // calculateValue is the number of large-change steps from the minimum distance, and
            // per step FL moves 3 pixels up and 2 left. With 5 steps, top becomes 72 - 15 = 57 and
            // left becomes 80 - 10 = 70. At 17 steps every speaker lands exactly on its Max
            // constants; for FL that is 72 - 51 = 21 and 80 - 34 = 46.
            imgSpeakerFrontLeft.SetValue(Canvas.TopProperty, FLMinTop - (calculateValue * 3));
            imgSpeakerFrontLeft.SetValue(Canvas.LeftProperty, FLMinLeft - (calculateValue * 2));

            // FRSpeaker Position
            calculateValue = (m_dDefaultDistanceValue - m_dMinDistance) / m_dDistanceLargeChange;
            imgSpeakerFrontRight.SetValue(Canvas.TopProperty, FRMinTop - (calculateValue * 3));
            // FR mirrors FL horizontally, so left grows by 2 per step: 17 steps take it from 200
            // to 234.
            imgSpeakerFrontRight.SetValue(Canvas.LeftProperty, FRMinLeft + (calculateValue * 2));

            // FCtr Speaker Position
            calculateValue = (m_dDefaultDistanceValue - m_dMinDistance) / m_dDistanceLargeChange;
            // Only top is set for the centre speaker, which matches its fixed left bound of 140.
            imgSpeakerFrontCenter.SetValue(Canvas.TopProperty, FCtrMinTop - (calculateValue * 3));

            // SL Speaker Position
            calculateValue = (m_dDefaultDistanceValue - m_dMinDistance) / m_dDistanceLargeChange;
            // Side speakers move 5 pixels per step and only horizontally, so 17 steps take SL from
            // 48 to -37 and SR from 224 to 309.
            imgSpeakerMiddleLeft.SetValue(Canvas.LeftProperty, SLMinLeft - (calculateValue * 5));

            // SR Speaker Position
            calculateValue = (m_dDefaultDistanceValue - m_dMinDistance) / m_dDistanceLargeChange;
            imgSpeakerMiddleRight.SetValue(Canvas.LeftProperty, SRMinLeft + (calculateValue * 5));

            // RL Speaker Position
            calculateValue = (m_dDefaultDistanceValue - m_dMinDistance) / m_dDistanceLargeChange;
            // Rear speakers move down, so top grows by 3 per step instead of shrinking: 17 steps
            // give 176 + 51 = 227.
            imgSpeakerBackLeft.SetValue(Canvas.TopProperty, RLMinTop + (calculateValue * 3));
            imgSpeakerBackLeft.SetValue(Canvas.LeftProperty, RLMinLeft - (calculateValue * 2));

            // RR Speaker Position
            calculateValue = (m_dDefaultDistanceValue - m_dMinDistance) / m_dDistanceLargeChange;
            imgSpeakerBackRight.SetValue(Canvas.TopProperty, RRMinTop + (calculateValue * 3));
            imgSpeakerBackRight.SetValue(Canvas.LeftProperty, RRMinLeft + (calculateValue * 2));
        }


        #endregion
    }
}
