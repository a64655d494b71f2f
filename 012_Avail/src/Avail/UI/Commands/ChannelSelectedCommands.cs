using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
	/// <summary>
	/// Its ScrollCommand is cancellable and distinct from ChannelCommands.ScrollCommand; handlers
	/// on one never receive the other.
	/// </summary>
	public static class ChannelSelectedCommands
	{
		///Event raised when a selected item in the content view is scrolled
		///to top.
		public static CompositeCommandCancellable ScrollCommand = new CompositeCommandCancellable();

		//Event raised when mouse is over scrollbar
		public static CompositeCommand HideJumpScrollCommand = new CompositeCommand();

		///Event raised when the download button is clicked.
		public static CompositeCommand
			DownloadCommand = new CompositeCommand();
	}
}
