using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
	/// <summary>
	/// Provides static access to Command objects for interacting with LoginCommandsViewModel.
	/// </summary>
	public static class LoginCommands
	{
        /// <summary>Command raised when the user wants to login.</summary>
        public static CompositeCommand LoginCommand = new CompositeCommand();
		/// <summary>Command raised when the user wants to logout.</summary>
		public static CompositeCommand LogoutCommand = new CompositeCommand();
		/// <summary>Command raised when the user clicks on the Register button.</summary>
		public static CompositeCommand RegisterCommand = new CompositeCommand();
		/// <summary>Command raised when the user clicks the "Forgot username or password?" link.</summary>
		public static CompositeCommand ForgotPasswordCommand = new CompositeCommand();
		/// <summary>Command raised when the user clicks on the End User License Agreement hyperlink.</summary>
		public static CompositeCommand DisplayEULACommand = new CompositeCommand();
		/// <summary>Command raised when the user clicks the restart / "Switch User" button.</summary>
		public static CompositeCommand RestartLoginCommand = new CompositeCommand();
		/// <summary>Command raised when the user clicks the back to email arrow button.</summary>
		public static CompositeCommand BackToEmailCommand = new CompositeCommand();
		/// <summary>Command raised when the user clicks the continue button after inputting their email.</summary>
		public static CompositeCommand ContinueCommand = new CompositeCommand();

	}
}
