using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
	/// <summary>
	/// Defines a static class.  Stores all Command objects used for PublishPane
	/// </summary>
    public static class PublishCommands
    {
        /// <summary>Command raised when the user presses cancel during any publish step</summary>
        public static CompositeCommand CancelPublishCommand = new CompositeCommand();
        /// <summary>Command raised when the user presses the Download Errors hyperlink after a publish (or failed upload) to a cloud channel.</summary>
        public static CompositeCommand DownloadErrorsCommand = new CompositeCommand();
        /// <summary>Command raised when the user presses the "Copy to clipboard link to channel Cloud link" button</summary>
        public static CompositeCommand CloudLinkCommand = new CompositeCommand();
        /// <summary>
        /// Virtualize or delete thumbnails, either for all of them or only the selected ones.
        /// </summary>
        public static CompositeCommand VirtualizeThumbnailsCommand = new CompositeCommand();
        public static CompositeCommand VirtualizeSelectedThumbnailsCommand = new CompositeCommand();
        public static CompositeCommand DeleteVirtualizedThumbnailsCommand = new CompositeCommand();
        public static CompositeCommand DeleteSelectedVirtualizedThumbnailsCommand = new CompositeCommand();
		/// <summary>
		/// Publish and scroll use the cancellable composite so their running work can be stopped.
		/// </summary>
		public static CompositeCommandCancellable PublishChannelCommand = new CompositeCommandCancellable();
		public static CompositeCommandCancellable ScrollCommand = new CompositeCommandCancellable();
    }
}
