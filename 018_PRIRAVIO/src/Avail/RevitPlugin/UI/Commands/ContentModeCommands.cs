using AVAIL.UI.Core.Commands;

namespace Avail.RevitPlugin.UI.Commands
{
    /// <summary>
    /// Commands of the content window. The fields are static, so the views execute the same
    /// instances the ContentModePresenter registers its handlers on.
    /// </summary>
    public class ContentModeCommands
    {
        public static CompositeCommand BrowseBackCommand = new CompositeCommand();
        public static CompositeCommand BulkLoadCommand = new CompositeCommand();
        public static CompositeCommand ClickCommand = new CompositeCommand();
        public static CompositeCommand DoubleClickCommand = new CompositeCommand();
        public static CompositeCommand DragCommand = new CompositeCommand();
        public static CompositeCommand ExpandCollapseGroupsCommand = new CompositeCommand();
        public static CompositeCommand ExportViewImageCommand = new CompositeCommand();
        public static CompositeCommand IconSliderChangedCommand = new CompositeCommand();
        public static CompositeCommand InsertFamilyCommand = new CompositeCommand();
        public static CompositeCommand InsertRevitFileCommand = new CompositeCommand();
        public static CompositeCommand InsertViewsFromFileCommand = new CompositeCommand();
        public static CompositeCommand LoadAssembliesCommand = new CompositeCommand();
        public static CompositeCommand LoadAsGroupCommand = new CompositeCommand();
        public static CompositeCommand LoadGroupsCommand = new CompositeCommand();
        public static CompositeCommand LoadSchedulesCommand = new CompositeCommand();
        public static CompositeCommand LoadSelectedCommand = new CompositeCommand();
        public static CompositeCommand LoadSheetsCommand = new CompositeCommand();
        public static CompositeCommand LoadTemplateCommand = new CompositeCommand();
        public static CompositeCommand LoadTypeCatalogCommand = new CompositeCommand();
        public static CompositeCommand OpenFileCommand = new CompositeCommand();
        public static CompositeCommand PlaceFamilySymbolCommand = new CompositeCommand();
        public static CompositeCommand SearchCompleteCommand = new CompositeCommand();
        public static CompositeCommand SelectionChangedCommand = new CompositeCommand();
        public static CompositeCommand SelectionOptionCommand = new CompositeCommand();
        public static CompositeCommand ShowFamilyDetailCommand = new CompositeCommand();
        public static CompositeCommand ShowPreviewControlCommand = new CompositeCommand();
        public static CompositeCommand TabSelectionChangeCommand = new CompositeCommand();
        public static CompositeCommand ToggleDisplayThisCommand = new CompositeCommand();
        public static CompositeCommand UpgradeRevitFileCommand = new CompositeCommand();
    }
}
