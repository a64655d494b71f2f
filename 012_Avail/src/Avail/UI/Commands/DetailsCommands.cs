using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
    /// <summary>
    /// Provides static access to Command objects for interacting with various panes.
    /// </summary>
    public static class DetailsCommands
    {
        /// <summary>Command raised when a details view is open and a thumbnail is selected.</summary>
        public static CompositeCommand SelectionChangeCommand = new CompositeCommand();
    }
}
