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
        /// The three references are kept as given; no null check is made here.
        /// </summary>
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

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void ckAutoPulsate_Checked(object sender, RoutedEventArgs e)
        {         }

        private void ckAutoPulsate_Unchecked(object sender, RoutedEventArgs e)
        {         }

        private void txtBlock_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Both brushes come from resources by key, so a renamed key breaks the greyed-out
            // look. The cast assumes only TextBlocks use this handler, as the four level captions
            // do.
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
