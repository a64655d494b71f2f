using System;

namespace Avail.UI.Helpers
{
    /// <summary>
    /// The switches the desktop app was started with: "-minimized" and "-login", as the CAD plug-in
    /// passes them.
    /// </summary>
    public static class StartupArgs
    {
        private const string MINIMIZED = "-minimized";
        private const string LOGIN = "-login";

        /// <summary>
        /// Start with the window minimized (and hidden after a successful persistent login).
        /// </summary>
        public static bool Minimized { get; private set; }

        /// <summary>
        /// Show the login when no persisted login exists.
        /// </summary>
        public static bool PromptLogin { get; private set; }

        /// <summary>
        /// Reads every argument; anything that is not a switch (a link) is left alone.
        /// </summary>
        public static void Parse(string[] args)
        {
            Minimized = Array.IndexOf(args, MINIMIZED) >= 0;
            PromptLogin = Array.IndexOf(args, LOGIN) >= 0;
        }
    }
}
