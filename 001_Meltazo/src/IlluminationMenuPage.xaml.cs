/*
 * Keeps the page's auto-pulsate checkbox and its intensity and pulsation sliders in step with the
 * lighting parameters held by a MeltazoControl. On load, each parameter is read and pushed into
 * its control, and the bUpdateUI flag, shared with every change handler, stops those assignments
 * from echoing back. After loading, each user edit is written straight to the control. Text blocks
 * swap between two resource brushes as their enabled state changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for IlluminationMenuPage.xaml
    /// </summary>
    public partial class IlluminationMenuPage : MeltazoPage
    {
        private MeltazoControl MeltazoCtrl;
        private CTSpeakers ctSpeakers;
        private MainWindow    mainWin = null;
        /// <summary>
        /// Set only for the duration of Page_Loaded; each checkbox and slider handler tests it
        /// before calling a setter.
        /// </summary>
        private bool bUpdateUI = false;
        public IlluminationMenuPage(MeltazoControl malCtrl, CTSpeakers ctSpeakersTemp, MainWindow mainWinTemp)
        {
            InitializeComponent();

            MeltazoCtrl = malCtrl;
            ctSpeakers = ctSpeakersTemp;
            mainWin = mainWinTemp;
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Reads the lighting into the controls; bUpdateUI keeps those settings from being written
        /// back.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            bool autoPulsate;
            uint level;
            bUpdateUI = true;
            // When a read fails, the control keeps whatever value it already shows, and nothing is
            // written in its place.
            if (MeltazoCtrl.GetParamBool(MeltazoControlID.LightingAutoPulsate, out autoPulsate))
                ckAutoPulsate.IsChecked = autoPulsate;
            if (MeltazoCtrl.GetParamInt(MeltazoControlID.LightingIntensity, out level))
                sldrIntensity.Value = level;
            if (MeltazoCtrl.GetParamInt(MeltazoControlID.LightingPulsation, out level))
                sldrPulsation.Value = level;
            bUpdateUI = false;
        }

        private void ckAutoPulsate_Checked(object sender, RoutedEventArgs e)
        {
            if (!bUpdateUI) MeltazoCtrl.SetParamBool(MeltazoControlID.LightingAutoPulsate, true);
        }

        private void ckAutoPulsate_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!bUpdateUI) MeltazoCtrl.SetParamBool(MeltazoControlID.LightingAutoPulsate, false);
        }

        private void sldrIntensity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider's double is rounded before the uint cast, so 37.6 sends 38 rather than
            // being truncated to 37.
            if (!bUpdateUI) MeltazoCtrl.SetParamInt(MeltazoControlID.LightingIntensity, (uint)System.Math.Round(e.NewValue));
        }

        private void sldrPulsation_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!bUpdateUI) MeltazoCtrl.SetParamInt(MeltazoControlID.LightingPulsation, (uint)System.Math.Round(e.NewValue));
        }

        private void txtBlock_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The sender is cast to TextBlock, so this handler should only be attached to
            // TextBlock elements.
            if ((sender as TextBlock).IsEnabled)
            {
                (sender as TextBlock).Foreground = MeltazoUtil.GetResourceSolidColorBrush("MainFontBrush");
            }
            else
            {
                (sender as TextBlock).Foreground = MeltazoUtil.GetResourceSolidColorBrush("MainFontDisableBrush");
            }
        }
    }
}
