/*
 * Handles the calibrator page's per-speaker level and distance edits and swaps the pressed and
 * hover images of their plus and minus buttons. Level text boxes send their number straight to
 * MeltazoCtrl. Distance text boxes rebuild all seven distances, find the farthest speaker and keep
 * it in the highestDistance field, write distances to the current-user registry, and send each
 * speaker a delay that grows with how much nearer it is than the farthest one. After that, a
 * feet-and-inches label is shown for the edited box. The highlight methods run their image change
 * directly on the Image's dispatcher thread, or marshal onto it from any other thread. Distance
 * edits have no effect until isPageLoaded is true.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Resources;
using System.Windows.Threading;

namespace Meltazo
{
    public partial class CalibratorPage : MeltazoPage
    {
        #region Page Processing

        // highlight process if clicked
        private void ChangeButtonColorToDown(object sender)
        {
            // Sender is compared by reference against each button field in turn. The else-if chain
            // stops at the first match, and a sender that matches none leaves every image
            // unchanged.
            if (sender == btnAddFLDistance)
            {
                // A distance button also switches its speaker's picture to the pressed variant, so
                // the speaker looks pressed along with its button. The level buttons further down
                // change only their own image.
                btnAddFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffDown");
            }
            else if (sender == btnSubstractFLDistance)
            {
                // Plus and minus buttons of the same speaker set the same speaker picture; only
                // the button image differs between them.
                btnSubstractFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffDown");
            }
            else if (sender == btnAddFRDistance)
            {
                btnAddFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffDown");
            }
            else if (sender == btnSubstractFRDistance)
            {
                btnSubstractFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffDown");
            }
            else if (sender == btnAddFCtrDistance)
            {
                btnAddFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDown");
            }
            else if (sender == btnSubstractFCtrDistance)
            {
                btnSubstractFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDown");
            }
            else if (sender == btnAddSLDistance)
            {
                btnAddSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDown");
            }
            else if (sender == btnSubstractSLDistance)
            {
                btnSubstractSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDown");
            }
            else if (sender == btnAddSRDistance)
            {
                btnAddSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDown");
            }
            else if (sender == btnSubstractSRDistance)
            {
                btnSubstractSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDown");
            }
            else if (sender == btnAddRLDistance)
            {
                btnAddRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDown");
            }
            else if (sender == btnSubstractRLDistance)
            {
                btnSubstractRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDown");
            }
            else if (sender == btnAddRRDistance)
            {
                btnAddRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDown");
            }
            else if (sender == btnSubstractRRDistance)
            {
                btnSubstractRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDown");
            }
            else if (sender == btnAddFLLevel)
                btnAddFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            else if (sender == btnSubstractFLLevel)
                btnSubstractFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
            else if (sender == btnAddFRLevel)
                btnAddFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            else if (sender == btnSubstractFRLevel)
                btnSubstractFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
            else if (sender == btnAddFCtrLevel)
                btnAddFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            else if (sender == btnSubstractFCtrLevel)
                btnSubstractFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
            else if (sender == btnAddSLLevel)
                btnAddSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            else if (sender == btnSubstractSLLevel)
                btnSubstractSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
            else if (sender == btnAddSRLevel)
                btnAddSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            else if (sender == btnSubstractSRLevel)
                btnSubstractSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
            else if (sender == btnAddRLLevel)
                btnAddRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            else if (sender == btnSubstractRLLevel)
                btnSubstractRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
            else if (sender == btnAddRRLevel)
                btnAddRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            else if (sender == btnSubstractRRLevel)
                btnSubstractRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
            else if (sender == btnAddWooferLevel)
                btnAddWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            else if (sender == btnSubstractWooferLevel)
                btnSubstractWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
        }

        // thread-safe UI updates
        public void changeButtonHighlightToOver(object thisSender)
        {
            // The sender must be an Image, or the cast throws InvalidCastException. Comparing the
            // Image's dispatcher thread with the current thread decides whether the image can be
            // changed right here.
            if (((Image) thisSender).Dispatcher.Thread == System.Threading.Thread.CurrentThread)
            {
                // Already on the UI thread, so the hover image is set directly.
                ChangeButtonColorToOver(thisSender);
            }
            else
            {
                // From any other thread, the method wraps itself in a delegate. Dispatcher.Invoke
                // runs it synchronously on the UI thread, where the thread check passes and the
                // first branch runs. The calling thread waits until the image has changed.
                changeButtonHighlightToOverDelegate tScreenDelegate = changeButtonHighlightToOver;

                ((Image) thisSender).Dispatcher.Invoke(tScreenDelegate, thisSender);
            }
        }

        // thread-safe UI updates
        public void changeButtonHighlightToNormal(object thisSender)
        {
            // Same dispatcher pattern as the hover version, ending in ChangeButtonColorToNormal on
            // the UI thread.
            if (((Image) thisSender).Dispatcher.Thread == System.Threading.Thread.CurrentThread)
            {
                ChangeButtonColorToNormal(thisSender);
            }
            else
            {
                changeButtonHighlightToNormalDelegate tScreenDelegate = changeButtonHighlightToNormal;

                ((Image) thisSender).Dispatcher.Invoke(tScreenDelegate, thisSender);
            }
        }
        /// <summary>
        /// Same dispatcher pattern for the pressed image. On the UI thread it calls
        /// ChangeButtonColorToDown above, which only swaps images for recognised senders.
        /// </summary>
        public void changeButtonHighlightToDown(object thisSender)
        {
            if (((Image)thisSender).Dispatcher.Thread == System.Threading.Thread.CurrentThread)
            {
                ChangeButtonColorToDown(thisSender);
            }
            else
            {
                changeButtonHighlightToDownDelegate tScreenDelegate = changeButtonHighlightToDown;

                ((Image)thisSender).Dispatcher.Invoke(tScreenDelegate, thisSender);
            }
        }

        #endregion

        #region Event Handlers

        private void lblFLLevel_TextChanged(object sender, TextChangedEventArgs e)
        {
            MeltazoCtrl.SetParamDouble(MeltazoControlID.SpkCalibratorFrontLeftLevel, Convert.ToDouble(lblFLLevel.Text));
        }

        private void lblFRLevel_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same conversion as the front-left level, sent under the front-right control ID.
            MeltazoCtrl.SetParamDouble(MeltazoControlID.SpkCalibratorFrontRightLevel, Convert.ToDouble(lblFRLevel.Text));
        }

        private void lblFCtrLevel_TextChanged(object sender, TextChangedEventArgs e)
        {
            MeltazoCtrl.SetParamDouble(MeltazoControlID.SpkCalibratorFrontCenterLevel, Convert.ToDouble(lblFCtrLevel.Text));
        }

        private void lblSLLevel_TextChanged(object sender, TextChangedEventArgs e)
        {
            MeltazoCtrl.SetParamDouble(MeltazoControlID.SpkCalibratorSurroundLeftLevel, Convert.ToDouble(lblSLLevel.Text));
        }

        private void lblSRLevel_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same pattern for the surround right level; the control ID is the only difference
            // between these handlers.
            MeltazoCtrl.SetParamDouble(MeltazoControlID.SpkCalibratorSurroundRightLevel, Convert.ToDouble(lblSRLevel.Text));
        }

        private void lblRLLevel_TextChanged(object sender, TextChangedEventArgs e)
        {
            MeltazoCtrl.SetParamDouble(MeltazoControlID.SpkCalibratorRearLeftLevel, Convert.ToDouble(lblRLLevel.Text));
        }

        private void lblRRLevel_TextChanged(object sender, TextChangedEventArgs e)
        {
            MeltazoCtrl.SetParamDouble(MeltazoControlID.SpkCalibratorRearRightLevel, Convert.ToDouble(lblRRLevel.Text));
        }

        /// <summary>
        /// The woofer box feeds the LFE level ID, which has no matching distance or delay below.
        /// </summary>
        private void lblWooferLevel_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The woofer level goes to MeltazoCtrl as a double, like the other seven levels.
            MeltazoCtrl.SetParamDouble(MeltazoControlID.SpkCalibratorLFELevel, Convert.ToDouble(lblWooferLevel.Text));
        }

        /// <summary>
        /// Each of the seven distance handlers does the same two steps. The sender tells both
        /// methods which box changed.
        /// </summary>
        private void lblFLDistance_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Delays and registry values are updated before the feet label, so the label reflects
            // the box's text after the delays are already sent.
            TextChangeEvent(sender);
            // The feet label is filled from the changed box's text and name.
            AssignFeetDistanceValue(sender, e);
        }

        private void lblFRDistance_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextChangeEvent(sender);
            AssignFeetDistanceValue(sender, e);
        }

        private void lblFCtrDistance_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextChangeEvent(sender);
            AssignFeetDistanceValue(sender, e);
        }

        private void lblSLDistance_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextChangeEvent(sender);
            AssignFeetDistanceValue(sender, e);
        }

        private void lblSRDistance_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextChangeEvent(sender);
            AssignFeetDistanceValue(sender, e);
        }

        private void lblRLDistance_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextChangeEvent(sender);
            AssignFeetDistanceValue(sender, e);
        }

        private void lblRRDistance_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextChangeEvent(sender);
            AssignFeetDistanceValue(sender, e);
        }

        /// <summary>
        /// Reads all seven distance boxes on every change, not just the sender's, because every
        /// delay depends on which speaker is farthest.
        /// </summary>
        private void TextChangeEvent(object sender)
        {
            // Until the page is loaded, nothing runs: no registry writes and no delay parameters.
            if (isPageLoaded)
            {
                float FLFloat;
                // A speaker whose picture is collapsed, or whose box is empty, gets the sentinel
                // -9999, which SetSpeakerDelay recognises. Any other text is parsed as a
                // current-culture double and narrowed to float.
                if ((imgSpeakerFrontLeft.Visibility == Visibility.Collapsed) || (lblFLDistance.Text == ""))
                    FLFloat = (float)-9999.0;
                else
                    FLFloat = (float)Convert.ToDouble(lblFLDistance.Text);

                float FRFloat;
                // Same rule for front right; its picture and its text box are checked
                // independently.
                if ((imgSpeakerFrontRight.Visibility == Visibility.Collapsed) || (lblFRDistance.Text == ""))
                    FRFloat = (float)-9999.0;
                else
                    FRFloat = (float)Convert.ToDouble(lblFRDistance.Text);

                float FCtrFloat;
                // Same rule for the center speaker.
                if ((imgSpeakerFrontCenter.Visibility == Visibility.Collapsed) || (lblFCtrDistance.Text == ""))
                    FCtrFloat = (float)-9999.0;
                else
                    FCtrFloat = (float)Convert.ToDouble(lblFCtrDistance.Text);

                float SLFloat;
                // Same rule for the surround left speaker; this reads the imgSpeakerMiddleLeft
                // picture.
                if ((imgSpeakerMiddleLeft.Visibility == Visibility.Collapsed) || (lblSLDistance.Text == ""))
                    SLFloat = (float)-9999.0;
                else
                    SLFloat = (float)Convert.ToDouble(lblSLDistance.Text);

                float SRFloat;
                // Same rule for the surround right speaker; this reads the imgSpeakerMiddleRight
                // picture.
                if ((imgSpeakerMiddleRight.Visibility == Visibility.Collapsed) || (lblSRDistance.Text == ""))
                    SRFloat = (float)-9999.0;
                else
                    SRFloat = (float)Convert.ToDouble(lblSRDistance.Text);

                float RLFloat;
                // Same rule for the rear left speaker, using the back-left picture.
                if ((imgSpeakerBackLeft.Visibility == Visibility.Collapsed) || (lblRLDistance.Text == ""))
                    RLFloat = (float)-9999.0;
                else
                    RLFloat = (float)Convert.ToDouble(lblRLDistance.Text);

                float RRFloat;
                // Same rule for the rear right speaker.
                if ((imgSpeakerBackRight.Visibility == Visibility.Collapsed) || (lblRRDistance.Text == ""))
                    RRFloat = (float)-9999.0;
                else
                    RRFloat = (float)Convert.ToDouble(lblRRDistance.Text);

                // The sender is passed through so that only the edited box's distance is written
                // to the registry.
                SetSpeakerDelay(FLFloat, FRFloat, FCtrFloat, SLFloat, SRFloat, RLFloat, RRFloat, sender);
            }
        }

        /// <summary>
        /// Takes the seven distances, with -9999 for any speaker that is missing. The result is
        /// stored in the highestDistance field, the current-user registry and seven delay
        /// parameters.
        /// </summary>
        private void SetSpeakerDelay(float FL, float FR, float FCtr, float SL, float SR, float RL, float RR, object sender)
        {
            // get highest distance
            highestDistance = FL;
            // Running maximum over the seven values. The sentinel -9999 is below any real
            // distance, so it wins only when all seven are missing. Example: FL 2.4, FR 1.8 and
            // the rest -9999 give highestDistance 2.4.
            if (highestDistance < FR) highestDistance = FR;
            if (highestDistance < FCtr) highestDistance = FCtr;
            if (highestDistance < SL) highestDistance = SL;
            if (highestDistance < SR) highestDistance = SR;
            if (highestDistance < RL) highestDistance = RL;
            if (highestDistance < RR) highestDistance = RR;

            // if values are unavailable replace values with the highest distance in order to have 0 delay
            if (FL == -9999) FL = highestDistance;
            // The float (float)-9999.0 is exactly -9999, so the equality test finds the sentinel.
            // A missing speaker takes the highest distance, so its difference and its delay become
            // zero. If all seven are missing, every value stays -9999, every delay is 0, and -9999
            // is saved as the longest distance.
            if (FR == -9999) FR = highestDistance;
            if (FCtr == -9999) FCtr = highestDistance;
            if (SL == -9999) SL = highestDistance;
            if (SR == -9999) SR = highestDistance;
            if (RL == -9999) RL = highestDistance;
            // After these replacements, no value below the longest distance can come from a
            // missing speaker.
            if (RR == -9999) RR = highestDistance;

            // save values to registry, there is no need to save invalid distance
            MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyLongestDistance, highestDistance.ToString(CultureInfo.InvariantCulture.NumberFormat));
            // The longest distance follows every change; of the speakers, only the distance whose
            // box raised the event is written. A missing speaker is stored as the longest
            // distance, not as -9999, because the replacement above has already run. Invariant culture keeps the decimal point as "." whatever the user's locale.
            if (sender == lblFLDistance) MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyFrontLeftDistance, FL.ToString(CultureInfo.InvariantCulture.NumberFormat));
            // As with front left, this runs only when the front-right box raised the event.
            if (sender == lblFRDistance) MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyFrontRightDistance, FR.ToString(CultureInfo.InvariantCulture.NumberFormat));
            if (sender == lblFCtrDistance) MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyFrontCenterDistance, FCtr.ToString(CultureInfo.InvariantCulture.NumberFormat));
            if (sender == lblSLDistance) MeltazoUtil.SetCurrentUserRegistryKey("", RegKeySideLeftDistance, SL.ToString(CultureInfo.InvariantCulture.NumberFormat));
            if (sender == lblSRDistance) MeltazoUtil.SetCurrentUserRegistryKey("", RegKeySideRightDistance, SR.ToString(CultureInfo.InvariantCulture.NumberFormat));
            if (sender == lblRLDistance) MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyRearLeftDistance, RL.ToString(CultureInfo.InvariantCulture.NumberFormat));
            if (sender == lblRRDistance) MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyRearRightDistance, RR.ToString(CultureInfo.InvariantCulture.NumberFormat));

            // set current speakers calibrator delay
            MeltazoCtrl.SetParamFloat(MeltazoControlID.SpkCalibratorFrontLeftDelay, (highestDistance - FL) * 10f * 0.00029f);
            // Each delay is (highestDistance - distance) * 10 * 0.00029. The farthest speaker gets
            // 0, nearer ones get positive values, and none can be negative. Example: highest 2.4
            // and FR 1.8 give 0.6 * 10 = 6, then 6 * 0.00029 = 0.00174.
            MeltazoCtrl.SetParamFloat(MeltazoControlID.SpkCalibratorFrontRightDelay, (highestDistance - FR) * 10f * 0.00029f);
            MeltazoCtrl.SetParamFloat(MeltazoControlID.SpkCalibratorFrontCenterDelay, (highestDistance - FCtr) * 10f * 0.00029f);
            MeltazoCtrl.SetParamFloat(MeltazoControlID.SpkCalibratorSurroundLeftDelay, (highestDistance - SL) * 10f * 0.00029f);
            MeltazoCtrl.SetParamFloat(MeltazoControlID.SpkCalibratorSurroundRightDelay, (highestDistance - SR) * 10f * 0.00029f);
            MeltazoCtrl.SetParamFloat(MeltazoControlID.SpkCalibratorRearLeftDelay, (highestDistance - RL) * 10f * 0.00029f);
            // All seven delays are sent on every distance change, even for speakers whose distance
            // stayed the same, because the farthest speaker may have changed.
            MeltazoCtrl.SetParamFloat(MeltazoControlID.SpkCalibratorRearRightDelay, (highestDistance - RR) * 10f * 0.00029f);
        }

        /// <summary>
        /// Turns the edited box's text into a feet-and-inches label by exact string match, for 0.7
        /// to 2.4 in steps of 0.1. FeetValue is a field, so text not in the table leaves it at its
        /// value from the previous call. That previous value is then written to this box's label.
        /// </summary>
        private void AssignFeetDistanceValue(object sender, TextChangedEventArgs e)
        {
            // The match is on the raw text, not a parsed number, so "1.0" or " 1" finds no case.
            switch (((TextBox)sender).Text)
            {
                // Point-decimal forms. The whole numbers "1" and "2" appear only here, since they
                // have no separator and are the same in every culture.
                case "0.7": FeetValue = "2'4\""; break;
                case "0.8": FeetValue = "2'8\""; break;
                case "0.9": FeetValue = "2'11\""; break;
                case "1": FeetValue = "3'3\""; break;
                case "1.1": FeetValue = "3'7\""; break;
                case "1.2": FeetValue = "3'11\""; break;
                case "1.3": FeetValue = "4'3\""; break;
                case "1.4": FeetValue = "4'7\""; break;
                case "1.5": FeetValue = "4'11\""; break;
                case "1.6": FeetValue = "5'3\""; break;
                case "1.7": FeetValue = "5'7\""; break;
                case "1.8": FeetValue = "5'11\""; break;
                case "1.9": FeetValue = "6'3\""; break;
                // Example: the text "2" gives FeetValue 6'7".
                case "2": FeetValue = "6'7\""; break;
                case "2.1": FeetValue = "6'11\""; break;
                case "2.2": FeetValue = "7'3\""; break;
                case "2.3": FeetValue = "7'7\""; break;
                case "2.4": FeetValue = "7'10\""; break;

                // For some languages instead of 1.2 = 3'11'' it's 1,2 = 3'11''
                // So make the changes here 
                case "0,7": FeetValue = "2'4\""; break;
                // Comma-decimal forms carry the same labels as their point twins above. Either
                // spelling gives the same label, whatever the current culture.
                case "0,8": FeetValue = "2'8\""; break;
                case "0,9": FeetValue = "2'11\""; break;
                case "1,1": FeetValue = "3'7\""; break;
                case "1,2": FeetValue = "3'11\""; break;
                case "1,3": FeetValue = "4'3\""; break;
                case "1,4": FeetValue = "4'7\""; break;
                case "1,5": FeetValue = "4'11\""; break;
                case "1,6": FeetValue = "5'3\""; break;
                case "1,7": FeetValue = "5'7\""; break;
                case "1,8": FeetValue = "5'11\""; break;
                case "1,9": FeetValue = "6'3\""; break;
                case "2,1": FeetValue = "6'11\""; break;
                case "2,2": FeetValue = "7'3\""; break;
                case "2,3": FeetValue = "7'7\""; break;
                // The last comma form, matching "2.4" above; anything past the table falls through
                // the switch.
                case "2,4": FeetValue = "7'10\""; break;
            }

              // Routes FeetValue by the TextBox's Name string to the matching feet label. A box
              // whose name is not one of these seven updates no label.
              switch (((TextBox)sender).Name)
            {
                // The front-left feet label gets the value just looked up, or the value left over
                // from the previous call.
                case "lblFLDistance" : lblFLDistanceInFeet.Text = FeetValue; break;
                case "lblFRDistance": lblFRDistanceInFeet.Text = FeetValue; break;
                case "lblFCtrDistance": lblFCtrDistanceInFeet.Text = FeetValue; break;
                case "lblSLDistance": lblSLDistanceInFeet.Text = FeetValue; break;
                case "lblSRDistance": lblSRDistanceInFeet.Text = FeetValue; break;
                case "lblRLDistance": lblRLDistanceInFeet.Text = FeetValue; break;
                // The rear right box is the last of the seven distance boxes with a feet label.
                case "lblRRDistance": lblRRDistanceInFeet.Text = FeetValue; break;             
            }
        }

        /// <summary>
        /// Mouse-enter handler that swaps in hover images. Unlike the pressed-image chain, it uses
        /// separate if statements, so every test runs, though a sender can equal at most one field.
        /// Distance buttons also switch their speaker picture to its hover variant.
        /// </summary>
        private void ControlMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender == btnAddFLDistance)
            {
                // The plus button and its speaker picture both show hover images while the pointer
                // is over the button.
                btnAddFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffOver");
            }
            if (sender == btnSubstractFLDistance)
            {
                btnSubstractFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffOver");
            }
            if (sender == btnAddFRDistance)
            {
                btnAddFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffOver");
            }
            if (sender == btnSubstractFRDistance)
            {
                btnSubstractFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffOver");
            }
            if (sender == btnAddFCtrDistance)
            {
                btnAddFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffOver");
            }
            if (sender == btnSubstractFCtrDistance)
            {
                btnSubstractFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffOver");
            }
            if (sender == btnAddSLDistance)
            {
                btnAddSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffOver");
            }
            if (sender == btnSubstractSLDistance)
            {
                btnSubstractSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffOver");
            }
            if (sender == btnAddSRDistance)
            {
                btnAddSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffOver");
            }
            if (sender == btnSubstractSRDistance)
            {
                btnSubstractSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffOver");
            }
            if (sender == btnAddRLDistance)
            {
                btnAddRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffOver");
            }
            if (sender == btnSubstractRLDistance)
            {
                btnSubstractRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffOver");
            }
            if (sender == btnAddRRDistance)
            {
                btnAddRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffOver");
            }
            if (sender == btnSubstractRRDistance)
            {
                btnSubstractRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffOver");
            }
            // Level buttons change only their own image on hover; no speaker picture is touched.
            if (sender == btnAddFLLevel) btnAddFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if (sender == btnSubstractFLLevel) btnSubstractFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            if (sender == btnAddFRLevel) btnAddFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if (sender == btnSubstractFRLevel) btnSubstractFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            if (sender == btnAddFCtrLevel) btnAddFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if (sender == btnSubstractFCtrLevel) btnSubstractFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            if (sender == btnAddSLLevel) btnAddSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if (sender == btnSubstractSLLevel) btnSubstractSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            if (sender == btnAddSRLevel) btnAddSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if (sender == btnSubstractSRLevel) btnSubstractSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            if (sender == btnAddRLLevel) btnAddRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if (sender == btnSubstractRLLevel) btnSubstractRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            if (sender == btnAddRRLevel) btnAddRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if (sender == btnSubstractRRLevel) btnSubstractRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            // The woofer buttons follow the same rule as the other level buttons.
            if (sender == btnAddWooferLevel) btnAddWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if (sender == btnSubstractWooferLevel) btnSubstractWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
        }
 
        #endregion
    }
}
