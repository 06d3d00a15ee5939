// Stands in for the about box library (CTHWAboutLibrary): a message box with the program's name
// and version.

using System;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;

namespace Meltazo
{
    public static class CTHWAboutLibrary
    {
        /// <summary>
        /// The name is the title of the window AHwnd belongs to, the version the program's. AFlag
        /// (a device feature the program checks) changes nothing in this box.
        /// </summary>
        public static void ShowAboutBox(IntPtr AHwnd, bool AFlag)
        {
            Window Owner = (Window)HwndSource.FromHwnd(AHwnd).RootVisual;
            string Version = Assembly.GetEntryAssembly().GetName().Version.ToString();
            MessageBox.Show(Owner, Owner.Title + Environment.NewLine + "Version " + Version, Owner.Title);
        }
    }
}
