using System.Windows.Controls;

namespace PelriZo
{
    /// <summary>
    /// Progress indicator of the activation page: a running (indeterminate) progress bar.
    /// </summary>
    public class RounderProgressBarControl : ProgressBar
    {
        public RounderProgressBarControl()
        {
            IsIndeterminate = true;
            Width = 200;
            Height = 16;
        }
    }
}
