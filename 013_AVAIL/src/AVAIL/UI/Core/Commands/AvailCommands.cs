namespace AVAIL.UI.Core.Commands
{
    /// <summary>
    /// The command set shared by the views and presenters of the CAD plug-in. The fields are
    /// static, so a view executing one reaches every handler a presenter registered on it.
    /// </summary>
    public static class AvailCommands
    {
        public static CompositeCommand AboutCommand = new CompositeCommand();
        public static CompositeCommand ActivateProjectCommand = new CompositeCommand();
        public static CompositeCommand CategoryFilterSelectedCommand = new CompositeCommand();
        public static CompositeCommand ClearCategoryFiltersCommand = new CompositeCommand();
        public static CompositeCommand ClearSearchCommand = new CompositeCommand();
        public static CompositeCommand ClickCommand = new CompositeCommand();
        public static CompositeCommand CloseErrorCommand = new CompositeCommand();
        public static CompositeCommand DeselectCommand = new CompositeCommand();
        public static CompositeCommand DoubleClickCommand = new CompositeCommand();
        public static CompositeCommand DragCommand = new CompositeCommand();
        public static CompositeCommand ElementFilterSelectedCommand = new CompositeCommand();
        public static CompositeCommand LoadItemsCommand = new CompositeCommand();
        public static CompositeCommand LoginCommand = new CompositeCommand();
        public static CompositeCommand NewProjectCommand = new CompositeCommand();
        public static CompositeCommand OpenAllInstancesCommand = new CompositeCommand();
        public static CompositeCommand OpenChildCommand = new CompositeCommand();
        public static CompositeCommand OpenItemCommand = new CompositeCommand();
        public static CompositeCommand OpenParentCommand = new CompositeCommand();
        public static CompositeCommand OpenProjectNavigatorCommand = new CompositeCommand();
        public static CompositeCommand RefreshActiveProjectCommand = new CompositeCommand();
        public static CompositeCommand RetryConnectionCommand = new CompositeCommand();
        public static CompositeCommand SearchCommand = new CompositeCommand();
        public static CompositeCommand ShowAvailWindowCommand = new CompositeCommand();
        public static CompositeCommand ShowRecentlyViewedCommand = new CompositeCommand();
    }
}
