using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
    /// <summary>
    /// core UI commands that aren't specific to any particular plugin (such as Show about, exit etc.)
    /// and controls that aren't specific to any particular plugin such as sync. Also, controlling
    /// the Medium banner (search and my stuff).
    /// </summary>
    public static class MainWindowCommands
    {
        /// <summary>
        /// Window chrome commands. These are distinct from ExitCommand, which ends the application.
        /// </summary>
        public static CompositeCommand MinimizeCommand = new CompositeCommand();
        public static CompositeCommand MaximizeCommand = new CompositeCommand();
        public static CompositeCommand RestoreCommand = new CompositeCommand();
        public static CompositeCommand CloseCommand = new CompositeCommand();

        public static CompositeCommand ExitCommand = new CompositeCommand();

        /// <summary>
        /// Raised when the window state changes, for example on maximize or restore.
        /// </summary>
        public static CompositeCommand StateChangedCommand = new CompositeCommand();

        public static CompositeCommand CollapsePluginHeaders = new CompositeCommand();
        /// <summary>
        /// Sync and index operations that are not tied to any plugin.
        /// </summary>
        public static CompositeCommand SyncCommand = new CompositeCommand();
        public static CompositeCommand IndexCommand = new CompositeCommand();

        /// <summary>
        /// Session commands at the main window level. LoginCommands defines its own separate ones.
        /// </summary>
        public static CompositeCommand LoginCommand = new CompositeCommand();
        public static CompositeCommand ConsumerModeCommand = new CompositeCommand();
        public static CompositeCommand LogoutCommand = new CompositeCommand();

        public static CompositeCommand AboutCommand = new CompositeCommand();
		public static CompositeCommand CloseFullViewCommand = new CompositeCommand();
		/// <summary>
		/// Window-level and admin actions: a new window, application management, the portal and
		/// help.
		/// </summary>
		public static CompositeCommand NewWindowCommand = new CompositeCommand();
        public static CompositeCommand ManageApplicationsCommand = new CompositeCommand();
        public static CompositeCommand ManagePortalCommand = new CompositeCommand();
        public static CompositeCommand ApplicationHelpCommand = new CompositeCommand();
    }
}
