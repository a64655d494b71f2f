/*
 * Shares command instances for the mass tag editor: four fields hold CompositeCommandCancellable
 * objects and five hold plain CompositeCommand, all created once during static field
 * initialization.
 */
using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
    public static class MassTagEditorCommands
    {
        /// <summary>
        /// Declaring these four with the CompositeCommandCancellable type lets callers use that
        /// type's members without a cast.
        /// </summary>
        public static CompositeCommandCancellable ChannelSelectionChangeCommand = new CompositeCommandCancellable();
        public static CompositeCommandCancellable DeleteCommand = new CompositeCommandCancellable();
        public static CompositeCommandCancellable SaveCommand = new CompositeCommandCancellable();
        public static CompositeCommandCancellable SortCommand = new CompositeCommandCancellable();
        public static CompositeCommand BeginEditCommand = new CompositeCommand();
        public static CompositeCommand BeginEditParameterCommand = new CompositeCommand();
        public static CompositeCommand CancelEditCommand = new CompositeCommand();
        public static CompositeCommand ComboNumberSelectionChangeCommand = new CompositeCommand();
        public static CompositeCommand EditTagsCommand = new CompositeCommand();
    }
}
