using Meltazo;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Interop;
using System.Runtime.InteropServices.ComTypes;
using AutoUpdate;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    /// 
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Set once the first automatic update check has run in winMain_ContentRendered.
        /// winMain_Activated repeats the automatic check only while this is true, so an activation
        /// that comes before the first render leaves the check to winMain_ContentRendered.
        /// </summary>
        static bool bFirstCheckSoftwareUpdateDone = false;
        /// <summary>
        /// Signature shared by the volume handlers, used with Dispatcher.BeginInvoke to pass the
        /// volume and mute values to the UI thread.
        /// </summary>
        delegate void AudioLibMasterVolumeCallbackFunction(double AVolume, bool AMute);
        /// <summary>
        /// Same signature as the MeltazoCtrl.MeltazoCallback event; OnMeltazoCallback reposts each
        /// event to the dispatcher with this delegate type.
        /// </summary>
        public delegate void MeltazoCallbackFunction(CTSoundCore._etEventMask AEventMask, MeltazoControlID AID, UInt32 AParam, string AEndpointID);
        /// <summary>
        /// Per-user or machine registry value read by CheckDoNotRunAtStartupFromRegistry; "1"
        /// blocks run-at-startup and "0" allows it, and only those two values count as set.
        /// </summary>
        private const string RegKeyDoNotRunAtStartup = "DoNotRunAtStartup";

        /// <summary>
        /// RegisterWindowMessage returns the same message number for the same string in every
        /// process, so WndProc can match messages sent by other programs by the names registered
        /// below.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "RegisterWindowMessage",
            CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern int RegisterWindowMessage(string message);
        /// <summary>
        /// The Win32 INFINITE timeout (all bits set), so WaitForSingleObject in
        /// HandleMeltazoCallback waits until the event is signaled, however long that takes.
        /// </summary>
        const uint INFINITE = unchecked((uint)-1);
        /// <summary>
        /// Native license check; GetNewEndpointID treats a result of 0 as not valid and then offers
        /// activation and exits the application.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IHLc.DLL",
         CharSet = System.Runtime.InteropServices.CharSet.Unicode,
         CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]

        public static extern int IsLicenseValid1(string strLicenseNo);

        /// <summary>
        /// Used only on MalCallbackObjectHandle so that HandleMeltazoCallback processes one
        /// callback at a time.
        /// </summary>
        [DllImport("kernel32", SetLastError = true, ExactSpelling = true)]
        internal static extern uint WaitForSingleObject(IntPtr handle, uint milliseconds);
        /// <summary>
        /// Creates or opens a named Win32 event and returns its handle; Window_Loaded calls it
        /// once, asking for auto-reset and an initial signaled state.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset,
   bool bInitialState, string lpName);
        /// <summary>
        /// Signals the event again at the end of HandleMeltazoCallback so the next callback can
        /// pass its wait.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern bool SetEvent(IntPtr hEvent);
        [DllImport("kernel32.dll")]
        static extern bool ResetEvent(IntPtr hEvent);

        /// <summary>
        /// Registry value names for the speaker distances; ShowRestoreDefault writes
        /// m_dDefaultDistanceValue to each of them when restoring defaults.
        /// </summary>
        const string RegKeyLongestDistance = "LongestDistance";
        const string RegKeyFrontLeftDistance = "FLDistance";
        const string RegKeyFrontRightDistance = "FRDistance";
        const string RegKeyFrontCenterDistance = "FCtrDistance";
        const string RegKeySideLeftDistance = "SLDistance";
        const string RegKeySideRightDistance = "SRDistance";
        const string RegKeyRearLeftDistance = "RLDistance";
        const string RegKeyRearRightDistance = "RRDistance";
        /// <summary>
        /// Default distance written by ShowRestoreDefault; formatted with the invariant culture it
        /// is stored as "2", with no decimal comma in any locale.
        /// </summary>
        static double m_dDefaultDistanceValue = 2;

        /// <summary>
        /// Window handle and its HwndSource, taken in Window_Loaded once the handle exists;
        /// mainWindowSrc.Handle is the owner passed to the language selector and the about box.
        /// </summary>
        IntPtr mainWindowPtr;
        System.Windows.Interop.HwndSource mainWindowSrc;

        /// <summary>
        /// Core device objects created in Window_Loaded. ProfileMgr stays null when the UI is not
        /// generation 2 and the product has no app profile support, so every use outside the
        /// HunterUSB path checks it for null.
        /// </summary>
        MeltazoControl MeltazoCtrl;
        CTAudioLibrary CTAudLib;
        EncoderManager EncoderMgr;
        MeltazoProfile ProfileMgr;
        /// <summary>
        /// Remembers, when the speaker test starts, whether the loaded profile matched every
        /// setting; OnSpeakerTestEffects uses it to restore that state when the test ends.
        /// </summary>
        bool ProfileCurrentBeforeTest = false;
        /// <summary>
        /// Separate hardware profile managers for playback and recording;
        /// OnMeltazoHWProfileStatusChanged compares its sender with these fields to tell which
        /// button or label to update.
        /// </summary>
        MeltazoHWProfile SpkHWProfileMgr;
        MeltazoHWProfile MicHWProfileMgr;
        /// <summary>
        /// Only the generation-2 UI fills the three split lists (playback, recording, device);
        /// other generations fill only MeltazoFtList. Whichever lists are not used stay null and
        /// every use checks for that.
        /// </summary>
        MeltazoFeaturesList MeltazoFtList;
        MeltazoFeaturesList MeltazoSpkFtList;
        MeltazoFeaturesList MeltazoMicFtList;
        MeltazoFeaturesList MeltazoDeviceFtList;
        /// <summary>
        /// Feature pages indexed by (int)MeltazoFeaturesID, sized by
        /// MeltazoFeaturesList.TotalMeltazoFeaturesPage in Window_Loaded; empty slots are null and
        /// the loops over it skip them.
        /// </summary>
        Page[] MeltazoPageList;
        /// <summary>
        /// Filled only on the generation-2 path by InitializeMeltazoMainButtonList; on other paths
        /// it stays empty, so the loops over it do nothing. Its order is the order in which
        /// ResetToFirstPage tries the buttons.
        /// </summary>
        List<CTProfileButton> MeltazoMainButtonList = new List<CTProfileButton>();
        /// <summary>
        /// The feature list box that holds the current selection; listboxFeatures_SelectionChanged
        /// clears the previous one so at most one list shows a selected item.
        /// </summary>
        ListBox CurrentSelectedListBox = null;
        CTProfileButton CurrentMainButton = null;
        /// <summary>
        /// The feature page being shown. ResetMeltazoPages and UpdateMeltazoPageFeature compare
        /// against it to decide which page is refreshed at once.
        /// </summary>
        MeltazoFeaturesID CurrentPageID = MeltazoFeaturesID.THXTruStudioPro;
        bool IsPageAnimated = true;
        /// <summary>
        /// Set by AnimateToMeltazoPage and cleared by FrameContentRendered, which then starts the
        /// zoom-in storyboard for the newly rendered page.
        /// </summary>
        bool IsPageAnimating = false;
        /// <summary>
        /// True from the start of InitializeDevice until ResetDeviceInfo; ShowApp runs a device
        /// initialization whenever it is false.
        /// </summary>
        bool HasInitialized = false;
        /// <summary>
        /// When false, closing the window only hides it (see Window_Closing). It is true only when
        /// the ini value is exactly 1, or after AppExit sets it.
        /// </summary>
        bool CanCloseApp = true;
        /// <summary>
        /// DelayDeviceInit asks for device initialization the next time the window is shown or
        /// restored; ForceInitDevice makes that initialization rebind endpoints even when their IDs
        /// have not changed.
        /// </summary>
        bool DelayDeviceInit = false;
        bool ForceInitDevice = false;
        /// <summary>
        /// Set when the window is found on a different monitor, by Window_LocationChanged or
        /// SystemEvents_DisplaySettingsChanged, and cleared once the redisplay step in
        /// SystemEvents_DisplaySettingsChanged has run.
        /// </summary>
        bool ScreenDeviceChanged = false;
        int ScreenCount = 1;
        string ScreenDeviceName = "";
        System.Drawing.Rectangle ScreenRect;
        /// <summary>
        /// Record changes that happened while the window was hidden, so ShowApp can redisplay it;
        /// PowerModeResumeTime also starts the 30-second window used for some device state changes.
        /// </summary>
        bool PowerModeResumeWhenInSystray = false;
        bool DisplaySettingsHasChanged = false;
        DateTime PowerModeResumeTime = DateTime.MinValue;
        /// <summary>
        /// One-shot debounce timer: HandleAudLibDeviceNotifyCallback restarts it on each qualifying
        /// device event and DeviceTimer_Tick stops it before initializing the device.
        /// </summary>
        System.Windows.Threading.DispatcherTimer DeviceTimer;
        /// <summary>
        /// Ensures winMain_Activated runs the library update check only on the first activation.
        /// </summary>
        bool CheckSoftwareUpdate = true;

        /// <summary>
        /// Delegates kept in fields so the objects handed to CTAudLib stay referenced for as long
        /// as the window exists.
        /// </summary>
        private AudioLibMasterVolumeCallbackHandle AudLibMasterVolumeCallback;
        public AudioLibDeviceNotifyCallbackHandle AudLibDeviceNotifyCallback;
        /// <summary>
        /// Listeners for changes of the active playback endpoint;
        /// BroadcastActivePlaybackEndpointChanged invokes it only when it is not null.
        /// </summary>
        private ActivePlaybackEndpointChangedNotify ActivePlaybackEndpointChanged;
        /// <summary>
        /// Registered in InitializeDevice from a name that includes the playback device's hardware
        /// ID, so it changes each time a device is initialized.
        /// </summary>
        int nCTWinMsg_HostAudioProfileSwitched;
        /// <summary>
        /// Set while code writes to the volume slider, so sldrMasterVolume_ValueChanged does not
        /// send the value back to Windows.
        /// </summary>
        bool bUpdateUI = false;
        /// <summary>
        /// True while PromptToSelectDevice shows its message boxes; a second prompt returns at once
        /// and ShowApp only activates the window.
        /// </summary>
        bool bWaitingForUserResponse = false;
        int nCTWinMsg_SetupWizard;

        /// <summary>
        /// The menu tab grid made visible for the current product in DefineUIGeneration; it stays
        /// null outside the MB5 base UI.
        /// </summary>
        Grid CurrentMenuTab = null;
        /// <summary>
        /// Handle of the named event that lets only one HandleMeltazoCallback body run at a time;
        /// IntPtr.Zero until Window_Loaded creates it.
        /// </summary>
        private IntPtr MalCallbackObjectHandle = IntPtr.Zero;
        /// <summary>
        /// Tab indices; each value is also the index of that tab's slot in MB5MenuPageList, so the
        /// values must stay contiguous from 0.
        /// </summary>
        enum MB5MenuTabIndex
        {
            Profile = 0,
            SBX = 1,
            Scout = 2,
            VoiceFX = 3,
            EQ = 4,
            Settings = 5,
            Product = 6,
        };
        /// <summary>
        /// 999 is a sentinel for "no tab selected yet". SelectMenuTabPage treats it as different
        /// from every tab, and EnableAllCtrls and ShowRestoreDefault replace it before it is used
        /// as an array index.
        /// </summary>
        MB5MenuTabIndex CurrentPageIndex = (MB5MenuTabIndex)999;
        /// <summary>
        /// One slot per tab name; with the seven tabs above the array has seven entries, all null
        /// until GetMB5MenuPage fills them.
        /// </summary>
        Page[] MB5MenuPageList = new Page[Enum.GetNames(typeof(MB5MenuTabIndex)).Length];
        Page CurrentTabPage = null;
        /// <summary>
        /// Speaker test helper shared with SettingsMenuPage; Window_Closing resets its speaker
        /// index to 0 and stops the test when the window is hidden.
        /// </summary>
        public CTSpeakers ctSpeakers = new CTSpeakers();

        public MainWindow()
        {
            // Register command bindings
            InitializeComponent();
            // Routes the Close command through Close(), so it goes through the
            // hide-instead-of-close rule in Window_Closing.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, (sender, args) => Close()));
            // Register power mode change notification
            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
            // Register display setting change notification
            SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);
            // Created here but not started; HandleAudLibDeviceNotifyCallback sets its interval and
            // starts it, and the 2-second default is the short debounce delay.
            DeviceTimer = new System.Windows.Threading.DispatcherTimer();
            DeviceTimer.Tick += new EventHandler(DeviceTimer_Tick);
            DeviceTimer.Interval = new TimeSpan(0, 0, 2);
            // WPF only accepts AllowsTransparency before the window is first shown, so it has to
            // be set in the constructor for the MB5 product.
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.MB5)
            {
                AllowsTransparency = true;
            }
        }

        /// <summary>
        /// On resume it records the time and, if visible, asks for device control permission again
        /// at once; if hidden, ShowApp does the redisplay later. On suspend only media playback is
        /// paused.
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == PowerModes.Resume)
            {
                PowerModeResumeTime = DateTime.Now;
                if (this.IsVisible)
                {
                    UpdateDeviceControlPermissionState(true);
                    Util.PrintDebug("Power mode resume when visible");
                }
                else
                {
                    PowerModeResumeWhenInSystray = true;
                    Util.PrintDebug("Power mode resume when in systray");
                }
            }
            else if (e.Mode == PowerModes.Suspend)
            {
                CTSingleMediaPlayerMgr.PauseAllCTMediaPlayers();
            }
        }

        /// <summary>
        /// Counts monitors for Window_LocationChanged and, while visible, checks whether the window
        /// moved to another monitor; when hidden it only records the change for ShowApp.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            ScreenCount = System.Windows.Forms.Screen.AllScreens.Length;
            if (this.IsVisible)
            {
                bool screenSizeChanged = false;
                // When Window_LocationChanged has already flagged a monitor change, the monitor is
                // not looked up again here.
                if (!ScreenDeviceChanged)
                {
                    IntPtr windowHandle = new WindowInteropHelper(this).Handle;
                    System.Windows.Forms.Screen newScreen = System.Windows.Forms.Screen.FromHandle(windowHandle);
                    if (newScreen.DeviceName != ScreenDeviceName)
                    {
                        ScreenDeviceChanged = true;
                        ScreenDeviceName = newScreen.DeviceName;
                    }

                    // The smaller-screen result is only logged below and then cleared; it does not
                    // change what happens.
                    if (ScreenRect.Width > newScreen.Bounds.Width ||
                        ScreenRect.Height > newScreen.Bounds.Height)
                    {
                        screenSizeChanged = true;
                    }
                    // Stores the current bounds so the next display change compares against this
                    // monitor's size.
                    ScreenRect = newScreen.Bounds;
                }

                if (ScreenDeviceChanged)
                {
                    Util.PrintDebug("ScreenDeviceChanged: " + ScreenDeviceChanged);
                    Util.PrintDebug("ScreenSizeChanged: " + screenSizeChanged);
                    ScreenDeviceChanged = false;
                    screenSizeChanged = false;
                    // Redisplay the widget on the first display screen after disconnecting
                    // the power
                    if (this.WindowState != System.Windows.WindowState.Minimized)
                    {
                        // Toggling to Minimized and back forces WPF to place and draw the window
                        // again; it is skipped when the window is already minimized.
                        this.WindowState = System.Windows.WindowState.Minimized;
                        this.WindowState = System.Windows.WindowState.Normal;
                    }
                }
            }
            else
            {
                Util.PrintDebug("Display settings has changed");
                // Hidden windows are not redisplayed here; ShowApp sees this flag and does the
                // minimize and restore step when it next shows the window.
                DisplaySettingsHasChanged = true;
            }
        }

        /// <summary>
        /// Called last in Window_Loaded, after the HWND exists. Without an HwndSource no hook is
        /// added and the setup wizard message stays 0.
        /// </summary>
        private void RegisterMainApplicationWindow(System.Windows.Window window)
        {
            // Retrieve the HwndSource of the specified window
            HwndSource mainWindow = PresentationSource.FromVisual(window) as HwndSource;
            // Hook the window procedure if the HwndSource is available
            if (mainWindow != null)
            {
                mainWindow.AddHook(new HwndSourceHook(WndProc));
                nCTWinMsg_SetupWizard = RegisterWindowMessage("CTWINMSG_SetupWizard");
            }
        }

        /// <summary>
        /// Handles two registered messages and returns IntPtr.Zero without setting handled, so
        /// every message also goes on to normal processing. The profile-switch message only waits
        /// 500 ms on the UI thread and logs.
        /// </summary>
        private IntPtr WndProc(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
        {
            if (msg == nCTWinMsg_HostAudioProfileSwitched)
            {
                Thread.Sleep(500);
                Util.PrintDebug("Profile change");
            }
            else if (msg == nCTWinMsg_SetupWizard)
            {
                if (ProductInfo.IsUseSetupWizard())
                {
                    // wParam 0 hides and disables the window while the setup wizard runs; any
                    // other value shows it again and brings it forward.
                    if ((int)wParam == 0)
                    {
                        winMain.Visibility = Visibility.Hidden;
                        winMain.IsEnabled = false;
                    }
                    else
                    {
                        winMain.IsEnabled = true;
                        winMain.Visibility = Visibility.Visible;
                        // Setting Topmost to true and back to false raises the window above others
                        // without leaving it always on top.
                        winMain.Topmost = true;
                        winMain.Topmost = false;
                    }
                }
            }
            return IntPtr.Zero;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // SystemEvents events are static, so the handlers must be removed or the static event
            // keeps a reference to this window.
            SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
            SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
            CTSingleMediaPlayerMgr.CloseCTMediaPlayerWindow();

            if (EncoderMgr != null) EncoderMgr.UnregisterEncoderChangeCallback();
            if (CTAudLib != null) CTAudLib.ShutDown();

            if (MeltazoCtrl != null)
            {
                // Permission is released only when currently held, then all endpoints are cleared
                // from the control.
                if (MeltazoCtrl.GetDeviceControlPermitted()) MeltazoCtrl.SetDeviceControlPermissionState(false);
                MeltazoCtrl.ClearAllEndpoints();
            }
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // With CanCloseApp false the window stops playback, tests and calibration, then hides
            // and cancels the close so the process keeps running in the tray. If any step throws,
            // Cancel is never set and the window does close.
            if (!CanCloseApp)
            {
                try
                {
                    StopCurrentPageActivities();
                    CTSingleMediaPlayerMgr.StopAllCTMediaPlayers();
                    // Resetting the speaker index before StopSpeakersTest leaves the next test
                    // starting from the first speaker.
                    ctSpeakers.CurrentSpkIndex = 0;
                    ctSpeakers.StopSpeakersTest();
                    if (CurrentPageIndex == MB5MenuTabIndex.Settings)
                    {
                        if (CurrentTabPage != null)
                            (CurrentTabPage as SettingsMenuPage).StopCalibrationTest();
                    }
                    this.Hide();
                    e.Cancel = true;
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Builds the objects, feature lists and menus in a fixed order but leaves device binding
        /// to winMain_ContentRendered; the window starts in the reset, disabled state set by
        /// ResetDeviceInfo.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MeltazoUtil.SetInternalTest();
            MeltazoUtil.SetThemeTest();
            // Records where MainFrame sits inside the window, so pages can be positioned relative
            // to the window.
            WindowUtil.SetPagePosition(MainFrame.TranslatePoint(new Point(0, 0), this));

            ProductInfo.SetApplicationVariables();
            // Must run before the feature lists are read, because it swaps resource strings and
            // chooses which feature panel is visible.
            DefineUIGeneration();

            mainWindowPtr = new WindowInteropHelper(this).Handle;
            mainWindowSrc = HwndSource.FromHwnd(mainWindowPtr);

            this.Title = App.AppTitle;
            imgLogo.Style = MeltazoUtil.GetResourceStyle(ProductInfo.GetAppTitleLogoStyleName());

            txtblkErrorMessage.Visibility = Visibility.Collapsed;
            btnToggleView.Visibility = ProductInfo.CanToggleToMiniView() ? Visibility.Visible : Visibility.Collapsed;

            // Toggle button for speaker/headphone. It should only appear when both are supported.
            gridSpeakerHPToggle.Visibility = Visibility.Collapsed;

            // Create Meltazo Control
            MeltazoCtrl = new MeltazoControl();
            // Events from the control are only queued here; OnMeltazoCallback reposts them to the
            // dispatcher.
            MeltazoCtrl.MeltazoCallback += OnMeltazoCallback;
            MeltazoUtil.SetMeltazoControl(MeltazoCtrl);
            AudLibMasterVolumeCallback = new AudioLibMasterVolumeCallbackHandle(OnAudLibMasterVolumeCallback);
            AudLibDeviceNotifyCallback = new AudioLibDeviceNotifyCallbackHandle(OnAudLibDeviceNotifyCallback);

            // Create CTAudio Library for audio endpoints
            CTAudLib = new CTAudioLibrary();
            CTAudLib.RegisterDeviceNotifyCallback(AudLibDeviceNotifyCallback);

            // Short-circuit: the volume callback is registered only when the product supports
            // Windows master volume. If that is off or registration fails, the volume controls are
            // hidden.
            if (ProductInfo.SupportWindowsMasterVolumeControl() && CTAudLib.RegisterPlaybackMasterVolumeCallback(AudLibMasterVolumeCallback))
            {
                UpdateMasterVolumeControls(true);
            }
            else
                UpdateMasterVolumeControls(false);

            EncoderMgr = new EncoderManager();

            // Create Auto Speaker/Headphone Detection
            SpkHWProfileMgr = new MeltazoHWProfile();
            SpkHWProfileMgr.MeltazoHWProfileStatusChanged += new MeltazoHWProfileStatusChangedEventHandler(OnMeltazoHWProfileStatusChanged);
            MicHWProfileMgr = new MeltazoHWProfile();
            MicHWProfileMgr.MeltazoHWProfileStatusChanged += new MeltazoHWProfileStatusChangedEventHandler(OnMeltazoHWProfileStatusChanged);

            // Generation 2 uses split playback, recording and device lists plus the two main
            // buttons; older generations use one combined list.
            if (ProductInfo.IsUIGeneration2())
            {
                // Create THX Profile Manager
                ProfileMgr = new MeltazoProfile(MeltazoCtrl, CTAudLib, EncoderMgr);
                ProfileMgr.MeltazoProfileStatusChanged += new MeltazoProfileStatusChangedEventHandler<MeltazoProfileStatusID>(OnMeltazoProfileStatusChanged);

                InitializeMeltazoMainButtonList();

                // Retrieve playback features from resources
                ObjectDataProvider MalSpkFTListProvider = (ObjectDataProvider)Application.Current.Resources["MalPlaybackFeatureList"];
                MeltazoSpkFtList = (MeltazoFeaturesList)MalSpkFTListProvider.Data;
                MeltazoSpkFtList.FeaturesListType = MeltazoFeaturesListType.PlaybackFeaturesList;
                // Hide and show events from the playback and recording lists refresh the matching
                // list box (see HandleHideFeatureEvent).
                MeltazoSpkFtList.OnHideFeature += new HideFeatureEventHandler(HandleHideFeatureEvent);
                MeltazoSpkFtList.OnShowFeature += new HideFeatureEventHandler(HandleShowFeatureEvent);

                // Retrieve recording features from resources
                ObjectDataProvider MalMicFTListProvider = (ObjectDataProvider)Application.Current.Resources["MalRecordingFeatureList"];
                MeltazoMicFtList = (MeltazoFeaturesList)MalMicFTListProvider.Data;
                MeltazoMicFtList.FeaturesListType = MeltazoFeaturesListType.RecordingFeaturesList;
                MeltazoMicFtList.OnHideFeature += new HideFeatureEventHandler(HandleHideFeatureEvent);
                MeltazoMicFtList.OnShowFeature += new HideFeatureEventHandler(HandleShowFeatureEvent);

                // Retrieve device features from resources
                ObjectDataProvider MalDeviceFTListProvider = (ObjectDataProvider)Application.Current.Resources["MalDeviceFeatureList"];
                MeltazoDeviceFtList = (MeltazoFeaturesList)MalDeviceFTListProvider.Data;
                MeltazoDeviceFtList.FeaturesListType = MeltazoFeaturesListType.DeviceFeaturesList;

                // Starting page: the product page when the product shows one, otherwise the
                // speaker hardware profile page.
                if (ProductInfo.ShowProductPage())
                    CurrentPageID = MeltazoFeaturesID.ProductPage;
                else
                    CurrentPageID = MeltazoFeaturesID.HWSpkProfile;
            }
            else
            {
                CurrentPageID = MeltazoFeaturesID.THXTruStudioPro;
                if (ProductInfo.SupportAppProfile())
                {
                    // Create THX Profile Manager
                    ProfileMgr = new MeltazoProfile(MeltazoCtrl, CTAudLib, EncoderMgr);
                    ProfileMgr.MeltazoProfileStatusChanged += new MeltazoProfileStatusChangedEventHandler<MeltazoProfileStatusID>(OnMeltazoProfileStatusChanged);
                }
                else
                {
                    // Without app profile support the profile button and its frame are hidden and
                    // ProfileMgr stays null.
                    ShowProfileSelection(false);
                }

                // Retrieve features list from resources
                ObjectDataProvider MeltazoFTListProvider = (ObjectDataProvider)Application.Current.Resources["MalFeatureList"];
                MeltazoFtList = (MeltazoFeaturesList)MeltazoFTListProvider.Data;
                MeltazoFtList.FeaturesListType = MeltazoFeaturesListType.AllFeaturesList;
            }

            // Passes the profile manager on to App, possibly null.
            App.MalProMgrTemp = ProfileMgr;
            MeltazoPageList = new Page[MeltazoFeaturesList.TotalMeltazoFeaturesPage];

            miRunAtStartupMB5.Header = MeltazoUtil.GetMenuTextRunAtStartup();
            miRunAtStartupMB5.IsChecked = GetRunAtStartup();
            miOptionsMB5.Visibility = Visibility.Collapsed;
            miUpdateMB5.Visibility = ProductInfo.IsSupportSoftwareUpdate() ? Visibility.Visible : Visibility.Collapsed;
            miSetupWizMB5.Visibility = ProductInfo.IsUseSetupWizard() ? Visibility.Visible : Visibility.Collapsed;
            miAboutMB5.Header = string.Format(GetResourceString("resStrAbtAppTitle"), App.AppTitle);
            // Any result other than 1 (no ini file, empty value, text that does not parse, or
            // another number) makes closing hide to the tray.
            CanCloseApp = GetDoNotRunAtSystemTrayWhenCloseFromIni() == 1;

            // The media player window must exist before ResetDeviceInfo, which stops all players.
            CTSingleMediaPlayerMgr.CreateCTMediaPlayerWindow(this);
            // Starts in the no-device state: controls disabled, lists and pages cleared, menu tab
            // moved to the default tab.
            ResetDeviceInfo();

            // Initial monitor, name and bounds that the display and location handlers compare
            // against.
            ScreenCount = System.Windows.Forms.Screen.AllScreens.Length;
            System.Windows.Forms.Screen newScreen = System.Windows.Forms.Screen.FromHandle(mainWindowPtr);
            ScreenDeviceName = newScreen.DeviceName;
            ScreenRect = newScreen.Bounds;

            // Allow only one callback to be processed at a time
            IntPtr eventAttributes = IntPtr.Zero; // default security attributes
            bool manualReset = false;             // auto-reset event
            bool initialState = true;             // initial state = signaled            
            // Because the event has a name, any process that creates an event with the same name
            // (here built from the application GUID) gets the same object.
            string eventName = "Callback " + ProductInfo.GetAppGUID();
            // This is a named auto-reset event in the signaled state. HandleMeltazoCallback uses
            // it to let only one callback be processed at a time.
            MalCallbackObjectHandle = CreateEvent(eventAttributes, manualReset, initialState, eventName);

            // Hooks WndProc and registers the setup wizard message.
            RegisterMainApplicationWindow(this);
        }

        /// <summary>
        /// Speaker first, then microphone: ResetToFirstPage falls back to the first visible button
        /// in this order.
        /// </summary>
        private void InitializeMeltazoMainButtonList()
        {
            MeltazoMainButtonList.Add(btnSpkSettings);
            MeltazoMainButtonList.Add(btnMicSettings);
        }

        /// <summary>
        /// Copies the value of NewResName into OriginalResName at application level, so anything
        /// bound to the original key shows the new text. If the value cannot be cast to a string,
        /// the original key is set to an empty string.
        /// </summary>
        public void ReplaceResourceString(string OriginalResName, string NewResName)
        {
            try
            {
                string newResValue = "";
                try
                {
                    newResValue = (string)Application.Current.Resources[NewResName];
                }
                catch (Exception)
                {
                    //bugfix:resource key does not exists
                }
                Application.Current.Resources[OriginalResName] = newResValue;
            }
            catch (Exception)
            {
                //bugfix:resource key does not exists
            }
        }

        /// <summary>
        /// Chooses the layout for the product: it swaps brand strings, initializes feature names,
        /// then shows one of three MB5 layouts or one of the older feature panels.
        /// </summary>
        private void DefineUIGeneration()
        {
            if (ProductInfo.ShowXFiBrand())
            {
                ReplaceResourceString("resStrFtTHXTruStudioPro", "resStrFtSBXProStudio");
                ReplaceResourceString("resStrTHXMasterOnOffToolTip", "resStrSBXMasterOnOffToolTip");
                ReplaceResourceString("resStrTHXAudioSettings", "resStrSBXAudioSettings");
                ReplaceResourceString("resStrModeTruStudio", "resStrModeProStudio");
                try
                {
                    // Also swaps the copy in this window's own resources, which is found before
                    // the application-level value.
                    this.Resources["resStrModeTruStudio"] = this.Resources["resStrModeProStudio"];
                }
                catch (Exception)
                {
                    //bugfix:resource mode does not exists
                }
            }

            // Passes true only when the UI is neither generation 2 nor generation 3.
            MeltazoFeaturesNameList.InitializeFeatureNameList(!ProductInfo.IsUIGeneration2() && !ProductInfo.IsUIGeneration3());

            // for MB5 UI generation
            if (ProductInfo.IsUseMB5UIBase())
            {
                if (ProductInfo.IsUseUpperCaseForMenuText())
                    ConvertMenuTabNameToUpper();

                // HunterAnalog shows its background and hides the recording device menu item.
                if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog)
                {
                    imgBlasterXBkgnd.Visibility = Visibility.Visible;
                    miRecordingDeviceMB5.Visibility = Visibility.Collapsed;
                }
                else if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
                {
                    imgBkgndV2.Visibility = Visibility.Visible;
                    CurrentMenuTab = gridMenuTabV2;
                    CurrentMenuTab.Visibility = Visibility.Visible;
                    gridCurrentProfileV2.Visibility = Visibility.Visible;
                    gridLinkIcons.Visibility = Visibility.Visible;

                    miPlaybackDeviceMB5.Visibility = Visibility.Collapsed;
                    miRecordingDeviceMB5.Visibility = Visibility.Collapsed;

                    try
                    {
                        // HunterUSB relabels two feature names by pointing them at other existing
                        // strings.
                        Application.Current.Resources["resStrFtSBXProStudio"] = Application.Current.Resources["resStrAcousticEngine"];
                        Application.Current.Resources["resStrFtEAXAndEQ"] = Application.Current.Resources["resStrFtEqualizer"];
                    }
                    catch (Exception)
                    {
                        //bugfix:resource mode does not exists
                    }
                }
                else
                {
                    // Any other MB5 product uses the standard menu tab grid and background.
                    CurrentMenuTab = gridMenuTab;
                    CurrentMenuTab.Visibility = Visibility.Visible;
                    imgMB5Bkgnd.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (ProductInfo.IsUIGeneration2())
                {
                    // Hide mixer and advanced setting buttons for THX
                    btnMixer.Visibility = Visibility.Collapsed;
                    btnAdvSettings.Visibility = Visibility.Collapsed;

                    // Show the new features panel
                    gridFeatureV2.Visibility = Visibility.Visible;
                    gridFeatureV1.Visibility = Visibility.Collapsed;
                    imgVolumeBkgnd.Visibility = ProductInfo.SupportWindowsMasterVolumeControl() ? Visibility.Visible : Visibility.Collapsed;
                    // The device info button is enabled only when the product has a product page.
                    btnDeviceInfo.IsEnabled = ProductInfo.ShowProductPage();
                }
                else if (ProductInfo.IsUIGeneration3())
                {
                    gridFeatureV1.Visibility = Visibility.Visible;
                    gridFeatureV2.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Assumes the button content is a string; this upper-cases the profile button
                    // label for the oldest generation.
                    btnProfile.Content = (btnProfile.Content as string).ToUpper();
                    // Show the old features panel
                    gridFeatureV1.Visibility = Visibility.Visible;
                    gridFeatureV2.Visibility = Visibility.Collapsed;
                    imgVolumeBkgnd.Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Uses ToString, so tab labels of any content type are upper-cased.
        /// </summary>
        private void ConvertMenuTabNameToUpper()
        {
            btnTabProfile.Content = btnTabProfile.Content.ToString().ToUpper();
            btnTabSBX.Content = btnTabSBX.Content.ToString().ToUpper();
            btnTabScout.Content = btnTabScout.Content.ToString().ToUpper();
            btnTabVoice.Content = btnTabVoice.Content.ToString().ToUpper();
            btnTabEQ.Content = btnTabEQ.Content.ToString().ToUpper();
            btnTabSettings.Content = btnTabSettings.Content.ToString().ToUpper();
        }

        /// <summary>
        /// Handles a new recording endpoint. An empty ID leaves the CLSID empty, so
        /// SetRecordingEndpointID unbinds and returns Unknown. The Windows default sync and the
        /// page refresh run only when the ID really changed and binding succeeded; for the same ID
        /// SetRecordingEndpointID returns Success, but the ID comparison below skips the rest.
        /// </summary>
        private void OnRecordingEndpointChangedNotify(string ARecEndpointID)
        {
            string CurrRecEndptID = CTAudLib.RecordingEndpointID;
            string RecMalCLSID = "";
            if (ARecEndpointID != "") RecMalCLSID = MalLgcyLib.GetMeltazoCLSID(ARecEndpointID);
            if (SetRecordingEndpointID(RecMalCLSID, ARecEndpointID, false) == MalCtrlInitResult.Success)
            {
                if (CurrRecEndptID != ARecEndpointID)
                {
                    // Sync recording default
                    MeltazoLegacy.CSCTSetAudioEndpoint(ARecEndpointID, MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture, App.AppID);

                    if (MicHWProfileMgr != null) MicHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentRecordingSoundcoreObject());
                    if (ProductInfo.IsUIGeneration2())
                    {
                        // Refresh recording features
                        if (MeltazoMicFtList != null)
                        {
                            // Generation 2 resets every recording feature page and the microphone
                            // hardware profile page; older generations reset only the line-in and
                            // karaoke pages.
                            ResetMeltazoPages(MeltazoMicFtList.FeaturesList);
                        }

                        ResetMeltazoPages(MeltazoFeaturesID.HWMicProfile);
                    }
                    else
                    {
                        ResetMeltazoPages(MeltazoFeaturesID.MicLineIn);
                        ResetMeltazoPages(MeltazoFeaturesID.Karaoke);
                    }
                }
            }
        }
        /// <summary>
        /// Gets new endpoint IDs and, when there is anything to do, binds them under a wait cursor.
        /// ACheckForceInitDevice consumes ForceInitDevice once, so a forced rebind happens once per
        /// request. Exceptions from InitializeDevice are shown and end in ResetDeviceInfo.
        /// </summary>
        private void TryInitializeDevice(bool AForcePrompt, bool ACheckForceInitDevice)
        {
            string PlaybackEndptID = "", ActivePlaybackID = "";
            string PlaybackMalCLSID = "", RecordingEndptID = "";
            string RecordMalCLSID = "", AdapterName = "";
            bool ForceInit;
            if (ACheckForceInitDevice && ForceInitDevice)
            {
                ForceInitDevice = false;
                ForceInit = true;
            }
            else
                ForceInit = false;
            // GetNewEndpointID returns false when nothing changed or the device is unusable; it
            // has already handled prompting and resetting in that case.
            if (!GetNewEndpointID(AForcePrompt, ForceInit, ref PlaybackEndptID, ref ActivePlaybackID,
                ref PlaybackMalCLSID, ref RecordingEndptID, ref RecordMalCLSID, ref AdapterName)) return;
            if (AdapterName != "")
            {
                MeltazoUtil.InitializeCurrentDevice(new StDeviceInfo { DeviceID = AdapterName, DisplayName = AdapterName });
            }
            System.Windows.Input.Cursor RestoreCursor = this.Cursor;
            // OverrideCursor shows the wait cursor over every window of the application until it
            // is set back below, also after an exception.
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            try
            {
                StopCurrentPageActivities();
                InitializeDevice(ForceInit, PlaybackEndptID, ActivePlaybackID, PlaybackMalCLSID, RecordingEndptID, RecordMalCLSID, AdapterName);
                // A successful initialization hides the "device not supported" text set by
                // PromptToSelectDevice.
                txtblkErrorMessage.Visibility = Visibility.Collapsed;
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message, App.AppTitle);
                ResetDeviceInfo();
            }
            System.Windows.Input.Mouse.OverrideCursor = RestoreCursor;
        }

        /// <summary>
        /// On restore to Normal it shows an active media player again and runs any device
        /// initialization put off while minimized, forcing a prompt and consuming ForceInitDevice.
        /// </summary>
        private void OnWindowStateChanged(object sender, EventArgs e)
        {
            if (WindowState == System.Windows.WindowState.Normal)
            {
                CTMediaPlayerWindow playerMgr = CTSingleMediaPlayerMgr.GetCTMediaPlayerWindow();
                if (playerMgr != null && playerMgr.IsPlayerActive)
                {
                    playerMgr.SetWindowSizeToZero(true);
                }
                if (DelayDeviceInit) TryInitializeDevice(true, true);
            }
        }

        /// <summary>
        /// Decides whether a device initialization is needed and fills the ref outputs only when it
        /// returns true. It always clears DelayDeviceInit first. It resets the UI and may prompt
        /// when no valid endpoint or CLSID is found, and it returns false for unchanged endpoints
        /// unless AForceInitDevice is set.
        /// </summary>
        private bool GetNewEndpointID(bool AForcePrompt, bool AForceInitDevice, ref string ANewPlaybackEndpointID, ref string ANewActivePlaybackEndpointID,
            ref string ANewPlaybackMeltazoCLSID, ref string ANewRecordingEndpointID, ref string ANewRecordMeltazoCLSID, ref string ANewAdapterName)
        {
            DelayDeviceInit = false;
            string PlaybackEndptID = "", ActivePlaybackID = "";
            string RecordingEndptID = "", AdapterName = "";
            Util.PrintDebug("Get New Endpoint ID");

            // For HunterAnalog an invalid license offers the activation dialog and exits the
            // application, whatever the user answers.
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog)
            {
                string LicenseID = ProductInfo.GetLicenseID();
                if (IsLicenseValid1(LicenseID) == 0)
                {
                    if (System.Windows.MessageBox.Show(this, GetResourceString("resStrErrProductNotActivated"), App.AppTitle, System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                        MeltazoUtil.RunActivationMgrDialog();
                    AppExit();
                    return false;
                }
            }

            bool NeedPrompt;
            if (!GetLastEndpointID(ref PlaybackEndptID, ref ActivePlaybackID, ref RecordingEndptID, ref AdapterName))
            {
                // Internal test mode carries on with the placeholder IDs and adapter name used in
                // that mode instead of failing.
                if (MeltazoUtil.IsInternalTest())
                {
                    PlaybackEndptID = "test";
                    AdapterName = "test";
                }
                else
                {
                    Util.PrintDebug("Error: Invalid Endpoint ID");
                    // The prompt is shown only when forced or when the IDs differ from those
                    // already stored. For example, a second notification for the same unusable
                    // device, with AForcePrompt false, resets quietly without another message box.
                    NeedPrompt = AForcePrompt || PlaybackEndptID != CTAudLib.PlaybackEndpointID || RecordingEndptID != CTAudLib.RecordingEndpointID;
                    // Stored even on failure, so the next call compares against these IDs and does
                    // not prompt for them again.
                    CTAudLib.PlaybackEndpointID = PlaybackEndptID;
                    CTAudLib.ActivePlaybackEndpointID = ActivePlaybackID;
                    CTAudLib.RecordingEndpointID = RecordingEndptID;
                    ResetDeviceInfo();
                    if (NeedPrompt) PromptToSelectDevice();
                    return false;
                }
            }

            string PlaybackMalCLSID = "";
            if (PlaybackEndptID != "") PlaybackMalCLSID = MalLgcyLib.GetMeltazoCLSID(PlaybackEndptID);
            string RecordMalCLSID = "";
            if (RecordingEndptID != "") RecordMalCLSID = MalLgcyLib.GetMeltazoCLSID(RecordingEndptID);

            // A playback endpoint without a CLSID cannot be bound; it is handled like a missing
            // endpoint unless in internal test mode.
            if (PlaybackMalCLSID == "" && !MeltazoUtil.IsInternalTest())
            {
                Util.PrintDebug("Error: Invalid Playback CLSID");
                NeedPrompt = AForcePrompt || PlaybackEndptID != CTAudLib.PlaybackEndpointID || RecordingEndptID != CTAudLib.RecordingEndpointID;
                CTAudLib.PlaybackEndpointID = PlaybackEndptID;
                CTAudLib.ActivePlaybackEndpointID = ActivePlaybackID;
                CTAudLib.RecordingEndpointID = RecordingEndptID;
                ResetDeviceInfo();
                if (NeedPrompt) PromptToSelectDevice();
                return false;
            }

            // Same playback and recording endpoints: only the active playback endpoint is synced
            // (and announced if it changed), and the call ends here unless a forced init was
            // requested.
            if (PlaybackEndptID == CTAudLib.PlaybackEndpointID && RecordingEndptID == CTAudLib.RecordingEndpointID)
            {
                if (CTAudLib.ActivePlaybackEndpointID != ActivePlaybackID)
                {
                    CTAudLib.ActivePlaybackEndpointID = ActivePlaybackID;
                    BroadcastActivePlaybackEndpointChanged();
                }
                Util.PrintDebug("Same Endpoints");
                if (!AForceInitDevice) return false;
                Util.PrintDebug("Force Init Device");
            }

            // Outputs are written only on this success path; callers start with empty strings.
            ANewPlaybackEndpointID = PlaybackEndptID;
            ANewActivePlaybackEndpointID = ActivePlaybackID;
            ANewRecordingEndpointID = RecordingEndptID;
            ANewAdapterName = AdapterName;
            ANewPlaybackMeltazoCLSID = PlaybackMalCLSID;
            ANewRecordMeltazoCLSID = RecordMalCLSID;
            return true;
        }

        /// <summary>
        /// False disables the menu page, clears the profile avatar and checks the default tab
        /// (Product for HunterUSB, Profile otherwise), whose Checked handler switches to it. True
        /// picks a tab for the sentinel, drops the cached page of the current tab and builds and
        /// shows a new one for the newly bound device.
        /// </summary>
        private void EnableAllCtrls(bool isEnable)
        {
            miRestoreMB5.IsEnabled = isEnable;
            gridMenuPage.IsEnabled = isEnable;
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
            {
                gridMenuTabV2.IsEnabled = isEnable;
                if (!isEnable)
                {
                    if (ProfileMgr != null) ProfileMgr.Avatar = "";
                    if (CurrentPageIndex != MB5MenuTabIndex.Product)
                        btnTabProductV2.IsChecked = true;
                }
                else
                {
                    if (CurrentPageIndex == (MB5MenuTabIndex)999) CurrentPageIndex = MB5MenuTabIndex.Product;
                    // Clearing the slot makes GetMB5MenuPage build a new page instead of reusing
                    // one created for the previous device.
                    MB5MenuPageList[(int)CurrentPageIndex] = null;
                    CurrentTabPage = GetMB5MenuPage(CurrentPageIndex, false);
                    MenuFrame.Navigate(CurrentTabPage);
                }
            }
            else
            {
                gridMenuTab.IsEnabled = isEnable;
                if (!isEnable)
                {
                    if (ProfileMgr != null) ProfileMgr.Avatar = "";
                    if (CurrentPageIndex != MB5MenuTabIndex.Profile)
                        btnTabProfile.IsChecked = true;
                }
                else
                {
                    if (CurrentPageIndex == (MB5MenuTabIndex)999) CurrentPageIndex = MB5MenuTabIndex.Profile;
                    MB5MenuPageList[(int)CurrentPageIndex] = null;
                    CurrentTabPage = GetMB5MenuPage(CurrentPageIndex, false);
                    MenuFrame.Navigate(CurrentTabPage);
                }
            }
        }

        /// <summary>
        /// Binds the given endpoints and rebuilds everything that depends on the device: hardware
        /// ID, encoder, monitor info, media player endpoint, permission, profiles, feature lists
        /// and pages. The steps use CTAudLib.PlaybackEndpointID and HardwareID as set early in this
        /// method, so their order matters.
        /// </summary>
        private void InitializeDevice(bool AForceInitDevice, string APlaybackEndpointID, string AActivePlaybackEndpointID, string APlaybackMeltazoCLSID,
            string ARecordingEndpointID, string ARecordMeltazoCLSID, string AAdapterName)
        {
            Util.PrintDebug("Initialize New Device");
            HasInitialized = true;
            MalCtrlInitResult PlaybackInitResult = MalCtrlInitResult.Unknown;
            ProductUtil.RunUokePatch(APlaybackEndpointID);

            // The playback endpoint is rebound only when its ID changed or rebinding is forced;
            // otherwise binding counts as Success. The stored IDs are updated even when binding
            // fails, so the same ID is not retried later without a forced init.
            if (CTAudLib.PlaybackEndpointID != APlaybackEndpointID || AForceInitDevice)
            {
                MeltazoCtrl.RemovePlaybackEndpoint(CTAudLib.PlaybackEndpointID);
                if (APlaybackMeltazoCLSID != "" && APlaybackEndpointID != "")
                {
                    PlaybackInitResult = MeltazoCtrl.BindPlaybackEndpoint(APlaybackMeltazoCLSID, APlaybackEndpointID);
                    if (PlaybackInitResult == MalCtrlInitResult.Success) MeltazoCtrl.SelectPlaybackEndpoint(APlaybackEndpointID);
                }
                CTAudLib.PlaybackEndpointID = APlaybackEndpointID;
                CTAudLib.ActivePlaybackEndpointID = AActivePlaybackEndpointID;
            }
            else
                PlaybackInitResult = MalCtrlInitResult.Success;

            CTAudLib.AdapterName = AAdapterName;
            // The hardware ID comes from the stored playback endpoint; profiles, encoder, emblem,
            // product button and the window message name all depend on it.
            CTAudLib.HardwareID = MalLgcyLib.GetHardwareID(CTAudLib.PlaybackEndpointID);
            MalLgcyLib.GetCurrentEndpointGUID(CTAudLib.PlaybackEndpointID);

            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog)
            {
                imgLogoBlasterX.Visibility = Visibility.Visible;
            }
            else if (ProductInfo.GetMeltazoProductID() != MeltazoProductID.HunterUSB)
            {
                // A different emblem image is used when the hardware ID contains that subsystem
                // substring; the emblem is shown in either case for products other than the two
                // Hunter IDs.
                if (CTAudLib.HardwareID != "" && CTAudLib.HardwareID.IndexOf("SUBSYS_1025") >= 0)
                    imgEmblem.Source = MeltazoUtil.GetResourceImageBrush("ImageEmblemPredator");
                imgEmblem.Visibility = Visibility.Visible;
            }

            // The message name carries the device's hardware ID, so WndProc only matches
            // profile-switch messages for the device now bound.
            string HostAudioProfileMsg = "CTWINMSG_HostAudioProfileSwitched_" + MalLgcyLib.GetHardwareID(CTAudLib.PlaybackEndpointID);
            nCTWinMsg_HostAudioProfileSwitched = RegisterWindowMessage(HostAudioProfileMsg);

            EncoderMgr.InitializeEncoder(CTAudLib.AdapterName, CTAudLib.HardwareID);
            // Without the workaround the monitor info is set up with empty strings.
            if (ProductInfo.IncludeXAudioWorkaround())
                XAudioMonitorAOEMgr.InitializeMonitorInfo(CTAudLib.HardwareID, CTAudLib.PlaybackEndpointID, MalLgcyLib.GetSpdifOutEndpointID(CTAudLib.AdapterName));
            else
                XAudioMonitorAOEMgr.InitializeMonitorInfo("", "", "");

            // The recording endpoint is bound after playback, through the same rule of rebinding
            // only when changed or forced.
            SetRecordingEndpointID(ARecordMeltazoCLSID, ARecordingEndpointID, AForceInitDevice);

            UpdateCTMediaPlayerEndpoint();
            // Rebuilds the current menu tab page for the new device before the permission check.
            EnableAllCtrls(true);
            CheckDeviceControlPermissionState();

            if (ProfileMgr != null)
            {
                if (PlaybackInitResult == MalCtrlInitResult.Success)
                {
                    // The stored ProfileSet value picks the profile folder: one specific value
                    // selects a custom folder of that name, and any other value, including the
                    // "default" fallback, clears it. The last profile is then loaded for this
                    // device.
                    string ProfileSet = MeltazoUtil.GetCurrentUserRegistryKey(ProfileMgr.GetRegistryProfileKey(), "ProfileSet", "default");
                    if (ProfileSet.CompareTo("KratosS3") == 0)
                        ProfileMgr.SetCustomizeProfileFolder("KratosS3");
                    else
                        ProfileMgr.SetCustomizeProfileFolder("");
                    ProfileMgr.LoadLastProfile(CTAudLib.HardwareID, CTAudLib.PlaybackEndpointID);
                }
                else
                    ProfileMgr.LoadLastProfile("", "");
            }

            if (SpkHWProfileMgr != null) SpkHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentPlaybackSoundcoreObject());
            if (MicHWProfileMgr != null) MicHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentRecordingSoundcoreObject());

            // Only a GetContextFail binding result produces this message; other failures are
            // silent here.
            if (PlaybackInitResult == MalCtrlInitResult.GetContextFail)
                System.Windows.MessageBox.Show(MeltazoUtil.GetResourceString("resStrErrUnsupportedDeviceMode"), App.AppTitle);

            EnableDeviceControls(MeltazoCtrl.GetDeviceControlPermitted());
            UpdateProductButton(CTAudLib.HardwareID);
            InitializeMeltazoFeatureControls();

            if (MeltazoFtList != null) MeltazoFtList.InitializeFeatures(Visibility.Visible);
            if (MeltazoSpkFtList != null)
                MeltazoSpkFtList.InitializeFeatures(btnSpkSettings.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible);
            if (MeltazoMicFtList != null)
                MeltazoMicFtList.InitializeFeatures(btnMicSettings.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible);
            if (MeltazoDeviceFtList != null) MeltazoDeviceFtList.InitializeFeatures(Visibility.Visible);

            // The current page is refreshed at once only when a page is displayed and the current
            // feature still has a page.
            ResetMeltazoPages(MainFrame.Content != null && MeltazoUtil.HasFeaturesPage(CurrentPageID));

            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
            {
                // HunterUSB shows the current profile name and keeps it updated through the
                // profile manager's status event.
                UpdateCurrentProfileName(MeltazoProfileStatusID.ProfileChanged);
                // Removed first, so initializing the device again keeps a single subscription.
                ProfileMgr.MeltazoProfileStatusChanged -= new MeltazoProfileStatusChangedEventHandler<MeltazoProfileStatusID>(UpdateCurrentProfileName);
                ProfileMgr.MeltazoProfileStatusChanged += new MeltazoProfileStatusChangedEventHandler<MeltazoProfileStatusID>(UpdateCurrentProfileName);
            }
        }

        /// <summary>
        /// Only profile-changed and profile-list-changed events update the label, which reads ": "
        /// followed by the display name.
        /// </summary>
        private void UpdateCurrentProfileName(MeltazoProfileStatusID AID)
        {
            switch (AID)
            {
                case MeltazoProfileStatusID.ProfileChanged:
                case MeltazoProfileStatusID.ProfileListChanged:
                    txtCurrentProfileName.Text = ": " + ProfileMgr.GetProfileDisplayName();
                    break;
            }
        }

        /// <summary>
        /// Re-requests device control (AReinstate true) or revokes it, then rebuilds the UI only
        /// when the permitted state actually changed. For example, on resume with control already
        /// held, WasPermitted and IsPermitted are both true and nothing else runs.
        /// </summary>
        private void UpdateDeviceControlPermissionState(bool AReinstate)
        {
            bool WasPermitted = MeltazoCtrl.GetDeviceControlPermitted();
            bool IsPermitted = false;
            if (AReinstate)
                IsPermitted = MeltazoCtrl.SetDeviceControlPermissionState(true);
            else
                MeltazoCtrl.RevokeDeviceControlPermissionState();
            if (WasPermitted == IsPermitted) return;

            if (IsPermitted)
            {
                if (SpkHWProfileMgr != null) SpkHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentPlaybackSoundcoreObject());
                if (MicHWProfileMgr != null) MicHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentRecordingSoundcoreObject());
            }
            else
            {
                // Losing control stops page activity and media players and empties both hardware
                // profile lists.
                StopCurrentPageActivities();
                CTSingleMediaPlayerMgr.StopAllCTMediaPlayers();
                if (SpkHWProfileMgr != null) SpkHWProfileMgr.InitializeProfileList(null);
                if (MicHWProfileMgr != null) MicHWProfileMgr.InitializeProfileList(null);
            }

            // Lists, pages and the first page are rebuilt for the new permission state; the
            // failure message appears only when the window is visible.
            InitializeMeltazoFeatureControls();
            if (MeltazoSpkFtList != null)
            {
                MeltazoSpkFtList.RefreshList(btnSpkSettings.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible);
                listboxSpkFeatures.Items.Refresh();
            }
            if (MeltazoMicFtList != null)
            {
                MeltazoMicFtList.RefreshList(btnMicSettings.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible);
                listboxMicFeatures.Items.Refresh();
            }
            if (MeltazoDeviceFtList != null)
            {
                MeltazoDeviceFtList.RefreshList(Visibility.Visible);
                listboxDeviceFeatures.Items.Refresh();
            }
            ResetMeltazoPages(true);
            ResetToFirstPage(false);
            EnableDeviceControls(IsPermitted);

            if (!IsPermitted && this.IsVisible)
                System.Windows.MessageBox.Show(string.Format(MeltazoUtil.GetResourceString("resStrErrFailToConnect"), App.AppTitle, CTAudLib.AdapterName), App.AppTitle);
        }

        /// <summary>
        /// Requests device control and reports a failure; unlike UpdateDeviceControlPermissionState
        /// it does not rebuild the UI.
        /// </summary>
        private void CheckDeviceControlPermissionState()
        {
            if (!MeltazoCtrl.SetDeviceControlPermissionState(true))
                System.Windows.MessageBox.Show(string.Format(MeltazoUtil.GetResourceString("resStrErrFailToConnect"), App.AppTitle, CTAudLib.AdapterName), App.AppTitle);
        }

        /// <summary>
        /// Sets main button visibility, battery display and the speaker/headphone toggle from what
        /// the current device supports.
        /// </summary>
        private void InitializeMeltazoFeatureControls()
        {
            InitializeMainButtonFeatures();
            InitializeBatteryStatus();
            if (ProductInfo.ShowSpeakerHeadphoneToggleOnMainWindow())
            {
                gridSpeakerHPToggle.Visibility = Visibility.Visible;
                UpdateSpkHpMultiplex(MeltazoControlID.SpkEnumMultiplexOutputs);
            }
            else
            {
                gridSpeakerHPToggle.Visibility = Visibility.Collapsed;
            }
        }

        private void ResetMeltazoFeatureControls()
        {
            ResetMainButtonFeatures();
            ResetBatteryStatus();
        }

        /// <summary>
        /// The battery control is shown only when the product supports a battery and the device
        /// returns battery info; its range and step come from that info before the first level and
        /// status read.
        /// </summary>
        private void InitializeBatteryStatus()
        {
            if (MeltazoUtil.HasBatterySupport())
            {
                stBatteryInfo BatteryInfo = default(stBatteryInfo);
                if (MeltazoCtrl.GetBatteryInfo(MeltazoControlID.BatteryInfo, ref BatteryInfo))
                {
                    ctrlBattery.MaxBatteryLevel = BatteryInfo.MaxLevel;
                    ctrlBattery.MinBatteryLevel = BatteryInfo.MinLevel;
                    ctrlBattery.BatteryLevelStepSize = BatteryInfo.StepSize;
                    ctrlBattery.Visibility = Visibility.Visible;
                    UpdateBatteryStatus();
                }
                else
                    ctrlBattery.Visibility = Visibility.Collapsed;
            }
            else
                ctrlBattery.Visibility = Visibility.Collapsed;
        }

        private void UpdateBatteryStatus()
        {
            UpdateBatteryStatus(MeltazoControlID.BatteryLevel);
            UpdateBatteryStatus(MeltazoControlID.BatteryStatus);
        }

        /// <summary>
        /// Skips all work while the battery control is hidden. A failed level read sets one below
        /// the minimum, for example -1 when MinLevel is 0, which is outside the valid range. Status
        /// bit 0 means low and bit 1 means charging, so a status of 3 sets both.
        /// </summary>
        private void UpdateBatteryStatus(MeltazoControlID AID)
        {
            if (ctrlBattery.Visibility != Visibility.Visible) return;
            if (AID == MeltazoControlID.BatteryLevel)
            {
                UInt32 BatteryLevel;
                if (MeltazoCtrl.GetParamInt(MeltazoControlID.BatteryLevel, out BatteryLevel))
                    ctrlBattery.BatteryLevel = (int)BatteryLevel;
                else
                    ctrlBattery.BatteryLevel = ctrlBattery.MinBatteryLevel - 1;
            }
            else if (AID == MeltazoControlID.BatteryStatus)
            {
                UInt32 BatteryStatus;
                if (MeltazoCtrl.GetParamInt(MeltazoControlID.BatteryStatus, out BatteryStatus))
                {
                    ctrlBattery.BatteryIsLow = (BatteryStatus & 1) == 1;
                    ctrlBattery.BatteryIsCharging = (BatteryStatus & 2) == 2;
                }
                else
                {
                    ctrlBattery.BatteryIsLow = false;
                    ctrlBattery.BatteryIsCharging = false;
                }
            }
        }

        private void ResetBatteryStatus()
        {
            ctrlBattery.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// A button is shown only when HasMainButtonFeaturesPage reports a page for its feature.
        /// </summary>
        private void InitializeMainButtonFeatures()
        {
            for (int i = 0; i < MeltazoMainButtonList.Count; i++)
            {
                MeltazoMainButtonList[i].Visibility = HasMainButtonFeaturesPage(MeltazoMainButtonList[i].FeaturesID) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Hardware profile buttons also need a manager holding more than one profile; with exactly
        /// one profile the button stays hidden.
        /// </summary>
        private bool HasMainButtonFeaturesPage(MeltazoFeaturesID AID)
        {
            switch (AID)
            {
                case MeltazoFeaturesID.HWSpkProfile:
                    return MeltazoUtil.HasFeaturesPage(AID) && SpkHWProfileMgr != null && SpkHWProfileMgr.HWProfileCount > 1;
                case MeltazoFeaturesID.HWMicProfile:
                    return MeltazoUtil.HasFeaturesPage(AID) && MicHWProfileMgr != null && MicHWProfileMgr.HWProfileCount > 1;
                default:
                    return MeltazoUtil.HasFeaturesPage(AID);
            }
        }

        private void ResetMainButtonFeatures()
        {
            for (int i = 0; i < MeltazoMainButtonList.Count; i++)
            {
                MeltazoMainButtonList[i].Visibility = Visibility.Collapsed;
            }
        }

        private void EnableMainButtonFeatures(bool AEnable)
        {
            for (int i = 0; i < MeltazoMainButtonList.Count; i++)
            {
                MeltazoMainButtonList[i].IsEnabled = AEnable;
            }
        }

        /// <summary>
        /// Picks the page to show. Unless AForceReset is set it first tries to keep CurrentPageID,
        /// then falls back to the product page, the first visible main button, the first device
        /// feature, and finally a blank frame. Older generations select the matching item in
        /// listboxFeatures, or item 0 when none matches or a reset is forced.
        /// </summary>
        private void ResetToFirstPage(bool AForceReset)
        {
            if (ProductInfo.IsUIGeneration2())
            {
                // Generation 2 looks for a page only when at least one navigator is available;
                // otherwise the frame is cleared.
                if ((btnDeviceInfo.Visibility == Visibility.Visible && btnDeviceInfo.IsEnabled) ||
                    btnSpkSettings.Visibility == Visibility.Visible || btnMicSettings.Visibility == Visibility.Visible ||
                    btnMixer.Visibility == Visibility.Visible || btnAdvSettings.Visibility == Visibility.Visible ||
                    listboxDeviceFeatures.Items.Count > 0)
                {
                    bool PageSelected = false;
                    if (!AForceReset)
                    {
                        // Try to stay on the current page
                        if (CurrentPageID == MeltazoFeaturesID.ProductPage && btnDeviceInfo.Visibility == Visibility.Visible && btnDeviceInfo.IsEnabled)
                        {
                            PageSelected = true;
                            SelectProductPage(true, false);
                        }
                        if (!PageSelected)
                        {
                            if (CurrentSelectedListBox != null)
                            {
                                for (int i = 0; i < CurrentSelectedListBox.Items.Count; i++)
                                {
                                    // Assumes every list box item is a MeltazoFeaturesObject, as
                                    // the feature lists supply.
                                    if (((MeltazoFeaturesObject)CurrentSelectedListBox.Items[i]).ID == CurrentPageID)
                                    {
                                        PageSelected = true;
                                        SelectMeltazoPage(CurrentPageID);
                                        CurrentSelectedListBox.SelectedIndex = i;
                                        break;
                                    }
                                }
                            }
                            if (!PageSelected)
                            {
                                for (int i = 0; i < MeltazoMainButtonList.Count; i++)
                                {
                                    if (MeltazoMainButtonList[i].FeaturesID == CurrentPageID)
                                    {
                                        // A matching but hidden button ends the search without
                                        // selecting, so the fallback order below runs.
                                        if (MeltazoMainButtonList[i].Visibility == Visibility.Visible)
                                        {
                                            SelectMainButton(MeltazoMainButtonList[i], true, false);
                                            PageSelected = true;
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (!PageSelected)
                    {
                        // Select the first available page
                        if (btnDeviceInfo.Visibility == Visibility.Visible && btnDeviceInfo.IsEnabled)
                        {
                            PageSelected = true;
                            SelectProductPage(true, false);
                        }
                        if (!PageSelected)
                        {
                            for (int i = 0; i < MeltazoMainButtonList.Count; i++)
                            {
                                if (MeltazoMainButtonList[i].Visibility == Visibility.Visible)
                                {
                                    SelectMainButton(MeltazoMainButtonList[i], true, false);
                                    PageSelected = true;
                                    break;
                                }
                            }
                        }
                        if (!PageSelected)
                        {
                            if (listboxDeviceFeatures.Items.Count > 0)
                            {
                                SelectMeltazoPage(((MeltazoFeaturesObject)listboxDeviceFeatures.Items[0]).ID);
                                listboxDeviceFeatures.SelectedIndex = 0;
                                PageSelected = true;
                            }
                        }
                        // Navigating to a null Uri leaves the frame empty when no navigator offers
                        // a page.
                        if (!PageSelected) MainFrame.Navigate((Uri)null);
                    }
                }
                else
                    MainFrame.Navigate((Uri)null);
            }
            else
            {
                if (listboxFeatures.Items.Count > 0)
                {
                    int SelIndex = 0;
                    if (!AForceReset)
                    {
                        for (int i = 0; i < listboxFeatures.Items.Count; i++)
                        {
                            if (((MeltazoFeaturesObject)listboxFeatures.Items[i]).ID == CurrentPageID)
                            {
                                SelIndex = i;
                                break;
                            }
                        }
                    }
                    SelectMeltazoPage(((MeltazoFeaturesObject)listboxFeatures.Items[SelIndex]).ID);
                    listboxFeatures.SelectedIndex = SelIndex;
                }
            }
        }

        /// <summary>
        /// Returns Success when the endpoint is unchanged and not forced, Unknown when the CLSID or
        /// ID is empty (the old endpoint is still removed), and otherwise the binding result. The
        /// stored ID is updated in every changed case.
        /// </summary>
        private MalCtrlInitResult SetRecordingEndpointID(string ACLSID, string AEndpointID, bool AForceInitDevice)
        {
            MalCtrlInitResult InitResult = MalCtrlInitResult.Unknown;
            if (CTAudLib.RecordingEndpointID != AEndpointID || AForceInitDevice)
            {
                MeltazoCtrl.RemoveRecordingEndpoint(CTAudLib.RecordingEndpointID);
                if (ACLSID != "" && AEndpointID != "")
                {
                    InitResult = MeltazoCtrl.BindRecordingEndpoint(ACLSID, AEndpointID);
                    if (InitResult == MalCtrlInitResult.Success) MeltazoCtrl.SelectRecordingEndpoint(AEndpointID);
                }
                CTAudLib.RecordingEndpointID = AEndpointID;
            }
            else
                InitResult = MalCtrlInitResult.Success;
            return InitResult;
        }

        /// <summary>
        /// Returns the window to the no-device state: reloads the theme (the default one if the
        /// saved theme fails), stops players before clearing endpoints, disables controls, empties
        /// lists, pages and profiles, and hides device-specific buttons.
        /// </summary>
        private void ResetDeviceInfo()
        {
            HasInitialized = false;
            gridSpeakerHPToggle.Visibility = Visibility.Collapsed;
            if (!MeltazoUtil.LoadTheme(MeltazoUtil.GetRegTheme())) MeltazoUtil.LoadDefaultTheme();
            CTSingleMediaPlayerMgr.StopAllCTMediaPlayers();
            if (MeltazoCtrl != null) MeltazoCtrl.ClearAllEndpoints();
            EnableAllCtrls(false);
            if (MeltazoFtList != null) MeltazoFtList.ClearAllFeatures();
            if (MeltazoSpkFtList != null) MeltazoSpkFtList.ClearAllFeatures();
            if (MeltazoMicFtList != null) MeltazoMicFtList.ClearAllFeatures();
            if (MeltazoDeviceFtList != null) MeltazoDeviceFtList.ClearAllFeatures();
            MainFrame.Navigate((Uri)null);
            if (ProfileMgr != null) ProfileMgr.ClearAllProfiles();
            if (SpkHWProfileMgr != null) SpkHWProfileMgr.InitializeProfileList(null);
            if (MicHWProfileMgr != null) MicHWProfileMgr.InitializeProfileList(null);
            ResetMeltazoFeatureControls();
            ResetMeltazoPagesDeviceInfo();
            UpdateProductButton("");
            EnableDeviceControls(false);
        }

        /// <summary>
        /// Adapter-centric products also fill the active playback endpoint; the endpoint-centric
        /// call leaves AActivePlaybackID as the caller set it.
        /// </summary>
        private bool GetLastEndpointID(ref string APlaybackEndptID, ref string AActivePlaybackID, ref string ARecordingEndptID, ref string AAdapterName)
        {
            if (ProductInfo.IsAdapterCentric())
                return MalLgcyLib.GetLastAdapterEndpointID(App.AppID, ref APlaybackEndptID, ref AActivePlaybackID, ref ARecordingEndptID, ref AAdapterName);
            else
                return MalLgcyLib.GetLastEndpointID(App.AppID, ref APlaybackEndptID, ref ARecordingEndptID, ref AAdapterName);
        }

        /// <summary>
        /// Only the result matters; the device details returned by the library calls are discarded.
        /// </summary>
        private bool CheckIfHasSupportedDevice()
        {
            string EndpointID, ActivePlaybackID, RecordingEndptID, AdapterName;
            if (ProductInfo.IsAdapterCentric())
                return MalLgcyLib.GetSupportedAdapterInfo(out AdapterName, out EndpointID, out ActivePlaybackID, out RecordingEndptID);
            else
                return MalLgcyLib.GetSupportedEndpointID(out EndpointID, out AdapterName);
        }

        /// <summary>
        /// A modal MessageBox keeps dispatching messages, so another device event can reach this
        /// method while a box is open; the flag makes such a call return at once. The first branch
        /// lets the user pick another supported device; otherwise an error text and an OK box are
        /// shown.
        /// </summary>
        private void PromptToSelectDevice()
        {
            if (bWaitingForUserResponse) return;
            bWaitingForUserResponse = true;
            if (ProductInfo.AllowEndpointFollowWindowsDefault() && CheckIfHasSupportedDevice())
            {
                if (System.Windows.MessageBox.Show(this, GetResourceString("resStrErrDeviceNotSup") + " " + GetResourceString("resStrConfirmSelectDevice"),
                    App.AppTitle, System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                    ShowPlaybackDeviceSelection();
            }
            else
            {
                // The error text stays visible until a later TryInitializeDevice succeeds and
                // hides it.
                txtblkErrorMessage.Visibility = Visibility.Visible;
                System.Windows.MessageBox.Show(this, GetResourceString("resStrErrDeviceNotSup"), App.AppTitle, System.Windows.MessageBoxButton.OK);
            }
            bWaitingForUserResponse = false;
        }

        private void ShowProfileSelection(bool AShow)
        {
            if (AShow)
            {
                btnProfile.Visibility = Visibility.Visible;
                gridProfileTitle.Visibility = Visibility.Visible;
                bdrProfile.Visibility = Visibility.Visible;
            }
            else
            {
                btnProfile.Visibility = Visibility.Collapsed;
                gridProfileTitle.Visibility = Visibility.Collapsed;
                bdrProfile.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Enables or disables the page navigators, main grid and buttons together. Generation 3
        /// shows or hides the profile selection by profile support regardless of AEnable; other
        /// generations enable the profile button only when both hold. The title, when shown, reads
        /// playback endpoint name, then " / " and the recording endpoint name if there is one.
        /// </summary>
        private void EnableDeviceControls(bool AEnable)
        {
            listboxFeatures.IsEnabled = AEnable;
            listboxSpkFeatures.IsEnabled = AEnable;
            listboxMicFeatures.IsEnabled = AEnable;
            listboxDeviceFeatures.IsEnabled = AEnable;
            gridMain.IsEnabled = AEnable;
            if (ProfileMgr != null)
            {
                if (ProductInfo.IsUIGeneration3())
                    ShowProfileSelection(ProfileMgr.ProfileSupported);
                else
                    btnProfile.IsEnabled = AEnable && ProfileMgr.ProfileSupported;
            }
            EnableMainButtonFeatures(AEnable);
            miRestore.IsEnabled = AEnable;
            if (AEnable && ProductInfo.ShowMainWindowTitle())
            {
                lblMainTitle.Content = MalLgcyLib.GetEndpointName(CTAudLib.PlaybackEndpointID);
                if (CTAudLib.RecordingEndpointID != "")
                    lblMainTitle.Content = lblMainTitle.Content + " / " + MalLgcyLib.GetEndpointName(CTAudLib.RecordingEndpointID);
            }
            else
                lblMainTitle.Content = "";
        }

        /// <summary>
        /// Shows the volume slider with the current Windows volume and mute, or hides it except in
        /// internal test mode; bUpdateUI keeps these writes from being sent back.
        /// </summary>
        public void UpdateMasterVolumeControls(bool AEnable)
        {
            bUpdateUI = true;
            if (AEnable)
            {
                gridVolume.Visibility = Visibility.Visible;
                sldrMasterVolume.VolumeValue = CTAudLib.GetWindowsPlaybackVolume();
                sldrMasterVolume.IsMute = CTAudLib.GetWindowsPlaybackMute();
            }
            else if (!MeltazoUtil.IsInternalTest())
                gridVolume.Visibility = Visibility.Collapsed;
            bUpdateUI = false;
        }

        /// <summary>
        /// True only when the DoNotRunAtStartup flag is not "1", the machine Run entry for AppID
        /// names this executable (file name compared case-insensitively), and one of its arguments
        /// is exactly "/r". For example, a Run entry whose first token has this exe's file name
        /// followed by /r gives true.
        /// </summary>
        private bool GetRunAtStartup()
        {
            bool RunAtStartup = false;
            if (CheckDoNotRunAtStartupFromRegistry() != "1")
            {
                string RunKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
                string CmdLine = Util.GetHKLMRegistryKey(RunKey, App.AppID);
                if (CmdLine != null && CmdLine != "")
                {
                    string[] CmdArgs = Util.ParseCmdlineStr(CmdLine);
                    if (CmdArgs.Length > 0)
                    {
                        string ExeName = System.IO.Path.GetFileName(Assembly.GetExecutingAssembly().Location);
                        if (System.IO.Path.GetFileName(CmdArgs[0]).ToLower() == ExeName.ToLower())
                        {
                            foreach (string Arg in CmdArgs)
                            {
                                if (Arg == "/r")
                                {
                                    RunAtStartup = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return RunAtStartup;
        }

        /// <summary>
        /// A per-user value of "1" or "0" wins; any other per-user value, including none, falls
        /// back to the machine-wide value.
        /// </summary>
        public static string CheckDoNotRunAtStartupFromRegistry()
        {
            string Value = MeltazoUtil.GetCurrentUserRegistryKey("", RegKeyDoNotRunAtStartup, "");
            if (Value != "1" && Value != "0")
            {
                Value = MeltazoUtil.GetHKLMAppRegistryKey(RegKeyDoNotRunAtStartup);
            }
            return Value;
        }

        /// <summary>
        /// Writes only the per-user flag; the machine Run entry is not changed, so GetRunAtStartup
        /// can report true only where that entry already exists.
        /// </summary>
        private void SetRunAtStartup(bool bEnable)
        {
            if (bEnable)
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyDoNotRunAtStartup, "0");
            else
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyDoNotRunAtStartup, "1");
        }

        /// <summary>
        /// Returns -1 when the ini file or value is missing or not an integer; the caller treats
        /// only 1 as "close the app".
        /// </summary>
        private int GetDoNotRunAtSystemTrayWhenCloseFromIni()
        {
            int Result = -1;
            string IniFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Meltazo.ini");
            if (File.Exists(IniFile))
            {
                string Value = Util.GetIniFileString(IniFile, "Settings", "DoNotRunAtSystemTrayWhenClose", "");
                if (Value != "")
                {
                    try
                    {
                        Result = Convert.ToInt32(Value);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return Result;
        }

        private void OnMeltazoProfileStatusChanged(MeltazoProfileStatusID AID)
        {
        }

        /// <summary>
        /// Generation 2 copies the sending manager's profile name and avatar to the matching main
        /// button. Older UIs show the name as an upper-case active-mode label, taken from the
        /// recording manager for recording-centric products and from the playback manager
        /// otherwise; an empty name clears the label.
        /// </summary>
        private void OnMeltazoHWProfileStatusChanged(object Sender, MeltazoHWProfileStatusID AID, bool AUpdateProfileDetailNow)
        {
            if (ProductInfo.IsUIGeneration2())
            {
                CTProfileButton MainButton;
                if (Sender == SpkHWProfileMgr)
                    MainButton = btnSpkSettings;
                else if (Sender == MicHWProfileMgr)
                    MainButton = btnMicSettings;
                else
                    return;
                switch (AID)
                {
                    case MeltazoHWProfileStatusID.ProfileNameChanged:
                        MainButton.ProfileSubTitle = (Sender as MeltazoHWProfile).CurrentHWProfileName;
                        break;
                    case MeltazoHWProfileStatusID.ProfileAvatarChanged:
                        MainButton.ProfileAvatar = (Sender as MeltazoHWProfile).CurrentHWProfileAvatar;
                        break;
                    case MeltazoHWProfileStatusID.ProfileSelectedChanged:
                        MainButton.ProfileSubTitle = (Sender as MeltazoHWProfile).CurrentHWProfileName;
                        MainButton.ProfileAvatar = (Sender as MeltazoHWProfile).CurrentHWProfileAvatar;
                        break;
                }
            }
            else
            {
                if (ProductInfo.ShowActiveModeLabel())
                {
                    MeltazoHWProfile HWProfile = null;
                    if (ProductInfo.IsRecordingCentric())
                    {
                        if (Sender == MicHWProfileMgr) HWProfile = Sender as MeltazoHWProfile;
                    }
                    else if (Sender == SpkHWProfileMgr)
                        HWProfile = Sender as MeltazoHWProfile;

                    if (HWProfile != null)
                    {
                        string ProfileName = HWProfile.CurrentHWProfileName.ToUpper();
                        if (ProfileName != "")
                            lblActiveMode.Content = GetResourceString("resStrActiveModeTitle").ToUpper() + " " + ProfileName;
                        else
                            lblActiveMode.Content = "";
                    }
                }
            }
        }

        /// <summary>
        /// Pauses update of THX profile after launching Surround Speakers wizard.
        /// </summary>
        /// <param name="AEnable"></param>
        public void OnTempPauseProfileUpdate(bool AEnable)
        {
            // No effect when no profile manager exists.
            if (ProfileMgr != null)
                ProfileMgr.PauseUpdateForTHXSurround(AEnable);
        }

        /// <summary>
        /// The speaker test turns the playback effects off (AEnd false) and on again (AEnd true). A
        /// profile current when it began is current again at its end, once the device's reports of
        /// the effects (queued before this) have been handled and every setting matches it.
        /// </summary>
        public void OnSpeakerTestEffects(bool AEnd)
        {
            if (ProfileMgr == null) return;
            // Background priority is below the Normal priority used to queue device callbacks, so
            // the restore runs after the callbacks already queued.
            if (!AEnd) ProfileCurrentBeforeTest = ProfileMgr.IsProfileCurrent();
            else if (ProfileCurrentBeforeTest)
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(ProfileMgr.RestoreProfileCurrent));
        }
        /// <summary>
        /// Selects the first item in whichever main button's feature list is currently selected.
        /// </summary>
        private void OnHWProfileEdit()
        {
            if (btnSpkSettings.CurrentSelected)
            {
                listboxSpkFeatures.SelectedIndex = 0;
            }
            else if (btnMicSettings.CurrentSelected)
            {
                listboxMicFeatures.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Returns to the page of the main button that still holds the settings selection,
        /// animating and without forcing a reload.
        /// </summary>
        private void OnHWProfileEditClose()
        {
            if (btnSpkSettings.SettingsSelected)
            {
                SelectMainButton(btnSpkSettings, false, true);
            }
            else if (btnMicSettings.SettingsSelected)
            {
                SelectMainButton(btnMicSettings, false, true);
            }
        }

        //*****************  Event Functions ******************
        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left mouse button held; its callers are left-button-down
            // handlers, which ensure that.
            this.DragMove();
        }
        /// <summary>
        /// Runs after each navigation renders; only a navigation started by AnimateToMeltazoPage
        /// starts the zoom-fade, whose completion re-enables the navigators.
        /// </summary>
        private void FrameContentRendered(object sender, EventArgs e)
        {
            if (IsPageAnimating)
            {
                IsPageAnimating = false;
                Storyboard s = (Storyboard)this.Resources["ZoomFadeStoryboard"];
                s.Begin(this);
            }
        }
        private void HideMainFrameStoryboard_Completed(object sender, EventArgs e)
        {
        }
        private void ZoomFadeStoryboard_Completed(object sender, EventArgs e)
        {
            EnablePageNavigator(true);
        }
        /// <summary>
        /// Enables only the page navigators, unlike EnableDeviceControls, so it can lock navigation
        /// during an animation without touching the rest of the window.
        /// </summary>
        private void EnablePageNavigator(bool AEnable)
        {
            listboxFeatures.IsEnabled = AEnable;
            listboxSpkFeatures.IsEnabled = AEnable;
            listboxMicFeatures.IsEnabled = AEnable;
            listboxDeviceFeatures.IsEnabled = AEnable;
            EnableMainButtonFeatures(AEnable);
        }
        /// <summary>
        /// FindResource throws when the key is missing; that case, and a value that is not a
        /// string, both return an empty string.
        /// </summary>
        public string GetResourceString(string ResName)
        {
            string ResValue = "";
            try
            {
                ResValue = (string)this.FindResource(ResName);
            }
            catch (Exception)
            {
                //bugfix:resource string does not exists
            }
            return ResValue;
        }
        /// <summary>
        /// While a device prompt is pending it only activates the window. Otherwise it initializes
        /// the device when that was put off or never done, or else asks for control permission
        /// again, then shows the window.
        /// </summary>
        public void ShowApp()
        {
            if (bWaitingForUserResponse)
            {
                Activate();
            }
            else
            {
                if (DelayDeviceInit || !HasInitialized)
                    TryInitializeDevice(true, true);
                else UpdateDeviceControlPermissionState(true);
                if (PowerModeResumeWhenInSystray || DisplaySettingsHasChanged)
                {
                    // Redisplay the widget on the first display screen after
                    // restoring from suspend state or disconnecting the power.
                    PowerModeResumeWhenInSystray = false;
                    DisplaySettingsHasChanged = false;
                    Util.PrintDebug("Solution for PowerModeResumeWhenInSystray and DisplaySettingsHasChanged");
                    this.ShowInTaskbar = false;
                    WindowState = System.Windows.WindowState.Minimized;
                    Show();
                    WindowState = System.Windows.WindowState.Normal;
                    this.ShowInTaskbar = true;
                    Activate();
                }
                else
                {
                    Show();
                    if (WindowState == System.Windows.WindowState.Minimized) WindowState = System.Windows.WindowState.Normal;
                    Activate();
                }
            }
        }
        public void AppExit()
        {
            // Setting CanCloseApp first makes Window_Closing let the close proceed instead of
            // hiding.
            CanCloseApp = true;
            Close();
        }
        /// <summary>
        /// Reloads the control's context after a mode change and, when that succeeds, refreshes the
        /// combined feature list and all pages; the generation-2 lists are not refreshed here.
        /// </summary>
        private void RefreshModeChange()
        {
            if (MeltazoCtrl.RefreshContext())
            {
                if (MeltazoFtList != null) MeltazoFtList.RefreshList(Visibility.Visible);
                listboxFeatures.Items.Refresh();
                ResetMeltazoPages(true);
            }
        }
        /// <summary>
        /// A re-query event for one endpoint refreshes only that endpoint: context, control
        /// permission and hardware profiles. Generation 2 then refreshes that endpoint's button,
        /// features and pages (plus device features for playback). Older generations refresh the
        /// combined list and, when the endpoint matched, return to the first page.
        /// </summary>
        private void HandleFeatureRequery(string AEndpointID)
        {
            if (ProductInfo.IsUIGeneration2())
            {
                if (MeltazoCtrl.GetCurrentPlaybackEndpointID() == AEndpointID)
                {
                    if (MeltazoSpkFtList != null)
                    {
                        MeltazoCtrl.RefreshContext(MeltazoCtrl.GetCurrentPlaybackSoundcoreObject());
                        MeltazoCtrl.SetDeviceControlPermissionState(MeltazoCtrl.GetCurrentPlaybackSoundcoreObject(), true);
                        if (SpkHWProfileMgr != null) SpkHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentPlaybackSoundcoreObject());
                        // Update button visibility
                        btnSpkSettings.Visibility = HasMainButtonFeaturesPage(btnSpkSettings.FeaturesID) ? Visibility.Visible : Visibility.Collapsed;

                        ResetMeltazoPages(MeltazoFeaturesID.HWSpkProfile);
                        // Update playback features
                        MeltazoSpkFtList.RefreshList(btnSpkSettings.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible);

                        listboxSpkFeatures.Items.Refresh();
                        ResetMeltazoPages(MeltazoSpkFtList.FeaturesList);

                        // Update device features
                        if (MeltazoDeviceFtList != null)
                        {
                            MeltazoDeviceFtList.RefreshList(Visibility.Visible);
                            listboxDeviceFeatures.Items.Refresh();
                            ResetMeltazoPages(MeltazoFeaturesID.AdvanceFeatures);
                        }
                    }

                    // playback device control
                    InitializeBatteryStatus();
                }
                else if (MeltazoCtrl.GetCurrentRecordingEndpointID() == AEndpointID)
                {
                    if (MeltazoMicFtList != null)
                    {
                        MeltazoCtrl.RefreshContext(MeltazoCtrl.GetCurrentRecordingSoundcoreObject());
                        MeltazoCtrl.SetDeviceControlPermissionState(MeltazoCtrl.GetCurrentRecordingSoundcoreObject(), true);
                        if (MicHWProfileMgr != null) MicHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentRecordingSoundcoreObject());

                        // Update button visibility
                        btnMicSettings.Visibility = HasMainButtonFeaturesPage(btnMicSettings.FeaturesID) ? Visibility.Visible : Visibility.Collapsed;

                        ResetMeltazoPages(MeltazoFeaturesID.HWMicProfile);
                        // Update recording features
                        MeltazoMicFtList.RefreshList(btnMicSettings.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible);
                        listboxMicFeatures.Items.Refresh();
                        ResetMeltazoPages(MeltazoMicFtList.FeaturesList);
                    }
                }
            }
            else
            {
                bool DeviceChanged = false;
                if (MeltazoCtrl.GetCurrentPlaybackEndpointID() == AEndpointID)
                {
                    MeltazoCtrl.RefreshContext(MeltazoCtrl.GetCurrentPlaybackSoundcoreObject());
                    MeltazoCtrl.SetDeviceControlPermissionState(MeltazoCtrl.GetCurrentPlaybackSoundcoreObject(), true);
                    if (SpkHWProfileMgr != null) SpkHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentPlaybackSoundcoreObject());
                    DeviceChanged = true;

                    // playback device control
                    InitializeBatteryStatus();
                }
                else if (MeltazoCtrl.GetCurrentRecordingEndpointID() == AEndpointID)
                {
                    MeltazoCtrl.RefreshContext(MeltazoCtrl.GetCurrentRecordingSoundcoreObject());
                    MeltazoCtrl.SetDeviceControlPermissionState(MeltazoCtrl.GetCurrentRecordingSoundcoreObject(), true);
                    if (MicHWProfileMgr != null) MicHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentRecordingSoundcoreObject());
                    DeviceChanged = true;
                }

                if (DeviceChanged && MeltazoFtList != null)
                {
                    MeltazoFtList.RefreshList(Visibility.Visible);
                    listboxFeatures.Items.Refresh();
                    ResetMeltazoPages(MeltazoFtList.FeaturesList);
                    if (ProductInfo.SupportAppProfile()) ResetMeltazoPages(MeltazoFeaturesID.Profile);
                    ResetToFirstPage(true);
                }
            }
        }
        /// <summary>
        /// Stops activity on the current feature page if one exists; stored pages are MeltazoPage
        /// instances.
        /// </summary>
        private void StopCurrentPageActivities()
        {
            Page p = GetMeltazoPage(CurrentPageID, true);
            if (p != null) (p as MeltazoPage).StopActivities();
        }
        private void UnloadAllPages()
        {
            for (int i = 0; i < MeltazoPageList.Length; i++)
            {
                Page p = MeltazoPageList[i];
                if (p != null) (p as MeltazoPage).UnloadPage();
            }
        }
        /// <summary>
        /// Resets every stored page; only the current page is asked to update now, and only when
        /// AUpdateCurrentPageNow is true.
        /// </summary>
        private void ResetMeltazoPages(bool AUpdateCurrentPageNow)
        {
            for (int i = 0; i < MeltazoPageList.Length; i++)
            {
                Page p = MeltazoPageList[i];
                if (p != null) (p as MeltazoPage).ResetPage(AUpdateCurrentPageNow && i == (int)CurrentPageID);
            }
        }
        private void ResetMeltazoPages(MeltazoFeaturesID[] FeaturesIDList)
        {
            for (int i = 0; i < FeaturesIDList.Length; i++)
            {
                Page p = GetMeltazoPage(FeaturesIDList[i], true);
                if (p != null) (p as MeltazoPage).ResetPage(FeaturesIDList[i] == CurrentPageID);
            }
        }
        private void ResetMeltazoPages(MeltazoFeaturesID AFeatureID)
        {
            Page p = GetMeltazoPage(AFeatureID, true);
            if (p != null) (p as MeltazoPage).ResetPage(AFeatureID == CurrentPageID);
        }
        private void ResetMeltazoPagesDeviceInfo()
        {
            for (int i = 0; i < MeltazoPageList.Length; i++)
            {
                Page p = MeltazoPageList[i];
                if (p != null) (p as MeltazoPage).ResetDeviceInfo();
            }
        }
        /// <summary>
        /// The group ID is the control ID divided by 100 with integer division, so a control ID of
        /// 1203 belongs to group 12. Every stored feature page gets the change; every built menu
        /// page gets it marked as current, and the active tab is shown again. Mux and battery
        /// changes also update their own controls.
        /// </summary>
        private void UpdateMeltazoPageFeature(MeltazoControlID AID)
        {
            MeltazoGroupID GroupID = (MeltazoGroupID)((int)AID / 100);
            for (int i = 0; i < MeltazoPageList.Length; i++)
            {
                Page p = MeltazoPageList[i];
                if (p != null) (p as MeltazoPage).UpdateFeature(GroupID, AID, i == (int)CurrentPageID);
            }
            for (int i = 0; i < MB5MenuPageList.Length; i++)
            {
                if (MB5MenuPageList[i] != null)
                {

                    MeltazoPage mbPage = (MeltazoPage)GetMB5MenuPage((MB5MenuTabIndex)i, false);
                    mbPage.UpdateFeature(GroupID, AID, true);
                    if ((int)CurrentPageIndex == i)
                    {
                        MenuFrame.Navigate(mbPage);
                    }
                }
            }
            if (AID == MeltazoControlID.SpkEnumMultiplexOutputs ||
                AID == MeltazoControlID.SpkMultiplexOutput)
            {
                UpdateSpkHpMultiplex(AID);
            }
            UpdateBatteryStatus(AID);
        }
        /// <summary>
        /// Returns the stored page for AID, or null when its slot is empty.
        /// </summary>
        private Page GetMeltazoPage(MeltazoFeaturesID AID, bool ANullable)
        {
            if (MeltazoPageList[(int)AID] != null || ANullable)
                return MeltazoPageList[(int)AID];
            return MeltazoPageList[(int)AID];
        }
        /// <summary>
        /// Switches pages without animation and records the new current page.
        /// </summary>
        private void SelectMeltazoPage(MeltazoFeaturesID AID)
        {
            CurrentPageID = AID;
            MainFrame.Navigate(GetMeltazoPage(CurrentPageID, false));
        }
        /// <summary>
        /// Does nothing when AID is already current. Otherwise CurrentPageID changes at once; with
        /// animation, a snapshot of the old page is painted on gridTransition, the navigators are
        /// locked, and the hide storyboard starts.
        /// </summary>
        private void AnimateToMeltazoPage(MeltazoFeaturesID AID)
        {
            if (CurrentPageID == AID) return;
            int OriginalPageID = (int)CurrentPageID;
            CurrentPageID = AID;
            if (IsPageAnimated)
            {
                IsPageAnimating = true;
                EnablePageNavigator(false);

                Brush BkgndBrush = new VisualBrush(MeltazoPageList[OriginalPageID]);
                gridTransition.Background = BkgndBrush;

                Storyboard s = (Storyboard)this.Resources["HideMainFrameStoryboard"];
                s.Begin(this);
            }
            else MainFrame.Navigate(GetMeltazoPage(CurrentPageID, false));
        }

        /// <summary>
        /// With the older panel visible it sets up the mode button, label and product logo, showing
        /// the title text when no logo exists. With the generation-2 panel it shows the device info
        /// button and its logo. An empty hardware ID hides the button in either case.
        /// </summary>
        public void UpdateProductButton(string AHardwareID)
        {
            if (gridFeatureV1.Visibility == Visibility.Visible)
            {
                btnMode.Visibility = AHardwareID == "" ? Visibility.Collapsed : Visibility.Visible;
                if (btnMode.Visibility == Visibility.Visible)
                {
                    btnMode.IsEnabled = false;

                    Style ModeBtnStyle = ProductInfo.GetProductModeButtonStyle();
                    if (ModeBtnStyle != null)
                    {
                        btnMode.Style = ModeBtnStyle;
                    }

                    if (ProductInfo.ShowActiveModeLabel())
                    {
                        lblActiveMode.Visibility = Visibility.Visible;
                        if (AHardwareID == "") lblActiveMode.Content = "";
                    }
                    else
                        lblActiveMode.Visibility = Visibility.Collapsed;

                    imgModeProduct.Source = ProductInfo.GetProductLogo(AHardwareID);
                    if (imgModeProduct.Source == null)
                        tblkModeMainTitle.Visibility = Visibility.Visible;
                    else
                        tblkModeMainTitle.Visibility = Visibility.Collapsed;
                }
            }
            else if (gridFeatureV2.Visibility == Visibility.Visible)
            {
                btnDeviceInfo.Visibility = AHardwareID == "" ? Visibility.Collapsed : Visibility.Visible;
                btnResources.IsEnabled = btnDeviceInfo.Visibility == Visibility.Visible;
                if (btnDeviceInfo.Visibility == Visibility.Collapsed) return;
                btnDeviceInfo.DeviceLogo = ProductInfo.GetDeviceLogo(AHardwareID);
            }
        }
        // Multi-thread callback handling functions
        private void OnMeltazoCallback(CTSoundCore._etEventMask AEventMask, MeltazoControlID AID, UInt32 AParam, string AEndpointID)
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                new MeltazoCallbackFunction(HandleMeltazoCallback), AEventMask, AID, AParam, AEndpointID);
        }
        /// <summary>
        /// A permission event revokes control and ends there, and a source export event starts, or
        /// puts off, a forced reinitialization; both skip the event wait. Every other event waits
        /// on MalCallbackObjectHandle and signals it again at the end.
        /// </summary>
        private void HandleMeltazoCallback(CTSoundCore._etEventMask AEventMask, MeltazoControlID AID, UInt32 AParam, string AEndpointID)
        {
            if (AID == MeltazoControlID.DeviceControlPermissionState)
            {
                UpdateDeviceControlPermissionState(false);
                return;
            }
            if (AEventMask == CTSoundCore._etEventMask.ETVM_CM_EXPORT_SOURCES)
            {
                Util.PrintDebug("Start Handle Callback: Device Reset");
                ForceInitDevice = true;
                if (WindowState == System.Windows.WindowState.Minimized || !this.IsVisible)
                    DelayDeviceInit = true;
                else
                    TryInitializeDevice(true, true);
                Util.PrintDebug("Finish Handle Callback: Device Reset");
                return;
            }
            // The event is auto-reset and starts signaled: the first wait passes and leaves it
            // unsignaled until SetEvent below, so a second waiter blocks until then.
            WaitForSingleObject(MalCallbackObjectHandle, INFINITE);
            Util.PrintDebug("Start Handle Callback: " + AID.ToString() + " / " + AEventMask);
            switch (AEventMask)
            {
                case CTSoundCore._etEventMask.ETVM_MODE:
                    RefreshModeChange();
                    break;
                case CTSoundCore._etEventMask.ETVM_MODE_QUERY:
                    HandleFeatureRequery(AEndpointID);
                    break;
                case CTSoundCore._etEventMask.ETVM_PARAMETER:
                case CTSoundCore._etEventMask.ETVM_ENUM_CHANGE:
                case CTSoundCore._etEventMask.ETVM_ENUMLIST_CHANGED:
                    // Parameter and enum changes update the pages, mark the profile as modified if
                    // needed, and feed both hardware profile managers; an Invalid control ID is
                    // ignored.
                    if (AID != MeltazoControlID.Invalid)
                    {
                        UpdateMeltazoPageFeature(AID);
                        if (ProfileMgr != null) ProfileMgr.CheckModified(AID);
                        // The last argument is true when that endpoint's main button is not the
                        // selected one.
                        if (SpkHWProfileMgr != null) SpkHWProfileMgr.UpdateHWProfile(AID, AParam, AEndpointID, !this.btnSpkSettings.CurrentSelected);
                        if (MicHWProfileMgr != null) MicHWProfileMgr.UpdateHWProfile(AID, AParam, AEndpointID, !this.btnMicSettings.CurrentSelected);
                    }
                    break;
                case CTSoundCore._etEventMask.ETVM_PARAMETER_CHANGED:
                    break;
            }
            Util.PrintDebug("Finish Handle Callback: " + AID.ToString() + " / " + AEventMask);
            SetEvent(MalCallbackObjectHandle);
        }
        /// <summary>
        /// For the two Hunter products the change goes only to the tab page that shows volume
        /// (Profile or Product) and is dropped otherwise; other products update the main slider.
        /// </summary>
        private void OnAudLibMasterVolumeCallback(double AVolume, bool AMute)
        {
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog)
            {
                // For this product, volume changes go only to the profile tab page, index 0.
                // Otherwise they are dropped. The page is read once, as the tab can change on the
                // UI thread meanwhile.
                ProfileMenuPage ProfilePage = CurrentTabPage as ProfileMenuPage;
                if (CurrentPageIndex == MB5MenuTabIndex.Profile && ProfilePage != null)
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new AudioLibMasterVolumeCallbackFunction(ProfilePage.HandleAudLibVolumeCallback), AVolume, AMute);
                }
            }
            else if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
            {
                ProductMenuPage ProductPage = CurrentTabPage as ProductMenuPage;
                if (CurrentPageIndex == MB5MenuTabIndex.Product && ProductPage != null)
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new AudioLibMasterVolumeCallbackFunction(ProductPage.HandleAudLibVolumeCallback), AVolume, AMute);
                }
            }
            else
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new AudioLibMasterVolumeCallbackFunction(HandleAudLibMasterVolumeCallback), AVolume, AMute);
            }
        }
        /// <summary>
        /// Runs on the audio library's calling thread; the work is queued to the dispatcher.
        /// </summary>
        private void OnAudLibDeviceNotifyCallback(MeltazoLegacy.CTREGISTERNOTIFYPROCMSG ADeviceNotify, MeltazoLegacy.CTREGISTERNOTIFYPROC_DATA AData)
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                new AudioLibDeviceNotifyCallbackHandle(HandleAudLibDeviceNotifyCallback), ADeviceNotify, AData);
        }
        private void HandleAudLibMasterVolumeCallback(double AVolume, bool AMute)
        {
            bUpdateUI = true;
            sldrMasterVolume.VolumeValue = AVolume;
            sldrMasterVolume.IsMute = AMute;
            Util.PrintDebug("Playback Master Volume Changed: " + AVolume + "Is Muted: " + AMute);
            bUpdateUI = false;
        }
        /// <summary>
        /// Classifies a device notification into a need to reinitialize and a set of smaller
        /// updates (master volume, microphone default, active playback endpoint, voice option
        /// pages). Property changes, unknown messages and a null endpoint ID are ignored.
        /// </summary>
        private void HandleAudLibDeviceNotifyCallback(MeltazoLegacy.CTREGISTERNOTIFYPROCMSG ADeviceNotify, MeltazoLegacy.CTREGISTERNOTIFYPROC_DATA AData)
        {
            if (ADeviceNotify == MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_PropertyValueChanged ||
                ADeviceNotify == MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_Unknown) return;
            if (AData.lpcwszAudEndpointID == null)
            {
                Util.PrintDebug("HandleAudLibDeviceNotifyCallback: Endpoint ID is null");
                return;
            }
            string DeviceID = AData.lpcwszAudEndpointID;

            // A device change when bNeedToReinitialize is true should cause a complete re-initialization of device.
            // However, not all device change will cause a device re-initialization.
            bool NeedToReinitialize = false;

            // The following flag notice that update of master volume and default endpoints 
            // are required despite of NeedToReinitialize is FALSE.
            bool RequireUpdateOfMasterVolume = false;
            bool RequireUpdateOfMicDefault = false;
            bool RequireUpdateOfStateActive = false;
            bool RequireUpdateOfStateNotPresent = false;
            bool RequireCheckOfActivePlaybackEndpoint = false;
            switch (ADeviceNotify)
            {
                case MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_DefaultDeviceChanged:
                    if (AData.dataflowAudEndpoint == MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render)
                    {
                        // A new Windows default render device reinitializes only when it differs
                        // from the bound endpoint and the product follows the Windows default; the
                        // volume source is updated only for the console role.
                        NeedToReinitialize = CTAudLib.PlaybackEndpointID != DeviceID && ProductInfo.AllowEndpointFollowWindowsDefault();
                        RequireUpdateOfMasterVolume = (AData.roleAudEndpoint == MeltazoLegacy.CTAUDENDPOINTROLE.CTAUDENDPOINTROLE_Console) && ProductInfo.SupportWindowsMasterVolumeControl();
                    }
                    else
                    {
                        RequireUpdateOfMicDefault = true;
                    }
                    RequireCheckOfActivePlaybackEndpoint = true;
                    Util.PrintDebug("Default Device Changed:" + DeviceID);
                    break;
                case MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_DeviceAdded:
                    // A new device reinitializes when no playback endpoint is bound, or, for
                    // products other than card products, when no recording endpoint is bound.
                    if (CTAudLib.PlaybackEndpointID == "")
                    {
                        NeedToReinitialize = true;
                    }
                    else if (!ProductInfo.IsMeltazoCardProduct())
                    {
                        NeedToReinitialize = CTAudLib.RecordingEndpointID == "";
                    }
                    Util.PrintDebug("Device Added:" + DeviceID);
                    break;
                case MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_DeviceRemoved:
                    // Removal reinitializes only when the removed ID is the bound playback or
                    // recording endpoint.
                    NeedToReinitialize = CTAudLib.PlaybackEndpointID == DeviceID || CTAudLib.RecordingEndpointID == DeviceID;
                    Util.PrintDebug("Device Removed:" + DeviceID);
                    break;
                case MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_DeviceStateChanged:
                    if (ProductInfo.IsMeltazoCardProduct())
                    {
                        // Card products reinitialize when no playback endpoint is bound or the
                        // changed one is it (or, with dual endpoints, the active one); a
                        // not-present state marks the longer debounce delay.
                        NeedToReinitialize = CTAudLib.PlaybackEndpointID == "" ||
                            CTAudLib.PlaybackEndpointID == DeviceID;
                        if (ProductInfo.SupportDualEndpoint())
                            NeedToReinitialize = NeedToReinitialize || CTAudLib.ActivePlaybackEndpointID == DeviceID;
                        if (CTAudLib.PlaybackEndpointID == DeviceID || CTAudLib.ActivePlaybackEndpointID == DeviceID)
                        {
                            RequireUpdateOfStateNotPresent = AData.stateAudEndpoint == MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_NotPresent;
                            Util.PrintDebug("Current Playback Endpoint State: " + AData.stateAudEndpoint);
                        }
                    }
                    else
                    {
                        // Other products reinitialize for a state change of a bound endpoint, or
                        // when one side is unbound and a device becomes active.
                        NeedToReinitialize = CTAudLib.PlaybackEndpointID == DeviceID ||
                            CTAudLib.RecordingEndpointID == DeviceID ||
                            ((CTAudLib.PlaybackEndpointID == "" || CTAudLib.RecordingEndpointID == "") && AData.stateAudEndpoint == MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active);
                        if (ProductInfo.IsU3B20Device(CTAudLib.HardwareID))
                        {
                            if (NeedToReinitialize)
                            {
                                // Within 30 seconds of resuming, a not-present state or an unbound
                                // endpoint selects the longer debounce delay.
                                if ((DateTime.Now - PowerModeResumeTime).TotalSeconds < 30)
                                {
                                    RequireUpdateOfStateNotPresent = AData.stateAudEndpoint == MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_NotPresent || (CTAudLib.PlaybackEndpointID == "" || CTAudLib.RecordingEndpointID == "");
                                }
                                Util.PrintDebug("Current Endpoint State: " + AData.stateAudEndpoint);
                            }
                        }
                    }
                    RequireUpdateOfStateActive = true;
                    Util.PrintDebug("Device State Changed:" + DeviceID);
                    break;
            }

            if (NeedToReinitialize)
            {
                // While hidden or minimized, initialization is put off; for USB products a removal
                // or state change of the bound playback endpoint also forces a rebind then.
                if (WindowState == System.Windows.WindowState.Minimized || !this.IsVisible)
                {
                    DelayDeviceInit = true;
                    if (CTAudLib.PlaybackEndpointID == DeviceID && ProductInfo.IsUSBProduct())
                    {
                        if (ADeviceNotify == MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_DeviceRemoved ||
                            ADeviceNotify == MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_DeviceStateChanged)
                        {
                            ForceInitDevice = true;
                        }
                    }
                }
                else
                {
                    // Card products and that device family debounce: each event restarts the
                    // timer, 10 seconds after a not-present report and 2 seconds otherwise. For
                    // example, three state events within one second produce a single
                    // initialization two seconds after the last.
                    if (ProductInfo.IsMeltazoCardProduct() ||
                        (CTAudLib.HardwareID != "" && ProductInfo.IsU3B20Device(CTAudLib.HardwareID)))
                    {
                        Util.PrintDebug("Device Timer Start:" + DateTime.Now);
                        DeviceTimer.Stop();
                        if (RequireUpdateOfStateNotPresent)
                            DeviceTimer.Interval = new TimeSpan(0, 0, 10);
                        else
                            DeviceTimer.Interval = new TimeSpan(0, 0, 2);
                        DeviceTimer.Start();
                    }
                    else
                        TryInitializeDevice(false, false);
                }
            }

            // With dual endpoints, only present or active states can change which playback
            // endpoint is active.
            if (ProductInfo.SupportDualEndpoint())
            {
                if (AData.stateAudEndpoint == MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_NotPresent ||
                    AData.stateAudEndpoint == MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active)
                {
                    CheckActivePlaybackEndpoint(DeviceID, AData.stateAudEndpoint);
                }
            }
            if (RequireUpdateOfMasterVolume)
            {
                bool MasterMute = false;
                // The update reports whether the Windows volume source changed; only then are the
                // volume controls refreshed.
                if (CTAudLib.UpdateWindowsPlaybackEndptID(DeviceID, ref MasterMute))
                {
                    if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog)
                    {
                        if (CurrentPageIndex == MB5MenuTabIndex.Profile && CurrentTabPage != null)
                        {
                            (CurrentTabPage as ProfileMenuPage).UpdateBXMasterVolumeControls(MasterMute);
                        }
                    }
                    else
                        UpdateMasterVolumeControls(ProductInfo.SupportWindowsMasterVolumeControl());
                }
            }

            if (RequireUpdateOfMicDefault)
            {
                // A changed Windows default recording endpoint refreshes pages that depend on it.
                if (CTAudLib.UpdateWindowsRecordingEndptID(DeviceID, AData.roleAudEndpoint))
                {
                    UpdateMeltazoPageFeature(MeltazoControlID.MicWindowsDefault); // Voice Option
                }
            }

            if (ProductInfo.IsCreativeProduct())
            {
                if (RequireUpdateOfStateActive)
                {
                    // Refreshes the voice source pages when a capture endpoint of the current
                    // adapter changes state.
                    if (MalLgcyLib.IsEndpointInfo(DeviceID, CTAudLib.AdapterName, MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture))
                    {
                        UpdateMeltazoPageFeature(MeltazoControlID.MicVIPSourceSelect);
                    }
                }
            }
            else
            {
                // For other products the voice option pages are refreshed for any event on the
                // current adapter except a default-device change.
                if (!RequireCheckOfActivePlaybackEndpoint && CheckIfSameAdapterName(DeviceID))
                    UpdateMeltazoPageFeature(MeltazoControlID.MicVIPSourceSelect); // Voice Option
            }
        }

        /// <summary>
        /// One-shot: stopping first means each debounced burst of events leads to one
        /// initialization.
        /// </summary>
        private void DeviceTimer_Tick(object sender, EventArgs e)
        {
            DeviceTimer.Stop();
            Util.PrintDebug("Device Timer Execute:" + DateTime.Now);
            TryInitializeDevice(false, false);
        }

        private bool CheckIfSameAdapterName(string AEndpointID)
        {
            return CTAudLib.AdapterName == MalLgcyLib.GetEndpointAdapterName(AEndpointID);
        }

        /// <summary>
        /// Works out which playback endpoint is active. A change on the bound endpoint makes it
        /// active, or asks the adapter for its active speaker endpoint. The active endpoint going
        /// inactive falls back to the bound one, or to none. Another speaker on the same adapter
        /// becoming active wins only while the bound endpoint is inactive. Listeners are told only
        /// when the result differs.
        /// </summary>
        private void CheckActivePlaybackEndpoint(string AEndpointID, MeltazoLegacy.CTAUDENDPOINTSTATE AEndpointState)
        {
            string ActivePlaybackBefore = CTAudLib.ActivePlaybackEndpointID;
            if (AEndpointID == CTAudLib.PlaybackEndpointID)
            {
                if (AEndpointState == MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active)
                    CTAudLib.ActivePlaybackEndpointID = AEndpointID;
                else
                {
                    MeltazoLegacy.CTAUDADAPTER AudAdapter = new MeltazoLegacy.CTAUDADAPTER();
                    // The adapter structure needs its own size set before the query and is
                    // released after it.
                    AudAdapter.dwSize = (uint)Marshal.SizeOf(AudAdapter);
                    AudAdapter.lpwszFriendlyName = CTAudLib.AdapterName;
                    CTAudLib.ActivePlaybackEndpointID = MalLgcyLib.GetActiveSpeakerEndpointID(AudAdapter);
                    MeltazoLegacy.CSCTReleaseAudioAdapter(ref AudAdapter);
                }
            }
            else if (AEndpointID == CTAudLib.ActivePlaybackEndpointID)
            {
                if (AEndpointState != MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active)
                {
                    if (MalLgcyLib.IsEndpointActive(CTAudLib.PlaybackEndpointID))
                        CTAudLib.ActivePlaybackEndpointID = CTAudLib.PlaybackEndpointID;
                    else
                        // this should not happen
                        CTAudLib.ActivePlaybackEndpointID = "";
                }
            }
            else
            {
                if (AEndpointState == MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active &&
                    MalLgcyLib.IsEndpointInfo(AEndpointID, CTAudLib.AdapterName, MeltazoLegacy.CTAUDENDPOINTTYPE.CTAUDENDPOINTTYPE_Speaker))
                {
                    if (MalLgcyLib.IsEndpointActive(CTAudLib.PlaybackEndpointID))
                        CTAudLib.ActivePlaybackEndpointID = CTAudLib.PlaybackEndpointID;
                    else
                        CTAudLib.ActivePlaybackEndpointID = AEndpointID;
                }
            }
            if (CTAudLib.ActivePlaybackEndpointID != ActivePlaybackBefore)
            {
                BroadcastActivePlaybackEndpointChanged();
            }
        }
        /// <summary>
        /// Points the media player at the new endpoint before notifying other listeners.
        /// </summary>
        private void BroadcastActivePlaybackEndpointChanged()
        {
            Util.PrintDebug("Active playback endpoint changed to " + CTAudLib.ActivePlaybackEndpointID);
            UpdateCTMediaPlayerEndpoint();
            if (ActivePlaybackEndpointChanged != null) ActivePlaybackEndpointChanged();
        }

        /// <summary>
        /// Keeps a visible media player next to the window and, with more than one monitor, records
        /// whether the window moved onto another one for SystemEvents_DisplaySettingsChanged.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            CTMediaPlayerWindow playerMgr = CTSingleMediaPlayerMgr.GetCTMediaPlayerWindow();
            if (playerMgr != null)
            {
                if (playerMgr.Visibility == Visibility.Visible)
                    playerMgr.UpdatePosition();
            }
            if (ScreenCount > 1)
            {
                IntPtr hWnd = new WindowInteropHelper(this).Handle;
                System.Windows.Forms.Screen newScreen = System.Windows.Forms.Screen.FromHandle(hWnd);
                string curDeviceName = newScreen.DeviceName;
                if (curDeviceName != ScreenDeviceName)
                {
                    ScreenDeviceChanged = true;
                    ScreenDeviceName = curDeviceName;
                }
                else
                {
                    ScreenDeviceChanged = false;
                }
            }
        }

        /// <summary>
        /// Dual-endpoint products play to the active playback endpoint; others play to the bound
        /// one.
        /// </summary>
        private void UpdateCTMediaPlayerEndpoint()
        {
            CTMediaPlayerWindow playerMgr = CTSingleMediaPlayerMgr.GetCTMediaPlayerWindow();
            if (playerMgr != null)
            {
                string endpointID = ProductInfo.SupportDualEndpoint() ? CTAudLib.ActivePlaybackEndpointID : CTAudLib.PlaybackEndpointID;
                playerMgr.SetEndpointID(endpointID);
            }
        }
        //******************** User Interactivity Functions ******************
        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Single clicks drag the window; a double-click does not start a drag.
            if (e.ClickCount <= 1)
                DragWindow(sender, e);
        }

        private void btnMode_Click(object sender, RoutedEventArgs e)
        {
            if (!popupModes.IsOpen)
            {
                popupModes.IsOpen = true;
            }
        }
        /// <summary>
        /// The clicked button's Tag must hold a context value; any other Tag makes the cast throw,
        /// and that is ignored. The popup closes in every case.
        /// </summary>
        private void btnSelectMode_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                try
                {
                    CTSoundCore._etContext clkContext = (CTSoundCore._etContext)(sender as Button).Tag;
                    MeltazoCtrl.ChangeContext(clkContext, false);
                }
                catch
                {
                    //do nothing
                }
            }
            popupModes.IsOpen = false;
        }
        /// <summary>
        /// A SelectedIndex of -1 comes from clearing the previous list box and is ignored, so
        /// clearing never navigates. Picking the page already shown does nothing; otherwise the
        /// other navigators are unselected and the owning main button (speaker or microphone) keeps
        /// its settings mark.
        /// </summary>
        private void listboxFeatures_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox)
            {
                ListBox selListBox = sender as ListBox;
                if (selListBox.SelectedIndex == -1)
                {
                    // Cleared selection
                    return;
                }
                if (CurrentSelectedListBox != selListBox)
                {
                    if (CurrentSelectedListBox != null) CurrentSelectedListBox.SelectedIndex = -1;
                    CurrentSelectedListBox = selListBox;
                }
                if (CurrentPageID == ((MeltazoFeaturesObject)selListBox.SelectedItem).ID) return;
                btnProfile.IsChecked = false;
                UnselectPageGroup(true, false, true);
                btnSpkSettings.SettingsSelected = (sender == listboxSpkFeatures);
                btnMicSettings.SettingsSelected = (sender == listboxMicFeatures);
                AnimateToMeltazoPage(((MeltazoFeaturesObject)selListBox.SelectedItem).ID);
            }
        }
        /// <summary>
        /// Re-selecting the current button only reloads its page when forced. Otherwise the old
        /// button is cleared, the feature lists and device button are unselected, the previous
        /// settings button loses its mark, and the new button's page is shown, animated or not.
        /// </summary>
        private void SelectMainButton(CTProfileButton AMainButton, bool AForceLoadPage, bool AAnimatePage)
        {
            if (CurrentMainButton == AMainButton)
            {
                if (AForceLoadPage) SelectMeltazoPage(AMainButton.FeaturesID);
                return;
            }
            // Get the settings selected button
            CTProfileButton OriginalSelectedMainButton = GetSettingsSelectedMainButton();
            if (CurrentMainButton != null)
            {
                CurrentMainButton.SettingsSelected = false;
                CurrentMainButton.CurrentSelected = false;
            }
            CurrentMainButton = AMainButton;
            if (AMainButton != null)
            {
                UnselectPageGroup(false, true, true);
                AMainButton.CurrentSelected = true;
                AMainButton.SettingsSelected = true;
                HideFeaturesListBox(OriginalSelectedMainButton);

                if (AAnimatePage)
                    AnimateToMeltazoPage(AMainButton.FeaturesID);
                else
                    SelectMeltazoPage(AMainButton.FeaturesID);
            }
        }
        /// <summary>
        /// The device info button counts as already selected when CurrentSelected is true;
        /// otherwise main buttons and feature lists are unselected before the product page is
        /// shown.
        /// </summary>
        private void SelectProductPage(bool AForceLoadPage, bool AAnimatePage)
        {
            if (btnDeviceInfo.CurrentSelected)
            {
                if (AForceLoadPage) SelectMeltazoPage(MeltazoFeaturesID.ProductPage);
                return;
            }
            UnselectPageGroup(true, true, false);
            btnDeviceInfo.CurrentSelected = true;
            if (AAnimatePage)
                AnimateToMeltazoPage(MeltazoFeaturesID.ProductPage);
            else
                SelectMeltazoPage(MeltazoFeaturesID.ProductPage);
        }
        /// <summary>
        /// Each flag clears one navigator group: main buttons (only the first with a settings
        /// mark), the selected feature list, and the device info button.
        /// </summary>
        private void UnselectPageGroup(bool AMainButton, bool AFeatureListBox, bool ADeviceButton)
        {
            if (AMainButton)
            {
                if (btnSpkSettings.SettingsSelected)
                {
                    btnSpkSettings.SettingsSelected = false;
                    btnSpkSettings.CurrentSelected = false;
                }
                else if (btnMicSettings.SettingsSelected)
                {
                    btnMicSettings.SettingsSelected = false;
                    btnMicSettings.CurrentSelected = false;
                }
                CurrentMainButton = null;
            }
            if (AFeatureListBox)
            {
                if (CurrentSelectedListBox != null)
                {
                    CurrentSelectedListBox.SelectedIndex = -1;
                    CurrentSelectedListBox = null;
                }
            }
            if (ADeviceButton)
                btnDeviceInfo.CurrentSelected = false;
        }
        /// <summary>
        /// Returns the first main button holding the settings selection, or null.
        /// </summary>
        private CTProfileButton GetSettingsSelectedMainButton()
        {
            for (int i = 0; i < MeltazoMainButtonList.Count; i++)
            {
                if (MeltazoMainButtonList[i].SettingsSelected) return MeltazoMainButtonList[i];
            }
            return null;
        }
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            CTMediaPlayerWindow playerMgr = CTSingleMediaPlayerMgr.GetCTMediaPlayerWindow();
            if (playerMgr != null)
            {
                // An active media player is hidden while the window is minimized;
                // OnWindowStateChanged shows it again on restore.
                if (playerMgr.IsPlayerActive)
                {
                    playerMgr.SetWindowSizeToZero(false);
                }
            }
            WindowState = System.Windows.WindowState.Minimized;
        }

        private void cmboxOptions_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
                cmboxOptions.IsDropDownOpen = true;
        }
        /// <summary>
        /// While the drop-down is closed, Up and Down are swallowed so arrow keys do not change the
        /// selection; Return opens the list instead.
        /// </summary>
        private void cmboxOptions_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (cmboxOptions.IsDropDownOpen)
            {
            }
            else
            {
                if (e.Key == Key.Down ||
                    e.Key == Key.Up)
                {
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// A selector result of 1 initializes the chosen device, forcing a prompt only for
        /// dual-endpoint products; 0 reports that no audio device exists; other results do nothing.
        /// </summary>
        private void ShowPlaybackDeviceSelection()
        {
            int DevSel;
            if (ProductInfo.IsAdapterCentric())
            {
                DevSel = MalLgcyLib.ShowAdapterSelection(App.AppID, App.AppTitle, GetResourceString("resStrAdapterSelectionMsg"));
            }
            else
                DevSel = MalLgcyLib.ShowEndpointSelection(App.AppID, App.AppTitle, GetResourceString("resStrDeviceSelectionMsg"));
            switch (DevSel)
            {
                case 1:
                    TryInitializeDevice(ProductInfo.SupportDualEndpoint(), false);
                    break;
                case 0:
                    System.Windows.MessageBox.Show(GetResourceString("resStrErrNoAudioDevice"), App.AppTitle);
                    break;
            }
        }
        /// <summary>
        /// Adapter-centric products use the same adapter selector as for playback; others choose a
        /// recording endpoint.
        /// </summary>
        private void ShowRecordingDeviceSelection()
        {
            int DevSel;
            if (ProductInfo.IsAdapterCentric())
            {
                DevSel = MalLgcyLib.ShowAdapterSelection(App.AppID, App.AppTitle, GetResourceString("resStrAdapterSelectionMsg"));
            }
            else
                DevSel = MalLgcyLib.ShowRecordingEndpointSelection(App.AppID, App.AppTitle, GetResourceString("resStrRecordingDeviceSelectionMsg"));
            switch (DevSel)
            {
                case 1:
                    TryInitializeDevice(ProductInfo.SupportDualEndpoint(), false);
                    break;
                case 0:
                    System.Windows.MessageBox.Show(GetResourceString("resStrErrNoAudioDevice"), App.AppTitle);
                    break;
            }
        }
        private void ShowLanguageSelection()
        {
            IntPtr hCurrWin = mainWindowSrc.Handle;
            int bLanguageChanged = 0;
            // A non-negative result means the selector ran; a language change takes effect only
            // after a restart.
            int iRC = CTLoadRsLibrary.CTLaunchResourceLanguageSelector(hCurrWin, null, App.AppTitle, null, MeltazoUtil.GetResourceString("resStrSelectLanguage"), ref bLanguageChanged);
            if (iRC >= 0)
            {
                if (bLanguageChanged == 1) System.Windows.MessageBox.Show(GetResourceString("resStrResetAppLangByRestart"), App.AppTitle);
            }
        }
        private bool HasHardwareProfile()
        {
            return MeltazoUtil.HasFeaturesPage(MeltazoFeaturesID.HWSpkProfile) ||
                MeltazoUtil.HasFeaturesPage(MeltazoFeaturesID.HWMicProfile);
        }
        /// <summary>
        /// After confirmation, HunterAnalog restores the control and the profile tab page. Other
        /// products restore profiles, stop encoder, monitoring and hot keys for both endpoints,
        /// restore the control, reset speaker distances and rebuild the Settings tab if it is
        /// shown.
        /// </summary>
        private void ShowRestoreDefault()
        {
            string retMsg = HasHardwareProfile() ?
                string.Format(GetResourceString("resStrConfirmToRestoreWithProfile"), CTAudLib.AdapterName) :
                GetResourceString("resStrConfirmToRestore");
            if (System.Windows.MessageBox.Show(retMsg, App.AppTitle, System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.OK)
            {
                if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog)
                {
                    MeltazoCtrl.RestoreDefault();

                    ProfileMenuPage menuPage = (ProfileMenuPage)MB5MenuPageList[(int)MB5MenuTabIndex.Profile];
                    menuPage.RestoreDefault();
                }
                else
                {
                    if (ProfileMgr != null) ProfileMgr.RestoreDefault();

                    EncoderMgr.StopEncoder(MeltazoCtrl);
                    XAudioMonitorAOEMgr.StopGlobalMonitorAudioOutputEndpoint(MeltazoCtrl);
                    HotKeyMgr.UnbindAllHotKey(CTAudLib.PlaybackEndpointID);
                    HotKeyMgr.UnbindAllHotKey(CTAudLib.RecordingEndpointID);
                    MalLgcyLib.StopAllOutputEndpointGlobalMonitorAudioInputEndpoint(CTAudLib.PlaybackEndpointID, CTAudLib.AdapterName);

                    MeltazoCtrl.RestoreDefault();

                    if ((ProductInfo.GetMeltazoProductID() != MeltazoProductID.HunterAnalog))
                    {
                        MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyLongestDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture.NumberFormat));
                        MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyFrontLeftDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture.NumberFormat));
                        MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyFrontRightDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture.NumberFormat));
                        MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyFrontCenterDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture.NumberFormat));
                        MeltazoUtil.SetCurrentUserRegistryKey("", RegKeySideLeftDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture.NumberFormat));
                        MeltazoUtil.SetCurrentUserRegistryKey("", RegKeySideRightDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture.NumberFormat));
                        MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyRearLeftDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture.NumberFormat));
                        MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyRearRightDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture.NumberFormat));

                        // The sentinel is needed because SelectMenuTabPage returns early for the
                        // tab already selected; with the slot cleared a new Settings page is
                        // built.
                        if (CurrentPageIndex == MB5MenuTabIndex.Settings)
                        {
                            MB5MenuPageList[(int)MB5MenuTabIndex.Settings] = null;
                            CurrentPageIndex = (MB5MenuTabIndex)999;
                            SelectMenuTabPage(MB5MenuTabIndex.Settings);
                        }
                    }

                    if (ProductInfo.SupportJackSetupDialog()) MeltazoUtil.RestoreShowJackConfigDlg();
                }
            }
        }
        /// <summary>
        /// Closes the drop-down that owns the clicked menu item, or the combo box itself.
        /// </summary>
        private void CloseCmbBox(object sender)
        {
            ComboBox combobox = null;
            if (sender is MenuItem)
            {
                if ((sender as MenuItem).Parent is ComboBox)
                    combobox = (sender as MenuItem).Parent as ComboBox;
            }
            else if (sender is ComboBox)
            {
                combobox = (sender as ComboBox);
            }

            if (combobox != null)
            {
                combobox.IsDropDownOpen = false;
            }
        }

        private void MenuItemAboutClick(object sender, RoutedEventArgs e)
        {
            // The about box is given the window handle and whether the control reports that
            // feature ID.
            CTHWAboutLibrary.ShowAboutBox(mainWindowSrc.Handle, MeltazoCtrl.HasFeatureID((CTSoundCore._etFeature)0x40000001));
        }
        private void MenuItemPlaybackDeviceClick(object sender, RoutedEventArgs e)
        {
            ShowPlaybackDeviceSelection();
        }
        private void MenuItemRecordingDeviceClick(object sender, RoutedEventArgs e)
        {
            ShowRecordingDeviceSelection();
        }
        private void MenuItemLanguageClick(object sender, RoutedEventArgs e)
        {
            ShowLanguageSelection();
        }
        private void MenuItemRestoreClick(object sender, RoutedEventArgs e)
        {
            ShowRestoreDefault();
        }
        private void MenuItemUpdateClick(object sender, RoutedEventArgs e)
        {
            CTSWUpdateLibrary.ActivateSoftwareUpdate();
        }

        private void MB5BaseSWUpdate(object sender, RoutedEventArgs e)
        {
            // Messages are shown only for a failed check and for no update.
            UpdateCheckStatus checkUpdateSts = AppUpdateManager.CheckApplicationUpdate();
            if (checkUpdateSts == UpdateCheckStatus.UpdateIsAvailable)
            {

            }
            else if (checkUpdateSts == UpdateCheckStatus.FailToCheck)
            {
                MeltazoUtil.ShowMessageBox(MeltazoUtil.GetResourceString("resStrMsgFailToCheckUpdate"), App.AppTitle, System.Windows.MessageBoxButton.OK);
            }
            else if (checkUpdateSts == UpdateCheckStatus.NoUpdateIsAvailable)
            {
                MeltazoUtil.ShowMessageBox(MeltazoUtil.GetResourceString("resStrMsgAppIsUpToDate"), App.AppTitle, System.Windows.MessageBoxButton.OK);
            }
        }

        private void miRunAtStartup_Click(object sender, RoutedEventArgs e)
        {
            // Flips the per-user flag and then reads the real state back, so the check mark shows
            // the result and not just the request.
            SetRunAtStartup(!miRunAtStartupMB5.IsChecked);
            miRunAtStartupMB5.IsChecked = GetRunAtStartup();
            CloseCmbBox(sender);
        }

        private void MenuItemSetupWizClick(object sender, RoutedEventArgs e)
        {
            App.LaunchSetupWizard(false);
        }

        private void sldrMasterVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Ignores changes caused by code (bUpdateUI); only user moves set the Windows volume.
            if (bUpdateUI) return;
            if (sender is CTVolumeSlider)
            {
                CTAudLib.SetWindowsPlaybackVolume((sender as CTVolumeSlider).VolumeValue);
            }
        }
        private void btnVolMute_Click(object sender, RoutedEventArgs e)
        {
            if (sender is CTVolumeSlider)
            {
                CTAudLib.SetWindowsPlaybackMute((sender as CTVolumeSlider).IsMute);
            }
        }
        private void btnFacebook_Click(object sender, RoutedEventArgs e)
        {
            string targetURL = "http://www.facebook.com/ExampleAudioGaming";
            MeltazoUtil.ProcessStart(targetURL);
        }
        private void btnSoundBlaster_Click(object sender, RoutedEventArgs e)
        {
            string targetURL = "http://www.vendor.example/audio/";
            MeltazoUtil.ProcessStart(targetURL);
        }
        private void btnLinkBlasterX_Click(object sender, RoutedEventArgs e)
        {
            string targetURL = "http://www.gaming-brand.example";
            MeltazoUtil.ProcessStart(targetURL);
        }
        private void btnLinkYoutube_Click(object sender, RoutedEventArgs e)
        {
            string targetURL = "http://www.youtube.com/exampleaudio";
            MeltazoUtil.ProcessStart(targetURL);
        }
        private void btnLinkFacebook_Click(object sender, RoutedEventArgs e)
        {
            string targetURL = "http://www.facebook.com/exampleaudio";
            MeltazoUtil.ProcessStart(targetURL);
        }
        private void btnLinkTwitter_Click(object sender, RoutedEventArgs e)
        {
            string targetURL = "http://www.twitter.com/exampleaudio";
            MeltazoUtil.ProcessStart(targetURL);
        }
        private void btnResources_Click(object sender, RoutedEventArgs e)
        {
            string targetURL = GetResourceURL();
            if (targetURL != "") MeltazoUtil.ProcessStart(targetURL);
        }
        /// <summary>
        /// Builds the resources address from the hardware ID with everything up to and including
        /// the first underscore removed (an ID with no underscore, or one starting with it, stays
        /// whole), plus the software ID and the current culture name such as "en-US". An empty
        /// hardware ID gives an empty address and no link is opened.
        /// </summary>
        private string GetResourceURL()
        {
            string HardwareID = CTAudLib.HardwareID;
            if (HardwareID == "") return "";
            int PosVendorSep = HardwareID.IndexOf("_");
            if (PosVendorSep > 0) HardwareID = HardwareID.Substring(PosVendorSep + 1);// VEN_1234->1234
            return "http://www.vendor.example/swredir/sws/go.aspx?action=8&hwid=" + HardwareID + "&swid=" + ProductInfo.GetSoftwareID() +
                "&lang=" + Thread.CurrentThread.CurrentCulture.Name;
        }
        /// <summary>
        /// Clears the feature list selection before switching, so the list shows no item while the
        /// profile page is open.
        /// </summary>
        private void btnProfile_Click(object sender, RoutedEventArgs e)
        {
            listboxFeatures.SelectedIndex = -1;
            AnimateToMeltazoPage(MeltazoFeaturesID.Profile);
        }
        private void miOptions_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Repeats the automatic update check after the first one, and runs the library update
        /// check on the first activation only.
        /// </summary>
        private void winMain_Activated(object sender, EventArgs e)
        {
            if (ProductInfo.IsSupportSoftwareUpdate())
            {
                if (bFirstCheckSoftwareUpdateDone)
                {
                    AppUpdateManager.AutoCheckApplicationUpdate();
                }
            }

            if (CheckSoftwareUpdate)
            {
                CheckSoftwareUpdate = false;
                if (CTSWUpdateLibrary.CheckSoftwareUpdate())
                {
                    CTSWUpdateLibrary.ActivateSoftwareUpdate(); 
                }
            }
        }

        private void BtnNormalView_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void GridStaticTop_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount <= 1)
                DragWindow(sender, e);
        }

        /// <summary>
        /// Plays the main-to-mini view storyboard; OnAnimationToMiniViewCompleted is attached as
        /// its completion handler.
        /// </summary>
        private void btnToggleView_Click(object sender, RoutedEventArgs e)
        {
            Storyboard MainToMiniView = (Storyboard)this.FindResource("MainToMiniview");
            MainToMiniView.Completed += new EventHandler(OnAnimationToMiniViewCompleted);
            MainToMiniView.Begin();
        }

        private void BtnNormalView_Click(object sender, RoutedEventArgs e)
        {
        }
        private void OnAnimationToMiniViewCompleted(object sender, EventArgs e)
        {
        }

        
        /// <summary>
        /// Chooses the demo page from the radio button's Name; any other name is ignored.
        /// </summary>
        private void rbtnDemoFeatures_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rbtnSender = e.Source as RadioButton;
            if (rbtnSender != null)
            {
                listboxFeatures.SelectedIndex = -1;
                switch (rbtnSender.Name)
                {
                    case "rbtnDemoTHX":
                        AnimateToMeltazoPage(MeltazoFeaturesID.THXDemoPage);
                        break;
                    case "rbtnDemoCrystalVoice":
                        AnimateToMeltazoPage(MeltazoFeaturesID.CrystalVoiceDemoPage);
                        break;
                    case "rbtnDemoSBGaming":
                        AnimateToMeltazoPage(MeltazoFeaturesID.SBGamingPage);
                        break;
                    default:
                        break;
                }
            }
        }
        public void UpdateShowJackSetup()
        {
        }

        /// <summary>
        /// Drops the settings mark from a previously selected main button, unless it is the button
        /// now current.
        /// </summary>
        private void HideFeaturesListBox(CTProfileButton AMainButton)
        {
            if (AMainButton == CurrentMainButton) return;
            if (AMainButton != null) AMainButton.SettingsSelected = false;
        }
        private void ShowFeaturesListBox()
        {
            if (btnSpkSettings.SettingsSelected) MeltazoSpkFtList.ShowAllFeatures();
            if (btnMicSettings.SettingsSelected) MeltazoMicFtList.ShowAllFeatures();
        }
        /// <summary>
        /// Refreshes the list box of the sending list; when the hide step is done, the list of the
        /// button holding the settings selection is shown again.
        /// </summary>
        public void HandleHideFeatureEvent(object sender, bool done)
        {
            if (sender == MeltazoSpkFtList) listboxSpkFeatures.Items.Refresh();
            if (sender == MeltazoMicFtList) listboxMicFeatures.Items.Refresh();
            if (done) ShowFeaturesListBox();
        }

        public void HandleShowFeatureEvent(object sender, bool done)
        {
            if (sender == MeltazoSpkFtList) listboxSpkFeatures.Items.Refresh();
            if (sender == MeltazoMicFtList) listboxMicFeatures.Items.Refresh();
        }
        private void MainFeatureButtonClick(object sender, RoutedEventArgs e)
        {
            if (sender is CTProfileButton) SelectMainButton((CTProfileButton)sender, false, true);
        }
        /// <summary>
        /// Keeps the feature list's group selection in step with the button's settings mark.
        /// </summary>
        private void btnSpkSettings_SettingsSelectionChanged(object sender)
        {
            MeltazoSpkFtList.SetGroupSelected(btnSpkSettings.SettingsSelected);
        }
        private void btnMicSettings_SettingsSelectionChanged(object sender)
        {
            MeltazoMicFtList.SetGroupSelected(btnMicSettings.SettingsSelected);
        }

        private void btnDeviceInfo_DeviceButtonClick(object sender, RoutedEventArgs e)
        {
            SelectProductPage(false, true);
        }

        /// <summary>
        /// First device initialization after the window is drawn, followed by the default tab:
        /// Product for HunterUSB, Profile otherwise; the tab buttons are checked to match.
        /// </summary>
        private void winMain_ContentRendered(object sender, EventArgs e)
        {
            if (ProductInfo.IsSupportSoftwareUpdate())
            {
                AppUpdateManager.AutoCheckApplicationUpdate();
                bFirstCheckSoftwareUpdateDone = true;
            }

            TryInitializeDevice(true, false);
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
            {
                SelectMenuTabPage(MB5MenuTabIndex.Product);
                btnTabProductV2.IsChecked = true;
            }
            else
            {
                SelectMenuTabPage(MB5MenuTabIndex.Profile);
                btnTabProfile.IsChecked = true;
            }
        }

        /// <summary>
        /// Each choice keeps the radio buttons and the switch in agreement and sends the output
        /// code stored in the chosen button's Tag, which must be a boxed UInt32 as set by
        /// UpdateMultiplexOutputs.
        /// </summary>
        private void rbtnSpkHpSelectSpkHpClick(object sender, RoutedEventArgs e)
        {
            if (sender == rbtnSpkHpSelectHp)
            {
                tbtnSpkHpSwitch.IsChecked = true;
                SelectSpeakersHeadphonesMux((UInt32)rbtnSpkHpSelectHp.Tag);
            }
            else if (sender == rbtnSpkHpSelectSpk)
            {
                tbtnSpkHpSwitch.IsChecked = false;
                SelectSpeakersHeadphonesMux((UInt32)rbtnSpkHpSelectSpk.Tag);
            }
            else if (sender == tbtnSpkHpSwitch)
            {
                rbtnSpkHpSelectSpk.IsChecked = !(bool)tbtnSpkHpSwitch.IsChecked;
                if ((bool)tbtnSpkHpSwitch.IsChecked)
                    SelectSpeakersHeadphonesMux((UInt32)rbtnSpkHpSelectHp.Tag);
                else
                    SelectSpeakersHeadphonesMux((UInt32)rbtnSpkHpSelectSpk.Tag);
            }
        }

        private void SelectSpeakersHeadphonesMux(UInt32 AMultiplexOutputs)
        {
            MeltazoCtrl.SetParamInt(MeltazoControlID.SpkMultiplexOutput, AMultiplexOutputs);
        }

        private void SpeakersHeadphonesMux_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Rebuilds the speaker/headphone controls from the device's output list. Item 1 enables
        /// speaker, 2 enables headphone, and 0 (the mix) also enables the headphone button with
        /// code 0. An empty list leaves speaker only, and the switch is enabled only when both
        /// sides are.
        /// </summary>
        private void UpdateMultiplexOutputs()
        {
            if (ProductInfo.ShowSpeakerHeadphoneToggleOnMainWindow())
            {
                gridSpeakerHPToggle.Visibility = Visibility.Visible;
                rbtnSpkHpSelectHp.Visibility = Visibility.Visible;
                rbtnSpkHpSelectHp.IsEnabled = false;
                rbtnSpkHpSelectSpk.Visibility = Visibility.Visible;
                rbtnSpkHpSelectSpk.IsEnabled = false;
                tbtnSpkHpSwitch.Visibility = Visibility.Visible;
                tbtnSpkHpSwitch.IsEnabled = false;

                List<CTSoundCore._stEnumMultiplexOutputsItemsData> MultiplexOutputList = new List<CTSoundCore._stEnumMultiplexOutputsItemsData>();
                if (MeltazoCtrl.GetMultiplexOutputsList(MeltazoControlID.SpkEnumMultiplexOutputs, MultiplexOutputList))
                {
                    if (MultiplexOutputList.Count == 0)
                    {
                        // If the multiplex control is visible, there must be more than one output.
                        // If one of the output is headphone, the headphone mux widget should be visible
                        // and speaker output shouldn't exist.
                        rbtnSpkHpSelectHp.IsEnabled = false;
                        rbtnSpkHpSelectSpk.IsEnabled = true;
                        rbtnSpkHpSelectSpk.Tag = 1u; // 1 as speaker only
                    }
                    else
                    {
                        for (int i = 0; i < MultiplexOutputList.Count; i++)
                        {
                            if (MultiplexOutputList[i].dwItem == 1) // speaker
                            {
                                rbtnSpkHpSelectSpk.IsEnabled = true;
                                rbtnSpkHpSelectSpk.Tag = 1u; // 1 as speaker only
                            }
                            else if (MultiplexOutputList[i].dwItem == 2) // headphone
                            {
                                rbtnSpkHpSelectHp.IsEnabled = true;
                                rbtnSpkHpSelectHp.Tag = 2u; // 2 as headphone only
                            }
                            else if (MultiplexOutputList[i].dwItem == 0) // speaker headphone mix
                            {
                                rbtnSpkHpSelectHp.IsEnabled = true;
                                rbtnSpkHpSelectHp.Tag = 0u; // 0 as speaker headphone mix
                            }
                        }
                    }
                    if (rbtnSpkHpSelectSpk.IsEnabled && rbtnSpkHpSelectHp.IsEnabled)
                    {
                        tbtnSpkHpSwitch.IsEnabled = true;
                    }
                }
            }
            else
            {
                gridSpeakerHPToggle.Visibility = Visibility.Collapsed;
            }
        }

        private void SelectCurrentMultiplexOutput()
        {
            UInt32 ActiveMultiplexOutput;
            // Codes 0 and 2 both check the headphone button; the switch follows it. A failed read
            // disables all the mux controls.
            if (MeltazoCtrl.GetParamInt(MeltazoControlID.SpkMultiplexOutput, out ActiveMultiplexOutput))
            {
                if (ActiveMultiplexOutput == 1)
                {
                    rbtnSpkHpSelectSpk.IsChecked = true;
                }
                else if (ActiveMultiplexOutput == 2)
                {
                    rbtnSpkHpSelectHp.IsChecked = true;
                }
                else if (ActiveMultiplexOutput == 0)
                {
                    rbtnSpkHpSelectHp.IsChecked = true;
                }
                tbtnSpkHpSwitch.IsChecked = rbtnSpkHpSelectHp.IsChecked;
            }
            else
            {
                // Get current parameter fail, disable all speaker / headphone mux related widgets.
                tbtnSpkHpSwitch.IsEnabled = false;
                rbtnSpkHpSelectSpk.IsEnabled = false;
                rbtnSpkHpSelectHp.IsEnabled = false;
            }
        }
        /// <summary>
        /// Works only while the toggle grid is visible: an enum change rebuilds the options and
        /// then reads the current output, and an output change only reads it.
        /// </summary>
        private void UpdateSpkHpMultiplex(MeltazoControlID AID)
        {
            if (gridSpeakerHPToggle.Visibility == Visibility.Visible)
            {
                switch (AID)
                {
                    case MeltazoControlID.SpkEnumMultiplexOutputs:
                        UpdateMultiplexOutputs();
                        SelectCurrentMultiplexOutput();
                        break;
                    case MeltazoControlID.SpkMultiplexOutput:
                        SelectCurrentMultiplexOutput();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Each tab button's Checked handler, in either layout, selects the page at that tab's
        /// index.
        /// </summary>
        private void btnTabProfile_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.Profile);
        }

        private void btnTabSBX_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.SBX);
        }

        private void btnTabScout_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.Scout);
        }

        private void btnTabVoice_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.VoiceFX);
        }

        private void btnTabEQ_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.EQ);
        }

        private void btnTabSettings_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.Settings);
        }
        private void btnTabProductV2_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.Product);
        }

        private void btnTabProfileV2_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.Profile);
        }

        private void btnTabSBXV2_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.SBX);
        }

        private void btnTabScoutV2_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.Scout);
        }

        private void btnTabVoiceV2_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.VoiceFX);
        }

        private void btnTabEQV2_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.EQ);
        }

        private void btnTabSettingsV2_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.Settings);
        }

        /// <summary>
        /// Navigates only when the tab changes; the page is built on first use.
        /// </summary>
        private void SelectMenuTabPage(MB5MenuTabIndex AIndex)
        {
            if (CurrentPageIndex == AIndex) return;
            CurrentPageIndex = AIndex;

            CurrentTabPage = GetMB5MenuPage(AIndex, false);
            MenuFrame.Navigate(CurrentTabPage);
        }
        
        /// <summary>
        /// Builds a tab page on first request and keeps it in its slot. With ANullable true it only
        /// returns the slot, null if empty, without building. Each tab gets the shared objects its
        /// page needs.
        /// </summary>
        private Page GetMB5MenuPage(MB5MenuTabIndex AID, bool ANullable)
        {
            if (MB5MenuPageList[(int)AID] != null || ANullable)
                return MB5MenuPageList[(int)AID];

            switch (AID)
            {
                case MB5MenuTabIndex.Profile:
                    MB5MenuPageList[(int)AID] = new ProfileMenuPage(ProfileMgr, CTAudLib, MeltazoCtrl);
                    break;
                case MB5MenuTabIndex.SBX:
                    MB5MenuPageList[(int)AID] = new SBXMenuPage(MeltazoCtrl, CTAudLib);
                    break;
                case MB5MenuTabIndex.Scout:
                    MB5MenuPageList[(int)AID] = new ScoutMenuPage(MeltazoCtrl, ProfileMgr);
                    break;
                case MB5MenuTabIndex.VoiceFX:
                    MB5MenuPageList[(int)AID] = new VoiceFXMenuPage(MeltazoCtrl, CTAudLib);
                    break;
                case MB5MenuTabIndex.EQ:
                    MB5MenuPageList[(int)AID] = new EQMenuPage(MeltazoCtrl);
                    break;
                case MB5MenuTabIndex.Settings:
                    MB5MenuPageList[(int)AID] = new SettingsMenuPage(MeltazoCtrl, ctSpeakers, this, CTAudLib);
                    break;
                case MB5MenuTabIndex.Product:
                    MB5MenuPageList[(int)AID] = new ProductMenuPage(CTAudLib, MeltazoCtrl);
                    break;

            }
            return MB5MenuPageList[(int)AID];
        }
    }
}
