using System;
using System.Net;

namespace AutoUpdate
{
    public enum UpdateCheckStatus
    {
        UpdateIsAvailable,
        NoUpdateIsAvailable,
        FailToCheck
    }

    /// <summary>
    /// Asks the update server for the newest version of this program. The server answers GET
    /// version.txt with the newest version on the first line and the package's file name on the
    /// second; the package is fetched from the same address.
    /// </summary>
    public static class AppUpdateCheck
    {
        /// <summary>
        /// Environment variable holding the update server's address (ending with '/').
        /// </summary>
        public const string UpdateUrlVariable = "MELTAZO_UPDATE_URL";

        private const string DefaultUpdateUrl = "http://127.0.0.1:8080/";

        /// <summary>
        /// Any failure to reach the server or to read its answer gives FailToCheck.
        /// </summary>
        public static UpdateCheckStatus CheckVersion(Version ACurrentVersion, out Version ANewestVersion, out Uri APackageUri)
        {
            ANewestVersion = null;
            APackageUri = null;
            try
            {
                Uri serverUri = new Uri(Environment.GetEnvironmentVariable(UpdateUrlVariable) ?? DefaultUpdateUrl);
                string versionText;
#pragma warning disable SYSLIB0014 // WebClient is obsolete on .NET, but the program runs on .NET Framework
                using (WebClient client = new WebClient())
#pragma warning restore SYSLIB0014
                {
                    versionText = client.DownloadString(new Uri(serverUri, "version.txt"));
                }

                string[] lines = versionText.Split('\n');
                ANewestVersion = new Version(lines[0].Trim());
                if (ANewestVersion <= ACurrentVersion)
                    return UpdateCheckStatus.NoUpdateIsAvailable;

                APackageUri = new Uri(serverUri, lines[1].Trim());
                return UpdateCheckStatus.UpdateIsAvailable;
            }
            catch (Exception)
            {
                return UpdateCheckStatus.FailToCheck;
            }
        }
    }
}
