/*
 * Holds one shared save command, which readonly keeps from being replaced.
 */
namespace Avail.UI.Commands
{
	public class ChannelGroupDetailsCommands
	{
		public static readonly CompositeCommand
			SaveCommand = new CompositeCommand();
	}
}
