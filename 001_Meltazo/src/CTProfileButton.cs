/*
 * Builds a button that holds a 32-pixel avatar and a subtitle side by side; ProfileAvatar and
 * ProfileSubTitle write straight to those parts. A press of the inner button is marked handled and
 * raised again as Click, with this control as sender. FeaturesID is a plain value kept on the
 * button for its owner.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Meltazo
{
    /// <summary>
    /// Carries only the sender; a receiver reads SettingsSelected from it to learn the new state.
    /// </summary>
    public delegate void SettingsSelectionChangedEventHandler(object sender);

    /// <summary>
    /// Main button of the main window's side panel for one group of settings (speaker or
    /// microphone hardware profiles): shows the current profile's avatar and name. Click reports
    /// a press, SettingsSelectionChanged a change of SettingsSelected, both with this control as
    /// sender. CurrentSelected marks the button whose page is shown.
    /// </summary>
    public class CTProfileButton : UserControl
    {
        private Button btnMain = new Button();
        private Image imgAvatar = new Image();
        private TextBlock tblkSubTitle = new TextBlock();
        private bool FCurrentSelected;
        private bool FSettingsSelected;

        public event RoutedEventHandler Click;
        public event SettingsSelectionChangedEventHandler SettingsSelectionChanged;

        public CTProfileButton()
        {
            imgAvatar.Width = 32;
            imgAvatar.Height = 32;
            tblkSubTitle.VerticalAlignment = VerticalAlignment.Center;
            tblkSubTitle.Margin = new Thickness(6, 0, 0, 0);
            StackPanel pnlContent = new StackPanel();
            pnlContent.Orientation = Orientation.Horizontal;
            pnlContent.Children.Add(imgAvatar);
            pnlContent.Children.Add(tblkSubTitle);
            btnMain.Content = pnlContent;
            btnMain.HorizontalContentAlignment = HorizontalAlignment.Left;
            btnMain.Click += MainButtonClick;
            Content = btnMain;
        }

        public MeltazoFeaturesID FeaturesID { get; set; }

        public bool CurrentSelected
        {
            get { return FCurrentSelected; }
            set
            {
                FCurrentSelected = value;
                // Bold text marks the button whose page is shown; unlike SettingsSelected, this
                // raises no event.
                btnMain.FontWeight = value ? FontWeights.Bold : FontWeights.Normal;
            }
        }

        public bool SettingsSelected
        {
            get { return FSettingsSelected; }
            set
            {
                // Setting the value it already has raises no event, so only a real change is
                // reported.
                if (FSettingsSelected == value) return;
                FSettingsSelected = value;
                if (SettingsSelectionChanged != null)
                    SettingsSelectionChanged(this);
            }
        }

        public string ProfileSubTitle
        {
            get { return tblkSubTitle.Text; }
            set { tblkSubTitle.Text = value; }
        }

        public ImageSource ProfileAvatar
        {
            get { return imgAvatar.Source; }
            set { imgAvatar.Source = value; }
        }

        private void MainButtonClick(object sender, RoutedEventArgs e)
        {
            // Marking the press handled stops the inner button's Click from bubbling further;
            // listeners get a fresh RoutedEventArgs instead.
            e.Handled = true;
            if (Click != null)
                Click(this, new RoutedEventArgs());
        }
    }
}
