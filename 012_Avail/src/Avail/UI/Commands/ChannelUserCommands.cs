/*
 * Holds static command instances in three classes, one per field, each created once when its class
 * initialises and kept fixed by readonly.
 */
namespace Avail.UI.Commands
{
	public class ChannelDetailsCommands
	{

		public static readonly CompositeCommand OpenBrowseFolderCommand = new CompositeCommand();

		public static readonly CompositeCommand PreviewCommand = new CompositeCommand();

		public static readonly CompositeCommand PreviewDropCommand = new CompositeCommand();

		public static readonly CompositeCommand SaveChannelCommand = new CompositeCommand();

		public static readonly CompositeCommand EditUsersCommand = new CompositeCommand();

	}

	public class ChannelPublishDetailsCommands
	{
		public static readonly CompositeCommand PublishChannelCommand = new CompositeCommand();
	}

	public class ChannelSharedUsersCommands
	{
		/// <summary>
		/// This is a separate instance from ChannelDetailsCommands.PreviewCommand, so anything
		/// attached to one is not reached through the other.
		/// </summary>
		public static readonly CompositeCommand PreviewCommand = new CompositeCommand();

		public static readonly CompositeCommand PreviewDropCommand = new CompositeCommand();
	}
}
