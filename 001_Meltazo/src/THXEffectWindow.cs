using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Meltazo
{
    /// <summary>
    /// Effect overlay of the SBX page: a borderless window laid over the demo area that shows one
    /// effect's name, whether it is on, and its level as a bar. Each effect's level is kept
    /// normalised to its slider's range (InitializeNormalizer); ShowWithTHXEffect fades the
    /// window in for one effect and HideWithAnimation fades it out and hides it.
    /// </summary>
    public class THXEffectWindow : Window
    {
        private const int EffectCount = 5;
        private static readonly string[] EffectNames = { "Surround", "Crystalizer", "Bass", "Dialog Plus", "Smart Volume" };

        private double[] Levels = new double[EffectCount];
        private bool[] Enables = new bool[EffectCount];
        private int[] NormalizerMin = new int[EffectCount];
        private int[] NormalizerMax = { 100, 100, 100, 100, 100 };
        private THXEffectControl.THXEffectMode CurrentMode;
        private bool bHiding = false;

        private TextBlock tblkEffect = new TextBlock();
        private TextBlock tblkState = new TextBlock();
        private ProgressBar pbarLevel = new ProgressBar();

        public THXEffectWindow()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            ResizeMode = ResizeMode.NoResize;
            ShowActivated = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            Background = new SolidColorBrush(Color.FromArgb(0xC0, 0, 0, 0));
            Foreground = Brushes.White;
            tblkEffect.FontSize = 18;
            tblkEffect.HorizontalAlignment = HorizontalAlignment.Center;
            tblkState.HorizontalAlignment = HorizontalAlignment.Center;
            pbarLevel.Maximum = 1.0;
            pbarLevel.Height = 8;
            pbarLevel.Margin = new Thickness(20, 8, 20, 0);
            StackPanel pnlMain = new StackPanel();
            pnlMain.VerticalAlignment = VerticalAlignment.Center;
            pnlMain.Margin = new Thickness(10);
            pnlMain.Children.Add(tblkEffect);
            pnlMain.Children.Add(tblkState);
            pnlMain.Children.Add(pbarLevel);
            Content = pnlMain;
        }

        /// <summary>
        /// Gives the window the demo area's size; an undeclared size (NaN) keeps it fitting its
        /// content.
        /// </summary>
        public void SetWindowSize(double AWidth, double AHeight)
        {
            if (double.IsNaN(AWidth) || double.IsNaN(AHeight)) return;
            SizeToContent = SizeToContent.Manual;
            Width = AWidth;
            Height = AHeight;
        }

        public void SetWindowPosition(double ALeft, double ATop)
        {
            Left = ALeft;
            Top = ATop;
        }

        /// <summary>
        /// Sets the slider range that the mode's levels are normalised against.
        /// </summary>
        public void InitializeNormalizer(THXEffectControl.THXEffectMode AMode, int AMin, int AMax)
        {
            NormalizerMin[(int)AMode] = AMin;
            NormalizerMax[(int)AMode] = AMax;
            UpdateDisplay();
        }

        public void ShowWithTHXEffect(THXEffectControl.THXEffectMode AMode)
        {
            CurrentMode = AMode;
            UpdateDisplay();
            bHiding = false;
            Show();
            BeginAnimation(OpacityProperty, new DoubleAnimation(1.0, TimeSpan.FromSeconds(0.2)));
        }

        public void HideWithAnimation()
        {
            if (!IsVisible) return;
            bHiding = true;
            DoubleAnimation FadeOut = new DoubleAnimation(0.0, TimeSpan.FromSeconds(0.3));
            FadeOut.Completed += (s, e) => { if (bHiding) Hide(); };
            BeginAnimation(OpacityProperty, FadeOut);
        }

        public void SetSurroundLevel(double AValue) { SetLevel(THXEffectControl.THXEffectMode.THXEffectSurround, AValue); }
        public void SetCrystalizerLevel(double AValue) { SetLevel(THXEffectControl.THXEffectMode.THXEffectCrystalizer, AValue); }
        public void SetXbassLevel(double AValue) { SetLevel(THXEffectControl.THXEffectMode.THXEffectBass, AValue); }
        public void SetSmartVolumeLevel(double AValue) { SetLevel(THXEffectControl.THXEffectMode.THXEffectSmartVolume, AValue); }
        public void SetDialogPlusLevel(double AValue) { SetLevel(THXEffectControl.THXEffectMode.THXEffectDialogPlus, AValue); }

        public void SetSurroundEnable(bool AValue) { SetEnable(THXEffectControl.THXEffectMode.THXEffectSurround, AValue); }
        public void SetCrystalizerEnable(bool AValue) { SetEnable(THXEffectControl.THXEffectMode.THXEffectCrystalizer, AValue); }
        public void SetXbassEnable(bool AValue) { SetEnable(THXEffectControl.THXEffectMode.THXEffectBass, AValue); }
        public void SetSmartVolumeEnable(bool AValue) { SetEnable(THXEffectControl.THXEffectMode.THXEffectSmartVolume, AValue); }
        public void SetDialogPlusEnable(bool AValue) { SetEnable(THXEffectControl.THXEffectMode.THXEffectDialogPlus, AValue); }

        private void SetLevel(THXEffectControl.THXEffectMode AMode, double AValue)
        {
            Levels[(int)AMode] = AValue;
            UpdateDisplay();
        }

        private void SetEnable(THXEffectControl.THXEffectMode AMode, bool AValue)
        {
            Enables[(int)AMode] = AValue;
            UpdateDisplay();
        }

        /// <summary>
        /// Shows the current mode; its level as a fraction of the normaliser range, e.g. 46 on
        /// 0..100 fills 0.46 of the bar.
        /// </summary>
        private void UpdateDisplay()
        {
            int i = (int)CurrentMode;
            double Range = NormalizerMax[i] - NormalizerMin[i];
            tblkEffect.Text = EffectNames[i];
            tblkState.Text = Enables[i] ? "On" : "Off";
            pbarLevel.Value = Range > 0 ? (Levels[i] - NormalizerMin[i]) / Range : 0;
        }
    }
}
