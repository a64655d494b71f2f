using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
	/// <summary>
	/// Defines a static class.  Stores all Command objects used for ContentDetailsViewControl
	/// </summary>
	public static class ContentDetailsCommands
	{
        /// <summary>
        /// Commands for the content details view: copying, saving, thumbnail editing and dropped
        /// previews.
        /// </summary>
        public static CompositeCommand CopyToClipboardCommand = new CompositeCommand();
        public static CompositeCommand SaveContentCommand = new CompositeCommand();
		public static CompositeCommand EditThumbnailCommand = new CompositeCommand();
        /// <summary>Command raised when the user clicks the X to delete the thumbnail</summary>
        public static CompositeCommand RemoveThumbnailCommand = new CompositeCommand();
        /// <summary>
        /// Handles a preview drop onto the details view.
        /// </summary>
        public static CompositeCommand PreviewDropCommand = new CompositeCommand();
    }
}
