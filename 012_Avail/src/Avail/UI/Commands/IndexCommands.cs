/*
 * Groups shared CompositeCommand instances in three blocks (tag actions, filter actions and step
 * navigation), each created once during static field initialization and read by every caller.
 */
using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
	/// <summary>
	/// Provides static access to Command objects for interacting with IndexMetadataForContentView.
	/// </summary>
	public static class IndexCommands
    {
        /// <summary>
        /// Other code refers to these fields by their exact names, so renaming one, such as
        /// AddExistingTagCommad, breaks every reference to it.
        /// </summary>
        public static CompositeCommand AddIndexTagCommand = new CompositeCommand();
        public static CompositeCommand AddExistingTagCommad = new CompositeCommand();
        public static CompositeCommand CancelIndexCommand = new CompositeCommand();
        public static CompositeCommand RemoveIndexTagCommand = new CompositeCommand();
        public static CompositeCommand SkipCommand = new CompositeCommand();
		public static CompositeCommand ToggleImportFolderTagsCommand = new CompositeCommand();
		public static CompositeCommand ToggleShowFirstStepCommand = new CompositeCommand();

		/// <summary>
		/// These six filter fields are new instances, separate from the same-named fields in
		/// ContentFilterCommands, and the two sets share only their names.
		/// </summary>
		public static CompositeCommand AddFilterCommand = new CompositeCommand();
        public static CompositeCommand RemoveFilterCommand = new CompositeCommand();
        public static CompositeCommand AddFilterGroupCommand = new CompositeCommand();
        public static CompositeCommand RemoveFilterGroupCommand = new CompositeCommand();
		public static CompositeCommand ActivateInclusionsPanelCommand = new CompositeCommand();
		public static CompositeCommand ActivateExclusionsPanelCommand = new CompositeCommand();

		public static CompositeCommand GoBackToPreviousStepCommand = new CompositeCommand();
		public static CompositeCommand NavigateToNextStepCommand = new CompositeCommand();
	}
}
