using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
	/// <summary>
	/// Provides static access to Command objects for interacting with InitialLoginViewModel.
	/// </summary>
	public static class InitialLoginCommands
	{
        /// <summary>Command raised when the user wants to login.</summary>
        public static CompositeCommand LoginCommand = new CompositeCommand();
		/// <summary>Command raised when the user clicks on the Register button.</summary>
		public static CompositeCommand RegisterCommand = new CompositeCommand();
		/// <summary>Command raised when the user clicks on the End User License Agreement hyperlink.</summary>
		public static CompositeCommand DisplayEULACommand = new CompositeCommand();
		/// <summary>
		/// Forgot-password and user registration on the initial login screen. LoginCommands has its
		/// own separate instances.
		/// </summary>
		public static CompositeCommand ForgotPasswordCommand = new CompositeCommand();
		public static CompositeCommand RegisterUserCommand = new CompositeCommand();

	}
}
