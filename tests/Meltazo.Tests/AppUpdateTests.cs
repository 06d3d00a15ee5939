/*
 * Runs the update check end to end against a local update server: a temporary folder holds the
 * version file, the update-URL environment variable points the check at the server, and the status
 * is compared for an older installed version, for an equal one, and for a port where nothing
 * listens.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using AutoUpdate;
using Xunit;

public class AppUpdateTests
{
    /// <summary>
    /// Binding to port 0 makes the system pick an unused port, and the probe stops at once so the
    /// caller can bind that port, though nothing holds it in between.
    /// </summary>
    private static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    [Fact]
    public void VersionCheckThroughUpdateServer()
    {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        // The first line gives the newest version and the second the package file name, which the
        // check resolves against the update URL, as the assertion on the package URL shows.
        File.WriteAllText(Path.Combine(folder, "version.txt"), "1.2.3.4\nMeltazoSetup.exe\n");
        int port = FreePort();
        HttpListener server = UpdateServer.Program.Start(port, folder);
        Version newest;
        Uri package;
        try
        {
            Environment.SetEnvironmentVariable(AppUpdateCheck.UpdateUrlVariable, "http://127.0.0.1:" + port + "/");
            Assert.Equal(UpdateCheckStatus.UpdateIsAvailable, AppUpdateCheck.CheckVersion(new Version(1, 2, 3, 3), out newest, out package));
            Assert.Equal(new Version(1, 2, 3, 4), newest);
            Assert.Equal("http://127.0.0.1:" + port + "/MeltazoSetup.exe", package.ToString());

            // An installed version equal to the served one gives no update.
            Assert.Equal(UpdateCheckStatus.NoUpdateIsAvailable, AppUpdateCheck.CheckVersion(new Version(1, 2, 3, 4), out newest, out package));
        }
        finally
        {
            server.Stop();
            Directory.Delete(folder, true);
        }

        // The server is stopped by now and a fresh free port has no listener, so the check cannot
        // reach anything.
        Environment.SetEnvironmentVariable(AppUpdateCheck.UpdateUrlVariable, "http://127.0.0.1:" + FreePort() + "/");
        Assert.Equal(UpdateCheckStatus.FailToCheck, AppUpdateCheck.CheckVersion(new Version(1, 0), out newest, out package));
    }
}
