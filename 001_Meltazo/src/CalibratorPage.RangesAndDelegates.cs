using System;
using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for CalibratorPage.xaml
    /// </summary>
    public partial class CalibratorPage : MeltazoPage
    {
        // Change the max, min, default value, and interval for Level and Distance

        //Level: default value is 0dB. no interval
        private static Double m_dMaxLevel = 20.0d;
        /// <summary>
        /// Level range is symmetric around the 0dB default, so a slider spans 40dB in total.
        /// </summary>
        private static Double m_dMinLevel = -20.0d;
        private static Double m_dDefaultLevelValue = 0.0d;
        private static Double m_dLevelLargeChange = 1.0d;


        //Distance: default value is 2 meters. interval = 0.1 meter
        private static Double m_dMinDistance = 0.7d;
        /// <summary>
        /// Distance runs from 0.7 to 2.4 meters; the 2.0 default lies inside this range.
        /// </summary>
        private static Double m_dMaxDistance = 2.4d;
        /// <summary>
        /// Public, unlike the other limits, so other code can read the default distance.
        /// </summary>
        public static Double m_dDefaultDistanceValue = 2.0d;
        /// <summary>
        /// One large change moves distance by 0.1 meter, giving 17 steps across the range.
        /// </summary>
        private static Double m_dDistanceLargeChange = 0.1d;

        static Double TopTimes = 1.0;

        #region delegate used for the control
        private delegate void changeButtonHighlightToDownDelegate(Object thisSender);
        private delegate void changeButtonHighlightToNormalDelegate(Object thisSender);
        private delegate void changeButtonHighlightToOverDelegate(Object thisSender);
        #endregion
    }
}
