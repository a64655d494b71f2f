using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
    /// <summary>
    /// Defines a static class.  Stores all Command objects used for SettingsView
    /// </summary>
    public static class SettingsCommands
	{
		/// <summary>
		/// Opens a folder browser from the settings view.
		/// </summary>
		public static CompositeCommand OpenBrowseFolderCommand = new CompositeCommand();
	}
}
