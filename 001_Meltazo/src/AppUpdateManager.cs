using Meltazo;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows;

namespace AutoUpdate
{
    /// <summary>
    /// Compares the running version with the update server's newest one and, when that is newer,
    /// lets the user download and install it through DownloadUpdateDialog.
    /// </summary>
    public static class AppUpdateManager
    {
        /// <summary>
        /// Newest version already offered by the automatic check. The automatic check runs on every
        /// activation of the main window, so it offers each version once per run; the menu's check
        /// always offers it.
        /// </summary>
        private static Version AutoOfferedVersion = null;

        public static UpdateCheckStatus CheckApplicationUpdate()
        {
            Version newestVersion;
            Uri packageUri;
            UpdateCheckStatus checkStatus = AppUpdateCheck.CheckVersion(Assembly.GetExecutingAssembly().GetName().Version, out newestVersion, out packageUri);
            // The version offered here is not offered again by the automatic check that runs when
            // the main window is activated after the dialog closes. A failed download is reported
            // like a failed check.
            if (checkStatus == UpdateCheckStatus.UpdateIsAvailable)
            {
                AutoOfferedVersion = newestVersion;
                if (!ShowDownloadUpdateDialog(newestVersion, packageUri))
                    checkStatus = UpdateCheckStatus.FailToCheck;
            }
            return checkStatus;
        }

        /// <summary>
        /// Says nothing when no newer version exists or the server can't be reached.
        /// </summary>
        public static void AutoCheckApplicationUpdate()
        {
            Version newestVersion;
            Uri packageUri;
            if (AppUpdateCheck.CheckVersion(Assembly.GetExecutingAssembly().GetName().Version, out newestVersion, out packageUri) == UpdateCheckStatus.UpdateIsAvailable
                && newestVersion != AutoOfferedVersion)
            {
                AutoOfferedVersion = newestVersion;
                ShowDownloadUpdateDialog(newestVersion, packageUri);
            }
        }

        /// <summary>
        /// Runs the dialog until the user cancels or starts the installer. The package is downloaded
        /// into the temporary folder. Returns false when the download failed.
        /// </summary>
        private static bool ShowDownloadUpdateDialog(Version ANewestVersion, Uri APackageUri)
        {
            string packagePath = Path.Combine(Path.GetTempPath(), Path.GetFileName(APackageUri.LocalPath));
            bool downloadFailed = false;
            DownloadUpdateDialog dialog = new DownloadUpdateDialog();
            dialog.Owner = Application.Current.MainWindow;

            using (WebClient client = new WebClient())
            {
                // WebClient raises these on the UI thread that started the download.
                client.DownloadProgressChanged += (sender, e) => dialog.SetDownloadProgress(e.ProgressPercentage, false);
                client.DownloadFileCompleted += (sender, e) =>
                {
                    if (e.Cancelled || e.Error != null)
                    {
                        downloadFailed = (e.Error != null);
                        dialog.Close();
                    }
                    else
                        dialog.SetDownloadProgress(100, true);
                };

                dialog.DownloadUpdateStatusChanged = (AStatus) =>
                {
                    if (AStatus == DownloadUpdateStatus.ProceedDownload)
                        client.DownloadFileAsync(APackageUri, packagePath);
                    else if (AStatus == DownloadUpdateStatus.ProceedInstall)
                    {
                        Process.Start(packagePath);
                        dialog.Close();
                    }
                    else if (AStatus == DownloadUpdateStatus.CancelDownload)
                        client.CancelAsync(); // the completion handler closes the dialog
                    else if (AStatus == DownloadUpdateStatus.CancelUpdate)
                        dialog.Close();
                };

                dialog.ShowDialogWith(string.Format(MeltazoUtil.GetResourceString("resStrMsgUpdateAvailable"), App.AppTitle, ANewestVersion),
                    App.AppTitle, MeltazoUtil.GetResourceString("resStrDownloading"));
            }

            return !downloadFailed;
        }
    }
}
