/*
 * Controls the calibration page's per-speaker display. It clears highlights and adjust buttons,
 * switches the distance column between two sets of unit labels, and selects a speaker when its row
 * in the calibration data grid is clicked. The unit switch reads the speaker configuration from
 * MeltazoCtrl on each call and shows distance labels only for the channels that configuration
 * uses. A row click sets exactly one Reveal flag true to mark the selected speaker. While
 * isPlayPause is set, the click also moves the continuous test tone to that speaker. The hide
 * helpers only reset what is shown; they leave the Reveal flags and the test tone alone.
 */
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for CalibratorPage.xaml
    /// </summary>
    public partial class CalibratorPage : MeltazoPage
    {
        /// <summary>
        /// Sets every speaker's highlight grid to Hidden and gives the distance, feet and level
        /// labels the brush that bc converts from "Black". The subwoofer has no feet label, so only
        /// its distance and level labels are repainted. Hidden, unlike Collapsed, keeps each grid's
        /// layout space, so clearing a highlight does not make the page reflow.
        /// </summary>
        private void hideAllGridHighlightVisibility()
        {
            gridFL.Visibility = System.Windows.Visibility.Hidden;
            gridFR.Visibility = System.Windows.Visibility.Hidden;
            gridFCtr.Visibility = System.Windows.Visibility.Hidden;
            gridSL.Visibility = System.Windows.Visibility.Hidden;
            gridSR.Visibility = System.Windows.Visibility.Hidden;
            gridRL.Visibility = System.Windows.Visibility.Hidden;
            gridRR.Visibility = System.Windows.Visibility.Hidden;
            gridWoofer.Visibility = System.Windows.Visibility.Hidden;

            lblFLDistance.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;
            lblFLDistanceInFeet.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;
            lblFLLevel.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;

            lblFRDistance.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;
            lblFRDistanceInFeet.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;
            lblFRLevel.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;

            lblFCtrDistance.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;
            lblFCtrDistanceInFeet.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;
            lblFCtrLevel.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;

            lblSLDistance.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;
            lblSLDistanceInFeet.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;
            lblSLLevel.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;

            lblSRDistance.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;
            lblSRDistanceInFeet.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;
            lblSRLevel.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;

            lblRLDistance.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;
            lblRLDistanceInFeet.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;
            lblRLLevel.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;

            lblRRDistance.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;
            lblRRDistanceInFeet.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;
            lblRRLevel.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;

            lblWooferDistance.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;
            lblWooferLevel.Background = bc.ConvertFrom("Black") as System.Windows.Media.Brush;
        }

        /// <summary>
        /// Hides the seven speaker highlight images. This set has no subwoofer image, unlike the
        /// grid reset above, which includes gridWoofer.
        /// </summary>
        private void hideAllIMGHighlightVisibility()
        {
            imgSpeakerHighlightFL.Visibility = System.Windows.Visibility.Hidden;
            imgSpeakerHighlightFR.Visibility = System.Windows.Visibility.Hidden;
            imgSpeakerHighlightCenter.Visibility = System.Windows.Visibility.Hidden;
            imgSpeakerHighlightSL.Visibility = System.Windows.Visibility.Hidden;
            imgSpeakerHighlightSR.Visibility = System.Windows.Visibility.Hidden;
            imgSpeakerHighlightRL.Visibility = System.Windows.Visibility.Hidden;
            imgSpeakerHighlightRR.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Passes false for the same eight speaker images that the row-click handler passes true
        /// for, one call per image, covering the subwoofer as well as the seven other speakers.
        /// </summary>
        private void hideAllAddSubstractButtons()
        {
            RevealAddSubstractButtons(imgSpeakerFrontLeft, false);
            RevealAddSubstractButtons(imgSpeakerFrontRight, false);
            RevealAddSubstractButtons(imgSpeakerFrontCenter, false);
            RevealAddSubstractButtons(imgSpeakerMiddleLeft, false);
            RevealAddSubstractButtons(imgSpeakerMiddleRight, false);
            RevealAddSubstractButtons(imgSpeakerBackLeft, false);
            RevealAddSubstractButtons(imgSpeakerBackRight, false);
            RevealAddSubstractButtons(imgWoofer, false);
        }

        /// <summary>
        /// Index 0 selects the meter caption and index 1 the feet caption. Any other index changes
        /// nothing, including -1 when nothing is selected. Each helper first hides both label sets
        /// and then shows one. hideAllDisplayedFeetValue ends by showing the lblXXDistance labels
        /// used with the meter caption. hideAllDisplayedMeterValue ends by showing the
        /// lblXXDistanceInFeet labels used with the feet caption.
        /// </summary>
        private void cboxDistanceType_TextChanged(object sender, TextChangedEventArgs e)
        {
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
        }

        /// <summary>
        /// Hides all fourteen distance labels of the seven non-woofer speakers, then makes visible
        /// the InFeet label of each channel the current SpkConfig uses. Hiding everything first
        /// matters. Without it, labels shown for an earlier configuration or unit would stay
        /// visible. The woofer's labels are not touched here.
        /// </summary>
        private void hideAllDisplayedMeterValue()
        {
            lblFLDistance.Visibility = System.Windows.Visibility.Hidden;
            lblFRDistance.Visibility = System.Windows.Visibility.Hidden;
            lblFCtrDistance.Visibility = System.Windows.Visibility.Hidden;
            lblSLDistance.Visibility = System.Windows.Visibility.Hidden;
            lblSRDistance.Visibility = System.Windows.Visibility.Hidden;
            lblRLDistance.Visibility = System.Windows.Visibility.Hidden;
            lblRRDistance.Visibility = System.Windows.Visibility.Hidden;

            lblFLDistanceInFeet.Visibility = System.Windows.Visibility.Hidden;
            lblFRDistanceInFeet.Visibility = System.Windows.Visibility.Hidden;
            lblFCtrDistanceInFeet.Visibility = System.Windows.Visibility.Hidden;
            lblSLDistanceInFeet.Visibility = System.Windows.Visibility.Hidden;
            lblSRDistanceInFeet.Visibility = System.Windows.Visibility.Hidden;
            lblRLDistanceInFeet.Visibility = System.Windows.Visibility.Hidden;
            lblRRDistanceInFeet.Visibility = System.Windows.Visibility.Hidden;

            uint u;
            MeltazoCtrl.GetParamInt(MeltazoControlID.SpkConfig, out u);
            // Front left and right are shown for stereo, headphone and every value in the else-if,
            // since both branches set the same two labels. The center, side and rear sets below
            // are each drawn only from those same values. So a config outside these seven values
            // leaves every distance label hidden.
            if (u == MeltazoConst.CONFIG_STEREO || u == MeltazoConst.CONFIG_HEADPHONE)
            {
                lblFLDistanceInFeet.Visibility = System.Windows.Visibility.Visible;
                lblFRDistanceInFeet.Visibility = System.Windows.Visibility.Visible;
            }
            else if (u == MeltazoConst.CONFIG_QUADRAPHONIC ||
    u == 1077511 ||
    u == 258111 ||
    u == MeltazoConst.CONFIG_5POINT1 ||
    u == MeltazoConst.CONFIG_7POINT1)
            {
                lblFLDistanceInFeet.Visibility = System.Windows.Visibility.Visible;
                lblFRDistanceInFeet.Visibility = System.Windows.Visibility.Visible;
            }
            // These checks are independent ifs, not else-ifs, so one config value can turn on
            // several groups. For example, CONFIG_7POINT1 turns on front, center, side and rear labels,
            // while CONFIG_QUADRAPHONIC turns on front and rear but no center.
            if (u == 1077511 ||
    u == 258111 ||
    u == MeltazoConst.CONFIG_5POINT1 ||
    u == MeltazoConst.CONFIG_7POINT1)
            {
                // Center is shown for 1077511, 258111, 5.1 and 7.1, but not for quadraphonic,
                // stereo or headphone.
                lblFCtrDistanceInFeet.Visibility = System.Windows.Visibility.Visible;
            }
            if (u == MeltazoConst.CONFIG_5POINT1 || u == MeltazoConst.CONFIG_7POINT1)
            {
                lblSLDistanceInFeet.Visibility = System.Windows.Visibility.Visible;
                lblSRDistanceInFeet.Visibility = System.Windows.Visibility.Visible;
            }
            // Worked case: u equal to 258111 passes the front, center and rear checks but fails
            // the side check. So FL, FR, center, RL and RR become visible while SL and SR stay
            // hidden.
            if (u == MeltazoConst.CONFIG_QUADRAPHONIC ||
    u == 258111 ||
    u == MeltazoConst.CONFIG_7POINT1)
            {
                lblRLDistanceInFeet.Visibility = System.Windows.Visibility.Visible;
                lblRRDistanceInFeet.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Same logic as the method above with the two label sets swapped. The same SpkConfig rules
        /// decide which lblXXDistance labels become visible, and every InFeet label stays hidden.
        /// If a configuration's set of channels changes, both methods must be changed together, or
        /// the two units will show different speakers.
        /// </summary>
        private void hideAllDisplayedFeetValue()
        {
            lblFLDistance.Visibility = System.Windows.Visibility.Hidden;
            lblFRDistance.Visibility = System.Windows.Visibility.Hidden;
            lblFCtrDistance.Visibility = System.Windows.Visibility.Hidden;
            lblSLDistance.Visibility = System.Windows.Visibility.Hidden;
            lblSRDistance.Visibility = System.Windows.Visibility.Hidden;
            lblRLDistance.Visibility = System.Windows.Visibility.Hidden;
            lblRRDistance.Visibility = System.Windows.Visibility.Hidden;

            lblFLDistanceInFeet.Visibility = System.Windows.Visibility.Hidden;
            lblFRDistanceInFeet.Visibility = System.Windows.Visibility.Hidden;
            lblFCtrDistanceInFeet.Visibility = System.Windows.Visibility.Hidden;
            lblSLDistanceInFeet.Visibility = System.Windows.Visibility.Hidden;
            lblSRDistanceInFeet.Visibility = System.Windows.Visibility.Hidden;
            lblRLDistanceInFeet.Visibility = System.Windows.Visibility.Hidden;
            lblRRDistanceInFeet.Visibility = System.Windows.Visibility.Hidden;

            uint u;
            // The configuration is read fresh on every call, so the visible labels follow
            // SpkConfig as it is at the moment of the unit switch.
            MeltazoCtrl.GetParamInt(MeltazoControlID.SpkConfig, out u);
            if (u == MeltazoConst.CONFIG_STEREO || u == MeltazoConst.CONFIG_HEADPHONE)
            {
                lblFLDistance.Visibility = System.Windows.Visibility.Visible;
                lblFRDistance.Visibility = System.Windows.Visibility.Visible;
            }
            else if (u == MeltazoConst.CONFIG_QUADRAPHONIC ||
    u == 1077511 ||
    u == 258111 ||
    u == MeltazoConst.CONFIG_5POINT1 ||
    u == MeltazoConst.CONFIG_7POINT1)
            {
                lblFLDistance.Visibility = System.Windows.Visibility.Visible;
                lblFRDistance.Visibility = System.Windows.Visibility.Visible;
            }
            if (u == 1077511 ||
    u == 258111 ||
    u == MeltazoConst.CONFIG_5POINT1 ||
    u == MeltazoConst.CONFIG_7POINT1)
            {
                lblFCtrDistance.Visibility = System.Windows.Visibility.Visible;
            }
            if (u == MeltazoConst.CONFIG_5POINT1 || u == MeltazoConst.CONFIG_7POINT1)
            {
                lblSLDistance.Visibility = System.Windows.Visibility.Visible;
                lblSRDistance.Visibility = System.Windows.Visibility.Visible;
            }
            // Worked case: u equal to CONFIG_5POINT1 passes the front, center and side checks but
            // fails this rear check. So RL and RR stay hidden while the other five labels show.
            if (u == MeltazoConst.CONFIG_QUADRAPHONIC ||
    u == 258111 ||
    u == MeltazoConst.CONFIG_7POINT1)
            {
                lblRLDistance.Visibility = System.Windows.Visibility.Visible;
                lblRRDistance.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Maps the clicked element's Grid row to a speaker. Row 1 is the subwoofer, and rows 2 to
        /// 8 are FL, FR, center, SL, SR, RL and RR in that order. Grid.GetRow returns 0 for an
        /// element with no row set. Row 0 and any row above 8 match no branch, so such clicks
        /// change nothing.
        /// </summary>
        private void GridSpeakerCalibrationData_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            int i = Grid.GetRow(e.Source as System.Windows.UIElement);
            if (i == 1)
            {
                // Only while isPlayPause is set does the click touch the audio.
                // AllSpeakerStoppedTested runs first. Then the woofer image is set to its off-down
                // image, and the running test is stopped before a continuous test starts on the
                // LFE output. Keeping the stop before the start ends the previous speaker's test
                // before the new one begins.
                if (isPlayPause)
                {
                    AllSpeakerStoppedTested();
                    imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffDown");
                    ctSpeakers.StopSpeakersTest();
                    ctSpeakers.StartSpeakerTestContinuous((uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_LFE));
                }
                // These run whether or not the test is playing. Exactly one flag ends true, so the
                // selection moves to the subwoofer even when no tone is playing.
                // RevealAddSubstractButtons then shows this speaker's adjust buttons.
                RevealFL = false;
                RevealFR = false;
                RevealFCtr = false;
                RevealSL = false;
                RevealSR = false;
                RevealRL = false;
                RevealRR = false;
                RevealSubWoofer = true;
                RevealAddSubstractButtons(imgWoofer, true);
            }
            else if (i == 2)
            {
                // Row 2, front left: the same steps as the subwoofer branch, using
                // imgSpeakerFrontLeft, its off-down image and TESTOUTPUT_FL.
                if (isPlayPause)
                {
                    AllSpeakerStoppedTested();
                    imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffDown");
                    ctSpeakers.StopSpeakersTest();
                    ctSpeakers.StartSpeakerTestContinuous((uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_FL));
                }
                // RevealFL is the only flag set true; the other seven are cleared, so the
                // selection moves here from any earlier speaker.
                RevealFL = true;
                RevealFR = false;
                RevealFCtr = false;
                RevealSL = false;
                RevealSR = false;
                RevealRL = false;
                RevealRR = false;
                RevealSubWoofer = false;
                RevealAddSubstractButtons(imgSpeakerFrontLeft, true);
            }
            else if (i == 3)
            {
                // Row 3, front right: the same sequence with imgSpeakerFrontRight and
                // TESTOUTPUT_FR; only RevealFR ends true.
                if (isPlayPause)
                {
                    AllSpeakerStoppedTested();
                    imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffDown");
                    ctSpeakers.StopSpeakersTest();
                    ctSpeakers.StartSpeakerTestContinuous((uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_FR));
                }
                RevealFL = false;
                RevealFR = true;
                RevealFCtr = false;
                RevealSL = false;
                RevealSR = false;
                RevealRL = false;
                RevealRR = false;
                RevealSubWoofer = false;
                RevealAddSubstractButtons(imgSpeakerFrontRight, true);
            }
            else if (i == 4)
            {
                // Row 4, center: the same sequence with imgSpeakerFrontCenter and TESTOUTPUT_C;
                // only RevealFCtr ends true.
                if (isPlayPause)
                {
                    AllSpeakerStoppedTested();
                    imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDown");
                    ctSpeakers.StopSpeakersTest();
                    ctSpeakers.StartSpeakerTestContinuous((uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_C));
                }
                RevealFL = false;
                RevealFR = false;
                RevealFCtr = true;
                RevealSL = false;
                RevealSR = false;
                RevealRL = false;
                RevealRR = false;
                RevealSubWoofer = false;
                RevealAddSubstractButtons(imgSpeakerFrontCenter, true);
            }
            else if (i == 5)
            {
                // Row 5 maps to the SL flag and TESTOUTPUT_SL, but its image field is
                // imgSpeakerMiddleLeft. Grid row, flag, output and image must stay matched if rows
                // are reordered.
                if (isPlayPause)
                {
                    AllSpeakerStoppedTested();
                    imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDown");
                    ctSpeakers.StopSpeakersTest();
                    ctSpeakers.StartSpeakerTestContinuous((uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_SL));
                }
                RevealFL = false;
                RevealFR = false;
                RevealFCtr = false;
                RevealSL = true;
                RevealSR = false;
                RevealRL = false;
                RevealRR = false;
                RevealSubWoofer = false;
                RevealAddSubstractButtons(imgSpeakerMiddleLeft, true);
            }
            else if (i == 6)
            {
                // Row 6 maps to the SR flag, imgSpeakerMiddleRight and TESTOUTPUT_SR, in the same
                // order of steps as the rows above.
                if (isPlayPause)
                {
                    AllSpeakerStoppedTested();
                    imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDown");
                    ctSpeakers.StopSpeakersTest();
                    ctSpeakers.StartSpeakerTestContinuous((uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_SR));
                }
                RevealFL = false;
                RevealFR = false;
                RevealFCtr = false;
                RevealSL = false;
                RevealSR = true;
                RevealRL = false;
                RevealRR = false;
                RevealSubWoofer = false;
                RevealAddSubstractButtons(imgSpeakerMiddleRight, true);
            }
            else if (i == 7)
            {
                // Row 7 maps to the RL flag, imgSpeakerBackLeft and TESTOUTPUT_RL. The test is
                // stopped before the new continuous test starts, as in every branch.
                if (isPlayPause)
                {
                    AllSpeakerStoppedTested();
                    imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDown");
                    ctSpeakers.StopSpeakersTest();
                    ctSpeakers.StartSpeakerTestContinuous((uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_RL));
                }
                RevealFL = false;
                RevealFR = false;
                RevealFCtr = false;
                RevealSL = false;
                RevealSR = false;
                RevealRL = true;
                RevealRR = false;
                RevealSubWoofer = false;
                RevealAddSubstractButtons(imgSpeakerBackLeft, true);
            }
            else if (i == 8)
            {
                // Row 8, rear right, is the last row with a branch. A click on any row past it
                // falls through every check and leaves the Reveal flags and the test tone
                // unchanged.
                if (isPlayPause)
                {
                    AllSpeakerStoppedTested();
                    imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDown");
                    ctSpeakers.StopSpeakersTest();
                    ctSpeakers.StartSpeakerTestContinuous((uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_RR));
                }
                RevealFL = false;
                RevealFR = false;
                RevealFCtr = false;
                RevealSL = false;
                RevealSR = false;
                RevealRL = false;
                RevealRR = true;
                RevealSubWoofer = false;
                RevealAddSubstractButtons(imgSpeakerBackRight, true);
            }
        }
    }
}
