/*
 * Wraps a CTMFSessControl playback session in a WPF window that sits at an offset from the
 * application's main window and plays the file held in MediaFilename. The session is opened with
 * the window handle once the window has loaded, and Play reopens it after it was released. The
 * library's callback arrives on a thread the window does not own and is posted to the UI thread.
 * There HandleCTMFSessionCallback updates IsPlayerActive, forwards an event type to the registered
 * handlers and releases the session when playback ended or stopped. Callers set the file with
 * OpenURL or OpenNewURL before Play, and Stop collapses and hides the window.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Media.Effects;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for CTMediaPlayerWindow.xaml
    /// </summary>
    public partial class CTMediaPlayerWindow : Window
    {
        /// <summary>
        /// Created in the constructor; every session call goes through it, and Window_Closed
        /// releases it.
        /// </summary>
        private CTMFSessControl CTMFSessCtrl = null;
        /// <summary>
        /// Offset of this window from the main window's top-left corner, applied by UpdatePosition.
        /// </summary>
        private double nOffsetLeft = 0;
        private double nOffsetTop = 0;
        /// <summary>
        /// Remembered size that SetWindowSizeToZero(true) restores after Stop has collapsed the
        /// window to 0 x 0; SetPlayerSize changes it.
        /// </summary>
        private double nWindowWidth = 398;
        private double nWindowHeight = 225;
        /// <summary>
        /// Set when a session is opened; ReleaseSessCtrl does not clear it, which is why Play asks
        /// the library again before playing.
        /// </summary>
        private bool HasInitialized = false;

        /// <summary>
        /// Built once in the constructor and kept in a field, so the same delegate instance is
        /// passed to every CTMFSessInitialize call and stays reachable as long as the window does.
        /// </summary>
        private PFNCTMFSESSIONPROC CTMFSessionCallback;
        /// <summary>
        /// File handed to CTMFPlayFile by Play; OpenURL stores it only while no session is open,
        /// OpenNewURL always stores it.
        /// </summary>
        private string MediaFilename;
        /// <summary>
        /// Endpoint passed to CTMFSessInitialize; it is null until SetEndpointID is called.
        /// </summary>
        private string PlaybackEndpointID;

        private Popup popup = new Popup();

        /// <summary>
        /// When true, Window_Loaded hides the window and Play shows it only while HasInitialized is
        /// false.
        /// </summary>
        private bool _manualshow = true;
        public bool ManualShow
        {
            get { return _manualshow; }
            set { _manualshow = value; }
        }

        /// <summary>
        /// Changed only in HandleCTMFSessionCallback: true on started or paused, false on ended or
        /// stopped; Stop and Pause leave it alone.
        /// </summary>
        private bool _IsPlayerActive = false;
        public bool IsPlayerActive
        {
            get { return _IsPlayerActive; }
        }

        #region Callbacks and delegates

        /// <summary>
        /// Raised once per session message, always on the UI thread, with the mapped
        /// MalCTMediaPlayerEventType.
        /// </summary>
        private event MalCTMediaPlayerEventDelegate CTMediaPlayerCallback;

        #endregion // Callbacks and delegates
    
        #region Constructor

        public CTMediaPlayerWindow()
        {
            InitializeComponent();
            // Applies the 398 x 225 default, which SetWindowSizeToZero(true) also restores until
            // SetPlayerSize changes it.
            this.Width = nWindowWidth;
            this.Height = nWindowHeight;

            CTMFSessCtrl = new CTMFSessControl();
            CTMFSessionCallback = new PFNCTMFSESSIONPROC(OnCTMFSessionCallback);
        }
        #endregion // Constructor

        #region Event handlers
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The window handle needed by InitializeSessCtrl exists by the time Loaded fires,
            // which is why the session is opened here and not in the constructor.
            if (ManualShow) Hide();
            InitializePlayer();
        }
        #endregion // Event handlers

        #region Implementation
        /// <summary>
        /// Initialize the player SessCtrl library. This delayed initialization is because the Window object
        /// is not available in the constructor.
        /// </summary>
        /// <returns></returns>
        bool InitializePlayer()
        {
            // Does nothing once a session is open or when the controller was not created.
            if (!HasInitialized && (CTMFSessCtrl != null))
            {
                HasInitialized = InitializeSessCtrl();
            }
            return HasInitialized;
        }

        bool InitializeSessCtrl()
        {
            bool Result = false;
            // Returns false when the library already reports a session, so true means this call
            // opened it.
            if (!CTMFSessCtrl.CTMFHasInitialize())
            {
                // WindowInteropHelper gives IntPtr.Zero until the window's native handle exists,
                // so this must not run before the window has been loaded or shown.
                IntPtr hWnd = new WindowInteropHelper(this).Handle;

                try
                {
                    if (CTMFSessCtrl.CTMFSessInitialize(hWnd, PlaybackEndpointID, CTMFSessionCallback))
                    {
                        Result = true;
                    }
                    else
                        Util.PrintDebug("CTMFSessLibrary initialization fail");
                }
                catch (Exception e)
                {
                    // Thrown and returned failures are only logged; the method then returns false
                    // and the caller treats the player as having no session.
                    Util.PrintDebug("CTMFSessLibrary initialization fail: " + e.Message);
                }
            }

            return Result;
        }

        void ReleaseSessCtrl()
        {
            CTMFSessCtrl.CTMFSessRelease();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            ReleaseSessCtrl();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Called from within the CTMFSessCallback. The data will be marshalled to the UI thread so that we do not
        /// need to specifically handle synchronize with our UI.  This is done by our CTMFSessCallback implementation.
        /// We hand off processing to our HandleCTMFSessionCallback() method which run on the UI thread.
        /// </summary>
        /// <param name="msgCTMFSessionProc"></param>
        /// <param name="lParam"></param>
        /// <param name="lparamUserData"></param>
        /// <returns></returns>
        int OnCTMFSessionCallback(CTMFSESSIONPROCMSG msgCTMFSessionProc, int lParam, int lparamUserData)
        {
            // Queues the message on the window's dispatcher and returns at once, so the library's
            // thread never waits for UI work and the handler's own return value is discarded;
            // messages queued at the same priority run in arrival order.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new PFNCTMFSESSIONPROC(HandleCTMFSessionCallback), msgCTMFSessionProc, lParam, lparamUserData);
            return MalConst.S_OK;
        }

        /// <summary>
        /// Called from within the CTMFSessCallback, via OnCTMFSessionCallback. The CTMFSessionCallback runs on a 
        /// thread that we do not own (i.e. from the CoreAudio MFSession library dynamic link library), so care
        /// must be taken when dealing with variables that the CTMFSessionCallback uses (see its implementation).
        /// </summary>
        /// <param name="msgCTMFSessionProc"></param>
        /// <param name="lParam"></param>
        /// <param name="lparamUserData"></param>
        /// <returns></returns>
        int HandleCTMFSessionCallback(CTMFSESSIONPROCMSG msgCTMFSessionProc, int lParam, int lparamUserData)
        {
            MalCTMediaPlayerEventType CTMediaCallbackType;
            bool ClosePlayer = false;

            Util.PrintDebug("CTMFSESSIONPROCMSG received: " + msgCTMFSessionProc.ToString());

            // Example: a Stopped message sets IsPlayerActive to false, raises PlaybackStopped and
            // then releases the session; Closed and device-removed messages leave IsPlayerActive
            // unchanged and keep the session.
            switch (msgCTMFSessionProc)
            {
                case CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionStarted:     
                    _IsPlayerActive = true;
                    CTMediaCallbackType = MalCTMediaPlayerEventType.PlaybackStarted;
                    break;
                case CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionEnded:
                    _IsPlayerActive = false;
                    CTMediaCallbackType = MalCTMediaPlayerEventType.PlaybackCompleted;
                    ClosePlayer = true;
                    break;
                case CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionStopped:
                    _IsPlayerActive = false;
                    CTMediaCallbackType = MalCTMediaPlayerEventType.PlaybackStopped;
                    ClosePlayer = true;
                    break;
                case CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionPaused:
                    _IsPlayerActive = true;
                    CTMediaCallbackType = MalCTMediaPlayerEventType.PlaybackPaused;
                    break;
                case CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionClosed:
                    CTMediaCallbackType = MalCTMediaPlayerEventType.PlaybackCompleted;
                    break;
                case CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MEAudioSessionDeviceRemoved:
                   CTMediaCallbackType = MalCTMediaPlayerEventType.AudioSessionDeviceRemoved;
                   break;
                default:
                    CTMediaCallbackType = MalCTMediaPlayerEventType.Unknown;
                    break;
            }

            // Handlers run before the release below, so they still see the session open.
            if (CTMediaPlayerCallback != null)
                CTMediaPlayerCallback(CTMediaCallbackType);

            // HasInitialized stays true afterwards; Play opens a new session before the next
            // playback.
            if (ClosePlayer)
                ReleaseSessCtrl();

            return MalConst.S_OK;
        }

        public void SetEndpointID(string AEndpointID)
        {
            PlaybackEndpointID = AEndpointID;
            // With no session yet the ID is only stored for the next InitializeSessCtrl; with one,
            // active playback is stopped first, the library switches endpoints and OpenURL is
            // called with the current file.
            if (HasInitialized)
            {
                if (IsPlayerActive)
                    Stop();
                
                CTMFSessCtrl.CTMFSetEndpointID(AEndpointID);
                OpenURL(MediaFilename);
            }
        }

        public void SetPlayerRelativePoint(double ALeft, double ATop)
        {
            this.nOffsetLeft = ALeft;
            this.nOffsetTop = ATop;
            // Applies the new offset at once.
            UpdatePosition();
        }

        public void UpdatePosition()
        {
            try
            {
                // Example: main window at (100, 50) with offset (20, 30) puts this window at (120,
                // 80); any exception, such as there being no main window yet, is ignored and
                // leaves the position unchanged.
                this.Left = Application.Current.MainWindow.Left + nOffsetLeft;
                this.Top =  Application.Current.MainWindow.Top + nOffsetTop;
            }
            catch
            {
            }
        }

        public void SetPlayerSize(double AWidth, double AHeight)
        {
            // Stores the size for later restores as well as applying it now.
            this.nWindowWidth = AWidth;
            this.nWindowHeight = AHeight;

            this.Width = AWidth;
            this.Height = AHeight;
        }

        public bool RegisterCTMediaPlayerCallback(MalCTMediaPlayerEventDelegate ACallbackHandle)
        {
            // Always returns true; removing a handler that was never added has no effect.
            CTMediaPlayerCallback += ACallbackHandle;
            return true;
        }

        public bool UnRegisterCTMediaPlayerCallback(MalCTMediaPlayerEventDelegate ACallbackHandle)
        {
            CTMediaPlayerCallback -= ACallbackHandle;
            return true;
        }

        public bool OpenURL(string AFilename)
        {
            // Both branches return whether the file exists at this moment.
            if (HasInitialized)
            {
                return File.Exists(AFilename);
            }
            else
            {
                // save the filename first, we will handle it up on activation
                MediaFilename = AFilename;
                return File.Exists(AFilename);
            }
        }

        public bool OpenNewURL(string AFilename)
        {
            // Unlike OpenURL, stores the name whether or not a session is open; a missing file is
            // still stored and the result is false.
            MediaFilename = AFilename;
            return File.Exists(AFilename);
        }

        public void Play()
        {
            // Shown when no session has been opened yet, or on every call when ManualShow is
            // false.
            if (!HasInitialized || !ManualShow) Show();
            // true restores the remembered size after Stop set it to 0 x 0.
            SetWindowSizeToZero(true);
            // Needed after a session was released on end or stop; it does nothing while the
            // library reports it is already initialized. Stop and Pause follow the result, and
            // nothing is played without a session.
            HasInitialized = InitializeSessCtrl() || CTMFSessCtrl.CTMFHasInitialize();
            if (HasInitialized)
                CTMFSessCtrl.CTMFPlayFile(MediaFilename);
        }

        public void Stop()
        {
            // Without a session this does nothing; IsPlayerActive changes only when the library
            // reports the stop.
            if (HasInitialized)
            {
                CTMFSessCtrl.CTMFStop();
                // Collapses to 0 x 0, closes the stop popup and hides; Play restores the size on
                // the next call.
                SetWindowSizeToZero(false);
                PopupStopBtn.IsOpen = false;
                Hide();
            }
        }

        public void Pause()
        {
            if (HasInitialized)
            {
                // IsPlayerActive stays true here, as the paused message also marks the player
                // active.
                CTMFSessCtrl.CTMFPause();
            }
        }

        /// <summary>
        /// true restores nWindowWidth x nWindowHeight, false sets the window to 0 x 0.
        /// </summary>
        public void SetWindowSizeToZero(bool ARestore)
        {
            if (ARestore)
            {
                this.Width = nWindowWidth;
                this.Height = nWindowHeight;
            }
            else
            {
                this.Width = 0;
                this.Height = 0;
            }
        }
        #endregion // Implementation
        private void CTMediaPlayerWindow_MouseEnter(object sender, MouseEventArgs e)
        {
            // The stop popup shows only while the pointer is over the window; a left-button
            // release anywhere on it stops playback.
            PopupStopBtn.IsOpen = true;
        }

        private void CTMediaPlayerWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            PopupStopBtn.IsOpen = false;
        }

        private void CTMediaPlayerWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Stop();
        }

        private void PopupStopBtn_Closed(object sender, EventArgs e)
        {
            // Returns focus to the main window whenever the popup closes, whether from MouseLeave
            // or from Stop.
            Application.Current.MainWindow.Focus();
        }
    }
}
