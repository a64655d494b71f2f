/*
 * Shared static CompositeCommand instances for the main panel (bulk loading, the lock and
 * project-mode toggles, and tab selection changes), reachable from any view without references.
 */
using AVAIL.UI.Core.Commands;

namespace Avail.RevitPlugin.UI.Commands
{
    public class PriravioCommands
    {
        #region MAIN

        public static CompositeCommand BulkLoadAllCommand = new CompositeCommand();
        public static CompositeCommand ToggleLockCommand = new CompositeCommand();
        public static CompositeCommand ToggleProjectModeCommand = new CompositeCommand();
        public static CompositeCommand TabSelectionChangeCommand = new CompositeCommand();
        #endregion
    }           
}
