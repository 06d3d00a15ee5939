/*
 * Handles mouse release, drag and hover on the speaker-calibration page's image controls. When a
 * plus or minus image is released, ControlMouseUp first restores its hover artwork. Then, unless
 * isBtnContinuouslyPressed is set, it either moves the matching speaker image by a fixed offset
 * through AllocateSpeakerToNewLocation or steps that channel's level label by one within
 * m_dMinLevel and m_dMaxLevel. Dragging depends on mouse capture: while an image holds capture,
 * MouseMove works out a position from the pointer and the mouseClick offset and passes it to the
 * same AllocateSpeakerToNewLocation, and MouseUp or LostMouseCapture releases capture to end the
 * drag. ImageMouseEnter shows a speaker's highlight, info grid and label backgrounds, and swaps
 * its artwork only when no channel is playing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Microsoft.Win32;
using System.Windows.Threading;

namespace Meltazo
{
	public partial class CalibratorPage : MeltazoPage
	{
        /// <summary>
        /// Release handler shared by the distance and level plus/minus images. It runs in three
        /// stages: restore button artwork, apply one step if allowed, then update the release
        /// flags. The stages must stay in this order, because the step stage reads
        /// isBtnContinuouslyPressed before the last two lines clear it.
        /// </summary>
        private void ControlMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Every check casts sender to Image, so this handler must only be attached to Image
            // controls; any other sender throws InvalidCastException at the first cast. The checks
            // are separate ifs rather than else-if, so each one is tested on every release, and
            // only the block whose field equals sender takes effect.
            if ((Image)sender == btnAddFLDistance)
            {   
                // The pointer is still over the button when it is released, so the plus image goes
                // back to its hover state rather than its pressed one. The front-left speaker
                // image is reset to the same off-hover resource that ImageMouseEnter sets when no
                // channel is playing.
                btnAddFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffOver");
            }

            // Minus buttons follow the same pattern with the minus hover resource; the speaker
            // image they reset is the same one the matching plus button resets.
            if ((Image)sender == btnSubstractFLDistance)
            {
                btnSubstractFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffOver");
            }

            if ((Image)sender == btnAddFRDistance)
            {
                btnAddFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffOver");
            }

            if ((Image)sender == btnSubstractFRDistance)
            {
                btnSubstractFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffOver");
            }

            // The centre channel uses its own Ctr speaker resource, but otherwise follows the same
            // plus/minus pattern as the front pair.
            if ((Image)sender == btnAddFCtrDistance)
            {
                btnAddFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffOver");
            }

            if ((Image)sender == btnSubstractFCtrDistance)
            {
                btnSubstractFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffOver");
            }

            // The side and rear pairs below repeat the pattern, each resetting its own speaker
            // image (MiddleLeft, MiddleRight, BackLeft, BackRight).
            if ((Image)sender == btnAddSLDistance)
            {
                btnAddSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffOver");
            }

            if ((Image)sender == btnSubstractSLDistance)
            {
                btnSubstractSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffOver");
            }

            if ((Image)sender == btnAddSRDistance)
            {
                btnAddSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffOver");
            }

            if ((Image)sender == btnSubstractSRDistance)
            {
                btnSubstractSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffOver");
            }
            if ((Image)sender == btnAddRLDistance)
            {
                btnAddRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffOver");
            }

            if ((Image)sender == btnSubstractRLDistance)
            {
                btnSubstractRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffOver");
            }

            if ((Image)sender == btnAddRRDistance)
            {
                btnAddRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffOver");
            }

            if ((Image)sender == btnSubstractRRDistance)
            {
                btnSubstractRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffOver");
            }

            // Add / Subtract Channel Level Configuration

            if ((Image)sender == btnAddFLLevel)
                btnAddFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");

            // Level buttons only swap their own artwork; unlike the distance buttons, they leave
            // every speaker image untouched.
            if ((Image)sender == btnSubstractFLLevel)
                btnSubstractFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");

            if ((Image)sender == btnAddFRLevel)
                btnAddFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");

            if ((Image)sender == btnSubstractFRLevel)
                btnSubstractFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");

            if ((Image)sender == btnAddFCtrLevel)
                btnAddFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");

            if ((Image)sender == btnSubstractFCtrLevel)
                btnSubstractFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");

            if ((Image)sender == btnAddSLLevel)
                btnAddSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");

            if ((Image)sender == btnSubstractSLLevel)
                btnSubstractSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");

            if ((Image)sender == btnAddSRLevel)
                btnAddSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");

            if ((Image)sender == btnSubstractSRLevel)
                btnSubstractSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");

            if ((Image)sender == btnAddRLLevel)
                btnAddRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");

            if ((Image)sender == btnSubstractRLLevel)
                btnSubstractRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");

            if ((Image)sender == btnAddRRLevel)
                btnAddRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");

            if ((Image)sender == btnSubstractRRLevel)
                btnSubstractRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");

            // The woofer has level buttons only; this method has no woofer distance buttons.
            if ((Image)sender == btnAddWooferLevel)
                btnAddWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");

            if ((Image)sender == btnSubstractWooferLevel)
                btnSubstractWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");


            // Calibrated distance location (for setting map)
            if (!isBtnContinuouslyPressed)
            {
                // This block runs only when isBtnContinuouslyPressed is false, so a release that
                // ends a press already flagged as continuous applies no extra step. For each
                // distance button it passes null as the event argument to
                // AllocateSpeakerToNewLocation, together with small fixed offsets; MouseMove
                // instead passes its real event and absolute coordinates.
                if ((Image)sender == btnAddFLDistance)
                {
                    // SpeakerToMove, topValue and leftValue are fields, so they keep the last step after this
                    // handler returns.
                    SpeakerToMove = this.imgSpeakerFrontLeft;
                    // Offsets are given as top then left, the same order
                    // AllocateSpeakerToNewLocation receives them. Front-left Add passes (-3, -2)
                    // and Subtract passes (3, 2), so each Add/Subtract pair sends exactly negated
                    // values.
                    topValue = -3;
                    leftValue = -2;
                    AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
                }

                if ((Image)sender == btnSubstractFLDistance)
                {
                    SpeakerToMove = this.imgSpeakerFrontLeft;
                    topValue = 3;
                    leftValue = 2;
                    AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
                }

                if ((Image)sender == btnAddFRDistance)
                {
                    SpeakerToMove = this.imgSpeakerFrontRight;
                    topValue = -3;
                    leftValue = -2;
                    AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
                }

                if ((Image)sender == btnSubstractFRDistance)
                {
                    SpeakerToMove = this.imgSpeakerFrontRight;
                    topValue = 3;
                    leftValue = 2;
                    AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
                }

                // The centre speaker's left offset is 0, so its steps change only the top value,
                // by -3 for Add and 3 for Subtract.
                if ((Image)sender == btnAddFCtrDistance)
                {
                    SpeakerToMove = this.imgSpeakerFrontCenter;
                    topValue = -3;
                    leftValue = 0;
                    AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
                }

                if ((Image)sender == btnSubstractFCtrDistance)
                {
                    SpeakerToMove = this.imgSpeakerFrontCenter;
                    topValue = 3;
                    leftValue = 0;
                    AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
                }

                // Side speakers change only the left value, by 5. The sign is mirrored between the
                // sides: left-side Add passes -5, while right-side Add passes +5.
                if ((Image)sender == btnAddSLDistance)
                {
                    SpeakerToMove = this.imgSpeakerMiddleLeft;
                    topValue = 0;
                    leftValue = -5;
                    AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
                }

                if ((Image)sender == btnSubstractSLDistance)
                {
                    SpeakerToMove = this.imgSpeakerMiddleLeft;
                    topValue = 0;
                    leftValue = 5;
                    AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
                }

                if ((Image)sender == btnAddSRDistance)
                {
                    SpeakerToMove = this.imgSpeakerMiddleRight;
                    topValue = 0;
                    leftValue = 5;
                    AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
                }

                if ((Image)sender == btnSubstractSRDistance)
                {
                    SpeakerToMove = this.imgSpeakerMiddleRight;
                    topValue = 0;
                    leftValue = -5;
                    AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
                }

                // Rear speakers flip the top sign compared with the front ones. Rear-left Add
                // passes (3, -2) where front-left Add passes (-3, -2), and rear-right Add passes
                // (3, 2).
                if ((Image)sender == btnAddRLDistance)
                {
                    SpeakerToMove = this.imgSpeakerBackLeft;
                    topValue = 3;
                    leftValue = -2;
                    AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
                }

                if ((Image)sender == btnSubstractRLDistance)
                {
                    SpeakerToMove = this.imgSpeakerBackLeft;
                    topValue = -3;
                    leftValue = 2;
                    AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
                }

                if ((Image)sender == btnAddRRDistance)
                {
                    SpeakerToMove = this.imgSpeakerBackRight;
                    topValue = 3;
                    leftValue = 2;
                    AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
                }

                if ((Image)sender == btnSubstractRRDistance)
                {
                    SpeakerToMove = this.imgSpeakerBackRight;
                    topValue = -3;
                    leftValue = -2;
                    AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
                }

                // Calibrated channel level

                if ((Image)sender == btnAddFLLevel)
                {
                    if (Convert.ToDouble(lblFLLevel.Text) < m_dMaxLevel)
                        lblFLLevel.Text = Convert.ToString(Convert.ToDouble(lblFLLevel.Text) + 1);
                }

                if ((Image)sender == btnSubstractFLLevel)
                {
                    // Decrements mirror the increments: the value must be strictly above
                    // CalibratorPage.m_dMinLevel before 1 is subtracted, so a label sitting
                    // exactly at the minimum stays there.
                    if (Convert.ToDouble(lblFLLevel.Text) > CalibratorPage.m_dMinLevel)
                        lblFLLevel.Text = Convert.ToString(Convert.ToDouble(lblFLLevel.Text) - 1);
                }

                // Each remaining channel repeats the same parse, compare and step on its own
                // label, so the channels' levels never affect each other.
                if ((Image)sender == btnAddFRLevel)
                {
                    if (Convert.ToDouble(lblFRLevel.Text) < m_dMaxLevel)
                        lblFRLevel.Text = Convert.ToString(Convert.ToDouble(lblFRLevel.Text) + 1);
                }

                if ((Image)sender == btnSubstractFRLevel)
                {
                    if (Convert.ToDouble(lblFRLevel.Text) > CalibratorPage.m_dMinLevel)
                        lblFRLevel.Text = Convert.ToString(Convert.ToDouble(lblFRLevel.Text) - 1);
                }

                if ((Image)sender == btnAddFCtrLevel)
                {
                    if (Convert.ToDouble(lblFCtrLevel.Text) < m_dMaxLevel)
                        lblFCtrLevel.Text = Convert.ToString(Convert.ToDouble(lblFCtrLevel.Text) + 1);
                }

                if ((Image)sender == btnSubstractFCtrLevel)
                {
                    if (Convert.ToDouble(lblFCtrLevel.Text) > CalibratorPage.m_dMinLevel)
                        lblFCtrLevel.Text = Convert.ToString(Convert.ToDouble(lblFCtrLevel.Text) - 1);
                }

                if ((Image)sender == btnAddSLLevel)
                {
                    if (Convert.ToDouble(lblSLLevel.Text) < m_dMaxLevel)
                        lblSLLevel.Text = Convert.ToString(Convert.ToDouble(lblSLLevel.Text) + 1);
                }

                if ((Image)sender == btnSubstractSLLevel)
                {
                    if (Convert.ToDouble(lblSLLevel.Text) > CalibratorPage.m_dMinLevel)
                        lblSLLevel.Text = Convert.ToString(Convert.ToDouble(lblSLLevel.Text) - 1);
                }

                if ((Image)sender == btnAddSRLevel)
                {
                    if (Convert.ToDouble(lblSRLevel.Text) < m_dMaxLevel)
                        lblSRLevel.Text = Convert.ToString(Convert.ToDouble(lblSRLevel.Text) + 1);
                }

                if ((Image)sender == btnSubstractSRLevel)
                {
                    if (Convert.ToDouble(lblSRLevel.Text) > CalibratorPage.m_dMinLevel)
                        lblSRLevel.Text = Convert.ToString(Convert.ToDouble(lblSRLevel.Text) - 1);
                }

                if ((Image)sender == btnAddRLLevel)
                {
                    if (Convert.ToDouble(lblRLLevel.Text) < m_dMaxLevel)
                        lblRLLevel.Text = Convert.ToString(Convert.ToDouble(lblRLLevel.Text) + 1);
                }

                if ((Image)sender == btnSubstractRLLevel)
                {
                    if (Convert.ToDouble(lblRLLevel.Text) > CalibratorPage.m_dMinLevel)
                        lblRLLevel.Text = Convert.ToString(Convert.ToDouble(lblRLLevel.Text) - 1);
                }

                if ((Image)sender == btnAddRRLevel)
                {
                    if (Convert.ToDouble(lblRRLevel.Text) < m_dMaxLevel)
                        lblRRLevel.Text = Convert.ToString(Convert.ToDouble(lblRRLevel.Text) + 1);
                }

                if ((Image)sender == btnSubstractRRLevel)
                {
                    if (Convert.ToDouble(lblRRLevel.Text) > CalibratorPage.m_dMinLevel)
                        lblRRLevel.Text = Convert.ToString(Convert.ToDouble(lblRRLevel.Text) - 1);
                }

                // The woofer level uses the same m_dMaxLevel and m_dMinLevel bounds as the speaker
                // channels.
                if ((Image)sender == btnAddWooferLevel)
                {
                    if (Convert.ToDouble(lblWooferLevel.Text) < m_dMaxLevel)
                        lblWooferLevel.Text = Convert.ToString(Convert.ToDouble(lblWooferLevel.Text) + 1);
                }

                if ((Image)sender == btnSubstractWooferLevel)
                {
                    if (Convert.ToDouble(lblWooferLevel.Text) > CalibratorPage.m_dMinLevel)
                        lblWooferLevel.Text = Convert.ToString(Convert.ToDouble(lblWooferLevel.Text) - 1);
                }
            }

            // Both flags are set after every release, whichever image was released, even if no
            // branch above matched. Clearing isBtnContinuouslyPressed here means the next ordinary
            // release applies its single step again.
            this.isMouseUp = true;
            isBtnContinuouslyPressed = false;
        }

        /// <summary>
        /// Releasing capture is what ends a drag: after this, IsMouseCaptured is false and
        /// MouseMove returns without moving anything.
        /// </summary>
        private void MouseUp(object sender, MouseButtonEventArgs e)       
        {           
            ((Image)sender).ReleaseMouseCapture();
        }

        /// <summary>
        /// Drag handler for speaker images. It only acts while the image holds mouse capture, which
        /// MouseUp and LostMouseCapture release.
        /// </summary>
        private void MouseMove(object sender, MouseEventArgs e)
        {
            // IsMouseCaptured is true only while this image owns the mouse, so ordinary hover
            // movement falls through to the early return.
            if (((Image)sender).IsMouseCaptured)
            {
                // GetPosition(null) measures the pointer against the root element rather than
                // against the image or its canvas.
                Point pt = e.GetPosition(null);
                // Subtracting mouseClick keeps the point where the image was grabbed under the
                // pointer. For example, a pointer at (300, 200) with mouseClick at (20, 10) gives
                // Left 280 and Top 190.
                this.Left = pt.X - mouseClick.X;
                this.Top = pt.Y - mouseClick.Y;
                // The image's current canvas position is stored before the move call, so
                // canvasLeft and canvasTop still hold the pre-move values while
                // AllocateSpeakerToNewLocation runs. Canvas.GetLeft and Canvas.GetTop return NaN
                // when the attached property was never set.
                this.canvasLeft = Canvas.GetLeft(((Image)sender));
                this.canvasTop = Canvas.GetTop(((Image)sender));
                // This call passes the real event and the computed Top and Left, in the same
                // top-then-left order ControlMouseUp uses for its step offsets.
                AllocateSpeakerToNewLocation(sender, e, this.Top, this.Left);
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// This handler runs whenever the image loses capture, including after MouseUp releases it,
        /// so every way a drag can end goes through the same release call.
        /// </summary>
        private void LostMouseCapture(object sender, MouseEventArgs e)
        {            
            ((Image)sender).ReleaseMouseCapture();
        }

        /// <summary>
        /// Hover handler for the speaker and woofer images. It does nothing at all while
        /// isTestEnable is true.
        /// </summary>
        private void ImageMouseEnter(object sender, MouseEventArgs e)
        {
            if (!isTestEnable)
            {
                // For a speaker, hovering shows its highlight image and its info grid, and tints
                // its three value labels.
                if ((Image)sender == imgSpeakerFrontLeft)
                {
                    imgSpeakerHighlightFL.Visibility = Visibility.Visible;
                    gridFL.Visibility = Visibility.Visible;

                    // bc converts the colour string into a new Brush on every call, so all three
                    // labels get the same colour but separate brush objects.
                    lblFLDistance.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblFLDistanceInFeet.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblFLLevel.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                }
                if ((Image)sender == imgSpeakerFrontRight)
                {
                    imgSpeakerHighlightFR.Visibility = Visibility.Visible;
                    gridFR.Visibility = Visibility.Visible;

                    lblFRDistance.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblFRDistanceInFeet.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblFRLevel.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                }
                if ((Image)sender == imgSpeakerFrontCenter)
                {
                    imgSpeakerHighlightCenter.Visibility = Visibility.Visible;
                    gridFCtr.Visibility = Visibility.Visible;

                    lblFCtrDistance.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblFCtrDistanceInFeet.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblFCtrLevel.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                }
                if ((Image)sender == imgSpeakerMiddleLeft)
                {
                    imgSpeakerHighlightSL.Visibility = Visibility.Visible;
                    gridSL.Visibility = Visibility.Visible;

                    lblSLDistance.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblSLDistanceInFeet.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblSLLevel.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                }
                if ((Image)sender == imgSpeakerMiddleRight)
                {
                    imgSpeakerHighlightSR.Visibility = Visibility.Visible;
                    gridSR.Visibility = Visibility.Visible;

                    lblSRDistance.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblSRDistanceInFeet.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblSRLevel.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                }
                if ((Image)sender == imgSpeakerBackLeft)
                {
                    imgSpeakerHighlightRL.Visibility = Visibility.Visible;
                    gridRL.Visibility = Visibility.Visible;

                    lblRLDistance.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblRLDistanceInFeet.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblRLLevel.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                }
                if ((Image)sender == imgSpeakerBackRight)
                {
                    imgSpeakerHighlightRR.Visibility = Visibility.Visible;
                    gridRR.Visibility = Visibility.Visible;

                    lblRRDistance.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblRRDistanceInFeet.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblRRLevel.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                }
                // The woofer has no highlight image and no distance-in-feet label, so only its
                // grid and two labels change.
                if ((Image)sender == imgWoofer)
                {
                    gridWoofer.Visibility = Visibility.Visible;

                    lblWooferDistance.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblWooferLevel.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                }


                // If any channel is playing, the handler returns before any artwork swap, so a
                // playing speaker's image is not replaced on hover. Only the front-left check sits
                // inside the else, but the return means the later checks are also reached only
                // when nothing is playing.
                if (PlayFL || PlayFR || PlayFCtr || PlaySL || PlaySR || PlayRL || PlayRR || PlaySubWoofer)
                    return;
                else
                {
                    if ((Image)sender == imgSpeakerFrontLeft)
                    {
                        imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffOver");
                    }
                }

                // The swaps below use the same off-hover resources that ControlMouseUp restores,
                // so a speaker looks the same whether the pointer entered it or a nearby distance
                // button was just released.
                if ((Image)sender == imgSpeakerFrontRight)
                {
                    imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffOver");
                }

                if ((Image)sender == imgSpeakerFrontCenter)
                {
                    imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffOver");
                }

                if ((Image)sender == imgSpeakerMiddleLeft)
                {
                    imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffOver");
                }

                if ((Image)sender == imgSpeakerMiddleRight)
                {
                    imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffOver");
                }

                if ((Image)sender == imgSpeakerBackLeft)
                {
                    imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffOver");
                }

                if ((Image)sender == imgSpeakerBackRight)
                {
                    imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffOver");
                }

                if ((Image)sender == imgWoofer)
                {
                    // The woofer's off-hover resource is set only here; ControlMouseUp never
                    // changes the woofer image.
                    imgWoofer.Source  = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffOver");
                }

            }

        }
    }
}
