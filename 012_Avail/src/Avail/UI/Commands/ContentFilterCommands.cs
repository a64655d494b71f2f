/*
 * Holds one shared CompositeCommand per filter action, created during static field initialization
 * before first use, so every reader of a field gets the same instance.
 */
using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
	/// <summary>
	/// Defines a static class.  Stores all Command objects used for ContentFilterViewControl
	/// </summary>
    public static class ContentFilterCommands
    {
        /// <summary>
        /// These fields are not readonly, so reassigning one changes what later readers get.
        /// </summary>
        public static CompositeCommand AddFilterCommand = new CompositeCommand();
        public static CompositeCommand RemoveFilterCommand = new CompositeCommand();
        public static CompositeCommand AddFilterGroupCommand = new CompositeCommand();
        public static CompositeCommand RemoveFilterGroupCommand = new CompositeCommand();
        public static CompositeCommand ActivateInclusionsPanelCommand = new CompositeCommand();
        public static CompositeCommand ActivateExclusionsPanelCommand = new CompositeCommand();
    }
}
