namespace Avail.UI.Commands
{
    /// <summary>
    /// Side panel commands; SidePanelPresenter registers their handlers.
    /// </summary>
    public static class SidePanelCommands
    {
        public static CompositeCommand CollapsePanelCommand = new CompositeCommand();

        public static CompositeCommand ExpandPreviewImageCommand = new CompositeCommand();

        /// Parameter: the SidePanelMode to open.
        public static CompositeCommand OpenPanelCommand = new CompositeCommand();

        /// Parameter: the SidePanelItemViewModel whose selection changed.
        public static CompositeCommand SelectionChangeCommand = new CompositeCommand();
    }
}
