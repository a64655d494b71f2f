namespace Avail.UI.Commands
{
    /// <summary>
    /// Commands of the add-to dialogs: AddToLibraryPresenter (channels) registers their handlers,
    /// AddContentToPresenter (palettes, and channels for the audit's move) those of copy, move and cancel.
    /// </summary>
    public static class AddToCommands
    {
        public static CompositeCommand CopyContentCommand = new CompositeCommand();

        public static CompositeCommand MoveContentCommand = new CompositeCommand();

        public static CompositeCommand CancelCopyContentCommand = new CompositeCommand();

        /// Creates the new channel from the fields OnAddNewChannelCommand shows.
        public static CompositeCommand AddNewChannelCommand = new CompositeCommand();

        /// Shows the fields for a new channel.
        public static CompositeCommand OnAddNewChannelCommand = new CompositeCommand();

        public static CompositeCommand CancelNewChannelCommand = new CompositeCommand();
    }
}
