/*
 * Drives the speaker diagram on the calibrator page: mouse-leave and mouse-press handling on the
 * eight speaker images, starting and stopping continuous test tones, and showing only the speakers
 * the current configuration contains. A press on a speaker image makes it the single revealed
 * speaker, and if a selected-speaker test is running, the tone moves to that speaker's output. The
 * Test/Stop button starts either an all-speaker test or a test on whichever speaker is revealed,
 * and a second click stops either one through StopTest, which also restores the playback effects
 * turned off at start. Mouse leave hides the highlight and grid of any speaker that is not
 * revealed, and resets its picture only when no speaker is playing. The Reveal and Play flags,
 * together with isPlayPause, isPlayDemoFile and isTestEnable, are the state these handlers share.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for CalibratorPage.xaml
    /// </summary>
    public partial class CalibratorPage : MeltazoPage
    {
        /// <summary>
        /// Does nothing while isTestEnable is set. Otherwise it finds the image the pointer left
        /// and, unless that speaker is the revealed one, hides its highlight and grid and resets
        /// its label backgrounds, so the selected speaker stays marked after the pointer moves
        /// away. The (Image) casts assume the handler is attached only to Image elements; any other
        /// sender throws InvalidCastException.
        /// </summary>
        private void ImageMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!isTestEnable)
            {
                // Each speaker is matched by reference against the sender, so a sender that is
                // none of the eight images changes nothing.
                if ((Image)sender == imgSpeakerFrontLeft)
                {
                    if (!RevealFL)
                    {
                        imgSpeakerHighlightFL.Visibility          = Visibility.Hidden;
                        gridFL.Visibility                         = Visibility.Hidden;
                        lblFLDistance.Background                  = (Brush)bc.ConvertFrom("Black");
                        lblFLDistanceInFeet.Background            = (Brush)bc.ConvertFrom("Black");
                        lblFLLevel.Background                     = (Brush)bc.ConvertFrom("Black");
                    }
                }

                if ((Image)sender == imgSpeakerFrontRight)
                {
                    if (!RevealFR)
                    {
                        imgSpeakerHighlightFR.Visibility          = Visibility.Hidden;
                        gridFR.Visibility                         = Visibility.Hidden;
                        lblFRDistance.Background                  = (Brush)bc.ConvertFrom("Black");
                        lblFRDistanceInFeet.Background            = (Brush)bc.ConvertFrom("Black");
                        lblFRLevel.Background                     = (Brush)bc.ConvertFrom("Black");
                    }
                }
            
                if ((Image)sender == imgSpeakerFrontCenter)
                {
                    if (!RevealFCtr)
                    {
                        imgSpeakerHighlightCenter.Visibility      = Visibility.Hidden;
                        gridFCtr.Visibility                       = Visibility.Hidden;
                        lblFCtrDistance.Background                = (Brush)bc.ConvertFrom("Black");
                        lblFCtrDistanceInFeet.Background          = (Brush)bc.ConvertFrom("Black");
                        lblFCtrLevel.Background                   = (Brush)bc.ConvertFrom("Black");
                    }
                }

                if ((Image)sender == imgSpeakerMiddleLeft)
                {
                    if (!RevealSL)
                    {
                        imgSpeakerHighlightSL.Visibility          = Visibility.Hidden;
                        gridSL.Visibility                         = Visibility.Hidden;
                        lblSLDistance.Background                  = (Brush)bc.ConvertFrom("Black");
                        lblSLDistanceInFeet.Background            = (Brush)bc.ConvertFrom("Black");
                        lblSLLevel.Background                     = (Brush)bc.ConvertFrom("Black");
                    }
                }

                if ((Image)sender == imgSpeakerMiddleRight)
                {
                    if (!RevealSR)
                    {
                        imgSpeakerHighlightSR.Visibility          = Visibility.Hidden;
                        gridSR.Visibility                         = Visibility.Hidden;
                        lblSRDistance.Background                  = (Brush)bc.ConvertFrom("Black");
                        lblSRDistanceInFeet.Background            = (Brush)bc.ConvertFrom("Black");
                        lblSRLevel.Background                     = (Brush)bc.ConvertFrom("Black");
                    }
                }

                if ((Image)sender == imgSpeakerBackLeft)
                {
                    if (!RevealRL)
                    {
                        imgSpeakerHighlightRL.Visibility          = Visibility.Hidden;
                        gridRL.Visibility                         = Visibility.Hidden;
                        lblRLDistance.Background                  = (Brush)bc.ConvertFrom("Black");
                        lblRLDistanceInFeet.Background            = (Brush)bc.ConvertFrom("Black");
                        lblRLLevel.Background                     = (Brush)bc.ConvertFrom("Black");
                    }
                }

                if ((Image)sender == imgSpeakerBackRight)
                {
                    if (!RevealRR)
                    {
                        imgSpeakerHighlightRR.Visibility          = Visibility.Hidden;
                        gridRR.Visibility                         = Visibility.Hidden;
                        lblRRDistance.Background                  = (Brush)bc.ConvertFrom("Black");
                        lblRRDistanceInFeet.Background            = (Brush)bc.ConvertFrom("Black");
                        lblRRLevel.Background                     = (Brush)bc.ConvertFrom("Black");
                    }
                }
            
                // The subwoofer block has no highlight image and no distance-in-feet label, so
                // only its grid and two labels are reset.
                if ((Image)sender == imgWoofer)
                {
                    if (!RevealSubWoofer)
                    {
                        gridWoofer.Visibility                     = Visibility.Hidden;
                        lblWooferDistance.Background              = (Brush)bc.ConvertFrom("Black");
                        lblWooferLevel.Background                 = (Brush)bc.ConvertFrom("Black");
                    }
                }

                // The picture is reset to its normal off image only when no Play flag is set.
                // While any tone is playing, leaving an image changes no picture, so the playing
                // speaker's pressed picture is kept; for example, with PlayFR true, leaving
                // imgSpeakerFrontLeft skips this whole block.
                if((!(PlayFL))&&(!(PlayFR))&&(!(PlayFCtr))&&(!(PlaySL))&&(!(PlaySR))&&(!(PlayRL))&&(!(PlayRR))&&(!(PlaySubWoofer)))
                {
                    if ((Image)sender == imgSpeakerFrontLeft)
                    {
                        if (!PlayFL) { imgSpeakerFrontLeft.Source                 = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffNormal"); }
                    }
                    if ((Image)sender == imgSpeakerFrontRight)
                    {
                        if (!PlayFR) { imgSpeakerFrontRight.Source                = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffNormal"); }
                    }
                    if ((Image)sender == imgSpeakerFrontCenter)
                    {
                        if (!PlayFCtr) imgSpeakerFrontCenter.Source               = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffNormal");
                    }
                    if ((Image)sender == imgSpeakerMiddleLeft)
                    {
                        if (!PlaySL) imgSpeakerMiddleLeft.Source                  = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffNormal");
                    }
                    if ((Image)sender == imgSpeakerMiddleRight)
                    {
                        if (!PlaySR) imgSpeakerMiddleRight.Source                 = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffNormal");
                    }
                    if ((Image)sender == imgSpeakerBackLeft)
                    {
                        if (!PlayRL) imgSpeakerBackLeft.Source                    = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffNormal");
                    }
                    if ((Image)sender == imgSpeakerBackRight)
                    {
                        if (!PlayRR) imgSpeakerBackRight.Source                   = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffNormal");
                    }
                    if ((Image)sender == imgWoofer)
                    {
                        if (!PlaySubWoofer) imgWoofer.Source                      = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffNormal");
                    }
                }
            }
        }

        /// <summary>
        /// Ignored while isTestEnable is set. Otherwise it records where the press happened, makes
        /// the pressed speaker the only revealed one, and, when a selected-speaker test is running
        /// (isPlayPause), moves the tone to that speaker.
        /// </summary>
        private void MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!isTestEnable)
            {
                // GetPosition(null) gives the point relative to the root element, and
                // Canvas.GetLeft/GetTop return NaN if the image has no Left/Top set. These go into
                // page fields, and the mouse is then captured so that later mouse events go to
                // this image.
                mouseClick = e.GetPosition(null);
                canvasLeft = Canvas.GetLeft((Image)(sender));
                canvasTop  = Canvas.GetTop((Image)(sender));
                ((Image)(sender)).CaptureMouse();

                // An else-if chain, so only the matching image's branch runs; a sender that
                // matches none leaves the Reveal flags unchanged.
                if ((Image)sender == imgSpeakerFrontLeft)
                {
                    // With a selected-speaker test already running, the tone follows the click.
                    // The stop helper runs first, then this speaker's Play flag is set, the
                    // current test is stopped, the pressed picture is shown and a continuous test
                    // starts on this speaker's output. If no test is running, the press only
                    // changes which speaker is revealed.
                    if (isPlayPause)
                    {
                        AllSpeakerStoppedTested();
                        PlayFL = true;
                        // The stop call comes before the start call, so the previous speaker's
                        // test is stopped before the new output is started.
                        ctSpeakers.StopSpeakersTest();                        
                        imgSpeakerFrontLeft.Source    = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffDown");
                        ctSpeakers.StartSpeakerTestContinuous((uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_FL));
                    }

                    // All eight Reveal flags are assigned in every branch, so exactly one is true
                    // after any matched press. The button handler and ImageMouseLeave both read
                    // them to find the selected speaker.
                    RevealFL = true; RevealFR = false; RevealFCtr = false; RevealSL = false; RevealSR = false; RevealRL = false; RevealRR = false; RevealSubWoofer = false;
                    // Called after the flags are assigned, so it runs with the new selection
                    // already in place.
                    RevealAddSubstractButtons(sender, true);
                }

                else if ((Image)sender == imgSpeakerFrontRight)
                {
                    if (isPlayPause)
                    {
                        AllSpeakerStoppedTested();
                        PlayFR = true;
                        ctSpeakers.StopSpeakersTest();                        
                        imgSpeakerFrontRight.Source   = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffDown");
                        ctSpeakers.StartSpeakerTestContinuous((uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_FR));
                    }
                    
                    RevealFL = false; RevealFR = true; RevealFCtr = false; RevealSL = false; RevealSR = false; RevealRL = false; RevealRR = false; RevealSubWoofer = false;
                    RevealAddSubstractButtons(sender, true);
                }

                else if ((Image)sender == imgSpeakerFrontCenter)
                {
                    if (isPlayPause)
                    {
                        AllSpeakerStoppedTested();
                        PlayFCtr = true;
                        ctSpeakers.StopSpeakersTest();                        
                        imgSpeakerFrontCenter.Source  = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDown");
                        ctSpeakers.StartSpeakerTestContinuous((uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_C));     
                    }
                    
                    RevealFL = false; RevealFR = false; RevealFCtr = true; RevealSL = false; RevealSR = false; RevealRL = false; RevealRR = false; RevealSubWoofer = false;
                    RevealAddSubstractButtons(sender, true);
                }

                else if ((Image)sender == imgSpeakerMiddleLeft)
                {
                    if (isPlayPause)
                    {
                        AllSpeakerStoppedTested();
                        PlaySL = true;
                        ctSpeakers.StopSpeakersTest();                        
                        imgSpeakerMiddleLeft.Source   = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDown");
                        ctSpeakers.StartSpeakerTestContinuous((uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_SL));       
                    }
                    
                    RevealFL = false; RevealFR = false; RevealFCtr = false; RevealSL = true; RevealSR = false; RevealRL = false; RevealRR = false; RevealSubWoofer = false;
                    RevealAddSubstractButtons(sender, true);
                }


                else if ((Image)sender == imgSpeakerMiddleRight)
                {
                    if (isPlayPause)
                    {
                        AllSpeakerStoppedTested();
                        PlaySR = true;
                        ctSpeakers.StopSpeakersTest();                        
                        imgSpeakerMiddleRight.Source  = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDown");
                        ctSpeakers.StartSpeakerTestContinuous((uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_SR));
                    }

                    RevealFL = false; RevealFR = false; RevealFCtr = false; RevealSL = false; RevealSR = true; RevealRL = false; RevealRR = false; RevealSubWoofer = false;
                    RevealAddSubstractButtons(sender, true);
                }

                else if ((Image)sender == imgSpeakerBackLeft)
                {
                    if (isPlayPause)
                    {
                        AllSpeakerStoppedTested();
                        PlayRL = true;
                        ctSpeakers.StopSpeakersTest();                        
                        imgSpeakerBackLeft.Source     = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDown");
                        ctSpeakers.StartSpeakerTestContinuous((uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_RL)); 
                    }
                    
                    RevealFL = false; RevealFR = false; RevealFCtr = false; RevealSL = false; RevealSR = false; RevealRL = true; RevealRR = false; RevealSubWoofer = false;
                    RevealAddSubstractButtons(sender, true);
                }

                else if ((Image)sender == imgSpeakerBackRight)
                {
                    if (isPlayPause)
                    {
                        AllSpeakerStoppedTested();
                        PlayRR = true;
                        ctSpeakers.StopSpeakersTest();                        
                        imgSpeakerBackRight.Source    = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDown");
                        ctSpeakers.StartSpeakerTestContinuous((uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_RR)); 
                    }
                    
                    RevealFL = false; RevealFR = false; RevealFCtr = false; RevealSL = false; RevealSR = false; RevealRL = false; RevealRR = true; RevealSubWoofer = false;
                    RevealAddSubstractButtons(sender, true);
                }

                else if ((Image)sender == imgWoofer)
                {
                    if (isPlayPause)
                    {
                        AllSpeakerStoppedTested();
                        PlaySubWoofer = true;
                        ctSpeakers.StopSpeakersTest();                        
                        imgWoofer.Source              = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffDown");
                        // The subwoofer maps to TESTOUTPUT_LFE, and the front centre to
                        // TESTOUTPUT_C.
                        ctSpeakers.StartSpeakerTestContinuous((uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_LFE));
                    }

                    RevealFL = false; RevealFR = false; RevealFCtr = false; RevealSL = false; RevealSR = false; RevealRL = false; RevealRR = false; RevealSubWoofer = true;
                    RevealAddSubstractButtons(sender, true);
                }
            }
        }
                     

        /// <summary>
        /// Works as a toggle. With neither isPlayPause nor isPlayDemoFile set, it starts a test
        /// according to the radio buttons; otherwise it calls StopTest.
        /// </summary>
        private void btnPlayPauseForSpeakerCalibration_Click(object sender, RoutedEventArgs e)
        {
            // Stays 0 if no Reveal flag is set, and in that case 0 is what the selected-speaker
            // path passes to StartSpeakerTestContinuous.
            uint radioSelect = 0;

            if ((!isPlayPause)&&(!isPlayDemoFile)) 
            {
                // Effects are turned off before either radio branch runs, even when neither radio
                // is checked. TurnOnAllPlaybackEffect in StopTest is the matching call.
                ctSpeakers.TurnOffAllPlaybackEffect(MeltazoCtrl, mainWin);

                // IsChecked is bool?, so comparing with true treats null as unchecked. The
                // all-speaker path passes the fixed value 0x08000000u and disables the
                // selected-speaker radio so the mode cannot be switched mid-test. It marks the run
                // with isPlayDemoFile, not isPlayPause, so MouseDown does not move this tone.
                if (rdbAllSpeaker.IsChecked == true)
                {
                    ctSpeakers.StartSpeakerTestContinuous(0x08000000u);
                    btnPlayPauseForSpeakerCalibration.Content = MeltazoUtil.GetResourceString("resStrStop");
                    rdbSelectedSpeaker.IsEnabled              = false;
                    isPlayDemoFile                            = true;
                   
                }

                // Each Reveal flag that is set gives its image the pressed picture and sets its
                // Play flag. The ifs are not exclusive: if several flags were set, each speaker
                // would be marked and radioSelect would keep the last match, with the subwoofer
                // checked last. Because MouseDown leaves exactly one flag set, normally a single
                // speaker matches.
                if (rdbSelectedSpeaker.IsChecked == true)
                {
                    // Example: after a press on imgSpeakerMiddleRight only RevealSR is true, so
                    // only the SR line runs, setting PlaySR, showing the SR pressed picture and
                    // leaving radioSelect as TESTOUTPUT_SR.
                    if (RevealFL)   { imgSpeakerFrontLeft.Source                 = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffDown");    PlayFL     = true; radioSelect = (uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_FL); }
                    if (RevealFR)   { imgSpeakerFrontRight.Source                = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffDown");    PlayFR     = true; radioSelect = (uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_FR); }
                    if (RevealFCtr) { imgSpeakerFrontCenter.Source               = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDown");   PlayFCtr    = true; radioSelect = (uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_C); }
                    if (RevealSL)   { imgSpeakerMiddleLeft.Source                = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDown");    PlaySL     = true; radioSelect = (uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_SL); }
                    if (RevealSR)   { imgSpeakerMiddleRight.Source               = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDown");    PlaySR     = true; radioSelect = (uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_SR); }
                    if (RevealRL)   { imgSpeakerBackLeft.Source                  = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDown");    PlayRL     = true; radioSelect = (uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_RL); }
                    if (RevealRR)   { imgSpeakerBackRight.Source                 = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDown");    PlayRR     = true; radioSelect = (uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_RR); }
                    if (RevealSubWoofer) {imgWoofer.Source                       = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffDown"); PlaySubWoofer = true; radioSelect = (uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_LFE); }

                    // One continuous test starts on the chosen output. isPlayPause then tells
                    // MouseDown to move the tone when another speaker is pressed, and the
                    // all-speaker radio stays disabled until StopTest.
                    ctSpeakers.StartSpeakerTestContinuous(radioSelect);
                    btnPlayPauseForSpeakerCalibration.Content                    = MeltazoUtil.GetResourceString("resStrStop");
                    rdbAllSpeaker.IsEnabled                                      = false;
                    isPlayPause                                                  = true;
                   
                }
                // Set whenever the start branch runs, even if neither radio button is checked and
                // no tone was started.
                isBtnTestSpeakerCalibration = true;
            }
            else
            {
                // Reached while either kind of test is running, so the same button stops both.
                StopTest();
            }
        }

        /// <summary>
        /// Reverses what the start branch set. It stops the tone, restores the button caption,
        /// re-enables both radio buttons and clears the three test flags. It does not check whether
        /// a test is running, so any caller gets the same full reset.
        /// </summary>
        public void StopTest()
        {
            AllSpeakerStoppedTested();
            ctSpeakers.StopSpeakersTest();
            btnPlayPauseForSpeakerCalibration.Content = MeltazoUtil.GetResourceString("resStrTest");
            rdbAllSpeaker.IsEnabled = true;
            rdbSelectedSpeaker.IsEnabled = true;
            isPlayPause = false;
            isPlayDemoFile = false;
            isBtnTestSpeakerCalibration = false;
            // Effects are turned back on last, after the tone has been stopped.
            ctSpeakers.TurnOnAllPlaybackEffect(MeltazoCtrl, mainWin);
        }


        /// <summary>
        /// Hides every speaker's labels, image and caption and the ctSpeakers buttons, reads the
        /// speaker configuration once, then shows the controls of each speaker the configuration
        /// contains. Hiding everything first keeps a speaker that is no longer in the configuration
        /// from staying visible after an earlier call. Visibility.Hidden keeps each element's
        /// layout space, so the diagram does not shift.
        /// </summary>
        private void DisplaySelectedSpeaker()
        {
            lblFLDistance.Visibility      = Visibility.Hidden;
            lblFRDistance.Visibility      = Visibility.Hidden;
            lblFCtrDistance.Visibility    = Visibility.Hidden;
            lblSLDistance.Visibility      = Visibility.Hidden;
            lblSRDistance.Visibility      = Visibility.Hidden;
            lblRLDistance.Visibility      = Visibility.Hidden;
            lblRRDistance.Visibility      = Visibility.Hidden;
            lblWooferDistance.Visibility  = Visibility.Hidden;

            // There is no distance-in-feet label for the subwoofer, and none of these labels is
            // made visible again in this method.
            lblFLDistanceInFeet.Visibility = Visibility.Hidden;
            lblFRDistanceInFeet.Visibility = Visibility.Hidden;
            lblFCtrDistanceInFeet.Visibility = Visibility.Hidden;
            lblSLDistanceInFeet.Visibility = Visibility.Hidden;
            lblSRDistanceInFeet.Visibility = Visibility.Hidden;
            lblRLDistanceInFeet.Visibility = Visibility.Hidden;
            lblRRDistanceInFeet.Visibility = Visibility.Hidden;

            lblFLLevel.Visibility         = Visibility.Hidden;
            lblFRLevel.Visibility         = Visibility.Hidden;
            lblFCtrLevel.Visibility       = Visibility.Hidden;
            lblSLLevel.Visibility         = Visibility.Hidden;
            lblSRLevel.Visibility         = Visibility.Hidden;
            lblRLLevel.Visibility         = Visibility.Hidden;
            lblRRLevel.Visibility         = Visibility.Hidden;
            lblWooferLevel.Visibility     = Visibility.Hidden;

            imgSpeakerFrontLeft.Visibility    = Visibility.Hidden;
            imgSpeakerFrontRight.Visibility   = Visibility.Hidden;
            imgSpeakerFrontCenter.Visibility  = Visibility.Hidden;
            imgSpeakerMiddleLeft.Visibility   = Visibility.Hidden;
            imgSpeakerMiddleRight.Visibility  = Visibility.Hidden;
            imgSpeakerBackLeft.Visibility     = Visibility.Hidden;
            imgSpeakerBackRight.Visibility    = Visibility.Hidden;
            imgWoofer.Visibility              = Visibility.Hidden;

            lblTextFrontLeft.Visibility       = Visibility.Hidden;
            lblTextFrontRight.Visibility      = Visibility.Hidden;
            lblTextFrontCenter.Visibility     = Visibility.Hidden;
            lblTextSideLeft.Visibility        = Visibility.Hidden;
            lblTextSideRight.Visibility       = Visibility.Hidden;
            lblTextRearLeft.Visibility        = Visibility.Hidden;
            lblTextRearRight.Visibility       = Visibility.Hidden;
            lblTextWoofer.Visibility          = Visibility.Hidden;

            ctSpeakers.btnSpkFL.Visibility    = Visibility.Hidden;
            ctSpeakers.btnSpkFR.Visibility    = Visibility.Hidden;
            ctSpeakers.btnSpkCtr.Visibility   = Visibility.Hidden;
            ctSpeakers.btnSpkSL.Visibility    = Visibility.Hidden;
            ctSpeakers.btnSpkSR.Visibility    = Visibility.Hidden;
            ctSpeakers.btnSpkRL.Visibility    = Visibility.Hidden;
            ctSpeakers.btnSpkRR.Visibility    = Visibility.Hidden;
            // btnSpkBC is hidden here, and no branch below shows it.
            ctSpeakers.btnSpkBC.Visibility    = Visibility.Hidden;
            ctSpeakers.btnSpkSub.Visibility   = Visibility.Hidden;

            uint spkConfig;
            // This one value drives every visibility check below.
            MeltazoCtrl.GetParamInt(MeltazoControlID.SpkConfig, out spkConfig);

            imgHuman.Source                   = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHuman");

            // The built-in case shows only front left and front right. It is not exclusive with
            // the checks below, which run regardless, so a value that also passes HasSpeakerConfig
            // for other speakers shows those too.
            if (spkConfig == MeltazoConst.CONFIG_BUILDIN)
            {
                lblFLDistance.Visibility  = Visibility.Visible;
                lblFRDistance.Visibility  = Visibility.Visible;
                lblFLLevel.Visibility     = Visibility.Visible;
                lblFRLevel.Visibility     = Visibility.Visible;
                ctSpeakers.btnSpkFL.Visibility = Visibility.Visible;
                ctSpeakers.btnSpkFR.Visibility = Visibility.Visible;
                lblTextFrontLeft.Visibility = Visibility.Visible;
                lblTextFrontRight.Visibility = Visibility.Visible;

                imgSpeakerFrontLeft.Visibility  = Visibility.Visible;
                imgSpeakerFrontRight.Visibility = Visibility.Visible;
            }
                

            
            // Each speaker is tested separately against its own constant, so any combination can
            // be shown. A speaker that fails its check stays hidden from the first block.
            if (ctSpeakers.HasSpeakerConfig(spkConfig, MeltazoConst.CONFIG_FL))
            {
                lblFLDistance.Visibility  = Visibility.Visible;
                lblFLLevel.Visibility     = Visibility.Visible;
                ctSpeakers.btnSpkFL.Visibility = Visibility.Visible;
                lblTextFrontLeft.Visibility = Visibility.Visible;
                imgSpeakerFrontLeft.Visibility = Visibility.Visible;
            }

            if (ctSpeakers.HasSpeakerConfig(spkConfig, MeltazoConst.CONFIG_FR))
            {
                lblFRDistance.Visibility  = Visibility.Visible;
                lblFRLevel.Visibility     = Visibility.Visible;
                ctSpeakers.btnSpkFR.Visibility = Visibility.Visible;
                lblTextFrontRight.Visibility = Visibility.Visible;
                imgSpeakerFrontRight.Visibility = Visibility.Visible;
            }
              
            
            if (ctSpeakers.HasSpeakerConfig(spkConfig, MeltazoConst.CONFIG_FC))
            {
                lblFCtrDistance.Visibility  = Visibility.Visible;
                lblFCtrLevel.Visibility     = Visibility.Visible;
                ctSpeakers.btnSpkCtr.Visibility = Visibility.Visible;
                lblTextFrontCenter.Visibility = Visibility.Visible;
                imgSpeakerFrontCenter.Visibility = Visibility.Visible;
            }
                
            
            if (ctSpeakers.HasSpeakerConfig(spkConfig, MeltazoConst.CONFIG_SL))
            {
                lblSLDistance.Visibility    = Visibility.Visible;
                lblSLLevel.Visibility       = Visibility.Visible;
                ctSpeakers.btnSpkSL.Visibility = Visibility.Visible;
                lblTextSideLeft.Visibility  = Visibility.Visible;
                imgSpeakerMiddleLeft.Visibility  = Visibility.Visible;
            }
               
            
            if (ctSpeakers.HasSpeakerConfig(spkConfig, MeltazoConst.CONFIG_SR))
            {
                lblSRDistance.Visibility    = Visibility.Visible;
                lblSRLevel.Visibility       = Visibility.Visible;
                ctSpeakers.btnSpkSR.Visibility = Visibility.Visible;
                lblTextSideRight.Visibility = Visibility.Visible;
                imgSpeakerMiddleRight.Visibility = Visibility.Visible;
            }
                
            
            if (ctSpeakers.HasSpeakerConfig(spkConfig, MeltazoConst.CONFIG_RL))
            {
                lblRLDistance.Visibility    = Visibility.Visible;
                lblRLLevel.Visibility       = Visibility.Visible;
                ctSpeakers.btnSpkRL.Visibility = Visibility.Visible;
                lblTextRearLeft.Visibility  = Visibility.Visible;
                imgSpeakerBackLeft.Visibility  = Visibility.Visible;
            }
                
            
            if (ctSpeakers.HasSpeakerConfig(spkConfig, MeltazoConst.CONFIG_RR))
            {
                lblRRDistance.Visibility = Visibility.Visible;
                lblRRLevel.Visibility = Visibility.Visible;
                ctSpeakers.btnSpkRR.Visibility = Visibility.Visible;
                lblTextRearRight.Visibility = Visibility.Visible;
                imgSpeakerBackRight.Visibility = Visibility.Visible;
            }
                
            
            // The subwoofer shows distance and level labels but has no distance-in-feet label.
            if (ctSpeakers.HasSpeakerConfig(spkConfig, MeltazoConst.CONFIG_SUBWOOFER))
            {
                lblWooferDistance.Visibility = Visibility.Visible;
                lblWooferLevel.Visibility    = Visibility.Visible;
                ctSpeakers.btnSpkSub.Visibility = Visibility.Visible;
                lblTextWoofer.Visibility     = Visibility.Visible;
                imgWoofer.Visibility         = Visibility.Visible;
            }

            // Index 0 selects metres and index 1 selects feet. Each sets the distance heading and
            // calls the matching hide helper. Any other index, such as -1 with nothing selected,
            // leaves the heading and the values as they were.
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
    }
}
