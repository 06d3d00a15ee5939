using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Horizontal slider of the pages (reverb level, crossover frequency). It holds a Slider with
    /// the range and step the page sets and reports every change of Value, by the user or by code,
    /// through ValueChanged with this control as sender.
    /// </summary>
    public class CTHSlider : UserControl
    {
        private Slider sldrMain = new Slider();

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        public CTHSlider() : this(Orientation.Horizontal)
        {
        }

        protected CTHSlider(Orientation AOrientation)
        {
            sldrMain.Orientation = AOrientation;
            sldrMain.IsMoveToPointEnabled = true;
            sldrMain.ValueChanged += SliderValueChanged;
            Content = sldrMain;
        }

        public double Value
        {
            get { return sldrMain.Value; }
            set { sldrMain.Value = value; }
        }

        public double MinValue
        {
            get { return sldrMain.Minimum; }
            set { sldrMain.Minimum = value; }
        }

        public double MaxValue
        {
            get { return sldrMain.Maximum; }
            set { sldrMain.Maximum = value; }
        }

        /// <summary>
        /// Step of the device parameter; the slider snaps to it (0 = no snapping).
        /// </summary>
        public double StepSize
        {
            get { return sldrMain.TickFrequency; }
            set
            {
                sldrMain.SmallChange = value;
                sldrMain.TickFrequency = value;
                sldrMain.IsSnapToTickEnabled = value > 0;
            }
        }

        private void SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            e.Handled = true;
            if (ValueChanged != null)
                ValueChanged(this, new RoutedPropertyChangedEventArgs<double>(e.OldValue, e.NewValue));
        }
    }
}
