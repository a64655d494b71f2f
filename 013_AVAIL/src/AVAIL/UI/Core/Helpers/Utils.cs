using System;
using System.Net.NetworkInformation;
using AVAIL.UI.Core.Windows32;
using Common.Logging;
using Microsoft.Win32;

namespace AVAIL.UI.Core.Helpers
{
    public static class Utils
    {
        private static readonly ILog LOG = LogManager.GetLogger("AVAIL.UI.Core");

        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int VK_ESCAPE = 0x1B;

        private static readonly string[] UninstallKeys =
        {
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall",
        };

        /// <summary>
        /// True when a network interface other than loopback or tunnel is up. No request is sent.
        /// </summary>
        public static bool CheckForInternetConnection()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// Posts an Escape key press and release to the window, e.g. to end a prompt of its host.
        /// </summary>
        public static void SendEscapeOnParentWindow(IntPtr windowHandle)
        {
            User32.PostMessage(windowHandle, WM_KEYDOWN, (IntPtr)VK_ESCAPE, IntPtr.Zero);
            User32.PostMessage(windowHandle, WM_KEYUP, (IntPtr)VK_ESCAPE, IntPtr.Zero);
        }

        /// <summary>
        /// True when an entry of the machine's or the user's installed programs has this display
        /// name (case ignored).
        /// </summary>
        public static bool IsProgramInstalled(string displayName)
        {
            foreach (var hive in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                foreach (var path in UninstallKeys)
                {
                    try
                    {
                        using (var key = hive.OpenSubKey(path))
                        {
                            if (key != null && FindProgramByDisplayName(key, displayName) != null)
                            {
                                return true;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        LOG.Debug(e);
                    }
                }
            }
            return false;
        }

        public static bool IsValidURL(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri)
                   && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// The InstallLocation of the sub key of key whose DisplayName matches (case ignored): an
        /// empty string when the entry has none, null when no entry matches.
        /// </summary>
        public static string FindProgramByDisplayName(RegistryKey key, string displayName)
        {
            foreach (var name in key.GetSubKeyNames())
            {
                using (var subKey = key.OpenSubKey(name))
                {
                    var value = subKey?.GetValue("DisplayName") as string;
                    if (string.Equals(value, displayName, StringComparison.OrdinalIgnoreCase))
                    {
                        return subKey.GetValue("InstallLocation") as string ?? string.Empty;
                    }
                }
            }
            return null;
        }
    }
}
