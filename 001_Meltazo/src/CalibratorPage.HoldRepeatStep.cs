/*
 * Handles one step of the calibrator page's plus and minus image buttons. ChangeButtonColorToOver
 * takes the Image that raised an event, swaps it to its highlighted picture and applies one step.
 * ChangeButtonColorToNormal swaps the same pictures back. For the speaker distance buttons, a step
 * stores the speaker image and a top/left offset pair in the page fields SpeakerToMove, topValue
 * and leftValue, then passes them to AllocateSpeakerToNewLocation. For the level buttons, a step
 * adds or subtracts 1 to the number shown in the matching label, bounded by m_dMinLevel and
 * m_dMaxLevel. Buttons are identified by reference comparison with the page's named Image fields,
 * and Normal restores pictures only, never a step.
 */
#region Using Directives

using System;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using CTSndCrLib;

#endregion

namespace Meltazo
{
    public partial class CalibratorPage : MeltazoPage
    {
        /// <summary>
        /// Runs two conditional passes over the same sender. The first sets the highlight pictures
        /// and the second applies the value step. A distance button also highlights the picture of
        /// the speaker it moves, while a level button changes only its own picture. Each matching
        /// branch applies a single step of fixed size, so several steps need several calls. Nothing
        /// here resets the pictures; that is left to ChangeButtonColorToNormal.
        /// </summary>
        void ChangeButtonColorToOver(Object sender)
        {
            // The explicit cast is evaluated before any comparison, so a sender that is not an
            // Image throws InvalidCastException here. A null sender casts to null and matches no
            // branch as long as the named buttons exist, so nothing changes.
            if ((Image)sender == btnAddFLDistance)
            {
                // A distance button swaps both its own picture and the picture of the speaker it
                // moves, so the speaker shows highlighted while its button does.
                // ChangeButtonColorToNormal restores both.
                btnAddFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffOver");
            }
            else if ((Image)sender == btnSubstractFLDistance)
            {
                // Add and Subtract for the same speaker set the same speaker picture; only the
                // button picture differs between plus and minus.
                btnSubstractFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffOver");
            }
            else if ((Image)sender == btnAddFRDistance)
            {
                btnAddFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffOver");
            }
            else if ((Image)sender == btnSubstractFRDistance)
            {
                btnSubstractFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffOver");
            }
            else if ((Image)sender == btnAddFCtrDistance)
            {
                btnAddFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffOver");
            }
            else if ((Image)sender == btnSubstractFCtrDistance)
            {
                btnSubstractFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffOver");
            }
            else if ((Image)sender == btnAddSLDistance)
            {
                btnAddSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffOver");
            }
            else if ((Image)sender == btnSubstractSLDistance)
            {
                btnSubstractSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffOver");
            }
            else if ((Image)sender == btnAddSRDistance)
            {
                // The right side speaker uses the same pattern as the left side one, with its own
                // SR speaker resource.
                btnAddSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffOver");
            }
            else if ((Image)sender == btnSubstractSRDistance)
            {
                btnSubstractSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffOver");
            }
            else if ((Image)sender == btnAddRLDistance)
            {
                btnAddRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffOver");
            }
            else if ((Image)sender == btnSubstractRLDistance)
            {
                btnSubstractRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffOver");
            }
            else if ((Image)sender == btnAddRRDistance)
            {
                // Rear right is the last distance button; the level branches that follow touch
                // only their own button picture.
                btnAddRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffOver");
            }
            else if ((Image)sender == btnSubstractRRDistance)
            {
                btnSubstractRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffOver");
            }
            else if ((Image)sender == btnAddFLLevel)
                btnAddFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            else if ((Image)sender == btnSubstractFLLevel)
                btnSubstractFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            else if ((Image)sender == btnAddFRLevel)
                btnAddFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            else if ((Image)sender == btnSubstractFRLevel)
                btnSubstractFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            else if ((Image)sender == btnAddFCtrLevel)
                btnAddFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            else if ((Image)sender == btnSubstractFCtrLevel)
                btnSubstractFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            else if ((Image)sender == btnAddSLLevel)
                btnAddSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            else if ((Image)sender == btnSubstractSLLevel)
                btnSubstractSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            else if ((Image)sender == btnAddSRLevel)
                btnAddSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            else if ((Image)sender == btnSubstractSRLevel)
                btnSubstractSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            else if ((Image)sender == btnAddRLLevel)
                btnAddRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            else if ((Image)sender == btnSubstractRLLevel)
                btnSubstractRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            else if ((Image)sender == btnAddRRLevel)
                btnAddRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            else if ((Image)sender == btnSubstractRRLevel)
                btnSubstractRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            else if ((Image)sender == btnAddWooferLevel)
                btnAddWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            else if ((Image)sender == btnSubstractWooferLevel)
                btnSubstractWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");

            if ((Image)sender == btnAddFLDistance)
            {
                // SpeakerToMove, topValue and leftValue are page fields, not locals, so they keep
                // the last distance step's values after this method returns.
                SpeakerToMove = imgSpeakerFrontLeft;
                // For every speaker, the Add branch passes the exact negation of its Subtract
                // branch's pair, here -3,-2 against 3,2. One Add followed by one Subtract
                // therefore hands AllocateSpeakerToNewLocation offsets that sum to zero.
                topValue = -3;
                leftValue = -2;
                // SpeakerToMove, topValue and leftValue are all assigned just before this call in every
                // branch, so nothing left over from an earlier call reaches
                // AllocateSpeakerToNewLocation from this chain.
                AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
            }
            else if ((Image)sender == btnSubstractFLDistance)
            {
                SpeakerToMove = imgSpeakerFrontLeft;
                topValue = 3;
                leftValue = 2;
                AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
            }
            else if ((Image)sender == btnAddFRDistance)
            {
                // Front right uses the same pair as front left: -3 and -2 for Add, 3 and 2 for
                // Subtract.
                SpeakerToMove = imgSpeakerFrontRight;
                topValue = -3;
                leftValue = -2;
                AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
            }
            else if ((Image)sender == btnSubstractFRDistance)
            {
                SpeakerToMove = imgSpeakerFrontRight;
                topValue = 3;
                leftValue = 2;
                AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
            }
            else if ((Image)sender == btnAddFCtrDistance)
            {
                // The center speaker's pair has leftValue 0 in both directions, so only topValue
                // is nonzero for it.
                SpeakerToMove = imgSpeakerFrontCenter;
                topValue = -3;
                leftValue = 0;
                AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
            }
            else if ((Image)sender == btnSubstractFCtrDistance)
            {
                SpeakerToMove = imgSpeakerFrontCenter;
                topValue = 3;
                leftValue = 0;
                AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
            }
            else if ((Image)sender == btnAddSLDistance)
            {
                // The side speakers are the only ones with topValue 0, and their leftValue has
                // magnitude 5 instead of 2.
                SpeakerToMove = imgSpeakerMiddleLeft;
                topValue = 0;
                leftValue = -5;
                AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
            }
            else if ((Image)sender == btnSubstractSLDistance)
            {
                SpeakerToMove = imgSpeakerMiddleLeft;
                topValue = 0;
                leftValue = 5;
                AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
            }
            else if ((Image)sender == btnAddSRDistance)
            {
                // For Add, the right side speaker gets leftValue +5 while the left side speaker
                // gets -5; Subtract reverses both signs.
                SpeakerToMove = imgSpeakerMiddleRight;
                topValue = 0;
                leftValue = 5;
                AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
            }
            else if ((Image)sender == btnSubstractSRDistance)
            {
                SpeakerToMove = imgSpeakerMiddleRight;
                topValue = 0;
                leftValue = -5;
                AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
            }
            else if ((Image)sender == btnAddRLDistance)
            {
                // The rear speakers have topValue +3 for Add, the opposite sign from the front
                // speakers' -3.
                SpeakerToMove = imgSpeakerBackLeft;
                topValue = 3;
                leftValue = -2;
                AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
            }
            else if ((Image)sender == btnSubstractRLDistance)
            {
                SpeakerToMove = imgSpeakerBackLeft;
                topValue = -3;
                leftValue = 2;
                AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
            }
            else if ((Image)sender == btnAddRRDistance)
            {
                // Rear right's Add pair (3, 2) differs from rear left's (3, -2) only in the sign
                // of leftValue.
                SpeakerToMove = imgSpeakerBackRight;
                topValue = 3;
                leftValue = 2;
                AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
            }
            else if ((Image)sender == btnSubstractRRDistance)
            {
                // Negation of the rear right Add pair, completing the rule that every Subtract
                // mirrors its Add.
                SpeakerToMove = imgSpeakerBackRight;
                topValue = -3;
                leftValue = -2;
                AllocateSpeakerToNewLocation(SpeakerToMove, null, topValue, leftValue);
            }
            else if ((Image)sender == btnAddFLLevel)
            {
                if (Convert.ToDouble(lblFLLevel.Text) < m_dMaxLevel)
                    lblFLLevel.Text = Convert.ToString(Convert.ToDouble(lblFLLevel.Text) + 1);
            }
            else if ((Image)sender == btnSubstractFLLevel)
            {
                // Mirror of the Add case, checked against m_dMinLevel. With text "-4" and a
                // minimum of -5, -4 > -5 gives "-5", and a further call stops there. The
                // comparison uses the value before the step, and the step is always exactly 1.
                if (Convert.ToDouble(lblFLLevel.Text) > m_dMinLevel)
                    lblFLLevel.Text = Convert.ToString(Convert.ToDouble(lblFLLevel.Text) - 1);
            }
            else if ((Image)sender == btnAddFRLevel)
            {
                if (Convert.ToDouble(lblFRLevel.Text) < m_dMaxLevel)
                    lblFRLevel.Text = Convert.ToString(Convert.ToDouble(lblFRLevel.Text) + 1);
            }
            else if ((Image)sender == btnSubstractFRLevel)
            {
                if (Convert.ToDouble(lblFRLevel.Text) > m_dMinLevel)
                    lblFRLevel.Text = Convert.ToString(Convert.ToDouble(lblFRLevel.Text) - 1);
            }
            else if ((Image)sender == btnAddFCtrLevel)
            {
                // The label is both the display and the only stored level this code reads: the
                // number is parsed from its Text and written back to it on every step.
                if (Convert.ToDouble(lblFCtrLevel.Text) < m_dMaxLevel)
                    lblFCtrLevel.Text = Convert.ToString(Convert.ToDouble(lblFCtrLevel.Text) + 1);
            }
            else if ((Image)sender == btnSubstractFCtrLevel)
            {
                if (Convert.ToDouble(lblFCtrLevel.Text) > m_dMinLevel)
                    lblFCtrLevel.Text = Convert.ToString(Convert.ToDouble(lblFCtrLevel.Text) - 1);
            }
            else if ((Image)sender == btnAddSLLevel)
            {
                if (Convert.ToDouble(lblSLLevel.Text) < m_dMaxLevel)
                    lblSLLevel.Text = Convert.ToString(Convert.ToDouble(lblSLLevel.Text) + 1);
            }
            else if ((Image)sender == btnSubstractSLLevel)
            {
                if (Convert.ToDouble(lblSLLevel.Text) > m_dMinLevel)
                    lblSLLevel.Text = Convert.ToString(Convert.ToDouble(lblSLLevel.Text) - 1);
            }
            else if ((Image)sender == btnAddSRLevel)
            {
                if (Convert.ToDouble(lblSRLevel.Text) < m_dMaxLevel)
                    lblSRLevel.Text = Convert.ToString(Convert.ToDouble(lblSRLevel.Text) + 1);
            }
            if ((Image)sender == btnSubstractSRLevel)
            {
                if (Convert.ToDouble(lblSRLevel.Text) > m_dMinLevel)
                    lblSRLevel.Text = Convert.ToString(Convert.ToDouble(lblSRLevel.Text) - 1);
            }
            else if ((Image)sender == btnAddRLLevel)
            {
                // The rear channels follow the same parse, compare and rewrite sequence as the
                // front and side ones.
                if (Convert.ToDouble(lblRLLevel.Text) < m_dMaxLevel)
                    lblRLLevel.Text = Convert.ToString(Convert.ToDouble(lblRLLevel.Text) + 1);
            }
            else if ((Image)sender == btnSubstractRLLevel)
            {
                if (Convert.ToDouble(lblRLLevel.Text) > m_dMinLevel)
                    lblRLLevel.Text = Convert.ToString(Convert.ToDouble(lblRLLevel.Text) - 1);
            }
            else if ((Image)sender == btnAddRRLevel)
            {
                if (Convert.ToDouble(lblRRLevel.Text) < m_dMaxLevel)
                    lblRRLevel.Text = Convert.ToString(Convert.ToDouble(lblRRLevel.Text) + 1);
            }
            else if ((Image)sender == btnSubstractRRLevel)
            {
                if (Convert.ToDouble(lblRRLevel.Text) > m_dMinLevel)
                    lblRRLevel.Text = Convert.ToString(Convert.ToDouble(lblRRLevel.Text) - 1);
            }
            else if ((Image)sender == btnAddWooferLevel)
            {
                // The woofer label is bounded by the same m_dMinLevel and m_dMaxLevel as every
                // speaker channel.
                if (Convert.ToDouble(lblWooferLevel.Text) < m_dMaxLevel)
                    lblWooferLevel.Text = Convert.ToString(Convert.ToDouble(lblWooferLevel.Text) + 1);
            }
            else if ((Image)sender == btnSubstractWooferLevel)
            {
                // A label that starts outside the range is not pulled back in. Below m_dMinLevel
                // this branch leaves it unchanged, and only the Add branch can raise it.
                if (Convert.ToDouble(lblWooferLevel.Text) > m_dMinLevel)
                    lblWooferLevel.Text = Convert.ToString(Convert.ToDouble(lblWooferLevel.Text) - 1);
            }
            
        }

        /// <summary>
        /// Reverses the picture changes of ChangeButtonColorToOver for the same sender, using the
        /// matching Normal resources. It changes no level text and moves no speaker, so calling it
        /// never undoes a step. The same cast rules apply: a non-Image sender throws, and a null
        /// sender changes nothing.
        /// </summary>
        void ChangeButtonColorToNormal(Object sender)
        {
            // The branch order and targets match the first pass of ChangeButtonColorToOver, so
            // every picture that method highlights is restored here.
            if ((Image)sender == btnAddFLDistance)
            {
                // A distance button also restores its speaker picture to the SpkOffNormal variant,
                // so the speaker's highlight ends together with its button's.
                btnAddFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffNormal");
            }
            else if ((Image)sender == btnSubstractFLDistance)
            {
                btnSubstractFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffNormal");
            }
            else if ((Image)sender == btnAddFRDistance)
            {
                btnAddFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffNormal");
            }
            else if ((Image)sender == btnSubstractFRDistance)
            {
                btnSubstractFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffNormal");
            }
            else if ((Image)sender == btnAddFCtrDistance)
            {
                btnAddFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffNormal");
            }
            else if ((Image)sender == btnSubstractFCtrDistance)
            {
                btnSubstractFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffNormal");
            }
            else if ((Image)sender == btnAddSLDistance)
            {
                // As in ChangeButtonColorToOver, both side-speaker buttons of a pair restore the
                // same speaker picture.
                btnAddSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffNormal");
            }
            else if ((Image)sender == btnSubstractSLDistance)
            {
                btnSubstractSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffNormal");
            }
            else if ((Image)sender == btnAddSRDistance)
            {
                btnAddSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffNormal");
            }
            else if ((Image)sender == btnSubstractSRDistance)
            {
                btnSubstractSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffNormal");
            }
            else if ((Image)sender == btnAddRLDistance)
            {
                btnAddRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffNormal");
            }
            else if ((Image)sender == btnSubstractRLDistance)
            {
                btnSubstractRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffNormal");
            }
            else if ((Image)sender == btnAddRRDistance)
            {
                btnAddRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffNormal");
            }
            else if ((Image)sender == btnSubstractRRDistance)
            {
                btnSubstractRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
                // Rear right is the last speaker picture restored; the level branches that follow
                // reset only their own button.
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffNormal");
            }
            else if ((Image)sender == btnAddFLLevel)
                btnAddFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            else if ((Image)sender == btnSubstractFLLevel)
                btnSubstractFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
            else if ((Image)sender == btnAddFRLevel)
                btnAddFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            else if ((Image)sender == btnSubstractFRLevel)
                btnSubstractFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
            else if ((Image)sender == btnAddFCtrLevel)
                btnAddFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            else if ((Image)sender == btnSubstractFCtrLevel)
                btnSubstractFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
            else if ((Image)sender == btnAddSLLevel)
                btnAddSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            else if ((Image)sender == btnSubstractSLLevel)
                btnSubstractSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
            else if ((Image)sender == btnAddSRLevel)
                btnAddSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            else if ((Image)sender == btnSubstractSRLevel)
                btnSubstractSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
            else if ((Image)sender == btnAddRLLevel)
                btnAddRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            else if ((Image)sender == btnSubstractRLLevel)
                btnSubstractRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
            else if ((Image)sender == btnAddRRLevel)
                btnAddRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            else if ((Image)sender == btnSubstractRRLevel)
                btnSubstractRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
            else if ((Image)sender == btnAddWooferLevel)
                btnAddWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            else if ((Image)sender == btnSubstractWooferLevel)
                btnSubstractWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
        }
	}
}
