using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;

namespace Meltazo
{
    /// <summary>
    /// The control panel's application: product, language, hotkeys, the main window and its tray
    /// icon. Its resources (App.xaml) hold every string, image, style and feature list the code
    /// looks up.
    /// </summary>
    public partial class App : Application
    {
        #region Application members used by the program

        /// <summary>
        /// The product's name, set by ProductInfo.LoadProductInfo from the dat file. It names the
        /// program's data folder, its Run entry and the endpoints it remembers.
        /// </summary>
        public static string AppID { get; set; } = "";

        /// <summary>
        /// The caption of every message box and the window title: the product's name.
        /// </summary>
        public static string AppTitle
        {
            get { return AppID; }
        }

        /// <summary>
        /// The main window's profile manager, for the hotkeys that select a profile.
        /// </summary>
        public static MeltazoProfile MalProMgrTemp { get; set; }

        /// <summary>
        /// The setup wizard's program, looked for beside this program.
        /// </summary>
        private const string SetupWizardExe = "SetupWizard.exe";

        /// <summary>
        /// Starts the setup wizard from the program's folder, or says that it is not there. With
        /// AWaitForExit the call returns when the wizard has ended.
        /// </summary>
        public static void LaunchSetupWizard(bool AWaitForExit)
        {
            Process Wizard = MeltazoUtil.StartFromAppFolder(SetupWizardExe, "resStrErrSetupWizardNotFound");
            if (AWaitForExit && Wizard != null)
                Wizard.WaitForExit();
        }

        #endregion

        #region Start-up, exit and tray icon

        private HotKeyMgr HotKeyManager = null;
        private Meltazo.MainWindow MainWin = null;
        private System.Windows.Forms.NotifyIcon TrayIcon = null;

        /// <summary>
        /// The culture is set here, before any window exists, to the best language CTLoadRs finds
        /// for this program's satellite resources; on failure the thread keeps its own.
        /// </summary>
        public App()
        {
            StringBuilder LangNameBuf = new StringBuilder(85);
            int RequiredBufLen = LangNameBuf.Capacity;
            string LangFile = Util.GetAppExeNameWithoutExt() + ".resources.dll";

            if (CTLoadRsLibrary.CTGetBestAvailableLanguageToUseForFile(LangFile, null, null, null, LangNameBuf, LangNameBuf.Capacity, ref RequiredBufLen) >= 0)
            {
                string LangName = LangNameBuf.ToString();
                if (LangName != "")
                {
                    CultureInfo ci = new CultureInfo(LangName);
                    Thread.CurrentThread.CurrentCulture = ci;
                    Thread.CurrentThread.CurrentUICulture = ci;
                }
            }
        }

        /// <summary>
        /// Loads the product (ends with a message when the dat file names none it knows), ends at
        /// once when started at sign-in ("/r") while run at start-up is switched off, then starts
        /// the hotkeys, shows the main window and puts up the tray icon.
        /// </summary>
        private void App_Startup(object sender, StartupEventArgs e)
        {
            if (!ProductInfo.LoadProductInfo())
            {
                MessageBox.Show(string.Format(MeltazoUtil.GetResourceString("resStrErrProductInfo"),
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Util.GetAppExeNameWithoutExt() + ".dat")));
                Shutdown();
                return;
            }

            CTLoadRsLibrary.CTSetPreferredUILanguages(null, null, null, CTLoadRsLibrary.CTSETPREFERREDUILANGUAGES.CTSETPREFERREDUILANGUAGES_ProcessElseThread);

            foreach (string Arg in e.Args)
            {
                if (Arg == "/r" && Meltazo.MainWindow.CheckDoNotRunAtStartupFromRegistry() == "1")
                {
                    Shutdown();
                    return;
                }
            }

            HotKeyManager = new HotKeyMgr();

            MainWin = new Meltazo.MainWindow();
            MainWindow = MainWin;
            MainWin.Show();

            ShowTrayIcon();
        }

        private void App_Exit(object sender, ExitEventArgs e)
        {
            if (TrayIcon != null)
                TrayIcon.Dispose();
            if (HotKeyManager != null)
                HotKeyManager.Uninitialize();
        }

        /// <summary>
        /// The product's embedded tray icon, or the program's own icon for a product that names
        /// none. Open and a double click bring the window back from the tray; Exit ends the program.
        /// </summary>
        private void ShowTrayIcon()
        {
            string IconName = ProductInfo.GetNotifyIconFilename();

            TrayIcon = new System.Windows.Forms.NotifyIcon();
            if (IconName != "")
            {
                using (Stream IconStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(IconName))
                {
                    TrayIcon.Icon = new System.Drawing.Icon(IconStream);
                }
            }
            else TrayIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetExecutingAssembly().Location);
            TrayIcon.Text = AppTitle;
            TrayIcon.ContextMenu = new System.Windows.Forms.ContextMenu(new System.Windows.Forms.MenuItem[]
            {
                new System.Windows.Forms.MenuItem(MeltazoUtil.GetResourceString("resStrOpen"), (s, a) => MainWin.ShowApp()),
                new System.Windows.Forms.MenuItem(MeltazoUtil.GetResourceString("resStrExit"), (s, a) => MainWin.AppExit())
            });
            TrayIcon.DoubleClick += (s, a) => MainWin.ShowApp();
            TrayIcon.Visible = true;
        }

        #endregion
    }
}
