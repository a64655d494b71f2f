using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
	/// <summary>
	/// Provides static access to Command objects for interacting with the SearchResultsPane.
	/// </summary>
	public static class SearchResultsCommands
	{
		/// <summary>Command raised when the user scrolls past the load AfterOffset.</summary>
		public static CompositeCommand ScrollCommand = new CompositeCommand();
		/// <summary>Command raised when the user double clicks a channel to expand/collapse it.</summary>
		public static CompositeCommand DoubleClickChannelCommand = new CompositeCommand();
		/// <summary>Command raised when the user selects SearchResultChannels.</summary>
		public static CompositeCommand ChannelSelectionChangedCommand = new CompositeCommand(); 
		/// <summary>Command raised when the user deselects SearchResultChannels.</summary>
		public static CompositeCommand ChannelDeselectionChangedCommand = new CompositeCommand();
		/// <summary>
		/// Raised when search results are dragged.
		/// </summary>
		public static CompositeCommand DragCommand = new CompositeCommand();
		/// <summary>Command raised when the user selects search results across any channels.</summary>
		public static CompositeCommand ContentSelectionChangedCommand = new CompositeCommand();
        /// <summary>Command raised when the user deselects SearchResultContent across any channels.</summary>
        public static CompositeCommand ContentDeselectionChangedCommand = new CompositeCommand();
        /// <summary>Command raised when the user moves the icon size slider.</summary>
        public static CompositeCommand IconSliderChangedCommand = new CompositeCommand();
        /// <summary>Command raised when the user double clicks a thumbnail.</summary>
        public static CompositeCommand DoubleClickCommand = new CompositeCommand();
        /// <summary>
        /// Selects every search result in the pane.
        /// </summary>
        public static CompositeCommand SelectAllCommand = new CompositeCommand();
		/// <summary>Command raised when the user clicks the X to delete the selected/expanded channel's search results.</summary>
		public static CompositeCommand RemoveCommand = new CompositeCommand();
		/// <summary>Command raised when the user changes the view mode between Tile and List mode.</summary>
		public static CompositeCommand ViewModeChangedCommand = new CompositeCommand();
        /// <summary>
        /// Refreshes or re-runs the search for the results pane.
        /// </summary>
        public static CompositeCommand RefreshCommand = new CompositeCommand();
        public static CompositeCommand SearchCommand = new CompositeCommand();
        public static CompositeCommand ClearSearchCommand = new CompositeCommand();
        /// <summary>
        /// Adds or removes a flag on a result.
        /// </summary>
        public static CompositeCommand AddFlagCommand = new CompositeCommand();
        public static CompositeCommand RemoveFlagCommand = new CompositeCommand();
        /// <summary>
        /// Actions on a single result: download it, open its location, open a side panel, get a
        /// link, open the full view or edit it.
        /// </summary>
        public static CompositeCommand DownloadCommand = new CompositeCommand();
        public static CompositeCommand OpenLocationCommand = new CompositeCommand();
        public static CompositeCommand ViewSidePanelCommand = new CompositeCommand();
        public static CompositeCommand GetLinkCommand = new CompositeCommand();
        public static CompositeCommand OpenFullContentViewCommand = new CompositeCommand();
        public static CompositeCommand EditContentCommand = new CompositeCommand();
        /// <summary>
        /// Searches within a group from the results pane.
        /// </summary>
        public static CompositeCommand SearchGroupCommand = new CompositeCommand();
        /// <summary>
        /// Command for content detail window to show related content
        /// </summary>
        public static CompositeCommand ShowRelatedContentCommand = new CompositeCommand();
    }
}
