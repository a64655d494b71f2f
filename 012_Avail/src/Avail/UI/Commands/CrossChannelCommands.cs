using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
	/// <summary>
	/// Provides static access to Command objects for interacting with ChannelsPane.
	/// </summary>
	internal class CrossChannelCommands 
    {
		/// <summary>
		/// This is a cancellable composite, unlike the other commands in this class, so a long
		/// publish can be stopped.
		/// </summary>
		public static CompositeCommandCancellable PublishToCloudChannelInternalCommand = new CompositeCommandCancellable();
		/// <summary>The SearchCommand is raised when text is typed into the expanded search box.</summary>
		public static CompositeCommand SearchCommand = new CompositeCommand();
		/// <summary>The ChannelSelectionCommand is raised when the user selects one or more Channels.</summary>
		public static CompositeCommand ChannelSelectionCommand = new CompositeCommand();
		/// <summary>The ChannelDeselectionCommand is raised when the user deselects one or more Channels.</summary>
		public static CompositeCommand ChannelDeselectionCommand = new CompositeCommand();
		/// <summary>The ChannelFavoriteCommand command is raised when the user wants to (de)favorite a channel.</summary>
		public static CompositeCommand ChannelFavoriteCommand = new CompositeCommand();
		/// <summary>The IconSliderChangedCommand command is raised when the user updates the thumbnail icon slider.</summary>
		public static CompositeCommand IconSliderChangedCommand = new CompositeCommand();
		/// <summary>The ChannelDetailsTabCommand command is raised when the user switches between viewing the Thumbnails or Users for a channel.</summary>
		public static CompositeCommand ChannelDetailsTabCommand = new CompositeCommand();
		/// <summary>The UploadThumbnailsCommand command is raised when the user selects thumbnails in the upload window.</summary>
		public static CompositeCommand UploadThumbnailsCommand = new CompositeCommand();
		/// <summary>The UsersTabCommand command is raised when the user switches between viewing the Thumbnails or Users for a channel.</summary>
		public static CompositeCommand UsersTabCommand = new CompositeCommand();
        /// <summary>Command raised when the user changes the view mode between Tile and List mode.</summary>		
        public static CompositeCommand ViewModeChangedCommand = new CompositeCommand();
        /// <summary>The ShowEditChannelCommand command is raised when the user wants to edit a channel's props/metadata.</summary>
        public static CompositeCommand ShowEditChannelCommand = new CompositeCommand();
        /// <summary>The ShowEditChannelGroupCommand command is raised when the user wants to edit a channel group's props/metadata.</summary>
        public static CompositeCommand ShowEditChannelGroupCommand = new CompositeCommand();
        /// <summary>The ShowHiddenChannelsCommand command is raised when the user wants to show hidden channels/groups.</summary>
        public static CompositeCommand ShowHiddenChannelsCommand = new CompositeCommand();
		/// <summary>The ShowHideChannelCommand command is raised when the user wants to hide or unhide a single channel/group.</summary>
		public static CompositeCommand ShowHideChannelCommand = new CompositeCommand();
        /// <summary>Command raised when the user wants to create a channel group from a selection of channels.</summary>
        public static CompositeCommand CreateChannelGroupCommand = new CompositeCommand();
        /// <summary>
        /// This is kept apart from AddToChannelGroupCommand, so a handler registered with one is
        /// not run by the other.
        /// </summary>
        public static CompositeCommand AddChannelToChannelGroupCommand = new CompositeCommand();
		/// <summary>Command raised when the user wants to add a channel to a channel group.</summary>
		public static CompositeCommand AddToChannelGroupCommand = new CompositeCommand();
		/// <summary>Command raised when the user wants to remove a channel from a channel group.</summary>
		public static CompositeCommand RemoveFromChannelGroupCommand = new CompositeCommand();
		/// <summary>Command raised when the user wants to delete a channel group.</summary>
		public static CompositeCommand DeleteChannelGroupCommand = new CompositeCommand();
		/// <summary>
		/// Raised while a channel is dragged in the channels pane.
		/// </summary>
		public static CompositeCommand ChannelDragCommand = new CompositeCommand();

    }
}
