using System;

namespace Avail.UI.Helpers
{
    /// <summary>
    /// The switches the desktop app was started with, e.g. "-minimized -login" when the CAD
    /// plug-in starts it. A switch is matched without regard to case and may begin with '-' or '/'.
    /// </summary>
    public static class StartupArgs
    {
        private const string MINIMIZED = "minimized";
        private const string LOGIN = "login";

        /// <summary>
        /// Start with the window minimized (and hidden after a successful persistent login).
        /// </summary>
        public static bool Minimized { get; private set; }

        /// <summary>
        /// Show the login when no persisted login exists.
        /// </summary>
        public static bool PromptLogin { get; private set; }

        /// <summary>
        /// Reads every argument; anything that is not a switch (a link) is left alone. Each call
        /// starts from no switches set.
        /// </summary>
        public static void Parse(string[] args)
        {
            Minimized = false;
            PromptLogin = false;
            foreach (var arg in args ?? new string[0])
            {
                var value = arg?.Trim();
                if (string.IsNullOrEmpty(value) || (value[0] != '-' && value[0] != '/'))
                {
                    continue;
                }
                var name = value.TrimStart('-', '/');
                if (string.Equals(name, MINIMIZED, StringComparison.OrdinalIgnoreCase))
                {
                    Minimized = true;
                }
                else if (string.Equals(name, LOGIN, StringComparison.OrdinalIgnoreCase))
                {
                    PromptLogin = true;
                }
            }
        }
    }
}
