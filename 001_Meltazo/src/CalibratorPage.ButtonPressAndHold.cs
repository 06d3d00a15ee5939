/*
 * Gives the calibrator page's plus and minus buttons for speaker distance and level a pressed look
 * and a press-and-hold repeat. A mouse-down swaps the control's image to its Down variant, zeroes
 * the shared timer, clears isMouseUp and starts a background thread with the control as its
 * argument. That thread counts 10 ms ticks. After about one second it sets
 * isBtnContinuouslyPressed and flashes the control's Over then Normal highlight about every 110
 * ms. Leaving the control sets isMouseUp, which ends that loop, and restores the Normal images.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Meltazo
{
	public partial class CalibratorPage : MeltazoPage
	{
		#region Img

		/// <summary>
		/// Sets isMouseUp before changing any image, so the hold thread stops at its next check.
		/// That is at most one 10 ms tick later, or after a 100 ms flash finishes. The sender is
		/// then compared by reference with each control in turn.
		/// </summary>
		private void ControlMouseLeave(object sender, MouseEventArgs e)
		{
			isMouseUp = true;


			#region DistanceButton

			// A channel's plus and minus distance buttons share one speaker icon, so either button
			// resets that icon to the same Off Normal image as well as its own.
			if (sender == btnAddFLDistance)
			{
				btnAddFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
				imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffNormal");
			}
			if (sender == btnSubstractFLDistance)
			{
				btnSubstractFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
				imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffNormal");
			}
			if (sender == btnAddFRDistance)
			{
				btnAddFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
				imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffNormal");
			}
			if (sender == btnSubstractFRDistance)
			{
				btnSubstractFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
				imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffNormal");
			}
			if (sender == btnAddFCtrDistance)
			{
				btnAddFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
				imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffNormal");
			}
			if (sender == btnSubstractFCtrDistance)
			{
				btnSubstractFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
				imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffNormal");
			}

			if (sender == btnAddSLDistance)
			{
				btnAddSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
				imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffNormal");
			}
			if (sender == btnSubstractSLDistance)
			{
				btnSubstractSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
				imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffNormal");
			}
			if (sender == btnAddSRDistance)
			{
				btnAddSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
				imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffNormal");
			}
			if (sender == btnSubstractSRDistance)
			{
				btnSubstractSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
				imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffNormal");
			}

			if (sender == btnAddRLDistance)
			{
				btnAddRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
				imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffNormal");
			}
			if (sender == btnSubstractRLDistance)
			{
				btnSubstractRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
				imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffNormal");
			}
			if (sender == btnAddRRDistance)
			{
				btnAddRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
				imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffNormal");
			}
			if (sender == btnSubstractRRDistance)
			{
				btnSubstractRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
				imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffNormal");
			}

			#endregion


			#region levelbutton

			// Level buttons, including the woofer pair, have no speaker icon here, so only the
			// button's own image goes back to Normal.
			if (sender == btnAddFLLevel)
				btnAddFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
			if (sender == btnSubstractFLLevel)
				btnSubstractFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
			if (sender == btnAddFRLevel)
				btnAddFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
			if (sender == btnSubstractFRLevel)
				btnSubstractFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
			if (sender == btnAddFCtrLevel)
				btnAddFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
			if (sender == btnSubstractFCtrLevel)
				btnSubstractFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
			if (sender == btnAddSLLevel)
				btnAddSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
			if (sender == btnSubstractSLLevel)
				btnSubstractSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
			if (sender == btnAddSRLevel)
				btnAddSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
			if (sender == btnSubstractSRLevel)
				btnSubstractSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
			if (sender == btnAddRLLevel)
				btnAddRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
			if (sender == btnSubstractRLLevel)
				btnSubstractRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
			if (sender == btnAddRRLevel)
				btnAddRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
			if (sender == btnSubstractRRLevel)
				btnSubstractRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
			if (sender == btnAddWooferLevel)
				btnAddWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
			if (sender == btnSubstractWooferLevel)
				btnSubstractWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");

			#endregion
		}

		/// <summary>
		/// Starts the press path: reset the shared hold state, show Down images using the same
		/// sender-to-control mapping as ControlMouseLeave, then start a new worker thread.
		/// </summary>
		private void ControlMouseDown(object sender, MouseButtonEventArgs e)
		{

			#region timerSetting
			// The reset must come before the thread starts. If isMouseUp were still true from an
			// earlier leave, the new worker would break on its first check. A leftover timer of
			// 999 would trigger a repeat after a single 10 ms tick instead of one second.
			timer = 0;
			isMouseUp = false;
			#endregion

			#region DistanceButton

			// Mirrors the leave mapping with Down images, and the matching speaker icon also
			// switches to its Down image.
			if (sender == btnAddFLDistance)
			{
				btnAddFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
				imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffDown");
			}
			if (sender == btnSubstractFLDistance)
			{
				btnSubstractFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
				imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffDown");
			}
			if (sender == btnAddFRDistance)
			{
				btnAddFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
				imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffDown");
			}
			if (sender == btnSubstractFRDistance)
			{
				btnSubstractFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
				imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffDown");
			}
			if (sender == btnAddFCtrDistance)
			{
				btnAddFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
				imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDown");
			}
			if (sender == btnSubstractFCtrDistance)
			{
				btnSubstractFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
				imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDown");
			}

			if (sender == btnAddSLDistance)
			{
				btnAddSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
				imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDown");
			}
			if (sender == btnSubstractSLDistance)
			{
				btnSubstractSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
				imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDown");
			}
			if (sender == btnAddSRDistance)
			{
				btnAddSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
				imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDown");
			}
			if (sender == btnSubstractSRDistance)
			{
				btnSubstractSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
				imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDown");
			}

			if (sender == btnAddRLDistance)
			{
				btnAddRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
				imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDown");
			}
			if (sender == btnSubstractRLDistance)
			{
				btnSubstractRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
				imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDown");
			}
			if (sender == btnAddRRDistance)
			{
				btnAddRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
				imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDown");
			}
			if (sender == btnSubstractRRDistance)
			{
				btnSubstractRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
				imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDown");
			}
			#endregion

			#region LevelButton

			if (sender == btnAddFLLevel)
				btnAddFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
			if (sender == btnSubstractFLLevel)
				btnSubstractFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
			if (sender == btnAddFRLevel)
				btnAddFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
			if (sender == btnSubstractFRLevel)
				btnSubstractFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
			if (sender == btnAddFCtrLevel)
				btnAddFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
			if (sender == btnSubstractFCtrLevel)
				btnSubstractFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
			if (sender == btnAddSLLevel)
				btnAddSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
			if (sender == btnSubstractSLLevel)
				btnSubstractSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
			if (sender == btnAddSRLevel)
				btnAddSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
			if (sender == btnSubstractSRLevel)
				btnSubstractSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
			if (sender == btnAddRLLevel)
				btnAddRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
			if (sender == btnSubstractRLLevel)
				btnSubstractRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
			if (sender == btnAddRRLevel)
				btnAddRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
			if (sender == btnSubstractRRLevel)
				btnSubstractRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
			if (sender == btnAddWooferLevel)
				btnAddWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
			if (sender == btnSubstractWooferLevel)
				btnSubstractWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");

			#endregion

			// Each press creates a new thread and stores it in the same field, replacing the
			// earlier reference. The sender is passed as the start argument so the worker flashes
			// the control that was actually pressed.
			ThreadMouseDownIncreaseDistance = new Thread(new ParameterizedThreadStart(ThreadMouseDownIncreaseDistanceRun));
			ThreadMouseDownIncreaseDistance.Start(sender);
		}

		#endregion

		/// <summary>
		/// Polls every 10 ms instead of waiting on a signal, so it ends only when another handler
		/// sets isMouseUp. Example: 100 ticks of 10 ms take timer from 0 to 1000, which triggers
		/// the first repeat.
		/// </summary>
		private void ThreadMouseDownIncreaseDistanceRun(object sender)
		{
			// This condition never ends the loop by itself, because timer is pulled back to 999
			// whenever it reaches 1000; only the isMouseUp break exits.
			while (timer <= 1000)
			{
				// Checked only at the top of each pass, so a leave during a flash is seen after
				// the 100 ms sleep and the Normal highlight have run.
				if (isMouseUp)
					break;
				// Adds 10 for each 10 ms sleep, so timer roughly tracks the milliseconds the
				// button has been held.
				timer = timer + 10;
				Thread.Sleep(10);
				if (timer >= 1000)
				{
					// Setting 999 makes the next tick land on 1009 and repeat at once. Each later
					// repeat therefore takes about 10 ms plus the 100 ms flash, roughly 110 ms.
					timer = 999;
					// Set again on every repeat, not only on the first one.
					isBtnContinuouslyPressed = true;
					// Over, a 100 ms pause, then Normal forms the visible pulse for each repeat;
					// both highlight helpers receive the same sender object.
					changeButtonHighlightToOver(sender);
					Thread.Sleep(100);
					changeButtonHighlightToNormal(sender);
				}
			}
			// Only this worker ends here; the field may already hold the thread of a newer press.
			Thread.CurrentThread.Abort();
		}
	}
}
