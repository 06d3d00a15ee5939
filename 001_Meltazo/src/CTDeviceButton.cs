using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Meltazo
{
    /// <summary>
    /// Device button at the top of the main window's side panel: shows the device's logo and
    /// opens the product page. DeviceButtonClick reports a press with this control as sender;
    /// CurrentSelected marks it while the product page is shown.
    /// </summary>
    public class CTDeviceButton : UserControl
    {
        private Button btnMain = new Button();
        private Image imgLogo = new Image();
        private bool FCurrentSelected;

        public event RoutedEventHandler DeviceButtonClick;

        public CTDeviceButton()
        {
            imgLogo.Height = 48;
            btnMain.Content = imgLogo;
            btnMain.Click += MainButtonClick;
            Content = btnMain;
        }

        public bool CurrentSelected
        {
            get { return FCurrentSelected; }
            set
            {
                FCurrentSelected = value;
                btnMain.BorderThickness = new Thickness(value ? 2 : 1);
            }
        }

        public ImageSource DeviceLogo
        {
            get { return imgLogo.Source; }
            set { imgLogo.Source = value; }
        }

        private void MainButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (DeviceButtonClick != null)
                DeviceButtonClick(this, new RoutedEventArgs());
        }
    }
}
