using System.IO;

namespace Avail.RevitPlugin.UI.Helpers
{
    /// <summary>
    /// The installed desktop app as its installed-programs entry describes it.
    /// </summary>
    public class AvailDesktopInfo
    {
        public string InstallLocation { get; set; }

        public string ExecutablePath => Path.Combine(InstallLocation ?? string.Empty, AvailDesktop.PROCESS_NAME + ".exe");

        /// <summary>
        /// The desktop app's search bar (and so the plug-in's open and reconnect buttons) is there
        /// when the installed entry points at the app's executable.
        /// </summary>
        public bool IsSearchBarVisible()
        {
            return File.Exists(ExecutablePath);
        }
    }
}
