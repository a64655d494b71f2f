using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Common.Logging;
using Microsoft.Win32;

namespace Avail.RevitPlugin.UI.Helpers
{
    /// <summary>
    /// Finds, checks and starts the AVAIL desktop app, which the plug-in talks to over the named
    /// pipe. The app is found through the installed-programs entries of the machine and the user.
    /// </summary>
    public static class AvailDesktop
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");

        /// <summary>
        /// The display name the desktop app is installed under.
        /// </summary>
        public const string DISPLAY_NAME = "AVAIL";

        /// <summary>
        /// The desktop app's process name (its executable without ".exe").
        /// </summary>
        public const string PROCESS_NAME = "Avail";

        private static readonly string[] UninstallKeys =
        {
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall",
        };

        /// <summary>
        /// The host's main window, set once the host is idle.
        /// </summary>
        public static IntPtr MainWindowHandle { get; set; }

        /// <summary>
        /// The installed-programs entry whose display name matches (case ignored), or null when the
        /// desktop app is not installed.
        /// </summary>
        public static AvailDesktopInfo GetAvailDesktopInfo(string displayName)
        {
            foreach (var hive in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                foreach (var path in UninstallKeys)
                {
                    try
                    {
                        using (var key = hive.OpenSubKey(path))
                        {
                            if (key == null)
                            {
                                continue;
                            }

                            var installLocation = AVAIL.UI.Core.Helpers.Utils.FindProgramByDisplayName(key, displayName);
                            if (installLocation != null)
                            {
                                return new AvailDesktopInfo { InstallLocation = installLocation };
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        LOG.Debug(e);
                    }
                }
            }

            return null;
        }

        public static bool IsAvailDesktopInstalled()
        {
            var info = GetAvailDesktopInfo(DISPLAY_NAME);
            return info != null && File.Exists(info.ExecutablePath);
        }

        public static bool IsAvailDesktopRunning()
        {
            return Process.GetProcessesByName(PROCESS_NAME).Any();
        }

        /// <summary>
        /// Returns the running desktop app, or starts it with the arguments (e.g. "-minimized
        /// -login"). Returns null when it is not installed or cannot be started.
        /// </summary>
        public static Process LaunchAvailDesktop(string arguments = "", bool startMinimized = false)
        {
            try
            {
                var running = Process.GetProcessesByName(PROCESS_NAME).FirstOrDefault();
                if (running != null)
                {
                    return running;
                }

                var info = GetAvailDesktopInfo(DISPLAY_NAME);
                if (info == null || !File.Exists(info.ExecutablePath))
                {
                    LOG.Warn("AVAIL Desktop is not installed");
                    return null;
                }

                LOG.Info($"Launching AVAIL Desktop '{info.ExecutablePath}' {arguments}");
                return Process.Start(new ProcessStartInfo(info.ExecutablePath, arguments ?? string.Empty)
                {
                    UseShellExecute = false,
                    WorkingDirectory = info.InstallLocation,
                    WindowStyle = startMinimized ? ProcessWindowStyle.Minimized : ProcessWindowStyle.Normal,
                });
            }
            catch (Exception e)
            {
                LOG.Error("Unable to launch AVAIL Desktop - ERROR ", e);
                return null;
            }
        }
    }
}
