using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
	/// <summary>
	/// Defines a static class.  Stores all Command objects used for ContentAddedFilesViewControl
	/// </summary>
    public static class ContentAddedCommands
    {
        /// <summary>
        /// Commands for the added-files view: cancel the add, or save a file.
        /// </summary>
        public static CompositeCommand CancelCommand = new CompositeCommand();
        public static CompositeCommand SaveFileCommand = new CompositeCommand();
    }
}
