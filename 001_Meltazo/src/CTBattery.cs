/*
 * Builds its display in code: a horizontal panel with the charging sign ahead of a bordered bar,
 * whose inner rectangle's width is the gauge. Each numeric property and BatteryIsLow store their
 * field and then call UpdateGauge, so the properties can be set in any order and the gauge always
 * follows the latest values. BatteryIsCharging only switches the sign's visibility and does not
 * redraw the bar.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Meltazo
{
    /// <summary>
    /// Battery gauge of wireless headsets: a battery outline filled in proportion to BatteryLevel
    /// between MinBatteryLevel and MaxBatteryLevel (rounded down to BatteryLevelStepSize), red
    /// when BatteryIsLow, with a flash sign while BatteryIsCharging. A level below the minimum
    /// (unknown) shows an empty battery.
    /// </summary>
    public class CTBattery : UserControl
    {
        /// <summary>
        /// Width of a full fill; the border is 4 wider to hold its 1-pixel line and 1-pixel padding
        /// on each side.
        /// </summary>
        private const double BarWidth = 24;

        private Rectangle rectLevel = new Rectangle();
        private TextBlock tblkCharging = new TextBlock();
        private int FBatteryLevel;
        private int FMaxBatteryLevel = 100;
        private int FMinBatteryLevel;
        private int FBatteryLevelStepSize = 1;
        private bool FBatteryIsLow;

        public CTBattery()
        {
            Border bdrBattery = new Border();
            bdrBattery.Width = BarWidth + 4;
            bdrBattery.Height = 12;
            bdrBattery.BorderThickness = new Thickness(1);
            bdrBattery.BorderBrush = Brushes.Gray;
            bdrBattery.Padding = new Thickness(1);
            bdrBattery.VerticalAlignment = VerticalAlignment.Center;
            rectLevel.HorizontalAlignment = HorizontalAlignment.Left;
            bdrBattery.Child = rectLevel;
            tblkCharging.Text = "\u26A1";
            tblkCharging.VerticalAlignment = VerticalAlignment.Center;
            tblkCharging.Visibility = Visibility.Collapsed;
            StackPanel pnlMain = new StackPanel();
            pnlMain.Orientation = Orientation.Horizontal;
            pnlMain.Children.Add(tblkCharging);
            pnlMain.Children.Add(bdrBattery);
            Content = pnlMain;
            // Draws the starting state once: level 0, minimum 0 and maximum 100 give a fraction of
            // 0, so the bar is empty and green.
            UpdateGauge();
        }

        public int BatteryLevel
        {
            get { return FBatteryLevel; }
            set { FBatteryLevel = value; UpdateGauge(); }
        }

        public int MaxBatteryLevel
        {
            get { return FMaxBatteryLevel; }
            set { FMaxBatteryLevel = value; UpdateGauge(); }
        }

        public int MinBatteryLevel
        {
            get { return FMinBatteryLevel; }
            set { FMinBatteryLevel = value; UpdateGauge(); }
        }

        public int BatteryLevelStepSize
        {
            get { return FBatteryLevelStepSize; }
            set { FBatteryLevelStepSize = value; UpdateGauge(); }
        }

        public bool BatteryIsLow
        {
            get { return FBatteryIsLow; }
            set { FBatteryIsLow = value; UpdateGauge(); }
        }

        /// <summary>
        /// Keeps no field of its own; its state is the sign's visibility.
        /// </summary>
        public bool BatteryIsCharging
        {
            get { return tblkCharging.Visibility == Visibility.Visible; }
            set { tblkCharging.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        private void UpdateGauge()
        {
            double Fraction = 0;
            // A level below the minimum, or a maximum not above the minimum, leaves the fraction
            // at 0, which also keeps the division from being by zero. Example: minimum 0, maximum
            // 100, step 10, level 57 gives 57 rounded down to 50, fraction 0.5 and a width of 12.
            // A step of 0 or less skips the rounding, and a level above the maximum is clamped to
            // a full bar.
            if (FBatteryLevel >= FMinBatteryLevel && FMaxBatteryLevel > FMinBatteryLevel)
            {
                int Steps = FBatteryLevel - FMinBatteryLevel;
                if (FBatteryLevelStepSize > 0)
                    Steps = Steps / FBatteryLevelStepSize * FBatteryLevelStepSize;
                Fraction = System.Math.Min(1.0, (double)Steps / (FMaxBatteryLevel - FMinBatteryLevel));
            }
            rectLevel.Width = BarWidth * Fraction;
            rectLevel.Fill = FBatteryIsLow ? Brushes.Red : Brushes.LimeGreen;
        }
    }
}
