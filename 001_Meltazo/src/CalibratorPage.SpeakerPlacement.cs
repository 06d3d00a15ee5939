using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Globalization;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for CalibratorPage.xaml
    /// </summary>
    public partial class CalibratorPage : MeltazoPage
    {
        /// <summary>
        /// Moves one speaker icon by a pixel offset and rewrites its distance label in feet. The
        /// diagonal speakers (front and rear left and right) take only Top and work out their own
        /// Left from it. The side speakers use only Left, and the front centre uses only Top.
        /// Canvas y grows downward, so a front speaker gets farther as Top shrinks and a rear
        /// speaker gets farther as Top grows. The limit tests look at the position before the
        /// offset is added, so a single step can carry the icon past a limit. The rounded-distance
        /// check in each in-range branch then calls back with a zero offset so the clamp branches
        /// run again.
        /// </summary>
        private void AllocateSpeakerToNewLocation(object sender, MouseEventArgs e,
                                                double Top, double Left)
        {            
            //When this is a Front Left image button
            if ((Image)sender == imgSpeakerFrontLeft)
            {
                // A diagonal step keeps 3 px vertical to 2 px horizontal, and the Left argument is
                // overwritten. For example, Top = -6 gives TopTimes = -2 and Left = -4, moving the
                // icon 6 px up and 4 px left. In the in-range branch each 3 px of Top is 0.1 ft:
                // an icon 30 px above FLMinTop shows the minimum plus 1.0 ft.
                TopTimes = Top / 3;
                Left = TopTimes * 2;
                if (e != null)
                    mouseClick = e.GetPosition(null); //get mouse click position
                else  //this is from button arrows action
                {
                    // Arrow buttons pass no mouse event, so the start point is read from the
                    // icon's current canvas position. For a mouse event, canvasLeft and canvasTop
                    // keep whatever values they already hold.
                    canvasLeft = Canvas.GetLeft((Image)sender);
                    canvasTop = Canvas.GetTop((Image)sender);
                }                

                // For a front speaker a smaller Top is farther away. Past the far limit the icon
                // snaps to the far corner and the label shows the maximum distance.
                if (canvasTop < FLMaxTop) //If the locaction goes exceed the max lenght 
                {
                    ((Image)sender).SetValue(Canvas.TopProperty, FLMaxTop); //put back to max
                    ((Image)sender).SetValue(Canvas.LeftProperty, FLMaxLeft); //adjust left with top
                    lblFLDistance.Text = Convert.ToString(m_dMaxDistance); //set its own distance value again
                }
                else if (canvasTop > FLMinTop)
                {
                    ((Image)sender).SetValue(Canvas.TopProperty, FLMinTop);
                    ((Image)sender).SetValue(Canvas.LeftProperty, FLMinLeft);
                    lblFLDistance.Text = Convert.ToString(m_dMinDistance);
                }
                else
                {
                    ((Image)sender).SetValue(Canvas.LeftProperty,
                                            canvasLeft + Left);
                    ((Image)sender).SetValue(Canvas.TopProperty,
                                            canvasTop + Top);
                    //Calculate the distance for new location in feet 
                    lblFLDistance.Text = Convert.ToString(Math.Round(m_dMinDistance
                            + (FLMinTop - (canvasTop + Top)) / 3 * m_dDistanceLargeChange, 1, MidpointRounding.AwayFromZero));
                    //If the rounded distance value exceed the wall...
                    if (Convert.ToDouble(lblFLDistance.Text) < m_dMinDistance ||
                        Convert.ToDouble(lblFLDistance.Text) > m_dMaxDistance)
                    {
                        //Recalculate the spkr position until it's in the border
                        AllocateSpeakerToNewLocation(sender, e, 0, 0);
                    }
                }
            }

            // This starts a new if chain rather than continuing the front left test. The sender
            // can equal only one image, so the front left block and this chain never both act.
            if ((Image)sender == imgSpeakerFrontRight)
            {         
                TopTimes = Top / 3;
                // This mirrors the front left speaker, but Left is subtracted in the in-range
                // branch. The icon moves right as it moves up and away. For example, Top = -6
                // gives a new Left of canvasLeft + 4.
                Left = TopTimes * 2;                
                if (e != null)
                    mouseClick = e.GetPosition(null); //get mouse click position
                else  //this is from button arrows action
                {
                    canvasLeft = Canvas.GetLeft((Image)sender);
                    canvasTop = Canvas.GetTop((Image)sender);
                }

                // A smaller Top is farther away. Past the far limit the icon snaps to the far
                // corner with the maximum distance.
                if (canvasTop < FRMaxTop) //If the locaction goes exceed the max lenght 
                {
                    ((Image)sender).SetValue(Canvas.TopProperty, FRMaxTop); //put back to max
                    ((Image)sender).SetValue(Canvas.LeftProperty, FRMaxLeft); //adjust left with top
                    lblFRDistance.Text = Convert.ToString(m_dMaxDistance); //set its own distance value again
                }
                else if (canvasTop > FRMinTop)
                {
                    ((Image)sender).SetValue(Canvas.TopProperty, FRMinTop);
                    ((Image)sender).SetValue(Canvas.LeftProperty, FRMinLeft);
                    lblFRDistance.Text = Convert.ToString(m_dMinDistance);
                }
                else
                {    
                    //Adjust speaker start position
                    ((Image)sender).SetValue(Canvas.LeftProperty,
                                            canvasLeft - Left);
                    ((Image)sender).SetValue(Canvas.TopProperty,
                                            canvasTop + Top);                    
                    //Calculate the distance for new location in feet 
                    lblFRDistance.Text = Convert.ToString(Math.Round
                        (m_dMinDistance + (FRMinTop -
                        (canvasTop + Top)) / 3 * m_dDistanceLargeChange, 1, MidpointRounding.AwayFromZero));
                    //If the rounded distance value exceed the wall...
                    if (Convert.ToDouble(lblFRDistance.Text) < m_dMinDistance ||
                        Convert.ToDouble(lblFRDistance.Text) > m_dMaxDistance)
                    {
                        //Recalculate the spkr position until it's in the border
                        AllocateSpeakerToNewLocation(sender, e, 0, 0);
                    }
                }
            }
            //When this is a Front Center image button
            else if ((Image)sender == imgSpeakerFrontCenter)
            {               
                // The front centre moves only vertically, and the Left argument is ignored. It
                // uses the same 3 px per 0.1 ft as the other front speakers: 15 px above
                // FCtrMinTop is the minimum plus 0.5 ft.
                if (e != null)
                    mouseClick = e.GetPosition(null); //get mouse click position
                else //this is from + and - button
                {
                    canvasLeft = Canvas.GetLeft((Image)sender);
                    canvasTop = Canvas.GetTop((Image)sender);
                }

                //just move the button along the line 
                if (canvasTop < FCtrMaxTop)
                {
                    ((Image)sender).SetValue(Canvas.TopProperty, FCtrMaxTop);
                    //put back its running distance value
                    lblFCtrDistance.Text = Convert.ToString(m_dMaxDistance);                    
                }
                else if (canvasTop > FCtrMinTop)
                {
                    ((Image)sender).SetValue(Canvas.TopProperty, FCtrMinTop);
                    lblFCtrDistance.Text = Convert.ToString(m_dMinDistance);
                }
                else
                {
                    ((Image)sender).SetValue(Canvas.TopProperty, canvasTop + Top);
                    //Calculate the distance for new location in feet 
                    lblFCtrDistance.Text = Convert.ToString(Math.Round(m_dMinDistance
                            + (FCtrMinTop - (canvasTop + Top)) / 3 * m_dDistanceLargeChange, 1, MidpointRounding.AwayFromZero));
                    //If the rounded distance value exceed the wall...
                    if (Convert.ToDouble(lblFCtrDistance.Text) < m_dMinDistance ||
                        Convert.ToDouble(lblFCtrDistance.Text) > m_dMaxDistance)
                    {
                        //Recalculate the spkr position until it's in the border
                        AllocateSpeakerToNewLocation(sender, e, 0, 0);
                    }
                }
            }
            //When this is a Middle Left image button
            else if ((Image)sender == imgSpeakerMiddleLeft)
            {                
                // The side left speaker moves only horizontally. Left is used as given and Top is
                // ignored. Each 5 px is 0.1 ft and a smaller Left is farther away, so 50 px left
                // of SLMinLeft shows the minimum plus 1.0 ft.
                if (e != null)
                    mouseClick = e.GetPosition(null); //get mouse click position
                else
                {
                    canvasLeft = Canvas.GetLeft((Image)sender);
                    canvasTop = Canvas.GetTop((Image)sender);
                }
                
                //If the locaction goes exceed the max lenght
                if (canvasLeft < SLMaxLeft)
                {                    
                    //put back to max
                    ((Image)sender).SetValue(Canvas.LeftProperty, SLMaxLeft);
                    //put back its running distance value
                    lblSLDistance.Text = Convert.ToString(m_dMaxDistance);
                }
                else if (canvasLeft > SLMinLeft)
                {
                    ((Image)sender).SetValue(Canvas.LeftProperty, SLMinLeft);
                    lblSLDistance.Text = Convert.ToString(m_dMinDistance);
                }
                else
                {
                    ((Image)sender).SetValue(Canvas.LeftProperty, canvasLeft + Left);
                    //Calculate the distance in feet for the current left position
                    lblSLDistance.Text = Convert.ToString(Math.Round(m_dMinDistance
                            + (SLMinLeft - (canvasLeft + Left)) / 5 * m_dDistanceLargeChange, 1, MidpointRounding.AwayFromZero));
                    //If the rounded distance value exceed the wall...
                    if (Convert.ToDouble(lblSLDistance.Text) < m_dMinDistance ||
                        Convert.ToDouble(lblSLDistance.Text) > m_dMaxDistance)
                    {
                        //Recalculate the spkr position until it's in the border
                        AllocateSpeakerToNewLocation(sender, e,0, 0);
                    }
                }
            }
            //When this is a Middle Right image button
            else if ((Image)sender == imgSpeakerMiddleRight)
            {                
                // Here a larger Left is farther away, so the limit comparisons run the opposite
                // way to the side left speaker. The distance grows by 0.1 ft for each 5 px right
                // of SRMinLeft.
                if (e != null)
                    mouseClick = e.GetPosition(null); //get mouse click position
                else
                {
                    canvasLeft = Canvas.GetLeft((Image)sender);
                    canvasTop = Canvas.GetTop((Image)sender);
                }

                //If the locaction goes exceed the max lenght
                if (canvasLeft > SRMaxLeft)
                {
                    //put back to max
                    ((Image)sender).SetValue(Canvas.LeftProperty, SRMaxLeft);
                    //put back its running distance value
                    lblSRDistance.Text = Convert.ToString(m_dMaxDistance);
                }
                else if (canvasLeft < SRMinLeft)
                {
                    ((Image)sender).SetValue(Canvas.LeftProperty, SRMinLeft);
                    lblSRDistance.Text = Convert.ToString(m_dMinDistance);
                }
                else
                {
                    ((Image)sender).SetValue(Canvas.LeftProperty, canvasLeft + Left);
                    //Calculate the distance in feet for the current left position
                    lblSRDistance.Text = Convert.ToString(Math.Round(m_dMinDistance
                        + (canvasLeft + Left - SRMinLeft) / 5 * m_dDistanceLargeChange, 1, MidpointRounding.AwayFromZero));
                    //If the rounded distance value exceed the wall...
                    if (Convert.ToDouble(lblSRDistance.Text) < m_dMinDistance ||
                        Convert.ToDouble(lblSRDistance.Text) > m_dMaxDistance)
                    {
                        //Recalculate the spkr position until it's in the border
                        AllocateSpeakerToNewLocation(sender, e, 0, 0);
                    }
                }
            }
            //When this is a Back Left image button
            else if ((Image)sender == imgSpeakerBackLeft)
            {
                // For a rear speaker a larger Top is farther away, so the far-limit test uses
                // greater-than. A positive Top moves this icon down and to the left. For example,
                // Top = 6 gives Left = 4, and the distance is 0.2 ft more than at the previous
                // position.
                TopTimes = Top / 3;
                Left = TopTimes * 2;
                if (e != null)
                    mouseClick = e.GetPosition(null); //get mouse click position
                else
                {
                    canvasLeft = Canvas.GetLeft((Image)sender);
                    canvasTop = Canvas.GetTop((Image)sender);
                }

                //If the locaction goes exceed the max lenght
                if (canvasTop > RLMaxTop)
                {
                    //put back to max
                    ((Image)sender).SetValue(Canvas.TopProperty, RLMaxTop);
                    ((Image)sender).SetValue(Canvas.LeftProperty, RLMaxLeft);
                    //put back its running distance value
                    lblRLDistance.Text = Convert.ToString(m_dMaxDistance);
                }
                else if (canvasTop < RLMinTop)
                {
                    ((Image)sender).SetValue(Canvas.TopProperty, RLMinTop);
                    ((Image)sender).SetValue(Canvas.LeftProperty, RLMinLeft);
                    lblRLDistance.Text = Convert.ToString(m_dMinDistance);
                }
                else
                {
                    ((Image)sender).SetValue(Canvas.LeftProperty, canvasLeft - Left);
                    ((Image)sender).SetValue(Canvas.TopProperty, canvasTop + Top);
                    //Calculate the distance in feet for the current top position
                    lblRLDistance.Text = Convert.ToString(Math.Round(m_dMinDistance
                        + (canvasTop + Top - RLMinTop) / 3 * m_dDistanceLargeChange, 1, MidpointRounding.AwayFromZero));
                    //If the rounded distance value exceed the wall...
                    if (Convert.ToDouble(lblRLDistance.Text) < m_dMinDistance ||
                        Convert.ToDouble(lblRLDistance.Text) > m_dMaxDistance)
                    {
                        //Recalculate the spkr position until it's in the border
                        AllocateSpeakerToNewLocation(sender, e, 0, 0);
                    }
                }
            }
            //When this is a Back Right image button
            else if ((Image)sender == imgSpeakerBackRight)
            {
                // This works like the rear left speaker, but Left is added, so the icon moves down
                // and to the right as the distance grows.
                TopTimes = Top / 3;
                Left = TopTimes * 2;
                if (e != null)
                    mouseClick = e.GetPosition(null); //get mouse click position
                else
                {
                    canvasLeft = Canvas.GetLeft((Image)sender);
                    canvasTop = Canvas.GetTop((Image)sender);
                }

                //If the locaction goes exceed the max lenght
                if (canvasTop > RRMaxTop)
                {
                    //put back to max
                    ((Image)sender).SetValue(Canvas.TopProperty, RRMaxTop);
                    ((Image)sender).SetValue(Canvas.LeftProperty, RRMaxLeft);
                    //put back its running distance value
                    lblRRDistance.Text = Convert.ToString(m_dMaxDistance);
                }
                else if (canvasTop < RRMinTop)
                {
                    ((Image)sender).SetValue(Canvas.TopProperty, RRMinTop);
                    ((Image)sender).SetValue(Canvas.LeftProperty, RRMinLeft);
                    lblRRDistance.Text = Convert.ToString(m_dMinDistance);
                }
                else
                {
                    ((Image)sender).SetValue(Canvas.LeftProperty, canvasLeft + Left);
                    ((Image)sender).SetValue(Canvas.TopProperty, canvasTop + Top);
                    //Calculate the distance in feet for the current top position
                    lblRRDistance.Text = Convert.ToString(Math.Round(m_dMinDistance
                        + (canvasTop + Top - RRMinTop) / 3 * m_dDistanceLargeChange, 1, MidpointRounding.AwayFromZero));
                    //If the rounded distance value exceed the wall...
                    if (Convert.ToDouble(lblRRDistance.Text) < m_dMinDistance ||
                        Convert.ToDouble(lblRRDistance.Text) > m_dMaxDistance)
                    {
                        //Recalculate the spkr position until it's in the border
                        AllocateSpeakerToNewLocation(sender, e, 0, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Get all the speaker distance values from the registry
        /// </summary>
        public void GetAllSpeakerDistance()
        {           
            string FLDistance = Double.Parse(MeltazoUtil.
                GetCurrentUserRegistryKey("", RegKeyFrontLeftDistance, 
                Convert.ToString(m_dDefaultDistanceValue)), CultureInfo.InvariantCulture).
                ToString(CultureInfo.CurrentCulture);
            string FRDistance = Double.Parse(MeltazoUtil.
                GetCurrentUserRegistryKey("", RegKeyFrontRightDistance, 
                Convert.ToString(m_dDefaultDistanceValue)), CultureInfo.InvariantCulture).
                ToString(CultureInfo.CurrentCulture);
            string FCtrDistance = Double.Parse(MeltazoUtil.
                GetCurrentUserRegistryKey("", RegKeyFrontCenterDistance, 
                Convert.ToString(m_dDefaultDistanceValue)), CultureInfo.InvariantCulture).
                ToString(CultureInfo.CurrentCulture);
            string SLDistance = Double.Parse(MeltazoUtil.
                GetCurrentUserRegistryKey("", RegKeySideLeftDistance, 
                Convert.ToString(m_dDefaultDistanceValue)), CultureInfo.InvariantCulture).
                ToString(CultureInfo.CurrentCulture);
            string SRDistance = Double.Parse(MeltazoUtil.
                GetCurrentUserRegistryKey("", RegKeySideRightDistance, 
                Convert.ToString(m_dDefaultDistanceValue)), CultureInfo.InvariantCulture).
                ToString(CultureInfo.CurrentCulture);
            string RLDistance = Double.Parse(MeltazoUtil.
                GetCurrentUserRegistryKey("", RegKeyRearLeftDistance, 
                Convert.ToString(m_dDefaultDistanceValue)), CultureInfo.InvariantCulture).
                ToString(CultureInfo.CurrentCulture);
            string RRDistance = Double.Parse(MeltazoUtil.
                GetCurrentUserRegistryKey("", RegKeyRearRightDistance, 
                Convert.ToString(m_dDefaultDistanceValue)), CultureInfo.InvariantCulture).
                ToString(CultureInfo.CurrentCulture);

            //put back the distance from registry to label text
            lblFLDistance.Text = FLDistance;            
            lblFRDistance.Text = FRDistance;            
            lblFCtrDistance.Text = FCtrDistance;
            lblSLDistance.Text = SLDistance;
            lblSRDistance.Text = SRDistance;
            lblRLDistance.Text = RLDistance;
            // The labels must be filled before the positions are computed, because the positions
            // are parsed back from this label text. Nothing here clamps a stored distance, so a
            // value outside the minimum and maximum puts the icon beyond its drag limits.
            lblRRDistance.Text = RRDistance;

            //Time to the stored them back according to its distance number
            //Calculate the front left speaker position in canvas 
            double FLDistanceDecimal = (Convert.ToDouble(lblFLDistance.Text) -m_dMinDistance) / m_dDistanceLargeChange;
            //Subtract the position with its distance decimal * its multiplier-
            imgSpeakerFrontLeft.SetValue(Canvas.TopProperty,
                FLMinTop - (FLDistanceDecimal * 3));
            // This is the inverse of the drag formula: each 0.1 ft step is 3 px up and 2 px left.
            // A distance 1.5 ft above the minimum gives 15 steps, so Top = FLMinTop - 45 and Left
            // = FLMinLeft - 30. A distance equal to the minimum gives zero steps and leaves the
            // icon on its near corner.
            imgSpeakerFrontLeft.SetValue(Canvas.LeftProperty,
                FLMinLeft - (FLDistanceDecimal * 2));

            //Calculate the front right speaker position in canvas 
            double FRDistanceDecimal = (Convert.ToDouble(lblFRDistance.Text) - m_dMinDistance) / m_dDistanceLargeChange;
            //Subtract the position with its distance decimal * its multiplier-
            imgSpeakerFrontRight.SetValue(Canvas.TopProperty,
                FRMinTop - (FRDistanceDecimal * 3));
            // This mirrors the front left speaker: the same 3 px up per step, but 2 px to the
            // right.
            imgSpeakerFrontRight.SetValue(Canvas.LeftProperty,
                FRMinLeft + (FRDistanceDecimal * 2));

            //Calculate the front center speaker position in canvas 
            double FCtrDistanceDecimal = (Convert.ToDouble(lblFCtrDistance.Text) -m_dMinDistance)/ m_dDistanceLargeChange;
            //Subtract the position with its distance decimal * its multiplier
            imgSpeakerFrontCenter.SetValue(Canvas.TopProperty,
                FCtrMinTop - (FCtrDistanceDecimal * 3));

            //Calculate the middle left speaker position in canvas 
            double SLDistanceDecimal = (Convert.ToDouble(lblSLDistance.Text) -m_dMinDistance )/ m_dDistanceLargeChange;
            //Subtract the position with its distance decimal * its multiplier
            imgSpeakerMiddleLeft.SetValue(Canvas.LeftProperty,
                SLMinLeft - (SLDistanceDecimal * 5));

            //Calculate the middle right speaker position in canvas 
            double SRDistanceDecimal = (Convert.ToDouble(lblSRDistance.Text) -m_dMinDistance )/ m_dDistanceLargeChange;
            //Add the position with its distance decimal * its multiplier
            imgSpeakerMiddleRight.SetValue(Canvas.LeftProperty,
                SRMinLeft + (SRDistanceDecimal * 5));

            //Calculate the rear left speaker position in canvas 
            double RLDistanceDecimal = (Convert.ToDouble(lblRLDistance.Text) -m_dMinDistance )/ m_dDistanceLargeChange;
            //Shift the position by its distance decimal * its multiplier
            imgSpeakerBackLeft.SetValue(Canvas.TopProperty,
                RLMinTop + (RLDistanceDecimal * 3));
            // A rear speaker moves down as the distance grows, so Top is added. The left one also
            // moves 2 px left per step.
            imgSpeakerBackLeft.SetValue(Canvas.LeftProperty,
                RLMinLeft - (RLDistanceDecimal * 2));

            //Calculate the rear right speaker position in canvas 
            double RRDistanceDecimal = (Convert.ToDouble(lblRRDistance.Text) -m_dMinDistance )/ m_dDistanceLargeChange;
            //Add the position with its distance decimal * its multiplier
            imgSpeakerBackRight.SetValue(Canvas.TopProperty,
                RRMinTop + (RRDistanceDecimal * 3));
            // The rear right speaker moves down and to the right, 3 px and 2 px per 0.1 ft step.
            imgSpeakerBackRight.SetValue(Canvas.LeftProperty,
                RRMinLeft + (RRDistanceDecimal * 2));
        }

        /// <summary>
        /// Get the level of every speaker channel from the device control and show it 
        /// in its label, using the default level when a value can't be read
        /// </summary>
        public void GetAllSpeakerLevel()
        {
            // Each channel is read on its own. A failed read shows m_dDefaultLevelValue for that
            // channel only and does not stop the ones after it. val is only shown when the call
            // returns true, so a value left over from an earlier channel is never displayed.
            float val;
            if (MeltazoCtrl.GetParamFloat(
                MeltazoControlID.SpkCalibratorFrontLeftLevel, out val))
                lblFLLevel.Text = Convert.ToString(val);
            else
                lblFLLevel.Text = Convert.ToString(m_dDefaultLevelValue);
            
            if (MeltazoCtrl.GetParamFloat(
                MeltazoControlID.SpkCalibratorFrontRightLevel, out val))
                lblFRLevel.Text = Convert.ToString(val);
            else
                lblFRLevel.Text = Convert.ToString(m_dDefaultLevelValue);

            if (MeltazoCtrl.GetParamFloat(
                MeltazoControlID.SpkCalibratorFrontCenterLevel, out val))
                lblFCtrLevel.Text = Convert.ToString(val);
            else
                lblFCtrLevel.Text = Convert.ToString(m_dDefaultLevelValue);

            if (MeltazoCtrl.GetParamFloat(
                MeltazoControlID.SpkCalibratorSurroundLeftLevel, out val))
                lblSLLevel.Text = Convert.ToString(val);
            else
                lblSLLevel.Text = Convert.ToString(m_dDefaultLevelValue);

            if (MeltazoCtrl.GetParamFloat(
                MeltazoControlID.SpkCalibratorSurroundRightLevel, out val))
                lblSRLevel.Text = Convert.ToString(val);
            else
                lblSRLevel.Text = Convert.ToString(m_dDefaultLevelValue);

            if (MeltazoCtrl.GetParamFloat(
                MeltazoControlID.SpkCalibratorRearLeftLevel, out val))
                lblRLLevel.Text = Convert.ToString(val);
            else
                lblRLLevel.Text = Convert.ToString(m_dDefaultLevelValue);

            if (MeltazoCtrl.GetParamFloat(
                MeltazoControlID.SpkCalibratorRearRightLevel, out val))
                lblRRLevel.Text = Convert.ToString(val);
            else
                lblRRLevel.Text = Convert.ToString(m_dDefaultLevelValue);

            // The LFE channel level goes into the woofer label. The woofer has a level but its
            // distance is not loaded in this class.
            if (MeltazoCtrl.GetParamFloat(
                MeltazoControlID.SpkCalibratorLFELevel, out val))
                lblWooferLevel.Text = Convert.ToString(val);
            else
                lblWooferLevel.Text = Convert.ToString(m_dDefaultLevelValue);
        }

        /// <summary>
        /// This function is to show and hide the buttons on top of each image button
        /// </summary>
        /// <param name="sender"> the sender object</param>
        /// <param name="isRevealAllButtons">Indicate if the buttons of the sender 
        /// are shown after all of them are hidden</param>
        private void RevealAddSubstractButtons(object sender, bool isRevealAllButtons)
        {
            //First, hide everything first
            btnAddFLDistance.Visibility = Visibility.Hidden;
            btnSubstractFLDistance.Visibility = Visibility.Hidden;
            btnAddFLLevel.Visibility = Visibility.Hidden;
            btnSubstractFLLevel.Visibility = Visibility.Hidden;
            btnAddFRDistance.Visibility = Visibility.Hidden;
            btnSubstractFRDistance.Visibility = Visibility.Hidden;
            btnAddFRLevel.Visibility = Visibility.Hidden;
            btnSubstractFRLevel.Visibility = Visibility.Hidden;
            btnAddFCtrDistance.Visibility = Visibility.Hidden;
            btnSubstractFCtrDistance.Visibility = Visibility.Hidden;
            btnAddFCtrLevel.Visibility = Visibility.Hidden;
            btnSubstractFCtrLevel.Visibility = Visibility.Hidden;
            btnAddSLDistance.Visibility = Visibility.Hidden;
            btnSubstractSLDistance.Visibility = Visibility.Hidden;
            btnAddSLLevel.Visibility = Visibility.Hidden;
            btnSubstractSLLevel.Visibility = Visibility.Hidden;
            btnAddSRDistance.Visibility = Visibility.Hidden;
            btnSubstractSRDistance.Visibility = Visibility.Hidden;
            btnAddSRLevel.Visibility = Visibility.Hidden;
            btnSubstractSRLevel.Visibility = Visibility.Hidden;
            btnAddRLDistance.Visibility = Visibility.Hidden;
            btnSubstractRLDistance.Visibility = Visibility.Hidden;
            btnAddRLLevel.Visibility = Visibility.Hidden;
            btnSubstractRLLevel.Visibility = Visibility.Hidden;
            btnAddRRDistance.Visibility = Visibility.Hidden;
            btnSubstractRRDistance.Visibility = Visibility.Hidden;
            btnAddRRLevel.Visibility = Visibility.Hidden;
            btnSubstractRRLevel.Visibility = Visibility.Hidden;
            btnAddWooferLevel.Visibility = Visibility.Hidden;
            btnSubstractWooferLevel.Visibility = Visibility.Hidden;            
            // Every button is hidden before any is revealed, so at most one speaker's adjust
            // buttons and highlight stay visible at a time.
            hideAllGridHighlightVisibility();
            hideAllIMGHighlightVisibility();

            // When this is false, the call ends with every adjust button and highlight hidden,
            // which leaves no speaker selected.
            if (isRevealAllButtons)
            {
                // The sender is matched by reference against each icon. A sender that is none of
                // them leaves everything hidden.
                if (sender == imgSpeakerFrontLeft)
                {
                    btnAddFLDistance.Visibility = Visibility.Visible;
                    btnSubstractFLDistance.Visibility = Visibility.Visible;
                    btnAddFLLevel.Visibility = Visibility.Visible;
                    btnSubstractFLLevel.Visibility = Visibility.Visible;
                    gridFL.Visibility = Visibility.Visible;
                    imgSpeakerHighlightFL.Visibility = Visibility.Visible;
                    // Only the selected speaker's distance, feet and level labels get this
                    // background in this method.
                    lblFLDistance.Background = bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                    lblFLDistanceInFeet.Background = bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                    lblFLLevel.Background = bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                }
                else if (sender == imgSpeakerFrontRight)
                {
                    btnAddFRDistance.Visibility = Visibility.Visible;
                    btnSubstractFRDistance.Visibility = Visibility.Visible;
                    btnAddFRLevel.Visibility = Visibility.Visible;
                    btnSubstractFRLevel.Visibility = Visibility.Visible;
                    gridFR.Visibility = Visibility.Visible;
                    imgSpeakerHighlightFR.Visibility = Visibility.Visible;
                    lblFRDistance.Background = bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                    lblFRDistanceInFeet.Background = bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                    lblFRLevel.Background = bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                }
                else if (sender == imgSpeakerFrontCenter)
                {
                    btnAddFCtrDistance.Visibility = Visibility.Visible;
                    btnSubstractFCtrDistance.Visibility = Visibility.Visible;
                    btnAddFCtrLevel.Visibility = Visibility.Visible;
                    btnSubstractFCtrLevel.Visibility = Visibility.Visible;
                    gridFCtr.Visibility = Visibility.Visible;
                    imgSpeakerHighlightCenter.Visibility = Visibility.Visible;
                    lblFCtrDistance.Background = bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                    lblFCtrDistanceInFeet.Background = bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                    lblFCtrLevel.Background = bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                }
                else if (sender == imgSpeakerMiddleLeft)
                {
                    btnAddSLDistance.Visibility = Visibility.Visible;
                    btnSubstractSLDistance.Visibility = Visibility.Visible;
                    btnAddSLLevel.Visibility = Visibility.Visible;
                    btnSubstractSLLevel.Visibility = Visibility.Visible;
                    gridSL.Visibility = Visibility.Visible;
                    imgSpeakerHighlightSL.Visibility = Visibility.Visible;
                    lblSLDistance.Background = bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                    lblSLDistanceInFeet.Background = bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                    lblSLLevel.Background = bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                }
                else if (sender == imgSpeakerMiddleRight)
                {
                    btnAddSRDistance.Visibility = Visibility.Visible;
                    btnSubstractSRDistance.Visibility = Visibility.Visible;
                    btnAddSRLevel.Visibility = Visibility.Visible;
                    btnSubstractSRLevel.Visibility = Visibility.Visible;
                    gridSR.Visibility = Visibility.Visible;
                    imgSpeakerHighlightSR.Visibility = Visibility.Visible;
                    lblSRDistance.Background = bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                    lblSRDistanceInFeet.Background = bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                    lblSRLevel.Background = bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                }
                else if (sender == imgSpeakerBackLeft)
                {
                    btnAddRLDistance.Visibility = Visibility.Visible;
                    btnSubstractRLDistance.Visibility = Visibility.Visible;
                    btnAddRLLevel.Visibility = Visibility.Visible;
                    btnSubstractRLLevel.Visibility = Visibility.Visible;
                    gridRL.Visibility = Visibility.Visible;
                    imgSpeakerHighlightRL.Visibility = Visibility.Visible;
                    lblRLDistance.Background = bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                    lblRLDistanceInFeet.Background = bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                    lblRLLevel.Background = bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                }
                else if (sender == imgSpeakerBackRight)
                {
                    btnAddRRDistance.Visibility = Visibility.Visible;
                    btnSubstractRRDistance.Visibility = Visibility.Visible;
                    btnAddRRLevel.Visibility = Visibility.Visible;
                    btnSubstractRRLevel.Visibility = Visibility.Visible;
                    gridRR.Visibility = Visibility.Visible;
                    imgSpeakerHighlightRR.Visibility = Visibility.Visible;
                    lblRRDistance.Background = bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                    lblRRDistanceInFeet.Background = bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                    lblRRLevel.Background = bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                }
                else if (sender == imgWoofer)
                {
                    // The woofer gets level buttons only and no distance buttons. The woofer image
                    // itself is made visible in place of a separate highlight image, and its
                    // distance label still gets the selected background.
                    btnAddWooferLevel.Visibility = Visibility.Visible;
                    btnSubstractWooferLevel.Visibility = Visibility.Visible;
                    gridWoofer.Visibility = Visibility.Visible;
                    imgWoofer.Visibility = Visibility.Visible;
                    lblWooferDistance.Background =
                                            bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                    lblWooferLevel.Background = bc.ConvertFrom("#FF1E0005") as SolidColorBrush;
                }
            }
        }
    }
}
