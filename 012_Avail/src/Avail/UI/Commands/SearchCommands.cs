/*
 * Holds ten shared CompositeCommand instances for search box actions, each created once during
 * static field initialization, so every reader gets the same object.
 */
using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
    /// <summary>
    /// Provides static access to Command objects for interacting with MainWindow.
    /// </summary>
    public static class SearchCommands
    {
        public static CompositeCommand LaunchSearchBoxCommand = new CompositeCommand();
        public static CompositeCommand CloseSearchBoxCommand = new CompositeCommand();
        public static CompositeCommand LoadSearchItemsCommand = new CompositeCommand();
        public static CompositeCommand NavigateToChannelCommand = new CompositeCommand();
        public static CompositeCommand NavigateToChannelGroupCommand = new CompositeCommand();
        /// <summary>
        /// These are separate objects from the same-named fields in MainChannelsCommand and
        /// SearchResultsCommands.
        /// </summary>
        public static CompositeCommand SearchCommand = new CompositeCommand();
        public static CompositeCommand ClearSearchCommand = new CompositeCommand();
        public static CompositeCommand ClearScopeCommand = new CompositeCommand();
        public static CompositeCommand DeleteRecentSearchCommand = new CompositeCommand();
        /// <summary>
        /// Fields are public and not readonly, so any code can replace an instance, while
        /// references taken earlier keep the old one.
        /// </summary>
        public static CompositeCommand AddAsScopeCommand = new CompositeCommand();
    }
}
