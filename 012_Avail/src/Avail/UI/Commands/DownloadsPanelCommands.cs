using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
	/// <summary>
	/// Provides static access to Command objects for interacting with SynchronizingPane
	/// </summary>
    public static class DownloadsPanelCommands
    {
        /// <summary>
        /// Clears the entries listed in the downloads panel.
        /// </summary>
        public static CompositeCommand ClearDownloadsCommand = new CompositeCommand();
    }
}
