/*
 * Declares side panel sizes that can be combined, and a handler type for their changes.
 */
using System;

namespace Avail.UI.Views
{
    /// <summary>
    /// Each value is its own bit, so Panel with Half gives 3.
    /// </summary>
    [Flags]
    public enum SidePanelViewMode
    {
        Panel = 1,
        Half = 2,
        FullScreen = 4
    }

    public delegate void SidePanelViewModeChangedEventHandler(Object sender, SidePanelViewModelChangeEventArgs e);
}
