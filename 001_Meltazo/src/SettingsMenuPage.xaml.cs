/*
 * Hosts the settings sub-tabs (speaker/headphone, calibrator, mixer, illumination) in a Frame.
 * Each sub-page is created on its first selection and cached in SettingsPageList, indexed by
 * SettingsMenuTabIndex. The tab radio buttons select pages through SelectSettingsTabPage.
 * UpdateFeature forwards speaker-related changes to every sub-page created so far and re-navigates
 * the frame to the current one. A speaker-config change enables or disables the calibrator tab.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for SettingsMenuPage.xaml
    /// </summary>
    public partial class SettingsMenuPage : MeltazoPage
    {
        MeltazoControl      MeltazoCtrl;
        CTSpeakers          ctSpeakers;
        CTAudioLibrary      AudioLibrary;
        MainWindow          mainWin;

        /// <summary>
        /// One slot per enum member, four in all. A slot stays null until GetSettingsPage builds
        /// that page.
        /// </summary>
        public Page[]       SettingsPageList;
        Page                CurrentTabPage;

        /// <summary>
        /// The value 999 matches no tab, so the constructor's first SelectSettingsTabPage call is
        /// not skipped by its equality check.
        /// </summary>
        SettingsMenuTabIndex    CurrentSettingsTabIndex = (SettingsMenuTabIndex)999;
        enum SettingsMenuTabIndex
        {
            SpkHpSettings,
            Calibrator,
            Mixer,
            Illumination
        }
        public SettingsMenuPage(MeltazoControl malCtrl, CTSpeakers ctSpeakersTemp, MainWindow mainWinTemp, CTAudioLibrary TempAudioLibrary)
        {
            InitializeComponent();

            MeltazoCtrl         = malCtrl;
            ctSpeakers          = ctSpeakersTemp;
            mainWin             = mainWinTemp;
            AudioLibrary        = TempAudioLibrary;

            btnSubTabSpkHp.Content = btnSubTabSpkHp.Content.ToString().ToUpper();
            btnSubTabCalibrator.Content = btnSubTabCalibrator.Content.ToString().ToUpper();
            btnSubTabMixer.Content = btnSubTabMixer.Content.ToString().ToUpper();
            btnSubTabIllumination.Content = btnSubTabIllumination.Content.ToString().ToUpper();

            //Hunter Mode
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
            {
                // On the HunterUSB product, the mixer and illumination tabs are shown and the
                // calibrator tab is hidden.
                btnSubTabMixer.Visibility = Visibility.Visible;
                btnSubTabIllumination.Visibility = Visibility.Visible;
                btnSubTabCalibrator.Visibility = Visibility.Collapsed;
            }

            // The array must be sized before the first selection, because GetSettingsPage indexes
            // into it.
            SettingsPageList    = new Page[Enum.GetNames(typeof(SettingsMenuTabIndex)).Length];
            SelectSettingsTabPage(SettingsMenuTabIndex.SpkHpSettings);

            // SpkHpSettings is already current, so if the Checked handler runs here,
            // SelectSettingsTabPage returns early without navigating again.
            btnSubTabSpkHp.IsChecked    = true;
        }

        private void SettingsMenuPg_Loaded(object sender, RoutedEventArgs e)
        {
            btnSubTabSpkHp.IsChecked = true;
        }

        public override void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, Boolean AUpdateNow)
        {
            // Changes from any other group are ignored entirely.
            if ( !(AGroupID == MeltazoGroupID.SpeakerHeadphone 
                || AGroupID == MeltazoGroupID.THXTruStudioPro
                || AGroupID == MeltazoGroupID.SpeakerCalibrator) )
                return;

            if (AID == MeltazoControlID.SpkConfig)
            {
                UInt32 Temp;
                MeltazoCtrl.GetParamInt(MeltazoControlID.SpkConfig, out Temp);

                // The headphone and built-in speaker configs disable the calibrator tab, and every
                // other config enables it.
                if (Temp == MeltazoConst.CONFIG_HEADPHONE || Temp == MeltazoConst.CONFIG_BUILDIN)
                {
                    btnSubTabCalibrator.IsEnabled = false;
                }
                else
                    btnSubTabCalibrator.IsEnabled = true;
            }

            // Only pages already built receive the update. The visible one is navigated to again
            // so the frame shows it.
            for (int i = 0; i < SettingsPageList.Length; i++)
            {
                if (SettingsPageList[i] != null)
                {
                    MeltazoPage pMeltazoPage = (MeltazoPage)GetSettingsPage((SettingsMenuTabIndex)i);
                    pMeltazoPage.UpdateFeature(AGroupID, AID, true);

                    if ((int)CurrentSettingsTabIndex == i)
                    {
                        SettingsFrame.Navigate(pMeltazoPage);
                    }
                }
            }
        }
        #region SubTab Radio Button Checked Event
        private void btnSubTabSpkHp_Checked(object sender, RoutedEventArgs e)
        {
            SelectSettingsTabPage(SettingsMenuTabIndex.SpkHpSettings);
        }

        private void btnSubTabCalibrator_Checked(object sender, RoutedEventArgs e)
        {
            SelectSettingsTabPage(SettingsMenuTabIndex.Calibrator);
        }

        private void btnSubTabMixer_Checked(object sender, RoutedEventArgs e)
        {
            SelectSettingsTabPage(SettingsMenuTabIndex.Mixer);
        }

        private void btnSubTabIllumination_Checked(object sender, RoutedEventArgs e)
        {
            SelectSettingsTabPage(SettingsMenuTabIndex.Illumination);
        }
        #endregion

        #region Load SubPage
        private void SelectSettingsTabPage(SettingsMenuTabIndex AIndex)
        {
            // Re-selecting the current tab does nothing, which avoids a repeated navigation.
            if (CurrentSettingsTabIndex == AIndex)
                return;

            CurrentSettingsTabIndex = AIndex;
            CurrentTabPage = GetSettingsPage(AIndex);
            SettingsFrame.Navigate(CurrentTabPage);
        }

        Page GetSettingsPage(SettingsMenuTabIndex APageIndex)
        {
            // Returns the cached page when one exists. Otherwise it builds the page once, with the
            // dependencies that page type takes.
            if (SettingsPageList[(int)APageIndex] != null)
                return SettingsPageList[(int)APageIndex];

            switch (APageIndex)
            {
                case SettingsMenuTabIndex.SpkHpSettings:
                    SettingsPageList[(int)APageIndex] = new SettingsPage(MeltazoCtrl, ctSpeakers, mainWin);
                    break;

                case SettingsMenuTabIndex.Calibrator:
                    SettingsPageList[(int)APageIndex] = new CalibratorPage(MeltazoCtrl, ctSpeakers, mainWin);
                    break;

                case SettingsMenuTabIndex.Mixer:                                    
                     SettingsPageList[(int)APageIndex] = new MixerMenuPage(MeltazoCtrl, AudioLibrary);
                    break;
                case SettingsMenuTabIndex.Illumination:
                    SettingsPageList[(int)APageIndex] = new IlluminationMenuPage(MeltazoCtrl, ctSpeakers, mainWin);
                    break;
            }
            return SettingsPageList[(int)APageIndex];
        }
        #endregion
        public void StopCalibrationTest()
        {
            // Acts only while the calibrator tab is current. Any exception from the cast or from
            // StopTest is swallowed.
            if (CurrentSettingsTabIndex == SettingsMenuTabIndex.Calibrator)
            {
                try
                {
                    if (CurrentTabPage != null)
                        ((CalibratorPage)CurrentTabPage).StopTest();
                }
                catch
                {
                }
            }
        }

        #region Page Unload
        private void SettingsMenuPg_Unloaded(object sender, RoutedEventArgs e)
        {
            // Releases the speaker control whenever this page is unloaded.
            ctSpeakers.UnloadControl();
        }
        #endregion
    }
}
