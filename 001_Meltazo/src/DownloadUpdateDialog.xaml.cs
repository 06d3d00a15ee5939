/*
 * Runs a modal update dialog as a small state machine that reports each step through
 * DownloadUpdateStatusChanged. The first Download click moves from Unknown to ProceedDownload,
 * disables the button and shows the progress grid. The owner then feeds SetDownloadProgress, and a
 * completed report re-enables the button as Install, whose click reports ProceedInstall. Close and
 * Cancel report CancelUpdate or CancelDownload depending on whether the button is enabled, and
 * neither closes the window itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Effects;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for DownloadUpdateDialog.xaml
    /// </summary>
    public partial class DownloadUpdateDialog : Window
    {
        /// <summary>
        /// Private copy of the last reported status; btnDownload_Click reads it to choose the next
        /// step.
        /// </summary>
        DownloadUpdateStatus UpdateStatus;

        /// <summary>
        /// Public delegate field that receives each status after UpdateStatus has been set to it.
        /// </summary>
        public DownloadUpdateStatusChangedEvent DownloadUpdateStatusChanged; 

        public DownloadUpdateDialog()
        {
            InitializeComponent();
        }

        public void ShowDialogWith(string AMessageBoxText, string ACaption, string AProgressTitle)
        {
            // Resets status, button and progress grid before showing; ShowDialog blocks until the
            // window closes, so progress must arrive through the event handler while it is open.
            UpdateStatus = DownloadUpdateStatus.Unknown;
            btnDownload.Content = MeltazoUtil.GetResourceString("resStrDownload");
            btnDownload.IsEnabled = true;
            lblMainTitle.Content = ACaption;
            tbMessage.Text = AMessageBoxText;
            lblDownload.Content = AProgressTitle;
            gridProgress.Visibility = Visibility.Hidden;
            ShowDialog();
        }

        public void SetDownloadProgress(int APercentage, bool ACompleted)
        {
            // Example: 42 sets the bar to 42 and the label to "42%"; like any WPF control update,
            // this has to run on the dialog's thread.
            pbProgress.Value = APercentage;
            lblProgress.Content = APercentage.ToString() + "%";
            // Completion re-enables the button without changing UpdateStatus, which is still
            // ProceedDownload, so the next click reports ProceedInstall.
            if (ACompleted)
            {
                lblDownload.Content = MeltazoUtil.GetResourceString("resStrDownloadCompleted");
                btnDownload.Content = MeltazoUtil.GetResourceString("resStrInstall");
                btnDownload.IsEnabled = true;
            }
        }

        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragWindow(sender, e);
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            StopUpdate();
        }

        /// <summary>
        /// Returns 0 when the key is missing or the resource is not a boxed double.
        /// </summary>
        private double GetLocalResourceDouble(string ResName)
        {
            double DoubleValue = 0;

            try
            {
                DoubleValue = (double)this.FindResource(ResName);
            }
            catch (Exception)
            {
            }

            return DoubleValue;
        }

        private void NotifyDownloadUpdateStatusChanged(DownloadUpdateStatus AUpdateStatus)
        {
            UpdateStatus = AUpdateStatus;
            if (DownloadUpdateStatusChanged != null)
                DownloadUpdateStatusChanged(AUpdateStatus);
        }

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            // After ProceedInstall neither branch matches, so further clicks do nothing.
            if (UpdateStatus == DownloadUpdateStatus.Unknown) // start downloading
            {
                btnDownload.IsEnabled = false;
                gridProgress.Visibility = Visibility.Visible;
                NotifyDownloadUpdateStatusChanged(DownloadUpdateStatus.ProceedDownload);
            }
            else if (UpdateStatus == DownloadUpdateStatus.ProceedDownload)
            {
                NotifyDownloadUpdateStatusChanged(DownloadUpdateStatus.ProceedInstall);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            StopUpdate();
        }

        private void StopUpdate()
        {
            // An enabled button means no download is running, either before it starts or after it
            // completed, and gives CancelUpdate; a disabled one means a download is in progress
            // and gives CancelDownload.
            if (btnDownload.IsEnabled)
                NotifyDownloadUpdateStatusChanged(DownloadUpdateStatus.CancelUpdate);
            else
                NotifyDownloadUpdateStatusChanged(DownloadUpdateStatus.CancelDownload);
        }
    }
}
