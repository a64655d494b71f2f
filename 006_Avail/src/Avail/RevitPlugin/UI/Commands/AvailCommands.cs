/*
 * Exposes plugin-wide command objects reachable by class name; each static field gets one instance
 * when the class is first used, shared by every caller.
 */
using AVAIL.UI.Core.Commands;

namespace Avail.RevitPlugin.UI.Commands;

public class AvailCommands
{
    #region Composite Commands

    public static CompositeCommand BulkLoadAllCommand = new();
    public static CompositeCommand ToggleLockCommand = new();
    public static CompositeCommand ToggleProjectModeCommand = new();
    public static CompositeCommand TabSelectionChangeCommand = new();

    #endregion
}
