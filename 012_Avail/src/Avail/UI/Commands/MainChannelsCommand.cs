/*
 * Exposes twenty shared CompositeCommand instances through static fields of an internal class, so
 * only code in the same assembly can reach them, and each is created once during static field
 * initialization.
 */
using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
	/// <summary>
	/// Provides static access to Command objects for interacting with MainChannelsViewModel
	/// </summary>
    internal class MainChannelsCommand 
    {
        /// <summary>
        /// This is a different object from CrossChannelCommands.ChannelSelectionCommand, and the
        /// two share only a name.
        /// </summary>
        public static CompositeCommand ChannelSelectionCommand = new CompositeCommand();
        public static CompositeCommand FavoriteSelectedCommand = new CompositeCommand();
        public static CompositeCommand FavoriteChannelCommand = new CompositeCommand();
        public static CompositeCommand CreateChannelCommand = new CompositeCommand();
		public static CompositeCommand StreamTabSelected = new CompositeCommand();
		public static CompositeCommand HomeCommand = new CompositeCommand();
		public static CompositeCommand GetLinkCommand = new CompositeCommand();
        /// <summary>
        /// SearchCommand and ClearSearchCommand are separate objects from the same-named fields in
        /// SearchCommands and SearchResultsCommands.
        /// </summary>
        public static CompositeCommand SearchCommand = new CompositeCommand();
		public static CompositeCommand ClearSearchCommand = new CompositeCommand();
		public static CompositeCommand RecentSearchCommand = new CompositeCommand();
		public static CompositeCommand SearchAcrossChannelsCommand = new CompositeCommand();
		public static CompositeCommand FocusSearchBarCommand = new CompositeCommand();
		public static CompositeCommand ToggleViewModeCommand = new CompositeCommand();
		public static CompositeCommand NavigationPanelToggleCommand = new CompositeCommand();
		public static CompositeCommand SearchGroupCommand = new CompositeCommand();
		public static CompositeCommand SearchChannelGroupCommand = new CompositeCommand();
		public static CompositeCommand SearchAddinCommand = new CompositeCommand();
		public static CompositeCommand PalettesHomeCommand = new CompositeCommand();
		public static CompositeCommand CreatePaletteInNewWindowCommand = new CompositeCommand();
        /// <summary>
        /// Like every field above, this one is static, so an instance of this non-static class
        /// carries no state of its own.
        /// </summary>
        public static CompositeCommand SidePanelViewModeChangeCommand = new CompositeCommand();
    }
}
