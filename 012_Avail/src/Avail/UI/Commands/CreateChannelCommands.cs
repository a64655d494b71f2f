using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
	/// <summary>
	/// Provides static access to Command objects for interacting with CreateChannelView.
	/// </summary>
	public static class CreateChannelCommands
	{
		/// <summary>Command raised when the user cancels valid changes.</summary>
		public static CompositeCommand CancelCommand = new CompositeCommand();
		/// <summary>Command raised when the user edits a row's property value.</summary>
		public static CompositeCommand EditRowCommand = new CompositeCommand();
		/// <summary>Command raised when the user creates a new cloud channel with a newly defined schema.</summary>
		public static CompositeCommand CreateChannelCommand = new CompositeCommand();
    }
}
