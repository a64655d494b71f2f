using System;
using System.Runtime.InteropServices;
using Common.Logging;
using Microsoft.Win32;

namespace Avail.RevitPlugin.UI.Helpers
{
    /// <summary>
    /// Writes the .NET runtime the host runs on, and the installed .NET Framework 4 release, to
    /// the log.
    /// </summary>
    public static class DotNetVersions
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin");

        private const string NET_FRAMEWORK_4_KEY = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\";

        public static void LogDotNetVersions()
        {
            try
            {
                LOG.Info($"CLR Version: {Environment.Version}");
                LOG.Info($"Runtime: {RuntimeInformation.FrameworkDescription}");

                using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(NET_FRAMEWORK_4_KEY))
                {
                    var release = key?.GetValue("Release");
                    var version = key?.GetValue("Version");
                    LOG.Info($".NET Framework 4 installed: Version {version ?? "unknown"}, Release {release ?? "unknown"}");
                }
            }
            catch (Exception e)
            {
                LOG.Error("Unable to read the .NET versions - ERROR ", e);
            }
        }
    }
}
