using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
    /// <summary>
    /// Commands for the share dialog. Search and Save are cancellable, so slow lookups or saves can
    /// be stopped.
    /// </summary>
    internal class ShareCommands 
    {
        /// <summary>
        /// Closes the share dialog without saving.
        /// </summary>
        public static CompositeCommand CancelCommand = new CompositeCommand();
        
        /// <summary>
        /// Removes a user who already has access.
        /// </summary>
        public static CompositeCommand RemoveUserCommand = new CompositeCommand();
        /// <summary>Command raised when the user wants to remove a user from an pending invitation list.</summary>
        public static CompositeCommand RemoveInvitationCommand = new CompositeCommand();
        /// <summary>Command raised when the user wants to send an invitation to users in the form.</summary>
        public static CompositeCommand AddInvitationCommand = new CompositeCommand();
        /// <summary>Command raised when the user wants to add a user to the search results list.</summary>
        public static CompositeCommand AddSearchResultUserCommand = new CompositeCommand();
        /// <summary>Command raised when the user wants to add a user to the add list.</summary>
        public static CompositeCommand AddUserCommand = new CompositeCommand();
        /// <summary>Command raised when the user wants to show the groups a user belongs to.</summary>                
        public static CompositeCommand ShowGroupsCommand = new CompositeCommand();
        /// <summary>
        /// Runs the user search. It can be cancelled when a new query replaces it.
        /// </summary>
        public static CompositeCommandCancellable SearchCommand = new CompositeCommandCancellable();
        public static CompositeCommandCancellable SaveCommand = new CompositeCommandCancellable();                
        /// <summary>
        /// Moves pending invitations into the user list.
        /// </summary>
        public static CompositeCommand AddInvitationsToUserListCommand = new CompositeCommand();
		public static CompositeCommand CreateTeam = new CompositeCommand();
    }

    /// <summary>
    /// Commands for mapping groups to applications. MoveGroupUp and MoveGroupDown change the order
    /// of the groups.
    /// </summary>
    public class ManageApplicationMappingsCommand
    {
	    /// <summary>
	    /// Commands applicable for application mapping
	    /// </summary>
	    public static readonly CompositeCommand AddGroupToApplicationCommand = new CompositeCommand();

	    /// <summary>
	    /// The Remove group from application command
	    /// </summary>
	    public static readonly CompositeCommand RemoveGroupFromApplicationCommand = new CompositeCommand();

	    /// <summary>
	    /// The Move Group up Command
	    /// </summary>
	    public static readonly CompositeCommand MoveGroupUpCommand = new CompositeCommand();

	    /// <summary>
	    /// The Move Group down Command
	    /// </summary>
	    public static readonly CompositeCommand MoveGroupDownCommand = new CompositeCommand();
    }
}
