using System.Windows;

namespace Meltazo
{
    /// <summary>
    /// The Settings tab's Mixer: the Windows playback volume (0-100 on the slider, a fraction in
    /// the library) and mute.
    /// </summary>
    public partial class MixerMenuPage : MeltazoPage
    {
        private CTAudioLibrary AudioLibrary = null;
        private bool bUpdateUI = false;

        public MixerMenuPage(MeltazoControl ACtrl, CTAudioLibrary AAudioLib)
        {
            InitializeComponent();
            AudioLibrary = AAudioLib;
        }

        /// <summary>
        /// bUpdateUI keeps the values read from Windows from being written back.
        /// </summary>
        private void MixerMenuPg_Loaded(object sender, RoutedEventArgs e)
        {
            bUpdateUI = true;
            sldrPlaybackVolume.Value = (int)(AudioLibrary.GetWindowsPlaybackVolume() * 100);
            ckPlaybackMute.IsChecked = AudioLibrary.GetWindowsPlaybackMute();
            bUpdateUI = false;
        }

        private void sldrPlaybackVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bUpdateUI) return;
            AudioLibrary.SetWindowsPlaybackVolume(sldrPlaybackVolume.Value / 100.0);
        }

        private void ckPlaybackMute_Click(object sender, RoutedEventArgs e)
        {
            AudioLibrary.SetWindowsPlaybackMute(ckPlaybackMute.IsChecked == true);
        }
    }
}
