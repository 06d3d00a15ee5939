/*
 * Shows a scout-mode toggle and the hot keys set for the current playback endpoint. The page
 * delays building its controls until its first Loaded event or a ResetPage(true), and bFirstLaunch
 * records whether that has happened. UpdateFeature pushes the toggle state only after it has.
 * Hot-key labels are rebuilt from HotKeyMgr.GetHotKeyList on every load and whenever the hot-key
 * status event names the current playback or recording endpoint. Profile hot keys also show a
 * profile name read from the current user's registry when it matches a known profile. Clicking the
 * toggle writes its state back through MalCtrl.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for ScoutMenuPage.xaml
    /// </summary>
    public partial class ScoutMenuPage : MeltazoPage
    {
        private MeltazoControl MalCtrl;
        /// <summary>
        /// True while the page's controls have not been initialized. Loaded or ResetPage(true)
        /// clears it after calling InitializePage, and ResetPage(false) sets it again so the next
        /// Loaded re-initializes.
        /// </summary>
        private bool        bFirstLaunch = true;
        private MeltazoProfile  MalProfileMgr;

        #region Initialize Scout Mode Menu Page

        public ScoutMenuPage(MeltazoControl ACtrl, MeltazoProfile AProfileMgr)
        {
            InitializeComponent();
            MalCtrl = ACtrl;
            MalProfileMgr = AProfileMgr; 

            // The handler filters by endpoint ID, so status changes for other endpoints leave the
            // labels untouched.
            HotKeyMgr.HotKeyStatusChanged += OnHotKeyStatusChangeCallback;

            tboxScoutTitle.Text = tboxScoutTitle.Text.ToUpper();
        }

        // Public.
        public override void ResetPage(Boolean AUpdateNow)
        {
            // True initializes at once; false only marks the page stale, and the work happens on
            // the next Loaded.
            if (AUpdateNow)
            {
                bFirstLaunch = false;
                InitializePage();
            }
            else
            {
                bFirstLaunch = true;
            }
        }

        // Public.
        public override void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, Boolean AUpdateNow)
        {
            // When you press the "100% Scout Mode" hotkey, the updater needs to apply them physically.
            // The corresponding Meltazo control ID is here.
            if (AID != MeltazoControlID.ScoutModeOnOff)
                return;

            // Skipped before first initialization, because Loaded will read the current value
            // through UpdateControls anyway.
            if (bFirstLaunch)
            {
                Util.PrintDebug("ScoutModePage: Do not need to update");
            }
            else
            {
                // Only ScoutModeOnOff gets past the guard above, so this switch has a single case.
                switch (AID)
                {
                    case MeltazoControlID.ScoutModeOnOff:
                        UpdateScoutMode();
                        break;
                }
            }
        }
        #endregion

        #region Page Control Management

        /// <summary>
        /// Validation against the grid runs before the toggle is refreshed. UpdateScoutMode leaves
        /// the toggle alone when gridScoutCtrls is disabled.
        /// </summary>
        private void InitializePage()
        {
            InitializeControls();
            UpdateControls();
        }

        private void InitializeControls()
        {
            InitializeScoutMode();            
        }

        private void UpdateControls()
        {
            UpdateScoutMode();
        }

        /// <summary>
        /// Initialization happens only on the first load. The hot-key labels are refreshed on every
        /// load, including later returns to the page.
        /// </summary>
        private void ScoutModePg_Loaded(object sender, RoutedEventArgs e)
        {
            if (bFirstLaunch)
            {
                bFirstLaunch = false;
                InitializePage();
            }

            UpdateScoutHotKey();
        }
        #endregion

        #region Scout Mode Control
        private void InitializeScoutMode()
        {
            MeltazoUtil.ValidateControl(MeltazoControlID.ScoutModeOnOff, gridScoutCtrls);
        }
        

        private void UpdateScoutMode()
        {
            // A disabled grid keeps its toggle untouched rather than reading the feature value.
            if (gridScoutCtrls.IsEnabled)
            {            
                MeltazoUtil.UpdateToggleButtonValue(MeltazoControlID.ScoutModeOnOff, btnScoutMode);
            }
        }

        #endregion

        #region Scout Mode - Hot Key
        /// <summary>
        /// Publishes the profile list through the static HotKeyInfo.PList before opening the
        /// dialog, centered on the main window. Any exception is swallowed and yields false, and
        /// the button handler ignores the result.
        /// </summary>
        private Boolean ConfigureScoutHotKey()
        {
            Boolean result = false;
            HotKeyInfo.PList = MalProfileMgr.GetProfileList();

            HotKeyDialog dialog = new HotKeyDialog(MalProfileMgr); 
            try
            {
                dialog.Owner = System.Windows.Application.Current.MainWindow;
                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                result = dialog.UpdateHotKey(MalCtrl.GetCurrentPlaybackEndpointID(), MalCtrl.GetCurrentRecordingEndpointID());
            }
            catch
            {}
            
            return result;
        }

        /// <summary>
        /// Maps a registration code to a brush. S_OK gives the normal font brush, S_FALSE gives the
        /// disabled font brush, and any other code gives the alert color.
        /// </summary>
        public static SolidColorBrush GetHotKeyTextColor(UInt32 ARegistered)
        {
           if( ARegistered == MalConst.S_OK)
            {
                return MeltazoUtil.GetResourceSolidColorBrush("MainFontBrush");
            }
            else if( ARegistered == MalConst.S_FALSE)
           {
               return MeltazoUtil.GetResourceSolidColorBrush("MainFontDisableBrush");
           }
           else
           {
               return MeltazoUtil.GetAlertTextColor();
           }           
        }

        /// <summary>
        /// All labels and profile texts are cleared first, so a hot key that has been removed since
        /// the last refresh disappears instead of lingering.
        /// </summary>
        private void UpdateScoutHotKey()
        {
            lblScoutEnableKey.Content = "" ;
            lblSBXKey.Content = "" ;
            lblVoiceFXKey.Content = "" ;
            lblProfile1Key.Content = "" ;
            lblProfile2Key.Content = "" ;
            lblProfile3Key.Content = "" ;                         

            txtProfile1Selection.Text = ""; 
            txtProfile2Selection.Text = ""; 
            txtProfile3Selection.Text = "";

           List<HotKeyInfo> pList           = new List<HotKeyInfo>();
           List<MeltazoProfileInfo> profileList = MalProfileMgr.GetProfileList();
           int[] pArguments = null;

           // When the list cannot be fetched, every label stays empty and the grid is collapsed
           // below.
           if( HotKeyMgr.GetHotKeyList( MalCtrl.GetCurrentPlaybackEndpointID() , pList , ref pArguments ) )
           {
               for (int i = 0 ; i < pList.Count;  ++i)
               {
                   // If two entries share a task ID, the later one wins because each match
                   // overwrites the label.
                   if (pList[i].TaskID == HotKeyTask.ScoutModeOn)
                   {
                       lblScoutEnableKey.Content = pList[i].KeySequence ;
                       lblScoutEnableKey.Foreground = GetHotKeyTextColor(pList[i].IsRegistered);
                   }
                   else if (pList[i].TaskID == HotKeyTask.SBX)
                   {
                       lblSBXKey.Content = pList[i].KeySequence;
                       lblSBXKey.Foreground = GetHotKeyTextColor(pList[i].IsRegistered);
                   }
                   else if (pList[i].TaskID == HotKeyTask.VoiceFx)
                   {
                       lblVoiceFXKey.Content = pList[i].KeySequence;
                       lblVoiceFXKey.Foreground = GetHotKeyTextColor(pList[i].IsRegistered);
                   }
                   else if(pList[i].TaskID == HotKeyTask.Profile1)
                   {                      
                       lblProfile1Key.Content = pList[i].KeySequence;
                       lblProfile1Key.Foreground = GetHotKeyTextColor(pList[i].IsRegistered);

                       // The registry value is named after the task enum's name and defaults to
                       // empty. The loop clears the text on each mismatch and stops at the first
                       // exact, case-sensitive match. For example, a saved "Gaming" with profiles
                       // ["Music","Gaming"] clears the text, then sets " : Gaming".
                       string sSaveValue = MeltazoUtil.GetCurrentUserRegistryKey("", pList[i].TaskID.ToString(), "");
                       if (profileList != null && sSaveValue != "")
                       {
                           for (int index = 0; index < profileList.Count; index++)
                           {                     
                               if (sSaveValue == profileList[index].DisplayName)
                               {                           
                                   txtProfile1Selection.Text = " : " + profileList[index].DisplayName;
                                   break;
                               }
                               else
                               {
                                   txtProfile1Selection.Text = "";
                               }
                           }
                       }
                       else
                       {
                           txtProfile1Selection.Text = "";
                       }
                   }
                   else if( pList[i].TaskID == HotKeyTask.Profile2 )
                   {
                       // Same lookup as Profile1, applied to the second profile slot.
                       lblProfile2Key.Content = pList[i].KeySequence;
                       lblProfile2Key.Foreground = GetHotKeyTextColor(pList[i].IsRegistered);
                       string sSaveValue = MeltazoUtil.GetCurrentUserRegistryKey("", pList[i].TaskID.ToString(), "");

                       if (profileList != null && sSaveValue != "")
                       {
                           for (int index = 0; index < profileList.Count; index++)
                           {
                               if (sSaveValue == profileList[index].DisplayName)
                               {
                                   txtProfile2Selection.Text = " : " + profileList[index].DisplayName;
                                   break;
                               }
                               else
                               {
                                   txtProfile2Selection.Text = "";
                               }
                           }
                       }
                       else
                       {
                           txtProfile2Selection.Text = "";
                       }
                   }
                   else if (pList[i].TaskID == HotKeyTask.Profile3)
                   {
                       // Same lookup as Profile1, applied to the third profile slot.
                       lblProfile3Key.Content = pList[i].KeySequence;
                       lblProfile3Key.Foreground = GetHotKeyTextColor(pList[i].IsRegistered);
                       string sSaveValue = MeltazoUtil.GetCurrentUserRegistryKey("", pList[i].TaskID.ToString(), "");

                       if (profileList != null && sSaveValue != "")
                       {
                           for (int index = 0; index < profileList.Count; index++)
                           {
                               if (sSaveValue == profileList[index].DisplayName)
                               {
                                   txtProfile3Selection.Text = " : " + profileList[index].DisplayName;
                                   break;
                               }
                               else
                               {
                                   txtProfile3Selection.Text = "";
                               }
                           }
                       }
                       else
                       {
                           txtProfile3Selection.Text = "";
                       }
                   }
               }
           }

           // The hot-key area is hidden only when none of the six tasks produced a key sequence.
           if ((string)lblScoutEnableKey.Content == "" && (string)lblSBXKey.Content == ""
              && (string)lblVoiceFXKey.Content == "" && (string)lblProfile1Key.Content == ""
              && (string)lblProfile2Key.Content == "" && (string)lblProfile3Key.Content == "")
           {
               gridHotKeyList.Visibility = Visibility.Collapsed;
           }
           else
           {
               gridHotKeyList.Visibility = Visibility.Visible;
           }
        }

        #endregion

        #region Scout Mode - Control Events

        private void ckboxScoutMode_Click(object sender, RoutedEventArgs e)
        {
            // Comparing with true maps an indeterminate (null) check state to off.
            MalCtrl.SetParamBool(MeltazoControlID.ScoutModeOnOff, btnScoutMode.IsChecked == true);
        }
        #endregion

        private void btnScoutChangeHotKey_Click(object sender, RoutedEventArgs e)
        {
            ConfigureScoutHotKey();
        }

        private void OnHotKeyStatusChangeCallback(String AEndpointID)
        {
            // Both endpoints trigger a refresh, even though the list itself is always read for the
            // playback endpoint.
            if (AEndpointID == MalCtrl.GetCurrentPlaybackEndpointID() || AEndpointID == MalCtrl.GetCurrentRecordingEndpointID())
                UpdateScoutHotKey();
        }
        private void txtProfileSelection_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Strips the three-character " : " prefix for the tooltip, so " : Gaming" shows
            // "Gaming". All three tooltips are recomputed whenever any one of them is entered.
            txtProfile1Selection.ToolTip = ((txtProfile1Selection.Text != "") && (txtProfile1Selection.Text[1] == ':')) ? txtProfile1Selection.Text.Remove(0,3) : txtProfile1Selection.Text;
            txtProfile2Selection.ToolTip = ((txtProfile2Selection.Text != "") && (txtProfile2Selection.Text[1] == ':')) ? txtProfile2Selection.Text.Remove(0,3) : txtProfile2Selection.Text;
            txtProfile3Selection.ToolTip = ((txtProfile3Selection.Text != "") && (txtProfile3Selection.Text[1] == ':')) ? txtProfile3Selection.Text.Remove(0,3) : txtProfile3Selection.Text;
        }

    }
}
