// Stands in for the legacy software update tool (CTSWUpdateLibrary): asks the update server (the
// stubs/UpdateServer stand-in, at the address MELTAZO_UPDATE_URL gives, as the program's own update
// check does) whether a version newer than the running program's is there, and fetches and starts
// that package. It stays quiet when the server can't be reached.

using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;

namespace Meltazo
{
    /// <summary>
    /// The legacy update check. The server answers GET version.txt with the newest version on the
    /// first line and the package's file name, beside it, on the second.
    /// </summary>
    public static class CTSWUpdateLibrary
    {
        private const string DefaultUpdateUrl = "http://127.0.0.1:8080/";

        public static bool CheckSoftwareUpdate()
        {
            return GetNewerPackage() != null;
        }

        /// <summary>
        /// Downloads the newer package into the temporary folder and starts it; does nothing when
        /// there is none or it can't be fetched.
        /// </summary>
        public static void ActivateSoftwareUpdate()
        {
            Uri package = GetNewerPackage();
            if (package == null) return;
            try
            {
                string path = Path.Combine(Path.GetTempPath(), Path.GetFileName(package.LocalPath));
                using (WebClient client = new WebClient())
                    client.DownloadFile(package, path);
                Process.Start(path);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The package's address when the server has a version newer than the running program's,
        /// else (or when the server can't be reached) null.
        /// </summary>
        private static Uri GetNewerPackage()
        {
            try
            {
                Uri server = new Uri(Environment.GetEnvironmentVariable("MELTAZO_UPDATE_URL") ?? DefaultUpdateUrl);
                string[] lines;
                using (WebClient client = new WebClient())
                    lines = client.DownloadString(new Uri(server, "version.txt")).Split('\n');
                Version running = Assembly.GetEntryAssembly().GetName().Version;
                return new Version(lines[0].Trim()) > running ? new Uri(server, lines[1].Trim()) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
