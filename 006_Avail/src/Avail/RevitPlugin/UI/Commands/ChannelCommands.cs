/*
 * Gathers the Import Control Panel's commands as static fields on an internal class, so only code
 * in the same assembly reaches them and all of it shares one instance per field.
 */
using AVAIL.UI.Core.Commands;

namespace Avail.RevitPlugin.UI.Commands;

/// <summary>
/// Channel UI Commands for Import Control Panel.
/// </summary>
internal class ChannelCommands
{
    /// <summary>
    /// Channel selection and content selection are separate instances, so something attached to one
    /// is not reached through the other.
    /// </summary>
    public static CompositeCommand ChannelSelectionChangeCommand = new();
    public static CompositeCommand ClearSelectedFiltersCommand = new();
    public static CompositeCommand ContentSelectionChangedCommand = new();
    public static CompositeCommand DoubleClickCommand = new();
    public static CompositeCommand DownloadCommand = new();
    public static CompositeCommand DragCommand = new();
    public static CompositeCommand IconSliderChangedCommand = new();
    public static CompositeCommand OpenLocationCommand = new();
    public static CompositeCommand RefreshChannelCommand = new();
    public static CompositeCommand ScrollCommand = new();
    public static CompositeCommand SearchCommand = new();
    /// <summary>
    /// The pin command and the pin menu command are distinct objects as well.
    /// </summary>
    public static CompositeCommand PinChannelCommand = new();
    public static CompositeCommand PinChannelMenuCommand = new();
}
