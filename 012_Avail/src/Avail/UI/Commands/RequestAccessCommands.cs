using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
	/// <summary>
	/// Provides static access to Command objects for interacting with RequestAccessPane.
	/// </summary>
	public static class RequestAccessCommands
	{
		/// <summary>
		/// Cancel and SendRequest are cancellable, so a pending access request can be aborted.
		/// </summary>
		public static CompositeCommandCancellable CancelCommand = new CompositeCommandCancellable();
		/// <summary>Command raised when the user clicks on the SendRequest button.</summary>
		public static CompositeCommandCancellable SendRequestCommand = new CompositeCommandCancellable();
		/// <summary>Command raised when the user finishes sending the request access.</summary>
		public static CompositeCommand CompleteSuccessCommand = new CompositeCommand();
		/// <summary>Command raised when the user request access via global link.</summary>
		public static CompositeCommand GlobalLinkCommand = new CompositeCommand();
	}
}
