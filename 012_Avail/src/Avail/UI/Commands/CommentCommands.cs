using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
    /// <summary>
    /// Provides static access to Command objects for interacting with CommentSearchViewModel.
    /// </summary>
    internal static class CommentCommands {
    
        /// <summary>
        /// Shared composite commands for comments. Views register handlers with them and the UI
        /// executes them.
        /// </summary>
        public static CompositeCommand Delete = new CompositeCommand();
        public static CompositeCommand Create = new CompositeCommand();
        /// <summary>
        /// Flag creation and flag cancellation are separate commands, so each can have its own
        /// handlers.
        /// </summary>
        public static CompositeCommand CreateFlag = new CompositeCommand();
        public static CompositeCommand CancelFlag = new CompositeCommand();
	}
}
