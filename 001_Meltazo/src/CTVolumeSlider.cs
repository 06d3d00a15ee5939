using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Meltazo
{
    /// <summary>
    /// Master volume of the main window: a mute button and a slider of the Windows playback
    /// volume (0..1). ValueChanged reports every change of VolumeValue, MuteClick a click on the
    /// mute button (not a change made by code), both with this control as sender.
    /// </summary>
    public class CTVolumeSlider : UserControl
    {
        private ToggleButton btnMute = new ToggleButton();
        private Slider sldrVolume = new Slider();

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;
        public event RoutedEventHandler MuteClick;

        public CTVolumeSlider()
        {
            btnMute.SetResourceReference(ContentProperty, "resStrMute");
            btnMute.Click += MuteButtonClick;
            sldrVolume.Maximum = 1.0;
            sldrVolume.SmallChange = 0.01;
            sldrVolume.LargeChange = 0.1;
            sldrVolume.IsMoveToPointEnabled = true;
            sldrVolume.VerticalAlignment = VerticalAlignment.Center;
            sldrVolume.ValueChanged += VolumeValueChanged;
            DockPanel pnlMain = new DockPanel();
            DockPanel.SetDock(btnMute, Dock.Left);
            pnlMain.Children.Add(btnMute);
            pnlMain.Children.Add(sldrVolume);
            Content = pnlMain;
        }

        public double VolumeValue
        {
            get { return sldrVolume.Value; }
            set { sldrVolume.Value = value; }
        }

        public bool IsMute
        {
            get { return btnMute.IsChecked == true; }
            set { btnMute.IsChecked = value; }
        }

        private void VolumeValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            e.Handled = true;
            if (ValueChanged != null)
                ValueChanged(this, new RoutedPropertyChangedEventArgs<double>(e.OldValue, e.NewValue));
        }

        private void MuteButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (MuteClick != null)
                MuteClick(this, new RoutedEventArgs());
        }
    }
}
