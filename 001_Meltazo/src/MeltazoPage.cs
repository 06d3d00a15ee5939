using System;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Base of the feature pages. The main window calls these on every page it holds; a page
    /// overrides only what it needs, the rest do nothing.
    /// </summary>
    public class MeltazoPage : Page
    {
        /// <summary>
        /// A device value of AID changed; AUpdateNow is true when the page is the one shown.
        /// </summary>
        public virtual void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow)
        {
        }

        /// <summary>
        /// The device or its feature set changed, so the page reads everything again.
        /// </summary>
        public virtual void ResetPage(bool AUpdateNow)
        {
        }

        public virtual void ResetDeviceInfo()
        {
        }

        /// <summary>
        /// Called before the page is left for good, e.g. when the program closes.
        /// </summary>
        public virtual void UnloadPage()
        {
        }

        /// <summary>
        /// Stops what the page is playing or testing, e.g. when device control is lost.
        /// </summary>
        public virtual void StopActivities()
        {
        }
    }
}
